namespace Generar_XML_de_Nomina
{
    partial class FrmEnvioReciboNomina
    {
        /// <summary>
        /// Variable del diseñador necesaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Limpiar los recursos que se estén utilizando.
        /// </summary>
        /// <param name="disposing">true si los recursos administrados se deben desechar; false en caso contrario.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código generado por el Diseñador de Windows Forms

        /// <summary>
        /// Método necesario para admitir el Diseñador. No se puede modificar
        /// el contenido de este método con el editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.plBody = new System.Windows.Forms.Panel();
            this.btnGenerarPDF = new MetroFramework.Controls.MetroButton();
            this.btnImportarCorreos = new MetroFramework.Controls.MetroButton();
            this.btnExportarInformacion = new MetroFramework.Controls.MetroButton();
            this.btnImportarRecibos = new MetroFramework.Controls.MetroButton();
            this.lblServidor = new MetroFramework.Controls.MetroLabel();
            this.cbEmpresas = new MetroFramework.Controls.MetroComboBox();
            this.plRecibos = new System.Windows.Forms.Panel();
            this.chkbTodos = new MetroFramework.Controls.MetroCheckBox();
            this.dgvRecibosNomina = new System.Windows.Forms.DataGridView();
            this.cChec = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.cNombre = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cRFC = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cCorreo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cRutaPDF = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cRutaXML = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnAceptar = new MetroFramework.Controls.MetroButton();
            this.plTituloRecibos = new System.Windows.Forms.Panel();
            this.lblCantidadR = new MetroFramework.Controls.MetroLabel();
            this.lblRecibos = new MetroFramework.Controls.MetroLabel();
            this.pbLogo = new System.Windows.Forms.PictureBox();
            this.lblTitulo = new MetroFramework.Controls.MetroLabel();
            this.btnCerrar = new MetroFramework.Controls.MetroButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.plProcesar = new System.Windows.Forms.Panel();
            this.pbProceso = new System.Windows.Forms.ProgressBar();
            this.plProceso = new MetroFramework.Controls.MetroPanel();
            this.lblProceso = new System.Windows.Forms.Label();
            this.m_oWorkerImportarCorreos = new System.ComponentModel.BackgroundWorker();
            this.m_oWorkerExportarInformacion = new System.ComponentModel.BackgroundWorker();
            this.m_oWorkerImportarRecibos = new System.ComponentModel.BackgroundWorker();
            this.m_oWorkerGeneratePDF = new System.ComponentModel.BackgroundWorker();
            this.plBody.SuspendLayout();
            this.plRecibos.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvRecibosNomina)).BeginInit();
            this.plTituloRecibos.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbLogo)).BeginInit();
            this.panel1.SuspendLayout();
            this.plProcesar.SuspendLayout();
            this.plProceso.SuspendLayout();
            this.SuspendLayout();
            // 
            // plBody
            // 
            this.plBody.Controls.Add(this.btnGenerarPDF);
            this.plBody.Controls.Add(this.btnImportarCorreos);
            this.plBody.Controls.Add(this.btnExportarInformacion);
            this.plBody.Controls.Add(this.btnImportarRecibos);
            this.plBody.Controls.Add(this.lblServidor);
            this.plBody.Controls.Add(this.cbEmpresas);
            this.plBody.Controls.Add(this.plRecibos);
            this.plBody.Controls.Add(this.btnAceptar);
            this.plBody.Controls.Add(this.plTituloRecibos);
            this.plBody.Controls.Add(this.pbLogo);
            this.plBody.Controls.Add(this.lblTitulo);
            this.plBody.Controls.Add(this.btnCerrar);
            this.plBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.plBody.Location = new System.Drawing.Point(0, 0);
            this.plBody.Name = "plBody";
            this.plBody.Padding = new System.Windows.Forms.Padding(10);
            this.plBody.Size = new System.Drawing.Size(798, 532);
            this.plBody.TabIndex = 41;
            this.plBody.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MoverVentana_MouseDown);
            // 
            // btnGenerarPDF
            // 
            this.btnGenerarPDF.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnGenerarPDF.BackColor = System.Drawing.Color.DarkGray;
            this.btnGenerarPDF.BackgroundImage = global::Generar_XML_de_Nomina.Properties.Resources.importar;
            this.btnGenerarPDF.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnGenerarPDF.ForeColor = System.Drawing.Color.White;
            this.btnGenerarPDF.Location = new System.Drawing.Point(13, 494);
            this.btnGenerarPDF.Name = "btnGenerarPDF";
            this.btnGenerarPDF.Size = new System.Drawing.Size(96, 25);
            this.btnGenerarPDF.TabIndex = 323;
            this.btnGenerarPDF.Text = "Generar PDF";
            this.btnGenerarPDF.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnGenerarPDF.UseCustomBackColor = true;
            this.btnGenerarPDF.UseCustomForeColor = true;
            this.btnGenerarPDF.UseSelectable = true;
            this.btnGenerarPDF.Visible = false;
            this.btnGenerarPDF.Click += new System.EventHandler(this.btnGenerarPDF_Click);
            // 
            // btnImportarCorreos
            // 
            this.btnImportarCorreos.BackColor = System.Drawing.Color.DarkGray;
            this.btnImportarCorreos.BackgroundImage = global::Generar_XML_de_Nomina.Properties.Resources.importar;
            this.btnImportarCorreos.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnImportarCorreos.ForeColor = System.Drawing.Color.White;
            this.btnImportarCorreos.Location = new System.Drawing.Point(547, 112);
            this.btnImportarCorreos.Name = "btnImportarCorreos";
            this.btnImportarCorreos.Size = new System.Drawing.Size(121, 25);
            this.btnImportarCorreos.TabIndex = 321;
            this.btnImportarCorreos.Text = "Importar correos";
            this.btnImportarCorreos.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnImportarCorreos.UseCustomBackColor = true;
            this.btnImportarCorreos.UseCustomForeColor = true;
            this.btnImportarCorreos.UseSelectable = true;
            this.btnImportarCorreos.Click += new System.EventHandler(this.btnImportarCorreos_Click);
            // 
            // btnExportarInformacion
            // 
            this.btnExportarInformacion.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(115)))), ((int)(((byte)(70)))));
            this.btnExportarInformacion.BackgroundImage = global::Generar_XML_de_Nomina.Properties.Resources.exportar;
            this.btnExportarInformacion.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnExportarInformacion.ForeColor = System.Drawing.Color.White;
            this.btnExportarInformacion.Location = new System.Drawing.Point(710, 112);
            this.btnExportarInformacion.Name = "btnExportarInformacion";
            this.btnExportarInformacion.Size = new System.Drawing.Size(75, 25);
            this.btnExportarInformacion.TabIndex = 322;
            this.btnExportarInformacion.Text = "Exportar";
            this.btnExportarInformacion.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnExportarInformacion.UseCustomBackColor = true;
            this.btnExportarInformacion.UseCustomForeColor = true;
            this.btnExportarInformacion.UseSelectable = true;
            this.btnExportarInformacion.Click += new System.EventHandler(this.btnExportarInformacion_Click);
            // 
            // btnImportarRecibos
            // 
            this.btnImportarRecibos.BackColor = System.Drawing.Color.DarkGray;
            this.btnImportarRecibos.BackgroundImage = global::Generar_XML_de_Nomina.Properties.Resources.importar;
            this.btnImportarRecibos.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnImportarRecibos.ForeColor = System.Drawing.Color.White;
            this.btnImportarRecibos.Location = new System.Drawing.Point(469, 112);
            this.btnImportarRecibos.Name = "btnImportarRecibos";
            this.btnImportarRecibos.Size = new System.Drawing.Size(72, 25);
            this.btnImportarRecibos.TabIndex = 320;
            this.btnImportarRecibos.Text = "Timbrar";
            this.btnImportarRecibos.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnImportarRecibos.UseCustomBackColor = true;
            this.btnImportarRecibos.UseCustomForeColor = true;
            this.btnImportarRecibos.UseSelectable = true;
            this.btnImportarRecibos.Click += new System.EventHandler(this.btnImportarRecibos_Click);
            // 
            // lblServidor
            // 
            this.lblServidor.AutoSize = true;
            this.lblServidor.Location = new System.Drawing.Point(13, 90);
            this.lblServidor.Name = "lblServidor";
            this.lblServidor.Size = new System.Drawing.Size(60, 19);
            this.lblServidor.TabIndex = 315;
            this.lblServidor.Text = "Servidor";
            // 
            // cbEmpresas
            // 
            this.cbEmpresas.FontSize = MetroFramework.MetroComboBoxSize.Small;
            this.cbEmpresas.FormattingEnabled = true;
            this.cbEmpresas.ItemHeight = 19;
            this.cbEmpresas.Location = new System.Drawing.Point(13, 112);
            this.cbEmpresas.Name = "cbEmpresas";
            this.cbEmpresas.Size = new System.Drawing.Size(450, 25);
            this.cbEmpresas.Style = MetroFramework.MetroColorStyle.Silver;
            this.cbEmpresas.TabIndex = 314;
            this.cbEmpresas.UseSelectable = true;
            // 
            // plRecibos
            // 
            this.plRecibos.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.plRecibos.Controls.Add(this.chkbTodos);
            this.plRecibos.Controls.Add(this.dgvRecibosNomina);
            this.plRecibos.Font = new System.Drawing.Font("Roboto", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.plRecibos.Location = new System.Drawing.Point(13, 143);
            this.plRecibos.Name = "plRecibos";
            this.plRecibos.Size = new System.Drawing.Size(772, 345);
            this.plRecibos.TabIndex = 313;
            // 
            // chkbTodos
            // 
            this.chkbTodos.Location = new System.Drawing.Point(7, 5);
            this.chkbTodos.Name = "chkbTodos";
            this.chkbTodos.Size = new System.Drawing.Size(13, 13);
            this.chkbTodos.Style = MetroFramework.MetroColorStyle.Silver;
            this.chkbTodos.TabIndex = 311;
            this.chkbTodos.UseSelectable = true;
            this.chkbTodos.Click += new System.EventHandler(this.chkbTodos_Click);
            // 
            // dgvRecibosNomina
            // 
            this.dgvRecibosNomina.AllowUserToAddRows = false;
            this.dgvRecibosNomina.AllowUserToDeleteRows = false;
            this.dgvRecibosNomina.AllowUserToResizeRows = false;
            this.dgvRecibosNomina.BackgroundColor = System.Drawing.Color.White;
            this.dgvRecibosNomina.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dgvRecibosNomina.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.SingleVertical;
            this.dgvRecibosNomina.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(170)))), ((int)(((byte)(167)))));
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Roboto", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.Gray;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvRecibosNomina.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dgvRecibosNomina.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvRecibosNomina.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.cChec,
            this.cNombre,
            this.cRFC,
            this.cCorreo,
            this.cRutaPDF,
            this.cRutaXML});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Roboto", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.Gray;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvRecibosNomina.DefaultCellStyle = dataGridViewCellStyle2;
            this.dgvRecibosNomina.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvRecibosNomina.EnableHeadersVisualStyles = false;
            this.dgvRecibosNomina.Location = new System.Drawing.Point(0, 0);
            this.dgvRecibosNomina.MultiSelect = false;
            this.dgvRecibosNomina.Name = "dgvRecibosNomina";
            this.dgvRecibosNomina.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.dgvRecibosNomina.RowHeadersVisible = false;
            this.dgvRecibosNomina.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvRecibosNomina.Size = new System.Drawing.Size(772, 345);
            this.dgvRecibosNomina.TabIndex = 310;
            // 
            // cChec
            // 
            this.cChec.DataPropertyName = "cheque";
            this.cChec.HeaderText = "Selección";
            this.cChec.Name = "cChec";
            this.cChec.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.cChec.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.cChec.Width = 25;
            // 
            // cNombre
            // 
            this.cNombre.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.cNombre.DataPropertyName = "nombre";
            this.cNombre.HeaderText = "Nombre de los recibos de nómina";
            this.cNombre.Name = "cNombre";
            this.cNombre.ReadOnly = true;
            // 
            // cRFC
            // 
            this.cRFC.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.cRFC.DataPropertyName = "rfc";
            this.cRFC.HeaderText = "rfc";
            this.cRFC.Name = "cRFC";
            this.cRFC.ReadOnly = true;
            this.cRFC.Width = 54;
            // 
            // cCorreo
            // 
            this.cCorreo.DataPropertyName = "correo";
            this.cCorreo.HeaderText = "Correo";
            this.cCorreo.Name = "cCorreo";
            this.cCorreo.Width = 300;
            // 
            // cRutaPDF
            // 
            this.cRutaPDF.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.cRutaPDF.DataPropertyName = "rutaPDF";
            this.cRutaPDF.HeaderText = "Ruta del PDF";
            this.cRutaPDF.Name = "cRutaPDF";
            this.cRutaPDF.Visible = false;
            this.cRutaPDF.Width = 80;
            // 
            // cRutaXML
            // 
            this.cRutaXML.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.cRutaXML.DataPropertyName = "rutaXML";
            this.cRutaXML.HeaderText = "Ruta del XML";
            this.cRutaXML.Name = "cRutaXML";
            this.cRutaXML.Visible = false;
            this.cRutaXML.Width = 84;
            // 
            // btnAceptar
            // 
            this.btnAceptar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAceptar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(170)))), ((int)(((byte)(167)))));
            this.btnAceptar.BackgroundImage = global::Generar_XML_de_Nomina.Properties.Resources.enviarblanco;
            this.btnAceptar.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnAceptar.ForeColor = System.Drawing.Color.White;
            this.btnAceptar.Location = new System.Drawing.Point(713, 494);
            this.btnAceptar.Name = "btnAceptar";
            this.btnAceptar.Size = new System.Drawing.Size(72, 25);
            this.btnAceptar.TabIndex = 259;
            this.btnAceptar.Text = "Enviar";
            this.btnAceptar.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnAceptar.UseCustomBackColor = true;
            this.btnAceptar.UseCustomForeColor = true;
            this.btnAceptar.UseSelectable = true;
            this.btnAceptar.Click += new System.EventHandler(this.btnAceptar_Click);
            // 
            // plTituloRecibos
            // 
            this.plTituloRecibos.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.plTituloRecibos.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(97)))), ((int)(((byte)(168)))));
            this.plTituloRecibos.Controls.Add(this.lblCantidadR);
            this.plTituloRecibos.Controls.Add(this.lblRecibos);
            this.plTituloRecibos.Location = new System.Drawing.Point(13, 63);
            this.plTituloRecibos.Name = "plTituloRecibos";
            this.plTituloRecibos.Size = new System.Drawing.Size(772, 24);
            this.plTituloRecibos.TabIndex = 37;
            // 
            // lblCantidadR
            // 
            this.lblCantidadR.BackColor = System.Drawing.Color.Transparent;
            this.lblCantidadR.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblCantidadR.ForeColor = System.Drawing.Color.White;
            this.lblCantidadR.Location = new System.Drawing.Point(680, 0);
            this.lblCantidadR.Name = "lblCantidadR";
            this.lblCantidadR.Size = new System.Drawing.Size(92, 24);
            this.lblCantidadR.TabIndex = 34;
            this.lblCantidadR.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblCantidadR.UseCustomBackColor = true;
            this.lblCantidadR.UseCustomForeColor = true;
            // 
            // lblRecibos
            // 
            this.lblRecibos.BackColor = System.Drawing.Color.Transparent;
            this.lblRecibos.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblRecibos.FontWeight = MetroFramework.MetroLabelWeight.Bold;
            this.lblRecibos.ForeColor = System.Drawing.Color.White;
            this.lblRecibos.Location = new System.Drawing.Point(0, 0);
            this.lblRecibos.Name = "lblRecibos";
            this.lblRecibos.Size = new System.Drawing.Size(252, 24);
            this.lblRecibos.TabIndex = 33;
            this.lblRecibos.Text = "Recibos XML Nominas";
            this.lblRecibos.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblRecibos.UseCustomBackColor = true;
            this.lblRecibos.UseCustomForeColor = true;
            // 
            // pbLogo
            // 
            this.pbLogo.BackgroundImage = global::Generar_XML_de_Nomina.Properties.Resources.correoAzul;
            this.pbLogo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pbLogo.Location = new System.Drawing.Point(13, 13);
            this.pbLogo.Name = "pbLogo";
            this.pbLogo.Size = new System.Drawing.Size(25, 25);
            this.pbLogo.TabIndex = 255;
            this.pbLogo.TabStop = false;
            // 
            // lblTitulo
            // 
            this.lblTitulo.AutoSize = true;
            this.lblTitulo.BackColor = System.Drawing.Color.Transparent;
            this.lblTitulo.FontSize = MetroFramework.MetroLabelSize.Tall;
            this.lblTitulo.FontWeight = MetroFramework.MetroLabelWeight.Regular;
            this.lblTitulo.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(170)))), ((int)(((byte)(167)))));
            this.lblTitulo.Location = new System.Drawing.Point(44, 13);
            this.lblTitulo.Name = "lblTitulo";
            this.lblTitulo.Size = new System.Drawing.Size(239, 25);
            this.lblTitulo.TabIndex = 254;
            this.lblTitulo.Text = "Envío de recibos de nómina";
            this.lblTitulo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblTitulo.UseCustomBackColor = true;
            this.lblTitulo.UseCustomForeColor = true;
            // 
            // btnCerrar
            // 
            this.btnCerrar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCerrar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(97)))), ((int)(((byte)(168)))));
            this.btnCerrar.BackgroundImage = global::Generar_XML_de_Nomina.Properties.Resources.cerrar;
            this.btnCerrar.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnCerrar.ForeColor = System.Drawing.Color.White;
            this.btnCerrar.Location = new System.Drawing.Point(760, 13);
            this.btnCerrar.Name = "btnCerrar";
            this.btnCerrar.Size = new System.Drawing.Size(25, 25);
            this.btnCerrar.TabIndex = 253;
            this.btnCerrar.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnCerrar.UseCustomBackColor = true;
            this.btnCerrar.UseCustomForeColor = true;
            this.btnCerrar.UseSelectable = true;
            this.btnCerrar.Click += new System.EventHandler(this.btnCerrar_Click);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.plBody);
            this.panel1.Controls.Add(this.plProcesar);
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(800, 600);
            this.panel1.TabIndex = 42;
            // 
            // plProcesar
            // 
            this.plProcesar.Controls.Add(this.pbProceso);
            this.plProcesar.Controls.Add(this.plProceso);
            this.plProcesar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.plProcesar.Location = new System.Drawing.Point(0, 532);
            this.plProcesar.Name = "plProcesar";
            this.plProcesar.Padding = new System.Windows.Forms.Padding(10);
            this.plProcesar.Size = new System.Drawing.Size(798, 66);
            this.plProcesar.TabIndex = 1;
            this.plProcesar.Visible = false;
            // 
            // pbProceso
            // 
            this.pbProceso.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pbProceso.Location = new System.Drawing.Point(13, 30);
            this.pbProceso.Name = "pbProceso";
            this.pbProceso.Size = new System.Drawing.Size(772, 23);
            this.pbProceso.TabIndex = 313;
            // 
            // plProceso
            // 
            this.plProceso.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.plProceso.BackColor = System.Drawing.Color.DarkGray;
            this.plProceso.Controls.Add(this.lblProceso);
            this.plProceso.Font = new System.Drawing.Font("Roboto", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.plProceso.HorizontalScrollbarBarColor = true;
            this.plProceso.HorizontalScrollbarHighlightOnWheel = false;
            this.plProceso.HorizontalScrollbarSize = 10;
            this.plProceso.Location = new System.Drawing.Point(13, 0);
            this.plProceso.Name = "plProceso";
            this.plProceso.Size = new System.Drawing.Size(772, 24);
            this.plProceso.TabIndex = 312;
            this.plProceso.UseCustomBackColor = true;
            this.plProceso.VerticalScrollbarBarColor = true;
            this.plProceso.VerticalScrollbarHighlightOnWheel = false;
            this.plProceso.VerticalScrollbarSize = 10;
            // 
            // lblProceso
            // 
            this.lblProceso.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblProceso.Font = new System.Drawing.Font("Roboto", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblProceso.ForeColor = System.Drawing.Color.White;
            this.lblProceso.Location = new System.Drawing.Point(0, 0);
            this.lblProceso.Name = "lblProceso";
            this.lblProceso.Size = new System.Drawing.Size(533, 24);
            this.lblProceso.TabIndex = 108;
            this.lblProceso.Text = "Tu proceso se está llevando a cabo, Por favor espere, este proceso puede tardar v" +
    "arios minutos.";
            this.lblProceso.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_oWorkerImportarCorreos
            // 
            this.m_oWorkerImportarCorreos.WorkerReportsProgress = true;
            this.m_oWorkerImportarCorreos.WorkerSupportsCancellation = true;
            this.m_oWorkerImportarCorreos.DoWork += new System.ComponentModel.DoWorkEventHandler(this.m_oWorkerImportarCorreos_DoWork);
            this.m_oWorkerImportarCorreos.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.m_oWorkerImportarCorreos_ProgressChanged);
            this.m_oWorkerImportarCorreos.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.m_oWorkerImportarCorreos_RunWorkerCompleted);
            // 
            // m_oWorkerExportarInformacion
            // 
            this.m_oWorkerExportarInformacion.WorkerReportsProgress = true;
            this.m_oWorkerExportarInformacion.WorkerSupportsCancellation = true;
            this.m_oWorkerExportarInformacion.DoWork += new System.ComponentModel.DoWorkEventHandler(this.m_oWorkerExportarInformacion_DoWork);
            this.m_oWorkerExportarInformacion.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.m_oWorkerExportarInformacion_ProgressChanged);
            this.m_oWorkerExportarInformacion.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.m_oWorkerExportarInformacion_RunWorkerCompleted);
            // 
            // m_oWorkerImportarRecibos
            // 
            this.m_oWorkerImportarRecibos.WorkerReportsProgress = true;
            this.m_oWorkerImportarRecibos.WorkerSupportsCancellation = true;
            this.m_oWorkerImportarRecibos.DoWork += new System.ComponentModel.DoWorkEventHandler(this.m_oWorkerImportarRecibos_DoWork);
            this.m_oWorkerImportarRecibos.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.m_oWorkerImportarRecibos_ProgressChanged);
            this.m_oWorkerImportarRecibos.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.m_oWorkerImportarRecibos_RunWorkerCompleted);
            // 
            // m_oWorkerGeneratePDF
            // 
            this.m_oWorkerGeneratePDF.WorkerReportsProgress = true;
            this.m_oWorkerGeneratePDF.WorkerSupportsCancellation = true;
            this.m_oWorkerGeneratePDF.DoWork += new System.ComponentModel.DoWorkEventHandler(this.m_oWorkerGeneratePDF_DoWork);
            this.m_oWorkerGeneratePDF.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.m_oWorkerGeneratePDF_ProgressChanged);
            this.m_oWorkerGeneratePDF.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.m_oWorkerGeneratePDF_RunWorkerCompleted);
            // 
            // FrmEnvioReciboNomina
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = MetroFramework.Forms.MetroFormBorderStyle.FixedSingle;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.panel1);
            this.Name = "FrmEnvioReciboNomina";
            this.ShadowType = MetroFramework.Forms.MetroFormShadowType.None;
            this.Text = "FrmEnvioReciboNomina";
            this.Load += new System.EventHandler(this.FrmEnvioReciboNomina_Load);
            this.plBody.ResumeLayout(false);
            this.plBody.PerformLayout();
            this.plRecibos.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvRecibosNomina)).EndInit();
            this.plTituloRecibos.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbLogo)).EndInit();
            this.panel1.ResumeLayout(false);
            this.plProcesar.ResumeLayout(false);
            this.plProceso.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel plBody;
        private MetroFramework.Controls.MetroButton btnAceptar;
        private System.Windows.Forms.Panel plTituloRecibos;
        private MetroFramework.Controls.MetroLabel lblRecibos;
        private System.Windows.Forms.PictureBox pbLogo;
        private MetroFramework.Controls.MetroLabel lblTitulo;
        private MetroFramework.Controls.MetroButton btnCerrar;
        private System.Windows.Forms.Panel plRecibos;
        private System.Windows.Forms.DataGridView dgvRecibosNomina;
        private MetroFramework.Controls.MetroComboBox cbEmpresas;
        private MetroFramework.Controls.MetroLabel lblServidor;
        private MetroFramework.Controls.MetroButton btnImportarRecibos;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel plProcesar;
        private MetroFramework.Controls.MetroPanel plProceso;
        private System.Windows.Forms.Label lblProceso;
        private MetroFramework.Controls.MetroLabel lblCantidadR;
        private MetroFramework.Controls.MetroButton btnImportarCorreos;
        private System.Windows.Forms.ProgressBar pbProceso;
        private MetroFramework.Controls.MetroButton btnExportarInformacion;
        private System.ComponentModel.BackgroundWorker m_oWorkerImportarCorreos;
        private System.ComponentModel.BackgroundWorker m_oWorkerExportarInformacion;
        private System.ComponentModel.BackgroundWorker m_oWorkerImportarRecibos;
        private MetroFramework.Controls.MetroButton btnGenerarPDF;
        private System.ComponentModel.BackgroundWorker m_oWorkerGeneratePDF;
        private MetroFramework.Controls.MetroCheckBox chkbTodos;
        private System.Windows.Forms.DataGridViewCheckBoxColumn cChec;
        private System.Windows.Forms.DataGridViewTextBoxColumn cNombre;
        private System.Windows.Forms.DataGridViewTextBoxColumn cRFC;
        private System.Windows.Forms.DataGridViewTextBoxColumn cCorreo;
        private System.Windows.Forms.DataGridViewTextBoxColumn cRutaPDF;
        private System.Windows.Forms.DataGridViewTextBoxColumn cRutaXML;
    }
}
