using Microsoft.AspNetCore.Components;
using WebCommon.Base;

namespace WebCommon.CrudBase;

/// <summary>A search page: the rows (TRow) that its search (TSearch) finds; TReportSearch carries the
/// search to the page's reports.</summary>
public abstract class CrudPageBase<TSearch, TRow, TReportSearch> : PageBase where TSearch : new()
{
    protected TSearch Search { get; set; } = new();
    protected IList<TRow> Rows { get; set; } = new List<TRow>();
}

/// <summary>The part of an entry page that edits the rows (TRow) of its entity (TEntity).</summary>
public abstract class PageCrudContentBase<TEntity, TRow> : ComponentBase { }

/// <summary>The part of an entry page that edits the head of its entity; LoadingVisible is set while
/// it loads.</summary>
public abstract class PageCrudHeaderBase<TEntity> : ComponentBase
{
    protected bool LoadingVisible { get; set; }
}
