// Replacement for the JSONObject parser, handing the parsing on to System.Text.Json.
using System.Linq;
using System.Text.Json;

public class JSONObject {
    readonly JsonElement value;

    // Text that is not JSON gives a null value, as the original does.
    public JSONObject(string text) {
        try {
            value = JsonSerializer.Deserialize<JsonElement>(text ?? "");
        } catch(JsonException) {
            value = JsonSerializer.Deserialize<JsonElement>("null");
        }
    }

    JSONObject(JsonElement value) {
        this.value = value;
    }

    // A string as written between its quotes, escapes left in; null for other values.
    public string str {
        get {
            if(value.ValueKind != JsonValueKind.String) return null;
            string raw = value.GetRawText();
            return raw.Substring(1, raw.Length - 2);
        }
    }

    public int Count {
        get {
            if(value.ValueKind == JsonValueKind.Array) return value.GetArrayLength();
            if(value.ValueKind == JsonValueKind.Object) return value.EnumerateObject().Count();
            return 0;
        }
    }

    public JSONObject GetField(string name) {
        JsonElement field;
        return value.ValueKind == JsonValueKind.Object && value.TryGetProperty(name, out field) ? new JSONObject(field) : null;
    }

    public JSONObject this[string name] { get { return GetField(name); } }

    // The index-th element of an array, or the index-th field's value of an object.
    public JSONObject this[int index] {
        get {
            if(value.ValueKind == JsonValueKind.Array) return new JSONObject(value[index]);
            return new JSONObject(value.EnumerateObject().ElementAt(index).Value);
        }
    }

    // The value's JSON as written: a number bare, a string in its quotes.
    public override string ToString() {
        return value.GetRawText();
    }
}
