// Stand-in for the maker's library Telvonex.Vapix: the second generation's action that flashes the device's status LED while the rule is active.
using System.Collections.Generic;

namespace Telvonex.Vapix.ActionRules.Actions.V2
{
    public class LedControlUnlimited : Action
    {
        public const string TemplateId = "com.telvonex.action.unlimited.ledcontrol";

        public LedControlUnlimited(string name, string color, int interval)
            : base(name, TemplateId, new[]
            {
                new KeyValuePair<string, string>("led", "statusled"),
                new KeyValuePair<string, string>("color", color),
                new KeyValuePair<string, string>("interval", Text(interval))
            })
        {
        }

        internal LedControlUnlimited(string name, IDictionary<string, string> parameters)
            : base(name, TemplateId, parameters)
        {
        }

        public string Color => Value("color");
    }
}
