/*
 * Lists payroll receipts for a company picked from a combo box and runs each long task on its own
 * BackgroundWorker: stamping/importing receipts, importing e-mail addresses from a spreadsheet,
 * exporting the grid, and PDF generation. Company settings load once on form load into
 * dtConfigEmpresa, and the selected company's EMIRFC value keys every later lookup of its receipts
 * folder and sender address. Each button clears the shared estatusError and mensajeError flags,
 * then starts a worker. The worker's DoWork reports 1 and 100 to show and hide the processing
 * panel. RunWorkerCompleted reads those flags on the UI thread to show an error or the results.
 */
using Generar_XML_de_Nomina.Clases;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Windows.Forms;
using MetroFramework.Forms;
using System.Data.SqlClient;
using Generar_XML_de_Nomina.GenerarXML;
using System.Net.Mail;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Parsing;
using System.Drawing.Imaging;
using System.Xml.Serialization;
using Genera_Polizas_Jalvidex.Configuraciones;

namespace Generar_XML_de_Nomina
{
    public partial class FrmEnvioReciboNomina : MetroForm
    {
        /// <summary>
        /// Helper instance replaced with a new one by most operations; INSERT_Correos reuses the
        /// one IMPORT_Correos created just before starting its worker, so that order must hold.
        /// </summary>
        ClsMetodos metodos;
        /// <summary>
        /// Receipts folder of the selected company, taken from CODRUTARECIBOSTIMBRADO before the
        /// import worker starts and read by IMPORT_Recibos on the worker thread.
        /// </summary>
        private string rutaRecibosTimbrado;
        /// <summary>
        /// Receipts table bound to the grid; chkbTodos writes its first column and btnAceptar
        /// filters it on cheque = 1.
        /// </summary>
        private DataTable dtRecibosNomina;
        /// <summary>
        /// Error flag and message written by worker-side methods and read in each
        /// RunWorkerCompleted handler; every button resets them before starting.
        /// </summary>
        private bool estatusError;
        private string mensajeError;
        FrmImportarCorreos importarCorreos;
        bool estatusImportarCorreo;
        /// <summary>
        /// Spreadsheet path chosen in the import dialog, stored before the e-mail worker starts so
        /// INSERT_Correos can read it off the UI thread.
        /// </summary>
        string rutaPlantillaExcel;
        /// <summary>
        /// Company configuration rows loaded on form load; also the combo box's data source, with
        /// EMIRFC as the value searched by later Select filters.
        /// </summary>
        private DataTable dtConfigEmpresa;

        [DllImport("user32.DLL", EntryPoint = "ReleaseCapture")]
        private extern static void ReleaseCapture();
        [DllImport("user32.DLL", EntryPoint = "SendMessage")]
        private extern static void SendMessage(System.IntPtr hWnd, int wMsg, int wParam, int lParam);

        public FrmEnvioReciboNomina()
        {
            InitializeComponent();

            rutaRecibosTimbrado = "";
            estatusError = false;
            mensajeError = "";
            estatusImportarCorreo = false;
            rutaPlantillaExcel = "";
        }

        private void FrmEnvioReciboNomina_Load(object sender, EventArgs e)
        {
            SELECT_ConfigEmpresas();
        }

        /// <summary>
        /// Wired to the body panel's MouseDown; mouse capture is released first, then the message
        /// is sent to this form's own window handle.
        /// </summary>
        private void MoverVentana_MouseDown(object sender, MouseEventArgs e)
        {
            ReleaseCapture();
            SendMessage(Handle, 0x112, 0xf012, 0);
        }

        private void btnCerrar_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnImportarRecibos_Click(object sender, EventArgs e)
        {
            mensajeError = "";
            estatusError = false;
            // SelectedIndex is -1 right after loading, so the user must pick a company before any
            // import runs.
            if (cbEmpresas.SelectedIndex > -1)
            {
                // Builds a filter such as EMIRFC = 'X' for a selected value X and takes the first
                // matching row's folder; with no match nothing starts and no message is shown.
                DataRow[] drConfigEmpresa = dtConfigEmpresa.Select("EMIRFC = '"+ cbEmpresas.SelectedValue.ToString() + "'");
                if (drConfigEmpresa.Length > 0)
                {
                    rutaRecibosTimbrado = drConfigEmpresa[0]["CODRUTARECIBOSTIMBRADO"].ToString();
                    m_oWorkerImportarRecibos.RunWorkerAsync();
                }
            } else
            {
                MessageBox.Show(Mensajes.mESeleccionarEmpresa, Mensajes.mTituloAvisoSingle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }            
        }

        /// <summary>
        /// Sends the checked receipts by handing only rows whose cheque column equals 1 to a modal
        /// FrmEnviarCorreo, together with the company's CODCORREO address.
        /// </summary>
        private void btnAceptar_Click(object sender, EventArgs e)
        {
            string correoEmpresa = "";
            mensajeError = "";
            estatusError = false;
            if (dtRecibosNomina != null && dtRecibosNomina.Rows.Count > 0)
            {
                DataRow[] drSelect = dtRecibosNomina.Select("cheque = 1");
                if (drSelect.Length > 0)
                {
                    DataRow[] drConfigEmpresa = dtConfigEmpresa.Select("EMIRFC = '" + cbEmpresas.SelectedValue.ToString() + "'");
                    if (drConfigEmpresa.Length > 0)
                    {
                        // If no configuration row matches the selected company, correoEmpresa
                        // stays an empty string and the dialog still opens.
                        correoEmpresa = drConfigEmpresa[0]["CODCORREO"].ToString();
                    }
                    FrmEnviarCorreo frmEnviarCorreo = new FrmEnviarCorreo();
                    frmEnviarCorreo.drRecibosNomina = drSelect;
                    frmEnviarCorreo.correoEmpresa = correoEmpresa;
                    frmEnviarCorreo.ShowDialog();
                    // ShowDialog blocks until the send dialog closes, so disposing it right after
                    // is done only once the user is finished with it.
                    frmEnviarCorreo.Dispose();
                }
            }
        }

        //-----------------------------------------------------------------

        private void btnImportarCorreos_Click(object sender, EventArgs e)
        {
            mensajeError = "";
            estatusError = false;
            // IMPORT_Correos shows its own modal dialog and starts the worker only if that dialog
            // reports success.
            IMPORT_Correos();
        }

        private void btnExportarInformacion_Click(object sender, EventArgs e)
        {
            mensajeError = "";
            estatusError = false;
            // Checks the grid's row count, not dtRecibosNomina, so export needs receipts to be
            // loaded and bound first.
            if (dgvRecibosNomina.Rows.Count > 0)
            {
                m_oWorkerExportarInformacion.RunWorkerAsync();
            } else
            {
                MessageBox.Show(Mensajes.mInformacionVacia, Mensajes.mTituloAviso, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void btnGenerarPDF_Click(object sender, EventArgs e)
        {
            estatusError = false;
            mensajeError = "";
            if (dgvRecibosNomina.Rows.Count > 0)
            {
                m_oWorkerGeneratePDF.RunWorkerAsync();
            }
            else
            {
                MessageBox.Show(Mensajes.mInformacionVacia, Mensajes.mTituloAviso, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        //-----------------------------------------------------------------
        private void m_oWorkerImportarRecibos_DoWork(object sender, DoWorkEventArgs e)
        {
            // Progress value 1 shows the processing panel and 100 hides it; the ProgressChanged
            // handler looks only at these two values.
            m_oWorkerImportarRecibos.ReportProgress(1);
            IMPORT_Recibos();   
            m_oWorkerImportarRecibos.ReportProgress(100);
        }

        private void m_oWorkerImportarRecibos_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 1)
            {
                plProcesar.Invoke((MethodInvoker)(() => { plProcesar.Visible = true; }));
            } else if (e.ProgressPercentage == 100)
            {
                plProcesar.Invoke((MethodInvoker)(() => { plProcesar.Visible = false; }));
            }
        }

        /// <summary>
        /// Runs on the UI thread after IMPORT_Recibos: the progress bar resets, then either the
        /// error text appears or the table is bound.
        /// </summary>
        private void m_oWorkerImportarRecibos_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            pbProceso.Invoke((MethodInvoker)(() => { pbProceso.Value = 0; }));
            if (estatusError)
            {
                MessageBox.Show(Mensajes.mMensaje + mensajeError, Mensajes.mTituloAviso, MessageBoxButtons.OK, MessageBoxIcon.Information);
            } else
            {
                if (dtRecibosNomina != null && dtRecibosNomina.Rows.Count > 0)
                {
                    
                } else
                { 
                    MessageBox.Show(Mensajes.mSinRecibosImportar, Mensajes.mTituloAvisoSingle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                // For example, 12 imported rows show 12 in the title bar's count label and fill
                // the grid with 12 rows.
                lblCantidadR.Text = dtRecibosNomina.Rows.Count.ToString();
                dgvRecibosNomina.DataSource = dtRecibosNomina;
            }
        }

        //--------------------------------------------------------------------

        private void m_oWorkerImportarCorreos_DoWork(object sender, DoWorkEventArgs e)
        {
            m_oWorkerImportarCorreos.ReportProgress(1);
            INSERT_Correos();
            m_oWorkerImportarCorreos.ReportProgress(100);
        }

        private void m_oWorkerImportarCorreos_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 1)
            {
                plProcesar.Invoke((MethodInvoker)(() => { plProcesar.Visible = true; }));
            }
            else if (e.ProgressPercentage == 100)
            {
                plProcesar.Invoke((MethodInvoker)(() => { plProcesar.Visible = false; }));
            }
        }

        /// <summary>
        /// After a successful e-mail import the receipts are reloaded by reusing the stamping
        /// button's handler, so the grid picks up the new addresses for the currently selected
        /// company.
        /// </summary>
        private void m_oWorkerImportarCorreos_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            pbProceso.Invoke((MethodInvoker)(() => { pbProceso.Value = 0; }));
            if (estatusError)
            {
                MessageBox.Show(Mensajes.mMensaje + mensajeError, Mensajes.mTituloAviso, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                btnImportarRecibos_Click(sender, e);
            }
        }

        //--------------------------------------------------------------------

        private void m_oWorkerExportarInformacion_DoWork(object sender, DoWorkEventArgs e)
        {
            m_oWorkerExportarInformacion.ReportProgress(1);
            EXPORT_Informacion();
            m_oWorkerExportarInformacion.ReportProgress(100);
        }

        private void m_oWorkerExportarInformacion_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 1)
            {
                plProcesar.Invoke((MethodInvoker)(() => { plProcesar.Visible = true; }));
            }
            else if (e.ProgressPercentage == 100)
            {
                plProcesar.Invoke((MethodInvoker)(() => { plProcesar.Visible = false; }));
            }
        }

        /// <summary>
        /// Export reports only errors; on success the panel hides with no message.
        /// </summary>
        private void m_oWorkerExportarInformacion_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            pbProceso.Invoke((MethodInvoker)(() => { pbProceso.Value = 0; }));
            if (estatusError)
            {
                MessageBox.Show(Mensajes.mMensaje + mensajeError, Mensajes.mTituloAviso, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }           
        }
        //------------------------------------------------------------------

        private void m_oWorkerEnviarCorreo_DoWork(object sender, DoWorkEventArgs e)
        {
        }

        /// <summary>
        /// Same show and hide panel pattern as the other workers, keyed on progress values 1 and
        /// 100.
        /// </summary>
        private void m_oWorkerEnviarCorreo_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 1)
            {
                plProcesar.Invoke((MethodInvoker)(() => { plProcesar.Visible = true; }));
            }
            else if (e.ProgressPercentage == 100)
            {
                plProcesar.Invoke((MethodInvoker)(() => { plProcesar.Visible = false; }));
            }
        }

        /// <summary>
        /// Mirrors the receipts import completion: it shows the error or binds dtRecibosNomina and
        /// updates the count label.
        /// </summary>
        private void m_oWorkerEnviarCorreo_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            pbProceso.Invoke((MethodInvoker)(() => { pbProceso.Value = 0; }));
            if (estatusError)
            {
                MessageBox.Show(Mensajes.mMensaje + mensajeError, Mensajes.mTituloAviso, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                if (dtRecibosNomina != null && dtRecibosNomina.Rows.Count > 0)
                {
                }
                else
                {
                    MessageBox.Show(Mensajes.mSinRecibosImportar, Mensajes.mTituloAvisoSingle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                lblCantidadR.Text = dtRecibosNomina.Rows.Count.ToString();
                dgvRecibosNomina.DataSource = dtRecibosNomina;
            }
        }

        /// <summary>
        /// Reports only start and end, so the panel appears and disappears around the run; the
        /// button that starts this worker begins hidden in the layout.
        /// </summary>
        private void m_oWorkerGeneratePDF_DoWork(object sender, DoWorkEventArgs e)
        {
            m_oWorkerGeneratePDF.ReportProgress(1);
            m_oWorkerGeneratePDF.ReportProgress(100);
        }

        private void m_oWorkerGeneratePDF_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 1)
            {
                plProcesar.Invoke((MethodInvoker)(() => { plProcesar.Visible = true; }));
            }
            else if (e.ProgressPercentage == 100)
            {
                plProcesar.Invoke((MethodInvoker)(() => { plProcesar.Visible = false; }));
            }
        }

        private void m_oWorkerGeneratePDF_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            pbProceso.Invoke((MethodInvoker)(() => { pbProceso.Value = 0; }));
            if (estatusError)
            {
                MessageBox.Show(Mensajes.mMensaje + mensajeError, Mensajes.mTituloAviso, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Runs on the worker thread: fills dtRecibosNomina from the company folder and passes
        /// pbProceso to ClsMetodos. Helper failures and exceptions both end up in the shared error
        /// fields.
        /// </summary>
        private void IMPORT_Recibos()
        {
            try
            {
                metodos = new ClsMetodos();
                dtRecibosNomina = metodos.IMPORT_Recibos(rutaRecibosTimbrado, pbProceso);
                if (metodos.estatusError)
                {
                    mensajeError = metodos.mensajeError;
                    estatusError = true;
                }
            } catch (Exception ex)
            {
                mensajeError = ex.Message;
                estatusError = true; 
            }
        }

        /// <summary>
        /// Runs on the UI thread, since it opens a modal dialog. estatus on the dialog decides
        /// whether the worker starts. The path is read from the dialog's text box before Dispose.
        /// </summary>
        private void IMPORT_Correos()
        {
            estatusImportarCorreo = false;
            try
            {
                metodos = new ClsMetodos();
                importarCorreos = new FrmImportarCorreos();
                importarCorreos.ShowDialog();
                
                if (importarCorreos.estatus)
                {
                    rutaPlantillaExcel = importarCorreos.txtPlantillaExcel.Text;
                    m_oWorkerImportarCorreos.RunWorkerAsync();
                }
                importarCorreos.Dispose();
            } catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message, Mensajes.mTituloAviso, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Runs on the worker thread using the ClsMetodos instance made in IMPORT_Correos; here a
        /// true return from SELECT_ExcelCorreos counts as failure and copies its message.
        /// </summary>
        private void INSERT_Correos()
        {
            estatusError = false;
            try
            {
                if (metodos.SELECT_ExcelCorreos(rutaPlantillaExcel, pbProceso))
                {
                    mensajeError = metodos.mensajeError;
                    estatusError = true;
                }
            }
            catch (Exception ex)
            {
                estatusError = true;
                mensajeError = ex.Message;
            }
        }

        /// <summary>
        /// Called from Load. It binds the combo box only when rows come back, showing NMEMPRESA and
        /// keeping EMIRFC as the value. Helper errors and exceptions are both shown with the
        /// connectivity message prefix.
        /// </summary>
        private void SELECT_ConfigEmpresas()
        {
            try
            {
                metodos = new ClsMetodos();
                dtConfigEmpresa = metodos.SELECT_ConfiguracionEmpresa("1", "");
                if (!metodos.estatusError)
                {
                    if (dtConfigEmpresa != null && dtConfigEmpresa.Rows.Count > 0)
                    {
                        cbEmpresas.DataSource = dtConfigEmpresa;
                        cbEmpresas.DisplayMember = "NMEMPRESA";
                        cbEmpresas.ValueMember = "EMIRFC";
                        // Clearing the selection after binding leaves no company chosen until the
                        // user picks one.
                        cbEmpresas.SelectedIndex = -1;
                    }
                }
                else
                {
                    MessageBox.Show(Mensajes.mRespuestaConectividad + metodos.mensajeError, Mensajes.mTituloAviso, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(Mensajes.mRespuestaConectividad + ex.Message, Mensajes.mTituloAviso, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Runs on the worker thread and passes the grid itself plus the progress bar to
        /// GENERATE_Excel; any exception becomes the shared error shown on completion.
        /// </summary>
        private void EXPORT_Informacion()
        {
            try
            {
                metodos = new ClsMetodos();
                metodos.GENERATE_Excel(dgvRecibosNomina, pbProceso);
            } catch (Exception ex)
            {
                estatusError = true;
                mensajeError = ex.Message;
            }
        }

        /// <summary>
        /// Sets the first column of every row by position to "1" when checked or "0" when
        /// unchecked. btnAceptar's cheque = 1 filter relies on that column being first. With no
        /// table or no rows, the click changes nothing.
        /// </summary>
        private void chkbTodos_Click(object sender, EventArgs e)
        {
            if (dtRecibosNomina != null && dtRecibosNomina.Rows.Count > 0)
            {
                if (chkbTodos.CheckState == CheckState.Checked)
                {
                    foreach (DataRow row in dtRecibosNomina.Rows)
                    {
                        row[0] = "1";
                    }
                }
                else
                {
                    foreach (DataRow row in dtRecibosNomina.Rows)
                    {
                        row[0] = "0";
                    }
                }
            }
        }
    }
}
