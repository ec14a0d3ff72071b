// Stand-in for the JsonFx-style Json.JsonReader bundled with the UniShare plug-in, written for this build on System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

namespace Json
{
	public static class JsonReader
	{
		// Objects come back as Dictionary<string,object>, arrays as List<object>, numbers as int/long/double.
		public static T Deserialize<T>(string json)
		{
			if (string.IsNullOrEmpty(json))
			{
				return default(T);
			}
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				object value = Convert(doc.RootElement);
				if (value == null || value is T)
				{
					return (T)value;
				}
				return JsonSerializer.Deserialize<T>(json);
			}
		}

		private static object Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
			case JsonValueKind.Object:
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject())
				{
					dict[p.Name] = Convert(p.Value);
				}
				return dict;
			case JsonValueKind.Array:
				List<object> list = new List<object>();
				foreach (JsonElement item in e.EnumerateArray())
				{
					list.Add(Convert(item));
				}
				return list;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				int i;
				long l;
				if (e.TryGetInt32(out i)) return i;
				if (e.TryGetInt64(out l)) return l;
				return e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}
	}
}
