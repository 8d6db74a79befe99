/*
 * Mails the receipt rows it is given. On load it fetches the mail settings through ClsMetodos and
 * shows the row count. On Enviar it passes the first settings row, the copy, subject, priority and
 * message fields, and the rows to SEND_Correo, reads the result as an error flag, and closes only
 * when no error comes back.
 */
using System;
using System.Data;
using System.Linq;
using System.Net.Mail;
using System.Windows.Forms;
using Generar_XML_de_Nomina.Clases;
using MetroFramework.Forms;

namespace Generar_XML_de_Nomina.GenerarXML
{
    public partial class FrmEnviarCorreo : MetroForm
    {
        /// <summary>
        /// Nothing in this form assigns it, so the opener must; null shows a count of 0 and is
        /// still handed to SEND_Correo unchanged.
        /// </summary>
        public DataRow[] drRecibosNomina;
        public string correoEmpresa;
        ClsMetodos metodos;
        private DataTable dtConfigCorreo;

        public FrmEnviarCorreo()
        {
            InitializeComponent();
            correoEmpresa = "";
            cbPrioridad.SelectedItem = "NORMAL";
        }

        private void FrmEnviarCorreo_Load(object sender, EventArgs e)
        {
            metodos = new ClsMetodos();
            dtConfigCorreo = metodos.SELECT_ConfiguracionCorreo();
            lblCantidad.Text = drRecibosNomina == null ? "0" : drRecibosNomina.Length.ToString();
        }

        private void btnEnviar_Click(object sender, EventArgs e)
        {
            if (dtConfigCorreo == null || dtConfigCorreo.Rows.Count == 0)
            {
                MessageBox.Show("No hay una configuración de correo registrada. " + metodos.mensajeError, "Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            DataRow configuracion = dtConfigCorreo.Rows[0];
            // Only 1, TRUE or SI, after trimming and upper-casing in the current culture, turn
            // security on: " si " gives true, but "Sí" becomes "SÍ" and gives false.
            bool seguridad = new[] { "1", "TRUE", "SI" }.Contains(configuracion["SEGURIDAD"].ToString().Trim().ToUpper());
            // Every ';'-separated piece must be a bare address, so an empty box or a trailing ';'
            // yields an empty piece, which EsCorreo rejects, and copiaValida becomes false.
            bool copiaValida = txtCopia.Text.Split(';').All(EsCorreo);
            string opcion = rbEmpresa.Checked ? "FINIQUITOS" : "RH";

            Cursor = Cursors.WaitCursor;
            bool error = metodos.SEND_Correo(configuracion["SERVIDOR"].ToString(), Convert.ToInt32(configuracion["PUERTO"]), seguridad,
                configuracion["CORREO"].ToString(), configuracion["PASSWORD"].ToString(), configuracion["UTILIZAR_IMG_FIRMA"].ToString(),
                correoEmpresa, txtCopia.Text, txtAsunto.Text, cbPrioridad.Text, txtMensaje.Text, drRecibosNomina, opcion, copiaValida);
            Cursor = Cursors.Default;

            if (error)
            {
                MessageBox.Show("No se pudieron enviar los recibos: " + metodos.mensajeError, "Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show("Recibos enviados.", "Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.Close();
            }
        }

        private static bool EsCorreo(string correo)
        {
            try
            {
                return new MailAddress(correo.Trim()).Address == correo.Trim();
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void btnCancelar_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
