/*
 * Wraps a native color table and ties its lifetime to RenderManager. Initialize subscribes to the
 * static ManagerStateChanged event, the handler disposes the table once the manager reports it is
 * unavailable, and Dispose unsubscribes. Clone asks the native object for a copy and wraps it as a
 * new instance. Apply passes the native interface to an engine's selectColorTable.
 */
using System;
using System.Runtime.InteropServices;


namespace Rig.Interop
{
    public class ColorTableInstance : Rig.Interop.Core.Resources.ResourceInstance, ICloneable
    {
        public object Clone()
        {
            var clone = GetComInterface<IColorTable>().Clone();
            return Rig.Interop.Core.ComObject.FromRCW<ColorTableInstance>(clone);
        }
        protected override void Dispose(bool disposing)
        {
            // Guarding on Disposed removes the handler only on the first Dispose. Until then, the
            // static event holds a reference to this instance.
            if (!this.Disposed)
            {
                RenderManager.ManagerStateChanged -= ManagerStateChanged;
            }
            base.Dispose(disposing);
        }

        protected override void Initialize()
        {
            RenderManager.ManagerStateChanged += ManagerStateChanged;
            base.Initialize();
        }  

        [ComImport,
        Guid("38CABE34-F2BC-47f1-867D-BEABAB75352C"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IColorTable
        {
            [PreserveSig]
            [return: MarshalAs(UnmanagedType.LPStruct)]
            Guid GetObjectID();

            IColorTable Clone();
        }

        private void ManagerStateChanged(object sender, ManagerStateEventArgs e)
        {
            if (!e.ManagerAvalibale)
            {
                this.Dispose();
            }
        }

        internal void Apply(Rig.Interop.Com.I3DEngine engine)
        {
            if (engine == null)
            {
                throw new ArgumentNullException("engine");
            }
            engine.selectColorTable(this.GetComInterface<IColorTable>());
        }
    }
}
