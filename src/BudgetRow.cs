/// <summary>
/// One row of the budget overview: a category with its sums for last week and this week.
/// </summary>
public class BudgetRow<T1, T2, T3>
{
    public T1 key;
    public T2 lastSum;
    public T3 sum;

    public BudgetRow(T1 key, T2 lastSum, T3 sum)
    {
        this.key = key;
        this.lastSum = lastSum;
        this.sum = sum;
    }
}
