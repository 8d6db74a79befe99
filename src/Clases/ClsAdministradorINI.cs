using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Generar_XML_de_Nomina.Clases
{
    /// <summary>
    /// Lee y escribe archivos INI ([Seccion], clave=valor) sin llamadas a Windows (kernel32),
    /// para que el programa corra igual en Windows y en Mono.
    /// </summary>
    public class ClsAdministradorINI
    {
        /// <summary>
        /// Tipo de recibo que GENERATE_XML_4_0 pasa a SELECT_ReciboXML: ni "Pension" ni "Vacaciones",
        /// es decir, el recibo de nómina ordinario.
        /// </summary>
        public static string NoReceptor = "";

        private readonly string path;

        // Página ANSI de Windows (la que usan GetPrivateProfileString y WritePrivateProfileString), sin BOM.
        private static readonly Encoding codificacion = Encoding.GetEncoding(1252);

        public ClsAdministradorINI(string INIPath)
        {
            path = INIPath;
        }

        /// <summary>
        /// Devuelve el valor de la clave en la sección; "" cuando el archivo, la sección o la clave no existen.
        /// </summary>
        public string IniReadValue(string Section, string Key)
        {
            if (!File.Exists(path))
            {
                return "";
            }

            bool enSeccion = false;
            foreach (string linea in File.ReadAllLines(path, codificacion))
            {
                string texto = linea.Trim();
                if (texto.StartsWith("[") && texto.EndsWith("]"))
                {
                    enSeccion = NombreSeccion(texto).Equals(Section.Trim(), StringComparison.OrdinalIgnoreCase);
                }
                else if (enSeccion && EsClave(texto, Key))
                {
                    return texto.Substring(texto.IndexOf('=') + 1).Trim();
                }
            }
            return "";
        }

        /// <summary>
        /// Escribe clave=valor en la sección: cambia la línea de la clave si existe, si no la agrega al final
        /// de la sección; crea la sección y el archivo cuando faltan.
        /// </summary>
        public void IniWriteValue(string Section, string Key, string Value)
        {
            List<string> lineas = File.Exists(path) ? new List<string>(File.ReadAllLines(path, codificacion)) : new List<string>();
            string nuevaLinea = Key.Trim() + "=" + Value;
            int finSeccion = -1;
            bool enSeccion = false;

            for (int i = 0; i < lineas.Count; i++)
            {
                string texto = lineas[i].Trim();
                if (texto.StartsWith("[") && texto.EndsWith("]"))
                {
                    if (enSeccion)
                    {
                        break;
                    }
                    enSeccion = NombreSeccion(texto).Equals(Section.Trim(), StringComparison.OrdinalIgnoreCase);
                    if (enSeccion)
                    {
                        finSeccion = i + 1;
                    }
                }
                else if (enSeccion)
                {
                    if (EsClave(texto, Key))
                    {
                        lineas[i] = nuevaLinea;
                        Guardar(lineas);
                        return;
                    }
                    if (texto.Length > 0)
                    {
                        finSeccion = i + 1;
                    }
                }
            }

            if (finSeccion < 0)
            {
                lineas.Add("[" + Section.Trim() + "]");
                lineas.Add(nuevaLinea);
            }
            else
            {
                lineas.Insert(finSeccion, nuevaLinea);
            }
            Guardar(lineas);
        }

        private void Guardar(List<string> lineas)
        {
            // Renglones terminados en CR LF, como los escribe Windows.
            File.WriteAllText(path, string.Join("\r\n", lineas) + "\r\n", codificacion);
        }

        private static string NombreSeccion(string texto)
        {
            return texto.Substring(1, texto.Length - 2).Trim();
        }

        private static bool EsClave(string texto, string Key)
        {
            int igual = texto.IndexOf('=');
            return igual > 0 && !texto.StartsWith(";") && texto.Substring(0, igual).Trim().Equals(Key.Trim(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
