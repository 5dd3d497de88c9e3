/*
 * Checks entities against ValidationRules rows whose Entity matches the type name, ignoring case.
 * ListValidationErrors runs every applicable rule and collects localized messages.
 * HasValidationError applies the same checks but returns true at the first failure, and loads the
 * rules itself when none are passed. Target properties are found by reflection on the entity's
 * runtime type and matched to the rule's Property name, ignoring case.
 */
using EvbeVo.v2.Client.Localization;

namespace EvbeVo.v2.Client.Domain.Services
{
    using EvbeVo.v2.Client.Domain.Entities;
    using EvbeVo.v2.Client.Domain.Services.Interfaces;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class ValidationService : IValidationService
    {
        private readonly IGenericDataService<ValidationRules> mValidationRuleService;

        public ValidationService(IGenericDataService<ValidationRules> validationRuleService)
        {
            mValidationRuleService = validationRuleService ?? throw new ArgumentNullException(nameof(validationRuleService));
        }

        public Task<List<ValidationRules>> GetValidationRulesForType(Type entityType)
        {
            // Only the short type name is compared, without its namespace, so types that share a
            // name across namespaces get the same rules.
            return mValidationRuleService.GetAllAsync(x => x.Entity.ToLower() == entityType.Name.ToLower());
        }

        public List<string> ListValidationErrors<T>(T entity, List<ValidationRules> validationRules)
        {
            List<string> errorMessageList = new List<string>();

            foreach (ValidationRules rule in validationRules)
            {
                // A rule that names no property is skipped and produces no message.
                if (string.IsNullOrWhiteSpace(rule.Property))
                {
                    continue;
                }

                // GetType is the runtime type, so properties declared on a subclass can also be
                // matched.
                var properties = entity.GetType().GetProperties();

                // A rule bound to a key only applies to entities carrying that key.
                if (rule.CheckKey.HasValue && !properties.Any(q =>
                        (q.PropertyType == typeof(Guid) || q.PropertyType == typeof(Guid?))
                        && q.GetValue(entity)?.ToString() == rule.CheckKey?.ToString()))
                {
                    continue;
                }

                var blockValues = new List<KeyValuePair<string, string>>(0);
                if (!string.IsNullOrWhiteSpace(rule.BlockValues))
                {
                    // The JSON is a list of key/value pairs. Each Key is a fragment to block and
                    // each Value is the text shown. Malformed JSON makes the deserializer throw
                    // out of this method.
                    blockValues = JsonConvert.DeserializeObject<List<KeyValuePair<string, string>>>(rule.BlockValues);
                }

                // If no property matches, value stays null. A mandatory rule then reports the
                // property as empty. For example, Property "name" matches a property called Name.
                var property = properties.Where(x => x.Name.ToLower() == rule.Property.ToLower()).FirstOrDefault();
                var value = property?.GetValue(entity);

                // A value whose text form is blank counts as empty, such as a string of spaces or
                // a null nullable value.
                if (rule.Mandatory && (value == null || string.IsNullOrWhiteSpace(value?.ToString())))
                {
                    // The message uses the rule's PropertyName for display, not the Property used
                    // for the lookup.
                    errorMessageList.Add(string.Format(AppResources.XMayNotBeEmpty, rule.PropertyName) ?? "");
                }

                // This is a substring match on the value, so with key "ab" the value "xaby" is
                // blocked and the first such pair's text is shown.
                if (value != null && !string.IsNullOrWhiteSpace(value.ToString()) && blockValues.Any(q => value.ToString().Contains(q.Key)))
                {
                    errorMessageList.Add(rule.PropertyName + " " + AppResources.Contains.ToLower() + " " + blockValues.FirstOrDefault(q => value.ToString().Contains(q.Key)).Value);
                }
            }

            return errorMessageList;
        }

        public async Task<bool> HasValidationError<T>(T entity, List<ValidationRules> rules = null)
        {
            // This uses the compile-time type T. When T is a base type, the base type's rules are
            // loaded, even though the properties are read from the runtime type.
            var entityName = typeof(T).Name.ToLower();
            // Rules passed in skip the lookup. An empty list passed in means no error is reported.
            List<ValidationRules> validationRules = rules ?? await mValidationRuleService.GetAllAsync(x => x.Entity.ToLower() == entityName);

            foreach (ValidationRules rule in validationRules)
            {
                if (string.IsNullOrWhiteSpace(rule.Property))
                {
                    continue;
                }

                var properties = entity.GetType().GetProperties();

                // A rule bound to a key only applies to entities carrying that key.
                if (rule.CheckKey.HasValue && !properties.Any(q =>
                        (q.PropertyType == typeof(Guid) || q.PropertyType == typeof(Guid?))
                        && q.GetValue(entity)?.ToString() == rule.CheckKey?.ToString()))
                {
                    continue;
                }

                var blockValues = new List<KeyValuePair<string, string>>(0);
                if (!string.IsNullOrWhiteSpace(rule.BlockValues))
                {
                    blockValues = JsonConvert.DeserializeObject<List<KeyValuePair<string, string>>>(rule.BlockValues);
                }

                var property = properties.Where(x => x.Name.ToLower() == rule.Property.ToLower()).FirstOrDefault();
                var value = property?.GetValue(entity);

                if (rule.Mandatory && (value == null || string.IsNullOrWhiteSpace(value?.ToString())))
                {
                    // Stops at the first failed rule, so later rules are not evaluated.
                    return true;
                }

                if (value != null && !string.IsNullOrWhiteSpace(value.ToString()) && blockValues.Any(q => value.ToString().Contains(q.Key)))
                {
                    return true;
                }
            }

            // Reached only when every applicable rule passes.
            return false;
        }
    }
}
