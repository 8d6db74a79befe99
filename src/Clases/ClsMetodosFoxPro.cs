/*
 * Answers simple SELECT-style queries against FoxPro .dbf tables by parsing the file bytes
 * directly. getSelectQueryDataTable reads the whole table through LeerTabla into a DataTable typed
 * from the field descriptors, filters it with DataTable.Select, copies the requested columns under
 * their aliases and then sorts with a DataView. getSelectQueryString runs the same query and keeps
 * only the first cell. Errors are not thrown to the caller. They are recorded in estatusError and
 * mensajeError, which each query resets, so the caller must check them after every call before
 * trusting the result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Generar_XML_de_Nomina.Clases
{
    /// <summary>
    /// Consultas sobre las tablas de FoxPro (.dbf, formato dBase III / FoxPro / Visual FoxPro) de una carpeta.
    /// Lee los archivos por sí misma, sin el proveedor OLE DB de Visual FoxPro (solo existe en Windows).
    /// </summary>
    public class ClsMetodosFoxPro
    {
        public bool estatusError = false;
        public string mensajeError = "";

        /// <summary>
        /// One field descriptor from the header. Posicion is the byte offset inside a record and
        /// starts at 1, because byte 0 of every record is the deletion flag.
        /// </summary>
        private class CampoDbf
        {
            public string Nombre;
            public char Tipo;
            public int Posicion;
            public int Longitud;
        }

        /// <summary>
        /// SELECT campos FROM tabla WHERE where [ORDER BY ...] sobre la tabla tabla.dbf de la carpeta ruta.
        /// campos: "Campo [as Alias], ..."; where: condición (puede venir vacía) seguida de "order by ...".
        /// </summary>
        public DataTable getSelectQueryDataTable(string recibeTabla, string recibeCampos, string recibeWhere, string recibeRuta)
        {
            DataTable dtResultado = new DataTable();
            estatusError = false;
            mensajeError = "";
            try
            {
                DataTable dtTabla = LeerTabla(recibeTabla.Trim(), recibeRuta);
                // LeerTabla has already set the error flags, so an empty table with no columns is
                // returned.
                if (dtTabla == null)
                {
                    return dtResultado;
                }

                string condicion = recibeWhere.Trim();
                string orden = "";
                // Splits off the sort clause. For example, "Activo = true order by Nombre desc"
                // leaves condicion "Activo = true" and orden "Nombre desc". The word boundaries
                // keep a name such as "reorder" from matching.
                Match matchOrden = Regex.Match(condicion, @"\border\s+by\b", RegexOptions.IgnoreCase);
                if (matchOrden.Success)
                {
                    orden = condicion.Substring(matchOrden.Index + matchOrden.Length).Trim();
                    condicion = condicion.Substring(0, matchOrden.Index).Trim();
                }

                List<string> origen = new List<string>();
                foreach (string campo in recibeCampos.Split(','))
                {
                    // "Nombre as NOM" reads column Nombre and names it NOM in the result. Without
                    // "as", the field name itself is used.
                    string[] partes = Regex.Split(campo.Trim(), @"\s+as\s+", RegexOptions.IgnoreCase);
                    string nombre = partes[0].Trim();
                    string alias = partes.Length > 1 ? partes[1].Trim() : nombre;
                    int indice = dtTabla.Columns.IndexOf(nombre);
                    if (indice < 0)
                    {
                        // The table returned here may already hold the columns of earlier fields,
                        // but no rows.
                        estatusError = true;
                        mensajeError = "No existe el campo " + nombre + " en la tabla " + recibeTabla.Trim() + ".";
                        return dtResultado;
                    }
                    origen.Add(dtTabla.Columns[indice].ColumnName);
                    dtResultado.Columns.Add(alias, dtTabla.Columns[indice].DataType);
                }

                // The condition uses DataColumn expression syntax rather than FoxPro syntax, and
                // it refers to the table's field names. An empty condition takes every non-deleted
                // row.
                foreach (DataRow row in condicion.Length > 0 ? dtTabla.Select(condicion) : dtTabla.Select())
                {
                    DataRow nuevo = dtResultado.NewRow();
                    for (int i = 0; i < origen.Count; i++)
                    {
                        nuevo[i] = row[origen[i]];
                    }
                    dtResultado.Rows.Add(nuevo);
                }

                // Sorting happens after projection, so "order by" must name the aliases. ToTable
                // copies the rows in the sorted order.
                if (orden.Length > 0)
                {
                    DataView vista = dtResultado.DefaultView;
                    vista.Sort = orden;
                    dtResultado = vista.ToTable();
                }
            }
            catch (Exception e)
            {
                // Reached for any failure, such as a bad filter expression or a duplicate alias.
                // The flags carry the message, and whatever was built so far is returned.
                estatusError = true;
                mensajeError = e.Message;
            }
            return dtResultado;
        }

        /// <summary>
        /// El primer valor de la consulta como texto; "" cuando no hay renglones.
        /// </summary>
        public string getSelectQueryString(string recibeTabla, string recibeCampos, string recibeWhere, string recibeRuta)
        {
            DataTable dtResultado = getSelectQueryDataTable(recibeTabla, recibeCampos, recibeWhere, recibeRuta);
            // Returns "" on error or when there are no rows. A DBNull cell also comes out as ""
            // through ToString.
            if (!estatusError && dtResultado.Rows.Count > 0)
            {
                return dtResultado.Rows[0][0].ToString();
            }
            return "";
        }

        /// <summary>
        /// Todos los renglones no borrados de tabla.dbf (nombre en cualquier mayúscula/minúscula) de la carpeta ruta,
        /// con las columnas bajo los nombres de los campos. null (y estatusError) si falta la carpeta o la tabla.
        /// </summary>
        private DataTable LeerTabla(string tabla, string ruta)
        {
            if (!Directory.Exists(ruta))
            {
                estatusError = true;
                mensajeError = "No existe la carpeta " + ruta + ".";
                return null;
            }
            string archivo = BuscarArchivo(ruta, tabla, ".dbf");
            if (archivo == null)
            {
                estatusError = true;
                mensajeError = "No existe la tabla " + tabla + " en la carpeta " + ruta + ".";
                return null;
            }

            byte[] datos = LeerBytes(archivo);
            // Header fields are read with BitConverter in the machine's byte order. Bytes 4–7 give
            // the record count, 8–9 the header length and 10–11 the length of each record.
            int registros = BitConverter.ToInt32(datos, 4);
            int longitudEncabezado = BitConverter.ToUInt16(datos, 8);
            int longitudRegistro = BitConverter.ToUInt16(datos, 10);
            Encoding codificacion = Codificacion(datos[29]);

            List<CampoDbf> campos = new List<CampoDbf>();
            int posicion = 1;
            // Descriptors are 32 bytes each, starting at offset 32, and they stop at the 0x0D
            // terminator or at the end of the header. For two fields of lengths 10 and 8, the
            // positions are 1 and 11.
            for (int i = 32; i + 32 <= longitudEncabezado && datos[i] != 0x0D; i += 32)
            {
                CampoDbf campo = new CampoDbf();
                campo.Nombre = Encoding.ASCII.GetString(datos, i, 11).Split('\0')[0].Trim();
                campo.Tipo = char.ToUpperInvariant((char)datos[i + 11]);
                campo.Longitud = datos[i + 16];
                campo.Posicion = posicion;
                posicion += campo.Longitud;
                campos.Add(campo);
            }

            DataTable dtTabla = new DataTable(tabla);
            foreach (CampoDbf campo in campos)
            {
                if (campo.Tipo == '0')
                {
                    // The field gets no column, but its length was already added to posicion, so
                    // the offsets of the fields after it stay correct.
                    continue; // _NullFlags de Visual FoxPro
                }
                // Types not listed here, such as C and M, become text columns.
                Type tipo = typeof(string);
                if (campo.Tipo == 'N' || campo.Tipo == 'F' || campo.Tipo == 'Y')
                {
                    tipo = typeof(decimal);
                }
                else if (campo.Tipo == 'D' || campo.Tipo == 'T')
                {
                    tipo = typeof(DateTime);
                }
                else if (campo.Tipo == 'I')
                {
                    tipo = typeof(int);
                }
                else if (campo.Tipo == 'B')
                {
                    tipo = typeof(double);
                }
                else if (campo.Tipo == 'L')
                {
                    tipo = typeof(bool);
                }
                dtTabla.Columns.Add(campo.Nombre, tipo);
            }

            for (int r = 0; r < registros; r++)
            {
                // For a header of 200 bytes and records of 50, record 2 starts at 300. A file cut
                // short ends the reading early instead of failing.
                int inicio = longitudEncabezado + r * longitudRegistro;
                if (inicio + longitudRegistro > datos.Length)
                {
                    break;
                }
                if (datos[inicio] == (byte)'*')
                {
                    continue;
                }

                DataRow row = dtTabla.NewRow();
                foreach (CampoDbf campo in campos)
                {
                    if (campo.Tipo == '0')
                    {
                        continue;
                    }
                    // For binary types this text is used only to tell an empty value. Any value
                    // that is not set below stays DBNull.
                    string texto = codificacion.GetString(datos, inicio + campo.Posicion, campo.Longitud).TrimEnd(' ', '\0');
                    switch (campo.Tipo)
                    {
                        case 'N':
                        case 'F':
                            decimal numero;
                            // Blank or unparsable numbers stay DBNull. The invariant culture
                            // expects '.' as the decimal separator.
                            if (decimal.TryParse(texto.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out numero))
                            {
                                row[campo.Nombre] = numero;
                            }
                            break;
                        case 'D':
                            DateTime fecha;
                            if (DateTime.TryParseExact(texto.Trim(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out fecha))
                            {
                                row[campo.Nombre] = fecha;
                            }
                            break;
                        case 'L':
                            string logico = texto.Trim().ToUpperInvariant();
                            // T or Y gives true, and F or N gives false. Any other mark, such as
                            // '?' or a blank, stays null.
                            if (logico == "T" || logico == "Y")
                            {
                                row[campo.Nombre] = true;
                            }
                            else if (logico == "F" || logico == "N")
                            {
                                row[campo.Nombre] = false;
                            }
                            break;
                        // Visual FoxPro guarda en binario (little-endian) los enteros, la moneda (entero / 10000),
                        // los double y la fecha-hora (día juliano y milisegundos del día).
                        case 'I':
                            row[campo.Nombre] = BitConverter.ToInt32(datos, inicio + campo.Posicion);
                            break;
                        case 'Y':
                            // Example: a stored 123456 becomes 12.3456.
                            row[campo.Nombre] = BitConverter.ToInt64(datos, inicio + campo.Posicion) / 10000m;
                            break;
                        case 'B':
                            row[campo.Nombre] = BitConverter.ToDouble(datos, inicio + campo.Posicion);
                            break;
                        case 'T':
                            if (texto.Length > 0)
                            {
                                // Julian day 2440588 is 1970-01-01. So day 2440589 with 3600000 ms
                                // gives 1970-01-02 01:00. If all eight bytes are spaces or NULs,
                                // the text is empty and the value stays null.
                                row[campo.Nombre] = new DateTime(1970, 1, 1).AddDays(BitConverter.ToInt32(datos, inicio + campo.Posicion) - 2440588)
                                    .AddMilliseconds(BitConverter.ToInt32(datos, inicio + campo.Posicion + 4));
                            }
                            break;
                        default:
                            // Character fields and unmapped types keep the decoded, right-trimmed
                            // text.
                            row[campo.Nombre] = texto;
                            break;
                    }
                }
                dtTabla.Rows.Add(row);
            }
            return dtTabla;
        }

        private static string BuscarArchivo(string ruta, string tabla, string extension)
        {
            // Returns the first file whose name and extension match, ignoring case. If several
            // names differ only in case, which one wins depends on the listing order.
            foreach (string archivo in Directory.GetFiles(ruta))
            {
                if (Path.GetFileNameWithoutExtension(archivo).Equals(tabla, StringComparison.OrdinalIgnoreCase) &&
                    Path.GetExtension(archivo).Equals(extension, StringComparison.OrdinalIgnoreCase))
                {
                    return archivo;
                }
            }
            return null;
        }

        private static byte[] LeerBytes(string archivo)
        {
            // FoxPro puede tener la tabla abierta: se lee compartida.
            using (FileStream fs = new FileStream(archivo, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (MemoryStream ms = new MemoryStream())
            {
                // The whole table is loaded into memory and parsed from the byte array.
                fs.CopyTo(ms);
                return ms.ToArray();
            }
        }

        private static Encoding Codificacion(byte idioma)
        {
            // Byte 29 del encabezado (code page mark); sin marca FoxPro en Windows usa la página ANSI 1252.
            switch (idioma)
            {
                case 0x01: return Encoding.GetEncoding(437);
                case 0x02: return Encoding.GetEncoding(850);
                case 0x64: return Encoding.GetEncoding(852);
                case 0xC8: return Encoding.GetEncoding(1250);
                // Any mark not listed here falls back to 1252.
                default: return Encoding.GetEncoding(1252);
            }
        }
    }
}
