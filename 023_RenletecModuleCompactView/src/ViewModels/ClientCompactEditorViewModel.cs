/*
 * Adds photo editing to the compact client view: four commands remove the client photo or replace
 * it from an image file, a camera capture or a scanner capture. Each path writes into
 * Context.Client and then calls the inherited RefreshPhoto so the bound photo is loaded again
 * through PhotoProvider. Camera and scanner captures are shown through the two DialogRequest
 * objects, which a view can bind to open the capture dialogs, and both report back through one
 * ImageCaptured handler.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Prism.Commands;
using Prism.Events;
using Renletec.Infrastructure;
using Renletec.Infrastructure.Interactivity;
using Renletec.Infrastructure.Interactivity.ViewModels;
using Renletec.Common.Resources;
using Renletec.Services;
using Renletec.Common;
using Renletec.Common.Prism.Interactivity;
using Renletec.Common.Prism.Services;
using Renletec.Common.Utility;
using Renletec.DAL;
using Renletec.DAL.Models;

namespace Renletec.Module.CompactView.ViewModels
{
    public class ClientCompactEditorViewModel
        : ClientCompactViewModel
    {
        //
        // constructors
        //

        public ClientCompactEditorViewModel(IEntityEditor clientEditor, ListManager listManager, ContextManager context,
                                            IEventAggregator eventAggregator, IKeyBindingService keyService,
                                            IInteractivityService interactivityService,
                                            IHardwareManager hardwareManager)
            : base(clientEditor, context, eventAggregator, keyService, interactivityService)
        {
            ListManager = listManager;
            HardwareManager = hardwareManager;

            // The photo commands get no can-execute handler, so they stay enabled whether or not a
            // client is loaded.
            m_cmdDeletePhoto = new DelegateCommand(OnDeletePhotoExecute);
            m_cmdAddPhotoFromFile = new DelegateCommand(OnAddPhotoFromFileExecute);
            m_cmdAddPhotoFromCamera = new DelegateCommand(OnAddPhotoFromCameraExecute);
            m_cmdAddPhotoFromScanner = new DelegateCommand(OnAddPhotoFromScannerExecute);
        }

        //
        // commands
        //

        public ICommand DeletePhotoCommand { get { return m_cmdDeletePhoto; } }
        public ICommand AddPhotoFromFileCommand { get { return m_cmdAddPhotoFromFile; } }
        public ICommand AddPhotoFromCameraCommand { get { return m_cmdAddPhotoFromCamera; } }
        public ICommand AddPhotoFromScannerCommand { get { return m_cmdAddPhotoFromScanner; } }

        //
        // properties
        //

        public ListManager ListManager { get; private set; }
        public DialogRequest OpenCameraCaptureRequest { get { return m_reqOpenCameraCapture; } }
        public DialogRequest OpenScannerCaptureRequest { get { return m_reqOpenScannerCapture; } }

        //
        // private
        //

        private IHardwareManager HardwareManager { get; set; }
        private void OnDeletePhotoExecute()
        {
            // RefreshPhoto has to follow any change to the client's photo, because PhotoProvider
            // reloads only when it is refreshed and does not watch the client.
            Context.Client.RemovePhoto();
            RefreshPhoto();
        }
        private void OnAddPhotoFromFileExecute()
        {
            // A null or empty path, as when no file is chosen, returns without touching the photo.
            string file = InteractionService.SafeOpenFileDialog(WellKnownFileFilters.kImageFilesFilter);

            if(string.IsNullOrEmpty(file))
                return;

            try
            {
                // The file is opened read-only and the stream is disposed as soon as SetPhoto
                // returns, so SetPhoto must have read the data by then; a missing or locked file
                // throws into the catch below.
                using(System.IO.FileStream source = new System.IO.FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    Context.Client.SetPhoto(source);

                RefreshPhoto();
            }
            catch(Exception e)
            {
                // inform the user that an error occured!
                InteractionService.SafeShowMessage(Messages.ID_E_OPERATION_FAILED, MessageBoxButton.OK, MessageBoxImage.Error, e);
            }
            
        }
        private void OnAddPhotoFromCameraExecute()
        {
            // Presets and side selection are turned off for this capture.
            CameraCaptureViewModel vm = new CameraCaptureViewModel(HardwareManager, enablePresets: false, enableSideSelection: false);
            vm.ImageCaptured += OnCameraImageCaptured;

            m_reqOpenCameraCapture.ShowDialog(vm);
        }
        private void OnAddPhotoFromScannerExecute()
        {
            ScannerCaptureViewModel vm = new ScannerCaptureViewModel(HardwareManager, enableLRSplit: false);
            // The scanner dialog reports through the same handler as the camera, which works
            // because that handler only needs the sender to be a CaptureViewModel.
            vm.ImageCaptured += OnCameraImageCaptured;

            m_reqOpenScannerCapture.ShowDialog(vm);
        }
        private void OnCameraImageCaptured(object sender, ImageCaptureEventArgs args)
        {
            // The image is read from the sender and not from args, so a sender of any other type
            // is ignored.
            CaptureViewModel vm = sender as CaptureViewModel;

            if(vm == null)
                return;
            
            // Unlike the file path, a failure here shows no message; the photo is refreshed only
            // when SetPhoto succeeds.
            try
            {
                using(System.IO.Stream stream = vm.ReadImage())
                    Context.Client.SetPhoto(stream);

                RefreshPhoto();
            }
            catch(Exception)
            {}
        }

        //
        // data
        //

        private readonly DelegateCommand m_cmdAddPhotoFromFile;
        private readonly DelegateCommand m_cmdAddPhotoFromCamera;
        private readonly DelegateCommand m_cmdAddPhotoFromScanner;
        private readonly DelegateCommand m_cmdDeletePhoto;

        /// <summary>
        /// Initialized inline and never replaced, so the view can bind to these request objects
        /// once and keep using the same instances.
        /// </summary>
        private readonly DialogRequest m_reqOpenCameraCapture = new DialogRequest();
        private readonly DialogRequest m_reqOpenScannerCapture = new DialogRequest();
    }
}
