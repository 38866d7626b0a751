/*
 * Gives read and write access to the stored list of sites.
 */
using System.Collections.Generic;

namespace CameraCompanion.Sites.Private
{
    public interface ISiteList
    {
        IList<Site> Value { get; set; }
    }
}
