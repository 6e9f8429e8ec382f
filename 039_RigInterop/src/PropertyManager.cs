/*
 * Wraps a native property manager. It lists the native property names, builds property objects by
 * name, and binds existing property objects to native properties. Dispose raises
 * PropertyManagerDisposed and drops the native pointer, after which IsValid is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rig.Interop.Com;

namespace Rig.Interop
{
    public class PropertyManager : InteropObject
    {
        public event EventHandler PropertyManagerDisposed;

        public PropertyManager(IPropertyManager manager)
        {
            this.ComPointer = manager;
        }

        public PropertyManager(RigObject obj)
            : this((IPropertyManager)obj.ComPointer)
        {
        }

        internal IPropertyManager ComPointer
        {
            get;
            private set;
        }

        public IEnumerable<string> PropertyNames
        {
            get 
            {
                var propIterator = ComPointer.enumerateProperties();
                if (propIterator == null)
                    return null;

                // The names are copied into an array; a null result means the native side gave no
                // iterator.
                var enumerator = propIterator.ToEnumerble();
                return enumerator == null ? null : enumerator.ToArray(); 
            }
        }

        public bool IsValid 
        {
            get
            {
                return this.ComPointer != null;
            }
        }

        public  PropertyBase this[string propertyName]
        {
            get
            {
                try
                {
                    // A new property object is made on every access. Any failure, including an
                    // unknown name, surfaces as KeyNotFoundException.
                    return ComAccessorWrapperFactory.CreateProperty(ComPointer.findProperty(propertyName), propertyName, this);
                }catch
                {
                    throw new KeyNotFoundException(propertyName);
                }          
            }
        }

        public T BindProperty<T>(T property) where T: PropertyBase
        {
            if(property == null)
                throw new ArgumentNullException("property");

            // An already-bound property is unbound first, so binding it here replaces its old
            // binding.
            if(property.IsValid)
                property.Unbind();

            try
            {
                var comProp = ComPointer.findProperty(property.Name);
                var accessor = ComAccessorWrapperFactory.CreateAccessor(comProp, property.ComAccessorType);
                property.Bind(comProp, accessor, this);
            }
            catch
            {
                // Any failure in lookup, accessor creation or binding leaves the property unbound
                // instead of throwing, so callers should check IsValid.
                property.Unbind();
            }

            return property;
        }

        protected override void Dispose(bool disposing)
        {
            // Clearing ComPointer makes later Dispose calls skip this block, so the event fires at
            // most once.
            if (ComPointer != null)
            {
                if (PropertyManagerDisposed != null)
                    PropertyManagerDisposed(this, new EventArgs());

                ComPointer = null;
            }
        }
    }
}
