// Stand-in for Excel's object model (Microsoft.Office.Interop.Excel): a plain in-memory sheet for
// one workbook file, with only the members the add-in and the stand-in host call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public Workbook ActiveWorkbook { get; }
        public Worksheet ActiveSheet { get; } = new Worksheet();
        public RangePair Range { get; } = new RangePair();

        public Application(string workbookFile)
        {
            ActiveWorkbook = new Workbook { FullName = Path.GetFullPath(workbookFile) };
        }

        /// <summary>Type 8 asks for a cell address such as B2; false when cancelled or left empty.</summary>
        public object InputBox(string Prompt, object Title, object Default, object Left, object Top, object HelpFile, object HelpContextID, object Type)
        {
            var text = new TextBox { Dock = DockStyle.Top };
            var ok = new Button { Text = "Aceptar", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            var form = new Form { Text = Title as string, Width = 360, Height = 140, AcceptButton = ok, StartPosition = FormStartPosition.CenterScreen };
            form.Controls.AddRange(new Control[] { ok, text, new Label { Text = Prompt, Dock = DockStyle.Top } });
            form.ActiveControl = text;
            Match m;
            // Only a single cell address such as B2 is taken here, whereas Excel's Type 8 also
            // accepts a multi-cell reference; Default, Left, Top, HelpFile, HelpContextID and Type
            // are ignored, and a Range is returned whatever Type is.
            if (form.ShowDialog() != DialogResult.OK || !(m = Regex.Match(text.Text.Trim().ToUpperInvariant(), "^([A-Z]+)([0-9]+)$")).Success)
            {
                return false;
            }
            int column = m.Groups[1].Value.Aggregate(0, (sum, c) => sum * 26 + c - 'A' + 1);
            return ActiveSheet.Cells[int.Parse(m.Groups[2].Value), column];
        }
    }

    public class Workbook
    {
        public string FullName { get; internal set; }

        /// <summary>Copies the file the workbook was opened from; the stand-in writes no xlsx.</summary>
        public void SaveCopyAs(string Filename)
        {
            File.Copy(FullName, Filename, true);
        }
    }

    public class Worksheet
    {
        internal readonly Dictionary<Tuple<int, int>, object> values = new Dictionary<Tuple<int, int>, object>();

        /// <summary>Raised after cells are written or cleared, on the thread that did it.</summary>
        public event EventHandler Changed;

        public Range Cells { get; }

        public Worksheet()
        {
            Cells = new Range(this, 1, 1, int.MaxValue, int.MaxValue);
        }

        internal void Change(Action<Dictionary<Tuple<int, int>, object>> change)
        {
            lock (values)
            {
                change(values);
            }
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Range
    {
        private readonly int lastRow, lastColumn;

        public Worksheet Worksheet { get; }
        public int Row { get; }
        public int Column { get; }
        public RangeValue Value { get { return new RangeValue { range = this }; } }

        internal Range(Worksheet sheet, int row, int column, int lastRow, int lastColumn)
        {
            Worksheet = sheet;
            Row = row;
            Column = column;
            this.lastRow = lastRow;
            this.lastColumn = lastColumn;
        }

        public Range this[object RowIndex, object ColumnIndex]
        {
            // Both indexes are cast to int, so a column letter, which Excel accepts, throws here.
            get { return new Range(Worksheet, Row + (int)RowIndex - 1, Column + (int)ColumnIndex - 1, Row + (int)RowIndex - 1, Column + (int)ColumnIndex - 1); }
        }

        public void ClearContents()
        {
            Worksheet.Change(values => values.Keys.Where(k => k.Item1 >= Row && k.Item1 <= lastRow && k.Item2 >= Column && k.Item2 <= lastColumn).ToList().ForEach(k => values.Remove(k)));
        }
    }

    public class RangeValue
    {
        internal Range range;

        /// <summary>Reads the top-left cell; a 2-D array is written from it, null and DBNull leaving cells empty.</summary>
        public object this[object RangeValueDataType]
        {
            get
            {
                object value;
                lock (range.Worksheet.values)
                {
                    range.Worksheet.values.TryGetValue(Tuple.Create(range.Row, range.Column), out value);
                }
                return value;
            }
            set
            {
                // Excel fits the written values to the range's own size, but this stub ignores the
                // range's size.
                object[,] array = value as object[,] ?? new object[,] { { value } };
                range.Worksheet.Change(values =>
                {
                    for (int i = 0; i < array.Length; i++)
                    {
                        var key = Tuple.Create(range.Row + i / array.GetLength(1), range.Column + i % array.GetLength(1));
                        object cell = array[i / array.GetLength(1), i % array.GetLength(1)];
                        values.Remove(key);
                        if (cell != null && !(cell is DBNull))
                        {
                            values[key] = cell;
                        }
                    }
                });
            }
        }
    }

    public class RangePair
    {
        /// <summary>The block between two cells of the same sheet.</summary>
        public Range this[object Cell1, object Cell2]
        {
            // Both cells must be Range objects; address strings, which Excel accepts, fail the
            // cast here.
            get { return new Range(((Range)Cell1).Worksheet, ((Range)Cell1).Row, ((Range)Cell1).Column, ((Range)Cell2).Row, ((Range)Cell2).Column); }
        }
    }
}
