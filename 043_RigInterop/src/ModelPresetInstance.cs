namespace Rig.Interop
{
	using System;
	using System.Collections;
    using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using System.Windows;
    using System.Windows.Media.Media3D;
    using System.Xml;

    using Renletec.Common;
    using Renletec.Common.Xml;
	using Renletec.Common.Utility;

	using Rig.Interop.Core;
    using Rig.Interop.Core.Model;
    using Rig.Interop.Core.Resources;
    using Rig.Interop.Resources;
    using Rig.Interop.Xml;

	#region *[type] ModelPresetInstance
	/// <summary>
	/// Represents an instance of a model preset - an ordered collection of parameter values that can be saved to
	/// a resource library.
	/// </summary>
	public class ModelPresetInstance : IResourceDescriptor, IEquatable<IResourceDescriptor>, IEquatable<ModelPresetInstance>
	{
		#region Construction

		/// <summary>
		/// Creates a new model preset instance, with the specified name and no description or preview image.
		/// </summary>
        public ModelPresetInstance(string presetName)
			: this(presetName, null, null, null, null)
		{
		}

        /// <summary>
        /// Creates a new model preset instance, with the specified name, description and preview image.
        /// </summary>
        public ModelPresetInstance(string presetName, string description, int[] groupsToSerialize, string previewFormat, byte[] previewData)
        {
            // Both constructors register the same serializers, so new and loaded presets can read
            // and write the same value types.
            RegisterSerializers(m_serializerList);

            // Create new GUID
            m_presetID = System.Guid.NewGuid();
            // A newly created preset belongs to no library. Only LoadPreset assigns a library ID.
            m_libraryID = System.Guid.Empty;

			// Set basic properties
			m_presetName = presetName;
			m_presetVersion = 1;
			// Local time is used, not UTC.
			m_creationDate = System.DateTime.Now;
			m_description = description;
			m_previewFormat = previewFormat;
			m_previewData = previewData;

            // Set the default resource-naming mode.
            NamingMode = ResourceNamingMode.Caseless;

			// Determine which groups will be serialized - 
			// if null is passed, all params will be serialized
            if (groupsToSerialize != null)
			{
                // The caller's array is copied so that later changes to it cannot break the sorted
                // order that SerializationAllowed relies on.
                m_groupsToSerialize = new int[groupsToSerialize.Length];
                groupsToSerialize.CopyTo(m_groupsToSerialize, 0);

                // Sort the Groups array so that a binary search can be used when querying
                // whether a parameter should be serialized
                System.Array.Sort(m_groupsToSerialize);
			}

			// Initialize the preset XML doc
			InitNewPreset();
		}

        /// <summary>
        /// Creates a model preset from a resource 
        /// </summary>
        /// <param name="resource"></param>
        public ModelPresetInstance(IResource resource)
        {
            if (resource == null)
                throw new System.ArgumentNullException("resource");

            RegisterSerializers(m_serializerList);
            NamingMode = ResourceNamingMode.Caseless;

            // Load the input resource
            LoadPreset(resource);
        }
        #endregion

        #region Properties

		/// <summary>
		/// A GUID identifying this preset.
		/// </summary>
        public Guid ResourceID
        {
            get { return m_presetID; }
        }

        /// <summary>
        /// Identifies the library to which this preset instance belongs.
        /// </summary>
        public Guid LibraryID
        {
            get { return m_libraryID; }
        }

		/// <summary>
		/// The name for this preset.
		/// </summary>
        public string ResourceName
        {
            get { return m_presetName; }
        }

        public int ResourceVersion
        {
            get { return m_presetVersion; }
            set
            {
                // The XML node is updated along with the field, so a later Save writes the new
                // version. If the node is missing, only the field changes.
                m_presetVersion = value;

                XmlNode node = m_xmlDoc.DocumentElement.SelectSingleNode("preset:PresetVersion", m_nsManager);
                if (node != null)
                    node.WriteInt(m_presetVersion);
            }
        }

		/// <summary>
		/// The time at which this preset was created. 
		/// </summary>
		public DateTime CreationDate
		{
			get { return m_creationDate; }
		}

		/// <summary>
		/// Descriptive text, meaning is wholly arbitrary.
		/// </summary>
		public string Description
		{
			get { return m_description; }
		}

		/// <summary>
		/// A list of XmlParameterSerializer objects registered for this model preset instance.
		/// </summary>
		public XmlParameterSerializerSelector SerializerList
		{
			get { return m_serializerList; }
		}

        public ResourceNamingMode NamingMode { get; set; }

        /// <summary>
        /// Specifies the URI for saving preview data.
        /// </summary>
        public string PreviewUri { get; private set; }

        /// <summary>
        /// Retrieves the preview data stored in the model preset instance. 
        /// </summary>
        public byte[] PreviewData
        {
            get { return m_previewData; }
        }
        
        #endregion
        #region Public API

        /// <summary>
		/// Writes a value into this preset.
		/// </summary>
		/// <param name="paramName">Identifies the parameter or object whose value is to be written.</param>
		/// <param name="groupID">Specifies the settings group to which this parameter belongs.</param>
		/// <param name="value">The value to be written.</param>
		public void WriteParam<T>(string paramName, int groupID, ITypedValue<T> value)
		{
            if (string.IsNullOrEmpty(paramName))
                throw new ArgumentNullException("paramName");

			if (value == null)
				throw new ArgumentNullException("value");

            // Don't serialize if we're not supposed to
			if (!SerializationAllowed(groupID))
                return;

			// Check for a serializer for this parameter type
            XmlPresetParamSerializerBase serializer;

            // Same lookup rule as ReadParam: the key is ITypedValue<T>, so collections must be
            // passed as ITypedValue<IList<X>>. A type with no registered serializer throws instead
            // of being silently skipped.
            if (m_serializerList.TryFindSerializer(typeof(ITypedValue<T>), out serializer))
            {
                // Each call appends a new element and never replaces an earlier one. Writing the
                // same name twice leaves two entries in the document.
                serializer.WriteValue(m_xmlDoc.DocumentElement, paramName, groupID, value);
            }
            else
            {
                throw new InvalidCastException("unsupported parameter type");
            }
		}

        static readonly char[] kQuerySplitChars = { '\\', '/' };

        /// <summary>
        /// Reads a value from this preset.
        /// </summary>
        /// <param name="paramName">Identifies the parameter whose value is to be read.</param>
        /// <param name="param">An object that can receive the parameter value.</param>
        /// <returns>True, if a value was read, false otherwise. If false is returned, the argument
        /// <paramref name="param"/> will not receive a value and should be assumed to have 
        /// undefined contents.</returns>
        public bool ReadParam<T>(string paramName, ITypedValue<T> param)
        {
            if (string.IsNullOrEmpty(paramName))
                return false;

            if (param == null)
                throw new System.ArgumentNullException("param");

            // Check for a serializer for this parameter type, and allow it to attempt
            // to read this value (if one exists).
            XmlPresetParamSerializerBase serializer;

            // The lookup key is ITypedValue<T>. A collection is only found when T is exactly
            // IList<X>, matching the key the CollectionSerializer registers under.
            if (m_serializerList.TryFindSerializer(typeof(ITypedValue<T>), out serializer))
            {
                // Any failure raised while locating or reading the value is swallowed, and the
                // method returns false. A missing node therefore looks the same to the caller as
                // an unreadable one.
                try
                {
                    // Check if the param name is in fact a conposite query
                    XmlNode rootNode = m_xmlDoc.DocumentElement;
                    string checkParamName = paramName;

                    // A name split on '\' or '/' into two or more parts is a path into nested
                    // values. For "Outer/Inner" the query becomes
                    // preset:*[@paramName='Outer']/preset:Value, and "Inner" is then read beneath
                    // that Value node instead of the document root. Empty parts are dropped, so
                    // "Outer//Inner" and "/Outer/Inner" resolve the same way.
                    string[] tokens = paramName.Split(
                        kQuerySplitChars,
                        StringSplitOptions.RemoveEmptyEntries);

                    if (1 < tokens.Length)
                    {
                        StringBuilder subquery = new StringBuilder();

                        for (int tokenIndex = 0; tokenIndex < tokens.Length - 1; tokenIndex++)
                        {
                            if (tokenIndex > 0)
                                subquery.Append('/');
                            subquery.AppendFormat(
                                "preset:*[@paramName='{0}']/preset:Value",
                                tokens[tokenIndex]);
                        }

                        // Find the collection
                        rootNode = m_xmlDoc.DocumentElement.SelectSingleNode(
                            subquery.ToString(),
                            m_nsManager);

                        if (rootNode == null)
                            return false;

                        checkParamName = tokens[tokens.Length - 1];
                    }

                    // Reaching this line means the serializer returned without throwing, and only
                    // then is true reported.
                    serializer.ReadValue(rootNode, checkParamName, param);
                    return true;
                }
                catch
                {
                }
            }

            return false;
        }

        /// <summary>
        /// Saves this preset instance to an output stream.
        /// </summary>
        /// <param name="outStream">The stream to save the preset to.</param>
        public void Save(Stream outStream)
        {
            // The document is written as it stands in memory. The preview bytes are not written to
            // this stream.
            m_xmlDoc.Save(XmlFactory.CreateWriter(outStream));
        }

        /// <summary>
        /// Returns true if the group specified contains parameters which should be serialized.
        /// </summary>
        public bool SerializationAllowed(int groupID)
        {
			// Write out all params if a list of groups is not specified
            if (m_groupsToSerialize == null 
				|| groupID == WellKnownPresetParamGroup.Common 
				|| groupID == WellKnownPresetParamGroup.None)
			{
				return true;
			}

			// Perform a binary search to determine if the specified group should be serialized
            return 0 <= System.Array.BinarySearch(m_groupsToSerialize, groupID );
        }

		/// <summary>
		/// Checks if the preset instance contains at least one parameter which belongs to the 
		/// specified group.
		/// </summary>
		public bool ContainsParamsOfGroup(int groupID)
		{
            // Create a query string that returns all nodes with the 
			// specified groupID. The query returns the first node it
			// finds that fits the expression.
			string query = string.Format(
                "preset:*[@groupID='{0}']",
				groupID);

			return m_xmlDoc.DocumentElement.SelectSingleNode(query, m_nsManager) != null;
		}

        #endregion
        #region Serializer management

		/// <summary>
		/// Registers serializers for the value types which are supported by default. 
		/// </summary>
		static void RegisterSerializers(XmlParameterSerializerSelector serializerList)
		{
            serializerList.RegisterSerializer(new ParamSerializer<int>(XmlNodeExtensions.WriteInt, XmlNodeExtensions.ReadInt));
            serializerList.RegisterSerializer(new ParamSerializer<uint>(XmlNodeExtensions.WriteUInt, XmlNodeExtensions.ReadUInt));
            serializerList.RegisterSerializer(new ParamSerializer<long>(XmlNodeExtensions.WriteLong, XmlNodeExtensions.ReadLong));
            serializerList.RegisterSerializer(new ParamSerializer<ulong>(XmlNodeExtensions.WriteULong, XmlNodeExtensions.ReadULong));
            serializerList.RegisterSerializer(new ParamSerializer<short>(XmlNodeExtensions.WriteShort, XmlNodeExtensions.ReadShort));
            serializerList.RegisterSerializer(new ParamSerializer<ushort>(XmlNodeExtensions.WriteUShort, XmlNodeExtensions.ReadUShort));
            serializerList.RegisterSerializer(new ParamSerializer<byte>(XmlNodeExtensions.WriteByte, XmlNodeExtensions.ReadByte));
            serializerList.RegisterSerializer(new ParamSerializer<char>(XmlNodeExtensions.WriteChar, XmlNodeExtensions.ReadChar));
            serializerList.RegisterSerializer(new ParamSerializer<string>(XmlNodeExtensions.WriteString, XmlNodeExtensions.ReadString));
            serializerList.RegisterSerializer(new ParamSerializer<System.Guid>(XmlNodeExtensions.WriteGuid, XmlNodeExtensions.ReadGuid));
            serializerList.RegisterSerializer(new ParamSerializer<float>(XmlNodeExtensions.WriteFloat, XmlNodeExtensions.ReadFloat));
            serializerList.RegisterSerializer(new ParamSerializer<double>(XmlNodeExtensions.WriteDouble, XmlNodeExtensions.ReadDouble));
            serializerList.RegisterSerializer(new ParamSerializer<bool>(XmlNodeExtensions.WriteBool, XmlNodeExtensions.ReadBool));

            // WPF geometry types are stored with their own writers, under keys that are separate
            // from the numeric types.
            serializerList.RegisterSerializer(new ParamSerializer<System.Windows.Point>(XmlExtensions.WritePoint, XmlExtensions.ReadPoint));
            serializerList.RegisterSerializer(new ParamSerializer<System.Windows.Media.Media3D.Vector3D>(XmlExtensions.WriteVector, XmlExtensions.ReadVector));
            serializerList.RegisterSerializer(new ParamSerializer<System.Windows.Media.Media3D.Point3D>(XmlExtensions.WritePoint3D, XmlExtensions.ReadPoint3D));
            serializerList.RegisterSerializer(new ParamSerializer<System.Windows.Media.Media3D.Point4D>(XmlExtensions.WritePoint4D, XmlExtensions.ReadPoint4D));
            serializerList.RegisterSerializer(new ParamSerializer<System.Windows.Media.Media3D.Quaternion>(XmlExtensions.WriteQuaternion, XmlExtensions.ReadQuaternion));


            serializerList.RegisterSerializer(new CollectionSerializer<float>(XmlNodeExtensions.WriteFloat, XmlNodeExtensions.ReadFloat));
            serializerList.RegisterSerializer(new CollectionSerializer<double>(XmlNodeExtensions.WriteDouble, XmlNodeExtensions.ReadDouble));

            serializerList.RegisterSerializer(new ParamSerializer<ShapeDesign>(XmlExtensions.WriteShapeDesign, XmlExtensions.ReadShapeDesign));

            serializerList.RegisterSerializer(new CollectionSerializer<Vector3D>(XmlExtensions.WriteVector, XmlExtensions.ReadVector));
            serializerList.RegisterSerializer(new CollectionSerializer<Point3D>(XmlExtensions.WritePoint3D, XmlExtensions.ReadPoint3D));
            serializerList.RegisterSerializer(new CollectionSerializer<Point>(XmlExtensions.WritePoint, XmlExtensions.ReadPoint));
            serializerList.RegisterSerializer(new CollectionSerializer<Point4D>(XmlExtensions.WritePoint4D, XmlExtensions.ReadPoint4D));
            serializerList.RegisterSerializer(new CollectionSerializer<Quaternion>(XmlExtensions.WriteQuaternion, XmlExtensions.ReadQuaternion));
            serializerList.RegisterSerializer(new CollectionSerializer<string>(XmlNodeExtensions.WriteString, XmlNodeExtensions.ReadString));

            serializerList.RegisterSerializer(new EnumSerializer<FlipsideKind>());
            serializerList.RegisterSerializer(new EnumSerializer<GeoEditMode>());
            serializerList.RegisterSerializer(new EnumSerializer<FootMillMode>());
            serializerList.RegisterSerializer(new EnumSerializer<ShapeMode>());
            serializerList.RegisterSerializer(new EnumSerializer<PrintHardness>());
            serializerList.RegisterSerializer(new EnumSerializer<PrintFirstLayer>());
            serializerList.RegisterSerializer(new EnumSerializer<ShapeUsage>());
		}
		#endregion

        #region IEquatable<IResourceDescriptor> Members

        public bool Equals(IResourceDescriptor other)
        {
            if (other == null)
                return false;

            // When compared through the descriptor interface, both the preset ID and the library
            // ID must match. The same preset held in two libraries is therefore unequal here.
            return (ResourceID == other.ResourceID)
                && (this.LibraryID == other.LibraryID);
        }

        #endregion

        #region IEquatable<ModelPresetInstance> Members

        public bool Equals(ModelPresetInstance other)
        {
            if (other == null)
                return false;

            // When compared as ModelPresetInstance, only the preset ID counts, and the library is
            // ignored.
            return ResourceID.Equals(other.ResourceID);
        }

        #endregion

        #region Object overrides

        /// <summary>
        /// The ModelPresetInstance overload is tried first. Otherwise an object that is also an
        /// IResourceDescriptor would be compared under the stricter library rule.
        /// </summary>
        public override bool Equals(object obj)
        {
            ModelPresetInstance other = obj as ModelPresetInstance;
            if (other != null)
                return Equals(other);

            IResourceDescriptor resourceDescriptor = obj as IResourceDescriptor;
            return (resourceDescriptor != null) && Equals(resourceDescriptor);
        }

        public override int GetHashCode()
        {
            // Hashing uses the preset ID alone, which equal objects share under both equality
            // rules.
            return m_presetID.GetHashCode();
        }

        #endregion

        #region Member variables

		// Members to ModelPresetInstance

        private readonly XmlParameterSerializerSelector m_serializerList = new XmlParameterSerializerSelector();
		private System.Guid m_presetID;
        private readonly string m_previewFormat;
        private readonly byte[] m_previewData;
		private readonly int[] m_groupsToSerialize;
        private System.Guid m_libraryID;        // Will be stored in the XML
		private string m_presetName;			// Will be stored in the XML
		private int m_presetVersion;			// Will be stored in the XML
		private System.DateTime m_creationDate;	// Will be stored in the XML
		private string m_description;			// Will be stored in the XML
		private XmlDocument m_xmlDoc;			// Has all required data
		private XmlNamespaceManager m_nsManager;

        #region *[type] ParamSerializer<T> -- Serializer for any type
        private class ParamSerializer<T> : XmlPresetParamSerializerBase
        {
            private static readonly System.Type kParamType = typeof (ITypedValue<T>);
            private readonly System.Func<System.Xml.XmlNode, T, System.Xml.XmlNode> m_writer;
            private readonly System.Func<System.Xml.XmlNode, T> m_reader;

            public ParamSerializer(
                    System.Func<System.Xml.XmlNode, T, System.Xml.XmlNode> writer,
                    System.Func<System.Xml.XmlNode, T> reader)
            {
                m_writer = writer;
                m_reader = reader;
            }

            #region XmlPresetParamSerializerBase Members

            public override System.Type ValueType
            {
                get { return kParamType; }
            }

            public override void WriteValue(XmlNode rootNode, string paramName, int groupID, object param)
            {
                XmlNode xmlParamNode = rootNode.AddElement("Param");
                xmlParamNode.AddAttribute("paramName", paramName);
                // Params in the None group carry no groupID attribute. ContainsParamsOfGroup can
                // therefore never find them by group.
                if (groupID != WellKnownPresetParamGroup.None)
                    xmlParamNode.AddAttribute("groupID", XmlConvert.ToString(groupID));

                m_writer(
                    xmlParamNode.AddElement("Value"),
                    (param as ITypedValue<T>).Value);
            }

            public override void ReadValue(XmlNode rootNode, string paramName, object param)
            {
                // Select the param tag which represents the param named paramName
                string query = string.Format(
                    "{0}/{1}",
                    GetDecoratedName(string.Format("Param[@paramName=\"{0}\"]", paramName)),
                    GetDecoratedName("Value"));

                // Call the read function specific to this type of param
                (param as ITypedValue<T>).Value
                    = m_reader(SelectNode(rootNode, query));
            }

            #endregion
        }
        #endregion
        #region *[type] EnumSerializer<T> -- Serializer for enumerated types

        private sealed class EnumSerializer<T> : ParamSerializer<int>
        {
            private static readonly System.Type kEnumType = typeof(ITypedValue<T>);
            /// <summary>
            /// One TypedValue&lt;int&gt; is reused by every call on this serializer instance. It
            /// carries the value between this class and the base int serializer.
            /// </summary>
            private readonly TypedValue<int> m_intValue = new TypedValue<int>();

            public EnumSerializer()
            : base(XmlNodeExtensions.WriteInt, XmlNodeExtensions.ReadInt)
            {
            }

            public override System.Type ValueType
            {
                get { return kEnumType;  }
            }

            public override void WriteValue(XmlNode rootNode, string paramName, int groupID, object param)
            {
                // Enum values are stored as their Int32 value through the int serializer. Reading
                // converts the int back with Enum.ToObject, which accepts values that have no
                // named member.
                m_intValue.Value = System.Convert.ToInt32((param as ITypedValue<T>).Value);
                base.WriteValue(rootNode, paramName, groupID, m_intValue);
            }

            public override void ReadValue(XmlNode rootNode, string paramName, object param)
            {
                base.ReadValue(rootNode, paramName, m_intValue);
                (param as ITypedValue<T>).Value = (T)System.Enum.ToObject(typeof(T), m_intValue.Value);
            }
        }
        #endregion

        #region *[type] CollectionSerializer<T> -- Serializer for collections of basic value types
        private class CollectionSerializer<T> : XmlPresetParamSerializerBase
        {
            private static readonly System.Type kParamType = typeof (ITypedValue<IList<T>>);
            private readonly System.Func<XmlNode, T, XmlNode> m_writer;
            private readonly System.Func<XmlNode, T> m_reader;

            public CollectionSerializer(
                    System.Func<XmlNode, T, XmlNode> writer,
                    System.Func<XmlNode, T> reader)
            {
                m_writer = writer;
                m_reader = reader;
            }

            #region XmlPresetParamSerializerBase Members
            public override System.Type ValueType
            {
                get { return kParamType; }
            }

            public override void WriteValue(XmlNode rootNode, string paramName, int groupID, object param)
            {
                ITypedValue<IList<T>> collParam = param as ITypedValue<IList<T>>;

                // Don't write empty collections - not worth wasting space in the XML file.
                // This also saves us from worrying about how to handle empty collections.
                if (collParam.Value.Count == 0)
                    return;

                XmlNode xmlParamNode = rootNode.AddElement("Collection");
                xmlParamNode.AddAttribute("paramName", paramName);
                // elementCount is written for the document only; ReadValue counts the Value
                // children instead of reading this attribute.
                xmlParamNode.AddAttribute("elementCount", XmlConvert.ToString(collParam.Value.Count));
                if (groupID != WellKnownPresetParamGroup.None)
                    xmlParamNode.AddAttribute("groupID", XmlConvert.ToString(groupID));

                foreach (T item in collParam.Value)
                    m_writer(xmlParamNode.AddElement("Value"), item);
            }

            public override void ReadValue(XmlNode rootNode, string paramName, object param)
            {
                // Select the collection tag which which represents the collection named paramName
                string query = string.Format(
                    "{0}/{1}",
                    GetDecoratedName(string.Format("Collection[@paramName=\"{0}\"]", paramName)),
                    GetDecoratedName("Value"));
                
                // Cast parameter into collection type
                ITypedValue<IList<T>> collParam
                    = param as ITypedValue<IList<T>>;

                // Clear collection
                collParam.Value.Clear();

                // Iterate over all value tags in the collection
                foreach (XmlNode valueNode in SelectNodes(rootNode, query))
                {
                    // Add new item into collection
                    collParam.Value.Add(m_reader(valueNode));
                }
            }

            #endregion
        }
        #endregion

        #endregion

        #region Inline helper functions

        /// <summary>
        /// Initializes a new preset XML document.
        /// </summary>
        void InitNewPreset()
		{
			m_xmlDoc = XmlFactory.CreateDocument(
				"Preset",
				XmlConstants.kXmlModelPreset30Uri);

			// Store the GUID in XML
            m_xmlDoc.DocumentElement.AddElement("PresetID").WriteGuid(m_presetID);

            // Store the preset name
            m_xmlDoc.DocumentElement.AddElement("PresetName").WriteString(m_presetName);

            m_xmlDoc.DocumentElement.AddElement("PresetVersion").WriteInt(m_presetVersion);
			m_xmlDoc.DocumentElement.AddElement("CreationDate").WriteDateTime(m_creationDate);

            // A Preview element is only written when a format is given. PreviewUri is set only on
            // this path, so loaded presets and presets without a format leave it null.
            if (!string.IsNullOrEmpty(m_previewFormat)
                && (m_previewData?.Length != 0))
            {                
                // The "D" format gives the 32 hex digits of the GUID in hyphenated groups, so the
                // URI takes the form Preview\xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx.bin. This URI is
                // unique per preset.
                PreviewUri = string.Format(@"Preview\{0:D}.bin", ResourceID);

                // Add an element pointing to the path at which the bitmap for this asset can be found
                m_xmlDoc.DocumentElement.AddElement("Preview")
                    .WriteString(PreviewUri)
                    .AddAttribute("format", m_previewFormat);
            }

            if (!string.IsNullOrEmpty(m_description))
                m_xmlDoc.DocumentElement.AddElement("Description").WriteString(m_description);


            // XPath queries refer to the preset namespace through the "preset" prefix.
            m_nsManager = new XmlNamespaceManager(m_xmlDoc.NameTable);
            m_nsManager.AddNamespace("preset", XmlConstants.kXmlModelPreset30Uri);

            // Configure the parameter selector
            m_serializerList.SetSelectionNamespace("preset", m_nsManager);
        }

		//
		// Reads a preset data from a library stream.
		//
		void LoadPreset(IResource resource)
		{
            // Load the resource as read-only
            using (Stream ios = resource.Library.ResourceAccessor.OpenResourceForReading(resource.ResourceUrl))
            {
                // Reset the stream position
                ios.Position = 0;

                // Load the XML document
                XmlReaderSettings settings = new XmlReaderSettings();

                // Add all model preset schemata as valid schema types
                settings.Schemas.Add(XmlConstants.kXmlModelPreset11Uri, XsdPathResolver.Current.GetXsdPath(XmlConstants.kXsdModelPreset11FileName));
                // Documents in either the 1.1 or the 3.0 preset namespace pass validation. Both
                // common-types schemata are added so that type references from either can be
                // resolved.
                settings.Schemas.Add(XmlConstants.kXmlModelPreset30Uri, XsdPathResolver.Current.GetXsdPath(XmlConstants.kXsdModelPreset30FileName));

                // Add all common types schemata
                settings.Schemas.Add(XmlConstants.kXmlCommonTypes11Uri, XsdPathResolver.Current.GetXsdPath(XmlConstants.kXsdCommonTypes11FileName));
                settings.Schemas.Add(XmlConstants.kXmlCommonTypes2022Uri, XsdPathResolver.Current.GetXsdPath(XmlConstants.kXsdCommonTypes2022FileName));
                settings.Schemas.Add(XmlConstants.kXmlCommonTypes2023Uri, XsdPathResolver.Current.GetXsdPath(XmlConstants.kXsdCommonTypes2023FileName));

                // Reading throws on a document that does not match the schemata, and the
                // constructor fails with that exception.
                settings.ValidationType = ValidationType.Schema;

                // Validate the given XML document against the schema
                m_xmlDoc = XmlFactory.Read(ios, settings);

                // XPath queries take the format Prefix:ElementType[attr="value"], so
                // we need to generate a namespace prefix from the given URI.
                m_nsManager = new XmlNamespaceManager(m_xmlDoc.NameTable);
                // The "preset" prefix is bound to the namespace obtained from the document through
                // ReadXmlns, rather than to a fixed constant.
                m_nsManager.AddNamespace("preset", m_xmlDoc.ReadXmlns(XmlConstants.kXmlModelPreset30Uri));

                // PresetID, PresetName and CreationDate are looked up with no null check, so they
                // must be present in the document.
                m_presetID = m_xmlDoc.DocumentElement.SelectSingleNode("preset:PresetID", m_nsManager).ReadGuid();

                m_presetName = m_xmlDoc.DocumentElement.SelectSingleNode("preset:PresetName", m_nsManager).ReadString();

                // A missing PresetVersion falls back to 1, the same value a new preset starts
                // with.
                m_presetVersion = m_xmlDoc.DocumentElement.SelectSingleNode("preset:PresetVersion", m_nsManager).ReadInt(1);

                m_creationDate = m_xmlDoc.DocumentElement.SelectSingleNode("preset:CreationDate", m_nsManager).ReadDateTime();

                // A missing Description becomes an empty string, whereas a new preset may hold
                // null.
                m_description = m_xmlDoc.DocumentElement.SelectSingleNode("preset:Description", m_nsManager).ReadString(string.Empty);

                // The library ID comes from the resource, not from the XML. It is the one identity
                // field not read from the document.
                m_libraryID = resource.LibraryID;

                // Configure the parameter selector
                m_serializerList.SetSelectionNamespace("preset", m_nsManager);
            }
		}

        #endregion
    }

	#endregion
}
