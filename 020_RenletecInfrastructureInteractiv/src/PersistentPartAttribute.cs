using System;

namespace Renletec.Infrastructure.Interactivity
{
  #region Class-PersistentPartAttribute

  /// <summary>
  /// Represents the attribute that is used to mark <see cref="SidebarControl"/> association parts as persistent
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
  public sealed class PersistentPartAttribute : Attribute
  {
    #region Public properties

    /// <summary>
    /// Gets or sets the part name
    /// </summary>
    public string PartName { get; set; }

    /// <summary>
    /// Gets or sets the key name
    /// </summary>
    public string KeyName { get; set; }

    /// <summary>
    /// Gets or sets the default value
    /// </summary>
    public object DefaultValue { get; set; }
    #endregion

    /// <summary>
    /// Marker type: as <see cref="DefaultValue"/>, the default comes from the control's GetDefaultValue for the zone
    /// </summary>
    public sealed class UseDynamic { private UseDynamic() { } }
  }

  #endregion
}
