/*
 * Declares a fixed-size binary record whose fields are laid out byte for byte, so the interop
 * marshaller can convert between this managed value and a raw block of memory. Sequential layout
 * with Pack = 1 places each field directly after the previous one with no padding. CharSet.Ansi
 * makes each char and each char-array element occupy one byte. Fixed-length text and code fields
 * are byte or char arrays with SizeConst lengths, and the numeric fields are ints, shorts and
 * doubles. Many values repeat as five numbered slots, _0 to _4. The trailing comments give each
 * field's ordinal and its starting byte offset.
 */
using System;
using System.Runtime.InteropServices;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;

namespace PlateDraw_Pxml
{
    /// <summary>
    /// Pack = 1 is what makes the offset comments hold. Without it the marshaller would pad ints to
    /// 4-byte boundaries and doubles to 8-byte boundaries. That would shift fields such as Index
    /// (offset 38) and Location (offset 345), change the total size, and stop the struct from
    /// lining up with the external layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct BT_Vars_IO
    {
        /// <summary>
        /// RECID starts the record at offset 0. Each later offset is the previous offset plus the
        /// previous field's size: dummy at 4 spans 20 bytes, so Bureau begins at 24 and SetName at
        /// 24 + 4 = 28.
        /// </summary>
        public int RECID;                                       //  1         //0       FieldName
        /// <summary>
        /// Each ByValArray field is marshalled inline as exactly SizeConst elements, not as a
        /// pointer. A value produced by Marshal.PtrToStructure carries arrays of exactly that
        /// length, while default(BT_Vars_IO) leaves every array field null.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] dummy;                                    //  2         //4
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Bureau;                                   //  3         //24
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] SetName;                                  //  4         //28
        /// <summary>
        /// Index begins at 38 because SetName occupies 28 to 37. This int is not 4-byte aligned,
        /// which the struct allows only because of Pack = 1.
        /// </summary>
        public int Index;                                       //  5         //38
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
        public byte[] Description;                              //  6         //42
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] ToeslagMateriaal;                         //  7         //92
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] Mk1;                                      //  8         //102
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] Mk2;                                      //  9         //107
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] Mk3;                                      //  10        //112
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] MkReserve;                                //  11        //117
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] SubOfSet;                                 //  12        //122
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Pg;                                       //  13        //132
        /// <summary>
        /// MilTop through Thickness_4 are consecutive 4-byte ints from 136. The five Distance and
        /// five Thickness slots take 4 bytes each, so Thickness_4 ends at 184 + 4 = 188.
        /// </summary>
        public int MilTop;                                      //  14        //136
        public int MilBottom;                                   //  15        //140
        public int MilAround;                                   //  16        //144
        public int Distance_0;                                  //  17        //148
        public int Distance_1;                                  //  18        //152
        public int Distance_2;                                  //  19        //156
        public int Distance_3;                                  //  20        //160
        public int Distance_4;                                  //  21        //164
        public int Thickness_0;                                 //  22        //168
        public int Thickness_1;                                 //  23        //172
        public int Thickness_2;                                 //  24        //176
        public int Thickness_3;                                 //  25        //180
        public int Thickness_4;                                 //  26        //184
        /// <summary>
        /// Doubles take 8 bytes each, so the ten Wcf and CWeight slots run from 188 to 188 + 10 × 8
        /// = 268, where StdWidth starts. Under this packing none of them sits on an 8-byte
        /// boundary.
        /// </summary>
        public double Wcf_0;                                    //  27        //188
        public double Wcf_1;                                    //  28        //196
        public double Wcf_2;                                    //  29        //204
        public double Wcf_3;                                    //  30        //212
        public double Wcf_4;                                    //  31        //220
        public double CWeight_0;                                //  32        //228
        public double CWeight_1;                                //  33        //236
        public double CWeight_2;                                //  34        //244
        public double CWeight_3;                                //  35        //252
        public double CWeight_4;                                //  36        //260
        public int StdWidth;                                    //  37        //268
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] Iso;                                      //  38        //272
        public int CC1;                                         //  39        //304
        public int CC2;                                         //  40        //308
        public int CC3;                                         //  41        //312
        public int StartStress;                                 //  42        //316
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] PreStress;                                //  43        //320
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] ReinfCode;                                //  44        //328
        public int StekLeft;                                    //  45        //332
        public int StekRight;                                   //  46        //336
        public int Groved;                                      //  47        //340
        /// <summary>
        /// FixedSide is a C# char, but because the struct uses CharSet.Ansi it marshals as a single
        /// byte. That is why Location follows at 344 + 1 = 345; a 2-byte char here would move every
        /// later offset by one.
        /// </summary>
        public char FixedSide;                                  //  48        //344
        /// <summary>
        /// Location sits at the odd offset 345. The ints and byte arrays after it stay off 4-byte
        /// alignment until the four shorts (583 to 591) and the one-byte Reserved field bring the
        /// next offset back to 592.
        /// </summary>
        public int Location;                                    //  49        //345
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Mesh;                                     //  50        //349
        /// <summary>
        /// The five GirderHgt ints span 357 to 377. They are followed by five 8-byte Girder arrays
        /// (377 to 417) and five 20-byte GirderSystem arrays (417 to 517).
        /// </summary>
        public int GirderHgt_0;                                 //  51        //357
        public int GirderHgt_1;                                 //  52        //361
        public int GirderHgt_2;                                 //  53        //365
        public int GirderHgt_3;                                 //  54        //369
        public int GirderHgt_4;                                 //  55        //373
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Girder_0;                                 //  56        //377
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Girder_1;                                 //  57        //385
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Girder_2;                                 //  58        //393
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Girder_3;                                 //  59        //401
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Girder_4;                                 //  60        //409
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] GirderSystem_0;                           //  61        //417
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] GirderSystem_1;                           //  62        //437
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] GirderSystem_2;                           //  63        //457
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] GirderSystem_3;                           //  64        //477
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] GirderSystem_4;                           //  65        //497
        /// <summary>
        /// Five 10-byte Quality arrays fill 517 to 567. The 16-byte ProductCode then ends at 583,
        /// where the shorts begin.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] Quality_0;                                //  66        //517
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] Quality_1;                                //  67        //527
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] Quality_2;                                //  68        //537
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] Quality_3;                                //  69        //547
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] Quality_4;                                //  70        //557
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] ProductCode;                              //  71        //567
        /// <summary>
        /// The four shorts are 2 bytes each and cover 583 to 591.
        /// </summary>
        public short CCB;                                       //  72        //583
        public short CCT;                                       //  73        //585
        public short CCL;                                       //  74        //587
        public short CCR;                                       //  75        //589
        /// <summary>
        /// Reserved is one ANSI byte at 591, which brings the running offset to 592, the start of
        /// Cuserid.
        /// </summary>
        public char Reserved;                                   //  76        //591
        /// <summary>
        /// Cuserid is a char array, yet CharSet.Ansi makes each element one byte. Its 16 characters
        /// therefore fill 592 to 607, and CDate begins at 608.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public char[] Cuserid;                                  //  77        //592
        /// <summary>
        /// ZP_Date is an embedded struct marshalled inline. By the offset comments it takes 28
        /// bytes, since CTime follows at 636, so any change to its marshalled size shifts CTime and
        /// every later offset.
        /// </summary>
        public ZP_Date CDate;                                   //  78        //608
        public int CTime;                                       //  79        //636
        /// <summary>
        /// The Muserid, MDate and MTime fields repeat the Cuserid, CDate and CTime pattern. Each
        /// sits exactly 48 bytes after its counterpart: 640, 656 and 684 against 592, 608 and 636.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public char[] Muserid;                                  //  80        //640
        public ZP_Date MDate;                                   //  81        //656
        public int MTime;                                       //  82        //684
        /// <summary>
        /// Five 8-byte LMesh arrays run from 688 to 728. They are followed by five 10-byte CQual
        /// arrays from 728 to 778.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] LMesh_0;                                  //  83        //688
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] LMesh_1;                                  //  84        //696
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] LMesh_2;                                  //  85        //704
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] LMesh_3;                                  //  86        //712
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] LMesh_4;                                  //  87        //720
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] CQual_0;                                  //  88        //728
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] CQual_1;                                  //  89        //738
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] CQual_2;                                  //  90        //748
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] CQual_3;                                  //  91        //758
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] CQual_4;                                  //  92        //768
        /// <summary>
        /// From 778 the record holds seven groups of five ints: HWapS, VWapP, VWapS, VerkortHWap,
        /// VerkortVWap, HDiam and VDiam. That is 35 × 4 = 140 bytes, ending at 918 where ElmType
        /// begins.
        /// </summary>
        public int HWapS_0;                                     //  93        //778
        public int HWapS_1;                                     //  94        //782
        public int HWapS_2;                                     //  95        //786
        public int HWapS_3;                                     //  96        //790
        public int HWapS_4;                                     //  97        //794
        public int VWapP_0;                                     //  98        //798
        public int VWapP_1;                                     //  99        //802
        public int VWapP_2;                                     //  100       //806
        public int VWapP_3;                                     //  101       //810
        public int VWapP_4;                                     //  102       //814
        public int VWapS_0;                                     //  103       //818
        public int VWapS_1;                                     //  104       //822
        public int VWapS_2;                                     //  105       //826
        public int VWapS_3;                                     //  106       //830
        public int VWapS_4;                                     //  107       //834
        public int VerkortHWap_0;                               //  108       //838
        public int VerkortHWap_1;                               //  109       //842
        public int VerkortHWap_2;                               //  110       //846
        public int VerkortHWap_3;                               //  111       //850
        public int VerkortHWap_4;                               //  112       //854
        public int VerkortVWap_0;                               //  113       //858
        public int VerkortVWap_1;                               //  114       //862
        public int VerkortVWap_2;                               //  115       //866
        public int VerkortVWap_3;                               //  116       //870
        public int VerkortVWap_4;                               //  117       //874
        public int HDiam_0;                                     //  118       //878
        public int HDiam_1;                                     //  119       //882
        public int HDiam_2;                                     //  120       //886
        public int HDiam_3;                                     //  121       //890
        public int HDiam_4;                                     //  122       //894
        public int VDiam_0;                                     //  123       //898
        public int VDiam_1;                                     //  124       //902
        public int VDiam_2;                                     //  125       //906
        public int VDiam_3;                                     //  126       //910
        public int VDiam_4;                                     //  127       //914
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] ElmType;                                  //  128       //918
        /// <summary>
        /// GirderReinf, like FixedSide, is a one-byte ANSI char. It sits at 926, right after the
        /// 8-byte ElmType (918 + 8).
        /// </summary>
        public char GirderReinf;                                //  129       //926
        /// <summary>
        /// RoelData is the last field, 32 one-byte ANSI characters from 927. By the offset comments
        /// the marshalled record therefore spans 927 + 32 = 959 bytes, provided ZP_Date takes 28
        /// bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] RoelData;                                 //  130       //927
    }
}
