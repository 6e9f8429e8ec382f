/*
 * Extension methods give each WPF geometry type a writer and reader over one shared component
 * format. Writers join the values' XmlConvert text with single spaces. Readers split that text,
 * convert each part and insist on the type's exact component count. ShapeDesign goes through the
 * node's integer helpers instead.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Xml;
using Renletec.Common.Xml;
using Rig.Interop.Core;

namespace Rig.Interop.Xml
{
    /// <summary>
    /// Reads and writes the geometry values of presets and the design side of blocks. A point or
    /// vector is stored as its components separated by blanks ("1 2 3"), a design side as its
    /// number; the readers throw on a missing node or unparsable text.
    /// </summary>
    public static class XmlExtensions
    {
        public static XmlNode WritePoint(this XmlNode node, Point value) => node.WriteComponents(value.X, value.Y);

        public static Point ReadPoint(this XmlNode node)
        {
            // Exactly two numbers are accepted; a node holding "1 2 3" throws FormatException.
            var c = node.ReadComponents(2);
            return new Point(c[0], c[1]);
        }

        public static XmlNode WriteVector(this XmlNode node, Vector3D value) => node.WriteComponents(value.X, value.Y, value.Z);

        public static Vector3D ReadVector(this XmlNode node)
        {
            var c = node.ReadComponents(3);
            return new Vector3D(c[0], c[1], c[2]);
        }

        public static XmlNode WritePoint3D(this XmlNode node, Point3D value) => node.WriteComponents(value.X, value.Y, value.Z);

        public static Point3D ReadPoint3D(this XmlNode node)
        {
            var c = node.ReadComponents(3);
            return new Point3D(c[0], c[1], c[2]);
        }

        public static XmlNode WritePoint4D(this XmlNode node, Point4D value) => node.WriteComponents(value.X, value.Y, value.Z, value.W);

        public static Point4D ReadPoint4D(this XmlNode node)
        {
            var c = node.ReadComponents(4);
            return new Point4D(c[0], c[1], c[2], c[3]);
        }

        public static XmlNode WriteQuaternion(this XmlNode node, Quaternion value) => node.WriteComponents(value.X, value.Y, value.Z, value.W);

        public static Quaternion ReadQuaternion(this XmlNode node)
        {
            // Component order is X Y Z W on both sides, so the identity quaternion round-trips as
            // "0 0 0 1".
            var c = node.ReadComponents(4);
            return new Quaternion(c[0], c[1], c[2], c[3]);
        }

        /// <summary>
        /// The enum is stored as its integer value, so stored files depend on the members' numbers,
        /// not their names.
        /// </summary>
        public static XmlNode WriteShapeDesign(this XmlNode node, ShapeDesign value) => node.WriteInt((int)value);

        public static ShapeDesign ReadShapeDesign(this XmlNode node) => (ShapeDesign)node.ReadInt();

        /// <summary>
        /// XmlConvert gives culture-independent text, so (1.5, -2) is written "1.5 -2" in any
        /// locale.
        /// </summary>
        private static XmlNode WriteComponents(this XmlNode node, params double[] components)
            => node.WriteString(string.Join(" ", components.Select(XmlConvert.ToString)));

        private static double[] ReadComponents(this XmlNode node, int count)
        {
            var components = node.ReadString().Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(XmlConvert.ToDouble).ToArray();
            if (components.Length != count)
            {
                throw new FormatException(string.Format("{0} components expected", count));
            }
            return components;
        }
    }
}
