// Stand-in for Revit's API (RevitAPIUI.dll): the add-in interfaces, application and document of the user interface (Autodesk.Revit.UI).
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public enum Result { Cancelled = 1, Succeeded = 0, Failed = -1 }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class AddInId
    {
        private Guid guid;
        public AddInId(Guid val) { guid = val; }
        public Guid GetGUID() { return guid; }
    }

    /// <summary>The application an add-in gets at start-up; it holds the ribbon the add-in builds.</summary>
    public class UIControlledApplication
    {
        private List<string> tabs = new List<string>();
        private Dictionary<string, List<RibbonPanel>> panels = new Dictionary<string, List<RibbonPanel>>();

        /// <summary>
        /// Revit builds this object itself and hands it to OnStartup; here the constructor is
        /// public, so a host can make one.
        /// </summary>
        public UIControlledApplication(ControlledApplication controlledApplication, AddInId activeAddInId)
        {
            ControlledApplication = controlledApplication;
            ActiveAddInId = activeAddInId;
        }

        public ControlledApplication ControlledApplication { get; }
        public AddInId ActiveAddInId { get; }
        /// <summary>Stand-in only: the tabs created so far, so a host can show the ribbon.</summary>
        public List<string> RibbonTabNames { get { return tabs.ToList(); } }

        /// <summary>
        /// Nothing in this class raises the event, so handlers never run; Revit raises it whenever
        /// a view becomes active.
        /// </summary>
        public event EventHandler<ViewActivatedEventArgs> ViewActivated;

        public void CreateRibbonTab(string tabName)
        {
            if (tabs.Contains(tabName))
                throw new Autodesk.Revit.Exceptions.ArgumentException("Tab '" + tabName + "' exists already.");
            tabs.Add(tabName);
            panels[tabName] = new List<RibbonPanel>();
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (!tabs.Contains(tabName))
                throw new Autodesk.Revit.Exceptions.ArgumentException("Tab '" + tabName + "' does not exist.");
            RibbonPanel panel = new RibbonPanel(panelName);
            panels[tabName].Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName)
        {
            if (!tabs.Contains(tabName))
                throw new Autodesk.Revit.Exceptions.ArgumentException("Tab '" + tabName + "' does not exist.");
            return panels[tabName].ToList();
        }
    }

    public class ExternalCommandData
    {
        /// <summary>
        /// Only Application is set; Revit's command data also carries the active view and journal
        /// data.
        /// </summary>
        public ExternalCommandData(UIApplication application) { Application = application; }
        public UIApplication Application { get; }
    }

    public class UIApplication
    {
        public UIApplication(Autodesk.Revit.ApplicationServices.Application application) { Application = application; }

        public Autodesk.Revit.ApplicationServices.Application Application { get; }
        public UIDocument ActiveUIDocument { get; private set; }

        /// <summary>Opens a model file and makes it the active document.</summary>
        public UIDocument OpenAndActivateDocument(string mainModelPath)
        {
            ActiveUIDocument = new UIDocument(Application.OpenDocumentFile(mainModelPath));
            return ActiveUIDocument;
        }
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
            Selection = new Autodesk.Revit.UI.Selection.Selection();
        }

        public Document Document { get; }
        public View ActiveView { get { return Document.ActiveView; } }
        public Autodesk.Revit.UI.Selection.Selection Selection { get; }

        /// <summary>One window, showing the active view.</summary>
        public IList<UIView> GetOpenUIViews()
        {
            List<UIView> views = new List<UIView>();
            if (ActiveView != null)
                views.Add(new UIView(ActiveView));
            return views;
        }
    }

    /// <summary>A view window of 1024 x 768 pixels showing the view's 100 x 75 ft around its origin.</summary>
    public class UIView
    {
        private View view;
        internal UIView(View view) { this.view = view; }
        public ElementId ViewId { get { return view.Id; } }
        public Rectangle GetWindowRectangle() { return new Rectangle(0, 0, 1024, 768); }
        public IList<XYZ> GetZoomCorners()
        {
            XYZ half = view.RightDirection * 50 + view.UpDirection * 37.5;
            return new List<XYZ> { view.Origin - half, view.Origin + half };
        }
    }

    public abstract class RibbonItemData
    {
        internal RibbonItemData(string name) { Name = name; }
        public string Name { get; }
        public string Text { get; set; }
        public string ToolTip { get; set; }
    }

    public abstract class ButtonData : RibbonItemData
    {
        internal ButtonData(string name, string text) : base(name) { Text = text; }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
    }

    public class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text) : base(name, text) { }
    }

    public abstract class RibbonItem
    {
        internal RibbonItem(RibbonItemData data)
        {
            Name = data.Name;
            ItemText = data.Text;
            ToolTip = data.ToolTip;
        }
        public string Name { get; }
        public string ItemText { get; set; }
        public string ToolTip { get; set; }
        public bool Enabled { get; set; } = true;
    }

    public abstract class RibbonButton : RibbonItem
    {
        internal RibbonButton(ButtonData data) : base(data) { }
    }

    public class PushButton : RibbonButton
    {
        internal PushButton(PushButtonData data) : base(data)
        {
            AssemblyName = data.AssemblyName;
            ClassName = data.ClassName;
        }
        public string AssemblyName { get; }
        public string ClassName { get; }
    }

    public class PulldownButton : RibbonButton
    {
        private List<PushButton> items = new List<PushButton>();
        internal PulldownButton(PulldownButtonData data) : base(data) { }

        public PushButton AddPushButton(PushButtonData buttonData)
        {
            PushButton b = new PushButton(buttonData);
            items.Add(b);
            return b;
        }

        public IList<PushButton> GetItems() { return items.ToList(); }
    }

    public class RibbonPanel
    {
        private List<RibbonItem> items = new List<RibbonItem>();
        internal RibbonPanel(string name) { Name = name; Title = name; }

        public string Name { get; }
        public string Title { get; set; }
        public bool Enabled { get; set; } = true;

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            RibbonItem item;
            // Only push and pulldown button data are handled here. Any other item data fails the
            // cast with InvalidCastException, while Revit also accepts split buttons, combo boxes,
            // text boxes and more.
            if (itemData is PushButtonData)
                item = new PushButton((PushButtonData)itemData);
            else
                item = new PulldownButton((PulldownButtonData)itemData);
            items.Add(item);
            return item;
        }

        public IList<RibbonItem> GetItems() { return items.ToList(); }
    }
}
