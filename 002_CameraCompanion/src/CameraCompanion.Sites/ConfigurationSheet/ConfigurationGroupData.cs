/*
 * Pairs a required category name with a list of text entries that starts empty and is filled
 * through CategoryData after construction.
 */
namespace CameraCompanion.Sites.ConfigurationSheet
{
    using System.Collections.Generic;

    using Telvonex.Core.Contracts;

    public class ConfigurationGroupData
    {
        private readonly string category;
        private readonly IList<string> categoryData;

        public ConfigurationGroupData(string category)
        {
            Parameter.RequiresNotNull(category);

            this.category   = category;
            categoryData    = new List<string>();
        }

        public string Category => category;

        public IList<string> CategoryData => categoryData;
    }
}
