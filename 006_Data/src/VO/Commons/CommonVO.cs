namespace Data.VO.Commons
{
    /// <summary>Choices shared by many settings and screens.</summary>
    public class CommonVO
    {
        public enum ToggleOption { No, Yes, Disable, Enable, Disabled, NO, YES, OFF, ON, On, Show, True, NotUsed }
        public enum ViewMode { Lease, Report }
    }
}
