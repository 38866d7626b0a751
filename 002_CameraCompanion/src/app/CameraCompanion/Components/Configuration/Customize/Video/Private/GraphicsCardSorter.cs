/*
 * Orders graphics cards so that cards with equal names compare equal, and cards of the same vendor
 * compare by name, ignoring case. Across vendors, ascending order puts ATI first, then cards of no
 * recognised vendor, then Nvidia, then Intel. Two cards of unrecognised vendors compare equal
 * whatever their names.
 */
using Telvonex.Core.Contracts;
using CameraCompanion.Media.Video.Configuration.Private.GraphicsCards;
using System;
using System.Collections.Generic;

namespace CameraCompanion.Components.Configuration.Customize.Video.Private {
  class GraphicsCardSorter : Comparer<GraphicsCard>{
    public override int Compare(GraphicsCard x, GraphicsCard y) {
      Parameter.RequiresNotNull(x, nameof(x));
      Parameter.RequiresNotNull(y, nameof(y));

      // This exact, case-sensitive name check runs before any vendor test.
      if(x.Name.Equals(y.Name)) {
        return 0;
      }

      if(x.IsIntel() && y.IsIntel()) {
        return string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
      }

      if(x.IsNvidia() && y.IsNvidia()) {
        return string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
      }

      if(x.IsAti() && y.IsAti()) {
        return string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
      }

      // An Intel card compares greater than any card of another vendor, so Intel sorts last in
      // ascending order.
      if(x.IsIntel()) {
        return 1;
      }
      if(y.IsIntel()) {
        return -1;
      }

      if(x.IsNvidia()) {
        return 1;
      }
      if(y.IsNvidia()) {
        return -1;
      }

      if(x.IsAti()) {
        return -1;
      }
      if(y.IsAti()) {
        return 1;
      }
      return 0;
    }
  }
}
