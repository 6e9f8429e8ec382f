/*
 * Shared view model for mesh import dialogs. It binds the model's current tool, turns pointer,
 * capture and wheel events from a D3DView into hover, selection and interaction requests, and
 * exposes tool-switch, cancel and reset commands. With no tool active only grippers can be hovered
 * or picked; with a tool active only non-gripper objects can. The selection list persists between
 * events: acquiring capture fills it, interaction drags it, and releasing capture deselects and
 * clears it. Model notifications become popups, and finishing an align or cutter cycle switches
 * back to no tool.
 */
using Renletec.Common.Prism.Commands;
using Renletec.Common.Prism.Interactivity;
using Renletec.Common.Prism.Services;
using Renletec.Common.Utility;
using Renletec.Common.Utility.Windows;
using Renletec.Common.Utility.Windows.Input;
using Prism.Commands;
using Rig.Interop;
using Rig.Interop.Com;
using Rig.Interop.Wpf;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Media.Media3D;
using IInteractivityService = Renletec.Common.Prism.Services.IInteractivityService;

namespace Rig.GeoExchange
{
    public abstract class GeoImportViewModel : DialogViewModel
    {
        /// <summary>
        /// Keys under which the tool, cancel and reset commands are registered in m_cmdManager and
        /// read back by the command properties.
        /// </summary>
        protected const string kCmdSwitchTool = "Import.SwitchTool";
        protected const string kCmdKeySwitchTool = "Import.KeySwitchTool";
        protected const string kCmdCancelTool = "Import.CancelTool";
        protected const string kCmdReset = "Import.Reset";
        protected static readonly Vector3D kZeroVec3 = new Vector3D(0, 0, 0);
        /// <summary>
        /// Cached change args for IsManual, which is derived from CurrentTool and so must be
        /// announced by hand after each tool switch.
        /// </summary>
        protected static readonly PropertyChangedEventArgs kIsManualArgs = PropertyExtensions.CreateEventArgs<GeoImportViewModel>(m => m.IsManual);

        private const string kGripperSchemaName = "vnode://schema/gripper";

        /// <summary>
        /// Holds the four keyed commands so RaiseCanExecuteChanged refreshes them together when the
        /// busy state or the tool changes.
        /// </summary>
        private readonly DelegateCommandManager m_cmdManager = new DelegateCommandManager();
        /// <summary>
        /// Lists kept across events: the hover list feeds hover requests, and the selection list is
        /// filled on capture and emptied on release.
        /// </summary>
        private readonly List<RigObject> m_hoverList = new List<RigObject>();
        private readonly List<RigObject> m_selectionList = new List<RigObject>();
        private readonly SynchronizationContext m_syncCtx;

        private bool m_isBusy;
        private MeshImportModel m_model;
        private string m_message;

        protected GeoImportViewModel(MeshImportModel model, IInteractivityService interactivityService)
        {
            // The constructing thread's context, which can be null off a UI thread;
            // ExecuteSyncAction relies on it.
            m_syncCtx = SynchronizationContext.Current;
            m_model = model;

            Interactivity = interactivityService;

            // The tool is held as an int bound to the model property "model/tool"; the code casts
            // it to ToolId for comparisons.
            CurrentTool = m_model.Properties.BindProperty(new Property<int>("model/tool"));

            // All pointer commands need an event position; the two depth commands also need a
            // manual tool.
            HoverCommand = new InputHandlerDelegateCommand<D3DView>(OnHoverExecute, OnPointEventCanExecute);
            InteractionCommand = new InputHandlerDelegateCommand<D3DView>(OnInteractionExecute, OnPointEventCanExecute);
            AcquireCaptureCommand = new InputHandlerDelegateCommand<D3DView>(OnAcquireCaptureExecute, OnPointEventCanExecute);
            ReleaseCaptureCommand = new InputHandlerDelegateCommand<D3DView>(OnReleaseCaptureExecute, OnPointEventCanExecute);
            LargeChangeDepthCommand = new InputHandlerDelegateCommand<D3DView>(OnLargeChangeDepthExecute, OnChangeDepthCanExecute);
            SmallChangeDepthCommand = new InputHandlerDelegateCommand<D3DView>(OnSmallChangeDepthExecute, OnChangeDepthCanExecute);

            m_cmdManager.RegisterCommand(kCmdSwitchTool, new DelegateCommand<ToolId?>(OnSwitchToolExecute, OnSwitchToolCanExecute));
            m_cmdManager.RegisterCommand(kCmdKeySwitchTool, new DelegateCommand<ToolId?>(OnSwitchToolExecute, OnKeySwitchToolCanExecute));
            m_cmdManager.RegisterCommand(kCmdCancelTool, new DelegateCommand(OnCancelToolExecute, OnCancelToolCanExecute));
            m_cmdManager.RegisterCommand(kCmdReset, new DelegateCommand(OnResetExecute, OnResetCanExecute));

            // Model events drive popups and the switch back to no tool after align or cutter
            // cycles.
            m_model.Notification += OnModelNotification;
            m_model.ToolCycleFinished += OnToolCycleFinished;

            // The reset pose starts at the origin until SaveResetParams copies the model's current
            // pose.
            ResetPosition = kZeroVec3;
            ResetRotation = kZeroVec3;
        }

        public bool IsBusy
        {
            get { return m_isBusy; }
            protected set
            {
                // Commands and the IsBusy notification fire only when the value actually changes,
                // so setting the same value again does nothing.
                bool shouldRaiseCommandsChange = m_isBusy != value;

                m_isBusy = value;
                if (shouldRaiseCommandsChange)
                {
                    m_cmdManager.RaiseCanExecuteChanged();
                    NotifyPropertyChanged(nameof(IsBusy));
                }
            }
        }

        public string Message
        {
            get { return m_message; }
            protected set
            {
                m_message = value;
                NotifyPropertyChanged(nameof(Message));
            }
        }

        /// <summary>
        /// True for no tool, position and rotation; it is recomputed on every read, so
        /// OnSwitchToolExecute raises kIsManualArgs to announce changes.
        /// </summary>
        public bool IsManual
        {
            get { return IsManualTool((ToolId)CurrentTool.Value); }
        }

        public Property<int> CurrentTool { get; private set; }
        public IInteractivityService Interactivity { get; private set; }
        public MeshImportModel MeshModel { get { return m_model; } }

        protected DelegateCommandManager CommandManager { get { return m_cmdManager; } }
        protected IList<RigObject> HoverList { get { return m_hoverList; } }
        protected IList<RigObject> SelectionList { get { return m_selectionList; } }
        protected SynchronizationContext SyncCtx { get { return m_syncCtx; } }

        protected Vector3D ResetPosition { get; set; }
        protected Vector3D ResetRotation { get; set; }

        public System.Windows.Input.ICommand HoverCommand { get; private set; }
        public System.Windows.Input.ICommand InteractionCommand { get; private set; }
        public System.Windows.Input.ICommand AcquireCaptureCommand { get; private set; }
        public System.Windows.Input.ICommand ReleaseCaptureCommand { get; private set; }
        public System.Windows.Input.ICommand LargeChangeDepthCommand { get; private set; }
        public System.Windows.Input.ICommand SmallChangeDepthCommand { get; private set; }

        public System.Windows.Input.ICommand SwitchToolCommand
        {
            get { return m_cmdManager[kCmdSwitchTool]; }
        }

        public System.Windows.Input.ICommand KeySwitchToolCommand
        {
            get { return m_cmdManager[kCmdKeySwitchTool]; }
        }

        public System.Windows.Input.ICommand CancelToolCommand
        {
            get { return m_cmdManager[kCmdCancelTool]; }
        }

        public System.Windows.Input.ICommand ResetCommand
        {
            get { return m_cmdManager[kCmdReset]; }
        }

        /// <summary>
        /// Events without a position are refused, which lets the handlers below read
        /// EventPosition.Value directly.
        /// </summary>
        protected virtual bool OnPointEventCanExecute(D3DView view, InputHandlerContext ctx)
        {
            return ctx.EventPosition.HasValue;
        }

        /// <summary>
        /// With no tool, only grippers are hovered; with a tool active, non-grippers are hovered
        /// and the hover list also gets an interaction request with no modifier.
        /// </summary>
        protected virtual void OnHoverExecute(D3DView view, InputHandlerContext ctx)
        {
            if ((int)ToolId.kToolNone == CurrentTool.Value)
            {
                view.HoverSingleObject(ctx.EventPosition.Value, m_hoverList, XToolModifier.kToolModifierNone, IsGripper);
            }
            else
            {
                view.HoverSingleObject(ctx.EventPosition.Value, m_hoverList, XToolModifier.kToolModifierNone, NotGripper);
                view.InteractionRequest(ctx.EventPosition.Value, m_hoverList, XToolModifier.kToolModifierNone);
            }
        }

        /// <summary>
        /// Drag updates go only to objects picked at the last capture; with an empty selection the
        /// move is ignored.
        /// </summary>
        protected virtual void OnInteractionExecute(D3DView view, InputHandlerContext ctx)
        {
            if (m_selectionList.Count > 0)
            {
                view.InteractionRequest(ctx.EventPosition.Value, m_selectionList, XToolModifier.kToolModifierDrag);
            }
        }

        /// <summary>
        /// Selection follows the same gripper rule as hover; the selected objects then get a
        /// selection request, and the pointer is captured for the subtree so drag events keep
        /// arriving.
        /// </summary>
        protected virtual void OnAcquireCaptureExecute(D3DView view, InputHandlerContext ctx)
        {
            if ((int)ToolId.kToolNone != CurrentTool.Value)
                view.SelectSingleObject(ctx.EventPosition.Value, m_selectionList, XToolModifier.kToolModifierSelection, NotGripper);
            else
                view.SelectSingleObject(ctx.EventPosition.Value, m_selectionList, XToolModifier.kToolModifierSelection, IsGripper);

            if (m_selectionList.Count > 0)
            {
                view.InteractionRequest(ctx.EventPosition.Value, m_selectionList, XToolModifier.kToolModifierSelection);
            }

            ctx.Capture(System.Windows.Input.CaptureMode.SubTree);
        }

        /// <summary>
        /// Deselection is sent before the list is disposed and cleared; capture is released even
        /// when nothing was selected.
        /// </summary>
        protected virtual void OnReleaseCaptureExecute(D3DView view, InputHandlerContext ctx)
        {
            if (m_selectionList.Count > 0)
            {
                view.InteractionRequest(ctx.EventPosition.Value, m_selectionList, XToolModifier.kToolModifierDeselection);
                view.SelectObjects(m_selectionList, false, XToolModifier.kToolModifierDeselection);
                m_selectionList.Dispose();
                m_selectionList.Clear();
            }

            ctx.ReleaseCapture();
        }

        protected virtual bool OnChangeDepthCanExecute(D3DView view, InputHandlerContext ctx)
        {
            return ctx.EventPosition.HasValue
                && IsManualTool((ToolId)CurrentTool.Value);
        }

        protected virtual void OnLargeChangeDepthExecute(D3DView view, InputHandlerContext ctx)
        {
            ChangeDepth(view, ctx, 1.0);
        }

        protected virtual void OnSmallChangeDepthExecute(D3DView view, InputHandlerContext ctx)
        {
            ChangeDepth(view, ctx, 0.1);
        }

        protected virtual bool OnSwitchToolCanExecute(ToolId? toolId)
        {
            return toolId.HasValue;
        }

        /// <summary>
        /// Key switching may always go to a non-manual tool, but may go to a manual tool only from
        /// a manual tool. For example, with align (2) current, a request for position (0) is
        /// refused.
        /// </summary>
        protected virtual bool OnKeySwitchToolCanExecute(ToolId? toolId)
        {
            if (!toolId.HasValue)
                return false;

            return !IsManualTool(toolId.Value) || IsManualTool((ToolId)CurrentTool.Value);
        }

        /// <summary>
        /// Reads toolId.Value and relies on the can-execute check for a value. After the model
        /// switches tool, IsManual and every keyed command's state are refreshed.
        /// </summary>
        protected virtual void OnSwitchToolExecute(ToolId? toolId)
        {
            m_model.SelectTool((int)toolId.Value);
            NotifyPropertyChanged(kIsManualArgs);
            m_cmdManager.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Only the align and cutter-plane tools can be cancelled.
        /// </summary>
        protected virtual bool OnCancelToolCanExecute()
        {
            return ((int)ToolId.kToolAlign == CurrentTool.Value
                || (int)ToolId.kToolCutterPlane == CurrentTool.Value);
        }

        /// <summary>
        /// Cancelling the cutter drops back to no tool, while cancelling align asks the model to
        /// reset that tool in place.
        /// </summary>
        protected virtual void OnCancelToolExecute()
        {
            if ((int)ToolId.kToolCutterPlane == CurrentTool.Value)
                OnSwitchToolExecute(ToolId.kToolNone);
            else
                m_model.ResetCurrentTool();
        }

        protected virtual bool OnResetCanExecute()
        {
            return !IsBusy;
        }

        /// <summary>
        /// Writes the stored reset pose back into the mesh position and rotation properties.
        /// </summary>
        protected virtual void OnResetExecute()
        {
            m_model.Properties.Value(WellKnownProperties.MESH_PROPERTY_POSITION, ResetPosition);
            m_model.Properties.Value(WellKnownProperties.MESH_PROPERTY_ROTATION, ResetRotation);
        }

        /// <summary>
        /// Position is compared as an int, which gives the same result as a direct enum comparison.
        /// </summary>
        protected virtual bool IsManualTool(ToolId toolId)
        {
            return (ToolId.kToolNone == toolId) || ((int)ToolId.kToolPosition == (int)toolId) 
                || (ToolId.kToolRotation == toolId);
        }

        protected virtual bool IsAutomaticTool(ToolId toolId)
        {
            return ToolId.kToolAlign == toolId;
        }

        protected virtual bool IsGripper(RigObject obj)
        {
            return kGripperSchemaName == obj.GetInteractionSchema();
        }

        protected virtual bool NotGripper(RigObject obj)
        {
            return kGripperSchemaName != obj.GetInteractionSchema();
        }

        /// <summary>
        /// Switches to the position tool for the duration of the call, picks objects along the ray
        /// under the pointer, and sends the non-grippers a wheel request whose Z is delta times the
        /// wheel sign. For example, a small change with wheel delta -120 sends Z = -0.1, and a
        /// wheel delta of 0 sends Z = 0. The earlier tool is restored afterwards; a null pick ray
        /// does nothing.
        /// </summary>
        protected virtual void ChangeDepth(D3DView view, InputHandlerContext ctx, double delta)
        {
            var ray = view.GetPickRay(ctx.EventPosition.Value);
            if (null != ray)
            {
                var selected = CurrentTool.Value;
                if ((int)ToolId.kToolPosition != selected)
                    m_model.SelectTool((int)ToolId.kToolPosition);

                var result = view.PickObjects(ray);
                try
                {
                    var nonGrippers = from v in result where NotGripper(v) select v;
                    if (nonGrippers.Any())
                    {
                        view.InteractionRequest(new Point3D(ctx.EventPosition.Value.X, ctx.EventPosition.Value.Y, delta * System.Math.Sign(ctx.WheelDelta)),
                            nonGrippers.ToList(), XToolModifier.kToolModifierWheel);
                    }
                }
                finally
                {
                    // The pick result is disposed even if the interaction request throws.
                    result.Dispose();
                }

                // Restores the tool read before the switch, including kToolNone.
                m_model.SelectTool(selected);
            }
        }

        /// <summary>
        /// Posts the action to the context captured at construction, so it runs later on that
        /// thread; with no context it runs inline at once.
        /// </summary>
        protected void ExecuteSyncAction(System.Action action)
        {
            if (null != m_syncCtx)
            {
                m_syncCtx.Post(_ =>
                {
                    action();
                }, null);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Records the current mesh pose as the target for the Reset command.
        /// </summary>
        protected virtual void SaveResetParams()
        {
            ResetPosition = m_model.Properties.Value<Vector3D>(WellKnownProperties.MESH_PROPERTY_POSITION);
            ResetRotation = m_model.Properties.Value<Vector3D>(WellKnownProperties.MESH_PROPERTY_ROTATION);
        }

        /// <summary>
        /// The dialog cannot close while IsBusy is set.
        /// </summary>
        public override bool CanCloseDialog()
        {
            return !IsBusy;
        }

        protected virtual void OnModelNotification(object sender, NotificationEventArgs e)
        {
            Interactivity.SafeShowPopup(e.Message);
        }

        /// <summary>
        /// Align and cutter cycles end by switching back to no tool, which also refreshes IsManual
        /// and the commands.
        /// </summary>
        protected virtual void OnToolCycleFinished(object sender, ToolEventArgs e)
        {
            if ((int)ToolId.kToolAlign == e.ToolId || (int)ToolId.kToolCutterPlane == e.ToolId)
            {
                OnSwitchToolExecute(ToolId.kToolNone);
            }
        }
    }
}
