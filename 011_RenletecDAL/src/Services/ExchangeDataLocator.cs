/*
 * Identifies a piece of exchanged data by a client Guid plus optional order, production,
 * attachment and measurement Guids, and gives it value equality, hashing and an ordering over
 * those five keys. BlobSize and IdEntity are carried along but play no part in equality, hashing
 * or comparison, so two locators differing only in them are equal and sort together.
 */
using System;
using System.Security.Cryptography;
using System.Diagnostics.Contracts;
using Renletec.Common.Utility;

namespace Renletec.DAL.Services
{
    public class ExchangeDataLocator : IEquatable<ExchangeDataLocator>, IComparable<ExchangeDataLocator>
    {
        #region Members
        public Guid UidClient { get; set; }
        public Guid? UidOrder { get; set; }
        public Guid? UidProduction { get; set; }
        public Guid? UidAttachment { get; set; }
        public Guid? UidMeasurement { get; set; }
        public UInt64 BlobSize { get; set; }
        public string IdEntity { get; set; }
        #endregion

        #region IEquatable<ExchangeDataLocator>
        public bool Equals(ExchangeDataLocator other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return (this.UidClient == other.UidClient && this.UidOrder == other.UidOrder && this.UidProduction == other.UidProduction
                && this.UidAttachment == other.UidAttachment && this.UidMeasurement == other.UidMeasurement);
        } 
        #endregion

        #region IComparable<ExchangeDataLocator>
        public int CompareTo(ExchangeDataLocator other)
        {
            // A null other sorts before this instance.
            if (other == null) return 1;
            //Guid must be comparable use extension method.
            int cmp = 0;
            // The client Guid is the primary key, and the optional Guids break ties in the order
            // order, production, attachment, measurement. Each one is consulted only while all
            // earlier keys are equal.
            if (this.UidClient == other.UidClient)
            {
                cmp = GuidExtensions.CompareTo(this.UidOrder, other.UidOrder);
                if (cmp == 0)
                {
                    cmp = GuidExtensions.CompareTo(this.UidProduction, other.UidProduction);
                    if (cmp == 0)
                    {
                        cmp = GuidExtensions.CompareTo(this.UidAttachment, other.UidAttachment);
                        if (cmp == 0)
                        {
                            cmp = GuidExtensions.CompareTo(this.UidMeasurement, other.UidMeasurement);
                        }
                    }
                }
            }
            else
            {
                cmp = this.UidClient.CompareTo(other.UidClient);
            }
            return cmp;
        } 
        #endregion

        public override bool Equals(object obj)
        {
            // An argument that is not a locator becomes null through as, so the typed Equals
            // returns false.
            return Equals(obj as ExchangeDataLocator);
        }

        public override int GetHashCode()
        {
            // Multiplying by 397 can overflow, and unchecked makes it wrap instead of throwing. A
            // null nullable Guid hashes to 0.
            unchecked
            {
                int hash = UidClient.GetHashCode();
                hash = (hash * 397) ^ UidOrder.GetHashCode();
                hash = (hash * 397) ^ UidProduction.GetHashCode();
                hash = (hash * 397) ^ UidAttachment.GetHashCode();
                hash = (hash * 397) ^ UidMeasurement.GetHashCode();
                return hash;
            }
        }
    }
}
