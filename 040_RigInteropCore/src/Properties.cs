/*
 * Concrete typed property wrappers. Each class binds Value of one CLR type to its matching native
 * property interface, and every get or set goes straight to that interface with no cached value.
 * None of these classes keeps state of its own; change notification and disposal are inherited
 * from Property<T>.
 */
using System;
using System.Runtime.InteropServices;


namespace Rig.Interop.Core
{
    /// <summary>
    /// A set of specific classes for different property types.
    /// </summary>
    internal sealed class Int8Property : Property<sbyte>
    {
        /// <summary>
        /// sbyte maps to the signed 8-bit interface; a set is forwarded even when the value is
        /// unchanged, as in every wrapper here.
        /// </summary>
        public override sbyte Value
        {
            get
            {
                return GetComInterface<IInt8Property>().GetValue();
            }

            set
            {
                GetComInterface<IInt8Property>().SetValue(value);
            }
        }
    }


    /// <summary>
    /// Int16 and Int32 follow the same pattern with their own interfaces, so a wrapper can only be
    /// used with the interface of the matching width.
    /// </summary>
    internal sealed class Int16Property : Property<Int16>
    {
        public override Int16 Value
        {
            get
            {
                return GetComInterface<IInt16Property>().GetValue();
            }

            set
            {
                GetComInterface<IInt16Property>().SetValue(value);
            }
        }
    }


    internal sealed class Int32Property : Property<Int32>
    {
        public override Int32 Value
        {
            get
            {
                return GetComInterface<IInt32Property>().GetValue();
            }

            set
            {
                GetComInterface<IInt32Property>().SetValue(value);
            }
        }
    }


    /// <summary>
    /// byte is the unsigned 8-bit counterpart of Int8Property.
    /// </summary>
    internal sealed class UInt8Property : Property<byte>
    {
        public override byte Value
        {
            get
            {
                return GetComInterface<IUInt8Property>().GetValue();
            }

            set
            {
                GetComInterface<IUInt8Property>().SetValue(value);
            }
        }
    }


    /// <summary>
    /// UInt16 and UInt32 are the unsigned counterparts of the 16-bit and 32-bit signed wrappers.
    /// </summary>
    internal sealed class UInt16Property : Property<UInt16>
    {
        public override UInt16 Value
        {
            get
            {
                return GetComInterface<IUInt16Property>().GetValue();
            }

            set
            {
                GetComInterface<IUInt16Property>().SetValue(value);
            }
        }
    }


    internal sealed class UInt32Property : Property<UInt32>
    {
        public override UInt32 Value
        {
            get
            {
                return GetComInterface<IUInt32Property>().GetValue();
            }

            set
            {
                GetComInterface<IUInt32Property>().SetValue(value);
            }
        }
    }


    /// <summary>
    /// The value is passed as a .NET char with no conversion in this layer.
    /// </summary>
    internal sealed class CharProperty : Property<char>
    {
        public override char Value
        {
            get
            {
                return GetComInterface<ICharProperty>().GetValue();
            }

            set
            {
                GetComInterface<ICharProperty>().SetValue(value);
            }
        }
    }

    /// <summary>
    /// Single-precision value passed through as is.
    /// </summary>
    internal sealed class FloatProperty : Property<float>
    {
        public override float Value
        {
            get
            {
                return GetComInterface<IFloatProperty>().GetValue();
            }

            set
            {
                GetComInterface<IFloatProperty>().SetValue(value);
            }
        }
    }


    internal sealed class BoolProperty : Property<bool>
    {
        public override bool Value
        {
            get
            {
                return GetComInterface<IBoolProperty>().GetValue(); 
            }

            set
            {
                GetComInterface<IBoolProperty>().SetValue(value);
            }
        }
    }


    internal sealed class StringProperty : Property<string>
    {
        public override string Value
        {
            get
            {
                // The getter receives a native pointer and reads it as a null-terminated UTF-16
                // string, giving null for a zero pointer. The setter hands the managed string to
                // the interface, whose declaration decides how it is marshaled.
                var nativeStr = GetComInterface<IStringProperty>().GetValue();
                return Marshal.PtrToStringUni(nativeStr);
            }

            set
            {
                GetComInterface<IStringProperty>().SetValue(value);
            }
        }
    }
}
