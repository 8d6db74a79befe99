/*
 * Tests the "Envío de recibos de nómina" screen, FrmEnvioReciboNomina, by calling its private
 * handlers through Pantalla, along with the ClsMetodos calls behind it. The constructor points the
 * configuration at the shared server and creates the tables. It writes two minimal CFDI files into
 * a temporary receipts folder and seeds one company, its catalog keys and three entries of
 * BITACORA_GENERACION_NOMINA, one of them already stamped. Tests open the form with Abrir, load
 * receipts with Timbrar, then read the grid, the database, the message texts collected in Avisos,
 * the exported workbook or the mail captured by Correo. Dispose closes the form, stops Pantalla's
 * timer and deletes the folder.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Generar_XML_de_Nomina.Clases;
using Generar_XML_de_Nomina.GenerarXML;
using Genera_Polizas_Jalvidex.Configuraciones;
using OfficeOpenXml;
using Xunit;

namespace Generar_XML_de_Nomina.Tests
{
    // The screen "Envío de recibos de nómina", driven through its own handlers.
    [Collection("Servidor")]
    public class PantallaTests : IDisposable
    {
        private readonly Servidor servidor;
        /// <summary>
        /// Receipts folder for each test, also stored as the company's CODRUTARECIBOSTIMBRADO.
        /// </summary>
        private readonly string recibos = Path.Combine(Path.GetTempPath(), "recibos_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Created with each test instance, so message boxes are caught from the first one on.
        /// </summary>
        private readonly Pantalla pantalla = new Pantalla();
        /// <summary>
        /// Set by Abrir; Dispose disposes only the last form opened.
        /// </summary>
        private FrmEnvioReciboNomina forma;

        public PantallaTests(Servidor servidor)
        {
            this.servidor = servidor;
            // Other tests change this configuration, so every test starts by pointing it back at
            // the running server.
            Servidor.EscribirConfig("127.0.0.1," + servidor.Puerto);
            Assert.False(new ClsMetodos().CREATE_TABLES());
            Directory.CreateDirectory(recibos);
            // Each file's Folio is its contract number, and its Total equals the NOMBRE_RECIBO
            // seeded for that contract below.
            foreach (var recibo in new[] { new[] { "A1", "1500.00" }, new[] { "B2", "2300.50" } })
            {
                File.WriteAllText(Path.Combine(recibos, recibo[0] + ".xml"), "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                    "<cfdi:Comprobante xmlns:cfdi=\"http://www.sat.gob.mx/cfd/4\" Version=\"4.0\" Folio=\"" + recibo[0] + "\" Total=\"" + recibo[1] + "\"/>");
            }
            // The XML_NOMINA and PDF_COMPLETO paths are this folder plus the contract number, with
            // no extension.
            string ruta = recibos + "\\";
            // A1 and B2 are generated but not stamped (TIMBRADO 0) and have RFCs, addresses and
            // files. C3 is already stamped and has no RFC or paths, and the tests expect it never
            // to be listed. The DATOS_NOMINA and catalog tables are emptied first, so results
            // depend only on these rows.
            servidor.Consultar("DELETE FROM EMPRESA_CONFIGURACION DELETE FROM CONFIGURACION_EMPRESA DELETE FROM TIPO_NOMINA_RELACIONADA " +
                "DELETE FROM TIPO_JORNADA_RELACIONADA DELETE FROM TIPO_REGIMEN_RELACIONADA DELETE FROM DATOS_NOMINA DELETE FROM BITACORA_GENERACION_NOMINA " +
                "INSERT INTO CONFIGURACION_EMPRESA (IDEMPRESA, IDTIPONOMINA, IDTIPOJORNADA, IDTIPOREGIMEN) VALUES ('E1', 1, 1, 1) " +
                "INSERT INTO EMPRESA_CONFIGURACION (IDEMPRESA, NMEMPRESA, EMIRFC, CODRUTARECIBOSTIMBRADO, CODCORREO) VALUES ('E1', 'Escuela Kemper Urgate', 'EKU9003173C9', '" + recibos + "', 'rh@kemper.mx') " +
                "INSERT INTO TIPO_NOMINA_RELACIONADA (IDTIPONOMINA, CLAVE) VALUES (1, 'O') INSERT INTO TIPO_JORNADA_RELACIONADA (IDTIPOJORNADA, CLAVE) VALUES (1, '01') " +
                "INSERT INTO TIPO_REGIMEN_RELACIONADA (IDTIPOREGIMEN, CLAVE) VALUES (1, '02') " +
                "INSERT INTO BITACORA_GENERACION_NOMINA (NOMBRE_RECIBO, NO_CONTRATO, RFC, CORREO, XML_NOMINA, PDF_COMPLETO, FECHA_INICIO_RELACION_LABORAL, NOMBRE_SOCIEDAD, GENERADO, TIMBRADO) " +
                "VALUES ('1500.00', 'A1', 'LOAA800101AB1', 'ana@kemper.mx', '" + ruta + "A1', '" + ruta + "A1', '18-03-2021', 'QUICK WAY', 1, 0) " +
                "INSERT INTO BITACORA_GENERACION_NOMINA (NOMBRE_RECIBO, NO_CONTRATO, RFC, CORREO, XML_NOMINA, PDF_COMPLETO, FECHA_INICIO_RELACION_LABORAL, NOMBRE_SOCIEDAD, GENERADO, TIMBRADO) " +
                "VALUES ('2300.50', 'B2', 'PEJB750505CD2', 'benito@kemper.mx', '" + ruta + "B2', '" + ruta + "B2', '15-6-2019', 'SELVERIO', 1, 0) " +
                "INSERT INTO BITACORA_GENERACION_NOMINA (NOMBRE_RECIBO, NO_CONTRATO, CORREO, FECHA_INICIO_RELACION_LABORAL, NOMBRE_SOCIEDAD, GENERADO, TIMBRADO) " +
                "VALUES ('900.00', 'C3', 'carla@kemper.mx', '18-03-2021', 'QUICK WAY', 1, 1)");
        }

        private FrmEnvioReciboNomina Abrir()
        {
            forma = new FrmEnvioReciboNomina();
            forma.Show();
            // Waits for the workers the form starts when shown, which fill the company list.
            Pantalla.EsperarProcesos(forma);
            return forma;
        }

        private DataGridView Rejilla => Pantalla.Control<DataGridView>(forma, "dgvRecibosNomina");

        private void Timbrar()
        {
            // Picks the only seeded company; the import handler asks for one when none is
            // selected.
            Pantalla.Control<ComboBox>(forma, "cbEmpresas").SelectedIndex = 0;
            Pantalla.Clic(forma, "btnImportarRecibos_Click");
            Pantalla.EsperarProcesos(forma);
        }

        public void Dispose()
        {
            if (forma != null && !forma.IsDisposed) forma.Dispose();
            pantalla.Dispose();
            Directory.Delete(recibos, true);
        }

        [Fact]
        public void Al_abrir_la_ventana_lista_las_empresas_y_sin_servidor_avisa_la_conectividad()
        {
            // The combo must show exactly the seeded company's name, with no message.
            var empresas = Pantalla.Control<ComboBox>(Abrir(), "cbEmpresas");
            Assert.Equal("Escuela Kemper Urgate", empresas.GetItemText(Assert.Single(empresas.Items)));
            Assert.Empty(pantalla.Avisos);
            // Abrir overwrites the field, so the first form is disposed here.
            forma.Dispose();

            // A free port has no listener, so the second form's load fails to connect.
            Servidor.EscribirConfig("127.0.0.1," + Servidor.PuertoLibre());
            Abrir();
            Pantalla.Esperar(() => pantalla.Avisos.Count > 0);
            // StartsWith allows extra text after the connectivity message.
            Assert.StartsWith(Mensajes.mTituloAviso + ": " + Mensajes.mRespuestaConectividad, pantalla.Avisos.Single());
        }

        [Fact]
        public void Timbrar_guarda_los_CFDI_de_la_carpeta_y_lista_los_recibos_pendientes()
        {
            Abrir();
            Timbrar();

            Assert.Empty(pantalla.Avisos);
            // Importing stores one DATOS_NOMINA row for each XML in the folder, with that file's
            // contract number and receipt name.
            var datos = servidor.Consultar("SELECT NO_CONTRATO, NOMBRE_RECIBO, XML_NOMINA FROM DATOS_NOMINA ORDER BY NO_CONTRATO");
            Assert.Equal(new object[] { "A1", "1500.00" }, datos.Rows[0].ItemArray.Take(2));
            Assert.Equal(new object[] { "B2", "2300.50" }, datos.Rows[1].ItemArray.Take(2));
            // Two rows: A1 and B2; C3 is already stamped.
            Assert.Equal(2, Rejilla.Rows.Count);
            // The count label shows the number of listed receipts.
            Assert.Equal("2", Pantalla.Control<Label>(forma, "lblCantidadR").Text);
            Assert.Equal("ana@kemper.mx", Rejilla.Rows[0].Cells["cCorreo"].Value);
        }

        [Fact]
        public void Timbrar_lista_tambien_los_recibos_pendientes_de_otra_fecha_y_sociedad()
        {
            // This receipt has a different date and company name and no XML file in the folder,
            // but it is still pending.
            servidor.Consultar("INSERT INTO BITACORA_GENERACION_NOMINA (NOMBRE_RECIBO, NO_CONTRATO, CORREO, FECHA_INICIO_RELACION_LABORAL, NOMBRE_SOCIEDAD, GENERADO, TIMBRADO) " +
                "VALUES ('3100.00', 'D4', 'dora@kemper.mx', '01-02-2024', 'Escuela Kemper Urgate', 1, 0)");
            Abrir();
            Timbrar();

            // Sorting the addresses avoids depending on the grid's row order.
            Assert.Equal(new object[] { "ana@kemper.mx", "benito@kemper.mx", "dora@kemper.mx" },
                Rejilla.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["cCorreo"].Value).OrderBy(c => c));
        }

        [Fact]
        public void Timbrar_e_importar_correos_sin_base_de_datos_en_la_configuracion_dan_error()
        {
            string excel = Path.Combine(recibos, "correos.xlsx");
            using (var paquete = new ExcelPackage())
            {
                // The single data row starts at row 2, leaving row 1 empty.
                paquete.Workbook.Worksheets.Add("Correos").Cells[2, 1].LoadFromArrays(new[] { new object[] { "A1", "ana@correo.mx" } });
                paquete.SaveAs(new FileInfo(excel));
            }
            // Rewritten with an empty second value; the finally block restores the full
            // configuration for later tests in the collection.
            Servidor.EscribirConfig("127.0.0.1," + servidor.Puerto, "");
            try
            {
                Pantalla.ConEtiquetaYBarra((etiqueta, barra) =>
                {
                    // For SELECT_ExcelCorreos, true is the error result.
                    Assert.True(new ClsMetodos().SELECT_ExcelCorreos(excel, barra));
                    var metodos = new ClsMetodos();
                    metodos.IMPORT_Recibos(recibos, barra);
                    // IMPORT_Recibos reports its failure through estatusError rather than its
                    // return value.
                    Assert.True(metodos.estatusError);
                    return true;
                });
            }
            finally
            {
                Servidor.EscribirConfig("127.0.0.1," + servidor.Puerto);
            }
        }

        [Fact]
        public void Timbrar_sin_empresa_pide_seleccionarla()
        {
            Abrir();
            // No company has been selected, so the handler must show only the select-company
            // message.
            Pantalla.Clic(forma, "btnImportarRecibos_Click");
            Pantalla.Esperar(() => pantalla.Avisos.Count > 0);
            Assert.Equal(Mensajes.mTituloAvisoSingle + ": " + Mensajes.mESeleccionarEmpresa, pantalla.Avisos.Single());
        }

        [Fact]
        public void Importar_correos_da_de_alta_y_luego_actualiza_los_correos_del_Excel()
        {
            string excel = Path.Combine(recibos, "correos.xlsx");
            // Writes a header row and two rows; D4 is not among the seeded entries.
            Action<string, string> escribir = (correoA, correoD) =>
            {
                using (var paquete = new ExcelPackage())
                {
                    var hoja = paquete.Workbook.Worksheets.Add("Correos");
                    hoja.Cells[1, 1].LoadFromArrays(new[] { new object[] { "Contrato", "Correo" }, new object[] { "A1", correoA }, new object[] { "D4", correoD } });
                    paquete.SaveAs(new FileInfo(excel));
                }
            };
            // The dialog is cast to FrmImportarCorreos and given the workbook path before Aceptar
            // is clicked.
            pantalla.Dialogo = dialogo =>
            {
                var importar = (FrmImportarCorreos)dialogo;
                importar.txtPlantillaExcel.Text = excel;
                Pantalla.Control<Button>(importar, "btnAceptar").PerformClick();
            };
            Abrir();

            escribir("ana.lopez@kemper.mx", "dora@kemper.mx");
            Pantalla.Clic(forma, "btnImportarCorreos_Click");
            Pantalla.EsperarProcesos(forma);
            // Before a company is selected the import shows this single message; it is cleared so
            // the later check can require none.
            Assert.Equal(Mensajes.mTituloAvisoSingle + ": " + Mensajes.mESeleccionarEmpresa, pantalla.Avisos.Single());
            pantalla.Avisos.Clear();
            // Selecting the company and loading the receipts first lets the second import succeed.
            Timbrar();
            escribir("ana@correo.mx", "dora@correo.mx");
            Pantalla.Clic(forma, "btnImportarCorreos_Click");
            Pantalla.EsperarProcesos(forma);

            // The second import must show no message.
            Assert.Empty(pantalla.Avisos);
            var correos = servidor.Consultar("SELECT NO_CONTRATO, CORREO FROM BITACORA_GENERACION_NOMINA WHERE NO_CONTRATO IN ('A1', 'D4') ORDER BY NO_CONTRATO");
            // Only A1 and D4 are queried, and both must have the second workbook's addresses. A1's
            // seeded address has been overwritten, and D4, which was not seeded, has been added.
            Assert.Equal(new object[] { "A1", "D4" }, correos.Rows.Cast<DataRow>().Select(r => r["NO_CONTRATO"]));
            Assert.Equal(new object[] { "ana@correo.mx", "dora@correo.mx" }, correos.Rows.Cast<DataRow>().Select(r => r["CORREO"]));
            // The grid is refreshed with the new address.
            Assert.Equal("ana@correo.mx", Rejilla.Rows[0].Cells["cCorreo"].Value);
        }

        [Fact]
        public void Exportar_escribe_la_rejilla_en_un_xlsx_y_con_la_rejilla_vacia_avisa()
        {
            Abrir();
            Pantalla.Clic(forma, "btnExportarInformacion_Click");
            Pantalla.Esperar(() => pantalla.Avisos.Count > 0);
            Assert.Equal(Mensajes.mTituloAviso + ": " + Mensajes.mInformacionVacia, pantalla.Avisos.Single());

            Timbrar();
            // The one-second margin keeps a file whose timestamp rounds down from being missed.
            DateTime antes = DateTime.Now.AddSeconds(-1);
            Pantalla.Clic(forma, "btnExportarInformacion_Click");
            Pantalla.EsperarProcesos(forma);

            // The export goes to the user's Documents folder under a RecibosNomina_ prefix, so the
            // newest matching file written since the click is taken.
            var archivo = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)).GetFiles("RecibosNomina_*.xlsx")
                .Where(a => a.LastWriteTime >= antes).OrderBy(a => a.LastWriteTime).Last();
            using (var paquete = new ExcelPackage(archivo))
            {
                // Column B holds the receipt names under a header and column D the addresses; row
                // 2 is A1 and row 3 is B2.
                var hoja = paquete.Workbook.Worksheets[1];
                Assert.Equal("Nombre de los recibos de nómina", hoja.Cells[1, 2].Text);
                Assert.Equal("1500.00", hoja.Cells[2, 2].Text);
                Assert.Equal("benito@kemper.mx", hoja.Cells[3, 4].Text);
            }
            // The file is deleted here because it lies outside the receipts folder that Dispose
            // removes.
            archivo.Delete();
        }

        [Theory]
        [InlineData(false, "ana@kemper.mx", "benito@kemper.mx")]
        [InlineData(true, "rh@kemper.mx", "rh@kemper.mx")]
        public void Enviar_manda_cada_recibo_seleccionado_con_su_XML_y_PDF(bool aLaEmpresa, string para1, string para2)
        {
            // Only A1 gets a PDF, so B2's mail must carry just its XML.
            File.WriteAllText(Path.Combine(recibos, "A1.pdf"), "%PDF-1.4 recibo A1");
            using (var correo = new Correo())
            {
                // Mail settings point at Correo's local port without security, so the screen's
                // messages are captured.
                servidor.Consultar("DELETE FROM CONFIGURACION_CORREO INSERT INTO CONFIGURACION_CORREO (SERVIDOR, PUERTO, SEGURIDAD, CORREO, PASSWORD, UTILIZAR_IMG_FIRMA) " +
                    "VALUES ('127.0.0.1', '" + correo.Puerto + "', 'False', 'nomina@kemper.mx', 'clave', '')");
                // rbEmpresa chooses the recipient: each employee's own address, or the company's
                // CODCORREO for both.
                pantalla.Dialogo = dialogo =>
                {
                    Pantalla.Control<TextBox>(dialogo, "txtAsunto").Text = "Recibo de nómina";
                    Pantalla.Control<RadioButton>(dialogo, "rbEmpresa").Checked = aLaEmpresa;
                    Pantalla.Control<Button>(dialogo, "btnEnviar").PerformClick();
                };
                Abrir();
                Timbrar();
                var todos = Pantalla.Control<CheckBox>(forma, "chkbTodos");
                // Setting Checked does not raise Click, so the select-all handler is also called
                // directly.
                todos.Checked = true;
                Pantalla.Clic(forma, "chkbTodos_Click");
                Pantalla.Clic(forma, "btnAceptar_Click");

                // Exactly one message, the success notice, must appear.
                Assert.Equal(new[] { "Aviso: Recibos enviados." }, pantalla.Avisos);
                // The captured messages are ordered so that A1's comes first.
                var mensajes = correo.Mensajes().OrderBy(m => m.Contains("A1.xml") ? 0 : 1).ToArray();
                Assert.Equal(2, mensajes.Length);
                Assert.Contains("To: " + para1, mensajes[0]);
                // The subject contains a non-ASCII letter, so it is sent as a UTF-8
                // quoted-printable encoded word.
                Assert.Contains("Subject: =?utf-8?Q?Recibo=20de=20n=C3=B3mina?=", mensajes[0]);
                Assert.Contains("name=A1.xml", mensajes[0]);
                Assert.Contains("name=A1.pdf", mensajes[0]);
                Assert.Contains("To: " + para2, mensajes[1]);
                Assert.Contains("name=B2.xml", mensajes[1]);
                Assert.DoesNotContain("B2.pdf", mensajes[1]);
            }
        }

        [Fact]
        public void Enviar_un_recibo_sin_correo_muestra_el_error_del_envio()
        {
            // A1's address is blanked and the mail port has no listener, so sending fails.
            servidor.Consultar("UPDATE BITACORA_GENERACION_NOMINA SET CORREO = '' WHERE NO_CONTRATO = 'A1' DELETE FROM CONFIGURACION_CORREO " +
                "INSERT INTO CONFIGURACION_CORREO (SERVIDOR, PUERTO, SEGURIDAD, CORREO, PASSWORD, UTILIZAR_IMG_FIRMA) VALUES ('127.0.0.1', '" + Servidor.PuertoLibre() + "', 'False', 'nomina@kemper.mx', 'clave', '')");
            // The dialog sends and then closes itself, so the modal loop ends even though the send
            // fails.
            pantalla.Dialogo = dialogo =>
            {
                Pantalla.Control<Button>(dialogo, "btnEnviar").PerformClick();
                dialogo.Close();
            };
            Abrir();
            Timbrar();
            ((DataRowView)Rejilla.Rows[0].DataBoundItem).Row["cheque"] = 1;
            // Only A1 is marked, set on the grid's bound data row rather than through the
            // checkbox.
            Pantalla.Clic(forma, "btnAceptar_Click");

            // The failure reaches the user as a single message carrying the send error.
            Assert.StartsWith("Aviso: No se pudieron enviar los recibos: ", pantalla.Avisos.Single());
        }

        [Fact]
        public void GENERATE_PDF_convierte_el_html_de_cada_recibo_en_pdf()
        {
            File.WriteAllText(Path.Combine(recibos, "A1.html"), "<html><body><h1>Recibo de Ana Lopez</h1></body></html>");
            File.WriteAllText(Path.Combine(recibos, "B2.html"), "<html><body><h1>Recibo de Benito Perez</h1></body></html>");
            // Only the XML_NOMINA column is filled; each value is a path without an extension.
            var recibosNomina = new DataTable();
            recibosNomina.Columns.Add("XML_NOMINA");
            // This path has no HTML file, yet GENERATE_PDF must still return false.
            recibosNomina.Rows.Add(Path.Combine(recibos, "SIN_HTML"));
            recibosNomina.Rows.Add(Path.Combine(recibos, "A1"));
            recibosNomina.Rows.Add(Path.Combine(recibos, "B2"));

            var metodos = new ClsMetodos();
            // A PDF is written next to each HTML file with the same base name.
            Assert.False(metodos.GENERATE_PDF(recibosNomina.Select()), metodos.mensajeError);

            // The text is read back with pdftotext to confirm the HTML content became PDF text.
            Assert.Contains("Recibo de Ana Lopez", TextoPdf(Path.Combine(recibos, "A1.pdf")));
            Assert.Contains("Recibo de Benito Perez", TextoPdf(Path.Combine(recibos, "B2.pdf")));

            Abrir();
            Timbrar();
            // The screen's PDF button must finish without a message.
            Pantalla.Clic(forma, "btnGenerarPDF_Click");
            Pantalla.EsperarProcesos(forma);
            Assert.Empty(pantalla.Avisos);
        }

        private static string TextoPdf(string pdf)
        {
            // pdftotext must be on the PATH; "-" sends its text to standard output.
            var inicio = new ProcessStartInfo("pdftotext", "\"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true };
            using (var proceso = Process.Start(inicio))
            {
                // Reading all output before WaitForExit keeps the process from blocking on a full
                // pipe.
                string texto = proceso.StandardOutput.ReadToEnd();
                proceso.WaitForExit();
                return texto;
            }
        }

        [Fact]
        public void Arrastrar_la_ventana_la_deja_abierta_y_en_uso()
        {
            Abrir();
            // Sends a left-button mouse-down to the plBody panel, as a drag would begin.
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Pantalla.Control<Panel>(forma, "plBody"), new object[] { new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0) });
            Timbrar();
            // After the mouse-down the form must still be open and working.
            Assert.False(forma.IsDisposed);
            Assert.Equal(2, Rejilla.Rows.Count);
        }

        [Fact]
        public void Cerrar_cierra_la_ventana()
        {
            Abrir();
            Pantalla.Clic(forma, "btnCerrar_Click");
            // The close handler disposes the form at once, before the test continues.
            Assert.True(forma.IsDisposed);
        }
    }
}
