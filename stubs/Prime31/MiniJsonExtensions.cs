// Stands in for Prime31's MiniJSON extensions: JSON text to and from Hashtables. Objects come back
// as Hashtable, arrays as ArrayList, numbers as double, as in MiniJSON.
using System.Collections;
using System.Text.Json;

public static class MiniJsonExtensions
{
    public static string toJson(this Hashtable obj)
    {
        return JsonSerializer.Serialize(obj);
    }

    public static Hashtable hashtableFromJson(this string json)
    {
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return Read(doc.RootElement) as Hashtable;
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }

    static object Read(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                Hashtable table = new Hashtable();
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    table[p.Name] = Read(p.Value);
                }
                return table;
            case JsonValueKind.Array:
                ArrayList list = new ArrayList();
                foreach (JsonElement item in e.EnumerateArray())
                {
                    list.Add(Read(item));
                }
                return list;
            case JsonValueKind.String:
                return e.GetString();
            case JsonValueKind.Number:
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
