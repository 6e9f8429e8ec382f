using System;

namespace Renletec.DAL
{
    /// <summary>
    /// Equality ignores every field but Uid.
    /// </summary>
    public class AttachmentItem : IEquatable<AttachmentItem>
    {
        public Guid Uid { get; internal set; }
        public Guid UidClient { get; internal set; }
        public Guid? UidOrder { get; internal set; }
        public string Id { get; internal set; }
        public DateTime CreationDate { get; internal set; }
        public DateTime? ModificationDate { get; internal set; }
        public string Name { get; internal set; }
        public string Extension { get; internal set; }
        public bool IsModelRelevant { get; internal set; }

        public bool IsOrderAttachment
        {
            get
            {
                if (null != this.UidOrder)
                {
                    // Guid.Empty in UidOrder counts as no order, so only a non-empty order
                    // identifier marks an order attachment.
                    return Guid.Empty != this.UidOrder.Value;
                }
                return false;
            }
        }
        #region IEquatable
        public bool Equals(AttachmentItem other)
        {
            //Check whether the compared object is null. 
            if (object.ReferenceEquals(other, null)) return false;

            //Check whether the compared object references the same data. 
            if (object.ReferenceEquals(this, other)) return true;

            //Check whether the items' identifiers are equal. 
            return this.Uid == other.Uid;
        }

        // If Equals() returns true for a pair of objects  
        // then GetHashCode() must return the same value for these objects. 

        public override int GetHashCode()
        {
            // Hashes Uid alone to match Equals; changing Uid while the item is stored as a hash
            // key makes it unfindable.
            return this.Uid.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Null or another type casts to null and yields false.
            return this.Equals(obj as AttachmentItem);
        }
        #endregion
    }
}
