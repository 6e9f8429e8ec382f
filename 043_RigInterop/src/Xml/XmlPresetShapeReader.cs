/*
 * Reads a list of shape instances from preset XML; writing throws NotSupportedException.
 * Registration does not replace a serializer already registered for the shape-list type and
 * returns false in that case. ReadValue clears the target list and the optional unresolved-shape
 * collection, then builds one shape from each matching Value node. A shape whose resource cannot
 * be resolved is skipped and, if a collection was supplied, recorded there as a descriptor. For
 * each shape, transform, placement and smoothing fields are read first, then subdivision or FFD
 * geometry chosen by bits of StructVersion, all through serializers found in the same selector.
 * Optional fields that fail to read are ignored.
 */
namespace Rig.Interop.Xml
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media.Media3D;
    using System.Xml;
    using Renletec.Common.Utility;
    using Renletec.Common.Xml;
    using Rig.Interop.Core;
    using Rig.Interop.Core.Model;
    using Rig.Interop.Resources;

    /// <summary>
    /// shape reader preset serializer
    /// </summary>
    /// @ingroup PresetReaderGroup
    public class XmlPresetShapeReader : XmlPresetParamSerializerBase
    {
        /// <summary>
        /// register serializer to given parameter serializer selector
        /// </summary>
        /// <param name="selector">parameter serializer selector</param>
        /// <param name="resourceResolver">resource resolver</param>
        /// <returns>true if serializer has been successfully registered</returns>
        public static bool RegisterSerializer(XmlParameterSerializerSelector selector, ShapeResourceResolver resourceResolver)
        {
            // Passing null means descriptors of unresolved shapes are not collected.
            return RegisterSerializer(selector, resourceResolver, null);
        }

        /// <summary>
        /// register serializer to given parameter serializer selector.
        /// customize how unresolved shapes should be handle.
        /// </summary>
        /// <param name="selector">parameter serializer selector</param> 
        /// <param name="resourceResolver">resource resolver</param>
        /// <param name="unresolvedShapesList">unresolved shape list; set to null to disable collecting resource descriptors of unresolved shapes.</param>
        /// <returns>true if serializer has been successfully registered</returns>
        /// @ingroup PresetResourceResolverGroup
        public static bool RegisterSerializer(XmlParameterSerializerSelector selector, 
                                              ShapeResourceResolver resourceResolver,
                                              ICollection<ResourceDescriptor> unresolvedShapesList)
        {
            if (selector == null)
            {
                throw new ArgumentNullException("selector");
            }

            // Returns false and leaves the existing serializer untouched; unlike the mill block
            // registration, nothing is updated on it.
            if (selector.ContainsSerializer(kParamType))
            {
                return false;
            }
            else
            {
                XmlPresetShapeReader serializer = new XmlPresetShapeReader(
                                                    selector,
                                                    resourceResolver,
                                                    unresolvedShapesList);
                selector.RegisterSerializer(serializer);
                return true;
            }
        }

        /// <summary>
        /// get supported type
        /// </summary>
        public override Type ValueType
        {
            get
            {
                return kParamType;
            }
        }

        /// <summary>
        /// writing shapes is not supported by this reader.
        /// </summary>
        /// <param name="rootNode">any child node.</param>
        /// <param name="paramName">parameter name.</param>
        /// <param name="groupID">parameter groups</param>
        /// <param name="param">value to be written</param>
        public override void WriteValue(XmlNode rootNode, string paramName, int groupID, object param)
        {
            throw new NotSupportedException("writing shapes is not supported");
        }

        /// <summary>
        /// read shape from file
        /// </summary>
        /// <param name="rootNode">any child node</param>
        /// <param name="paramName">parameter name</param>
        /// <param name="param">value to be read</param>
        public override void ReadValue(XmlNode rootNode, string paramName, object param)
        {
            // Builds Collection[@paramName="x"]/Value; each matching node describes one shape.
            string path = string.Format("{0}/{1}",
                                        GetDecoratedName(string.Format("Collection[@paramName=\"{0}\"]", paramName)),
                                        GetDecoratedName("Value"));

            // A parameter of any other type is ignored without an error.
            var shapeValue = param as ITypedValue<IList<ShapeInstance>>;

            if (shapeValue != null)
            {
                // Previous contents are replaced, and the unresolved collection keeps only the
                // shapes from the latest ReadValue call.
                shapeValue.Value.Clear();

                if (m_unresolvedShapes != null)
                {
                    m_unresolvedShapes.Clear();
                }

                foreach (XmlNode node in SelectNodes(rootNode, path))
                {
                    // Null results, from missing IDs or unresolved resources, are skipped, so the
                    // list can hold fewer shapes than there are nodes.
                    ShapeInstance shape = ReadShapeInstance(node);

                    if (shape != null)
                    {
                        shapeValue.Value.Add(shape);
                    }
                }
            }
        }

        private ShapeInstance ReadShapeInstance(XmlNode rootNode)
        {
            var resourceID = new TypedValue<Guid>(Guid.Empty);
            var libraryid = new TypedValue<Guid>(Guid.Empty);
            var version = new TypedValue<int>(1);
            // Default 1: its low 16 bits are not 2 and bit 16 is clear, so no subdivision data is
            // read and the shape falls back to frozen mode.
            var storageVer = new TypedValue<uint>(1u);

            // A shape missing either ID is dropped without being recorded as unresolved.
            if (!ReadParam(rootNode, "ResourceID", resourceID) ||
                !ReadParam(rootNode, "LibraryID", libraryid))
            {
                return null;
            }

            // shape structure version, if version was not set then the default is kept.
            ReadParam(rootNode, "StructVersion", storageVer);

            // version is optional.
            ReadParam(rootNode, "ResourceVersion", version);

            ShapeResource resource = m_resourceResolver(libraryid.Value, resourceID.Value, version.Value);

            if (resource == null)
            {
                if (m_unresolvedShapes != null)
                {
                    // Records the IDs, the version (1 unless one was read) and the target type;
                    // the name is added only if OriginalName can be read.
                    var resDesc = new ResourceDescriptor()
                    {
                        ResourceID = resourceID.Value,
                        LibraryID = libraryid.Value,
                        ResourceVersion = version.Value,
                        TragetResourceType = typeof(ShapeResource)
                    };

                    // custom attributes
                    var str = new TypedValue<string>(string.Empty);

                    if (ReadParam(rootNode, "OriginalName", str))
                    {
                        resDesc.ResourceName = str.Value;
                    }

                    m_unresolvedShapes.Add(resDesc);
                }

                return null;
            }

            // Each field below is optional; one that fails to read keeps the value the new
            // instance already has.
            ShapeInstance shapeInst = ModelManager.Current.CreateFootShapeInstance(resource);

            // reflect
            ReadParam(rootNode, "Reflect", shapeInst.Reflect);

            // position
            ReadParam(rootNode, "Position", shapeInst.Position);

            // scale
            ReadParam(rootNode, "Scale", shapeInst.Scale);

            // rotation
            ReadParam(rootNode, "Rotation", shapeInst.Rotation);

            // placement mode
            ReadParam(rootNode, "Placement", shapeInst.Placement);

            // smoothing
            ReadParam(rootNode, "SmoothStrength", shapeInst.SmoothStrength);
            ReadParam(rootNode, "SmoothRadius", shapeInst.SmoothRadius);
            ReadParam(rootNode, "SmoothSigma", shapeInst.SmoothSigma);

            // When barycentrics are present, they are applied and the shape's compatibility level
            // is set to level 3.
            var baryCenterts = new TypedValue<Point>();

            if (ReadParam(rootNode, "Barycentrics", baryCenterts))
            {
                shapeInst.SetBarycentrics(baryCenterts.Value);
                shapeInst.SetCompatibilityLevel(ShapeCompatLevel.kShapeCompatLevel3);
            }

            // subdivision
            if ((storageVer.Value & 0xFFFFu) == 2u)
            {
                // Reached when the low 16 bits of StructVersion equal 2. For example, 0x10002
                // reads both the subdivision block and the FFD block, while 0x2 reads subdivision
                // and then freezes the shape. The scope object is disposed when this block ends.
                using (var scope = new ShapeGeometryScope(shapeInst, ShapeGeometryMode.kShapeGeoSubdiv, false))
                {
                    ReadParam(rootNode, "SubdivLevel", shapeInst.SubdivLevel);

                    // subdiv point
                    using (var pointProp = new CollectionProperty<Vector3D>("shape/subdiv/vertex"))
                    {
                        shapeInst.Properties.BindProperty(pointProp);

                        if (pointProp.IsValid)
                        {
                            var points = new TypedValue<IList<Vector3D>>(new List<Vector3D>());
                            ReadParam(rootNode, "SubdivPoints", points);

                            points.Value.CopyTo(pointProp);
                        }
                    }
                }
            }

            // Usage and hardness are read whatever the structure version.
            ReadParam<ShapeUsage>(rootNode, "ShapeUsage", shapeInst.Usage);
            ReadParam<PrintHardness>(rootNode, "PrintHardness", shapeInst.Hardness);

            // Optimized shape structure may have been imported
            if ((storageVer.Value & 0x10000u) > 0)
            {
                // Read before the FFD scope but applied only after the scope is disposed; if
                // GeoMode is missing, 0 is cast to the enum.
                var shapeaGeoMode = new TypedValue<int>();
                ReadParam(rootNode, "GeoMode", shapeaGeoMode);

                using (var scope = new ShapeGeometryScope(shapeInst, ShapeGeometryMode.kShapeGeoFFD, false))
                {
                    ReadParam(rootNode, "FFDWidth", shapeInst.FFDWidth);
                    ReadParam(rootNode, "FFDHeight", shapeInst.FFDHeight);

                    var isFfdRatioanal = new TypedValue<bool>();
                    if (!ReadParam(rootNode, "FFDRational", isFfdRatioanal))
                    {
                        isFfdRatioanal.Value = false;
                    }

                    // Updates after width and height are set, so the control-point property is
                    // bound to the resized lattice.
                    shapeInst.Update();

                    // ffd points
                    using (var pointProp = new CollectionProperty<Point4D>("shape/ffd/cv"))
                    {
                        shapeInst.Properties.BindProperty(pointProp);

                        if (pointProp.IsValid)
                        {
                            IList<Point4D> points;

                            if (isFfdRatioanal.Value)
                            {
                                var pointList = new TypedValue<IList<Point4D>>(new List<Point4D>());
                                ReadParam(rootNode, "FFDPoints", pointList);

                                points = pointList.Value;
                            }
                            else
                            {
                                var pointList = new TypedValue<IList<Point3D>>(new List<Point3D>());
                                ReadParam(rootNode, "FFDPoints", pointList);

                                // Non-rational points get weight 1.0, so (1, 2, 3) becomes (1, 2,
                                // 3, 1).
                                points = pointList.Value.Select(v => { return new Point4D(v.X, v.Y, v.Z, 1.0); }).ToList();
                            }

                            // copy point to collection property
                            points.CopyTo(pointProp);

                            shapeInst.Update();
                        }
                    }
                }

                // The stored mode is set last, after the FFD scope has closed.
                shapeInst.GeometryMode.Value = (ShapeGeometryMode)shapeaGeoMode.Value;
            }
            else
            {
                // fallback to freeze mode in case the optimized shape structure has not been found
                shapeInst.GeometryMode.Value = ShapeGeometryMode.kShapeGeoFrozen;
                // Frozen mode is used when bit 16 of StructVersion is clear.
                shapeInst.Update();
            }

            return shapeInst;
        }

        /// <summary>
        /// Returns true only when a serializer for ITypedValue&lt;T&gt; is found and its ReadValue
        /// does not throw. Any exception is swallowed and reported as false.
        /// </summary>
        private bool ReadParam<T>(XmlNode rootNode, string paramName, ITypedValue<T> value)
        {
            try
            {
                XmlPresetParamSerializerBase serializer = null;

                if (m_selector.TryFindSerializer(typeof(ITypedValue<T>), out serializer))
                {
                    serializer.ReadValue(rootNode, paramName, value);
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        private XmlPresetShapeReader(XmlParameterSerializerSelector selector, ShapeResourceResolver resourceResolver, 
                                      ICollection<ResourceDescriptor> unresolvedShapesList)
        {
            m_selector = selector;
            m_resourceResolver = resourceResolver;
            m_unresolvedShapes = unresolvedShapesList;
        }

        private static readonly Type kParamType = typeof(ITypedValue<IList<ShapeInstance>>);
        /// <summary>
        /// Set once at construction; a null collection turns off collecting unresolved shapes.
        /// </summary>
        private readonly ICollection<ResourceDescriptor> m_unresolvedShapes;
        private readonly ShapeResourceResolver m_resourceResolver;
        private readonly XmlParameterSerializerSelector m_selector;
    }
}
