namespace WebControls.Services.Page
{
    /// <summary>The "processing" state of a user's circuit (register it scoped), shown by GlobalLoading
    /// while any task runs through ShowProcessing.</summary>
    public class LoadingService
    {
        int running;
        public bool IsLoading => running > 0;
        public string Title { get; private set; }
        public string SubText { get; private set; }
        public event Action Changed;

        public void Show(string title, string subText)
        {
            (Title, SubText) = (title, subText);
            running++;
            Changed?.Invoke();
        }

        public void Hide()
        {
            if (running > 0) running--;
            Changed?.Invoke();
        }
    }
}
