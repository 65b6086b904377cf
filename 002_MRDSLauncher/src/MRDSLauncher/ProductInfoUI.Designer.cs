namespace MRDSLauncher
{
    partial class ProductInfoUI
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

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.labelManufacturer = new System.Windows.Forms.Label();
            this.labelManufacturerUrl = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxCopyright = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxSN = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.textBoxSecondKey = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.labelSerialNumberRequestUrl = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(67, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Produced by";
            // 
            // labelManufacturer
            // 
            this.labelManufacturer.AutoSize = true;
            this.labelManufacturer.Location = new System.Drawing.Point(135, 18);
            this.labelManufacturer.Name = "labelManufacturer";
            this.labelManufacturer.Size = new System.Drawing.Size(13, 13);
            this.labelManufacturer.TabIndex = 1;
            this.labelManufacturer.Text = "_";
            // 
            // labelManufacturerUrl
            // 
            this.labelManufacturerUrl.AutoSize = true;
            this.labelManufacturerUrl.Location = new System.Drawing.Point(135, 36);
            this.labelManufacturerUrl.Name = "labelManufacturerUrl";
            this.labelManufacturerUrl.Size = new System.Drawing.Size(13, 13);
            this.labelManufacturerUrl.TabIndex = 2;
            this.labelManufacturerUrl.Text = "_";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 62);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(51, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Copyright";
            // 
            // textBoxCopyright
            // 
            this.textBoxCopyright.Location = new System.Drawing.Point(12, 78);
            this.textBoxCopyright.Multiline = true;
            this.textBoxCopyright.Name = "textBoxCopyright";
            this.textBoxCopyright.ReadOnly = true;
            this.textBoxCopyright.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxCopyright.Size = new System.Drawing.Size(468, 110);
            this.textBoxCopyright.TabIndex = 4;
            this.textBoxCopyright.TabStop = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(9, 200);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(73, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "Serial Number";
            // 
            // textBoxSN
            // 
            this.textBoxSN.Location = new System.Drawing.Point(135, 197);
            this.textBoxSN.Name = "textBoxSN";
            this.textBoxSN.Size = new System.Drawing.Size(345, 20);
            this.textBoxSN.TabIndex = 6;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(9, 226);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(61, 13);
            this.label4.TabIndex = 7;
            this.label4.Text = "Second Key";
            // 
            // textBoxSecondKey
            // 
            this.textBoxSecondKey.Location = new System.Drawing.Point(135, 223);
            this.textBoxSecondKey.Name = "textBoxSecondKey";
            this.textBoxSecondKey.Size = new System.Drawing.Size(345, 20);
            this.textBoxSecondKey.TabIndex = 8;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(9, 252);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(117, 13);
            this.label5.TabIndex = 9;
            this.label5.Text = "Request a serial number";
            // 
            // labelSerialNumberRequestUrl
            // 
            this.labelSerialNumberRequestUrl.AutoSize = true;
            this.labelSerialNumberRequestUrl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.labelSerialNumberRequestUrl.Location = new System.Drawing.Point(135, 252);
            this.labelSerialNumberRequestUrl.Name = "labelSerialNumberRequestUrl";
            this.labelSerialNumberRequestUrl.Size = new System.Drawing.Size(13, 13);
            this.labelSerialNumberRequestUrl.TabIndex = 10;
            this.labelSerialNumberRequestUrl.Text = "_";
            this.labelSerialNumberRequestUrl.Click += new System.EventHandler(this.labelSerialNumberRequestUrl_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(324, 278);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 11;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(405, 278);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 12;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // ProductInfoUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(495, 313);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.labelSerialNumberRequestUrl);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.textBoxSecondKey);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.textBoxSN);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.textBoxCopyright);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.labelManufacturerUrl);
            this.Controls.Add(this.labelManufacturer);
            this.Controls.Add(this.label1);
            this.Name = "ProductInfoUI";
            this.Text = "Product Information";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelManufacturer;
        private System.Windows.Forms.Label labelManufacturerUrl;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBoxCopyright;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBoxSN;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBoxSecondKey;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label labelSerialNumberRequestUrl;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
