/*
 * Lets tests drive WinForms screens on the test thread. A WinForms timer, which fires only while
 * messages are pumped, looks every 100 ms for forms that carry a msgbox_text field: it records
 * their title and text in Avisos and closes them. Each modal dialog is handed once to Dialogo. The
 * static helpers show a throwaway form for ClsMetodos jobs, call a form's private handlers, read
 * its private fields, and pump messages until a condition or its BackgroundWorkers finish. Esperar
 * and EsperarProcesos call Application.DoEvents, which lets the timer run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Generar_XML_de_Nomina.Tests
{
    // Drives a form as its user does: clicks its handlers, pumps its messages until its workers finish,
    // answers the message boxes and dialogs it opens, and keeps the texts of the message boxes.
    public class Pantalla : IDisposable
    {
        /// <summary>
        /// Entries look like "Title: text", the form's Text followed by its msgbox_text value;
        /// tests compare them with Mensajes constants.
        /// </summary>
        public readonly List<string> Avisos = new List<string>();
        /// <summary>
        /// Tests replace this to fill in and accept a dialog; it runs inside the dialog's own modal
        /// loop.
        /// </summary>
        public Action<Form> Dialogo = f => { };
        private readonly System.Windows.Forms.Timer reloj = new System.Windows.Forms.Timer { Interval = 100 };
        private readonly HashSet<Form> vistos = new HashSet<Form>();

        public Pantalla()
        {
            // BackgroundWorker posts its completion events through the current
            // SynchronizationContext, so this context brings them back to this thread, where
            // DoEvents runs them.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            reloj.Tick += (s, e) => Atender();
            reloj.Start();
        }

        private void Atender()
        {
            // The snapshot is needed because closing a form changes Application.OpenForms during
            // the loop.
            foreach (Form forma in Application.OpenForms.Cast<Form>().ToArray())
            {
                FieldInfo texto = forma.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (texto != null)
                {
                    Avisos.Add(forma.Text + ": " + texto.GetValue(forma));
                    // Closing the form ends its modal loop, so the code that opened it carries on.
                    forma.Close();
                }
                else if (forma.Modal && vistos.Add(forma))
                {
                    // vistos stops a dialog that is still open on the next tick from getting
                    // Dialogo twice. BeginInvoke defers the call until the tick returns, so
                    // Dialogo runs in the dialog's message loop.
                    forma.BeginInvoke((Action)(() => Dialogo(forma)));
                }
            }
        }

        // Runs a ClsMetodos job as the screens call it: with a label and a progress bar on a shown form.
        public static T ConEtiquetaYBarra<T>(Func<Label, ProgressBar, T> trabajo)
        {
            using (var forma = new Form())
            {
                var etiqueta = new Label();
                var barra = new ProgressBar();
                forma.Controls.Add(etiqueta);
                forma.Controls.Add(barra);
                // Showing the form creates the label's and progress bar's handles before the job
                // uses them; the form is disposed once the job returns or throws.
                forma.Show();
                return trabajo(etiqueta, barra);
            }
        }

        public static void Clic(object forma, string manejador)
        {
            // The form itself is passed as sender; the handler must be a private instance method.
            forma.GetType().GetMethod(manejador, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(forma, new object[] { forma, EventArgs.Empty });
        }

        public static T Control<T>(object forma, string nombre)
        {
            // Reads a field, public or private, so a designer control can be reached by its field
            // name.
            return (T)forma.GetType().GetField(nombre, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(forma);
        }

        public static void Esperar(Func<bool> condicion, int segundos = 60)
        {
            // Once the limit passes, a TimeoutException fails the test instead of hanging it; the
            // default limit is 60 seconds.
            DateTime limite = DateTime.Now.AddSeconds(segundos);
            while (!condicion())
            {
                if (DateTime.Now > limite) throw new TimeoutException("La pantalla no terminó a tiempo.");
                // Pumping lets the timer, the workers' completion events and dialog callbacks run
                // on this thread.
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        // Pumps messages until the form's background workers are idle.
        public static void EsperarProcesos(Form forma)
        {
            // Collects the values of the BackgroundWorker fields that reflection returns for the
            // form's type.
            var procesos = forma.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(f => f.FieldType == typeof(System.ComponentModel.BackgroundWorker))
                .Select(f => (System.ComponentModel.BackgroundWorker)f.GetValue(forma)).ToArray();
            Esperar(() => procesos.All(p => !p.IsBusy));
            // Roughly 200 ms of extra pumping once the workers are idle, so that completion
            // handlers, and any message box they open, run before the test checks.
            for (int i = 0; i < 20; i++) { Application.DoEvents(); Thread.Sleep(10); }
        }

        public void Dispose()
        {
            // Stopping first means no tick can fire while the timer is being disposed.
            reloj.Stop();
            reloj.Dispose();
        }
    }
}
