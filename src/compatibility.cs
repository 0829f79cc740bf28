/*
 * Extension methods that route creation-style and accessor-style calls to Revit's factory and
 * accessor methods, plus a level lookup for host objects.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.Creation;

namespace PlateDraw_Pxml
{
    internal static class compatibility
    {
        static public Autodesk.Revit.DB.Document activeDocument;

        /// <summary>
        /// With bound true the two points are the start and end; otherwise point is the origin and
        /// endOrDirection the direction of an unbounded line.
        /// </summary>
        static public Line NewLine(this Autodesk.Revit.Creation.Application thiz,XYZ point,XYZ endOrDirection,bool bound)
        {
            if (bound)
                return Autodesk.Revit.DB.Line.CreateBound(point,endOrDirection);
            else
                return Autodesk.Revit.DB.Line.CreateUnbound(point,endOrDirection);
        }

        static public XYZ get_EndPoint(this Autodesk.Revit.DB.Curve curve,Int32 index)
        {
            return curve.GetEndPoint(index);
        }

        static public Autodesk.Revit.DB.Curve get_Transformed(this Autodesk.Revit.DB.Curve curve,Transform transform)
        {
            return curve.CreateTransformed(transform);
        }

        /// <summary>
        /// The plane is created in the static activeDocument, so that field must be set before this
        /// is called.
        /// </summary>
        static public SketchPlane NewSketchPlane(this Autodesk.Revit.Creation.Document thiz,Plane plane)
        {
            return Autodesk.Revit.DB.SketchPlane.Create(activeDocument,plane);
        }


        /// <summary>
        /// Returns null when the host's LevelId does not resolve to a Level.
        /// </summary>
        static public Level GetLevel(this HostObject hostObject)
        {
            return hostObject.Document.GetElement(hostObject.LevelId) as Level;
        }
    }
}
