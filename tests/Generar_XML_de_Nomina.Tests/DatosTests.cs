/*
 * Drives ClsMetodos against the fixture's server the way the screens do, then checks the stored
 * rows through Servidor.Consultar with raw T-SQL batches, whose statements run back to back
 * without semicolons. xUnit builds a new instance for each test, so the constructor resets the
 * configuration to the fixture's port and runs CREATE_TABLES before every test. The asserts treat
 * a false return from ClsMetodos as success and pass mensajeError along, so a failure shows its
 * reason. Tests that point the configuration elsewhere restore it before asserting.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Generar_XML_de_Nomina.Clases;
using OfficeOpenXml;
using Xunit;

namespace Generar_XML_de_Nomina.Tests
{
    // The data jobs of ClsMetodos, called as the program's screens call them.
    [Collection("Servidor")]
    public class DatosTests
    {
        private readonly Servidor servidor;

        public DatosTests(Servidor servidor)
        {
            this.servidor = servidor;
            Servidor.EscribirConfig("127.0.0.1," + servidor.Puerto);
            // Every test starts with the nómina tables present. A true return here would mean
            // table creation failed.
            Assert.False(new ClsMetodos().CREATE_TABLES());
        }

        [Fact]
        public void TEST_Connection_conecta_con_el_servidor_y_falla_en_un_puerto_cerrado()
        {
            var metodos = new ClsMetodos();
            // False means the connection worked. A port with nothing listening must return true
            // and leave a message.
            Assert.False(metodos.TEST_Connection("127.0.0.1," + servidor.Puerto, "sa", "nomina", "NOMINA"));
            Assert.True(metodos.TEST_Connection("127.0.0.1," + Servidor.PuertoLibre(), "sa", "nomina", "NOMINA"));
            Assert.NotEqual("", metodos.mensajeError);
        }

        [Fact]
        public void Una_consulta_sobre_una_tabla_que_no_existe_da_el_mensaje_del_servidor()
        {
            // Points the configuration at a database with no tables, so the query fails on the
            // server side.
            Servidor.EscribirConfig("127.0.0.1," + servidor.Puerto, "SIN_TABLAS");
            var metodos = new ClsMetodos();
            metodos.SELECT_ConfiguracionCorreo();
            // The configuration is restored before the asserts, so a failing assert cannot leave
            // later tests pointed at the empty database.
            Servidor.EscribirConfig("127.0.0.1," + servidor.Puerto);
            Assert.True(metodos.estatusError);
            // The server's own error text has to reach mensajeError.
            Assert.Contains("Invalid object name 'CONFIGURACION_CORREO'", metodos.mensajeError);
        }

        [Fact]
        public void CREATE_DATA_BASE_crea_BASE_INFOEXCEL_y_DELETE_InformacionExcel_borra_los_renglones_que_nombra()
        {
            // CREATE_DATA_BASE must succeed before BASE_INFOEXCEL can be filled directly.
            Assert.False(new ClsMetodos().CREATE_DATA_BASE());
            // Three rows are keyed by C1. Only Sueldo may remain afterwards, so IdEmpleado and NSS
            // are the rows DELETE_InformacionExcel removes.
            servidor.Consultar("DELETE FROM BASE_INFOEXCEL INSERT INTO BASE_INFOEXCEL (C1, C2) VALUES ('IdEmpleado', 'a') " +
                "INSERT INTO BASE_INFOEXCEL (C1, C2) VALUES ('Sueldo', 'b') INSERT INTO BASE_INFOEXCEL (C1, C2) VALUES ('NSS', 'c')", "generarXML");

            Assert.False(new ClsMetodos().DELETE_InformacionExcel());

            var quedan = servidor.Consultar("SELECT C1 FROM BASE_INFOEXCEL", "generarXML");
            Assert.Equal(new[] { "Sueldo" }, quedan.Rows.Cast<DataRow>().Select(r => r["C1"]));
        }

        [Fact]
        public void CREATE_TABLES_crea_cada_tabla_de_la_nomina_y_otra_vez_no_cambia_nada()
        {
            // One ADMON row exists before this second CREATE_TABLES run (the constructor already
            // ran it once). The count of one checked below shows that the run adds no duplicate
            // user.
            servidor.Consultar("DELETE FROM PAR_USUARIOS INSERT INTO PAR_USUARIOS (NOMBRE_USUARIO, FORMATO_FECHA) VALUES ('ADMON', 'SQL_SHORT_DMY')");
            var metodos = new ClsMetodos();
            Assert.False(metodos.CREATE_TABLES(), metodos.mensajeError);

            // type 'U' selects the user tables in sys.objects.
            var tablas = servidor.Consultar("SELECT name FROM sys.objects WHERE type in (N'U')").Rows.Cast<DataRow>().Select(r => r["name"].ToString()).ToList();
            foreach (string tabla in new[] { "CONFIGURACION_EMPRESA", "EMPRESA_CONFIGURACION", "REGIMEN_FISCAL_RELACIONADA", "LUGAR_EXPEDICION_RELACIONADA",
                "USOCFDI_RELACIONADO", "TIPO_NOMINA_RELACIONADA", "TIPO_JORNADA_RELACIONADA", "TIPO_REGIMEN_RELACIONADA", "CONFIGURACION_CORREO",
                "CERTIFICADO_EMPRESA", "DATOS_NOMINA", "BITACORA_GENERACION_NOMINA", "TERMIN_EMPLEADOS", "PAR_USUARIOS", "rp_hist_movtos_tb",
                "imss_trabajador_tb", "imss_emp_movtos_tb", "bitacora_errores_tb", "BASE_INFOEXCEL" })
            {
                Assert.Contains(tabla, tablas);
            }
            Assert.Equal(1, servidor.Consultar("SELECT * FROM PAR_USUARIOS").Rows.Count);
        }

        [Fact]
        public void INSERT_UPDATE_ConfiguracionEmpresa_alta_y_cambio_y_SELECT_ConfiguracionEmpresa_con_sus_catalogos()
        {
            // Each catalogue gets a single row with id 1, so the joins in
            // SELECT_ConfiguracionEmpresa find exactly one match for E1.
            servidor.Consultar("DELETE FROM EMPRESA_CONFIGURACION DELETE FROM CONFIGURACION_EMPRESA " +
                "DELETE FROM REGIMEN_FISCAL_RELACIONADA DELETE FROM LUGAR_EXPEDICION_RELACIONADA DELETE FROM USOCFDI_RELACIONADO " +
                "DELETE FROM TIPO_NOMINA_RELACIONADA DELETE FROM TIPO_JORNADA_RELACIONADA DELETE FROM TIPO_REGIMEN_RELACIONADA " +
                "INSERT INTO CONFIGURACION_EMPRESA (IDEMPRESA, IDREGIMENFISCAL, IDLUGAREXPEDICION, IDUSOCFDI, IDTIPONOMINA, IDTIPOJORNADA, IDTIPOREGIMEN) VALUES ('E1', 1, 1, 1, 1, 1, 1) " +
                "INSERT INTO REGIMEN_FISCAL_RELACIONADA (IDREGIMENFISCAL, CLAVE, DESCRIPCION) VALUES (1, '601', 'General de Ley') " +
                "INSERT INTO LUGAR_EXPEDICION_RELACIONADA (IDLUGAREXPEDICION, CLAVE) VALUES (1, '98000') " +
                "INSERT INTO USOCFDI_RELACIONADO (IDUSOCFDI, CLAVE) VALUES (1, 'CN01') " +
                "INSERT INTO TIPO_NOMINA_RELACIONADA (IDTIPONOMINA, CLAVE) VALUES (1, 'O') " +
                "INSERT INTO TIPO_JORNADA_RELACIONADA (IDTIPOJORNADA, CLAVE, DESCRIPCION) VALUES (1, '01', 'Diurna') " +
                "INSERT INTO TIPO_REGIMEN_RELACIONADA (IDTIPOREGIMEN, CLAVE, DESCRIPCION) VALUES (1, '02', 'Sueldos')");
            var metodos = new ClsMetodos();

            // The same company is saved twice: the first call inserts and the second must update
            // in place, which the Single below confirms.
            Assert.False(metodos.INSERT_UPDATE_ConfiguracionEmpresa("E1", "Escuela Kemper", "/tmp/recibos", "rh@kemper.mx"), metodos.mensajeError);
            Assert.False(metodos.INSERT_UPDATE_ConfiguracionEmpresa("E1", "Escuela Kemper Urgate", "/tmp/timbrados", "nomina@kemper.mx"), metodos.mensajeError);

            // With option 0, the DESCRIPCION column comes from the fiscal-regime catalogue. With
            // option 1, below, it comes from the work-shift catalogue. The empty second argument
            // returns every company, which here is only E1.
            var empresas = metodos.SELECT_ConfiguracionEmpresa("0", "");
            Assert.False(metodos.estatusError, metodos.mensajeError);
            DataRow empresa = empresas.Rows.Cast<DataRow>().Single();
            Assert.Equal("Escuela Kemper Urgate", empresa["NMEMPRESA"]);
            Assert.Equal("/tmp/timbrados", empresa["CODRUTARECIBOSTIMBRADO"]);
            Assert.Equal("nomina@kemper.mx", empresa["CODCORREO"]);
            Assert.Equal("General de Ley", empresa["DESCRIPCION"]);

            empresa = metodos.SELECT_ConfiguracionEmpresa("1", "").Rows.Cast<DataRow>().Single();
            Assert.Equal("Diurna", empresa["DESCRIPCION"]);

            // E2 has only the payroll-type, shift and regime ids. Option 1 filtered by E2 must
            // still return it after its update.
            servidor.Consultar("INSERT INTO CONFIGURACION_EMPRESA (IDEMPRESA, IDTIPONOMINA, IDTIPOJORNADA, IDTIPOREGIMEN) VALUES ('E2', 1, 1, 1)");
            Assert.False(metodos.INSERT_UPDATE_ConfiguracionEmpresa("E2", "Zacatecas", "/tmp/zacatecas", "rh@zacatecas.mx"), metodos.mensajeError);
            Assert.Equal("Zacatecas", metodos.SELECT_ConfiguracionEmpresa("1", "E2").Rows.Cast<DataRow>().Single()["NMEMPRESA"]);
        }

        [Fact]
        public void INSERT_UPDATE_ConfiguracionCorreo_guarda_un_solo_renglon_y_TEST_Correo_envia_una_prueba()
        {
            servidor.Consultar("DELETE FROM CONFIGURACION_CORREO");
            var metodos = new ClsMetodos();
            // The settings are saved twice in a row, and the Single below shows that the second
            // save replaced the first instead of adding a row. Every value travels as a string,
            // including the port and the security flag.
            Assert.False(metodos.INSERT_UPDATE_ConfiguracionCorreo("smtp.uno.mx", "25", "True", "uno@kemper.mx", "x", ""), metodos.mensajeError);
            Assert.False(metodos.INSERT_UPDATE_ConfiguracionCorreo("127.0.0.1", "2525", "False", "nomina@kemper.mx", "clave", ""), metodos.mensajeError);

            DataRow correo = metodos.SELECT_ConfiguracionCorreo().Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { "127.0.0.1", "2525", "False", "nomina@kemper.mx", "clave", "" },
                new[] { "SERVIDOR", "PUERTO", "SEGURIDAD", "CORREO", "PASSWORD", "UTILIZAR_IMG_FIRMA" }.Select(c => correo[c]));

            using (var buzon = new Correo())
            {
                // Sends a real test mail to the local aiosmtpd mailbox. Exactly one message must
                // land, with the fixed subject and the account as recipient.
                Assert.False(metodos.TEST_Correo("127.0.0.1", buzon.Puerto, false, "nomina@kemper.mx", "clave", ""), metodos.mensajeError);
                string mensaje = buzon.Mensajes().Single();
                Assert.Contains("Subject: Test de Correo", mensaje);
                Assert.Contains("To: nomina@kemper.mx", mensaje);
            }
            // An unused port makes sending fail, so the call returns true and leaves a message.
            Assert.True(metodos.TEST_Correo("127.0.0.1", Servidor.PuertoLibre(), false, "nomina@kemper.mx", "clave", ""));
            Assert.NotEqual("", metodos.mensajeError);
        }

        [Fact]
        public void INSERT_MODIFICATE_Certificado_alta_y_cambio_y_SELECT_Certificado_de_una_y_de_todas()
        {
            servidor.Consultar("DELETE FROM CERTIFICADO_EMPRESA");
            var metodos = new ClsMetodos();
            // E1 is written twice. The third call must update E1's row and set FECHAMODIFICACION,
            // leaving two certificates in all, which an empty id returns.
            Assert.False(metodos.INSERT_MODIFICATE_Certificado("E1", "Kemper", "00001000000500000001"), metodos.mensajeError);
            Assert.False(metodos.INSERT_MODIFICATE_Certificado("E2", "Zacatecas", "00001000000500000002"), metodos.mensajeError);
            Assert.False(metodos.INSERT_MODIFICATE_Certificado("E1", "Kemper Urgate", "00001000000500000009"), metodos.mensajeError);

            DataRow certificado = metodos.SELECT_Certificado("E1").Rows.Cast<DataRow>().Single();
            Assert.Equal("Kemper Urgate", certificado["EMPRESA"]);
            Assert.Equal("00001000000500000009", certificado["CERTIFICADO"]);
            Assert.NotEqual(DBNull.Value, certificado["FECHAMODIFICACION"]);
            Assert.Equal(2, metodos.SELECT_Certificado("").Rows.Count);
        }

        [Fact]
        public void SELECT_Licencia_no_da_por_valida_una_licencia_que_no_es_cifrado()
        {
            // Creates Licencias in the TIMBRADO database only if it is absent, then empties it, so
            // each run starts with no licence.
            servidor.Consultar("IF NOT EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[Licencias]') AND type in (N'U')) " +
                "CREATE TABLE Licencias (Licencia varchar(500)) DELETE FROM Licencias", "TIMBRADO");
            var metodos = new ClsMetodos();
            // With no licence row, the call returns false and sets no error.
            Assert.False(metodos.SELECT_Licencia("EKU9003173C9"));
            Assert.False(metodos.estatusError, metodos.mensajeError);

            // A plain-text row cannot be read as a ciphered licence, so the call fails with
            // estatusError set and the lookup-error prefix.
            servidor.Consultar("INSERT INTO Licencias (Licencia) VALUES ('EKU9003173C9|1142|a|b|c|d|31/12/2099')", "TIMBRADO");
            Assert.False(metodos.SELECT_Licencia("EKU9003173C9"));
            Assert.True(metodos.estatusError);
            Assert.StartsWith("Error al seleccionar informacion de licencia", metodos.mensajeError);
        }

        [Fact]
        public void SELECT_Excel_carga_los_renglones_en_la_tabla_de_la_opcion_y_avisa_fechas_y_hojas_invalidas()
        {
            // LOGIN gets ten varchar columns, matching the ten values in each sheet row and the
            // column count passed to SELECT_Excel.
            servidor.Consultar("IF NOT EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[LOGIN]') AND type in (N'U')) " +
                "CREATE TABLE LOGIN (idUsuario varchar(10), idPerfil varchar(10), Nick varchar(50), PASSWORD varchar(50), Descripcion varchar(100), " +
                "Logs varchar(10), Empleados varchar(10), Opciones varchar(10), Notificaciones varchar(10), Estatus varchar(10)) DELETE FROM LOGIN", "TELNEREN_Info_Nomina");
            string ruta = Path.Combine(Path.GetTempPath(), "login_" + Guid.NewGuid().ToString("N") + ".xlsx");
            using (var paquete = new ExcelPackage())
            {
                // Only A1 of the header row is filled. The assert below expects just the two data
                // rows to become users, and the second nick holds an apostrophe to check that it
                // is stored intact.
                var hoja = paquete.Workbook.Worksheets.Add("LOGIN");
                hoja.Cells[1, 1].Value = "idUsuario";
                hoja.Cells[2, 1].LoadFromArrays(new[] {
                    new object[] { "1", "1", "admon", "x", "Administrador", "1", "1", "1", "1", "1" },
                    new object[] { "2", "2", "o'brien", "y", "Captura", "0", "1", "0", "0", "1" } });
                var timbrar = paquete.Workbook.Worksheets.Add("Timbrar");
                // Timbrar has the number 45000 in column D and date text in E and F. The sheet
                // without a date has date text in D and leaves E empty.
                timbrar.Cells[2, 1].LoadFromArrays(new[] { new object[] { "1", "CURP", "RFC", 45000, "2024-01-31", "2024-01-15" } });
                paquete.Workbook.Worksheets.Add("Timbrar sin fecha").Cells[2, 1].LoadFromArrays(new[] { new object[] { "2", "CURP", "RFC", "2024-01-31", "", "2024-01-15" } });
                paquete.SaveAs(new FileInfo(ruta));
            }
            var metodos = new ClsMetodos();
            // SELECT_Excel reports progress on a label and a bar. The helper supplies both and
            // runs the checks inside.
            Pantalla.ConEtiquetaYBarra((etiqueta, barra) =>
            {
                Func<string, int, string, bool> importar = (opcion, columnas, pestaña) =>
                    metodos.SELECT_Excel(ruta, columnas, etiqueta, barra, opcion, pestaña, false, "4.0");

                Assert.False(importar("LOGIN", 10, "LOGIN"), metodos.mensajeError);
                var usuarios = servidor.Consultar("SELECT Nick, PASSWORD FROM LOGIN", "TELNEREN_Info_Nomina");
                Assert.Equal(new object[] { "admon", "o'brien" }, usuarios.Rows.Cast<DataRow>().Select(r => r["Nick"]));

                // Column D fails validation, and mensajeError holds only the code that names that
                // column.
                Assert.True(importar("timbrar", 6, "Timbrar"));
                Assert.Equal("datoInvalidoColumnaD", metodos.mensajeError);
                // With date text in D and an empty E, no datoInvalido code is set. The return
                // value is not checked.
                importar("timbrar", 6, "Timbrar sin fecha");
                Assert.DoesNotContain("datoInvalido", metodos.mensajeError);

                // Asking for a sheet the workbook lacks fails with a message that names the sheet.
                Assert.True(importar("LOGIN", 10, "Empleados"));
                Assert.StartsWith("El Excel seleccionado no cuenta con una hoja de Empleados", metodos.mensajeError);
                return true;
            });
            File.Delete(ruta);
        }

        [Fact]
        public void Los_resumenes_del_recibo_suman_sobre_BASE_INFOEXCEL()
        {
            // BASE_INFOEXCEL holds the sheet as text columns C1 to C5. The first row names the
            // columns, and concept rows carry a quantity in C3, an amount in C4 and a 0 or 1 flag
            // in C5. The Deducciones rows list in C3 the concepts that count as deductions.
            servidor.Consultar("DELETE FROM BASE_INFOEXCEL " +
                "INSERT INTO BASE_INFOEXCEL (C1, C2, C3, C4, C5) VALUES ('Descripcion', 'Cantidad', 'Cantidad', 'Total', 'Gravable') " +
                "INSERT INTO BASE_INFOEXCEL (C1, C2, C3, C4, C5) VALUES ('Sueldo', '', '15', '1000.50', '1') " +
                "INSERT INTO BASE_INFOEXCEL (C1, C2, C3, C4, C5) VALUES ('Vales', '', '1', '200', '0') " +
                "INSERT INTO BASE_INFOEXCEL (C1, C2, C3, C4, C5) VALUES ('ISR', '', '1', '150.25', '1') " +
                "INSERT INTO BASE_INFOEXCEL (C1, C2, C3, C4, C5) VALUES ('IMSS', '', '1', '49.75', '1') " +
                "INSERT INTO BASE_INFOEXCEL (C1, C2, C3, C4, C5) VALUES ('Deducciones', 'Total', 'ISR', '', '') " +
                "INSERT INTO BASE_INFOEXCEL (C1, C2, C3, C4, C5) VALUES ('Deducciones', 'Total', 'IMSS', '', '')");
            var metodos = new ClsMetodos();

            // The expected 200 equals 150.25 + 49.75, the C4 amounts of the two concepts listed
            // under Deducciones. The total comes back as text.
            Assert.Equal("200", metodos.SELECT_DeduccionesEmpleados(""));
            Assert.False(metodos.estatusError, metodos.mensajeError);

            var pagos = metodos.SELECT_PagosEmpleados("");
            Assert.False(metodos.estatusError, metodos.mensajeError);
            // Deducciones rows are filtered out before comparing, which leaves Sueldo and Vales in
            // sheet order. Sueldo's Importe is its C4 amount, 1000.50.
            Assert.Equal(new object[] { "Sueldo", "Vales" }, pagos.Rows.Cast<DataRow>().Select(r => r["Concepto"]).Where(c => !c.Equals("Deducciones")));
            Assert.Equal(1000.5, Convert.ToDouble(pagos.Rows[0]["Importe"]));

            var recibo = metodos.SELECT_ReciboXMLEmpleado("");
            Assert.False(metodos.estatusError, metodos.mensajeError);
            DataRow sueldo = recibo.Rows.Cast<DataRow>().First(r => r["Concepto"].Equals("Sueldo"));
            // Cantidad keeps the C3 text, and Gravados equals Sueldo's C4 amount.
            Assert.Equal("15", sueldo["Cantidad"]);
            Assert.Equal(200.0, Convert.ToDouble(sueldo["TotalBruto"]));
            Assert.Equal(1000.5, Convert.ToDouble(sueldo["Gravados"]));
        }

        [Fact]
        public void SELECT_BitacoraErrores_RH_rehace_la_bitacora_con_los_empleados_no_leidos()
        {
            // The old VIEJO row must disappear, which shows the bitácora is rebuilt. Of the two
            // employee rows, only the one with LEIDO '0' may come back.
            servidor.Consultar("DELETE FROM TERMIN_EMPLEADOS DELETE FROM BITACORA_GENERACION_NOMINA " +
                "INSERT INTO BITACORA_GENERACION_NOMINA (NO_CONTRATO, CORREO) VALUES ('VIEJO', 'viejo@kemper.mx') " +
                "INSERT INTO TERMIN_EMPLEADOS (FECHAHOLA, ID_EMPRESA_GENERADOR, NOMBRE_EMPRESA_GENERADOR, TerminalEmpleado, NOMBRE, LEIDO) VALUES ('2024-05-17 08:30:00', 'E1', 'Kemper', '7', 'JUAN PEREZ', '0') " +
                "INSERT INTO TERMIN_EMPLEADOS (FECHAHOLA, ID_EMPRESA_GENERADOR, NOMBRE_EMPRESA_GENERADOR, TerminalEmpleado, NOMBRE, LEIDO) VALUES ('2024-05-18 08:30:00', 'E1', 'Kemper', '8', 'ANA DIAZ', '1')");
            var metodos = new ClsMetodos();
            DataTable bitacora = metodos.SELECT_BitacoraErrores("RH");
            Assert.False(metodos.estatusError, metodos.mensajeError);

            DataRow renglon = bitacora.Rows.Cast<DataRow>().Single();
            // FECHAHOLA returns as dd-MM-yyyy text, which is CONVERT style 105, the only style
            // Dates.Format accepts. The last column joins the terminal number and the name with a
            // space, and the fourth column is empty.
            Assert.Equal(new object[] { "17-05-2024", "E1", "ERROR AL CREAR XML", "", "Kemper", "7 JUAN PEREZ" }, renglon.ItemArray);
        }

        [Theory]
        [InlineData("SQL_SHORT_DMY", "dd/MM/yyyy")]
        [InlineData("SQL_SHORT_MDY", "MM/dd/yyyy")]
        [InlineData("SQL_SHORT_YMD", "yyyy/MM/dd")]
        public void getFormatoFechaSql_traduce_el_formato_del_usuario_ADMON(string formatoSql, string formato)
        {
            // A CAPTURA row with a different format sits beside ADMON, so only ADMON's
            // FORMATO_FECHA may drive the result. For example, SQL_SHORT_MDY must give MM/dd/yyyy.
            servidor.Consultar("DELETE FROM PAR_USUARIOS INSERT INTO PAR_USUARIOS (NOMBRE_USUARIO, FORMATO_FECHA) VALUES ('CAPTURA', 'SQL_SHORT_YMD') " +
                "INSERT INTO PAR_USUARIOS (NOMBRE_USUARIO, FORMATO_FECHA) VALUES ('ADMON', '" + formatoSql + "')");
            Assert.Equal(formato, new ClsMetodos().getFormatoFechaSql());
        }

        [Fact]
        public void getFormatoFechaSql_sin_servidor_da_su_error()
        {
            // An unused port makes the lookup fail. Record.Exception catches any throw so that the
            // configuration is restored before the asserts, which expect no exception, an empty
            // format and estatusError set.
            Servidor.EscribirConfig("127.0.0.1," + Servidor.PuertoLibre());
            var metodos = new ClsMetodos();
            string formato = null;
            var fallo = Record.Exception(() => formato = metodos.getFormatoFechaSql());
            Servidor.EscribirConfig("127.0.0.1," + servidor.Puerto);
            Assert.Null(fallo);
            Assert.Equal("", formato);
            Assert.True(metodos.estatusError);
        }
    }
}
