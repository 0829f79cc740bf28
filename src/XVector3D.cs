/*
 * Models a directed segment from p1 to p2 in 3D on Revit XYZ points, with the same offset
 * convention as XVector2D: 0 is p1, 1 is p2, and values outside extrapolate. getDelta turns a
 * distance into a displacement along the direction and underlies setLength, normalize and the move
 * methods, while getPoint turns offsets into points. On top of these sit projections, an XY-only
 * intersection, closest approach between two lines, rotation about the segment as an axis,
 * perpendicular construction, parallel and coincidence tests, and endpoint transforms through
 * Extended. Methods that first copy this, as the angle methods do before normalize, leave the
 * caller's value untouched.
 */
using System;
using Autodesk.Revit.DB;
using View = Autodesk.Revit.DB.View;

namespace PlateDraw_Pxml
{
    public struct XVector3D
    {
        public XYZ p1;
        public XYZ p2;

        public double getLength()
        {
            double dx = p2.X - p1.X;
            double dy = p2.Y - p1.Y;
            double dz = p2.Z - p1.Z;
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }
        /// <summary>
        /// Squared length, for comparisons that need no square root.
        /// </summary>
        public double getLengthSquare()
        {
            double dx = p2.X - p1.X;
            double dy = p2.Y - p1.Y;
            double dz = p2.Z - p1.Z;
            return (dx * dx + dy * dy + dz * dz);
        }
        /// <summary>
        /// Compares the squared length with minLength squared, inclusively, so with the default
        /// anything up to 0.001 long counts as zero.
        /// </summary>
        public bool isZeroLength(double minLength = 0.001)
        {
            double lengthSquare = minLength * minLength;
            double dx = p2.X - p1.X;
            double dy = p2.Y - p1.Y;
            double dz = p2.Z - p1.Z;
            double squaredLength = (dx * dx + dy * dy + dz * dz);
            if (squaredLength <= lengthSquare) return true; else return false;
        }
        /// <summary>
        /// Interpolates all three coordinates: (0,0,0)-(2,4,6) at 0.5 gives (1,2,3).
        /// </summary>
        public XYZ getPoint(double Offset)
        {
            double dx;
            double dy;
            double dz;
            dx = p2.X - p1.X;
            dy = p2.Y - p1.Y;
            dz = p2.Z - p1.Z;
            
            return new XYZ(p1.X + dx * Offset, p1.Y + dy * Offset, p1.Z + dz * Offset);
        }
        /// <summary>
        /// Fills the caller's array, which needs at least three slots.
        /// </summary>
        public void getPoint(double Offset, ref double[] Point)
        {
            double dx, dy, dz;
            dx = p2.X - p1.X;
            dy = p2.Y - p1.Y;
            dz = p2.Z - p1.Z;
            Point[0] = p1.X + dx * Offset;
            Point[1] = p1.Y + dy * Offset;
            Point[2] = p1.Z + dz * Offset;
        }
        /// <summary>
        /// Translates the segment so that p1 is newP1, keeping direction and length.
        /// </summary>
        public void moveVectorP1To(XYZ newP1)
        {
            double dx, dy, dz;
            dx = p2.X - p1.X;
            dy = p2.Y - p1.Y;
            dz = p2.Z - p1.Z;
            p1 = newP1;
            p2 = new XYZ(p1.X + dx, p1.Y + dy, p1.Z + dz);
        }
        public void moveVectorWithDelta(double dx, double dy, double dz)
        {
            XYZ delta = new XYZ(dx, dy, dz);
            p1 += delta;
            p2 += delta;
        }

        /// <summary>
        /// Zero-length segment at the origin, which getVectorTussen2lijnen returns as its result
        /// when it fails.
        /// </summary>
        public static XVector3D Null = new XVector3D(0, 0, 0, 0, 0, 0);

        public XVector3D(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            p1 = new XYZ(x1, y1, z1);
            p2 = new XYZ(x2, y2, z2);
        }
        public XVector3D(XYZ v1, XYZ v2)
        {
            p1 = v1;
            p2 = v2;
        }
        /// <summary>
        /// Each array must hold at least three values, read as X, Y and Z.
        /// </summary>
        public XVector3D(double[] _p1, double[] _p2)
        {
            p1 = new XYZ(_p1[0], _p1[1], _p1[2]);
            p2 = new XYZ(_p2[0], _p2[1], _p2[2]);
        }

        public void set(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            p1 = new XYZ(x1, y1, z1);
            p2 = new XYZ(x2, y2, z2);
        }
        public void set(XYZ _p1, XYZ _p2)
        {
            p1 = _p1;
            p2 = _p2;
        }
        public void reverse()
        {
            XYZ Ptemp;
            Ptemp = p1;
            p1 = p2;
            p2 = Ptemp;
        }
        public void set(double[] _p1, double[] _p2)
        {
            p1 = new XYZ(_p1[0], _p1[1], _p1[2]);
            p2 = new XYZ(_p2[0], _p2[1], _p2[2]);
        }
        /// <summary>
        /// Displacement of length Dist along p1 to p2: the direction is scaled by Dist over the
        /// length, so a zero-length segment gives NaN components. For (0,0,0)-(0,3,4) and Dist 10
        /// the result is (0,6,8).
        /// </summary>
        public XYZ getDelta(double Dist)
        {
            double dx, dy, dz, Length, Fact;
            dx = p2.X - p1.X;
            dy = p2.Y - p1.Y;
            dz = p2.Z - p1.Z;
            Length = getLength();
            Fact = Dist / Length;
            return new XYZ(dx * Fact, dy * Fact, dz * Fact);
        }
         public void getDelta(double Dist, out double dx, out double dy, out double dz)
        {
            double tempdx, tempdy, tempdz, Length, Fact;
            tempdx = p2.X - p1.X;
            tempdy = p2.Y - p1.Y;
            tempdz = p2.Z - p1.Z;
            Length = getLength();
            Fact = Dist / Length;
            dx = tempdx * Fact;
            dy = tempdy * Fact;
            dz = tempdz * Fact;
        }
        public double dot(XVector3D Vector)
        {
            double udx, udy, udz, vdx, vdy, vdz;
            udx = p2.X - p1.X;
            udy = p2.Y - p1.Y;
            udz = p2.Z - p1.Z;
            vdx = Vector.p2.X - Vector.p1.X;
            vdy = Vector.p2.Y - Vector.p1.Y;
            vdz = Vector.p2.Z - Vector.p1.Z;
            return udx * vdx + udy * vdy + udz * vdz;
        }
        /// <summary>
        /// Dot product of the direction with point, treated as a vector from the origin.
        /// </summary>
        public double dot(XYZ point)
        {
            double udx, udy, udz, vdx, vdy, vdz;
            udx = p2.X - p1.X;
            udy = p2.Y - p1.Y;
            udz = p2.Z - p1.Z;
            vdx = point.X;
            vdy = point.Y;
            vdz = point.Z;

            return udx * vdx + udy * vdy + udz * vdz;
        }
        /// <summary>
        /// Normal starts at the origin, and its p2 holds the right-hand cross product u x v of the
        /// two directions. Its length is |u||v| times the sine of the angle between them.
        /// </summary>
        public void cross(XVector3D Vector, out XVector3D Normal)
        {
            double udx, udy, udz, vdx, vdy, vdz;
            udx = p2.X - p1.X;
            udy = p2.Y - p1.Y;
            udz = p2.Z - p1.Z;
            vdx = Vector.p2.X - Vector.p1.X;
            vdy = Vector.p2.Y - Vector.p1.Y;
            vdz = Vector.p2.Z - Vector.p1.Z;
            Normal = new XVector3D(0, 0, 0,
            udy * vdz - udz * vdy,
            -(udx * vdz - udz * vdx),
            udx * vdy - udy * vdx);
        }

        /// <summary>
        /// Shifts the segment to the origin and makes it unit length; a zero-length segment turns
        /// into NaN through getDelta.
        /// </summary>
        public void normalize()
        {
            p2 -= p1;
            p1 = XYZ.Zero;
            setLength(1);
        }
        /// <summary>
        /// Keeps p1 and the direction; a negative NewLength flips p2 to the other side of p1.
        /// </summary>
        public void setLength(double NewLength)
        {
            XYZ delta = getDelta(NewLength);
            p2 = p1 + delta;
        }

        public void moveP1Dist(double Dist)
        {
            p1 += getDelta(Dist);
        }
        public void moveP2Dist(double Dist)
        {
            p2 += getDelta(Dist);
        }
        /// <summary>
        /// Both deltas come from the segment before it moves.
        /// </summary>
        public void moveP1P2Dist(double Dist1, double Dist2)
        {
            XYZ delta1, delta2;
            delta1 = getDelta(Dist1);
            delta2 = getDelta(Dist2);
            p1 += delta1;
            p2 += delta2;
        }
        public void moveP1P2Dist(double Dist)
        {
            XYZ delta;
            delta = getDelta(Dist);
            p1 += delta;
            p2 += delta;
        }

        public void setP1Offset(double Offset)
        {
            p1 = getPoint(Offset);
        }
        public void setP2Offset(double Offset)
        {
            p2 = getPoint(Offset);
        }
        public void setP1P2Offset(double Offset1, double Offset2)
        {
            XYZ newp1, newp2;
            newp1 = getPoint(Offset1);
            newp2 = getPoint(Offset2);
            p1 = newp1;
            p2 = newp2;
        }
        /// <summary>
        /// Same line intersection as XVector2D.intersect, using only X and Y: Offset on this
        /// segment, vOffset on Vector. The result is 0 for parallel lines, otherwise 1, plus 2 when
        /// Offset lies in 0..1 and 4 when vOffset does, both widened by Accuracy. Z plays no part,
        /// so segments at different heights can report a hit.
        /// </summary>
        public int intersect2d(XVector3D Vector, out double Offset, out double vOffset, double Accuracy = 0.00000001)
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
        /// Applies Extended.transformLW to each endpoint separately and writes both into Result.
        /// </summary>
        public void transformLW(Matrix Matrix, out XVector3D Result)
        {
            Result.p1 = Extended.transformLW(p1, Matrix);
            Result.p2 = Extended.transformLW(p2, Matrix);
        }
        /// <summary>
        /// Same as transformLW, but with Extended.transformWL.
        /// </summary>
        public void transformWL(Matrix Matrix, out XVector3D Result)
        {
            Result.p1 = Extended.transformWL(p1, Matrix);
            Result.p2 = Extended.transformWL(p2, Matrix);
        }
        /// <summary>
        /// Rotates p by Angle radians about the axis through p1 along p1-to-p2, using the
        /// axis-angle rotation matrix of the unit axis. p is shifted so that p1 is the origin,
        /// rotated, then shifted back. Example: axis (0,0,0)-(0,0,1), p (1,0,0) and Angle pi/2 give
        /// (0,1,0), counterclockwise when looking from p2 toward p1.
        /// </summary>
        public XYZ rotate(XYZ p, double Angle)
        {
            double px, py;
            XVector3D RotVector = new XVector3D(0, 0, 0, p2.X - p1.X, p2.Y - p1.Y, p2.Z - p1.Z);
            // The matrix terms need a unit axis; a zero-length segment makes every result NaN.
            RotVector.setLength(1);
            XYZ ptemp = p;

            ptemp -= p1;
            double Cos, Sin;
            Cos = Math.Cos(Angle);
            Sin = Math.Sin(Angle);
            double nu, nv, nw;
            nu = RotVector.p2.X;
            nv = RotVector.p2.Y;
            nw = RotVector.p2.Z;
            px = 0; py = 0;
            double pz = 0;
            px += (Cos + (1 - Cos) * nu * nu) * ptemp.X;
            px += ((1 - Cos) * nu * nv - nw * Sin) * ptemp.Y;
            px += ((1 - Cos) * nu * nw + nv * Sin) * ptemp.Z;
            py += ((1 - Cos) * nu * nv + nw * Sin) * ptemp.X;
            py += (Cos + (1 - Cos) * nv * nv) * ptemp.Y;
            py += ((1 - Cos) * nv * nw - nu * Sin) * ptemp.Z;
            pz += ((1 - Cos) * nu * nw - nv * Sin) * ptemp.X;
            pz += ((1 - Cos) * nv * nw + nu * Sin) * ptemp.Y;
            pz += (Cos + (1 - Cos) * nw * nw) * ptemp.Z;

            px += p1.X;
            py += p1.Y;
            pz += p1.Z;
            return new XYZ(px, py, pz);
        }

        /// <summary>
        /// Moves p1 by Dist along the other vector's direction, not this segment's.
        /// </summary>
        public void moveP1DistOnVector(double Dist, XVector3D vector)
        {
            double dx, dy, dz;
            vector.getDelta(Dist, out dx, out dy, out dz);
            p1 += new XYZ(dx, dy, dz);
        }
        public void moveP2DistOnVector(double Dist, XVector3D vector)
        {
            double dx, dy, dz;
            vector.getDelta(Dist, out dx, out dy, out dz);
            p2 += new XYZ(dx, dy, dz);
        }
        /// <summary>
        /// Translates the whole segment along vector's direction.
        /// </summary>
        public void moveP1P2DistOnVector(double Dist, XVector3D vector)
        {
            double dx, dy, dz;
            vector.getDelta(Dist, out dx, out dy, out dz);
            XYZ delta = new XYZ(dx, dy, dz); 
            p1 += delta;
            p2 += delta;
        }
        /// <summary>
        /// Returns Point moved Dist along this direction.
        /// </summary>
        public XYZ movePointWithVector(XYZ Point, double Dist)
        {
            double dx, dy, dz;
            getDelta(Dist, out dx, out dy, out dz);
            return new XYZ(Point.X + dx, Point.Y + dy, Point.Z + dz);
        }
        /// <summary>
        /// Replaces vector with its part perpendicular to this segment, starting at p1. d is
        /// vector's component along the unit direction, and subtracting d times that direction
        /// leaves the rest. Example: for this (0,0,0)-(2,0,0), vector (5,5,5)-(8,4,5) has direction
        /// (3,-1,0) and d 3, so it becomes (0,0,0)-(0,-1,0). Its length shrinks to the
        /// perpendicular part.
        /// </summary>
        public void makeVectorOrthoToCurrent(ref XVector3D vector)
        {
            XVector3D This = this;
            This.setLength(1);
            double d;
            d = This.dot(vector);
            // An already perpendicular vector is returned unchanged and keeps its own start point
            // instead of moving to p1.
            if (Math.Abs(d) < 0.0000000000000001) return;
            // When vector runs along this segment, either way, nothing perpendicular is left, so a
            // horizontal normal of the same length is built in the XY plane at p1's height.
            if (Math.Abs(Math.Abs(d) - vector.getLength()) < 0.00000001)
            {
                // Wektory paralelne
                XVector2D temp = new XVector2D(p1.X, p1.Y, p2.X, p2.Y);
                // The 2D helper's Distance is negated, so the normal lies to the left of p1-to-p2
                // in XY.
                XYZ Pt = temp.pointPerpendicularToOffset(0, -vector.getLength());
                vector.set(p1.X, p1.Y, p1.Z, Pt.X, Pt.Y, p1.Z);
                // d is recomputed because the new horizontal vector can still have a component
                // along a segment that slopes in Z.
                d = This.dot(vector);
            }
            // P lies d along the direction from p1, and p1 minus P is the along-axis part to
            // subtract from vector's direction. The new start, P + (p1 - P), equals p1.
            XYZ P = This.getPoint(d);
            double dx, dy, dz, ddx, ddy, ddz;
            dx = p1.X - P.X;
            dy = p1.Y - P.Y;
            dz = p1.Z - P.Z;
            ddx = vector.p2.X - vector.p1.X;
            ddy = vector.p2.Y - vector.p1.Y;
            ddz = vector.p2.Z - vector.p1.Z;
            vector.set(P.X + dx, P.Y + dy, P.Z + dz, p1.X + dx + ddx, p1.Y + dy + ddy, p1.Z + dz + ddz);
        }
        /// <summary>
        /// Offset along the unbounded line: the dot product with the unit direction gives a
        /// distance, which is divided once more by the length. For (0,0,0)-(0,0,4) and Point
        /// (3,0,1) it is 1 / 4 = 0.25. A zero-length segment returns double.MaxValue.
        /// </summary>
        public double offsetPerpendicularToPoint(XYZ Point)
        {
            double dv, t, px, py, pz, nx, ny, nz;
            dv = getLength();
            if (dv == 0) return double.MaxValue;

            px = Point.X - p1.X;
            py = Point.Y - p1.Y;
            pz = Point.Z - p1.Z;
            nx = p2.X - p1.X;
            ny = p2.Y - p1.Y;
            nz = p2.Z - p1.Z;
            nx /= dv; ny /= dv; nz /= dv;
            t = px * nx + py * ny + pz * nz;

            return t / dv;
        }
        /// <summary>
        /// Moves the point at Offset by Distance along PlaneVector's part perpendicular to this
        /// segment, as makeVectorOrthoToCurrent builds it, so PlaneVector chooses the side. A
        /// PlaneVector along this segment falls back to the horizontal left normal.
        /// </summary>
        public XYZ pointPerpendicularToOffset(double Offset, double Distance, XVector3D PlaneVector)
        {
            XVector3D Ortho = PlaneVector;
            makeVectorOrthoToCurrent(ref Ortho);
            XYZ toret, pointAtOffset;

            pointAtOffset = getPoint(Offset);
            toret = pointAtOffset + Ortho.getDelta(Distance);
            return toret;
        }
        /// <summary>
        /// Reversing the cross of this direction with normal points along normal x direction, which
        /// lies in the plane of that normal and at right angles to this segment. For direction +X
        /// and normal +Z the point moves toward +Y. A normal along this segment gives a zero cross
        /// product and NaN.
        /// </summary>
        public XYZ pointPerpendicularToOffsetOnPlane(double Offset, double Distance, XVector3D normal)
        {
            XVector3D Ortho;
            cross(normal, out Ortho);
            Ortho.reverse();
            return getPoint(Offset) + Ortho.getDelta(Distance);
        }
        /// <summary>
        /// Closest-approach segment between the two lines, without the line parameters.
        /// </summary>
        public bool shortestLine(XVector3D vector, out XVector3D result)
        {
            double dummy, dummy2;
            return getVectorTussen2lijnen(vector, out result, out dummy, out dummy2);
        }
        /// <summary>
        /// Finds where the two infinite lines come closest: mua is the offset on this line, mub on
        /// vector, and result runs from the first point to the second. Its length is the distance
        /// between the lines, zero where they cross. It returns false with result left as Null when
        /// either segment has every component under 1e-8 or the lines are parallel. Example:
        /// (0,0,0)-(1,0,0) with (0,1,1)-(0,2,1) gives mua 0, mub -1 and result (0,0,0)-(0,0,1).
        /// </summary>
        public bool getVectorTussen2lijnen(XVector3D vector, out XVector3D result, out double mua, out double mub)
        {
            result = Null;
            mua = mub = 0;
            double d1343, d4321, d1321, d4343, d2121;
            double numer, denom;
            double p13_x, p13_y, p13_z, p43_x, p43_y, p43_z, p21_x, p21_y, p21_z;

            p13_x = p1.X - vector.p1.X;
            p13_y = p1.Y - vector.p1.Y;
            p13_z = p1.Z - vector.p1.Z;
            p43_x = vector.p2.X - vector.p1.X;
            p43_y = vector.p2.Y - vector.p1.Y;
            p43_z = vector.p2.Z - vector.p1.Z;
            if (Math.Abs(p43_x) < 0.00000001 && Math.Abs(p43_y) < 0.00000001 && Math.Abs(p43_z) < 0.00000001) return false;
            p21_x = p2.X - p1.X;
            p21_y = p2.Y - p1.Y;
            p21_z = p2.Z - p1.Z;
            if (Math.Abs(p21_x) < 0.00000001 && Math.Abs(p21_y) < 0.00000001 && Math.Abs(p21_z) < 0.00000001) return false;

            d1343 = p13_x * p43_x + p13_y * p43_y + p13_z * p43_z;
            d4321 = p43_x * p21_x + p43_y * p21_y + p43_z * p21_z;
            d1321 = p13_x * p21_x + p13_y * p21_y + p13_z * p21_z;
            d4343 = p43_x * p43_x + p43_y * p43_y + p43_z * p43_z;
            d2121 = p21_x * p21_x + p21_y * p21_y + p21_z * p21_z;

            // denom is the product of both squared lengths minus the squared dot product, which is
            // zero for parallel directions.
            denom = d2121 * d4343 - d4321 * d4321;
            if (Math.Abs(denom) < 0.00000001) return false;
            numer = d1343 * d4321 - d1321 * d4343;

            mua = numer / denom;
            mub = (d1343 + d4321 * mua) / d4343;

            result = new XVector3D(p1.X + mua * p21_x, p1.Y + mua * p21_y, p1.Z + mua * p21_z,
                                vector.p1.X + mub * p43_x, vector.p1.Y + mub * p43_y, vector.p1.Z + mub * p43_z);
            return true;
        }

        public void set(XVector2D vector)
        {
            set(vector.p1, vector.p2);
        }
        /// <summary>
        /// Copies the 2D endpoints as they are, with whatever Z they carry.
        /// </summary>
        public XVector3D(XVector2D vector)
        {
            p1 = vector.p1;
            p2 = vector.p2;
        }

        /// <summary>
        /// Unsigned angle between the directions, from 0 to pi; positions are ignored.
        /// </summary>
        public double GetPlaneAngleRad(XVector3D vec)
        {
            XVector3D u = this;
            XVector3D v = vec;
            u.normalize();
            v.normalize();
            // Rounding can take the dot product of parallel segments just past -1 or 1.
            return Math.Acos(Math.Max(-1, Math.Min(1, u.dot(v))));
        }

        /// <summary>
        /// Returns pi minus the angle between the directions: the same direction gives pi,
        /// perpendicular gives pi/2 and opposite gives 0.
        /// </summary>
        public double getInnerAngle(XVector3D vec)
        {
            double a;
            a = GetPlaneAngleRad(vec);
            a = Math.PI - Math.Abs(a);
            return a;
        }

        /// <summary>
        /// Tests the cross product's length, |u||v| times the sine of the angle, against an
        /// absolute Accuracy, so the allowed angle shrinks for longer segments. Opposite directions
        /// count as parallel.
        /// </summary>
        public bool isParallel(XVector3D Vector, double Accuracy = 0.00000001)
        {
            XVector3D norm;
            cross(Vector, out norm);
            if (norm.getLength() > Accuracy) return false; else return true;
        }
        /// <summary>
        /// Parallel directions plus Vector.p1 on this line, both tested as cross-product lengths at
        /// or below Accuracy, mean the two lines are one; the segments need not overlap.
        /// </summary>
        public bool isCoincident(XVector3D Vector, double Accuracy = 0.00000001)
        {
            XVector3D norm;
            cross(Vector, out norm);
            if (norm.isZeroLength(Accuracy))
            {
                XVector3D v = new XVector3D(p1, Vector.p1);
                cross(v, out norm);
                if (norm.isZeroLength(Accuracy))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Reports the offset of point only when it lies on this line: its projection onto the unit
        /// direction must match its full distance from p1 within exact. For (0,0,0)-(4,0,0) and
        /// point (1,0,0), t is 1 and the offset 0.25. Off the line, offset stays NaN and the result
        /// is false.
        /// </summary>
        public bool getOffset(XYZ point, out double offset, double exact = 0.00000001)
        {
            offset = double.NaN;
            XVector3D This = this;
            This.setLength(1);
            XVector3D v = new XVector3D(p1, point);
            double t = This.dot(v);
            if (Math.Abs(Math.Abs(t) - v.getLength()) < exact)
            {
                double len = this.getLength();
                if (Math.Abs(len) < 0.00000001) return false;
                offset = t / len;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Coincident lines overlap unless both of Vector's endpoints sit before p1 or both sit
        /// past p2; touching at offset 0 or 1 still counts.
        /// </summary>
        public bool isOverlap(XVector3D Vector, double Accuracy = 0.00000001)
        {
            if (isCoincident(Vector, Accuracy))
            {
                double offset1, offset2;
                getOffset(Vector.p1, out offset1, 0.00000001);
                getOffset(Vector.p2, out offset2, 0.00000001);
                // && binds before ||, so this reads as (both below 0) or (both above 1).
                if (offset1 < 0 && offset2 < 0 || offset1 > 1 && offset2 > 1) return false;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Uses only X and Y of each direction, each divided by its own getLength, which for this
        /// segment includes Z. The clamped dot product gives the angle, and pi minus it is
        /// returned, as in the 3D overload.
        /// </summary>
        public double getInnerAngle(XVector2D vec)
        {
            double len1, len2, t;
            len1 = getLength();
            len2 = vec.getLength();
            double n1x = (p2.X - p1.X) / len1;
            double n1y = (p2.Y - p1.Y) / len1;
            double n2x = (vec.p2.X - vec.p1.X) / len2;
            double n2y = (vec.p2.Y - vec.p1.Y) / len2;
            t = n1x * n2x + n1y * n2y;
            t = Math.Acos(Math.Max(-1, Math.Min(1, t)));
            t = Math.PI - t;
            return t;
        }
    }
}
