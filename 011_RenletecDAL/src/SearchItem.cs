using System;
using Renletec.DAL.Services;

namespace Renletec.DAL
{
  /// <summary>
  /// Represents a common search item
  /// </summary>
  public abstract class SearchItem
  {
    /// <summary>
    /// Gets the uid value for the associated entity.
    /// </summary>
    public Guid Uid { get; internal set; }

    /// <summary>
    /// Gets the id value for the associated entity.
    /// </summary>
    public String Id { get; internal set; }

    /// <summary>
    /// Gets the source id for the associated entity.
    /// </summary>
    public String SourceId { get; internal set; }

    /// <summary>
    /// Gets the creation date for the associated entity.
    /// </summary>
    public DateTime CreationDate { get; internal set; }

    /// <summary>
    /// Gets the modification date for the associated entity.
    /// </summary>
    public DateTime? ModificationDate { get; internal set; }
  }

  /// <summary>
  /// Represents an item returned by a search implementation that supports it.
  /// </summary>
  public abstract class TrackableSearchItem : SearchItem
  {
    #region properties

    /// <summary>
    /// Gets the user that created the associated entity.
    /// </summary>
    public String CreationUser { get; internal set; }

    /// <summary>
    /// Gets the machine used to create the associated entity.
    /// </summary>
    public String CreationMachine { get; internal set; }

    /// <summary>
    /// Gets the user that modified the associated entity.
    /// </summary>
    public String ModificationUser { get; internal set; }

    /// <summary>
    /// Gets the machine used to modify the associate entity.
    /// </summary>
    public String ModificationMachine { get; internal set; }

    #endregion
  }
}
