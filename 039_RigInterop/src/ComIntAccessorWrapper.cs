/*
 * Wraps the COM integer-family property accessors (int, long, short, byte, the unsigned types and
 * char) as typed managed wrappers. A generic base holds whichever accessor type a subclass names,
 * reports validity and clears the accessor on Unbind. Each subclass converts the incoming property
 * with as in its base constructor call, then forwards Value reads and writes to the accessor,
 * passing Tag on writes. A property that lacks the expected interface gives a wrapper whose
 * IsValid is false from the start.
 */
namespace Rig.Interop
{
    class ComIntAccessorWrapperBase<A> : ComAccessorWrapper
    {
        /// <summary>
        /// Typed as the subclass's specific accessor, so subclasses call getValue and setValue
        /// without casting.
        /// </summary>
        protected A m_accessor;

        protected ComIntAccessorWrapperBase(A accessor)
        {
            m_accessor = accessor;
        }

        public override bool IsValid
        {
            get
            {
                return (null != m_accessor);
            }
        }

        public override void Unbind()
        {
            // Each subclass fills A with the target of an as conversion, which must be a reference
            // type, so default(A) is null here. IsValid then turns false, and later Value access
            // throws NullReferenceException.
            m_accessor = default(A);
        }
    }

    /// <summary>
    /// Class thats wraps the accessor for a int property
    /// </summary>
    class ComIntAccessorWrapper : ComIntAccessorWrapperBase<Com.IIntPropertyAccessor>, IComAccessorWrapper<int>
    {
        /// <summary>
        /// A property that does not implement IIntPropertyAccessor hands the base null rather than
        /// throwing here; the failure shows up only through IsValid or on first access.
        /// </summary>
        public ComIntAccessorWrapper(Com.IProperty property)
            : base(property as Com.IIntPropertyAccessor)
        {
        }

        public int Value
        {
            get
            {
                return m_accessor.getValue();
            }
            set
            {
                // Tag is inherited from ComAccessorWrapper and goes with every write, never with
                // reads.
                m_accessor.setValue(value, Tag);
            }
        }
    }

    /// <summary>
    /// The wrappers from here on repeat the int shape; only the value type and the accessor type
    /// differ, and the null-accessor rules are the same.
    /// </summary>
    class ComLongAccessorWrapper : ComIntAccessorWrapperBase<Com.ILongPropertyAccessor>, IComAccessorWrapper<long>
    {
        public ComLongAccessorWrapper(Com.IProperty property)
            : base(property as Com.ILongPropertyAccessor)
        {
        }

        public long Value
        {
            get
            {
                return m_accessor.getValue();
            }
            set
            {
                m_accessor.setValue(value, Tag);
            }
        }
    }

    class ComShortAccessorWrapper : ComIntAccessorWrapperBase<Com.IShortPropertyAccessor>, IComAccessorWrapper<short>
    {
        public ComShortAccessorWrapper(Com.IProperty property)
            : base(property as Com.IShortPropertyAccessor)
        {
        }

        public short Value
        {
            get
            {
                return m_accessor.getValue();
            }
            set
            {
                m_accessor.setValue(value, Tag);
            }
        }
    }

    class ComByteAccessorWrapper : ComIntAccessorWrapperBase<Com.IBytePropertyAccessor>, IComAccessorWrapper<byte>
    {
        public ComByteAccessorWrapper(Com.IProperty property)
            : base(property as Com.IBytePropertyAccessor)
        {
        }

        public byte Value
        {
            get
            {
                return m_accessor.getValue();
            }
            set
            {
                m_accessor.setValue(value, Tag);
            }
        }
    }

    class ComUIntAccessorWrapper : ComIntAccessorWrapperBase<Com.IUIntPropertyAccessor>, IComAccessorWrapper<uint>
    {
        public ComUIntAccessorWrapper(Com.IProperty property)
            : base(property as Com.IUIntPropertyAccessor)
        {
        }

        public uint Value
        {
            get
            {
                return m_accessor.getValue();
            }
            set
            {
                m_accessor.setValue(value, Tag);
            }
        }
    }

    class ComUShortAccessorWrapper : ComIntAccessorWrapperBase<Com.IUShortPropertyAccessor>, IComAccessorWrapper<ushort>
    {
        public ComUShortAccessorWrapper(Com.IProperty property)
            : base(property as Com.IUShortPropertyAccessor)
        {
        }

        public ushort Value
        {
            get
            {
                return m_accessor.getValue();
            }
            set
            {
                m_accessor.setValue(value, Tag);
            }
        }
    }

    class ComULongAccessorWrapper : ComIntAccessorWrapperBase<Com.IULongPropertyAccessor>, IComAccessorWrapper<ulong>
    {
        public ComULongAccessorWrapper(Com.IProperty property)
            : base(property as Com.IULongPropertyAccessor)
        {
        }

        public ulong Value
        {
            get
            {
                return m_accessor.getValue();
            }
            set
            {
                m_accessor.setValue(value, Tag);
            }
        }
    }

    /// <summary>
    /// char is handled as one more integer-family type, sharing the same base, validity check and
    /// Tag-on-write pattern.
    /// </summary>
    class ComCharAccessorWrapper : ComIntAccessorWrapperBase<Com.ICharPropertyAccessor>, IComAccessorWrapper<char>
    {
        public ComCharAccessorWrapper(Com.IProperty property)
            : base(property as Com.ICharPropertyAccessor)
        {
        }

        public char Value
        {
            get
            {
                return m_accessor.getValue();
            }
            set
            {
                m_accessor.setValue(value, Tag);
            }
        }
    }
}
