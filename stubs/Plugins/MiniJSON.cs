// Stand-in for MiniJSON (outside code, not served as a package), handing on to System.Text.Json: objects
// come back as Dictionary<string, object>, arrays as List<object>, whole numbers as long, other numbers as
// double, and text that is not JSON (or no text) as null.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace MiniJSON
{
  public static class Json
  {
    public static object Deserialize(string json)
    {
      if (json == null)
        return null;
      try
      {
        using (JsonDocument document = JsonDocument.Parse(json))
        {
          return ToObject(document.RootElement);
        }
      }
      catch (JsonException)
      {
        return null;
      }
    }

    static object ToObject(JsonElement element)
    {
      switch (element.ValueKind)
      {
        case JsonValueKind.Object: return element.EnumerateObject().ToDictionary(p => p.Name, p => ToObject(p.Value));
        case JsonValueKind.Array: return element.EnumerateArray().Select(ToObject).ToList();
        case JsonValueKind.String: return element.GetString();
        case JsonValueKind.Number:
          long whole;
          return element.TryGetInt64(out whole) ? (object)whole : element.GetDouble();
        case JsonValueKind.True: return true;
        case JsonValueKind.False: return false;
        default: return null;
      }
    }

    public static string Serialize(object obj)
    {
      return JsonSerializer.Serialize(obj);
    }
  }
}
