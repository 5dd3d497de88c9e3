using System;

namespace EvbeVo.v2.Client.Extensions.Validations
{
    /// <summary>
    /// One rule on one property: the rule is broken while its condition holds, and then shows its
    /// message. Built fluently: AddValidationRule(() => Name).Condition(() => ...).Message("...").
    /// </summary>
    public class ValidationRule
    {
        private Func<bool> mCondition;

        public ValidationRule(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; }

        public string ErrorMessage { get; private set; } = string.Empty;

        /// <summary>
        /// A rule without a condition is never broken.
        /// </summary>
        public bool IsBroken => mCondition?.Invoke() ?? false;

        public ValidationRule Condition(Func<bool> condition)
        {
            mCondition = condition;
            return this;
        }

        public ValidationRule Message(string message)
        {
            ErrorMessage = message;
            return this;
        }
    }
}
