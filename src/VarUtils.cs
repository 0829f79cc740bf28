/*
 * Keeps sets of ZP_Vars values in a Revit document through Extensible Storage, and converts them
 * to profile settings and to a fixed-width byte form. One schema, built by createSchema and cached
 * by getSchema, defines the stored fields; writeVarToEntity and readVarFromEntity must use the
 * same field names and types. Sets live either on DataStorage elements named "ITC_VAR." plus Pg, a
 * dot and SetName, or on family instances whose names start with "merkbol". readVars picks an
 * update mode, reads sets through Common.readAllVars and hands them to updateVarsToModelX inside
 * one transaction, which every call that changes the document needs.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace PlateDraw_Pxml
{
    /// <summary>
    /// All members are static, so the schema cached in VAR_SCHEMA is shared by every document
    /// handled in the same session.
    /// </summary>
    public class VarUtils
    {
        /// <summary>
        /// Tells updateVarsToModelX how to treat storages that already exist. The values start at
        /// 1, so default(UpdateMode) is 0 and names no member. updateVarsToModelX tests only for
        /// KeepExisting and RemoveAllAndRead, so it treats 0 like OverwriteExisting and writes
        /// every set.
        /// </summary>
        public enum UpdateMode
        {
            /// <summary>
            /// A set whose storage already exists leaves that storage as it was; only storages
            /// created during the same call get written.
            /// </summary>
            KeepExisting = 1,
            /// <summary>
            /// Every set is written, into a storage with the same Pg and SetName if there is one,
            /// or into a new one if not.
            /// </summary>
            OverwriteExisting = 2,
            /// <summary>
            /// Existing "ITC_VAR." storages are deleted even when the incoming collection is empty,
            /// which leaves the model with no storage-based sets at all.
            /// </summary>
            RemoveAllAndRead = 3,
        }

        /// <summary>
        /// Filled on first use by getSchema and then kept for the rest of the session; while it is
        /// null, each getSchema call tries the lookup again.
        /// </summary>
        private static Schema VAR_SCHEMA = null;
        /// <summary>
        /// Schema.Lookup finds the schema by this value, and createSchema builds the schema with
        /// it. Entities stored under this GUID can only be read back while the value stays the
        /// same.
        /// </summary>
        public static Guid VAR_GUID = new Guid("C347F0F4-2C9B-42E0-902D-8A24F5423144");

        /// <summary>
        /// Returns the cached schema. On first use it looks for an already registered schema with
        /// VAR_GUID, and builds one with createSchema only when none is found. The lookup comes
        /// first because Revit does not allow a second schema with a GUID that is already
        /// registered. The second Lookup picks up what createSchema registered, since createSchema
        /// does not return the Schema that Finish produced.
        /// </summary>
        private static Schema getSchema()
        {
            if (VAR_SCHEMA == null)
            {
                VAR_SCHEMA = Schema.Lookup(VAR_GUID);
                // If Lookup still yields null, that null is returned and the next call tries
                // again. Every caller except updateVarsToModelX returns early or returns null on
                // it.
                if (VAR_SCHEMA == null)
                {
                    createSchema();
                    VAR_SCHEMA = Schema.Lookup(VAR_GUID);
                }
            }
            return VAR_SCHEMA;
        }

        /// <summary>
        /// Builds the BT_Vars_IO form of a set. Each string goes through toFixedByteArray with its
        /// own width: SetName 10, Description 50, Iso 32, ProductCode 16 and each GirderSystem
        /// entry 20. Each five-slot array is spread over the fields _0 to _4, and numbers and chars
        /// are copied as they are. Every per-layer array of org must have at least five entries,
        /// because indexes 0 to 4 are read directly.
        /// </summary>
        public static BT_Vars_IO BT_Vars_IO_From_Var(ZP_Vars org)
        {         
            // The Mk arrays are cloned, so later changes to the bytes of org do not show up in the
            // result, and changes to the result do not reach org.
            BT_Vars_IO newVar = new BT_Vars_IO()
            {
                SetName = ToFixedByteArray.toFixedByteArray(org.data.SetName, 10),
                Description = ToFixedByteArray.toFixedByteArray(org.data.Description, 50),
                ToeslagMateriaal = ToFixedByteArray.toFixedByteArray(org.data.ToeslagMateriaal, 10),
                Mk1 = org.data.Mk1.Clone() as byte[],
                Mk2 = org.data.Mk2.Clone() as byte[],
                Mk3 = org.data.Mk3.Clone() as byte[],
                SubOfSet = ToFixedByteArray.toFixedByteArray(org.data.SubOfSet, 10),
                Pg = ToFixedByteArray.toFixedByteArray(org.data.Pg, 4),
                MilTop = org.data.MilTop,
                MilBottom = org.data.MilBottom,
                MilAround = org.data.MilAround,
                Distance_0 = org.data.Distance[0],
                Distance_1 = org.data.Distance[1],
                Distance_2 = org.data.Distance[2],
                Distance_3 = org.data.Distance[3],
                Distance_4 = org.data.Distance[4],
                Thickness_0 = org.data.Thickness[0],
                Thickness_1 = org.data.Thickness[1],
                Thickness_2 = org.data.Thickness[2],
                Thickness_3 = org.data.Thickness[3],
                Thickness_4 = org.data.Thickness[4],
                Wcf_0 = org.data.Wcf[0],
                Wcf_1 = org.data.Wcf[1],
                Wcf_2 = org.data.Wcf[2],
                Wcf_3 = org.data.Wcf[3],
                Wcf_4 = org.data.Wcf[4],
                CWeight_0 = org.data.CWeight[0],
                CWeight_1 = org.data.CWeight[1],
                CWeight_2 = org.data.CWeight[2],
                CWeight_3 = org.data.CWeight[3],
                CWeight_4 = org.data.CWeight[4],
                StdWidth = org.data.StdWidth,
                Iso = ToFixedByteArray.toFixedByteArray(org.data.Iso, 32),
                CC1 = org.data.CC1,
                CC2 = org.data.CC2,
                CC3 = org.data.CC3,
                StartStress = org.data.StartStress,
                PreStress = ToFixedByteArray.toFixedByteArray(org.data.PreStress, 10),
                ReinfCode = ToFixedByteArray.toFixedByteArray(org.data.ReinfCode, 8),
                StekLeft = org.data.StekLeft,
                StekRight = org.data.StekRight,
                Groved = org.data.Groved,
                FixedSide = org.data.FixedSide,
                Location = org.data.Location,
                Mesh = ToFixedByteArray.toFixedByteArray(org.data.Mesh, 8),
                GirderHgt_0 = org.data.GirderHgt[0],
                GirderHgt_1 = org.data.GirderHgt[1],
                GirderHgt_2 = org.data.GirderHgt[2],
                GirderHgt_3 = org.data.GirderHgt[3],
                GirderHgt_4 = org.data.GirderHgt[4],
                Girder_0 = org.data.Girder[0].toFixedByteArray(8),
                Girder_1 = org.data.Girder[1].toFixedByteArray(8),
                Girder_2 = org.data.Girder[2].toFixedByteArray(8),
                Girder_3 = org.data.Girder[3].toFixedByteArray(8),
                Girder_4 = org.data.Girder[4].toFixedByteArray(8),
                GirderSystem_0 = org.data.GirderSystem[0].toFixedByteArray(20),
                GirderSystem_1 = org.data.GirderSystem[1].toFixedByteArray(20),
                GirderSystem_2 = org.data.GirderSystem[2].toFixedByteArray(20),
                GirderSystem_3 = org.data.GirderSystem[3].toFixedByteArray(20),
                GirderSystem_4 = org.data.GirderSystem[4].toFixedByteArray(20),
                Quality_0 = org.data.Quality[0].toFixedByteArray(10),
                Quality_1 = org.data.Quality[1].toFixedByteArray(10),
                Quality_2 = org.data.Quality[2].toFixedByteArray(10),
                Quality_3 = org.data.Quality[3].toFixedByteArray(10),
                Quality_4 = org.data.Quality[4].toFixedByteArray(10),
                ProductCode = ToFixedByteArray.toFixedByteArray(org.data.ProductCode, 16),
                CCB = org.data.CCB,
                CCT = org.data.CCT,
                CCL = org.data.CCL,
                CCR = org.data.CCR,
                LMesh_0 = org.data.LMesh[0].toFixedByteArray(8),
                LMesh_1 = org.data.LMesh[1].toFixedByteArray(8),
                LMesh_2 = org.data.LMesh[2].toFixedByteArray(8),
                LMesh_3 = org.data.LMesh[3].toFixedByteArray(8),
                LMesh_4 = org.data.LMesh[4].toFixedByteArray(8),
                CQual_0 = org.data.CQual[0].toFixedByteArray(10),
                CQual_1 = org.data.CQual[1].toFixedByteArray(10),
                CQual_2 = org.data.CQual[2].toFixedByteArray(10),
                CQual_3 = org.data.CQual[3].toFixedByteArray(10),
                CQual_4 = org.data.CQual[4].toFixedByteArray(10),
                HWapS_0 = org.data.HWapS[0],
                HWapS_1 = org.data.HWapS[1],
                HWapS_2 = org.data.HWapS[2],
                HWapS_3 = org.data.HWapS[3],
                HWapS_4 = org.data.HWapS[4],
                VWapP_0 = org.data.VWapP[0],
                VWapP_1 = org.data.VWapP[1],
                VWapP_2 = org.data.VWapP[2],
                VWapP_3 = org.data.VWapP[3],
                VWapP_4 = org.data.VWapP[4],
                VWapS_0 = org.data.VWapS[0],
                VWapS_1 = org.data.VWapS[1],
                VWapS_2 = org.data.VWapS[2],
                VWapS_3 = org.data.VWapS[3],
                VWapS_4 = org.data.VWapS[4],
                VerkortHWap_0 = org.data.VerkortHWap[0],
                VerkortHWap_1 = org.data.VerkortHWap[1],
                VerkortHWap_2 = org.data.VerkortHWap[2],
                VerkortHWap_3 = org.data.VerkortHWap[3],
                VerkortHWap_4 = org.data.VerkortHWap[4],
                VerkortVWap_0 = org.data.VerkortVWap[0],
                VerkortVWap_1 = org.data.VerkortVWap[1],
                VerkortVWap_2 = org.data.VerkortVWap[2],
                VerkortVWap_3 = org.data.VerkortVWap[3],
                VerkortVWap_4 = org.data.VerkortVWap[4],
                HDiam_0 = org.data.HDiam[0],
                HDiam_1 = org.data.HDiam[1],
                HDiam_2 = org.data.HDiam[2],
                HDiam_3 = org.data.HDiam[3],
                HDiam_4 = org.data.HDiam[4],
                VDiam_0 = org.data.VDiam[0],
                VDiam_1 = org.data.VDiam[1],
                VDiam_2 = org.data.VDiam[2],
                VDiam_3 = org.data.VDiam[3],
                VDiam_4 = org.data.VDiam[4],
                ElmType = ToFixedByteArray.toFixedByteArray(org.data.ElmType, 8),
                GirderReinf = org.data.GirderReinf,
            };

            return newVar;
        }

        /// <summary>
        /// Returns a ZP_Vars that shares no strings or arrays with org. Strings go through
        /// string.Copy, the Mk arrays are cloned, and the per-layer arrays are copied slot by slot
        /// into the arrays the new object already holds. Slots past index 4 keep what a new ZP_Vars
        /// starts with. Only the fields named here are copied; Index and storageData keep the
        /// values of a freshly constructed ZP_Vars.
        /// </summary>
        public static ZP_Vars deepClone(ZP_Vars org)
        {
            // "data = { ... }" without "new" is a nested object initializer. It sets members on
            // the data object that the ZP_Vars constructor already created, so that constructor
            // has to create it. string.Copy needs non-null strings in org.
            ZP_Vars newVar = new ZP_Vars()
            {
                data = {
                    SetName     = string.Copy(org.data.SetName),
                    Description = string.Copy(org.data.Description),
                    ToeslagMateriaal = string.Copy(org.data.ToeslagMateriaal),
                    Mk1         = org.data.Mk1.Clone() as byte[],
                    Mk2         = org.data.Mk2.Clone() as byte[],
                    Mk3         = org.data.Mk3.Clone() as byte[],
                    SubOfSet    = string.Copy(org.data.SubOfSet),
                    Pg          = string.Copy(org.data.Pg),
                    MilTop      = org.data.MilTop,
                    MilBottom   = org.data.MilBottom,
                    MilAround   = org.data.MilAround
                }    
            };
            // The slots are assigned one by one rather than the arrays being replaced, so the new
            // set keeps its own arrays and does not share org's. This also means the constructor
            // must have sized each array to at least five.
            newVar.data.Distance[0] = org.data.Distance[0];
            newVar.data.Distance[1] = org.data.Distance[1];
            newVar.data.Distance[2] = org.data.Distance[2];
            newVar.data.Distance[3] = org.data.Distance[3];
            newVar.data.Distance[4] = org.data.Distance[4];
            newVar.data.Thickness[0] = org.data.Thickness[0];
            newVar.data.Thickness[1] = org.data.Thickness[1];
            newVar.data.Thickness[2] = org.data.Thickness[2];
            newVar.data.Thickness[3] = org.data.Thickness[3];
            newVar.data.Thickness[4] = org.data.Thickness[4];

            newVar.data.Wcf[0] = org.data.Wcf[0];
            newVar.data.Wcf[1] = org.data.Wcf[1];
            newVar.data.Wcf[2] = org.data.Wcf[2];
            newVar.data.Wcf[3] = org.data.Wcf[3];
            newVar.data.Wcf[4] = org.data.Wcf[4];
            newVar.data.CWeight[0] = org.data.CWeight[0];
            newVar.data.CWeight[1] = org.data.CWeight[1];
            newVar.data.CWeight[2] = org.data.CWeight[2];
            newVar.data.CWeight[3] = org.data.CWeight[3];
            newVar.data.CWeight[4] = org.data.CWeight[4];

            // The single values between the two groups of per-layer arrays follow the same order
            // as the schema fields, which makes it easy to check against createSchema.
            newVar.data.StdWidth = org.data.StdWidth;
            newVar.data.Iso = string.Copy(org.data.Iso);
            newVar.data.CC1 = org.data.CC1;
            newVar.data.CC2 = org.data.CC2;
            newVar.data.CC3 = org.data.CC3;
            newVar.data.StartStress = org.data.StartStress;
            newVar.data.PreStress = string.Copy(org.data.PreStress);
            newVar.data.ReinfCode = string.Copy(org.data.ReinfCode);
            newVar.data.StekLeft = org.data.StekLeft;
            newVar.data.StekRight = org.data.StekRight;
            newVar.data.Groved = org.data.Groved;
            newVar.data.FixedSide = org.data.FixedSide;
            newVar.data.Location = org.data.Location;
            newVar.data.Mesh = string.Copy(org.data.Mesh);
            newVar.data.GirderHgt[0] = org.data.GirderHgt[0];
            newVar.data.GirderHgt[1] = org.data.GirderHgt[1];
            newVar.data.GirderHgt[2] = org.data.GirderHgt[2];
            newVar.data.GirderHgt[3] = org.data.GirderHgt[3];
            newVar.data.GirderHgt[4] = org.data.GirderHgt[4];
            
            // Each Girder, GirderSystem and Quality entry is cast to string, copied, and cast back
            // to the array's element type, so the copy goes through those types' string
            // conversions in both directions.
            newVar.data.Girder[0] = (S8)string.Copy((string)org.data.Girder[0]);
            newVar.data.Girder[1] = (S8)string.Copy((string)org.data.Girder[1]);
            newVar.data.Girder[2] = (S8)string.Copy((string)org.data.Girder[2]);
            newVar.data.Girder[3] = (S8)string.Copy((string)org.data.Girder[3]);
            newVar.data.Girder[4] = (S8)string.Copy((string)org.data.Girder[4]);
            newVar.data.GirderSystem[0] = (S20)string.Copy((string)org.data.GirderSystem[0]);
            newVar.data.GirderSystem[1] = (S20)string.Copy((string)org.data.GirderSystem[1]);
            newVar.data.GirderSystem[2] = (S20)string.Copy((string)org.data.GirderSystem[2]);
            newVar.data.GirderSystem[3] = (S20)string.Copy((string)org.data.GirderSystem[3]);
            newVar.data.GirderSystem[4] = (S20)string.Copy((string)org.data.GirderSystem[4]);
            newVar.data.Quality[0] = (S10)string.Copy((string)org.data.Quality[0]);
            newVar.data.Quality[1] = (S10)string.Copy((string)org.data.Quality[1]);
            newVar.data.Quality[2] = (S10)string.Copy((string)org.data.Quality[2]);
            newVar.data.Quality[3] = (S10)string.Copy((string)org.data.Quality[3]);
            newVar.data.Quality[4] = (S10)string.Copy((string)org.data.Quality[4]);
            
            // ProductCode and the four CC values come between the girder arrays and the mesh
            // arrays, as they do in writeVarToEntity.
            newVar.data.ProductCode = string.Copy(org.data.ProductCode);
            newVar.data.CCB = org.data.CCB;
            newVar.data.CCT = org.data.CCT;
            newVar.data.CCL = org.data.CCL;
            newVar.data.CCR = org.data.CCR;
           
            // LMesh and CQual entries take the same string round trip as the girder arrays above.
            newVar.data.LMesh[0] = (S8)string.Copy((string)org.data.LMesh[0]);
            newVar.data.LMesh[1] = (S8)string.Copy((string)org.data.LMesh[1]);
            newVar.data.LMesh[2] = (S8)string.Copy((string)org.data.LMesh[2]);
            newVar.data.LMesh[3] = (S8)string.Copy((string)org.data.LMesh[3]);
            newVar.data.LMesh[4] = (S8)string.Copy((string)org.data.LMesh[4]);
            newVar.data.CQual[0] = (S10)string.Copy((string)org.data.CQual[0]);
            newVar.data.CQual[1] = (S10)string.Copy((string)org.data.CQual[1]);
            newVar.data.CQual[2] = (S10)string.Copy((string)org.data.CQual[2]);
            newVar.data.CQual[3] = (S10)string.Copy((string)org.data.CQual[3]);
            newVar.data.CQual[4] = (S10)string.Copy((string)org.data.CQual[4]);
            
            // The remaining per-layer int arrays need no conversion and are copied slot by slot.
            newVar.data.HWapS[0] = org.data.HWapS[0];
            newVar.data.HWapS[1] = org.data.HWapS[1];
            newVar.data.HWapS[2] = org.data.HWapS[2];
            newVar.data.HWapS[3] = org.data.HWapS[3];
            newVar.data.HWapS[4] = org.data.HWapS[4];
            newVar.data.VWapP[0] = org.data.VWapP[0];
            newVar.data.VWapP[1] = org.data.VWapP[1];
            newVar.data.VWapP[2] = org.data.VWapP[2];
            newVar.data.VWapP[3] = org.data.VWapP[3];
            newVar.data.VWapP[4] = org.data.VWapP[4];
            newVar.data.VWapS[0] = org.data.VWapS[0];
            newVar.data.VWapS[1] = org.data.VWapS[1];
            newVar.data.VWapS[2] = org.data.VWapS[2];
            newVar.data.VWapS[3] = org.data.VWapS[3];
            newVar.data.VWapS[4] = org.data.VWapS[4];

            newVar.data.VerkortHWap[0] = org.data.VerkortHWap[0];
            newVar.data.VerkortHWap[1] = org.data.VerkortHWap[1];
            newVar.data.VerkortHWap[2] = org.data.VerkortHWap[2];
            newVar.data.VerkortHWap[3] = org.data.VerkortHWap[3];
            newVar.data.VerkortHWap[4] = org.data.VerkortHWap[4];
            newVar.data.VerkortVWap[0] = org.data.VerkortVWap[0];
            newVar.data.VerkortVWap[1] = org.data.VerkortVWap[1];
            newVar.data.VerkortVWap[2] = org.data.VerkortVWap[2];
            newVar.data.VerkortVWap[3] = org.data.VerkortVWap[3];
            newVar.data.VerkortVWap[4] = org.data.VerkortVWap[4];

            newVar.data.HDiam[0] = org.data.HDiam[0];
            newVar.data.HDiam[1] = org.data.HDiam[1];
            newVar.data.HDiam[2] = org.data.HDiam[2];
            newVar.data.HDiam[3] = org.data.HDiam[3];
            newVar.data.HDiam[4] = org.data.HDiam[4];
            newVar.data.VDiam[0] = org.data.VDiam[0];
            newVar.data.VDiam[1] = org.data.VDiam[1];
            newVar.data.VDiam[2] = org.data.VDiam[2];
            newVar.data.VDiam[3] = org.data.VDiam[3];
            newVar.data.VDiam[4] = org.data.VDiam[4];

            // ElmType and GirderReinf close the list; they are also the last two values that
            // writeVarToEntity stores.
            newVar.data.ElmType = string.Copy(org.data.ElmType);
            newVar.data.GirderReinf = org.data.GirderReinf;

            return newVar;
        }

        /// <summary>
        /// Compares two sets field by field and returns false at the first difference. The fields
        /// checked are exactly the ones writeVarToEntity stores, so Index and storageData play no
        /// part, and two sets held in different storages can compare equal. Strings use
        /// string.Equals, which is ordinal and case-sensitive, so "Set1" and "SET1" differ.
        /// </summary>
        public static bool equal(ZP_Vars var1, ZP_Vars var2)
        {
            // A null string in var1 makes the Equals call throw a NullReferenceException, while a
            // null string in var2 only gives false.
            if (!var1.data.SetName.Equals(var2.data.SetName)) return false;
            if (!var1.data.Description.Equals(var2.data.Description)) return false;
            if (!var1.data.ToeslagMateriaal.Equals(var2.data.ToeslagMateriaal)) return false;
            // The Mk arrays go through extensionCommon.EqualArray, because Equals on a byte[] only
            // compares references and would call two identical copies different.
            if (!extensionCommon.EqualArray(var1.data.Mk1, var2.data.Mk1)) return false;
            if (!extensionCommon.EqualArray(var1.data.Mk2, var2.data.Mk2)) return false;
            if (!extensionCommon.EqualArray(var1.data.Mk3, var2.data.Mk3)) return false;
            if (!var1.data.SubOfSet.Equals(var2.data.SubOfSet)) return false;
            if (!var1.data.Pg.Equals(var2.data.Pg)) return false;
            // The int and char fields compare by value, so 0 and 1 for a Mil flag count as
            // different sets.
            if (!var1.data.MilTop.Equals(var2.data.MilTop)) return false;
            if (!var1.data.MilBottom.Equals(var2.data.MilBottom)) return false;
            if (!var1.data.MilAround.Equals(var2.data.MilAround)) return false;
            if (!var1.data.Distance[0].Equals(var2.data.Distance[0])) return false;
            if (!var1.data.Distance[1].Equals(var2.data.Distance[1])) return false;
            if (!var1.data.Distance[2].Equals(var2.data.Distance[2])) return false;
            if (!var1.data.Distance[3].Equals(var2.data.Distance[3])) return false;
            if (!var1.data.Distance[4].Equals(var2.data.Distance[4])) return false;
            if (!var1.data.Thickness[0].Equals(var2.data.Thickness[0])) return false;
            if (!var1.data.Thickness[1].Equals(var2.data.Thickness[1])) return false;
            if (!var1.data.Thickness[2].Equals(var2.data.Thickness[2])) return false;
            if (!var1.data.Thickness[3].Equals(var2.data.Thickness[3])) return false;
            if (!var1.data.Thickness[4].Equals(var2.data.Thickness[4])) return false;
            // Wcf and CWeight are doubles compared exactly; double.Equals also counts NaN as equal
            // to NaN, which == would not.
            if (!var1.data.Wcf[0].Equals(var2.data.Wcf[0])) return false;
            if (!var1.data.Wcf[1].Equals(var2.data.Wcf[1])) return false;
            if (!var1.data.Wcf[2].Equals(var2.data.Wcf[2])) return false;
            if (!var1.data.Wcf[3].Equals(var2.data.Wcf[3])) return false;
            if (!var1.data.Wcf[4].Equals(var2.data.Wcf[4])) return false;
            if (!var1.data.CWeight[0].Equals(var2.data.CWeight[0])) return false;
            if (!var1.data.CWeight[1].Equals(var2.data.CWeight[1])) return false;
            if (!var1.data.CWeight[2].Equals(var2.data.CWeight[2])) return false;
            if (!var1.data.CWeight[3].Equals(var2.data.CWeight[3])) return false;
            if (!var1.data.CWeight[4].Equals(var2.data.CWeight[4])) return false;
            if (!var1.data.StdWidth.Equals(var2.data.StdWidth)) return false;
            if (!var1.data.Iso.Equals(var2.data.Iso)) return false;
            if (!var1.data.CC1.Equals(var2.data.CC1)) return false;
            if (!var1.data.CC2.Equals(var2.data.CC2)) return false;
            if (!var1.data.CC3.Equals(var2.data.CC3)) return false;
            if (!var1.data.StartStress.Equals(var2.data.StartStress)) return false;
            if (!var1.data.PreStress.Equals(var2.data.PreStress)) return false;
            if (!var1.data.ReinfCode.Equals(var2.data.ReinfCode)) return false;
            if (!var1.data.StekLeft.Equals(var2.data.StekLeft)) return false;
            if (!var1.data.StekRight.Equals(var2.data.StekRight)) return false;
            if (!var1.data.Groved.Equals(var2.data.Groved)) return false;
            if (!var1.data.FixedSide.Equals(var2.data.FixedSide)) return false;
            if (!var1.data.Location.Equals(var2.data.Location)) return false;
            if (!var1.data.Mesh.Equals(var2.data.Mesh)) return false;
            if (!var1.data.GirderHgt[0].Equals(var2.data.GirderHgt[0])) return false;
            if (!var1.data.GirderHgt[1].Equals(var2.data.GirderHgt[1])) return false;
            if (!var1.data.GirderHgt[2].Equals(var2.data.GirderHgt[2])) return false;
            if (!var1.data.GirderHgt[3].Equals(var2.data.GirderHgt[3])) return false;
            if (!var1.data.GirderHgt[4].Equals(var2.data.GirderHgt[4])) return false;
            // Girder, GirderSystem and Quality entries rely on the Equals of their element types,
            // one slot at a time.
            if (!var1.data.Girder[0].Equals(var2.data.Girder[0])) return false;
            if (!var1.data.Girder[1].Equals(var2.data.Girder[1])) return false;
            if (!var1.data.Girder[2].Equals(var2.data.Girder[2])) return false;
            if (!var1.data.Girder[3].Equals(var2.data.Girder[3])) return false;
            if (!var1.data.Girder[4].Equals(var2.data.Girder[4])) return false;
            if (!var1.data.GirderSystem[0].Equals(var2.data.GirderSystem[0])) return false;
            if (!var1.data.GirderSystem[1].Equals(var2.data.GirderSystem[1])) return false;
            if (!var1.data.GirderSystem[2].Equals(var2.data.GirderSystem[2])) return false;
            if (!var1.data.GirderSystem[3].Equals(var2.data.GirderSystem[3])) return false;
            if (!var1.data.GirderSystem[4].Equals(var2.data.GirderSystem[4])) return false;
            if (!var1.data.Quality[0].Equals(var2.data.Quality[0])) return false;
            if (!var1.data.Quality[1].Equals(var2.data.Quality[1])) return false;
            if (!var1.data.Quality[2].Equals(var2.data.Quality[2])) return false;
            if (!var1.data.Quality[3].Equals(var2.data.Quality[3])) return false;
            if (!var1.data.Quality[4].Equals(var2.data.Quality[4])) return false;
            if (!var1.data.ProductCode.Equals(var2.data.ProductCode)) return false;
            if (!var1.data.CCB.Equals(var2.data.CCB)) return false;
            if (!var1.data.CCT.Equals(var2.data.CCT)) return false;
            if (!var1.data.CCL.Equals(var2.data.CCL)) return false;
            if (!var1.data.CCR.Equals(var2.data.CCR)) return false;
            // LMesh and CQual entries are compared the same way, for all five slots, including
            // slots beyond the layers actually in use.
            if (!var1.data.LMesh[0].Equals(var2.data.LMesh[0])) return false;
            if (!var1.data.LMesh[1].Equals(var2.data.LMesh[1])) return false;
            if (!var1.data.LMesh[2].Equals(var2.data.LMesh[2])) return false;
            if (!var1.data.LMesh[3].Equals(var2.data.LMesh[3])) return false;
            if (!var1.data.LMesh[4].Equals(var2.data.LMesh[4])) return false;
            if (!var1.data.CQual[0].Equals(var2.data.CQual[0])) return false;
            if (!var1.data.CQual[1].Equals(var2.data.CQual[1])) return false;
            if (!var1.data.CQual[2].Equals(var2.data.CQual[2])) return false;
            if (!var1.data.CQual[3].Equals(var2.data.CQual[3])) return false;
            if (!var1.data.CQual[4].Equals(var2.data.CQual[4])) return false;
            if (!var1.data.HWapS[0].Equals(var2.data.HWapS[0])) return false;
            if (!var1.data.HWapS[1].Equals(var2.data.HWapS[1])) return false;
            if (!var1.data.HWapS[2].Equals(var2.data.HWapS[2])) return false;
            if (!var1.data.HWapS[3].Equals(var2.data.HWapS[3])) return false;
            if (!var1.data.HWapS[4].Equals(var2.data.HWapS[4])) return false;
            if (!var1.data.VWapP[0].Equals(var2.data.VWapP[0])) return false;
            if (!var1.data.VWapP[1].Equals(var2.data.VWapP[1])) return false;
            if (!var1.data.VWapP[2].Equals(var2.data.VWapP[2])) return false;
            if (!var1.data.VWapP[3].Equals(var2.data.VWapP[3])) return false;
            if (!var1.data.VWapP[4].Equals(var2.data.VWapP[4])) return false;
            if (!var1.data.VWapS[0].Equals(var2.data.VWapS[0])) return false;
            if (!var1.data.VWapS[1].Equals(var2.data.VWapS[1])) return false;
            if (!var1.data.VWapS[2].Equals(var2.data.VWapS[2])) return false;
            if (!var1.data.VWapS[3].Equals(var2.data.VWapS[3])) return false;
            if (!var1.data.VWapS[4].Equals(var2.data.VWapS[4])) return false;
            if (!var1.data.VerkortHWap[0].Equals(var2.data.VerkortHWap[0])) return false;
            if (!var1.data.VerkortHWap[1].Equals(var2.data.VerkortHWap[1])) return false;
            if (!var1.data.VerkortHWap[2].Equals(var2.data.VerkortHWap[2])) return false;
            if (!var1.data.VerkortHWap[3].Equals(var2.data.VerkortHWap[3])) return false;
            if (!var1.data.VerkortHWap[4].Equals(var2.data.VerkortHWap[4])) return false;
            if (!var1.data.VerkortVWap[0].Equals(var2.data.VerkortVWap[0])) return false;
            if (!var1.data.VerkortVWap[1].Equals(var2.data.VerkortVWap[1])) return false;
            if (!var1.data.VerkortVWap[2].Equals(var2.data.VerkortVWap[2])) return false;
            if (!var1.data.VerkortVWap[3].Equals(var2.data.VerkortVWap[3])) return false;
            if (!var1.data.VerkortVWap[4].Equals(var2.data.VerkortVWap[4])) return false;

            // HDiam and VDiam are compared slot by slot as well, and ElmType and GirderReinf
            // finish the list.
            if (!var1.data.HDiam[0].Equals(var2.data.HDiam[0])) return false;
            if (!var1.data.HDiam[1].Equals(var2.data.HDiam[1])) return false;
            if (!var1.data.HDiam[2].Equals(var2.data.HDiam[2])) return false;
            if (!var1.data.HDiam[3].Equals(var2.data.HDiam[3])) return false;
            if (!var1.data.HDiam[4].Equals(var2.data.HDiam[4])) return false;
            if (!var1.data.VDiam[0].Equals(var2.data.VDiam[0])) return false;
            if (!var1.data.VDiam[1].Equals(var2.data.VDiam[1])) return false;
            if (!var1.data.VDiam[2].Equals(var2.data.VDiam[2])) return false;
            if (!var1.data.VDiam[3].Equals(var2.data.VDiam[3])) return false;
            if (!var1.data.VDiam[4].Equals(var2.data.VDiam[4])) return false;
            if (!var1.data.ElmType.Equals(var2.data.ElmType)) return false;
            if (!var1.data.GirderReinf.Equals(var2.data.GirderReinf)) return false;

            return true;
        }

        /// <summary>
        /// Loads sets from outside the model into the document. With no sets in the model and a pg
        /// given, it skips the dialog, overwrites and saves afterwards. Otherwise ReadVarsForm
        /// supplies pg, the mode and the save choice, and cancelling leaves the model untouched.
        /// The chosen mode decides which of three update paths runs inside one transaction.
        /// </summary>
        public static void readVars(Document document, string pg)
        {
            // Read once at the start: it decides whether the dialog is needed, and in
            // ReadAndKeepExisting it gives the keys to leave out.
            Dictionary<string, ZP_Vars> vars = readAllVarsFromModel(document);
            ReadVarsForm.Mode mode = ReadVarsForm.Mode.None;
            bool saveModel = false;
            // An empty model with pg == null still goes to the dialog, which can supply a pg
            // through readDlg.pg.
            if (vars.Count == 0 && pg != null)
            {
                saveModel = true;
                mode = ReadVarsForm.Mode.ReadAndOverwriteExisting;
            }
            else
            {
                ReadVarsForm readDlg = new ReadVarsForm();
                readDlg.pg = pg;
                if (readDlg.ShowDialog() != DialogResult.OK) return;
                // The dialog's pg replaces the argument, so sets are read for whatever pg the
                // dialog ends with.
                pg = readDlg.pg;
                saveModel = readDlg.saveModel;
                mode = readDlg.mode;
            }

            // Returning here, before the Transaction is created, keeps a choice of None from
            // opening and committing an empty transaction.
            if (mode == ReadVarsForm.Mode.None) return;

            // Every write below happens under this transaction. updateVarsToModelX creates,
            // deletes and writes DataStorage elements, which Revit only allows while a transaction
            // is open.
            Transaction transaction = new Transaction(document, "unnamed");
            transaction.Start(true, true, true);

            // Deletes every storage-based set before writing the new ones. Sets held on merkbol
            // instances stay, because updateVarsToModelX only deals with "ITC_VAR." storages.
            if (mode == ReadVarsForm.Mode.RemoveAndRead)
            {
                Dictionary<string, ZP_Vars> vars2 = Common.readAllVars(pg);
                updateVarsToModelX(document, vars2.Values, VarUtils.UpdateMode.RemoveAllAndRead);
            }

            // Drops from the fresh read every key already in the model, then writes with
            // KeepExisting, which also leaves existing storages alone. The removal only takes
            // effect where both dictionaries use the same key form; a model key "PG.SET1" removes
            // a fresh entry only if that entry is also keyed "PG.SET1".
            if (mode == ReadVarsForm.Mode.ReadAndKeepExisting)
            {
                Dictionary<string, ZP_Vars> vars2 = Common.readAllVars(pg);
                foreach (string key in vars.Keys)
                {
                    // Removing from vars2 while looping over vars is fine, because the loop walks
                    // the other dictionary.
                    if(vars2.ContainsKey(key)) vars2.Remove(key);
                }
                updateVarsToModelX(document, vars2.Values, VarUtils.UpdateMode.KeepExisting);
            }

            // This is also the path taken without a dialog. Each fresh set overwrites a storage
            // with the same Pg and SetName, or gets a new storage.
            if (mode == ReadVarsForm.Mode.ReadAndOverwriteExisting)
            {
                Dictionary<string, ZP_Vars> vars2 = Common.readAllVars(pg);
                updateVarsToModelX(document, vars2.Values, VarUtils.UpdateMode.OverwriteExisting);
            }

            // Commit comes before Save because Revit does not save a document while a transaction
            // is open.
            transaction.Commit();

            // PathName is empty for a document that has never been saved to a file, and Save needs
            // a file, so such a document stays unsaved even when saveModel is set.
            if (saveModel && document.PathName.Length > 0)
            {
                document.Save();
            }
        }

        /// <summary>
        /// Registers the schema with one simple field per stored value. The names and types here
        /// must match the Get and Set calls in readVarFromEntity and writeVarToEntity exactly, or
        /// those calls fail. Once a schema with VAR_GUID exists, its definition cannot change, so
        /// adding or retyping a field needs a new GUID. getSchema calls this only after Lookup has
        /// found nothing.
        /// </summary>
        public static void createSchema()
        {
            SchemaBuilder schemaBuilder = new SchemaBuilder(VAR_GUID);
            // Public read and write access means add-ins other than the one with vendor id "ITC_"
            // can also read and change these entities.
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
            schemaBuilder.SetVendorId("ITC_");
            schemaBuilder.SetSchemaName("ITC_VARS");

            schemaBuilder.AddSimpleField("SETNAME", typeof(string));
            schemaBuilder.AddSimpleField("DESC", typeof(string));
            // AGGREGATE holds ToeslagMateriaal; both readVarFromEntity and writeVarToEntity use
            // this name for it.
            schemaBuilder.AddSimpleField("AGGREGATE", typeof(string));
            // MK1 to MK3 are string fields because the byte arrays are stored as Base64 text.
            schemaBuilder.AddSimpleField("MK1", typeof(string));
            schemaBuilder.AddSimpleField("MK2", typeof(string));
            schemaBuilder.AddSimpleField("MK3", typeof(string));
            schemaBuilder.AddSimpleField("SUBOFSET", typeof(string));
            schemaBuilder.AddSimpleField("PG", typeof(string));
            schemaBuilder.AddSimpleField("MILTOP", typeof(int));
            schemaBuilder.AddSimpleField("MILBOTTOM", typeof(int));
            schemaBuilder.AddSimpleField("MILAROUND", typeof(int));

            // Each per-layer array gets five fields, with the letters A to E standing for slots 0
            // to 4.
            schemaBuilder.AddSimpleField("DISTANCE_A", typeof(int));
            schemaBuilder.AddSimpleField("DISTANCE_B", typeof(int));
            schemaBuilder.AddSimpleField("DISTANCE_C", typeof(int));
            schemaBuilder.AddSimpleField("DISTANCE_D", typeof(int));
            schemaBuilder.AddSimpleField("DISTANCE_E", typeof(int));

            schemaBuilder.AddSimpleField("THICKNESS_A", typeof(int));
            schemaBuilder.AddSimpleField("THICKNESS_B", typeof(int));
            schemaBuilder.AddSimpleField("THICKNESS_C", typeof(int));
            schemaBuilder.AddSimpleField("THICKNESS_D", typeof(int));
            schemaBuilder.AddSimpleField("THICKNESS_E", typeof(int));

            // A double field needs a unit type. UT_Custom here pairs with the DUT_CUSTOM passed in
            // every Get and Set of these fields.
            schemaBuilder.AddSimpleField("WCF_A", typeof(double)).SetUnitType(UnitType.UT_Custom);
            schemaBuilder.AddSimpleField("WCF_B", typeof(double)).SetUnitType(UnitType.UT_Custom);
            schemaBuilder.AddSimpleField("WCF_C", typeof(double)).SetUnitType(UnitType.UT_Custom);
            schemaBuilder.AddSimpleField("WCF_D", typeof(double)).SetUnitType(UnitType.UT_Custom);
            schemaBuilder.AddSimpleField("WCF_E", typeof(double)).SetUnitType(UnitType.UT_Custom);
            schemaBuilder.AddSimpleField("CWEIGHT_A", typeof(double)).SetUnitType(UnitType.UT_Custom);
            schemaBuilder.AddSimpleField("CWEIGHT_B", typeof(double)).SetUnitType(UnitType.UT_Custom);
            schemaBuilder.AddSimpleField("CWEIGHT_C", typeof(double)).SetUnitType(UnitType.UT_Custom);
            schemaBuilder.AddSimpleField("CWEIGHT_D", typeof(double)).SetUnitType(UnitType.UT_Custom);
            schemaBuilder.AddSimpleField("CWEIGHT_E", typeof(double)).SetUnitType(UnitType.UT_Custom);

            schemaBuilder.AddSimpleField("STDWIDTH", typeof(int));
            schemaBuilder.AddSimpleField("ISO", typeof(string));
            schemaBuilder.AddSimpleField("CC1", typeof(int));
            schemaBuilder.AddSimpleField("CC2", typeof(int));
            schemaBuilder.AddSimpleField("CC3", typeof(int));

            // STARTPRESTRESS holds StartStress; the field name and the member name differ, but
            // both read and write use this pairing.
            schemaBuilder.AddSimpleField("STARTPRESTRESS", typeof(int));
            schemaBuilder.AddSimpleField("PRESTRESS", typeof(string));
            schemaBuilder.AddSimpleField("REINFCODE", typeof(string));
            schemaBuilder.AddSimpleField("STEKLEFT", typeof(int));
            schemaBuilder.AddSimpleField("STEKRIGHT", typeof(int));

            // FIXEDSIDE is a string because the char FixedSide is stored as a one-character
            // string.
            schemaBuilder.AddSimpleField("GROVED", typeof(int));
            schemaBuilder.AddSimpleField("FIXEDSIDE", typeof(string));
            schemaBuilder.AddSimpleField("LOCATION", typeof(int));
            schemaBuilder.AddSimpleField("MESH", typeof(string));

            schemaBuilder.AddSimpleField("GIRDERHGT_A", typeof(int));
            schemaBuilder.AddSimpleField("GIRDERHGT_B", typeof(int));
            schemaBuilder.AddSimpleField("GIRDERHGT_C", typeof(int));
            schemaBuilder.AddSimpleField("GIRDERHGT_D", typeof(int));
            schemaBuilder.AddSimpleField("GIRDERHGT_E", typeof(int));

            schemaBuilder.AddSimpleField("GIRDER_A", typeof(string));
            schemaBuilder.AddSimpleField("GIRDER_B", typeof(string));
            schemaBuilder.AddSimpleField("GIRDER_C", typeof(string));
            schemaBuilder.AddSimpleField("GIRDER_D", typeof(string));
            schemaBuilder.AddSimpleField("GIRDER_E", typeof(string));

            schemaBuilder.AddSimpleField("GIRDERSYSTEM_A", typeof(string));
            schemaBuilder.AddSimpleField("GIRDERSYSTEM_B", typeof(string));
            schemaBuilder.AddSimpleField("GIRDERSYSTEM_C", typeof(string));
            schemaBuilder.AddSimpleField("GIRDERSYSTEM_D", typeof(string));
            schemaBuilder.AddSimpleField("GIRDERSYSTEM_E", typeof(string));

            schemaBuilder.AddSimpleField("QUALITY_A", typeof(string));
            schemaBuilder.AddSimpleField("QUALITY_B", typeof(string));
            schemaBuilder.AddSimpleField("QUALITY_C", typeof(string));
            schemaBuilder.AddSimpleField("QUALITY_D", typeof(string));
            schemaBuilder.AddSimpleField("QUALITY_E", typeof(string));

            schemaBuilder.AddSimpleField("PRODUCTCODE", typeof(string));

            // CCB to CCR are int fields, although readVarFromEntity narrows them to short.
            schemaBuilder.AddSimpleField("CCB", typeof(int));
            schemaBuilder.AddSimpleField("CCT", typeof(int));
            schemaBuilder.AddSimpleField("CCL", typeof(int));
            schemaBuilder.AddSimpleField("CCR", typeof(int));

            schemaBuilder.AddSimpleField("LMESH_A", typeof(string));
            schemaBuilder.AddSimpleField("LMESH_B", typeof(string));
            schemaBuilder.AddSimpleField("LMESH_C", typeof(string));
            schemaBuilder.AddSimpleField("LMESH_D", typeof(string));
            schemaBuilder.AddSimpleField("LMESH_E", typeof(string));

            schemaBuilder.AddSimpleField("CQUAL_A", typeof(string));
            schemaBuilder.AddSimpleField("CQUAL_B", typeof(string));
            schemaBuilder.AddSimpleField("CQUAL_C", typeof(string));
            schemaBuilder.AddSimpleField("CQUAL_D", typeof(string));
            schemaBuilder.AddSimpleField("CQUAL_E", typeof(string));

            schemaBuilder.AddSimpleField("HWAPS_A", typeof(int));
            schemaBuilder.AddSimpleField("HWAPS_B", typeof(int));
            schemaBuilder.AddSimpleField("HWAPS_C", typeof(int));
            schemaBuilder.AddSimpleField("HWAPS_D", typeof(int));
            schemaBuilder.AddSimpleField("HWAPS_E", typeof(int));

            // HWAPP_A to HWAPP_E hold the VWapP array. Both readVarFromEntity and writeVarToEntity
            // use these names for it, so any rename has to change both.
            schemaBuilder.AddSimpleField("HWAPP_A", typeof(int));
            schemaBuilder.AddSimpleField("HWAPP_B", typeof(int));
            schemaBuilder.AddSimpleField("HWAPP_C", typeof(int));
            schemaBuilder.AddSimpleField("HWAPP_D", typeof(int));
            schemaBuilder.AddSimpleField("HWAPP_E", typeof(int));

            schemaBuilder.AddSimpleField("VWAPS_A", typeof(int));
            schemaBuilder.AddSimpleField("VWAPS_B", typeof(int));
            schemaBuilder.AddSimpleField("VWAPS_C", typeof(int));
            schemaBuilder.AddSimpleField("VWAPS_D", typeof(int));
            schemaBuilder.AddSimpleField("VWAPS_E", typeof(int));

            schemaBuilder.AddSimpleField("VERKORTHWAP_A", typeof(int));
            schemaBuilder.AddSimpleField("VERKORTHWAP_B", typeof(int));
            schemaBuilder.AddSimpleField("VERKORTHWAP_C", typeof(int));
            schemaBuilder.AddSimpleField("VERKORTHWAP_D", typeof(int));
            schemaBuilder.AddSimpleField("VERKORTHWAP_E", typeof(int));

            schemaBuilder.AddSimpleField("VERKORTVWAP_A", typeof(int));
            schemaBuilder.AddSimpleField("VERKORTVWAP_B", typeof(int));
            schemaBuilder.AddSimpleField("VERKORTVWAP_C", typeof(int));
            schemaBuilder.AddSimpleField("VERKORTVWAP_D", typeof(int));
            schemaBuilder.AddSimpleField("VERKORTVWAP_E", typeof(int));

            schemaBuilder.AddSimpleField("HDIAM_A", typeof(int));
            schemaBuilder.AddSimpleField("HDIAM_B", typeof(int));
            schemaBuilder.AddSimpleField("HDIAM_C", typeof(int));
            schemaBuilder.AddSimpleField("HDIAM_D", typeof(int));
            schemaBuilder.AddSimpleField("HDIAM_E", typeof(int));

            schemaBuilder.AddSimpleField("VDIAM_A", typeof(int));
            schemaBuilder.AddSimpleField("VDIAM_B", typeof(int));
            schemaBuilder.AddSimpleField("VDIAM_C", typeof(int));
            schemaBuilder.AddSimpleField("VDIAM_D", typeof(int));
            schemaBuilder.AddSimpleField("VDIAM_E", typeof(int));
            schemaBuilder.AddSimpleField("ELMTYPE", typeof(string));

            // GIRDERREINF is a string for the same one-character reason as FIXEDSIDE.
            schemaBuilder.AddSimpleField("GIRDERREINF", typeof(string));
            // EXTRA0 to EXTRA7 are defined but neither read nor written in this class. Having them
            // in the schema allows values to be stored there without changing the definition or
            // the GUID.
            schemaBuilder.AddSimpleField("EXTRA0", typeof(string));
            schemaBuilder.AddSimpleField("EXTRA1", typeof(string));
            schemaBuilder.AddSimpleField("EXTRA2", typeof(string));
            schemaBuilder.AddSimpleField("EXTRA3", typeof(string));
            schemaBuilder.AddSimpleField("EXTRA4", typeof(string));
            schemaBuilder.AddSimpleField("EXTRA5", typeof(string));
            schemaBuilder.AddSimpleField("EXTRA6", typeof(string));
            schemaBuilder.AddSimpleField("EXTRA7", typeof(string));
          
            // Finish registers the schema. The Schema it returns is not kept here, which is why
            // getSchema looks it up again.
            schemaBuilder.Finish();
        }

        /// <summary>
        /// Rebuilds a set from an entity of this schema, reversing writeVarToEntity field by field:
        /// Base64 text back to Mk arrays, one-character strings back to chars, and int fields
        /// narrowed where the set holds shorts. Index and storageData stay as a new ZP_Vars has
        /// them. The entity must be valid and of this schema, or the Get calls fail;
        /// getVarFromModel turns that failure into null.
        /// </summary>
        public static ZP_Vars readVarFromEntity(Entity entity)
        {
            // The per-layer arrays filled by index below come from the ZP_Vars constructor and
            // must have at least five slots.
            ZP_Vars result = new ZP_Vars();


            result.data.SetName = entity.Get<string>("SETNAME");
            result.data.Description = entity.Get<string>("DESC");
            result.data.ToeslagMateriaal = entity.Get<string>("AGGREGATE");
            // FromBase64String throws a FormatException on text that is not valid Base64, and an
            // empty string gives an empty array.
            result.data.Mk1 = Convert.FromBase64String(entity.Get<string>("MK1"));
            result.data.Mk2 = Convert.FromBase64String(entity.Get<string>("MK2"));
            result.data.Mk3 = Convert.FromBase64String(entity.Get<string>("MK3"));
            result.data.SubOfSet = entity.Get<string>("SUBOFSET");
            result.data.Pg = entity.Get<string>("PG");
            result.data.MilTop = entity.Get<int>("MILTOP");
            result.data.MilBottom = entity.Get<int>("MILBOTTOM");
            result.data.MilAround = entity.Get<int>("MILAROUND");

            result.data.Distance[0] = entity.Get<int>("DISTANCE_A");
            result.data.Distance[1] = entity.Get<int>("DISTANCE_B");
            result.data.Distance[2] = entity.Get<int>("DISTANCE_C");
            result.data.Distance[3] = entity.Get<int>("DISTANCE_D");
            result.data.Distance[4] = entity.Get<int>("DISTANCE_E");

            result.data.Thickness[0] = entity.Get<int>("THICKNESS_A");
            result.data.Thickness[1] = entity.Get<int>("THICKNESS_B");
            result.data.Thickness[2] = entity.Get<int>("THICKNESS_C");
            result.data.Thickness[3] = entity.Get<int>("THICKNESS_D");
            result.data.Thickness[4] = entity.Get<int>("THICKNESS_E");

            // DUT_CUSTOM matches the UT_Custom unit type from createSchema, so the double comes
            // back as it was stored.
            result.data.Wcf[0] = entity.Get<double>("WCF_A", DisplayUnitType.DUT_CUSTOM);
            result.data.Wcf[1] = entity.Get<double>("WCF_B", DisplayUnitType.DUT_CUSTOM);
            result.data.Wcf[2] = entity.Get<double>("WCF_C", DisplayUnitType.DUT_CUSTOM);
            result.data.Wcf[3] = entity.Get<double>("WCF_D", DisplayUnitType.DUT_CUSTOM);
            result.data.Wcf[4] = entity.Get<double>("WCF_E", DisplayUnitType.DUT_CUSTOM);

            result.data.CWeight[0] = entity.Get<double>("CWEIGHT_A", DisplayUnitType.DUT_CUSTOM);
            result.data.CWeight[1] = entity.Get<double>("CWEIGHT_B", DisplayUnitType.DUT_CUSTOM);
            result.data.CWeight[2] = entity.Get<double>("CWEIGHT_C", DisplayUnitType.DUT_CUSTOM);
            result.data.CWeight[3] = entity.Get<double>("CWEIGHT_D", DisplayUnitType.DUT_CUSTOM);
            result.data.CWeight[4] = entity.Get<double>("CWEIGHT_E", DisplayUnitType.DUT_CUSTOM);

            result.data.StdWidth = entity.Get<int>("STDWIDTH");
            result.data.Iso = entity.Get<string>("ISO");
            result.data.CC1 = entity.Get<int>("CC1");
            result.data.CC2 = entity.Get<int>("CC2");
            result.data.CC3 = entity.Get<int>("CC3");

            result.data.StartStress = entity.Get<int>("STARTPRESTRESS");
            result.data.PreStress = entity.Get<string>("PRESTRESS");
            result.data.ReinfCode = entity.Get<string>("REINFCODE");
            result.data.StekLeft = entity.Get<int>("STEKLEFT");
            result.data.StekRight = entity.Get<int>("STEKRIGHT");

            result.data.Groved = entity.Get<int>("GROVED");
            // FixedSide is stored as char.ToString(), so it is normally one character; an empty
            // value falls back to a space. For example, "L" gives 'L' and "" gives ' '.
            string fside = entity.Get<string>("FIXEDSIDE");
            if (fside.Length > 0)
                result.data.FixedSide = fside[0];
            else
                result.data.FixedSide = ' ';
            result.data.Location = entity.Get<int>("LOCATION");
            result.data.Mesh = entity.Get<string>("MESH");

            result.data.GirderHgt[0] = entity.Get<int>("GIRDERHGT_A");
            result.data.GirderHgt[1] = entity.Get<int>("GIRDERHGT_B");
            result.data.GirderHgt[2] = entity.Get<int>("GIRDERHGT_C");
            result.data.GirderHgt[3] = entity.Get<int>("GIRDERHGT_D");
            result.data.GirderHgt[4] = entity.Get<int>("GIRDERHGT_E");

            result.data.Girder[0] = (S8)entity.Get<string>("GIRDER_A");
            result.data.Girder[1] = (S8)entity.Get<string>("GIRDER_B");
            result.data.Girder[2] = (S8)entity.Get<string>("GIRDER_C");
            result.data.Girder[3] = (S8)entity.Get<string>("GIRDER_D");
            result.data.Girder[4] = (S8)entity.Get<string>("GIRDER_E");
            result.data.GirderSystem[0] = (S20)entity.Get<string>("GIRDERSYSTEM_A");
            result.data.GirderSystem[1] = (S20)entity.Get<string>("GIRDERSYSTEM_B");
            result.data.GirderSystem[2] = (S20)entity.Get<string>("GIRDERSYSTEM_C");
            result.data.GirderSystem[3] = (S20)entity.Get<string>("GIRDERSYSTEM_D");
            result.data.GirderSystem[4] = (S20)entity.Get<string>("GIRDERSYSTEM_E");
            result.data.Quality[0] = (S10)entity.Get<string>("QUALITY_A");
            result.data.Quality[1] = (S10)entity.Get<string>("QUALITY_B");
            result.data.Quality[2] = (S10)entity.Get<string>("QUALITY_C");
            result.data.Quality[3] = (S10)entity.Get<string>("QUALITY_D");
            result.data.Quality[4] = (S10)entity.Get<string>("QUALITY_E");

            result.data.ProductCode = entity.Get<string>("PRODUCTCODE");

            // The int is cast to short without a range check. In the default unchecked context a
            // stored 40000 would come back as -25536, while values written from a short always
            // fit.
            result.data.CCB = (short)entity.Get<int>("CCB");
            result.data.CCT = (short)entity.Get<int>("CCT");
            result.data.CCL = (short)entity.Get<int>("CCL");
            result.data.CCR = (short)entity.Get<int>("CCR");

            result.data.LMesh[0] = (S8)entity.Get<string>("LMESH_A");
            result.data.LMesh[1] = (S8)entity.Get<string>("LMESH_B");
            result.data.LMesh[2] = (S8)entity.Get<string>("LMESH_C");
            result.data.LMesh[3] = (S8)entity.Get<string>("LMESH_D");
            result.data.LMesh[4] = (S8)entity.Get<string>("LMESH_E");
 
            result.data.CQual[0] = (S10)entity.Get<string>("CQUAL_A");
            result.data.CQual[1] = (S10)entity.Get<string>("CQUAL_B");
            result.data.CQual[2] = (S10)entity.Get<string>("CQUAL_C");
            result.data.CQual[3] = (S10)entity.Get<string>("CQUAL_D");
            result.data.CQual[4] = (S10)entity.Get<string>("CQUAL_E");

            result.data.HWapS[0] = entity.Get<int>("HWAPS_A");
            result.data.HWapS[1] = entity.Get<int>("HWAPS_B");
            result.data.HWapS[2] = entity.Get<int>("HWAPS_C");
            result.data.HWapS[3] = entity.Get<int>("HWAPS_D");
            result.data.HWapS[4] = entity.Get<int>("HWAPS_E");

            // VWapP is read from the HWAPP_ fields, matching where writeVarToEntity puts it.
            result.data.VWapP[0] = entity.Get<int>("HWAPP_A");
            result.data.VWapP[1] = entity.Get<int>("HWAPP_B");
            result.data.VWapP[2] = entity.Get<int>("HWAPP_C");
            result.data.VWapP[3] = entity.Get<int>("HWAPP_D");
            result.data.VWapP[4] = entity.Get<int>("HWAPP_E");

            result.data.VWapS[0] = entity.Get<int>("VWAPS_A");
            result.data.VWapS[1] = entity.Get<int>("VWAPS_B");
            result.data.VWapS[2] = entity.Get<int>("VWAPS_C");
            result.data.VWapS[3] = entity.Get<int>("VWAPS_D");
            result.data.VWapS[4] = entity.Get<int>("VWAPS_E");

            result.data.VerkortHWap[0] = entity.Get<int>("VERKORTHWAP_A");
            result.data.VerkortHWap[1] = entity.Get<int>("VERKORTHWAP_B");
            result.data.VerkortHWap[2] = entity.Get<int>("VERKORTHWAP_C");
            result.data.VerkortHWap[3] = entity.Get<int>("VERKORTHWAP_D");
            result.data.VerkortHWap[4] = entity.Get<int>("VERKORTHWAP_E");

            result.data.VerkortVWap[0] = entity.Get<int>("VERKORTVWAP_A");
            result.data.VerkortVWap[1] = entity.Get<int>("VERKORTVWAP_B");
            result.data.VerkortVWap[2] = entity.Get<int>("VERKORTVWAP_C");
            result.data.VerkortVWap[3] = entity.Get<int>("VERKORTVWAP_D");
            result.data.VerkortVWap[4] = entity.Get<int>("VERKORTVWAP_E");

            result.data.HDiam[0] = entity.Get<int>("HDIAM_A");
            result.data.HDiam[1] = entity.Get<int>("HDIAM_B");
            result.data.HDiam[2] = entity.Get<int>("HDIAM_C");
            result.data.HDiam[3] = entity.Get<int>("HDIAM_D");
            result.data.HDiam[4] = entity.Get<int>("HDIAM_E");

            result.data.VDiam[0] = entity.Get<int>("VDIAM_A");
            result.data.VDiam[1] = entity.Get<int>("VDIAM_B");
            result.data.VDiam[2] = entity.Get<int>("VDIAM_C");
            result.data.VDiam[3] = entity.Get<int>("VDIAM_D");
            result.data.VDiam[4] = entity.Get<int>("VDIAM_E");
            result.data.ElmType = entity.Get<string>("ELMTYPE");
            // GIRDERREINF follows the same one-character rule as FIXEDSIDE, so "" gives ' '.
            string greinf = entity.Get<string>("GIRDERREINF");
            if (greinf.Length > 0)
                result.data.GirderReinf = greinf[0];
            else
                result.data.GirderReinf = ' ';

            return result;
        }

        /// <summary>
        /// Collects every set in the model. Storage-based sets are keyed by their storage name
        /// minus the "ITC_VAR." prefix, which is 8 characters. For example "ITC_VAR.PG.SET1" gives
        /// the key "PG.SET1". Sets held on merkbol instances are keyed by their bare SetName, which
        /// setVarMerkbol makes "*" for each of them, so they share one entry and the last one read
        /// is kept there.
        /// </summary>
        public static Dictionary<string, ZP_Vars> readAllVarsFromModel(Document document)
        {
            Dictionary<string, ZP_Vars> result = new Dictionary<string, ZP_Vars>();

            Schema schema = getSchema();
            // Without a schema there are no entities to read, so the empty dictionary is returned.
            if (schema == null) return result;

            // Only DataStorage elements whose names start with "ITC_VAR." are read. Each must
            // carry a valid entity of this schema, because nothing checks it before
            // readVarFromEntity.
            var storages = DataStorageManager.getDataStorageWithPrefix(document, "ITC_VAR.");
            foreach (var storage in storages.Values)
            {
                ZP_Vars var = VarUtils.readVarFromEntity(DataStorageManager.getEntity(storage, schema));
                result.Add(storage.Name.Substring(8), var);
            }

            // Now check merkbollen
            var merkbols = Filter.classType<FamilyInstance>(document).getList((FamilyInstance i) =>
            {
                // Family instances whose Name passes startsWithI("merkbol") are candidates; the
                // rest of the model's instances are ignored.
                return i.Name.startsWithI("merkbol");
            });

            foreach (FamilyInstance instance in merkbols)
            {
                // GetEntity returns an invalid entity, not null, when the element has none of this
                // schema, so the IsValid test is what skips instances without a set.
                Entity entity = instance.GetEntity(schema);
                if (entity != null && entity.IsValid())
                {
                    ZP_Vars var = readVarFromEntity(entity);
                    // The indexer is used instead of Add, so a merkbol set replaces any entry with
                    // the same key, even a storage-based one, instead of throwing.
                    if (var != null)
                        result[var.data.SetName] = var;
                }
            }

            return result;
        }

        /// <summary>
        /// Removes this schema's entity from the element while keeping the element itself. Like
        /// every change to the document, it needs an open transaction.
        /// </summary>
        public static void deleteVarEntity(Element element)
        {
            Schema schema = getSchema();
            if (schema == null) return;
            element.DeleteEntity(schema);
        }

        /// <summary>
        /// Writes every stored field of var into the element's entity of this schema, reusing the
        /// current entity or starting a blank one. The changes reach the element only through
        /// SetEntity at the end, so an exception in any Set leaves the element's stored data as it
        /// was. Needs an open transaction.
        /// </summary>
        public static void writeVarToEntity(Element element, ZP_Vars var)
        {
            Schema schema = getSchema();
            if (schema == null) return;

            Entity entity = element.GetEntity(schema);
            // An element without an entity of this schema yields an invalid one rather than null,
            // so both cases lead to a new Entity.
            if (entity == null || !entity.IsValid())
                entity = new Entity(schema);

            entity.Set<string>("SETNAME", var.data.SetName);
            entity.Set<string>("DESC", var.data.Description);
            entity.Set<string>("AGGREGATE", var.data.ToeslagMateriaal);
            // The byte arrays go in as Base64 text because the fields are strings;
            // readVarFromEntity decodes them back to the same bytes.
            entity.Set<string>("MK1", Convert.ToBase64String(var.data.Mk1));
            entity.Set<string>("MK2", Convert.ToBase64String(var.data.Mk2));
            entity.Set<string>("MK3", Convert.ToBase64String(var.data.Mk3));
            entity.Set<string>("SUBOFSET", var.data.SubOfSet);
            entity.Set<string>("PG", var.data.Pg);
            entity.Set<int>("MILTOP", var.data.MilTop);
            entity.Set<int>("MILBOTTOM", var.data.MilBottom);
            entity.Set<int>("MILAROUND", var.data.MilAround);

            entity.Set<int>("DISTANCE_A", var.data.Distance[0]);
            entity.Set<int>("DISTANCE_B", var.data.Distance[1]);
            entity.Set<int>("DISTANCE_C", var.data.Distance[2]);
            entity.Set<int>("DISTANCE_D", var.data.Distance[3]);
            entity.Set<int>("DISTANCE_E", var.data.Distance[4]);

            entity.Set<int>("THICKNESS_A", var.data.Thickness[0]);
            entity.Set<int>("THICKNESS_B", var.data.Thickness[1]);
            entity.Set<int>("THICKNESS_C", var.data.Thickness[2]);
            entity.Set<int>("THICKNESS_D", var.data.Thickness[3]);
            entity.Set<int>("THICKNESS_E", var.data.Thickness[4]);

            // The unit passed here has to match the UT_Custom set for these fields in
            // createSchema.
            entity.Set<double>("WCF_A", var.data.Wcf[0], DisplayUnitType.DUT_CUSTOM);
            entity.Set<double>("WCF_B", var.data.Wcf[1], DisplayUnitType.DUT_CUSTOM);
            entity.Set<double>("WCF_C", var.data.Wcf[2], DisplayUnitType.DUT_CUSTOM);
            entity.Set<double>("WCF_D", var.data.Wcf[3], DisplayUnitType.DUT_CUSTOM);
            entity.Set<double>("WCF_E", var.data.Wcf[4], DisplayUnitType.DUT_CUSTOM);
            entity.Set<double>("CWEIGHT_A", var.data.CWeight[0], DisplayUnitType.DUT_CUSTOM);
            entity.Set<double>("CWEIGHT_B", var.data.CWeight[1], DisplayUnitType.DUT_CUSTOM);
            entity.Set<double>("CWEIGHT_C", var.data.CWeight[2], DisplayUnitType.DUT_CUSTOM);
            entity.Set<double>("CWEIGHT_D", var.data.CWeight[3], DisplayUnitType.DUT_CUSTOM);
            entity.Set<double>("CWEIGHT_E", var.data.CWeight[4], DisplayUnitType.DUT_CUSTOM);

            entity.Set<int>("STDWIDTH", var.data.StdWidth);
            entity.Set<string>("ISO", var.data.Iso);
            entity.Set<int>("CC1", var.data.CC1);
            entity.Set<int>("CC2", var.data.CC2);
            entity.Set<int>("CC3", var.data.CC3);

            entity.Set<int>("STARTPRESTRESS", var.data.StartStress);
            entity.Set<string>("PRESTRESS", var.data.PreStress);
            entity.Set<string>("REINFCODE", var.data.ReinfCode);
            entity.Set<int>("STEKLEFT", var.data.StekLeft);
            entity.Set<int>("STEKRIGHT", var.data.StekRight);

            entity.Set<int>("GROVED", var.data.Groved);
            // A char becomes a one-character string, so 'L' gives "L"; readVarFromEntity takes the
            // first character back.
            entity.Set<string>("FIXEDSIDE", var.data.FixedSide.ToString());
            entity.Set<int>("LOCATION", var.data.Location);
            entity.Set<string>("MESH", var.data.Mesh);
            entity.Set<int>("GIRDERHGT_A", var.data.GirderHgt[0]);
            entity.Set<int>("GIRDERHGT_B", var.data.GirderHgt[1]);
            entity.Set<int>("GIRDERHGT_C", var.data.GirderHgt[2]);
            entity.Set<int>("GIRDERHGT_D", var.data.GirderHgt[3]);
            entity.Set<int>("GIRDERHGT_E", var.data.GirderHgt[4]);
            entity.Set<string>("GIRDER_A", (string)var.data.Girder[0]);
            entity.Set<string>("GIRDER_B", (string)var.data.Girder[1]);
            entity.Set<string>("GIRDER_C", (string)var.data.Girder[2]);
            entity.Set<string>("GIRDER_D", (string)var.data.Girder[3]);
            entity.Set<string>("GIRDER_E", (string)var.data.Girder[4]);
            entity.Set<string>("GIRDERSYSTEM_A", (string)var.data.GirderSystem[0]);
            entity.Set<string>("GIRDERSYSTEM_B", (string)var.data.GirderSystem[1]);
            entity.Set<string>("GIRDERSYSTEM_C", (string)var.data.GirderSystem[2]);
            entity.Set<string>("GIRDERSYSTEM_D", (string)var.data.GirderSystem[3]);
            entity.Set<string>("GIRDERSYSTEM_E", (string)var.data.GirderSystem[4]);
            entity.Set<string>("QUALITY_A", (string)var.data.Quality[0]);
            entity.Set<string>("QUALITY_B", (string)var.data.Quality[1]);
            entity.Set<string>("QUALITY_C", (string)var.data.Quality[2]);
            entity.Set<string>("QUALITY_D", (string)var.data.Quality[3]);
            entity.Set<string>("QUALITY_E", (string)var.data.Quality[4]);

            entity.Set<string>("PRODUCTCODE", var.data.ProductCode);

            // The short values widen to int without any loss.
            entity.Set<int>("CCB", var.data.CCB);
            entity.Set<int>("CCT", var.data.CCT);
            entity.Set<int>("CCL", var.data.CCL);
            entity.Set<int>("CCR", var.data.CCR);
            entity.Set<string>("LMESH_A", (string)var.data.LMesh[0]);
            entity.Set<string>("LMESH_B", (string)var.data.LMesh[1]);
            entity.Set<string>("LMESH_C", (string)var.data.LMesh[2]);
            entity.Set<string>("LMESH_D", (string)var.data.LMesh[3]);
            entity.Set<string>("LMESH_E", (string)var.data.LMesh[4]);
            entity.Set<string>("CQUAL_A", (string)var.data.CQual[0]);
            entity.Set<string>("CQUAL_B", (string)var.data.CQual[1]);
            entity.Set<string>("CQUAL_C", (string)var.data.CQual[2]);
            entity.Set<string>("CQUAL_D", (string)var.data.CQual[3]);
            entity.Set<string>("CQUAL_E", (string)var.data.CQual[4]);
            entity.Set<int>("HWAPS_A", var.data.HWapS[0]);
            entity.Set<int>("HWAPS_B", var.data.HWapS[1]);
            entity.Set<int>("HWAPS_C", var.data.HWapS[2]);
            entity.Set<int>("HWAPS_D", var.data.HWapS[3]);
            entity.Set<int>("HWAPS_E", var.data.HWapS[4]);
            // VWapP goes into the HWAPP_ fields, where readVarFromEntity reads it back.
            entity.Set<int>("HWAPP_A", var.data.VWapP[0]);
            entity.Set<int>("HWAPP_B", var.data.VWapP[1]);
            entity.Set<int>("HWAPP_C", var.data.VWapP[2]);
            entity.Set<int>("HWAPP_D", var.data.VWapP[3]);
            entity.Set<int>("HWAPP_E", var.data.VWapP[4]);
            entity.Set<int>("VWAPS_A", var.data.VWapS[0]);
            entity.Set<int>("VWAPS_B", var.data.VWapS[1]);
            entity.Set<int>("VWAPS_C", var.data.VWapS[2]);
            entity.Set<int>("VWAPS_D", var.data.VWapS[3]);
            entity.Set<int>("VWAPS_E", var.data.VWapS[4]);
            entity.Set<int>("VERKORTHWAP_A", var.data.VerkortHWap[0]);
            entity.Set<int>("VERKORTHWAP_B", var.data.VerkortHWap[1]);
            entity.Set<int>("VERKORTHWAP_C", var.data.VerkortHWap[2]);
            entity.Set<int>("VERKORTHWAP_D", var.data.VerkortHWap[3]);
            entity.Set<int>("VERKORTHWAP_E", var.data.VerkortHWap[4]);
            entity.Set<int>("VERKORTVWAP_A", var.data.VerkortVWap[0]);
            entity.Set<int>("VERKORTVWAP_B", var.data.VerkortVWap[1]);
            entity.Set<int>("VERKORTVWAP_C", var.data.VerkortVWap[2]);
            entity.Set<int>("VERKORTVWAP_D", var.data.VerkortVWap[3]);
            entity.Set<int>("VERKORTVWAP_E", var.data.VerkortVWap[4]);
            entity.Set<int>("HDIAM_A", var.data.HDiam[0]);
            entity.Set<int>("HDIAM_B", var.data.HDiam[1]);
            entity.Set<int>("HDIAM_C", var.data.HDiam[2]);
            entity.Set<int>("HDIAM_D", var.data.HDiam[3]);
            entity.Set<int>("HDIAM_E", var.data.HDiam[4]);
            entity.Set<int>("VDIAM_A", var.data.VDiam[0]);
            entity.Set<int>("VDIAM_B", var.data.VDiam[1]);
            entity.Set<int>("VDIAM_C", var.data.VDiam[2]);
            entity.Set<int>("VDIAM_D", var.data.VDiam[3]);
            entity.Set<int>("VDIAM_E", var.data.VDiam[4]);
            entity.Set<string>("ELMTYPE", var.data.ElmType);
            // GirderReinf is stored as a one-character string, like FixedSide.
            entity.Set<string>("GIRDERREINF", var.data.GirderReinf.ToString());

            // Attaches the filled entity; until this call nothing on the element has changed.
            element.SetEntity(entity);
        }

        /// <summary>
        /// Fills a ZP_Mat from profile section Pg + "MAT". Each value is looked up under matDef by
        /// key, with a built-in default when it is missing. For example, Pg "AB" and matDef "M1"
        /// read from section "ABMAT" under "M1". String values are stored as char arrays. It always
        /// returns 0.
        /// </summary>
        public static int ReadMatFromIni(ZP_Mat mat, string Pg, string matDef)
        {
            string sec;
            string s1;
            int newUsage;

            sec = Pg + "MAT";
            s1 = "";

            // NEW_S_DIST is read under "COMMON" instead of matDef, so one setting applies to every
            // material of this Pg.
            newUsage = Util.GetProfileInteger(sec, "COMMON", "NEW_S_DIST", 0);
            mat.data.Mat = matDef.ToCharArray();
            // DESC and BLOCKNAME default to matDef itself, so a material with no entries still
            // gets a description and a block name.
            mat.data.Description = Util.GetProfileString(sec, matDef, "DESC", matDef).ToCharArray();
            mat.data.Type = Util.GetProfileInteger(sec, matDef, "TYPE", 1);
            mat.data.Pg = Pg.ToCharArray();
            mat.data.Method = Util.GetProfileString(sec, matDef, "METHOD", "DEFAULT").ToCharArray();
            mat.data.Use = Util.GetProfileInteger(sec, matDef, "USE", 0);
            mat.data.ReScale = Util.GetProfileInteger(sec, matDef, "RESCALE", 0);
            mat.data.Devide = Util.GetProfileInteger(sec, matDef, "DEVIDE", 1);
            // Default mag de leheid af wezen
            mat.data.MinX = Util.GetProfileInteger(sec, matDef, "MINX", 15);
            mat.data.MinY = Util.GetProfileInteger(sec, matDef, "MINY", 15);
            mat.data.MinZ = Util.GetProfileInteger(sec, matDef, "MINZ", 15);
            mat.data.PosX = Util.GetProfileInteger(sec, matDef, "POSX", 15);
            mat.data.PosY = Util.GetProfileInteger(sec, matDef, "POSY", 15);
            mat.data.PosZ = Util.GetProfileInteger(sec, matDef, "POSZ", 15);
            mat.data.G_Dist = Util.GetProfileInteger(sec, matDef, "G_DIST", 50);
            mat.data.C_Dist = Util.GetProfileInteger(sec, matDef, "C_DIST", 50);
            mat.data.E_Dist = Util.GetProfileInteger(sec, matDef, "E_DIST", 50);
            mat.data.S_Dist = Util.GetProfileInteger(sec, matDef, "S_DIST", 50);
            // When NEW_S_DIST is 0, which is also its default, S_Dist is capped at 1: the default
            // 50 becomes 1, while 0 and 1 stay as they are. Any non-zero NEW_S_DIST keeps S_Dist
            // as read.
            if (newUsage == 0 && mat.data.S_Dist > 1)
                mat.data.S_Dist = 1;
            mat.data.Z_Dist = Util.GetProfileInteger(sec, matDef, "Z_DIST", 50);
            mat.data.ReinfWeight = Util.GetProfileDouble(sec, matDef, "REINFW", 11.0);
            s1 = Util.GetProfileString(sec, matDef, "ONTSPIEGEL", "1");
            // Only the first character of ONTSPIEGEL is kept. The default "1", and an empty value,
            // give the character '1'.
            mat.data.ontspiegelMode = s1.Length > 0 ? s1.ToCharArray()[0] : '1';
            // DARTNR defaults to an empty string, which gives an empty char array.
            mat.data.DartNr = Util.GetProfileString(sec, matDef, "DARTNR", "").ToCharArray();
            mat.data.BlockName = Util.GetProfileString(sec, matDef, "BLOCKNAME", matDef).ToCharArray();

            return 0;
        }

        /// <summary>
        /// Fills vars from section Pg + "VARS" under setName, stores Index and returns Index + 1 so
        /// a caller can number sets one after another; for example, Index 4 is stored and 5 comes
        /// back. Per-layer values are read for NLAY layers keyed by letter, and the remaining slots
        /// up to five get fixed values. Several values depend on others: an MK string turns off a
        /// Mil value, and VWAPP falls back on VWAPS.
        /// </summary>
        public static int ReadVarFromIni(ZP_Vars vars, string Pg, string setName, int Index)
        {
            string sec;
            string s1;
            int j;

            sec = Pg + "VARS";
            s1 = "";

            vars.data.SetName = setName;
            // The increment only changes the local copy; the caller sees it through the return
            // value.
            vars.data.Index = Index;  Index++;
            vars.data.Description = Util.GetProfileString(sec, setName, "DESC", setName);
            // SUBOF defaults to setName, so a set without SUBOF refers to itself.
            vars.data.SubOfSet = Util.GetProfileString(sec, setName, "SUBOF", setName);
            vars.data.Pg = Pg;
            vars.data.MilTop = Util.GetProfileInteger(sec, setName, "MILTOP", 1);

            // An MK2 value of two or more characters is converted by Util.Maak_MK_Bin and forces
            // MilTop to 0, overriding the MILTOP value read just before. A shorter value leaves
            // MilTop as read and only zeroes the first byte of the existing Mk2 array, which
            // therefore needs at least one byte.
            s1 = Util.GetProfileString(sec, setName, "MK2", "");
            if (s1.Length > 1)
            {
                vars.data.Mk2 = Util.Maak_MK_Bin(s1, Pg);
                vars.data.MilTop = 0;
            }
            else
            {
                vars.data.Mk2[0] = 0;
            }

            vars.data.MilBottom = Util.GetProfileInteger(sec, setName, "MILBOTTOM", 1);

            // MK1 pairs with MilBottom in the same way: a value of two or more characters sets Mk1
            // and forces MilBottom to 0.
            s1 = Util.GetProfileString(sec, setName, "MK1", "");
            if (s1.Length > 1)
            {
                vars.data.Mk1 = Util.Maak_MK_Bin(s1, Pg);
                vars.data.MilBottom = 0;
            }
            else
            {
                vars.data.Mk1[0] = 0;
            }

            vars.data.MilAround = Util.GetProfileInteger(sec, setName, "MILAROUND", 1);

            // MK3 pairs with MilAround in the same way, so the order of reading the Mil value
            // first and then the MK string matters in all three cases.
            s1 = Util.GetProfileString(sec, setName, "MK3", "");
            if (s1.Length > 1)
            {
                vars.data.Mk3 = Util.Maak_MK_Bin(s1, Pg);
                vars.data.MilAround = 0;
            }
            else
            {
                vars.data.Mk3[0] = 0;
            }

            vars.data.CC1 = Util.GetProfileInteger(sec, setName, "CC1", 15);
            vars.data.CC2 = Util.GetProfileInteger(sec, setName, "CC2", 15);
            vars.data.CC3 = Util.GetProfileInteger(sec, setName, "CC3", 15);
            vars.data.StdWidth = Util.GetProfileInteger(sec, setName, "STDWIDTH", 2400);
            vars.data.StartStress = Util.GetProfileInteger(sec, setName, "STARTSTRESS", 1740);
            vars.data.Iso = Util.GetProfileString(sec, setName, "ISO", "");
            vars.data.ToeslagMateriaal = Util.GetProfileString(sec, setName, "TOESLAG", "");
            vars.data.PreStress = Util.GetProfileString(sec, setName, "PRESTRESS", "");
            vars.data.ReinfCode = Util.GetProfileString(sec, setName, "REINFCODE", "D");
            vars.data.StekLeft = Util.GetProfileInteger(sec, setName, "STEKLEFT", 0);
            vars.data.StekRight = Util.GetProfileInteger(sec, setName, "STEKRIGHT", 0);
            vars.data.Groved = Util.GetProfileInteger(sec, setName, "GROVED", 0);
            // GREINF defaults to "0", so a missing entry gives GirderReinf '0'; only the first
            // character is kept. An empty value leaves GirderReinf as it was.
            s1 = Util.GetProfileString(sec, setName, "GREINF", "0");
            if (s1.Length > 0) vars.data.GirderReinf = s1.ToCharArray()[0];
            // FIXEDSIDE defaults to empty, and an empty result leaves FixedSide with whatever vars
            // held before the call.
            s1 = Util.GetProfileString(sec, setName, "FIXEDSIDE", "");
            if (s1.Length > 0) vars.data.FixedSide = s1.ToCharArray()[0];
            vars.data.Location = Util.GetProfileInteger(sec, setName, "LOCATION", 0);
            vars.data.Mesh = Util.GetProfileString(sec, setName, "MESH", "S335");
            vars.data.ProductCode = Util.GetProfileString(sec, setName, "PRODUCTCODE", "");

            // TYPE takes precedence. ELMTYPE is read only when TYPE is empty, and ElmType ends up
            // empty if both are.
            s1 = Util.GetProfileString(sec, setName, "TYPE", "");
            if (s1.Length < 1)
                s1 = Util.GetProfileString(sec, setName, "ELMTYPE", "");
            vars.data.ElmType = s1;

            // NLAY sets how many layer slots are read from the profile, with a default of 1. The
            // per-layer arrays are used at indexes 0 to 4, as the loop after this one shows, so
            // NLAY values from 0 to 5 keep every index inside that range.
            int nLay = Util.GetProfileInteger(sec, setName, "NLAY", 1);
            char sLay;
            for (j = 0; j < nLay; j++)
            {
                // Layer j uses the letter 'A' + j as its key prefix: j = 0 reads "A_THICKNESS" and
                // j = 2 reads "C_THICKNESS". The cast is needed because 'A' + j is an int.
                sLay = (char)('A' + j);

                s1 = sLay + "_THICKNESS";
                vars.data.Thickness[j] = Util.GetProfileInteger(sec, setName, s1, 50);
                s1 = sLay + "_DISTANCE";
                vars.data.Distance[j] = Util.GetProfileInteger(sec, setName, s1, 150);
                s1 = sLay + "_WCF";
                vars.data.Wcf[j] = Util.GetProfileDouble(sec, setName, s1, 0.60);
                s1 = sLay + "_CWEIGHT";
                vars.data.CWeight[j] = Util.GetProfileInteger(sec, setName, s1, 2400);
                s1 = sLay + "_GIRDER";
                vars.data.Girder[j] = (S8)Util.GetProfileString(sec, setName, s1, "150");
                s1 = sLay + "_GIRDERHGT";
                vars.data.GirderHgt[j] = Util.GetProfileInteger(sec, setName, s1, 150);
                s1 = sLay + "_GIRDERSYSTEM";
                vars.data.GirderSystem[j] = (S20)Util.GetProfileString(sec, setName, s1, "150/800/400/3");
                s1 = sLay + "_QUALITY";
                vars.data.Quality[j] = (S10)Util.GetProfileString(sec, setName, s1, "C35/45");
                s1 = sLay + "_ADDQUALITY";
                vars.data.CQual[j] = (S10)Util.GetProfileString(sec, setName, s1, "C20/25");
                s1 = sLay + "_MESH";
                vars.data.LMesh[j] = (S8)Util.GetProfileString(sec, setName, s1, "S335");
                s1 = sLay + "_HDIAM";
                vars.data.HDiam[j] = Util.GetProfileInteger(sec, setName, s1, 80);
                s1 = sLay + "_VDIAM";
                vars.data.VDiam[j] = Util.GetProfileInteger(sec, setName, s1, 80);
                s1 = sLay + "_HWAPS";
                vars.data.HWapS[j] = Util.GetProfileInteger(sec, setName, s1, 0);
                s1 = sLay + "_VWAPS";
                vars.data.VWapS[j] = Util.GetProfileInteger(sec, setName, s1, 0);
                s1 = sLay + "_VWAPP";
                // VWAPP defaults to -1 so that a missing value can be told apart, and any negative
                // result is then derived from VWapS. For example, VWapS 150 with no VWAPP gives
                // VWapP 0, and VWapS 0 gives 20.
                vars.data.VWapP[j] = Util.GetProfileInteger(sec, setName, s1, -1);
                if (vars.data.VWapP[j] < 0)
                {
                    if (vars.data.VWapS[j] > 0)
                        vars.data.VWapP[j] = 0;
                    else
                        vars.data.VWapP[j] = 20;
                }
                s1 = sLay + "_VERKHWAP";
                vars.data.VerkortHWap[j] = Util.GetProfileInteger(sec, setName, s1, 10);
                s1 = sLay + "_VERKVWAP";
                vars.data.VerkortVWap[j] = Util.GetProfileInteger(sec, setName, s1, 25);
            }

            // Slots from nLay to 4 get fixed values for the fields listed here. With NLAY 2, slots
            // 2, 3 and 4 get thickness and distance 0, Wcf 0.60, CWeight 2400, Girder "150", an
            // empty GirderSystem and Quality "B45".
            for (j = nLay; j < 5; j++)
            {
                vars.data.HWapS[j] = 0;
                vars.data.VWapP[j] = 0;
                vars.data.VWapS[j] = 0;
                vars.data.HDiam[j] = 0;
                vars.data.VDiam[j] = 0;
                vars.data.VerkortHWap[j] = 0;
                vars.data.VerkortVWap[j] = 0;
                vars.data.Thickness[j] = 0;
                vars.data.Distance[j] = 0;
                vars.data.Wcf[j] = 0.60;
                vars.data.CWeight[j] = 2400;
                vars.data.Girder[j] = (S8)"150";
                vars.data.GirderHgt[j] = 150;
                vars.data.GirderSystem[j] = (S20)"";
                vars.data.Quality[j] = (S10)"B45";
            }

            // For a single-layer set, slot 1's GirderSystem is read from B_GIRDERSYSTEM and kept
            // only when it is exactly "1". Any other value, including a missing one, leaves it
            // empty, as the loop above had set it.
            if (nLay == 1)
            {
                s1 = "B_GIRDERSYSTEM";
                vars.data.GirderSystem[1] = (S20)Util.GetProfileString(sec, setName, s1, "");
                if ((string)vars.data.GirderSystem[1] != "1")
                    vars.data.GirderSystem[1] = (S20)"";
            }

            return Index;
        }

        /// <summary>
        /// Removes the DataStorage elements behind the given sets by passing them, keyed by storage
        /// name, to DataStorageManager.removeListFromModel. Sets without storageData are skipped.
        /// Two sets whose storages have the same Name make Dictionary.Add throw an
        /// ArgumentException.
        /// </summary>
        public static void deleteVarsFromModel(Document document, ICollection<ZP_Vars> vars)
        {
            // The schema works only as a gate here; the removal itself does not use it.
            if (getSchema() == null) return;

            Dictionary<string, DataStorage> storages = new Dictionary<string, DataStorage>();
            foreach (ZP_Vars var in vars)
            {
                if (var.storageData != null)
                    storages.Add(var.storageData.Name, var.storageData);
            }

            DataStorageManager.removeListFromModel(document, storages);
        }

        /// <summary>
        /// Writes sets into "ITC_VAR." storages, one per Pg and SetName pair, and creates any
        /// storage that is missing. updateMode decides whether existing storages are deleted first
        /// and whether storages found by name are rewritten. Must run inside a transaction;
        /// readVars opens one around its calls.
        /// </summary>
        public static void updateVarsToModelX(Document document, ICollection<ZP_Vars> vars, UpdateMode updateMode)
        {
            Schema schema = getSchema();
            // Maps existing storage names to storages, and new storages are added to it as they
            // are made.
            Dictionary<string, DataStorage> storages = DataStorageManager.getDataStorageWithPrefix(document, "ITC_VAR.");
            if (updateMode == UpdateMode.RemoveAllAndRead)
            {
                // Deleting the storages and then clearing the map sends every set below down the
                // create path, so all of them are written.
                foreach (DataStorage storage in storages.Values)
                    document.Delete(storage.Id);
                storages.Clear();
            }

            foreach (ZP_Vars var in vars)
            {
                DataStorage storage = null;
                // Pg "PG" and SetName "SET1" give "ITC_VAR.PG.SET1". readAllVarsFromModel later
                // keys that storage as "PG.SET1", and getVarFromModel finds it from the same two
                // parts.
                string storId = "ITC_VAR." + var.data.Pg + "." + var.data.SetName;
                bool wasCreated = false;

                if (!storages.TryGetValue(storId, out storage))
                {
                    storage = DataStorageManager.createDataStorage(document, storId, schema);
                    // Adding the new storage to the map lets a later set in vars with the same Pg
                    // and SetName find it. Under KeepExisting that later set is not written; under
                    // the other modes it overwrites the earlier one.
                    storages.Add(storId, storage);
                    // The name is set again after createDataStorage, so the storage carries storId
                    // whatever that helper did with the name.
                    storage.Name = storId;
                    wasCreated = true;
                }
                // KeepExisting skips only storages that were already there. A storage made in this
                // loop is always written, so it never remains without an entity.
                if (wasCreated || updateMode != UpdateMode.KeepExisting)
                    VarUtils.writeVarToEntity(storage, var);
            }
        }

        /// <summary>
        /// Reads the set stored on a merkbol instance and renames it to "ZZ" plus the instance's
        /// ITC_ATTRIB_ELMDEF value, also passing that name to the ITC_ATTRIB_SETNAME parameter.
        /// Returns null when there is no schema or the instance carries no valid entity of it.
        /// </summary>
        public static ZP_Vars getVarMerkbol(FamilyInstance instance)
        {
            Schema schema = getSchema();
            if (schema == null) return null;

            Entity entity = instance.GetEntity(schema);
            ZP_Vars result = null;
            if (entity != null && entity.IsValid())
            {
                result = readVarFromEntity(entity);

                // Altijd unieke naam geven
                Util.ParameterHandler ph = new Util.ParameterHandler(instance);
                string elmdef = ph.getParameterByDefinitionAsString("ITC_ATTRIB_ELMDEF", null, false);
                // An ELMDEF of "W12" gives "ZZW12". If the lookup returns null, the null
                // concatenates as an empty string, and the name is just "ZZ".
                result.data.SetName = "ZZ" + elmdef;
                ph.updateParameterByDefinition("ITC_ATTRIB_SETNAME", result.data.SetName);
            }

            return result;
        }

        /// <summary>
        /// Stores a set on a merkbol instance with SetName forced to "*". The name is changed on
        /// the caller's own object, so the set passed in still reads "*" after the call. Every
        /// merkbol set is therefore stored under the same name, which getVarMerkbol replaces with
        /// an instance-based one when reading.
        /// </summary>
        public static void setVarMerkbol(FamilyInstance instance, ZP_Vars var)
        {
            Schema schema = getSchema();
            if (schema == null) return;

            var.data.SetName = "*";

            writeVarToEntity(instance, var);
        }


        /// <summary>
        /// Looks up the one storage named "ITC_VAR." + pg + "." + setName and reads its set.
        /// Returns null when the schema is missing, when no storage has that name, or when reading
        /// throws, for example because the storage carries no valid entity of this schema.
        /// </summary>
        public static ZP_Vars getVarFromModel(Document document, string pg, string setName)
        {
            Schema schema = getSchema();
            if (schema == null) return null;

            DataStorage storage = DataStorageManager.getDataStorage(document, "ITC_VAR." + pg + "." + setName);
            if (storage == null) return null;

            // Every exception becomes null, so callers cannot tell a missing storage from one
            // whose entity could not be read.
            try
            {
                return VarUtils.readVarFromEntity(storage.GetEntity(schema));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
