using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using OfficeOpenXml;

namespace Generar_XML_de_Nomina.Clases
{
    public partial class ClsMetodos
    {
        //Metodo que elimina las partes que no se necesitan para Timbrar XML
        private void QuitarAtributo(string rutaReciboXML, string noArchivo, string tipo, string quitarTotalImpuestosRetenidos, bool totalSueldosValidar
            , bool TotalSeparacionIndemnizacionValidar, bool removerDescuento, bool removerTotalDeducciones, bool validarTotalOtrasDeducciones) {
            //Se obtiene el directio donde se encuentra el archivo que se va a editar
            string rutaCarpeta = Path.GetDirectoryName(rutaReciboXML);
            //Se obtiene el nombre del archivo que se va a editar
            string nombreArchivo = Path.GetFileNameWithoutExtension(rutaReciboXML);
            //Se arma el nombre del nuevo archivo
            string rutaAguardarArchivo = "\\" + nombreArchivo + "_" + noArchivo +".xml";

            //Variables cadenas para actualiazar archivo
            string descuentosCompletoViejo = "";
            // This stays empty, so each Replace below deletes the matched text outright.
            string descuentosCompletoNuevo = "";

            //Variable para leer el archivo original
            StreamReader sr2 = new StreamReader(rutaReciboXML);
            // The whole source is read into memory before the new file is written. At the end the
            // source is deleted, leaving only <name>_<noArchivo>.xml in the same folder.
            string archivoViejo = sr2.ReadToEnd();
            sr2.Close();
          
            //Validar si existe archivo
            if (File.Exists(rutaCarpeta + rutaAguardarArchivo))
            {
                //Se elimina el archivo
                File.Delete(rutaCarpeta + rutaAguardarArchivo);
            }

            //Validar si existe archivo
            if (!File.Exists(rutaCarpeta + rutaAguardarArchivo))
            {
                //Se crea el archivo
                using (StreamWriter file = new StreamWriter(rutaCarpeta + rutaAguardarArchivo, true))
                {
                    //Validar tipo de movimiento XML
                    if (tipo.Equals("s:Tfiniquitos"))
                    {
                        //Se quita el total de Otros pagos
                        descuentosCompletoViejo = archivoViejo.Replace("TotalOtrosPagos=\"0.00\"", descuentosCompletoNuevo);
                        // Matches are exact text, so only attributes written exactly as "0.00" are
                        // removed. Any other value or number format stays in the output.
                        descuentosCompletoViejo = descuentosCompletoViejo.Replace("TotalSueldos=\"0.00\"", descuentosCompletoNuevo);
                        descuentosCompletoViejo = descuentosCompletoViejo.Replace("TotalSeparacionIndemnizacion=\"0.00\"", descuentosCompletoNuevo);

                        if (!totalSueldosValidar)
                        {
                            // This pattern includes the trailing space, so an occurrence not
                            // followed by a space is left alone. TotalGravado goes only when
                            // totalSueldosValidar is false.
                            descuentosCompletoViejo = descuentosCompletoViejo.Replace("TotalGravado=\"0.00\" ", descuentosCompletoNuevo);
                        }

                        if (!TotalSeparacionIndemnizacionValidar)
                        {
                            // TotalExento is removed only when TotalSeparacionIndemnizacionValidar
                            // is false.
                            descuentosCompletoViejo = descuentosCompletoViejo.Replace("TotalExento=\"0.00\" ", descuentosCompletoNuevo);
                        }

                        if (validarTotalOtrasDeducciones)
                        {
                            // Unlike the two flags above, this one removes TotalOtrasDeducciones
                            // when it is true.
                            descuentosCompletoViejo = descuentosCompletoViejo.Replace("TotalOtrasDeducciones=\"0.00\" ", descuentosCompletoNuevo);
                        }
                    }

                    //Validar tipo de movimiento XML
                    if (tipo.Equals("s:Tliquidacion"))
                    {
                        //Se quita el total de Otros pagos y sueldos
                        descuentosCompletoViejo = archivoViejo.Replace("TotalOtrosPagos=\"0.00\"", descuentosCompletoNuevo);
                        descuentosCompletoViejo = descuentosCompletoViejo.Replace("TotalSueldos=\"0.00\"", descuentosCompletoNuevo);
                    }

                    //Validar tipo de movimiento XML
                    if (tipo.Equals("s:Tancap"))
                    {
                        //Se quita el total de otras prestaciones, otros pagos, sueldos y separacion indemnizacion
                        descuentosCompletoViejo = archivoViejo.Replace("TotalOtrasPrestaciones=\"0\"", descuentosCompletoNuevo);
                        // TotalOtrasPrestaciones was matched above as "0", without decimals, while
                        // the rest use "0.00".
                        descuentosCompletoViejo = descuentosCompletoViejo.Replace("TotalOtrosPagos=\"0.00\"", descuentosCompletoNuevo);
                        descuentosCompletoViejo = descuentosCompletoViejo.Replace("TotalSueldos=\"0.00\"", descuentosCompletoNuevo);
                        descuentosCompletoViejo = descuentosCompletoViejo.Replace("TotalSeparacionIndemnizacion=\"0.00\"", descuentosCompletoNuevo);
                    }

                    //Validar tipo de movimiento XML
                    if (tipo.Equals("s:TSeparacionIndemnizacion"))
                    {
                        //Se quita el total de Otros pagos, total pagado, sueldos y otras deducciones
                        descuentosCompletoViejo = archivoViejo.Replace("TotalOtrosPagos=\"0.00\"", descuentosCompletoNuevo);
                        descuentosCompletoViejo = descuentosCompletoViejo.Replace("TotalPagado=\"0.00\"", descuentosCompletoNuevo);
                        descuentosCompletoViejo = descuentosCompletoViejo.Replace("TotalSueldos=\"0.00\"", descuentosCompletoNuevo);
                        descuentosCompletoViejo = descuentosCompletoViejo.Replace("TotalOtrasDeducciones=\"0.00\"", descuentosCompletoNuevo);

                        // The ATRIBUTO_* tokens are literal text in the source file. The two
                        // retained-tax tokens are removed only when quitarTotalImpuestosRetenidos
                        // is blank or whitespace, and a null value throws here.
                        if (quitarTotalImpuestosRetenidos.Trim().Length == 0)
                        {
                            descuentosCompletoViejo = descuentosCompletoViejo.Replace("ATRIBUTO_IMPUESTOS_RETENIDOS_1", descuentosCompletoNuevo);
                            descuentosCompletoViejo = descuentosCompletoViejo.Replace("ATRIBUTO_IMPUESTOS_RETENIDOS_2", descuentosCompletoNuevo);
                        }

                        if (removerDescuento)
                        {
                            descuentosCompletoViejo = descuentosCompletoViejo.Replace("ATRIBUTO_DESCUENTO", descuentosCompletoNuevo);
                        }

                        if (removerTotalDeducciones)
                        {
                            descuentosCompletoViejo = descuentosCompletoViejo.Replace("ATRIBUTO_TOTAL_DEDUCCIONES", descuentosCompletoNuevo);
                        }
                    }


                    //Si la información no se actualizo se le asigan la original
                    if (descuentosCompletoViejo.Trim().Length == 0)
                    {
                        // When tipo matches none of the four types, or the edits leave only
                        // whitespace, the original text is written unchanged.
                        descuentosCompletoViejo = archivoViejo;
                    }
                    
                    //Se escribe los cambios al archivo
                    file.Write(descuentosCompletoViejo);

                    //Se cierra los archivos
                    file.Close();
                    sr2.Close();
                }

                //Validar si existe archivo
                if (File.Exists(rutaReciboXML))
                {
                    //Se elimina el archivo
                    File.Delete(rutaReciboXML);
                }
            }
        }

        //Metodo que inserta comillas en la cadena enviada
        private string INSERT_Comillas(string texto)
        {
            // Doubles every single quote so the text can sit inside a SQL string literal. For
            // example, O'Ne'il gives O''Ne''il.
            string resultado = texto;
            int contarCaracteres = 0;
            for (int i = 0; i <= texto.Length - 1; i++)
            {
                if (texto[i].Equals('\''))
                {
                    // resultado grows by one character for each quote already doubled, so the
                    // insert index is shifted by that count. For a'b'c, the second quote at index
                    // 3 is inserted at index 4.
                    resultado = resultado.Insert(i + contarCaracteres, "'");
                    contarCaracteres += 1;
                }
            }
            return resultado;
        }

        //Metodo que obtiene los estamentos de un Excel en una cadena pero si un contrato es vacio se lo salta
        public bool SELECT_Excel(string ruta, int columnaExcel, System.Windows.Forms.Label lblProceso, System.Windows.Forms.ProgressBar pbProcessBar, string opcion,
            string pestaña, bool noEmpleado, string versionXML)
        {
            //Variables
            estatusError = false;
            // Returns estatusError, so true means failure. Rows from 2 onward become SQL tuples
            // such as ('a','b','c'), sent in groups of up to 900 through INSERT_InformacionExcel.
            // formatoFecha, read here, is used to rewrite every accepted date cell.
            formatoFecha = getFormatoFechaSql();
            infoExcel = "";
            lsListaInfoExcel = new List<String>();

            infoExcelTemp = "";
            noContrato = 0;

            //Captura del tipo de archivo subido retonara 's' si es .xls o 'x' si es .xlsx
            char tipoArchivo = ruta[ruta.Length - 1];
            try
            {              
                //Si es .xls lo convierte a .xlsx
                if (tipoArchivo == 's')
                {
                    // Later steps use the path that Convertx returns.
                    ruta = Convertx(ruta);
                }
                
                //Si es .xlsx
                FileInfo fileInfo = new FileInfo(@ruta);

                //Carga el excel en una tabla
                using ExcelPackage package = new ExcelPackage(fileInfo);

                // A missing sheet name gives null, which the else branch below handles.
                ExcelWorksheet worksheet = package.Workbook.Worksheets[pestaña];

                //Validar si Excel tiene la pestaña a buscar
                if (worksheet != null)
                {
                    //Se muestra el proceso
                    lblProceso.Invoke(new MethodInvoker(delegate () { lblProceso.Visible = true; }));
                    //Se muestra la barra de proceso            
                    pbProcessBar.Invoke(new MethodInvoker(delegate () { pbProcessBar.Visible = true; }));
                    pbProcessBar.Invoke(new MethodInvoker(delegate () { pbProcessBar.Value = pbProcessBar.Minimum; }));

                    //Variables
                    string infoBD = "";

                    //Barrido de Excel por renglon
                    for (int renglon = 2; renglon <= worksheet.Dimension.End.Row; renglon++)
                    {
                        //Se muestra el proceso
                        pbProcessBar.Invoke(new MethodInvoker(delegate ()
                        {
                            // The range becomes 1 to last row + 1, and the bar advances one step
                            // per row read.
                            pbProcessBar.Minimum = 1;
                            pbProcessBar.Maximum = worksheet.Dimension.End.Row + 1;
                            pbProcessBar.Increment(1);
                        }));

                        if (renglon == 2660)
                        {
                            Console.WriteLine("Parar");
                        }

                        //Validar si el rengon esta vacio
                        if (worksheet.Cells[renglon, 1].Value != null && !worksheet.Cells[renglon, 1].Value.ToString().Trim().Equals(""))
                        {
                            noContrato += 1;
                            //Barrido de excel por columna
                            for (int columna = 1; columna < columnaExcel + 1; columna++)
                            {
                                //Obtiene el valor de la celda
                                infoBD = (worksheet.Cells[renglon, columna].Value != null ? worksheet.Cells[renglon, columna].Value : "").ToString();
                                
                                //Validar si hay contenido para verificar el formato de fecha
                                switch (opcion)
                                {
                                    case "timbrar":
                                        //Validar el formato de la fecha - Columna 4|5|6
                                        switch (columna)
                                        {
                                            case 4:
                                            case 5:
                                            case 6:
                                                //Validar si la celda fecha es fecha o numero
                                                if (infoBD.Length == 0 || !infoBD.All(char.IsDigit))
                                                {
                                                    if (infoBD.Trim().Length > 0)
                                                    {
                                                        //Convierte la celda a tipo fecha y el formato lo convierte a como se a especificado
                                                        infoBD = Convert.ToDateTime(infoBD).ToString(formatoFecha);
                                                    }
                                                }
                                                else
                                                {
                                                    //Validar formato
                                                    if (columna == 4)
                                                    {
                                                        mensajeError = "datoInvalidoColumnaD";
                                                        estatusError = true;
                                                    }
                                                    
                                                    //Validar formato
                                                    if (columna == 5)
                                                    {
                                                        mensajeError = "datoInvalidoColumnaE";
                                                        estatusError = true;
                                                    }
                                                    
                                                    //Validar formato
                                                    if (columna == 6)
                                                    {
                                                        mensajeError = "datoInvalidoColumnaF";
                                                        estatusError = true;
                                                    }
                                                }
                                                break;

                                        }
                                        break;

                                    case "regidue":
                                        //Validar el formato de la fecha - Columna 3
                                        if (columna == 3)
                                        {
                                            // Same rule for column C, except that an empty cell is
                                            // checked first.
                                            if (infoBD.Trim().Length > 0)
                                            {
                                                if (infoBD.All(char.IsDigit))
                                                {
                                                    //Si la celda es un numero la fecha es invalida
                                                    mensajeError = "datoInvalidoColumnaC";
                                                    estatusError = true;
                                                }
                                                else
                                                {
                                                    //Convierte la celda a tipo fecha y el formato lo convierte a como se a especificado
                                                    infoBD = Convert.ToDateTime(infoBD).ToString(formatoFecha);
                                                }
                                            }
                                        }
                                        break;
                                }

                                // A rejected cell abandons the row, and the row loop ends too.
                                // Nothing is sent while estatusError is set, so one bad cell means
                                // no row of the sheet is inserted.
                                if (estatusError)
                                {
                                    break;
                                }
                            
                                //Validar si es la ultima celda
                                if (columna == columnaExcel)
                                {
                                    // Each value is single-quoted with inner quotes doubled. Only
                                    // the last column omits the comma, giving 'a','b','c' for
                                    // three columns.
                                    infoExcel += "'" + INSERT_Comillas(infoBD) + "'";
                                }
                                else
                                {
                                    infoExcel += "'" + INSERT_Comillas(infoBD) + "',";
                                }
                            }

                            if (estatusError)
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }


                        // noContrato counts non-blank rows, and every 900th row closes a group.
                        // For example, 2,000 rows give groups of 900, 900 and 200, each a
                        // comma-separated list of parenthesised tuples.
                        if (infoExcel.Trim().Length > 0)
                        {
                            //Solo si es la ultima opcion carga archivo completo
                            if (noContrato == 900)
                            {
                                if (infoExcelTemp != "")
                                {
                                    infoExcelTemp += ",(" + infoExcel + ")";
                                }
                                else
                                {
                                    infoExcelTemp = "(" + infoExcel + ")";
                                }

                                lsListaInfoExcel.Add(infoExcelTemp);
                                infoExcelTemp = "";
                                noContrato = 0;
                            }
                            else
                            {
                                //La última informacion capturada del Excel se le agregan los renglones faltantes
                                if (renglon == worksheet.Dimension.End.Row)
                                {
                                    // Reaching the sheet's last row closes the group early.
                                    if (infoExcelTemp != "")
                                    {
                                        infoExcelTemp += ",(" + infoExcel + ")";
                                    }
                                    else
                                    {
                                        infoExcelTemp = "(" + infoExcel + ")";
                                    }

                                    lsListaInfoExcel.Add(infoExcelTemp);
                                    infoExcelTemp = "";
                                    noContrato = 0;
                                }
                                else
                                {
                                    if (infoExcelTemp != "")
                                    {
                                        infoExcelTemp += ",(" + infoExcel + ")";
                                    }
                                    else
                                    {
                                        infoExcelTemp = "(" + infoExcel + ")";
                                    }
                                }
                            }                          
                        }

                        infoExcel = "";
                    }

                    //Validar que quede registros iguales a 900
                    if (infoExcelTemp.Trim().Length > 0)
                    {
                        // Closes the partial group when the scan stopped at a blank row before the
                        // sheet's last row.
                        lsListaInfoExcel.Add(infoExcelTemp);
                        infoExcelTemp = "";
                        noContrato = 0;
                    }
                    
                    if (!estatusError)
                    {
                        //Minimo el maximo en el proceso
                        int prossReg = 0;

                        //Verificar si hay algo en la cadena
                        if (lsListaInfoExcel.Count > 0)
                        {
                            //Se muestra el proceso
                            lblProceso.Invoke(new MethodInvoker(delegate () { lblProceso.Text = "Guardando en BD..."; }));
                            //Se muestra la barra de proceso            
                            pbProcessBar.Invoke(new MethodInvoker(delegate () { pbProcessBar.Visible = true; }));

                            //Se muestra el proceso
                            pbProcessBar.Invoke(new MethodInvoker(delegate ()
                            {
                                pbProcessBar.Minimum = 1;
                                pbProcessBar.Maximum = lsListaInfoExcel.Count;
                            }));

                            // Groups are inserted in order, and a true result from
                            // INSERT_InformacionExcel stops the rest. Groups already sent are not
                            // undone here.
                            for (int elemento = 0; elemento < lsListaInfoExcel.Count; elemento++)
                            { 
                                //Insertar información a la tabla
                                if (INSERT_InformacionExcel(lsListaInfoExcel[elemento], opcion, noEmpleado, versionXML))
                                {
                                    break;
                                }

                                prossReg++;
                                //Se muestra el proceso
                                pbProcessBar.Invoke(new MethodInvoker(delegate () { pbProcessBar.Value = prossReg; }));
                            }
                        }                        
                    }
                }
                else
                {
                    mensajeError = "El Excel seleccionado no cuenta con una hoja de " + pestaña + " para continuar con el proceso.\r\n" +
                        "Por favor elegir otro Excel o modificar el nombre de la pestaña del Excel.";
                    estatusError = true;
                }
            }
            catch (Exception e)
            {
                // Any exception, such as an unparsable date or an unreadable file, ends the whole
                // read. The message includes the sheet name.
                mensajeError = "Error al querer obtener en la información en el Excel.\r\n" +
                    "Pestaña del Excel: " + pestaña + "\r\n" +
                    "•Mensaje: " + e.Message;
                estatusError = true;
            }

            return estatusError;
        }
    }
}
