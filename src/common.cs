/*
 * Wraps a native prefab library through P/Invoke and adds the managed helpers a Revit add-in needs
 * around it. Several kinds of state are kept here. Ini and Revit directories are set once and
 * joined to relative paths. Property lookups for mesh, mesh definition, material, girder and
 * variable sets are cached per "pg.NAME" key, and failures are cached too. A question/answer store
 * lets answers be loaded by id and then consumed through setQuestionId followed by getAnswer.
 * initCommand resets the per-command state and sends the model's variable sets to the native side
 * in a fixed cleanup, setup, addVars order. Other helpers classify layer names by prefix, size
 * family instances in millimetres and ask the user for numbers through a modal dialog.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Autodesk.Revit.Attributes;
using System.IO;


namespace PlateDraw_Pxml
{

  public class Common
  {

    #region extern

    /// <summary>
    /// All 32 bits set. addFamiyInstance uses it as the default group id.
    /// </summary>
    const uint INVALID_ID = 0xFFFFFFFF;

    /// <summary>
    /// isProjectModel calls this with null buffers and zero lengths and only uses the bool result.
    /// Callers that want the strings must pass builders whose capacity is at least the matching
    /// length argument.
    /// </summary>
    [DllImport("ICPrefab2017_cpp.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public static extern bool ARX_GetPoPrj(/* OUT */ System.Text.StringBuilder po,       // CString target len = 32
                                           /* IN  */ int po_len,
                                           /* OUT */ System.Text.StringBuilder prj,      // CString target len = 256
                                           /* IN  */ int prj_len,
                                           /* IN  */ bool showWarnings);

    [DllImport("ICPrefab2017_cpp.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public static extern void ARX_GetDrawingPath(/* IN  */ string po,         // null terminated const char *, can be ""
                                                 /* IN  */ string prj,        // null terminated const char *, can be ""
                                                 /* IN  */ string drawing,    // null terminated const char *, can be ""
                                                 /* OUT */ System.Text.StringBuilder path, // CString target len = 256
                                                 /* IN  */ int path_len);

    [DllImport("ICPrefab2017_cpp.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    public static extern void ARX_DrawWapGebiedLine();

    [DllImport("ICPrefab2017_cpp.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    public static extern void ARX_EditWapGebiedLine();

    [DllImport("ICPrefab2017_cpp.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    public static extern void ARX_NewNetten();

    /// <summary>
    /// With CharSet.Ansi each char argument is marshalled as a single byte.
    /// </summary>
    [DllImport("ICPrefab2017_cpp.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    public static extern int ARX_RunMacro(
      char from, char to,  // the characters are zero for not used or a letter (is correct as from 'A' to 'Z')
      int mode
    );

    [DllImport("ICPrefab2017_cpp.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    public static extern int ARX_ZAP_MACEDIT_ENT(Int64 adsname0, Int64 adsname1
      //   * IN   the first four bytes are the lower 32 bit of the long (first part of ads_name), 
      //     the second four byte part of it (second part of ads_name)
    );

    /// <summary>
    /// Pack = 1 removes padding, so the nested S8 lies inline exactly as its fixed 8-character
    /// field. With the default Ansi charset of the layout, that field is 8 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private struct BT_Tst
    {

      [StructLayout(LayoutKind.Sequential, Pack = 1)]
      public struct S8
      {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
        public string value;
        /// <summary>
        /// With the two implicit conversions, an S8 can be assigned from and to a plain string with
        /// no explicit call.
        /// </summary>
        public static implicit operator string(S8 source)
        {
          return source.value;
        }
        public static implicit operator S8(string source)
        {
          return new S8 { value = source };
        }
        /// <summary>
        /// Hands the current value and the requested length to ToFixedCharArray.toFixedCharArray
        /// and returns its result.
        /// </summary>
        public char[] toFixedCharArray(int len)
        {
          return ToFixedCharArray.toFixedCharArray(value,len);
        }
      }
      public S8 tst;
    }

    /// <summary>
    /// These values are cast to int and passed to initCommand_setup. The native declaration
    /// defaults to -1 when no mode is given.
    /// </summary>
    public enum MacroMode { None = 0, Init = 1, Rerun = 2};
    /// <summary>
    /// No CharSet is given, so strings marshal as Ansi. Desc is a caller-sized output buffer, and
    /// getEnviromentClass supplies 32 characters.
    /// </summary>
    [DllImport("ICPrefab2017_cpp.dll")]
    static extern void __GetEnviromentClass(string Pg, byte[] Code, /* OUT BT_TST64 */ System.Text.StringBuilder Desc);

    /// <summary>
    /// The native side writes into resBuf. getEnviromentBin always hands it a 5-byte array.
    /// </summary>
    [DllImport("ICPrefab2017_cpp.dll")]
    static extern int __Maak_MK_Bin(string MK, byte[] resBuf, string Pg);

    /// <summary>
    /// The LPStr StringBuilder is marshalled as an in/out ANSI buffer. maxLen must not exceed the
    /// builder's capacity, or the native side could write past it.
    /// </summary>
    [DllImport("ICPrefab2017_cpp.dll")]
    static extern void __replaceTokens(
                                                     [MarshalAs(UnmanagedType.LPStr)]  System.Text.StringBuilder buffer,
                                                     int maxLen,
                                                     ZP_Project.Data project,
                                                     ZP_Drawing.Data drawing,
                                                     ZP_ElUnique.Data unique,
                                                     char layer,
                                                     ZP_El.Data elA,
                                                     ZP_El.Data elB,
                                                     bool quoteString
                                                    );

    [DllImport("ICPrefab2017_cpp.dll")]
    static extern void __setIniDir(string path);

    /// <summary>
    /// Both getIniString overloads grow the builder's capacity to maxLen before calling, because
    /// the native side writes up to maxLen characters into it. _getIniString uppercases head and
    /// key before they reach this call.
    /// </summary>
    [DllImport("ICPrefab2017_cpp.dll")]
    static extern int __getIniString(
                                                   string iniFile,      // the ini file path
                                                   string head,         // cannot be 0
                                                   string key,          // cannot be 0             
                                                   [MarshalAs(UnmanagedType.LPStr)] 
                                                   System.Text.StringBuilder buffer,       // cannot be 0
                                                   int maxLen,
                                                   string defaultString
                                                  );

    /// <summary>
    /// The I1 return marshalling reads the native result as a one-byte bool. The default four-byte
    /// BOOL would also pick up undefined upper bytes. The same attribute is used on each __read*
    /// import below.
    /// </summary>
    [DllImport("ICPrefab2017_cpp.dll")]
    [return: MarshalAs(UnmanagedType.I1)]
    static extern bool __readMatProp(
                                            string pg,
                                            string matdef,
                                            ref ZP_Mat.Data matProp
                                            );

    [DllImport("ICPrefab2017_cpp.dll")]
    [return: MarshalAs(UnmanagedType.I1)]
    static extern bool __readGirderProp(
                                            string pg,
                                            string girder,
                                            ref ZP_Girder.Data girderProp
                                            );

    [DllImport("ICPrefab2017_cpp.dll")]
    [return: MarshalAs(UnmanagedType.I1)]
    static extern bool __readMeshProp(
                                            string pg,
                                            string mesh,
                                            ref ZP_Mesh.Data meshProp
                                            );

    [DllImport("ICPrefab2017_cpp.dll")]
    [return: MarshalAs(UnmanagedType.I1)]
    static extern bool __readMeshDef(
                                            string pg,
                                            string mesh,
                                            ref ZP_NetDef def
                                            );

    [DllImport("ICPrefab2017_cpp.dll")]
    [return: MarshalAs(UnmanagedType.I1)]
    static extern bool __readVars(
                                            string pg,
                                            string setname,
                                            ref BT_Vars varData
                                            );

    [DllImport("ICPrefab2017_cpp.dll")]
    [return: MarshalAs(UnmanagedType.I1)]
    static extern bool __checkLicense(int optielevel, int optie);

    [DllImport("ICPrefab2017_cpp.dll")]
    static extern void initMacro();

    /// <summary>
    /// The -1 default applies only when the argument is left out. initCommand always passes the
    /// mode explicitly.
    /// </summary>
    [DllImport("ICPrefab2017_cpp.dll")]
    static extern void initCommand_setup(string pathName, int macroMode = -1); //  const char* pathName

    /// <summary>
    /// The struct is passed by value, one call per variable set. initCommand builds it from each
    /// ZP_Vars with VarUtils.BT_Vars_IO_From_Var.
    /// </summary>
    [DllImport("ICPrefab2017_cpp.dll")]
    static extern void initCommand_addVars(BT_Vars_IO var); // MACRO_VARS_IO* var

    [DllImport("ICPrefab2017_cpp.dll")]
    static extern void initCommand_cleanup();

    /// <summary>
    /// Passed by ref as a SafeArray of bytes so the native side can replace the one-byte
    /// placeholder with a full array. readAllVars splits that array into fixed 909-byte records.
    /// </summary>
    [DllImport("ICPrefab2017_cpp.dll")]
    static extern void __readAllVars(
      [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
      ref Byte[] data, string pg);

    [DllImport("ICPrefab2017_cpp.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public static extern int ARX_ZAP_SPARCONTROL();

    [DllImport("ICPrefab2017_cpp.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public static extern int ARX_VERWERKWAPENINGSGEBIED
                              ();

    [DllImport("ICPrefab2017_cpp.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public static extern int ARX_NEWNETTEN
                             ();


    [DllImport("ICPrefab2017_cpp.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public static extern int ARX_NEWNETTEN2D
                             ();

    [DllImport("ICPrefab2017_cpp.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public static extern int ARX_ZAP_FILTER
                              ();

    #endregion extern

    #region external support




    public static void updateModel()
    {
    }

    /// <summary>
    /// Collects selection lines while no manual transparent overlay is active. null means nothing
    /// was queued since the last initCommand, which clears the list and sets it back to null.
    /// </summary>
    public static List<TransparentOverlay.ExtraLine> selectExtraLineOverride = null;
    /// <summary>
    /// Each array contributes its first three elements as x, y and z. With a manual overlay active,
    /// the line goes to the overlay straight away. Otherwise it is queued in
    /// selectExtraLineOverride, which is created on the first queued line.
    /// </summary>
    public static void addSelectionLine(double[] p1,         // the point arrays needs to contains x,y,z (at least 3 elements)
                                        double[] p2,
                                        System.UInt64 color
                                       )
    {
      XYZ[] line = new XYZ[2];
      line[0] = new XYZ(p1[0], p1[1], p1[2]);
      line[1] = new XYZ(p2[0], p2[1], p2[2]);
      if (TransparentOverlay.isManualTransparentOverlay())
      {
        TransparentOverlay.addManualExtraLines(
          new List<TransparentOverlay.ExtraLine> { new TransparentOverlay.ExtraLine(line, System.Drawing.Pens.Brown) }
        );
      }
      else
      {
        if(selectExtraLineOverride == null)
        {
          selectExtraLineOverride = new List<TransparentOverlay.ExtraLine>();
        }
        selectExtraLineOverride.Add(new TransparentOverlay.ExtraLine(line, System.Drawing.Pens.Brown));
      }
    }

    /// <summary>
    /// Shows AskValue_Form modally in signed-integer mode with value as the starting entry. Any
    /// dialog result other than OK, not only Cancel, returns false and leaves value as it was.
    /// </summary>
    public static bool getInteger(string prompt,          // prompt for the dialog
            ref Int32 value       // reference to a variable containing the default value, on return it contains the user answer
                                  // hold value on cancel
           )
    {
      AskValue_Form p = new AskValue_Form(AskValue_Form.Mode.IntegerSigned);
      p.prompt = prompt;
      p.intValue = value;
      if (p.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        value = p.intValue;
        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Works the same way as getInteger, using the dialog's signed-double mode and doubleValue.
    /// </summary>
    public static bool getDouble(string prompt,          // prompt for the dialog
         ref double value       // reference to a variable containing the default value, on return it contains the user answer
                                // hold value on cancel
         )
    {
      AskValue_Form p = new AskValue_Form(AskValue_Form.Mode.DoubleSigned);
      p.prompt = prompt;
      p.doubleValue = value;
      if (p.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        value = p.doubleValue;
        return true;
      }
      else 
      {
        return false;
      }
    }

    #endregion external support

    #region directories

    /// <summary>
    /// Both stay empty until set. Until then, getRevitPath and getIniPath return extraPath
    /// unchanged.
    /// </summary>
    static string revitPath = "";
    static string iniPath   = "";

    /// <summary>
    /// Ensures a trailing backslash so getRevitPath can join by plain concatenation. For example,
    /// "dir" followed by "a.ini" gives "dir\a.ini".
    /// </summary>
    public static void setRevitDir(string path)
    {
      revitPath = path;
      if(!revitPath.EndsWith("\\"))
      {
        revitPath += "\\";
      }
    }
    public static string getRevitDir() { return revitPath; }
    public static string getRevitPath(string extraPath) { return revitPath + extraPath; }

    /// <summary>
    /// The same normalised path is stored here and handed to the native side, so managed and native
    /// ini lookups resolve against one directory.
    /// </summary>
    public static void setIniDir(string path)
    {
      if(!path.EndsWith("\\"))
      {
        path += "\\";
      }
      iniPath = path;
      Common.__setIniDir(path);
    }
    public static string getIniDir(){return iniPath;}
    public static string getIniPath(string extraPath) {return iniPath + extraPath;}

    /// <summary>
    /// One buffer is shared by every call of the string-returning overload. Its content is copied
    /// into a new string before that overload returns, so a later call does not change an earlier
    /// result.
    /// </summary>
    static StringBuilder getIniString_tmp = new StringBuilder(256);
    /// <summary>
    /// Writes directly into the caller's builder. The capacity is raised to maxLen when smaller,
    /// and the builder is cleared so no earlier text is left ahead of the native output. The int
    /// comes from the native reader unchanged.
    /// </summary>
    public static int getIniString(
                                  string iniFile,         // the ini file path
                                  string head,            // cannot be 0
                                  string key,             // cannot be 0             
                                  ref StringBuilder buffer,          // cannot be 0
                                  int maxLen,
                                  string defaultString
                                 )
    {
       if(buffer.Capacity < maxLen){buffer.Capacity = maxLen;}
       buffer.Clear();
       return _getIniString(iniFile,head,key, buffer, maxLen, defaultString);
    }

    /// <summary>
    /// Routes the read through the shared getIniString_tmp buffer and hands the caller a plain
    /// string. The buffer is grown and cleared in the same way as in the other overload.
    /// </summary>
    public static int getIniString(
                                  string iniFile,         // the ini file path
                                  string head,            // cannot be 0
                                  string key,             // cannot be 0             
                                  out string buffer,          // cannot be 0
                                  int maxLen,
                                  string defaultString
                                 )
    {
      if(getIniString_tmp.Capacity < maxLen){getIniString_tmp.Capacity = maxLen;}
      getIniString_tmp.Clear();
      int len = _getIniString(iniFile,head,key,getIniString_tmp,  maxLen, defaultString);
      buffer = getIniString_tmp.ToString();
      return len;
    }



    /// <summary>
    /// The native description is read into a 32-character builder and returned as a string.
    /// </summary>
    public static string getEnviromentClass(string pg, byte[] code)
    {
      StringBuilder sb = new StringBuilder(32);
      __GetEnviromentClass(pg, code, sb);
      return sb.ToString();
    }

    /// <summary>
    /// Returns a fixed 5-byte array that the native call fills from mk for the given pg.
    /// </summary>
    public static byte[] getEnviromentBin(string pg, string mk)
    {
      byte[] value = new byte[5];
      __Maak_MK_Bin(mk, value, pg);
      return value;
    }

    public static void getPoPrj(Document document, out string po, out string prj)
    {
      StringBuilder cpo = new StringBuilder(32);
      StringBuilder cprj = new StringBuilder(256);
      bool found;
      Filter.classType<FamilyInstance>(document).getFirst( (i) => { return i.Name.equalI("titleblock"); }, out found);
      po = "";
      prj = null;
      if (prj == null)
      {
        if (document.PathName.Length > 0) // opened file must be a Prj model
        {
          po = cpo.ToString();
          prj = cprj.ToString();
        }
      }
    }

    /// <summary>
    /// Drops the text after the last dot and uppercases the rest. "wall01.rvt" gives "WALL01", and
    /// "a.b.rvt" gives "A.B". A title without a dot is uppercased whole. Any result longer than 8
    /// characters gives null: "longmodelname.rvt" gives "LONGMODELNAME", which has 13 characters,
    /// so the method returns null.
    /// </summary>
    public static string get_ModelName(Document document)
    {
      string ret = document.Title;
      int i = ret.LastIndexOf('.');
      if (i != -1)
      {
        ret = ret.Substring(0, i).ToUpper();
      }
      else
      {
        ret = ret.ToUpper();
      }

      if (ret.Length > 8) { return null; } // extraCheck = length
      return ret;
    }

    /// <summary>
    /// Strips and uppercases the drawing name as get_ModelName does, but with no 8-character limit.
    /// A title without a dot is kept in its original case, because ToUpper runs only in the dot
    /// branch.
    /// </summary>
    public static ZP_Drawing get_ZP_Drawing(Document document)
    {
      string po;
      string prj;
      getPoPrj(document, out po, out prj);
      ZP_Drawing drawing = new ZP_Drawing();
      drawing.po = po;
      drawing.prj = prj;
      drawing.drawing = document.Title;
      int i = drawing.drawing.LastIndexOf('.');
      if (i != -1)
      {
        drawing.drawing = drawing.drawing.Substring(0, i).ToUpper();
      }
      return drawing;
    }

    /// <summary>
    /// Wraps a bare tag in dollar signs. "NAME" becomes "$NAME$", and "$NAME" gains only the
    /// closing "$". string.Replace then substitutes every occurrence in buffer, not just the first.
    /// </summary>
    public static void replaceToken(ref string buffer, int maxLen, string tag, string replace)
    {
      if (!tag.StartsWith("$")) { tag = "$" + tag + "$"; } 
      if (!tag.EndsWith("$")) { tag = tag + "$"; }
      buffer = buffer.Replace(tag, replace);
    }

    /// <summary>
    /// The cache key is pg unchanged plus the uppercased name, so ("P1","q8") and ("P1","Q8") share
    /// the key "P1.Q8". A failed native read stores the shared stub under the key, so the native
    /// reader is asked at most once per key. An entry whose mesh name is empty is returned as null,
    /// on the first read and on later cached hits alike.
    /// </summary>
    public static ZP_Mesh readMeshProp(string pg, string meshtype) // uppercase only !!!! CreateOrProperties
    {
      meshtype = meshtype.ToUpper();

      string key = pg + "." + meshtype;
      ZP_Mesh mesh;
      if (meshList.TryGetValue(key, out mesh)) 
      {
        if(mesh.mesh.Length == 0)
        {
          return null;
        }
        return mesh;
      }
      mesh = new  ZP_Mesh();
      if(__readMeshProp(pg, meshtype, ref mesh.data))
      {
        meshList[key] = mesh;
        if(meshList[key].mesh.Length == 0)
        {
          return null;
        }
        return mesh;
      }
      meshList[key] = stubMeshProp;
      return null;
    }

    /// <summary>
    /// Same caching scheme as readMeshProp. Here Lengte == 0 marks an entry that must be returned
    /// as null. Every failed key points to the one shared stubMeshDef instance.
    /// </summary>
    public static ZP_NetDef readMeshDef(string pg, string netdef)  // uppercase only !!!! CreateOrProperties
    {
      netdef = netdef.ToUpper();

      string key = pg + "." + netdef;
      ZP_NetDef def;
      if (meshDefList.TryGetValue(key, out def))
      {
        if(def.Lengte == 0)
        {
          return null;
        }
        return def;
      }
      def = new  ZP_NetDef();
      if(__readMeshDef(pg, netdef, ref def))
      {
        meshDefList[key] = def;
        if(meshDefList[key].Lengte == 0)
        {
          return null;
        }
        return def;
      }
      meshDefList[key] = stubMeshDef;
      return null;
    }

    /// <summary>
    /// Same caching scheme as readMeshProp. An empty blockName marks an entry that must be returned
    /// as null.
    /// </summary>
    public static ZP_Mat readMatProp(string pg, string matdef) // uppercase only !!!! Materialen
    {
      matdef = matdef.ToUpper();

      string key = pg + "." + matdef;
      ZP_Mat mat;
      if(matList.TryGetValue(key, out mat)) 
      {
        if(mat.blockName.Length == 0)
        {
          return null;
        }
        return mat;
      }
      mat = new  ZP_Mat();
      if(__readMatProp(pg, matdef, ref mat.data))
      {
        matList[key] = mat;
        if(matList[key].blockName.Length == 0)
        {
          return null;
        }
        return mat;
      }
      matList[key] = stubMatProp;
      return null;
    }

    public static ZP_Girder readGirderProp(string pg, string girder) // uppercase only !!!! Girders
    {
      girder = girder.ToUpper();

      string key = pg + "." + girder;
      ZP_Girder gir;
      // As with mesh and material, an empty girder name reads as null, on the first read and on
      // a cached hit alike.
      if(girderList.TryGetValue(key, out gir)) 
      {
        if(gir.data.Girder.Length == 0)
        {
          return null;
        }
        return gir;
      }
      // An exception from the native read is caught and handled like a false result, so the key
      // gets the stub and is not read again.
      gir = new  ZP_Girder();
      bool success = false;
      try
      {
        success = __readGirderProp(pg, girder, ref gir.data);
      }
      catch(Exception)
      {
        Util.breakPoint("");
      }
      if(success)
      {
        girderList[key] = gir;
        if(gir.data.Girder.Length == 0)
        {
          return null;
        }
        return gir;
      }
      girderList[key] = stubGirderProp;
      return null;
    }

    /// <summary>
    /// Unlike the other readers, setname is not uppercased, so the key is case-sensitive in both
    /// parts. A failed read caches null under the key. Because the hit test uses ContainsKey, that
    /// null is returned on later calls without asking the native side again.
    /// </summary>
    public static ZP_Vars readVars(string pg, string setname) // uppercase only !!!! ZVars.ini
    {
      string key = pg + "." + setname;
      if(varsList.ContainsKey(key))
      {
        return varsList[key];
      }
      ZP_Vars vars = new  ZP_Vars();
      if(__readVars(pg, setname, ref vars.data))
      {
        varsList[key] = vars;
        return vars;
      }
      varsList[key] = null;
      return null;
    }




    public static bool checkLicense(int optielevel, int optie)
    {
      return __checkLicense(optielevel,optie);
    }

    #endregion directories


    #region privateCommmon

    /// <summary>
    /// The caches start with room for 256 keys. They are private, and no method of this class
    /// clears them, so entries last as long as the process. Each stub is a single shared object
    /// that stands for every failed key of its kind.
    /// </summary>
    private static Dictionary<string, ZP_Mesh> meshList = new Dictionary<string, ZP_Mesh>(256);
    private static ZP_Mesh stubMeshProp = new ZP_Mesh();

    private static Dictionary<string, ZP_NetDef> meshDefList = new Dictionary<string, ZP_NetDef>(256);
    private static ZP_NetDef stubMeshDef = new ZP_NetDef();

    private static Dictionary<string, ZP_Mat> matList = new Dictionary<string, ZP_Mat>(256);
    private static ZP_Mat stubMatProp = new ZP_Mat();

    private static Dictionary<string, ZP_Girder> girderList = new Dictionary<string, ZP_Girder>(256);
    private static ZP_Girder stubGirderProp = new ZP_Girder();

    private static Dictionary<string, ZP_Vars> varsList = new Dictionary<string, ZP_Vars>(256);

    /// <summary>
    /// A trailing ".ini" is removed before the native call, so "zvars.ini" is passed as "zvars".
    /// Section and key are uppercased, so the lookup does not depend on the caller's casing.
    /// </summary>
    private static int _getIniString( string iniFile,      // the ini file path
                                      string head,         // cannot be 0
                                      string key,          // cannot be 0             
                                      StringBuilder buffer,       // cannot be 0
                                      int maxLen,
                                      string defaultString)
    {
      if(iniFile.endsWithI(".ini")){iniFile = iniFile.Substring(0, iniFile.Length - 4);}
      head = head.ToUpper();
      key = key.ToUpper();
      return __getIniString(iniFile, head, key, buffer, maxLen, defaultString);
    }

    static private StringBuilder replaceTokens_tmp = new StringBuilder(256);

    #endregion privateCommmon


    /// <summary>
    /// Holds one string laid out inline as a fixed 8-character field, with no padding because of
    /// Pack = 1.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TST
    {
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
      public string str;
    }

    /// <summary>
    /// Shared state for the question/answer flow. setQuestionId sets lastAnswerId, and getAnswer
    /// consumes it and writes lastResult. The QuestionAnswer getters set lastResult to -1 when a
    /// value cannot be converted. getQuestionResult reports the current value.
    /// </summary>
    private static string lastAnswerId = null;
    private static int lastResult = -1;

    /// <summary>
    /// Holds a boxed value together with a type tag. Each constructor sets both, and none of them
    /// sets Cancel.
    /// </summary>
    public class QuestionAnswer
    {
      public enum Type { Cancel = 0, Integer = 1, Double = 2, String = 3, Point = 4, Window = 5 }
      public object value;
      public Type type;

      public double getDouble()
      {
        if (value is double)
        {
          return (double)value;
        }
        else if (value is int)
        {
          return (int)value;
        }
        else if (value is string)
        {
          try
          {
            return Convert.ToDouble((string)value);
          }
          catch (Exception)
          {
          }
        }

        lastResult = -1;  // bad convert
        return 0.0;
      }

      /// <summary>
      /// A double is rounded with Math.Round's default to-even rule, so 2.5 gives 2 and 3.5 gives
      /// 4. A string is parsed with Convert.ToInt32. Any failure returns 0 and sets lastResult to
      /// -1.
      /// </summary>
      public int getInteger()
      {
        if (value is double)
        {
          return (int)Math.Round((double)value);
        }
        else if (value is int)
        {
          return (int)value;
        }
        else if (value is string)
        {
          try
          {
            return Convert.ToInt32((string)value);
          }
          catch (Exception)
          {
          }
        }

        lastResult = -1;  // bad convert
        return 0;
      }

      /// <summary>
      /// Numbers are formatted with ToString in the current culture. A point or a window returns ""
      /// and sets lastResult to -1.
      /// </summary>
      public string getString()
      {
        if (value is double)
        {
          return ((double)value).ToString();
        }
        else if (value is int)
        {
          return ((int)value).ToString();
        }
        else if (value is string)
        {
          return (string)value;
        }

        lastResult = -1;  // bad convert
        return "";
      }

      public QuestionAnswer(XYZ p)
      {
        value = p;
        type = (Type.Point);
      }

      public QuestionAnswer(int v)
      {
        value = v;
        type = (Type.Integer);
      }
      public QuestionAnswer(double v)
      {
        value = v;
        type = (Type.Double);
      }
      public QuestionAnswer(string v)
      {
        value = v;
        type = (Type.String);
      }
      /// <summary>
      /// The two corners are stored in order as an XYZ[2] under the Window tag.
      /// </summary>
      public QuestionAnswer(XYZ p1, XYZ p2)
      {
        XYZ[] xyz = new XYZ[2];
        xyz[0] = p1;
        xyz[1] = p2;
        value = xyz;
        type = (Type.Window);
      }
    };
    /// <summary>
    /// Answers keyed by question id. initCommand clears them, so answers last for one command.
    /// </summary>
    private static Dictionary<string, QuestionAnswer> questions = new Dictionary<string, QuestionAnswer>();

    /// <summary>
    /// Arms the next getAnswer call with this id.
    /// </summary>
    public static void setQuestionId(string guid)
    {
      lastAnswerId = guid;
    }

    public static int getQuestionResult()
    {
      return lastResult;
    }

    /// <summary>
    /// Looks up an answer without changing lastAnswerId or lastResult, unlike getAnswer.
    /// </summary>
    public static QuestionAnswer getQuestionAnswer(string guid)
    {
      if (questions.ContainsKey(guid))
      {
        return questions[guid];
      }
      return null;
    }

    public static bool get3PointsPerpendicular(string desc, out double[] p1, out double[] p2, out double[] p3)
    {
      p1 = new double[3];
      p2 = new double[3];
      p3 = new double[3];
      return true;
    }

    public static bool get2LinesPerpendicular(string desc, out double[] p1, out double[] p2, out double[] p3, out double[] p4)
    {
      p1 = new double[3];
      p2 = new double[3];
      p3 = new double[3];
      p4 = new double[3];
      return true;
    }

    /// <summary>
    /// Accepts every element and every reference it is asked about.
    /// </summary>
    public class SelectionFilter : ISelectionFilter
    {
      private Document doc;
      public SelectionFilter(Document document) { doc = document;}

      public bool AllowElement(Element element)
      {
        return true;
      }

      public bool AllowReference(Reference refer, XYZ point)
      {
        return true;
      }
    }

    public static void addQuestionAnswerInt(string guid, int value)
    {
      addQuestionAnswer(guid, new QuestionAnswer(value));
    }

    /// <summary>
    /// Adds the answer or overwrites an existing one, so the last answer for an id wins.
    /// </summary>
    public static void addQuestionAnswer(string guid, QuestionAnswer answer)
    {
      if(!questions.ContainsKey(guid))
      {
        questions.Add(guid, answer);
      }
      else
      {
        questions[guid] = answer;
      }
    }

    /// <summary>
    /// Consumes the armed id. If setQuestionId("q1") was called and "q1" has an answer, that answer
    /// is returned and lastResult is 0. If "q1" has no answer, the result is null and lastResult is
    /// -1. With no armed id, the result is null and lastResult is 0. The id is cleared on every
    /// call, so a second call without setQuestionId returns null.
    /// </summary>
    public static QuestionAnswer getAnswer()
    {
      QuestionAnswer answer = null;
      lastResult = 0;
      if (lastAnswerId != null)
      {
        if (questions.ContainsKey(lastAnswerId))
        {
          answer = questions[lastAnswerId];
        }
        else
        {
          lastResult = -1;  // no result, script error
        }
      }

      lastAnswerId = null;
      return answer;
    }


    /// <summary>
    /// The Yes/No prompt is always shown when the native check fails, whatever showError says;
    /// showError only controls the final error box. Answering No returns false. With askSave, the
    /// save dialog runs, Cancel returns false, and the native check is repeated: if it now passes,
    /// the method returns true, and if not, "Unexpected error" is shown and the method returns
    /// false. Without askSave, a Yes answer still ends in false.
    /// </summary>
    public static bool isProjectModel(Document document, bool showError, bool askSave)
    {
      bool saveAs = false;
      if (!ARX_GetPoPrj(null, 0, null, 0, false))
      {
        if (System.Windows.Forms.MessageBox.Show(
          "Rvt not in project folder, save current model in project folder?",
          "Not in project folder",
          System.Windows.Forms.MessageBoxButtons.YesNo,
          System.Windows.Forms.MessageBoxIcon.Hand)
          == System.Windows.Forms.DialogResult.No)
        { 
          return false; 
        }
        saveAs = true;
        if (askSave)
        {
          SavePrjModelForm form = new SavePrjModelForm();
          form.document = document;
          if(form.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            return false;
          if (!ARX_GetPoPrj(null, 0, null, 0, false))
          {
            saveAs = true;
            System.Windows.Forms.MessageBox.Show("Unexpected error");
          }
          else
          {
            saveAs = false;
          }
        }
        if (saveAs)
        {
          if (showError)
            System.Windows.Forms.MessageBox.Show("The current model is not in the project folder!\r\n\r\nSave the model in de projectfolder to continue.", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Resets the per-command managed state, meaning queued overlay lines and stored answers. The
    /// native side must then be cleaned up before setup and receive the variable sets after setup,
    /// in that order. Every ZP_Vars value in modelVars is sent, and the dictionary keys are not
    /// used.
    /// </summary>
    public static void initCommand(Document document, Dictionary<string, ZP_Vars> modelVars, MacroMode macroMode)
    {

      if(selectExtraLineOverride != null)
      {
        selectExtraLineOverride.Clear();
        selectExtraLineOverride = null;
      }
      questions.Clear();

      Common.initCommand_cleanup();
      Common.initCommand_setup(document.PathName, (int)macroMode);

      foreach (ZP_Vars var in modelVars.Values)
      {
        initCommand_addVars(VarUtils.BT_Vars_IO_From_Var(var));
      }
    }

    /// <summary>
    /// The native result is split into count = data.Length / 909 records. For example, 1818 bytes
    /// give 2 records, and a trailing part shorter than 909 bytes is ignored. Each record starts
    /// with 24 bytes that are skipped. readData must therefore consume exactly the remaining 885
    /// bytes so the next skip lines up. Dictionary.Add throws if two records share the same
    /// Pg.SetName key.
    /// </summary>
    public static Dictionary<string, ZP_Vars> readAllVars(string pg)
    {
      Dictionary<string, ZP_Vars> dict = new Dictionary<string, ZP_Vars>();

      Byte[] data = new Byte[1];
      Common.__readAllVars(ref data, pg);
      int count = data.Length / 909;

      MemoryStream ms = new MemoryStream(data);
      BinaryReader br = new BinaryReader(ms);
      while (count-- > 0)
      {
        ZP_Vars v = new ZP_Vars();
        br.BaseStream.Seek(24, SeekOrigin.Current);
        v.readData(br, 0);
        dict.Add(v.data.Pg + "." + v.data.SetName, v);
      }

      br.Close(); ms.Close();
      br.Dispose(); ms.Dispose();
      return dict;
    }

    public static UInt32 addPolyLine(List<XYZ> points, bool closed, UInt32 layerId, UInt32 eedId, UInt32 groupId)
    {
      return 0;
    }

    /// <summary>
    /// Factors and a size box in millimetres come from either of two parameter schemes. Revit keeps
    /// lengths in feet, and 304.8 converts feet to millimetres. In the first scheme the factors
    /// come from the type and the sizes from the instance. For example, length 1000 with fx 0.25
    /// gives minx 250 and maxx 750. In the second scheme the factors are derived from the type's
    /// extents: min 250 and pos 750 give fx 0.25, while both at 0 give 0/0, which is NaN.
    /// </summary>
    public static void getFamilySize(FamilyInstance instance,
                                     out double minx, out double miny, out double minz,
                                     out double maxx, out double maxy, out double maxz,
                                     out double fx, out double fy, out double fz
                                     )
    {
      Util.ParameterHandler par = new Util.ParameterHandler(instance);
      Util.ParameterHandler symPar = par.getSymbolParameterHandler();
      if (symPar.contains("ITC_CONST_FACTOR_X"))
      {
        // The cast to float rounds each factor to single precision before it is stored in the
        // double output.
        fx = (float)symPar.getParameterAsDouble("ITC_CONST_FACTOR_X", 0.0);
        fy = (float)symPar.getParameterAsDouble("ITC_CONST_FACTOR_Y", 0.0);
        fz = (float)symPar.getParameterAsDouble("ITC_CONST_FACTOR_Z", 0.0);
        // region should be measure in the instance
        double length = par.getParameterByDefinitionAsDouble("ITC_PARM_LENGTH", 0.0) * 304.8;
        double width = par.getParameterByDefinitionAsDouble("ITC_PARM_WIDTH", 0.0) * 304.8;
        double thickness = par.getParameterByDefinitionAsDouble("ITC_PARM_THICKNESS", 0.0) * 304.8;
        minx = length * fx;
        maxx = length * (1.0 - fx);
        miny = width * fy;
        maxy = width * (1.0 - fy);
        minz = thickness * fz;
        maxz = thickness * (1.0 - fz);
      }
      else
      {
        minx = symPar.getParameterAsDouble("ITC_CONST_MIN_X", 0.0) * 304.8;
        maxx = symPar.getParameterAsDouble("ITC_CONST_POS_X", 0.0) * 304.8;
        miny = symPar.getParameterAsDouble("ITC_CONST_MIN_Y", 0.0) * 304.8;
        maxy = symPar.getParameterAsDouble("ITC_CONST_POS_Y", 0.0) * 304.8;
        minz = symPar.getParameterAsDouble("ITC_CONST_MIN_Z", 0.0) * 304.8;
        maxz = symPar.getParameterAsDouble("ITC_CONST_POS_Z", 0.0) * 304.8;
        fx = minx / (minx + maxx);
        fy = miny / (miny + maxy);
        fz = minz / (minz + maxz);
      }
    }

    public static void addFamiyInstance(FamilyInstance instance, UInt32 layerId, UInt32 groupId = INVALID_ID)
    {
      Util.ParameterHandler par = new Util.ParameterHandler(instance);
      Util.ParameterHandler symPar = par.getSymbolParameterHandler();
      double fx, fy, fz;
      if (symPar.contains("ITC_CONST_FACTOR_X"))
      {
        fx = symPar.getParameterAsDouble("ITC_CONST_FACTOR_X", double.NaN);
        fy = symPar.getParameterAsDouble("ITC_CONST_FACTOR_Y", double.NaN);
        fz = symPar.getParameterAsDouble("ITC_CONST_FACTOR_Z", double.NaN);
        // region should be measure in the instance
        double length = par.getParameterByDefinitionAsDouble("ITC_PARM_LENGTH", double.NaN);
        double width = par.getParameterByDefinitionAsDouble("ITC_PARM_WIDTH", double.NaN);
        double heigth = par.getParameterByDefinitionAsDouble("ITC_PARM_THICKNESS", double.NaN);
      }
      else
      {
        double minx = symPar.getParameterAsDouble("ITC_CONST_MIN_X", double.NaN) * 304.8;
        double maxx = symPar.getParameterAsDouble("ITC_CONST_POS_X", double.NaN) * 304.8;
        double miny = symPar.getParameterAsDouble("ITC_CONST_MIN_Y", double.NaN) * 304.8;
        double maxy = symPar.getParameterAsDouble("ITC_CONST_POS_Y", double.NaN) * 304.8;
        double minz = symPar.getParameterAsDouble("ITC_CONST_MIN_Z", double.NaN) * 304.8;
        double maxz = symPar.getParameterAsDouble("ITC_CONST_POS_Z", double.NaN) * 304.8;
        double ix = Math.Abs(minx) / (Math.Abs(minx) + Math.Abs(maxx));
        double iy = Math.Abs(miny) / (Math.Abs(miny) + Math.Abs(maxy));
        double iz = Math.Abs(minz) / (Math.Abs(minz) + Math.Abs(maxz));
      }
      double cx, cy, cz;
      Util.getAngleFromTransformation(instance.GetTransform(), out cz, out cy, out cx);
    }

    /// <summary>
    /// Filter settings shared by the filter methods. filterReset clears the layer list and both
    /// type flags, filterAddLayer appends a name (duplicates are kept), and filterType sets both
    /// flags at once.
    /// </summary>
    private static List<string> filterLayers = new List<string>();
    public static void filterReset()
    {
      includePolyline = includeFamilyInstances = false;
      filterLayers.Clear();
    }

    public static void filterAddLayer(string layer)
    {
      filterLayers.Add(layer);
    }

    private static bool includePolyline = false;
    private static  bool includeFamilyInstances = false;
    public static void filterType(bool _includePolyline, bool _includeFamilyInstances)
    {
      includePolyline = _includePolyline; 
      includeFamilyInstances = _includeFamilyInstances;
    }

    /// <summary>
    /// Returns true for girders that can not be transfered to production
    /// </summary>
    public static bool isUserGirderLayerA(string layer, out string type)
    {
      // ZA_TRLCONT is tested first because it also starts with ZA_TRL and must not count as a user
      // girder. type is the text after the matched prefix, so "ZA_TRLHE200" gives "HE200".
      type = "";
      if (layer.startsWithI("ZA_TRLCONT")) { return false; }
      if (layer.startsWithI("ZA_TRL")) { type = layer.Substring(6); return true; }
      if (layer.startsWithI("ZAA_TRL")) { type = layer.Substring(7); return true; }
      if (layer.startsWithI("ZAX_TRL")) { type = layer.Substring(7); return true; }
      return false;
    }

    /// <summary>
    /// Returns true for girders that will be transfered to production
    /// </summary>
    public static bool isProdGirderLayerA(string layer, out string type)
    {
      // type is the text after the matched prefix, so "ZAA_ELTRLX1" gives "X1". Layers matched
      // here do not match isUserGirderLayerA, because "ZA_ELTRL" does not start with "ZA_TRL".
      type = "";
      if (layer.startsWithI("ZA_ELTRL")) { type = layer.Substring(8); return true; }
      if (layer.startsWithI("ZAA_ELTRL")) { type = layer.Substring(9); return true; }
      if (layer.startsWithI("ZAX_ELTRL")) { type = layer.Substring(9); return true; }
      return false;
    }

    /// <summary>
    /// Assume that if no user or prod material the material can only be used to build a model
    /// It has no use in production.    
    /// </summary>
    public static bool isUserMaterialA(string layer)
    {
      // Tests the three block prefixes in turn, and any match returns true.
      if (layer.startsWithI("ZA_BLOCK")) { return true; }
      if (layer.startsWithI("ZAA_BLOCK")) { return true; }
      if (layer.startsWithI("ZAX_BLOCK")) { return true; }
      return false;
    }

    public static bool isMacDataA(string layer)
    {
      if (layer.startsWithI("ZAA_MACROS")) { return true; }
      if (layer.startsWithI("ZA_MACROS")) { return true; }
      return false;
    }

    public static bool isOtherMaterialA(string layer)
    {
      if (layer.startsWithI("DEFPOINTS")) { return true; }
      return false;
    }

    public static bool isProdMaterialA(string layer)
    {
      // ELBLOCK layers are production material. They do not start with the plain "ZA_BLOCK" prefix
      // of isUserMaterialA.
      if (layer.startsWithI("ZA_ELBLOCK")) { return true; }
      if (layer.startsWithI("ZAA_ELBLOCK")) { return true; }
      if (layer.startsWithI("ZAX_ELBLOCK")) { return true; }
      return false;
    }

    public static bool isContourA(string layer)
    {
      // Prefix matching, so names that carry a suffix after ELCONTOUR also count as contours.
      if (layer.startsWithI("ZAA_ELCONTOUR")) { return true; }
      if (layer.startsWithI("ZA_ELCONTOUR")) { return true; }
      if (layer.startsWithI("ZAX_ELCONTOUR")) { return true; }
      return false;
    }


    /// <summary>
    /// ZA_ELWP_T_10_100
    /// ZAA_ELWP_T_10_100
    /// </summary>
    /// <param name="layer"></param>
    /// <param name="progUser"></param>
    /// <param name="dia"></param>
    /// <param name="level"></param>
    /// <param name="status"></param>
    /// <returns></returns>
    public static bool isRodA(string layer, out char progUser, out int dia, out int level, out int status)
    {
      // The outputs are set first, so they hold neutral values when the method returns false.
      progUser = ' ';
      level = 0;
      status = 0;
      dia = 0;
      int offset = 0;

      // offset is the length of the matched prefix, and zero means no rod prefix matched. The
      // prefixes do not overlap, so the order of the tests does not matter.
      if (layer.StartsWith("ZAA_ELWP_")) { offset = 9; }
      else if (layer.StartsWith("ZAX_ELWP_")) { offset = 9; }
      else if (layer.StartsWith("ZA_ELWP_")) { offset = 8; }
      if (offset == 0) { return false; }
      // For "ZA_ELWP_T_10_100" the remainder "T_10_100" splits into "T", "10" and "100". That
      // gives progUser 'T', dia 10 and level 100, and status stays 0. A fourth part would set
      // status. At least three parts are needed.
      List<string> parts = Util.splitString(layer.Substring(offset), "_");
      progUser = parts[0][0];
      dia = parts[1].ToInt32();     
      level = parts[2].ToInt32();
      if(parts.Count > 3) { status = parts[3].ToInt32();}
      return true;
    }



    public static bool isBovWap(string layer)
    {
      // The first test needs "ZAR_". Substring(5) then skips one more character before "_NET_"
      // must follow, so "ZAR_B_NET_x" matches.
      if (layer.startsWithI("ZAR_") &&
          layer.Substring(5).startsWithI("_NET_"))
      {
        return true;
      }
      return false;
    }

    public static bool isDwang(string layer)
    {
      if (layer.startsWithI("ZA_DWANG")) { return true; }
      return false;
    }

    public static bool isWapengebied_Annotation(string layer)
    {
      // Matches the whole name, not a prefix.
      if (layer.equalI("ZA_WAPENGEBIED_TXT")) { return true; }
      return false;
    }

    public static bool isWapengebied_Contour(string layer)
    {
      // Matches the whole name, so "ZA_WAPENGEBIED_TXT" is not a contour.
      if (layer.equalI("ZA_WAPENGEBIED")) { return true; }
      return false;
    }

    public static void filterCrossingPoly(double[] points)
    {
      filterAllFromDrawing();
    }

    public static void filterAllFromDrawing()
    {
    }
  }
}
