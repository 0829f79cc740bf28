/*
 * Reads parameter definitions from a text file and applies them to a Revit family document, then
 * saves the family, optionally loading it back into a project. The file also holds a native icon
 * loader and the enums shared by Util. A FamilyEditor either wraps a family document it is given
 * or opens one from a project symbol with EditFamily. addFamilyParameters parses the file into
 * ParameterDefinition objects and hands them to addFamilyParametersModelRFA, which reconciles them
 * with the family's existing parameters inside one transaction. save or saveAs can follow, and
 * close releases a family document that the editor opened itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;

using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

using Autodesk.Revit;


using Form = System.Windows.Forms.Form;

using System.Windows.Input;

using Autodesk.Revit.Exceptions;




namespace PlateDraw_Pxml
{
    public partial class Util
    {
        /// <summary>
        /// Wraps one family document in familyDoc. The parameter and save methods do nothing, or
        /// return false, once familyDoc is null, and close() sets it to null for an editor built
        /// from a project.
        /// </summary>
        public class FamilyEditor
        {
            /// <summary>
            /// The project the family came from. It is null when the editor was built from a family
            /// document alone; close() then leaves familyDoc open and save() never reloads.
            /// </summary>
            Document document;
            Document familyDoc;
            FamilySymbol symbol;

            /// <summary>
            /// Each non-empty line becomes one definition, and the whole list is applied at the
            /// end. Fields are split by splitString on the characters |, comma and quote. Field 0
            /// gives the instance flag, 1 the name, 2 the group, 3 the type, 4 goes to the fifth
            /// constructor argument, and an optional sixth field is the default value.
            /// </summary>
            public void addFamilyParameters(string parmFile)
            {
                List<ParameterDefinition> parameters = new List<ParameterDefinition>();
                TextReader tr = null;
                try
                {
                    tr = new StreamReader(parmFile);
                    while (true)
                    {
                        string line = tr.ReadLine();
                        if (line == null)
                        {
                            break;
                        }
                        line = line.Trim();
                        // Everything from the first semicolon on is dropped, so a line such as ";
                        // header" becomes empty and the next check skips it.
                        int nPos = line.IndexOf(";");
                        if (nPos != -1)
                        {
                            line = line.Substring(0, nPos);
                        }
                        if (line.Length == 0)
                        {
                            continue;
                        }
                        // The fixed array holds at most eight fields per line; nbrItems is the
                        // count that splitString reports.
                        string[] items = new string[8];
                        int nbrItems = extensionCommon.splitString(line, "|,'", items, true, true);
                        // A short line only raises a message here; the code below still builds a
                        // definition from whatever items holds.
                        if (nbrItems < 5)
                        {
                            showMessage("Not enough parameters '" + line + "'");
                        }
                        // Group names are compared with equalI. "dimension", "dimensions" and
                        // "geometry" all give PG_GEOMETRY. "other" gives INVALID without a
                        // message.
                        BuiltInParameterGroup parameterGroup = BuiltInParameterGroup.INVALID;
                        if (extensionCommon.equalI(items[2], "data")) { parameterGroup = BuiltInParameterGroup.PG_DATA; }
                        if (extensionCommon.equalI(items[2], "dimension")) { parameterGroup = BuiltInParameterGroup.PG_GEOMETRY; }
                        if (extensionCommon.equalI(items[2], "dimensions")) { parameterGroup = BuiltInParameterGroup.PG_GEOMETRY; }
                        if (extensionCommon.equalI(items[2], "geometry")) { parameterGroup = BuiltInParameterGroup.PG_GEOMETRY; }
                        if (extensionCommon.equalI(items[2], "text")) { parameterGroup = BuiltInParameterGroup.PG_TEXT; }
                        if (extensionCommon.equalI(items[2], "general")) { parameterGroup = BuiltInParameterGroup.PG_GENERAL; }
                        // The else binds only to the "other" test, so the message appears exactly
                        // when the name is not "other" and no earlier test matched. Example:
                        // "data" gives PG_DATA with no message, while "misc" stays INVALID and
                        // shows the message.
                        if (extensionCommon.equalI(items[2], "other")) { parameterGroup = BuiltInParameterGroup.INVALID; }
                        else if (parameterGroup == BuiltInParameterGroup.INVALID) { showMessage("BuiltInParameterGroup '" + items[2] + "' not found!"); }

                        // Text is the starting value, so an unrecognised type name ends up as a
                        // text parameter after the message. "bool" maps to YesNo.
                        ParameterType parameterType = ParameterType.Text;
                        if (extensionCommon.equalI(items[3], "length")) { parameterType = ParameterType.Length; }
                        if (extensionCommon.equalI(items[3], "area")) { parameterType = ParameterType.Area; }
                        if (extensionCommon.equalI(items[3], "number")) { parameterType = ParameterType.Number; }
                        if (extensionCommon.equalI(items[3], "angle")) { parameterType = ParameterType.Angle; }
                        if (extensionCommon.equalI(items[3], "volume")) { parameterType = ParameterType.Volume; }
                        if (extensionCommon.equalI(items[3], "weight")) { parameterType = ParameterType.Weight; }
                        if (extensionCommon.equalI(items[3], "bool")) { parameterType = ParameterType.YesNo; }
                        // As with the group, the message shows only when the name is not "text"
                        // and no earlier test changed the type away from Text.
                        if (extensionCommon.equalI(items[3], "text")) { parameterType = ParameterType.Text; }
                        else if (parameterType == ParameterType.Text) { showMessage("ParameterType '" + items[3] + "' not found!"); }

                        string defaultValue = "";
                        // Without a sixth field the default stays the empty string.
                        if (nbrItems >= 6)
                        {
                            defaultValue = items[5].Trim();
                        }
                        // The instance flag is true when field 0 starts with "I" as judged by
                        // startsWithI; any other leading text makes a type parameter.
                        parameters.Add(new ParameterDefinition(items[1], parameterGroup, parameterType, extensionCommon.startsWithI(items[0], "I"), items[4], defaultValue));
                    }
                }
                catch (Exception e)
                {
                    showException(e, "Exception", ExceptionType.Abort);
                }

                // The reader is closed after the catch, so it is closed both when the loop ends
                // normally and when an exception was handled. Whatever was gathered is then
                // applied once control reaches this point.
                if (tr != null)
                {
                    tr.Close();
                }

                addFamilyParametersModelRFA(parameters);
            }

            /// <summary>
            /// Wraps an already open family document. With document left null, close() does not
            /// close it, so the caller keeps ownership.
            /// </summary>
            public FamilyEditor(Document familyDocument)
            {
                familyDoc = familyDocument;
                document = null;
                symbol = null;
            }

            /// <summary>
            /// Opens the symbol's family for editing. This editor owns the resulting document, and
            /// close() closes it.
            /// </summary>
            public FamilyEditor(Document document, FamilySymbol symbol)
            {
                this.document = document;
                familyDoc = document.EditFamily(symbol.Family);
                this.symbol = symbol;
            }

            /// <summary>
            /// Closes familyDoc only for an editor built from a project, then clears the field so
            /// later calls see null.
            /// </summary>
            public void close()
            {
                if (document != null)
                {
                    familyDoc.Close();
                    familyDoc = null;
                }
            }

            /// <summary>
            /// deleteParameters begins as the set of removal candidates: ITC_ parameters, the
            /// parameters they point at, and existing parameters named by a definition. Each
            /// definition then keeps, replaces or adds a parameter and takes it out of that set.
            /// Leftover candidates are removed, and formulas are set last. Any exception rolls the
            /// whole transaction back.
            /// </summary>
            public void addFamilyParametersModelRFA(List<ParameterDefinition> parameters)
            {
                using (ExceptionMessage exceMessage = new ExceptionMessage(2))
                {
                    if (familyDoc == null)
                    {
                        // Returns before a transaction is started, so the family is left
                        // unchanged.
                        return;
                    }

                    exceMessage.set("addFamilyParametersModelRFA() name '{0}'", familyDoc.Title);

                    Transaction transaction = new Transaction(familyDoc, "unnamed");
                    transaction.Start(true, true, true);

                    // A family without types gets one named after the family, so CurrentType
                    // exists for the value reads and Set calls below.
                    if (familyDoc.FamilyManager.Types.Size == 0)
                    {
                        familyDoc.FamilyManager.NewType(familyDoc.OwnerFamily.Name);
                    }

                    List<FamilyParameter> deleteParameters = new List<FamilyParameter>();
                    foreach (FamilyParameter familyParameter in familyDoc.FamilyManager.Parameters)
                    {
                        // A parameter whose BuiltInParameter is not INVALID is skipped and can
                        // never become a removal candidate.
                        if (familyParameter.Definition is InternalDefinition && (familyParameter.Definition as InternalDefinition).BuiltInParameter != BuiltInParameter.INVALID)
                        { 
                            continue;
                        }

                        // A name starting with ITC_ always queues the parameter itself. If its
                        // current value, unquoted and trimmed, starts with #, the parameter named
                        // by the rest is queued as well. Example: ITC_X holding "#Depth" queues
                        // ITC_X and, if it exists, Depth.
                        if (extensionCommon.startsWithI(familyParameter.Definition.Name, "ITC_"))
                        {
                            String parmValue = familyDoc.FamilyManager.CurrentType.AsString(familyParameter);
                            if (parmValue != null)
                            {
                                parmValue = extensionCommon.unquoteAndTrim(parmValue);
                                if (parmValue.StartsWith("#"))
                                {
                                    string deleteParmName = parmValue.Substring(1);

                                    exceMessage.set("get_Parameter: {0}", deleteParmName);
                                    FamilyParameter parm = familyDoc.FamilyManager.get_Parameter(deleteParmName);
                                    if (parm != null)
                                    {
                                        // The queue is kept free of duplicates by element Id,
                                        // since the same parameter can be reached through several
                                        // ITC_ values and through this loop.
                                        if (deleteParameters.Find(i => i.Id == parm.Id) == null)
                                        {
                                            deleteParameters.Add(parm);
                                        }
                                    }
                                    exceMessage.remove();
                                }
                            }
                            if (deleteParameters.Find(i => i.Id == familyParameter.Id) == null)
                            {
                                deleteParameters.Add(familyParameter);
                            }
                        }
                    }

                    // A second pass adds any non-built-in parameter whose name matches a
                    // definition in the file, unless a parameter of that name is already queued, so
                    // the definition reuses it instead of adding it again. The definition lookup is
                    // case-insensitive.
                    foreach (FamilyParameter familyParameter in familyDoc.FamilyManager.Parameters)
                    {
                        if (familyParameter.Definition is InternalDefinition && (familyParameter.Definition as InternalDefinition).BuiltInParameter != BuiltInParameter.INVALID)
                        { 
                            continue;
                        }

                        ParameterDefinition curDefinition = parameters.Find(i => extensionCommon.equalI(i.name, familyParameter.Definition.Name));
                        if (curDefinition != null)
                        {
                            if (deleteParameters.Find(i => extensionCommon.equalI(i.Definition.Name, curDefinition.name)) == null)
                            {
                                if (deleteParameters.Find(i => i.Id == familyParameter.Id) == null)
                                {
                                    deleteParameters.Add(familyParameter);
                                }
                            }
                        }
                    }

                    try
                    {
                        foreach (ParameterDefinition parameter in parameters)
                        {
                            // An existing parameter is reused only if it is among the delete
                            // candidates, which hold every non-built-in parameter named in the
                            // file.
                            FamilyParameter curParameter = deleteParameters.Find(i => extensionCommon.equalI(i.Definition.Name, parameter.name));
                            // Any mismatch in instance flag, group or formula forces the parameter
                            // to be recreated. Storage type is compared only when all three agree.
                            if (curParameter != null)
                            {
                                bool deleteAndAdd = false;

                                if (curParameter.IsInstance != parameter.instance)
                                {
                                    deleteAndAdd = true;
                                }
                                if (curParameter.Definition.ParameterGroup != parameter.parameterGroup)
                                {
                                    deleteAndAdd = true;
                                }
                                // A formula present on only one side counts as a mismatch. Two
                                // formulas are compared with equalI.
                                if ((curParameter.Formula == null) && (parameter.formula != null))
                                {
                                    deleteAndAdd = true;
                                }
                                else if ((curParameter.Formula != null) && (parameter.formula == null))
                                {
                                    deleteAndAdd = true;
                                }
                                else if ((curParameter.Formula != null) && (parameter.formula != null) && !extensionCommon.equalI(curParameter.Formula, parameter.formula))
                                {
                                    deleteAndAdd = true;
                                }

                                if (!deleteAndAdd)
                                {
                                    // Double storage fits any numeric type, Integer only YesNo,
                                    // and String only Text. Any other pair shows a message and
                                    // forces recreation. Example: an existing text parameter that
                                    // is now defined as length is removed and re-added as Length.
                                    bool storageTypeFits = false;
                                    if (curParameter.StorageType == StorageType.Double)
                                    {
                                        switch (parameter.parameterType)
                                        {
                                            case ParameterType.Length:
                                            case ParameterType.Area:
                                            case ParameterType.Number:
                                            case ParameterType.Angle:
                                            case ParameterType.Volume:
                                            case ParameterType.Weight:
                                                storageTypeFits = true;
                                                break;
                                            default:
                                                showMessage("Onbekend parameter type (double): " + parameter.parameterType.ToString());
                                                break;
                                        }
                                    }
                                    if (curParameter.StorageType == StorageType.Integer)
                                    {
                                        switch (parameter.parameterType)
                                        {
                                            case ParameterType.YesNo:
                                                storageTypeFits = true;
                                                break;
                                            default:
                                                showMessage("Onbekend parameter type (integer): " + parameter.parameterType.ToString());
                                                break;
                                        }
                                    }
                                    if (curParameter.StorageType == StorageType.String)
                                    {
                                        switch (parameter.parameterType)
                                        {
                                            case ParameterType.Text:
                                                storageTypeFits = true;
                                                break;
                                            default:
                                                showMessage("Onbekend parameter type (string): " + parameter.parameterType.ToString());
                                                break;
                                        }
                                    }
                                    if (!storageTypeFits)
                                    {
                                        deleteAndAdd = true;
                                    }
                                }

                                // The matched parameter leaves the queue whether it is kept or
                                // recreated, so the final removal loop cannot delete it. Only
                                // candidates that no definition claimed remain.
                                if (deleteParameters.Find(i => i.Id == curParameter.Id) != null)
                                {
                                    deleteParameters.Remove(curParameter);
                                }

                                // The old parameter is removed before AddParameter runs, so the
                                // new one can take the same name.
                                if (deleteAndAdd)
                                {
                                    familyDoc.FamilyManager.RemoveParameter(curParameter);
                                    curParameter = null;
                                }
                            }

                            if (curParameter == null)
                            {
                                exceMessage.set("AddParameter({0})", parameter.name);
                                curParameter = familyDoc.FamilyManager.AddParameter(parameter.name, parameter.parameterGroup, parameter.parameterType, parameter.instance);
                                exceMessage.remove();
                            }
                            // Stores the resulting FamilyParameter on the definition, so the list
                            // the caller passed in refers to the live parameters.
                            parameter.curFamilyParameter = curParameter;

                            String defaultValue = extensionCommon.unquoteAndTrim(parameter.defaultValue);
                            // Default values are written to the current type only for definitions
                            // with an empty formula.
                            if (parameter.formula.Length == 0)
                            {
                                switch (parameter.parameterType)
                                {
                                    case ParameterType.Text:
                                        exceMessage.set("SetParameter({0})", parameter.name);
                                        familyDoc.FamilyManager.Set(curParameter, defaultValue);
                                        exceMessage.remove();
                                        break;
                                    case ParameterType.YesNo:
                                        int iv = 0;
                                        // The parsed number is used unless the text contains
                                        // "true" as judged by containsI, which forces 1. Example:
                                        // "1" gives 1, and "True" gives 1.
                                        iv = extensionCommon.ToInt32(defaultValue, 0);
                                        if (extensionCommon.containsI(defaultValue, "true"))
                                        { 
                                            iv = 1;
                                        }
                                        exceMessage.set("SetParameter({0})", parameter.name);
                                        familyDoc.FamilyManager.Set(curParameter, iv);
                                        exceMessage.remove();
                                        break;
                                    case ParameterType.Length:
                                        exceMessage.set("SetParameter({0})", parameter.name);
                                        // Length defaults are divided by 304.8 before storing, so
                                        // 609.6 in the file is stored as 2.0. The other numeric
                                        // types are stored exactly as parsed.
                                        familyDoc.FamilyManager.Set(curParameter, extensionCommon.ToDouble(defaultValue) / 304.8);
                                        exceMessage.remove();
                                        break;
                                    case ParameterType.Area:
                                    case ParameterType.Angle:
                                    case ParameterType.Volume:
                                    case ParameterType.Weight:
                                    case ParameterType.Number:
                                        exceMessage.set("SetParameter({0})", parameter.name);
                                        familyDoc.FamilyManager.Set(curParameter, extensionCommon.ToDouble(defaultValue));
                                        exceMessage.remove();
                                        break;
                                }
                            }
                        }

                        // Removal runs only after every definition has claimed its parameter. The
                        // index runs backwards over the remaining candidates.
                        for (int i = deleteParameters.Count - 1; i >= 0; --i)
                        {
                            exceMessage.set("RemoveParameter({0})", deleteParameters[i].Definition.Name);
                            familyDoc.FamilyManager.RemoveParameter(deleteParameters[i]);
                            exceMessage.remove();
                        }

                        // Formulas are set after every parameter has been added and the leftovers
                        // removed. A formula can therefore name any parameter from the file,
                        // wherever its line appears.
                        foreach (ParameterDefinition parameter in parameters)
                        {
                            if (parameter.formula.Length > 0)
                            {
                                FamilyParameter familyParameter = familyDoc.FamilyManager.get_Parameter(parameter.name);
                                exceMessage.set("SetFormula({0}, {1})", parameter.name, parameter.formula);
                                familyDoc.FamilyManager.SetFormula(familyParameter, parameter.formula);
                                exceMessage.remove();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Undoes every addition, removal and value set in this call before the
                        // exception is reported.
                        transaction.RollBack();
                        showException(e, "Exception", ExceptionType.Abort);
                        return;
                    }

                    transaction.Commit();
                }
            }

            /// <summary>
            /// Writes familyDoc to path, overwriting any existing file. It loads the family into
            /// the project only when updateModel is set and the editor has a project. Any exception
            /// is swallowed and gives false; true means the save, and the load if one was
            /// attempted, completed.
            /// </summary>
            public bool saveAs(string path, bool updateModel, bool resetExistingModelParameters)
            {
                if (familyDoc == null)
                {
                    return false;
                }

                try
                {
                    SaveAsOptions saveAsOptions = new SaveAsOptions();
                    saveAsOptions.OverwriteExistingFile = true;

                    familyDoc.SaveAs(path, saveAsOptions);

                    if (updateModel)
                    {
                        if (document != null)
                        {
                            familyDoc.LoadFamily(document, new FamilyOptions(resetExistingModelParameters));
                        }
                    }
                    return true;
                }
                catch (Exception)
                {
                }
                return false;
            }

            /// <summary>
            /// Saves in place. Reloading is turned off when there is no project or when the project
            /// is itself a family document. Returns false when familyDoc is null or when any
            /// exception occurs.
            /// </summary>
            public bool save(bool updateModel, bool resetExistingModelParameters)
            {
                if (familyDoc == null)
                {
                    return false;
                }

                try
                {
                    familyDoc.Save();
                    if (document == null)
                    { 
                        updateModel = false;
                    }
                    else if (document.IsFamilyDocument)
                    { 
                        updateModel = false;
                    }

                    if (updateModel)
                    {
                        if (document != null)
                        {
                            familyDoc.LoadFamily(document, new FamilyOptions(resetExistingModelParameters));
                        }
                    }
                    return true;
                }
                catch (Exception)
                {
                }
                return false;
            }
        }

        /// <summary>
        /// Loads icons through the user32 LoadImage call and returns managed Icon copies that no
        /// longer depend on the native handle.
        /// </summary>
        public static class IconLoader
        {
            private const int IMAGE_ICON = 1;

            private const int LR_LOADFROMFILE = 0x0010;
            private const int LR_SHARED = 0x00008000;

            /// <summary>
            /// Each value is passed to LoadImage as an integer resource id in loadSystemIcon.
            /// </summary>
            public enum SystemIcons : int
            {
                WinLogo = 100,
                Warning = 101,
                Shield = 106,
                Question = 102,
                Error = 103,
                Information = 104,
            };

            [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            static extern IntPtr GetModuleHandle(string name);

            [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            static extern IntPtr LoadImage(IntPtr hinst, string lpszName, int uType, int cxDesired, int cyDesired, int fuLoad);

            [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            static extern IntPtr LoadImage(IntPtr hinst, IntPtr resId, int uType, int cxDesired, int cyDesired, int fuLoad);

            [DllImport("user32.dll", SetLastError = true)]
            static extern bool DestroyIcon(IntPtr hIcon);


            /// <summary>
            /// Loads an icon file at the requested size. A failed load yields the stock error icon
            /// instead of null.
            /// </summary>
            public static Icon loadFromPath(string path, Size size)
            {
                IntPtr hIcon = LoadImage(IntPtr.Zero, path, IMAGE_ICON, size.Width, size.Height, LR_LOADFROMFILE);

                Icon icon;

                if (hIcon == IntPtr.Zero)
                    icon = System.Drawing.SystemIcons.Error;
                else
                {
                    // Icon.FromHandle does not own the handle, so the icon is cloned first and the
                    // native handle destroyed afterwards. The returned Icon stays valid after
                    // that.
                    icon = (Icon)Icon.FromHandle(hIcon).Clone();
                    DestroyIcon(hIcon);
                }

                return icon;
            }

            public static Icon loadSystemIcon(SystemIcons sysicon, Size size)
            {
                // The enum value is cast to a resource id and loaded from the module that
                // GetModuleHandle returns for user32, with no load flags.
                IntPtr hIcon = LoadImage(GetModuleHandle("user32"), (IntPtr)(int)sysicon, IMAGE_ICON, size.Width, size.Height, 0);

                Icon icon;

                if (hIcon == IntPtr.Zero)
                    icon = System.Drawing.SystemIcons.Error;
                else
                {
                    icon = (Icon)Icon.FromHandle(hIcon).Clone();
                    DestroyIcon(hIcon);
                }

                return icon;
            }
        }

        public enum RFAType
        {
            FixedMaterialTemplate = 1,
            ScaleMaterialTemplate = 2,
            GirderTemplate = 3,
            Girder = 4,
            Material = 5,
            VariableSet = 6,
            Stempel = 7,
            MacBase = 8,
            Merkbol = 9,
            Sectdir = 10,
            OtherMaterialTemplate = 11,
            InsertScalableStub = 12,
            Block_Common = 13,
            Block_Floor = 14,
            Block_Wall = 15,
            Block_Auto = 16,
        }

        /// <summary>
        /// The low digit of the InsertScalableStub values follows the HostType numbering, for
        /// example InsertScalableStub_Roof 0x14 and HostType.Roof 4.
        /// </summary>
        public enum MatType
        {
            Unknown = 0x00,
            Material_Fixed = 0x01,
            Material_Rescale = 0x02,
            Girder = 0x03,
            Macbase = 0x04,
            Merkbol = 0x05,
            Sectdir = 0x06,
            Material_Other = 0x07,
            Block_Common = 0x08,
            Block_Floor = 0x09,
            Block_Wall = 0x0A,
            Block_Auto = 0x0B,
            InsertScalableStub_None = 0x10,
            InsertScalableStub_Wall = 0x11,
            InsertScalableStub_Floor = 0x12,
            InsertScalableStub_Ceiling = 0x13,
            InsertScalableStub_Roof = 0x14,
            InsertScalableStub_Face = 0x15,
        }

        public enum PlanePointType
        {
            BelowPlane = 1,
            AbovePlane = 2,
            OnPlane = 3,
            IntersectInsideOut = 4,
            IntersectOutInside = 5,
            Touch = 6,
        };

        // ok, cancel, abort, retry, ignore, yes, no
        public enum SelectedButton
        {
            OK = 1,
            Cancel = 2,
            Abort = 3,
            Retry = 4,
            Ignore = 5,
            Yes = 6,
            No = 7,
        }

        /// <summary>
        /// ButtonType values 0x00 to 0x05 and IconType values 0x10 to 0x40 occupy different bits,
        /// so one of each can be OR-ed into an int without overlap.
        /// </summary>
        public enum ButtonType
        {
            OK = 0x00,
            OKCancel = 0x01,
            AbortRetryIgnore = 0x02,
            YesNoCancel = 0x03,
            YesNo = 0x04,
            RetryCancel = 0x05,
        }

        /// <summary>
        /// Passed to showException; the parameter code in this class uses Abort in both of its
        /// handlers.
        /// </summary>
        public enum ExceptionType
        {
            Abort = 1,
            Continue = 2,
        }

        public enum HostType
        {
            None = 0,
            Wall = 1,
            Floor = 2,
            Ceiling = 3,
            Roof = 4,
            Face = 5,
            Other = 6,
        }

        public enum IconType
        {
            None = 0x00,
            Error = 0x10,
            Question = 0x20,
            Warning = 0x30,
            Information = 0x40,
        }

        public enum SelectHostObjectsByLineMode
        {
            All = 0,
            Merkbol = 1,
            SectDir = 2,
            HostedInstanceFromList = 3,
        }
    }
}
