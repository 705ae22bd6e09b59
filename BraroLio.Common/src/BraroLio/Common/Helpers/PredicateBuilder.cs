/*
 * Builds and combines LINQ predicate expression trees so conditions can be chained at run time
 * while staying expressions rather than compiled delegates. And and Or merge two lambdas through
 * Compose, which rewires the second lambda's parameters to the first's via ParameterRebinder, so
 * the result has a single shared parameter list. True and False serve as neutral starting points
 * for And chains and Or chains respectively.
 */
using System.Linq.Expressions;

namespace BraroLio.Common.Helpers;

public static class PredicateBuilder
{
    public static Expression<Func<T, bool>> True<T>() { return param => true; }

    public static Expression<Func<T, bool>> False<T>() { return param => false; }

    public static Expression<Func<T, bool>> Create<T>(Expression<Func<T, bool>> predicate) { return predicate; }

    /// <summary>
    /// Uses AndAlso, so the second condition is evaluated only when the first is true.
    /// </summary>
    public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> first, Expression<Func<T, bool>> second)
    {
        return first.Compose(second, Expression.AndAlso);
    }

    public static Expression<Func<T, bool>> Or<T>(this Expression<Func<T, bool>> first, Expression<Func<T, bool>> second)
    {
        return first.Compose(second, Expression.OrElse);
    }

    public static Expression<Func<T, bool>> Not<T>(this Expression<Func<T, bool>> expression)
    {
        return Expression.Lambda<Func<T, bool>>(Expression.Not(expression.Body), expression.Parameters);
    }

    /// <summary>
    /// Pairs parameters by position, so second must have at least as many parameters as first;
    /// without the rebinding, the merged body would refer to the second lambda's parameter objects,
    /// which are not in the new lambda's parameter list.
    /// </summary>
    public static Expression<T> Compose<T>(this Expression<T> first, 
        Expression<T> second, 
        Func<Expression, Expression, Expression> merge)
    {
        // zip parameters (map from parameters of second to parameters of first)
        Dictionary<ParameterExpression, ParameterExpression> map = first.Parameters
            .Select((f, i) => new { f, s = second.Parameters[i] })
            .ToDictionary(p => p.s, p => p.f);

        // replace parameters in the second lambda expression with the parameters in the first
        Expression secondBody = ParameterRebinder.ReplaceParameters(map, second.Body);

        // create a merged lambda expression with parameters from the first expression
        return Expression.Lambda<T>(merge(first.Body, secondBody), first.Parameters);
    }

    internal class ParameterRebinder : ExpressionVisitor
    {
        private readonly Dictionary<ParameterExpression, ParameterExpression> map;

        public ParameterRebinder(Dictionary<ParameterExpression, ParameterExpression> map)
        {
            this.map = map ?? new Dictionary<ParameterExpression, ParameterExpression>();
        }

        public static Expression ReplaceParameters(Dictionary<ParameterExpression, ParameterExpression> map, Expression exp)
        {
            return new ParameterRebinder(map).Visit(exp);
        }

        /// <summary>
        /// Parameters absent from the map are left as they are.
        /// </summary>
        protected override Expression VisitParameter(ParameterExpression p)
        {
            if (map.TryGetValue(p, out ParameterExpression replacement))
            {
                p = replacement;
            }
            return base.VisitParameter(p);
        }
    }
}
