/*
 * Turns each row of the receipt table into a payroll CFDI XML file. Each file starts as a copy of
 * a template and has its attribute values and its per-employee perception and deduction lines
 * filled in. The method shares a lot of state with the rest of ClsMetodos: it reads dtRecibosXML,
 * dtRecibosXMLPercepciones and dtRecibosXMLDeducciones after the three SELECT_ lookups run,
 * rebuilds dtErrores, and reports through estatusError, mensajeError and erroresBitacora. Progress
 * goes to the label and progress bar through Invoke, so the work can run off the UI thread. Any
 * exception stops the remaining rows and the method returns true, while files already written stay
 * on disk.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Generar_XML_de_Nomina.Clases
{
    public partial class ClsMetodos
    {
        /// <summary>
        /// Returns estatusError, so true means the run failed and mensajeError holds the reason;
        /// false means every row was written. When noEmpleado is true, perception and deduction
        /// lines are matched to a receipt by Comentario3 instead of by NumEmpleado, and the same
        /// flag is passed on to SELECT_ReciboXML.
        /// </summary>
        public bool GENERATE_AsimiladosASalarios_XML_4_0(Label lblProceso, ProgressBar pbProcessBar, string version, string RFCEmpresa, string regimenFiscalEmpresa,
            string nombreLargoEmpresa, string referencia, string noCertificado, string serie, string archivoExcel, bool noEmpleado)
        {
            // Invoke runs the delegate on the thread that owns the label, because WinForms
            // controls may only be changed from their own thread.
            lblProceso.Invoke(new MethodInvoker(delegate
            {
                lblProceso.Text = "Generando XMLs";
            }));

            // Reset here so a failure left over from an earlier call is not reported again; only
            // the catch block sets it back to true.
            estatusError = false;

            XmlDocument doc = null;
            string NombreArchivo = "", rutaArchivo = "";
            int noArchivo = 0;
            // These totals are reassigned for each receipt, so after the loop they hold the values
            // of the last receipt written. decTGG is the exception: it only ever grows with +=, so
            // it sums across every receipt in the run.
            double decTMNG = 0;
            double decTGN = 0;
            double decTGXISN = 0;
            double decTGXISE = 0;
            double decTPGR = 0;
            double decTOIRSPT = 0;
            double decTGG = 0;
            double decTMNGS = 0;
            bool tagEncontradoPercepciones = false;
            bool tagEncontradoDeducciones = false;
            string strnombreReceptor = "";
            // The error table is recreated and given its columns by Tabla_dtErrores on every call,
            // so rows from an earlier run are never sent to the bitacora again.
            dtErrores = new DataTable();
            Tabla_dtErrores();

            try
            {
                // These lookups must come before anything below reads the receipt tables, which
                // drive both the loop and the line matching.
                SELECT_ReciboXML("Transfer DG_PRUEBAS", noEmpleado);
                SELECT_ReciboXMLPercepciones();
                SELECT_ReciboXMLDeducciones();
                // The configuration is read from FilesApp\Configuration.ini beside the executable;
                // the RfcRepoDG key under PARAMETROS supplies the root folder for all output.
                objini = new ClsAdministradorINI(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + @"\FilesApp\Configuration.ini");

                // Every receipt starts as a fresh copy of this template. Only attributes already
                // present in the template are filled in, so the template decides which attributes
                // each file ends up with.
                string sourceFile = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + @"\XML\Nomina 3.3.xml";
                string strRutaConsulta = objini.IniReadValue("PARAMETROS", "RfcRepoDG");

                lblProceso.Invoke(new MethodInvoker(delegate
                {
                    lblProceso.Text = "Generando XMLs";
                }));

                pbProcessBar.Invoke(new MethodInvoker(delegate ()
                {
                    pbProcessBar.Value = 0;
                    // Maximum equals the row count and each row adds one to Value, so the bar is
                    // full only after the last row. An exception leaves the bar partway.
                    pbProcessBar.Maximum = dtRecibosXML.Rows.Count;
                }));

                // Output goes to root\archivoExcel with XML, PDF and Logs subfolders.
                // CreateDirectory builds any missing parent folders, so a new archivoExcel name
                // needs no other setup.
                if (!System.IO.Directory.Exists(strRutaConsulta + "\\" + archivoExcel + "\\XML\\"))
                {
                    System.IO.Directory.CreateDirectory(strRutaConsulta + "\\" + archivoExcel + "\\XML\\");
                }

                if (!System.IO.Directory.Exists(strRutaConsulta + "\\" + archivoExcel + "\\PDF\\"))
                {
                    System.IO.Directory.CreateDirectory(strRutaConsulta + "\\" + archivoExcel + "\\PDF\\");
                }

                if (!System.IO.Directory.Exists(strRutaConsulta + "\\" + archivoExcel + "\\Logs\\"))
                {
                    System.IO.Directory.CreateDirectory(strRutaConsulta + "\\" + archivoExcel + "\\Logs\\");
                }

                // A non-blank reference gets a leading underscore so it reads as its own suffix in
                // the file name. For example "Q1" becomes "_Q1" and a name ends "..._Q1.xml"; a
                // blank reference adds nothing.
                if (referencia.Trim().Length > 0)
                {
                    referencia = "_" + referencia;
                }
                erroresBitacora = false;
                foreach (DataRow dR in dtRecibosXML.Rows)
                {
                    // This is a 1-based counter of rows handled so far; it later becomes the Folio
                    // attribute and is passed to QuitarAtributo.
                    noArchivo++;
                    pbProcessBar.Invoke((MethodInvoker)(() => pbProcessBar.Value++));
                    // The name is RNO, then the employee number, then day, month, year, hour,
                    // minute, second and millisecond without zero padding, then the reference. For
                    // employee 45 it looks like RNO45_d_m_yyyy_h_m_s_ms_Q1.xml. Each part reads
                    // DateTime.Now separately, so the parts can come from slightly different
                    // instants.
                    NombreArchivo = string.Format("RNO{0}_{1}_{2}_{3}_{4}_{5}_{6}_{7}{8}.xml", dR["NumEmpleado"].ToString(),
                    DateTime.Now.Day,
                    DateTime.Now.Month,
                    DateTime.Now.Year,
                    DateTime.Now.Hour,
                    DateTime.Now.Minute,
                    DateTime.Now.Second,
                    DateTime.Now.Millisecond,
                    referencia);

                    rutaArchivo = strRutaConsulta + "\\" + archivoExcel + "\\XML\\" + NombreArchivo;
                    // File.Copy without an overwrite flag throws if a file of that name already
                    // exists. That exception lands in the catch and ends the whole run.
                    System.IO.File.Copy(sourceFile, rutaArchivo);
                    doc = new XmlDocument();
                    doc.Load(@rutaArchivo);

                    // local-name() matches the root whatever its namespace. The name() tests
                    // compare the full prefixed names, so the template must use exactly the cfdi:
                    // and nomina12: prefixes or these lists come back empty and nothing under them
                    // is filled.
                    XmlNodeList Comprobante = doc.SelectNodes("/*[local-name()='Comprobante']");
                    XmlNodeList Emisor = doc.SelectNodes("/*[local-name()='Comprobante']/*[name()='cfdi:Emisor']");
                    XmlNodeList Receptor = doc.SelectNodes("/*[local-name()='Comprobante']/*[name()='cfdi:Receptor']");
                    XmlNodeList Conceptos = doc.SelectNodes("/*[local-name()='Comprobante']/*[name()='cfdi:Conceptos']/*[name()='cfdi:Concepto']");
                    XmlNodeList Otros = doc.SelectNodes("/*[local-name()='Comprobante']/*[name()='cfdi:Complemento']/*[name()='nomina12:Nomina']");
                    // This path and several attribute and column names below come from the string
                    // resources instead of literals. Each one is used the same way as the literal
                    // names around it.
                    XmlNodeList datosExpedicion = doc.SelectNodes(StringResources.Strings.Get(50758));
                    XmlNodeList emisorEntidadSNCF = doc.SelectNodes("/*[local-name()='Comprobante']/*[name()='cfdi:Complemento']/*[name()='nomina12:Nomina']/*[name()='nomina12:Emisor']/*[name()='nomina12:EntidadSNCF']");
                    XmlNodeList receptorNomina = doc.SelectNodes(StringResources.Strings.Get(51292));
                    XmlNodeList Percepciones = doc.SelectNodes("/*[local-name()='Comprobante']/*[name()='cfdi:Complemento']/*[name()='nomina12:Nomina']/*[name()='nomina12:Percepciones']");
                    XmlNodeList Deducciones = doc.SelectNodes("/*[local-name()='Comprobante']/*[name()='cfdi:Complemento']/*[name()='nomina12:Nomina']/*[name()='nomina12:Deducciones']");

                    foreach (XmlNode nodo in Comprobante)
                    {
                        // For example, Importe 10000 with TotalDeduccionGravado 1500 and
                        // TotalDeduccionExento 200 gives Descuento 10000 − 1700 = 8300.00, while
                        // SubTotal below becomes 1700.00 and Total becomes 10000.00.
                        if (nodo.Attributes["Descuento"] != null && nodo.Attributes["Descuento"].Value != null)
                        {
                            double dblResta = Convert.ToDouble(dR["Importe"]) - (Convert.ToDouble(dR["TotalDeduccionGravado"]) + Convert.ToDouble(dR["TotalDeduccionExento"]));
                            string strResta = String.Format("{0:0.00}", Math.Round(dblResta, 2));
                            nodo.Attributes["Descuento"].Value = strResta;
                            decTOIRSPT = Convert.ToDouble(strResta);
                        }

                        if (nodo.Attributes["SubTotal"] != null && nodo.Attributes["SubTotal"].Value != null)
                        {
                            double dblResta = Convert.ToDouble(dR["TotalDeduccionGravado"]) + Convert.ToDouble(dR["TotalDeduccionExento"]);
                            string strResta = String.Format("{0:0.00}", Math.Round(dblResta, 2));
                            nodo.Attributes["SubTotal"].Value = strResta;
                        }

                        if (nodo.Attributes["Total"] != null && nodo.Attributes["Total"].Value != null)
                        {
                            string strResta = String.Format("{0:0.00}", dR["Importe"]);

                            nodo.Attributes["Total"].Value = strResta;
                            decTMNG = Convert.ToDouble(strResta);
                        }
                        if (nodo.Attributes["NoCertificado"] != null && nodo.Attributes["NoCertificado"].Value != null)
                        {
                            nodo.Attributes["NoCertificado"].Value = noCertificado;
                        }
                        if (nodo.Attributes["Fecha"] != null && nodo.Attributes["Fecha"].Value != null)
                        {
                            // The stamp is local time to the second with no zone offset, taken
                            // when this receipt is processed, not when the run started.
                            nodo.Attributes["Fecha"].Value = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                        }
                        if (nodo.Attributes["Version"] != null && nodo.Attributes["Version"].Value != null)
                        {
                            nodo.Attributes["Version"].Value = version;
                        }
                        if (nodo.Attributes["Folio"] != null && nodo.Attributes["Folio"].Value != null)
                        {
                            // Folio follows the position of the row in this run, so the same
                            // employee gets a different folio if the row order changes.
                            nodo.Attributes["Folio"].Value = noArchivo.ToString();
                        }
                        if (nodo.Attributes["Serie"] != null && nodo.Attributes["Serie"].Value != null)
                        {
                            nodo.Attributes["Serie"].Value = serie;
                        }
                    }

                    foreach (XmlNode nodo in Emisor)
                    {
                        if (nodo.Attributes["RegimenFiscal"] != null && nodo.Attributes["RegimenFiscal"].Value != null)
                        {
                            nodo.Attributes["RegimenFiscal"].Value = regimenFiscalEmpresa;
                        }
                        if (nodo.Attributes["Nombre"] != null && nodo.Attributes["Nombre"].Value != null)
                        {
                            nodo.Attributes["Nombre"].Value = nombreLargoEmpresa;
                        }
                        if (nodo.Attributes["Rfc"] != null && nodo.Attributes["Rfc"].Value != null)
                        {
                            nodo.Attributes["Rfc"].Value = RFCEmpresa;
                        }
                        if (nodo.Attributes["LugarExpedicion"] != null && nodo.Attributes["LugarExpedicion"].Value != null)
                        {
                            // The same LugarExpedicion value from the row is also written to the
                            // datosExpedicion nodes further down.
                            nodo.Attributes["LugarExpedicion"].Value = dR["LugarExpedicion"].ToString();
                        }
                    }

                    foreach (XmlNode nodo in Receptor)
                    {
                        if (nodo.Attributes["Nombre"] != null && nodo.Attributes["Nombre"].Value != null)
                        {
                            nodo.Attributes["Nombre"].Value = dR["Nombre"].ToString();
                        }
                        if (nodo.Attributes["Rfc"] != null && nodo.Attributes["Rfc"].Value != null)
                        {
                            nodo.Attributes["Rfc"].Value = dR["RFC"].ToString();
                        }
                        if (nodo.Attributes["DomicilioFiscalReceptor"] != null && nodo.Attributes["DomicilioFiscalReceptor"].Value != null)
                        {
                            nodo.Attributes["DomicilioFiscalReceptor"].Value = dR["DomicilioFiscalReceptor"].ToString();
                        }
                        if (nodo.Attributes["UsoCFDI"] != null && nodo.Attributes["UsoCFDI"].Value != null)
                        {
                            nodo.Attributes["UsoCFDI"].Value = dR["UsoCFDI"].ToString();
                        }
                        // This attribute and the row column it reads share the same resource name.
                        if (nodo.Attributes[StringResources.Strings.Get(53318)] != null && nodo.Attributes[StringResources.Strings.Get(53318)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(53318)].Value = dR[StringResources.Strings.Get(53318)].ToString();
                        }
                    }

                    foreach (XmlNode nodo in Conceptos)
                    {
                        if (nodo.Attributes["SubTotal"] != null && nodo.Attributes["SubTotal"].Value != null)
                        {
                            double dblSubTotal = Convert.ToDouble(dR["TotalDeduccionGravado"]) + Convert.ToDouble(dR["TotalDeduccionExento"]);
                            string strSubTotal = String.Format("{0:0.00}", dblSubTotal);
                            nodo.Attributes["SubTotal"].Value = strSubTotal;
                        }
                        if (nodo.Attributes["Importe"] != null && nodo.Attributes["Importe"].Value != null)
                        {
                            string strImporte = String.Format("{0:0.00}", dR["Importe"]);
                            nodo.Attributes["Importe"].Value = strImporte;
                        }
                        if (nodo.Attributes["ClaveProdServ"] != null && nodo.Attributes["ClaveProdServ"].Value != null)
                        {
                            nodo.Attributes["ClaveProdServ"].Value = dR["ClaveProdServ"].ToString();
                            decTPGR = Convert.ToDouble(dR["ClaveProdServ"]);
                        }
                        if (nodo.Attributes["ClaveUnidad"] != null && nodo.Attributes["ClaveUnidad"].Value != null)
                        {
                            nodo.Attributes["ClaveUnidad"].Value = dR["ClaveUnidad"].ToString();
                        }
                        if (nodo.Attributes["Cantidad"] != null && nodo.Attributes["Cantidad"].Value != null)
                        {
                            nodo.Attributes["Cantidad"].Value = dR["Cantidad"].ToString();
                        }
                        if (nodo.Attributes["Unidad"] != null && nodo.Attributes["Unidad"].Value != null)
                        {
                            nodo.Attributes["Unidad"].Value = dR["Unidad"].ToString();
                        }
                    }

                    foreach (XmlNode nodo in Otros)
                    {
                        if (nodo.Attributes[StringResources.Strings.Get(9302)] != null && nodo.Attributes[StringResources.Strings.Get(9302)].Value != null)
                        {
                            string strPrimerImporte = String.Format("{0:0.00}", dR[StringResources.Strings.Get(9302)]);
                            nodo.Attributes[StringResources.Strings.Get(9302)].Value = strPrimerImporte;
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(9184)] != null && nodo.Attributes[StringResources.Strings.Get(9184)].Value != null)
                        {
                            string strSegundoImporte = String.Format("{0:0.00}", dR[StringResources.Strings.Get(9184)]);
                            nodo.Attributes[StringResources.Strings.Get(9184)].Value = strSegundoImporte;
                            decTGN = Convert.ToDouble(strSegundoImporte);
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(9082)] != null && nodo.Attributes[StringResources.Strings.Get(9082)].Value != null)
                        {
                            // The row value is written with a fixed suffix from the string
                            // resources appended to it.
                            nodo.Attributes[StringResources.Strings.Get(9082)].Value = dR[StringResources.Strings.Get(9082)].ToString() + StringResources.Strings.Get(56352);
                        }
                        if (nodo.Attributes["FechaFinal"] != null && nodo.Attributes["FechaFinal"].Value != null)
                        {
                            // Convert.ToDateTime throws on a value that cannot convert, such as
                            // DBNull, so any of these three dates being empty aborts the run. The
                            // output is always yyyy-MM-dd with no time part.
                            nodo.Attributes["FechaFinal"].Value = Convert.ToDateTime(dR["FechaFinal"]).ToString("yyyy-MM-dd");
                        }
                        if (nodo.Attributes["FechaInicial"] != null && nodo.Attributes["FechaInicial"].Value != null)
                        {
                            nodo.Attributes["FechaInicial"].Value = Convert.ToDateTime(dR["FechaInicial"]).ToString("yyyy-MM-dd");
                        }
                        if (nodo.Attributes["FechaPago"] != null && nodo.Attributes["FechaPago"].Value != null)
                        {
                            nodo.Attributes["FechaPago"].Value = Convert.ToDateTime(dR["FechaPago"]).ToString("yyyy-MM-dd");
                        }
                        if (nodo.Attributes["RiesgoPuesto"] != null && nodo.Attributes["RiesgoPuesto"].Value != null)
                        {
                            nodo.Attributes["RiesgoPuesto"].Value = dR["RiesgoPuesto"].ToString();
                        }
                    }

                    foreach (XmlNode nodo in datosExpedicion)
                    {
                        if (nodo.Attributes["LugarExpedicion"] != null && nodo.Attributes["LugarExpedicion"].Value != null)
                        {
                            nodo.Attributes["LugarExpedicion"].Value = dR["LugarExpedicion"].ToString();
                        }
                    }

                    foreach (XmlNode nodo in emisorEntidadSNCF)
                    {
                        if (nodo.Attributes["OrigenRecurso"] != null && nodo.Attributes["OrigenRecurso"].Value != null)
                        {
                            nodo.Attributes["OrigenRecurso"].Value = dR["OrigenRecurso"].ToString();
                        }
                    }

                    // Each attribute below is looked up through a resource name and mostly filled
                    // from the row column of that same name.
                    foreach (XmlNode nodo in receptorNomina)
                    {
                        if (nodo.Attributes[StringResources.Strings.Get(53662)] != null && nodo.Attributes[StringResources.Strings.Get(53662)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(53662)].Value = dR[StringResources.Strings.Get(53662)].ToString();
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(53776)] != null && nodo.Attributes[StringResources.Strings.Get(53776)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(53776)].Value = dR[StringResources.Strings.Get(53776)].ToString();
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(53884)] != null && nodo.Attributes[StringResources.Strings.Get(53884)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(53884)].Value = dR[StringResources.Strings.Get(53884)].ToString();
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(53910)] != null && nodo.Attributes[StringResources.Strings.Get(53910)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(53910)].Value = dR[StringResources.Strings.Get(53910)].ToString();
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(53962)] != null && nodo.Attributes[StringResources.Strings.Get(53962)].Value != null)
                        {
                            // ToUpper makes the comparison ignore case. Any value other than
                            // PATRONAL, including an empty cell, gets the second resource value.
                            if (dR[StringResources.Strings.Get(53962)].ToString().ToUpper().Equals("PATRONAL"))
                            {
                                nodo.Attributes[StringResources.Strings.Get(53962)].Value = StringResources.Strings.Get(56726);
                            }
                            else
                            {
                                nodo.Attributes[StringResources.Strings.Get(53962)].Value = StringResources.Strings.Get(53992);
                            }
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(54008)] != null && nodo.Attributes[StringResources.Strings.Get(54008)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(54008)].Value = dR[StringResources.Strings.Get(54008)].ToString();
                        }
                        if (nodo.Attributes["NumEmpleado"] != null && nodo.Attributes["NumEmpleado"].Value != null)
                        {
                            nodo.Attributes["NumEmpleado"].Value = dR["NumEmpleado"].ToString();
                            // Captured only when the template has a NumEmpleado attribute on this
                            // node; otherwise it keeps the previous receipt's value.
                            strnombreReceptor = dR["NumEmpleado"].ToString();
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(53688)] != null && nodo.Attributes[StringResources.Strings.Get(53688)].Value != null)
                        {
                            string strImporteReceptor = String.Format("{0:0.00}", dR[StringResources.Strings.Get(53688)]);
                            nodo.Attributes[StringResources.Strings.Get(53688)].Value = strImporteReceptor;
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(53812)] != null && nodo.Attributes[StringResources.Strings.Get(53812)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(53812)].Value = dR[StringResources.Strings.Get(53812)].ToString();
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(54036)] != null && nodo.Attributes[StringResources.Strings.Get(54036)].Value != null)
                        {
                            // Unlike its neighbours, this attribute is filled from a different
                            // column, one keyed by its own resource name.
                            nodo.Attributes[StringResources.Strings.Get(54036)].Value = dR[StringResources.Strings.Get(54060)].ToString();
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(54084)] != null && nodo.Attributes[StringResources.Strings.Get(54084)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(54084)].Value = Convert.ToDateTime(dR[StringResources.Strings.Get(54084)]).ToString("yyyy-MM-dd");
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(54130)] != null && nodo.Attributes[StringResources.Strings.Get(54130)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(54130)].Value = dR[StringResources.Strings.Get(54130)].ToString();
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(53840)] != null && nodo.Attributes[StringResources.Strings.Get(53840)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(53840)].Value = dR[StringResources.Strings.Get(53840)].ToString();
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(53856)] != null && nodo.Attributes[StringResources.Strings.Get(53856)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(53856)].Value = dR[StringResources.Strings.Get(53856)].ToString();
                        }
                    }

                    foreach (XmlNode nodo in Percepciones)
                    {
                        if (nodo.Attributes["TotalGravado"] != null && nodo.Attributes["TotalGravado"].Value != null)
                        {
                            string strTotalPercepcionGravado = String.Format("{0:0.00}", dR["TotalGravado"]);
                            nodo.Attributes["TotalGravado"].Value = strTotalPercepcionGravado;
                        }
                        if (nodo.Attributes["TotalExento"] != null && nodo.Attributes["TotalExento"].Value != null)
                        {
                            string strTotalPercepcionExento = String.Format("{0:0.00}", dR["TotalExento"]);
                            nodo.Attributes["TotalExento"].Value = strTotalPercepcionExento;
                        }
                        if (nodo.Attributes["TotalSueldos"] != null && nodo.Attributes["TotalSueldos"].Value != null)
                        {
                            string strTotalSueldos = String.Format("{0:0.00}", dR["TotalSueldos"]);
                            nodo.Attributes["TotalSueldos"].Value = strTotalSueldos;
                        }
                    }

                    foreach (XmlNode nodo in Deducciones)
                    {
                        if (nodo.Attributes["TotalDeduccionGravado"] != null && nodo.Attributes["TotalDeduccionGravado"].Value != null)
                        {
                            string strTotalDeduccionGravado = "0.00";
                            // The test compares the cell's text form. A cell showing "0.00" writes
                            // "0.00" directly; a zero that prints as "0" is formatted to "0.00"
                            // anyway, so both paths give the same attribute text.
                            if (!dR["TotalDeduccionGravado"].ToString().Equals("0.00"))
                            {
                                strTotalDeduccionGravado = String.Format("{0:0.00}", dR["TotalDeduccionGravado"]);
                                nodo.Attributes["TotalDeduccionGravado"].Value = strTotalDeduccionGravado;
                            }
                            else
                            {
                                nodo.Attributes["TotalDeduccionGravado"].Value = "0.00";
                            }
                            // This still reads the local string, not the attribute, so it parses
                            // either "0.00" or the formatted total.
                            decTMNGS = Convert.ToDouble(strTotalDeduccionGravado);
                            tagEncontradoDeducciones = true;
                        }
                        if (nodo.Attributes["TotalDeduccionExento"] != null && nodo.Attributes["TotalDeduccionExento"].Value != null)
                        {
                            string strTotalDeduccionExento = String.Format("{0:0.00}", dR["TotalDeduccionExento"]);
                            nodo.Attributes["TotalDeduccionExento"].Value = strTotalDeduccionExento;
                        }
                    }

                    ///SE AGREGAN LAS PERCEPCIONES
                    if (dtRecibosXMLPercepciones != null && dtRecibosXMLPercepciones.Rows.Count > 0)
                    {
                        DataRow[] Lineas = null;
                        // DataTable.Select takes a filter expression, so single quotes in the key
                        // are doubled to keep the literal intact. For example AB'C becomes
                        // 'AB''C'. The key column switches with noEmpleado.
                        if(!noEmpleado)
                            Lineas = dtRecibosXMLPercepciones.Select(string.Format("idEmpleadoXML='{0}'", dR["NumEmpleado"].ToString().Replace("'", "''")));
                        else
                            Lineas = dtRecibosXMLPercepciones.Select(string.Format("Comentario3='{0}'", dR["Comentario3"].ToString().Replace("'", "''")));

                        // The template must contain this node whenever the employee has perception
                        // lines. A null here would throw at AppendChild and end the run.
                        XmlNode tagPercepciones = doc.SelectSingleNode("/*[local-name()='Comprobante']/*[name()='cfdi:Complemento']/*[name()='nomina12:Nomina']/*[name()='nomina12:Percepciones']");

                        // New elements are appended after any children the template already holds
                        // under Percepciones, in the order Select returned the rows.
                        foreach (DataRow Linea in Lineas)
                        {
                            // CreateElement with prefix and namespace URI makes the element
                            // serialize as nomina12:Percepcion in the SAT nomina12 namespace.
                            XmlElement tagPercepcion = doc.CreateElement("nomina12", "Percepcion", "http://www.sat.gob.mx/nomina12");
                            tagPercepcion.SetAttribute("TipoPercepcion", string.Format("{0}", Linea["TipoPercepcion"]));
                            tagPercepcion.SetAttribute("Clave", string.Format("{0}", Linea["Clave"]));
                            tagPercepcion.SetAttribute("Concepto", string.Format("{0}", Linea["Concepto"]));
                            if (!Linea["ImporteGravado"].ToString().Equals("0.00"))
                            {
                                var importeGravado = string.Format("{0:0.00}", Linea["ImporteGravado"]);
                                tagPercepcion.SetAttribute("ImporteGravado", importeGravado);
                            }
                            else
                            {
                                tagPercepcion.SetAttribute("ImporteGravado", "0.00");
                            }
                            // The amount is read from the column ImporteExcento but written to the
                            // attribute ImporteExento.
                            if (!Linea["ImporteExcento"].ToString().Equals("0.00"))
                            {
                                var importeExcento = string.Format("{0:0.00}", Linea["ImporteExcento"]);
                                tagPercepcion.SetAttribute("ImporteExento", importeExcento);
                            }
                            else
                            {
                                tagPercepcion.SetAttribute("ImporteExento", "0.00");
                            }
                            tagPercepciones.AppendChild(tagPercepcion);
                        }
                    }

                    ///SE AGREGAN LAS DEDUCCIONES
                    if (dtRecibosXMLDeducciones != null && dtRecibosXMLDeducciones.Rows.Count > 0)
                    {
                        DataRow[] Lineas = null;
                        if (!noEmpleado)
                            Lineas = dtRecibosXMLDeducciones.Select(string.Format("idEmpleadoXML='{0}'", dR["NumEmpleado"].ToString().Replace("'", "''")));
                        else
                            Lineas = dtRecibosXMLDeducciones.Select(string.Format("Comentario3='{0}'", dR["Comentario3"].ToString().Replace("'", "''")));

                        // As with perceptions, this node must exist in the template when deduction
                        // lines are present.
                        XmlNode tagDeducciones = doc.SelectSingleNode("/*[local-name()='Comprobante']/*[name()='cfdi:Complemento']/*[name()='nomina12:Nomina']/*[name()='nomina12:Deducciones']");

                        foreach (DataRow Linea in Lineas)
                        {
                            // This starts at "0.00" for every line, so a zero-amount line adds 0
                            // if it reaches the sum below.
                            string importeFormateado = "0.00";

                            XmlElement tagDeduccion = doc.CreateElement("nomina12", "Deduccion", "http://www.sat.gob.mx/nomina12");
                            
                            tagDeduccion.SetAttribute("TipoDeduccion", string.Format("{0}", Linea["TipoDeduccion"]));
                            tagDeduccion.SetAttribute("Clave", string.Format("{0}", Linea["Clave"]));
                            tagDeduccion.SetAttribute("Concepto", string.Format("{0}", Linea["Concepto"]));
                            if (!Linea["Importe"].ToString().Equals("0.00"))
                            {
                                importeFormateado = string.Format("{0:0.00}", Linea["Importe"]);
                                tagDeduccion.SetAttribute("Importe", importeFormateado);
                            }
                            else
                            {
                                tagDeduccion.SetAttribute("Importe", "0.00");
                            }
                            tagDeducciones.AppendChild(tagDeduccion);
                            if (Linea["TipoDeduccion"].ToString().Equals("002"))
                            {
                                if (Convert.ToDouble(Linea["Importe"]) > 0)
                                {
                                    // The formatted two-decimal string is added, not the raw cell,
                                    // so for example 123.456 contributes 123.46.
                                    decTGG += Convert.ToDouble(importeFormateado);
                                }
                                tagEncontradoPercepciones = true;
                            }
                        }
                    }

                    // The document is saved before QuitarAtributo, which is handed the file path
                    // and therefore works on the file as written here.
                    doc.Save(rutaArchivo);
                    QuitarAtributo(rutaArchivo, noArchivo.ToString(), "Percepcion", "", true, true, false, false, false);
                    decTGXISE = decTGXISN + decTGN;
                }
                // The bitacora is written only once all rows have succeeded, because an exception
                // skips straight to the catch. erroresBitacora tells the caller whether error rows
                // were logged.
                if (dtErrores != null && dtErrores.Rows.Count > 0)
                {
                    erroresBitacora = true;
                    INSERT_BitacoraErrores(dtErrores);
                }
            }
            catch (Exception ex)
            {
                // Only the message is kept; the exception itself and the row being processed are
                // not recorded here.
                estatusError = true;
                mensajeError = ex.Message;
            }
            return estatusError;
        }
    }
}
