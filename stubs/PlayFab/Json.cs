// Stand-in for the PlayFab client SDK and service (PlayFab.Json): parsed JSON as the SDK hands it over
// (objects, arrays, strings, bools, and numbers as ulong / long / double); ToString() gives the JSON text.
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace PlayFab.Json
{
    public class JsonObject : Dictionary<string, object>
    {
        public override string ToString() { return JsonText.Write(this); }
    }

    public class JsonArray : List<object>
    {
        public override string ToString() { return JsonText.Write(this); }
    }

    internal static class JsonText
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static string Write(object value) { return JsonSerializer.Serialize(value, options); }

        public static object Parse(string text)
        {
            using (JsonDocument doc = JsonDocument.Parse(text)) return Convert(doc.RootElement);
        }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JsonObject o = new JsonObject();
                    foreach (JsonProperty p in e.EnumerateObject()) o[p.Name] = Convert(p.Value);
                    return o;
                case JsonValueKind.Array:
                    JsonArray a = new JsonArray();
                    foreach (JsonElement i in e.EnumerateArray()) a.Add(Convert(i));
                    return a;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    ulong u; long l;
                    if (e.TryGetUInt64(out u)) return u;
                    if (e.TryGetInt64(out l)) return l;
                    return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
