using System.Windows;
using System.Windows.Media;

namespace QuickBuild.Workspace.Utils
{
    public static class WpfTreeHelper
    {
        /// <summary>
        /// The element itself or its nearest ancestor of type T, or null when there is none.
        /// </summary>
        public static T TryFindParentOrSelf<T>(DependencyObject element) where T : DependencyObject
        {
            while (element != null && !(element is T))
            {
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }

            return (T)element;
        }
    }
}
