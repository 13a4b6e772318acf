using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace QuickBuild.Workspace.Utils {
    /// <summary>
    /// Converts a Boolean value to a <see cref="Visibility"/> value.
    /// </summary>
    [ValueConversion(typeof(Boolean), typeof(Visibility))]
    public sealed class BoolToVisibilityConverter : IValueConverter {
        #region Constructors

        /// <summary>
        /// Constructs an instance of <see cref="BoolToVisibilityConverter"/>.
        /// </summary>
        public BoolToVisibilityConverter() {
            // Set defaults
            TrueValue = Visibility.Visible;
            // Collapsed removes the element from layout; set Hidden to keep its space.
            FalseValue = Visibility.Collapsed;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets/sets the visibility to use for bool
        /// values of <c>true</c>.  Default is <see cref="Visibility.Visible"/>.
        /// </summary>
        public Visibility TrueValue { get; set; }

        /// <summary>
        /// Gets/sets the visibility to use for bool
        /// values of <c>false</c>.  Default is <see cref="Visibility.Collapsed"/>.
        /// </summary>
        public Visibility FalseValue { get; set; }

        #endregion

        #region Implementation of IValueConverter

        /// <summary>
        /// Converts a Boolean value to a <see cref="Visibility"/> value as follows:
        /// <list type="bullet">
        /// <item><description><c>true</c> to <see cref="TrueValue"/></description></item>
        /// <item><description><c>false</c> to <see cref="FalseValue"/></description></item>
        /// </list>
        /// </summary>
        /// <param name="value">The Boolean value produced by the binding source.</param>
        /// <param name="targetType">Unused.</param>
        /// <param name="parameter">Unused.</param>
        /// <param name="culture">Unused.</param>
        /// <returns>The converted <paramref name="value"/>.</returns>
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture) {
            // Null or any non-bool input gives null, not FalseValue.
            return (value is bool) ?
                ((bool)value ? TrueValue : FalseValue) :
                (object)null;
        }

        /// <summary>
        /// Converts a <see cref="Visibility"/> value back to a Boolean value.
        /// </summary>
        /// <param name="value">The <see cref="Visibility"/> instance.</param>
        /// <param name="targetType">Unused.</param>
        /// <param name="parameter">Unused.</param>
        /// <param name="culture">Unused.</param>
        /// <returns><c>true</c> for <see cref="TrueValue"/>, <c>false</c> for <see cref="FalseValue"/>, otherwise <see cref="System.Windows.Data.Binding.DoNothing"/>.</returns>
        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture) {
            // Checked first, so if both values are set equal, ConvertBack always returns true.
            if (object.Equals(value, TrueValue))
                return true;
            if (object.Equals(value, FalseValue))
                return false;
            // Leaves the bound source unchanged for any unmatched visibility.
            return System.Windows.Data.Binding.DoNothing;
        }

        #endregion
    }
}
