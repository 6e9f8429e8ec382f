/*
 * Carries one production entry with its own Uid plus two further Guids, UidOrder and UidWorkflow,
 * and setters internal to the DAL assembly.
 */
using System;

namespace Renletec.DAL {

    public class ProductionItem : IEquatable<ProductionItem> {

        public Guid Uid { get; internal set; }

        public Guid UidOrder { get; internal set; }

        public Guid UidWorkflow { get; internal set; }

        public string Id { get; internal set; }

        public DateTime CreationDate { get; internal set; }

        public DateTime? ModificationDate { get; internal set; }

        public int State { get; internal set; }

        public int Action { get; internal set; }

        public int Priority { get; internal set; }

        public bool Equals(ProductionItem other) {
            if (ReferenceEquals(this, other)) return true;
            if (other is null) return false;
            // Only Uid decides equality, so two entries sharing UidOrder, State and Priority stay
            // distinct when their Uid differs; GetHashCode hashes the same Uid to keep sets and
            // dictionaries consistent.
            return Uid == other.Uid;
        }
        public override bool Equals(object obj) => Equals(obj as ProductionItem);

        public override int GetHashCode() => Uid.GetHashCode();
    }
}
