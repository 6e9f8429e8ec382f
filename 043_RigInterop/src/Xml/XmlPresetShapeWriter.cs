using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Xml;
using Rig.Interop.Resources;
using Rig.Interop.Xml;
using Renletec.Common.Xml;
using Renletec.Common.Utility;

namespace Rig.Interop.Xml
{
    /// <summary>
    /// Writes shape instances to Xml presets
    /// </summary>
    public class XmlPresetShapeWriter : XmlPresetParamSerializerBase
    {
        #region construction
        /// <summary>
        /// Private so instances are only created through RegisterSerializer, which keeps one writer
        /// per selector for the shape collection type.
        /// </summary>
        private XmlPresetShapeWriter(XmlParameterSerializerSelector selector)
        {
            // The selector is kept so each shape field can be written by whatever serializer is
            // registered for its own value type.
            m_selector = selector;
        }

        /// <summary>
        /// Registers the <see cref="XmlPresetShapeWriter"/> at the specified serializer selector.
        /// </summary>
        /// <returns>true if <see cref="XmlPresetShapeWriter"/> has been registered; false if another serializer for <see cref="XmlPresetShapeWriter.ValueType"/> is already registered</returns>
        public static bool RegisterSerializer(XmlParameterSerializerSelector selector)
        {
            // Registration is first-come: an existing serializer for the same type is left in
            // place and this call returns false.
            if (!selector.ContainsSerializer(kParamType))
            {
                var shShapeSerializer = new XmlPresetShapeWriter(selector);
                selector.RegisterSerializer(shShapeSerializer);
                return true;
            }
            return false;
        }
        #endregion

        #region serializer base overrides
        /// <summary>
        /// Adds a node with the specified name to the specified root node and serializes the specified value.
        /// </summary>
        /// <param name="rootNode">the root node where to add the node with the serialized parameter value</param>
        /// <param name="paramName">the name of the parameter</param>
        /// <param name="groupID">the group ID if a group node should be added</param>
        /// <param name="param">the parameter value to serialize</param>
        public override void WriteValue(XmlNode rootNode, string paramName, int groupID, object param)
        {
            // Only the exact ITypedValue of an IEnumerable of ShapeInstance is accepted; any other
            // wrapper throws rather than writing a partial preset.
            var shapesParam = param as ITypedValue<System.Collections.Generic.IEnumerable<ShapeInstance>>;
            if (null == shapesParam)
            {
                throw new InvalidCastException("invalid parameter type");
            }

            // A null or empty shape list writes nothing at all, so no empty Collection element
            // ever appears in the preset.
            if (null == shapesParam.Value)
            {
                return;
            }

            // Count() enumerates the sequence once here and again in the loop below, so the source
            // must yield the same shapes both times or elementCount will not match the written
            // Value nodes.
            int numShapes = shapesParam.Value.Count();
            if (0 == numShapes)
            {
                return; // no shapes - nothing to do
            }

            var collectionNode = rootNode.AddElement("Collection");
            collectionNode.AddAttribute("paramName", paramName);
            collectionNode.AddAttribute("elementCount", XmlConvert.ToString(numShapes));
            // groupID is only written when it is not None, so readers must treat a missing
            // attribute as no group.
            if (WellKnownPresetParamGroup.None != groupID)
            {
                collectionNode.AddAttribute("groupID", XmlConvert.ToString(groupID));
            }

            foreach (var shape in shapesParam.Value)
            {
                WriteShapeInstance(collectionNode, shape);
            }
        }

        /// <summary>
        /// Gets the data type for which the <see cref="XmlPresetParamSerializerBase"/> has been designed to serialize the value.
        /// </summary>
        public override Type ValueType => kParamType;
        #endregion

        #region private members
        private static readonly Type kParamType = typeof(ITypedValue<System.Collections.Generic.IEnumerable<ShapeInstance>>);
        private readonly XmlParameterSerializerSelector m_selector;

        private void WriteShapeInstance(XmlNode rootNode, ShapeInstance shape)
        {
            var shapeNode = rootNode.AddElement("Value");

            // HasFFD is always set because FFD parameters are always written below, whether or not
            // FFD points are present.
            var structVersion = shape.IsSubdivShape ? ShapePresetStructVersion.SubdivShape : ShapePresetStructVersion.Shape;
            structVersion |= ShapePresetStructVersion.HasFFD;

            WriteParam(shapeNode, "StructVersion", new TypedValue<uint>((uint)structVersion));
            WriteParam(shapeNode, "ResourceID", new TypedValue<Guid>(shape.ResourceID));
            WriteParam(shapeNode, "LibraryID", new TypedValue<Guid>(shape.LibraryID));
            WriteParam(shapeNode, "ResourceVersion", new TypedValue<int>(shape.ResourceVersion));
            WriteParam(shapeNode, "OriginalName", new TypedValue<string>(shape.ResourceName));
                                  
            // Fields are written in a fixed order under one Value node; keep the order when adding
            // fields so older readers that walk sequentially still line up.
            WriteParam(shapeNode, "Reflect", shape.Reflect);
            // If the shape has been converted to version compat mode 1 during de-serialization
            // we need to write that value back in the old-style vector positional argument
            if (ShapeCompatLevel.kShapeCompatLevel1 == shape.GetCompatibilityLevel())
            {
                WriteParam(shapeNode, "Position", shape.Position);
            }
            else // otherwise the shape instance is modern
            {
                // but we want to provide attributes to make a compatible preset (not bumping struct version)
                WriteParam(shapeNode, "Position", new TypedValue<Vector3D>(shape.GetCompatiblePosition()));
            }
            WriteParam(shapeNode, "Rotation", shape.Rotation);
            // Barycentrics are written alongside Position so the placement on the surface can be
            // restored from either form.
            WriteParam(shapeNode, "Barycentrics", new TypedValue<Point>(shape.GetBarycentrics()));
            WriteParam(shapeNode, "Scale", shape.Scale);
            WriteParam(shapeNode, "Placement", shape.Placement);

            WriteParam(shapeNode, "SmoothStrength", shape.SmoothStrength);
            WriteParam(shapeNode, "SmoothRadius", shape.SmoothRadius);
            WriteParam(shapeNode, "SmoothSigma", shape.SmoothSigma);
            // Subdivision data is written only for subdiv shapes; masking with VersionMask keeps
            // the HasFFD flag from breaking the comparison.
            if (ShapePresetStructVersion.SubdivShape == (structVersion & ShapePresetStructVersion.VersionMask))
            {
                WriteParam(shapeNode, "SubdivLevel", shape.SubdivLevel);

                // The property is disposed after use, so the bound collection must be fully
                // written inside this block.
                using (var subdivPoints = new CollectionProperty<Vector3D>("shape/subdiv/vertex"))
                {
                    shape.Properties.BindProperty(subdivPoints);
                    if (subdivPoints.IsValid)
                    {
                        WriteParam(shapeNode, "SubdivPoints", new TypedValue<IList<Vector3D>>(subdivPoints));
                    }
                }
            }

            WriteParam(shapeNode, "GeoMode", new TypedValue<int>((int)shape.GeometryMode.Value));
            WriteParam(shapeNode, "FFDWidth", shape.FFDWidth);
            WriteParam(shapeNode, "FFDHeight", shape.FFDHeight);
            // FFDRational is always true because control points are written as Point4D including a
            // weight.
            WriteParam(shapeNode, "FFDRational", new TypedValue<bool>(true));
            using (var ffdPoints = new CollectionProperty<Point4D>("shape/ffd/cv"))
            {
                shape.Properties.BindProperty(ffdPoints);
                if (ffdPoints.IsValid)
                {
                    WriteParam(shapeNode, "FFDPoints", new TypedValue<IList<Point4D>>(ffdPoints));
                }
            }

            WriteParam(shapeNode, "ShapeUsage", shape.Usage);
            WriteParam(shapeNode, "PrintHardness", shape.Hardness);
        }
      
        /// <summary>
        /// Any field whose type has no registered serializer aborts the whole shape with an
        /// exception instead of silently dropping it.
        /// </summary>
        private void WriteParam<T>(XmlNode rootNode, string paramName, ITypedValue<T> value)
        {
            if(m_selector.TryFindSerializer<XmlPresetParamSerializerBase>(typeof(ITypedValue<T>), out var serializer))
            {
                serializer.WriteValue(rootNode, paramName, WellKnownPresetParamGroup.None, value);
            }
            else
            {
                throw new InvalidCastException("unsupported parameter type");
            }
        }
        #endregion
    }
}
