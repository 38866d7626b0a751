using System.Windows.Media;

namespace System.Windows
{
    /// <summary>
    /// Provides extensions for Framework element.
    /// </summary>
    public static class VisualTreeHelperExtensions
    {
        /// <summary>
        /// Try to find a parent of a given item.
        /// <para>
        /// If the given element has a type <typeparamref name="T"/> it will be returned as a parent.
        /// </para>
        /// </summary>
        /// <param name="source">The source element.</param>
        /// <typeparam name="T">The type of the parent to be found.</typeparam>
        /// <returns>The found parent, else null.</returns>
        public static T TryFindParent<T>(this DependencyObject source) where T : DependencyObject
        {
            // source itself is never checked; the search begins at its visual parent. A null
            // source throws here.
            var dependencyObject = VisualTreeHelper.GetParent(source);
            if (dependencyObject == null)
            {
                // Reached at the root of the visual tree without finding a T.
                return null;
            }
            var parent = dependencyObject as T;
            if (parent == null)
            {
                // Recurses once per ancestor level and returns the nearest T above source.
                parent = TryFindParent<T>(dependencyObject);
            }
            return parent;
        }

        /// <summary>
        /// Tries, in order, sender itself, the window hosting it, then the application's main
        /// window. Returns null when no Application exists.
        /// </summary>
        public static Window TryFindWindowOwner(this DependencyObject sender)
        {
            var window = sender as Window;
            if (window != null)
            {
                return window;
            }

            var senderWindow = Window.GetWindow(sender);
            if (senderWindow != null)
            {
                return senderWindow;
            }

            if (Application.Current == null)
            {
                return null;
            }

            // MainWindow may itself be null when no window has been set.
            return Application.Current.MainWindow;
        }

        /// <summary>
        /// Tries to find a child on a given parent by the name.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="childName">The name of the child.</param>
        /// <typeparam name="T">The type of the child to search for.</typeparam>
        /// <returns>The child if found, else null.</returns>
        public static T TryFindChild<T>(this DependencyObject parent, string childName = null) where T : DependencyObject
        {
            // Confirm parent is valid. 
            if (parent == null) return null;

            T foundChild = null;

            // Depth-first search in child order; the first match found wins.
            var childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // If the child is not of the request child type child
                var childType = child as T;
                // A child of another type is searched below. Its descendants are checked before
                // its later siblings.
                if (childType == null)
                {
                    // recursively drill down the tree
                    foundChild = TryFindChild<T>(child, childName);

                    // If the child is found, break so we do not overwrite the found child. 
                    if (foundChild != null)
                    {
                        break;
                    }
                    continue;
                }
                
                // With no name given, the first T found depth-first is returned.
                if (!string.IsNullOrEmpty(childName))
                {
                    // If the child's name is set for search
                    var frameworkElement = child as FrameworkElement;
                    // A T that has a different name, or is not a FrameworkElement, is not a match,
                    // but its descendants are still searched.
                    if (frameworkElement == null || frameworkElement.Name != childName)
                    {
                        foundChild = TryFindChild<T>(child, childName);
                        if (foundChild != null)
                        {
                            break;
                        }
                        continue;
                    }
                    // if the child's name is of the request name
                    foundChild = (T)child;
                }
                else
                {
                    // child element found.
                    foundChild = (T)child;
                }
                break;
            }
            return foundChild;
        }
    }
}
