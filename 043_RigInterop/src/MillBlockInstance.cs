using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Rig.Interop.Com;
using Rig.Interop.Core;
using Rig.Interop.Core.Resources;
using Rig.Interop.Resources;

namespace Rig.Interop
{
    /// <summary>
    /// Class representing a milling block instance.
    /// </summary>
    /// <seealso cref="Rig.Interop.RigResourceInstanceBase{Rig.Interop.Com.IMillingBlock}" />
    public class MillBlockInstance : RigResourceInstanceBase<IMillingBlock>, ICloneable
    {
        /// <summary>
        /// Instantiates a MillBlockInstance from a IMillingBlock com object.
        /// </summary>
        /// <param name="blockObject">Native IMillingBlock object.</param>
        internal MillBlockInstance(IMillingBlock blockObject) : base(blockObject)
        {
            // The size property is bound once at construction; DisplayName and GetFootSize read it
            // from here.
            Size = Properties.BindProperty(new Property<double>("millblock/size"));
            // The subscription to a static event keeps this instance reachable until Dispose
            // removes it.
            ModelManager.ManagerStateChanged += ManagerStateChanged;
        }

        /// <summary>
        /// When the manager goes away, the instance tears itself down so no native reference
        /// outlives the engine.
        /// </summary>
        private void ManagerStateChanged(object sender, ManagerStateEventArgs e)
        {
            if (!e.ManagerAvalibale)
            {
                // dispose object first but keep the com object alive
                // otherwise the object is already invalid in the Dispose method.
                object obj = ComPointer;
                // The COM pointer is captured first, because Dispose clears the wrapper's
                // reference.
                Dispose();

                // no managed interfaces should be around anymore at this point
                // release native com interfaces to free external references
                if (obj != null)
                {
                    // This drops every runtime-callable-wrapper reference, so no other managed
                    // holder of this COM object may use it afterwards.
                    Marshal.FinalReleaseComObject(obj);
                    obj = null;
                }
            }
        }

        /// <summary>
        /// Clones this milling block instance.
        /// </summary>
        /// <returns>Cloned instance.</returns>
        public object Clone()
        {
            // The clone wraps a new native object, and the caller owns and disposes it.
            return ExecuteInstanceFunction((IMillingBlock b) => new MillBlockInstance(b.clone()));
        }

        /// <summary>
        /// Mirrors this milling block instance.
        /// </summary>
        public void Mirror()
        {
            ExecuteInstanceAction((IMillingBlock block) =>
            {
                block.mirror();
            });
        }

        /// <summary>
        /// Creates a new serializer instance representing a milling block library item.
        /// </summary>
        /// <returns>Serializer instance.</returns>
        public MillBlockLibSerializer CreateLibrarySerializer()
        {
            return ExecuteInstanceFunction((IMillingBlock b) => new MillBlockLibSerializer(b.createLibrarySerializer()));
        }

        /// <summary>
        /// Resets the free form deformation part.
        /// </summary>
        /// <param name="hint">The mesh update hint.</param>
        public void ResetFFD(UpdateHint hint)
        {
            ExecuteInstanceAction((IMillingBlock block) =>
            {
                // The hint is passed to native code as its unsigned numeric value.
                block.resetFFD((uint)hint);
            });
        }

        /// <summary>
        /// Gets the design side of this milling block; unknown if not set.
        /// </summary>
        public ShapeDesign DesignSide { get { return IsBound ? (ShapeDesign)Properties.Value<int>("millblock/design_side") : ShapeDesign.None; } }

        /// <summary>
        /// Gets the size property of this milling block instance.
        /// </summary>
        public Property<double> Size { get; private set; }

        /// <summary>
        /// Gets the display name of this instance.
        /// </summary>
        public string DisplayName
        {
            get
            {
                // default value if instance is not bound
                if (!IsBound) { return string.Empty; }

                // name without size if instance doesn't have a valid size value assigned
                if (!Size.IsValid) { return ResourceName; }

                // name includes the model size
                return string.Format(CultureInfo.CurrentCulture, "{0} - {1:F1}", ResourceName, Size.Value);
            }
        }

        #region IDisposable implementation

        /// <summary>
        /// Cleans up managed and unmanaged resources associated with this instance.
        /// </summary>
        /// <param name="disposing">Flags indicating whether managed resources need cleanup.</param>
        protected override void Dispose(bool disposing)
        {
            // The unsubscribe happens only while still bound, so a repeated Dispose does not run
            // it again.
            if (ComPointer != null)
            {
                ModelManager.ManagerStateChanged -= ManagerStateChanged;
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
