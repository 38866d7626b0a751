// Stand-in for the maker's library Telvonex.Vapix: the first generation's action that flashes the device's status LED.
using System.Collections.Generic;

namespace Telvonex.Vapix.ActionRules.Actions.V1
{
    public class LedControl : Action
    {
        public const string TemplateId = "com.telvonex.action.ledcontrol";

        public LedControl(string name, string color, int interval)
            : base(name, TemplateId, new[]
            {
                new KeyValuePair<string, string>("led", "statusled"),
                new KeyValuePair<string, string>("color", color),
                new KeyValuePair<string, string>("interval", Text(interval))
            })
        {
        }

        internal LedControl(string name, IDictionary<string, string> parameters)
            : base(name, TemplateId, parameters)
        {
        }

        public string Color => Value("color");
    }
}
