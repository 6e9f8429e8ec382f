/*
 * Drives a 2D scanner capture screen. It takes the first device view model the base class supplies
 * for the "RT_Scaner2D" scope and forwards capture, rotate, mirror and cancel to it. Saving
 * records a scan side and raises ImageCaptured; ReadImage and SuggestFileName then use that
 * recorded side, so Save must run before them to get a side-specific result. Command availability
 * is re-evaluated whenever the device reports a finished capture or a state change.
 */
using System;
using System.Linq;
using System.IO;

using Prism.Commands;

using Rig.Interop;
using Rig.Interop.Prism;
using Rig.Interop.Core;
using Rig.Interop.Com;

using Renletec.Services;
using Renletec.Infrastructure.Interactivity.Resources;
using Renletec.Common.Utility;

namespace Renletec.Infrastructure.Interactivity.ViewModels
{
    public class ScannerCaptureViewModel : CaptureViewModel
    {
        private ScannerDeviceViewModel m_currentScaner;
        private readonly DelegateCommand m_captureCommand;
        private readonly DelegateCommand m_mirrorCommand;
        private readonly DelegateCommand m_rotateCommand;
        private readonly DelegateCommand m_cancelCommand;
        private readonly DelegateCommand m_toggleLRSplitActiveCommand;
        private readonly DelegateCommand<ScanResolution?> m_changeResolutionCommand;
        private readonly DelegateCommand<ScanSide?> m_saveCommand;
        /// <summary>
        /// The side used by ReadImage and SuggestFileName; only OnSaveExecute changes it.
        /// </summary>
        private ScanSide m_captureSide = ScanSide.Scanner;
        private readonly bool m_enableLRSplit;
        private bool m_lrSplitActive;

        public ScannerCaptureViewModel(
            IHardwareManager hardwareManager,
            bool enableLRSplit
            ) : base(hardwareManager, "RT_Scaner2D") {

            // LRSplitValue starts at 0.5 and is passed to the device, cast to float, on each
            // ReadImage.
            LRSplitValue = 0.5;
            Resolution = ScanResolution.Medium;
            m_enableLRSplit = enableLRSplit;

            m_captureCommand = new DelegateCommand(OnCaptureExecute, OnCaptureCanExecute);
            m_mirrorCommand = new DelegateCommand(OnMirrorExecute, OnCaptureCanExecute);
            m_rotateCommand = new DelegateCommand(OnRotateExecute, OnCaptureCanExecute);
            m_cancelCommand = new DelegateCommand(OnCancelExecute, OnCancelCanExecute);
            m_changeResolutionCommand =
                new DelegateCommand<ScanResolution?>(OnChangeResolutionExecute, OnChangeResolutionCanExecute);
            m_saveCommand = new DelegateCommand<ScanSide?>(
                OnSaveExecute,
                OnSaveCanExecute
            );
            m_toggleLRSplitActiveCommand = new DelegateCommand(OnToggleLRSplitActiveExecute, OnCaptureCanExecute);

            // If Devices is empty, CurrentScaner becomes null and every command that needs a
            // scanner stays disabled.
            CurrentScaner = Devices.FirstOrDefault();
        }

        public IDeviceViewModel CurrentScaner {
            get => m_currentScaner;
            set {
                // Any value that is not a ScannerDeviceViewModel is stored as null.
                var newScaner = value as ScannerDeviceViewModel;

                // The handlers move from the old device to the new one, so events from a replaced
                // scanner no longer update this view model.
                if (null != m_currentScaner) {
                    m_currentScaner.ImageCaptured -= OnImageCaptured;
                    m_currentScaner.StateChanged -= OnScanerStateChanged;
                }

                m_currentScaner = newScaner;

                if (null != m_currentScaner) {
                    m_currentScaner.ImageCaptured += OnImageCaptured;
                    m_currentScaner.StateChanged += OnScanerStateChanged;
                }

                NotifyPropertyChanged(nameof(CurrentScaner));
                // LRSplitActive depends on the current scanner's HasData, so it is announced again
                // along with the commands.
                NotifyPropertyChanged(nameof(LRSplitActive));
                RefreshCommands();
            }
        }

        public ScanResolution Resolution { get; set; }

        public bool IsBusy { get; private set; }

        public bool EnableLRSplit => m_enableLRSplit;


        public double LRSplitValue { get; set; }


        /// <summary>
        /// True only when splitting was enabled at construction, has been toggled on, and a scanner
        /// holding data is present. For example, toggling on before any capture still yields false.
        /// </summary>
        public bool LRSplitActive => m_enableLRSplit && m_lrSplitActive && null != m_currentScaner && m_currentScaner.HasData;

        public System.Windows.Input.ICommand CaptureCommand {
            get => m_captureCommand;
        }

        public System.Windows.Input.ICommand RotateCommand {
            get => m_rotateCommand;
        }

        public System.Windows.Input.ICommand MirrorCommand {
            get => m_mirrorCommand;
        }

        public System.Windows.Input.ICommand ChangeResolutionCommand {
            get => m_changeResolutionCommand;
        }

        public System.Windows.Input.ICommand SaveCommand {
            get => m_saveCommand;
        }

        public System.Windows.Input.ICommand ToggleLRSplitActiveCommand {
            get => m_toggleLRSplitActiveCommand;
        }

        public override Stream ReadImage()
        {
            var stream = new MemoryStream();
            // Writes the image for the recorded side into a new MemoryStream and hands that stream
            // to the caller.
            m_currentScaner.ReadImage(stream, m_captureSide, (float)(LRSplitValue));
            return stream;
        }

        public override string SuggestFileName()
        {
            string fileName = Strings.ID_CAMERAPRESET_FILENAME_DOCUMENT;
            // Left appends "_L" and Right appends "_R"; the Scanner side leaves the base name
            // unchanged. The time stamp and .png are added after that.
            if (ScanSide.Left == m_captureSide) {
                fileName += "_L";
            }
            else if (ScanSide.Right == m_captureSide) { 
                fileName += "_R";
            }

            return PathExtensions.CreateTimeStamppedFileName(fileName, ".png");
        }

        private void RefreshCommands()
        {
            m_captureCommand.RaiseCanExecuteChanged();
            m_rotateCommand.RaiseCanExecuteChanged();
            m_mirrorCommand.RaiseCanExecuteChanged();
            m_cancelCommand.RaiseCanExecuteChanged();
            m_saveCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Left and Right map to their foot scan designs; any other side maps to Foot_2D_Scan.
        /// </summary>
        private static Rig.Interop.Core.ShapeDesign ScanSideToShapeDesign(ScanSide side) {
            if (ScanSide.Left == side) {
                return ShapeDesign.Foot_2D_Scan_Left;
            }

            if (ScanSide.Right == side) {
                return ShapeDesign.Foot_2D_Scan_Right;
            }

            return ShapeDesign.Foot_2D_Scan;
        }
        #region Commands

        private bool OnCaptureCanExecute()
        {
            return null != m_currentScaner;
        }

        private void OnMirrorExecute()
        {
            m_currentScaner.ExecuteNextMirrorMode();
        }

        private void OnRotateExecute()
        {
            m_currentScaner.ExecuteNextRotation();
        }

        private void OnCaptureExecute()
        {
            m_currentScaner.StartCapture(Resolution);
        }

        private void OnChangeResolutionExecute(ScanResolution? resolution)
        {
            // The can-execute handler rejects null, so Value is present here.
            Resolution = resolution.Value;
            NotifyPropertyChanged(nameof(Resolution));
        }

        private bool OnChangeResolutionCanExecute(ScanResolution? resolution)
        {
            return resolution != null;
        }

        private bool OnCancelCanExecute()
        {
            // Cancel is enabled only while the device reports Busy; OnScanerStateChanged
            // re-queries it on each state change.
            return null != m_currentScaner && Rig.Interop.Com.DeviceState.Busy == m_currentScaner.HardwareDevice.State;
        }

        private void OnCancelExecute()
        {
            m_currentScaner.StopCapture();
        }

        private void OnSaveExecute(ScanSide? side)
        {
            // Without an active split, the recorded side falls back to Scanner whatever side was
            // requested. The shape design passed below still comes from the requested side.
            if (!LRSplitActive) {
                m_captureSide = ScanSide.Scanner;
            }
            else {
                m_captureSide = side.Value;
            }

            RaiseImageCaptured(new ImageCaptureEventArgs(
                m_currentScaner.MimeType,
                m_currentScaner.FormatUri,
                m_currentScaner.HardwareDevice.ToString(),
                ScanSideToShapeDesign(side.Value)));
        }

        private bool OnSaveCanExecute(ScanSide? side)
        {
            // Requires a side argument and a scanner holding captured data; the null check on side
            // is what lets OnSaveExecute read side.Value.
            return side != null && null != m_currentScaner && m_currentScaner.HasData;
        }



        private void OnToggleLRSplitActiveExecute()
        {
            m_lrSplitActive = !m_lrSplitActive;
            NotifyPropertyChanged(nameof(LRSplitActive));
        }

        #endregion
        #region Callbacks

        void OnImageCaptured(object sender, EventArgs e) {
            // A finished capture clears IsBusy and re-evaluates LRSplitActive and the commands,
            // since HasData may have changed.
            IsBusy = false;
            NotifyPropertyChanged(nameof(LRSplitActive));
            RefreshCommands();
        }

        void OnScanerStateChanged(object sender, DeviceStateEventArgs e) {
            // IsBusy is true only for the Busy state; every other state clears it.
            IsBusy = e.State == DeviceState.Busy;
            NotifyPropertyChanged(nameof(IsBusy));
            RefreshCommands();
        }
        #endregion
    }
}
