// Stand-in for the Expressive expression library, which no registry serves: an equation whose
// variables stand in square brackets, such as "[Basic] / 30", handed on to NCalc for evaluation.
namespace Expressive;

public enum ExpressiveOptions
{
    None = 0,
    /// <summary>Function and variable names match whatever their case.</summary>
    IgnoreCaseForParsing = 1,
}

public class Expression
{
    private readonly NCalc.Expression expression;
    private readonly IDictionary<string, object> parameters;

    public Expression(string equation, ExpressiveOptions options = ExpressiveOptions.None)
    {
        var ignoreCase = options.HasFlag(ExpressiveOptions.IgnoreCaseForParsing);
        parameters = new Dictionary<string, object>(ignoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal);
        expression = new NCalc.Expression(equation, new NCalc.ExpressionContext { Parameters = parameters });
        expression.Options = NCalc.ExpressionOptions.DecimalAsDefault
            | (ignoreCase ? NCalc.ExpressionOptions.IgnoreCaseAtBuiltInFunctions : NCalc.ExpressionOptions.None);
    }

    /// <summary>The value of the equation with the variables given; an unknown variable throws.</summary>
    public object Evaluate(IDictionary<string, object> variables = null)
    {
        parameters.Clear();
        foreach (var variable in variables ?? new Dictionary<string, object>())
            parameters[variable.Key] = variable.Value;
        return expression.Evaluate();
    }
}
