using System;
using System.Windows.Forms;

namespace PlateDraw_Pxml
{
    /// <summary>
    /// Asks how the variable sets of product group pg are read into the model and whether the
    /// model is saved afterwards. The caller sets pg before ShowDialog and reads pg, saveModel and
    /// mode back after OK.
    /// </summary>
    public class ReadVarsForm : System.Windows.Forms.Form
    {
        public enum Mode
        {
            None,
            ReadAndOverwriteExisting,
            RemoveAndRead,
            ReadAndKeepExisting
        }

        public string pg;
        public bool saveModel = false;
        public Mode mode = Mode.None;

        public ReadVarsForm()
        {
            this.InitializeComponent();
        }

        private void ReadVarsForm_Load(object sender, EventArgs e)
        {
            this.pgBox.Text = pg;
            this.saveModelCheckBox.Checked = saveModel;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            pg = this.pgBox.Text;
            saveModel = this.saveModelCheckBox.Checked;
            if (this.overwriteRadio.Checked)
                mode = Mode.ReadAndOverwriteExisting;
            else if (this.removeRadio.Checked)
                mode = Mode.RemoveAndRead;
            else if (this.keepRadio.Checked)
                mode = Mode.ReadAndKeepExisting;
            else
                mode = Mode.None;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private System.ComponentModel.IContainer components;
        private Label pgLabel;
        private TextBox pgBox;
        private RadioButton keepRadio;
        private RadioButton overwriteRadio;
        private RadioButton removeRadio;
        private CheckBox saveModelCheckBox;
        private Button okButton;
        private Button cancelButton;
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
            this.pgLabel = new System.Windows.Forms.Label();
            this.pgBox = new System.Windows.Forms.TextBox();
            this.keepRadio = new System.Windows.Forms.RadioButton();
            this.overwriteRadio = new System.Windows.Forms.RadioButton();
            this.removeRadio = new System.Windows.Forms.RadioButton();
            this.saveModelCheckBox = new System.Windows.Forms.CheckBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // pgLabel
            // 
            this.pgLabel.Location = new System.Drawing.Point(12, 15);
            this.pgLabel.Name = "pgLabel";
            this.pgLabel.Size = new System.Drawing.Size(90, 20);
            this.pgLabel.TabIndex = 0;
            this.pgLabel.Text = "Product group";
            // 
            // pgBox
            // 
            this.pgBox.Location = new System.Drawing.Point(108, 12);
            this.pgBox.Name = "pgBox";
            this.pgBox.Size = new System.Drawing.Size(164, 20);
            this.pgBox.TabIndex = 1;
            // 
            // keepRadio
            // 
            this.keepRadio.Checked = true;
            this.keepRadio.Location = new System.Drawing.Point(12, 44);
            this.keepRadio.Name = "keepRadio";
            this.keepRadio.Size = new System.Drawing.Size(260, 20);
            this.keepRadio.TabIndex = 2;
            this.keepRadio.TabStop = true;
            this.keepRadio.Text = "Read, keep existing sets";
            this.keepRadio.UseVisualStyleBackColor = true;
            // 
            // overwriteRadio
            // 
            this.overwriteRadio.Location = new System.Drawing.Point(12, 68);
            this.overwriteRadio.Name = "overwriteRadio";
            this.overwriteRadio.Size = new System.Drawing.Size(260, 20);
            this.overwriteRadio.TabIndex = 3;
            this.overwriteRadio.Text = "Read, overwrite existing sets";
            this.overwriteRadio.UseVisualStyleBackColor = true;
            // 
            // removeRadio
            // 
            this.removeRadio.Location = new System.Drawing.Point(12, 92);
            this.removeRadio.Name = "removeRadio";
            this.removeRadio.Size = new System.Drawing.Size(260, 20);
            this.removeRadio.TabIndex = 4;
            this.removeRadio.Text = "Remove all sets, then read";
            this.removeRadio.UseVisualStyleBackColor = true;
            // 
            // saveModelCheckBox
            // 
            this.saveModelCheckBox.Location = new System.Drawing.Point(12, 122);
            this.saveModelCheckBox.Name = "saveModelCheckBox";
            this.saveModelCheckBox.Size = new System.Drawing.Size(260, 20);
            this.saveModelCheckBox.TabIndex = 5;
            this.saveModelCheckBox.Text = "Save model";
            this.saveModelCheckBox.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(116, 152);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 6;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(197, 152);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 7;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // ReadVarsForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(284, 187);
            this.Controls.Add(this.pgLabel);
            this.Controls.Add(this.pgBox);
            this.Controls.Add(this.keepRadio);
            this.Controls.Add(this.overwriteRadio);
            this.Controls.Add(this.removeRadio);
            this.Controls.Add(this.saveModelCheckBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReadVarsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Read variable sets";
            this.Load += new System.EventHandler(this.ReadVarsForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
