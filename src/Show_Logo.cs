using System;
using System.Windows.Forms;

namespace PlateDraw_Pxml
{
    /// <summary>
    /// Logo window with a progress bar and a status text, run by ShowLogo on a thread of its own.
    /// A close by the user becomes a cancel request that the working code polls through isCanceled.
    /// </summary>
    public class Show_Logo : System.Windows.Forms.Form
    {
        private bool aborted = false;

        /// <summary>
        /// Hands the form to the ShowLogo object and signals syncLogoThreadInit once it has loaded.
        /// The signal is posted to the message loop, so it comes after Show has returned and calls
        /// from other threads are marshalled to this one.
        /// </summary>
        private void logo_Load(object sender, EventArgs e)
        {
            // Starts hidden; start shows it.
            Visible = false;
            ShowLogo p = (ShowLogo)this.Tag;
            p.form = this;
            this.BeginInvoke(new MethodInvoker(delegate { p.syncLogoThreadInit.Set(); }));
        }

        /// <summary>
        /// Creates the form and runs its message loop on the calling thread until close ends it.
        /// </summary>
        public static void ApplicationRunProc(object sync)
        {
            Show_Logo form = new Show_Logo();
            form.Tag = sync as ShowLogo;
            Application.Run(form);
        }

        /// <summary>
        /// A maxStepCount of 0 keeps the previous Maximum.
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
            this.FormClosing -= this.logo_FormClosing;
            this.Close();
        }

        /// <summary>
        /// Advances by delta single steps; zero or a negative delta does nothing.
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
            this.descLabel.Text = desc;
        }

        private Show_Logo()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// A close by the user becomes a cancel request: the form is hidden rather than closed.
        /// </summary>
        private void logo_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                aborted = true;
                Hide();
            }
        }

        private System.ComponentModel.IContainer components;
        private PictureBox logoBox;
        private ProgressBar progressBar;
        private Label descLabel;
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
            this.logoBox = new System.Windows.Forms.PictureBox();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.descLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.logoBox)).BeginInit();
            this.SuspendLayout();
            // 
            // logoBox
            // 
            this.logoBox.Location = new System.Drawing.Point(12, 12);
            this.logoBox.Name = "logoBox";
            this.logoBox.Size = new System.Drawing.Size(400, 120);
            this.logoBox.TabIndex = 0;
            this.logoBox.TabStop = false;
            // 
            // progressBar
            // 
            this.progressBar.ForeColor = System.Drawing.Color.LimeGreen;
            this.progressBar.Location = new System.Drawing.Point(12, 144);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(400, 23);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar.TabIndex = 1;
            // 
            // descLabel
            // 
            this.descLabel.Location = new System.Drawing.Point(12, 174);
            this.descLabel.Name = "descLabel";
            this.descLabel.Size = new System.Drawing.Size(400, 20);
            this.descLabel.TabIndex = 2;
            this.descLabel.Text = "desc";
            // 
            // Show_Logo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(424, 203);
            this.Controls.Add(this.logoBox);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.descLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Show_Logo";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Export";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.logo_FormClosing);
            this.Load += new System.EventHandler(this.logo_Load);
            ((System.ComponentModel.ISupportInitialize)(this.logoBox)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
