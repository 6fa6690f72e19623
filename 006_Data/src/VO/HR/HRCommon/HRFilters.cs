namespace Data.VO.HR.HRCommon
{
    /// <summary>
    /// Which employees a lookup lists, as flags: those still in service, those whose service has
    /// ended, or both; None lists all. The lookups pass it through the ItemVO.Filters argument.
    /// </summary>
    [Flags]
    public enum EmployeeFilters
    {
        None = 0,
        Active = 1,
        Resigned = 2,
    }

    /// <summary>Which documents a lookup lists; None lists all.</summary>
    public enum DocumentFilter
    {
        None = 0,
    }
}
