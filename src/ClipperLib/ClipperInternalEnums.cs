/*
 * Internal enums for an edge's side and its left/right direction, each given explicit values 0 and
 * 1.
 */
namespace ClipperLib
{
	enum EdgeSide { esLeft = 0, esRight = 1 };
	enum Direction { dRightToLeft = 0, dLeftToRight = 1 };

}
