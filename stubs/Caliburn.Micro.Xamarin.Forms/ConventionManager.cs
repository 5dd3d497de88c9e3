// Stand-in for Caliburn.Micro.Xamarin.Forms.ConventionManager (the one member used) and
// MessageBinder.CoerceValue: how navigation parameters and action arguments reach properties.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Caliburn.Micro.Xamarin.Forms
{
    public static class ConventionManager
    {
        public static PropertyInfo GetPropertyCaseInsensitive(Type type, string propertyName)
        {
            var property = type.GetProperty(propertyName);
            if (property != null)
                return property;

            return type.GetProperties()
                .FirstOrDefault(p => string.Equals(p.Name, propertyName, StringComparison.OrdinalIgnoreCase));
        }
    }

    public static class MessageBinder
    {
        /// <summary>
        /// Converts a value to the type of the property or parameter it is given to.
        /// </summary>
        public static object CoerceValue(Type destinationType, object providedValue, object context)
        {
            if (providedValue == null)
                return destinationType.IsValueType ? Activator.CreateInstance(destinationType) : null;

            var providedType = providedValue.GetType();
            if (destinationType.IsAssignableFrom(providedType))
                return providedValue;

            var targetType = Nullable.GetUnderlyingType(destinationType) ?? destinationType;
            if (targetType.IsAssignableFrom(providedType))
                return providedValue;

            var converter = TypeDescriptor.GetConverter(targetType);
            if (converter.CanConvertFrom(providedType))
                return converter.ConvertFrom(null, CultureInfo.InvariantCulture, providedValue);

            converter = TypeDescriptor.GetConverter(providedType);
            if (converter.CanConvertTo(targetType))
                return converter.ConvertTo(null, CultureInfo.InvariantCulture, providedValue, targetType);

            if (targetType.IsEnum)
                return Enum.ToObject(targetType, providedValue);

            return Convert.ChangeType(providedValue, targetType, CultureInfo.InvariantCulture);
        }
    }
}
