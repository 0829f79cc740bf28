// Stand-in for Revit's API (RevitAPI.dll): the Autodesk.Revit.DB.Mechanical namespace, named by the add-in's using lines only.
namespace Autodesk.Revit.DB.Mechanical
{
    internal class NamespaceMarker { }
}
