/*
 * A resizable window filled by a read-only multi-line text box, unwrapped and with both scroll
 * bars. The constructor shows it modelessly and returns at once, so the caller neither calls Show
 * nor waits.
 */
using System;
using System.Windows.Forms;

namespace PlateDraw_Pxml
{
    /// <summary>
    /// Non-modal window showing a read-only text; the constructor shows it.
    /// </summary>
    public class TextView_Form : System.Windows.Forms.Form
    {
        public TextView_Form(string caption, string content)
        {
            this.InitializeComponent();
            this.Text = caption;
            this.textBox.Text = content;
            this.Show();
        }

        private System.ComponentModel.IContainer components;
        private TextBox textBox;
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
            this.textBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // textBox
            // 
            this.textBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox.Location = new System.Drawing.Point(0, 0);
            this.textBox.Multiline = true;
            this.textBox.Name = "textBox";
            this.textBox.ReadOnly = true;
            this.textBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBox.Size = new System.Drawing.Size(600, 400);
            this.textBox.TabIndex = 0;
            this.textBox.WordWrap = false;
            // 
            // TextView_Form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(600, 400);
            this.Controls.Add(this.textBox);
            this.Name = "TextView_Form";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TextView_Form";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
