/*
 * Drives a 2D camera capture dialog on top of CaptureViewModel, passing the "RT_Camera2D" scope
 * that CameraDeviceViewModelFactory accepts. One camera view model is current at a time: selecting
 * it starts its preview and subscribes to its capture event, and switching cameras or closing the
 * dialog stops the previous one. Capture stores the requested side and starts the device capture;
 * when the device reports completion, that side is forwarded in ImageCaptured, and ReadImage then
 * copies the data out. Presets set mirror, rotation and a numeric value on the device and are
 * usable only for Kobra devices when presets are enabled.
 */
using Renletec.Common.Utility;
using Renletec.Infrastructure.Interactivity.Resources;
using Renletec.Services;
using Prism.Commands;
using System;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace Renletec.Infrastructure.Interactivity.ViewModels
{
  public class CameraCaptureViewModel : CaptureViewModel
  {
    
    /// <summary>
    /// enablePresets is checked through IsKobraDevice, so with false no preset can ever be
    /// selected. enableSideSelection is only stored for the view.
    /// </summary>
    public CameraCaptureViewModel(IHardwareManager hardwareManager, bool enablePresets, bool enableSideSelection) : base(hardwareManager, "RT_Camera2D")
    {
      m_enablePresets = enablePresets;
      m_captureCommand = new DelegateCommand<Rig.Interop.Core.ShapeDesign?>(this.OnSideCaptureExecute, this.OnSideCaptureCanExecute);
      m_rotateCommand = new DelegateCommand(this.OnRotateExecute, this.OnCaptureCanExecute);
      m_mirrorCommand = new DelegateCommand(this.OnMirrorExecute, this.OnCaptureCanExecute);
      m_selectPresetCommand = new DelegateCommand<AcquisitionPreset?>(this.OnSelectPresetExecute, this.OnSelectPresetCanExecute);

      // Document is set before CurrentCamera so that the setter below applies it to the chosen
      // camera when presets are allowed.
      CurrentPreset = AcquisitionPreset.Document;
      EnableSideSelection = enableSideSelection;

      // default to any Kobra device
      CurrentCamera = Devices.FirstOrDefault(dvm => (dvm.HardwareDevice as Rig.Interop.CameraDevice).IsKobraDevice);
      
      // if still nothing is selected default to the very first device 
      if (null == CurrentCamera)
      {
        CurrentCamera = Devices.FirstOrDefault();
      }
    }

    public Rig.Interop.IDeviceViewModel CurrentCamera
    {
      get
      {
        return m_currentCamera;
      }
      set
      {
        // A value that is not a CameraDeviceViewModel is stored as null, which stops the old
        // preview and leaves no camera selected.
        var cameraVm = value as CameraDeviceViewModel;
        // The old camera is stopped and unsubscribed first so that a replaced camera no longer
        // previews or reports captures into this dialog.
        if (null != m_currentCamera)
        {
          m_currentCamera.StopPreview();
          m_currentCamera.ImageCaptured -= OnImageCaptured;
        }

        m_currentCamera = cameraVm;

        if (null != m_currentCamera)
        {
          m_currentCamera.StartPreview();
          m_currentCamera.ImageCaptured += OnImageCaptured;
        }

        NotifyPropertyChanged();
        NotifyPropertyChanged(nameof(CurrentPreset));   // because CameraDevice always starts with Document preset.
        NotifyPropertyChanged(nameof(IsKobraDevice));

        // Every command depends on a camera being present, so each one re-queries CanExecute after
        // the switch.
        m_captureCommand.RaiseCanExecuteChanged();
        m_rotateCommand.RaiseCanExecuteChanged();
        m_mirrorCommand.RaiseCanExecuteChanged();
        m_selectPresetCommand.RaiseCanExecuteChanged();

        // Reapplies the current preset to the new camera. This is skipped when there is no camera,
        // it is not Kobra, or presets are disabled; in those cases the camera keeps its own
        // settings.
        if (m_selectPresetCommand.CanExecute(CurrentPreset))
        {
          m_selectPresetCommand.Execute(CurrentPreset);
        }
      }
    }

    public bool IsKobraDevice
    {
      get
      {
        // False whenever presets are disabled, and through that it also gates SelectPresetCommand.
        return m_enablePresets && null != m_currentCamera && m_currentCamera.IsKobraDevice;
      }
    }

    public AcquisitionPreset CurrentPreset { get; private set; }

    public bool EnableSideSelection { get; private set; }

    public ICommand CaptureCommand => m_captureCommand;

    public ICommand RotateCommand => m_rotateCommand;

    public ICommand MirrorCommand => m_mirrorCommand;

    public ICommand SelectPresetCommand => m_selectPresetCommand;

    /// <summary>
    /// Copies the captured data into a new MemoryStream and rewinds it to position 0 so the caller
    /// reads from the start; the caller owns the returned stream.
    /// </summary>
    public override Stream ReadImage()
    {
      if (null == m_currentCamera)
      {
        throw new InvalidOperationException();
      }

      var stream = new MemoryStream();
      m_currentCamera.ReadImage(stream);
      stream.Position = 0;
      return stream;
    }

    /// <summary>
    /// Foot and Foam get their own name resources, while Photo and Document both fall through to
    /// the document name. The chosen name gets a timestamp and a .png extension.
    /// </summary>
    public override string SuggestFileName()
    {
      string resourceName;
      if (CurrentPreset == AcquisitionPreset.Foot)
      {
        resourceName = Strings.ID_CAMERAPRESET_FILENAME_FOOT;
      }
      else if (CurrentPreset == AcquisitionPreset.Foam)
      {
        resourceName = Strings.ID_CAMERAPRESET_FILENAME_FOAM;
      }
      else
      {
        resourceName = Strings.ID_CAMERAPRESET_FILENAME_DOCUMENT;
      }

      return resourceName.CreateTimeStamppedFileName(".png");
    }

    #region Preset definition

    /// <summary>
    /// Raised by the current camera when a capture finishes. It forwards the MIME type, format URI
    /// and device name together with the side stored by the last capture command.
    /// </summary>
    private void OnImageCaptured(object sender, EventArgs args)
    {
      var cameraDeviceVm = sender as CameraDeviceViewModel;
      RaiseImageCaptured(new ImageCaptureEventArgs(cameraDeviceVm.MimeType, cameraDeviceVm.FormatUri, cameraDeviceVm.HardwareDevice.ToString(), m_captureSide));
    }


    private bool OnCaptureCanExecute()
    {
      return null != m_currentCamera;
    }

    private void OnMirrorExecute()
    {
      m_currentCamera?.ExecuteNextMirrorMode();
    }

    private void OnRotateExecute()
    {
      m_currentCamera?.ExecuteNextRotation();
    }

    private void OnSelectPresetExecute(AcquisitionPreset? arg)
    {
      // arg has a value here because OnSelectPresetCanExecute requires HasValue. The matching
      // kPresets entry is pushed to the hardware camera before the change is announced.
      CurrentPreset = arg.Value;
      kPresets.First(p => p.ID == arg.Value).Apply(m_currentCamera.HardwareDevice as Rig.Interop.CameraDevice);
      NotifyPropertyChanged(nameof(CurrentPreset));
    }

    private bool OnSelectPresetCanExecute(AcquisitionPreset? arg)
    {
      return (arg.HasValue && OnCaptureCanExecute() && IsKobraDevice);
    }

    private void OnSideCaptureExecute(Rig.Interop.Core.ShapeDesign? side)
    {
      // The side is stored before the capture starts because OnImageCaptured reads it when the
      // device later reports completion.
      m_captureSide = side.Value;
      m_currentCamera.StartCapture();
    }

    private bool OnSideCaptureCanExecute(Rig.Interop.Core.ShapeDesign? side)
    {
      return (side.HasValue && OnCaptureCanExecute());
    }

    /// <summary>
    /// Clearing CurrentCamera before the base close also unsubscribes from the camera's capture
    /// event.
    /// </summary>
    public override void OnDialogClosed()
    {
      CurrentCamera = null;   // disable camera for stopping preview
      base.OnDialogClosed();
    }
    #endregion

    #region Delegate commands

    private readonly DelegateCommand<Rig.Interop.Core.ShapeDesign?> m_captureCommand;
    private readonly DelegateCommand m_mirrorCommand;
    private readonly DelegateCommand m_rotateCommand;
    private readonly DelegateCommand<AcquisitionPreset?> m_selectPresetCommand;

    #endregion

    /// <summary>
    /// Photo sets only the numeric value. The other three also set a mirror mode and a 270-degree
    /// rotation; for example, Foot uses no mirroring, 270 and 168.
    /// </summary>
    private static readonly CameraDevicePreset[] kPresets =
    {
        new CameraDevicePreset(AcquisitionPreset.Photo, 96f),
        new CameraDevicePreset(AcquisitionPreset.Document, Rig.Interop.Com.MirrorMode.MIRRORMODE_HORIZONTAL, Rig.Interop.Com.Rotation.ROTATION_270, 155f),
        new CameraDevicePreset(AcquisitionPreset.Foot, Rig.Interop.Com.MirrorMode.MIRRORMODE_NONE, Rig.Interop.Com.Rotation.ROTATION_270, 168f),
        new CameraDevicePreset(AcquisitionPreset.Foam, Rig.Interop.Com.MirrorMode.MIRRORMODE_HORIZONTAL, Rig.Interop.Com.Rotation.ROTATION_270, 168f),
    };

    #region Fields

    private CameraDeviceViewModel m_currentCamera;

    /// <summary>
    /// Side reported with captured images until a capture command sets another one.
    /// </summary>
    private Rig.Interop.Core.ShapeDesign m_captureSide = Rig.Interop.Core.ShapeDesign.Top_3d;
    private readonly bool m_enablePresets;

    #endregion
  }
}
