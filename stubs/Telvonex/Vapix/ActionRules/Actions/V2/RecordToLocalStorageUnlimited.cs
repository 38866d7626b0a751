// Stand-in for the maker's library Telvonex.Vapix: the second generation's action that records to a disk of the device while the rule is active.
using System.Collections.Generic;

namespace Telvonex.Vapix.ActionRules.Actions.V2
{
    public class RecordToLocalStorageUnlimited : RecordingAction
    {
        public const string TemplateId = "com.telvonex.action.unlimited.recording.storage";

        public RecordToLocalStorageUnlimited(string name, string streamOptions, int preBuffer, int postBuffer, string storageId)
            : base(name, TemplateId, streamOptions, preBuffer, postBuffer, storageId)
        {
        }

        internal RecordToLocalStorageUnlimited(string name, IDictionary<string, string> parameters)
            : base(name, TemplateId, parameters)
        {
        }
    }
}
