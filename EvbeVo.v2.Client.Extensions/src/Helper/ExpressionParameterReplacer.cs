/*
 * Rewrites an expression tree so that references to one set of lambda parameters point at another,
 * pairing them by position. Visiting a lambda body with it lets that body be reused under a
 * different lambda's parameters.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

namespace EvbeVo.v2.Client.Extensions.Helper
{
    public class ExpressionParameterReplacer
      : ExpressionVisitor
    {
        public ExpressionParameterReplacer(IList<ParameterExpression> fromParameters, IList<ParameterExpression> toParameters)
        {
            ParameterReplacements = new Dictionary<ParameterExpression, ParameterExpression>();
            // Pairing stops at the shorter list. A parameter listed twice in fromParameters makes
            // Add throw.
            for (int i = 0; i != fromParameters.Count && i != toParameters.Count; i++)
                ParameterReplacements.Add(fromParameters[i], toParameters[i]);
        }

        private IDictionary<ParameterExpression, ParameterExpression> ParameterReplacements { get; }

        protected override Expression VisitParameter(ParameterExpression node)
        {
            ParameterExpression? replacement;
            if (ParameterReplacements.TryGetValue(node, out replacement))
                node = replacement;
            return base.VisitParameter(node);
        }
    }}
