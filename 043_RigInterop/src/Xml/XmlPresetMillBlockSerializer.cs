/*
 * Reads and writes a mill block instance as a preset parameter in XML. The static registration
 * either creates a serializer and adds it to the selector, or gives an already registered one a
 * resource resolver if it has none. On read, the library ID, resource ID and version are passed to
 * the resolver, and the model manager creates an instance from the returned resource. Side, size
 * and the upper and lower free-form deformation control points are then applied to that instance.
 * Every nested field is handled by another serializer that the same selector finds by its
 * typed-value type. Writing always marks the control points as rational and stores them as
 * four-component points.
 */
namespace Rig.Interop.Xml
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Media.Media3D;
    using System.Xml;
    using Renletec.Common.Utility;
    using Renletec.Common.Xml;
    using Rig.Interop.Core;
    using Rig.Interop.Resources;

    /// <summary>
    /// mill block serialization support
    /// </summary>
    /// @ingroup PresetReaderGroup
    public class XmlPresetMillBlockSerializer : XmlPresetParamSerializerBase
    {
        /// <summary>
        /// mill block serializer registry
        /// </summary>
        /// <param name="selector">serializer selector</param>
        /// <param name="resourceResolver">mill block resource resolver</param>
        /// <returns>True if successfully registered</returns>
        public static bool RegisterSerializer(XmlParameterSerializerSelector selector, MillBlockResourceResolver resourceResolver)
        {
            XmlPresetMillBlockSerializer serializer;
            // When a mill block serializer is already registered, it is reused; its resolver is
            // set only if it has none, so a resolver given earlier is kept. Both branches return
            // true.
            if (selector.TryFindSerializer(kParamType, out serializer))
            {
                if (serializer.m_resourceResolver == null)
                {
                    serializer.m_resourceResolver = resourceResolver;
                }

                return true;
            }
            else
            {
                // The constructor is private, so instances are created only here.
                serializer = new XmlPresetMillBlockSerializer(selector, resourceResolver);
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
        /// read mill block from file.
        /// </summary>
        /// <param name="rootNode">any child node</param>
        /// <param name="paramName">parameter name</param>
        /// <param name="param">value to be read</param>
        public override void ReadValue(XmlNode rootNode, string paramName, object param)
        {
            // Builds the path Param[@paramName="x"]/Value, with each step passed through
            // GetDecoratedName; for paramName "Block" it selects the Value child of the Param
            // element whose paramName attribute is "Block".
            string path = string.Format("{0}/{1}",
                                        GetDecoratedName(string.Format("Param[@paramName=\"{0}\"]", paramName)),
                                        GetDecoratedName("Value"));

            XmlNode valueNode = SelectNode(rootNode, path);

            if (valueNode == null)
            {
                throw new KeyNotFoundException();
            }

            var resourceID = new TypedValue<Guid>(Guid.Empty);
            var libraryid = new TypedValue<Guid>(Guid.Empty);
            // Stays 1 unless ResourceVersion is read below, and is passed to the resolver either
            // way.
            var version = new TypedValue<int>(1);

            // Both IDs are required. Because of short-circuit evaluation, LibraryID is not read at
            // all when ResourceID fails.
            if (!ReadParam(valueNode, "ResourceID", resourceID) ||
                !ReadParam(valueNode, "LibraryID", libraryid))
            {
                throw new KeyNotFoundException();
            }

            // version is optional.
            ReadParam(valueNode, "ResourceVersion", version);

            MillBlockResource resource = m_resourceResolver(libraryid.Value, resourceID.Value, version.Value);

            if (resource == null)
            {
                throw new KeyNotFoundException();
            }

            var blockValue = param as ITypedValue<MillBlockInstance>;
            blockValue.Value = ModelManager.Current.CreateMillBlockInstance(resource);

            // When the file has no Side, this stays unspecified, so an instance whose own side is
            // specified differs from it and is mirrored.
            var side = new TypedValue<ShapeDesign>(ShapeDesign.kDesignUnspecified);
            ReadParam(valueNode, "Side", side);
            if (blockValue.Value.DesignSide != ShapeDesign.kDesignUnspecified && blockValue.Value.DesignSide != side.Value)
            {
                blockValue.Value.Mirror();
            }

            // read bias
            ReadParam(valueNode, "Size", blockValue.Value.Size);

            // Runs after side and size are applied and before the FFD properties are bound; it
            // runs again once the control points are copied.
            blockValue.Value.Update();

            // Without an FFDRational entry the points are read as 3D points and given weight 1.
            var isFfdRational = new TypedValue<bool>(false);
            if (!ReadParam(valueNode, "FFDRational", isFfdRational))
            {
                isFfdRational.Value = false;
            }

            // Both collection properties are bound to the instance's property paths and are
            // disposed when the using block ends.
            using (var upperPtProp = new CollectionProperty<Point4D>("millblock/ffd/cv"))
            using (var lowerPtProp = new CollectionProperty<Point4D>("millblock/ffd/cv_low"))
            {
                blockValue.Value.Properties.BindProperty(upperPtProp);
                blockValue.Value.Properties.BindProperty(lowerPtProp);

                // Only the upper property's validity is checked, and the lower points are copied
                // only inside this branch.
                if (upperPtProp.IsValid)
                {
                    IList<Point4D> upperPoints = null;
                    IList<Point4D> lowerPoints = null;

                    if (isFfdRational.Value)
                    {
                        var ptList = new TypedValue<IList<Point4D>>(new List<Point4D>());

                        if (ReadParam(valueNode, "FFDPoints", ptList))
                        {
                            upperPoints = ptList.Value;
                            // The upper list has already been handed over, so a fresh list is
                            // swapped in and the lower points are not appended to it.
                            ptList.Value = new List<Point4D>();
                        }

                        if (ReadParam(valueNode, "FFDLowerPoints", ptList))
                        {
                            lowerPoints = ptList.Value;
                        }
                    }
                    else
                    {
                        // Non-rational data: each Point3D gets weight 1.0, so (2, 3, 4) becomes
                        // (2, 3, 4, 1).
                        var ptList = new TypedValue<IList<Point3D>>(new List<Point3D>());

                        if (ReadParam(valueNode, "FFDPoints", ptList))
                        {
                            upperPoints = ptList.Value.Select(v => { return new Point4D(v.X, v.Y, v.Z, 1.0); }).ToList();
                        }

                        if (ReadParam(valueNode, "FFDLowerPoints", ptList))
                        {
                            lowerPoints = ptList.Value.Select(v => { return new Point4D(v.X, v.Y, v.Z, 1.0); }).ToList();
                        }
                    }

                    // A list that could not be read or is empty leaves the instance's existing
                    // control points as they are.
                    if (upperPoints != null && upperPoints.Count != 0)
                    {
                        upperPoints.CopyTo(upperPtProp);
                    }

                    if (lowerPoints != null && lowerPoints.Count != 0)
                    {
                        lowerPoints.CopyTo(lowerPtProp);
                    }

                    blockValue.Value.Update();
                }
            }
        }

        /// <summary>
        /// write mill block to file.
        /// </summary>
        /// <param name="rootNode">any child node.</param>
        /// <param name="paramName">parameter name.</param>
        /// <param name="groupID">group id.</param>
        /// <param name="param">value to be written.</param>
        public override void WriteValue(XmlNode rootNode, string paramName, int groupID, object param)
        {
            // A parameter of another type throws, while an ITypedValue holding a null instance
            // writes nothing at all.
            var blockValue = param as ITypedValue<MillBlockInstance>;

            if (blockValue == null)
            {
                throw new ArgumentNullException("invalid parameter type");
            }

            if (blockValue.Value == null)
            {
                return;
            }

            XmlNode paramNode = rootNode.AddElement("Param");
            paramNode.AddAttribute("paramName", paramName);
            // The groupID attribute is left out when the group is None.
            if (groupID != WellKnownPresetParamGroup.None)
            {
                paramNode.AddAttribute("groupID", XmlConvert.ToString(groupID));
            }

            XmlNode valueNode = paramNode.AddElement("Value");

            // block property.
            WriteParam(valueNode, "ResourceID", new TypedValue<Guid>(blockValue.Value.ResourceID));
            WriteParam(valueNode, "LibraryID", new TypedValue<Guid>(blockValue.Value.LibraryID));
            WriteParam(valueNode, "ResourceVersion", new TypedValue<int>(blockValue.Value.ResourceVersion));
            // OriginalName is written, but ReadValue here never reads it back.
            WriteParam(valueNode, "OriginalName", new TypedValue<string>(blockValue.Value.ResourceName));
            WriteParam(valueNode, "Side", new TypedValue<ShapeDesign>(blockValue.Value.DesignSide));
            WriteParam(valueNode, "Size", blockValue.Value.Size);

            // ffd
            {
                using (var upperPointProp = new CollectionProperty<Point4D>("millblock/ffd/cv"))
                using (var lowerPointProp = new CollectionProperty<Point4D>("millblock/ffd/cv_low"))
                {
                    blockValue.Value.Properties.BindProperty(upperPointProp);
                    blockValue.Value.Properties.BindProperty(lowerPointProp);

                    // Always true, so a later read takes the Point4D branch.
                    WriteParam(valueNode, "FFDRational", kTrueValue);

                    // Each list is written only when its property is valid, and the lower list
                    // does not depend on the upper one.
                    if (upperPointProp.IsValid)
                    {
                        WriteParam(valueNode, "FFDPoints", new TypedValue<IList<Point4D>>(upperPointProp));
                    }

                    if (lowerPointProp.IsValid)
                    {
                        WriteParam(valueNode, "FFDLowerPoints", new TypedValue<IList<Point4D>>(lowerPointProp));
                    }
                }
            }
        }

        /// <summary>
        /// Finds the serializer registered for ITypedValue&lt;T&gt; and writes with group None. If
        /// none is registered, it throws, and the Param element already added stays only partly
        /// filled.
        /// </summary>
        private void WriteParam<T>(XmlNode rootNode, string paramName, ITypedValue<T> value)
        {
            XmlPresetParamSerializerBase serializer = null;

            if (m_selector.TryFindSerializer(typeof(ITypedValue<T>), out serializer))      
            {
                serializer.WriteValue(rootNode, paramName, WellKnownPresetParamGroup.None, value);
            }
            else
            {
                throw new InvalidCastException("unsupported parameter type");
            }
        }

        /// <summary>
        /// Returns true only when a serializer is found and its ReadValue does not throw. Any
        /// exception is swallowed and reported as false, so optional fields can simply be missing.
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

        private XmlPresetMillBlockSerializer(XmlParameterSerializerSelector  selector, MillBlockResourceResolver resourceResolver)
        {
            m_selector = selector;
            m_resourceResolver = resourceResolver;
        }

        /// <summary>
        /// Key under which this serializer is registered and looked up; ValueType returns it.
        /// </summary>
        private static readonly Type kParamType = typeof(ITypedValue<MillBlockInstance>);
        /// <summary>
        /// A single instance shared by every write of the FFDRational flag.
        /// </summary>
        private static readonly TypedValue<bool> kTrueValue = new TypedValue<bool>(true);
        private XmlParameterSerializerSelector m_selector;
        private MillBlockResourceResolver m_resourceResolver;
    }
}
