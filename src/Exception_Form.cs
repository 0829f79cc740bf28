using System;
using System.Windows.Forms;

namespace PlateDraw_Pxml
{
    /// <summary>
    /// Shows an exception's message and stack; abort adds an Abort button next to OK.
    /// </summary>
    public class Exception_Form : System.Windows.Forms.Form
    {
        public Exception_Form(string message, string stack, bool abort)
        {
            this.InitializeComponent();
            this.messageLabel.Text = message;
            this.stackBox.Text = stack;
            this.abortButton.Visible = abort;
        }

        private System.ComponentModel.IContainer components;
        private Label messageLabel;
        private TextBox stackBox;
        private Button okButton;
        private Button abortButton;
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
            this.messageLabel = new System.Windows.Forms.Label();
            this.stackBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.abortButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // messageLabel
            // 
            this.messageLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.messageLabel.Location = new System.Drawing.Point(12, 9);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(560, 40);
            this.messageLabel.TabIndex = 0;
            this.messageLabel.Text = "message";
            // 
            // stackBox
            // 
            this.stackBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.stackBox.Location = new System.Drawing.Point(12, 52);
            this.stackBox.Multiline = true;
            this.stackBox.Name = "stackBox";
            this.stackBox.ReadOnly = true;
            this.stackBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.stackBox.Size = new System.Drawing.Size(560, 200);
            this.stackBox.TabIndex = 1;
            this.stackBox.WordWrap = false;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(497, 262);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // abortButton
            // 
            this.abortButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.abortButton.DialogResult = System.Windows.Forms.DialogResult.Abort;
            this.abortButton.Location = new System.Drawing.Point(416, 262);
            this.abortButton.Name = "abortButton";
            this.abortButton.Size = new System.Drawing.Size(75, 23);
            this.abortButton.TabIndex = 3;
            this.abortButton.Text = "Abort";
            this.abortButton.UseVisualStyleBackColor = true;
            // 
            // Exception_Form
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 297);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.stackBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.abortButton);
            this.Name = "Exception_Form";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Exception";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
