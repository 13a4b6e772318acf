using System;
using System.Globalization;
using System.Windows.Data;

namespace QuickBuild.Workspace.Utils
{
    /// <summary>
    /// Converts a value to true when it is set and to false when it is null.
    /// </summary>
    [ValueConversion(typeof(object), typeof(bool))]
    public class NullToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
