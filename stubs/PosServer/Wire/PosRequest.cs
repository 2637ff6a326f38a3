// Part of the stand-in for the POS back-end (which can't be had here): one request as the
// client's request services send it (form fields sTargetFacade, sTargetAction, dsParams), with
// lenient readers for the serialised DataSet in dsParams.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using PosServer.Data;

namespace PosServer.Wire
{
    /// <summary>
    /// A request to one of the four service endpoints. dsParams is usually a Newtonsoft-serialised
    /// DataSet (<c>{"Table":[{row},...],...}</c>), but may be empty, another JSON object or plain
    /// text (phone requests), so it is parsed lazily and never trusted.
    /// </summary>
    public sealed class PosRequest
    {
        private static readonly JsonNodeOptions NodeOptions = new JsonNodeOptions { PropertyNameCaseInsensitive = true };

        public PosRequest(PosStore data, string endpoint, string facade, string action, string raw)
        {
            Data = data;
            Endpoint = endpoint;
            Facade = facade ?? string.Empty;
            Action = action ?? string.Empty;
            Raw = raw ?? string.Empty;
            Json = Parse(Raw);
        }

        /// <summary>The server's in-memory data.</summary>
        public PosStore Data { get; }

        /// <summary>Last path segment of the endpoint, e.g. NewProcessRequest.</summary>
        public string Endpoint { get; }

        public string Facade { get; }

        public string Action { get; }

        /// <summary>dsParams exactly as received.</summary>
        public string Raw { get; }

        /// <summary>dsParams as a JSON object, or null when it is empty or not a JSON object.</summary>
        public JsonObject? Json { get; }

        private static JsonObject? Parse(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw))
            {
                return null;
            }
            try
            {
                return JsonNode.Parse(raw, NodeOptions) as JsonObject;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>The rows of a table found by name (case-insensitive), or null.</summary>
        public JsonArray? Table(string name)
        {
            if (Json == null)
            {
                return null;
            }
            foreach (var pair in Json)
            {
                if (string.Equals(pair.Key, name, StringComparison.OrdinalIgnoreCase))
                {
                    return pair.Value as JsonArray;
                }
            }
            return null;
        }

        /// <summary>The rows of a table as objects (empty when the table is missing).</summary>
        public IReadOnlyList<JsonObject> Rows(string name)
        {
            var table = Table(name);
            if (table == null)
            {
                return Array.Empty<JsonObject>();
            }
            return table.OfType<JsonObject>().ToList();
        }

        /// <summary>First row of a named table, or null.</summary>
        public JsonObject? FirstRow(string name)
        {
            return Rows(name).FirstOrDefault();
        }

        /// <summary>
        /// First row of the first table whose first row has all the given columns. Used for
        /// tables whose name the client leaves to its DataTable converter (session, paging).
        /// </summary>
        public JsonObject? FirstRowWithColumns(params string[] columns)
        {
            if (Json == null)
            {
                return null;
            }
            foreach (var pair in Json)
            {
                if (pair.Value is JsonArray array && array.FirstOrDefault() is JsonObject row
                    && columns.All(c => HasColumn(row, c)))
                {
                    return row;
                }
            }
            return null;
        }

        /// <summary>
        /// The first non-empty value of a column in any first row, looking at the preferred
        /// tables first and then at every table. Column names are compared case-insensitively
        /// (the client sends both StoreID and StoreId).
        /// </summary>
        public string? FindValue(string column, params string[] preferredTables)
        {
            foreach (var table in preferredTables)
            {
                var value = Cell.String(FirstRow(table), column);
                if (!string.IsNullOrEmpty(value))
                {
                    return value;
                }
            }
            if (Json == null)
            {
                return null;
            }
            foreach (var pair in Json)
            {
                if (pair.Value is JsonArray array && array.FirstOrDefault() is JsonObject row)
                {
                    var value = Cell.String(row, column);
                    if (!string.IsNullOrEmpty(value))
                    {
                        return value;
                    }
                }
            }
            return null;
        }

        private static bool HasColumn(JsonObject row, string column)
        {
            return row.Any(p => string.Equals(p.Key, column, StringComparison.OrdinalIgnoreCase));
        }

        public override string ToString()
        {
            return $"{Endpoint} {Facade}/{Action}";
        }
    }

    /// <summary>
    /// Lenient cell readers: a DataSet cell may be a string, number, bool or null depending on
    /// the column type the client used ("2" or 2, "True" or true).
    /// </summary>
    public static class Cell
    {
        public static JsonNode? Get(JsonObject? row, string column)
        {
            if (row == null)
            {
                return null;
            }
            foreach (var pair in row)
            {
                if (string.Equals(pair.Key, column, StringComparison.OrdinalIgnoreCase))
                {
                    return pair.Value;
                }
            }
            return null;
        }

        public static string? String(JsonObject? row, string column)
        {
            var node = Get(row, column);
            if (node is not JsonValue value)
            {
                return null;
            }
            switch (value.GetValueKind())
            {
                case JsonValueKind.String:
                    return value.GetValue<string>();
                case JsonValueKind.True:
                    return "True";
                case JsonValueKind.False:
                    return "False";
                case JsonValueKind.Number:
                    return value.ToJsonString();
                default:
                    return null;
            }
        }

        public static int? Int(JsonObject? row, string column)
        {
            var text = String(row, column);
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            if (int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var result))
            {
                return result;
            }
            if (decimal.TryParse(text.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out var d))
            {
                return (int)d;
            }
            return null;
        }

        public static decimal? Decimal(JsonObject? row, string column)
        {
            var text = String(row, column);
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            if (decimal.TryParse(text.Trim(), NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out var result))
            {
                return result;
            }
            return null;
        }

        public static bool? Bool(JsonObject? row, string column)
        {
            var text = String(row, column);
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            text = text.Trim();
            if (bool.TryParse(text, out var result))
            {
                return result;
            }
            if (text == "1")
            {
                return true;
            }
            if (text == "0")
            {
                return false;
            }
            return null;
        }
    }
}
