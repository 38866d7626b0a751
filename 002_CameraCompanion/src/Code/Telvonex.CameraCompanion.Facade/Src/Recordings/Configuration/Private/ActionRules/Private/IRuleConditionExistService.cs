/*
 * Checks a list of available event topics for support of four storage events: disruption,
 * available, locked and full. Each check is synchronous and returns a flag.
 */
using System.Collections.Generic;
using Telvonex.Vapix.ActionRules.Events;

namespace CameraCompanion.Recordings.ActionRules
{
    public interface IRuleConditionExistService
    {
        bool SupportsStorageDisruptionEvent(IEnumerable<Topic> availableConditions);
        bool SupportsStorageAvailableEvent(IEnumerable<Topic> availableConditions);
        bool SupportsStorageLockedEvent(IEnumerable<Topic> availableConditions);
        bool SupportsStorageFullEvent(IEnumerable<Topic> availableConditions);
    }
}
