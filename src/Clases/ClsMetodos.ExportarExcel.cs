/*
 * Writes the grid's visible cells to a new .xlsx workbook in My Documents, named with the current
 * date and time, and returns its path. The progress bar is updated through Invoke so that the
 * changes run on the thread that owns the control.
 */
using OfficeOpenXml;
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Generar_XML_de_Nomina.Clases
{
    public partial class ClsMetodos
    {
        public string GENERATE_Excel(DataGridView dgvInformacion, ProgressBar pbProceso)
        {
            string rutaExcel = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                "RecibosNomina_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".xlsx");
            // Only visible columns are exported, in the order the user sees them. Index still
            // points at the grid's own cell, which may differ from the position in the sheet.
            DataGridViewColumn[] columnas = dgvInformacion.Columns.Cast<DataGridViewColumn>()
                .Where(c => c.Visible).OrderBy(c => c.DisplayIndex).ToArray();
            int renglones = dgvInformacion.Rows.Count;

            pbProceso.Invoke(new MethodInvoker(delegate () { pbProceso.Maximum = renglones; pbProceso.Value = 0; }));
            using (ExcelPackage package = new ExcelPackage())
            {
                ExcelWorksheet worksheet = package.Workbook.Worksheets.Add("Recibos");
                for (int columna = 0; columna < columnas.Length; columna++)
                {
                    worksheet.Cells[1, columna + 1].Value = columnas[columna].HeaderText;
                }
                // Grid row 0 goes to sheet row 2, because row 1 holds the headers and EPPlus cells
                // are 1-based.
                for (int renglon = 0; renglon < renglones; renglon++)
                {
                    for (int columna = 0; columna < columnas.Length; columna++)
                    {
                        worksheet.Cells[renglon + 2, columna + 1].Value = dgvInformacion.Rows[renglon].Cells[columnas[columna].Index].Value;
                    }
                    pbProceso.Invoke(new MethodInvoker(delegate () { pbProceso.Value = renglon + 1; }));
                }
                Directory.CreateDirectory(Path.GetDirectoryName(rutaExcel));
                package.SaveAs(new FileInfo(rutaExcel));
            }
            return rutaExcel;
        }
    }
}
