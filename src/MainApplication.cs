using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using static PlateDraw_Pxml.ExportDIO_ExternalCommand;
using static PlateDraw_Pxml.Util;
using System.Reflection;
using System.Drawing;
using System.Runtime.InteropServices;

namespace PlateDraw_Pxml {
    internal static class extensionParameter {
        /// <summary>
        /// Will set a new value at a position.
        /// If position index is out of bound, default values will be added in between.
        /// </summary>
        public static void Set<T>(this List<T> array, int index, T value, T defaultValue) {
            if (index >= array.Count) {
                for (int i = array.Count; i < index; i++) array.Add(defaultValue);
                array.Add(value);
            } else
                array[index] = value;
        }

        public static S TryGetValueOrCreate<T, S>(this Dictionary<T, S> dictionary, T key) where S : new ( ) {
            if (!dictionary.TryGetValue(key, out S returnValue)) {
                returnValue = new S ( );
                dictionary.Add (key, returnValue);
            }
            return returnValue;
        }

        public static string convertToString(this Parameter parameter,
            bool convertFeetToMM = false) {
            switch (parameter.StorageType) {
                case StorageType.Double:
                    return parameter.AsDouble( ).ToString();
                case StorageType.Integer:
                    return parameter.AsInteger().ToString();
                case StorageType.String:
                    return parameter.AsString();
                case StorageType.None:
                case StorageType.ElementId:
                default:
                    return "";
            }
        }
        public static double convertToDouble(this Parameter parameter, bool convertFeetToMM = false) {
            switch (parameter.StorageType) {
                case StorageType.String: {
                    if (!double.TryParse(parameter.AsString(), out double storedDoubleValue)) storedDoubleValue = 0;
                    return storedDoubleValue;
                }
                case StorageType.Integer:
                    return parameter.AsInteger();
                case StorageType.Double:
                    return parameter.AsDouble();
                case StorageType.None:
                case StorageType.ElementId:
                default:
                    return 0;
            }
        }
        public static int convertToInt(this Parameter parameter, bool convertFeetToMM = false) {
            switch (parameter.StorageType) {
                case StorageType.String: {
                    if (!int.TryParse(parameter.AsString(), out int storedIntValue)) storedIntValue = 0;
                    return storedIntValue;
                }
                case StorageType.Integer:
                    return parameter.AsInteger();
                case StorageType.Double:
                    return System.Convert.ToInt32(parameter.AsDouble());
                case StorageType.None:
                case StorageType.ElementId:
                default:
                    return 0;
            }
        }

        public static void setString(this Parameter parameter, string value) {
            if (parameter.IsReadOnly) {
                Log.writeDebugLn("'{0}' is readonly!", parameter.Definition.Name);
                return;
            }
            switch (parameter.StorageType) {
                case StorageType.String:
                    parameter.Set(value);
                    break;
                case StorageType.Integer: {
                    if (!int.TryParse(value, out int storedIntValue)) storedIntValue = 0;
                    parameter.Set(storedIntValue);
                    break;
                }
                case StorageType.Double: {
                    if (!double.TryParse(value, out double storedDoubleValue)) storedDoubleValue = 0;
                    parameter.Set(storedDoubleValue);
                    break;
                }
                case StorageType.None:
                case StorageType.ElementId:
                default:
                    break;
            }
        }
        public static void setDouble(this Parameter parameter, double value) {
            if (parameter.IsReadOnly) {
                Log.writeDebugLn("'{0}' is readonly!", parameter.Definition.Name);
                return;
            }
            switch (parameter.StorageType) {
                case StorageType.String:
                    parameter.Set(value.ToString());
                    break;
                case StorageType.Integer:
                    parameter.Set(System.Convert.ToInt32(value));
                    break;
                case StorageType.Double:
                    parameter.Set(value);
                    break;
                case StorageType.None:
                case StorageType.ElementId:
                default:
                    break;
            }
        }
        public static void setInt(this Parameter parameter, int value) {
            if (parameter.IsReadOnly) {
                Log.writeDebugLn("'{0}' is readonly!", parameter.Definition.Name);
                return;
            }
            switch (parameter.StorageType) {
                case StorageType.String:
                    parameter.Set(value.ToString());
                    break;
                case StorageType.Integer:
                    parameter.Set(value);
                    break;
                case StorageType.Double:
                    parameter.Set(System.Convert.ToDouble(value));
                    break;
                case StorageType.None:
                case StorageType.ElementId:
                default:
                    break;
            }
        }
    }
    public class MainApplication :  IExternalApplication {
        public static RibbonPanel vloerIndelingPanel;
        public static RibbonPanel vloerIndelingPanel2;
        public static RibbonPanel materiaalControlePanel;
        public static RibbonPanel wapeningControlePanel;
        public static RibbonPanel importPanel;
        public static RibbonPanel exportPanel;
        public static int versionNumber = 0;
        public static Guid applicationGuid;
        public static String applicationFolder = null;
        static bool supress_warning = false;
        static Util.UI.RibbonTab ribbonTab = null;
        public Result OnShutdown(UIControlledApplication application) {
            return Result.Succeeded;
        }
        private List<XYZ> generateShape(Matrix m, List<XYZ> shape) {
            var outline = new List<XYZ>(shape.Count);
            foreach (XYZ xyz in shape) {
                outline.Add(xyz.transformLW(m));
            }
            return outline;
        }

        Dictionary<string, Assembly> loadedAssemblies = new Dictionary<string, Assembly>();

        private Assembly resolveAssembly(Object sender, ResolveEventArgs args) {
            String name = args.Name.Contains(",") ? args.Name.Substring(0, args.Name.IndexOf(","))
                                                          : args.Name;
            String subFolderName = name;
            name += ".dll";
            if (args.Name.containsI(".resources")) return null;
            if (loadedAssemblies.ContainsKey(name)) return loadedAssemblies[name];
            try {
                Assembly assembly;
                if (name.startsWithI("torrinor")) {
                    assembly = Assembly.LoadFile(Path.Combine(applicationFolder + "\\" + subFolderName, name));
                } else {
                    AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(resolveAssembly);
                    assembly = Assembly.Load(args.Name);
                    AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(resolveAssembly);
                }
                loadedAssemblies.Add(name, assembly);
                return assembly;
            } catch (Exception ex) {
                Util.showException(ex, "Exception", ExceptionType.Abort);
                return null;
            }
        }

        public static void Set_Suppress_Warning(bool on) {
            supress_warning = on;

        }
        public Result OnStartup(UIControlledApplication application) {
            int result = 0;

            Secure.init();

            if (result == 0) result = Secure.getLicenseBits();

#if REVIT2017
            String version = "2017";
#elif REVIT2018
				String version = "2018";
#elif REVIT2019
                String version = "2019";
#elif REVIT2020
				String version = "2020";
#elif REVIT2021
				String version = "2021";
#else
			String version = "??";
#endif
            if (!application.ControlledApplication.VersionNumber.containsI(version)) {
                System.Windows.Forms.MessageBox.Show(
                     "Could load plugin '" + Assembly.GetExecutingAssembly().GetName ( ) .ToString ( ) + "'\n\n"
					 + "Could not load all external references (0x80131621).\n(Wrong Revit version?)",
					"Fatal Error", MessageBoxButtons.OK, MessageBoxIcon.Hand
					);
				return Result.Failed;
			}

            applicationGuid = application.ActiveAddInId.GetGUID ( );
            string path = Assembly.GetExecutingAssembly ( ) .Location;
            applicationFolder = Path.GetDirectoryName(path);
            versionNumber = application.ControlledApplication.VersionNumber.ToInt32();
            string root_dir = Path.GetDirectoryName(path);
            string imageFolder = root_dir + Path.DirectorySeparatorChar + "images" + Path.DirectorySeparatorChar;
            Log.writeInfoLn("Image folder: {0}", imageFolder);
            ribbonTab = Util.UI.createTab(application, "TorriNor Export");
            // Add buttons

            exportPanel = Util.UI.createPanel(ribbonTab, "Export", "Export");

            ExportPXML_Wand.secure = false;
            if ((result & 1) == 1) {
                ExportPXML_Wand.secure = true;
                Secure.ButtonWand = SingleStageCommand<ExportPXML_Wand>.AddButton(exportPanel, null, "Export.ExportPXML_Wand", "MBS-Wadro\nWanden PXML", "Exporteer een MBS-Wadro PXML bestand uit het 3D model");
            } else {
                ExportPXML_Wand.secure = false;
                PushButton b = SingleStageCommand<ExportPXML_Wand>.AddButton(exportPanel, null, "Export.ExportPXML_Wand", "MBS-Wadro\nWanden PXML", "Exporteer een MBS-Wadro PXML bestand uit het 3D model\n[Geen licentie]");
                b.Enabled = false;
                Secure.ButtonWand = b;
            }

            ExportPXML_Vloer.secure = false;
            if ((result & 2) == 2) {
                ExportPXML_Vloer.secure = true;
                Secure.ButtonVloer = SingleStageCommand<ExportPXML_Vloer>.AddButton(exportPanel, null, "Export.ExportPXML_Vloer", "MBS-Wadro\nVloeren PXML", "Exporteer een MBS-Wadro PXML bestand uit het 3D model");
            } else {
                ExportPXML_Vloer.secure = false;
                PushButton b = SingleStageCommand<ExportPXML_Vloer>.AddButton(exportPanel, null, "Export.ExportPXML_Vloer", "MBS-Wadro\nVloeren PXML", "Exporteer een MBS-Wadro PXML bestand uit het 3D model\n[Geen licentie]");
                b.Enabled = false;
                Secure.ButtonVloer = b;
            }

            // Help

            PulldownButton helpButton = Util.UI.AddPulldown(exportPanel, "Help.Pulldown", "Help & License", "About & license", null);
            SingleStageCommand<License>.AddButton(exportPanel, helpButton, "Help.License", "Licentie", "Licentie");
            SingleStageCommand<About>.AddButton(exportPanel, helpButton, "Help.About", "About", "About");
            return Result.Succeeded;
        }
    }
}
