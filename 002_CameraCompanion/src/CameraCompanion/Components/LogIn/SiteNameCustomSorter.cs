/*
 * Orders site names for the site listing relative to a filter string, comparing upper-cased
 * invariant copies so that case is ignored. Names equal to the filter rank first, then names that
 * start with it, then the rest by where the filter occurs in them. Null names sort after any
 * non-null name.
 */
using System;
using System.Collections.Generic;
using Telvonex.Core.Contracts;

namespace CameraCompanion.Components.LogIn
{
	/// <summary>
	/// Sorting algorithm for the site listing, ensuring that exact matches on the current filter appears first,
	/// that sites starting with the filter appears second and that all other matches appears last.
	/// </summary>
	public class SiteNameCustomSorter : IComparer<string>
	{
		private readonly string currentFilter;

		public SiteNameCustomSorter(string currentFilter)
		{
			Parameter.RequiresNotNull(currentFilter, nameof(currentFilter));
			this.currentFilter = currentFilter;
		}

		public int Compare(string x, string y)
		{
			if (x == null)
			{
				return 1;
			}

			if (y == null)
			{
				return -1;
			}

			string xUpperCase = x.ToUpperInvariant();
			string yUpperCase = y.ToUpperInvariant();
			string currentFilterUpperCase = currentFilter.ToUpperInvariant();

			// Exact matches come before everything else, and two exact matches tie at 0. Example
			// with filter "north": "NORTH" comes before "Northgate".
			if (xUpperCase.Equals(currentFilterUpperCase, StringComparison.CurrentCulture))
			{
				return yUpperCase.Equals(currentFilterUpperCase, StringComparison.CurrentCulture) ? 0 : -1;
			}

			if (yUpperCase.Equals(currentFilterUpperCase, StringComparison.CurrentCulture))
			{
				return 1;
			}

			if (xUpperCase.StartsWith(currentFilterUpperCase, StringComparison.CurrentCulture))
			{
				return yUpperCase.StartsWith(currentFilterUpperCase, StringComparison.CurrentCulture) ? 0 : -1;
			}

			if (yUpperCase.StartsWith(currentFilterUpperCase, StringComparison.CurrentCulture))
			{
				return 1;
			}

			// Remaining names are ordered by the position IndexOf reports for the filter, lower
			// position first. With filter "cam", "MyCam" (position 2) comes before "Home Camera"
			// (position 5).
			int xIndex = xUpperCase.IndexOf(currentFilterUpperCase, StringComparison.CurrentCulture);
			int yIndex = yUpperCase.IndexOf(currentFilterUpperCase, StringComparison.CurrentCulture);
			if (xIndex < yIndex)
			{
				return -1;
			}

			if (xIndex > yIndex)
			{
				return 1;
			}

			return 0;
		}
	}
}
