// Stand-in for Excel, the host that loads the add-in: it opens one workbook file, starts the
// add-in as Excel would, and shows the add-in's ribbon tab above a grid of the active sheet.
using ExcelAddIn1;
using Microsoft.Office.Tools.Excel;
using Microsoft.Office.Tools.Ribbon;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ExcelHost
{
    public static class Program
    {
        /// <summary>ExcelHost.exe workbook-file</summary>
        [STAThread]
        public static void Main(string[] args)
        {
            var excel = new Microsoft.Office.Interop.Excel.Application(args[0]);
            new ThisAddIn(new ApplicationFactory(), excel);
            var ribbon = new Ribbon1();
            ribbon.PerformLoad();
            // As Office does, an exception from a click is reported and the window stays up.
            Application.ThreadException += (sender, e) => MessageBox.Show(e.Exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

            var form = new Form { Text = excel.ActiveWorkbook.FullName, Size = new Size(1000, 600) };
            var bar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 110 };
            foreach (RibbonTab tab in ribbon.Tabs)
            {
                bar.Controls.Add(new Label { Text = tab.Label, AutoSize = true, Font = new Font(bar.Font, FontStyle.Bold) });
                foreach (RibbonGroup group in tab.Groups)
                {
                    var box = new GroupBox { Text = group.Label, AutoSize = true };
                    var items = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoSize = true };
                    foreach (RibbonControl item in group.Items)
                    {
                        var button = item as RibbonButton;
                        if (button == null)
                        {
                            items.Controls.Add(new Label { Text = item.Label, AutoSize = true });
                            continue;
                        }
                        var control = new Button { Text = button.Label, Image = button.ShowImage ? button.Image : null, TextImageRelation = TextImageRelation.ImageAboveText, AutoSize = true };
                        control.Click += (sender, e) => button.PerformClick();
                        items.Controls.Add(control);
                    }
                    box.Controls.Add(items);
                    bar.Controls.Add(box);
                }
            }

            var grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, VirtualMode = true, AllowUserToAddRows = false, RowHeadersWidth = 60, ColumnCount = 26, RowCount = 200 };
            for (int column = 0; column < grid.ColumnCount; column++)
            {
                grid.Columns[column].HeaderText = ((char)('A' + column)).ToString();
            }
            for (int row = 0; row < grid.RowCount; row++)
            {
                grid.Rows[row].HeaderCell.Value = (row + 1).ToString();
            }
            grid.CellValueNeeded += (sender, e) => e.Value = excel.ActiveSheet.Cells[e.RowIndex + 1, e.ColumnIndex + 1].Value[Type.Missing];
            // The add-in writes from its worker thread; the grid repaints on its own.
            excel.ActiveSheet.Changed += (sender, e) => grid.BeginInvoke(new Action(grid.Invalidate));
            form.Controls.Add(grid);
            form.Controls.Add(bar);
            Application.Run(form);
        }
    }
}
