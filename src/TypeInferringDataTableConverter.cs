/*
 * Turns a JSON array of flat objects into a DataTable in two passes. The first pass reads every
 * object into a name-to-value dictionary and records the column names. The second pass picks one
 * type per column from the collected values, then fills the rows, converting each value to its
 * column's type. ReadAndAssert advances the reader and raises an error if the input ends early,
 * and Create builds errors that carry the JSON path and, when known, the line and position.
 * Writing is not supported.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace ExcelAddIn1
{
    /// <summary>
    /// Reads a JSON array of flat objects into a DataTable whose column types come from the values:
    /// long, double (integers mixed with floats), bool, DateTime, else string.
    /// </summary>
    public class TypeInferringDataTableConverter : JsonConverter
    {
        public override bool CanWrite { get { return false; } }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DataTable);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            // Only a top-level array, or null, is accepted as a table.
            if (reader.TokenType != JsonToken.StartArray)
            {
                throw reader.Create("Unexpected JSON token when reading DataTable. Expected StartArray, got {0}.", reader.TokenType);
            }
            // Columns keep the order in which their names first appear.
            var columns = new List<string>();
            var rows = new List<Dictionary<string, object>>();
            reader.ReadAndAssert();
            while (reader.TokenType != JsonToken.EndArray)
            {
                if (reader.TokenType != JsonToken.StartObject)
                {
                    throw reader.Create("Unexpected JSON token when reading DataTable. Expected StartObject, got {0}.", reader.TokenType);
                }
                var row = new Dictionary<string, object>();
                // After StartObject the reader sits on a property name, whose text is read on the
                // next line.
                reader.ReadAndAssert();
                while (reader.TokenType != JsonToken.EndObject)
                {
                    string name = (string)reader.Value;
                    reader.ReadAndAssert();
                    // Cells must be scalars, so a nested object or array anywhere stops the whole
                    // read.
                    if (reader.TokenType == JsonToken.StartObject || reader.TokenType == JsonToken.StartArray)
                    {
                        throw reader.Create("Unexpected JSON token when reading DataTable: {0}.", reader.TokenType);
                    }
                    if (!columns.Contains(name))
                    {
                        columns.Add(name);
                    }
                    // If an object repeats a key, the last value wins and the column is still
                    // listed only once.
                    row[name] = reader.Value;
                    reader.ReadAndAssert();
                }
                rows.Add(row);
                // Steps past EndObject. After the last row the reader is left on EndArray, the
                // final token of the value.
                reader.ReadAndAssert();
            }

            var table = new DataTable();
            foreach (string name in columns)
            {
                // Missing keys and JSON nulls are ignored here, so they do not affect the chosen
                // type.
                var values = rows.Select(r => r.ContainsKey(name) ? r[name] : null).Where(v => v != null).ToList();
                // The checks run in order. Values 1 and 2 give long, 1 and 2.5 give double, and 1
                // and "x" give string, as does a column with only nulls. DateTime applies only
                // when the reader has turned date strings into DateTime values.
                Type type = values.Count == 0 ? typeof(string)
                    : values.All(v => v is long) ? typeof(long)
                    : values.All(v => v is long || v is double) ? typeof(double)
                    : values.All(v => v is bool) ? typeof(bool)
                    : values.All(v => v is DateTime) ? typeof(DateTime) : typeof(string);
                table.Columns.Add(name, type);
            }
            foreach (var row in rows)
            {
                DataRow dataRow = table.NewRow();
                foreach (DataColumn column in table.Columns)
                {
                    object value;
                    // Missing or null cells become DBNull. In a string column, other values become
                    // their invariant-culture text, and long values are widened in a double
                    // column.
                    dataRow[column] = row.TryGetValue(column.ColumnName, out value) && value != null ? Convert.ChangeType(value, column.DataType, CultureInfo.InvariantCulture) : DBNull.Value;
                }
                table.Rows.Add(dataRow);
            }
            return table;
        }
    }

    internal static class JsonSerializationExceptionHelper
    {
        public static JsonSerializationException Create(this JsonReader reader, string format, params object[] args)
        {
            IJsonLineInfo lineInfo = reader as IJsonLineInfo;

            string path = reader?.Path;

            string message = string.Format(CultureInfo.InvariantCulture, format, args);

            // A message ending in a newline is left as it is. Otherwise it is trimmed and given a
            // closing period and a space before the path.
            if (!message.EndsWith(Environment.NewLine, StringComparison.Ordinal))
            {
                message = message.Trim();
                if (!message.EndsWith(".", StringComparison.Ordinal))
                {
                    message += ".";
                }

                message += " ";
            }
            message += string.Format(CultureInfo.InvariantCulture, "Path '{0}'", path);

            if (lineInfo != null && lineInfo.HasLineInfo())
            {
                message += string.Format(CultureInfo.InvariantCulture, ", line {0}, position {1}", lineInfo.LineNumber, lineInfo.LinePosition);
            }

            message += ".";

            return new JsonSerializationException(message);
        }
    }

    internal static class JsonReaderExtensions
    {
        public static void ReadAndAssert(this JsonReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }
            // If Read returns false, the input ended before the table was complete, so the reader
            // is never left without a current token.
            if (!reader.Read())
            {
                throw JsonSerializationExceptionHelper.Create(reader, "Unexpected end when reading JSON.");
            }
        }
    }
}
