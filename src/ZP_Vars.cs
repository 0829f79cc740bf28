/*
 * Serializes one BT_Vars as the vars record with type number 13, a fixed 885-byte block. The
 * constructor sizes the arrays that writeData and readData use, because both methods reach into
 * them slot by slot. writeData emits each field in a fixed order, puts the index passed in after
 * SetName and returns it plus one; readData consumes the same bytes in the same order and stores
 * that index in data.Index. storageData is kept beside the record and plays no part in either
 * method.
 */
using System.IO;
using System.Text;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace PlateDraw_Pxml
{
	/// <summary>
	/// Vars record with type number 13: one BT_Vars of 885 bytes.
	/// </summary>
	public class ZP_Vars : DIO_Interface
	{
		public new const int ID = 13;

		/// <summary>
		/// Hides the base data field, so code that holds this object as a DIO_Interface reaches the
		/// base field, not this BT_Vars.
		/// </summary>
		new public BT_Vars data = new BT_Vars();
		/// <summary>
		/// The storage the set was read from in the model, or null.
		/// </summary>
		public DataStorage storageData;

		/// <summary>
		/// Gives each array its record count: five slots for the per-slot fields, 16 chars for each
		/// user id and 32 for RoelData.
		/// </summary>
		public ZP_Vars()
		{
			// Mk1 to MkReserve are written as whole arrays, so their length here sets how many
			// bytes they take; readData replaces them with the arrays ReadBytes(5) returns.
			data.Mk1 = new byte[5];
			data.Mk2 = new byte[5];
			data.Mk3 = new byte[5];
			data.MkReserve = new byte[5];
			data.Distance = new int[5];
			data.Thickness = new int[5];
			data.Wcf = new double[5];
			data.CWeight = new double[5];
			data.GirderHgt = new int[5];
			data.Girder = new S8[5];
			data.GirderSystem = new S20[5];
			data.Quality = new S10[5];
			data.Cuserid = new char[16];
			data.Muserid = new char[16];
			data.LMesh = new S8[5];
			data.CQual = new S10[5];
			data.HWapS = new int[5];
			data.VWapP = new int[5];
			data.VWapS = new int[5];
			data.VerkortHWap = new int[5];
			data.VerkortVWap = new int[5];
			data.HDiam = new int[5];
			data.VDiam = new int[5];
			data.RoelData = new char[32];
		}

		/// <summary>
		/// Writes part of the XML properties
		/// </summary>
		public override int writeData(BinaryWriter writer, int index, int subIndex, int iPoint, int mPoints)
		{
			// The order of these writes is the record layout and must match readData exactly; text
			// fields go through ToFixedCharArray with their field width.
			writer.Write(ToFixedCharArray.toFixedCharArray(data.Bureau, 4));
			writer.Write(ToFixedCharArray.toFixedCharArray(data.SetName, 10));
			// The caller's index goes into the record between SetName and Description, and the
			// post-increment makes the method return index + 1: with 4 passed in, 4 is written and
			// 5 returned, so a caller feeding each result into the next call numbers records 4, 5,
			// 6.
			writer.Write(index++);
			writer.Write(ToFixedCharArray.toFixedCharArray(data.Description, 50));
			writer.Write(ToFixedCharArray.toFixedCharArray(data.ToeslagMateriaal, 10));
			writer.Write(data.Mk1);
			writer.Write(data.Mk2);
			writer.Write(data.Mk3);
			writer.Write(data.MkReserve);
			writer.Write(ToFixedCharArray.toFixedCharArray(data.SubOfSet, 10));
			writer.Write(ToFixedCharArray.toFixedCharArray(data.Pg, 4));
			writer.Write(data.MilTop);
			writer.Write(data.MilBottom);
			writer.Write(data.MilAround);
			// Five-slot arrays are written slot 0 to 4, 4 bytes per int and 8 per double; an array
			// shorter than five throws on its first missing index.
			writer.Write(data.Distance[0]);
			writer.Write(data.Distance[1]);
			writer.Write(data.Distance[2]);
			writer.Write(data.Distance[3]);
			writer.Write(data.Distance[4]);
			writer.Write(data.Thickness[0]);
			writer.Write(data.Thickness[1]);
			writer.Write(data.Thickness[2]);
			writer.Write(data.Thickness[3]);
			writer.Write(data.Thickness[4]);
			writer.Write(data.Wcf[0]);
			writer.Write(data.Wcf[1]);
			writer.Write(data.Wcf[2]);
			writer.Write(data.Wcf[3]);
			writer.Write(data.Wcf[4]);
			writer.Write(data.CWeight[0]);
			writer.Write(data.CWeight[1]);
			writer.Write(data.CWeight[2]);
			writer.Write(data.CWeight[3]);
			writer.Write(data.CWeight[4]);
			// The record stands at 244 bytes here: 18 for Bureau, SetName and index, 60 of text,
			// 20 Mk bytes, 14 of text, 12 for the three Mil ints, 40 for Distance and Thickness
			// and 80 for Wcf and CWeight.
			writer.Write(data.StdWidth);
			writer.Write(ToFixedCharArray.toFixedCharArray(data.Iso, 32));
			writer.Write(data.CC1);
			writer.Write(data.CC2);
			writer.Write(data.CC3);
			writer.Write(data.StartStress);
			writer.Write(ToFixedCharArray.toFixedCharArray(data.PreStress, 8));
			writer.Write(ToFixedCharArray.toFixedCharArray(data.ReinfCode, 2));
			writer.Write(data.StekLeft);
			writer.Write(data.StekRight);
			writer.Write(data.Groved);
			// Casting a char to byte keeps only its low 8 bits, so FixedSide, Reserved and
			// GirderReinf take one byte each.
			writer.Write((byte)data.FixedSide);
			writer.Write(data.Location);
			writer.Write(ToFixedCharArray.toFixedCharArray(data.Mesh, 8));
			writer.Write(data.GirderHgt[0]);
			writer.Write(data.GirderHgt[1]);
			writer.Write(data.GirderHgt[2]);
			writer.Write(data.GirderHgt[3]);
			writer.Write(data.GirderHgt[4]);
			// Each Girder, GirderSystem and Quality slot becomes a byte array through
			// toFixedByteArray at widths 8, 20 and 10; with GirderHgt before them the record
			// reaches 541 bytes after Quality.
			writer.Write(data.Girder[0].toFixedByteArray(8));
			writer.Write(data.Girder[1].toFixedByteArray(8));
			writer.Write(data.Girder[2].toFixedByteArray(8));
			writer.Write(data.Girder[3].toFixedByteArray(8));
			writer.Write(data.Girder[4].toFixedByteArray(8));
			writer.Write(data.GirderSystem[0].toFixedByteArray(20));
			writer.Write(data.GirderSystem[1].toFixedByteArray(20));
			writer.Write(data.GirderSystem[2].toFixedByteArray(20));
			writer.Write(data.GirderSystem[3].toFixedByteArray(20));
			writer.Write(data.GirderSystem[4].toFixedByteArray(20));
			writer.Write(data.Quality[0].toFixedByteArray(10));
			writer.Write(data.Quality[1].toFixedByteArray(10));
			writer.Write(data.Quality[2].toFixedByteArray(10));
			writer.Write(data.Quality[3].toFixedByteArray(10));
			writer.Write(data.Quality[4].toFixedByteArray(10));
			writer.Write(ToFixedCharArray.toFixedCharArray(data.ProductCode, 16));
			// readData reads CCB to CCR with ReadInt16, so they take 2 bytes each and the writes
			// here must stay 16-bit for the fields after them to line up.
			writer.Write(data.CCB);
			writer.Write(data.CCT);
			writer.Write(data.CCL);
			writer.Write(data.CCR);
			writer.Write((byte)data.Reserved);
			// Cuserid, Muserid and RoelData are char arrays written through the writer's encoding;
			// with a UTF-8 writer a char outside ASCII takes more than one byte and shifts every
			// later field.
			writer.Write(data.Cuserid);
			// Each date goes out as day, month, year: two chars and a short, the 4 bytes of
			// ZP_Date; with Cuserid before it the record is at 590 bytes after CTime.
			writer.Write(data.CDate.Day);
			writer.Write(data.CDate.Month);
			writer.Write(data.CDate.Year);
			writer.Write(data.CTime);
			writer.Write(data.Muserid);
			writer.Write(data.MDate.Day);
			writer.Write(data.MDate.Month);
			writer.Write(data.MDate.Year);
			writer.Write(data.MTime);
			// LMesh and CQual slots are fixed-width fields of 8 and 10 bytes like Girder; after
			// CQual the record is at 704 bytes.
			writer.Write(data.LMesh[0].toFixedByteArray(8));
			writer.Write(data.LMesh[1].toFixedByteArray(8));
			writer.Write(data.LMesh[2].toFixedByteArray(8));
			writer.Write(data.LMesh[3].toFixedByteArray(8));
			writer.Write(data.LMesh[4].toFixedByteArray(8));
			writer.Write(data.CQual[0].toFixedByteArray(10));
			writer.Write(data.CQual[1].toFixedByteArray(10));
			writer.Write(data.CQual[2].toFixedByteArray(10));
			writer.Write(data.CQual[3].toFixedByteArray(10));
			writer.Write(data.CQual[4].toFixedByteArray(10));
			// Seven five-slot int arrays, HWapS through VDiam, add 7 × 20 = 140 bytes, bringing
			// the record to 844.
			writer.Write(data.HWapS[0]);
			writer.Write(data.HWapS[1]);
			writer.Write(data.HWapS[2]);
			writer.Write(data.HWapS[3]);
			writer.Write(data.HWapS[4]);
			writer.Write(data.VWapP[0]);
			writer.Write(data.VWapP[1]);
			writer.Write(data.VWapP[2]);
			writer.Write(data.VWapP[3]);
			writer.Write(data.VWapP[4]);
			writer.Write(data.VWapS[0]);
			writer.Write(data.VWapS[1]);
			writer.Write(data.VWapS[2]);
			writer.Write(data.VWapS[3]);
			writer.Write(data.VWapS[4]);
			writer.Write(data.VerkortHWap[0]);
			writer.Write(data.VerkortHWap[1]);
			writer.Write(data.VerkortHWap[2]);
			writer.Write(data.VerkortHWap[3]);
			writer.Write(data.VerkortHWap[4]);
			writer.Write(data.VerkortVWap[0]);
			writer.Write(data.VerkortVWap[1]);
			writer.Write(data.VerkortVWap[2]);
			writer.Write(data.VerkortVWap[3]);
			writer.Write(data.VerkortVWap[4]);
			writer.Write(data.HDiam[0]);
			writer.Write(data.HDiam[1]);
			writer.Write(data.HDiam[2]);
			writer.Write(data.HDiam[3]);
			writer.Write(data.HDiam[4]);
			writer.Write(data.VDiam[0]);
			writer.Write(data.VDiam[1]);
			writer.Write(data.VDiam[2]);
			writer.Write(data.VDiam[3]);
			writer.Write(data.VDiam[4]);
			// ElmType 8, GirderReinf 1 and RoelData 32 close the record at 885 bytes, the value
			// getSize returns.
			writer.Write(ToFixedCharArray.toFixedCharArray(data.ElmType, 8));
			writer.Write((byte)data.GirderReinf);
			writer.Write(data.RoelData);
			return index;
		}

		/// <summary>
		/// Reads part of the XML properties
		/// </summary>
		public override bool readData(BinaryReader reader, int filledPoints)
		{
			// Reads follow writeData's order byte for byte; rc is not changed below, so the method
			// returns true unless a read throws, and a stream that ends early makes a later read
			// throw.
			var rc = true;
			// Text is decoded from its fixed byte width with the system default code page, then
			// trimmed; Trim removes white space only, so other padding characters stay in the
			// string.
			data.Bureau = Encoding.Default.GetString(reader.ReadBytes(4)).Trim();
			data.SetName = Encoding.Default.GetString(reader.ReadBytes(10)).Trim();
			// The index writeData stored is kept in data.Index; this method does not hand it back.
			data.Index = reader.ReadInt32();
			data.Description = Encoding.Default.GetString(reader.ReadBytes(50)).Trim();
			data.ToeslagMateriaal = Encoding.Default.GetString(reader.ReadBytes(10)).Trim();
			// ReadBytes returns new arrays that replace the constructor's, and near the end of the
			// stream they can be shorter than 5.
			data.Mk1 = reader.ReadBytes(5);
			data.Mk2 = reader.ReadBytes(5);
			data.Mk3 = reader.ReadBytes(5);
			data.MkReserve = reader.ReadBytes(5);
			data.SubOfSet = Encoding.Default.GetString(reader.ReadBytes(10)).Trim();
			data.Pg = Encoding.Default.GetString(reader.ReadBytes(4)).Trim();
			data.MilTop = reader.ReadInt32();
			data.MilBottom = reader.ReadInt32();
			data.MilAround = reader.ReadInt32();
			// Array slots are filled in place, so a read relies on the constructor having sized
			// Distance and the other per-slot arrays.
			data.Distance[0] = reader.ReadInt32();
			data.Distance[1] = reader.ReadInt32();
			data.Distance[2] = reader.ReadInt32();
			data.Distance[3] = reader.ReadInt32();
			data.Distance[4] = reader.ReadInt32();
			data.Thickness[0] = reader.ReadInt32();
			data.Thickness[1] = reader.ReadInt32();
			data.Thickness[2] = reader.ReadInt32();
			data.Thickness[3] = reader.ReadInt32();
			data.Thickness[4] = reader.ReadInt32();
			data.Wcf[0] = reader.ReadDouble();
			data.Wcf[1] = reader.ReadDouble();
			data.Wcf[2] = reader.ReadDouble();
			data.Wcf[3] = reader.ReadDouble();
			data.Wcf[4] = reader.ReadDouble();
			data.CWeight[0] = reader.ReadDouble();
			data.CWeight[1] = reader.ReadDouble();
			data.CWeight[2] = reader.ReadDouble();
			data.CWeight[3] = reader.ReadDouble();
			data.CWeight[4] = reader.ReadDouble();
			data.StdWidth = reader.ReadInt32();
			data.Iso = Encoding.Default.GetString(reader.ReadBytes(32)).Trim();
			data.CC1 = reader.ReadInt32();
			data.CC2 = reader.ReadInt32();
			data.CC3 = reader.ReadInt32();
			data.StartStress = reader.ReadInt32();
			data.PreStress = Encoding.Default.GetString(reader.ReadBytes(8)).Trim();
			data.ReinfCode = Encoding.Default.GetString(reader.ReadBytes(2)).Trim();
			data.StekLeft = reader.ReadInt32();
			data.StekRight = reader.ReadInt32();
			data.Groved = reader.ReadInt32();
			// A single-byte char is read as one byte and widened to char, the reverse of the byte
			// cast in writeData.
			data.FixedSide = (char)reader.ReadByte();
			data.Location = reader.ReadInt32();
			data.Mesh = Encoding.Default.GetString(reader.ReadBytes(8)).Trim();
			data.GirderHgt[0] = reader.ReadInt32();
			data.GirderHgt[1] = reader.ReadInt32();
			data.GirderHgt[2] = reader.ReadInt32();
			data.GirderHgt[3] = reader.ReadInt32();
			data.GirderHgt[4] = reader.ReadInt32();
			// Each string slot takes a decoded, trimmed string, five slots at widths 8, 20 and 10
			// as writeData lays them out.
			data.Girder[0] = Encoding.Default.GetString(reader.ReadBytes(8)).Trim();
			data.Girder[1] = Encoding.Default.GetString(reader.ReadBytes(8)).Trim();
			data.Girder[2] = Encoding.Default.GetString(reader.ReadBytes(8)).Trim();
			data.Girder[3] = Encoding.Default.GetString(reader.ReadBytes(8)).Trim();
			data.Girder[4] = Encoding.Default.GetString(reader.ReadBytes(8)).Trim();
			data.GirderSystem[0] = Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
			data.GirderSystem[1] = Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
			data.GirderSystem[2] = Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
			data.GirderSystem[3] = Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
			data.GirderSystem[4] = Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
			data.Quality[0] = Encoding.Default.GetString(reader.ReadBytes(10)).Trim();
			data.Quality[1] = Encoding.Default.GetString(reader.ReadBytes(10)).Trim();
			data.Quality[2] = Encoding.Default.GetString(reader.ReadBytes(10)).Trim();
			data.Quality[3] = Encoding.Default.GetString(reader.ReadBytes(10)).Trim();
			data.Quality[4] = Encoding.Default.GetString(reader.ReadBytes(10)).Trim();
			data.ProductCode = Encoding.Default.GetString(reader.ReadBytes(16)).Trim();
			data.CCB = reader.ReadInt16();
			data.CCT = reader.ReadInt16();
			data.CCL = reader.ReadInt16();
			data.CCR = reader.ReadInt16();
			data.Reserved = (char)reader.ReadByte();
			// ReadChars(16) replaces Cuserid with a new array of up to 16 chars decoded with the
			// reader's encoding.
			data.Cuserid = reader.ReadChars(16);
			// ReadChar decodes one char, matching writer.Write(char); with ASCII content Day and
			// Month take 1 byte each and the date 4 in all.
			data.CDate.Day = reader.ReadChar();
			data.CDate.Month = reader.ReadChar();
			data.CDate.Year = reader.ReadInt16();
			data.CTime = reader.ReadInt32();
			data.Muserid = reader.ReadChars(16);
			data.MDate.Day = reader.ReadChar();
			data.MDate.Month = reader.ReadChar();
			data.MDate.Year = reader.ReadInt16();
			data.MTime = reader.ReadInt32();
			data.LMesh[0] = Encoding.Default.GetString(reader.ReadBytes(8)).Trim();
			data.LMesh[1] = Encoding.Default.GetString(reader.ReadBytes(8)).Trim();
			data.LMesh[2] = Encoding.Default.GetString(reader.ReadBytes(8)).Trim();
			data.LMesh[3] = Encoding.Default.GetString(reader.ReadBytes(8)).Trim();
			data.LMesh[4] = Encoding.Default.GetString(reader.ReadBytes(8)).Trim();
			data.CQual[0] = Encoding.Default.GetString(reader.ReadBytes(10)).Trim();
			data.CQual[1] = Encoding.Default.GetString(reader.ReadBytes(10)).Trim();
			data.CQual[2] = Encoding.Default.GetString(reader.ReadBytes(10)).Trim();
			data.CQual[3] = Encoding.Default.GetString(reader.ReadBytes(10)).Trim();
			data.CQual[4] = Encoding.Default.GetString(reader.ReadBytes(10)).Trim();
			data.HWapS[0] = reader.ReadInt32();
			data.HWapS[1] = reader.ReadInt32();
			data.HWapS[2] = reader.ReadInt32();
			data.HWapS[3] = reader.ReadInt32();
			data.HWapS[4] = reader.ReadInt32();
			data.VWapP[0] = reader.ReadInt32();
			data.VWapP[1] = reader.ReadInt32();
			data.VWapP[2] = reader.ReadInt32();
			data.VWapP[3] = reader.ReadInt32();
			data.VWapP[4] = reader.ReadInt32();
			data.VWapS[0] = reader.ReadInt32();
			data.VWapS[1] = reader.ReadInt32();
			data.VWapS[2] = reader.ReadInt32();
			data.VWapS[3] = reader.ReadInt32();
			data.VWapS[4] = reader.ReadInt32();
			data.VerkortHWap[0] = reader.ReadInt32();
			data.VerkortHWap[1] = reader.ReadInt32();
			data.VerkortHWap[2] = reader.ReadInt32();
			data.VerkortHWap[3] = reader.ReadInt32();
			data.VerkortHWap[4] = reader.ReadInt32();
			data.VerkortVWap[0] = reader.ReadInt32();
			data.VerkortVWap[1] = reader.ReadInt32();
			data.VerkortVWap[2] = reader.ReadInt32();
			data.VerkortVWap[3] = reader.ReadInt32();
			data.VerkortVWap[4] = reader.ReadInt32();
			data.HDiam[0] = reader.ReadInt32();
			data.HDiam[1] = reader.ReadInt32();
			data.HDiam[2] = reader.ReadInt32();
			data.HDiam[3] = reader.ReadInt32();
			data.HDiam[4] = reader.ReadInt32();
			data.VDiam[0] = reader.ReadInt32();
			data.VDiam[1] = reader.ReadInt32();
			data.VDiam[2] = reader.ReadInt32();
			data.VDiam[3] = reader.ReadInt32();
			data.VDiam[4] = reader.ReadInt32();
			data.ElmType = Encoding.Default.GetString(reader.ReadBytes(8)).Trim();
			data.GirderReinf = (char)reader.ReadByte();
			// RoelData is the last field; after it the reader stands 885 bytes past where readData
			// began, when each char took one byte.
			data.RoelData = reader.ReadChars(32);
			return rc;
		}

		/// <summary>
		/// Fixed record length: the running totals traced through writeData end at 885 when every
		/// char field takes one byte.
		/// </summary>
		public override int getSize()
		{
			return 885;
		}
	}
}
