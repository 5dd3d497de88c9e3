/*
 * Turns a LINQ predicate over T into SQL WHERE text. ToSql passes the lambda body to Recurse,
 * which maps operators through NodeTypeToString, properties of the lambda parameter to bracketed
 * columns, and captured values and constants through ValueToString. It also turns a few string and
 * collection methods into LIKE and IN. For example, x => x.Age >= 18 && x.Name == null becomes
 * (([Age] >= '18') AND ([Name] IS NULL)). Unsupported nodes throw.
 */
using System;
using System.Collections;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace EvbeVo.v2.Client.Extensions.Helper
{
    // Creates SQL WHERE statements from LINQ where statements
    // Exposes the ToSql method, which takes a predicate in the form of an expression tree, as a parameter.
    public class WhereBuilder
    {
        public static string ToSql<T>(Expression<Func<T, bool>> expression)
        {
            try
            {
                // The body starts out as unary, so a bare bool predicate such as x => x.IsActive
                // becomes ([IsActive] = 1).
                string where = Recurse(expression.Body, true);

                return where;
            }
            catch (Exception ex)
            {
                // The exception is written to the console and then rethrown with its stack intact.
                System.Console.WriteLine(ex);
                throw;
            }
        }

        // Recursively travels the expression tree and converts the node into its string representation.
        private static string Recurse(Expression expression, bool isUnary = false, bool quote = true)
        {
            if (expression is UnaryExpression unary)
            {
                // The operand is treated as unary, so !x.IsActive gives (NOT ([IsActive] = 1)). A
                // Convert node has empty operator text, so a nullable cast of 5 gives ( '5').
                string str = Recurse(unary.Operand, true, true);
                return '(' + NodeTypeToString(unary.NodeType, str == "NULL")?.ToString() + ' ' + str + ')';
            }
            else
            if (expression is BinaryExpression body)
            {
                // The right side is built first so that a NULL literal there can switch = and <>
                // to IS and IS NOT. Binary operands are not unary, so a bool property inside &&
                // stays a plain [IsActive].
                string str = Recurse(body.Right);
                return '(' + Recurse(body.Left) + ' ' + NodeTypeToString(body.NodeType, str == "NULL")?.ToString() + ' ' + str + ')';

            }
            else
            if (expression is ConstantExpression constant)
            {
                return ValueToString(constant.Value, isUnary, quote);
            }
            else
            if (expression is MemberExpression member)
            {
                var memberInfo = member.Member;

                // A property read from the lambda parameter becomes a column name.
                if (memberInfo is PropertyInfo prop && RefersToParameter(member.Expression))
                {
                    // Only the last property name is used, so x.Address.City becomes [City].
                    var propName = prop.Name;
                    if (isUnary && member.Type == typeof(bool))
                    {
                        return "([" + propName + "] = 1)";
                    }
                    return '[' + propName + ']';
                }

                // Fields are captured locals, and other properties are read from captured or static
                // objects. Their current value is evaluated and inlined, so a local holding O'Neil
                // becomes 'O''Neil'.
                if (memberInfo is FieldInfo || memberInfo is PropertyInfo)
                    return ValueToString(GetValue(member), isUnary, quote);

                throw new Exception(string.Format("Expression does not refer to a property or field: {0}", expression));
            }
            else
            if (expression is MethodCallExpression methodExp)
            {
                // The argument of string Contains, StartsWith and EndsWith is inlined unquoted
                // inside the LIKE pattern, with its single quotes doubled; x.Name.StartsWith("ab")
                // gives ([Name] LIKE 'ab%').
                if (methodExp.Method == typeof(string).GetMethod("Contains", new Type[] { typeof(string) }))
                    return '(' + Recurse(methodExp.Object, false) + " LIKE '%" + Recurse(methodExp.Arguments[0], false, false) + "%')";

                if (methodExp.Method == typeof(string).GetMethod("StartsWith", new Type[] { typeof(string) }))
                    return '(' + Recurse(methodExp.Object, false) + " LIKE '" + Recurse(methodExp.Arguments[0], false, false) + "%')";

                if (methodExp.Method == typeof(string).GetMethod("EndsWith", new Type[] { typeof(string) }))
                    return '(' + Recurse(methodExp.Object, false) + " LIKE '%" + Recurse(methodExp.Arguments[0], false, false) + "')";

                // Any other Contains is read as list membership. The static extension form takes
                // the collection as its first argument, and the instance form, such as
                // List<T>.Contains, takes it from the call target.
                if (methodExp.Method.Name == "Contains")
                {
                    Expression? collection;
                    Expression? property;

                    if (methodExp.Method.IsDefined(typeof(ExtensionAttribute)) && methodExp.Arguments.Count == 2)
                    {
                        collection = methodExp.Arguments[0];
                        property = methodExp.Arguments[1];
                    }
                    else if (!methodExp.Method.IsDefined(typeof(ExtensionAttribute)) && methodExp.Arguments.Count == 1)
                    {
                        collection = methodExp.Object;
                        property = methodExp.Arguments[0];
                    }
                    else
                    {
                        throw new Exception("Unsupported method call: " + methodExp.Method.Name);
                    }

                    // The collection is evaluated now and each element is quoted, so ids {1, 2}
                    // give ([Id] IN ('1', '2')) once the trailing ", " is cut off.
                    var values = (IEnumerable)GetValue(collection);
                    string concatenatedValues = values.Cast<object>().Aggregate("", (current, e) => current + (ValueToString(e, false, true) + ", "));

                    if (concatenatedValues == "")
                    {
                        // An empty collection becomes a condition that matches no rows, just as
                        // Contains on an empty list is false.
                        return "( 1 = 0 )";
                    }
                    else
                    {
                        return '(' + Recurse(property, false) + " IN (" + concatenatedValues.Substring(0, concatenatedValues.Length - 2) + "))";
                    }
                }
                throw new Exception("Unsupported method call: " + methodExp.Method.Name);
            }
            throw new Exception("Unsupported expression: " + expression.GetType().Name);
        }

        /// <summary>
        /// Null becomes NULL and a bool becomes 1 or 0. Anything else is formatted with the invariant
        /// culture, has its single quotes doubled and is quoted when quote is set, so numbers come
        /// out as '18'.
        /// </summary>
        public static string ValueToString(object value, bool isUnary, bool quote)
        {
            if (value == null)
            {
                return "NULL";
            }

            if (value is bool)
            {
                bool flag = (bool)value;
                if (isUnary)
                {
                    return flag ? "1" : "0";
                }
                else
                {
                    return flag ? "1" : "0";
                }
            }
            // Invariant formatting keeps 1.5 as 1.5 whatever the device culture is.
            string str = FormattableString.Invariant($"{value}").Replace("'", "''");
            return quote ? $"'{str}'" : str;
        }

        /// <summary>
        /// Walks down member and unary nodes, such as a Convert, to see whether the chain starts at
        /// a lambda parameter. A captured local's chain does not, so it is evaluated as a value
        /// instead.
        /// </summary>
        private static bool RefersToParameter(Expression? e)
        {
            while (e is MemberExpression || e is UnaryExpression)
                e = e is MemberExpression m ? m.Expression : ((UnaryExpression)e).Operand;
            return e is ParameterExpression;
        }

        private static object GetValue(Expression member)
        {
            // The node is boxed to object so value types can be returned, then compiled and run on
            // each call, so the value is read when the SQL is built.
            LambdaExpression lambdaExpression = Expression.Lambda(Expression.Convert(member, typeof(object)));
            return lambdaExpression.Compile().DynamicInvoke();
        }

        /// <summary>
        /// Returns a char or a string, which callers turn into text. Negate and Subtract both map
        /// to '-', and node types not listed throw.
        /// </summary>
        private static object NodeTypeToString(ExpressionType nodeType, bool rightIsNull)
        {
            switch (nodeType)
            {
                case ExpressionType.Add:
                    return '+';

                case ExpressionType.And:
                    return '&';

                case ExpressionType.AndAlso:
                    return "AND";

                case ExpressionType.Divide:
                    return '/';

                case ExpressionType.Equal:
                    if (!rightIsNull)
                    {
                        return '=';
                    }
                    else
                    {
                        return "IS";
                    }

                case ExpressionType.ExclusiveOr:
                    return '^';

                case ExpressionType.GreaterThan:
                    return '>';

                case ExpressionType.GreaterThanOrEqual:
                    return ">=";

                case ExpressionType.LessThan:
                    return '<';

                case ExpressionType.LessThanOrEqual:
                    return "<=";

                case ExpressionType.Modulo:
                    return '%';

                case ExpressionType.Multiply:
                    return '*';

                case ExpressionType.Negate:
                    return '-';

                case ExpressionType.Not:
                    return "NOT";

                case ExpressionType.NotEqual:
                    if (!rightIsNull)
                    {
                        return "<>";
                    }
                    else
                    {
                        return "IS NOT";
                    }

                case ExpressionType.Or:
                    return '|';

                case ExpressionType.OrElse:
                    return "OR";

                case ExpressionType.Subtract:
                    return '-';

                case ExpressionType.Convert:
                    return "";

                default:
                    throw new Exception(string.Format("Unsupported node type: {0}", nodeType));
            }
        }
    }
}
