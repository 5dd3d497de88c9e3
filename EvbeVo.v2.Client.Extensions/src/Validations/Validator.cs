using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace EvbeVo.v2.Client.Extensions.Validations
{
    /// <summary>
    /// Holds the validation rules of a screen, per property. Every read of Error, HasError, Errors
    /// or the indexer checks the rules against the current values.
    /// </summary>
    public class Validator : ISupportValidation
    {
        private readonly List<ValidationRule> mRules = new List<ValidationRule>();

        public ValidationRule AddValidationRule<TProperty>(Expression<Func<TProperty>> expression)
        {
            var rule = new ValidationRule(GetPropertyName(expression));
            mRules.Add(rule);
            return rule;
        }

        /// <summary>
        /// Removes every rule of the property.
        /// </summary>
        public void RemoveValidationRule<TProperty>(Expression<Func<TProperty>> expression)
        {
            var propertyName = GetPropertyName(expression);
            mRules.RemoveAll(r => r.PropertyName == propertyName);
        }

        public string Validate()
        {
            return Error;
        }

        /// <summary>
        /// Property name to the messages of its broken rules, one a line, in the order the rules
        /// were added.
        /// </summary>
        public Dictionary<string, string> Errors =>
            mRules.Where(r => r.IsBroken)
                  .GroupBy(r => r.PropertyName)
                  .ToDictionary(g => g.Key, g => string.Join(Environment.NewLine, g.Select(r => r.ErrorMessage)));

        public bool HasError => mRules.Any(r => r.IsBroken);

        /// <summary>
        /// All messages of the broken rules, one a line; empty when every rule holds.
        /// </summary>
        public string Error => string.Join(Environment.NewLine, Errors.Values);

        public string this[string columnName] =>
            Errors.TryGetValue(columnName, out var message) ? message : string.Empty;

        private static string GetPropertyName<TProperty>(Expression<Func<TProperty>> expression)
        {
            if (expression.Body is MemberExpression member)
            {
                return member.Member.Name;
            }
            throw new ArgumentException("The expression must select a property, such as () => Name.", nameof(expression));
        }
    }
}
