/*
 * Holds string values parsed from a JSON array, one table per object, with the object's ID stored
 * as the table's ID. The indexer returns a Value view over the table's own dictionary. That view
 * parses the stored text on each read and writes text back on each set, so missing or unparsable
 * entries read as empty, 0 or false.
 */
using System.Collections.Generic;
using System.Text.Json;

/// <summary>
/// A named set of values read from the JSON data; a key that was never set reads as "", 0 or false.
/// </summary>
public class PropertyTable
{
    public class Value
    {
        private readonly Dictionary<string, string> values;
        private readonly string key;

        public Value(Dictionary<string, string> values, string key)
        {
            this.values = values;
            this.key = key;
        }

        public string AsString
        {
            get { return values.TryGetValue(key, out string value) ? value : string.Empty; }
            set { values[key] = value; }
        }

        public int AsInt
        {
            get { return int.TryParse(AsString, out int value) ? value : 0; }
            set { AsString = value.ToString(); }
        }

        public bool AsBool
        {
            // Only the exact lowercase text "true" counts. A JSON true is stored through
            // GetRawText as "true", so it reads true; "True" or "1" read false.
            get { return AsString == "true"; }
            set { AsString = value ? "true" : "false"; }
        }
    }

    public string ID { get; private set; }

    private readonly Dictionary<string, string> values = new Dictionary<string, string>();

    public PropertyTable(string id)
    {
        ID = id;
        values["ID"] = id;
    }

    public Value this[string key]
    {
        get { return new Value(values, key); }
    }

    public bool Contains(string key)
    {
        return values.ContainsKey(key);
    }

    /// <summary>
    /// Reads a JSON array of flat objects, each with an "ID", into one table per object.
    /// </summary>
    public static PropertyTable[] Load(string json)
    {
        List<PropertyTable> tables = new List<PropertyTable>();
        using (JsonDocument document = JsonDocument.Parse(json))
        {
            foreach (JsonElement element in document.RootElement.EnumerateArray())
            {
                // The ID must be a JSON string. GetProperty throws when an object has no "ID", and
                // GetString throws when the ID is not a string.
                PropertyTable table = new PropertyTable(element.GetProperty("ID").GetString());
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    // Non-string values keep their raw JSON text: 3 becomes "3", and a nested
                    // object or array becomes its JSON source. A name repeated within an object
                    // keeps its last value.
                    table.values[property.Name] = property.Value.ValueKind == JsonValueKind.String ?
                        property.Value.GetString() : property.Value.GetRawText();
                }
                tables.Add(table);
            }
        }
        return tables.ToArray();
    }
}
