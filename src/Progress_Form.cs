/*
 * Shows a progress bar window that runs its own message loop, started through ApplicationRunProc.
 * On load, the form hands itself to the Progress it was given and signals syncThreadInit; that
 * Progress then drives it with start, step, setMaxStep, setDesc and close. Cancelling uses one
 * static flag shared by every form: start clears it, abort or a user close sets it, and isCanceled
 * reads it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PlateDraw_Pxml
{
    /// <summary>
    /// Progress window, one for each Progress, with a static cancel flag that the working code polls
    /// through isCanceled.
    /// </summary>
    public class Progress_Form : System.Windows.Forms.Form
    {
        /// <summary>
        /// The form that ApplicationRunProc creates, until close. step, setMaxStep and close act on
        /// their own form, so a second Progress at the same time leaves the first one's form alone.
        /// </summary>
        private static PlateDraw_Pxml.Progress_Form active; 
        /// <summary>
        /// Static, so start on one form clears a cancel made on another.
        /// </summary>
        private static bool aborted = false; 

        /// <summary>
        /// Runs on the form's own thread once the form is loading; p.form is assigned before Set,
        /// so whatever waits on that signal finds the form already set.
        /// </summary>
        private void active_Load(object sender, EventArgs e)
        {
            Progress p = (Progress)this.Tag;
            p.form = Progress_Form.active;
            p.syncThreadInit.Set();
        }

        /// <summary>
        /// Creates the form and runs its message loop on the calling thread until close ends it.
        /// sync must be a Progress, or active_Load fails on a null p.
        /// </summary>
        public static void ApplicationRunProc(object sync)
        {
            Progress p = sync as Progress;
            active = new Progress_Form();
            active.Tag = p;
            active.Load += new EventHandler(active.active_Load);
            Application.Run(active);
        }

        /// <summary>
        /// Resets the bar to 0, sets the step to 1, clears the cancel flag and shows the form; a
        /// maxStepCount of 0 keeps the previous Maximum, which is 100 on a fresh bar.
        /// </summary>
        public void start(int maxStepCount)
        {
            this.progressBar.Minimum = 0;
            if (maxStepCount != 0)
            {
                this.progressBar.Maximum = maxStepCount;
            }
            aborted = false;
            this.progressBar.Step = 1;
            progressBar.ResetText();
            this.progressBar.Value = this.progressBar.Minimum;
            this.Show();
        }

        public void setMaxStep(int maxStepCount)
        {
            if (maxStepCount != 0)
            {
                this.progressBar.Maximum = maxStepCount;
            }
        }
        /// <summary>
        /// Closes the form, which ends the message loop of its thread.
        /// </summary>
        public void close()
        {
            // The handler is removed first; otherwise Close, which WinForms reports as
            // UserClosing, would be cancelled and turned into a hide.
            this.FormClosing -= this.progress_FormClosing;
            this.Close();
            active = null;
        }

        /// <summary>
        /// Advances the bar delta times by Step; a zero or negative delta does nothing, and the bar
        /// stops at Maximum.
        /// </summary>
        public void step(int delta = 1)
        {
            while (delta-- > 0)
            {
                this.progressBar.PerformStep();
            }
        }

        public bool isCanceled()
        {
            return aborted;
        }

        public void abort()
        {
            aborted = true;
        }

        public void setDesc(string desc)
        {
            this.statusStrip1.Items[0].Text = desc;
        }


        private Progress_Form()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// A close by the user is cancelled and turned into a cancel request: the flag is set and
        /// the form is hidden, so the working code sees isCanceled as true and the form is left for
        /// close.
        /// </summary>
        private void progress_FormClosing(object sender, FormClosingEventArgs e)
        {
            extensionCommon.invoke(this,
                new MethodInvoker(delegate() 
                { 
                    if (e.CloseReason == CloseReason.UserClosing)
                    {
                        e.Cancel = true;
                        aborted = true;
                        Hide();
                    }
                }));
        }

        private void Progress_Load(object sender, EventArgs e)
        {
            // Keeps the form hidden when its loop starts; start is what shows it.
            Visible = false;
        }

        private System.ComponentModel.IContainer components;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ProgressBar progressBar;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 31);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(975, 22);
            this.statusStrip1.TabIndex = 0;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(31, 17);
            this.toolStripStatusLabel1.Text = "desc";
            // 
            // progressBar
            // 
            this.progressBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.progressBar.ForeColor = System.Drawing.Color.LimeGreen;
            this.progressBar.Location = new System.Drawing.Point(0, 0);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(975, 53);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar.TabIndex = 1;
            // 
            // Progress_Form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(975, 53);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.progressBar);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Progress";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Progress";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.progress_FormClosing);
            this.Load += new System.EventHandler(this.Progress_Load);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion



    }
}
