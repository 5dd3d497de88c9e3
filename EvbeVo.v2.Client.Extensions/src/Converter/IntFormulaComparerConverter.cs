/*
 * Evaluates a comparison written in the converter parameter, such as ">=18", against a bound int
 * and returns the bool result. Conversion back is not supported.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Extensions.Converter
{
    public class IntFormulaComparerConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var intValue = (int)value;

            // The first run of digits is the operand, so ">=18" gives 18.
            var intToCompare = int.Parse(Regex.Match(parameter as string, @"[0-9]+").Value);

            // Everything before the first digit is the operator, so ">=18" gives ">=". "> 5" gives
            // "> " and "<-3" gives "<-"; neither matches a case, so both return false.
            var equality = Regex.Match(parameter as string, @"^[^0-9]*").Value;

            switch(equality)
            {
                case "==":
                    return intValue == intToCompare;
                case "<>":
                    return intValue != intToCompare;
                case ">=":
                    return intValue >= intToCompare;
                case ">":
                    return intValue > intToCompare;
                case "<":
                    return intValue < intToCompare;
                case "<=":
                    return intValue <= intToCompare;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
