/*
 * Runs SQL Server statements for the partial class ClsMetodos and reports failures through the
 * shared fields estatusError and mensajeError rather than by throwing. INSERT_InformacionExcel
 * chooses a table and column list from its opcion argument and opens a connection with
 * SELECT_ConexionSQL. It then passes the text built in the shared builders tabla and campos to
 * setInsertQuery, which runs it. The other helpers run a given statement or a select and return a
 * DataTable. Most close the connection afterwards, while the NoCerrarCon variants leave it open so
 * the caller can run more statements on it. Every helper resets estatusError at the start or on
 * success, so callers must read it right after the call they care about.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Policy;

namespace Generar_XML_de_Nomina.Clases
{
    public partial class ClsMetodos
    {
        /// <summary>
        /// Returns estatusError, so true means failure. contenidoRecibosXML is pasted after
        /// "values" as it stands, so it must hold the value tuples, such as "(...),(...)", in the
        /// same order as the column list built below. If opcion matches no case, tabla and campos
        /// stay empty and the statement is sent with an empty table name and column list.
        /// </summary>
        private bool INSERT_InformacionExcel(string contenidoRecibosXML, string opcion, bool noEmpleado, string versionXML)
        {
            // These builders are class fields shared between calls, so without clearing them the
            // table and column names of a previous call would pile up in this statement.
            tabla.Clear();
            campos.Clear();
            where.Clear();
            contenido.Clear();

            con = new SqlConnection();
            this.estatusError = false;

            try
            {
                // Runs before the check below, which reads servidor, usuario and password.
                SELECT_AccesoA();

                // All three values must be non-blank after trimming. A null value makes Trim
                // throw, and the catch block then records that message as the error.
                if (servidor.Trim().Length > 0 && usuario.Trim().Length > 0 && password.Trim().Length > 0)
                {
                    // Matching is exact and case-sensitive. Some table names contain a space, for
                    // example "Recibos_Datos Cargados_Empleados", and setInsertQuery handles these
                    // by wrapping the name in brackets.
                    switch (opcion)
                    {
                        case "LOGIN":
                            {
                                tabla.AppendLine("LOGIN");
                                campos.AppendLine("idUsuario");
                                campos.AppendLine("idPerfil");
                                campos.AppendLine("Nick");
                                campos.AppendLine("PASSWORD");
                                campos.AppendLine("Descripcion");
                                campos.AppendLine("Logs");
                                campos.AppendLine("Empleados");
                                campos.AppendLine("Opciones");
                                campos.AppendLine("Notificaciones");
                                campos.AppendLine("Estatus");

                                // Empleado is always appended last, so when noEmpleado is true
                                // each value tuple must end with the employee value.
                                if (noEmpleado) { campos.AppendLine("Empleado"); }

                                break;
                            }
                        case "LOGIN_EMPLEADOS":
                            {
                                tabla.AppendLine("LOGIN_EMPLEADOS");
                                campos.AppendLine("idUsuario");
                                campos.AppendLine("idPerfil");
                                campos.AppendLine("Nick");
                                campos.AppendLine("Descripcion");
                                campos.AppendLine("Logs");
                                campos.AppendLine("Estatus");
                                if (noEmpleado) { campos.AppendLine("Empleado"); }

                                break;
                            }
                        case "LOGIN_EMPLEADOS_GRUPO":
                            {
                                tabla.AppendLine("LOGIN_EMPLEADOS_GRUPO");
                                campos.AppendLine("idLogin");
                                campos.AppendLine("idEmpleado");
                                campos.AppendLine("idBase");
                                campos.AppendLine("Grupo");

                                if (noEmpleado) { campos.AppendLine("Empleado"); }

                                break;
                            }
                        case "LOGIN_PERFIL":
                            {
                                tabla.AppendLine("LOGIN_PERFIL");
                                campos.AppendLine("idPerfil");
                                campos.AppendLine("Descripcion");
                                campos.AppendLine("LOGS");
                                campos.AppendLine("Empleados");
                                campos.AppendLine("Opciones");
                                campos.AppendLine("Notificaciones");
                                campos.AppendLine("Estatus");
                                break;
                            }
                        case "LogEventos":
                            {
                                tabla.AppendLine("LogEventos");
                                campos.AppendLine("Estatus");
                                campos.AppendLine("Proceso");
                                campos.AppendLine("Fecha");
                                campos.AppendLine("Usuario");
                                campos.AppendLine("Detalle");
                                campos.AppendLine("Descripcion");

                                if (noEmpleado) { campos.AppendLine("Empleado"); }

                                break;
                            }
                        // Without version "4.0" this table gets 16 columns, 19 with "4.0", and one
                        // more when noEmpleado is true.
                        case "Recibos_Datos Cargados_Empleados":
                            {
                                tabla.AppendLine("Recibos_Datos Cargados_Empleados");
                                campos.AppendLine("idRecibo");
                                campos.AppendLine("Clave");
                                campos.AppendLine("Nombre");
                                campos.AppendLine("RFC");
                                campos.AppendLine("CURP");
                                campos.AppendLine("Numero_de_Empleado");
                                campos.AppendLine("NSS");
                                campos.AppendLine("Departamento");
                                campos.AppendLine("Tipo_de_Nomina");
                                campos.AppendLine("Tipo_de_Contrato");
                                campos.AppendLine("Concepto");
                                campos.AppendLine("Fecha_de_Pago");
                                campos.AppendLine("Numero_de_Pago");
                                campos.AppendLine("Fecha_Inicial_de_Pago");
                                campos.AppendLine("Fecha_Final_de_Pago");
                                campos.AppendLine("Dias_Pagados");

                                // Only the exact string "4.0" adds these three columns; for
                                // example "3.3" keeps the base list. A null versionXML throws
                                // here, and the catch block records the error.
                                if (versionXML.Equals("4.0"))
                                {
                                    campos.AppendLine("Fecha_de_Inicio_de_Relacion_Laboral");
                                    campos.AppendLine("Antiguedad__SE_");
                                    campos.AppendLine("Tabulador__Diario_Integrado_SE_");
                                }

                                if (noEmpleado) { campos.AppendLine("Empleado"); }

                                break;
                            }
                        case "Recibos_Datos Cargados_Deducciones":
                            {
                                tabla.AppendLine("Recibos_Datos Cargados_Deducciones");
                                campos.AppendLine("idRecibo");
                                campos.AppendLine("Clave");
                                campos.AppendLine("Nombre");
                                campos.AppendLine("Clave_de_Deduccion");
                                campos.AppendLine("Clave_de_Pago");
                                campos.AppendLine("Clave_de_Concepto");
                                campos.AppendLine("Concepto");
                                campos.AppendLine("Importe_de_Concepto");

                                if (noEmpleado) { campos.AppendLine("Empleado"); }

                                break;
                            }
                        case "Recibos_Datos Cargados_Percepciones":
                            {
                                tabla.AppendLine("Recibos_Datos Cargados_Percepciones");
                                campos.AppendLine("idRecibo");
                                campos.AppendLine("Clave");
                                campos.AppendLine("Nombre");
                                campos.AppendLine("Clave_de_Percepcion");
                                campos.AppendLine("Clave_de_Pago");
                                campos.AppendLine("Clave_de_Concepto");
                                campos.AppendLine("Concepto");
                                campos.AppendLine("Importe_de_Concepto");
                                campos.AppendLine("Importe_Exento");
                                campos.AppendLine("SAT_TipoDePercepcion");
                                campos.AppendLine("SAT_Codigo_Agrupador");
                                campos.AppendLine("SAT_Descripcion_Agrupador");

                                if (noEmpleado) { campos.AppendLine("Empleado"); }

                                break;
                            }
                    }

                    // On failure SELECT_ConexionSQL returns null and has already set estatusError
                    // and mensajeError, so the check below skips the insert and the method returns
                    // true with the connection error message.
                    this.con = SELECT_ConexionSQL(password, usuario, "TELNEREN_Info_Nomina", servidor);

                    if (this.con != null && this.con.State == ConnectionState.Open)
                    {
                        // The return value is ignored because the same result is left in
                        // estatusError, which is read next.
                        setInsertQuery(this.tabla.ToString(), this.campos.ToString(), contenidoRecibosXML, con);

                        if (this.estatusError)
                        {
                            // Prefixes the server message with the method and option, for example
                            // "INSERT_InformacionExcel LOGIN - " followed by the original text.
                            mensajeError = "INSERT_InformacionExcel " + opcion + " - " + mensajeError;
                        }
                    }
                }
                else
                {
                    mensajeError = "Verifique los datos de Accesos a MySQL.";
                    this.estatusError = true;
                }
            }
            catch (Exception x)
            {
                this.mensajeError = x.Message;
                this.estatusError = true;
            }

            // estatusError was set by the last step that ran: the connection attempt, the insert,
            // the else branch or the catch block.
            return estatusError;
        }

        /// <summary>
        /// Runs any statement through ExecuteReader and discards the reader. It closes the class
        /// field con, not recibeConexion, so callers that expect their connection to be closed pass
        /// con itself. Returns true on error.
        /// </summary>
        private bool setQuery(string query, SqlConnection recibeConexion)
        {
            estatusError = false;

            try
            {
                Command = new SqlCommand(query, recibeConexion);
                Reader = Command.ExecuteReader();
                Reader.Close();
                // The close is attempted both here and in finally. Because finally also runs after
                // an exception, the field connection ends up closed on either path, and the state
                // check makes the second attempt a no-op.
                if (con != null)
                {
                    if (con.State == ConnectionState.Open)
                    {
                        con.Close();
                    }
                }
            }
            catch (Exception e)
            {
                mensajeError = e.Message;
                estatusError = true;
            }
            finally
            {
                if (con != null)
                {
                    if (con.State == ConnectionState.Open)
                    {
                        con.Close();
                    }
                }
            }

            return estatusError;
        }

        /// <summary>
        /// Builds an insert from newline-separated builder text plus raw value text, runs it, then
        /// closes the field con.
        /// </summary>
        private bool setInsertQuery(string recibeTabla, string recibeCampos, string recibeContenido, SqlConnection recibeConexion)
        {
            estatusError = false;
            // Example: tabla "LOGIN_PERFIL" plus a newline, and campos "idPerfil", newline,
            // "Descripcion", newline, and so on. Trim removes the trailing newline and Replace
            // turns the rest into commas, giving " insert into [LOGIN_PERFIL]
            // (idPerfil,Descripcion,LOGS,...,Estatus) values " followed by recibeContenido. This
            // works because AppendLine writes Environment.NewLine.
            string query = " insert into [" + recibeTabla.Trim() + "] (" + recibeCampos.Trim().Replace(Environment.NewLine, ",") + ") values " + recibeContenido;

            try
            {
                Command = new SqlCommand(query, recibeConexion);
                Reader = Command.ExecuteReader();
                Reader.Close();

                if (con != null)
                {
                    if (con.State == ConnectionState.Open)
                    {
                        con.Close();
                    }
                }
            }
            catch (Exception e)
            {
                mensajeError = e.Message;
                estatusError = true;
            }
            finally
            {
                if (con != null)
                {
                    if (con.State == ConnectionState.Open)
                    {
                        con.Close();
                    }
                }
            }

            return estatusError;
        }

        /// <summary>
        /// Overload that takes complete statement text, for callers that build the insert
        /// themselves; it closes the field con just as the other overload does.
        /// </summary>
        private bool setInsertQuery(string query, SqlConnection recibeConexion)
        {
            estatusError = false;

            try
            {
                Command = new SqlCommand(query, recibeConexion);
                Reader = Command.ExecuteReader();
                Reader.Close();

                if (con != null)
                {
                    if (con.State == ConnectionState.Open)
                    {
                        con.Close();
                    }
                }
            }
            catch (Exception e)
            {
                mensajeError = e.Message;
                estatusError = true;
            }
            finally
            {
                if (con != null)
                {
                    if (con.State == ConnectionState.Open)
                    {
                        con.Close();
                    }
                }
            }

            return estatusError;
        }

        /// <summary>
        /// Same as setInsertQuery, but the connection stays open, so several statements can run on
        /// one connection; the caller owns closing it.
        /// </summary>
        private bool setInsertQueryNoCerrarCon(string query, SqlConnection recibeConexion)
        {
            estatusError = false;

            try
            {
                Command = new SqlCommand(query, recibeConexion);
                Reader = Command.ExecuteReader();
                Reader.Close();
            }
            catch (Exception e)
            {
                mensajeError = e.Message;
                estatusError = true;
            }
            finally
            {

            }

            return estatusError;
        }

        /// <summary>
        /// Returns a new DataTable on every path, never null, so an empty table alone does not tell
        /// an error from no rows; check estatusError.
        /// </summary>
        private DataTable getSelectQueryDataTable(string query, SqlConnection recibeConexion)
        {
            DataTable dt = new DataTable();

            try
            {
                Command = new SqlCommand(query, recibeConexion);
                // ExecuteReader runs the query once and its reader is closed before Fill, because
                // an open reader would block the adapter's use of the same connection. Fill then
                // runs the same Command again to load the rows.
                Reader = Command.ExecuteReader();
                Reader.Close();

                SqlDataAdapter da = new SqlDataAdapter(Command);
                da.Fill(dt);

                estatusError = false;

                // Closes recibeConexion here, unlike setQuery, which closes the field con.
                if (recibeConexion != null)
                {
                    if (recibeConexion.State == ConnectionState.Open)
                    {
                        recibeConexion.Close();
                    }
                }

                return dt;
            }
            catch (Exception e)
            {
                mensajeError = e.Message;
                estatusError = true;

                return dt;
            }
            finally
            {
                if (recibeConexion != null)
                {
                    if (recibeConexion.State == ConnectionState.Open)
                    {
                        recibeConexion.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Same as getSelectQueryDataTable but leaves recibeConexion open for later queries. On an
        /// exception the partly filled or empty table is returned with estatusError set.
        /// </summary>
        private DataTable getSelectQueryDataTableNoCerrarCon(string query, SqlConnection recibeConexion)
        {
            DataTable dt = new DataTable();

            try
            {
                Command = new SqlCommand(query, recibeConexion);
                Reader = Command.ExecuteReader();
                Reader.Close();

                SqlDataAdapter da = new SqlDataAdapter(Command);
                da.Fill(dt);

                estatusError = false;
                return dt;
            }
            catch (Exception e)
            {
                mensajeError = e.Message;
                estatusError = true;

                return dt;
            }
            finally
            {

            }
        }

        /// <summary>
        /// Assembles "select &lt;campos&gt; from &lt;tabla&gt;" plus an optional filter, then runs
        /// it like the query-text overload and closes recibeConexion.
        /// </summary>
        private DataTable getSelectQueryDataTable(string recibeTabla, string recibeCampos, string recibeWhere, SqlConnection recibeConexion)
        {
            DataTable dt = new DataTable();

            // The filter text is added as " where " plus the text, unless it is blank or already
            // starts with WHERE in any case. Examples: "idPerfil = 1" gives "... from T where
            // idPerfil = 1", "where idPerfil = 1" gives "... from T where idPerfil = 1", and ""
            // gives "... from T ". This line is outside the try, so a null recibeWhere throws to
            // the caller instead of setting estatusError.
            string query = "select " + recibeCampos + " from " + recibeTabla + (recibeWhere.Trim().Length == 0 || recibeWhere.TrimStart().StartsWith("WHERE", StringComparison.OrdinalIgnoreCase) ? " " : " where ") + recibeWhere;

            try
            {
                Command = new SqlCommand(query, recibeConexion);
                Reader = Command.ExecuteReader();
                Reader.Close();

                SqlDataAdapter da = new SqlDataAdapter(Command);
                da.Fill(dt);

                estatusError = false;

                if (recibeConexion != null)
                {
                    if (recibeConexion.State == ConnectionState.Open)
                    {
                        recibeConexion.Close();
                    }
                }

                return dt;
            }
            catch (Exception e)
            {
                mensajeError = e.Message;
                estatusError = true;

                return dt;
            }
            finally
            {
                if (recibeConexion != null)
                {
                    if (recibeConexion.State == ConnectionState.Open)
                    {
                        recibeConexion.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Opens a connection and returns it, or returns null on failure with estatusError and
        /// mensajeError set. It also replaces the class field con, so any earlier connection object
        /// held there is no longer referenced by it.
        /// </summary>
        private SqlConnection SELECT_ConexionSQL(string password, string usuario, string bD, string servidor)
        {
            con = new SqlConnection();

            // The parts are joined as key=value pairs; a value containing ';' would split into
            // extra keys.
            string connetionString =
                "Password=" + password +
                ";Persist Security Info=True;User ID=" + usuario +
                ";Initial Catalog=" + bD +
                ";Data Source=" + servidor;

            if (connetionString.CompareTo("") != 0)
            {
                try
                {
                    con.ConnectionString = connetionString;
                    // Open throws for an unreachable server or rejected login. The catch returns
                    // null, while the field con keeps the unopened object with this connection
                    // string.
                    con.Open();

                    estatusError = false;

                    return con;
                }
                catch (Exception e)
                {
                    mensajeError = e.Message;
                    estatusError = true;

                    return null;
                }
            }
            else
            {
                return null;
            }
        }
    }
}
