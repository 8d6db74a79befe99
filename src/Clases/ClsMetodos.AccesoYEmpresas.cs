/*
 * Keeps the database and path settings in a config.ini next to the executable, tests SQL Server
 * logins, and reads company data from FoxPro tables through ClsMetodosFoxPro. The methods share
 * instance state: the StringBuilders that hold the table, field and where text, the connection
 * settings, and the estatusError and mensajeError pair through which most methods report failure
 * instead of throwing. Each company query first calls SELECT_AccesoA to load the settings, then
 * builds its clauses and hands them to the FoxPro helper. getFormatoFechaSql turns the date
 * setting of the ADMON user into a .NET format pattern, and Convertx resaves a workbook as .xlsx
 * through Excel COM.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data;
using System.Text;
using Excel = Microsoft.Office.Interop.Excel;


namespace Generar_XML_de_Nomina.Clases
{
    public partial class ClsMetodos
    {
        /// <summary>
        /// Sets the shared fields to empty values and creates the StringBuilders once; the query
        /// methods reuse these builders and clear them rather than allocating new ones.
        /// </summary>
        public ClsMetodos()
        {
            Reader = null;
            estatusError = false;
            mensajeError = "";
            infoExcel = "";
            formatoFecha = "";
            infoExcelTemp = "";
            tabla = new StringBuilder();
            campos = new StringBuilder();
            where = new StringBuilder();
            contenido = new StringBuilder();
            query = new StringBuilder();
            facturaRutaEmpresas = "";
            servidor = "";
            usuario = "";
            password = "";
            base_datos = "";
            base_datos_timbrado = "";
            noContrato = 0;
            nombreLargoEmpresa = "";
            cantidadRecibos = 0;
            erroresBitacora = false;
        }

        /// <summary>
        /// Returns the company list from the Empresa table found at the configured
        /// facturaRutaEmpresas path. If the settings cannot be read or the query fails, it returns
        /// an empty or partial table with estatusError set.
        /// </summary>
        public DataTable SELECT_Empresas()
        {
            // The builders are shared by every query method, so text left over from an earlier
            // call must be cleared before new clauses are appended.
            tabla.Clear();
            campos.Clear();
            contenido.Clear();
            where.Clear();
            estatusError = false;
            mensajeError = "";
            dtEmpresa = new DataTable();
            metodosFoxPro = new ClsMetodosFoxPro();
            try
            {
                // SELECT_AccesoA returns the error flag, so the query runs only when the settings
                // were read; it also fills facturaRutaEmpresas, which is used as the data path
                // below.
                if (!SELECT_AccesoA())
                {
                    tabla.AppendLine("Empresa");

                    // AppendLine puts each field on its own line, and each field after the first
                    // starts with a comma, so the joined text reads "Nombre as Empresa, Rfc,
                    // Direccion, Ruta" across lines.
                    campos.AppendLine("Nombre as Empresa");
                    campos.AppendLine(", Rfc");
                    campos.AppendLine(", Direccion");
                    campos.AppendLine(", Ruta");

                    where.AppendLine("1 = 1");
                    where.AppendLine("order by Empresa");

                    dtEmpresa = metodosFoxPro.getSelectQueryDataTable(tabla.ToString(), campos.ToString(), where.ToString(), facturaRutaEmpresas);

                    // Copies the helper's error state into this object's fields, because callers
                    // check only estatusError and mensajeError here.
                    if (metodosFoxPro.estatusError)
                    {
                        estatusError = true;
                        mensajeError = metodosFoxPro.mensajeError;
                    }
                }
            }
            catch (Exception e)
            {
                estatusError = true;
                mensajeError = e.Message;
            }
            return dtEmpresa;
        }

        /// <summary>
        /// Reads Nombre and Rfc from EmpCfd at the path passed in, not the configured path. The
        /// where builder stays empty after Clear, so no filter text is sent.
        /// </summary>
        public DataTable SELECT_InformacionEmpresa(string rutaEmpresa)
        {
            tabla.Clear();
            campos.Clear();
            contenido.Clear();
            where.Clear();
            estatusError = false;
            mensajeError = "";
            dtEmpresaInformacion = new DataTable();
            metodosFoxPro = new ClsMetodosFoxPro();
            try
            {
                if (!SELECT_AccesoA())
                {
                    tabla.AppendLine("EmpCfd");
                    campos.AppendLine("Nombre as Empresa");
                    campos.AppendLine(", Rfc");   

                    dtEmpresaInformacion = metodosFoxPro.getSelectQueryDataTable(tabla.ToString(), campos.ToString(), where.ToString(), rutaEmpresa);
                    if (metodosFoxPro.estatusError)
                    {
                        estatusError = true;
                        mensajeError = metodosFoxPro.mensajeError;
                    }
                }
            }
            catch (Exception e)
            {
                estatusError = true;
                mensajeError = e.Message;
            }
            return dtEmpresaInformacion;
        }

        /// <summary>
        /// Reads NombreLarg from NomCfdGenerales at the given path as a single string and also
        /// keeps it in nombreLargoEmpresa.
        /// </summary>
        public string SELECT_NombreLargoEmpresa(string rutaEmpresa)
        {
            tabla.Clear();
            campos.Clear();
            contenido.Clear();
            where.Clear();
            estatusError = false;
            mensajeError = "";
            dtEmpresaInformacion = new DataTable();
            metodosFoxPro = new ClsMetodosFoxPro();
            try
            {
                if (!SELECT_AccesoA())
                {
                    tabla.AppendLine("NomCfdGenerales");
                    campos.AppendLine("NombreLarg");
                    nombreLargoEmpresa = metodosFoxPro.getSelectQueryString(tabla.ToString(), campos.ToString(), where.ToString(), rutaEmpresa);
                    if (metodosFoxPro.estatusError)
                    {
                        estatusError = true;
                        mensajeError = metodosFoxPro.mensajeError;
                    }
                }
            }
            catch (Exception e)
            {
                estatusError = true;
                mensajeError = e.Message;
            }
            return nombreLargoEmpresa;
        }

        /// <summary>
        /// Expects at least six entries in the order server, user, pass, base_datos,
        /// base_datos_timbrado, facturaRutaEmpresas, which matches what SELECT_Acceso returns. A
        /// shorter array throws partway through and is caught, so keys written before that point
        /// stay saved. Returns true on failure.
        /// </summary>
        public bool INSERT_Acceso(string[] accesoI)
        {
            try
            {
                objini = new ClsAdministradorINI(Path.GetDirectoryName(Application.ExecutablePath) + "\\config.ini");
                objini.IniWriteValue("Acceso", "server", accesoI[0]);
                objini.IniWriteValue("Acceso", "user", accesoI[1]);
                objini.IniWriteValue("Acceso", "pass", accesoI[2]);
                objini.IniWriteValue("Acceso", "base_datos", accesoI[3]);
                objini.IniWriteValue("Acceso", "base_datos_timbrado", accesoI[4]);
                objini.IniWriteValue("ComprobantesFiscales", "facturaRutaEmpresas", accesoI[5]);
                
                estatusError = false;
            }
            catch (Exception e)
            {
                mensajeError = e.Message;
                estatusError = true;
            }
            return estatusError;
        }

        /// <summary>
        /// Returns the six settings in the same order INSERT_Acceso writes them; if reading fails,
        /// the entries not yet read stay null.
        /// </summary>
        public string[] SELECT_Acceso()
        {
            datosAA = new string[6];
            try
            {
                objini = new ClsAdministradorINI(Path.GetDirectoryName(Application.ExecutablePath) + "\\config.ini");
                datosAA[0] = objini.IniReadValue("Acceso", "server");
                datosAA[1] = objini.IniReadValue("Acceso", "user");
                datosAA[2] = objini.IniReadValue("Acceso", "pass");
                datosAA[3] = objini.IniReadValue("Acceso", "base_datos");
                datosAA[4] = objini.IniReadValue("Acceso", "base_datos_timbrado");
                datosAA[5] = objini.IniReadValue("ComprobantesFiscales", "facturaRutaEmpresas");
            }
            catch (Exception e)
            {
                mensajeError = e.Message;
                estatusError = true;
            }
            return datosAA;
        }

        /// <summary>
        /// Loads the settings into fields instead of an array. The result is estatusError, which is
        /// not reset here, so callers clear it first, as the query methods do.
        /// </summary>
        public bool SELECT_AccesoA()
        {
            try
            {
                objini = new ClsAdministradorINI(Path.GetDirectoryName(Application.ExecutablePath) + "\\config.ini");
                servidor = objini.IniReadValue("Acceso", "server");
                usuario = objini.IniReadValue("Acceso", "user");
                password = objini.IniReadValue("Acceso", "pass");
                base_datos = objini.IniReadValue("Acceso", "base_datos");
                base_datos_timbrado = objini.IniReadValue("Acceso", "base_datos_timbrado");
                facturaRutaEmpresas = objini.IniReadValue("ComprobantesFiscales", "facturaRutaEmpresas");
            }
            catch (Exception e)
            {
                mensajeError = e.Message;
                estatusError = true;
            }
            return estatusError;
        }

        /// <summary>
        /// Returns the save path for text files at index 0 and the temporary path at index 1, the
        /// same order INSERT_Rutas writes.
        /// </summary>
        public string[] SELECT_Rutas()
        {
            datosAA = new string[2];
            try
            {
                objini = new ClsAdministradorINI(Path.GetDirectoryName(Application.ExecutablePath) + "\\config.ini");
                datosAA[0] = objini.IniReadValue("Rutas", "guardar_Txt");
                datosAA[1] = objini.IniReadValue("Rutas", "temporal");
            }
            catch (Exception e)
            {
                mensajeError = e.Message;
                estatusError = true;
            }
            return datosAA;
        }

        /// <summary>
        /// Writes the two route settings in the order that SELECT_Rutas reads them and returns true
        /// on failure.
        /// </summary>
        public bool INSERT_Rutas(string[] accesoI)
        {
            try
            {
                objini = new ClsAdministradorINI(Path.GetDirectoryName(Application.ExecutablePath) + "\\config.ini");
                objini.IniWriteValue("Rutas", "guardar_Txt", accesoI[0]);
                objini.IniWriteValue("Rutas", "temporal", accesoI[1]);
                estatusError = false;
            }
            catch (Exception e)
            {
                mensajeError = e.Message;
                estatusError = true;
            }
            return estatusError;
        }

        /// <summary>
        /// Builds the connection string from its parameters, which hide the fields of the same
        /// name, so the stored settings are neither used nor changed. It returns false when the
        /// connection opens, and true with the exception message otherwise.
        /// </summary>
        public bool TEST_Connection(string servidor, string usuario, string pass, string BD)
        {
            try
            {
                // With server "S", database "B", user "U" and password "P", this gives "Data
                // Source=S;Initial Catalog=B;User ID=U;Password=P".
                string cadena = "Data Source=" + servidor + ";Initial Catalog=" + BD + ";User ID=" + usuario + ";Password=" + pass;
                con = new SqlConnection(cadena);
                con.Open();
                if (con != null)
                {
                    if (con.State == ConnectionState.Open)
                    {
                        // Conexion cerrada.
                        estatusError = false;
                        mensajeError = "";
                        con.Close();
                    }
                }
                else
                {
                    estatusError = true;
                }
            }
            catch (Exception e)
            {
                estatusError = true;
                mensajeError = e.Message;
            }
            return estatusError;
        }

        /// <summary>
        /// Joins its arguments into "select F from T where W" and returns the first column of the
        /// first row as text. If there are no rows, the value is DBNull, or an error occurs, it
        /// returns "". The connection must already be open, because ExecuteReader requires that.
        /// </summary>
        private string getSelectQueryString(string recibeTabla, string recibeCampos, string recibeWhere, SqlConnection recibeConexion)
        {
            // These locals hide the query and contenido builder fields, so the shared builders are
            // not touched here.
            string query = @"select " + recibeCampos + " from " + recibeTabla + " where " + recibeWhere;
            string contenido = "";

            estatusError = false;
            try
            {
                Command = new SqlCommand(query, recibeConexion);
                Reader = Command.ExecuteReader();
                if (Reader.Read())
                {
                    if (Reader[0] != DBNull.Value) { contenido += Reader[0].ToString(); }
                }
                Reader.Close();
                // Termina la lectura del Query.

                if (recibeConexion != null)
                {
                    if (recibeConexion.State == ConnectionState.Open)
                    {
                        // Conexion cerrada.
                        recibeConexion.Close();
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
                // Closes the connection on the error path as well, so a failed query does not
                // leave it open.
                if (recibeConexion != null)
                {
                    if (recibeConexion.State == ConnectionState.Open)
                    {
                        // Conexion cerrada.
                        recibeConexion.Close();
                    }
                }
            }
            return contenido;
        }

        /// <summary>
        /// Maps the FORMATO_FECHA value of user ADMON in PAR_USUARIOS to a .NET pattern; for
        /// example, "SQL_SHORT_DMY" becomes "dd/MM/yyyy". Long formats and any other values are
        /// returned unchanged, and a failed lookup returns "".
        /// </summary>
        public string getFormatoFechaSql()
        {
            con = new SqlConnection();
            // Loads the server, user, password and database into the fields read on the next line.
            SELECT_AccesoA();
            con = SELECT_ConexionSQL(password, usuario, base_datos, servidor);
            string formatoFecha = getSelectQueryString("PAR_USUARIOS", "FORMATO_FECHA", @"NOMBRE_USUARIO = 'ADMON'", con);

            // SQL_SHORT_MDY,SQL_SHORT_DMY,SQL_SHORT_YMD,SQL_LONG_MDY,SQL_LONG_DMY,SQL_LONG_YMD 

            if (formatoFecha == "SQL_SHORT_DMY")
            {
                formatoFecha = "dd/MM/yyyy";
            }
            else if (formatoFecha == "SQL_SHORT_MDY")
            {
                formatoFecha = "MM/dd/yyyy";
            }
            else if (formatoFecha == "SQL_SHORT_YMD")
            {
                formatoFecha = "yyyy/MM/dd";
            }
            if (con != null) { con.Close(); }
            return formatoFecha;
        }

        /// <summary>
        /// Opens the file with Excel and saves it in the Open XML format under the same path with
        /// "x" appended, so "C:\a.xls" becomes "C:\a.xlsx". There is no catch, so errors from
        /// opening or saving reach the caller.
        /// </summary>
        private string Convertx(string ruta)
        {
            //Conversión del archivo a .xlsx            
            var excel = new Excel.Application();//COM                        
            try
            {
                Excel.Workbook wb = excel.Workbooks.Open(ruta);//Ruta del archivo a importar  
                wb.SaveAs(ruta + "x", Excel.XlFileFormat.xlOpenXMLWorkbook);
                wb.Close();
            }
            finally
            {
                // Quits Excel in the finally block so the Excel process ends even when opening or
                // saving fails.
                excel.Quit();
            }
            return ruta + "x";
        }

    }
}
