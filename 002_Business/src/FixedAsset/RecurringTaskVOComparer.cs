namespace Business.FixedAsset;

using Data.VO.Commons;
using System.Collections.Generic;

// Custom comparer based on task date
public class RecurringTaskVOComparer : IEqualityComparer<RecurringTaskVO>
{
    /// <summary>
    /// Two tasks count as equal only when both are non-null and their TaskDate values match; a null
    /// on either side is never equal, even null against null.
    /// </summary>
    public bool Equals(RecurringTaskVO x, RecurringTaskVO y)
    {
        if (x == null || y == null)
            return false;

        return x.TaskDate == y.TaskDate;
    }

    /// <summary>
    /// A null object hashes to 0. Equal tasks share a TaskDate, so they always get the same hash.
    /// </summary>
    public int GetHashCode(RecurringTaskVO obj)
    {
        if (obj == null)
            return 0;

        // Generate a hashcode from the property you want to base your comparison on
        return obj.TaskDate.GetHashCode();
    }
}
