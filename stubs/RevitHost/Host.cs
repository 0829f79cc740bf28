// Stand-in for Revit as the host of the add-in: it does Revit's part of a run and no more. It reads
// the add-in manifests (*.addin) in its own folder, loads each add-in's assembly, creates the
// application class and calls OnStartup, prints the ribbon that was built, opens the model file
// named on the command line, runs each button or manifest command named after it as Revit does
// (a disabled button is refused), and calls OnShutdown at the end.
//
// usage: RevitHost.exe <model file> [button or command names...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitHost
{
    public class Host
    {
        public const string VersionNumber = "2017";

        public UIControlledApplication controlledApplication;
        public List<IExternalApplication> applications = new List<IExternalApplication>();
        /// <summary>Command entries of the manifests: name or text, and assembly path with class name.</summary>
        public Dictionary<string, Tuple<string, string>> commands = new Dictionary<string, Tuple<string, string>>();
        public UIApplication uiApplication;

        /// <summary>Reads the manifest, loads its assembly and starts each application in it.</summary>
        public Result Start(string manifestFile, string versionNumber = VersionNumber)
        {
            Result result = Result.Succeeded;
            string folder = Path.GetDirectoryName(Path.GetFullPath(manifestFile));
            foreach (XElement addIn in XDocument.Load(manifestFile).Root.Elements("AddIn"))
            {
                string assembly = Path.Combine(folder, (string)addIn.Element("Assembly"));
                string className = (string)addIn.Element("FullClassName");
                if ((string)addIn.Attribute("Type") == "Command")
                {
                    Tuple<string, string> command = Tuple.Create(assembly, className);
                    commands[(string)addIn.Element("Name") ?? className] = command;
                    if (addIn.Element("Text") != null) commands[(string)addIn.Element("Text")] = command;
                    continue;
                }
                controlledApplication = new UIControlledApplication(new ControlledApplication(versionNumber),
                    new AddInId(new Guid((string)addIn.Element("AddInId"))));
                IExternalApplication application = (IExternalApplication)Assembly.LoadFrom(assembly).CreateInstance(className);
                applications.Add(application);
                Result started = application.OnStartup(controlledApplication);
                Console.WriteLine("OnStartup {0}: {1}", className, started);
                if (started != Result.Succeeded) result = started;
            }
            return result;
        }

        /// <summary>Every button of the ribbon, those in pull-downs included.</summary>
        public IEnumerable<RibbonItem> Buttons()
        {
            foreach (string tab in controlledApplication.RibbonTabNames)
                foreach (RibbonPanel panel in controlledApplication.GetRibbonPanels(tab))
                    foreach (RibbonItem item in panel.GetItems())
                    {
                        yield return item;
                        if (item is PulldownButton)
                            foreach (PushButton button in ((PulldownButton)item).GetItems())
                                yield return button;
                    }
        }

        public void PrintRibbon()
        {
            foreach (string tab in controlledApplication.RibbonTabNames)
            {
                Console.WriteLine("Tab '{0}'", tab);
                foreach (RibbonPanel panel in controlledApplication.GetRibbonPanels(tab))
                {
                    Console.WriteLine("  Panel '{0}'", panel.Name);
                    foreach (RibbonItem item in panel.GetItems())
                    {
                        PrintItem("    ", item);
                        if (item is PulldownButton)
                            foreach (PushButton button in ((PulldownButton)item).GetItems())
                                PrintItem("      ", button);
                    }
                }
            }
        }

        static void PrintItem(string indent, RibbonItem item)
        {
            Console.WriteLine("{0}{1} '{2}': '{3}' tooltip '{4}'{5}", indent, item.GetType().Name, item.Name,
                item.ItemText.Replace("\n", " "), (item.ToolTip ?? "").Replace("\n", " "), item.Enabled ? "" : " [disabled]");
        }

        public void Open(string modelFile)
        {
            uiApplication = new UIApplication(new Autodesk.Revit.ApplicationServices.Application(controlledApplication.ControlledApplication.VersionNumber));
            uiApplication.OpenAndActivateDocument(modelFile);
        }

        /// <summary>Runs a button (by its name) or a manifest command (by its name or text) as Revit does.</summary>
        public Result Run(string name, out string message)
        {
            message = "";
            string assembly, className;
            RibbonItem item = Buttons().FirstOrDefault(b => b.Name == name && b is PushButton);
            if (item != null)
            {
                if (!item.Enabled)
                {
                    message = "The button is disabled.";
                    return Result.Failed;
                }
                assembly = ((PushButton)item).AssemblyName;
                className = ((PushButton)item).ClassName;
            }
            else if (commands.ContainsKey(name))
            {
                assembly = commands[name].Item1;
                className = commands[name].Item2;
            }
            else
            {
                message = "No button or command of that name.";
                return Result.Failed;
            }
            IExternalCommand command = (IExternalCommand)Assembly.LoadFrom(assembly).CreateInstance(className);
            return command.Execute(new ExternalCommandData(uiApplication), ref message, new ElementSet());
        }

        public void Shutdown()
        {
            foreach (IExternalApplication application in applications)
                Console.WriteLine("OnShutdown: {0}", application.OnShutdown(controlledApplication));
        }

        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: RevitHost.exe <model file> [button or command names...]");
                return 2;
            }
            Host host = new Host();
            string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            foreach (string manifest in Directory.GetFiles(folder, "*.addin"))
                host.Start(manifest);
            host.PrintRibbon();
            host.Open(args[0]);
            foreach (string name in args.Skip(1))
            {
                string message;
                Result result = host.Run(name, out message);
                Console.WriteLine("{0}: {1} {2}", name, result, message);
            }
            host.Shutdown();
            return 0;
        }
    }
}
