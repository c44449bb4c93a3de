/*
 * Checks that both fields are filled, then posts them as a form-encoded password grant to /Token
 * through CustomHttpClient, blocking the UI thread until the reply arrives. A success status
 * deserialises the JSON reply into token and closes the dialog with OK. Any other status is
 * reported as wrong credentials and an exception as a connection failure, and both leave the form
 * open for another try.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net.Http;
using System.Windows.Forms;

namespace ExcelAddIn1
{
    /// <summary>
    /// Asks for user and password and exchanges them at /Token for the session's token.
    /// </summary>
    public class loginForm : Form
    {
        public TokenDTO token;

        private TextBox userText;

        private TextBox passwordText;

        private Button acceptButton;

        private Button cancelButton;

        public loginForm()
        {
            this.InitializeComponent();
        }

        private void acceptButton_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(this.userText.Text) || string.IsNullOrEmpty(this.passwordText.Text))
            {
                MessageBox.Show("Introduzca su usuario y su contraseña.", "Iniciar sesión", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            try
            {
                using (var client = new CustomHttpClient())
                {
                    var content = new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        { "grant_type", "password" },
                        { "username", this.userText.Text },
                        { "password", this.passwordText.Text }
                    });
                    // The call waits synchronously on Result, so the dialog cannot repaint or
                    // respond until the server answers.
                    HttpResponseMessage response = client.PostAsync("/Token", content).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        this.token = JsonConvert.DeserializeObject<TokenDTO>(response.Content.ReadAsStringAsync().Result);
                        this.DialogResult = DialogResult.OK;
                        return;
                    }
                }
                // Reached for any status that is not a success, including server errors, not only
                // for rejected credentials.
                MessageBox.Show("Usuario o contraseña incorrectos.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            catch (Exception)
            {
                MessageBox.Show("No se ha podido conectar con el servicio.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        private void InitializeComponent()
        {
            this.userText = new TextBox();
            this.passwordText = new TextBox();
            this.acceptButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            this.userText.Location = new Point(100, 15);
            this.userText.Size = new Size(180, 20);
            this.passwordText.Location = new Point(100, 45);
            this.passwordText.Size = new Size(180, 20);
            this.passwordText.UseSystemPasswordChar = true;
            this.acceptButton.Location = new Point(100, 80);
            this.acceptButton.Text = "Aceptar";
            this.acceptButton.Click += new EventHandler(this.acceptButton_Click);
            this.cancelButton.Location = new Point(200, 80);
            this.cancelButton.Text = "Cancelar";
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.ClientSize = new Size(300, 120);
            this.Controls.Add(new Label { Text = "Usuario", Location = new Point(15, 18), AutoSize = true });
            this.Controls.Add(new Label { Text = "Contraseña", Location = new Point(15, 48), AutoSize = true });
            this.Controls.AddRange(new Control[] { this.userText, this.passwordText, this.acceptButton, this.cancelButton });
            this.AcceptButton = this.acceptButton;
            this.CancelButton = this.cancelButton;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Iniciar sesión";
            this.ResumeLayout(false);
        }
    }
}
