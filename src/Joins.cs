using System.Collections.Generic;
using System.Linq;

public static class Joins
{
    /// <summary>
    /// Outer rows are matched to inner rows, or to null when there is no match. Inner rows with no
    /// outer key are added after them with a null outer.
    /// </summary>
    public static IEnumerable<TResult> FullOuterJoin<TOuter,TInner,TKey,TResult> (this IEnumerable<TOuter> outer, IEnumerable<TInner> inner, 
        System.Func<TOuter,TKey> outerKeySelector, System.Func<TInner,TKey> innerKeySelector, System.Func<TOuter,TInner,TResult> resultSelector)
        where TOuter : class
        where TInner : class
    {
        // Lookups are built once, so each key check is a hash lookup rather than a rescan.
        var innerLookup = inner.ToLookup (innerKeySelector);
        var outerLookup = outer.ToLookup (outerKeySelector);
        
        // this part is the same as a normal left outer join
        var outerResult = outer.SelectMany (outerItem => innerLookup[outerKeySelector (outerItem)].DefaultIfEmpty (), resultSelector);

        // this part is new...same thing only reversed.
        var innerResult = inner.Where(innerItem => !outerLookup.Contains(innerKeySelector(innerItem)))
            .Select(innerItem => resultSelector(null, innerItem));
     
        // results can just be concatenated
        return outerResult.Concat(innerResult);
    }
}
