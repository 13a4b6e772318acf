/*
 * WPF binding converter that turns an int into a bool by comparing it with Value using the chosen
 * Method. For example, with Value 3 and AboveOrEqual, 5 becomes true and 2 becomes false.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace QuickBuild.Prototyping.Utils
{
    public class IntCompareConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any input that is not a boxed int, including null or a boxed long, throws
            // ArgumentException.
            if (!(value is int intValue))
            {
                throw new ArgumentException();
            }

            return Method switch
            {
                CompareConverterMethod.Above => intValue > Value,
                CompareConverterMethod.AboveOrEqual => intValue >= Value,
                CompareConverterMethod.Equal => intValue == Value,
                CompareConverterMethod.BelowOrEqual => intValue <= Value,
                CompareConverterMethod.Below => intValue < Value,
                _ => throw new ArgumentOutOfRangeException(),
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public int Value { get; set; }

        public CompareConverterMethod Method { get; set; }
    }
}
