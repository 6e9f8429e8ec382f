/*
 * Shared MillCenter constants: registry key and value names, a mesh size, import extension URIs
 * and a settings region, plus export mode flags and an export target choice.
 */
using System;

namespace Renletec.MC.Common
{
  public static class MillCenterConstants
  {
    public static readonly String kRegistrationKey = "MillCenter";
    public static readonly String kRegistrationValue = "Registration";
    /// <summary>
    /// Evaluates to 1,048,576.
    /// </summary>
    public static readonly UInt64 kMillMeshSize = 1024 * 1024;
    public static readonly String kImportLegacyExtensionUri = "fifext://import/millcenter";
    public static readonly String kImportExtensionUri = "fifext://import/2023/millcenter";
    public static readonly String SettingsRegion = "renletec://shell/settings/millcenter";
  }

  [Flags]
  public enum MillCenterExportMode
  {
    Standard = 1,
    Production = 2,
    SearchList = 4,
    // The names the export screens (025) use.
    SelectedCustomer = Standard,
    CompleteSet = Standard,
    SelectedProductionOnly = Production,
  }

  public enum MillCenterExportTarget
  {
    File,
    Email
  }
}
