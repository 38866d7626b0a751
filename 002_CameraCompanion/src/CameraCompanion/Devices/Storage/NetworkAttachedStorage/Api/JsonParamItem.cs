/*
 * Holds one parameter for a JSON request body, carrying either a single value or a sequence; the
 * JSON writer emits a scalar when ParamValue is set and otherwise walks ArrayParamValue.
 */
namespace CameraCompanion.Devices.Storage.NetworkAttachedStorage.Api
{
    using System.Collections.Generic;

    using Telvonex.Core.Contracts;

    internal class JsonParamItem
    {
        public JsonParamItem(string name, object paramValue)
        {
            Parameter.RequiresNotNullOrWhiteSpace(name);
            Parameter.RequiresNotNull(paramValue);

            Name = name;
            ParamValue = paramValue;
            ArrayParamValue = null;
        }

        public JsonParamItem(string name, IEnumerable<object> arrayParamValue)
        {
            Parameter.RequiresNotNullOrWhiteSpace(name);
            Parameter.RequiresNotNull(arrayParamValue);

            Name = name;
            ParamValue = null;
            ArrayParamValue = arrayParamValue;
        }

        /// <summary>
        /// Leaves Name null, so the writer emits no property name for this item, and its elements
        /// go straight into the enclosing array or object.
        /// </summary>
        public JsonParamItem(IEnumerable<JsonParamItem> arrayParamValue)
        {
            Parameter.RequiresNotNull(arrayParamValue);

            ParamValue = null;
            ArrayParamValue = arrayParamValue;
        }

        public string Name { get; private set; }

        public object ParamValue { get; private set; }

        public IEnumerable<object> ArrayParamValue { get; private set; }
    }
}
