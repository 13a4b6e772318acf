/*
 * One-way WPF converter from a boolean to bold or normal font weight.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace QuickBuild.Workspace.Explorer.Views
{
    public class BoolToFontWeightConverter : DependencyObject, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The direct cast throws for a null or non-boolean value.
            return (bool)value ? FontWeights.Bold : FontWeights.Normal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding.DoNothing leaves the source unchanged, so edits never flow back.
            return Binding.DoNothing;
        }
    }
}
