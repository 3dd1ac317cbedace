namespace Valneza.AutoUpdateN5 {
    partial class UpdateInfoDlg {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.btnDownload = new DevExpress.XtraEditors.SimpleButton();
            this.lblInfo = new DevExpress.XtraEditors.LabelControl();
            this.btnOK = new DevExpress.XtraEditors.SimpleButton();
            this.chbPrzypomnij = new DevExpress.XtraEditors.CheckEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.lblVer = new DevExpress.XtraEditors.LabelControl();
            this.lblMonit = new DevExpress.XtraEditors.LabelControl();
            this.lblWWW = new DevExpress.XtraEditors.LabelControl();
            this.lblMoreInfo = new DevExpress.XtraEditors.LabelControl();
            this.lblAdditionalInfo = new DevExpress.XtraEditors.LabelControl();
            this.memoDescr = new DevExpress.XtraEditors.MemoEdit();
            ((System.ComponentModel.ISupportInitialize)(this.chbPrzypomnij.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoDescr.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // btnDownload
            // 
            this.btnDownload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDownload.Location = new System.Drawing.Point(305, 235);
            this.btnDownload.Name = "btnDownload";
            this.btnDownload.Size = new System.Drawing.Size(75, 23);
            this.btnDownload.TabIndex = 0;
            this.btnDownload.Text = "Pobierz";
            this.btnDownload.Click += new System.EventHandler(this.btnDownload_Click);
            // 
            // lblInfo
            // 
            this.lblInfo.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblInfo.Appearance.Options.UseFont = true;
            this.lblInfo.Location = new System.Drawing.Point(12, 12);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(102, 13);
            this.lblInfo.TabIndex = 1;
            this.lblInfo.Text = "Nowa aktualizacja";
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(386, 235);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // chbPrzypomnij
            // 
            this.chbPrzypomnij.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chbPrzypomnij.Location = new System.Drawing.Point(12, 237);
            this.chbPrzypomnij.Name = "chbPrzypomnij";
            this.chbPrzypomnij.Properties.Caption = "Nie przypominaj przy następnym uruchomieniu";
            this.chbPrzypomnij.Size = new System.Drawing.Size(245, 19);
            this.chbPrzypomnij.TabIndex = 4;
            this.chbPrzypomnij.CheckedChanged += new System.EventHandler(this.chbPrzypomnij_CheckedChanged);
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(12, 31);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(66, 13);
            this.labelControl1.TabIndex = 6;
            this.labelControl1.Text = "Numer wersji:";
            // 
            // lblVer
            // 
            this.lblVer.Location = new System.Drawing.Point(103, 31);
            this.lblVer.Name = "lblVer";
            this.lblVer.Size = new System.Drawing.Size(36, 13);
            this.lblVer.TabIndex = 7;
            this.lblVer.Text = "0.0.0.0";
            // 
            // lblMonit
            // 
            this.lblMonit.Location = new System.Drawing.Point(12, 51);
            this.lblMonit.Name = "lblMonit";
            this.lblMonit.Size = new System.Drawing.Size(26, 13);
            this.lblMonit.TabIndex = 8;
            this.lblMonit.Text = "Monit";
            // 
            // lblWWW
            // 
            this.lblWWW.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Underline);
            this.lblWWW.Appearance.ForeColor = System.Drawing.Color.Blue;
            this.lblWWW.Appearance.Options.UseFont = true;
            this.lblWWW.Appearance.Options.UseForeColor = true;
            this.lblWWW.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblWWW.Location = new System.Drawing.Point(112, 70);
            this.lblWWW.Name = "lblWWW";
            this.lblWWW.Size = new System.Drawing.Size(86, 13);
            this.lblWWW.TabIndex = 9;
            this.lblWWW.Text = "stronie programu.";
            this.lblWWW.Click += new System.EventHandler(this.lblWWW_Click);
            // 
            // lblMoreInfo
            // 
            this.lblMoreInfo.Location = new System.Drawing.Point(12, 70);
            this.lblMoreInfo.Name = "lblMoreInfo";
            this.lblMoreInfo.Size = new System.Drawing.Size(96, 13);
            this.lblMoreInfo.TabIndex = 10;
            this.lblMoreInfo.Text = "Więcej informacji na";
            // 
            // lblAdditionalInfo
            // 
            this.lblAdditionalInfo.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Underline);
            this.lblAdditionalInfo.Appearance.ForeColor = System.Drawing.Color.Blue;
            this.lblAdditionalInfo.Appearance.Options.UseFont = true;
            this.lblAdditionalInfo.Appearance.Options.UseForeColor = true;
            this.lblAdditionalInfo.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblAdditionalInfo.Location = new System.Drawing.Point(12, 90);
            this.lblAdditionalInfo.Name = "lblAdditionalInfo";
            this.lblAdditionalInfo.Size = new System.Drawing.Size(152, 13);
            this.lblAdditionalInfo.TabIndex = 11;
            this.lblAdditionalInfo.Text = "Wyświetl dodatkowe informacje";
            this.lblAdditionalInfo.Click += new System.EventHandler(this.lblAdditionalInfo_Click);
            // 
            // memoDescr
            // 
            this.memoDescr.Location = new System.Drawing.Point(12, 109);
            this.memoDescr.Name = "memoDescr";
            this.memoDescr.Size = new System.Drawing.Size(449, 119);
            this.memoDescr.TabIndex = 14;
            // 
            // UpdateInfoDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(473, 268);
            this.Controls.Add(this.memoDescr);
            this.Controls.Add(this.lblAdditionalInfo);
            this.Controls.Add(this.lblMoreInfo);
            this.Controls.Add(this.lblWWW);
            this.Controls.Add(this.lblMonit);
            this.Controls.Add(this.lblVer);
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.chbPrzypomnij);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.btnDownload);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "UpdateInfoDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Aktualizacja";
            this.Load += new System.EventHandler(this.UpdateInfoDlg_Load);
            ((System.ComponentModel.ISupportInitialize)(this.chbPrzypomnij.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoDescr.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.XtraEditors.SimpleButton btnDownload;
        private DevExpress.XtraEditors.LabelControl lblInfo;
        private DevExpress.XtraEditors.SimpleButton btnOK;
        private DevExpress.XtraEditors.CheckEdit chbPrzypomnij;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.LabelControl lblVer;
        private DevExpress.XtraEditors.LabelControl lblMonit;
        private DevExpress.XtraEditors.LabelControl lblWWW;
        private DevExpress.XtraEditors.LabelControl lblMoreInfo;
        private DevExpress.XtraEditors.LabelControl lblAdditionalInfo;
        private DevExpress.XtraEditors.MemoEdit memoDescr;
    }
}
