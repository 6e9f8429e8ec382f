using System;
using Renletec.DAL.Services;

namespace Renletec.DAL
{
  /// <summary>
  /// Represents an item returned by a search query on Orders.
  /// </summary>
  public class OrderSearchItem : TrackableSearchItem
  {
    #region properties

    /// <summary>
    /// Gets the <see cref="OrderEntity.UidClient"/> value.
    /// </summary>
    public Guid UidClient { get; internal set; }

    /// <summary>
    /// Gets the <see cref="OrderEntity.DueDate"/> value.
    /// </summary>
    public DateTime? DueDate { get; internal set; }

    /// <summary>
    /// Gets the <see cref="OrderEntity.GeometryDate"/> value.
    /// </summary>
    public DateTime? GeometryDate { get; internal set; }

    /// <summary>
    /// Gets the <see cref="Client.FirstName"/> value.
    /// </summary>
    public String ClientFirstName { get; internal set; }

    /// <summary>
    /// Gets the <see cref="Client.LastName"/> value.
    /// </summary>
    public String ClientLastName { get; internal set; }

    /// <summary>
    /// Gets the <see cref="DeliveryProfile.Name"/> value.
    /// </summary>
    public String DeliveryName { get; internal set; }

    /// <summary>
    /// Gets the <see cref="OrderEntity.Kind"/> value.
    /// </summary>
    public String Kind { get; internal set; }

    /// <summary>
    /// Gets the <see cref="OrderEntity.ShoeType"/> value.
    /// </summary>
    public String ShoeType { get; internal set; }

    /// <summary>
    /// Gets the <see cref="OrderEntity.Responsible"/> value.
    /// </summary>
    public String Responsible { get; internal set; }

    #endregion
  }
}
