namespace Data.Search.CRM
{
    /// <summary>The filters of the task list.</summary>
    public class TaskSH
    {
        public string Text { get; set; }
    }

    /// <summary>The filters of the task event list.</summary>
    public class TaskEventSH
    {
        public string Text { get; set; }
    }
}
