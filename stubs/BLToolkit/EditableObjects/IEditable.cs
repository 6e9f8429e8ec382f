// Stand-in for BLToolkit's editable-member interfaces, written from the tree's callers and implementers.
using System.Reflection;

namespace BLToolkit.EditableObjects
{
    /// <summary>A member object whose changes its owning <see cref="EditableObject"/> tracks.</summary>
    public interface IEditable
    {
        void AcceptChanges();
        void RejectChanges();
        bool IsDirty { get; }
    }

    /// <summary>
    /// A member object that answers member-wise calls itself: each returns false when the name is not
    /// its own (<paramref name="propertyInfo"/> is the owner's property that holds it).
    /// </summary>
    public interface IMemberwiseEditable
    {
        bool AcceptMemberChanges(PropertyInfo propertyInfo, string memberName);
        bool RejectMemberChanges(PropertyInfo propertyInfo, string memberName);
        bool IsDirtyMember(PropertyInfo propertyInfo, string memberName, ref bool isDirty);
    }
}
