/*
 * Declares a validation contract. It loads ValidationRules for a runtime Type, lists error
 * messages for an entity synchronously, and offers an asynchronous yes-or-no check whose rules
 * argument defaults to null.
 */
using EvbeVo.v2.Client.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.Domain.Services.Interfaces
{
    public interface IValidationService
    {
        Task<List<ValidationRules>> GetValidationRulesForType(Type entityType);
        List<string> ListValidationErrors<T>(T entity, List<ValidationRules> validationRules);
        Task<bool> HasValidationError<T>(T entity, List<ValidationRules> rules = null);
    }
}
