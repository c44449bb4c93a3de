/*
 * Fills one list with the caller's exports and another with its filters behind a blank entry, and
 * picking a filter presets the two optional date pickers. On Aceptar an export is required, then
 * selectedExport and selectedFilter are set for the caller to read once the dialog returns OK;
 * Cancelar leaves them untouched. selectedFilter is rebuilt from the pickers, so dates edited
 * after choosing a filter win over the saved ones.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace ExcelAddIn1
{
    /// <summary>
    /// Chooses an export and, optionally, a saved filter and the dates Desde and Hasta.
    /// </summary>
    public class exportFormatSelector : Form
    {
        public ExportConfigDTO selectedExport;

        /// <summary>
        /// The chosen filter's uniqueId and the dates as yyyy-MM-dd; null when neither was given.
        /// </summary>
        public FilterDTO selectedFilter;

        private readonly List<ExportConfigDTO> exports;

        private readonly List<FilterDTO> filters;

        private ComboBox exportCombo;

        private ComboBox filterCombo;

        private DateTimePicker fromPicker;

        private DateTimePicker toPicker;

        private Button acceptButton;

        private Button cancelButton;

        public exportFormatSelector(List<ExportConfigDTO> exports, List<FilterDTO> filters)
        {
            this.exports = exports;
            // A null filter list becomes empty, which leaves only the blank entry in the filter
            // list.
            this.filters = filters ?? new List<FilterDTO>();
            this.InitializeComponent();
            foreach (ExportConfigDTO export in this.exports)
            {
                this.exportCombo.Items.Add(export.name);
            }
            this.filterCombo.Items.Add("");
            foreach (FilterDTO filter in this.filters)
            {
                this.filterCombo.Items.Add(filter.name);
            }
        }

        private FilterDTO chosenFilter()
        {
            // The blank entry sits at index 0, so both 0 and -1 give null, and index 2 gives
            // filters[1].
            return this.filterCombo.SelectedIndex > 0 ? this.filters[this.filterCombo.SelectedIndex - 1] : null;
        }

        private static void showDate(DateTimePicker picker, string text)
        {
            DateTime date;
            // Saved dates parse with the invariant culture; null, empty or unparsable text
            // unchecks the picker and keeps its old value, so no date is sent.
            bool isDate = DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
            if (isDate)
            {
                picker.Value = date;
            }
            picker.Checked = isDate;
        }

        private static string dateText(DateTimePicker picker)
        {
            return picker.Checked ? picker.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : "";
        }

        private void filterCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            FilterDTO filter = this.chosenFilter();
            showDate(this.fromPicker, filter?.dateFrom);
            showDate(this.toPicker, filter?.dateTo);
        }

        private void acceptButton_Click(object sender, EventArgs e)
        {
            if (this.exportCombo.SelectedIndex < 0)
            {
                MessageBox.Show("Seleccione una exportación.", "Exportación", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            this.selectedExport = this.exports[this.exportCombo.SelectedIndex];
            FilterDTO filter = this.chosenFilter();
            this.selectedFilter = null;
            // A filter is sent when a saved filter is chosen or either date is checked; with no
            // filter and only Desde checked, it has uniqueId null, dateFrom as yyyy-MM-dd and
            // dateTo empty.
            if (filter != null || this.fromPicker.Checked || this.toPicker.Checked)
            {
                this.selectedFilter = new FilterDTO { uniqueId = filter?.uniqueId, dateFrom = dateText(this.fromPicker), dateTo = dateText(this.toPicker) };
            }
            this.DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.exportCombo = new ComboBox();
            this.filterCombo = new ComboBox();
            this.fromPicker = new DateTimePicker();
            this.toPicker = new DateTimePicker();
            this.acceptButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            this.exportCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.exportCombo.SetBounds(100, 15, 220, 21);
            this.filterCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.filterCombo.SetBounds(100, 45, 220, 21);
            this.filterCombo.SelectedIndexChanged += new EventHandler(this.filterCombo_SelectedIndexChanged);
            this.fromPicker.SetBounds(100, 75, 220, 20);
            this.fromPicker.Format = DateTimePickerFormat.Short;
            this.fromPicker.ShowCheckBox = true;
            this.fromPicker.Checked = false;
            this.toPicker.SetBounds(100, 105, 220, 20);
            this.toPicker.Format = DateTimePickerFormat.Short;
            this.toPicker.ShowCheckBox = true;
            this.toPicker.Checked = false;
            this.acceptButton.Location = new Point(140, 140);
            this.acceptButton.Text = "Aceptar";
            this.acceptButton.Click += new EventHandler(this.acceptButton_Click);
            this.cancelButton.Location = new Point(240, 140);
            this.cancelButton.Text = "Cancelar";
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.ClientSize = new Size(340, 180);
            string[] captions = { "Exportación", "Filtro", "Desde", "Hasta" };
            for (int i = 0; i < captions.Length; i++)
            {
                this.Controls.Add(new Label { Text = captions[i], Location = new Point(15, 18 + 30 * i), AutoSize = true });
            }
            this.Controls.AddRange(new Control[] { this.exportCombo, this.filterCombo, this.fromPicker, this.toPicker, this.acceptButton, this.cancelButton });
            this.AcceptButton = this.acceptButton;
            this.CancelButton = this.cancelButton;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Obtener datos";
            this.ResumeLayout(false);
        }
    }
}
