/*
 * Typed property bound to a native property through an accessor wrapper. Bind picks an adapter for
 * T (flags enum, plain enum, or a direct typed accessor). The property becomes valid only when
 * both the adapter and the base binding succeed. Value reads and writes through that adapter under
 * SyncRoot, and each write raises change notifications. Unbind clears the adapter, so IsValid
 * turns false and Value returns default(T).
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Renletec.Common.Utility;
using Rig.Interop.Com;

namespace Rig.Interop
{
    public class Property<T>: PropertyBase,  ITypedValue<T>
    {
        public Property(string propertyName):base(propertyName)
        {
        }

        public override object PropertyValue
        {
            get
            {
                return Value;
            }
            set
            {
                if (IsReadOnly)
                    throw new NotSupportedException("property is read-only");

                // A value of exactly type T is cast directly; anything else goes through
                // Convert.ChangeType. For example, an int 5 set on a Property<double> becomes 5.0.
                if (value.GetType() == kPropertyType)
                    Value = (T)value;
                else
                    Value = (T)System.Convert.ChangeType(value, kPropertyType);
            }
        }

        public virtual T Value
        {
            get
            {
                lock (SyncRoot)
                {
                    // While unbound, reads return default(T) instead of touching the native side.
                    return IsValid ? m_typedWrapper.Value : default(T);
                }
            }
            set
            {
                InternalSetValue(value);
            }
        }

        public static implicit operator T(Property<T> o) { return o.Value; }

        protected override void ExternalPropertyChange()
        {
            base.ExternalPropertyChange();
            this.RaisePropertyChanged(kTypedValuePropertyArgs);
        }

        internal override bool Bind(IProperty property, IComAccessorWrapper accessor, PropertyManager manager)
        {
            lock (SyncRoot)
            {
                // The adapter is made before the base binding and cleared again if that binding
                // fails, so IsValid never reports a half-bound property.
                m_typedWrapper = TypeInfo.AdaptAccessor(accessor);
                if (m_typedWrapper == null)
                    return false;

                if (!base.Bind(property, accessor, manager))
                {
                    m_typedWrapper = null;
                    return false;
                }
            }

            RaisePropertyChanged(kTypedValuePropertyArgs);
            return true;
        }

        public override void Unbind()
        {
            lock (SyncRoot)
            {
                m_typedWrapper = null;
            }
            base.Unbind();
            this.RaisePropertyChanged(kTypedValuePropertyArgs);
        }

        public override bool IsValid
        {
            get { return base.IsValid && m_typedWrapper != null; }
        }

        internal override Type ComAccessorType
        {
            get { return kComAccessorType; }
        }

        protected void InternalSetValue(T value)
        {
            if (IsReadOnly)
                throw new NotSupportedException("property is read-only");

            // Only the native write is under the lock; the notifications follow after it is
            // released.
            lock (SyncRoot)
                m_typedWrapper.Value = value;
            RaisePropertyChanged(kValuePropertyArgs);
            this.RaisePropertyChanged(kTypedValuePropertyArgs);
        }

        #region Type Infomartion 

        internal static class TypeInfo
        {
            public static Type GetComAccessorType()
            {
                // Flags enums are tested first because a flags enum is also an enum. Flags enums
                // use an unsigned accessor and plain enums a signed one.
                if(kIsFlagsType)
                    return EnumAccessorAdaptorBase<T, uint>.kAccessorType;

                if (kIsEnumType)
                    return EnumAccessorAdaptorBase<T, int>.kAccessorType;
  
                // Any other T needs the native accessor to implement IComAccessorWrapper<T>.
                // Otherwise AdaptAccessor returns null and Bind fails.
                return typeof(IComAccessorWrapper<T>);
            }

            public static IComAccessorWrapper<T> AdaptAccessor(IComAccessorWrapper accessor)
            {
                if (kIsFlagsType)
                    return new FlagsAccessorAdaptor<T>(accessor);
                    
                if (kIsEnumType)
                    return new EnumAccessorAdaptor<T>(accessor);

                return accessor as IComAccessorWrapper<T>;
            }

            private static bool kIsEnumType = typeof(T).IsEnum;
            private static bool kIsFlagsType = typeof(T).GetCustomAttributes<FlagsAttribute>().Any();
        } 

        #endregion

        #region Property Changed Event Parameters

        private static readonly Type kPropertyType = typeof(T);
        /// <summary>
        /// Computed once per T. PropertyManager passes it when creating the accessor during
        /// binding.
        /// </summary>
        private static readonly Type kComAccessorType = TypeInfo.GetComAccessorType();

        protected static readonly PropertyChangedEventArgs kTypedValuePropertyArgs = PropertyExtensions.CreateEventArgs<Property<T>>(m => m.Value);


        #endregion

        private IComAccessorWrapper<T> m_typedWrapper;
    }
}
