/*
 * Runs FrmEnvioReciboNomina as the main form, with visual styles, on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace Generar_XML_de_Nomina
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new FrmEnvioReciboNomina());
        }
    }
}
