// Stand-in for the maker's library Telvonex.Vapix: an action of an action rule, made from one of the device's action templates and its parameters.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Telvonex.Core.Contracts;
using Telvonex.Vapix.ActionRules.Actions.V1;
using Telvonex.Vapix.ActionRules.Actions.V2;

namespace Telvonex.Vapix.ActionRules.Actions
{
    public abstract class Action
    {
        protected Action(string name, string templateId, IEnumerable<KeyValuePair<string, string>> parameters)
        {
            Parameter.RequiresNotNull(name, nameof(name));
            Parameter.RequiresNotNullOrWhiteSpace(templateId, nameof(templateId));
            Name = name;
            TemplateId = templateId;
            Parameters = parameters.ToDictionary(pair => pair.Key, pair => pair.Value ?? string.Empty);
        }

        public string Name { get; private set; }

        /// <summary>The action template the action is made from (the device lists the ones it has).</summary>
        public string TemplateId { get; private set; }

        /// <summary>The template's parameters, as the device keeps them.</summary>
        public IReadOnlyDictionary<string, string> Parameters { get; private set; }

        protected string Value(string name)
        {
            string value;
            return Parameters.TryGetValue(name, out value) ? value : null;
        }

        protected int IntValue(string name)
        {
            int value;
            return int.TryParse(Value(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        protected static string Text(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>The action of a template, as read from a device.</summary>
        internal static Action Create(string name, string templateId, IDictionary<string, string> parameters)
        {
            switch (templateId)
            {
                case RecordToLocalStorage.TemplateId:
                    return new RecordToLocalStorage(name, parameters);
                case RecordToLocalStorageUnlimited.TemplateId:
                    return new RecordToLocalStorageUnlimited(name, parameters);
                case RecordToLocalStorageFixed.TemplateId:
                    return new RecordToLocalStorageFixed(name, parameters);
                case LedControl.TemplateId:
                    return new LedControl(name, parameters);
                case LedControlUnlimited.TemplateId:
                    return new LedControlUnlimited(name, parameters);
                default:
                    return new TemplateAction(name, templateId, parameters);
            }
        }

        /// <summary>An action of a template the library has no class for.</summary>
        private sealed class TemplateAction : Action
        {
            public TemplateAction(string name, string templateId, IEnumerable<KeyValuePair<string, string>> parameters)
                : base(name, templateId, parameters)
            {
            }
        }
    }

    /// <summary>The parameters the recording templates share: stream options, buffers and the disk.</summary>
    public abstract class RecordingAction : Action
    {
        internal const string StreamOptionsName = "stream_options";
        internal const string PreBufferName = "pre_duration";
        internal const string PostBufferName = "post_duration";
        internal const string StorageIdName = "storage_id";

        protected RecordingAction(string name, string templateId, string streamOptions, int preBuffer, int postBuffer, string storageId,
            params KeyValuePair<string, string>[] more)
            : base(name, templateId, new[]
            {
                new KeyValuePair<string, string>(StreamOptionsName, streamOptions),
                new KeyValuePair<string, string>(PreBufferName, Text(preBuffer)),
                new KeyValuePair<string, string>(PostBufferName, Text(postBuffer)),
                new KeyValuePair<string, string>(StorageIdName, storageId)
            }.Concat(more))
        {
        }

        protected RecordingAction(string name, string templateId, IDictionary<string, string> parameters)
            : base(name, templateId, parameters)
        {
        }

        public string StreamOptions => Value(StreamOptionsName);

        /// <summary>Milliseconds recorded before the rule starts.</summary>
        public int PreBuffer => IntValue(PreBufferName);

        /// <summary>Milliseconds recorded after the rule ends.</summary>
        public int PostBuffer => IntValue(PostBufferName);

        public string StorageId => Value(StorageIdName);
    }
}
