/// <summary>
/// Pairs an achievement with the endless-mode option it unlocks.
/// </summary>
public class fg<T1, T2>
{
    public T1 ach;
    public T2 opt;

    public fg(T1 ach, T2 opt)
    {
        this.ach = ach;
        this.opt = opt;
    }
}
