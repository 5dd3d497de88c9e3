/*
 * Extends IDataErrorInfo with adding and removing validation rules, each keyed by a lambda
 * expression that selects a property, and with a Validate call returning a string.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace EvbeVo.v2.Client.Extensions.Validations
{
    public interface ISupportValidation: IDataErrorInfo
    {
        ValidationRule AddValidationRule<TProperty>(Expression<Func<TProperty>> expression);

        void RemoveValidationRule<TProperty>(Expression<Func<TProperty>> expression);

        string Validate();
    }
}
