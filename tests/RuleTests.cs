using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ExcelAddIn1.Tests
{
    /// <summary>
    /// The rules and error paths that the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Export id that GetData is asked for below.
        /// </summary>
        private static readonly Guid Ventas = new Guid("5e1b7a00-0000-4000-8000-000000000001");

        private static DataTable Read(string json)
        {
            return JsonConvert.DeserializeObject<DataTable>(json, new TypeInferringDataTableConverter());
        }

        [Fact]
        public void ConverterTypesEachColumnByItsValues()
        {
            // Columns follow first appearance across rows, so e, seen only in the second row,
            // comes last. A column mixing a whole number and a decimal becomes double, text and a
            // number become string (3 becomes "3"), an all-null column becomes string, and a
            // missing key or null gives DBNull.
            DataTable table = Read("[{'n':1,'x':1,'b':true,'d':'2026-01-02T00:00:00','s':'a','z':null},{'x':2.5,'n':null,'b':false,'d':null,'s':3,'e':7}]");
            Assert.Equal("n x b d s z e", string.Join(" ", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
            Assert.Equal(new[] { typeof(long), typeof(double), typeof(bool), typeof(DateTime), typeof(string), typeof(string), typeof(long) }, table.Columns.Cast<DataColumn>().Select(c => c.DataType));
            Assert.Equal(new object[] { 1L, 1.0, true, new DateTime(2026, 1, 2), "a", DBNull.Value, DBNull.Value }, table.Rows[0].ItemArray);
            Assert.Equal(new object[] { DBNull.Value, 2.5, false, DBNull.Value, "3", DBNull.Value, 7L }, table.Rows[1].ItemArray);
            // JSON null gives no table at all, while an empty array gives a table with no rows.
            Assert.Null(Read("null"));
            Assert.Empty(Read("[]").Rows);
        }

        [Theory]
        [InlineData("[{'a':1}", "Unexpected end when reading JSON. Path '[0]', line 1, position 8.")]
        [InlineData("{'a':1}", "Expected StartArray, got StartObject. Path '', line 1, position 1.")]
        [InlineData("[1]", "Expected StartObject, got Integer. Path '[0]', line 1, position 2.")]
        [InlineData("[{'a':[1]}]", "Unexpected JSON token when reading DataTable: StartArray. Path '[0].a', line 1, position 7.")]
        public void ConverterRefusesCutOffOrWronglyShapedJson(string json, string message)
        {
            // EndsWith allows any text in front of the position details.
            Assert.EndsWith(message, Assert.Throws<JsonSerializationException>(() => Read(json)).Message);
        }

        [Fact]
        public void GetDataSendsTheSavedFilterAndTheGivenDates()
        {
            Env.SignIn("ana");
            Func<FilterDTO, int> rows = filter => new ExportService().GetData(Ventas, filter).Rows.Count;
            // No filter gives all three rows; a saved filter id with empty dates, or a start date
            // alone, narrows them to two.
            Assert.Equal(3, rows(null));
            Assert.Equal(2, rows(new FilterDTO { uniqueId = "f17e0000-0000-4000-8000-000000000001", dateFrom = "", dateTo = "" }));
            Assert.Equal(2, rows(new FilterDTO { dateFrom = "2026-02-01", dateTo = "" }));
        }

        [Fact]
        public void AnExpiredTokenIsNoSessionAndEveryServiceThenFails()
        {
            Env.SignIn("ana");
            // The expiry is written in RFC 1123 form, one minute in the past.
            LoginService.token.expires = DateTime.UtcNow.AddMinutes(-1).ToString("r");
            Assert.False(LoginService.checkLog());
            var documents = new DocumentService();
            var calls = new Action[]
            {
                () => new ExportService().GetExports(), () => new FilterService().GetFilters(), () => new ExportService().GetData(Ventas, null),
                () => documents.GetMyDocuments("a.xlsx"), () => documents.uploadNewFile("a.xlsx", new byte[] { 1 }), () => documents.uploadNewVersionFile("a.xlsx", new byte[] { 1 }, Guid.NewGuid())
            };
            // Throws<Exception> demands exactly Exception, not a subclass, with the same message
            // from every service.
            Assert.All(calls, call => Assert.Equal("Algo ocurrió", Assert.Throws<Exception>(call).Message));
        }

        [Fact]
        public void NewVersionWithNoDocumentChosenSaysSoAndStays()
        {
            // The selector gets an empty list; pressing new version shows a Documento message, and
            // after OK the selector stays open until Cancel.
            var seen = Env.Run(() => new documentSelector(new List<MinifiedControllableDTO>(), "a.xlsx").ShowDialog(), f => Env.Press(f, "Subir como nueva versión"), Env.OK, Env.Cancel);
            Assert.Equal(new[] { "Subir documento", "Documento", "Subir documento" }, seen);
        }
    }
}
