/*
 * Base for the add-in's Revit commands. Execute runs the checks enabled in settings and opens a
 * transaction group named after T. It then calls the derived onExecute and keeps or rolls back the
 * group according to the result. Last, it shows the log entries added during the run. T is used
 * only for names: the group's name here, and the assembly and class a button runs in AddButton.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PlateDraw_Pxml
{
    /// <summary>
    /// Base of the add-in's commands. Execute checks what the command needs (settings), runs
    /// onExecute, optionally inside a transaction group, and shows the errors and warnings the
    /// command wrote to the log.
    /// </summary>
    public abstract class SingleStageCommand<T> : IExternalCommand where T : IExternalCommand
    {
        /// <summary>
        /// All four flags default to true; a derived command turns checks off through the protected
        /// settings field.
        /// </summary>
        public class Settings
        {
            public bool checkActiveView = true;
            public bool checkActiveSketchPlane = true;
            public bool inProjectStructureRequired = true;
            public bool createTransactionGroup = true;
        }

        protected Settings settings = new Settings();

        /// <summary>
        /// Execute finishes whatever group this reference holds after the call. Setting it to null
        /// makes Execute leave the group alone, and replacing it makes Execute finish the new one.
        /// Because message is out, every path must assign it.
        /// </summary>
        public abstract Result onExecute(ExternalCommandData commandData, out string message, ElementSet elements, ref TransactionGroup transactionGroup);

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uiDocument = commandData.Application.ActiveUIDocument;
            Document document = uiDocument == null ? null : uiDocument.Document;
            // The checks run in this order and stop at the first failure, which returns Failed
            // with the message and never calls onExecute.
            if (settings.checkActiveView && (document == null || document.ActiveView == null))
            {
                message = "checkActiveView: there is no active view.";
                return Result.Failed;
            }
            // This check fails when there is no document or active view, even with checkActiveView
            // switched off.
            if (settings.checkActiveSketchPlane && (document == null || document.ActiveView == null || document.ActiveView.SketchPlane == null))
            {
                message = "checkActiveSketchPlane: the active view has no sketch plane.";
                return Result.Failed;
            }
            // An empty PathName means the project has never been saved, so an unsaved project
            // fails here just like a family document.
            if (settings.inProjectStructureRequired && (document == null || document.IsFamilyDocument || string.IsNullOrEmpty(document.PathName)))
            {
                message = "inProjectStructureRequired: the active document is not a saved project.";
                return Result.Failed;
            }

            TransactionGroup transactionGroup = null;
            if (settings.createTransactionGroup && document != null)
            {
                // For a T named ExportCommand, the group is called "ExportCommand".
                transactionGroup = new TransactionGroup(document, typeof(T).Name);
                transactionGroup.Start();
            }
            // The snapshot is taken before onExecute so that ShowErrors reports only the entries
            // this command added.
            Log.State state = Log.getState();
            Result result = onExecute(commandData, out message, elements, ref transactionGroup);
            if (transactionGroup != null)
            {
                // Assimilate merges the group's transactions into one undo step; any other result,
                // Cancelled or Failed, rolls them all back.
                if (result == Result.Succeeded)
                    transactionGroup.Assimilate();
                else
                    transactionGroup.RollBack();
            }
            // This also runs after a failed or cancelled result, so the user sees why.
            Log.ShowErrors(state, Log.Type.Error | Log.Type.Warning);
            return result;
        }

        /// <summary>
        /// Adds the button that runs command T, to the pull-down when one is given, else to the
        /// panel.
        /// </summary>
        public static PushButton AddButton(RibbonPanel panel, PulldownButton pulldown, string name, string text, string tooltip)
        {
            // The button runs class T, loaded from the file of the assembly that contains T.
            PushButtonData data = new PushButtonData(name, text, typeof(T).Assembly.Location, typeof(T).FullName);
            data.ToolTip = tooltip;
            if (pulldown != null)
                return pulldown.AddPushButton(data);
            return panel.AddItem(data) as PushButton;
        }
    }
}
