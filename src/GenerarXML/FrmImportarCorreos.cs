/*
 * Lets the user choose an Excel file through a file dialog and records in the public estatus flag
 * whether it was accepted: estatus turns true only when Aceptar finds the chosen path on disk, and
 * it stays false on Cancelar or any other close.
 */
using System;
using System.IO;
using System.Windows.Forms;
using MetroFramework.Forms;

namespace Generar_XML_de_Nomina.GenerarXML
{
    public partial class FrmImportarCorreos : MetroForm
    {
        public bool estatus;

        public FrmImportarCorreos()
        {
            InitializeComponent();
            estatus = false;
        }

        private void btnBuscar_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialogo = new OpenFileDialog())
            {
                dialogo.Filter = "Archivos de Excel (*.xlsx;*.xls)|*.xlsx;*.xls";
                if (dialogo.ShowDialog() == DialogResult.OK)
                {
                    txtPlantillaExcel.Text = dialogo.FileName;
                }
            }
        }

        private void btnAceptar_Click(object sender, EventArgs e)
        {
            // The text is checked as it stands, so an empty or no longer existing path keeps the
            // form open with a notice.
            if (File.Exists(txtPlantillaExcel.Text))
            {
                estatus = true;
                this.Close();
            }
            else
            {
                MessageBox.Show("Seleccione un archivo de Excel existente.", "Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void btnCancelar_Click(object sender, EventArgs e)
        {
            estatus = false;
            this.Close();
        }
    }
}
