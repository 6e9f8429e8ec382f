/*
 * Helpers around PropertyManager: bulk registration from assembly attributes, plus one-shot reads
 * and writes of a property by name. Each read or write finds a Property<T> wrapper and disposes it
 * right after the single access.
 */
using System;
using System.Reflection;


namespace Rig.Interop.Core
{
    public static class PropertyManagerExtensions
    {
        /// <summary>
        /// Each attribute becomes one Register call, so running this twice on one assembly throws
        /// at the first repeated property type.
        /// </summary>
        public static void RegisterPropertyHandlers(this Assembly assembly)
        {
            var propertyAttribs = assembly.GetCustomAttributes<RigPropertyAttribute>();
            foreach (var propertyAttrib in propertyAttribs)
            {
                PropertyManager.Register(propertyAttrib.PropertyType, propertyAttrib.InstanceType, propertyAttrib.InterfaceType);
            }
        }


        public static void WriteProperty<T>(this PropertyManager manager, string propertyName, T value)
        {
            using (var prop = manager.Find<Property<T>>(propertyName))
            {
                prop.Value = value;
            }
        }


        public static T ReadProperty<T>(this PropertyManager manager, string propertyName)
        {
            using (var prop = manager.Find<Property<T>>(propertyName))
            {
                return prop.Value;
            }
        }


        public static T ReadProperty<T>(this PropertyManager manager, string propertyName, T defaultValue)
        {
            // Two native lookups happen here: one for this check and one inside Find.
            if (manager.Contains(propertyName))
            {
                return ReadProperty<T>(manager, propertyName);
            }
            
            return defaultValue;
        }


        public static T FindProperty<T>(this ComObject obj, string propertyName) where T : Property
        {
            // A temporary manager is built over the object's own interface pointer and disposed
            // after the lookup. The returned property is not disposed here, so the caller owns it.
            using (var mgr = ComObject.FromPointer<PropertyManager>(obj.ComInterfacePointer, typeof(PropertyManager.IPropertyManager)))
            {
                return mgr.Find<T>(propertyName);
            }
        }


        public static T FindPropertyOnRCW<T>(this object rcw, string propertyName) where T : Property
        {
            using (var mgr = ComObject.FromRCW<PropertyManager>(rcw))
            {
                return mgr.Find<T>(propertyName);
            }
        }
    }
}
