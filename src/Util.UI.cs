/*
 * Builds ribbon UI in three steps: createTab makes the tab and returns a RibbonTab holding the
 * application and tab name, createPanel uses both to add a titled panel to that tab, and
 * AddPulldown adds a pull-down button to a panel.
 */
using Autodesk.Revit.UI;

namespace PlateDraw_Pxml
{
    public partial class Util
    {
        /// <summary>
        /// Builds the add-in's ribbon: a tab of its own, panels on it and pull-down buttons.
        /// </summary>
        public static class UI
        {
            /// <summary>
            /// Carries the two values CreateRibbonPanel needs to place a panel on this tab.
            /// </summary>
            public class RibbonTab
            {
                public UIControlledApplication application;
                public string name;
            }

            public static RibbonTab createTab(UIControlledApplication application, string name)
            {
                application.CreateRibbonTab(name);
                return new RibbonTab { application = application, name = name };
            }

            public static RibbonPanel createPanel(RibbonTab tab, string name, string title)
            {
                RibbonPanel panel = tab.application.CreateRibbonPanel(tab.name, name);
                panel.Title = title;
                return panel;
            }

            /// <summary>
            /// The as cast gives null if the item AddItem returns is not a PulldownButton.
            /// </summary>
            public static PulldownButton AddPulldown(RibbonPanel panel, string name, string text, string tooltip, string image)
            {
                PulldownButtonData data = new PulldownButtonData(name, text);
                data.ToolTip = tooltip;
                return panel.AddItem(data) as PulldownButton;
            }
        }
    }
}
