/*
 * Adds picking, selection, hover and interaction requests to a D3DView through a private COM
 * interface taken from the viewport. When the view does not expose it, the calls do nothing or
 * return null or 0. The point-based Select and Hover overloads all go through SelectActionImpl. It
 * turns a screen point into a pick ray, picks objects with PickObjects, filters them, and then
 * compares them with a caller-owned list that holds the objects currently selected or hovered. It
 * tells the native side only about the difference, then rewrites the list in place. Callers must
 * therefore keep passing the same list between calls so that the state stays in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Media3D;
using Renletec.Common.Utility;
using Rig.Interop.Com;
using Rig.Interop.Core;

namespace Rig.Interop.Wpf
{
    public static class D3DViewSelectionExtension
    {
        #region Com Interface

        /// <summary>
        /// The method order must match the native vtable. Every member except pickObjects is
        /// PreserveSig, so only pickObjects turns a failing HRESULT into an exception.
        /// </summary>
        [ComImport]
        [Guid("62958e0c-dc22-4ada-a661-1c5aba3294cd")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IObjectSelection
        {
            IObjectIterator pickObjects([In] ref ray pickRay);
            [PreserveSig]
            void selectObjects([In, MarshalAs(UnmanagedType.Interface)] IObjectIterator objectList, [In, MarshalAs(UnmanagedType.U4)] XToolModifier toolModifiers);
            [PreserveSig]
            void unselectObjects([In, MarshalAs(UnmanagedType.Interface)] IObjectIterator objectList, [In, MarshalAs(UnmanagedType.U4)] XToolModifier toolModifiers);
            [PreserveSig]
            void hoverObjects([In, MarshalAs(UnmanagedType.Interface)] IObjectIterator objectList, [In, MarshalAs(UnmanagedType.U4)] XToolModifier toolModifiers);
            [PreserveSig]
            void unhoverObjects([In, MarshalAs(UnmanagedType.Interface)] IObjectIterator objectList, [In, MarshalAs(UnmanagedType.U4)] XToolModifier toolModifiers);
            [PreserveSig]
            [return: MarshalAs(UnmanagedType.I1)]
            bool isObjectSelected([In, MarshalAs(UnmanagedType.Interface)] IObject obj);
            [PreserveSig]
            [return: MarshalAs(UnmanagedType.I1)]
            bool isObjectHover([In, MarshalAs(UnmanagedType.Interface)] IObject obj);
            [PreserveSig]
            void interactionRequest([In] float x, [In] float y, [In] float z, [In, MarshalAs(UnmanagedType.Interface)] IObjectIterator objectList, [In, MarshalAs(UnmanagedType.U4)] XToolModifier toolModifier);
        }

        #endregion

        #region D3DView Extensions
        public static bool IsSelectionExtensionsSupported(this D3DView view)
        {
            return GetSelectionBehavior(view) != null;
        }

        #region Select

        /// <summary>
        /// The select flag picks between the select and unselect native calls. The RigObjects are
        /// wrapped in an ObjectListAdaptor so that they can be passed as a native object iterator.
        /// </summary>
        public static void SelectObjects(this D3DView view, IEnumerable<RigObject> list, bool select, XToolModifier toolModifiers)
        {
            var obj = GetSelectionBehavior(view);
            if (obj == null)
            {
                return;
            }

            if (select)
            {
                obj.selectObjects(new ObjectListAdaptor(list), toolModifiers);
            }
            else
            {
                obj.unselectObjects(new ObjectListAdaptor(list), toolModifiers);
            }
        }

        public static void SelectObject(this D3DView view, RigObject obj, bool select = true, XToolModifier toolModifiers = XToolModifier.kToolModifierNone)
        {
            view.SelectObjects(new[] { obj }, select, toolModifiers);
        }

        public static int SelectObjects(this D3DView view, Point xpoint, IList<RigObject> list, XToolModifier toolModifiers)
        {
            return view.SelectObjects(xpoint, list, toolModifiers, o => true);
        }

        /// <summary>
        /// Example: with the filter o =&gt; o != ground, ground is skipped even when it is hit
        /// first. This overload passes false for single-object mode, so every hit that passes the
        /// filter is selected.
        /// </summary>
        public static int SelectObjects(this D3DView view, Point xpoint, IList<RigObject> list, XToolModifier toolModifiers, Predicate<RigObject> filter)
        {
            return SelectActionImpl(view, xpoint, list, toolModifiers, filter, false, (v, l, select, modifiers) => v.SelectObjects(l, select, modifiers));
        }

        public static int SelectSingleObject(this D3DView view, Point xpoint, IList<RigObject> list, XToolModifier toolModifiers)
        {
            return view.SelectSingleObject(xpoint, list, toolModifiers, o=>true);
        }

        /// <summary>
        /// Only the first hit that passes the filter, in the order PickObjects returns them, is
        /// selected. Earlier hits that fail the filter are skipped.
        /// </summary>
        public static int SelectSingleObject(this D3DView view, Point xpoint, IList<RigObject> list, XToolModifier toolModifiers, Predicate<RigObject> filter)
        {
            return SelectActionImpl(view, xpoint, list, toolModifiers, filter, true, (v, l, select, modifiers) => v.SelectObjects(l, select, modifiers));
        }

        #endregion
        
        #region Hover

        public static void HoverObjects(this D3DView view, IEnumerable<RigObject> list, bool hover, XToolModifier toolModifiers)
        {
            var obj = GetSelectionBehavior(view);
            if (obj == null)
            {
                return;
            }

            if (hover)
            {
                obj.hoverObjects(new ObjectListAdaptor(list), toolModifiers);
            }
            else
            {
                obj.unhoverObjects(new ObjectListAdaptor(list), toolModifiers);
            }
        }

        public static void HoverObject(this D3DView view, RigObject obj, bool hover = true, XToolModifier toolModifiers = XToolModifier.kToolModifierNone)
        {
            view.HoverObjects(new[] { obj }, hover, toolModifiers);
        }

        public static int HoverObjects(this D3DView view, Point xpoint, IList<RigObject> list, XToolModifier toolModifiers)
        {
            return view.HoverObjects(xpoint, list, toolModifiers, o => true);
        }

        /// <summary>
        /// This uses the same difference logic as the selection overloads, but the action calls
        /// hoverObjects or unhoverObjects. The list should therefore track hovered objects, not
        /// selected ones.
        /// </summary>
        public static int HoverObjects(this D3DView view, Point xpoint, IList<RigObject> list, XToolModifier toolModifiers, Predicate<RigObject> filter)
        {
            return SelectActionImpl(view, xpoint, list, toolModifiers, filter, false, (v, l, select, modifiers) => v.HoverObjects(l, select, modifiers));
        }

        public static int HoverSingleObject(this D3DView view, Point xpoint, IList<RigObject> list, XToolModifier toolModifiers)
        {
            return view.HoverSingleObject(xpoint, list, toolModifiers, o => true);
        }

        public static int HoverSingleObject(this D3DView view, Point xpoint, IList<RigObject> list, XToolModifier toolModifiers, Predicate<RigObject> filter)
        {
            return SelectActionImpl(view, xpoint, list, toolModifiers, filter, true, (v, l, select, modifiers) => v.HoverObjects(l, select, modifiers));
        }

        #endregion

        #region Interaction request

        /// <summary>
        /// The point is converted to render target coordinates before it is sent, and z is passed
        /// as 0. If the view has no selection interface, the null-conditional call sends nothing.
        /// </summary>
        public static void InteractionRequest(this D3DView view, Point pt, IEnumerable<RigObject> list, XToolModifier toolModifiers)
        {
            pt = view.ToRenderTargetCoordinates(pt.X, pt.Y);
            GetSelectionBehavior(view)?.interactionRequest((float)pt.X, (float)pt.Y, 0, new ObjectListAdaptor(list), toolModifiers);
        }

        public static void InteractionRequest(this D3DView view, Point pt, RigObject obj, XToolModifier toolModifiers)
        {
            view.InteractionRequest(pt, new[] { obj }, toolModifiers);
        }

        /// <summary>
        /// Only X and Y are converted to render target coordinates. Z is passed through unchanged
        /// as the depth value.
        /// </summary>
        public static void InteractionRequest(this D3DView view, Point3D pt, IEnumerable<RigObject> list, XToolModifier toolModifiers)
        {
            Point xpt = view.ToRenderTargetCoordinates(pt.X, pt.Y);
            GetSelectionBehavior(view)?.interactionRequest((float)xpt.X, (float)xpt.Y, (float)pt.Z, new ObjectListAdaptor(list), toolModifiers);
        }

        public static void InteractionRequest(this D3DView view, Point3D pt, RigObject obj, XToolModifier toolModifiers)
        {
            view.InteractionRequest(pt, new[] { obj }, toolModifiers);
        }

        /// <summary>
        /// This returns null in three cases: when the view has no selection interface, when the
        /// native side returns no iterator, and when the iterator cannot be turned into an
        /// enumerable. Callers must check for null, not only for an empty list.
        /// </summary>
        public static IList<RigObject> PickObjects(this D3DView view, PickRay pickRay)
        {
            var obj = GetSelectionBehavior(view);
            if (obj != null)
            {
                // The managed PickRay is copied into the native ray struct, which is passed by
                // reference as the interface declares.
                var nativeRay = new ray(pickRay);
                var objIterator = obj.pickObjects(ref nativeRay);
                if (objIterator == null)
                {
                    return null;
                }

                var objEnumerable = objIterator.ToEnumerble(false);
                if (objEnumerable == null)
                {
                    return null;
                }

                return objEnumerable.ToList();
            }
            return null;
        }

        #endregion

        #region Common Helper Methods

        private static IObjectSelection GetSelectionBehavior(D3DView view)
        {
            return view?.Viewport.GetComInterface<IObjectSelection>();
        }

        /// <summary>
        /// Worked example: list holds A and B, and the pick returns B and C, both passing the
        /// filter. Then unchanged is [B], unselected is [A] and selected is [C]. A gets the false
        /// action with no modifiers, and C gets the true action with the caller's modifiers. A is
        /// then disposed, and the list ends up as [B, C]. The return value is 1, which counts only
        /// newly added objects.
        /// </summary>
        private static int SelectActionImpl(D3DView view, Point xpoint, IList<RigObject> list, XToolModifier toolModifiers, Predicate<RigObject> filter, bool singleObject, Action<D3DView, IList<RigObject>, bool, XToolModifier> action)
        {
            // If the point gives no pick ray, the code skips to the end: Dispose is called on the
            // list, nothing is sent to the native side, and 0 is returned.
            var pickRay = view.GetPickRay(xpoint);
            if (pickRay != null)
            {
                var ret = view.PickObjects(pickRay);
                if (ret == null)
                {
                    list.Dispose();
                    return 0;
                }
                
                RigObject[] foundObj = null;
                if (singleObject)
                {
                    var obj = ret.FirstOrDefault(o => filter(o));
                    if (obj != null)
                    {
                        foundObj = new[] { obj };
                    }
                }
                else
                {
                    foundObj = ret.Where(o => filter(o)).ToArray();
                }

                // When nothing picked passes the filter, every object in the list gets the false
                // action before the list and the pick results are disposed.
                if (foundObj == null || foundObj.Length == 0)
                {
                    action(view, list, false, 0);
                    list.Dispose();
                    ret.Dispose();
                    return 0;
                }
                
                // Intersect and Except use the objects' equality, while the cleanup below compares
                // by reference. Because Intersect yields the list's own instances, the list's copy
                // of an object picked again is the one that is kept.
                var unchangedObj = list.Intersect(foundObj).ToList();
                var unselectedObj = list.Except(foundObj).ToList();
                var selectedObj = foundObj.Except(list).ToList();
                action(view, unselectedObj, false, 0);
                action(view, selectedObj, true, toolModifiers);

                unselectedObj.Dispose();
                // Every picked object that is not the same instance as one just added to the list
                // is disposed, including duplicates of objects the list already holds. Only the
                // instances that move into the list survive.
                ret.Where(o => !selectedObj.Any(s => ReferenceEquals(s, o))).ToList().Dispose();
                list.Clear();
                list.AddRange(unchangedObj);
                list.AddRange(selectedObj);
                return selectedObj.Count;
            }

            list.Dispose();
            return 0;
        }
        #endregion

        #endregion
    }
}
