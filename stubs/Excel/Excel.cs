// Stand-in for Microsoft.Office.Interop.Excel (Excel cannot run here): opening a workbook keeps
// its path, and SaveAs hands the conversion to LibreOffice (soffice --headless --convert-to xlsx).
using System;
using System.Diagnostics;
using System.IO;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFileFormat { xlOpenXMLWorkbook = 51 }

    public class Application
    {
        public Workbooks Workbooks { get; } = new Workbooks();

        /// <summary>
        /// Quit does nothing here, whereas Excel's ends the Excel application.
        /// </summary>
        public void Quit() { }
    }

    public class Workbooks
    {
        public Workbook Open(string Filename)
        {
            if (!File.Exists(Filename))
                throw new FileNotFoundException("No se encontró el archivo " + Filename, Filename);
            return new Workbook(Filename);
        }
    }

    public class Workbook
    {
        private readonly string ruta;

        internal Workbook(string ruta)
        {
            this.ruta = Path.GetFullPath(ruta);
        }

        /// <summary>
        /// FileFormat is ignored and the output is always xlsx converted by LibreOffice, whereas
        /// Excel saves in the format asked for.
        /// </summary>
        public void SaveAs(string Filename, XlFileFormat FileFormat)
        {
            string carpeta = Path.Combine(Path.GetTempPath(), "xlsx_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(carpeta);
            try
            {
                var inicio = new ProcessStartInfo("soffice",
                    "-env:UserInstallation=file://" + Path.Combine(carpeta, "perfil") +
                    " --headless --convert-to xlsx --outdir \"" + carpeta + "\" \"" + ruta + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardError = true
                };
                string errores;
                using (Process proceso = Process.Start(inicio))
                {
                    errores = proceso.StandardError.ReadToEnd();
                    proceso.WaitForExit();
                }
                string convertido = Path.Combine(carpeta, Path.GetFileNameWithoutExtension(ruta) + ".xlsx");
                if (!File.Exists(convertido))
                    throw new IOException("No se pudo convertir " + ruta + " a xlsx: " + errores);
                if (File.Exists(Filename)) File.Delete(Filename);
                File.Move(convertido, Filename);
            }
            finally
            {
                try { Directory.Delete(carpeta, true); } catch (IOException) { }
            }
        }

        public void Close() { }
    }
}
