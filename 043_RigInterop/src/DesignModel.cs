using System;
using System.Collections.Generic;
using Rig.Interop.Com;

namespace Rig.Interop
{
    /// <summary>
    /// Represents a design model.
    /// </summary>
    /// <seealso cref="Rig.Interop.DigiModel" />
    public class DesignModel : DigiModel
    {
        /// <summary>
        /// Cached typed view of the bound COM object; it is null whenever the model is unbound, so
        /// every native call is guarded by IsBound first.
        /// </summary>
        private IFootDesignModel m_footDesign = null;
        private FootDesignModelDelegate m_blockDelegate = null;
        /// <summary>
        /// Lazily wraps the attached milling block. It is replaced on every block change and
        /// disposed before unbinding, so a stale wrapper is never handed out.
        /// </summary>
        private Core.LazyDisposable<MillBlockInstance> m_millBlockProvider = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignModel"/> class.
        /// </summary>
        public DesignModel() : base("rigmd://class/modeller")
        {
            CreateMillBlockProvider();
        }

        /// <summary>
        /// Gets a value indicating whether this instance is bound.
        /// </summary>
        /// <returns><c>true</c> if the instance is bound, otherwise <c>false</c>.</returns>
        public override bool IsBound
        {
            // Binding counts only once this level has cached its own interface, which keeps calls
            // off a half-bound object while Bind is still running.
            get { return base.IsBound && null != m_footDesign; }
        }

        /// <summary>
        /// Gets a value indicating whether this model has a milling block attached.
        /// </summary>
        public bool HasMillingBlock
        {
            get
            {
                if (!IsBound) { return false; }
                // Once the lazy value exists, it is used as the answer so this property agrees
                // with MillingBlock. Before that, the native side is asked, which avoids creating
                // a wrapper only to check for presence.
                return m_millBlockProvider.IsValueCreated
                    ? null != m_millBlockProvider.Value
                    : m_footDesign.hasMillingBlock();
            }
        }

        /// <summary>
        /// Gets the attached milling block or null if no milling block is attached.
        /// </summary>
        public MillBlockInstance MillingBlock
        {
            // On an unbound model this yields null, because there is no provider or
            // GetMillBlockInstance checks IsBound.
            get { return (m_millBlockProvider != null) ? m_millBlockProvider.Value : null; }
        }

        /// <summary>
        /// Automatically generates the marks for this foot design.
        /// </summary>
        public void AutoMarkup()
        {
            if (IsBound) { m_footDesign.autoMarkup(); }
        }

        /// <summary>
        /// Automatically generates the arch shape for this foot design.
        /// </summary>
        public void AutoArch()
        {
            if (IsBound) { m_footDesign.autoArch(); }
        }

        /// <summary>
        /// Automatically generates the heel shape for this foot design.
        /// </summary>
        public void AutoHeel()
        {
            if (IsBound) { m_footDesign.autoHeel(); }
        }

        /// <summary>
        /// Defines the coordinate plane for this foot design.
        /// </summary>
        public void DefineCplane()
        {
            if (IsBound) { m_footDesign.defineCplane(); }
        }

        /// <summary>
        /// Attaches the milling block instance to this model.
        /// </summary>
        /// <param name="millBlockInstance">The milling block instance or null to detach the currently attached milling block.</param>
        public void AttachMillBlock(MillBlockInstance millBlockInstance)
        {
            if (IsBound)
            {
                if (millBlockInstance != null)
                {
                    // The native block is reached only through the instance action, so a disposed
                    // or unbound instance is never passed to the design.
                    millBlockInstance.ExecuteInstanceAction((IMillingBlock block) =>
                    {
                        m_footDesign.attachMillingBlock(block);
                    });
                }
                else
                {
                    // Passing null tells the native design to detach its current block.
                    m_footDesign.attachMillingBlock(null);
                }
            }
        }

        /// <summary>
        /// Resets the specified processing module.
        /// </summary>
        /// <param name="moduleName">Name of the module to reset.</param>
        public void ResetProcessingModule(string moduleName)
        {
            ResetProcessingModules(new string[] { moduleName });
        }

        /// <summary>
        /// Resets the specified processing modules.
        /// </summary>
        /// <param name="modules">The modules to reset.</param>
        public void ResetProcessingModules(IEnumerable<string> modules)
        {
            if (!IsBound) { return; }

            // The adaptor is disposed right after the native call, so the native side must not
            // keep the list.
            using (StringListAdaptor list = new StringListAdaptor(modules))
            {
                m_footDesign.resetProcessingModules(list);
            }
        }

        /// <summary>
        /// Scales the current foot design by the specified planar and depth factor.
        /// </summary>
        /// <param name="planarFactor">The planar factor to scale the foot design by.</param>
        /// <param name="depthFactor">The depth factor to scale the foot design by.</param>
        public void Scale(double planarFactor, double depthFactor)
        {
            // The factors are narrowed to float for the native interface, so precision beyond
            // single precision is lost.
            if (IsBound) { m_footDesign.scale((float)planarFactor, (float)depthFactor); }
        }

        /// <summary>
        /// Mirrors the current foot design across the sagittal plane.
        /// </summary>
        public void Mirror()
        {
            if (IsBound) { m_footDesign.mirror(); }
        }

        /// <summary>
        /// Exports the mill mesh of this foot design to the specified format writer.
        /// </summary>
        /// <param name="writer">The format writer.</param>
        public void ExportMillMesh(GeoFormatWriter writer)
        {
            ExportMesh(writer, Core.Model.MeshExportType.kMillMesh);
        }

        /// <summary>
        /// Gets the foot dimension.
        /// </summary>
        /// <returns>The foot dimension.</returns>
        /// <exception cref="InvalidOperationException">Model not bound</exception>
        public double GetFootSize()
        {
            if (!IsBound) { throw new InvalidOperationException("Model not bound"); }

            if (HasMillingBlock)
            {
                // A milling block's size takes precedence over the measured foot.
                return MillingBlock.Size.Value;
            }
            else
            {
                // The size is derived from the distance between the two ortho reference points,
                // scaled by 3/20. For example, points 200 apart give 200 * 3 / 20 = 30.
                return (Properties.Value<System.Windows.Media.Media3D.Vector3D>("foot/ortho/f1")
                        - Properties.Value<System.Windows.Media.Media3D.Vector3D>("foot/ortho/f2")).Length * 3.0 / 20.0;
            }
        }

        /// <summary>
        /// Snaps cup to block.
        /// </summary>
        public void SnapCupToBlock()
        {
            if (!IsBound) { throw new InvalidOperationException("Model not bound"); }

            m_footDesign.snapCupToBlock();
        }

        /// <summary>
        /// Creates a submodel to access the printing block shapes of the mill block.
        /// </summary>
        /// <returns>The printing block submodel.</returns>
        /// <exception cref="InvalidOperationException">Model not bound</exception>
        public Core.Model.PrintingBlockSubmodel CreatePrintBlockSubmodel()
        {
            if (!IsBound) { throw new InvalidOperationException("Model not bound"); }

            // The submodel wraps the same COM pointer as this model, so it is only usable while
            // this model stays bound.
            return Core.ComObject.FromRCW<Core.Model.PrintingBlockSubmodel>(this.ComPointer);
        }

#if SHAPE_INSTANCE // the shape cluster is out of the build: ShapeInstance is missing (README)
        /// <summary>
        /// Creates a submodel to access all shape collections of the design.
        /// </summary>
        /// <returns>The shapes submodel.</returns>
        /// <exception cref="InvalidOperationException">Model not bound</exception>
        public Core.Model.ShapesSubmodel CreateShapesSubmodel()
        {
            if (!IsBound) { throw new InvalidOperationException("Model not bound"); }

            return Core.ComObject.FromRCW<Core.Model.ShapesSubmodel>(this.ComPointer);
        }

        /// <summary>
        /// Gets a collection of all shape collection submodels.
        /// </summary>
        /// <returns>The read-only shape collection.</returns>
        /// <exception cref="InvalidOperationException">Model not bound</exception>
        public Core.Model.ShapesReadonlyCollection GetShapes()
        {
            if (!IsBound) { throw new InvalidOperationException("Model not bound"); }

            return Core.ComObject.FromRCW<Core.Model.ShapesReadonlyCollection>(m_footDesign.enumShapes());
        }
#endif

        /// <summary>
        /// Binds the specified com object to this interop instance.
        /// </summary>
        /// <param name="comObject">The com object to bind.</param>
        /// <param name="controlLifetime">if set to <c>true</c> the interop instance controls the lifetime of the com object.
        /// In that case the object must not be referenced anywhere on the native side.</param>
        public override void Bind(Core.IObject comObject, bool controlLifetime)
        {
            // The base binds first, which makes ComPointer and base.IsBound valid before the
            // derived interface is cached.
            base.Bind(comObject, controlLifetime);

            // cache interface
            m_footDesign = (IFootDesignModel)comObject;
            CreateMillBlockProvider();

            // attach delegates for model events
            IFootDesignModelEvents events = comObject as IFootDesignModelEvents;
            if (events != null)
            {
                // The delegate is kept in a field so the same instance can be detached in Unbind
                // and is not collected while native code holds it.
                m_blockDelegate = new FootDesignModelDelegate(OnMillingBlockChanged);
                events.attachBlockChanged(m_blockDelegate);
            }
        }

        /// <summary>
        /// Unbinds this interop instance.
        /// </summary>
        public override void Unbind()
        {
            // release delegates
            if (m_blockDelegate != null)
            {
                (this.ComPointer as IFootDesignModelEvents).detachBlockChanged(m_blockDelegate);
                // Clearing the field keeps a second Unbind from detaching twice.
                m_blockDelegate = null;
            }

            // dispose milling block before the model is unbound!!!
            if (m_millBlockProvider != null) { m_millBlockProvider.Dispose(); }
            // The provider is set to null so that HasMillingBlock and OnMillingBlockChanged see no
            // provider after unbind.
            m_millBlockProvider = null;

            m_footDesign = null;

            // The base unbind runs last, because the detach above still needs ComPointer.
            base.Unbind();
        }

        /// <summary>
        /// Raised by the native side when the attached block changes. The old wrapper is disposed
        /// and a fresh lazy provider is created, so the next read reflects the new block.
        /// </summary>
        private void OnMillingBlockChanged(IFootDesignModel model)
        {
            if (m_millBlockProvider != null) { m_millBlockProvider.Dispose(); }
            CreateMillBlockProvider();

            NotifyPropertyChanged(nameof(HasMillingBlock));
            NotifyPropertyChanged(nameof(MillingBlock));
        }

        private void CreateMillBlockProvider()
        {
            // A provider is rebuilt only when there is none or its value was already created; an
            // unused lazy provider still gives the current block.
            if ((m_millBlockProvider == null) || m_millBlockProvider.IsValueCreated)
            {
                m_millBlockProvider = new Core.LazyDisposable<MillBlockInstance>(GetMillBlockInstance);
            }
        }

        /// <summary>
        /// Gets the attached milling block interop instance.
        /// </summary>
        /// <returns>The MillBlockInstance for the attached milling block or null if no milling block is attached.</returns>
        private MillBlockInstance GetMillBlockInstance()
        {
            // hasMillingBlock is checked before getMillingBlock, and a null block is still
            // handled.
            if (!IsBound || !m_footDesign.hasMillingBlock()) { return null; }

            IMillingBlock millBlock = m_footDesign.getMillingBlock();
            return (millBlock != null) ? new MillBlockInstance(millBlock) : null;
        }
    }
}
