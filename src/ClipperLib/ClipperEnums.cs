/*
 * Public option enums for polygon clipping and offsetting: fill rule, join and end styles, boolean
 * operation, and whether a path is subject or clip.
 */
namespace ClipperLib
{
	public enum PolyFillType { pftEvenOdd, pftNonZero, pftPositive, pftNegative };
	public enum JoinType { jtSquare, jtRound, jtMiter };
	public enum EndType { etClosedPolygon, etClosedLine, etOpenButt, etOpenSquare, etOpenRound };
	public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor };
	public enum PolyType { ptSubject, ptClip };

	public enum EndType_ { etClosed, etButt, etSquare, etRound };

}
