using System;

namespace Renletec.DAL
{
  /// <summary>
  /// Represents an item returned by a search query on Productions.
  /// </summary>
  public class ProductionSearchItem : SearchItem
  {
    #region properties

    /// <summary>
    /// Gets the <see cref="Client.Uid"/> value.
    /// </summary>
    public Guid UidClient { get; internal set; }

    /// <summary>
    /// Gets the <see cref="ProductionEntity.UidOrder"/> value.
    /// </summary>
    public Guid UidOrder { get; internal set; }

    /// <summary>
    /// Gets the <see cref="ProductionEntity.UidWorkflow"/> value.
    /// </summary>
    public Guid UidWorkflow { get; internal set; }

    /// <summary>
    /// Gets the <see cref="ProductionEntity.IdOrder"/> value.
    /// </summary>
    public String IdOrder { get; internal set; }

    /// <summary>
    /// Gets the <see cref="OrderEntity.DueDate"/> value.
    /// </summary>
    public DateTime? DueDate { get; internal set; }

    /// <summary>
    /// Gets the <see cref="Client.FirstName"/> value.
    /// </summary>
    public String ClientFirstName { get; internal set; }

    /// <summary>
    /// Gets the <see cref="Client.LastName"/> value.
    /// </summary>
    public String ClientLastName { get; internal set; }

    /// <summary>
    /// Gets the <see cref="ProductionEntity.State"/> value.
    /// </summary>
    public Int32 State { get; internal set; }

    /// <summary>
    /// Gets the <see cref="ProductionEntity.Action"/> value.
    /// </summary>
    public Int32 Action { get; internal set; }

    /// <summary>
    /// Gets the <see cref="ProductionEntity.Priority"/> value.
    /// </summary>
    public Int32 Priority { get; internal set; }

    #endregion
  }
}
