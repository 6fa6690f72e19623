/*
 * Computes the formula with DataTable's expression evaluator and turns whichever numeric type it
 * returns into a double, e.g. "(100-20)/4" gives 20.
 */
using System.Data;
using System.Globalization;

namespace Business.Helpers
{
    /// <summary>Evaluates an arithmetic formula such as "10+5*2" or "(100-20)/4".</summary>
    public class StringToFormula
    {
        public double Eval(string formula)
        {
            using var table = new DataTable { Locale = CultureInfo.InvariantCulture };
            return Convert.ToDouble(table.Compute(formula, null), CultureInfo.InvariantCulture);
        }
    }
}
