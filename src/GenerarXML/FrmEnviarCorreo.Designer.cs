namespace Generar_XML_de_Nomina.GenerarXML
{
    partial class FrmEnviarCorreo
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lblTitulo = new MetroFramework.Controls.MetroLabel();
            this.lblRecibos = new MetroFramework.Controls.MetroLabel();
            this.lblCantidad = new MetroFramework.Controls.MetroLabel();
            this.lblAsunto = new MetroFramework.Controls.MetroLabel();
            this.txtAsunto = new System.Windows.Forms.TextBox();
            this.lblCopia = new MetroFramework.Controls.MetroLabel();
            this.txtCopia = new System.Windows.Forms.TextBox();
            this.lblMensaje = new MetroFramework.Controls.MetroLabel();
            this.txtMensaje = new System.Windows.Forms.TextBox();
            this.lblPrioridad = new MetroFramework.Controls.MetroLabel();
            this.cbPrioridad = new MetroFramework.Controls.MetroComboBox();
            this.rbEmpleados = new System.Windows.Forms.RadioButton();
            this.rbEmpresa = new System.Windows.Forms.RadioButton();
            this.btnEnviar = new MetroFramework.Controls.MetroButton();
            this.btnCancelar = new MetroFramework.Controls.MetroButton();
            this.SuspendLayout();
            // 
            // lblTitulo
            // 
            this.lblTitulo.AutoSize = true;
            this.lblTitulo.FontSize = MetroFramework.MetroLabelSize.Tall;
            this.lblTitulo.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(170)))), ((int)(((byte)(167)))));
            this.lblTitulo.Location = new System.Drawing.Point(13, 13);
            this.lblTitulo.Name = "lblTitulo";
            this.lblTitulo.Size = new System.Drawing.Size(239, 25);
            this.lblTitulo.Text = "Enviar recibos por correo";
            this.lblTitulo.UseCustomForeColor = true;
            // 
            // lblRecibos
            // 
            this.lblRecibos.AutoSize = true;
            this.lblRecibos.Location = new System.Drawing.Point(13, 50);
            this.lblRecibos.Name = "lblRecibos";
            this.lblRecibos.Size = new System.Drawing.Size(140, 19);
            this.lblRecibos.Text = "Recibos seleccionados:";
            // 
            // lblCantidad
            // 
            this.lblCantidad.AutoSize = true;
            this.lblCantidad.FontWeight = MetroFramework.MetroLabelWeight.Bold;
            this.lblCantidad.Location = new System.Drawing.Point(160, 50);
            this.lblCantidad.Name = "lblCantidad";
            this.lblCantidad.Size = new System.Drawing.Size(60, 19);
            // 
            // lblAsunto
            // 
            this.lblAsunto.AutoSize = true;
            this.lblAsunto.Location = new System.Drawing.Point(13, 80);
            this.lblAsunto.Name = "lblAsunto";
            this.lblAsunto.Size = new System.Drawing.Size(60, 19);
            this.lblAsunto.Text = "Asunto";
            // 
            // txtAsunto
            // 
            this.txtAsunto.Location = new System.Drawing.Point(13, 102);
            this.txtAsunto.Name = "txtAsunto";
            this.txtAsunto.Size = new System.Drawing.Size(450, 23);
            this.txtAsunto.TabIndex = 0;
            // 
            // lblCopia
            // 
            this.lblCopia.AutoSize = true;
            this.lblCopia.Location = new System.Drawing.Point(13, 132);
            this.lblCopia.Name = "lblCopia";
            this.lblCopia.Size = new System.Drawing.Size(240, 19);
            this.lblCopia.Text = "Con copia a (separados por ;)";
            // 
            // txtCopia
            // 
            this.txtCopia.Location = new System.Drawing.Point(13, 154);
            this.txtCopia.Name = "txtCopia";
            this.txtCopia.Size = new System.Drawing.Size(450, 23);
            this.txtCopia.TabIndex = 1;
            // 
            // lblMensaje
            // 
            this.lblMensaje.AutoSize = true;
            this.lblMensaje.Location = new System.Drawing.Point(13, 184);
            this.lblMensaje.Name = "lblMensaje";
            this.lblMensaje.Size = new System.Drawing.Size(60, 19);
            this.lblMensaje.Text = "Mensaje";
            // 
            // txtMensaje
            // 
            this.txtMensaje.Location = new System.Drawing.Point(13, 206);
            this.txtMensaje.Multiline = true;
            this.txtMensaje.Name = "txtMensaje";
            this.txtMensaje.Size = new System.Drawing.Size(450, 100);
            this.txtMensaje.TabIndex = 2;
            // 
            // lblPrioridad
            // 
            this.lblPrioridad.AutoSize = true;
            this.lblPrioridad.Location = new System.Drawing.Point(13, 318);
            this.lblPrioridad.Name = "lblPrioridad";
            this.lblPrioridad.Size = new System.Drawing.Size(60, 19);
            this.lblPrioridad.Text = "Prioridad";
            // 
            // cbPrioridad
            // 
            this.cbPrioridad.FontSize = MetroFramework.MetroComboBoxSize.Small;
            this.cbPrioridad.Items.AddRange(new object[] { "BAJA", "NORMAL", "ALTA" });
            this.cbPrioridad.Location = new System.Drawing.Point(90, 315);
            this.cbPrioridad.Name = "cbPrioridad";
            this.cbPrioridad.Size = new System.Drawing.Size(121, 25);
            this.cbPrioridad.Style = MetroFramework.MetroColorStyle.Silver;
            this.cbPrioridad.TabIndex = 3;
            this.cbPrioridad.UseSelectable = true;
            // 
            // rbEmpleados
            // 
            this.rbEmpleados.AutoSize = true;
            this.rbEmpleados.Checked = true;
            this.rbEmpleados.Location = new System.Drawing.Point(13, 352);
            this.rbEmpleados.Name = "rbEmpleados";
            this.rbEmpleados.Size = new System.Drawing.Size(200, 19);
            this.rbEmpleados.TabIndex = 4;
            this.rbEmpleados.Text = "A cada empleado (RH)";
            // 
            // rbEmpresa
            // 
            this.rbEmpresa.AutoSize = true;
            this.rbEmpresa.Location = new System.Drawing.Point(230, 352);
            this.rbEmpresa.Name = "rbEmpresa";
            this.rbEmpresa.Size = new System.Drawing.Size(200, 19);
            this.rbEmpresa.TabIndex = 5;
            this.rbEmpresa.Text = "A la empresa (FINIQUITOS)";
            // 
            // btnEnviar
            // 
            this.btnEnviar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(170)))), ((int)(((byte)(167)))));
            this.btnEnviar.BackgroundImage = global::Generar_XML_de_Nomina.Properties.Resources.enviarblanco;
            this.btnEnviar.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnEnviar.ForeColor = System.Drawing.Color.White;
            this.btnEnviar.Location = new System.Drawing.Point(313, 390);
            this.btnEnviar.Name = "btnEnviar";
            this.btnEnviar.Size = new System.Drawing.Size(72, 25);
            this.btnEnviar.TabIndex = 6;
            this.btnEnviar.Text = "Enviar";
            this.btnEnviar.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnEnviar.UseCustomBackColor = true;
            this.btnEnviar.UseCustomForeColor = true;
            this.btnEnviar.UseSelectable = true;
            this.btnEnviar.Click += new System.EventHandler(this.btnEnviar_Click);
            // 
            // btnCancelar
            // 
            this.btnCancelar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(97)))), ((int)(((byte)(168)))));
            this.btnCancelar.ForeColor = System.Drawing.Color.White;
            this.btnCancelar.Location = new System.Drawing.Point(391, 390);
            this.btnCancelar.Name = "btnCancelar";
            this.btnCancelar.Size = new System.Drawing.Size(72, 25);
            this.btnCancelar.TabIndex = 7;
            this.btnCancelar.Text = "Cancelar";
            this.btnCancelar.UseCustomBackColor = true;
            this.btnCancelar.UseCustomForeColor = true;
            this.btnCancelar.UseSelectable = true;
            this.btnCancelar.Click += new System.EventHandler(this.btnCancelar_Click);
            // 
            // FrmEnviarCorreo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BorderStyle = MetroFramework.Forms.MetroFormBorderStyle.FixedSingle;
            this.ClientSize = new System.Drawing.Size(476, 430);
            this.Controls.Add(this.lblTitulo);
            this.Controls.Add(this.lblRecibos);
            this.Controls.Add(this.lblCantidad);
            this.Controls.Add(this.lblAsunto);
            this.Controls.Add(this.txtAsunto);
            this.Controls.Add(this.lblCopia);
            this.Controls.Add(this.txtCopia);
            this.Controls.Add(this.lblMensaje);
            this.Controls.Add(this.txtMensaje);
            this.Controls.Add(this.lblPrioridad);
            this.Controls.Add(this.cbPrioridad);
            this.Controls.Add(this.rbEmpleados);
            this.Controls.Add(this.rbEmpresa);
            this.Controls.Add(this.btnEnviar);
            this.Controls.Add(this.btnCancelar);
            this.Name = "FrmEnviarCorreo";
            this.ShadowType = MetroFramework.Forms.MetroFormShadowType.None;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Enviar recibos";
            this.Load += new System.EventHandler(this.FrmEnviarCorreo_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private MetroFramework.Controls.MetroLabel lblTitulo;
        private MetroFramework.Controls.MetroLabel lblRecibos;
        private MetroFramework.Controls.MetroLabel lblCantidad;
        private MetroFramework.Controls.MetroLabel lblAsunto;
        private System.Windows.Forms.TextBox txtAsunto;
        private MetroFramework.Controls.MetroLabel lblCopia;
        private System.Windows.Forms.TextBox txtCopia;
        private MetroFramework.Controls.MetroLabel lblMensaje;
        private System.Windows.Forms.TextBox txtMensaje;
        private MetroFramework.Controls.MetroLabel lblPrioridad;
        private MetroFramework.Controls.MetroComboBox cbPrioridad;
        private System.Windows.Forms.RadioButton rbEmpleados;
        private System.Windows.Forms.RadioButton rbEmpresa;
        private MetroFramework.Controls.MetroButton btnEnviar;
        private MetroFramework.Controls.MetroButton btnCancelar;
    }
}
