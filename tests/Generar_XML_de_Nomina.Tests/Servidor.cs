/*
 * Test fixture that launches a local database server process for the test run, waits until its
 * port accepts connections, and writes config.ini beside the test runner so the program under test
 * connects to it. Tests in the "Servidor" collection share one instance. They can query it
 * directly through Consultar, and Dispose stops it and removes its data folder. Test
 * parallelization is turned off for the whole assembly.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Generar_XML_de_Nomina.Tests
{
    // Starts the SQL Server stand-in (stubs/SqlServer) on a free port and a fresh data folder, and points
    // config.ini beside the test runner at it, as a user's config.ini points the program at its server.
    public class Servidor : IDisposable
    {
        public static readonly string Carpeta = Path.GetDirectoryName(Application.ExecutablePath);
        public readonly int Puerto;
        public readonly string Datos;
        private readonly Process proceso;

        public Servidor()
        {
            Puerto = PuertoLibre();
            Datos = Path.Combine(Path.GetTempPath(), "nomina_pruebas_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Datos);
            string raiz = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output folder through parent folders until it reaches the one
            // holding the solution file.
            while (!File.Exists(Path.Combine(raiz, "Generar_XML_de_Nomina.sln")))
                raiz = Path.GetDirectoryName(raiz.TrimEnd('/'));
            string dll = Path.Combine(raiz, "stubs", "SqlServer", "bin", "Debug", "net10.0", "SqlServer.dll");
            proceso = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" --port " + Puerto + " --data \"" + Datos + "\"")
            {
                UseShellExecute = false
            });
            // Retries the connection every 100 ms. After about 100 failed tries (roughly ten
            // seconds) it rethrows the last SocketException.
            for (int intento = 0; ; intento++)
            {
                try
                {
                    // The first successful connect ends the loop. The probe client is closed at
                    // once.
                    using (new TcpClient("127.0.0.1", Puerto)) break;
                }
                catch (SocketException)
                {
                    if (intento > 100) throw;
                    Thread.Sleep(100);
                }
            }
            EscribirConfig("127.0.0.1," + Puerto);
        }

        /// <summary>
        /// The server value uses SqlClient's "host,port" form. Tests may call this again to point
        /// the program at another server or database.
        /// </summary>
        public static void EscribirConfig(string servidor, string baseDatos = "NOMINA")
        {
            File.WriteAllText(Path.Combine(Carpeta, "config.ini"),
                "[Acceso]\r\nserver=" + servidor + "\r\nuser=sa\r\npass=nomina\r\nbase_datos=" + baseDatos + "\r\nbase_datos_timbrado=TIMBRADO\r\n" +
                "[ComprobantesFiscales]\r\nfacturaRutaEmpresas=\r\n");
        }

        public static int PuertoLibre()
        {
            // Port 0 asks the operating system to choose an unused port.
            var escucha = new TcpListener(IPAddress.Loopback, 0);
            escucha.Start();
            int puerto = ((IPEndPoint)escucha.LocalEndpoint).Port;
            escucha.Stop();
            return puerto;
        }

        // Runs SQL of a test's own (rows to work on, or a look at what a job wrote).
        public DataTable Consultar(string sql, string baseDatos = "NOMINA")
        {
            var tabla = new DataTable();
            using (var conexion = new SqlConnection("Data Source=127.0.0.1," + Puerto + ";Initial Catalog=" + baseDatos + ";User ID=sa;Password=nomina"))
            using (var adaptador = new SqlDataAdapter(sql, conexion))
            {
                adaptador.Fill(tabla);
            }
            return tabla;
        }

        public void Dispose()
        {
            // Kill throws InvalidOperationException if the process has already exited. Waiting
            // afterwards lets the data folder be deleted.
            try { proceso.Kill(); } catch (InvalidOperationException) { }
            proceso.WaitForExit();
            Directory.Delete(Datos, true);
        }
    }

    /// <summary>
    /// xUnit creates one Servidor for every test class in this collection and disposes it after
    /// they all finish.
    /// </summary>
    [CollectionDefinition("Servidor")]
    public class ColeccionServidor : ICollectionFixture<Servidor> { }
}
