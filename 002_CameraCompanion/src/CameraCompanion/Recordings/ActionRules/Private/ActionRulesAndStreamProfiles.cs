/*
 * Holds a set of action rules together with a set of stream profiles, so both can be passed around
 * as one value.
 */
using System.Collections.Generic;
using System.Linq;
using Telvonex.Core.Contracts;
using CameraCompanion.Media.StreamProfiles;
using Telvonex.Vapix.ActionRules;

namespace CameraCompanion.Recordings.ActionRules.Private
{
    internal class ActionRulesAndStreamProfiles
    {
        public ActionRulesAndStreamProfiles(IEnumerable<ActionRule> actionRules, IEnumerable<StreamProfile> streamProfiles)
        {
            // Both sequences must be non-null, so callers pass an empty sequence instead of null.
            Parameter.RequiresNotNull(actionRules);
            Parameter.RequiresNotNull(streamProfiles);

            this.ActionRules = actionRules;
            StreamProfiles = streamProfiles;
        }

        public IEnumerable<ActionRule> ActionRules { get; private set; }
        public IEnumerable<StreamProfile> StreamProfiles { get; private set; }

        /// <summary>
        /// Returns a new instance with two empty sequences, which meets the constructor's non-null
        /// checks.
        /// </summary>
        public static ActionRulesAndStreamProfiles Empty()
            => new ActionRulesAndStreamProfiles(Enumerable.Empty<ActionRule>(), Enumerable.Empty<StreamProfile>());
    }
}
