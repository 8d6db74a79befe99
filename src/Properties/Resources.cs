using System.Drawing;
using System.Reflection;

namespace Generar_XML_de_Nomina.Properties
{
    // Imágenes de los botones, incrustadas desde la carpeta Resources.
    internal static class Resources
    {
        private static Bitmap Imagen(string nombre)
        {
            // The resource name is the assembly namespace, then "Resources.", then the name and
            // ".png"; a misspelled name gives a null stream and the Bitmap constructor throws.
            using (var flujo = Assembly.GetExecutingAssembly().GetManifestResourceStream("Generar_XML_de_Nomina.Resources." + nombre + ".png"))
            using (var imagen = new Bitmap(flujo))
            {
                // GDI+ necesita el flujo mientras viva la imagen: se devuelve una copia que no depende de él.
                return new Bitmap(imagen);
            }
        }

        /// <summary>
        /// Every read builds a new Bitmap, so each caller owns the image it gets and disposes it.
        /// </summary>
        internal static Bitmap importar => Imagen("importar");
        internal static Bitmap exportar => Imagen("exportar");
        internal static Bitmap enviarblanco => Imagen("enviarblanco");
        internal static Bitmap correoAzul => Imagen("correoAzul");
        internal static Bitmap cerrar => Imagen("cerrar");
    }
}
