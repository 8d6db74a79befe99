/*
 * Keeps a SQL Server work table of spreadsheet rows (BASE_INFOEXCEL, five text columns C1 to C5),
 * checks a company license, and reads receipt and payment data for payroll XML generation. Each
 * method follows the same pattern: reset estatusError and mensajeError, call SELECT_AccesoA,
 * refuse blank server, user or password, open a connection through SELECT_ConexionSQL, and build
 * SQL in the shared builders query, tabla, campos and where. The SQL then runs through setQuery,
 * getSelectQueryDataTable or getSelectQueryString. The builders and the con field are shared by
 * every method, so each call clears them first, and calls must not overlap. Results go into fields
 * such as dtRecibosXML and are also returned, while failures are reported only through
 * estatusError and mensajeError.
 */
using MetroFramework.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System;

namespace Generar_XML_de_Nomina.Clases
{
    public partial class ClsMetodos
    {
        /// <summary>
        /// Creates the generarXML database and its BASE_INFOEXCEL table if they are missing, then
        /// normalises one row. It returns estatusError, so true means failure and false means
        /// success or nothing run. If the connection comes back null or closed, no SQL runs and the
        /// result stays false.
        /// </summary>
        public bool CREATE_DATA_BASE()
        {
            // The shared builder and connection field can still hold data from an earlier call, so
            // both are reset before use.
            query.Clear();
            con = new SqlConnection();
            estatusError = false;
            try
            {
                // This runs before the checks below, which read servidor, usuario and password.
                SELECT_AccesoA();
                // Blank or whitespace-only values fail here. A null value throws
                // NullReferenceException on Trim, which the catch turns into an error message.
                if (servidor.Trim().Length >0 && usuario.Trim().Length > 0 && password.Trim().Length > 0)
                {
                    // The connection targets master because generarXML may not exist yet, and
                    // CREATE DATABASE cannot run from inside it.
                    con = SELECT_ConexionSQL(password, usuario, "master", servidor);
                    if (con != null && con.State == ConnectionState.Open)
                    {

                        // The IF NOT EXISTS guard makes this safe to repeat, so running it again
                        // on an existing database does nothing.
                        query.AppendLine("IF NOT EXISTS(SELECT name FROM sys.databases WHERE name = 'generarXML') CREATE DATABASE generarXML;");
                        this.setQuery(query.ToString(), con);
                        // The builder is cleared so the second batch does not resend the CREATE
                        // DATABASE statement.
                        query.Clear();
                        con.Open();
                        // USE switches this connection from master to generarXML, so the
                        // unqualified table names that follow resolve there.
                        query.AppendLine("USE generarXML;");
                        // All five columns are nullable varchar(500), so numbers from the
                        // spreadsheet are stored as text, and the read queries later CAST them.
                        query.AppendLine("IF NOT EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[BASE_INFOEXCEL]') AND type in (N'U')) BEGIN CREATE TABLE [dbo].[BASE_INFOEXCEL]([C1] [varchar](500) NULL, [C2] [varchar](500) NULL, [C3] [varchar](500) NULL, [C4] [varchar](500) NULL, [C5] [varchar](500) NULL  );;END;");
                        // Every row whose C2 is 'NRPatronal' gets C3 set to the text '20'. On a
                        // freshly created, empty table this updates no rows.
                        query.AppendLine("UPDATE BASE_INFOEXCEL SET C3 = '20' WHERE C2 = 'NRPatronal' ");
                        
                        this.setQuery(query.ToString(), con);
                    }
                }
                else
                {
                    // This branch is reached only when a credential is blank, and it reports the
                    // generic error message from settings.
                    this.mensajeError = Properties.Settings.Default.msgErrorGenerico;
                    this.estatusError = true;
                }
            }
            catch (Exception ex)
            {
                this.mensajeError = ex.Message;
                this.estatusError = true;
            }
            // Callers must read true as "an error occurred" and then look at mensajeError.
            return estatusError;
        }

        /// <summary>
        /// Removes label and header rows from BASE_INFOEXCEL by matching C1 against fixed field
        /// names and fixed numeric texts. Rows whose C1 holds any other value, or NULL, are kept.
        /// Like CREATE_DATA_BASE, it returns true only on failure.
        /// </summary>
        public bool DELETE_InformacionExcel()
        {
            query.Clear();
            con = new SqlConnection();
            estatusError = false;
            try
            {
                SELECT_AccesoA();
                if (servidor.Trim().Length > 0 && usuario.Trim().Length > 0 && password.Trim().Length > 0)
                {
                    // The database name is written out here, unlike the SELECT methods, which use
                    // base_datos.
                    con = SELECT_ConexionSQL(password, usuario, "generarXML", servidor);
                    if (con != null && con.State == ConnectionState.Open)
                    {
                        // Every DELETE compares C1 only, as exact text, so a label with extra
                        // spaces or different case survives.
                        query.AppendLine("DELETE FROM BASE_INFOEXCEL WHERE C1 = 'IdEmpleado';");
                        query.AppendLine("DELETE FROM BASE_INFOEXCEL WHERE C1 = 'ApellidoPaterno' or C1 = 'RFC' or C1 = 'FechaInicioRelLaboral' or C1 = 'TipoJornada' or C1 = '2021' or C1 = '2022' or C1 = '2023'  ");
                        query.AppendLine("DELETE FROM BASE_INFOEXCEL WHERE C1 = 'ApellidoMaterno' or C1 = 'Banco' or C1 = 'DiasPagados' or C1 = '475' or C1 = '476' or C1 = '477'  ");
                        query.AppendLine("DELETE FROM BASE_INFOEXCEL WHERE C1 = 'Nombre' or C1 = 'CuentaBancaria' or C1 = 'Departamento' or C1 = '478' or C1 = '479' or C1 = '480'  ");
                        query.AppendLine("DELETE FROM BASE_INFOEXCEL WHERE C1 = 'CURP' or C1 = 'ClaveEntFed' or C1 = 'Puesto' or C1 = '481' or C1 = '482' or C1 = '483' or C1 = '484' or C1 = '485' or C1 = '486'  ");
                        query.AppendLine("DELETE FROM BASE_INFOEXCEL WHERE C1 = 'NSS' or C1 = 'RiesgoPuesto' or C1 = '487' or C1 = '488' or C1 = '489' or C1 = '490' or C1 = '491' or C1 = '492' or C1 = '493'  ");
                        query.AppendLine("DELETE FROM BASE_INFOEXCEL WHERE C1 = 'Sexo' or C1 = 'TipoContrato' or C1 = '494' or C1 = '495' or C1 = '496' or C1 = '497' or C1 = '498' or C1 = '499' or C1 = '500'  ");
                        query.AppendLine("DELETE FROM BASE_INFOEXCEL WHERE C1 = 'Calle' or C1 = 'SBC' or C1 = '501' or C1 = '502' or C1 = '503' or C1 = '504' or C1 = '505' or C1 = '506' or C1 = '507'  ");
                        query.AppendLine("DELETE FROM BASE_INFOEXCEL WHERE C1 = 'NumeroExterior' or C1 = 'PeriodicidadPago' or C1 = '508' or C1 = '509' or C1 = '510' or C1 = '511' or C1 = '512' or C1 = '513' or C1 = '514'  ");
                        query.AppendLine("DELETE FROM BASE_INFOEXCEL WHERE C1 = 'NumeroInterior' or C1 = 'TipoRegimen' or C1 = '515' or C1 = '516' or C1 = '517' or C1 = '518' or C1 = '519' or C1 = '520' or C1 = '521'  ");
                        query.AppendLine("DELETE FROM BASE_INFOEXCEL WHERE C1 = 'Colonia' or C1 = 'RazonSocial' or C1 = '522' or C1 = '523' or C1 = '524' or C1 = '525' or C1 = '526' or C1 = '527' or C1 = '528'  ");
                        query.AppendLine("DELETE FROM BASE_INFOEXCEL WHERE C1 = 'Ciudad' or C1 = 'RFCEmpleador' or C1 = '529' or C1 = '530' or C1 = '531' or C1 = '532' or C1 = '533' or C1 = '534' or C1 = '535'  ");
                        query.AppendLine("DELETE FROM BASE_INFOEXCEL WHERE C1 = 'Estado' or C1 = 'CodigoPostal' or C1 = '536' or C1 = '537' or C1 = '538' or C1 = '539' or C1 = '540' or C1 = '541' or C1 = '542'  ");
                        query.AppendLine("DELETE FROM BASE_INFOEXCEL WHERE C1 = 'NRPatronal' or C1 = 'Pais' or C1 = '543' or C1 = '544' or C1 = '545' or C1 = '546' or C1 = '547' or C1 = '548' or C1 = '549'  ");
                        
                        // All thirteen DELETE statements go to the server as one batch in a single
                        // setQuery call.
                        this.setQuery(query.ToString(), con);
                    }
                }
                else
                {
                    this.mensajeError = Properties.Settings.Default.msgErrorGenerico;
                    this.estatusError = true;
                }
            }
            catch (Exception ex)
            {
                this.mensajeError = ex.Message;
                this.estatusError = true;
            }
            return estatusError;
        }

        #region SELECT'S

        /// <summary>
        /// Returns true when at least one row of the Licencias table decrypts to a license for
        /// RFCEmpresa whose second field is "1142" and whose seventh field is a date on or after
        /// today. Any exception gives false, with estatusError set and a prefixed message.
        /// </summary>
        public bool SELECT_Licencia(string RFCEmpresa)
        {
            // ToShortDateString drops the time of day, so after conversion back the comparison is
            // date against date. A license whose date is today still passes.
            string strDate = DateTime.Now.ToShortDateString();
            string strFecha = "";

            bool licenciaValida = false;
            string sLicencia = "";
            string[] aLicencia;
            // dtLicencias is replaced on each call, so it holds the rows from the last check only.
            dtLicencias = new DataTable();
            estatusError = false;
            mensajeError = "";

            try
            {
                tabla.Clear();
                campos.Clear();
                contenido.Clear();
                where.Clear();
                con = new SqlConnection();

                this.SELECT_AccesoA();

                // This check also requires base_datos_timbrado, because the Licencias table is
                // read from that database and not from base_datos.
                if (servidor.Trim().Length > 0 && usuario.Trim().Length > 0 && password.Trim().Length > 0 && base_datos_timbrado.Trim().Length > 0)
                {
                    con = this.SELECT_ConexionSQL(password, usuario, base_datos_timbrado, servidor);
                    if (con != null && con.State == ConnectionState.Open)
                    {
                        // With where left empty, every row of Licencias is read and tested in
                        // turn.
                        campos.AppendLine("Licencia");
                        tabla.AppendLine("Licencias");

                        dtLicencias = this.getSelectQueryDataTable(tabla.ToString(), campos.ToString(), where.ToString(), con);
                                               
                        if (dtLicencias != null && dtLicencias.Rows.Count > 0 )
                        {
                            foreach (DataRow dr in dtLicencias.Rows)
                            {
                                // Each stored value is decrypted with the fixed key, and the
                                // result is expected to be pipe-separated fields.
                                sLicencia = ClsStringCipher.Decrypt(dr["Licencia"].ToString(), "LICENSE_KEY_PLACEHOLDER");
                                aLicencia = sLicencia.Split('|');

                                
                                // A license string with fewer than seven fields throws
                                // IndexOutOfRangeException here. The catch then reports an error
                                // and the result is false, even if a later row would have matched.
                                strFecha = aLicencia[6];
                                // Equals is an exact, case-sensitive comparison, so RFCEmpresa
                                // must match the first field character for character. Both dates
                                // are parsed with the current culture, so the stored date must be
                                // in a format that culture accepts.
                                if (aLicencia[0].Equals(RFCEmpresa) && aLicencia[1].Equals("1142") && Convert.ToDateTime(strFecha) >= Convert.ToDateTime(strDate))
                                {
                                    licenciaValida = true;
                                    // The first matching row is enough, so the remaining rows are
                                    // not decrypted.
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    mensajeError = Properties.Settings.Default.msgErrorGenerico;
                    estatusError = true;
                }
            }
            catch (Exception ex)
            {
                estatusError = true;
                mensajeError = "Error al seleccionar informacion de licencia, descripcion: " + ex.Message;
            }

            return licenciaValida;

        }

        /// <summary>
        /// Builds and runs the receipt query for tipoRecibo and stores the rows in dtRecibosXML,
        /// returning nothing. Callers read that field together with estatusError. Unlike the
        /// license check, a closed connection is reported here as an error.
        /// </summary>
        private void SELECT_ReciboXML(string tipoRecibo, bool noEmpleado)
        {
            dtRecibosXML = new DataTable();
            estatusError = false;
            mensajeError = "";


            try
            {
                tabla.Clear();
                campos.Clear();
                contenido.Clear();
                where.Clear();

                con = new SqlConnection();
                this.SELECT_AccesoA();
                if (servidor.Trim().Length > 0 && usuario.Trim().Length > 0 && password.Trim().Length > 0 && base_datos.Trim().Length > 0)
                {
                    con = this.SELECT_ConexionSQL(password, usuario, base_datos, servidor);
                    if (con != null && con.State == ConnectionState.Open)
                    {
                        // These fifty-one field entries are always selected, whatever the receipt
                        // type.
                        campos.AppendLine(StringResources.Strings.Get(41804));
                        campos.AppendLine(StringResources.Strings.Get(41836));
                        campos.AppendLine(StringResources.Strings.Get(41862));
                        campos.AppendLine(StringResources.Strings.Get(41908));
                        campos.AppendLine(StringResources.Strings.Get(41942));
                        campos.AppendLine(StringResources.Strings.Get(41988));
                        campos.AppendLine(StringResources.Strings.Get(42058));
                        campos.AppendLine(StringResources.Strings.Get(42124));
                        campos.AppendLine(StringResources.Strings.Get(42160));
                        campos.AppendLine(StringResources.Strings.Get(42210));
                        campos.AppendLine(StringResources.Strings.Get(42252));
                        campos.AppendLine(StringResources.Strings.Get(42302));
                        campos.AppendLine(StringResources.Strings.Get(42354));
                        campos.AppendLine(StringResources.Strings.Get(42408));
                        campos.AppendLine(StringResources.Strings.Get(42456));
                        campos.AppendLine(StringResources.Strings.Get(42504));
                        campos.AppendLine(StringResources.Strings.Get(42556));
                        campos.AppendLine(StringResources.Strings.Get(42594));
                        campos.AppendLine(StringResources.Strings.Get(42634));
                        campos.AppendLine(StringResources.Strings.Get(42684));
                        campos.AppendLine(StringResources.Strings.Get(42736));
                        campos.AppendLine(StringResources.Strings.Get(42784));
                        campos.AppendLine(StringResources.Strings.Get(42826));
                        campos.AppendLine(StringResources.Strings.Get(42890));
                        campos.AppendLine(StringResources.Strings.Get(42942));
                        campos.AppendLine(StringResources.Strings.Get(42986));
                        campos.AppendLine(StringResources.Strings.Get(43018));
                        campos.AppendLine(StringResources.Strings.Get(43062));
                        campos.AppendLine(StringResources.Strings.Get(43104));
                        campos.AppendLine(StringResources.Strings.Get(43146));
                        campos.AppendLine(StringResources.Strings.Get(43188));
                        campos.AppendLine(StringResources.Strings.Get(43234));
                        campos.AppendLine(StringResources.Strings.Get(43278));
                        campos.AppendLine(StringResources.Strings.Get(43318));
                        campos.AppendLine(StringResources.Strings.Get(43380));
                        campos.AppendLine(StringResources.Strings.Get(43436));
                        campos.AppendLine(StringResources.Strings.Get(43480));
                        campos.AppendLine(StringResources.Strings.Get(43522));
                        campos.AppendLine(StringResources.Strings.Get(43566));
                        campos.AppendLine(StringResources.Strings.Get(43610));
                        campos.AppendLine(StringResources.Strings.Get(43736));
                        campos.AppendLine(StringResources.Strings.Get(43872));
                        campos.AppendLine(StringResources.Strings.Get(43950));
                        campos.AppendLine(StringResources.Strings.Get(44032));
                        campos.AppendLine(StringResources.Strings.Get(44102));
                        campos.AppendLine(StringResources.Strings.Get(44148));
                        campos.AppendLine(StringResources.Strings.Get(44198));
                        campos.AppendLine(StringResources.Strings.Get(44238));
                        campos.AppendLine(StringResources.Strings.Get(44304));
                        campos.AppendLine(StringResources.Strings.Get(44366));
                        campos.AppendLine(StringResources.Strings.Get(44400));

                        // The comparison is exact and case-sensitive, so only "Pension" adds these
                        // six fields. Any other value, including "pension", gets just the base
                        // list.
                        if (tipoRecibo.Equals("Pension"))
                        {
                            campos.AppendLine(StringResources.Strings.Get(44454));
                            campos.AppendLine(StringResources.Strings.Get(44616));
                            campos.AppendLine(StringResources.Strings.Get(44742));
                            campos.AppendLine(StringResources.Strings.Get(44860));
                            campos.AppendLine(StringResources.Strings.Get(44986));
                            campos.AppendLine(StringResources.Strings.Get(45096));
                        }

                        // Only the exact text "Vacaciones" adds this one extra field. Because the
                        // two checks are independent, the same value never triggers both.
                        if (tipoRecibo.Equals("Vacaciones"))
                        {
                            campos.AppendLine(StringResources.Strings.Get(45190));
                        }

                        // The table text starts with this entry, and the join pieces below are
                        // appended after it in order.
                        tabla.AppendLine(StringResources.Strings.Get(45266));

                        // Both branches append eighteen entries. Ten of them are the same resource
                        // entries in the same positions, and the other eight differ depending on
                        // noEmpleado.
                        if(!noEmpleado)
                        { 
                            tabla.AppendLine(StringResources.Strings.Get(45314));
                            tabla.AppendLine(StringResources.Strings.Get(45382));
                            tabla.AppendLine(StringResources.Strings.Get(45430));
                            tabla.AppendLine(StringResources.Strings.Get(45500));
                            tabla.AppendLine(StringResources.Strings.Get(45564));
                            tabla.AppendLine(StringResources.Strings.Get(45644));
                            tabla.AppendLine(StringResources.Strings.Get(45694));
                            tabla.AppendLine(StringResources.Strings.Get(45766));
                            tabla.AppendLine(StringResources.Strings.Get(45814));
                            tabla.AppendLine(StringResources.Strings.Get(45894));
                            tabla.AppendLine(StringResources.Strings.Get(45950));
                            tabla.AppendLine(StringResources.Strings.Get(45994));
                            tabla.AppendLine(StringResources.Strings.Get(46074));
                            tabla.AppendLine(StringResources.Strings.Get(46132));
                            tabla.AppendLine(StringResources.Strings.Get(46178));
                            tabla.AppendLine(StringResources.Strings.Get(46256));
                            tabla.AppendLine(StringResources.Strings.Get(46306));
                            tabla.AppendLine(StringResources.Strings.Get(46394));
                        }
                        else
                        {
                            tabla.AppendLine(StringResources.Strings.Get(45314));
                            tabla.AppendLine(StringResources.Strings.Get(46442));
                            tabla.AppendLine(StringResources.Strings.Get(45430));
                            tabla.AppendLine(StringResources.Strings.Get(46514));
                            tabla.AppendLine(StringResources.Strings.Get(45564));
                            tabla.AppendLine(StringResources.Strings.Get(46586));
                            tabla.AppendLine(StringResources.Strings.Get(45694));
                            tabla.AppendLine(StringResources.Strings.Get(46660));
                            tabla.AppendLine(StringResources.Strings.Get(45814));
                            tabla.AppendLine(StringResources.Strings.Get(46732));
                            tabla.AppendLine(StringResources.Strings.Get(45950));
                            tabla.AppendLine(StringResources.Strings.Get(45994));
                            tabla.AppendLine(StringResources.Strings.Get(46812));
                            tabla.AppendLine(StringResources.Strings.Get(46132));
                            tabla.AppendLine(StringResources.Strings.Get(46178));
                            tabla.AppendLine(StringResources.Strings.Get(46894));
                            tabla.AppendLine(StringResources.Strings.Get(46306));
                            tabla.AppendLine(StringResources.Strings.Get(46968));
                        }

                        // Pension receipts append two more table entries. The first is the same in
                        // both cases, and the second depends on noEmpleado.
                        if (tipoRecibo.Equals("Pension"))
                        {
                            if (!noEmpleado)
                            {
                                tabla.AppendLine(StringResources.Strings.Get(47040));
                                tabla.AppendLine(StringResources.Strings.Get(47142));
                            }
                            else
                            {
                                tabla.AppendLine(StringResources.Strings.Get(47040));
                                tabla.AppendLine(StringResources.Strings.Get(47190));
                            }
                        }

                        
                        // where stays empty, so any filtering must be carried inside the table
                        // text built above.
                        dtRecibosXML = this.getSelectQueryDataTable(tabla.ToString(), campos.ToString(), where.ToString(), con);
                    }
                    else
                    {
                        // A null or closed connection is reported with the same generic message as
                        // blank credentials.
                        this.mensajeError = Properties.Settings.Default.msgErrorGenerico;
                        this.estatusError = true;
                    }
                }
                else
                {
                    this.mensajeError = Properties.Settings.Default.msgErrorGenerico;
                    this.estatusError = true;
                }
            }
            catch (Exception ex)
            {
                estatusError = true;
                mensajeError = ex.Message ?? "";
            }
        }
        /// <summary>
        /// Returns the concept rows of BASE_INFOEXCEL with two totals attached to each row. It also
        /// keeps the result in dtRecibosXMLEmpleado. On failure it returns an empty DataTable and
        /// sets estatusError.
        /// </summary>
        public DataTable SELECT_ReciboXMLEmpleado(string tipoRecibo)
        {
            dtRecibosXMLEmpleado = new DataTable();
            estatusError = false;
            mensajeError = "";


            try
            {
                tabla.Clear();
                campos.Clear();
                contenido.Clear();
                where.Clear();

                con = new SqlConnection();
                this.SELECT_AccesoA();
                if (servidor.Trim().Length > 0 && usuario.Trim().Length > 0 && password.Trim().Length > 0 && base_datos.Trim().Length > 0)
                {
                    con = this.SELECT_ConexionSQL(password, usuario, base_datos, servidor);
                    if (con != null && con.State == ConnectionState.Open)
                    {
                        // C1, C3, C4 and C5 are given readable aliases, so callers access the
                        // columns as Concepto, Cantidad, Total and Gravable.
                        campos.AppendLine("c1 AS Concepto, ");
                        campos.AppendLine("c3 AS Cantidad, ");
                        campos.AppendLine("c4 AS Total, ");
                        campos.AppendLine("c5 AS Gravable, ");
                        campos.AppendLine(StringResources.Strings.Get(42408));
                        campos.AppendLine(StringResources.Strings.Get(47300));
                        campos.AppendLine(StringResources.Strings.Get(47474));
                        // TotalBruto is a scalar subquery, so the same value is repeated on every
                        // row. It sums C4 as float over rows with C5 = 0 whose C1 is not listed in
                        // C3 of a 'Total' row. For example, amounts 100 and 50 with C5 = 0 give
                        // 150 on every row. A non-numeric C4 in those rows makes the CAST fail,
                        // and the catch reports it.
                        campos.AppendLine("(SELECT SUM(CAST(c4 AS float)) AS Total FROM BASE_INFOEXCEL WHERE c1 <> 'Descripcion' AND c1 <> ' ' AND c5 = 0 AND c1 NOT IN (SELECT c3 FROM BASE_INFOEXCEL WHERE c2 = 'Total'))TotalBruto, ");
                        // TotalNeto is the opposite selection: rows with C5 = 1 whose C1 is listed
                        // in C3 of a 'Total' row. If no row qualifies, SUM yields NULL and not
                        // zero.
                        campos.AppendLine("(SELECT SUM(CAST(c4 AS float)) AS Total FROM BASE_INFOEXCEL WHERE c1 <> 'Descripcion' AND c1 <> ' ' AND c5 = 1 AND c1 in (SELECT c3 FROM BASE_INFOEXCEL WHERE c2 = 'Total'))TotalNeto");

                        // The filter travels inside the table text. It drops the 'Descripcion'
                        // header row, rows whose C1 is a single space, and rows named by a 'Total'
                        // row, so the listed rows are the plain concepts.
                        tabla.AppendLine("BASE_INFOEXCEL WHERE c1 <> 'Descripcion' AND c1 <> ' ' AND c1 NOT IN (SELECT c3 FROM BASE_INFOEXCEL WHERE c2 = 'Total')");

                        // where is still empty here, so the filter written in the table text is
                        // the only one applied.
                        dtRecibosXMLEmpleado = this.getSelectQueryDataTable(tabla.ToString(), campos.ToString(), where.ToString(), con);
                    }
                    else
                    {
                        this.mensajeError = Properties.Settings.Default.msgErrorGenerico;
                        this.estatusError = true;
                    }
                }
                else
                {
                    this.mensajeError = Properties.Settings.Default.msgErrorGenerico;
                    this.estatusError = true;
                }
            }
            catch (Exception ex)
            {
                estatusError = true;
                mensajeError = ex.Message ?? "";
            }
            return dtRecibosXMLEmpleado;
        }

        /// <summary>
        /// Returns three computed fields for the same filtered concept rows that
        /// SELECT_ReciboXMLEmpleado lists. The result is also kept in dtPagosEmpleados, and an
        /// empty table is returned on failure.
        /// </summary>
        public DataTable SELECT_PagosEmpleados(string tipoRecibo)
        {
            dtPagosEmpleados = new DataTable();
            estatusError = false;
            mensajeError = "";


            try
            {
                tabla.Clear();
                campos.Clear();
                contenido.Clear();
                where.Clear();

                con = new SqlConnection();
                this.SELECT_AccesoA();
                if (servidor.Trim().Length > 0 && usuario.Trim().Length > 0 && password.Trim().Length > 0 && base_datos.Trim().Length > 0)
                {
                    con = this.SELECT_ConexionSQL(password, usuario, base_datos, servidor);
                    if (con != null && con.State == ConnectionState.Open)
                    {
                        // These three field entries are the only columns of the result.
                        campos.AppendLine(StringResources.Strings.Get(47850));
                        campos.AppendLine(StringResources.Strings.Get(48048));
                        campos.AppendLine(StringResources.Strings.Get(48242));

                        // This filter is identical to the one in SELECT_ReciboXMLEmpleado, so both
                        // results are built over the same set of rows.
                        tabla.AppendLine("BASE_INFOEXCEL WHERE c1 <> 'Descripcion' AND c1 <> ' ' AND c1 NOT IN (SELECT c3 FROM BASE_INFOEXCEL WHERE c2 = 'Total')");

                        dtPagosEmpleados = this.getSelectQueryDataTable(tabla.ToString(), campos.ToString(), where.ToString(), con);
                    }
                    else
                    {
                        this.mensajeError = Properties.Settings.Default.msgErrorGenerico;
                        this.estatusError = true;
                    }
                }
                else
                {
                    this.mensajeError = Properties.Settings.Default.msgErrorGenerico;
                    this.estatusError = true;
                }
            }
            catch (Exception ex)
            {
                estatusError = true;
                mensajeError = ex.Message ?? "";
            }
            return dtPagosEmpleados;
        }

        /// <summary>
        /// Returns one string built by getSelectQueryString from rows with C5 = 1 that are named by
        /// a 'Total' row, plus a further condition from resources. The result is also stored in
        /// deduccionesEmpleados, and it is an empty string when the query never runs.
        /// </summary>
        public string SELECT_DeduccionesEmpleados(string tipoRecibo)
        {
            deduccionesEmpleados = "";
            estatusError = false;
            mensajeError = "";
 

            try
            {
                tabla.Clear();
                campos.Clear();
                contenido.Clear();
                where.Clear();

                con = new SqlConnection();
                this.SELECT_AccesoA();
                if (servidor.Trim().Length > 0 && usuario.Trim().Length > 0 && password.Trim().Length > 0 && base_datos.Trim().Length > 0)
                {
                    con = this.SELECT_ConexionSQL(password, usuario, base_datos, servidor);
                    if (con != null && con.State == ConnectionState.Open)
                    {
                        // A single field entry is selected, and getSelectQueryString turns the
                        // result into the returned text.
                        campos.AppendLine(StringResources.Strings.Get(48428));

                        tabla.AppendLine(StringResources.Strings.Get(48576));

                        where.AppendLine("c5 = 1 AND c1 IN (SELECT c3 FROM BASE_INFOEXCEL WHERE c2 = 'Total') ");
                        where.AppendLine(StringResources.Strings.Get(48618));

                        // Unlike the two methods above, the filter here goes in where rather than
                        // in the table text, so both where lines are passed in the same call.
                        deduccionesEmpleados = this.getSelectQueryString(tabla.ToString(), campos.ToString(), where.ToString(), con);
                    }
                    else
                    {
                        this.mensajeError = Properties.Settings.Default.msgErrorGenerico;
                        this.estatusError = true;
                    }
                }
                else
                {
                    this.mensajeError = Properties.Settings.Default.msgErrorGenerico;
                    this.estatusError = true;
                }
            }
            catch (Exception ex)
            {
                estatusError = true;
                mensajeError = ex.Message ?? "";
            }
            // Callers must check estatusError, because an empty string can mean either no data or
            // a failure.
            return deduccionesEmpleados;
        }

        #endregion



    }
}
