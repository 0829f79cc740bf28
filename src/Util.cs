/*
 * Keeps lists of plate contours in step with a Revit model, and offers geometry and parameter
 * helpers around them. filterContouren builds one FILTER_CONTOUR per host: the host's contour
 * points, its merkbol or sectdir marker, the marker's Z axis as normal, and the family instances
 * whose origin passes Util3D.pointInside3DBox, sorted into materials, girders and macbase lists.
 * modifyContouren then updates such a list from the added, updated and removed ids of one change
 * batch. Other helpers cast rays through a 3D view to find host faces or the merkbol under a
 * point, and find dependent elements by deleting inside a rolled-back transaction. Still others
 * write ITC_ATTRIB_ parameters from text with millimetre conversion, toggle the active work plane
 * while a DocumentChanged handler sets the static gridUpdate flag, and turn a transform into
 * rotation angles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Windows.Forms;

namespace PlateDraw_Pxml
{
    public partial class Util
    {
        /// <summary>
        /// Updates contouren in place, in four passes whose order matters: refresh or clear
        /// contours of known hosts, create contours for newly added hosts, place updated and added
        /// instances, then take removed instances out. New contours are appended before the
        /// placement pass, so instances added together with their host can already land in them.
        /// activeContour must not be null, because its merkBol is read for every classified
        /// instance, and it is tried before all other contours.
        /// </summary>
        public static void modifyContouren(Document document, FILTER_CONTOUR activeContour, List<FILTER_CONTOUR> contouren, ICollection<ElementId> add, ICollection<ElementId> remove, ICollection<ElementId> update)
        {
            int i;
            for (i = 0; i < contouren.Count; i++)
            {
                // Every contour whose host appears in update is recomputed.
                if (update.Contains(contouren[i].host.Id))
                {
                    // Only the contour points are rebuilt from the host geometry; marker,
                    // transforms, normal and instance lists keep their values.
                    contouren[i].contourFeet = getElementContourWorldFeet(contouren[i].host, 20, null, false);
                }
                else if (remove.Contains(contouren[i].host.Id))
                {
                    // A removed host keeps its entry, marker and lists; only its points are
                    // emptied.
                    contouren[i].contourFeet.Clear();
                }
            }
            foreach (ElementId id in add)
            {
                // Only ids that resolve to a HostObject start a new contour, and for each such
                // host the whole add collection is scanned again for markers, so the work grows
                // with the square of the batch size.
                HostObject ho = document.GetElement(id) as HostObject;

                FamilyInstance merkbol = null;
                FamilyInstance sectdir = null;

                if (ho != null)
                {
                    foreach (ElementId id1 in add)
                    {
                        FamilyInstance f = document.GetElement(id1) as FamilyInstance;
                        if (f != null)
                        {
                            string familyName = f.Name;
                            if (f.Host != null)
                            {
                                // A host whose markers were added in an earlier batch gets no
                                // contour here, since only the add collection is searched; if
                                // several instances match, the last one scanned is kept.
                                if (familyName.startsWithI("merkbol") && f.Host.Id == ho.Id) merkbol = f;
                                if (familyName.startsWithI("sectdir") && f.Host.Id == ho.Id) sectdir = f;
                            }
                        }
                    }

                    // The contour is made once all added instances have been looked at, so each new
                    // host gets one contour, with both its merkbol and its sectdir.
                    if (merkbol != null || sectdir != null)
                    {
                        FILTER_CONTOUR newContour = new FILTER_CONTOUR();

                        newContour.merkBol = merkbol;
                        newContour.sectDir = sectdir;
                        // The merkbol's transform is preferred and the sectdir's is used only
                        // without a merkbol; LW holds the marker transform, WL its inverse, and
                        // BasisZ becomes the normal used by the box test.
                        if (merkbol != null)
                        {
                            newContour.bottomFaceTransformLW = newContour.merkBol.GetTransform();
                            newContour.bottomFaceTransformWL = newContour.bottomFaceTransformLW.Inverse;
                            newContour.normal = newContour.bottomFaceTransformLW.BasisZ;
                        }
                        else if (newContour.sectDir != null)
                        {
                            newContour.bottomFaceTransformLW = newContour.sectDir.GetTransform();
                            newContour.bottomFaceTransformWL = newContour.bottomFaceTransformLW.Inverse;
                            newContour.normal = newContour.bottomFaceTransformLW.BasisZ;
                        }

                        newContour.host = ho;
                        // Not local: the contour points stay in world coordinates as returned by
                        // getElementContourWorldFeet.
                        newContour.local = false;

                        // The lists start empty and are filled by the placement pass below, which
                        // also sees this new contour.
                        newContour.materials = new List<FamilyInstance>();
                        newContour.girders = new List<FamilyInstance>();
                        newContour.macbase = new List<FamilyInstance>();

                        newContour.contourFeet = getElementContourWorldFeet(newContour.host, 20, null, false);

                        contouren.Add(newContour);
                    }
                }
            }

            // Pass i = 0 handles update and pass i = 1 handles add; they differ only in how an
            // instance already present is treated.
            for (i = 0; i < 2; i++)
            {
                ICollection<ElementId> lst = null;
                switch (i)
                {
                    case 0:
                        lst = update;
                        break;

                    case 1:
                        lst = add;
                        break;
                }
                foreach (ElementId id in lst)
                {
                    FamilyInstance f = document.GetElement(id) as FamilyInstance;
                    if (f != null)
                    {

                        // ITC_CONST_ID is read from the type's parameters, "" when absent, and
                        // matched exactly; a name starting with "macbase" overrides it, so an
                        // instance named "macbase_a" whose type says GIRDER counts as Macbase.
                        // Anything else stays Unknown and is skipped.
                        string const_id = getParameterAsString(f.Symbol.ParametersMap, "ITC_CONST_ID", "");
                        MatType mt = MatType.Unknown;
                        if (const_id == "MATERIAL_FIXED") mt = MatType.Material_Fixed;
                        if (const_id == "MATERIAL_RESCALE") mt = MatType.Material_Rescale;
                        if (const_id == "GIRDER") mt = MatType.Girder;
                        if (f.Name.startsWithI("macbase")) mt = MatType.Macbase;

                        if (mt != MatType.Unknown)
                        {
                            FILTER_CONTOUR claimingContour = null;
                            Util3D.PointInside pi;

                            // The active contour competes only when it has a merkbol; a point
                            // counts as inside unless its location is Error or Outside.
                            if (activeContour.merkBol != null)
                            {
                                pi = Util3D.pointInside3DBox(f.GetTransform().Origin, activeContour.contourFeet, activeContour.normal, -100, 300, true);
                                if (pi.location != Util3D.PointInside.Location.Error && pi.location != Util3D.PointInside.Location.Outside)
                                {
                                    claimingContour = activeContour;
                                }
                            }

                            // Other contours are searched only when the active contour did not claim
                            // the instance; either way it then joins the contour that claimed it.
                            if (claimingContour == null)
                            {
                                // Contours are tried in list order and the first hit wins;
                                // contours with only a sectdir never claim an instance here.
                                foreach (FILTER_CONTOUR fc in contouren)
                                {
                                    if (fc.merkBol != null)
                                    {
                                        pi = Util3D.pointInside3DBox(f.GetTransform().Origin, fc.contourFeet, fc.normal, -100, 300, true);
                                        if (pi.location != Util3D.PointInside.Location.Error && pi.location != Util3D.PointInside.Location.Outside)
                                        {
                                            claimingContour = fc;
                                            break;
                                        }
                                    }
                                }
                            }

                            bool addIt = false;

                            if (i == 0)
                            {
                                // An updated instance already in the claiming contour's list of
                                // its kind is left alone. Otherwise it is taken out of that list
                                // in every other contour and then added to the claiming one. With
                                // no claiming contour it is removed from all contours and added
                                // nowhere.
                                bool alreadyIn = false;
                                if (claimingContour != null)
                                {
                                    switch (mt)
                                    {
                                        case MatType.Material_Fixed:
                                        case MatType.Material_Rescale:
                                            if (claimingContour.materials.Contains(f)) alreadyIn = true;
                                            break;
                                        case MatType.Girder:
                                            if (claimingContour.girders.Contains(f)) alreadyIn = true;
                                            break;
                                        case MatType.Macbase:
                                            if (claimingContour.macbase.Contains(f)) alreadyIn = true;
                                            break;
                                    }
                                }
                                if (!alreadyIn)
                                {

                                    foreach (FILTER_CONTOUR fc in contouren)
                                    {
                                        if (fc != claimingContour)
                                        {
                                            switch (mt)
                                            {
                                                case MatType.Material_Fixed:
                                                case MatType.Material_Rescale:
                                                    if (fc.materials.Contains(f))
                                                    {
                                                        fc.materials.Remove(f);
                                                    }
                                                    break;
                                                case MatType.Girder:
                                                    if (fc.girders.Contains(f))
                                                    {
                                                        fc.girders.Remove(f);
                                                    }
                                                    break;
                                                case MatType.Macbase:
                                                    if (fc.macbase.Contains(f))
                                                    {
                                                        fc.macbase.Remove(f);
                                                    }
                                                    break;
                                            }
                                        }
                                    }
                                    addIt = true;
                                }
                            }

                            // Added instances go straight into the claiming contour with no
                            // duplicate check.
                            if (i == 1)
                            {
                                addIt = true;
                            }
                            // Material_Fixed and Material_Rescale share the materials list, so the
                            // contour does not keep which of the two an instance is.
                            if (addIt && claimingContour != null)
                            {
                                switch (mt)
                                {
                                    case MatType.Material_Fixed:
                                    case MatType.Material_Rescale:
                                        claimingContour.materials.Add(f);
                                        break;
                                    case MatType.Girder:
                                        claimingContour.girders.Add(f);
                                        break;
                                    case MatType.Macbase:
                                        claimingContour.macbase.Add(f);
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            // Instances that are already deleted no longer resolve to a FamilyInstance here, so
            // for those every instance that is no longer valid is dropped from the lists.
            foreach (ElementId id in remove)
            {
                FamilyInstance f = document.GetElement(id) as FamilyInstance;
                if (f == null)
                {
                    // This purge runs once for each unresolved id and checks every list of every
                    // contour.
                    foreach (FILTER_CONTOUR fc in contouren)
                    {
                        fc.materials.RemoveAll(x => !x.IsValidObject);
                        fc.girders.RemoveAll(x => !x.IsValidObject);
                        fc.macbase.RemoveAll(x => !x.IsValidObject);
                    }
                }
                if (f != null)
                {

                    // A removed id that still resolves is classified as in the placement pass and
                    // taken out of its kind's list in every contour.
                    string const_id = getParameterAsString(f.Symbol.ParametersMap, "ITC_CONST_ID", "");
                    MatType mt = MatType.Unknown;
                    if (const_id == "MATERIAL_RESCALE") mt = MatType.Material_Rescale;
                    if (const_id == "MATERIAL_FIXED") mt = MatType.Material_Fixed;
                    if (const_id == "GIRDER") mt = MatType.Girder;
                    if (f.Name.startsWithI("macbase")) mt = MatType.Macbase;

                    if (mt != MatType.Unknown)
                    {
                        foreach (FILTER_CONTOUR fc in contouren)
                        {
                            switch (mt)
                            {
                                case MatType.Material_Fixed:
                                case MatType.Material_Rescale:
                                    if (fc.materials.Contains(f))
                                    {
                                        fc.materials.Remove(f);
                                    }
                                    break;
                                case MatType.Girder:
                                    if (fc.girders.Contains(f))
                                    {
                                        fc.girders.Remove(f);
                                    }
                                    break;
                                case MatType.Macbase:
                                    if (fc.macbase.Contains(f))
                                    {
                                        fc.macbase.Remove(f);
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one contour per host from a single list of family instances gathered before the
        /// host loop; that list serves both the marker search and the instance sorting. With local
        /// set, only hosts with a merkbol are returned, their points converted into that merkbol's
        /// coordinates. Otherwise every host is returned, including hosts without a marker, whose
        /// normal stays unset and whose lists stay empty.
        /// </summary>
        public static List<FILTER_CONTOUR> filterContouren(Document doc, List<HostObject> hostObjecten, bool local, bool includeMacBase, bool includeMaterials, bool includeGirders)
        {
            List<FILTER_CONTOUR> retList = new List<FILTER_CONTOUR>();

            Filter.Result<FamilyInstance> fr = Filter.classType<FamilyInstance>(doc);
            // With exactly one host, the instance query is narrowed to boxes inside or
            // intersecting the host's box grown by one unit, one foot in Revit's internal units,
            // on every side. With several hosts, every family instance in the document is scanned.
            if (hostObjecten.Count == 1)
            {
                //Outline
                BoundingBoxXYZ boundingBoxXYZ = hostObjecten[0].get_BoundingBox(null);
                Outline outl = new Outline(
                        new XYZ(boundingBoxXYZ.Min.X - 1, boundingBoxXYZ.Min.Y - 1, boundingBoxXYZ.Min.Z - 1),
                        new XYZ(boundingBoxXYZ.Max.X + 1, boundingBoxXYZ.Max.Y + 1, boundingBoxXYZ.Max.Z + 1));
                fr.QuickFilter.element_boundingbox_inside_intersect(outl);
            }

            List<FamilyInstance> fiList = fr.getList();

            foreach (HostObject o in hostObjecten)
            {
                FILTER_CONTOUR fc = new FILTER_CONTOUR();
                fc.contourFeet = getElementContourWorldFeet(o, 20, null, false);
                fc.host = o;
                fc.macbase = new List<FamilyInstance>(128);
                fc.materials = new List<FamilyInstance>(128);
                fc.girders = new List<FamilyInstance>(32);

                FamilyInstance fSectDir = null;
                FamilyInstance fMerkBol = null;

                foreach (FamilyInstance f in fiList)
                {
                    // As in modifyContouren, the last matching instance wins; the assignment fills
                    // both the local variable and the contour field.
                    if (f.Name.startsWithI("merkbol") && f.Host != null && (f.Host.Id == o.Id)) fMerkBol = fc.merkBol = f;
                    if (f.Name.startsWithI("sectdir") && f.Host != null && (f.Host.Id == o.Id)) fSectDir = fc.sectDir = f;
                }

                // The three attributes start as empty strings and stay so for hosts without any
                // marker.
                fc.pg = fc.setName = fc.elmdef = "";

                if (fMerkBol != null || fSectDir != null)
                {
                    Transform markerTransform;

                    // pg, setName and elmdef come from the merkbol; with only a sectdir, elmdef
                    // stays "".
                    if (fMerkBol != null)
                    {
                        markerTransform = fMerkBol.GetTransform();
                        ParameterHandler ph = new ParameterHandler(fMerkBol);
                        fc.pg = ph.getParameterByDefinitionAsString("ITC_ATTRIB_PG", null);
                        fc.setName = ph.getParameterByDefinitionAsString("ITC_ATTRIB_SETNAME", null);
                        fc.elmdef = ph.getParameterAsString("ITC_ATTRIB_MERK", null);
                    }
                    else
                    {
                        ParameterHandler ph = new ParameterHandler(fSectDir);
                        fc.pg = ph.getParameterByDefinitionAsString("ITC_ATTRIB_PG", null);
                        fc.setName = ph.getParameterByDefinitionAsString("ITC_ATTRIB_SETNAME", null);
                        markerTransform = fSectDir.GetTransform();
                    }

                    fc.normal = markerTransform.BasisZ;
                    foreach (FamilyInstance f in fiList)
                    {
                        // The markers themselves are never sorted into a list. A name starting
                        // with "macBase" picks macbase first, and a const id starting with
                        // MATERIAL or GIRDER then replaces that choice when the matching flag is
                        // set. This is the opposite precedence to modifyContouren, and it is a
                        // prefix test, so "MATERIAL_FIXED" and "MATERIAL_RESCALE" both go to
                        // materials.
                        if (f != fMerkBol && f != fSectDir)
                        {
                            List<FamilyInstance> lst = null;
                            if (f.Name.startsWithI("macBase"))
                            {
                                lst = fc.macbase;
                            }
                            if (includeGirders || includeMaterials)
                            {
                                string const_id = getParameterAsString(f.Symbol.ParametersMap, "ITC_CONST_ID", "");

                                if (includeMaterials)
                                {
                                    if (const_id.startsWithI("MATERIAL")) lst = fc.materials;
                                }

                                if (includeGirders)
                                {
                                    if (const_id.startsWithI("GIRDER")) lst = fc.girders;
                                }
                            }
                            if (lst != null)
                            {
                                // Same box test as modifyContouren, against this host's contour
                                // and normal; Error and Outside results are left out.
                                Util3D.PointInside pi = Util3D.pointInside3DBox(f.GetTransform().Origin, fc.contourFeet, fc.normal, -100, 300, true);
                                if (pi.location != Util3D.PointInside.Location.Error && pi.location != Util3D.PointInside.Location.Outside)
                                {
                                    lst.Add(f);
                                }
                            }
                        }
                    }

                }

                // When local is set and the host has no merkbol, the host is dropped altogether.
                if (!local || fMerkBol != null)
                {
                    if (local)
                    {
                        // fMerkBol is non-null here, since local is only true in this branch
                        // together with a merkbol; each point is overwritten in place with its
                        // local coordinates.
                        Transform worldToLocal = fMerkBol.GetTransform().Inverse;

                        for (int i = 0; i < fc.contourFeet.Count; i++)
                        {
                            fc.contourFeet[i] = worldToLocal.OfPoint(fc.contourFeet[i]);
                        }
                    }
                    fc.local = local;

                    retList.Add(fc);
                }
            }
            return retList;

        }

        /// <summary>
        /// Returns the host objects whose bounding boxes intersect the instance's box grown by one
        /// unit on each axis. The candidates are every HostObject in the document, or only the
        /// given list.
        /// </summary>
        public static List<HostObject> possibleIntersectFromFamilyInstance(Document doc, FamilyInstance familyInstance, List<HostObject> existingHostObjects = null)
        {
            Filter.Result<HostObject> frhosts;
            if (existingHostObjects == null)
            {
                frhosts = Filter.classType<HostObject>(doc);
            }
            else
            {
                frhosts = Filter.fillWithList(doc, existingHostObjects);
            }
            frhosts.getList();

            BoundingBoxXYZ bb = familyInstance.get_BoundingBox(null);
            XYZ adjust = new XYZ(1, 1, 1);
            bb.Min = bb.Min - adjust;
            bb.Max = bb.Max + adjust;
            Outline outline = new Outline(bb.Min, bb.Max);
            frhosts.QuickFilter.element_boundingbox_intersect(outline);
            return frhosts.getList();
        }

        /// <summary>
        /// Finds the nearest reference of the target kind on this single host along a ray from pos
        /// in searchDirection. ReferenceIntersector needs a 3D view: the first non-template View3D
        /// is used, or else a perspective view is made from the first three-dimensional
        /// ViewFamilyType. Returns null when no view can be had, with a message box, or when
        /// nothing is hit.
        /// </summary>
        public static Reference findClosestReferenceOnHost(HostObject hostObject, XYZ pos, XYZ searchDirection, FindReferenceTarget target)
        {
            Filter.Result<View3D> fr3D = Filter.classType<View3D>(hostObject.Document);
            View3D view3D = fr3D.getFirst(i => !i.IsTemplate);

            ViewFamilyType viewFamilyType = null;

            if (view3D == null)
            {
                Log.writeWarningLn("No 3DView, stub created. Possible perfomance penalty");
                viewFamilyType = Filter.classType<ViewFamilyType>(hostObject.Document).getFirst(i => i.ViewFamily == ViewFamily.ThreeDimensional);
                if (viewFamilyType == null)
                {
                    MessageBox.Show("No view3D and could not create one!");
                    return null;
                }
                view3D = View3D.CreatePerspective(hostObject.Document, viewFamilyType.Id);
                if (view3D == null)
                {
                    MessageBox.Show("No view3D and could not create one!");
                    return null;
                }
            }

            // Limiting the intersector to hostObject.Id means other elements in the ray's path are
            // ignored.
            ReferenceIntersector referenceIntersector = new ReferenceIntersector(hostObject.Id, target, view3D);
            ReferenceWithContext refContext = referenceIntersector.FindNearest(pos, searchDirection);

            // FindNearest can find nothing, and then there is no reference.
            if (refContext == null) return null;
            Reference reference = refContext.GetReference();
            return reference;
        }

        /// <summary>
        /// Returns null when nothing is hit or when the referenced geometry is not a Face.
        /// </summary>
        public static Face findClosestHostObjectFace(HostObject hostObject, XYZ pos, XYZ searchDirection)
        {
            Reference reference = Util.findClosestReferenceOnHost(hostObject, pos, searchDirection, FindReferenceTarget.Face);
            if (reference == null) return null;

            return hostObject.GetGeometryObjectFromReference(reference) as Face;
        }

        /// <summary>
        /// Same view lookup as findClosestReferenceOnHost but without logging or dialogs; a created
        /// view is a new element in the document. Returns null when no 3D view family type exists
        /// or creation fails.
        /// </summary>
        public static View3D getOrCreate3DView(Document document)
        {
            Filter.Result<View3D> fr3D = Filter.classType<View3D>(document);
            View3D view3D = fr3D.getFirst(i => !i.IsTemplate);

            ViewFamilyType viewFamilyType = null;

            if (view3D == null)
            {
                viewFamilyType = Filter.classType<ViewFamilyType>(document).getFirst(i => i.ViewFamily == ViewFamily.ThreeDimensional);
                if (viewFamilyType == null)
                {
                    return null;
                }
                view3D = View3D.CreatePerspective(document, viewFamilyType.Id);
                if (view3D == null)
                {
                    return null;
                }
            }

            return view3D;

        }

        public static FamilyInstance merkbolFromPointInActiveView(Document doc, XYZ p1, List<HostObject> hostObjects = null, List<FamilyInstance> merkbollen = null)
        {
            if (merkbollen == null)
            {
                // Without a given list every family instance is a candidate; the final search
                // keeps only names starting with "merkbol".
                merkbollen = Filter.classType<FamilyInstance>(doc).getList();
            }

            // Hosts are kept when at least one instance in merkbollen is hosted by them, whatever
            // that instance's name.
            if (hostObjects == null)
                hostObjects = Filter.classType<HostObject>(doc).getList(
                                                (i) => merkbollen.Find(j => j.Host != null && j.Host.Id == i.Id) != null);
            else
            {
                Filter.fillWithList<HostObject>(doc, hostObjects);
            }

            ICollection<ElementId> hostIds = new List<ElementId>(hostObjects.Count);

            foreach (HostObject ho in hostObjects)
            {
                hostIds.Add(ho.Id);
            }

            View3D v3d = getOrCreate3DView(doc);

            if (v3d == null)
            {
                MessageBox.Show("No view3D and could not create one!");
                return null;
            }

            // The ray starts 1000 units back from p1 against the view direction and runs along it.
            // For example, p1 = (0,0,0) with ViewDirection (0,0,1) starts at (0,0,-1000) and
            // searches toward +Z, so faces on both sides of p1 can be hit.
            p1 = p1 - doc.ActiveView.ViewDirection * 1000;

            ReferenceIntersector referenceIntersector = new ReferenceIntersector(hostIds,
                FindReferenceTarget.Face, v3d);
            ReferenceWithContext refContext = referenceIntersector.FindNearest(p1,
                doc.ActiveView.ViewDirection);
            if (refContext == null) return null;

            Reference reference = refContext.GetReference();

            HostObject hostObject = doc.GetElement(reference) as HostObject;
            // Returns the merkbol hosted by the first host face hit, or null if nothing is hit or
            // the host has none.
            return merkbollen.Find((i) => (i.Name.startsWithI("merkbol") && i.Host != null && (i.Host.Id == hostObject.Id)));
        }

        /// <summary>
        /// Stores the application and view in instance fields; the static helpers in this class
        /// cannot reach them.
        /// </summary>
        public Util(UIApplication application, Autodesk.Revit.DB.View view)
        {
            this.application = application;
            this.view = view;
        }

        /// <summary>
        /// Finds the elements Revit deletes together with element, by deleting it inside a
        /// transaction and rolling back. The ids returned by Delete cover the element and its
        /// dependents, and after the rollback they resolve again, so the list holds live elements.
        /// </summary>
        public static List<Element> getShapeElements(Element element)
        {
            List<Element> retList = new List<Element>();
            Document d = element.Document;
            Transaction ta = new Transaction(d);
            ta.Start("getInsertedFamilyInstances");
            var deletedIds = d.Delete(element.Id);
            ta.RollBack();
            foreach (ElementId id in deletedIds)
            {
                Element f = d.GetElement(id);
                retList.Add(f);
            }
            return retList;
        }

        /// <summary>
        /// Same delete-and-roll-back probe, keeping only FamilyInstances, such as instances hosted
        /// by the element.
        /// </summary>
        public static List<FamilyInstance> getInsertedFamilyInstances(Element element)
        {
            List<FamilyInstance> retList = new List<FamilyInstance>();
            Document d = element.Document;
            Transaction ta = new Transaction(d);
            ta.Start("getInsertedFamilyInstances");
            var deletedIds = d.Delete(element.Id);
            ta.RollBack();
            foreach (ElementId id in deletedIds)
            {
                FamilyInstance f = d.GetElement(id) as FamilyInstance;
                if (f != null) retList.Add(f);
            }
            return retList;
        }

        public static string getTypeFromPg(string pg)
        {
            if (pg == null) { return "common"; }
            if (pg.Length == 0) { return "common"; }
            if (pg.startsWithI("V")) return "floor"; //floors
            if (pg.startsWithI("S")) return "floor"; //floors
            if (pg.startsWithI("R")) return "floor"; //floors
            if (pg.startsWithI("I")) return "floor"; //floors
            if (pg.startsWithI("K")) return "floor"; //floors
            if (pg.startsWithI("M")) return "wall"; //walls
            if (pg.startsWithI("H")) return "wall"; //walls
            return "";
        }

        /// <summary>
        /// Pairs tags and attributes by index up to the shorter list and writes each value into the
        /// parameter named "ITC_ATTRIB_" plus the tag. A missing parameter logs a warning and the
        /// loop continues; null lists write nothing.
        /// </summary>
        public static void add_ITC_Attribs(ParameterHandler ph, List<string> tags, List<string> attributes)
        {
            if (tags != null && attributes != null)
                for (int i = 0, l = Math.Min(tags.Count, attributes.Count); i < l; i++)
                {
                    Parameter p = ph.getParameter("ITC_ATTRIB_" + tags[i]);
                    if (p != null)
                    {
                        {
                            // Only String, Integer and Double storage is written; a parameter with
                            // any other storage type is silently left unchanged.
                            if (p.StorageType == StorageType.String)
                            { p.setString(attributes[i]); }

                            if (p.StorageType == StorageType.Integer)
                            { p.setInt(attributes[i].ToInt32()); }

                            if (p.StorageType == StorageType.Double)
                            {
                                double val = attributes[i].ToDouble();

                                // Double text is taken as millimetre units and converted to
                                // Revit's feet: "2500" on a Length becomes 2500 / 304.8 ≈ 8.202,
                                // and "1000000" on an Area becomes about 10.764. Other double
                                // parameter types are stored unconverted.
                                switch (p.Definition.ParameterType)
                                {
                                    case ParameterType.Length:
                                        val = val / 304.8; // mm to foot
                                        break;

                                    case ParameterType.Area:
                                    case ParameterType.ReinforcementArea:
                                        val = val / 92903.04; // sq mm to sq foot
                                        break;

                                    case ParameterType.Volume:
                                        val = val / 28316846.592; // cub mm to cub foot
                                        break;
                                }
                                p.setDouble(val);
                            }
                        }
                    }
                    else
                    { Log.writeWarningLn("Attribute " + tags[i] + "not found!"); }

                }
        }

        /// <summary>
        /// Sets gridUpdate when any modified, deleted or added element has a category name starting
        /// with "WORK PLANE GRID". It never clears the flag, so callers reset it before attaching
        /// the handler.
        /// </summary>
        static void Application_DocumentChanged_grid(object sender, Autodesk.Revit.DB.Events.DocumentChangedEventArgs e)
        {
            IList<ElementId> elementIds = e.GetModifiedElementIds();
            foreach (ElementId id in elementIds)
            {
                Element element = e.GetDocument().GetElement(id);
                if (element.Category != null && element.Category.Name.startsWithI("WORK PLANE GRID"))
                {
                    gridUpdate = true;
                }
            }
            elementIds = e.GetDeletedElementIds();

            foreach (ElementId id in elementIds)
            {
                Element element = e.GetDocument().GetElement(id);
                // A deleted id can fail to resolve, so a null element is skipped here as well as a
                // null category.
                if (element != null && element.Category != null && element.Category.Name.startsWithI("WORK PLANE GRID"))
                {
                    gridUpdate = true;
                }
            }
            elementIds = e.GetAddedElementIds();
            foreach (ElementId id in elementIds)
            {
                Element element = e.GetDocument().GetElement(id);
                if (element != null && element.Category != null && element.Category.Name.startsWithI("WORK PLANE GRID"))
                {
                    gridUpdate = true;
                }
            }

        }

        /// <summary>
        /// Shows the active work plane inside a transaction while the handler watches for work
        /// plane grid changes. Returns true when no such change was seen; hideWorkplaneInActiveView
        /// below returns true when one was. Detaching in finally works with a fresh delegate
        /// because delegates to the same static method compare equal, and it keeps the handler from
        /// staying attached when Start or ShowActiveWorkPlane throws.
        /// </summary>
        public static bool showWorkplaneInActiveView(Document document)
        {
            gridUpdate = false;
            document.Application.DocumentChanged += new EventHandler<Autodesk.Revit.DB.Events.DocumentChangedEventArgs>(Application_DocumentChanged_grid);
            Transaction ta = new Transaction(document);
            try
            {
                ta.Start(true, true, true);
                document.ActiveView.ShowActiveWorkPlane();
                ta.Commit();
            }
            finally
            {
                document.Application.DocumentChanged -= new EventHandler<Autodesk.Revit.DB.Events.DocumentChangedEventArgs>(Application_DocumentChanged_grid);
            }

            return !gridUpdate;
        }
        public static bool hideWorkplaneInActiveView(Document document)
        {
            gridUpdate = false;
            document.Application.DocumentChanged += new EventHandler<Autodesk.Revit.DB.Events.DocumentChangedEventArgs>(Application_DocumentChanged_grid);
            Transaction ta = new Transaction(document);
            try
            {
                ta.Start(true, true, true);
                document.ActiveView.HideActiveWorkPlane();
                ta.Commit();
            }
            finally
            {
                document.Application.DocumentChanged -= new EventHandler<Autodesk.Revit.DB.Events.DocumentChangedEventArgs>(Application_DocumentChanged_grid);
            }

            return gridUpdate;
        }

        /// <summary>
        /// Gives an angle in [0, 2π): Acos yields [0, π] and a negative sine mirrors it. For
        /// example, s = -1, c = 0 gives 2π - π/2 = 3π/2.
        /// </summary>
        static private double getFullAngleFromSinCos(double s, double c)
        {
            double ret = Math.Acos(c);
            if (s < 0)
            {
                ret = 2 * Math.PI - ret;
            }
            return ret;
        }

        /// <summary>
        /// Rotates (x, y) about (x0, y0) by the angle whose cosine is c and sine is s,
        /// counter-clockwise for positive s. For example, (1, 0) about the origin with c = 0 and s
        /// = 1 becomes (0, 1).
        /// </summary>
        static void rotCS(ref double x, ref double y, double x0, double y0, double c, double s)
        {
            double newx = x - x0;
            double newy = y - y0;
            x = x0 + c * newx - s * newy;
            y = y0 + s * newx + c * newy;
        }

        /// <summary>
        /// Derives three angles from the transform's axes. The direction of BasisX gives zAng, from
        /// its heading in the XY plane, and yAng, from its tilt with sine -dz/len. BasisY is then
        /// turned back by those two rotations, and its remaining Y and Z parts give xAng. Returns
        /// false with all angles 0 when BasisX has no length or the turned BasisY has no Y or Z
        /// part; on success each angle lies in [0, 2π).
        /// </summary>
        static public bool getAngleFromTransformation(Transform transformLW, out double zAng, out double yAng, out double xAng)
        {
            XYZ p0 = transformLW.Origin;
            XYZ px = transformLW.Origin + transformLW.BasisX;
            XYZ py = transformLW.Origin + transformLW.BasisY;

            zAng = yAng = xAng = 0;

            double dx;
            double sz, sy, sx;
            double cz, cy, cx;
            double tmp;

            dx = px[0] - p0[0];
            double dy = px[1] - p0[1];
            double dz = px[2] - p0[2];

            tmp = dx * dx + dy * dy;
            double len = Math.Sqrt(tmp + dz * dz);
            if (Math.Abs(len) < 0.000001)
            {
                return false;
            }

            tmp = Math.Sqrt(tmp);
            // A vertical BasisX has no heading, so zAng is taken as 0.
            if (Math.Abs(tmp) < 0.00000001)
            {
                cz = 1;
                sz = 0;
            }
            else
            {
                cz = dx / tmp;
                sz = dy / tmp;
            }

            // cy is never negative, so yAng ends in [0, π/2] or [3π/2, 2π). For example, BasisX =
            // (0,0,1) gives cy = 0 and sy = -1, so yAng = 3π/2.
            cy = tmp / len;
            sy = -dz / len;

            double Yx = py[0] - p0[0];
            double Yy = py[1] - p0[1];
            double Yz = py[2] - p0[2];

            // Passing -sz turns BasisY by -zAng about Z; the second call then turns it in the X-Z
            // plane using cy and sy.
            rotCS(ref Yx, ref Yy, 0, 0, cz, -sz);
            rotCS(ref Yx, ref Yz, 0, 0, cy, sy);

            tmp = Math.Sqrt(Yy * Yy + Yz * Yz);
            if (Math.Abs(tmp) < 0.00000001)
            {
                return false;
            }
            cx = Yy / tmp;
            sx = Yz / tmp;

            xAng = getFullAngleFromSinCos(sx, cx);
            yAng = getFullAngleFromSinCos(sy, cy);
            zAng = getFullAngleFromSinCos(sz, cz);

            return true;
        }

        /// <summary>
        /// Gives closed-form angles from the axis components, with no success flag. In the general
        /// case zAng = Asin(py.X) lies in [-π/2, π/2], and xAng and yAng come from Atan2; the
        /// identity transform gives all three as 0. When |py.X| exceeds 0.998, xAng is fixed at 0
        /// and only yAng is computed, from px.Z and pz.Z.
        /// </summary>
        static public void getAngleFromTransformation1(Transform transformLW, out double zAng, out double yAng, out double xAng)
        {
            XYZ px = transformLW.BasisX;
            XYZ py = transformLW.BasisY;
            XYZ pz = transformLW.BasisZ;

            // zAng is set to -π/2 when py.X is near +1, and to +π/2 in the branch below when it is
            // near -1.
            if (py.X > 0.998)
            {
                yAng = Math.Atan2(px.Z, pz.Z);
                zAng = -Math.PI / 2.0;
                xAng = 0;
            }
            else if (py.X < -0.998)
            {
                yAng = Math.Atan2(px.Z, pz.Z);
                zAng = Math.PI / 2.0;
                xAng = 0;
            }
            else
            {
                xAng = Math.Atan2(-py.Z, py.Y);
                yAng = Math.Atan2(-pz.X, px.X);
                zAng = Math.Asin(py.X);
            }
        }
    }

}
