using Microsoft.Office.Tools.Excel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ExcelAddIn1.Tests
{
    /// <summary>
    /// The stand-in docs service on a port of the tests' own, the add-in started as the host starts
    /// it, and a watcher that answers, in order, the dialogs that an action opens.
    /// </summary>
    public static class Env
    {
        /// <summary>
        /// A GUID in the folder name gives each run its own store.
        /// </summary>
        public static readonly string Store = Path.Combine(Path.GetTempPath(), "DocsServiceTests-" + Guid.NewGuid());
        public static readonly Microsoft.Office.Interop.Excel.Application Excel;
        /// <summary>
        /// OK presses the button captioned OK; Cancel closes the form without pressing any button.
        /// </summary>
        public static readonly Action<Form> OK = form => Press(form, "OK"), Cancel = form => form.Close();

        static Env()
        {
            // Port 0 makes the OS pick a free port; the listener is stopped again so the service
            // can bind that port.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            string url = "http://localhost:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();
            DocsService.Program.Start(url, Store);
            Environment.SetEnvironmentVariable("DOCS_SERVICE_URL", url);
            Directory.CreateDirectory(Store);
            File.WriteAllBytes(Path.Combine(Store, "P&L #3.xlsx"), new byte[] { 80, 75, 3, 4, 1, 2 });
            Excel = new Microsoft.Office.Interop.Excel.Application(Path.Combine(Store, "P&L #3.xlsx"));
            new ThisAddIn(new ApplicationFactory(), Excel);
        }

        /// <summary>Runs the action, answers each new dialog in turn and waits until all are closed; gives their captions.</summary>
        public static List<string> Run(Action action, params Action<Form>[] answers)
        {
            // Awaited work inside the action then resumes through this thread's message loop,
            // which a modal dialog or the loop below keeps pumping.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var seen = new List<string>();
            var queue = new Queue<Action<Form>>(answers);
            Form last = null;
            Exception error = null;
            var timer = new System.Windows.Forms.Timer { Interval = 100, Enabled = true };
            timer.Tick += (sender, e) =>
            {
                // The last open form is the newest; forms of type Loading are skipped, so no
                // answer is spent on them.
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => !(f is Loading));
                // A form already answered is not answered again while it stays on top, and once
                // the queue is empty any further dialog stays open, so the final assert fails and
                // lists the captions.
                if (top == null || top == last || queue.Count == 0)
                {
                    return;
                }
                last = top;
                seen.Add(top.Text);
                Action<Form> answer = queue.Dequeue();
                // Posting the answer makes it run from the form's message loop after the tick
                // returns; a throwing answer is recorded and its form closed so a modal ShowDialog
                // can return.
                top.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        answer(top);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                        top.Close();
                    }
                }));
            };
            // If the action shows a modal dialog, this call returns only when it closes; the timer
            // keeps firing inside that dialog's loop.
            action();
            // Gives up after 30 seconds.
            for (var watch = Stopwatch.StartNew(); (queue.Count > 0 || Application.OpenForms.Count > 0) && watch.Elapsed.TotalSeconds < 30; Thread.Sleep(10))
            {
                Application.DoEvents();
            }
            timer.Dispose();
            Application.OpenForms.Cast<Form>().ToList().ForEach(f => f.BeginInvoke(new Action(f.Close)));
            Assert.True(error == null && queue.Count == 0 && Application.OpenForms.Count == 0, error + " " + string.Join(", ", seen));
            return seen;
        }

        public static void Press(Form form, string text)
        {
            // First throws when no button has that text; inside an answer, Run records that
            // exception.
            form.Controls.OfType<Button>().First(b => b.Text == text).PerformClick();
        }

        /// <summary>Fills the dialog's text boxes with the parts of text between '/', then presses the button.</summary>
        public static Action<Form> Type(string text, string button)
        {
            return form =>
            {
                var boxes = form.Controls.OfType<TextBox>().ToList();
                // Boxes take parts in the form's Controls order: "ana/ana2026" puts ana in the
                // first box and ana2026 in the second, and "ana/" leaves the second empty.
                boxes.ForEach(box => box.Text = text.Split('/')[boxes.IndexOf(box)]);
                Press(form, button);
            };
        }

        public static void SignIn(string user)
        {
            // The password is the user name followed by 2026, so SignIn("luis") types luis and
            // luis2026.
            Run(LoginService.changeUser, Type(user + "/" + user + "2026", "Aceptar"));
        }
    }
}
