// Stand-in for the maker's library Telvonex.Vapix: a group of the device's parameter definitions (param.cgi?action=listdefinitions).
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Telvonex.Vapix.Param.ParameterDefinitions
{
    public class ParameterTree
    {
        public ParameterTree(string name, IList<ParameterTree> groups, NameValueCollection parameters)
        {
            Name = name;
            Groups = groups;
            Parameters = parameters;
        }

        public string Name { get; private set; }

        public IList<ParameterTree> Groups { get; private set; }

        /// <summary>The group's own parameters: name within the group, current value.</summary>
        public NameValueCollection Parameters { get; private set; }
    }
}
