// Stand-in for Syncfusion's HTML to PDF converter and PdfDocument (paid licence, not served).
// Convert hands the HTML file to Debian's chromium, headless, which prints it to PDF; the
// PdfDocument holds the printed bytes until Save writes them to the program's stream.
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using Syncfusion.Pdf;

namespace Syncfusion.Pdf
{
    /// <summary>
    /// Convert ignores the engine argument and never reads ConverterSettings, so BlinkPath, margins
    /// and page size set by the caller have no effect on the printed PDF, whereas Syncfusion's
    /// converter applies them.
    /// </summary>
    public static class PdfPageSize
    {
        public static readonly SizeF Letter = new SizeF(612, 792);
    }

    public class PdfDocument
    {
        private byte[] contenido;

        internal PdfDocument(byte[] contenido)
        {
            this.contenido = contenido;
        }

        public void Save(Stream stream)
        {
            stream.Write(contenido, 0, contenido.Length);
            stream.Flush();
        }

        public void Close(bool completely)
        {
            if (completely) contenido = new byte[0];
        }
    }
}

namespace Syncfusion.Pdf.Graphics
{
    public class PdfMargins
    {
        public float Top { get; set; }
        public float Left { get; set; }
        public float Right { get; set; }
        public float Bottom { get; set; }
    }
}

namespace Syncfusion.Pdf.Parsing
{
    // The program names this namespace; nothing in it is called.
    internal static class Espacio { }
}

namespace Syncfusion.HtmlConverter
{
    public enum HtmlRenderingEngine { Blink }

    public class BlinkConverterSettings
    {
        public string BlinkPath { get; set; }
        public Pdf.Graphics.PdfMargins Margin { get; } = new Pdf.Graphics.PdfMargins();
        public SizeF PdfPageSize { get; set; } = Pdf.PdfPageSize.Letter;
    }

    public class HtmlToPdfConverter
    {
        public BlinkConverterSettings ConverterSettings { get; set; } = new BlinkConverterSettings();

        public HtmlToPdfConverter(HtmlRenderingEngine engine) { }

        public PdfDocument Convert(string url)
        {
            string carpeta = Path.Combine(Path.GetTempPath(), "blink_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(carpeta);
            string salida = Path.Combine(carpeta, "salida.pdf");
            try
            {
                string direccion = File.Exists(url) ? new Uri(Path.GetFullPath(url)).AbsoluteUri : url;
                var inicio = new ProcessStartInfo("chromium",
                    "--headless --no-sandbox --disable-gpu --disable-background-networking --disable-component-update" +
                    " --disable-sync --no-first-run --no-pdf-header-footer --user-data-dir=\"" + Path.Combine(carpeta, "perfil") +
                    "\" --print-to-pdf=\"" + salida + "\" \"" + direccion + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardError = true
                };
                using (Process proceso = Process.Start(inicio))
                {
                    string errores = proceso.StandardError.ReadToEnd();
                    proceso.WaitForExit();
                    if (!File.Exists(salida))
                        throw new Exception("No se pudo convertir " + url + " a PDF: " + errores);
                }
                return new PdfDocument(File.ReadAllBytes(salida));
            }
            finally
            {
                try { Directory.Delete(carpeta, true); } catch (IOException) { }
            }
        }
    }
}
