using Prism.Events;
using Rig.Interop.Core;
using System;

namespace Renletec.Infrastructure.Interactivity
{
  /// <summary>
  /// Properties are set only through the constructors; the parameterless one leaves every property
  /// null or default.
  /// </summary>
  public sealed class ImageCaptureEventArgs : EventArgs
  {
    #region Constructors and destructor

    /// <summary>
    /// Initializes a new instance of the <see cref="ImageCaptureEventArgs"/> class.
    /// </summary>
    public ImageCaptureEventArgs(string mimeType, string formatUri, ShapeDesign side)
      : this(mimeType, formatUri, "2D capturing device", side)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ImageCaptureEventArgs"/> class.
    /// </summary>
    /// <param name="mimeType">Type of the image.</param>
    /// <param name="formatUri">The file name.</param>
    public ImageCaptureEventArgs(string mimeType, string formatUri, string deviceName, ShapeDesign side)
    {
      // The four-argument constructor is the one that assigns; the three-argument one forwards to
      // it with a fixed device name.
      this.MimeType   = mimeType;
      this.FormatUri  = formatUri;
      this.DeviceName = deviceName;
      this.Side       = side;
    }

    public ImageCaptureEventArgs()
    {

    }

    #endregion

    #region Public properties

    /// <summary>
    /// Gets the type of the image.
    /// </summary>
    public string MimeType { get; private set; }

    /// <summary>
    /// Gets the format URI of the image (supports all schemes an Image source supports).
    /// </summary>
    public string FormatUri { get; private set; }

    /// <summary>
    /// Gets the device name.
    /// </summary>
    public string DeviceName { get; private set; }

    /// <summary>
    /// Gets the side information.
    /// </summary>
    public ShapeDesign Side { get; private set; }
    #endregion
  }
}
