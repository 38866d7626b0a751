// Stand-in for the maker's library Telvonex.Vapix: the second generation's action that records to a disk of the device for a fixed time.
using System.Collections.Generic;

namespace Telvonex.Vapix.ActionRules.Actions.V2
{
    public class RecordToLocalStorageFixed : RecordingAction
    {
        public const string TemplateId = "com.telvonex.action.fixed.recording.storage";

        public RecordToLocalStorageFixed(string name, string streamOptions, int preBuffer, int postBuffer, string storageId)
            : base(name, TemplateId, streamOptions, preBuffer, postBuffer, storageId)
        {
        }

        internal RecordToLocalStorageFixed(string name, IDictionary<string, string> parameters)
            : base(name, TemplateId, parameters)
        {
        }
    }
}
