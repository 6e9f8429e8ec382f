using Renletec.Infrastructure.Interactivity.Resources;
using System;

namespace Renletec.Infrastructure.Interactivity
{
  #region Class-WellKnownFileFilters

  /// <summary>
  /// Each filter is a pair of display text and a wildcard pattern built from the extension fields
  /// below.
  /// </summary>
  public static class WellKnownFileFilters
  {
    #region Public properties

    /// <summary>
    /// Gets the MissCard registry information file filter.
    /// </summary>
    public static Tuple<string, string> kMcRegInfoFilter
    {
      get
      {
        // The pattern is built from the extension field, so changing the extension also changes
        // the filter.
        return new Tuple<string, string>(Strings.ID_FILTER_MC_REG, "*" + kMcRegInfoFileExtension);
      }
    }

    /// <summary>
    /// Gets the export file filter.
    /// </summary>
    public static Tuple<string, string> kFifxFilter
    {
      get
      {
        return new Tuple<string, string>(Strings.ID_FILTER_FIFX, "*" + kFifxFileExtension);
      }
    }

    /// <summary>
    /// Gets the all files filter.
    /// </summary>
    public static Tuple<string, string> kAllFilesFilter
    {
      get
      {
        return new Tuple<string, string>(Strings.ID_FILTER_ALL, "*.*");
      }
    }

    /// <summary>
    /// Gets the image files file filter.
    /// </summary>
    public static Tuple<string, string> kImageFilesFilter
    {
      get
      {
        // Semicolons separate the patterns, so one entry covers all five image extensions.
        return new Tuple<string, string>(Strings.ID_FILTER_IMAGE, "*.bmp;*.png;*.jpg;*.jpeg;*.gif");
      }
    }

    #endregion

    #region Public fields

    /// <summary>
    /// MissCard registration information file name extension
    /// </summary>
    public static readonly string kMcRegInfoFileExtension = ".fifmcreg";

    /// <summary>
    /// File name extension of export file
    /// </summary>
    public static readonly string kExchangeFileExtension = ".fifdx";

    /// <summary>
    /// File name extension of fifx file
    /// </summary>
    public static readonly string kFifxFileExtension = ".fifx";

    #endregion
  }

  #endregion
}
