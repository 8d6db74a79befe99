/*
 * Checks ClsMetodos' four payroll XML generators end to end against the database server shared
 * through the Servidor collection. The constructor creates the tables, empties them and seeds one
 * company configuration and two employees with their perception, deduction and overtime rows. A
 * test then points the generator's INI-configured output root at its own temporary folder with
 * Apuntar and runs the generator on a shown form with Generar. Revisar reads the written files
 * back and compares each one with its row of esperado. Two tests instead break a receipt's totals
 * and count the rows logged in bitacora_errores_tb.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Generar_XML_de_Nomina.Clases;
using Xunit;

namespace Generar_XML_de_Nomina.Tests
{
    // The four payroll XML generators write one file per employee from the database's rows.
    [Collection("Servidor")]
    public class GeneradoresTests : IDisposable
    {
        /// <summary>
        /// Issuer RFC and certificate number passed to every generator; Revisar expects them back
        /// in Emisor Rfc and Comprobante NoCertificado.
        /// </summary>
        private const string RfcEmpresa = "EKU9003173C9";
        private const string Certificado = "30001000000500003416";
        private readonly Servidor servidor;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own output root and
        /// never sees another run's files; Dispose deletes it.
        /// </summary>
        private readonly string salida = Path.Combine(Path.GetTempPath(), "nomina_xml_" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Revisar requires every element with the nomina12 prefix to be bound to this URI.
        /// </summary>
        private const string Nomina12 = "http://www.sat.gob.mx/nomina12";

        // Rfc -> Nombre, TotalPercepciones, its Percepcion nodes, its Deduccion nodes, MontoDiario, net amount (as in the rows below).
        private static readonly string[][] esperado =
        {
            new[] { "LOAA800101AB1", "ANA LOPEZ", "5000", "001|P001|Sueldo|4500|500", "002|D002|ISR|400;004|D004|Pension alimenticia|100", "350", "4500" },
            new[] { "PEJB750505CD2", "BENITO PEREZ", "3000", "001|P001|Sueldo|2700|0;019|P019|Horas extra|300|0", "002|D002|ISR|200", "210", "2800" },
        };

        /// <summary>
        /// xUnit passes in the Servidor shared by the "Servidor" collection, so every test class in
        /// that collection uses the same database.
        /// </summary>
        public GeneradoresTests(Servidor servidor)
        {
            this.servidor = servidor;
            var metodos = new ClsMetodos();
            // A false result means success here; on a true result mensajeError becomes the
            // assertion's message.
            Assert.False(metodos.CREATE_TABLES(), metodos.mensajeError);
            // The batch empties every table the generators read or write, the error log included,
            // so each test starts from the same rows. The two UPDATEs copy each worker's
            // folio_imss onto the payroll and movement rows by matching the CURP (movements keep
            // it in Observaciones), so they must run after all INSERTs. The totals agree: the
            // first employee has 5000 = 4500 taxed + 500 exempt and deductions 500 = 400 ISR +
            // 100; the second has 3000 = 2700 + 300 overtime and ISR 200, equal to its
            // TotalImpuestosRetenidos.
            servidor.Consultar(@"DELETE FROM rp_hist_movtos_tb DELETE FROM imss_trabajador_tb DELETE FROM imss_emp_movtos_tb
DELETE FROM bitacora_errores_tb DELETE FROM CONFIGURACION_EMPRESA DELETE FROM USOCFDI_RELACIONADO DELETE FROM TIPO_NOMINA_RELACIONADA
INSERT INTO CONFIGURACION_EMPRESA (IDEMPRESA, IDUSOCFDI, RegistroPatronal, OrigenRecurso) VALUES ('E1', 1, 'Y5412345101', 'IP')
INSERT INTO USOCFDI_RELACIONADO (IDUSOCFDI, CLAVE) VALUES (1, 'CN01')
INSERT INTO TIPO_NOMINA_RELACIONADA (IDTIPONOMINA, CLAVE) VALUES (1, 'O')
INSERT INTO imss_trabajador_tb (Curp, MontoDiario) VALUES ('LOAA800101MDFPNN01', 350), ('PEJB750505HDFRRN02', 210)
INSERT INTO rp_hist_movtos_tb (IDEMPRESA, IDTIPONOMINA, NoEmpleado, CURP, NOMBRE, RFC, FechaInicioRelLaboral, FechaPago, FechaInicialPago,
 FechaFinalPago, NumDiasPagados, TotalPercepciones, TotalPercepcionesG, TotalSueldos, TotalGravado, TotalExento, TotalOtrosPagos, Importe,
 Total, Descuento, dIMPORTE_HE, TotalDeducciones, TotalImpuestosRetenidos, TotalOtrasDeducciones, TotalDeduccionGravado, TotalDeduccionExento)
VALUES ('E1', 1, '101', 'LOAA800101MDFPNN01', 'ANA LOPEZ', 'LOAA800101AB1', '2020-01-15', '2024-03-15', '2024-03-01', '2024-03-15', 15,
 5000, 4500, 5000, 4500, 500, 0, 5000, 5000, 500, 0, 500, 400, 100, 0, 0),
 ('E1', 1, '102', 'PEJB750505HDFRRN02', 'BENITO PEREZ', 'PEJB750505CD2', '2019-06-01', '2024-03-15', '2024-03-01', '2024-03-15', 15,
 3000, 3000, 3000, 3000, 0, 0, 3000, 3000, 200, 0, 200, 200, 0, 0, 0)
INSERT INTO imss_emp_movtos_tb (Observaciones, TipoPercepcion, TipoDeduccion, Clave, Concepto, ImporteGravado, ImporteExento, Importe) VALUES
 ('LOAA800101MDFPNN01', '001', NULL, 'P001', 'Sueldo', 4500, 500, NULL), ('LOAA800101MDFPNN01', NULL, '002', 'D002', 'ISR', NULL, NULL, 400),
 ('LOAA800101MDFPNN01', NULL, '004', 'D004', 'Pension alimenticia', NULL, NULL, 100),
 ('PEJB750505HDFRRN02', '001', NULL, 'P001', 'Sueldo', 2700, 0, NULL), ('PEJB750505HDFRRN02', '019', NULL, 'P019', 'Horas extra', 300, 0, NULL),
 ('PEJB750505HDFRRN02', NULL, '002', 'D002', 'ISR', NULL, NULL, 200)
INSERT INTO imss_emp_movtos_tb (Observaciones, Dias, TipoHoras, HorasExtra, ImportePagado) VALUES ('PEJB750505HDFRRN02', 1, '01', 3, 300)
UPDATE rp_hist_movtos_tb SET folio_imss = (SELECT B.folio_imss FROM imss_trabajador_tb B WHERE B.Curp = rp_hist_movtos_tb.CURP)
UPDATE imss_emp_movtos_tb SET FolioImss = (SELECT B.folio_imss FROM imss_trabajador_tb B WHERE B.Curp = imss_emp_movtos_tb.Observaciones)");
        }

        public void Dispose()
        {
            // The check matters because a test that fails before a generator writes anything
            // leaves no folder behind.
            if (Directory.Exists(salida)) Directory.Delete(salida, true);
        }

        [Fact]
        public void GENERATE_XML_4_0_escribe_un_XML_por_empleado()
        {
            // This generator takes its output root from the reporteGeneral key of the directorios
            // section of Configuracion.ini.
            Apuntar("Configuracion.ini", "directorios", "reporteGeneral");
            // "Lote" becomes the subfolder under the output root, as the paths checked below show.
            Generar((m, l, p) => m.GENERATE_XML_4_0(l, p, "4.0", RfcEmpresa, "601", "ESCUELA KEMPER URGATE", "R1", Certificado, "NOM", "Lote", false));
            // neto also requires the Comprobante and Concepto Total to equal the net pay: 5000 −
            // 500 = 4500 and 3000 − 200 = 2800.
            Revisar(Path.Combine(salida, "Lote", "XML"), "ImporteExento", "Importe", neto: true);
            // The overtime perception carries its hours, in the payroll namespace.
            var horas = Directory.GetFiles(Path.Combine(salida, "Lote", "XML"), "*.xml").Select(Cargar)
                .SelectMany(x => x.GetElementsByTagName("nomina12:HorasExtra").Cast<XmlElement>()).Single();
            // Single over both files proves that only one receipt has a HorasExtra node; Numero
            // turns a value such as "300.00" into "300".
            Assert.Equal("1|01|3|300", string.Join("|", horas.GetAttribute("Dias"), horas.GetAttribute("TipoHoras"), horas.GetAttribute("HorasExtra"), Numero(horas.GetAttribute("ImportePagado"))));
            // The node must sit inside its Percepcion, not directly under Nomina.
            Assert.Equal("nomina12:Percepcion", horas.ParentNode.Name);
        }

        [Fact]
        public void GENERATE_Finiquito_XML_4_0_escribe_un_XML_por_empleado()
        {
            // Ana is paid a severance (a SeparacionIndemnizacion node).
            servidor.Consultar("UPDATE imss_trabajador_tb SET TotalSeparacionIndemnizacion = 1000, TotalPagado = 1000 WHERE Curp = 'LOAA800101MDFPNN01'");
            // For this generator the INI path includes a subfolder under Servidor.Carpeta.
            Apuntar(@"Finiquitos\ConfiguracionFiniquitosCFDI.ini", "Rutas", "CarpetaFiniquito");
            Generar((m, l, p) => m.GENERATE_Finiquito_XML_4_0(l, p, "4.0", RfcEmpresa, "601", "ESCUELA KEMPER URGATE", "R1", Certificado, "FIN", "Lote", false));
            // Severance receipts are written under Timbrado rather than XML.
            Revisar(Path.Combine(salida, "Lote", "Timbrado"), "ImporteExento", "Importe");
            // Ana, with a severance, comes first; Benito, with neither a severance nor perception lines, loses TotalExento="0.00".
            servidor.Consultar("DELETE FROM imss_emp_movtos_tb WHERE Observaciones = 'PEJB750505HDFRRN02' AND TipoPercepcion <> ''");
            // A second lot folder keeps these files apart from the first run's two files. The
            // DELETE above removes only the second employee's two perception lines: NULL <> '' is
            // not true, so the ISR row and the overtime row, whose TipoPercepcion is NULL, stay.
            Generar((m, l, p) => m.GENERATE_Finiquito_XML_4_0(l, p, "4.0", RfcEmpresa, "601", "ESCUELA KEMPER URGATE", "R1", Certificado, "FIN", "Lote2", false));
            // The second employee's receipt is picked by the Receptor Rfc, whatever order the
            // files are listed in.
            var benito = Directory.GetFiles(Path.Combine(salida, "Lote2", "Timbrado"), "*.xml").Select(Cargar).Single(x => Nodo(x, "cfdi:Receptor").GetAttribute("Rfc") == "PEJB750505CD2");
            Assert.False(Nodo(benito, "nomina12:Percepciones").HasAttribute("TotalExento"));
        }

        [Fact]
        public void GENERATE_AsimiladosASalarios_XML_4_0_escribe_un_XML_por_empleado()
        {
            // This generator reads its output root from RfcRepoDG in the PARAMETROS section of
            // FilesApp\Configuration.ini.
            Apuntar(@"FilesApp\Configuration.ini", "PARAMETROS", "RfcRepoDG");
            Generar((m, l, p) => m.GENERATE_AsimiladosASalarios_XML_4_0(l, p, "4.0", RfcEmpresa, "601", "ESCUELA KEMPER URGATE", "R1", Certificado, "ASI", "Lote", true));
            Revisar(Path.Combine(salida, "Lote", "XML"), "ImporteExento", "Importe");
        }

        [Fact]
        public void GENERATE_Pensionados_4_0_escribe_un_XML_por_empleado()
        {
            Apuntar("Configuracion.ini", "General", "RutaDirectorio");
            Generar((m, l, p) => m.GENERATE_Pensionados_4_0(l, p, "4.0", RfcEmpresa, "601", "ESCUELA KEMPER URGATE", "R1", Certificado, "PEN", "Lote", true));
            // Here the deduction amount is read from a Total attribute, and the pension node's
            // MontoDiario must match imss_trabajador_tb (350 and 210). Files go under
            // nominaXML/Lote.
            Revisar(Path.Combine(salida, "nominaXML", "Lote"), "ImporteExento", "Total", "nomina12:Pensionados");
        }

        [Fact]
        public void Un_empleado_cuyo_ISR_no_cuadra_queda_en_bitacora_errores_tb()
        {
            // 250 no longer matches the employee's single ISR deduction of 200.
            servidor.Consultar("UPDATE rp_hist_movtos_tb SET TotalImpuestosRetenidos = 250 WHERE NoEmpleado = '102'");
            Apuntar("Configuracion.ini", "directorios", "reporteGeneral");
            // Generar still expects a false result: the mismatch is logged without failing the
            // run.
            Generar((m, l, p) => m.GENERATE_XML_4_0(l, p, "4.0", RfcEmpresa, "601", "ESCUELA KEMPER URGATE", "R1", Certificado, "NOM", "Lote", false));
            var bitacora = servidor.Consultar("SELECT id_bitacora, fecha, mensaje_error FROM bitacora_errores_tb");
            // Assert.Single proves that only the second employee is logged. The row holds, in the
            // selected column order, the CURP, the mismatch text and "XML - SAT".
            Assert.Equal(new object[] { "PEJB750505HDFRRN02", "ISR en Cuotas - isr diponible != isr CFDI", "XML - SAT" }, ((System.Data.DataRow)Assert.Single(bitacora.Rows)).ItemArray);
        }

        [Fact]
        public void Mas_de_900_errores_quedan_todos_en_bitacora_errores_tb()
        {
            // 2 employees doubled 7 times: 256 receipts whose totals and ISR do not match, four errors each (900 + 124);
            // more receipts than a new progress bar's maximum (100), which the generator sets to the receipts' count.
            string columnas = "IDEMPRESA, IDTIPONOMINA, NoEmpleado, CURP, NOMBRE, RFC, FechaInicioRelLaboral, FechaPago, FechaInicialPago, FechaFinalPago, " +
                "NumDiasPagados, TotalPercepciones, TotalPercepcionesG, TotalSueldos, TotalGravado, TotalExento, TotalOtrosPagos, Importe, Total, Descuento, " +
                "dIMPORTE_HE, TotalDeducciones, TotalImpuestosRetenidos, TotalOtrasDeducciones, TotalDeduccionGravado, TotalDeduccionExento, folio_imss";
            // The UPDATE runs before any copy, so every copy carries ISR 250 and TotalPercepciones
            // 1. Each INSERT … SELECT doubles the table: 2, 4, 8 … 2 × 2^7 = 256 receipts.
            // folio_imss is in the column list, so the copies still join to the movement rows.
            servidor.Consultar("UPDATE rp_hist_movtos_tb SET TotalImpuestosRetenidos = 250, TotalPercepciones = 1" + string.Concat(Enumerable.Repeat(
                " INSERT INTO rp_hist_movtos_tb (" + columnas + ") SELECT " + columnas + " FROM rp_hist_movtos_tb", 7)));
            Apuntar("Configuracion.ini", "directorios", "reporteGeneral");
            Generar((m, l, p) => m.GENERATE_XML_4_0(l, p, "4.0", RfcEmpresa, "601", "ESCUELA KEMPER URGATE", "R1", Certificado, "NOM", "Lote", false));
            // 256 receipts × 4 errors = 1024 rows, all of which must be logged.
            Assert.Equal(1024, servidor.Consultar("SELECT id_bitacora FROM bitacora_errores_tb").Rows.Count);
        }

        // Points the generator's output folder (an INI value beside the runner) at this test's folder.
        private void Apuntar(string ini, string seccion, string clave)
        {
            // The value written is the whole output root; each generator adds its own subfolders
            // under it.
            new ClsAdministradorINI(Path.Combine(Servidor.Carpeta, ini)).IniWriteValue(seccion, clave, salida);
        }

        // Calls the generator as the screens do: a label and a progress bar on a shown form.
        private static void Generar(Func<ClsMetodos, Label, ProgressBar, bool> generador)
        {
            var metodos = new ClsMetodos();
            // metodos is captured so that its mensajeError can explain a true result; the
            // generator runs while the form is shown and its result comes back through
            // ConEtiquetaYBarra.
            Assert.False(Pantalla.ConEtiquetaYBarra((etiqueta, barra) => generador(metodos, etiqueta, barra)), metodos.mensajeError);
        }

        /// <summary>
        /// exento and importe name the attributes that carry a perception's exempt amount and a
        /// deduction's amount, which differ between generators. pensionados names an optional node
        /// whose MontoDiario is checked, and neto turns on the net-total check.
        /// </summary>
        private static void Revisar(string carpeta, string exento, string importe, string pensionados = null, bool neto = false)
        {
            string[] archivos = Directory.GetFiles(carpeta, "*.xml");
            // Exactly one file per seeded employee.
            Assert.Equal(2, archivos.Length);
            foreach (string archivo in archivos)
            {
                var xml = Cargar(archivo);
                var receptor = Nodo(xml, "cfdi:Receptor");
                // Single throws when the Receptor Rfc is not in esperado, so a receipt for an
                // unexpected RFC fails here.
                string[] fila = esperado.Single(e => e[0] == receptor.GetAttribute("Rfc"));
                Assert.Equal(fila[1], receptor.GetAttribute("Nombre"));
                // CN01 comes from USOCFDI_RELACIONADO through IDUSOCFDI 1 of the seeded company
                // configuration.
                Assert.Equal("CN01", receptor.GetAttribute("UsoCFDI"));
                Assert.Equal(RfcEmpresa, Nodo(xml, "cfdi:Emisor").GetAttribute("Rfc"));
                Assert.Equal(Certificado, Nodo(xml, "cfdi:Comprobante").GetAttribute("NoCertificado"));
                Assert.Equal(fila[2], Numero(Nodo(xml, "nomina12:Nomina").GetAttribute("TotalPercepciones")));
                // The seeded payroll rows' FechaPago.
                Assert.Equal("2024-03-15", Nodo(xml, "nomina12:Nomina").GetAttribute("FechaPago"));
                // For the first employee this must come out as "001|P001|Sueldo|4500|500".
                Assert.Equal(fila[3], Lista(xml, "nomina12:Percepcion", "TipoPercepcion", "Clave", "Concepto", "#ImporteGravado", "#" + exento));
                Assert.Equal(fila[4], Lista(xml, "nomina12:Deduccion", "TipoDeduccion", "Clave", "Concepto", "#" + importe));
                if (pensionados != null) Assert.Equal(fila[5], Lista(xml, pensionados, "#MontoDiario"));
                // The net pay appears on both sides, for example "4500|4500".
                if (neto) Assert.Equal(fila[6] + "|" + fila[6], Lista(xml, "cfdi:Comprobante", "#Total") + "|" + Lista(xml, "cfdi:Concepto", "#Total"));
                // Every nomina12 element, the added ones too, is in the payroll namespace.
                Assert.All(xml.GetElementsByTagName("*").Cast<XmlElement>().Where(e => e.Prefix == "nomina12"), e => Assert.Equal(Nomina12, e.NamespaceURI));
            }
        }

        private static XmlDocument Cargar(string archivo)
        {
            var xml = new XmlDocument();
            xml.Load(archivo);
            return xml;
        }

        private static XmlElement Nodo(XmlDocument xml, string nombre)
        {
            // GetElementsByTagName matches the qualified name, so the prefix must be exactly the
            // one given; the first match in document order is used.
            return (XmlElement)xml.GetElementsByTagName(nombre)[0];
        }

        // The nodes' attributes joined with '|', one node after another joined with ';' ('#': a number).
        private static string Lista(XmlDocument xml, string nombre, params string[] atributos)
        {
            // Nodes come in document order. For the first employee's deductions this gives
            // "002|D002|ISR|400;004|D004|Pension alimenticia|100"; with no matching node the
            // result is "".
            return string.Join(";", xml.GetElementsByTagName(nombre).Cast<XmlElement>().Select(n => string.Join("|",
                atributos.Select(a => a.StartsWith("#") ? Numero(n.GetAttribute(a.Substring(1))) : n.GetAttribute(a)))));
        }

        private static string Numero(string texto)
        {
            // Numbers are normalised so that formatting does not matter: "4500.00" becomes "4500"
            // and "0.000000" becomes "0". The invariant culture keeps '.' as the decimal point on
            // any machine, and empty or non-numeric text throws.
            return double.Parse(texto, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }
    }
}
