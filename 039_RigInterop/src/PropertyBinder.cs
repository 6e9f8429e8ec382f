/*
 * Collects properties so they can be bound to one PropertyManager together and unbound together.
 * The list is kept after binding, so Bind can be called again with another manager.
 */
using System;
using System.Collections.Generic;

namespace Rig.Interop
{
    public class PropertyBinder
    {
        public PropertyBinder()
        {

        }

        public T AddBinding<T>(T prop)  where T: PropertyBase
        {
            if(prop == null)
                throw new ArgumentException();

            // Returning the same object lets a field be declared and registered in one expression.
            // The same property can be added more than once.
            m_bindingList.Add(prop);
            return prop;
        }

        public void Bind(PropertyManager propertyManager)
        {
            if(propertyManager == null)
                throw new ArgumentNullException();

            foreach (var prop in m_bindingList)
                propertyManager.BindProperty(prop);
        }

        public void Unbind()
        {
            foreach (var prop in m_bindingList)
                prop.Unbind();
        }

        private readonly List<PropertyBase> m_bindingList = new List<PropertyBase>();
    }
}
