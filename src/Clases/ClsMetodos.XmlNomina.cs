/*
 * Builds one payroll CFDI 4.0 XML file per receipt row by copying a template from the SAT_XSD
 * folder next to the executable. It fills the template's attributes from the current row and
 * appends percepcion, horas extra and deduccion elements taken from detail tables filtered by
 * employee. GENERATE_XML_4_0 first runs the receipt and detail queries, then loops over
 * dtRecibosXML. For each row it saves the document, passes the saved path to QuitarAtributo, and
 * compares totals gathered while filling to record mismatches in dtErrores. State is shared
 * through class fields: the receipt tables, dtErrores, objini, erroresBitacora, estatusError and
 * mensajeError.
 */
using MetroFramework.Controls;
using Syncfusion.HtmlConverter;
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using static Generar_XML_de_Nomina.Clases.ClsAdministradorINI;

namespace Generar_XML_de_Nomina.Clases
{
    public partial class ClsMetodos
    {
        #region XML

        /// <summary>
        /// Returns the shared estatusError field, which this method sets to true only in its catch;
        /// on success it returns whatever the field already held, and mensajeError holds the
        /// exception text after a failure. version, serie, noCertificado and the three company
        /// values are written unchanged into every file. referencia goes into each file name, and
        /// archivoExcel names the subfolder under the configured report directory. noEmpleado
        /// chooses whether detail rows are matched by NoEmpleado (true) or NoReceptor (false).
        /// </summary>
        public bool GENERATE_XML_4_0(Label lblProceso, ProgressBar pbProcessBar, string version, string RFCEmpresa, string regimenFiscalEmpresa, string nombreLargoEmpresa, 
            string referencia, string noCertificado, string serie, string archivoExcel, bool noEmpleado)
        {
            // Reassigned for each row inside the loop, so no node or attribute carries over from
            // the previous receipt.
            XmlDocument archivoXML_4_0;
            string directorioExcel;
            string nombreArchivo;
            string rutaArchivo = "";
            // Starts at 0 and is incremented before use, so the first file gets Folio 1; the same
            // number is passed to QuitarAtributo.
            int noArchivo = 0;
            // Holds the ISR deduction type only after such a deduction is written. It is reset
            // inside the deduction block, which runs only when dtRecibosXMLDeducciones has rows.
            string tipoDeduccionISR = "";
            // A new error table on every call, so rows from an earlier run are never inserted
            // twice; Tabla_dtErrores runs right after and before any Rows.Add.
            dtErrores = new DataTable();
            this.Tabla_dtErrores();
            try
            {
                // Invoke runs the assignment on the thread that owns the label, which is needed
                // when this method runs on a worker thread.
                lblProceso.Invoke((MethodInvoker)delegate { lblProceso.Text = "  PROCESANDO..."; });
                // These queries run before the progress maximum and the loop read dtRecibosXML and
                // the detail tables; noEmpleado is passed through to the receipt query.
                SELECT_ReciboXML(NoReceptor, noEmpleado);
                SELECT_ReciboXMLPercepciones();
                SELECT_ReciboXMLDeducciones();
                SELECT_ReciboXMLHorasExtras();
                // Settings come from Configuracion.ini in the executable's folder.
                objini = new ClsAdministradorINI(Path.GetDirectoryName(Application.ExecutablePath) + @"\Configuracion.ini");
                /***** COPY ARCHIVOS BASE PARA EL MANEJO DEL XML *****/
                string archivoEstructuraSAT_4_0 = Path.GetDirectoryName(Application.ExecutablePath) + @"\SAT_XSD\cfdv40.xml";
                // The value of key reporteGeneral in section directorios is the base folder for
                // all output of this run.
                directorioExcel = objini.IniReadValue("directorios", "reporteGeneral");
                lblProceso.Invoke((MethodInvoker)delegate { lblProceso.Text = "  ACTUALIZANDO EXCEL..."; });
                // Maximum equals the receipt count and Value is incremented once per row, so the
                // bar is full exactly when the loop ends.
                pbProcessBar.Invoke((MethodInvoker)delegate { pbProcessBar.Value = 0; pbProcessBar.Maximum = dtRecibosXML.Rows.Count; });
                // Output goes to base\archivoExcel\XML, with Cancelados and Cancelados\XML created
                // beside it; each folder is created only when missing.
                if (!Directory.Exists(directorioExcel + @"\" + archivoExcel + @"\XML"))
                {
                    Directory.CreateDirectory(directorioExcel + @"\" + archivoExcel + "\\XML");
                }
                if (!Directory.Exists(directorioExcel + @"\" + archivoExcel + @"\Cancelados"))
                {
                    Directory.CreateDirectory(directorioExcel + @"\" + archivoExcel + "\\Cancelados");
                }
                if (!Directory.Exists(directorioExcel + @"\" + archivoExcel + @"\Cancelados\XML"))
                {
                    Directory.CreateDirectory(directorioExcel + @"\" + archivoExcel + "\\Cancelados\\XML");
                }
                // These accumulators are declared once and reset at the top of each iteration, so
                // a receipt's checks never see totals from the receipt before it.
                string descripcionError = "";
                double neto_XML = 0;
                double neto_pdf = 0;
                double total_percepcionesExcento = 0;
                double total_percepcionesGravado = 0;
                double totales_percepciones = 0;
                double total_otrosPagos = 0;
                double total_impuestosRetenidos = 0;
                double total_isr = 0;
                bool tieneISR = false;
                bool tieneImpuestosRetenidos = false;
                string noEmpleadoError = "";
                // Cleared before processing and set true only when error rows are sent to the log
                // after the loop.
                erroresBitacora = false;
                foreach (DataRow row in dtRecibosXML.Rows)
                {
                    descripcionError = "";
                    neto_XML = 0;
                    neto_pdf = 0;
                    total_percepcionesExcento = 0;
                    total_percepcionesGravado = 0;
                    totales_percepciones = 0;
                    total_otrosPagos = 0;
                    total_impuestosRetenidos = 0;
                    total_isr = 0;
                    tieneISR = false;
                    tieneImpuestosRetenidos = false;
                    noEmpleadoError = "";
                    noArchivo++;
                    pbProcessBar.Invoke((MethodInvoker)delegate { pbProcessBar.Value++; });
                    // The name combines NoReceptor, the current day, month and year, the time down
                    // to milliseconds, and referencia.
                    nombreArchivo = String.Format("\\Receptor_{0}_d{1}-m{2}-y{3}_h{4}-m{5}-s{6}-ms{7}_REF{8}.xml",
                        row["NoReceptor"].ToString(), DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year, DateTime.Now.Hour,
                        DateTime.Now.Minute, DateTime.Now.Second, DateTime.Now.Millisecond, referencia);
                    rutaArchivo = directorioExcel + @"\" + archivoExcel + @"\XML" + nombreArchivo;
                    // File.Copy without an overwrite flag throws if the target already exists; the
                    // exception ends the whole run through the outer catch.
                    File.Copy(archivoEstructuraSAT_4_0, rutaArchivo);
                    archivoXML_4_0 = new XmlDocument();
                    archivoXML_4_0.Load(rutaArchivo);
                    XmlNodeList Comprobante = archivoXML_4_0.SelectNodes("/*[local-name()='Comprobante']");
                    XmlNodeList Comprobante_Emisor = archivoXML_4_0.SelectNodes("/*/*[local-name()='Emisor']");
                    XmlNodeList Comprobante_Receptor = archivoXML_4_0.SelectNodes("/*/*[local-name()='Receptor']");
                    XmlNodeList Comprobante_Conceptos = archivoXML_4_0.SelectNodes("/*/*/*[local-name()='Concepto']");
                    XmlNodeList Comprobante_Impuestos = archivoXML_4_0.SelectNodes("/*/*[local-name()='Impuestos']");
                    XmlNodeList Comprobante_Complemento = archivoXML_4_0.SelectNodes("/*/*[local-name()='Complemento']");
                    XmlNodeList Nomina = archivoXML_4_0.SelectNodes("/*/*/*[local-name()='Nomina']");
                    XmlNodeList Nomina_Percepciones = archivoXML_4_0.SelectNodes("/*/*/*/*[local-name()='Percepciones']");
                    XmlNodeList Nomina_Deducciones = archivoXML_4_0.SelectNodes("/*/*/*/*[local-name()='Deducciones']");
                    XmlNodeList Nomina_OtrosPagos = archivoXML_4_0.SelectNodes("/*/*/*/*[local-name()='OtrosPagos']");
                    XmlNodeList Nomina_Incapacidades = archivoXML_4_0.SelectNodes("/*/*/*/*[local-name()='Incapacidades']");
                    XmlNodeList Nomina_ISR = archivoXML_4_0.SelectNodes("/*/*/*/*/*[local-name()='TablaISRMensual']");

                    XmlNodeList Comprobante_Addenda = archivoXML_4_0.SelectNodes("/*/*/*[local-name()='Addenda']");

                    //comprobante
                    foreach (XmlNode nodo in Comprobante)
                    {                        
                        // Attributes are only overwritten when the template already has them;
                        // nothing is added here, so the template decides which attributes appear
                        // in the file.
                        if (nodo.Attributes["SubTotal"] != null)
                        {
                            // SubTotal and Total both equal Importe minus withheld taxes and other
                            // deductions, rounded to two places, e.g. 10000 - (1200 + 300) = 8500.
                            // Math.Round uses banker's rounding by default, so 0.125 becomes 0.12.
                            double Total = Convert.ToDouble(row["Importe"]) - (Convert.ToDouble(row["TotalImpuestosRetenidos"]) + Convert.ToDouble(row["TotalOtrasDeducciones"]));
                            nodo.Attributes["SubTotal"].Value = Math.Round(Total, 2).ToString();
                        }
                        if (nodo.Attributes["Total"] != null)
                        {
                            double Total = Convert.ToDouble(row["Importe"]) - (Convert.ToDouble(row["TotalImpuestosRetenidos"]) + Convert.ToDouble(row["TotalOtrasDeducciones"]));
                            nodo.Attributes["Total"].Value = Math.Round(Total, 2).ToString();
                        }
                        if (nodo.Attributes["Fecha"] != null)
                        {
                            nodo.Attributes["Fecha"].Value = row["Importe"].ToString();
                            // neto_XML keeps the receipt's Importe for the first total check after
                            // the save.
                            neto_XML = Convert.ToDouble(row["Importe"].ToString());
                        }
                        if (nodo.Attributes["Folio"] != null)
                        {
                            // Folio is the row's position in this run, not a value read from the
                            // row.
                            nodo.Attributes["Folio"].Value = noArchivo.ToString();
                        }  
                        if (nodo.Attributes["Serie"] != null)
                        {
                            nodo.Attributes["Serie"].Value = serie;
                        }
                        if (nodo.Attributes["NoCertificado"] != null)
                        {
                            nodo.Attributes["NoCertificado"].Value = noCertificado;
                        }
                        if (nodo.Attributes["Fecha"] != null)
                        {
                            // The value Fecha keeps in the saved file is local time as
                            // yyyy-MM-ddTHH:mm:ss, with no time zone and no fractional seconds.
                            nodo.Attributes["Fecha"].Value = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                        }
                        if (nodo.Attributes["Version"] != null)
                        {
                            nodo.Attributes["Version"].Value = version;
                        }
                    }



                    //comprobante_emisor
                    foreach (XmlNode nodoComprobante_Emisor in Comprobante_Emisor)
                    {
                        // Emisor values come from the parameters, so they are identical in every
                        // file of the run.
                        if (nodoComprobante_Emisor.Attributes["Nombre"] != null)
                        {
                            nodoComprobante_Emisor.Attributes["Nombre"].Value = nombreLargoEmpresa;
                        }
                        if (nodoComprobante_Emisor.Attributes["Rfc"] != null)
                        {
                            nodoComprobante_Emisor.Attributes["Rfc"].Value = RFCEmpresa;
                        }
                        if (nodoComprobante_Emisor.Attributes["RegimenFiscal"] != null)
                        {
                            nodoComprobante_Emisor.Attributes["RegimenFiscal"].Value = regimenFiscalEmpresa;
                        }
                    }



                    //comprobante_receptor
                    foreach (XmlNode nodoComprobante_Receptor in Comprobante_Receptor)
                    {
                        if (nodoComprobante_Receptor.Attributes["Nombre"] != null)
                        {
                            // Receptor values are copied as text straight from the receipt row's
                            // columns.
                            nodoComprobante_Receptor.Attributes["Nombre"].Value = row["Nombre"].ToString();
                        }
                        if (nodoComprobante_Receptor.Attributes["Rfc"] != null)
                        {
                            nodoComprobante_Receptor.Attributes["Rfc"].Value = row["RFC"].ToString();
                        }
                        if (nodoComprobante_Receptor.Attributes["DomicilioFiscalReceptor"] != null)
                        {
                            nodoComprobante_Receptor.Attributes["DomicilioFiscalReceptor"].Value = row["DomicilioFiscalReceptor"].ToString();
                        }
                        if (nodoComprobante_Receptor.Attributes["RegimenFiscalReceptor"] != null)
                        {
                            nodoComprobante_Receptor.Attributes["RegimenFiscalReceptor"].Value = row["RegimenFiscalReceptor"].ToString();
                        }                            
                        if (nodoComprobante_Receptor.Attributes["UsoCFDI"] != null)
                        {
                            nodoComprobante_Receptor.Attributes["UsoCFDI"].Value = row["UsoCFDI"].ToString();
                        }
                    }

                    //comprobante_impuestos
                    foreach (XmlNode nodoComprobante_Impuestos in Comprobante_Impuestos)
                    {
                        if (nodoComprobante_Impuestos.Attributes["TotalImpuestosRetenidos"] != null)
                        {
                            // Copied as the row's text without rounding, unlike SubTotal and
                            // Total, which go through Math.Round.
                            nodoComprobante_Impuestos.Attributes["TotalImpuestosRetenidos"].Value = row["TotalImpuestosRetenidos"].ToString();                            
                        }
                        if (nodoComprobante_Impuestos.Attributes["TotalImpuestosTrasladados"] != null)
                        {
                            nodoComprobante_Impuestos.Attributes["TotalImpuestosTrasladados"].Value = row["TotalImpuestosTrasladados"].ToString();                            
                        }
                    }




                    //comprobante_addenda
                    foreach (XmlNode nodoComprobante_Addenda in Comprobante_Addenda)
                    {
                        // Addenda attributes map one to one to row columns, except NumEmpleado,
                        // which takes NoReceptor, and Antigüedad, which takes AntigüedadTabIdSAT.
                        if (nodoComprobante_Addenda.Attributes["ClaveEntPagadora"] != null)
                        {
                            nodoComprobante_Addenda.Attributes["ClaveEntPagadora"].Value = row["ClaveEntPagadora"].ToString();
                        }
                        if (nodoComprobante_Addenda.Attributes["ProyectoEnPago"] != null)
                        {
                            nodoComprobante_Addenda.Attributes["ProyectoEnPago"].Value = row["ProyectoEnPago"].ToString();
                        }
                        if (nodoComprobante_Addenda.Attributes["TipoContrato"] != null)
                        {
                            nodoComprobante_Addenda.Attributes["TipoContrato"].Value = row["TipoContrato"].ToString();
                        }
                        if (nodoComprobante_Addenda.Attributes["Version"] != null)
                        {
                            nodoComprobante_Addenda.Attributes["Version"].Value = row["Version"].ToString();
                        }
                        if (nodoComprobante_Addenda.Attributes["RegistroPatronal"] != null)
                        {
                            nodoComprobante_Addenda.Attributes["RegistroPatronal"].Value = row["RegistroPatronal"].ToString();
                        }
                        if (nodoComprobante_Addenda.Attributes["NumEmpleado"] != null)
                        {
                            nodoComprobante_Addenda.Attributes["NumEmpleado"].Value = row["NoReceptor"].ToString();
                            // noEmpleadoError is set only here, so when the template lacks
                            // NumEmpleado the error rows for this receipt carry an empty employee
                            // value.
                            noEmpleadoError = row["NoReceptor"].ToString();
                        }
                        if (nodoComprobante_Addenda.Attributes["CURP"] != null)
                        {
                            nodoComprobante_Addenda.Attributes["CURP"].Value = row["CURP"].ToString();
                        }
                        if (nodoComprobante_Addenda.Attributes["ClaveEntFed"] != null)
                        {
                            nodoComprobante_Addenda.Attributes["ClaveEntFed"].Value = row["ClaveEntFed"].ToString();
                        }
                        if (nodoComprobante_Addenda.Attributes["FechaInicioRelLaboral"] != null)
                        {
                            // Convert.ToDateTime throws on DBNull or unparsable text, and that
                            // stops the run through the catch; the result is written as
                            // yyyy-MM-dd.
                            nodoComprobante_Addenda.Attributes["FechaInicioRelLaboral"].Value = Convert.ToDateTime(row["FechaInicioRelLaboral"]).ToString("yyyy-MM-dd");
                        }
                        if (nodoComprobante_Addenda.Attributes["Antigüedad"] != null)
                        {
                            nodoComprobante_Addenda.Attributes["Antigüedad"].Value = row["AntigüedadTabIdSAT"].ToString();
                        }
                        if (nodoComprobante_Addenda.Attributes["CodigoRegimenFiscal"] != null)
                        {
                            nodoComprobante_Addenda.Attributes["CodigoRegimenFiscal"].Value = row["CodigoRegimenFiscal"].ToString();
                        }
                        if (nodoComprobante_Addenda.Attributes["CodigoNomina"] != null)
                        {
                            nodoComprobante_Addenda.Attributes["CodigoNomina"].Value = row["CodigoNomina"].ToString();
                        }
                        if (nodoComprobante_Addenda.Attributes["PeriodicidadPago"] != null)
                        {
                            nodoComprobante_Addenda.Attributes["PeriodicidadPago"].Value = row["PeriodicidadPago"].ToString();
                        }
                        if (nodoComprobante_Addenda.Attributes["SBC"] != null)
                        {
                            nodoComprobante_Addenda.Attributes["SBC"].Value = row["SBC"].ToString();
                        }
                        if (nodoComprobante_Addenda.Attributes["SalarioDiarioIntegrado"] != null)
                        {
                            nodoComprobante_Addenda.Attributes["SalarioDiarioIntegrado"].Value = row["SalarioDiarioIntegrado"].ToString();
                        }
                        if (nodoComprobante_Addenda.Attributes["SalarioBaseCotApor"] != null)
                        {
                            nodoComprobante_Addenda.Attributes["SalarioBaseCotApor"].Value = row["SalarioBaseCotApor"].ToString();
                        }
                    }

                    //comprobante_conceptos_concepto
                    foreach (XmlNode nodoComprobante_Conceptos in Comprobante_Conceptos)
                    {
                        if (nodoComprobante_Conceptos.Attributes["Total"] != null)
                        {
                            // Same formula as the Comprobante totals, so the concept Total and the
                            // Comprobante Total always agree after rounding.
                            double Total = Convert.ToDouble(row["Importe"]) - (Convert.ToDouble(row["TotalImpuestosRetenidos"]) + Convert.ToDouble(row["TotalOtrasDeducciones"]));
                            nodoComprobante_Conceptos.Attributes["Total"].Value = Math.Round(Total, 2).ToString();
                        }
                        if (nodoComprobante_Conceptos.Attributes["ValorUnitario"] != null)
                        {
                            nodoComprobante_Conceptos.Attributes["ValorUnitario"].Value = row["ValorUnitario"].ToString();
                            // total_percepcionesExcento takes ValorUnitario and is later compared
                            // with totales_percepciones.
                            total_percepcionesExcento = Convert.ToDouble(row["ValorUnitario"]);
                        }
                        if (nodoComprobante_Conceptos.Attributes["Importe"] != null)
                        {
                            nodoComprobante_Conceptos.Attributes["Importe"].Value = row["Importe"].ToString();
                            // total_percepcionesGravado takes the row's Importe for the third
                            // check after the save.
                            total_percepcionesGravado = Convert.ToDouble(row["Importe"]);
                        }
                        if (nodoComprobante_Conceptos.Attributes["ClaveProdServ"] != null)
                        {
                            nodoComprobante_Conceptos.Attributes["ClaveProdServ"].Value = row["ClaveProdServ"].ToString();
                        }
                        if (nodoComprobante_Conceptos.Attributes["ClaveUnidad"] != null)
                        {
                            nodoComprobante_Conceptos.Attributes["ClaveUnidad"].Value = row["ClaveUnidad"].ToString();
                        }
                        if (nodoComprobante_Conceptos.Attributes["Cantidad"] != null)
                        {
                            nodoComprobante_Conceptos.Attributes["Cantidad"].Value = row["Cantidad"].ToString();
                        }
                    }


                    foreach (XmlNode nodoNomina in Nomina)
                    {
                        // When TotalOtrosPagos holds the literal text "O", the attribute is
                        // written as "O" and total_otrosPagos stays 0. Any other value must
                        // convert to a double, or the run stops in the catch.
                        if (row["TotalOtrosPagos"].ToString().Equals("O") == false)
                        {
                            if (nodoNomina.Attributes["TotalOtrosPagos"] != null)
                            {
                                nodoNomina.Attributes["TotalOtrosPagos"].Value = row["TotalOtrosPagos"].ToString();
                                total_otrosPagos = Convert.ToDouble(row["TotalOtrosPagos"].ToString());
                            }
                        }
                        else
                        {
                            if (nodoNomina.Attributes["TotalOtrosPagos"] != null)
                            {
                                nodoNomina.Attributes["TotalOtrosPagos"].Value = "O";
                            }
                        }

                        if (nodoNomina.Attributes["TipoNomina"] != null)
                        {
                            nodoNomina.Attributes["TipoNomina"].Value = row["TipoNomina"].ToString();
                        }
                        if (nodoNomina.Attributes["TotalPercepciones"] != null)
                        {                            
                            nodoNomina.Attributes["TotalPercepciones"].Value = row["TotalPercepciones"].ToString();
                            // neto_pdf takes TotalPercepciones; together with total_otrosPagos it
                            // forms totales_percepciones, which three of the checks use.
                            neto_pdf = Convert.ToDouble(row["TotalPercepciones"].ToString());
                        }
                        if (nodoNomina.Attributes["TotalDeducciones"] != null)
                        {
                            nodoNomina.Attributes["TotalDeducciones"].Value = row["TotalDeducciones"].ToString();
                        }
                        if (nodoNomina.Attributes["FechaInicialPago"] != null)
                        {
                            // The three payment dates are written as yyyy-MM-dd and need non-null
                            // date values in the row.
                            nodoNomina.Attributes["FechaInicialPago"].Value = Convert.ToDateTime(row["FechaInicialPago"]).ToString("yyyy-MM-dd");
                        }
                        if (nodoNomina.Attributes["FechaFinalPago"] != null)
                        {
                            nodoNomina.Attributes["FechaFinalPago"].Value = Convert.ToDateTime(row["FechaFinalPago"]).ToString("yyyy-MM-dd");
                        }
                        if (nodoNomina.Attributes["FechaPago"] != null)
                        {
                            nodoNomina.Attributes["FechaPago"].Value = Convert.ToDateTime(row["FechaPago"]).ToString("yyyy-MM-dd");
                        }
                        if (nodoNomina.Attributes["NumDiasPagados"] != null)
                        {
                            nodoNomina.Attributes["NumDiasPagados"].Value = row["NumDiasPagados"].ToString();
                        }
                    }




                    foreach (XmlNode nodoPercepciones in Nomina_Percepciones)
                    {
                        if (nodoPercepciones.Attributes["TotalExento"] != null)
                        {
                            // Percepciones totals are copied as text from the row and are not
                            // checked against the detail elements appended later.
                            nodoPercepciones.Attributes["TotalExento"].Value = row["TotalExento"].ToString();
                        }
                        if (nodoPercepciones.Attributes["TotalGravado"] != null)
                        {
                            nodoPercepciones.Attributes["TotalGravado"].Value = row["TotalGravado"].ToString();
                        }
                        if (nodoPercepciones.Attributes["TotalSueldos"] != null)
                        {
                            nodoPercepciones.Attributes["TotalSueldos"].Value = row["TotalSueldos"].ToString();
                        }
                    }

                    //nomina_deducciones
                    foreach (XmlNode nodoDeducciones in Nomina_Deducciones)
                    {
                        if (nodoDeducciones.Attributes["TotalOtrasDeducciones"] != null)
                        {
                            // Written as text; TotalOtrasDeducciones also takes part in the
                            // SubTotal and Total formula above.
                            nodoDeducciones.Attributes["TotalOtrasDeducciones"].Value = row["TotalOtrasDeducciones"].ToString();
                        }
                        if (nodoDeducciones.Attributes["TotalImpuestosRetenidos"] != null)
                        {
                            nodoDeducciones.Attributes["TotalImpuestosRetenidos"].Value = row["TotalImpuestosRetenidos"].ToString();
                            // The amount and the flag are set only when the template's Deducciones
                            // node has this attribute; the flag is what the last check tests.
                            total_impuestosRetenidos = Convert.ToDouble(row["TotalImpuestosRetenidos"]);
                            tieneImpuestosRetenidos = true;
                        }
                    }

                    //nomina_otrospagos
                    foreach (XmlNode nodoOtrosPagos in Nomina_OtrosPagos)
                    {
                        if (nodoOtrosPagos.Attributes["TipoOtroPago"] != null)
                        {
                            // OtrosPagos fields come from the receipt row; Importe uses the same
                            // Importe column as the Comprobante totals.
                            nodoOtrosPagos.Attributes["TipoOtroPago"].Value = row["TipoOtroPago"].ToString();
                        }
                        if (nodoOtrosPagos.Attributes["Clave"] != null)
                        {
                            nodoOtrosPagos.Attributes["Clave"].Value = row["Clave"].ToString();
                        }
                        if (nodoOtrosPagos.Attributes["Concepto"] != null)
                        {
                            nodoOtrosPagos.Attributes["Concepto"].Value = row["Concepto"].ToString();
                        }
                        if (nodoOtrosPagos.Attributes["Importe"] != null)
                        {
                            nodoOtrosPagos.Attributes["Importe"].Value = row["Importe"].ToString();
                        }
                    }

                    foreach (XmlNode nodoIncapacidades in Nomina_Incapacidades)
                    {
                        if (nodoIncapacidades.Attributes["DiasIncapacidad"] != null)
                        {
                            // Only the first level of the template's Incapacidades node is filled;
                            // its days are copied as text.
                            nodoIncapacidades.Attributes["DiasIncapacidad"].Value = row["DiasIncapacidad"].ToString();
                        }
                    }



                    foreach (XmlNode nodoISR in Nomina_ISR)
                    {
                        if (nodoISR.Attributes["LimInf"] != null)
                        {
                            // A literal "O" in LimInf is written as the digit 0; any other text is
                            // copied unchanged.
                            if (row["LimInf"].ToString().Equals("O"))
                            {
                                nodoISR.Attributes["LimInf"].Value = "0";
                            }
                            else
                            {
                                nodoISR.Attributes["LimInf"].Value = row["LimInf"].ToString();
                            }
                        }
                    }

                    //nomina_percepciones_percepcion
                    if (dtRecibosXMLPercepciones != null && dtRecibosXMLPercepciones.Rows.Count > 0)
                    {
                        DataRow[] percepcionesEmpleado = null;
                        // The filter column depends on noEmpleado, NoReceptor with one
                        // StringResources format and NoEmpleado with another. The formatted text
                        // is used as a DataTable.Select expression.
                        if (!noEmpleado)
                        {
                            percepcionesEmpleado = dtRecibosXMLPercepciones.Select(string.Format(StringResources.Strings.Get(54426), row["NoReceptor"]));
                        }
                        else
                        {
                            percepcionesEmpleado = dtRecibosXMLPercepciones.Select(string.Format(StringResources.Strings.Get(54454), row["NoEmpleado"]));
                        }
                        // The first Percepciones node at that depth receives the new children. If
                        // the template has none, SelectSingleNode returns null and AppendChild
                        // throws, which ends the run through the catch.
                        XmlNode nodoPercepcionesXML = archivoXML_4_0.SelectSingleNode("/*/*/*/*[local-name()='Percepciones']");
                        XmlElement nodoPercepcion;
                        XmlElement nodoHorasExtra;
                        foreach (DataRow rowPercepcion in percepcionesEmpleado)
                        {
                            // Elements are created with the nomina12 prefix and namespace so they
                            // sit in the same namespace as the template's payroll nodes. Every
                            // attribute value passes through the same StringResources format.
                            nodoPercepcion = archivoXML_4_0.CreateElement("nomina12", "Percepcion", "http://www.sat.gob.mx/nomina12");
                            nodoPercepcion.SetAttribute("TipoPercepcion", string.Format(StringResources.Strings.Get(7428), rowPercepcion["TipoPercepcion"]));
                            nodoPercepcion.SetAttribute("ImporteGravado", string.Format(StringResources.Strings.Get(7428), rowPercepcion["ImporteGravado"]));
                            nodoPercepcion.SetAttribute("Concepto", string.Format(StringResources.Strings.Get(7428), rowPercepcion["Concepto"]));
                            nodoPercepcion.SetAttribute("Clave", string.Format(StringResources.Strings.Get(7428), rowPercepcion["Clave"]));
                            nodoPercepcion.SetAttribute("ImporteExento", string.Format(StringResources.Strings.Get(7428), rowPercepcion["ImporteExento"]));
                            nodoPercepcionesXML.AppendChild(nodoPercepcion);
                            // Only a percepcion whose Concepto equals that resource string gets
                            // HorasExtra children. All of the employee's horas extra rows go under
                            // it, so if several percepciones match, each gets the full set.
                            if (rowPercepcion["Concepto"].Equals(StringResources.Strings.Get(54656)))
                            {
                                DataRow[] horasExtraEmpleado = null;
                                if (!noEmpleado)
                                {
                                    horasExtraEmpleado = dtRecibosXMLHorasExtra.Select(string.Format(StringResources.Strings.Get(54426), row["NoReceptor"]));
                                }
                                else
                                {
                                    horasExtraEmpleado = dtRecibosXMLHorasExtra.Select(string.Format(StringResources.Strings.Get(54454), row["NoEmpleado"]));
                                }
                                foreach (DataRow rowHorasExtra in horasExtraEmpleado)
                                {
                                    nodoHorasExtra = archivoXML_4_0.CreateElement("nomina12", "HorasExtra", "http://www.sat.gob.mx/nomina12");
                                    nodoHorasExtra.SetAttribute("Dias", string.Format(StringResources.Strings.Get(7428), rowHorasExtra["Dias"]));
                                    nodoHorasExtra.SetAttribute("TipoHoras", string.Format(StringResources.Strings.Get(7428), rowHorasExtra["TipoHoras"]));
                                    nodoHorasExtra.SetAttribute("HorasExtra", string.Format(StringResources.Strings.Get(7428), rowHorasExtra["HorasExtra"]));
                                    nodoHorasExtra.SetAttribute("ImportePagado", string.Format(StringResources.Strings.Get(7428), rowHorasExtra["ImportePagado"]));
                                    nodoPercepcion.AppendChild(nodoHorasExtra);
                                }
                            }
                        }
                    }

                    //nomina_deducciones_deduccion
                    if (dtRecibosXMLDeducciones != null && dtRecibosXMLDeducciones.Rows.Count > 0)
                    {
                        DataRow[] deduccionesEmpleado = null;
                        if (!noEmpleado)
                        {
                            deduccionesEmpleado = dtRecibosXMLDeducciones.Select(string.Format(StringResources.Strings.Get(54426), row["NoReceptor"]));
                        }
                        else
                        {
                            deduccionesEmpleado = dtRecibosXMLDeducciones.Select(string.Format(StringResources.Strings.Get(54454), row["NoEmpleado"]));
                        }
                        // Deduction rows go under the first Deducciones node at the fourth level;
                        // a template without one makes AppendChild throw, ending the run.
                        XmlNode nodoDeduccionesXML = archivoXML_4_0.SelectSingleNode("/*/*/*/*[local-name()='Deducciones']");
                        // Reset before the deduction rows so an ISR type from the previous receipt
                        // is not passed on when this receipt has no such deduction.
                        tipoDeduccionISR = "";
                        XmlElement nodoDeduccion;
                        foreach (DataRow rowDeduccion in deduccionesEmpleado)
                        {
                            // The element name comes from StringResources instead of a literal,
                            // while the namespace and prefix match the percepcion elements.
                            nodoDeduccion = archivoXML_4_0.CreateElement("nomina12", StringResources.Strings.Get(54748), "http://www.sat.gob.mx/nomina12");
                            nodoDeduccion.SetAttribute("TipoDeduccion", string.Format(StringResources.Strings.Get(7428), rowDeduccion["TipoDeduccion"]));
                            nodoDeduccion.SetAttribute("Clave", string.Format(StringResources.Strings.Get(7428), rowDeduccion["Clave"]));
                            nodoDeduccion.SetAttribute("Concepto", string.Format(StringResources.Strings.Get(7428), rowDeduccion["Concepto"]));
                            nodoDeduccion.SetAttribute("Importe", string.Format(StringResources.Strings.Get(7428), rowDeduccion["Importe"]));
                            nodoDeduccionesXML.AppendChild(nodoDeduccion);
                            // For deductions of the ISR type, only positive amounts add to
                            // total_isr, but zero or negative amounts still set tieneISR. For
                            // example, lines of 1000, 200 and 0 give total_isr 1200 and tieneISR
                            // true.
                            if (rowDeduccion["TipoDeduccion"].Equals(StringResources.Strings.Get(54800)))
                            {
                                if (Convert.ToDouble(rowDeduccion["Importe"]) > 0)
                                {
                                    total_isr += Convert.ToDouble(rowDeduccion["Importe"]);
                                }
                                tieneISR = true;
                                tipoDeduccionISR = StringResources.Strings.Get(54800);
                            }
                        }
                    }

                    // Saved before QuitarAtributo because that call receives only the path, not
                    // the document, so it works from what is on disk.
                    archivoXML_4_0.Save(rutaArchivo);

                    // Receives the folio number, the Complemento node name and tipoDeduccionISR,
                    // which is empty when no ISR deduction was written for this receipt.
                    QuitarAtributo(rutaArchivo, noArchivo.ToString(), "Complemento", tipoDeduccionISR,false,false, false, false, false);

                    // Example: TotalPercepciones 9500 plus TotalOtrosPagos 500 gives 10000; with
                    // Importe 10000 the first check adds no error.
                    totales_percepciones = total_otrosPagos + neto_pdf;
                    // Each check compares values rounded to two decimals. A failing check adds a
                    // row of employee, message and the source "XML - SAT", and it neither stops
                    // the loop nor removes the saved file.
                    if (Math.Round(neto_XML, 2) != Math.Round(totales_percepciones, 2))
                    {
                        descripcionError = "ISR en Retenciones - isr Detalle != isr Nodo Total";
                        dtErrores.Rows.Add(noEmpleadoError, descripcionError, "XML - SAT");
                    }
                    // Compares the concept's ValorUnitario with totales_percepciones.
                    if (Math.Round(total_percepcionesExcento, 2) != Math.Round(totales_percepciones, 2))
                    {
                        descripcionError = "ISR en Deducciones - isr Detalle != isr Nodo Total";
                        dtErrores.Rows.Add(noEmpleadoError, descripcionError, "XML - SAT");
                    }
                    // Compares the concept's Importe with totales_percepciones; with the first
                    // check, Importe must equal both TotalPercepciones plus TotalOtrosPagos and
                    // ValorUnitario.
                    if (Math.Round(total_percepcionesGravado, 2) != Math.Round(totales_percepciones, 2))
                    {
                        descripcionError = "ISR en Recivos - isr RenNomina != isr CFDI";
                        dtErrores.Rows.Add(noEmpleadoError, descripcionError, "XML - SAT");
                    }
                    // Compares TotalImpuestosRetenidos from the Deducciones node with the summed
                    // positive ISR lines, e.g. 1200 against 1000 + 200 passes. With no ISR lines,
                    // both sides must be 0 to pass.
                    if (Math.Round(total_impuestosRetenidos, 2) != Math.Round(total_isr, 2))
                    {
                        descripcionError = "ISR en Cuotas - isr diponible != isr CFDI";
                        dtErrores.Rows.Add(noEmpleadoError, descripcionError, "XML - SAT");
                    }
                    // Flags a receipt whose Deducciones node carried TotalImpuestosRetenidos but
                    // that had no ISR-type deduction row; both operands are bool, so & gives the
                    // same result as &&.
                    if (tieneISR == false & tieneImpuestosRetenidos == true)
                    {
                        descripcionError = "ISR en Cuotas - isr no disponible != isr CFDI";
                        dtErrores.Rows.Add(noEmpleadoError, descripcionError, "XML - SAT");
                    }
                }
                // Errors are sent to the log in one batch after every receipt is written, and
                // INSERT_BitacoraErrores is not called when there are none.
                if (dtErrores != null)
                {
                    if (dtErrores.Rows.Count > 0)
                    {
                        erroresBitacora = true;
                        INSERT_BitacoraErrores(dtErrores);
                    }
                }                
            }
            catch (Exception ex)
            {
                // Any exception ends the run here. Files already written stay on disk, and error
                // rows gathered so far are not sent to the log.
                estatusError = true;
                mensajeError = ex.Message;
            }
            return estatusError;
        }

        #endregion

    }


}
