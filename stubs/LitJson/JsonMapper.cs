// Stands in for LitJson (JsonMapper, JsonData): a plain stand-in that hands on to System.Text.Json.
// data["key"] is null for a missing key (or a JSON null, or when the node is no object); ToJson() gives the node's compact JSON;
// ToString() a string node's text, or a number's or bool's JSON text.
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace LitJson {
	public class JsonMapper {
		public static JsonData ToObject(string json) {
			using (JsonDocument doc = JsonDocument.Parse(json)) {
				return new JsonData(doc.RootElement.Clone());
			}
		}
	}

	public class JsonData {
		private JsonElement element;

		internal JsonData(JsonElement element) {
			this.element = element;
		}

		public JsonData this[string key] {
			get {
				JsonElement child;
				// A missing key gives null here, unlike LitJson, which throws.
				if (key == null || element.ValueKind != JsonValueKind.Object || !element.TryGetProperty(key, out child)) return null;
				if (child.ValueKind == JsonValueKind.Null) return null;
				return new JsonData(child);
			}
		}

		public string ToJson() {
			using (MemoryStream stream = new MemoryStream()) {
				JsonWriterOptions options = new JsonWriterOptions();
				options.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options)) {
					element.WriteTo(writer);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		public override string ToString() {
			if (element.ValueKind == JsonValueKind.String) return element.GetString();
			return ToJson();
		}
	}
}
