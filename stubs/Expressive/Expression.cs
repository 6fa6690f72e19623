// Stand-in for the Expressive expression evaluator: the equation is evaluated by NCalc.
namespace Expressive
{
    [Flags]
    public enum ExpressiveOptions
    {
        None = 0,
        IgnoreCaseForParsing = 1
    }

    public class Expression
    {
        private readonly NCalc.Expression expression;

        public Expression(string expression, ExpressiveOptions options = ExpressiveOptions.None)
        {
            this.expression = new NCalc.Expression(expression,
                options.HasFlag(ExpressiveOptions.IgnoreCaseForParsing) ? NCalc.ExpressionOptions.IgnoreCaseAtBuiltInFunctions : NCalc.ExpressionOptions.None);
        }

        public object Evaluate() => expression.Evaluate();
    }
}
