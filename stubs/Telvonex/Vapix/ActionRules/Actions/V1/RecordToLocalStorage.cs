// Stand-in for the maker's library Telvonex.Vapix: the first generation's action that records video to a disk of the device.
using System.Collections.Generic;

namespace Telvonex.Vapix.ActionRules.Actions.V1
{
    public class RecordToLocalStorage : RecordingAction
    {
        public const string TemplateId = "com.telvonex.action.recording.storage";
        private const string UntilActivationEndsName = "until_activation_ends";

        public RecordToLocalStorage(string name, string streamOptions, int preBuffer, int postBuffer, bool recordUntilActivationEnds, string storageId)
            : base(name, TemplateId, streamOptions, preBuffer, postBuffer, storageId,
                new KeyValuePair<string, string>(UntilActivationEndsName, recordUntilActivationEnds ? "1" : "0"))
        {
        }

        internal RecordToLocalStorage(string name, IDictionary<string, string> parameters)
            : base(name, TemplateId, parameters)
        {
        }

        public bool IsRunningAsLongAsActive => Value(UntilActivationEndsName) == "1";
    }
}
