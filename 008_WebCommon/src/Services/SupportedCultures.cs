using System.Globalization;

namespace WebCommon.Services;

/// <summary>The cultures a visitor can switch between (the culture cookie holds the chosen one).</summary>
public static class SupportedCultures
{
    public const string EN = "en";
    public const string AR = "ar";
    public static IReadOnlyList<CultureInfo> Cultures { get; } = [new(EN), new(AR)];
}
