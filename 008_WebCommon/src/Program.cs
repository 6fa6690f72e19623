namespace WebCommon;

/// <summary>The type whose assembly holds WebCommon's own components (its pages and the root App).</summary>
internal static class Program { }
