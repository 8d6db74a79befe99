/*
 * Runs aiosmtpd as a child process that stores each accepted message in a Maildir under Buzon. The
 * constructor returns only once the port accepts connections, Mensajes reads what has arrived, and
 * Dispose stops the process and removes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace Generar_XML_de_Nomina.Tests
{
    // The mail server of the design notes (python3-aiosmtpd) on a free port; each mail it takes lands as a file.
    public class Correo : IDisposable
    {
        public readonly int Puerto = Servidor.PuertoLibre();
        public readonly string Buzon = Path.Combine(Path.GetTempPath(), "buzon_" + Guid.NewGuid().ToString("N"));
        private readonly Process proceso;

        public Correo()
        {
            proceso = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                "-m aiosmtpd -n -l 127.0.0.1:" + Puerto + " -c aiosmtpd.handlers.Mailbox " + Buzon) { UseShellExecute = false });
            // Polls up to 102 times, 100 ms apart (about ten seconds), before rethrowing the
            // connection error.
            for (int intento = 0; ; intento++)
            {
                try { using (new TcpClient("127.0.0.1", Puerto)) break; }
                catch (SocketException) { if (intento > 100) throw; Thread.Sleep(100); }
            }
        }

        public string[] Mensajes()
        {
            string nuevos = Path.Combine(Buzon, "new");
            // Maildir keeps delivered messages in new. Before any mail arrives that folder may be
            // missing, so an empty array is returned.
            return Directory.Exists(nuevos) ? Directory.GetFiles(nuevos).Select(File.ReadAllText).ToArray() : new string[0];
        }

        public void Dispose()
        {
            // Kill throws InvalidOperationException if the process has already exited.
            try { proceso.Kill(); } catch (InvalidOperationException) { }
            proceso.WaitForExit();
            if (Directory.Exists(Buzon)) Directory.Delete(Buzon, true);
        }
    }
}
