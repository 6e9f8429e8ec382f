/*
 * Pairs an acquisition preset ID with an optional mirror mode, rotation and DPI, and writes
 * whichever of them are set onto a camera device. It can also check whether a device's current DPI
 * matches the preset's. The seven constructors cover every non-empty combination of the three
 * settings; a setting that is not passed stays null and is left untouched on the device.
 */
using Rig.Interop;
using Rig.Interop.Com;
using System;

namespace Renletec.Infrastructure.Interactivity
{
  internal class CameraDevicePreset
  {
    /// <summary>
    /// Null means this preset does not change that device setting.
    /// </summary>
    private readonly MirrorMode? m_mirrorMode;
    private readonly Rotation? m_rotation;
    private readonly float? m_dpi;

    public CameraDevicePreset(AcquisitionPreset id, MirrorMode mirror, Rotation rotation, float dpi)
    {
      this.ID       = id;
      m_mirrorMode  = mirror;
      m_rotation    = rotation;
      m_dpi         = dpi;
    }

    public CameraDevicePreset(AcquisitionPreset id, MirrorMode mirror)
    {
      this.ID       = id;
      m_mirrorMode  = mirror;
    }

    public CameraDevicePreset(AcquisitionPreset id, Rotation rotation)
    {
      this.ID       = id;
      m_rotation    = rotation;
    }

    public CameraDevicePreset(AcquisitionPreset id, float dpi)
    {
      this.ID       = id;
      m_dpi         = dpi;
    }

    public CameraDevicePreset(AcquisitionPreset id, MirrorMode mirror, Rotation rotation)
    {
      this.ID       = id;
      m_mirrorMode  = mirror;
      m_rotation    = rotation;
    }

    public CameraDevicePreset(AcquisitionPreset id, MirrorMode mirror, float dpi)
    {
      this.ID       = id;
      m_mirrorMode  = mirror;
      m_dpi         = dpi;
    }

    public CameraDevicePreset(AcquisitionPreset id, Rotation rotation, float dpi)
    {
      this.ID       = id;
      m_rotation    = rotation;
      m_dpi         = dpi;
    }

    public AcquisitionPreset ID { get; private set; }

    public void Apply(CameraDevice device)
    {
      if (m_mirrorMode.HasValue)
        device.Mirror.Value = m_mirrorMode.Value;

      if (m_rotation.HasValue)
        device.Rotation.Value = m_rotation.Value;

      if (m_dpi.HasValue)
      {
        // One DPI value drives both axes.
        device.DpiX.Value = m_dpi.Value;
        device.DpiY.Value = m_dpi.Value;
      }
    }

    public static bool MatchDpi(CameraDevicePreset preset, CameraDevice device)
    {
      // The object cast compares device with null by reference, bypassing any == overload on the
      // device type.
      if (preset == null || (object)device == null)
      {
        return false;
      }

      // A preset without a DPI never matches.
      if (!preset.m_dpi.HasValue)
      {
        return false;
      }

      // The larger axis is compared with an inclusive tolerance of 0.1: DpiX 299.95 and DpiY 200
      // give 299.95, which matches a preset DPI of 300 because 299.85 <= 300 <= 300.05.
      var currDev = Math.Max(device.DpiX.Value, device.DpiY.Value);
      return (currDev - 0.1f <= preset.m_dpi.Value && currDev + 0.1f >= preset.m_dpi.Value);
    }
  }
}
