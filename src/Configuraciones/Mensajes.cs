/*
 * Shared Spanish notice texts kept as public static fields: two titles, an error prefix, and
 * messages for a missing company choice, no data, no receipts pending to send and a failed
 * database connection.
 */
namespace Genera_Polizas_Jalvidex.Configuraciones
{
    public static class Mensajes
    {
        public static string mTituloAviso = "Avisos";
        public static string mTituloAvisoSingle = "Aviso";
        public static string mMensaje = "Ocurrió un error: ";
        public static string mESeleccionarEmpresa = "Seleccione una empresa.";
        public static string mInformacionVacia = "No hay información para procesar.";
        public static string mSinRecibosImportar = "No hay recibos pendientes por enviar.";
        public static string mRespuestaConectividad = "No se pudo conectar a la base de datos: ";
    }
}
