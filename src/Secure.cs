/*
 * Gates two Revit ribbon commands behind a softlock license through a COM wrapper. init creates
 * the wrapper and starts protection, and it must run before the other methods, which use the same
 * instance. After the license dialog, the module bits are read again. Each button and its
 * command's flag is then enabled or disabled to match. Both button fields must be assigned before
 * the dialog is shown.
 */
using System;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using MxProtCSrv110Lib;

namespace PlateDraw_Pxml
{
    public static class Secure
    {
        public static PushButton ButtonWand;
        public static PushButton ButtonVloer;
        static AppIntClass inter;
        public static bool init()
        {
            inter = new AppIntClass();    // wrapper class for Mx Active-X

            //acitivate the protection
            string szBasedUponDongle = "MxTorriNor";
            ECheckFlag iSecurityLevel = ECheckFlag.Program | ECheckFlag.External_Storage;
            int iSoftlockKeyId = 44;
            int iModuleId = 3;
            int iFeature = 0;
            int dwVPCode = 1043;

            // A zero return means protection did not start; the wrapper's error text is shown, and
            // false tells the caller to stop.
            if (inter.InitProtection(szBasedUponDongle, (int)iSecurityLevel, iSoftlockKeyId, iModuleId, iFeature, dwVPCode, Type.Missing) == 0)
            {
                int iError = inter.GetCheckResult();
                MessageBox.Show(inter.GetCheckResultText(iError), "Softlock InitProtection() failed!");
                return false;
            }
            return true;
        }

        public static void showLicenseDialog()
        {
            int ibtn;

            inter.CallKeyInfoDlg(out ibtn);

            // A nonzero button result triggers a recheck; zero leaves the buttons and flags as
            // they were.
            if (ibtn != 0)
            {
                int bits = getLicenseBits();
                // For example, bits equal to 2 disable the Wand button and flag and enable the
                // Vloer ones.
                if ((bits & 1) == 1)
                {
                    ButtonWand.Enabled = true;
                    ExportDIO_ExternalCommand.ExportPXML_Wand.secure = true;
                }
                else
                {
                    ButtonWand.Enabled = false;
                    ExportDIO_ExternalCommand.ExportPXML_Wand.secure = false;
                }
                if ((bits & 2) == 2)
                {
                    ButtonVloer.Enabled = true;
                    ExportDIO_ExternalCommand.ExportPXML_Vloer.secure = true;
                }
                else
                {
                    ButtonVloer.Enabled = false;
                    ExportDIO_ExternalCommand.ExportPXML_Vloer.secure = false;
                }
            }
        }

        public static int getLicenseBits()
        {
            int licbits = 0;

            // The license is checked before the modules are queried. Each available module sets
            // its own bit, so both give 3 and neither gives 0.
            inter.CheckLicense(1, 1);
            if (inter.IsModuleAvailable(300) != 0)
                licbits |= 1;
            if (inter.IsModuleAvailable(301) != 0)
                licbits |= 2;

            return licbits;
        }
    }
}
