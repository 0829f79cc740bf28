/*
 * Models a directed segment from p1 to p2 in the XY plane on Revit XYZ points, with the plane
 * geometry the drawing code builds on: lengths, parametric points, projections, intersections,
 * offsets, rotations and moves. Most methods read only X and Y and write Z as 0, so a stored Z is
 * dropped once a method rebuilds that point. Positions along the segment are offsets: 0 is p1, 1
 * is p2, and values outside extrapolate along the line. getPoint, getDelta and intersect are the
 * building blocks the other members call. Being a struct, the mutating methods change only the
 * variable they are called on.
 */
using System;
using Autodesk.Revit.DB;
using TransactionStatus = Autodesk.Revit.DB.TransactionStatus;

namespace PlateDraw_Pxml
{
    public struct XVector2D
    {
        public XYZ p1;
        public XYZ p2;
        /// <summary>
        /// Only X and Y are compared, each against an absolute 1e-8, so two points that differ only
        /// in Z still count as zero length.
        /// </summary>
        public bool isZeroLength()
        {
            if ((Math.Abs(p1.X - p2.X) < 0.00000001) && (Math.Abs(p1.Y - p2.Y) < 0.00000001)) return true;
            return false;
        }
        public void setZeroLength()
        {
            p1 = XYZ.Zero;
            p2 = XYZ.Zero;
        }

        public XVector2D(double x1, double y1, double x2, double y2)
        {
            p1 = new XYZ(x1, y1, 0);
            p2 = new XYZ(x2, y2, 0);
        }
        public XVector2D(XYZ _p1, XYZ _p2)
        {
            p1 = _p1;
            p2 = _p2;
        }

        /// <summary>
        /// Length in the XY plane; Z differences are ignored.
        /// </summary>
        public double getLength()
        {
            double dx = p2.X - p1.X;
            double dy = p2.Y - p1.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }
        public void reverse()
        {
            XYZ Ptemp;
            Ptemp = p1;
            p1 = p2;
            p2 = Ptemp;
        }

        /// <summary>
        /// Linear interpolation by parameter: with p1 (0,0) and p2 (4,2), Offset 0.5 gives (2,1)
        /// and Offset -1 gives (-4,-2). The result's Z is always 0.
        /// </summary>
        public XYZ getPoint(double Offset)
        {
            double dx;
            dx = p2.X - p1.X;
            double dy;
            dy = p2.Y - p1.Y;
            return new XYZ(p1.X + dx * Offset, p1.Y + dy * Offset, 0);
        }
        /// <summary>
        /// Writes X and Y into the first two slots of the caller's array, which must hold at least
        /// two elements; the array itself is not replaced.
        /// </summary>
        public void getPoint(double Offset, ref double[] Point)
        {
            double dx, dy;
            dx = p2.X - p1.X;
            dy = p2.Y - p1.Y;
            Point[0] = p1.X + dx * Offset;
            Point[1] = p1.Y + dy * Offset;
        }

        static private XVector2D Null = new XVector2D(0, 0, 0, 0);

        /// <summary>
        /// Copies the 3D endpoints as they are, Z included.
        /// </summary>
        public void set(XVector3D vector)
        {
            set(vector.p1, vector.p2);
        }
        public void set(XYZ p1_2d, XYZ p2_2d)
        {
            p1 = p1_2d;
            p2 = p2_2d;
        }
        public void set(double x1, double y1, double x2, double y2)
        {
            p1 = new XYZ(x1, y1, 0);
            p2 = new XYZ(x2, y2, 0);
        }
        /// <summary>
        /// Returns a displacement of length dist along p1 to p2, with negative dist pointing back
        /// toward p1. The direction's components are scaled by dist over the length, so a
        /// zero-length segment yields NaN components. For (0,0)-(3,4) and dist 10, the factor is 2
        /// and the result is (6,8,0).
        /// </summary>
        public XYZ getDelta(double dist)
        {
            double dx, dy, Length, Fact;
            dx = p2.X - p1.X;
            dy = p2.Y - p1.Y;
            Length = getLength();
            Fact = dist / Length;
            return new XYZ(dx * Fact, dy * Fact, 0.0);
        }
        /// <summary>
        /// Same displacement as the XYZ overload, split into two outputs.
        /// </summary>
        public void getDelta(double dist, out double dx, out double dy)
        {
            double tempdx, tempdy, Length, Fact;
            tempdx = p2.X - p1.X;
            tempdy = p2.Y - p1.Y;
            Length = getLength();
            Fact = dist / Length;
            dx = tempdx * Fact;
            dy = tempdy * Fact;
        }
        /// <summary>
        /// Dot product of the two direction vectors, regardless of where either segment starts.
        /// </summary>
        public double dot(XVector2D vector)
        {
            double udx, udy, vdx, vdy;
            udx = p2.X - p1.X;
            udy = p2.Y - p1.Y;
            vdx = vector.p2.X - vector.p1.X;
            vdy = vector.p2.Y - vector.p1.Y;
            return udx * vdx + udy * vdy;
        }
        /// <summary>
        /// Z component of the cross product of the directions. It is positive when vector turns
        /// counterclockwise from this one, negative when clockwise, and zero when parallel. Its
        /// size is the product of both lengths times the sine of the angle between them.
        /// </summary>
        public double crossZ(XVector2D vector)
        {
            double udx, udy, vdx, vdy;
            udx = p2.X - p1.X;
            udy = p2.Y - p1.Y;
            vdx = vector.p2.X - vector.p1.X;
            vdy = vector.p2.Y - vector.p1.Y;

            return udx * vdy - udy * vdx;
        }
        /// <summary>
        /// Same test as the fuller overload, discarding the parameter on Vector.
        /// </summary>
        public int intersect(XVector2D Vector, out double Offset, double Accuracy = 0.00000001)
        {
            double nouse;
            return intersect(Vector, out Offset, out nouse, Accuracy);
        }
        /// <summary>
        /// Intersects the two infinite lines and reports Offset on this segment and vOffset on
        /// Vector. The result is a bit set: 0 when the determinant is under Accuracy (parallel
        /// lines, both outputs left NaN), otherwise 1, plus 2 when Offset lies in 0..1 and 4 when
        /// vOffset does, both ranges widened by Accuracy. Example: this (0,0)-(2,0) and Vector
        /// (1,-1)-(1,1) give n 2 and d 4, both offsets 0.5, and result 7.
        /// </summary>
        public int intersect(XVector2D Vector, out double Offset, out double vOffset, double Accuracy = 0.00000001)
        {
            double d, n;
            Offset = double.NaN;
            vOffset = double.NaN;
            n = (Vector.p2.X - Vector.p1.X) * (p1.Y - Vector.p1.Y) - (Vector.p2.Y - Vector.p1.Y) * (p1.X - Vector.p1.X);
            d = (Vector.p2.Y - Vector.p1.Y) * (p2.X - p1.X) - (Vector.p2.X - Vector.p1.X) * (p2.Y - p1.Y);
            if (Math.Abs(d) < Accuracy) return 0;
            int toret = 1;

            Offset = n / d;

            if (Offset >= -Accuracy && Offset <= 1 + Accuracy) toret |= 2;
            vOffset = ((p2.X - p1.X) * (p1.Y - Vector.p1.Y) - (p2.Y - p1.Y) * (p1.X - Vector.p1.X)) / d;
            if (vOffset >= -Accuracy && vOffset <= 1 + Accuracy) toret |= 4;
            
            return toret;
        }
        /// <summary>
        /// Same determinant as intersect against an absolute tolerance, so the test scales with
        /// both lengths. Opposite directions also count as parallel.
        /// </summary>
        public bool isParalel(XVector2D Vector, double Accuracy = 0.00000001)
        {
            double d;
            d = (Vector.p2.Y - Vector.p1.Y) * (p2.X - p1.X) - (Vector.p2.X - Vector.p1.X) * (p2.Y - p1.Y);
            if (Math.Abs(d) < Accuracy) return true;
            return false;
        }
        /// <summary>
        /// Scaling Accuracy by this length makes the tests relative to this segment. A zero-length
        /// segment makes Accuracy 0, and the first test then always returns false. After the
        /// parallel check, n1 and n2 are cross products of each direction with p1 minus Vector.p1.
        /// Both being near zero means p1 lies on Vector's line, so the lines are one, whether or
        /// not the segments overlap.
        /// </summary>
        public bool isCoincident(XVector2D Vector, double Accuracy = 0.00000001)
        {
            Accuracy *= getLength();
            double d, n1, n2;
            d = (Vector.p2.Y - Vector.p1.Y) * (p2.X - p1.X) - (Vector.p2.X - Vector.p1.X) * (p2.Y - p1.Y);
            if (Math.Abs(d) >= Accuracy) return false;
            n1 = (Vector.p2.X - Vector.p1.X) * (p1.Y - Vector.p1.Y) - (Vector.p2.Y - Vector.p1.Y) * (p1.X - Vector.p1.X);
            n2 = (p2.X - p1.X) * (p1.Y - Vector.p1.Y) - (p2.Y - p1.Y) * (p1.X - Vector.p1.X);
            if (Math.Abs(n1) >= Accuracy) return false;
            if (Math.Abs(n2) >= Accuracy) return false;
            return true;
        }
        /// <summary>
        /// Projects Point onto the infinite line: the dot product of p1-to-Point with the
        /// direction, divided by the squared length, gives an unclamped offset. For (0,0)-(4,0) and
        /// Point (1,3) that is 4 / 16 = 0.25. A zero-length segment returns double.MaxValue.
        /// </summary>
        public double offsetPerpendicularToPoint(XYZ Point)
        {
            double dv, t;
            dv = getLength();
            if (dv == 0) return double.MaxValue;
            t = (Point.X - p1.X) * (p2.X - p1.X) + (Point.Y - p1.Y) * (p2.Y - p1.Y);
            t /= dv * dv;
            return t;
        }

        /// <summary>
        /// The unit normal (dy, -dx) points to the right of p1-to-p2, the side where
        /// pointSideVector gives -1. For (0,0)-(1,0), Offset 0 and Distance 2 give (0,-2). A
        /// negative Distance goes left.
        /// </summary>
        public XYZ pointPerpendicularToOffset(double Offset, double Distance)
        {
            XYZ pointAtOffset, toret;
            double nx, ny, v;
            pointAtOffset = getPoint(Offset);
            v = getLength();
            nx = (p2.Y - p1.Y) / v;
            ny = -(p2.X - p1.X) / v;
            toret = new XYZ(pointAtOffset.X + nx * Distance, pointAtOffset.Y + ny * Distance, 0);
            return toret;
        }
        /// <summary>
        /// Moves p1 to the origin and shortens p2 to a unit direction.
        /// </summary>
        public void normalize()
        {
            p2 -= p1;
            p1 = XYZ.Zero;
            setLength(1);
        }
        /// <summary>
        /// Direction angle in radians from atan2, in the range -pi..pi.
        /// </summary>
        public double getAngleRad()
        {
            return Math.Atan2(p2.Y - p1.Y, p2.X - p1.X);
        }
        /// <summary>
        /// Acos of the unit dot product gives 0 to pi with no sign; a zero-length input gives NaN.
        /// The dot product is kept within -1 to 1, which rounding can pass for parallel segments.
        /// </summary>
        public double getAngleRad(XVector2D vec)
        {
            XVector2D u = this;
            XVector2D v = vec;
            u.normalize();
            v.normalize();
            return Math.Acos(Math.Max(-1, Math.Min(1, u.dot(v))));
        }
        /// <summary>
        /// Angle is the absolute direction p2 gets from p1, not an amount added to the current one;
        /// the length is kept.
        /// </summary>
        public void rotateAroundP1Rad(double Angle)
        {
            double length;
            length = getLength();
            p2 = new XYZ(p1.X + Math.Cos(Angle) * length, p1.Y + Math.Sin(Angle) * length, 0);
        }
        /// <summary>
        /// Places p1 so that the direction from p1 to p2 is Angle, keeping p2 and the length.
        /// </summary>
        public void rotateAroundP2Rad(double Angle)
        {
            double length;
            length = getLength();
            p1 = new XYZ(p2.X + Math.Cos(Angle) * -length, p2.Y + Math.Sin(Angle) * -length, 0);
        }
        /// <summary>
        /// Turns the segment to the absolute direction Angle about the point at Offset, which stays
        /// fixed and keeps its offset. The part before it is dl * Offset long and the rest dl * (1
        /// - Offset). With Offset 0.5 the segment turns around its middle.
        /// </summary>
        public void rotateOffsetRad(double Angle, double Offset)
        {
            XYZ Offsetpoint, newp1, newp2;
            double dl, nx, ny;
            Offsetpoint = getPoint(Offset);
            nx = Math.Cos(Angle);
            ny = Math.Sin(Angle);
            dl = getLength();
            newp1 = new XYZ(Offsetpoint.X + nx * -dl * Offset, Offsetpoint.Y + ny * -dl * Offset, 0);
            newp2 = new XYZ(Offsetpoint.X + nx * dl * (1 - Offset), Offsetpoint.Y + ny * dl * (1 - Offset), 0);
            p1 = newp1;
            p2 = newp2;
        }
        /// <summary>
        /// Grows the segment to meet Vector's line: a hit before p1 moves p1, a hit beyond p2 moves
        /// p2, and a hit inside leaves the segment unchanged. With SegmentOnly, the hit must fall
        /// within Vector's own 0..1, with no tolerance, or the method returns false without change.
        /// Parallel lines leave the segment as is and still return true.
        /// </summary>
        public bool extend(XVector2D Vector, bool SegmentOnly = true)
        {
            double VectorOffset, ExtendOffset;
            if (intersect(Vector, out ExtendOffset, out VectorOffset, 0.00000001) != 0)
            {
                if (SegmentOnly)
                {
                    if (VectorOffset < 0 || VectorOffset > 1) return false;
                }
                if (ExtendOffset < 0) p1 = getPoint(ExtendOffset);
                if (ExtendOffset > 1) p2 = getPoint(ExtendOffset);
            }
            return true;
        }
        /// <summary>
        /// The half the hit falls in decides which end moves: before the middle p1 is cut,
        /// otherwise p2. A hit outside 0..1 on this segment leaves it untouched.
        /// </summary>
        public bool trim(XVector2D Vector, bool SegmentOnly = true)
        {
            double VectorOffset, TrimOffset;
            // Returns false only when SegmentOnly applies and the hit misses Vector's own 0..1;
            // parallel lines return true with no change.
            if (intersect(Vector, out TrimOffset, out VectorOffset, 0.00000001) != 0)
            {
                if (SegmentOnly)
                {
                    if (VectorOffset < 0 || VectorOffset > 1) return false;
                }
                // A hit at exactly 0.5 falls to the second branch and moves p2. For (0,0)-(10,0)
                // cut at x 3, p1 becomes (3,0).
                if ((TrimOffset >= 0) && (TrimOffset < 0.5)) p1 = getPoint(TrimOffset);
                else if ((TrimOffset >= 0) && (TrimOffset <= 1)) p2 = getPoint(TrimOffset);
            }
            return true;
        }
        /// <summary>
        /// Writes into Vector a copy of this segment shifted Distance to the right side, as
        /// pointPerpendicularToOffset defines it; this segment is not changed.
        /// </summary>
        public void paralelVector(ref XVector2D Vector, double Distance)
        {
            Vector.p1 = pointPerpendicularToOffset(0, Distance);
            Vector.p2 = pointPerpendicularToOffset(1, Distance);
        }
        /// <summary>
        /// Both new points are computed before either is assigned, because
        /// pointPerpendicularToOffset reads p1 and p2.
        /// </summary>
        public void moveParalel(double Distance)
        {
            XYZ newp1, newp2;
            newp1 = pointPerpendicularToOffset(0, Distance);
            newp2 = pointPerpendicularToOffset(1, Distance);
            p1 = newp1;
            p2 = newp2;
        }
        /// <summary>
        /// Keeps p1 and the atan2 direction. A negative NewLength points p2 backward, and a
        /// zero-length segment has atan2 0 and so grows along +X.
        /// </summary>
        public void setLength(double NewLength)
        {
            double angle;
            angle = Math.Atan2(p2.Y - p1.Y, p2.X - p1.X);
            p2 = new XYZ(p1.X + Math.Cos(angle) * NewLength, p1.Y + Math.Sin(angle) * NewLength, 0);
        }
        /// <summary>
        /// Shifts p1 by Dist along the direction, changing the length; a positive Dist moves p1
        /// toward p2 and then past it.
        /// </summary>
        public void moveP1Dist(double Dist)
        {
            p1 += getDelta(Dist);
        }
        /// <summary>
        /// Sets p2 at Dist from p1 in the current direction, so the result has length |Dist|.
        /// </summary>
        public void moveP2DistRelToP1(double Dist)
        {
            p2 = p1 + getDelta(Dist);
        }
        /// <summary>
        /// p1 is placed Dist past p2 along the p1-to-p2 direction. For (0,0)-(10,0), Dist -4 gives
        /// p1 (6,0); a positive Dist would put p1 beyond p2 and reverse the direction.
        /// </summary>
        public void moveP1DistRelToP2(double Dist)
        {
            p1 = p2 + getDelta(Dist);
        }
        public void moveP2Dist(double Dist)
        {
            p2 += getDelta(Dist);
        }
        /// <summary>
        /// Translates without changing direction or length, so that p1 lands on vector.p2 in X and
        /// Y; the Z of both points is kept.
        /// </summary>
        public void appendToVector(XVector2D vector)
        {
            XYZ delta;
            delta = new XYZ(vector.p2.X - p1.X, vector.p2.Y - p1.Y, 0);
            p1 += delta;
            p2 += delta;
        }
        /// <summary>
        /// Both deltas come from the original segment before either end moves, so Dist2 does not
        /// depend on Dist1.
        /// </summary>
        public void moveP1P2Dist(double Dist1, double Dist2)
        {
            XYZ delta1, delta2;
            delta1 = getDelta(Dist1);
            delta2 = getDelta(Dist2);
            p1 += delta1;
            p2 += delta2;
        }
        /// <summary>
        /// Slides the whole segment Dist along its own direction.
        /// </summary>
        public void moveP1P2Dist(double Dist)
        {
            XYZ delta;
            delta = getDelta(Dist);
            p1 += delta;
            p2 += delta;
        }

        /// <summary>
        /// Translates the segment so that its point at offset lands on point in X and Y.
        /// </summary>
        public void moveVectorOffsetToPoint(double offset, XYZ point)
        {
            XYZ delta, Offset;
            Offset = getPoint(offset);
            delta = new XYZ(point.X - Offset.X, point.Y - Offset.Y, 0);
            p1 += delta;
            p2 += delta;
        }

        /// <summary>
        /// Converts a distance into an offset; a zero-length segment returns 0.
        /// </summary>
        public double getOffsetFromDist(double Dist)
        {
            double v;
            v = getLength();
            if (v > 0) return Dist / v; else return 0;
        }

        public void setP1Offset(double Offset)
        {
            p1 = getPoint(Offset);
        }
        public void SetP2Offset(double Offset)
        {
            p2 = getPoint(Offset);
        }
        /// <summary>
        /// Both offsets refer to the original segment: for (0,0)-(2,0), offsets -0.5 and 1.5 give
        /// (-1,0)-(3,0).
        /// </summary>
        public void setP1P2Offset(double Offset1, double Offset2)
        {
            XYZ newp1, newp2;
            newp1 = getPoint(Offset1);
            newp2 = getPoint(Offset2);
            p1 = newp1;
            p2 = newp2;
        }
        /// <summary>
        /// Sets p2 at the absolute angle GradRadAbs and at distance Len from p1.
        /// </summary>
        public void polarAroundP1(double GradRadAbs, double Len)
        {
            p2 = new XYZ(p1.X + Math.Cos(GradRadAbs) * Len, p1.Y + Math.Sin(GradRadAbs) * Len, 0);
        }
        /// <summary>
        /// Unlike rotateAroundP2Rad, the angle here is the direction from p2 toward p1.
        /// </summary>
        public void PolarAroundP2(double GradRadAbs, double Len)
        {
            p1 = new XYZ(p2.X + Math.Cos(GradRadAbs) * Len, p2.Y + Math.Sin(GradRadAbs) * Len, 0);
        }
        /// <summary>
        /// Measures the distance to the infinite line, not the segment, because the projected
        /// offset is not clamped. getPoint returns Z 0, so a nonzero Z on Point adds to the
        /// distance.
        /// </summary>
        public double getDistPointVector(XYZ Point)
        {
            double off;
            off = offsetPerpendicularToPoint(Point);
            off = getPoint(off).DistanceTo(Point); return off;
        }
        /// <summary>
        /// Also returns the foot of the perpendicular in Plr.
        /// </summary>
        public double getDistPointVector(XYZ Point, out XYZ Plr)
        {
            double off;
            off = offsetPerpendicularToPoint(Point);
            Plr = getPoint(off);
            off = Plr.DistanceTo(Point); return off;
        }
        /// <summary>
        /// Returns 1 when Point lies left of p1-to-p2, -1 when right and 0 on the line. The
        /// tolerance applies to the raw cross product, which equals length times distance, so
        /// longer segments tighten it in distance terms.
        /// </summary>
        public int pointSideVector(XYZ Point)
        {
            XVector2D vec = new XVector2D(p1, Point);
            double v;
            v = crossZ(vec);
            if (Math.Abs(v) < 0.00000001) return 0;
            if (v < 0) return -1; else return 1;
        }
        public int pointSideVector(double x, double y)
        {
            XYZ point = new XYZ(x, y, 0);
            return pointSideVector(point);
        }
        /// <summary>
        /// Returns Point moved Dist along this direction; Point's Z is kept.
        /// </summary>
        public XYZ movePointWithVector(XYZ Point, double Dist)
        {
            return Point + getDelta(Dist);
        }
        /// <summary>
        /// Keeps direction and length; p2 gets Z 0, while p1 takes newP's Z.
        /// </summary>
        public void moveVectorP1To(XYZ newP)
        {
            double dx, dy;
            dx = p2.X - p1.X;
            dy = p2.Y - p1.Y;
            p1 = newP;
            p2 = new XYZ(p1.X + dx, p1.Y + dy, 0);
        }
        /// <summary>
        /// Keeps direction and length with p2 on newP; p1 gets Z 0.
        /// </summary>
        public void moveVectorP2To(XYZ newP)
        {
            double dx, dy;
            dx = p2.X - p1.X;
            dy = p2.Y - p1.Y;
            p2 = newP;
            p1 = new XYZ(p2.X - dx, p2.Y - dy, 0);
        }

        /// <summary>
        /// Translates both points and sets their Z to 0.
        /// </summary>
        public void moveVectorWithDelta(double dx, double dy)
        {
            p1 = new XYZ(p1.X + dx, p1.Y + dy, 0);
            p2 = new XYZ(p2.X + dx, p2.Y + dy, 0);
        }
    }
}
