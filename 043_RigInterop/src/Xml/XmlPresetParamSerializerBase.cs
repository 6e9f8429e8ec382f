namespace Rig.Interop.Xml
{
    using System.Xml;
    using Renletec.Common.Xml;

    /// <summary>
    /// base class of xml preset parameter serializers
    /// </summary>
    /// @ingroup PresetReaderGroup
    public abstract class XmlPresetParamSerializerBase : XmlParameterSerializer
    {
        /// <summary>
        /// write value to file.
        /// </summary>
        /// <param name="rootNode">any child node.</param>
        /// <param name="paramName">parameter name.</param>
        /// <param name="groupID">group id.</param>
        /// <param name="param">value to be written.</param>
        public abstract void WriteValue(XmlNode rootNode, string paramName, int groupID, object param);

        /// <summary>
        /// read value from file.
        /// </summary>
        /// <param name="rootNode">any child node.</param>
        /// <param name="paramName">parameter name.</param>
        /// <param name="param">value to be read</param>
        public abstract void ReadValue(XmlNode rootNode, string paramName, object param);
    }
}
