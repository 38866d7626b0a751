// Stand-in for an IP camera's action rules as the camera keeps them (see ActionRulesCgi).
using System.Collections.Generic;
using System.Xml.Linq;

namespace DeviceStandIn
{
    public sealed partial class StandInDevice
    {
        /// <summary>The camera's action rules now (copies of the documents it lists: &lt;ActionRule Id Name Enabled&gt; with its events, schedules and action).</summary>
        public IList<XElement> ActionRules => ActionRulesCgi.Rules(this);
    }
}
