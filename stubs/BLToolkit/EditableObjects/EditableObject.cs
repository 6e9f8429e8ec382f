// Stand-in for BLToolkit's EditableObject, written from the tree's callers (BLToolkit is served by no registry).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using BLToolkit.Reflection;
using BLToolkit.Validation;

namespace BLToolkit.EditableObjects
{
    /// <summary>
    /// Base of the editable entities. The abstract properties of a derived class get their storage from
    /// <see cref="TypeAccessor{T}.CreateInstanceEx()"/>; this class keeps each one's original value, tells
    /// which are dirty (nested editable members included), accepts or rejects them, whole or one by one,
    /// and raises PropertyChanged for a changed value unless notification is locked.
    /// </summary>
    public abstract class EditableObject : INotifyPropertyChanged, IEditable
    {
        private int m_notifyLock;

        /// <summary>The storage of the abstract properties; null for a class built without it.</summary>
        internal MemberStore Store { get; set; }

        private IEnumerable<MemberStore.Field> Fields
        {
            get { return Store == null ? Enumerable.Empty<MemberStore.Field>() : Store.Fields; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual bool IsDirty
        {
            get { return Fields.Any(f => f.IsDirty); }
        }

        public virtual void AcceptChanges()
        {
            foreach (var field in Fields)
                field.Accept();
        }

        public virtual void RejectChanges()
        {
            foreach (var field in Fields)
            {
                if (field.Reject())
                    OnPropertyChanged(field.Name);
            }
        }

        /// <summary>Makes the current value of one member its original.</summary>
        public void AcceptMemberChanges(string memberName)
        {
            ForMember(memberName, (memberwise, field) => memberwise.AcceptMemberChanges(field.Property, memberName), field => field.Accept());
        }

        public void RejectMemberChanges(string memberName)
        {
            ForMember(memberName, (memberwise, field) => memberwise.RejectMemberChanges(field.Property, memberName), field =>
            {
                if (field.Reject())
                    OnPropertyChanged(memberName);
            });
        }

        public bool IsDirtyMember(string memberName)
        {
            bool isDirty = false;
            ForMember(memberName, (memberwise, field) => memberwise.IsDirtyMember(field.Property, memberName, ref isDirty), field => isDirty = field.IsDirty);
            return isDirty;
        }

        /// <summary>
        /// Runs <paramref name="own"/> on the member of that name; a member that edits itself member-wise
        /// (<see cref="IMemberwiseEditable"/>) is asked instead, and takes the call when the name is its own.
        /// </summary>
        private void ForMember(string memberName, Func<IMemberwiseEditable, MemberStore.Field, bool> memberwise, Action<MemberStore.Field> own)
        {
            foreach (var field in Fields)
            {
                if (field.Current is IMemberwiseEditable editable)
                {
                    if (memberwise(editable, field))
                        return;
                }
                else if (field.Name == memberName)
                {
                    own(field);
                    return;
                }
            }
        }

        /// <summary>Suspends PropertyChanged until the matching <see cref="UnlockNotifyChanges"/>; calls nest.</summary>
        public void LockNotifyChanges()
        {
            Interlocked.Increment(ref m_notifyLock);
        }

        public void UnlockNotifyChanges()
        {
            if (Interlocked.Decrement(ref m_notifyLock) < 0)
                Interlocked.Exchange(ref m_notifyLock, 0);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (Volatile.Read(ref m_notifyLock) == 0)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Called by the property storage when a value has changed.</summary>
        internal void NotifyMemberChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        public virtual void Validate()
        {
            Validator.Validate(Validator.InitContext(new ValidationContext(), this, null, null));
        }

        /// <summary>Checks the rules of one member, or of all members when the name is null or empty.</summary>
        public virtual bool IsValid(string fieldName)
        {
            return Validator.IsValid(Validator.InitContext(new ValidationContext(), this, null, null), fieldName);
        }

        public bool IsValid()
        {
            return IsValid(null);
        }

        public virtual string[] GetErrorMessages(string fieldName)
        {
            return Validator.GetErrorMessages(Validator.InitContext(new ValidationContext(), this, null, null), fieldName);
        }
    }
}
