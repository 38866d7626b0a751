/*
 * Builds compact JSON-RPC 2.0 request bodies for NAS calls. The parameter factories turn a
 * NewNasUser into a list of JsonParamItem entries. BuildJsonMethodPostData opens the request with
 * the admin credentials inside params, appends each entry through the recursive WriteParamValues,
 * then closes both objects. For example, method m with no entries yields
 * {"jsonrpc":"2.0","id":"1","method":"m","params":{"admin_username":"u","admin_password":"p"}}.
 */
namespace CameraCompanion.Devices.Storage.NetworkAttachedStorage.Api
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Text;

    using Telvonex.Core.Contracts;
    using Newtonsoft.Json;

    internal class JsonUtilities
    {
        public static IEnumerable<JsonParamItem> CreateUserModifyParams(NewNasUser user)
        {
            Parameter.RequiresNotNullOrWhiteSpace(user.UserName);
            Parameter.Requires(user.QuotaSizeMB >= 0);

            // The user goes under target_username here, while the add variant uses username. The
            // optional fields below are added only when set, so unset values are left out of the
            // request.
            var result = new List<JsonParamItem> { new JsonParamItem("target_username", user.UserName) };

            if (!string.IsNullOrEmpty(user.Password))
            {
                result.Add(new JsonParamItem("password", user.Password));
            }

            if (NewNasUser.Description != null)
            {
                result.Add(new JsonParamItem("description", NewNasUser.Description));
            }

            if (user.ShareNamesWithReadWriteAccess != null)
            {
                result.Add(new JsonParamItem("share_names_with_read_access", user.ShareNamesWithReadWriteAccess));
            }

            if (user.ShareNamesWithReadWriteAccess != null)
            {
                result.Add(new JsonParamItem("share_names_with_write_access", user.ShareNamesWithReadWriteAccess));
            }

            if (user.QuotaSizeMB >= 0)
            {
                // The quota is passed through Convert.MbToGb, so the request carries its result
                // rather than the megabyte figure.
                result.Add(new JsonParamItem("quota_size", Convert.MbToGb(user.QuotaSizeMB)));
            }

            return result;
        }
        
        /// <summary>
        /// Always yields all six entries. Each value passes the JsonParamItem constructor guards,
        /// so a null password or share list reaches RequiresNotNull instead of being skipped as in
        /// the modify variant.
        /// </summary>
        public static IEnumerable<JsonParamItem> CreateUserAddParams(NewNasUser user)
        {
            Parameter.RequiresNotNullOrWhiteSpace(user.UserName);
            Parameter.Requires(user.QuotaSizeMB >= 0);

            return new List<JsonParamItem>
            {
                new JsonParamItem("username", user.UserName),
                new JsonParamItem("password", user.Password),
                new JsonParamItem("description", NewNasUser.Description),
                new JsonParamItem("share_names_with_read_access", user.ShareNamesWithReadWriteAccess),
                new JsonParamItem("share_names_with_write_access", user.ShareNamesWithReadWriteAccess),
                new JsonParamItem("quota_size", Convert.MbToGb(user.QuotaSizeMB)) 
            };
        }

        public static string BuildJsonMethodPostData(NasCredential adminCredential, string method)
        {
            // Delegates with an empty list, giving a request whose params holds only the admin
            // credentials.
            return BuildJsonMethodPostData(adminCredential, method, new List<JsonParamItem>());
        }

        public static string BuildJsonMethodPostData(
            NasCredential adminCredential,
            string method,
            IEnumerable<JsonParamItem> methodParams)
        {
            var stringBuilder = new StringBuilder();

            // An empty admin name is rejected before any JSON is written; the NasCredential
            // constructor only guards against null, and UserName stays settable afterwards.
            if (adminCredential.UserName.Length == 0)
            {
                throw new NasAuthenticationException("Admin username not set.", null);
            }

            try
            {
                using (var stringWriter = new StringWriter(stringBuilder, CultureInfo.InvariantCulture))
                using (JsonWriter writer = new JsonTextWriter(stringWriter))
                {
                    StartJsonBuffaloCommand(adminCredential, method, writer);
                    
                    foreach (JsonParamItem param in methodParams)
                    {
                        WriteParamValues(param, writer);
                    }
                    
                    EndJsonBuffaloCommand(writer);
                }
            }
            catch (JsonWriterException ex)
            {
                // Only JsonWriterException is wrapped as NasProtocolException; other exceptions
                // from the writers propagate unchanged.
                throw new NasProtocolException("Error building Json response", ex);
            }
            
            // The builder is read only after both writers are disposed at the end of the using
            // block.
            return stringBuilder.ToString();
        }

        private static void StartJsonBuffaloCommand(NasCredential adminCredential, string methodName, JsonWriter writer)
        {
            writer.Formatting = Formatting.None;
            writer.WriteStartObject();

            writer.WritePropertyName("jsonrpc");
            writer.WriteValue("2.0");

            writer.WritePropertyName("id");
            writer.WriteValue("1");

            writer.WritePropertyName("method");
            writer.WriteValue(methodName);

            writer.WritePropertyName("params");
            // The params object is left open here so the caller's entries land beside the admin
            // fields; EndJsonBuffaloCommand closes it, so the two must be called as a pair.
            writer.WriteStartObject();

            writer.WritePropertyName("admin_username");
            writer.WriteValue(adminCredential.UserName);

            writer.WritePropertyName("admin_password");
            writer.WriteValue(adminCredential.Password);
        }

        private static void EndJsonBuffaloCommand(JsonWriter writer)
        {
            writer.WriteEndObject(); // params
            writer.WriteEndObject(); // request
        }

        private static void WriteParamValues(object parameter, JsonWriter writer)
        {
            // Sequence elements arrive as plain objects; anything that is not a JsonParamItem is
            // written through a string cast.
            var param = parameter as JsonParamItem;
            
            if (param == null)
            {
                writer.WriteValue(parameter as string);
                return;
            }

            if (param.Name != null)
            {
                writer.WritePropertyName(param.Name);
            }

            // A scalar takes precedence over a sequence; sequence elements are written
            // recursively, e.g. share names ["a","b"] become
            // "share_names_with_read_access":["a","b"].
            if (param.ParamValue != null)
            {
                writer.WriteValue(param.ParamValue);
            }
            else if (param.ArrayParamValue != null)
            {
                StartArray(param, writer);

                foreach (var element in param.ArrayParamValue)
                {
                    WriteParamValues(element, writer);
                }

                EndArray(param, writer);
            }
        }

        private static void StartArray(JsonParamItem arrayObject, JsonWriter writer)
        {
            if (IsObjectArrayObject(arrayObject))
            {
                writer.WriteStartObject();
            }
            else
            {
                writer.WriteStartArray();
            }
        }

        private static void EndArray(JsonParamItem arrayObject, JsonWriter writer)
        {
            if (IsObjectArrayObject(arrayObject))
            {
                writer.WriteEndObject();
            }
            else
            {
                writer.WriteEndArray();
            }
        }

        /// <summary>
        /// Decides from the first element only: a named JsonParamItem there makes the sequence a
        /// JSON object, e.g. [Item("k","v")] gives {"k":"v"}; an empty sequence or other first
        /// element gives a JSON array.
        /// </summary>
        private static bool IsObjectArrayObject(JsonParamItem arrayObject)
        {
            if (arrayObject.ArrayParamValue == null)
            {
                return false;
            }

            foreach (var obj in arrayObject.ArrayParamValue)
            {
                var param = obj as JsonParamItem;
                return param != null && string.IsNullOrEmpty(param.Name) == false;
            }

            return false;
        }
    }
}
