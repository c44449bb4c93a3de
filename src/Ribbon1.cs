/*
 * Ribbon tab whose buttons pull server-side exports into a chosen worksheet range, switch the
 * signed-in user, and list documents related to the active workbook. The export and filter lists
 * are fetched after login and cached in fields until the user is changed, which clears them.
 * Fetched data arrives as a DataTable, is copied into a two-dimensional object array with a header
 * row, and is written to Excel in a single range assignment.
 */
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Ribbon;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ExcelAddIn1
{
    public partial class Ribbon1 : RibbonBase
    {
        /// <summary>
        /// Cached export definitions; a null or empty list triggers a refetch on the next
        /// data-button click, and userChangeBtn_Click resets it.
        /// </summary>
        private List<ExportConfigDTO> exports;

        /// <summary>
        /// Cached filters, handled like exports; if the fetch fails it stays null and is passed to
        /// the selector as is.
        /// </summary>
        private List<FilterDTO> filters;

        private IContainer components;

        internal RibbonTab tab1;

        internal RibbonGroup Exportaciones;

        internal RibbonGroup userBox;

        internal RibbonGroup documentGroup; 

        internal RibbonGroup group1;

        internal RibbonLabel version;

        internal RibbonButton button2;

        internal RibbonButton userChangeBtn;

        internal RibbonButton button1;

        private void Ribbon1_Load(object sender, RibbonUIEventArgs e)
        {
        }

        private void button1_Click(object sender, RibbonControlEventArgs e)
        {
        }

        private Range SelectRange(string title, string message)
        {
            // Type 8 makes Excel's InputBox return a Range reference; Cancel returns the boolean
            // false instead, hence the check below.
            object input = Globals.ThisAddIn.Application.InputBox(message, title, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, 8);
            if (input is bool)
            {
                return null;
            }
            return (Range)input;
        }

        private async void button2_Click(object sender, RibbonControlEventArgs e)
        {
            // Short-circuits: an existing session skips the login prompt, and if neither check
            // succeeds the click does nothing.
            if (LoginService.checkLog() || LoginService.doLogin())
            {
                if (this.exports == null || this.exports.Count <= 0)
                {
                    Loading loading = new Loading("Cargando sus exportaciones...");
                    loading.Show();
                    // Fetch errors are swallowed so the loading form still closes; the emptiness
                    // check below then reports that nothing is available.
                    try
                    {
                        ExportService exportService = new ExportService();
                        this.exports = exportService.GetExports();
                    }
                    catch (Exception)
                    {
                    }
                    loading.Close();
                }
                if (this.exports == null || this.exports.Count <= 0)
                {
                    MessageBox.Show("No hay exportaciones para poder usar.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                }
                else
                {
                    if (this.filters == null || this.filters.Count <= 0)
                    {
                        Loading loading = new Loading("Cargando sus filtros...");
                        loading.Show();
                        try
                        {
                            FilterService filterService = new FilterService();
                            this.filters = filterService.GetFilters();
                        }
                        catch (Exception)
                        {
                        }
                        loading.Close();
                    }
                    exportFormatSelector exportFormatSelector = new exportFormatSelector(this.exports, this.filters);
                    if (exportFormatSelector.ShowDialog() == DialogResult.OK)
                    {
                        ExportConfigDTO selectedExport = exportFormatSelector.selectedExport;
                        Range range = this.SelectRange("Rango", "Seleccione donde desea los datos de '" + selectedExport.name + "'");
                        if (range != null)
                        {
                            Loading frm = new Loading("Cargando datos...\n Dependiendo de la información este proceso puede tardar varios minutos");
                            frm.Show();
                            // Only the fetch runs off the UI thread, so the loading form stays
                            // responsive; writing to Excel and the dialogs stay on Excel's thread.
                            try
                            {
                                ExportService exportService = new ExportService();
                                System.Data.DataTable dt = await Task.Run(() => exportService.GetData(selectedExport.uniqueId, exportFormatSelector.selectedFilter));
                                this.WriteDataTable(range, dt);
                            }
                            catch (Exception)
                            {
                                MessageBox.Show("Ha ocurrido un error con su exportación.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                            }
                            // Runs after both success and failure, since the catch does not
                            // rethrow.
                            frm.Close();
                        }
                    }
                }
            }
        }

        private void WriteDataTable(Range range, System.Data.DataTable tbl)
        {
            Microsoft.Office.Interop.Excel.Application application = Globals.ThisAddIn.Application;
            Worksheet worksheet = range.Worksheet;
            // Clearing happens before the empty-result check, so answering Yes wipes the sheet
            // even when no rows are written.
            if (MessageBox.Show("Desea limpiar la hoja?", "Limpiar hoja", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                worksheet.Cells.ClearContents();
            }
            if (tbl.Rows.Count <= 0)
            {
                MessageBox.Show("La consulta no ha devuelto ningún resultado");
            }
            else
            {
                // The target spans one header row plus every data row. For example, a selection
                // starting at row 5, column 2 with 10 rows and 3 columns covers rows 5 to 15 and
                // columns 2 to 4. Only the top-left cell of the user's selection is used.
                object firstCell = worksheet.Cells[range.Row, range.Column];
                object lastCell = worksheet.Cells[range.Row + tbl.Rows.Count, range.Column + tbl.Columns.Count - 1];
                Range target = application.Range[firstCell, lastCell];
                ExportToExcelMasiva(tbl, target);
            }
        }

        public void ExportToExcelMasiva(System.Data.DataTable dt, Range range)
        {
            int rowCount = dt.Rows.Count;
            int columnCount = dt.Columns.Count;
            // Row 0 holds the column names, and data row k goes to array row k+1, matching the
            // extra row reserved in WriteDataTable.
            object[,] array = new object[rowCount + 1, columnCount];

            for (int i = 0; i < dt.Columns.Count; i++)
            {
                array[0, i] = dt.Columns[i].ColumnName;
            }
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                for (int k = 0; k < dt.Rows.Count; k++)
                {
                    array[k + 1, j] = dt.Rows[k].ItemArray[j];
                }
            }
            // A single assignment writes every cell in one interop call; the array has the same
            // number of rows and columns as the range built in WriteDataTable.
            range.Value[Type.Missing] = array;
        }

        private void userChangeBtn_Click(object sender, RibbonControlEventArgs e)
        {
            // Clearing both caches makes the next data request refetch exports and filters for the
            // new user.
            LoginService.changeUser();
            this.exports = null;
            this.filters = null;
        }

        private void button1_Click_1(object sender, RibbonControlEventArgs e)
        {
            if (LoginService.checkLog() || LoginService.doLogin())
            {
                DocumentService documentService = new DocumentService();
                // The active workbook's full path is sent to the service and also handed to the
                // selector dialog.
                string fullName = Globals.ThisAddIn.Application.ActiveWorkbook.FullName;
                Loading loading = new Loading("Cargando sus documentos similares...");
                loading.Show();
                List<MinifiedControllableDTO> myDocuments;
                try
                {
                    myDocuments = documentService.GetMyDocuments(fullName);
                }
                catch (Exception)
                {
                    // On failure the form is closed and the method returns before the selector is
                    // shown.
                    loading.Close();
                    MessageBox.Show("Ha ocurrido un error al cargar sus documentos.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    return;
                }
                loading.Close();
                documentSelector documentSelector = new documentSelector(myDocuments, fullName);
                documentSelector.ShowDialog();
            }
        }

        /// <summary>
        /// The base constructor reads Globals.Factory, so the factory must be assigned before any
        /// Ribbon1 is created.
        /// </summary>
        public Ribbon1() : base(Globals.Factory.GetRibbonFactory())
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the tab with four groups: one button each for data export, user change and
        /// document upload, plus a label showing the version. It also wires the click and load
        /// handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.tab1 = base.Factory.CreateRibbonTab();
            this.Exportaciones = base.Factory.CreateRibbonGroup();
            this.userBox = base.Factory.CreateRibbonGroup();
            this.documentGroup = base.Factory.CreateRibbonGroup();
            this.group1 = base.Factory.CreateRibbonGroup();
            this.version = base.Factory.CreateRibbonLabel();
            this.button2 = base.Factory.CreateRibbonButton();
            this.userChangeBtn = base.Factory.CreateRibbonButton();
            this.button1 = base.Factory.CreateRibbonButton();
            this.tab1.SuspendLayout();
            this.Exportaciones.SuspendLayout();
            this.userBox.SuspendLayout();
            this.documentGroup.SuspendLayout();
            this.group1.SuspendLayout();
            base.SuspendLayout();
            this.tab1.Groups.Add(this.Exportaciones);
            this.tab1.Groups.Add(this.userBox);
            this.tab1.Groups.Add(this.documentGroup);
            this.tab1.Groups.Add(this.group1);
            this.tab1.Label = "Garnonix";
            this.tab1.Name = "tab1";
            this.Exportaciones.Items.Add(this.button2);
            this.Exportaciones.Label = "Exportaciones";
            this.Exportaciones.Name = "Exportaciones";
            this.userBox.Items.Add(this.userChangeBtn);
            this.userBox.Label = "Usuario";
            this.userBox.Name = "userBox";
            this.documentGroup.Items.Add(this.button1);
            this.documentGroup.Label = "Documento";
            this.documentGroup.Name = "documentGroup";
            this.group1.Items.Add(this.version);
            this.group1.Label = "Version";
            this.group1.Name = "group1";
            this.version.Label = "1.0.0.6";
            this.version.Name = "version";
            this.button2.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.button2.Image = Properties.Resources.file;
            this.button2.Label = "Obtener datos";
            this.button2.Name = "button2";
            this.button2.ShowImage = true;
            this.button2.Tag = "";
            this.button2.Click += new RibbonControlEventHandler(this.button2_Click);
            this.userChangeBtn.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.userChangeBtn.Image = Properties.Resources.user;
            this.userChangeBtn.Label = "Cambio de usuario";
            this.userChangeBtn.Name = "userChangeBtn";
            this.userChangeBtn.ShowImage = true;
            this.userChangeBtn.Click += new RibbonControlEventHandler(this.userChangeBtn_Click);
            this.button1.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.button1.Image = Properties.Resources.cloudUpload;
            this.button1.Label = "Subir a GarnoNix";
            this.button1.Name = "button1";
            this.button1.ShowImage = true;
            this.button1.Click += new RibbonControlEventHandler(this.button1_Click_1);
            base.Name = "Ribbon1";
            base.RibbonType = "Microsoft.Excel.Workbook";
            base.Tabs.Add(this.tab1);
            base.Load += new RibbonUIEventHandler(this.Ribbon1_Load);
            this.tab1.ResumeLayout(false);
            this.tab1.PerformLayout();
            this.Exportaciones.ResumeLayout(false);
            this.Exportaciones.PerformLayout();
            this.userBox.ResumeLayout(false);
            this.userBox.PerformLayout();
            this.documentGroup.ResumeLayout(false);
            this.documentGroup.PerformLayout();
            this.group1.ResumeLayout(false);
            this.group1.PerformLayout();
            base.ResumeLayout(false);
        }
    }
}
