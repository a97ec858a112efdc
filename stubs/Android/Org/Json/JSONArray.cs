// Stand-in for org.json.JSONArray: a list of values written out as JSON text (ToString).
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Org.Json
{
    public class JSONArray : Java.Lang.Object
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        readonly List<string> values = new List<string>();

        /// <summary>
        /// Only strings can be put here, whereas org.json's put also takes numbers, booleans and
        /// objects.
        /// </summary>
        public JSONArray Put(string value)
        {
            values.Add(value);
            return this;
        }

        public int Length()
        {
            return values.Count;
        }

        public override string ToString()
        {
            return JsonSerializer.Serialize(values, options);
        }
    }
}
