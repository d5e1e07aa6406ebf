/*
 * Field attribute whose option flags record whether a tweakable value is shared among all
 * instances. Either constructor sets the flags, and isSharedAmongAllInstances tests the SHARED
 * bit.
 */
using System;

[AttributeUsage (AttributeTargets.Field, AllowMultiple = false,Inherited = false)]
sealed class TweakableField : Attribute
{
    [Flags]
    public enum Options
    {
        DEFAULT = 0,
        SHARED = 1 << 1
    }

    public bool isSharedAmongAllInstances
    {
        get { return (options & Options.SHARED) == Options.SHARED; }
    }


    readonly Options options;

    public TweakableField (Options options = Options.DEFAULT)
    {
        this.options = options;
    }

    public TweakableField (bool sharedAmongAllInstances)
    {
        options = Options.DEFAULT;
        if (sharedAmongAllInstances)
            options |= Options.SHARED;
    }
}
