/*
 * Answers, for the event topics a camera reports, whether one particular storage topic is among
 * them. Each public method passes its own topic expression from RuleConditionApi to one shared
 * check.
 */
using System.Collections.Generic;
using System.Linq;
using Telvonex.Core.Contracts;
using Telvonex.Vapix.ActionRules;
using Telvonex.Vapix.ActionRules.Events;

namespace CameraCompanion.Recordings.ActionRules.Private
{
    /// <summary>
    /// Tells which storage events a camera offers, so that recording and status rules are made on the events it has.
    /// </summary>
    internal class RuleConditionExistService : IRuleConditionExistService
    {
        public bool SupportsStorageDisruptionEvent(IEnumerable<Topic> availableConditions)
        {
            return Offers(availableConditions, RuleConditionApi.StorageDisruptionTopic);
        }

        public bool SupportsStorageAvailableEvent(IEnumerable<Topic> availableConditions)
        {
            return Offers(availableConditions, RuleConditionApi.StorageAvailableTopic);
        }

        public bool SupportsStorageLockedEvent(IEnumerable<Topic> availableConditions)
        {
            return Offers(availableConditions, RuleConditionApi.StorageLockedTopic);
        }

        public bool SupportsStorageFullEvent(IEnumerable<Topic> availableConditions)
        {
            return Offers(availableConditions, RuleConditionApi.StorageFullTopic);
        }

        private static bool Offers(IEnumerable<Topic> availableConditions, string topicExpression)
        {
            // The list must not be null; it is checked here before Any walks it.
            Parameter.RequiresNotNull(availableConditions, nameof(availableConditions));
            // Topics match only by exact, case-sensitive string equality of the expression. An
            // empty list gives false, and a topic listed twice changes nothing.
            return availableConditions.Any(topic => topic.TopicExpression == topicExpression);
        }
    }
}
