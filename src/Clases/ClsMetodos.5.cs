using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Generar_XML_de_Nomina.Clases
{
    public partial class ClsMetodos
    {
        private void SELECT_ReciboXMLPercepciones()
        {
            dtRecibosXMLPercepciones = new DataTable();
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
                            campos.AppendLine("A.noContratoA,A.PtuA,A.BaseGravadaA,A.CantidadAAplicarPerA,");
                            campos.AppendLine("A.ex_dias,A.ex_importesa,A.EX_IMPORTE_GRAVADOA,A.EX_IMPORTE_EXENTOA");
                            campos.AppendLine("INTO #dt_RPTPER");
                            campos.AppendLine("FROM rp_hist_movtos_tb as A");
                            campos.AppendLine("LEFT JOIN imss_trabajador_tb as B on A.folio_imss = B.folio_imss");
                            campos.AppendLine("LEFT JOIN imss_emp_movtos_tb as C on C.FolioImss = B.folio_imss");
                            tabla.AppendLine("#dt_RPTPER");
                            where.AppendLine(" ");
                            where.AppendLine("WHERE A.claveperiodicidadpagperA = '02'");
                            dtRecibosXMLPercepciones = getSelectQueryDataTable(tabla.ToString(), campos.ToString(), where.ToString(), con);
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
                            campos.AppendLine("A.noContratoA,A.ISPTA,");
                            campos.AppendLine("A.MA_INFONAVITA,A.MA_FOVISSSTEA,A.MA_PENSIONALIMENTICIAA");
                            campos.AppendLine("INTO #dt_RPTDED");
                            campos.AppendLine("FROM rp_hist_movtos_tb as A");
                            campos.AppendLine("LEFT JOIN imss_trabajador_tb as B on A.folio_imss = B.folio_imss");
                            campos.AppendLine("LEFT JOIN imss_emp_movtos_tb as C on C.FolioImss = B.folio_imss");
                            tabla.AppendLine("#dt_RPTDED");
                            where.AppendLine(" ");
                            where.AppendLine("WHERE A.claveperiodicidadpagperA = '02'");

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
                            campos.AppendLine("A.noContratoA,");
                            campos.AppendLine("A.pensionalimenticiaa,A.pensionalimenticiaextraordinariaa,A.pensionalimenticiasept4a,A.pensionalimenticiasept5a,A.pensionalimenticiasept6a,A.pensionalimenticiasept7a");
                            campos.AppendLine("INTO #Extras");
                            campos.AppendLine("FROM rp_hist_movtos_tb as A");
                            campos.AppendLine("LEFT JOIN imss_trabajador_tb as B on A.folio_imss = B.folio_imss");
                            campos.AppendLine("LEFT JOIN imss_emp_movtos_tb as C on C.FolioImss = B.folio_imss");
                            tabla.AppendLine("#Extras");

                            dtRecibosXMLPensionados = getSelectQueryDataTable(tabla.ToString(), campos.ToString(), where.ToString(), con);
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
                            campos.AppendLine("A.noContratoA, ");
                            campos.AppendLine("A.fechapagopension_A,A.tipoCuota_A,A.extravejezA,A.pensionalimenticiaa");
                            campos.AppendLine("INTO #Extras");
                            campos.AppendLine("FROM rp_hist_movtos_tb as A");
                            campos.AppendLine("LEFT JOIN imss_trabajador_tb as B on A.folio_imss = B.folio_imss");
                            campos.AppendLine("LEFT JOIN imss_emp_movtos_tb as C on C.FolioImss = B.folio_imss");
                            tabla.AppendLine("#Extras");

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
                            campos.AppendLine("INTO bitacora_errores_tb");
                            tabla.AppendLine("#dt_Bitacora_Errores");

                            foreach (DataRow dr in dtErroresBitacora.Rows)
                            {
                                noContrato += 1;
                                if (noContrato <= 900)
                                {
                                    query.AppendLine(string.Format("SELECT '{0}','{1}','{2}'",
                                        Convert.ToString(dr["id_bitacora"]).Replace("'", "''"),
                                        Convert.ToString(dr["fecha"]).Replace("'", "''"),
                                        Convert.ToString(dr["mensaje_error"]).Replace("'", "''")));
                                }

                                if (noContrato == 900 || noContrato == dtErroresBitacora.Rows.Count)
                                {
                                    lsListaBitacoraErrores.Add(query.ToString());
                                    query.Clear();
                                    noContrato = 0;
                                }
                            }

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
                if (con != null)
                {
                    if (con.State == ConnectionState.Open)
                    {
                        con.Close();
                    }
                }
            }
        }

        private void Tabla_dtErrores()
        {
            estatusError = false;
            DataColumn column = new DataColumn();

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
