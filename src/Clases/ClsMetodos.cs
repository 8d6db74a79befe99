/*
 * Moves payroll receipt data between files, a SQL Server database and email, reporting failures
 * through the shared estatusError and mensajeError fields instead of throwing. Each database
 * method first calls SELECT_AccesoA, checks that the server, user, password and database fields
 * are non-empty, and opens a connection into the shared con field. It then builds T-SQL text in
 * the shared query builder, escaping values with EscaparSql. IMPORT_Recibos and
 * SELECT_ExcelCorreos split their statements into batches of up to 900 and run them on one open
 * connection. GENERATE_PDF and SEND_Correo both work from rows whose XML_NOMINA and PDF_COMPLETO
 * hold a file path without extension, and add ".html", ".xml" or ".pdf" to it.
 */
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Windows.Forms;
using Syncfusion.HtmlConverter;
using Syncfusion.Pdf;
using System.Xml;



namespace Generar_XML_de_Nomina.Clases
{
    public partial class ClsMetodos
    {
        private DataTable dtEmpresa;
        private DataTable dtEmpresaInformacion;
        private DataTable dtRecibosXML;
        private DataTable dtRecibosXMLEmpleado;
        private DataTable dtPagosEmpleados;
        private DataTable dtRecibosXMLPercepciones;
        private DataTable dtRecibosXMLDeducciones;
        private DataTable dtRecibosXMLHorasExtra;
        private DataTable dtRecibosXMLPensionados;
        private DataTable dtLicencias;
        private DataTable dtConfigCorreo;
        private DataTable dtConfigEmpresa;
        private DataTable dtRecibosNomina;
        /// <summary>
        /// Scratch tables that the methods below overwrite on each call; the last result stays
        /// readable until the next call.
        /// </summary>
        private DataTable dtErrores;
        private DataTable dtBitacoraErrores;
        /// <summary>
        /// Shared connection that each database method replaces; callers must not run two of these
        /// methods at once, because both would use the same field.
        /// </summary>
        private SqlConnection con = null;
        private SqlCommand Command = null;
        private SqlDataReader Reader = null;
        private ClsAdministradorINI objini;
        private ClsMetodosFoxPro metodosFoxPro;
        /// <summary>
        /// Status of the last call: it is reset to false at the start of most methods and set to
        /// true with a text in mensajeError when a step fails.
        /// </summary>
        public bool estatusError = false;
        private string[] datosAA;
        public string mensajeError;
        private string infoExcel;
        private string formatoFecha = "";
        private string infoExcelTemp = "";
        private StringBuilder tabla = new StringBuilder();
        private StringBuilder campos = new StringBuilder();
        private StringBuilder where = new StringBuilder();
        private StringBuilder contenido = new StringBuilder();
        /// <summary>
        /// Shared T-SQL builder that every method clears before use, so its contents from an
        /// earlier call never reach a new statement.
        /// </summary>
        private StringBuilder query = new StringBuilder();
        private string facturaRutaEmpresas;
        private string servidor;
        private string usuario;
        private string password;
        /// <summary>
        /// These connection values are checked right after SELECT_AccesoA is called, and an empty
        /// value in any of them stops the database work.
        /// </summary>
        private string base_datos;
        private string base_datos_timbrado;
        private string deduccionesEmpleados;
        private List<string> lsListaInfoExcel;
        /// <summary>
        /// Each entry is one batch of up to 900 statements, built in memory before the connection
        /// is opened.
        /// </summary>
        private List<string> lsListaInfoArchivos;
        private List<string> lsListaBitacoraErrores;
        private int noContrato;
        private string nombreLargoEmpresa;
        public string[] correos;
        /// <summary>
        /// Count of .xml files found by the last IMPORT_Recibos call; it is also the progress bar
        /// maximum.
        /// </summary>
        public int cantidadRecibos;
        private SmtpClient SmtpServer;
        private MailMessage mail;
        private SmtpClient smtp;
        private Attachment attachment;
        public bool erroresBitacora;

        /// <summary>
        /// Doubles each single quote so a value can sit inside a T-SQL string literal, e.g. O'Neil
        /// becomes O''Neil. Null stays null, and string concatenation turns it into an empty
        /// literal ''.
        /// </summary>
        private static string EscaparSql(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Rebuilds the error log table from unread terminated-employee rows and returns its
        /// contents; on failure it returns an empty table and sets estatusError.
        /// </summary>
        public DataTable SELECT_BitacoraErrores(string opcion)
        {
            dtBitacoraErrores = new DataTable();
            estatusError = false;
            mensajeError = "";
            tabla.Clear();
            campos.Clear();
            where.Clear();
            try
            {
                query.Clear();
                con = new SqlConnection();
                SELECT_AccesoA();

                if (servidor.Trim().Length > 0 && usuario.Trim().Length > 0 && password.Trim().Length > 0 && base_datos.Trim().Length > 0)
                {
                    con = SELECT_ConexionSQL(password, usuario, base_datos, servidor);
                    if (con != null && con.State == ConnectionState.Open)
                    {
                        // The "RH" and "FINIQUITOS" options build the same batch: empty the log,
                        // copy in each TERMIN_EMPLEADOS row with LEIDO = '0', then select the log
                        // back.
                        if (opcion.Equals("RH"))
                        {
                            query.AppendLine("DELETE FROM BITACORA_GENERACION_NOMINA");
                            query.AppendLine("");
                            query.AppendLine("INSERT INTO BITACORA_GENERACION_NOMINA(FECHA,CONTRATO,PROCESO,UUID,EMPRESA_EMISORA,EMPLEADO)");
                            query.AppendLine("SELECT Q.FECHA_ERROR,Q.NO_CONTRATO,Q.PROCESO,'' AS UUID,Q.EMPRESA_EMISORA,Q.EMPLEADO FROM(");
                            // Style 105 formats the date as dd-mm-yyyy, and the employee column
                            // joins the terminal number and the name with a space, e.g. "15 JUAN
                            // PEREZ".
                            query.AppendLine("SELECT CONVERT(VARCHAR(20),TE.FECHAHOLA,105) AS FECHA_ERROR,TE.ID_EMPRESA_GENERADOR AS NO_CONTRATO,'ERROR AL CREAR XML' AS PROCESO,");
                            query.AppendLine("TE.NOMBRE_EMPRESA_GENERADOR AS EMPRESA_EMISORA,(CONVERT(VARCHAR(20),TerminalEmpleado)+' '+TE.NOMBRE) AS EMPLEADO");
                            query.AppendLine("FROM TERMIN_EMPLEADOS TE WHERE TE.LEIDO = '0') Q");
                            query.AppendLine("SELECT FECHA,CONTRATO,PROCESO,UUID,EMPRESA_EMISORA,EMPLEADO FROM BITACORA_GENERACION_NOMINA");
                        }
                        if (opcion.Equals("FINIQUITOS"))
                        {
                            query.AppendLine("DELETE FROM BITACORA_GENERACION_NOMINA");
                            query.AppendLine("");
                            query.AppendLine("INSERT INTO BITACORA_GENERACION_NOMINA(FECHA,CONTRATO,PROCESO,UUID,EMPRESA_EMISORA,EMPLEADO)");
                            query.AppendLine("SELECT Q.FECHA_ERROR,Q.NO_CONTRATO,Q.PROCESO,'' AS UUID,Q.EMPRESA_EMISORA,Q.EMPLEADO FROM(");
                            query.AppendLine("SELECT CONVERT(VARCHAR(20),TE.FECHAHOLA,105) AS FECHA_ERROR,TE.ID_EMPRESA_GENERADOR AS NO_CONTRATO,'ERROR AL CREAR XML' AS PROCESO,");
                            query.AppendLine("TE.NOMBRE_EMPRESA_GENERADOR AS EMPRESA_EMISORA,(CONVERT(VARCHAR(20),TerminalEmpleado)+' '+TE.NOMBRE) AS EMPLEADO");
                            query.AppendLine("FROM TERMIN_EMPLEADOS TE WHERE TE.LEIDO = '0') Q");
                            query.AppendLine("SELECT FECHA,CONTRATO,PROCESO,UUID,EMPRESA_EMISORA,EMPLEADO FROM BITACORA_GENERACION_NOMINA");
                        }
                        dtBitacoraErrores = getSelectQueryDataTable(query.ToString(), con);
                    }
                    else
                    {
                        mensajeError = "ERROR AL CONECTAR";
                        estatusError = true;
                    }
                }
                else
                {
                    mensajeError = "ERROR AL CONECTAR";
                    estatusError = true;
                }
            }
            catch (Exception ex)
            {
                estatusError = true;
                mensajeError = ex.Message;
            }

            return dtBitacoraErrores;
        }

        /// <summary>
        /// Sends one message per row and returns true on failure, with the cause in mensajeError.
        /// The first exception ends the loop, so rows after the failing one are not sent. The
        /// servidor and password parameters hide the fields of the same names here.
        /// </summary>
        public bool SEND_Correo(string servidor, int puerto, bool seguridad, string correo, string password, string pathImagen, string correoParaEmpresa, string copia, string asunto, string prioridad, string mensaje, DataRow[] drRecibosEmpleado, string opcion,bool copiaValida)
        {
            bool errorCorreo = false;
            try
            {
                using SmtpClient SmtpServer = new SmtpClient();
                SmtpServer.Host = servidor;
                SmtpServer.Port = puerto;
                SmtpServer.UseDefaultCredentials = false;
                SmtpServer.Credentials = new NetworkCredential(correo, password);
                SmtpServer.DeliveryMethod = SmtpDeliveryMethod.Network;
                SmtpServer.EnableSsl = seguridad;
                // Timeout is in milliseconds, so each send may take up to five minutes.
                SmtpServer.Timeout = 300000;

                // Setting the protocol here changes it for the whole process, not only for this
                // client.
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                foreach (DataRow dr in drRecibosEmpleado)
                {
                    using MailMessage mail = new MailMessage();
                    mail.From = new MailAddress(correo);
                    // "RH" sends each receipt to the address in the row's CORREO column, while
                    // "FINIQUITOS" sends every row to the single company address.
                    if (opcion.Equals("RH"))
                    {
                        mail.To.Add(dr["CORREO"].ToString());
                    }

                    if (opcion.Equals("FINIQUITOS"))
                    {
                        mail.To.Add(correoParaEmpresa);
                    }

                    // Attachments are added only when the file exists on disk, so a row with no
                    // .xml and no .pdf still sends a message without attachments.
                    if (File.Exists(dr["XML_NOMINA"].ToString() + ".xml"))
                    {
                        attachment = new Attachment(dr["XML_NOMINA"].ToString() + ".xml");
                        mail.Attachments.Add(attachment);
                    }
                    if (File.Exists(dr["PDF_COMPLETO"].ToString() + ".pdf"))
                    {
                        attachment = new Attachment(dr["PDF_COMPLETO"].ToString() + ".pdf");
                        mail.Attachments.Add(attachment);
                    }
                    mail.Subject = asunto;
                    mail.IsBodyHtml = true;
                    // Copies are added only when copiaValida is true; addresses are separated by
                    // ';'.
                    if (copia.Trim().Length > 0)
                    {
                        string[] correos = copia.Split(';');
                        if (correos.Length > 0 && copiaValida)
                        {
                            foreach (var itemCorreo in correos)
                            {
                                mail.CC.Add(itemCorreo);
                            }
                        }
                        else
                        {
                            if (copia.Trim().Length>0 && copiaValida)
                            {
                                mail.CC.Add(copia);
                            }                            
                        }
                    }
                    // Only the exact texts BAJA, NORMAL and ALTA change the priority; any other
                    // value keeps the default of MailMessage.
                    if (prioridad.Equals("BAJA"))
                    {
                        mail.Priority = MailPriority.Low;
                    }
                    if (prioridad.Equals("NORMAL"))
                    {
                        mail.Priority = MailPriority.Normal;
                    }
                    if (prioridad.Equals("ALTA"))
                    {
                        mail.Priority = MailPriority.High;
                    }
                    // With no signature image the HTML goes in Body. Otherwise the body is sent
                    // only as an HTML alternate view whose img tag points to cid:firma, and that
                    // name must equal the ContentId of the linked PNG below.
                    if (pathImagen.Trim().Length == 0)
                    {
                        mail.Body = mensaje;
                    }
                    else
                    {
                        string contenidoTemp = mensaje + "<img src='cid:firma'>";
                        AlternateView altView = AlternateView.CreateAlternateViewFromString(contenidoTemp, Encoding.UTF8, "text/html");
                        LinkedResource theEmailImage = new LinkedResource(pathImagen, "image/png");
                        theEmailImage.ContentId = "firma";
                        altView.LinkedResources.Add(theEmailImage);
                        mail.AlternateViews.Add(altView);
                    }

                    SmtpServer.Send(mail);
                }
            }
            catch (Exception ex)
            {
                mensajeError = ex.Message;
                errorCorreo = true;
            }
            return errorCorreo;
        }

        /// <summary>
        /// Converts each row's .html file into a .pdf next to it and returns true if any step
        /// threw. Rows with no .html file are skipped.
        /// </summary>
        public bool GENERATE_PDF(DataRow[] recibosNomina)
        {
            estatusError = false;
            try
            {
                // The Blink rendering engine is loaded from a Nuget folder next to the executable,
                // so that folder must ship with the program.
                var cef = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + @"\Nuget";
                HtmlToPdfConverter htmlConverter = new HtmlToPdfConverter(HtmlRenderingEngine.Blink);
                BlinkConverterSettings blinkConverterSettings = new BlinkConverterSettings();
                blinkConverterSettings.BlinkPath = cef;
                htmlConverter.ConverterSettings = blinkConverterSettings;
                blinkConverterSettings.Margin.Top = 50;
                blinkConverterSettings.Margin.Left = 90;
                blinkConverterSettings.Margin.Right = 90;
                blinkConverterSettings.PdfPageSize = PdfPageSize.Letter;

                
                PdfDocument document=null;
                FileStream archivoPDFGenerado=null;

                foreach (DataRow dr in recibosNomina)
                {
                    if (File.Exists(dr["XML_NOMINA"].ToString() + ".html"))
                    {
                        document = htmlConverter.Convert(Path.GetFullPath(dr["XML_NOMINA"].ToString() + ".html"));
                        // An existing PDF is deleted first because OpenOrCreate would otherwise
                        // write over a longer old file and leave its tail bytes.
                        if (File.Exists(dr["XML_NOMINA"].ToString() + ".pdf"))
                        {
                            File.Delete(dr["XML_NOMINA"].ToString() + ".pdf");
                        }
                        archivoPDFGenerado = new FileStream(dr["XML_NOMINA"].ToString()+".pdf", FileMode.OpenOrCreate, FileAccess.ReadWrite);
                        
                    // Saving, closing the document and closing the stream are done per file, so
                    // each PDF is complete before the next conversion starts.
                    document.Save(archivoPDFGenerado);
                    document.Close(true);
                    archivoPDFGenerado.Close();
                    }
                }
                archivoPDFGenerado?.Close();
            }
            catch (Exception ex)
            {
                estatusError = true;
                mensajeError = ex.Message;
            }
            return estatusError;
        }

        /// <summary>
        /// Reads every stamped .xml receipt in the folder and inserts one DATOS_NOMINA row per
        /// file. It then returns the log rows that are generated but not yet stamped, or an empty
        /// table when a step fails.
        /// </summary>
        public DataTable IMPORT_Recibos(string rutaRecibosTimbrado,ProgressBar pbProceso)
        {
            estatusError = false;
            try
            {
                query.Clear();
                int noProceso = 0;
                lsListaInfoArchivos = new List<string>();
                dtRecibosNomina = new DataTable();
                cantidadRecibos = 0;
                XmlDocument doc;
                var dirInfo = new DirectoryInfo(rutaRecibosTimbrado);
                System.Collections.Generic.IEnumerable<System.IO.FileInfo> listaArchivos = dirInfo.GetFiles("*.xml");
                string NoEmpleado = "";
                string Nombre = "";
                string Ruta_Recibo_PDF = "";
                string Ruta_Recibo_XML = "";
                cantidadRecibos = listaArchivos.Count();
                int contar = 0;
                // Progress bar changes go through Invoke so they run on the thread that owns the
                // control; this method can then run on a worker thread.
                pbProceso.Invoke(new MethodInvoker(delegate
                {
                    pbProceso.Maximum = cantidadRecibos;
                }));
                foreach (var Recibo in listaArchivos)
                {
                    noProceso++;

                    pbProceso.Invoke(new MethodInvoker(delegate
                    {
                        // The value is set before the file is read, so it shows the files already
                        // finished: with 3 files it shows 0, 1, 2.
                        pbProceso.Value = contar;
                    }));

                    doc = new XmlDocument();
                    doc.Load(rutaRecibosTimbrado + @"\" + Recibo.Name);
                    NoEmpleado = "";
                    Nombre = "";
                    // local-name() matches the root Comprobante element whatever its namespace
                    // prefix.
                    XmlNodeList lista = doc.SelectNodes("/*[local-name()='Comprobante']");

                    foreach (XmlNode nodo in lista)
                    {
                        // The Folio attribute is stored as the contract number and Total as the
                        // receipt name; a missing attribute leaves an empty string.
                        if (nodo.Attributes["Folio"] != null && nodo.Attributes["Folio"].Value != null)
                        {
                            NoEmpleado = nodo.Attributes["Folio"].Value;
                        }                            
                        if (nodo.Attributes["Total"] != null && nodo.Attributes["Total"].Value != null)
                        {
                            Nombre = nodo.Attributes["Total"].Value;
                        }
                    }
                                                    

                    // Both paths hold only the folder and the file name without extension;
                    // GENERATE_PDF and SEND_Correo add the extension later.
                    Ruta_Recibo_PDF = rutaRecibosTimbrado + @"\" + System.IO.Path.GetFileNameWithoutExtension(rutaRecibosTimbrado + @"\" + Recibo);
                    Ruta_Recibo_XML = rutaRecibosTimbrado + @"\" + System.IO.Path.GetFileNameWithoutExtension(rutaRecibosTimbrado + @"\" + Recibo);
                    query.AppendLine("INSERT INTO DATOS_NOMINA(NO_CONTRATO,NOMBRE_RECIBO,XML_NOMINA,PDF_COMPLETO)VALUES('" + EscaparSql(NoEmpleado) + "','" + EscaparSql(Nombre) + "','" + EscaparSql(Ruta_Recibo_PDF) + "','" + EscaparSql(Ruta_Recibo_XML) + "')");

                    // A batch is closed after 900 statements or at the last file. For 1,950 files
                    // that gives batches of 900, 900 and 150; with no files no batch is made.
                    if (noProceso == 900 || contar + 1 == listaArchivos.Count())
                    {
                        lsListaInfoArchivos.Add(query.ToString());
                        noProceso = 0;
                        query.Clear();
                    }
                    contar++;
                }

                
                con = new SqlConnection();
                SELECT_AccesoA();

                if (servidor.Trim().Length > 0 && usuario.Trim().Length > 0 && password.Trim().Length > 0 && base_datos.Trim().Length > 0)
                {
                    con = SELECT_ConexionSQL(password, usuario, base_datos, servidor);
                    if (con != null && con.State == ConnectionState.Open)
                    {
                        // Batches run in order on the same open connection, and a true result from
                        // setInsertQueryNoCerrarCon stops the remaining batches.
                        for (int i = 0; i < lsListaInfoArchivos.Count; i++)
                        {
                            if (setInsertQueryNoCerrarCon(lsListaInfoArchivos[i], con))
                            {
                                break;
                            }
                        }
                    }
                    query.Clear();

                    // The constant 0 AS cheque column adds a starting value of 0 to each returned
                    // row.
                    query.AppendLine("SELECT 0 AS cheque,IDRECIBO,NOMBRE_RECIBO AS nombre,NO_CONTRATO,RFC,CORREO,XML_NOMINA,PDF_COMPLETO,");
                    query.AppendLine("CONVERT(VARCHAR(10),FECHA_INICIO_RELACION_LABORAL,105) AS FECHADESDE,NOMBRE_SOCIEDAD,RFC,CURP,SALARIO_DIARIO_F");
                    query.AppendLine("FROM BITACORA_GENERACION_NOMINA WITH (NOLOCK)");
                    query.AppendLine("WHERE GENERADO = 1 AND TIMBRADO = 0"); 

                    dtRecibosNomina = getSelectQueryDataTableNoCerrarCon(query.ToString(), con);

                    query.Clear();
                    query.AppendLine("");
                    setQuery(query.ToString(), con);
                }
                else
                {
                    mensajeError = "ERROR AL CONECTAR";
                    estatusError = true;
                }
            }
            catch (Exception ex)
            {
                estatusError = true;
                mensajeError = ex.Message;
            }
            finally
            {
                // The connection is closed on both the normal and the error path, since the batch
                // helpers leave it open.
                if (con != null)
                {
                    if (con.State == System.Data.ConnectionState.Open)
                    {
                        con.Close();
                    }
                }
            }

            return dtRecibosNomina;
        }

        /// <summary>
        /// Loads contract numbers and email addresses from a spreadsheet and adds them to the log
        /// table or updates them there, returning true on failure.
        /// </summary>
        public bool SELECT_ExcelCorreos(string ruta, ProgressBar pbProcessBar)
        {
            lsListaInfoExcel = new List<string>();
            query.Clear();
            estatusError = false;
            int contador = 0;
            int noProceso = 0;
            // A path ending in 's', such as one ending in .xls, is passed through Convertx before
            // EPPlus opens it. The last-character read needs a non-empty path and runs outside the
            // try block.
            char letra = ruta[ruta.Length - 1];
            try
            {
                if (letra == 's')
                {
                    ruta = Convertx(ruta);
                }

                using ExcelPackage ep = new ExcelPackage(new FileInfo(ruta));

                var worksheet = ep.Workbook.Worksheets[1];
                if (worksheet != null)
                {
                    pbProcessBar.Invoke(new MethodInvoker(delegate
                    {
                        pbProcessBar.Maximum = worksheet.Dimension.End.Row;
                    }));
                    pbProcessBar.Invoke(new MethodInvoker(delegate
                    {
                        pbProcessBar.Value = 0;
                    }));

                    // The correos array is sized to the sheet's last row number.
                    correos = new string[worksheet.Dimension.End.Row];

                    // Row 1 is skipped, so rows are read from 2. Column 1 holds the contract
                    // number and column 2 the email address.
                    for (int I = 2; I <= worksheet.Dimension.End.Row; I++)
                    {
                        contador++;
                        noProceso++;
                        pbProcessBar.Invoke(new MethodInvoker(delegate
                        {
                            // For a sheet whose last row is 10, the maximum is 10 and the value
                            // ends at 9, because only rows 2 to 10 are counted.
                            pbProcessBar.Value = noProceso;
                        }));

                        string no_contrato = Convert.ToString(worksheet.Cells[I, 1].Value);
                        string correo = Convert.ToString(worksheet.Cells[I, 2].Value);

                        // Rows with a blank email add no statement but still count toward the
                        // 900-row batch size.
                        if (correo.Trim().Length > 0)
                        {
                            // Each row becomes an upsert keyed on NO_CONTRATO: insert when the
                            // contract is missing, otherwise replace its email.
                            query.AppendLine("IF NOT EXISTS(SELECT * FROM BITACORA_GENERACION_NOMINA WITH (NOLOCK) WHERE NO_CONTRATO = '" + EscaparSql(no_contrato) + "')");
                            query.AppendLine("INSERT INTO BITACORA_GENERACION_NOMINA(NO_CONTRATO,CORREO)VALUES('" + EscaparSql(no_contrato) + "','" + EscaparSql(correo) + "')");
                            query.AppendLine("ELSE");
                            query.AppendLine("UPDATE BITACORA_GENERACION_NOMINA SET CORREO = '" + EscaparSql(correo) + "' WHERE NO_CONTRATO = '" + EscaparSql(no_contrato) + "'");
                        }

                        // A batch is stored at every 900th row or at the last row, but only when
                        // the builder holds some text.
                        if ((contador == 900 || I == worksheet.Dimension.End.Row) && query.Length > 0)
                        {
                            lsListaInfoExcel.Add(query.ToString());
                            contador = 0;
                        }
                    }

                    con = new SqlConnection();
                    SELECT_AccesoA();

                    if (servidor.Trim().Length > 0 && usuario.Trim().Length > 0 && password.Trim().Length > 0 && base_datos.Trim().Length > 0)
                    {
                        con = SELECT_ConexionSQL(password, usuario, base_datos, servidor);
                        if (con != null && con.State == ConnectionState.Open)
                        {
                            for (int i = 0; i < lsListaInfoExcel.Count; i++)
                            {
                                if (setInsertQueryNoCerrarCon(lsListaInfoExcel[i], con))
                                {
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        mensajeError = "ERROR AL CONECTAR";
                        estatusError = true;
                    }
                }

            }
            catch (Exception ex)
            {
                // Every exception gets this same "main sheet not found" prefix, whatever its real
                // cause.
                mensajeError = "No se encontro la hoja principal de los errores en Nómina.\r\n" + ex.Message;
                estatusError = true;
            }
            finally
            {
                if (con != null)
                {
                    if (con.State == System.Data.ConnectionState.Open)
                    {
                        con.Close();
                    }
                }
            }

            return estatusError;
        }

        /// <summary>
        /// Saves the company name, the folder of stamped receipts and the email address for one
        /// IDEMPRESA, inserting the row the first time and updating it afterwards. Returns true
        /// when the connection or a step fails.
        /// </summary>
        public bool INSERT_UPDATE_ConfiguracionEmpresa(string IDEmpresa, string Empresa, string rutaRecibosTimbrado, string correo)
        {
            estatusError = false;
            mensajeError = "";
            tabla.Clear();
            campos.Clear();
            where.Clear();
            try
            {
                query.Clear();
                con = new SqlConnection();
                SELECT_AccesoA();

                if (servidor.Trim().Length > 0 && usuario.Trim().Length > 0 && password.Trim().Length > 0 && base_datos.Trim().Length > 0)
                {
                    con = SELECT_ConexionSQL(password, usuario, base_datos, servidor);
                    if (con != null && con.State == ConnectionState.Open)
                    {
                        // The existence check and the insert or update are sent as one batch, so a
                        // single round trip to the server decides between insert and update.
                        query.AppendLine("IF NOT EXISTS(SELECT * FROM EMPRESA_CONFIGURACION WITH (NOLOCK) WHERE IDEMPRESA = '" + EscaparSql(IDEmpresa) + "')");
                        query.AppendLine("BEGIN");
                        query.AppendLine("INSERT INTO EMPRESA_CONFIGURACION");
                        query.AppendLine("(IDEMPRESA,");
                        query.AppendLine("NMEMPRESA,CODRUTARECIBOSTIMBRADO,CODCORREO)");
                        query.AppendLine("VALUES(");
                        query.AppendLine("'" + EscaparSql(IDEmpresa) + "',");
                        query.AppendLine("'" + EscaparSql(Empresa) + "',");
                        query.AppendLine("'" + EscaparSql(rutaRecibosTimbrado) + "',");
                        query.AppendLine("'" + EscaparSql(correo) + "')");
                        query.AppendLine("END");
                        query.AppendLine("ELSE UPDATE EMPRESA_CONFIGURACION SET");
                        query.AppendLine("NMEMPRESA = '" + EscaparSql(Empresa) + "',");
                        query.AppendLine("CODRUTARECIBOSTIMBRADO = '" + EscaparSql(rutaRecibosTimbrado) + "',");
                        query.AppendLine("CODCORREO = '" + EscaparSql(correo) + "'");
                        query.AppendLine("WHERE");
                        query.AppendLine("IDEMPRESA = '" + EscaparSql(IDEmpresa) + "'");
                        // The result of setInsertQuery is not checked here, so the return value
                        // reflects only the estatusError field.
                        setInsertQuery(query.ToString(), con);
                    }
                    else
                    {
                        mensajeError = "ERROR AL CONECTAR";
                        estatusError = true;
                    }
                }
                else
                {
                    mensajeError = "ERROR AL CONECTAR";
                    estatusError = true;
                }
            }
            catch (Exception ex)
            {
                estatusError = true;
                mensajeError = ex.Message;
            }
            return estatusError;
        }
    }
}
