using Newtonsoft.Json;
using System;
using System.Globalization;

namespace ExcelAddIn1
{
    internal static class JsonSerializationExceptionHelper
    {
        /// <summary>
        /// Gives "Unexpected end when reading JSON. Path 'a[0]', line 1, position 5." Line info is
        /// added only when the reader has it.
        /// </summary>
        public static JsonSerializationException Create(this JsonReader reader, string format, params object[] args)
        {
            IJsonLineInfo lineInfo = reader as IJsonLineInfo;

            string path = reader?.Path;

            string message = string.Format(CultureInfo.InvariantCulture, format, args);

            // A message ending in a newline keeps it, so the path starts on a new line.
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
            // A false return from Read means the input ended early. It raises an error instead of
            // stopping silently.
            if (!reader.Read())
            {
                throw JsonSerializationExceptionHelper.Create(reader, "Unexpected end when reading JSON.");
            }
        }
    }
}
