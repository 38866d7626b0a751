// Stand-in for the maker's library Telvonex.Vapix: an action rule of a device (its name, whether it runs, its action, its start event, conditions and schedules).
using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.Core.Contracts;
using Action = Telvonex.Vapix.ActionRules.Actions.Action;

namespace Telvonex.Vapix.ActionRules
{
    public class ActionRule
    {
        public ActionRule(string name, bool isEnabled, Action action, Action failoverAction, TimeSpan? activationTimeout,
            EventDescription startEventDescription, IList<EventDescription> conditionDescriptions, IList<string> scheduleIds)
            : this(null, name, isEnabled, action, failoverAction, activationTimeout, startEventDescription, conditionDescriptions, scheduleIds)
        {
        }

        internal ActionRule(string id, string name, bool isEnabled, Action action, Action failoverAction, TimeSpan? activationTimeout,
            EventDescription startEventDescription, IList<EventDescription> conditionDescriptions, IList<string> scheduleIds)
        {
            Parameter.RequiresNotNullOrWhiteSpace(name, nameof(name));
            Parameter.RequiresNotNull(action, nameof(action));
            Id = id;
            Name = name;
            IsEnabled = isEnabled;
            Action = action;
            FailoverAction = failoverAction;
            ActivationTimeout = activationTimeout;
            StartEventDescription = startEventDescription;
            ConditionDescriptions = (conditionDescriptions ?? new EventDescription[0]).ToList();
            ScheduleIds = (scheduleIds ?? new string[0]).ToList();
        }

        /// <summary>The id the device gave the rule; null for a rule not read from a device.</summary>
        public string Id { get; private set; }

        public string Name { get; private set; }

        public bool IsEnabled { get; private set; }

        public Action Action { get; private set; }

        public Action FailoverAction { get; private set; }

        public TimeSpan? ActivationTimeout { get; private set; }

        public EventDescription StartEventDescription { get; private set; }

        public IList<EventDescription> ConditionDescriptions { get; private set; }

        public IList<string> ScheduleIds { get; private set; }

        public override string ToString()
        {
            return Name + " (" + Action.TemplateId + ", " + (IsEnabled ? "enabled" : "disabled") + ")";
        }
    }
}
