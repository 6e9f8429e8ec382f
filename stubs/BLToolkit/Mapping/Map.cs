// Stand-in for BLToolkit's mapping (Map.ObjectToObject and the mapping attributes), written from the
// tree's callers.
using System;
using BLToolkit.Reflection;

namespace BLToolkit.Mapping
{
    /// <summary>The member is left out of mapping.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class MapIgnoreAttribute : Attribute
    {
    }

    /// <summary>The value a member (an enum value) stands for in stored data.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MapValueAttribute : Attribute
    {
        public MapValueAttribute(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    public static class Map
    {
        /// <summary>
        /// Copies every scalar member (primitive, enum, string, decimal, Guid, date and time, or a nullable
        /// of one) of the source to the destination's member of the same name that has a setter of any
        /// access. Members without a setter, object members and [MapIgnore] members are left alone:
        /// callers copy nested objects themselves.
        /// </summary>
        public static void ObjectToObject(object source, object dest)
        {
            var sourceMembers = TypeAccessor.GetAccessor(source.GetType());
            foreach (var member in TypeAccessor.GetAccessor(dest.GetType()))
            {
                if (!member.HasSetter || !IsScalar(member.Type) || member.GetAttributes<MapIgnoreAttribute>() != null)
                    continue;

                var from = sourceMembers[member.Name];
                if (from == null || !from.HasGetter || !member.Type.IsAssignableFrom(from.Type) || from.GetAttributes<MapIgnoreAttribute>() != null)
                    continue;

                member.SetValue(dest, from.GetValue(source));
            }
        }

        private static bool IsScalar(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(Guid)
                || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan);
        }
    }
}
