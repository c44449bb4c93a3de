using Microsoft.Office.Tools.Ribbon;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ExcelAddIn1.Tests
{
    /// <summary>
    /// One test a job, clicking the ribbon that the add-in builds on the Office stand-in.
    /// </summary>
    public class JobTests
    {
        private readonly Ribbon1 ribbon;

        public JobTests()
        {
            // Reading Env.Excel runs Env's static constructor, so the service and the add-in exist
            // before this ribbon is built.
            Assert.NotNull(Env.Excel);
            ribbon = new Ribbon1();
        }

        private static string[] Exports(Form selector)
        {
            // The first combo box's items, which must all be strings, are the exports offered.
            return selector.Controls.OfType<ComboBox>().First().Items.Cast<string>().ToArray();
        }

        [Fact]
        public void StartShowsTheTabWithItsGroupsAndButtons()
        {
            // The add-in's own ribbon is reachable through Globals; the checks below use this
            // test's separate instance.
            Assert.NotNull(Globals.Ribbons.Ribbon1);
            RibbonTab tab = ribbon.Tabs.Single();
            Assert.Equal("Garnonix", tab.Label);
            Assert.Equal(new[] { "Exportaciones", "Usuario", "Documento", "Version" }, tab.Groups.Select(g => g.Label));
            Assert.Equal(new[] { "Obtener datos", "Cambio de usuario", "Subir a GarnoNix", "1.0.0.6" }, tab.Groups.Select(g => g.Items.Single().Label));
            // OfType keeps only buttons, so labels need no image.
            Assert.All(tab.Groups.SelectMany(g => g.Items).OfType<RibbonButton>(), b => Assert.NotNull(b.Image));
        }

        [Fact]
        public void SignInRefusesAnEmptyFieldAndAWrongPasswordAndKeepsTheForm()
        {
            // Cancelling sign-in must leave no token, whatever an earlier test left behind.
            Env.Run(LoginService.changeUser, Env.Cancel);
            Assert.Null(LoginService.token);
            // Answers in turn: an empty password, then OK on the message that keeps the sign-in
            // form, then a wrong password, then OK on Error, then the right password, and finally
            // Cancel on the data dialog that opens once signed in.
            var seen = Env.Run(ribbon.button2.PerformClick, Env.Type("ana/", "Aceptar"), Env.OK, Env.Type("ana/mal", "Aceptar"), Env.OK, Env.Type("ana/ana2026", "Aceptar"), Env.Cancel);
            Assert.Equal(new[] { "Iniciar sesión", "Iniciar sesión", "Iniciar sesión", "Error", "Iniciar sesión", "Obtener datos" }, seen);
            Assert.Equal("ana", LoginService.token.userName);
        }

        [Fact]
        public void ChangeOfUserShowsTheOtherUsersExports()
        {
            Env.SignIn("ana");
            string[] before = null, after = null;
            Env.Run(ribbon.button2.PerformClick, f => { before = Exports(f); f.Close(); });
            Env.Run(ribbon.userChangeBtn.PerformClick, Env.Type("luis/luis2026", "Aceptar"));
            Env.Run(ribbon.button2.PerformClick, f => { after = Exports(f); f.Close(); });
            // Each user sees only their own exports: two for ana, one for luis.
            Assert.Equal(new[] { "Ventas", "Stock" }, before);
            Assert.Equal(new[] { "Clientes" }, after);
        }

        [Fact]
        public void GetDataWritesTypedValuesFromTheChosenCell()
        {
            Env.SignIn("ana");
            var cells = Env.Excel.ActiveSheet.Cells;
            Thread ui = Thread.CurrentThread;
            // A value far from the written range, so clearing the sheet shows as this cell going
            // null.
            cells[40, 9].Value[Type.Missing] = "viejo";
            Action<Form> choose = f =>
            {
                var combos = f.Controls.OfType<ComboBox>().ToList();
                combos[0].SelectedIndex = 0;
                combos[1].SelectedIndex = 1;
                Env.Press(f, "Aceptar");
            };
            // Pressing Aceptar with nothing chosen gives an Exportación message; after OK the
            // export and its second option are chosen, B2 is typed as the range, and Yes clears
            // the sheet on the test's own thread.
            var seen = Env.Run(ribbon.button2.PerformClick, f => Env.Press(f, "Aceptar"), Env.OK, choose, Env.Type("B2", "Aceptar"), f => { Assert.Same(ui, Thread.CurrentThread); Env.Press(f, "Yes"); });
            Assert.Equal(new[] { "Obtener datos", "Exportación", "Obtener datos", "Rango", "Limpiar hoja" }, seen);
            // Reads columns 2 to 6, B to F, of row r, because the range starts at B2.
            Func<int, object[]> row = r => Enumerable.Range(2, 5).Select(c => cells[r, c].Value[Type.Missing]).ToArray();
            Assert.Equal(new object[] { "fecha", "cliente", "unidades", "importe", "pagado" }, row(2));
            // Values come back typed: whole numbers as long, decimals as double, flags as bool,
            // dates as DateTime.
            Assert.Equal(new object[] { new DateTime(2026, 1, 15), "Acme", 3L, 120.5, true }, row(3));
            Assert.Equal(new object[] { new DateTime(2026, 2, 20), "Beta", 10L, 99.0, false }, row(4));
            // Only two data rows, so row 5 stays empty.
            Assert.Equal(new object[5], row(5));
            Assert.Null(cells[40, 9].Value[Type.Missing]);
        }

        [Fact]
        public void UploadsSendTheWorkbookAsNewDocumentThenAsItsNewVersion()
        {
            Env.SignIn("ana");
            // Temp files named tmp* before the uploads; the uploads may add none.
            string[] temp = Directory.GetFiles(Path.GetTempPath(), "tmp*");
            var seen = Env.Run(ribbon.button1.PerformClick, f => Env.Press(f, "Subir como documento nuevo"), Env.OK);
            seen.AddRange(Env.Run(ribbon.button1.PerformClick, f => { f.Controls.OfType<ListBox>().Single().SelectedIndex = 0; Env.Press(f, "Subir como nueva versión"); }, Env.OK));
            Assert.Equal(new[] { "Subir documento", "Documento", "Subir documento", "Documento" }, seen);
            string[] stored = Directory.GetFiles(Env.Store, "*", SearchOption.AllDirectories).Where(p => p.EndsWith("_P&L #3.xlsx")).ToArray();
            Assert.Equal(new[] { "1_P&L #3.xlsx", "2_P&L #3.xlsx" }, stored.Select(Path.GetFileName).OrderBy(n => n));
            // Both stored copies must match the workbook's bytes on disk.
            Assert.All(stored, p => Assert.Equal(File.ReadAllBytes(Env.Excel.ActiveWorkbook.FullName), File.ReadAllBytes(p)));
            Assert.Empty(Directory.GetFiles(Path.GetTempPath(), "tmp*").Except(temp));
            // With a token the service refuses, the upload shows a single Error dialog and no
            // selector.
            LoginService.token.access_token = "revocado";
            Assert.Equal(new[] { "Error" }, Env.Run(ribbon.button1.PerformClick, Env.OK));
        }
    }
}
