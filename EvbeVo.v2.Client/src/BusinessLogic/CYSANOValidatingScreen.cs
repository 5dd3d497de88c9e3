using EvbeVo.v2.Client.Extensions.Validations;
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace EvbeVo.v2.Client.BusinessLogic
{
    /// <summary>
    /// Screen that forwards validation to its own Validator and raises Error, Errors and HasError
    /// whenever validation runs.
    /// </summary>
    public abstract class CYSANOValidatingScreen : CYSANOScreen, ISupportValidation
    {
        private readonly Validator _validator;

        public CYSANOValidatingScreen() : base()
        {
            _validator = new Validator();
        }

        public string Validate()
        {
            var result = _validator.Validate();
            // Raised after validating so that bindings pick up the new error state.
            NotifyErrorChanged();
            return result;
        }

        #region IDataErrorInfo Members and Related Methods

        public string Error => _validator.Error;

        public bool HasError => _validator.HasError;

        public string this[string columnName]
        {
            get
            {
                // The indexer raises the error properties on every read, so each bound field
                // lookup sends three change notifications.
                NotifyErrorChanged();
                return _validator[columnName];
            }
        }

        /// <summary>
        /// Tries to retrieve the errors dictionary containing the key-value pair
        /// of fields that have errors.
        /// </summary>
        public Dictionary<string, string> Errors => _validator.Errors;

        /// <summary>
        /// Tries to retrieve the validation error message mapped to the specified key.
        /// </summary>
        public string GetErrorMessage(string key)
        {
            // A missing key gives an empty string rather than null.
            if (!Errors.TryGetValue(key, out string errorMessage))
                return String.Empty;

            return errorMessage;
        }

        private void NotifyErrorChanged()
        {
            NotifyOfPropertyChange(() => Error);
            NotifyOfPropertyChange(() => Errors);
            NotifyOfPropertyChange(() => HasError);
        }
        #endregion

        /// <summary>
        /// Add validation rule
        /// </summary>
        /// <param name="expression">Property</param>
        public ValidationRule AddValidationRule<TProperty>(Expression<Func<TProperty>> expression)
        {
            return _validator.AddValidationRule(expression);
        }

        /// <summary>
        /// Remove validation rule
        /// </summary>
        public void RemoveValidationRule<TProperty>(Expression<Func<TProperty>> expression)
        {
            _validator.RemoveValidationRule(expression);
        }
    }
}
