/*
 * Reads and writes configuration kept in SQL Server (company settings, e-mail account settings and
 * company certificates) and sends test e-mails over SMTP. Each database method follows the same
 * path: it resets the shared error fields and StringBuilders, calls SELECT_AccesoA, and requires
 * non-blank servidor, usuario, password and base_datos. It then opens a connection through
 * SELECT_ConexionSQL, builds T-SQL text and passes it to getSelectQueryDataTable or setQuery.
 * Values go into the SQL as quoted literals after EscaparTexto doubles their apostrophes.
 * Exceptions raised inside their try blocks are reported through estatusError and mensajeError,
 * which callers read after the call.
 */
using Generar_XML_de_Nomina.Clases;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Windows.Forms;

namespace Generar_XML_de_Nomina.Clases
{
    public partial class ClsMetodos
    {
        /// <summary>
        /// Returns company configuration joined with catalog rows: opcion "0" joins
        /// REGIMEN_FISCAL_RELACIONADA, LUGAR_EXPEDICION_RELACIONADA and USOCFDI_RELACIONADO, and
        /// "1" joins TIPO_NOMINA_RELACIONADA, TIPO_JORNADA_RELACIONADA and
        /// TIPO_REGIMEN_RELACIONADA. A blank IDEmpresa returns every company. The result is also
        /// kept in dtConfigEmpresa.
        /// </summary>
        public DataTable SELECT_ConfiguracionEmpresa(string opcion,string IDEmpresa)
        {
            // A fresh table on each call, so a failed call returns an empty table rather than the
            // previous result.
            this.dtConfigEmpresa = new DataTable();
            this.estatusError = false;
            this.mensajeError = "";
            // tabla, campos and where are shared builders that SELECT_Certificado fills; clearing
            // them keeps leftover fragments from another call out of shared state.
            this.tabla.Clear();
            this.campos.Clear();
            this.where.Clear();

            try
            {
                // query is shared by the methods of this class, so it is emptied before appending
                // or text from an earlier call would run again.
                this.query.Clear();
                this.con = new SqlConnection();
                this.SELECT_AccesoA();
                // A blank credential skips connecting and reports the same message as a failed
                // connection.
                if (this.servidor.Trim().Length > 0 && this.usuario.Trim().Length > 0 && this.password.Trim().Length > 0 && this.base_datos.Trim().Length > 0)
                {
                    this.con = SELECT_ConexionSQL(this.password, this.usuario, this.base_datos, this.servidor);
                    // SELECT_ConexionSQL's result counts as usable only when it is non-null and
                    // already open; anything else is reported as a connection failure.
                    if (this.con != null && this.con.State == ConnectionState.Open)
                    {
                        if (opcion.Equals("0"))
                        {
                            query.AppendLine(" SELECT * FROM CONFIGURACION_EMPRESA ");
                            // SELECT * returns the columns of all five tables, so both
                            // CONFIGURACION_EMPRESA and alias O contribute an IDEMPRESA column.
                            query.AppendLine(" INNER JOIN EMPRESA_CONFIGURACION O  ON(CONFIGURACION_EMPRESA.IDEMPRESA=O.IDEMPRESA) ");
                            query.AppendLine(" INNER JOIN REGIMEN_FISCAL_RELACIONADA P ON (CONFIGURACION_EMPRESA.IDREGIMENFISCAL=P.IDREGIMENFISCAL) ");
                            query.AppendLine(" INNER JOIN LUGAR_EXPEDICION_RELACIONADA Q ON (CONFIGURACION_EMPRESA.IDLUGAREXPEDICION=Q.IDLUGAREXPEDICION) ");
                            query.AppendLine(" INNER JOIN USOCFDI_RELACIONADO R ON (CONFIGURACION_EMPRESA.IDUSOCFDI=R.IDUSOCFDI) ");
                        }

                        // Example: opcion "1" with IDEmpresa "E01" yields the SELECT with the
                        // three TIPO_ joins followed by WHERE
                        // CONFIGURACION_EMPRESA.IDEMPRESA='E01'. With neither "0" nor "1", no
                        // SELECT is appended.
                        if (opcion.Equals("1"))
                        {
                            query.AppendLine(" SELECT * FROM CONFIGURACION_EMPRESA ");
                            query.AppendLine(" INNER JOIN EMPRESA_CONFIGURACION O  ON(CONFIGURACION_EMPRESA.IDEMPRESA=O.IDEMPRESA) ");
                            query.AppendLine(" INNER JOIN TIPO_NOMINA_RELACIONADA P ON (CONFIGURACION_EMPRESA.IDTIPONOMINA=P.IDTIPONOMINA) ");
                            query.AppendLine(" INNER JOIN TIPO_JORNADA_RELACIONADA Q ON (CONFIGURACION_EMPRESA.IDTIPOJORNADA=Q.IDTIPOJORNADA) ");
                            query.AppendLine(" INNER JOIN TIPO_REGIMEN_RELACIONADA R ON (CONFIGURACION_EMPRESA.IDTIPOREGIMEN=R.IDTIPOREGIMEN) ");
                        }

                        // Trim is used only for the emptiness test, and the untrimmed value goes
                        // into the literal. A null IDEmpresa throws here and is reported through
                        // the catch.
                        if (IDEmpresa.Trim().Length > 0)
                        {
                            query.AppendLine(" WHERE CONFIGURACION_EMPRESA.IDEMPRESA='" + EscaparTexto(IDEmpresa) + "' ");
                        }

                        dtConfigEmpresa = getSelectQueryDataTable(query.ToString(), con);
                    }
                    else
                    {
                        mensajeError = "No se pudo establecer la conexión a la base de datos.";
                        this.estatusError = true;
                    }
                }
                else
                {
                    mensajeError = "No se pudo establecer la conexión a la base de datos.";
                    this.estatusError = true;
                }
            }
            catch (Exception ex)
            {
                this.estatusError = true;
                // Keeps the exception text for the caller instead of rethrowing; the null check
                // guarantees mensajeError never becomes null.
                this.mensajeError = ex.Message is null ? "" : ex.Message;
            }

            return this.dtConfigEmpresa;
        }

        /// <summary>
        /// Reads the stored SMTP settings, returning only rows whose six columns are all non-null,
        /// over the same connection path and error reporting as SELECT_ConfiguracionEmpresa. The
        /// result is also kept in dtConfigCorreo.
        /// </summary>
        public DataTable SELECT_ConfiguracionCorreo()
        {
            this.dtConfigCorreo = new DataTable();
            this.estatusError = false;
            this.mensajeError = "";
            this.tabla.Clear();
            this.campos.Clear();
            this.where.Clear();

            try
            {
                this.query.Clear();
                this.con = new SqlConnection();
                this.SELECT_AccesoA();
                if (this.servidor.Trim().Length > 0 && this.usuario.Trim().Length > 0 && this.password.Trim().Length >0 && this.base_datos.Trim().Length > 0)
                {
                    this.con = SELECT_ConexionSQL(this.password, this.usuario, this.base_datos, this.servidor);
                    if (this.con != null && this.con.State == ConnectionState.Open)
                    {
                        query.AppendLine(" SELECT * FROM  ");
                        // WITH(NOLOCK) reads without waiting on locks, so rows another transaction
                        // has not yet committed can appear in the result.
                        query.AppendLine(" CONFIGURACION_CORREO WITH(NOLOCK) ");
                        query.AppendLine(" WHERE ");
                        // These six non-null tests are the same ones
                        // INSERT_UPDATE_ConfiguracionCorreo uses to find the row it updates, so a
                        // row it saves is the one read back here.
                        query.AppendLine(" SERVIDOR   IS NOT NULL AND PUERTO   IS NOT NULL AND SEGURIDAD   IS NOT NULL AND ");
                        query.AppendLine(" CORREO     IS NOT NULL AND PASSWORD IS NOT NULL AND UTILIZAR_IMG_FIRMA IS NOT NULL ");

                        dtConfigCorreo = getSelectQueryDataTable(query.ToString(), con);
                    }
                    else
                    {
                        mensajeError = "No se pudo establecer la conexión a la base de datos.";
                        this.estatusError = true;
                    }
                }
                else
                {
                    mensajeError = "No se pudo establecer la conexión a la base de datos.";
                    this.estatusError = true;
                }
            }
            catch(Exception ex)
            {
                this.estatusError = true;
                this.mensajeError = ex.Message is null ? "" : ex.Message;
            }
            return this.dtConfigCorreo;
        }

        /// <summary>
        /// Saves SMTP settings as an update-or-insert in one batch and returns estatusError, so
        /// false means success. Every argument, including puerto, is written as a quoted string
        /// literal, and tabla, campos and where are not touched.
        /// </summary>
        public bool INSERT_UPDATE_ConfiguracionCorreo(string servidorC, string puerto, string seguridad, string correo, string passwordC, string rutaImagenFirma)
        {
            this.estatusError = false;
            this.mensajeError = "";

            try
            {
                this.query.Clear();
                this.con = new SqlConnection();
                this.SELECT_AccesoA();
                if (this.servidor.Trim().Length > 0 && this.usuario.Trim().Length > 0 && this.password.Trim().Length > 0 && this.base_datos.Trim().Length > 0)
                {
                    this.con = SELECT_ConexionSQL(this.password, this.usuario, this.base_datos, this.servidor);
                    if (this.con != null && this.con.State == ConnectionState.Open)
                    {
                        // The UPDATE has no key column: it overwrites every row whose six columns
                        // are all non-null, so if several such rows exist they all receive the
                        // same values.
                        query.AppendLine(" UPDATE CONFIGURACION_CORREO SET ");
                        query.AppendLine("  SERVIDOR='" + EscaparTexto(servidorC) + "', ");
                        query.AppendLine("  PUERTO='" + EscaparTexto(puerto) + "', ");
                        query.AppendLine("  SEGURIDAD='" + EscaparTexto(seguridad) + "', ");
                        query.AppendLine("  CORREO='" + EscaparTexto(correo) + "', ");
                        query.AppendLine("  PASSWORD='" + EscaparTexto(passwordC) + "', ");
                        query.AppendLine("  UTILIZAR_IMG_FIRMA='" + EscaparTexto(rutaImagenFirma) + "' ");
                        query.AppendLine("  WHERE ");
                        query.AppendLine("  SERVIDOR    IS NOT NULL AND PUERTO   IS NOT NULL AND SEGURIDAD   IS NOT NULL AND ");
                        query.AppendLine("  CORREO      IS NOT NULL AND PASSWORD IS NOT NULL AND UTILIZAR_IMG_FIRMA IS NOT NULL ");
                        // @@ROWCOUNT holds the rows changed by the UPDATE just before it. When
                        // that is 0 (an empty table, or only rows with some null column), control
                        // goes to the INSERT, so the first save creates the row and later saves
                        // update it.
                        query.AppendLine(" IF(@@ROWCOUNT=0) ");
                        query.AppendLine(" BEGIN ");
                        query.AppendLine("  INSERT INTO CONFIGURACION_CORREO ");
                        query.AppendLine("  (SERVIDOR, ");
                        query.AppendLine("  PUERTO, ");
                        query.AppendLine("  SEGURIDAD, ");
                        query.AppendLine("  CORREO, ");
                        query.AppendLine("  PASSWORD, ");
                        query.AppendLine("  UTILIZAR_IMG_FIRMA) ");
                        query.AppendLine("  VALUES('" + EscaparTexto(servidorC) + "','" + EscaparTexto(puerto) + "','" + EscaparTexto(seguridad) + "','" + EscaparTexto(correo) + "','" + EscaparTexto(passwordC) + "','" + EscaparTexto(rutaImagenFirma) + "') ");
                        query.AppendLine(" END ");

                        this.setQuery(query.ToString(), con);
                    }
                    else
                    {
                        mensajeError = "No se pudo establecer la conexión a la base de datos.";
                        this.estatusError = true;
                    }
                }
                else
                {
                    mensajeError = "No se pudo establecer la conexión a la base de datos.";
                    this.estatusError = true;
                }
            }
            catch (Exception ex)
            {
                this.estatusError = true;
                this.mensajeError = ex.Message is null ? "" : ex.Message;
            }
            return this.estatusError;
        }

        /// <summary>
        /// Sends a fixed test message from and to one hard-wired account, reading no settings from
        /// the database. Any failure is shown in a MessageBox rather than returned or stored in
        /// mensajeError.
        /// </summary>
        public void SendEmail()
        {
            try
            {
                using MailMessage message = new MailMessage();
                message.From = new MailAddress("notificaciones@correo.example");
                message.To.Add("notificaciones@correo.example");
                message.Subject = "XML PRUEBA";
                message.Body = "Hola esto es una prueba";
                message.IsBodyHtml = true;
                message.Priority = MailPriority.Normal;
                using SmtpClient clienteSTMP = new SmtpClient("smtp.gmail.com");
                // With port 587 and EnableSsl, SmtpClient connects in plain text and then upgrades
                // the session with STARTTLS.
                clienteSTMP.Port = 587;
                clienteSTMP.Credentials = new NetworkCredential("notificaciones@correo.example", "<SMTP_PASSWORD>", "<SMTP_DOMAIN>");
                clienteSTMP.EnableSsl = true;
                clienteSTMP.Send(message);
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Sends one message from the given account to itself using the settings under test, and
        /// returns true when sending failed, with the reason in mensajeError. It does not reset
        /// estatusError or mensajeError first, so a successful send leaves any earlier message in
        /// place.
        /// </summary>
        public bool TEST_Correo(string servidor,int puerto,bool seguridad,string correo,string password,string pathImagen)
        {
            Boolean errorCorreo = false;

            try
            {
                using MailMessage mail = new MailMessage();
                mail.From = new MailAddress(correo);
                mail.To.Add(correo);
                mail.Subject = "Test de Correo";
                mail.IsBodyHtml = true;

                using SmtpClient smtp = new SmtpClient();

                // servidor and password here are the parameters, which hide the fields of the same
                // names used by the database methods.
                smtp.Host = servidor;
                smtp.Port = puerto;
                // Setting this to false clears Credentials, so it has to come before the
                // NetworkCredential is assigned below.
                smtp.UseDefaultCredentials = false;

                // An empty path sends a plain-text body; a null path throws on Trim and is
                // reported as a failed send.
                if (pathImagen.Trim().Length == 0)
                {
                    mail.Body = "Hola soy una prueba!!!";
                }
                else
                {
                    // The cid: reference must equal the LinkedResource ContentId set below so the
                    // mail client can show the file inline at that spot.
                    String embeberImagen = @"<img src=""cid:imgTestCorreo""/>";
                    AlternateView avHtml = AlternateView.CreateAlternateViewFromString(embeberImagen, System.Text.Encoding.UTF8, "text/html");
                    // The file is opened here and labelled image/png whatever its real format; a
                    // missing file throws and is reported as a failed send. mail.Body stays unset
                    // in this branch, so the alternate view is the only content.
                    LinkedResource lkImagen = new LinkedResource(@pathImagen, "image/png");
                    lkImagen.ContentId = "imgTestCorreo";

                    avHtml.LinkedResources.Add(lkImagen);
                    mail.AlternateViews.Add(avHtml);
                }                

                smtp.Credentials = new NetworkCredential(correo, password);
                smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
                smtp.EnableSsl = seguridad;
                // 300000 ms, that is five minutes, before Send gives up.
                smtp.Timeout = 300000;
                // This sets TLS 1.2 for the whole process, not just this client, and it stays in
                // effect for later connections.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                smtp.Send(mail);
            }
            catch(Exception EX)
            {
                this.mensajeError = EX.Message;
                errorCorreo = true;
            }

            return errorCorreo;
        }

        /// <summary>
        /// Reads certificate rows, optionally for one IDEMPRESA, through the
        /// getSelectQueryDataTable overload that takes the table, column list and WHERE clause
        /// separately. Unlike the other SELECT methods, it keeps its result only in a local table.
        /// </summary>
        public DataTable SELECT_Certificado(string IDEmpresa)
        {
            DataTable dtCertificado = new DataTable();
            this.estatusError = false;
            this.mensajeError = "";
            this.tabla.Clear();
            this.campos.Clear();
            this.where.Clear();

            try
            {
                this.query.Clear();
                this.con = new SqlConnection();
                this.SELECT_AccesoA();
                if (this.servidor.Trim().Length > 0 && this.usuario.Trim().Length > 0 && this.password.Trim().Length > 0 && this.base_datos.Trim().Length > 0)
                {
                    this.con = SELECT_ConexionSQL(this.password, this.usuario, this.base_datos, this.servidor);
                    if (this.con != null && this.con.State == ConnectionState.Open)
                    {
                        // The last column in campos has no trailing comma, so adding a column
                        // means putting a comma on the one before it.
                        this.tabla.AppendLine(" CERTIFICADO_EMPRESA ");
                        this.campos.AppendLine("  CERTIFICADO_EMPRESA.IDEMPRESA, ");
                        this.campos.AppendLine("  CERTIFICADO_EMPRESA.EMPRESA, ");
                        this.campos.AppendLine("  CERTIFICADO_EMPRESA.CERTIFICADO, ");
                        this.campos.AppendLine("  CERTIFICADO_EMPRESA.FECHAMODIFICACION ");

                        if (IDEmpresa.Trim().Length > 0)
                        {
                            this.where.AppendLine("  WHERE ");
                            // COLLATE DATABASE_DEFAULT on both sides makes the comparison use the
                            // database default collation even if the column was created with
                            // another one.
                            this.where.AppendLine("  CERTIFICADO_EMPRESA.IDEMPRESA COLLATE DATABASE_DEFAULT='" + EscaparTexto(IDEmpresa) + "' COLLATE DATABASE_DEFAULT ");
                        }

                        dtCertificado = this.getSelectQueryDataTable(this.tabla.ToString(), this.campos.ToString(), this.where.ToString(), con);
                    }
                    else
                    {
                        mensajeError = "No se pudo establecer la conexión a la base de datos.";
                        this.estatusError = true;
                    }
                }
                else
                {
                    mensajeError = "No se pudo establecer la conexión a la base de datos.";
                    this.estatusError = true;
                }
            }
            catch(Exception ex)
            {
                this.estatusError = true;
                this.mensajeError = ex.Message is null ? "" : ex.Message;
            }

            return dtCertificado;
        }

        /// <summary>
        /// Inserts or updates the certificate for one IDEmpresa in a single batch, stamping
        /// FECHAMODIFICACION with the server's GETDATE(). It returns estatusError, so false means
        /// success.
        /// </summary>
        public bool INSERT_MODIFICATE_Certificado(string IDEmpresa,string empresa,string certificado)
        {
            this.estatusError = false;
            this.mensajeError = "";

            try
            {
                this.query.Clear();
                this.con = new SqlConnection();
                this.SELECT_AccesoA();
                if (this.servidor.Trim().Length > 0 && this.usuario.Trim().Length > 0 && this.password.Trim().Length > 0 && this.base_datos.Trim().Length > 0)
                {
                    this.con = SELECT_ConexionSQL(this.password, this.usuario, this.base_datos, this.servidor);
                    if (this.con != null && this.con.State == ConnectionState.Open)
                    {
                        // Existence is checked first so that an id already present is updated
                        // rather than inserted a second time; empresa and certificado are written
                        // in both branches.
                        query.AppendLine(" DECLARE @EXIST_IDEMPRESA VARCHAR(100)='" + EscaparTexto(IDEmpresa) + "' ");
                        query.AppendLine(" IF NOT EXISTS(SELECT * FROM CERTIFICADO_EMPRESA WHERE IDEMPRESA COLLATE DATABASE_DEFAULT=@EXIST_IDEMPRESA COLLATE DATABASE_DEFAULT) ");
                        query.AppendLine(" BEGIN ");
                        query.AppendLine("  INSERT INTO CERTIFICADO_EMPRESA ");
                        query.AppendLine("  (IDEMPRESA, EMPRESA, CERTIFICADO, FECHAMODIFICACION) ");
                        query.AppendLine("  VALUES( ");
                        query.AppendLine("   '" + EscaparTexto(IDEmpresa) + "', ");
                        query.AppendLine("   '" + EscaparTexto(empresa) + "', ");
                        query.AppendLine("   '" + EscaparTexto(certificado) + "', ");
                        query.AppendLine("   GETDATE()) ");
                        query.AppendLine(" END ");
                        // ELSE governs only the single UPDATE statement that follows, which is why
                        // it needs no BEGIN/END.
                        query.AppendLine(" ELSE UPDATE CERTIFICADO_EMPRESA SET ");
                        query.AppendLine("  EMPRESA            = '" + EscaparTexto(empresa) + "', ");
                        query.AppendLine("  CERTIFICADO        = '" + EscaparTexto(certificado) + "', ");
                        query.AppendLine("  FECHAMODIFICACION  = GETDATE() ");
                        query.AppendLine("  WHERE IDEMPRESA    = '" + EscaparTexto(IDEmpresa) + "' ");

                        this.setQuery(query.ToString(), con);
                    }
                    else
                    {
                        mensajeError = "No se pudo establecer la conexión a la base de datos.";
                        this.estatusError = true;
                    }
                }
                else
                {
                    mensajeError = "No se pudo establecer la conexión a la base de datos.";
                    this.estatusError = true;
                }
            }
            catch(Exception ex)
            {
                this.estatusError = true;
                this.mensajeError = ex.Message is null ? "" : ex.Message;
            }

            return this.estatusError;
        }

        /// <summary>
        /// Doubles each apostrophe so the value stays inside its T-SQL string literal, and turns
        /// null into an empty string. Example: a'b becomes a''b.
        /// </summary>
        private static string EscaparTexto(string valor)
        {
            return (valor ?? "").Replace("'", "''");
        }
    }
}
