// Stand-in for the maker's library Telvonex.UI (Telvonex.UI.ResourceCache): creates every resource of the application's dictionaries (and their merged ones) now instead of at first use, and freezes the drawing resources (brushes, pens, geometries, images, drawings) so that they are shared without change tracking.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Telvonex.Core.Logging;

namespace Telvonex.UI.ResourceCache
{
    public class ResourceCacheBuilder : IResourceCacheBuilder
    {
        public void BuildCache()
        {
            var application = Application.Current;
            if (application == null)
            {
                Log.Warn("No application: the resource cache is not built");
                return;
            }

            var count = Build(application.Resources);
            Log.Info("Resource cache built: {0} resources", count);
        }

        private static int Build(ResourceDictionary dictionary)
        {
            var count = 0;
            foreach (var merged in dictionary.MergedDictionaries)
            {
                count += Build(merged);
            }

            // Reading a value creates it and replaces the deferred entry, so the keys are copied first.
            var keys = new List<object>();
            foreach (var key in dictionary.Keys)
            {
                keys.Add(key);
            }

            foreach (var key in keys)
            {
                var value = dictionary[key] as Freezable;
                if (value != null && !value.IsFrozen && value.CanFreeze && IsDrawingResource(value))
                {
                    value.Freeze();
                }

                count++;
            }

            return count;
        }

        private static bool IsDrawingResource(Freezable value)
        {
            return value is Brush || value is Pen || value is Geometry || value is ImageSource || value is Drawing;
        }
    }
}
