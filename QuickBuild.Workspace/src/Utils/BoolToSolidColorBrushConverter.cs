/*
 * A WPF value converter that maps a bool to one of two configurable brushes, and maps those
 * brushes back to bool.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace QuickBuild.Workspace.Utils
{
    
    [ValueConversion(typeof(bool), typeof(SolidColorBrush))]
    public class BoolToSolidColorBrushConverter : IValueConverter
    {
        public SolidColorBrush TrueValue { get; set; }

        public SolidColorBrush FalseValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any input that is not a bool, including null, yields null instead of a brush.
            if (!(value is bool))
                return null;

            return (bool)value ? TrueValue : FalseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that matches neither brush returns Binding.DoNothing, which leaves the
            // binding source unchanged.
            if (object.Equals(value, TrueValue))
                return true;
            if (object.Equals(value, FalseValue))
                return false;
            return Binding.DoNothing;
        }
    }
}
