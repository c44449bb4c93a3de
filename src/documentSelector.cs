/*
 * Uploads the active Excel workbook through DocumentService, either as a new document or as a new
 * version of the row picked from the list. Rows are added in the order of the documents list, so a
 * row's index is also its document's index. A successful upload is announced and closes the form,
 * while any exception is reported and leaves the form open for another try.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ExcelAddIn1
{
    /// <summary>
    /// Lists the user's documents like the open workbook and uploads the workbook as a new document
    /// or as a new version of the chosen one.
    /// </summary>
    public class documentSelector : Form
    {
        private readonly List<MinifiedControllableDTO> documents;

        private readonly string fullName;

        private ListBox documentList;

        private Button newButton;

        private Button versionButton;

        public documentSelector(List<MinifiedControllableDTO> documents, string fullName)
        {
            this.documents = documents;
            this.fullName = fullName;
            this.InitializeComponent();
            foreach (MinifiedControllableDTO document in documents)
            {
                // Each row shows the name, four spaces and the creation date in the current
                // culture's short date and time; versionButton_Click depends on rows matching
                // documents one to one.
                this.documentList.Items.Add(document.name + "    " + document.creationDate.ToString("g"));
            }
        }

        private void newButton_Click(object sender, EventArgs e)
        {
            // Passing null makes upload create a new document instead of a version.
            this.upload(null);
        }

        private void versionButton_Click(object sender, EventArgs e)
        {
            if (this.documentList.SelectedIndex < 0)
            {
                MessageBox.Show("Seleccione el documento del que subir una nueva versión.", "Documento", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            this.upload(this.documents[this.documentList.SelectedIndex]);
        }

        private void upload(MinifiedControllableDTO document)
        {
            try
            {
                DocumentService documentService = new DocumentService();
                // The bytes come from the running Excel application; fullName only supplies the
                // file name sent with them.
                byte[] file = documentService.GetActiveWorkbook(Globals.ThisAddIn.Application);
                string name = Path.GetFileName(this.fullName);
                if (document == null)
                {
                    documentService.uploadNewFile(name, file);
                }
                else
                {
                    documentService.uploadNewVersionFile(name, file, document.uniqueId);
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Ha ocurrido un error al subir el documento.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            MessageBox.Show("El documento se ha subido correctamente.", "Documento", MessageBoxButtons.OK, MessageBoxIcon.Information);
            this.Close();
        }

        private void InitializeComponent()
        {
            this.documentList = new ListBox();
            this.newButton = new Button();
            this.versionButton = new Button();
            this.SuspendLayout();
            this.documentList.SetBounds(15, 15, 420, 150);
            this.newButton.SetBounds(15, 175, 200, 28);
            this.newButton.Text = "Subir como documento nuevo";
            this.newButton.Click += new EventHandler(this.newButton_Click);
            this.versionButton.SetBounds(235, 175, 200, 28);
            this.versionButton.Text = "Subir como nueva versión";
            this.versionButton.Click += new EventHandler(this.versionButton_Click);
            this.ClientSize = new Size(450, 215);
            this.Controls.AddRange(new Control[] { this.documentList, this.newButton, this.versionButton });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Subir documento";
            this.ResumeLayout(false);
        }
    }
}
