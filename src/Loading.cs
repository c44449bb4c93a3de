using System;
using System.Drawing;
using System.Windows.Forms;

namespace ExcelAddIn1
{
    /// <summary>
    /// A small centred window shown around blocking calls.
    /// </summary>
    public class Loading : Form
    {
        private Label messageLabel;

        public Loading(string message)
        {
            this.InitializeComponent();
            this.messageLabel.Text = message;
        }

        /// <summary>
        /// Paints the message at once, since the calls it waits on keep the thread from painting.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (this.Visible)
            {
                this.Refresh();
            }
        }

        private void InitializeComponent()
        {
            this.messageLabel = new Label();
            this.SuspendLayout();
            this.messageLabel.Dock = DockStyle.Fill;
            this.messageLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.ClientSize = new Size(360, 90);
            this.Controls.Add(this.messageLabel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ControlBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Cargando";
            this.ResumeLayout(false);
        }
    }
}
