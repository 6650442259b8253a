// Replacement for the rest of the SimpleJSON library (its JSONBinaryTag is in src/SimpleJSON/): the
// members the project calls, with the parsing handed on to System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON {
public static class JSON {
	public static JSONNode Parse(string aJSON) {
		using (JsonDocument document = JsonDocument.Parse(aJSON)) {
			return JSONNode.From(document.RootElement.Clone());
		}
	}
}

/// <summary>
/// A value of the document; a missing key gives a node that compares equal to null and reads as
/// empty.
/// </summary>
public class JSONNode {
	protected readonly JsonElement? element;

	protected JSONNode(JsonElement? element) {
		this.element = element;
	}

	internal static JSONNode From(JsonElement? element) {
		return element.HasValue && element.Value.ValueKind == JsonValueKind.Array ? new JSONArray(element) : new JSONNode(element);
	}

	bool IsMissing {
		get { return !element.HasValue || element.Value.ValueKind == JsonValueKind.Null; }
	}

	public JSONNode this[string aKey] {
		get {
			JsonElement value;
			if (element.HasValue && element.Value.ValueKind == JsonValueKind.Object && element.Value.TryGetProperty(aKey, out value))
				return From(value);
			return new JSONNode(null);
		}
	}

	public string Value {
		get {
			if (IsMissing) return string.Empty;
			return element.Value.ValueKind == JsonValueKind.String ? element.Value.GetString() : element.Value.GetRawText();
		}
	}

	public float AsFloat {
		get {
			float f;
			return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f;
		}
	}

	public JSONArray AsArray {
		get { return this as JSONArray ?? new JSONArray(null); }
	}

	public static bool operator ==(JSONNode a, object b) {
		if (b == null) return a is null || a.IsMissing;
		return ReferenceEquals(a, b);
	}

	public static bool operator !=(JSONNode a, object b) {
		return !(a == b);
	}

	public override bool Equals(object obj) {
		return this == obj;
	}

	public override int GetHashCode() {
		return base.GetHashCode();
	}
}

public class JSONArray : JSONNode {
	internal JSONArray(JsonElement? element) : base(element) { }

	public IEnumerator<JSONNode> GetEnumerator() {
		if (!element.HasValue) yield break;
		foreach (JsonElement item in element.Value.EnumerateArray()) yield return From(item);
	}
}
}
