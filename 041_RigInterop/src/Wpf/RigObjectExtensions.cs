/*
 * Gives RigObjects access to optional native interactivity and visual tree interfaces. Each
 * interactivity method runs a callback on the wrapped native object with ExecuteFunction or
 * ExecuteAction. It then tests whether that object supports IVisualNodeInteractivity and returns
 * null, false or does nothing when it does not. The visual tree helpers accept a RigObject, a
 * ComObject or a raw interface and resolve each kind in its own way.
 */
using System;
using System.Runtime.InteropServices;
using Rig.Interop.Com;
using Rig.Interop.Core;
using Rig.Interop.Core.Engine;


namespace Rig.Interop.Wpf
{
    public static class RigObjectExtensions
    {
        public static bool IsInteractiveExtensionSupported(this RigObject obj)
        {
            if (obj == null)
            {
                return false;
            }

            return obj.ExecuteFunction(p => p as IVisualNodeInteractivity != null);
        }

        /// <summary>
        /// Unlike the other helpers, this one throws on a null object. The native schema pointer is
        /// read as a UTF-16 string, and a null pointer becomes null.
        /// </summary>
        public static string GetInteractionSchema(this RigObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            return obj.ExecuteFunction(p =>
            {
                var value = p as IVisualNodeInteractivity;
                if (value != null)
                {
                    var strptr = value.getSchema();
                    return strptr == IntPtr.Zero ? null : Marshal.PtrToStringUni(strptr);
                }
                return null;
            });
        }

        /// <summary>
        /// The returned PropertyManager wraps the native one and belongs to the caller, who must
        /// dispose it, as GetInteractionTooltip does. It is null when obj is null or has no
        /// interactivity.
        /// </summary>
        public static PropertyManager GetInteractionProperties(this RigObject obj)
        {
            if (obj == null)
            {
                return null;
            }

            return obj.ExecuteFunction(p =>
            {
                var value = p as IVisualNodeInteractivity;
                if (value == null)
                {
                    return null;
                }

                return new PropertyManager(value.getPropertyManager());
            });
        }

        /// <summary>
        /// A null obj gives null here without throwing, because GetInteractionProperties returns
        /// null in that case.
        /// </summary>
        public static string GetInteractionTooltip(this RigObject obj)
        {
            using (var propertyManager = obj.GetInteractionProperties())
            {
                return propertyManager == null ? null : propertyManager.Value<string>("vnode://interaction/tooltip");
            }
        }

        public static void ExecuteInteractiveAction(this RigObject obj, string action)
        {
            if (obj == null)
            {
                return;
            }

            obj.ExecuteAction(p =>
                {
                    var value = p as IVisualNodeInteractivity;
                    if (value != null)
                    {
                        value.executeAction(action);
                    }
                });
        }

        /// <summary>
        /// The type tests are tried in order: RigObject through its callback, then ComObject
        /// through its interface lookup, then a plain cast. Any other object gives null.
        /// </summary>
        public static IVisualTree GetVisualTreeFromObject(object obj)
        {
            if (obj is RigObject ro)
            {
                return ro.ExecuteFunction(p => p as IVisualTree);
            }
            else if (obj is ComObject comObj)
            {
                return comObj.GetComInterface<IVisualTree>();
            }
            else
            {
                return obj as IVisualTree;
            }
        }

        /// <summary>
        /// For a RigObject this returns its Uid without touching the visual tree. For anything else
        /// it returns the tree's object ID, or Guid.Empty when no tree can be found.
        /// </summary>
        public static Guid GetVisualTreeIdFromObject(object obj)
        {
            if (obj is RigObject ro)
            {
                return ro.Uid;
            }
            return GetVisualTreeFromObject(obj)?.GetObjectID() ?? Guid.Empty;
        }
    }
}
