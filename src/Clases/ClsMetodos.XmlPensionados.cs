/*
 * Builds one payroll receipt XML per row of dtRecibosXML. It copies a template receipt for each
 * row and fills in the attributes the template already has, using that row and the company
 * parameters. It then appends perception, pension and deduction child elements from the detail
 * tables whose rows match the same employee, saves the file and hands its path to QuitarAtributo.
 * After each receipt it compares the totals it read and adds one dtErrores row per mismatch. All
 * collected errors go to the error log in one call after the loop. EscaparValorFiltro prepares the
 * employee key for every DataTable.Select filter, and progress reaches the form through Invoke.
 */
using Generar_XML_de_Nomina.Clases;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;


using System.Xml.XPath;

using Syncfusion.HtmlConverter;

using Syncfusion.Pdf;
using Syncfusion.Pdf.Parsing;

namespace Generar_XML_de_Nomina.Clases
{
    public partial class ClsMetodos
    {
        /// <summary>
        /// Returns the estatusError field. The catch block sets it to true and stores the exception
        /// text in mensajeError. Any exception stops the whole run, so receipts already written
        /// stay on disk and the error log is not written. When noEmpleado is true, detail rows are
        /// matched by the column named by resource key 54494 instead of by nom_empleado. When no
        /// exception occurs, the return value is whatever estatusError already held.
        /// </summary>
        public bool GENERATE_Pensionados_4_0(Label lblProceso, ProgressBar pbProcessBar, string version, string RFCEmpresa, string regimenFiscalEmpresa, string nombreLargoEmpresa, string referencia, string noCertificado, string serie, string archivoExcel, bool noEmpleado)
        {
            // Reassigned for every employee row. Each receipt is loaded from its own copy of the
            // template, so no XML state carries over from one employee to the next.
            XmlDocument xmlDoc;
            String rutaDirectorioOrigen = "";
            String nombreArchivo = "";
            String rutaCompletaNombreArchivoDestino = "";
            // 1-based counter of receipts produced so far. It is written into the root's indice
            // attribute and passed to QuitarAtributo, and it climbs by one for each row even when
            // that row later fails a consistency check.
            int noArchivo = 0;
            // Set to the resource text 54800 when the employee has at least one deduction of that
            // type, and left empty otherwise. It is passed to QuitarAtributo, so it must be reset
            // before each employee's deductions are scanned.
            String tipoDeduccionISR = "";

            // A fresh error table is created on every call, so errors from an earlier run never
            // reach the log again. Tabla_dtErrores is called right after it, and its columns must
            // take the three values added per error below: name, message and a resource text.
            dtErrores = new DataTable();


            Tabla_dtErrores();

            try
            {
                // Control.Invoke runs the update on the thread that owns the label. That lets this
                // method run on a worker thread without touching the control across threads.
                lblProceso.Invoke(new MethodInvoker(delegate () { lblProceso.Text = "Consultando datos para generar recibos..."; }));

                // These four queries run before any file is created. After them the method reads
                // dtRecibosXML for the main loop and dtRecibosXMLPercepciones,
                // dtRecibosXMLDeducciones and dtRecibosXMLPensionados for the child elements of
                // each receipt.
                SELECT_ReciboXML("0", noEmpleado);

                SELECT_ReciboXMLPercepciones();

                SELECT_ReciboXMLDeducciones();

                SELECT_ReciboXMLPensionados();
                // The INI file is looked up next to the executable. Its General/RutaDirectorio
                // value is the root under which the nominaXML output folders are created.
                objini = new ClsAdministradorINI(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Configuracion.ini");

                

                // Template receipt that is copied once per employee. Its attributes decide which
                // fields appear in the output, because the loops below only overwrite attributes
                // that already exist in it.
                string rutaArchivoRecibo = Path.GetDirectoryName(Application.ExecutablePath) + "\\archivos\\Recibo.xml";

                rutaDirectorioOrigen = objini.IniReadValue("General", "RutaDirectorio");

                lblProceso.Invoke(new MethodInvoker(delegate () { lblProceso.Text = "Generando XML de recibos..."; }));

                // The bar's maximum equals the number of summary rows, and the bar goes up by one
                // per row. The reset to zero comes first so that a previous run's value never
                // exceeds the new maximum.
                pbProcessBar.Invoke(new MethodInvoker(delegate () { pbProcessBar.Value = 0; }));
                pbProcessBar.Invoke(new MethodInvoker(delegate () { pbProcessBar.Maximum = dtRecibosXML.Rows.Count; }));


                // Three sibling folders named from archivoExcel plus a resource suffix are made
                // under nominaXML. Directory.CreateDirectory also creates any missing parent
                // folders in the path, so a fresh RutaDirectorio works.
                if (!Directory.Exists(rutaDirectorioOrigen + @"\nominaXML\" + archivoExcel + StringResources.Strings.Get(50050)))
                {
                    Directory.CreateDirectory(rutaDirectorioOrigen + @"\nominaXML\" + archivoExcel + StringResources.Strings.Get(50050));
                }

                if (!Directory.Exists(rutaDirectorioOrigen + @"\nominaXML\" + archivoExcel + StringResources.Strings.Get(50076)))
                {
                    Directory.CreateDirectory(rutaDirectorioOrigen + @"\nominaXML\" + archivoExcel + StringResources.Strings.Get(50076));
                }


                if (!Directory.Exists(rutaDirectorioOrigen + @"\nominaXML\" + archivoExcel + StringResources.Strings.Get(50098)))
                {
                    Directory.CreateDirectory(rutaDirectorioOrigen + @"\nominaXML\" + archivoExcel + StringResources.Strings.Get(50098));
                }

                // These per-receipt accumulators are declared outside the loop and reset at the
                // top of each iteration. Every consistency check at the end of an iteration sees
                // only the current employee's values.
                string estErr = "";
                double vlrTXmlTotalPercepGravados = 0;
                double vlrTXmlTotalPercepExentos = 0;
                double vlrTXmlTotalDeducParaPercepGravadas = 0;
                double vlrTXmlTotalDeducParaPercepExentas = 0;
                double vlrTXmlTotalPercep = 0;

                double vlrTXmlTotalDeducciones = 0;
                double vlrTXAttrTotalDedu = 0;
                double vlrTXAttrTotalImpRetenidos = 0;

                bool tienePercepciones = false;
                bool tieneDeducciones = false;

                bool totalPercepcionesEncontradoCero = false;
                bool totalPercepcionesGEncontradoCero = false;

                String nombreCompleto = "";

                // The erroresBitacora field is cleared before processing and set true only if at
                // least one error row is logged after the loop.
                erroresBitacora = false;

                // Each summary row produces exactly one XML file, built in this order: copy
                // template, fill attributes, append children, save, post-process, validate. The
                // validation reads values captured while filling, so it must stay last.
                foreach (DataRow row in dtRecibosXML.Rows)
                {
                    estErr = "";
                    vlrTXmlTotalPercepGravados = 0;
                    vlrTXmlTotalPercepExentos = 0;
                    vlrTXmlTotalDeducParaPercepGravadas = 0;
                    vlrTXmlTotalDeducParaPercepExentas = 0;
                    vlrTXmlTotalPercep = 0;
                    vlrTXmlTotalDeducciones = 0;
                    vlrTXAttrTotalDedu = 0;
                    vlrTXAttrTotalImpRetenidos = 0;
                    tienePercepciones = false;
                    tieneDeducciones = false;
                    totalPercepcionesEncontradoCero = false;
                    totalPercepcionesGEncontradoCero = false;
                    nombreCompleto = "";

                    // Incremented before the file name is built, so the first receipt gets index
                    // 1.
                    noArchivo++;

                    pbProcessBar.Invoke(new MethodInvoker(() => pbProcessBar.Value += 1));

                    // The file name is the employee name plus an unpadded, unseparated time stamp
                    // and the reference. For example, day 1 of month 12 and day 11 of month 2 both
                    // give "112". The seconds and milliseconds keep names apart between
                    // consecutive receipts.
                    nombreArchivo = string.Format("{0} {1}{2}{3}{4}{5}{6}{7}{8}.xml", row["nom_empleado"].ToString(), DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second, DateTime.Now.Millisecond, referencia);

                    rutaCompletaNombreArchivoDestino = rutaDirectorioOrigen + @"\nominaXML\" + archivoExcel + @"\" + nombreArchivo;

                    // File.Copy without the overwrite flag throws IOException if the destination
                    // already exists. That exception ends the whole run through the catch block.
                    File.Copy(rutaArchivoRecibo, rutaCompletaNombreArchivoDestino);

                    xmlDoc = new XmlDocument();

                    // The copy is loaded from disk rather than the template, so each receipt is
                    // edited and saved in its own file.
                    xmlDoc.Load(rutaCompletaNombreArchivoDestino);

                    // The root is matched by local-name() and so accepts any prefix. The child
                    // steps below use name() and therefore need the template to use exactly the
                    // cfdi: and nomina12: prefixes written here.
                    XmlNodeList xn = xmlDoc.SelectNodes("/*[local-name()='Comprobante']");

                    XmlNodeList xnEmisor = xmlDoc.SelectNodes("/*[local-name()='Comprobante']/*[name()='cfdi:Emisor']");

                    XmlNodeList xnReceptor = xmlDoc.SelectNodes("/*[local-name()='Comprobante']/*[name()='cfdi:Receptor']");

                    XmlNodeList xnConcepto = xmlDoc.SelectNodes("/*[local-name()='Comprobante']/*[name()='cfdi:Conceptos']/*[name()='cfdi:Concepto']");

                    XmlNodeList xncomplementoNomina = xmlDoc.SelectNodes("/*[local-name()='Comprobante']/*[name()='cfdi:Complemento']/*[name()='nomina12:Nomina']");

                    // These two node sets use XPath expressions kept in the resource table. They
                    // are filled by the loops over xnNodoExtra1 and xnNodoExtra2 further down.
                    XmlNodeList xnNodoExtra1 = xmlDoc.SelectNodes(StringResources.Strings.Get(50758));

                    XmlNodeList xnNodoExtra2 = xmlDoc.SelectNodes(StringResources.Strings.Get(50992));

                    XmlNodeList xnreceptorNomina = xmlDoc.SelectNodes("/*[local-name()='Comprobante']/*[name()='cfdi:Complemento']/*[name()='nomina12:Nomina']/*[name()='nomina12:Receptor']");

                    XmlNodeList xnPercepciones = xmlDoc.SelectNodes("/*[local-name()='Comprobante']/*[name()='cfdi:Complemento']/*[name()='nomina12:Nomina']/*[name()='nomina12:Percepciones']");

                    XmlNodeList xnDeducciones = xmlDoc.SelectNodes("/*[local-name()='Comprobante']/*[name()='cfdi:Complemento']/*[name()='nomina12:Nomina']/*[name()='nomina12:Deducciones']");

                    // Selected before the extra pension element is appended under Percepciones, so
                    // this list holds only the template's own Pensionados nodes.
                    XmlNodeList xnPensionados = xmlDoc.SelectNodes("/*[local-name()='Comprobante']/*[name()='cfdi:Complemento']/*[name()='nomina12:Nomina']/*[name()='nomina12:Pensionados']");


                    // Every attribute update follows the same pattern: it overwrites a value only
                    // when the template already carries that attribute. Attributes absent from the
                    // template stay absent.
                    foreach (XmlNode xc in xn)
                    {
                        if (xc.Attributes["Total"] != null)
                        {
                            if (xc.Attributes["Total"].Value != null)
                            {
                                double total = Convert.ToDouble(row["Total"]) - (Convert.ToDouble(row["Descuento"]) + Convert.ToDouble(row["dIMPORTE_HE"]));
                                xc.Attributes["Total"].Value = Math.Round(total, 2).ToString();
                            }                            
                        }

                        if (xc.Attributes["SubTotal"] != null)
                        {
                            if (xc.Attributes["SubTotal"].Value != null)
                            {
                                // Root SubTotal is Descuento plus dIMPORTE_HE, for example 800 +
                                // 150 = 950. Unlike Total it is written without rounding, using
                                // the current culture's number format.
                                double subtotal = Convert.ToDouble(row["Descuento"]) + Convert.ToDouble(row["dIMPORTE_HE"]);
                                xc.Attributes["SubTotal"].Value = subtotal.ToString();
                            }
                                
                        }

                        if (xc.Attributes["Descuento"] != null)
                        {
                            if (xc.Attributes["Descuento"].Value != null)
                            {
                                // The root Descuento attribute receives the row's Total. The same
                                // number becomes vlrTXmlTotalDeducciones, which the first
                                // consistency check compares with gravado plus exento perceptions.
                                xc.Attributes["Descuento"].Value = row["Total"].ToString();
                                vlrTXmlTotalDeducciones = Convert.ToDouble(row["Total"].ToString());                             
                            }                                                       
                        }


                        if (xc.Attributes["indice"] != null)
                        {
                            if (xc.Attributes["indice"].Value != null)
                            {
                                // Written with the 1-based receipt counter. The counter is also
                                // passed to QuitarAtributo after the file is saved.
                                xc.Attributes["indice"].Value = noArchivo.ToString();
                            }
                        }

                        if (xc.Attributes["Serie"] != null)
                        {
                            if (xc.Attributes["Serie"].Value != null)
                            {
                                xc.Attributes["Serie"].Value = serie;
                            }
                        }

                        if (xc.Attributes["NoCertificado"] != null)
                        {
                            if (xc.Attributes["NoCertificado"].Value != null)
                            {
                                xc.Attributes["NoCertificado"].Value = noCertificado;
                            }
                        }

                        if (xc.Attributes["Fecha"] != null)
                        {
                            if (xc.Attributes["Fecha"].Value != null)
                            {
                                // The issue date is the current local time to the second, with no
                                // time-zone offset. The format's T is copied literally because it
                                // is not a .NET format specifier.
                                xc.Attributes["Fecha"].Value = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                            }

                        }

                        if (xc.Attributes["Version"] != null)
                        {
                            if (xc.Attributes["Version"].Value != null)
                            {
                                xc.Attributes["Version"].Value = version;
                            }
                        }


                    }


                    // The issuer's name, RFC and tax regime come from the method's parameters.
                    // They are identical on every receipt of the run.
                    foreach (XmlNode xe in xnEmisor)
                    {
                        if (xe.Attributes["Nombre"] != null)
                        {
                            if (xe.Attributes["Nombre"].Value != null)
                            {
                                xe.Attributes["Nombre"].Value = nombreLargoEmpresa;
                            }
                        }

                        if (xe.Attributes["Rfc"] != null)
                        {
                            if (xe.Attributes["Rfc"].Value != null)
                            {
                                xe.Attributes["Rfc"].Value = RFCEmpresa;
                            }
                        }

                        if (xe.Attributes["RegimenFiscal"] != null)
                        {
                            if (xe.Attributes["RegimenFiscal"].Value != null)
                            {
                                xe.Attributes["RegimenFiscal"].Value = regimenFiscalEmpresa;
                            }
                        }
                    }


                    // Receiver data comes straight from the summary row's columns with the same
                    // names. ToString turns a DBNull value into an empty attribute rather than
                    // throwing.
                    foreach (XmlNode xr in xnReceptor)
                    {
                        if (xr.Attributes["Nombre"] != null)
                        {
                            if (xr.Attributes["Nombre"].Value != null)
                            {
                                xr.Attributes["Nombre"].Value = row["Nombre"].ToString();
                            }
                        }

                        if (xr.Attributes["Rfc"] != null)
                        {
                            if (xr.Attributes["Rfc"].Value != null)
                            {
                                xr.Attributes["Rfc"].Value = row["RFC"].ToString();
                            }
                        }       
                        
                        if (xr.Attributes["UsoCFDI"] != null)
                        {
                            if (xr.Attributes["UsoCFDI"].Value != null)
                            {
                                xr.Attributes["UsoCFDI"].Value = row["UsoCFDI"].ToString();
                            }
                        }       
                        
                        if (xr.Attributes["DomicilioFiscalReceptor"] != null)
                        {
                            if (xr.Attributes["DomicilioFiscalReceptor"].Value != null)
                            {
                                xr.Attributes["DomicilioFiscalReceptor"].Value = row["DomicilioFiscalReceptor"].ToString();
                            }
                        }
                        
                        
                        if (xr.Attributes["RegimenFiscalReceptor"] != null)
                        {
                            if (xr.Attributes["RegimenFiscalReceptor"].Value != null)
                            {
                                xr.Attributes["RegimenFiscalReceptor"].Value = row["RegimenFiscalReceptor"].ToString();
                            }
                        }
                    }


                    // Each concept line repeats the root SubTotal formula. It also records the two
                    // totals that feed the second and third consistency checks.
                    foreach (XmlNode xcon in xnConcepto)
                    {
                        
                        if (xcon.Attributes["SubTotal"] != null)
                        {
                            if (xcon.Attributes["SubTotal"].Value != null)
                            {
                                // For example, Descuento 0 and dIMPORTE_HE 0 give 0. That sets
                                // totalPercepcionesEncontradoCero, which is passed to
                                // QuitarAtributo.
                                double valorUnitario = Convert.ToDouble(row["Descuento"]) + Convert.ToDouble(row["dIMPORTE_HE"]) ;                                   
                                xcon.Attributes["SubTotal"].Value = valorUnitario.ToString();

                                if (valorUnitario == 0)
                                {
                                    totalPercepcionesEncontradoCero = true;
                                }
                            }
                        }
                        else
                        {
                            // A concept with no SubTotal attribute in the template is treated the
                            // same as a zero value for the flag passed on to QuitarAtributo.
                            totalPercepcionesEncontradoCero = true;
                        }                        

                        if (xcon.Attributes["Total"] != null)
                        {
                            if (xcon.Attributes["Total"].Value != null)
                            {
                                xcon.Attributes["Total"].Value = row["Total"].ToString();
                                // The concept Total is the row Total. It is stored for the third
                                // check, which expects it to equal gravado plus exento
                                // perceptions.
                                vlrTXmlTotalDeducParaPercepExentas = Convert.ToDouble(row["Total"]);
                            }
                        }

                        if (xcon.Attributes[StringResources.Strings.Get(53390)] != null)
                        {
                            if (xcon.Attributes[StringResources.Strings.Get(53390)].Value != null)
                            {
                                // Resource key 53390 names both the attribute and the source
                                // column. Its numeric value is kept for the second consistency
                                // check.
                                xcon.Attributes[StringResources.Strings.Get(53390)].Value = row[StringResources.Strings.Get(53390)].ToString();
                                vlrTXmlTotalDeducParaPercepGravadas = Convert.ToDouble(row[StringResources.Strings.Get(53390)]);
                            }
                        }

                        if (xcon.Attributes[StringResources.Strings.Get(53420)] != null)
                        {
                            if (xcon.Attributes[StringResources.Strings.Get(53420)].Value != null)
                            {
                                xcon.Attributes[StringResources.Strings.Get(53420)].Value = row[StringResources.Strings.Get(53420)].ToString();
                            }
                        }

                        if (xcon.Attributes[StringResources.Strings.Get(53446)] != null)
                        {
                            if (xcon.Attributes[StringResources.Strings.Get(53446)].Value != null)
                            {
                                xcon.Attributes[StringResources.Strings.Get(53446)].Value = row[StringResources.Strings.Get(53446)].ToString();
                            }
                        }

                        if (xcon.Attributes[StringResources.Strings.Get(53472)] != null)
                        {
                            if (xcon.Attributes[StringResources.Strings.Get(53472)].Value != null)
                            {
                                xcon.Attributes[StringResources.Strings.Get(53472)].Value = row[StringResources.Strings.Get(53472)].ToString();
                            }
                        }
                    }


                    foreach (XmlNode xcoN in xncomplementoNomina)
                    {
                        // The literal "NO" in the row is copied through unchanged here. In that
                        // case vlrTXmlTotalPercepGravados stays 0, so the later perception sum
                        // counts only the exento part.
                        if (!row["TotalPercepcionesG"].ToString().Equals("NO"))
                        {
                            if (xcoN.Attributes["TotalPercepcionesG"] != null)
                            {
                                if (xcoN.Attributes["TotalPercepcionesG"].Value != null)
                                {                     
                                    xcoN.Attributes["TotalPercepcionesG"].Value = row["TotalPercepcionesG"].ToString();
                                    vlrTXmlTotalPercepGravados = Convert.ToDouble(row["TotalPercepcionesG"].ToString());
                                }
                            }
                        }
                        else
                        {
                            if (xcoN.Attributes["TotalPercepcionesG"] != null)
                            {
                                if (xcoN.Attributes["TotalPercepcionesG"].Value != null)
                                {
                                    xcoN.Attributes["TotalPercepcionesG"].Value = "NO";
                                }
                            }
                        }

                        if (xcoN.Attributes[StringResources.Strings.Get(9302)] != null)
                        {
                            if (xcoN.Attributes[StringResources.Strings.Get(9302)].Value != null)
                            {
                                xcoN.Attributes[StringResources.Strings.Get(9302)].Value = row[StringResources.Strings.Get(9302)].ToString();

                                if (Convert.ToDouble(row[StringResources.Strings.Get(9302)]) == 0)
                                {
                                    totalPercepcionesGEncontradoCero = true;
                                }
                            }
                        }        

                        if (xcoN.Attributes[StringResources.Strings.Get(9184)] != null)
                        {
                            if (xcoN.Attributes[StringResources.Strings.Get(9184)].Value != null)
                            {
                                xcoN.Attributes[StringResources.Strings.Get(9184)].Value = row[StringResources.Strings.Get(9184)].ToString();
                                // The exento total is kept for the validation sum. For example,
                                // gravado 800 plus exento 200 makes vlrTXmlTotalPercep 1000.
                                vlrTXmlTotalPercepExentos = Convert.ToDouble(row[StringResources.Strings.Get(9184)].ToString());
                            }
                        }        

                        if (xcoN.Attributes[StringResources.Strings.Get(9082)] != null)
                        {
                            if (xcoN.Attributes[StringResources.Strings.Get(9082)].Value != null)
                            {
                                xcoN.Attributes[StringResources.Strings.Get(9082)].Value = row[StringResources.Strings.Get(9082)].ToString();
                            }
                        }        

                        if (xcoN.Attributes["FechaPago"] != null)
                        {
                            if (xcoN.Attributes["FechaPago"].Value != null)
                            {
                                // The three payment dates are converted with Convert.ToDateTime
                                // and written as yyyy-MM-dd, dropping any time part. An
                                // unparseable value throws and ends the run.
                                xcoN.Attributes["FechaPago"].Value = Convert.ToDateTime(row["FechaPago"]).ToString("yyyy-MM-dd");
                            }
                        }
                        
                        if (xcoN.Attributes["FechaInicialPago"] != null)
                        {
                            if (xcoN.Attributes["FechaInicialPago"].Value != null)
                            {
                                xcoN.Attributes["FechaInicialPago"].Value = Convert.ToDateTime(row["FechaInicialPago"]).ToString("yyyy-MM-dd");
                            }
                        }
                        
                        if (xcoN.Attributes["FechaFinalPago"] != null)
                        {
                            if (xcoN.Attributes["FechaFinalPago"].Value != null)
                            {
                                xcoN.Attributes["FechaFinalPago"].Value = Convert.ToDateTime(row["FechaFinalPago"]).ToString("yyyy-MM-dd");
                            }
                        }
                        
                        if (xcoN.Attributes["NumDiasPagados"] != null)
                        {
                            if (xcoN.Attributes["NumDiasPagados"].Value != null)
                            {
                                xcoN.Attributes["NumDiasPagados"].Value = row["NumDiasPagados"].ToString();
                            }
                        }
                    }   


                    // The attributes on these nodes are named by resource keys, and each value is
                    // read from the row column of the same key.
                    foreach (XmlNode xnex1 in xnNodoExtra1)
                    {
                        if (xnex1.Attributes[StringResources.Strings.Get(53516)] != null)
                        {
                            if (xnex1.Attributes[StringResources.Strings.Get(53516)].Value != null)
                            {
                                xnex1.Attributes[StringResources.Strings.Get(53516)].Value = row[StringResources.Strings.Get(53516)].ToString();
                            }
                        }

                        if (xnex1.Attributes[StringResources.Strings.Get(53550)] != null)
                        {
                            if (xnex1.Attributes[StringResources.Strings.Get(53550)].Value != null)
                            {
                                xnex1.Attributes[StringResources.Strings.Get(53550)].Value = row[StringResources.Strings.Get(53550)].ToString();
                            }
                        }
                    }


                    foreach (XmlNode xnex2 in xnNodoExtra2)
                    {
                        if (xnex2.Attributes[StringResources.Strings.Get(53586)] != null)
                        {
                            if (xnex2.Attributes[StringResources.Strings.Get(53586)].Value != null)
                            {
                                xnex2.Attributes[StringResources.Strings.Get(53586)].Value = row[StringResources.Strings.Get(53586)].ToString();
                            }
                        }
                    }


                    // The payroll receiver node is filled attribute by attribute. In each case the
                    // column name equals the attribute name, apart from the exceptions noted
                    // below.
                    foreach (XmlNode xnrecepN in xnreceptorNomina)  
                    {
                        if (xnrecepN.Attributes[StringResources.Strings.Get(53662)] != null)
                        {
                            if (xnrecepN.Attributes[StringResources.Strings.Get(53662)].Value != null)
                            {
                                xnrecepN.Attributes[StringResources.Strings.Get(53662)].Value = row[StringResources.Strings.Get(53662)].ToString();
                            }
                        }                        

                        if (xnrecepN.Attributes[StringResources.Strings.Get(53688)] != null)
                        {
                            if (xnrecepN.Attributes[StringResources.Strings.Get(53688)].Value != null)
                            {
                                xnrecepN.Attributes[StringResources.Strings.Get(53688)].Value = row[StringResources.Strings.Get(53688)].ToString();
                            }
                        }

                        if (xnrecepN.Attributes[StringResources.Strings.Get(53736)] != null)
                        {
                            if (xnrecepN.Attributes[StringResources.Strings.Get(53736)].Value != null)
                            {
                                // A "NO" in the row is written as "0" rather than copied as text.
                                // Any other value is copied as it is.
                                if (row[StringResources.Strings.Get(53736)].ToString().Equals("NO"))
                                {
                                    xnrecepN.Attributes[StringResources.Strings.Get(53736)].Value = "0";
                                }
                                else
                                {
                                    xnrecepN.Attributes[StringResources.Strings.Get(53736)].Value = row[StringResources.Strings.Get(53736)].ToString();
                                }
                            }
                        }

                        if (xnrecepN.Attributes[StringResources.Strings.Get(53776)] != null)
                        {
                            if (xnrecepN.Attributes[StringResources.Strings.Get(53776)].Value != null)
                            {
                                xnrecepN.Attributes[StringResources.Strings.Get(53776)].Value = row[StringResources.Strings.Get(53776)].ToString();
                            }
                        }

                        if (xnrecepN.Attributes[StringResources.Strings.Get(53812)] != null)
                        {
                            if (xnrecepN.Attributes[StringResources.Strings.Get(53812)].Value != null)
                            {
                                xnrecepN.Attributes[StringResources.Strings.Get(53812)].Value = row[StringResources.Strings.Get(53812)].ToString();
                            }
                        }

                        if (xnrecepN.Attributes[StringResources.Strings.Get(53840)] != null)
                        {
                            if (xnrecepN.Attributes[StringResources.Strings.Get(53840)].Value != null)
                            {
                                xnrecepN.Attributes[StringResources.Strings.Get(53840)].Value = row[StringResources.Strings.Get(53840)].ToString();
                            }
                        }

                        if (xnrecepN.Attributes[StringResources.Strings.Get(53856)] != null)
                        {
                            if (xnrecepN.Attributes[StringResources.Strings.Get(53856)].Value != null)
                            {
                                xnrecepN.Attributes[StringResources.Strings.Get(53856)].Value = row[StringResources.Strings.Get(53856)].ToString();
                            }
                        }

                        if (xnrecepN.Attributes[StringResources.Strings.Get(53884)] != null)
                        {
                            if (xnrecepN.Attributes[StringResources.Strings.Get(53884)].Value != null)
                            {
                                xnrecepN.Attributes[StringResources.Strings.Get(53884)].Value = row[StringResources.Strings.Get(53884)].ToString();
                            }
                        }

                        if (xnrecepN.Attributes[StringResources.Strings.Get(53910)] != null)
                        {
                            if (xnrecepN.Attributes[StringResources.Strings.Get(53910)].Value != null)
                            {
                                xnrecepN.Attributes[StringResources.Strings.Get(53910)].Value = row[StringResources.Strings.Get(53910)].ToString();
                            }
                        }

                        if (xnrecepN.Attributes[StringResources.Strings.Get(53936)] != null)
                        {
                            if (xnrecepN.Attributes[StringResources.Strings.Get(53936)].Value != null)
                            {
                                xnrecepN.Attributes[StringResources.Strings.Get(53936)].Value = row[StringResources.Strings.Get(53936)].ToString();
                            }
                        }

                        if (xnrecepN.Attributes[StringResources.Strings.Get(53962)] != null)
                        {
                            if (xnrecepN.Attributes[StringResources.Strings.Get(53962)].Value != null)
                            {
                                xnrecepN.Attributes[StringResources.Strings.Get(53962)].Value = row[StringResources.Strings.Get(53962)].ToString();
                            }
                        }

                        if (xnrecepN.Attributes[StringResources.Strings.Get(54008)] != null)
                        {
                            if (xnrecepN.Attributes[StringResources.Strings.Get(54008)].Value != null)
                            {
                                xnrecepN.Attributes[StringResources.Strings.Get(54008)].Value = row[StringResources.Strings.Get(54008)].ToString();
                            }
                        }

                        if (xnrecepN.Attributes[StringResources.Strings.Get(54036)] != null)
                        {
                            if (xnrecepN.Attributes[StringResources.Strings.Get(54036)].Value != null)
                            {
                                // This attribute takes its value from the column named by resource
                                // key 54060, not from a column named like the attribute itself.
                                xnrecepN.Attributes[StringResources.Strings.Get(54036)].Value = row[StringResources.Strings.Get(54060)].ToString();
                            }
                        }

                        if (xnrecepN.Attributes[StringResources.Strings.Get(54084)] != null)
                        {
                            if (xnrecepN.Attributes[StringResources.Strings.Get(54084)].Value != null)
                            {
                                // This column is converted to a date and written as yyyy-MM-dd.
                                // Non-date content throws.
                                xnrecepN.Attributes[StringResources.Strings.Get(54084)].Value = Convert.ToDateTime(row[StringResources.Strings.Get(54084)]).ToString("yyyy-MM-dd");
                            }
                        }

                        if (xnrecepN.Attributes[StringResources.Strings.Get(54130)] != null)
                        {
                            if (xnrecepN.Attributes[StringResources.Strings.Get(54130)].Value != null)
                            {
                                xnrecepN.Attributes[StringResources.Strings.Get(54130)].Value = row[StringResources.Strings.Get(54130)].ToString();
                            }
                        }

                        if (xnrecepN.Attributes["nom_empleado"] != null)
                        {
                            if (xnrecepN.Attributes["nom_empleado"].Value != null)
                            {
                                // The employee name is also stored in nombreCompleto, which labels
                                // every error row for this receipt. If the template lacks
                                // nom_empleado here, the error rows carry an empty name.
                                xnrecepN.Attributes["nom_empleado"].Value = row["nom_empleado"].ToString();
                                nombreCompleto = row["nom_empleado"].ToString();
                            }
                        }
                    }

                    // Each of these four totals is written as "0" when the row holds the marker
                    // value and as the row's text otherwise.
                    foreach (XmlNode xnP in xnPercepciones)
                    {
                        if (xnP.Attributes[StringResources.Strings.Get(54170)] != null)
                        {
                            if (xnP.Attributes[StringResources.Strings.Get(54170)].Value != null)
                            {
                                if (row[StringResources.Strings.Get(54170)].ToString().Equals("NO"))
                                {
                                    xnP.Attributes[StringResources.Strings.Get(54170)].Value = "0";
                                }
                                else
                                {
                                    xnP.Attributes[StringResources.Strings.Get(54170)].Value = row[StringResources.Strings.Get(54170)].ToString();
                                }
                            }
                        }

                        if (xnP.Attributes[StringResources.Strings.Get(54196)] != null)
                        {
                            if (xnP.Attributes[StringResources.Strings.Get(54196)].Value != null)
                            {
                                if (row[StringResources.Strings.Get(54196)].ToString().Equals("NO"))
                                {
                                    xnP.Attributes[StringResources.Strings.Get(54196)].Value = "0";
                                }
                                else
                                {
                                    xnP.Attributes[StringResources.Strings.Get(54196)].Value = row[StringResources.Strings.Get(54196)].ToString();
                                }
                            }
                        }

                        if (xnP.Attributes[StringResources.Strings.Get(54224)] != null)
                        {
                            if (xnP.Attributes[StringResources.Strings.Get(54224)].Value != null)
                            {
                                if (row[StringResources.Strings.Get(54224)].ToString().Equals("NO"))
                                {
                                    xnP.Attributes[StringResources.Strings.Get(54224)].Value = "0";
                                }
                                else
                                {
                                    xnP.Attributes[StringResources.Strings.Get(54224)].Value = row[StringResources.Strings.Get(54224)].ToString();
                                }
                            }
                        }        
                        
                        // Unlike the three attributes above, this one tests the column for "0"
                        // rather than "NO".
                        if (xnP.Attributes[StringResources.Strings.Get(57132)] != null)
                        {
                            if (xnP.Attributes[StringResources.Strings.Get(57132)].Value != null)
                            {
                                if (row[StringResources.Strings.Get(57132)].ToString().Equals("0"))
                                {
                                    xnP.Attributes[StringResources.Strings.Get(57132)].Value = "0";
                                }
                                else
                                {
                                    xnP.Attributes[StringResources.Strings.Get(57132)].Value = row[StringResources.Strings.Get(57132)].ToString();
                                }
                            }
                        }
                    }


                    // The Deducciones node's Descuento feeds the fourth check: "NO" counts as 0,
                    // and any other value is converted to a number.
                    foreach (XmlNode xnedu in xnDeducciones)
                    {
                        if (xnedu.Attributes["Descuento"] != null)
                        {
                            if (xnedu.Attributes["Descuento"].Value != null)
                            {
                                if (row["Descuento"].ToString().Equals("NO"))
                                {
                                    xnedu.Attributes["Descuento"].Value = "0";
                                    vlrTXAttrTotalDedu = 0;
                                }
                                else
                                {
                                    xnedu.Attributes["Descuento"].Value = row["Descuento"].ToString();
                                    vlrTXAttrTotalDedu = Convert.ToDouble(row["Descuento"]);
                                }

                                // Set whenever the template has this attribute, including when the
                                // row holds "NO". The last check uses it together with
                                // tienePercepciones.
                                tieneDeducciones = true;
                            }
                        }

                        if (xnedu.Attributes["dIMPORTE_HE"] != null)
                        {
                            if (xnedu.Attributes["dIMPORTE_HE"].Value != null)
                            {
                                if (row["dIMPORTE_HE"].ToString().Equals("NO"))
                                {
                                    xnedu.Attributes["dIMPORTE_HE"].Value = "0";
                                }
                                else
                                {
                                    xnedu.Attributes["dIMPORTE_HE"].Value = row["dIMPORTE_HE"].ToString();
                                }                                
                            }
                        }
                    }


                    // Perception lines are only added when the detail table has rows. The employee
                    // filter is built from a resource format and the escaped key, for example
                    // O'Brien becomes O''Brien inside the quoted filter value.
                    if (dtRecibosXMLPercepciones != null && dtRecibosXMLPercepciones.Rows.Count > 0)
                    {
                        DataRow[] percepciones = null;

                        if (!noEmpleado)
                        {
                            percepciones = dtRecibosXMLPercepciones.Select(string.Format(StringResources.Strings.Get(54426), EscaparValorFiltro(row["nom_empleado"])));
                        }
                        else
                        {
                            percepciones = dtRecibosXMLPercepciones.Select(string.Format(StringResources.Strings.Get(54454), EscaparValorFiltro(row[StringResources.Strings.Get(54494)])));
                        }

                        // The Percepciones node must exist in the template. If SelectSingleNode
                        // finds none, the AppendChild call below throws and ends the run.
                        XmlNode nodoPercepciones = xmlDoc.SelectSingleNode("/*[local-name()='Comprobante']/*[name()='cfdi:Complemento']/*[name()='nomina12:Nomina']/*[name()='nomina12:Percepciones']");
                        XmlElement percepcion;

                        foreach (DataRow rowPercepcion in percepciones)
                        {
                            // The three-argument CreateElement call gives the new element the
                            // prefix from resource key 54518 and the nomina12 namespace URI. The
                            // prefix matches the name() tests used to find these nodes.
                            percepcion = xmlDoc.CreateElement(StringResources.Strings.Get(54518), StringResources.Strings.Get(54538), "http://www.sat.gob.mx/nomina12");

                            // "NO" in the source row becomes "0". Otherwise the value is formatted
                            // with the format string from resource key 7428, as are the three
                            // attributes that follow.
                            if (rowPercepcion[StringResources.Strings.Get(54562)].ToString().Equals("NO"))
                            {
                                percepcion.SetAttribute(StringResources.Strings.Get(54562), "0");
                            }
                            else
                            {
                                percepcion.SetAttribute(StringResources.Strings.Get(54562), string.Format(StringResources.Strings.Get(7428), rowPercepcion[StringResources.Strings.Get(54562)]));
                            }

                            if (rowPercepcion[StringResources.Strings.Get(54592)].ToString().Equals("NO"))
                            {
                                percepcion.SetAttribute(StringResources.Strings.Get(54592), "0");
                            }
                            else
                            {
                                percepcion.SetAttribute(StringResources.Strings.Get(54592), string.Format(StringResources.Strings.Get(7428), rowPercepcion[StringResources.Strings.Get(54592)]));
                            }

                            percepcion.SetAttribute(StringResources.Strings.Get(54290), string.Format(StringResources.Strings.Get(7428), rowPercepcion[StringResources.Strings.Get(54290)]));
                            percepcion.SetAttribute(StringResources.Strings.Get(54350), string.Format(StringResources.Strings.Get(7428), rowPercepcion[StringResources.Strings.Get(54350)]));
                            percepcion.SetAttribute(StringResources.Strings.Get(54624), string.Format(StringResources.Strings.Get(7428), rowPercepcion[StringResources.Strings.Get(54624)]));

                            nodoPercepciones.AppendChild(percepcion);
                            // Having at least one perception line marks the receipt as having
                            // perceptions for the final check.
                            tienePercepciones = true;
                        }
                    }

                    XmlNode nodoPercepcionesPension = xmlDoc.SelectSingleNode("/*[local-name()='Comprobante']/*[name()='cfdi:Complemento']/*[name()='nomina12:Nomina']/*[name()='nomina12:Percepciones']");
                    // One extra element is appended under Percepciones for every receipt, whatever
                    // the pension table holds. Its four attributes are set to "0" and are not
                    // changed again in this method.
                    XmlElement elementoPension = xmlDoc.CreateElement(StringResources.Strings.Get(54518), StringResources.Strings.Get(7320), "http://www.sat.gob.mx/nomina12");
                    elementoPension.SetAttribute(StringResources.Strings.Get(57192), "0");
                    elementoPension.SetAttribute(StringResources.Strings.Get(57228), "0");
                    elementoPension.SetAttribute(StringResources.Strings.Get(56560), "0");
                    elementoPension.SetAttribute(StringResources.Strings.Get(56598), "0");
                    nodoPercepcionesPension.AppendChild(elementoPension);


                    // The pension table is filtered once per Pensionados node. Each matching row
                    // overwrites the same four attributes, so with several matches the last row's
                    // values remain, and with none the template values stay.
                    foreach (XmlNode xnpensio in xnPensionados)
                    {
                        DataRow[] pensionados = null;

                        if (!noEmpleado)
                        {
                            pensionados = dtRecibosXMLPensionados.Select(string.Format(StringResources.Strings.Get(54426), EscaparValorFiltro(row["nom_empleado"])));
                        }
                        else
                        {
                            pensionados = dtRecibosXMLPensionados.Select(string.Format(StringResources.Strings.Get(54454), EscaparValorFiltro(row[StringResources.Strings.Get(54494)])));
                        }

                        foreach (DataRow rowPensionado in pensionados)
                        {
                            if (xnpensio.Attributes[StringResources.Strings.Get(56598)] != null)
                            {
                                if (xnpensio.Attributes[StringResources.Strings.Get(56598)].Value != null)
                                {
                                    xnpensio.Attributes[StringResources.Strings.Get(56598)].Value = rowPensionado[StringResources.Strings.Get(56598)].ToString();
                                }
                            }

                            if (xnpensio.Attributes[StringResources.Strings.Get(56560)] != null)
                            {
                                if (xnpensio.Attributes[StringResources.Strings.Get(56560)].Value != null)
                                {
                                    xnpensio.Attributes[StringResources.Strings.Get(56560)].Value = rowPensionado[StringResources.Strings.Get(56560)].ToString();
                                }
                            }

                            if (xnpensio.Attributes[StringResources.Strings.Get(57228)] != null)
                            {
                                if (xnpensio.Attributes[StringResources.Strings.Get(57228)].Value != null)
                                {
                                    xnpensio.Attributes[StringResources.Strings.Get(57228)].Value = rowPensionado[StringResources.Strings.Get(57228)].ToString();
                                }
                            }

                            if (xnpensio.Attributes[StringResources.Strings.Get(57192)] != null)
                            {
                                if (xnpensio.Attributes[StringResources.Strings.Get(57192)].Value != null)
                                {
                                    xnpensio.Attributes[StringResources.Strings.Get(57192)].Value = rowPensionado[StringResources.Strings.Get(57192)].ToString();
                                }
                            }
                        }
                    }


                    // Deduction lines use the same employee filter as the perceptions. When the
                    // table is empty or missing, or no row matches this employee, the Deducciones
                    // node is removed from the receipt rather than left empty.
                    if (dtRecibosXMLDeducciones != null && dtRecibosXMLDeducciones.Rows.Count > 0)
                    {
                        DataRow[] deducciones = null;

                        if (!noEmpleado)
                        {
                            deducciones = dtRecibosXMLDeducciones.Select(string.Format(StringResources.Strings.Get(54426), EscaparValorFiltro(row["nom_empleado"])));
                        }
                        else
                        {
                            deducciones = dtRecibosXMLDeducciones.Select(string.Format(StringResources.Strings.Get(54454), EscaparValorFiltro(row[StringResources.Strings.Get(54494)])));
                        }

                        XmlNode nodoDeducciones = xmlDoc.SelectSingleNode("/*[local-name()='Comprobante']/*[name()='cfdi:Complemento']/*[name()='nomina12:Nomina']/*[name()='nomina12:Deducciones']");
                        // Reset per employee so that an earlier employee's deduction type is not
                        // passed to QuitarAtributo for this one.
                        tipoDeduccionISR = "";
                        XmlElement deduccion;

                        if (deducciones.Length == 0)
                        {
                            XmlNode nodoNomina = xmlDoc.SelectSingleNode("/*[local-name()='Comprobante']/*[name()='cfdi:Complemento']/*[name()='nomina12:Nomina']");
                            // RemoveChild detaches the template's Deducciones node from Nomina. If
                            // the template had no such node, nodoDeducciones is null and this
                            // throws.
                            nodoNomina.RemoveChild(nodoDeducciones);
                        }
                        else
                        {
                            foreach (DataRow rowDeduccion in deducciones)
                            {
                                deduccion = xmlDoc.CreateElement(StringResources.Strings.Get(54518), StringResources.Strings.Get(54748), "http://www.sat.gob.mx/nomina12");
                                deduccion.SetAttribute(StringResources.Strings.Get(54770), string.Format(StringResources.Strings.Get(7428), rowDeduccion[StringResources.Strings.Get(54770)]));
                                deduccion.SetAttribute(StringResources.Strings.Get(54350), string.Format(StringResources.Strings.Get(7428), rowDeduccion[StringResources.Strings.Get(54350)]));
                                deduccion.SetAttribute(StringResources.Strings.Get(54290), string.Format(StringResources.Strings.Get(7428), rowDeduccion[StringResources.Strings.Get(54290)]));

                                if (rowDeduccion["Total"].ToString().Equals("NO"))
                                {
                                    deduccion.SetAttribute("Total", "0");
                                }
                                else
                                {
                                    // "NO" becomes "0"; otherwise Total is formatted with the
                                    // format string from resource key 7428.
                                    deduccion.SetAttribute("Total", string.Format(StringResources.Strings.Get(7428), rowDeduccion["Total"]));
                                }

                                nodoDeducciones.AppendChild(deduccion);

                                // Deductions whose type equals the text from resource key 54800
                                // are summed into vlrTXAttrTotalImpRetenidos, counting only
                                // positive totals. For example, lines of 120 and 0 give 120. Such
                                // a line also sets tienePercepciones and records the type for
                                // QuitarAtributo.
                                if (rowDeduccion[StringResources.Strings.Get(54770)].Equals(StringResources.Strings.Get(54800)))
                                {
                                    if (Convert.ToDouble(rowDeduccion["Total"]) > 0)
                                    {
                                        vlrTXAttrTotalImpRetenidos += Convert.ToDouble(rowDeduccion["Total"]);
                                    }

                                    tienePercepciones = true;
                                    tipoDeduccionISR = StringResources.Strings.Get(54800);
                                }
                            }
                        }
                    }
                    else
                    {
                        XmlNode nodoNomina = xmlDoc.SelectSingleNode("/*[local-name()='Comprobante']/*[name()='cfdi:Complemento']/*[name()='nomina12:Nomina']");
                        XmlNode nodoDeducciones = xmlDoc.SelectSingleNode("/*[local-name()='Comprobante']/*[name()='cfdi:Complemento']/*[name()='nomina12:Nomina']/*[name()='nomina12:Deducciones']");
                        nodoNomina.RemoveChild(nodoDeducciones);
                    }
                    
                    
                    // QuitarAtributo receives only the file path, not xmlDoc, so the save must
                    // happen first for it to see this receipt's edits.
                    xmlDoc.Save(rutaCompletaNombreArchivoDestino);

                    // Passes the receipt counter, the recorded deduction type (empty when none was
                    // found) and the two zero flags gathered while filling the concept and payroll
                    // nodes.
                    QuitarAtributo(rutaCompletaNombreArchivoDestino, noArchivo.ToString(), StringResources.Strings.Get(54810), tipoDeduccionISR, false, false, totalPercepcionesEncontradoCero, totalPercepcionesGEncontradoCero, false);

                    //Validación de consistencia de los datos
                    vlrTXmlTotalPercep = vlrTXmlTotalPercepGravados + vlrTXmlTotalPercepExentos;

                    // The perception sum is gravado plus exento, for example 800 + 200 = 1000, and
                    // each check compares at two decimals. This first check fails when the row
                    // Total written to root Descuento is not 1000. Failing checks add an error row
                    // without stopping the loop or deleting the file.
                    if (Math.Round(vlrTXmlTotalDeducciones, 2) != Math.Round(vlrTXmlTotalPercep, 2))
                    {                        
                        estErr = StringResources.Strings.Get(54816);
                        dtErrores.Rows.Add(nombreCompleto, estErr, StringResources.Strings.Get(55044));
                    }

                    // Second check: the concept value read from the column named by resource key
                    // 53390 must match the same perception sum.
                    if (Math.Round(vlrTXmlTotalDeducParaPercepGravadas, 2) != Math.Round(vlrTXmlTotalPercep, 2))
                    {
                        estErr = StringResources.Strings.Get(55088);
                        dtErrores.Rows.Add(nombreCompleto, estErr, StringResources.Strings.Get(55044));
                    }

                    // Third check: the concept Total, which is the row Total, must match the
                    // perception sum.
                    if (Math.Round(vlrTXmlTotalDeducParaPercepExentas, 2) != Math.Round(vlrTXmlTotalPercep, 2))
                    {
                        estErr = StringResources.Strings.Get(55358);
                        dtErrores.Rows.Add(nombreCompleto, estErr, StringResources.Strings.Get(55044));
                    }

                    // Fourth check: the Deducciones Descuento must equal the summed positive
                    // totals of the matching deduction type. For example, Descuento 120 against
                    // lines of 100 and 20 passes.
                    if (Math.Round(vlrTXAttrTotalDedu, 2) != Math.Round(vlrTXAttrTotalImpRetenidos, 2))
                    {
                        estErr = StringResources.Strings.Get(55616);
                        dtErrores.Rows.Add(nombreCompleto, estErr, StringResources.Strings.Get(55044));
                    }

                    // Logs an error when the Deducciones node had its Descuento attribute but
                    // neither a perception line nor a matching deduction type was found. The
                    // non-short-circuit & still gives the usual boolean AND here.
                    if (!tienePercepciones & tieneDeducciones)
                    {
                        estErr = "NODO DE DEDUCCIONES CONTIENE INFORMACIÓN, NODO DE PERCEPCIONES NO CO";
                        dtErrores.Rows.Add(nombreCompleto, estErr, StringResources.Strings.Get(55044));
                    }
                }


                // The error log is written once, after all receipts, with every collected row.
                // erroresBitacora lets the caller know errors were logged even when the method
                // returns without exception.
                if (dtErrores != null)
                {
                    if (dtErrores.Rows.Count > 0)
                    {
                        erroresBitacora = true;
                        INSERT_BitacoraErrores(dtErrores);
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message is kept, not the exception, and no file cleanup is done. The
                // caller reads mensajeError after seeing a true return.
                estatusError = true;
                mensajeError = e.Message;
            }

            return estatusError;
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted DataTable.Select filter, for
        /// example D'Angelo becomes D''Angelo. Null gives an empty string, and DBNull.Value also
        /// gives an empty string through ToString.
        /// </summary>
        private static string EscaparValorFiltro(object valor)
        {
            return valor == null ? "" : valor.ToString().Replace("'", "''");
        }

    }
}
