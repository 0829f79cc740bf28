using System;
using System.Windows.Forms;

namespace PlateDraw_Pxml
{
    /// <summary>
    /// Asks for one signed integer or double. The caller sets prompt and the default value before
    /// ShowDialog and reads the value back after OK.
    /// </summary>
    public class AskValue_Form : System.Windows.Forms.Form
    {
        public enum Mode
        {
            IntegerSigned,
            DoubleSigned
        }

        public string prompt = "";
        public int intValue = 0;
        public double doubleValue = 0.0;
        private Mode mode;

        public AskValue_Form(Mode mode)
        {
            this.mode = mode;
            this.InitializeComponent();
        }

        private void AskValue_Form_Load(object sender, EventArgs e)
        {
            this.promptLabel.Text = prompt;
            if (mode == Mode.IntegerSigned)
                this.valueBox.Text = intValue.ToString();
            else
                this.valueBox.Text = doubleValue.ToString();
        }

        /// <summary>
        /// Closes with OK only when the text reads as a number of the mode; otherwise the dialog
        /// stays open.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            bool ok;
            if (mode == Mode.IntegerSigned)
                ok = int.TryParse(this.valueBox.Text, out intValue);
            else
                ok = double.TryParse(this.valueBox.Text, out doubleValue);
            if (ok)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            else
            {
                this.valueBox.SelectAll();
                this.valueBox.Focus();
            }
        }

        private System.ComponentModel.IContainer components;
        private Label promptLabel;
        private TextBox valueBox;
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
            this.promptLabel = new System.Windows.Forms.Label();
            this.valueBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // promptLabel
            // 
            this.promptLabel.Location = new System.Drawing.Point(12, 9);
            this.promptLabel.Name = "promptLabel";
            this.promptLabel.Size = new System.Drawing.Size(260, 20);
            this.promptLabel.TabIndex = 0;
            this.promptLabel.Text = "prompt";
            // 
            // valueBox
            // 
            this.valueBox.Location = new System.Drawing.Point(12, 32);
            this.valueBox.Name = "valueBox";
            this.valueBox.Size = new System.Drawing.Size(260, 20);
            this.valueBox.TabIndex = 1;
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(116, 62);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(197, 62);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // AskValue_Form
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(284, 97);
            this.Controls.Add(this.promptLabel);
            this.Controls.Add(this.valueBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AskValue_Form";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Value";
            this.Load += new System.EventHandler(this.AskValue_Form_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
