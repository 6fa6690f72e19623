/*
 * Turns a decimal into text after rounding it to AppBaseEntity.Fraction decimal places.
 */
namespace WebCommon.Extinctions;

using Data;

public static class NumberExtinctions
{
    public static string ConvertToString(this decimal number)
    {
        return decimal.Round(number, AppBaseEntity.Fraction).ToString();
    }
    
}
