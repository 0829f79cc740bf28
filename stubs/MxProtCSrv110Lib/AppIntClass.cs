// Stand-in for the licence wrapper MxProtCSrv110Lib (a COM server on Windows), so that the add-in
// can start here. It knows no licence key and always refuses: the wrapper starts, but every
// licence check and every module query answers "not licensed". No key, setting, file or date
// changes that.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MxProtCSrv110Lib
{
    [Flags]
    public enum ECheckFlag
    {
        Program = 1,
        External_Storage = 2
    }

    public class AppIntClass
    {
        /// <summary>The result code of the last check: there is never a licence key.</summary>
        public const int NoLicenseKey = 2;
        int checkResult = NoLicenseKey;

        /// <summary>Starts the wrapper; it reports success (non-zero) but grants nothing.</summary>
        public int InitProtection(string basedUpon, int securityLevel, int softlockKeyId, int moduleId, int feature, int vpCode, object reserved)
        {
            checkResult = NoLicenseKey;
            return 1;
        }

        public int GetCheckResult()
        {
            return checkResult;
        }

        public string GetCheckResultText(int result)
        {
            return result == NoLicenseKey ? "No licence key is present." : "Licence check error " + result + ".";
        }

        /// <summary>Checks the licence of a module: always refused (0).</summary>
        public int CheckLicense(int moduleId, int feature)
        {
            checkResult = NoLicenseKey;
            return 0;
        }

        /// <summary>No module is available without a licence key.</summary>
        public int IsModuleAvailable(int moduleId)
        {
            return 0;
        }

        /// <summary>
        /// Shows the key information window, which here can only say that no key is present.
        /// Returns 1 when it was closed with OK, 0 otherwise.
        /// </summary>
        public void CallKeyInfoDlg(out int button)
        {
            using (Form form = new Form())
            {
                form.Text = "Licence key";
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.ClientSize = new Size(320, 110);
                Label label = new Label();
                label.Text = GetCheckResultText(NoLicenseKey);
                label.SetBounds(12, 12, 296, 40);
                Button ok = new Button();
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                ok.SetBounds(232, 70, 76, 26);
                form.Controls.Add(label);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                button = form.ShowDialog() == DialogResult.OK ? 1 : 0;
            }
        }
    }
}
