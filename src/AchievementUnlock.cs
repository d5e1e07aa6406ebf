/// <summary>
/// Pairs an achievement with the endless-mode option it unlocks.
/// </summary>
public class AchievementUnlock<T1, T2>
{
    public T1 achievement;
    public T2 option;

    public AchievementUnlock(T1 achievement, T2 option)
    {
        this.achievement = achievement;
        this.option = option;
    }
}
