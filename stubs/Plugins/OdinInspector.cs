// Stand-in for the Odin Inspector editor plug-in: its attributes only mark fields for the editor.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class ReadOnlyAttribute : Attribute { }
}
