/*
 * Carries one order's fields with setters internal to the DAL assembly, so only code inside that
 * assembly can fill them and outside callers get a read-only view.
 */
using System;

namespace Renletec.DAL {

    public class OrderItem : IEquatable<OrderItem> {

        public Guid Uid { get; internal set; }

        public string Id { get; internal set; }

        public DateTime CreationDate { get; internal set; }

        public DateTime? GeometryDate { get; internal set; }

        public DateTime? DueDate { get; internal set; }

        public string Kind { get; internal set; }

        public string Responsible { get; internal set; }

        public string DeliveryName { get; internal set; }

        public string ShoeType { get; internal set; }

        public int Pairs { get; internal set; }

        public bool Equals(OrderItem other) {
            if (ReferenceEquals(this, other)) return true;
            if (other is null) return false;
            // Identity rests on Uid alone: two instances with the same Uid but different Id, dates
            // or Pairs compare equal, and GetHashCode uses that same key so hashed collections
            // agree.
            return Uid == other.Uid;
        }

        public override bool Equals(object obj) => Equals(obj as OrderItem);

        public override int GetHashCode() => Uid.GetHashCode();
    }
}
