/*
 * Loads payroll receipt detail rows (perceptions, deductions, overtime and pension amounts) from
 * SQL Server into DataTable fields of the shared partial class. It also writes error-log rows back
 * to the database as batched INSERT statements. Each query and insert method follows the same
 * sequence: reset estatusError and mensajeError, clear the shared StringBuilder buffers, call
 * SELECT_AccesoA, check that servidor, usuario, password and base_datos are non-blank, open a
 * connection through SELECT_ConexionSQL, and only then build and run the SQL. The buffers, the
 * connection field and the error fields are class-wide, so each call overwrites what the previous
 * one left, and callers must read results and estatusError before the next call. Tabla_dtErrores
 * builds the three string columns of dtErrores that INSERT_BitacoraErrores later reads by name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Generar_XML_de_Nomina.Clases
{
    public partial class ClsMetodos
    {
        /// <summary>
        /// Fills dtRecibosXMLPercepciones with one row per perception movement, joined through
        /// folio_imss. The table is replaced with an empty one first, so on any failure the caller
        /// sees zero rows together with estatusError set to true.
        /// </summary>
        private void SELECT_ReciboXMLPercepciones()
        {
            dtRecibosXMLPercepciones = new DataTable();
            estatusError = false;
            mensajeError = "";

            try
            {
                // The buffers are shared across methods; clearing them keeps text appended by an
                // earlier query from being concatenated into this one.
                tabla.Clear();
                campos.Clear();
                contenido.Clear();
                where.Clear();

                con = new SqlConnection();

                SELECT_AccesoA();

                // A null field here would throw on Trim and land in the catch, which reports the
                // exception message instead of the connection message.
                if (servidor.Trim().Length > 0 && usuario.Trim().Length > 0 && password.Trim().Length > 0 && base_datos.Trim().Length > 0)
                {
                    con = SELECT_ConexionSQL(password, usuario, base_datos, servidor);
                    if (con != null)
                    {
                        if (con.State == ConnectionState.Open)
                        {
                            // NoEmpleado is selected three times under different aliases and
                            // ImporteExento twice, so the resulting table exposes the same value
                            // under each of those column names.
                            campos.AppendLine("A.Curp,A.NoEmpleado,A.NoEmpleado AS idEmpleadoXML,A.NoEmpleado AS Comentario3,");
                            campos.AppendLine("C.TipoPercepcion,C.Clave,C.Concepto,C.ImporteGravado,C.ImporteExento,C.ImporteExento AS ImporteExcento");
                            tabla.AppendLine("rp_hist_movtos_tb as A");
                            // Although the joins are LEFT, the WHERE test on C.TipoPercepcion
                            // drops rows with no matching C row, because NULL <> '' is not true in
                            // SQL; only rows with a non-empty perception type remain.
                            tabla.AppendLine("LEFT JOIN imss_trabajador_tb as B on A.folio_imss = B.folio_imss");
                            tabla.AppendLine("LEFT JOIN imss_emp_movtos_tb as C on C.FolioImss = B.folio_imss");
                            where.AppendLine(" ");
                            where.AppendLine("WHERE C.TipoPercepcion <> ''");
                            dtRecibosXMLPercepciones = getSelectQueryDataTable(tabla.ToString(), campos.ToString(), where.ToString(), con);
                        }
                        else
                        {
                            // All three failure branches (blank access data, null connection,
                            // connection not open) store the same message, so the message alone
                            // does not tell which check failed.
                            mensajeError = "Hubo un problema al establecer conexion con el servidor de base de datos, por favor intente nuevamente.";
                            estatusError = true;
                        }
                    }
                    else
                    {
                        mensajeError = "Hubo un problema al establecer conexion con el servidor de base de datos, por favor intente nuevamente.";
                        estatusError = true;
                    }
                }
                else
                {
                    mensajeError = "Hubo un problema al establecer conexion con el servidor de base de datos, por favor intente nuevamente.";
                    estatusError = true;
                }
            }
            catch (Exception err)
            {
                // The exception message replaces the generic text; the ?? "" keeps mensajeError
                // non-null.
                estatusError = true;
                mensajeError = err.Message ?? "";
            }
        }

        /// <summary>
        /// Follows the same flow as the perceptions query but keeps rows whose C.TipoDeduccion is
        /// non-empty. It returns Importe twice, once under its own name and once as Total, in
        /// dtRecibosXMLDeducciones.
        /// </summary>
        private void SELECT_ReciboXMLDeducciones()
        {
            dtRecibosXMLDeducciones = new DataTable();
            estatusError = false;
            mensajeError = "";

            try
            {
                tabla.Clear();
                campos.Clear();
                contenido.Clear();
                where.Clear();

                con = new SqlConnection();

                SELECT_AccesoA();

                if (servidor.Trim().Length > 0 && usuario.Trim().Length > 0 && password.Trim().Length > 0 && base_datos.Trim().Length > 0)
                {
                    con = SELECT_ConexionSQL(password, usuario, base_datos, servidor);
                    if (con != null)
                    {
                        if (con.State == ConnectionState.Open)
                        {
                            campos.AppendLine("A.Curp,A.NoEmpleado,A.NoEmpleado AS idEmpleadoXML,A.NoEmpleado AS Comentario3,");
                            campos.AppendLine("C.TipoDeduccion,C.Clave,C.Concepto,C.Importe,C.Importe AS Total");
                            tabla.AppendLine("rp_hist_movtos_tb as A");
                            tabla.AppendLine("LEFT JOIN imss_trabajador_tb as B on A.folio_imss = B.folio_imss");
                            tabla.AppendLine("LEFT JOIN imss_emp_movtos_tb as C on C.FolioImss = B.folio_imss");
                            where.AppendLine(" ");
                            where.AppendLine("WHERE C.TipoDeduccion <> ''");

                            dtRecibosXMLDeducciones = getSelectQueryDataTable(tabla.ToString(), campos.ToString(), where.ToString(), con);
                        }
                        else
                        {
                            mensajeError = "Hubo un problema al establecer conexion con el servidor de base de datos, por favor intente nuevamente.";
                            estatusError = true;
                        }
                    }
                    else
                    {
                        mensajeError = "Hubo un problema al establecer conexion con el servidor de base de datos, por favor intente nuevamente.";
                        estatusError = true;
                    }
                }
                else
                {
                    mensajeError = "Hubo un problema al establecer conexion con el servidor de base de datos, por favor intente nuevamente.";
                    estatusError = true;
                }
            }
            catch (Exception err)
            {
                estatusError = true;
                mensajeError = err.Message ?? "";
            }
        }

        /// <summary>
        /// Reads overtime rows (Dias, TipoHoras, HorasExtra, ImportePagado) where C.TipoHoras is
        /// non-empty. Both dtRecibosXMLPensionados and dtRecibosXMLHorasExtra are reset first, and
        /// on failure both stay empty.
        /// </summary>
        private void SELECT_ReciboXMLHorasExtras()
        {
            dtRecibosXMLPensionados = new DataTable();
            dtRecibosXMLHorasExtra = new DataTable();
            estatusError = false;
            mensajeError = "";

            try
            {
                tabla.Clear();
                campos.Clear();
                contenido.Clear();
                where.Clear();

                con = new SqlConnection();

                SELECT_AccesoA();

                if (servidor.Trim().Length > 0 && usuario.Trim().Length > 0 && password.Trim().Length > 0 && base_datos.Trim().Length > 0)
                {
                    con = SELECT_ConexionSQL(password, usuario, base_datos, servidor);
                    if (con != null)
                    {
                        if (con.State == ConnectionState.Open)
                        {
                            campos.AppendLine("A.Curp,A.NoEmpleado,");
                            campos.AppendLine("C.Dias,C.TipoHoras,C.HorasExtra,C.ImportePagado");
                            tabla.AppendLine("rp_hist_movtos_tb as A");
                            tabla.AppendLine("LEFT JOIN imss_trabajador_tb as B on A.folio_imss = B.folio_imss");
                            tabla.AppendLine("LEFT JOIN imss_emp_movtos_tb as C on C.FolioImss = B.folio_imss");
                            where.AppendLine("WHERE C.TipoHoras <> ''");

                            dtRecibosXMLPensionados = getSelectQueryDataTable(tabla.ToString(), campos.ToString(), where.ToString(), con);
                            // The assignment copies the reference, so both fields point to the
                            // same DataTable and a change made through either is seen through the
                            // other. A later call to SELECT_ReciboXMLPensionados assigns a new
                            // table to dtRecibosXMLPensionados only, leaving
                            // dtRecibosXMLHorasExtra on this one.
                            dtRecibosXMLHorasExtra = dtRecibosXMLPensionados;
                        }
                        else
                        {
                            mensajeError = "Hubo un problema al establecer conexion con el servidor de base de datos, por favor intente nuevamente.";
                            estatusError = true;
                        }
                    }
                    else
                    {
                        mensajeError = "Hubo un problema al establecer conexion con el servidor de base de datos, por favor intente nuevamente.";
                        estatusError = true;
                    }
                }
                else
                {
                    mensajeError = "Hubo un problema al establecer conexion con el servidor de base de datos, por favor intente nuevamente.";
                    estatusError = true;
                }
            }
            catch (Exception err)
            {
                estatusError = true;
                mensajeError = err.Message ?? "";
            }
        }

        /// <summary>
        /// Reads pension amounts from imss_trabajador_tb joined to each history row. No WHERE text
        /// is appended, so where is passed as the buffer cleared above. Every row of
        /// rp_hist_movtos_tb is returned, with NULL B columns where no worker row matches.
        /// </summary>
        private void SELECT_ReciboXMLPensionados()
        {
            dtRecibosXMLPensionados = new DataTable();
            estatusError = false;
            mensajeError = "";

            try
            {
                tabla.Clear();
                campos.Clear();
                contenido.Clear();
                where.Clear();

                con = new SqlConnection();

                SELECT_AccesoA();

                if (servidor.Trim().Length > 0 && usuario.Trim().Length > 0 && password.Trim().Length > 0 && base_datos.Trim().Length > 0)
                {
                    con = SELECT_ConexionSQL(password, usuario, base_datos, servidor);
                    if (con != null)
                    {
                        if (con.State == ConnectionState.Open)
                        {
                            campos.AppendLine("A.Curp,A.NoEmpleado, ");
                            campos.AppendLine("B.TotalParcialidad,B.MontoDiario,B.IngresoAcumulable,B.IngresoNoAcumulable");
                            tabla.AppendLine("rp_hist_movtos_tb as A");
                            tabla.AppendLine("LEFT JOIN imss_trabajador_tb as B on A.folio_imss = B.folio_imss");

                            dtRecibosXMLPensionados = getSelectQueryDataTable(tabla.ToString(), campos.ToString(), where.ToString(), con);
                        }
                        else
                        {
                            mensajeError = "Hubo un problema al establecer conexion con el servidor de base de datos, por favor intente nuevamente.";
                            estatusError = true;
                        }
                    }
                    else
                    {
                        mensajeError = "Hubo un problema al establecer conexion con el servidor de base de datos, por favor intente nuevamente.";
                        estatusError = true;
                    }
                }
                else
                {
                    mensajeError = "Hubo un problema al establecer conexion con el servidor de base de datos, por favor intente nuevamente.";
                    estatusError = true;
                }
            }
            catch (Exception err)
            {
                estatusError = true;
                mensajeError = err.Message ?? "";
            }
        }

        /// <summary>
        /// Writes every row of dtErroresBitacora to bitacora_errores_tb. The rows must carry
        /// id_bitacora, fecha and mensaje_error columns, as built by Tabla_dtErrores. Statements
        /// are grouped into batches stored in lsListaBitacoraErrores and then sent over one
        /// connection, which the finally block closes.
        /// </summary>
        private void INSERT_BitacoraErrores(DataTable dtErroresBitacora)
        {
            estatusError = false;
            mensajeError = "";

            lsListaBitacoraErrores = new List<string>();

            try
            {
                query.Clear();
                tabla.Clear();
                campos.Clear();
                contenido.Clear();
                where.Clear();

                con = new SqlConnection();

                SELECT_AccesoA();

                if (servidor.Trim().Length > 0 && usuario.Trim().Length > 0 && password.Trim().Length > 0 && base_datos.Trim().Length > 0)
                {
                    con = SELECT_ConexionSQL(password, usuario, base_datos, servidor);
                    if (con != null)
                    {
                        if (con.State == ConnectionState.Open)
                        {
                            campos.AppendLine("id_bitacora,fecha,mensaje_error");
                            tabla.AppendLine("bitacora_errores_tb");
                            // Each row becomes its own INSERT ... SELECT line, with the three
                            // values filled in by string.Format as quoted string literals.
                            string insercion = "INSERT INTO " + tabla.ToString().Trim() + " (" + campos.ToString().Trim() + ") SELECT '{0}','{1}','{2}'";

                            // noContrato is reused here as the per-batch row counter and is reset
                            // after each batch.
                            noContrato = 0;
                            foreach (DataRow dr in dtErroresBitacora.Rows)
                            {
                                noContrato += 1;
                                if (noContrato <= 900)
                                {
                                    // Doubling single quotes keeps a value containing an
                                    // apostrophe from ending the SQL literal early.
                                    // Convert.ToString turns DBNull into an empty string, so null
                                    // cells are inserted as ''.
                                    query.AppendLine(string.Format(insercion,
                                        Convert.ToString(dr["id_bitacora"]).Replace("'", "''"),
                                        Convert.ToString(dr["fecha"]).Replace("'", "''"),
                                        Convert.ToString(dr["mensaje_error"]).Replace("'", "''")));
                                }

                                // A batch closes at 900 rows or at the table's last row, which is
                                // compared by reference. For example, 2,000 rows give batches of
                                // 900, 900 and 200. Exactly 900 rows give one batch, because both
                                // conditions are met on the same row. An empty table produces no
                                // batches and no inserts.
                                if (noContrato == 900 || dr == dtErroresBitacora.Rows[dtErroresBitacora.Rows.Count - 1])
                                {
                                    lsListaBitacoraErrores.Add(query.ToString());
                                    query.Clear();
                                    noContrato = 0;
                                }
                            }

                            // Batches are sent in order. As soon as setInsertQueryNoCerrarCon
                            // returns true the loop stops, and the remaining batches are not sent.
                            foreach (string insert in lsListaBitacoraErrores)
                            {
                                if (setInsertQueryNoCerrarCon(insert, con))
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            mensajeError = "Hubo un problema al establecer conexion con el servidor de base de datos, por favor intente nuevamente.";
                            estatusError = true;
                        }
                    }
                    else
                    {
                        mensajeError = "Hubo un problema al establecer conexion con el servidor de base de datos, por favor intente nuevamente.";
                        estatusError = true;
                    }
                }
                else
                {
                    mensajeError = "Hubo un problema al establecer conexion con el servidor de base de datos, por favor intente nuevamente.";
                    estatusError = true;
                }
            }
            catch (Exception err)
            {
                estatusError = true;
                mensajeError = err.Message ?? "";
            }
            finally
            {
                // The connection opened above is closed here on every exit path, including
                // exceptions thrown while building or sending batches.
                if (con != null)
                {
                    if (con.State == ConnectionState.Open)
                    {
                        con.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Adds the string columns id_bitacora, fecha and mensaje_error to the existing dtErrores.
        /// It must run once, before rows are added and before INSERT_BitacoraErrores reads them by
        /// name. A second call would try to add a column name that already exists, which
        /// DataColumnCollection rejects with an exception, so estatusError becomes true. Unlike the
        /// other methods, this one does not clear mensajeError at the start.
        /// </summary>
        private void Tabla_dtErrores()
        {
            estatusError = false;
            DataColumn column;

            try
            {
                //~ARMA LA TABLA PRINCIPAL, QUE CONTROLA LA INFROMACION~////
                column = new DataColumn();
                column.DataType = System.Type.GetType("System.String");
                column.ColumnName = "id_bitacora";
                dtErrores.Columns.Add(column);

                column = new DataColumn();
                column.DataType = System.Type.GetType("System.String");
                column.ColumnName = "fecha";
                dtErrores.Columns.Add(column);

                column = new DataColumn();
                column.DataType = System.Type.GetType("System.String");
                column.ColumnName = "mensaje_error";
                dtErrores.Columns.Add(column);
            }
            catch (Exception err)
            {
                estatusError = true;
                mensajeError = err.Message;
            }
        }
    }
}
