// Stand-in for the maker's library Telvonex.Vapix: what a status rule (the LED that shows a disk is not available) is made of.
using Telvonex.Vapix.ActionRules.Actions;
using Telvonex.Vapix.ActionRules.Actions.V1;
using Telvonex.Vapix.ActionRules.Actions.V2;

namespace Telvonex.Vapix.ActionRules
{
    public static class StatusActionRuleApi
    {
        /// <summary>The disk id of the device's network share.</summary>
        public const string NetworkShareId = "NetworkShare";

        private const string LedActionName = "Status LED";
        private const string LedColor = "red";
        private const int LedInterval = 250;

        public static Action LedActionV1 => new LedControl(LedActionName, LedColor, LedInterval);

        public static Action LedActionV2 => new LedControlUnlimited(LedActionName, LedColor, LedInterval);
    }
}
