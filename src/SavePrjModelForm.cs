/*
 * A dialog that saves the Revit document under the path in its text box. On load the box shows the
 * document's current path, Browse can replace it with a file picked in a save dialog, and Save
 * calls SaveAs with overwriting allowed and then closes with OK. The caller must assign document
 * before the form loads, because both Load and Save read it.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace PlateDraw_Pxml
{
    /// <summary>
    /// Saves the model under a file name the user picks, meant to be inside the project folder.
    /// Cancel leaves the model where it is.
    /// </summary>
    public class SavePrjModelForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Must be set before the form is shown; the Load and Save handlers dereference it without
        /// a null check.
        /// </summary>
        public Document document;

        public SavePrjModelForm()
        {
            this.InitializeComponent();
        }

        private void SavePrjModelForm_Load(object sender, EventArgs e)
        {
            this.pathBox.Text = document.PathName;
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            saveFileDialog.DefaultExt = "rvt";
            saveFileDialog.Filter = "Revit project(*.rvt)|*.rvt";
            // Seeding the dialog with the current text makes it open on that file and its folder.
            saveFileDialog.FileName = this.pathBox.Text;
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                this.pathBox.Text = saveFileDialog.FileName;
            }
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            SaveAsOptions options = new SaveAsOptions();
            // With this set, the target may already exist, including the path the box started
            // with.
            options.OverwriteExistingFile = true;
            // An exception from SaveAs leaves this handler before DialogResult is set, so the form
            // stays open.
            document.SaveAs(this.pathBox.Text, options);
            // Only this path returns OK; the Cancel button returns Cancel through the DialogResult
            // set on it in InitializeComponent.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private System.ComponentModel.IContainer components;
        private Label pathLabel;
        private TextBox pathBox;
        private Button browseButton;
        private Button saveButton;
        private Button cancelButton;
        private SaveFileDialog saveFileDialog;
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
            this.pathLabel = new System.Windows.Forms.Label();
            this.pathBox = new System.Windows.Forms.TextBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.saveButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.SuspendLayout();
            // 
            // pathLabel
            // 
            this.pathLabel.Location = new System.Drawing.Point(12, 9);
            this.pathLabel.Name = "pathLabel";
            this.pathLabel.Size = new System.Drawing.Size(460, 20);
            this.pathLabel.TabIndex = 0;
            this.pathLabel.Text = "Save the model in the project folder as:";
            // 
            // pathBox
            // 
            this.pathBox.Location = new System.Drawing.Point(12, 32);
            this.pathBox.Name = "pathBox";
            this.pathBox.Size = new System.Drawing.Size(379, 20);
            this.pathBox.TabIndex = 1;
            // 
            // browseButton
            // 
            this.browseButton.Location = new System.Drawing.Point(397, 30);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new System.Drawing.Size(75, 23);
            this.browseButton.TabIndex = 2;
            this.browseButton.Text = "Browse...";
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // saveButton
            // 
            this.saveButton.Location = new System.Drawing.Point(316, 66);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(75, 23);
            this.saveButton.TabIndex = 3;
            this.saveButton.Text = "Save";
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(397, 66);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // SavePrjModelForm
            // 
            this.AcceptButton = this.saveButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(484, 101);
            this.Controls.Add(this.pathLabel);
            this.Controls.Add(this.pathBox);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SavePrjModelForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Save model in project folder";
            this.Load += new System.EventHandler(this.SavePrjModelForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
