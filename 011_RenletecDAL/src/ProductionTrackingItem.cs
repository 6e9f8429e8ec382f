using System;
using Renletec.Common;
using Renletec.DAL.Xml;

namespace Renletec.DAL
{
  /// <summary>
  /// Provides an item used for tracking actions perform on a production.
  /// </summary>
  public class ProductionTrackingItem
  {
    #region properties

		/// <summary>
		/// Gets the tracker UID.
		/// </summary>
    public Guid Uid { get; internal set; }

		/// <summary>
		/// Gets the UID for the associated production.
		/// </summary>
    public Guid UidProduction { get; internal set; }

		/// <summary>
    /// Gets the date and time this item action was ran at.
    /// </summary>
    public DateTime CreationDate { get; internal set; }

		/// <summary>
		/// Gets the name of the user the performed this action.
		/// </summary>
    public String CreationUser { get; internal set; }

		/// <summary>
		/// Gets the machine on which the action was performed.
		/// </summary>
    public String CreationMachine { get; internal set; }

		/// <summary>
		/// Gets the value of the production state when this item created.
		/// </summary>
    public Int32 State { get; internal set; }

		/// <summary>
		/// Gets the associated action performed on the production when thiss item was created.
		/// </summary>
    public Int32 Action { get; internal set; }

		/// <summary>
		/// Gets the type of comment stored in this item.
		/// </summary>
    /// <remarks>
    /// 
    /// <list type="table">
    /// <listheader><term>Value</term><description>Values</description></listheader>
    /// <item><term>0</term><description>No comment</description></item>
    /// <item><term>1</term><description>Production comment</description></item>
    /// <item><term>2</term><description>Order comment</description></item>
    /// </list>
    /// 
    /// These values correspond to the <see cref="OrderCommentFlags"/> and <see cref="ProductionCommentFlags"/> enumanation values.
    /// </remarks>
    public Int32 CommentType { get; internal set; }

		/// <summary>
		/// Gets the comment associated with this action if any.
		/// </summary>
    public String Comment { get; internal set; }

    #endregion
  }
}
