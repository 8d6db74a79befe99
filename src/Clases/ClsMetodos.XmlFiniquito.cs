/*
 * Builds one XML file per row of the receipt table. For each row it copies a template document,
 * fills the template's attributes from that row, appends detail elements made from matching detail
 * rows, and then hands the saved file to QuitarAtributo. GENERATE_Finiquito_XML_4_0 runs the three
 * SELECT_ calls first, reads the output root from an INI file and makes sure the target folders
 * exist. It then loops over dtRecibosXML, pulling each receipt's perception and deduction rows out
 * of the two detail tables with a filter expression. Status text and progress go through Invoke.
 * All results and errors pass through class-level state that other parts of ClsMetodos share:
 * estatusError, mensajeError, dtErrores, erroresBitacora, objini and the three receipt tables.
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
        /// Returns false when every row was processed and true when an exception stopped the run,
        /// with the exception's message left in mensajeError. Files written for earlier rows stay
        /// on disk after a failure. noEmpleado is passed to SELECT_ReciboXML and also chooses which
        /// key column links a receipt to its detail rows. version, serie and noCertificado are
        /// copied as given into the matching root attributes when the template carries them.
        /// </summary>
        public bool GENERATE_Finiquito_XML_4_0(Label lblProceso, ProgressBar pbProcessBar, string version, string RFCEmpresa, string regimenFiscalEmpresa, string nombreLargoEmpresa, string referencia, string noCertificado, string serie, string archivoExcel, bool noEmpleado)
        {
            // Control.Invoke runs the delegate on the thread that owns the label and waits for it
            // to finish, which is what lets this method update the form while running on a worker
            // thread.
            lblProceso.Invoke(new MethodInvoker(delegate () {
                lblProceso.Text = "Generando Archivos XML.";
            }));
            
            // The shared flag starts false on every call, and only the catch block sets it to
            // true, so the return value reflects this run alone.
            estatusError = false;
            XmlDocument newXmlDoc;

            string carpetaArchivos = "", rutaArchivoFinal = "";
            int noArchivo = 0;
            string nombreArchivo = "", tipoDeduccion = "";

            double subTotal, descuento, total, totalImpuestos = 0, totalTrasladados = 0, totalRetenidos = 0, totalDeducciones = 0, totalSeparacion = 0;
            bool estatusImpuesto = false, estatusTrasladoIVA = false, estatusTrasladoIEPS = false, insertaPercepciones = false;

            string respuestaBD = "";

            // Starts from a new table instead of keeping rows from an earlier call, and
            // Tabla_dtErrores is then applied to that new table. The check after the loop
            // therefore looks only at this run's table.
            dtErrores = new DataTable();

            Tabla_dtErrores();

            try
            {
                // These three calls come before anything reads dtRecibosXML or its two detail
                // tables. The progress maximum, the main loop and both detail filters all depend
                // on what those tables hold afterwards.
                SELECT_ReciboXML(StringResources.Strings.Get(5900), noEmpleado);
                SELECT_ReciboXMLPercepciones();
                SELECT_ReciboXMLDeducciones();
                // The INI file is located next to the executable. carpetaArchivos, read from it
                // below, is the root of every folder and file path the method builds.
                objini = new ClsAdministradorINI(Path.GetDirectoryName(Application.ExecutablePath) + StringResources.Strings.Get(49910));

                // The template also sits beside the executable. It is copied to a new file for
                // each receipt and is never edited in place.
                var templateCFDI = Path.GetDirectoryName(Application.ExecutablePath) + StringResources.Strings.Get(56274);
                
                carpetaArchivos = objini.IniReadValue(StringResources.Strings.Get(50000), StringResources.Strings.Get(50014));

                lblProceso.Invoke(new MethodInvoker(delegate () {
                    lblProceso.Text = "Validando rutas de acceso.";
                }));

                // The maximum equals the row count and the value is set to the 1-based noArchivo,
                // so the bar reaches its maximum on the last row. With zero rows the maximum is 0
                // and the loop body never runs.
                pbProcessBar.Invoke(new MethodInvoker(delegate () {
                    pbProcessBar.Maximum = dtRecibosXML.Rows.Count;
                    pbProcessBar.Minimum = 0;
                    pbProcessBar.Value = 0;
                }));

                // Three subfolders under carpetaArchivos and archivoExcel are created only when
                // missing. Directory.CreateDirectory also creates any missing parent folders, so a
                // new archivoExcel folder needs no separate step.
                if (!System.IO.Directory.Exists(carpetaArchivos + StringResources.Strings.Get(15066) + archivoExcel + StringResources.Strings.Get(50050)))
                {
                    System.IO.Directory.CreateDirectory(carpetaArchivos + StringResources.Strings.Get(15066) + archivoExcel + StringResources.Strings.Get(50050));
                }

                if (!System.IO.Directory.Exists(carpetaArchivos + StringResources.Strings.Get(15066) + archivoExcel + StringResources.Strings.Get(50076)))
                {
                    System.IO.Directory.CreateDirectory(carpetaArchivos + StringResources.Strings.Get(15066) + archivoExcel + StringResources.Strings.Get(50076));
                }

                if (!System.IO.Directory.Exists(carpetaArchivos + StringResources.Strings.Get(15066) + archivoExcel + StringResources.Strings.Get(50098)))
                {
                    System.IO.Directory.CreateDirectory(carpetaArchivos + StringResources.Strings.Get(15066) + archivoExcel + StringResources.Strings.Get(50098));
                }

                // The prefix is added only when the reference has non-blank text, and it goes in
                // front of the untrimmed value. A blank reference stays as it is and still goes
                // into the file name. A null reference would throw at Trim and end in the catch
                // block.
                if (referencia.Trim().Length > 0)
                {
                    referencia = StringResources.Strings.Get(2524) + referencia;
                }


                // Cleared before the loop; it becomes true only after the loop, when dtErrores
                // holds rows.
                erroresBitacora = false;

                foreach (DataRow ItemXML in dtRecibosXML.Rows)
                {
                    // Both flags are reset for each receipt because they are set inside the
                    // perception loop below and are passed to QuitarAtributo for this receipt's
                    // file only.
                    estatusTrasladoIEPS = false;
                    insertaPercepciones = false;

                    // noArchivo counts receipts from 1 within this call. It drives the progress
                    // bar, is written into the root attribute keyed by resource 53112, and is
                    // passed to QuitarAtributo.
                    noArchivo++;

                    pbProcessBar.Invoke(new MethodInvoker(delegate () {
                        pbProcessBar.Value = noArchivo;
                    }));

                    // The name is built with the format at resource 50118 from the row's column
                    // 50198 value, the parts of the current date and time, and the prefixed
                    // reference.
                    nombreArchivo = string.Format(StringResources.Strings.Get(50118), ItemXML[StringResources.Strings.Get(50198)].ToString(), DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second, DateTime.Now.Millisecond, referencia); 

                    // The file goes under the same carpetaArchivos and archivoExcel root as the
                    // folders checked above, followed by the path part at resource 50210 and the
                    // generated name.
                    rutaArchivoFinal = carpetaArchivos + StringResources.Strings.Get(15066) + archivoExcel + StringResources.Strings.Get(50210) + nombreArchivo;

                    // File.Copy without the overwrite argument throws when the destination already
                    // exists, and that exception would end the whole run through the catch block.
                    System.IO.File.Copy(templateCFDI, rutaArchivoFinal);

                    newXmlDoc = new XmlDocument();
                    newXmlDoc.Load(rutaArchivoFinal); 

                    // Each list holds the template nodes matched by one XPath from the resource
                    // table, selected without a namespace manager. When the template has no match,
                    // the list is empty and its loop below changes nothing.
                    XmlNodeList NodeCfdi = newXmlDoc.SelectNodes(StringResources.Strings.Get(50234));
                    XmlNodeList NodeEmisor = newXmlDoc.SelectNodes(StringResources.Strings.Get(50298));
                    XmlNodeList NodeReceptor = newXmlDoc.SelectNodes(StringResources.Strings.Get(14950));
                    XmlNodeList NodeConceptos = newXmlDoc.SelectNodes(StringResources.Strings.Get(50410));
                    XmlNodeList NodeComplemento = newXmlDoc.SelectNodes(StringResources.Strings.Get(50580));

                    XmlNodeList NodeListComplementoEmisor = newXmlDoc.SelectNodes(StringResources.Strings.Get(50758));
                    XmlNodeList NodeListComplementoReceptor = newXmlDoc.SelectNodes(StringResources.Strings.Get(50992));
                    XmlNodeList NodeListComplementoPercepciones = newXmlDoc.SelectNodes(StringResources.Strings.Get(51292));
                    XmlNodeList NodeListComplementoPercepcion = newXmlDoc.SelectNodes(StringResources.Strings.Get(51530));
                    XmlNodeList NodeListComplementoSeparacionIndemnizacion = newXmlDoc.SelectNodes(StringResources.Strings.Get(51776));
                    XmlNodeList NodeListComplementoOtrosPagos = newXmlDoc.SelectNodes(StringResources.Strings.Get(52262));

                    XmlNodeList NodeListComplementoDeducciones = newXmlDoc.SelectNodes(StringResources.Strings.Get(52564));
                    
                    // Every template loop follows the same rule: an attribute is overwritten only
                    // when the template node already has it. The template therefore decides which
                    // attributes appear, and these loops never add new ones.
                    foreach (XmlNode nodo in NodeCfdi)
                    {
                        if (nodo.Attributes[StringResources.Strings.Get(52942)] != null && nodo.Attributes[StringResources.Strings.Get(52942)].Value != null)
                        {
                            // The first amount column minus the sum of columns 52974 and 53024,
                            // rounded to two decimals and then formatted with the amount format at
                            // resource 56332. For example, 10000 - (3000 + 500) gives 6500, and
                            // the next attribute receives the sum itself, 3500.
                            double totalSImp = (Convert.ToDouble(ItemXML[StringResources.Strings.Get(52956)]) - (Convert.ToDouble(ItemXML[StringResources.Strings.Get(52974)]) + Convert.ToDouble(ItemXML[StringResources.Strings.Get(53024)])));
                            var totalsImp = String.Format(StringResources.Strings.Get(56332), Math.Round(totalSImp, 2));
                            nodo.Attributes[StringResources.Strings.Get(52942)].Value = totalsImp;
                            subTotal = Convert.ToDouble(totalsImp);
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(53070)] != null && nodo.Attributes[StringResources.Strings.Get(53070)].Value != null)
                        {
                            double totalDescuento = (Convert.ToDouble(ItemXML[StringResources.Strings.Get(52974)]) + Convert.ToDouble(ItemXML[StringResources.Strings.Get(53024)]));
                            var totalsDescuento = String.Format(StringResources.Strings.Get(56332), Math.Round(totalDescuento, 2));
                            nodo.Attributes[StringResources.Strings.Get(53070)].Value = totalsDescuento;
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(53092)] != null && nodo.Attributes[StringResources.Strings.Get(53092)].Value != null)
                        {
                            // This attribute gets the row's first amount column formatted
                            // directly, without the subtraction or rounding applied above.
                            var totals = String.Format(StringResources.Strings.Get(56332), ItemXML[StringResources.Strings.Get(52956)]);
                            nodo.Attributes[StringResources.Strings.Get(53092)].Value = totals;
                            total = Convert.ToDouble(totals);   
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(53152)] != null && nodo.Attributes[StringResources.Strings.Get(53152)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(53152)].Value = noCertificado;
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(4768)] != null && nodo.Attributes[StringResources.Strings.Get(4768)].Value != null)
                        {
                            // Stamped with the local time at the moment this receipt is built,
                            // using the format at resource 53182.
                            nodo.Attributes[StringResources.Strings.Get(4768)].Value = DateTime.Now.ToString(StringResources.Strings.Get(53182));
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(8664)] != null && nodo.Attributes[StringResources.Strings.Get(8664)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(8664)].Value = version;
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(53112)] != null && nodo.Attributes[StringResources.Strings.Get(53112)].Value != null)
                        {
                            // The receipt counter goes here, so the value restarts at 1 on every
                            // call.
                            nodo.Attributes[StringResources.Strings.Get(53112)].Value = noArchivo.ToString();
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(8560)] != null && nodo.Attributes[StringResources.Strings.Get(8560)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(8560)].Value = serie;
                        }
                    }

                    foreach (XmlNode nodo in NodeEmisor)
                    {
                        if (nodo.Attributes[StringResources.Strings.Get(53224)] != null && nodo.Attributes[StringResources.Strings.Get(53224)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(53224)].Value = regimenFiscalEmpresa;
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(2560)] != null && nodo.Attributes[StringResources.Strings.Get(2560)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(2560)].Value = nombreLargoEmpresa;
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(15072)] != null && nodo.Attributes[StringResources.Strings.Get(15072)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(15072)].Value = RFCEmpresa;
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(53550)] != null && nodo.Attributes[StringResources.Strings.Get(53550)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(53550)].Value = ItemXML[StringResources.Strings.Get(53550)].ToString();
                        }
                    }

                    foreach (XmlNode nodo in NodeReceptor)
                    {
                        if (nodo.Attributes[StringResources.Strings.Get(2560)] != null && nodo.Attributes[StringResources.Strings.Get(2560)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(2560)].Value = ItemXML[StringResources.Strings.Get(2560)].ToString();
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(15072)] != null && nodo.Attributes[StringResources.Strings.Get(15072)].Value != null)
                        {
                            // The attribute keyed by resource 15072 is filled from the row's
                            // column 2594, not from a column with the same key as the attribute.
                            nodo.Attributes[StringResources.Strings.Get(15072)].Value = ItemXML[StringResources.Strings.Get(2594)].ToString();
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(53254)] != null && nodo.Attributes[StringResources.Strings.Get(53254)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(53254)].Value = ItemXML[StringResources.Strings.Get(53254)].ToString();
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(53272)] != null && nodo.Attributes[StringResources.Strings.Get(53272)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(53272)].Value = ItemXML[StringResources.Strings.Get(53272)].ToString();
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(53318)] != null && nodo.Attributes[StringResources.Strings.Get(53318)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(53318)].Value = ItemXML[StringResources.Strings.Get(53318)].ToString();
                        }
                    }

                    foreach (XmlNode nodo in NodeConceptos)
                    {
                        if (nodo.Attributes[StringResources.Strings.Get(53070)] != null && nodo.Attributes[StringResources.Strings.Get(53070)].Value != null)
                        {
                            // The same sum as the root's second amount, but formatted without
                            // Math.Round. For example, 3000 + 500 gives 3500 in the amount format.
                            double totalSImp = (Convert.ToDouble(ItemXML[StringResources.Strings.Get(52974)]) + Convert.ToDouble(ItemXML[StringResources.Strings.Get(53024)]));
                            string ValorUnitario = String.Format(StringResources.Strings.Get(56332), totalSImp);
                            nodo.Attributes[StringResources.Strings.Get(53070)].Value = ValorUnitario;
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(52956)] != null && nodo.Attributes[StringResources.Strings.Get(52956)].Value != null)
                        {
                            var Importe = String.Format(StringResources.Strings.Get(56332), ItemXML[StringResources.Strings.Get(52956)]);
                            nodo.Attributes[StringResources.Strings.Get(52956)].Value = Importe;
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(53390)] != null && nodo.Attributes[StringResources.Strings.Get(53390)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(53390)].Value = ItemXML[StringResources.Strings.Get(53390)].ToString();
                            descuento = Convert.ToDouble(ItemXML[StringResources.Strings.Get(53390)]);
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(53420)] != null && nodo.Attributes[StringResources.Strings.Get(53420)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(53420)].Value = ItemXML[StringResources.Strings.Get(53420)].ToString();
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(53446)] != null && nodo.Attributes[StringResources.Strings.Get(53446)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(53446)].Value = ItemXML[StringResources.Strings.Get(53446)].ToString();
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(53472)] != null && nodo.Attributes[StringResources.Strings.Get(53472)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(53472)].Value = ItemXML[StringResources.Strings.Get(53472)].ToString();
                        }
                    }

                    // The complement node's amounts use the amount format, and its three dates are
                    // parsed from the row and re-emitted in the format at resource 53492.
                    foreach (XmlNode nodo in NodeComplemento)
                    {
                        if (nodo.Attributes[StringResources.Strings.Get(9414)] != null && nodo.Attributes[StringResources.Strings.Get(9414)].Value != null)
                        {
                            // When the column's text equals the resource 1804 value, the attribute
                            // keeps the template's own value; unlike the later checks, there is no
                            // fallback here.
                            if (!ItemXML[StringResources.Strings.Get(9414)].ToString().Equals(StringResources.Strings.Get(1804)))
                            {
                                string v = String.Format(StringResources.Strings.Get(56332), ItemXML[StringResources.Strings.Get(9414)]);
                                nodo.Attributes[StringResources.Strings.Get(9414)].Value = v;
                            }
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(9302)] != null && nodo.Attributes[StringResources.Strings.Get(9302)].Value != null)
                        {
                            string v = String.Format(StringResources.Strings.Get(56332), ItemXML[StringResources.Strings.Get(9302)]);
                            nodo.Attributes[StringResources.Strings.Get(9302)].Value = v;
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(9184)] != null && nodo.Attributes[StringResources.Strings.Get(9184)].Value != null)
                        {
                            var v = String.Format(StringResources.Strings.Get(56332), ItemXML[StringResources.Strings.Get(9184)]);
                            nodo.Attributes[StringResources.Strings.Get(9184)].Value = v;
                            totalTrasladados = Convert.ToDouble(v);
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(9082)] != null && nodo.Attributes[StringResources.Strings.Get(9082)].Value != null)
                        {
                            // The row's text is written with the suffix at resource 56352
                            // appended.
                            nodo.Attributes[StringResources.Strings.Get(9082)].Value = ItemXML[StringResources.Strings.Get(9082)].ToString() + StringResources.Strings.Get(56352);
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(8978)] != null && nodo.Attributes[StringResources.Strings.Get(8978)].Value != null)
                        {
                            // Convert.ToDateTime throws on DBNull or on text it cannot parse,
                            // which ends the whole run through the catch block.
                            nodo.Attributes[StringResources.Strings.Get(8978)].Value = Convert.ToDateTime(ItemXML[StringResources.Strings.Get(8978)]).ToString(StringResources.Strings.Get(53492));
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(8866)] != null && nodo.Attributes[StringResources.Strings.Get(8866)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(8866)].Value = Convert.ToDateTime(ItemXML[StringResources.Strings.Get(8866)]).ToString(StringResources.Strings.Get(53492));
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(8796)] != null && nodo.Attributes[StringResources.Strings.Get(8796)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(8796)].Value = Convert.ToDateTime(ItemXML[StringResources.Strings.Get(8796)]).ToString(StringResources.Strings.Get(53492));
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(8720)] != null && nodo.Attributes[StringResources.Strings.Get(8720)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(8720)].Value = ItemXML[StringResources.Strings.Get(8720)].ToString();
                        }
                    }
                    foreach (XmlNode nodo in NodeListComplementoEmisor)
                    {
                        if (nodo.Attributes[StringResources.Strings.Get(53516)] != null && nodo.Attributes[StringResources.Strings.Get(53516)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(53516)].Value = ItemXML[StringResources.Strings.Get(53516)].ToString();
                        }
                    }

                    foreach (XmlNode nodo in NodeListComplementoReceptor)
                    {
                        if (nodo.Attributes[StringResources.Strings.Get(53586)] != null && nodo.Attributes[StringResources.Strings.Get(53586)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(53586)].Value = ItemXML[StringResources.Strings.Get(53586)].ToString();
                        }
                    }

                    foreach (XmlNode nodo in NodeListComplementoPercepciones)
                    {
                        if (nodo.Attributes[StringResources.Strings.Get(53662)] != null && nodo.Attributes[StringResources.Strings.Get(53662)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(53662)].Value = ItemXML[StringResources.Strings.Get(53662)].ToString();
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(53776)] != null && nodo.Attributes[StringResources.Strings.Get(53776)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(53776)].Value = ItemXML[StringResources.Strings.Get(53776)].ToString();
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(53884)] != null && nodo.Attributes[StringResources.Strings.Get(53884)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(53884)].Value = ItemXML[StringResources.Strings.Get(53884)].ToString();
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(53910)] != null && nodo.Attributes[StringResources.Strings.Get(53910)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(53910)].Value = ItemXML[StringResources.Strings.Get(53910)].ToString();
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(53962)] != null && nodo.Attributes[StringResources.Strings.Get(53962)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(53962)].Value = ItemXML[StringResources.Strings.Get(53962)].ToString();
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(54008)] != null && nodo.Attributes[StringResources.Strings.Get(54008)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(54008)].Value = ItemXML[StringResources.Strings.Get(54008)].ToString();
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(50198)] != null && nodo.Attributes[StringResources.Strings.Get(50198)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(50198)].Value = ItemXML[StringResources.Strings.Get(50198)].ToString();
                            respuestaBD = ItemXML[StringResources.Strings.Get(50198)].ToString();
                        }

                        if (nodo.Attributes[StringResources.Strings.Get(53688)] != null && nodo.Attributes[StringResources.Strings.Get(53688)].Value != null)
                        {
                            var valor = String.Format(StringResources.Strings.Get(56332), ItemXML[StringResources.Strings.Get(53688)]);
                            nodo.Attributes[StringResources.Strings.Get(53688)].Value = valor;
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(53812)] != null && nodo.Attributes[StringResources.Strings.Get(53812)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(53812)].Value = ItemXML[StringResources.Strings.Get(53812)].ToString();
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(54036)] != null && nodo.Attributes[StringResources.Strings.Get(54036)].Value != null)
                        {
                            // As in the receiver node, the attribute key and the source column
                            // differ here: attribute 54036 is filled from column 54060.
                            nodo.Attributes[StringResources.Strings.Get(54036)].Value = ItemXML[StringResources.Strings.Get(54060)].ToString();
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(54084)] != null && nodo.Attributes[StringResources.Strings.Get(54084)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(54084)].Value = Convert.ToDateTime(ItemXML[StringResources.Strings.Get(54084)]).ToString(StringResources.Strings.Get(53492));
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(54130)] != null && nodo.Attributes[StringResources.Strings.Get(54130)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(54130)].Value = ItemXML[StringResources.Strings.Get(54130)].ToString();
                        }
                    }

                    foreach (XmlNode nodo in NodeListComplementoPercepcion)
                    {
                        if (nodo.Attributes[StringResources.Strings.Get(54170)] != null && nodo.Attributes[StringResources.Strings.Get(54170)].Value != null)
                        {
                            var v = String.Format(StringResources.Strings.Get(56332), ItemXML[StringResources.Strings.Get(54170)]);
                            nodo.Attributes[StringResources.Strings.Get(54170)].Value = v;
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(54196)] != null && nodo.Attributes[StringResources.Strings.Get(54196)].Value != null)
                        {
                            var v = String.Format(StringResources.Strings.Get(56332), ItemXML[StringResources.Strings.Get(54196)]);
                            nodo.Attributes[StringResources.Strings.Get(54196)].Value = v;
                        }

                        // insertaPercepciones becomes true only when the formatted amount parses
                        // back to more than zero. If it stays false, QuitarAtributo receives false
                        // for this receipt.
                        if (nodo.Attributes[StringResources.Strings.Get(56364)] != null && nodo.Attributes[StringResources.Strings.Get(56364)].Value != null)
                        {
                            var v = String.Format(StringResources.Strings.Get(56332), ItemXML[StringResources.Strings.Get(56364)]);
                            nodo.Attributes[StringResources.Strings.Get(56364)].Value = v;

                            if (Convert.ToDouble(v) > 0)
                                insertaPercepciones = true;
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(54224)] != null && nodo.Attributes[StringResources.Strings.Get(54224)].Value != null)
                        {
                            var v = String.Format(StringResources.Strings.Get(56332), ItemXML[StringResources.Strings.Get(54224)]);
                            nodo.Attributes[StringResources.Strings.Get(54224)].Value = v;

                            // Unlike the check above, this one tests the raw column value rather
                            // than the formatted text before setting estatusTrasladoIEPS.
                            if (Convert.ToDouble(ItemXML[StringResources.Strings.Get(54224)]) > 0)
                                estatusTrasladoIEPS = true;
                        }
                    }

                    foreach (XmlNode nodo in NodeListComplementoSeparacionIndemnizacion)
                    {
                        if (nodo.Attributes[StringResources.Strings.Get(52974)] != null && nodo.Attributes[StringResources.Strings.Get(52974)].Value != null)
                        {
                            // valor starts at the fallback at resource 53650. When the column
                            // equals the resource 1804 value, that fallback is both written and
                            // parsed into totalSeparacion.
                            string valor = StringResources.Strings.Get(53650);

                            if (!ItemXML[StringResources.Strings.Get(52974)].ToString().Equals(StringResources.Strings.Get(1804)))
                            {
                                valor = String.Format(StringResources.Strings.Get(56332), ItemXML[StringResources.Strings.Get(52974)]);
                                nodo.Attributes[StringResources.Strings.Get(52974)].Value = valor ?? "";
                            }
                            else
                            {
                                nodo.Attributes[StringResources.Strings.Get(52974)].Value = StringResources.Strings.Get(53650);
                            }

                            totalSeparacion = Convert.ToDouble(valor);

                            estatusImpuesto = true;
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(53024)] != null && nodo.Attributes[StringResources.Strings.Get(53024)].Value != null)
                        {
                            var v = String.Format(StringResources.Strings.Get(56332), ItemXML[StringResources.Strings.Get(53024)]);
                            nodo.Attributes[StringResources.Strings.Get(53024)].Value = v;
                        }
                    }

                    foreach (XmlNode nodo in NodeListComplementoOtrosPagos)
                    {
                        if (nodo.Attributes[StringResources.Strings.Get(52956)] != null && nodo.Attributes[StringResources.Strings.Get(52956)].Value != null)
                        {
                            // The attribute keyed by resource 52956 is filled from column 54252.
                            // The sentinel value gets the fallback; any other value gets the
                            // amount format.
                            if (ItemXML[StringResources.Strings.Get(54252)].ToString().Equals(StringResources.Strings.Get(1804)))
                            {
                                nodo.Attributes[StringResources.Strings.Get(52956)].Value = StringResources.Strings.Get(53650);
                            }
                            else
                            {
                                var v = String.Format(StringResources.Strings.Get(56332), ItemXML[StringResources.Strings.Get(54252)]);
                                nodo.Attributes[StringResources.Strings.Get(52956)].Value = v;
                            }
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(54290)] != null && nodo.Attributes[StringResources.Strings.Get(54290)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(54290)].Value = ItemXML[StringResources.Strings.Get(54310)].ToString();
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(54350)] != null && nodo.Attributes[StringResources.Strings.Get(54350)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(54350)].Value = ItemXML[StringResources.Strings.Get(54364)].ToString();
                        }
                        if (nodo.Attributes[StringResources.Strings.Get(54398)] != null && nodo.Attributes[StringResources.Strings.Get(54398)].Value != null)
                        {
                            nodo.Attributes[StringResources.Strings.Get(54398)].Value = ItemXML[StringResources.Strings.Get(54398)].ToString();
                        }
                    }
                    foreach (XmlNode nodo in NodeListComplementoDeducciones)
                    {
                        if (nodo.Attributes[StringResources.Strings.Get(53616)] != null && nodo.Attributes[StringResources.Strings.Get(53616)].Value != null)
                        {
                            if (ItemXML[StringResources.Strings.Get(53616)].ToString().Equals(StringResources.Strings.Get(1804)))
                            {
                                nodo.Attributes[StringResources.Strings.Get(53616)].Value = StringResources.Strings.Get(53650);
                            }
                            else
                            {
                                var v = String.Format(StringResources.Strings.Get(56332), ItemXML[StringResources.Strings.Get(53616)]);
                                nodo.Attributes[StringResources.Strings.Get(53616)].Value = v;
                            }
                        }
                    }

                    // Detail rows are found with DataTable.Select. The filter uses the format at
                    // resource 54426 with column 50198 when noEmpleado is false, and the format at
                    // resource 54454 with column 54494 when it is true. When nothing matches, the
                    // array is empty and no elements are appended.
                    if (dtRecibosXMLPercepciones != null && dtRecibosXMLPercepciones.Rows.Count > 0)
                    {
                        DataRow[] dr = null;

                        if (!noEmpleado)
                        {
                            dr = dtRecibosXMLPercepciones.Select(String.Format(StringResources.Strings.Get(54426), ItemXML[StringResources.Strings.Get(50198)]));
                        }
                        else
                        {
                            dr = dtRecibosXMLPercepciones.Select(String.Format(StringResources.Strings.Get(54454), ItemXML[StringResources.Strings.Get(54494)]));
                        }

                        // New elements go under the first node matched by resource 51530's XPath.
                        // If the template lacks that node, node is null, AppendChild throws and
                        // the run ends.
                        XmlNode node = newXmlDoc.SelectSingleNode(StringResources.Strings.Get(51530));

                        foreach (DataRow Item in dr)
                        {
                            // The three-argument CreateElement gives the element a prefix and a
                            // namespace, while its attributes are set without a namespace. The
                            // code columns pass through the format at resource 7428 as they are.
                            XmlElement xmlDetailAttachament = newXmlDoc.CreateElement(StringResources.Strings.Get(54518), StringResources.Strings.Get(54538), "http://www.sat.gob.mx/nomina12");

                            xmlDetailAttachament.SetAttribute(StringResources.Strings.Get(54624), String.Format(StringResources.Strings.Get(7428), Item[StringResources.Strings.Get(54624)])); // Nombre de parametro y valor
                            xmlDetailAttachament.SetAttribute(StringResources.Strings.Get(54350), String.Format(StringResources.Strings.Get(7428), Item[StringResources.Strings.Get(54350)]));
                            xmlDetailAttachament.SetAttribute(StringResources.Strings.Get(54290), String.Format(StringResources.Strings.Get(7428), Item[StringResources.Strings.Get(54290)]));
                            // The same pattern applies to both amounts: the sentinel value at
                            // resource 1804 is replaced by the fallback at resource 53650, and
                            // anything else gets the amount format.
                            if (!Item[StringResources.Strings.Get(54592)].ToString().Equals(StringResources.Strings.Get(1804)))
                            {
                                var strImporteExento = String.Format(StringResources.Strings.Get(56332), Item[StringResources.Strings.Get(54592)]);
                                xmlDetailAttachament.SetAttribute(StringResources.Strings.Get(54592), strImporteExento ?? "");
                            }
                            else
                            {
                                xmlDetailAttachament.SetAttribute(StringResources.Strings.Get(54592), StringResources.Strings.Get(53650));
                            }
                            if (!Item[StringResources.Strings.Get(54562)].ToString().Equals(StringResources.Strings.Get(1804)))
                            {
                                var strImporteGravado = String.Format(StringResources.Strings.Get(56332), Item[StringResources.Strings.Get(54562)]);
                                xmlDetailAttachament.SetAttribute(StringResources.Strings.Get(54562), strImporteGravado ?? "");
                            }
                            else
                            {
                                xmlDetailAttachament.SetAttribute(StringResources.Strings.Get(54562), StringResources.Strings.Get(53650));
                            }
                            node.AppendChild(xmlDetailAttachament);
                        }
                    }

                    // An extra element is added under the same node only when column 56424
                    // converts to a positive integer. Convert.ToInt32 throws on DBNull or
                    // non-numeric text. Attribute 56450 is filled from column 56484.
                    if (Convert.ToInt32(ItemXML[StringResources.Strings.Get(56424)]) > 0)
                    {
                        XmlNode node2 = newXmlDoc.SelectSingleNode(StringResources.Strings.Get(51530));
                        XmlElement xmlDetailAttachamentJubilacionPensionRetiro = newXmlDoc.CreateElement(StringResources.Strings.Get(54518), StringResources.Strings.Get(7220), "http://www.sat.gob.mx/nomina12");

                        xmlDetailAttachamentJubilacionPensionRetiro.SetAttribute(StringResources.Strings.Get(56424), String.Format(StringResources.Strings.Get(7428), ItemXML[StringResources.Strings.Get(56424)]));
                        xmlDetailAttachamentJubilacionPensionRetiro.SetAttribute(StringResources.Strings.Get(56450), String.Format(StringResources.Strings.Get(7428), ItemXML[StringResources.Strings.Get(56484)]));


                        if (!ItemXML[StringResources.Strings.Get(56518)].ToString().Equals(StringResources.Strings.Get(1804)))
                        {
                            var strTotalIngresoAcumulable = String.Format(StringResources.Strings.Get(56332), ItemXML[StringResources.Strings.Get(56518)]);

                            xmlDetailAttachamentJubilacionPensionRetiro.SetAttribute(StringResources.Strings.Get(56518), strTotalIngresoAcumulable ?? "");
                        }
                        else
                        {
                            xmlDetailAttachamentJubilacionPensionRetiro.SetAttribute(StringResources.Strings.Get(56518), StringResources.Strings.Get(53650));
                        }

                        if (!ItemXML[StringResources.Strings.Get(56560)].ToString().Equals(StringResources.Strings.Get(1804)))
                        {
                            var strTotalIngresoNoAcumulable = String.Format(StringResources.Strings.Get(56332), ItemXML[StringResources.Strings.Get(56560)]);

                            xmlDetailAttachamentJubilacionPensionRetiro.SetAttribute(StringResources.Strings.Get(56560), strTotalIngresoNoAcumulable ?? "");
                        }
                        else
                        {
                            xmlDetailAttachamentJubilacionPensionRetiro.SetAttribute(StringResources.Strings.Get(56560), StringResources.Strings.Get(53650));
                        }

                        // This value follows the same sentinel-or-amount-format rule as the two
                        // totals above it.
                        if (!ItemXML[StringResources.Strings.Get(56598)].ToString().Equals(StringResources.Strings.Get(1804)))
                        {
                            var strNumeroAniosServicio = String.Format(StringResources.Strings.Get(56332), ItemXML[StringResources.Strings.Get(56598)]);

                            xmlDetailAttachamentJubilacionPensionRetiro.SetAttribute(StringResources.Strings.Get(56598), strNumeroAniosServicio ?? "");
                        }
                        else
                        {
                            xmlDetailAttachamentJubilacionPensionRetiro.SetAttribute(StringResources.Strings.Get(56598), StringResources.Strings.Get(53650));
                        }

                        node2.AppendChild(xmlDetailAttachamentJubilacionPensionRetiro);
                    }

                    if (dtRecibosXMLDeducciones != null && dtRecibosXMLDeducciones.Rows.Count > 0)
                    {
                        DataRow[] drDeducciones = null;

                        if (!noEmpleado)
                        {
                            drDeducciones = dtRecibosXMLDeducciones.Select(String.Format(StringResources.Strings.Get(54426), ItemXML[StringResources.Strings.Get(50198)]));
                        }
                        else
                        {
                            drDeducciones = dtRecibosXMLDeducciones.Select(String.Format(StringResources.Strings.Get(54454), ItemXML[StringResources.Strings.Get(54494)]));
                        }

                        // Deduction elements are appended under the first node matched by resource
                        // 51776's XPath. A template without that node makes AppendChild throw.
                        XmlNode nodeDeducciones = newXmlDoc.SelectSingleNode(StringResources.Strings.Get(51776));

                        // Reset for each receipt before its deductions are scanned, so a type
                        // found for an earlier receipt is not passed to QuitarAtributo for this
                        // one. If the deduction table has no rows at all, the value stays empty
                        // from its declaration.
                        tipoDeduccion = "";

                        foreach (DataRow Item in drDeducciones)
                        {
                            // strImporte starts at the fallback and holds the amount text that is
                            // actually written. The running total below parses that text.
                            string strImporte = StringResources.Strings.Get(53650);

                            XmlElement xmlDetailDeduccion = newXmlDoc.CreateElement(StringResources.Strings.Get(54518), StringResources.Strings.Get(54748), "http://www.sat.gob.mx/nomina12");

                            xmlDetailDeduccion.SetAttribute(StringResources.Strings.Get(54770), String.Format(StringResources.Strings.Get(7428), Item[StringResources.Strings.Get(54770)]));
                            xmlDetailDeduccion.SetAttribute(StringResources.Strings.Get(54350), String.Format(StringResources.Strings.Get(7428), Item[StringResources.Strings.Get(54350)]));
                            xmlDetailDeduccion.SetAttribute(StringResources.Strings.Get(54290), String.Format(StringResources.Strings.Get(7428), Item[StringResources.Strings.Get(54290)]));

                            if (!Item[StringResources.Strings.Get(52956)].ToString().Equals(StringResources.Strings.Get(1804)))
                            {
                                strImporte = String.Format(StringResources.Strings.Get(56332), Item[StringResources.Strings.Get(52956)]);
                                xmlDetailDeduccion.SetAttribute(StringResources.Strings.Get(52956), strImporte ?? "");
                            }
                            else
                            {
                                xmlDetailDeduccion.SetAttribute(StringResources.Strings.Get(52956), StringResources.Strings.Get(53650));
                            }

                            nodeDeducciones.AppendChild(xmlDetailDeduccion);

                            // When the deduction's type equals resource 54800, positive amounts
                            // are added to totalDeducciones (for example, rows of 120 and 80 add
                            // 200), and tipoDeduccion takes that type for QuitarAtributo.
                            if (Item[StringResources.Strings.Get(54770)].ToString().Equals(StringResources.Strings.Get(54800)))
                            {
                                if (Convert.ToDouble(Item[StringResources.Strings.Get(52956)]) > 0)
                                    totalDeducciones += Convert.ToDouble(strImporte);

                                estatusTrasladoIVA = true;
                                tipoDeduccion = StringResources.Strings.Get(54800);
                            }
                        }
                    }

                    // Save overwrites the copy at the same path. QuitarAtributo is then given that
                    // path rather than newXmlDoc, so it works from what Save wrote.
                    newXmlDoc.Save(rutaArchivoFinal);

                    // Called once per receipt, right after its save, with the counter, the
                    // deduction type and the two per-receipt flags. The resource 206 value and the
                    // last four flags are the same for every receipt.
                    QuitarAtributo(rutaArchivoFinal, noArchivo.ToString(), StringResources.Strings.Get(206), tipoDeduccion, estatusTrasladoIEPS, insertaPercepciones, false, false, true);

                    totalImpuestos = totalRetenidos + totalTrasladados;
                }

                // This runs only after the whole loop completes; an exception skips it, so errors
                // gathered before a failure are not sent to INSERT_BitacoraErrores.
                if (dtErrores != null && dtErrores.Rows.Count > 0)
                {
                    erroresBitacora = true;
                    INSERT_BitacoraErrores(dtErrores);
                }

            }
            catch (Exception ex)
            {
                // An exception from any receipt lands here and stops the loop for all remaining
                // rows. Callers must read mensajeError when the method returns true.
                estatusError = true;
                mensajeError = ex.Message;
            }

            return estatusError;
        }
    }
}
