/*
 * Each Read and Write overload forwards to the XmlNode extension of matching name from
 * Renletec.Common.Xml and passes the caller's default through unchanged. XmlSettingsHive registers
 * one instance for its fifteen scalar types and reaches the right overload by casting to
 * IXmlAccessor<T>, so the interface list here and that registration table must name the same
 * types. The overload that reads a setting follows the type the caller asks for, not the type it
 * was written with.
 */
using System;
using Renletec.Common.Xml;
using System.Xml;

namespace Renletec.Common.Services.Implementation
{
    /// <summary>
    /// Converts scalar setting values to and from the text of an XML node. The conversion rules
    /// come from the Renletec.Common.Xml node extensions that each method calls.
    /// </summary>
    class XmlValueAccessor : IXmlAccessor<string>, IXmlAccessor<char>, IXmlAccessor<Guid>, IXmlAccessor<int>, IXmlAccessor<uint>, IXmlAccessor<short>, IXmlAccessor<ushort>, IXmlAccessor<byte>, IXmlAccessor<sbyte>, IXmlAccessor<float>, IXmlAccessor<bool>, IXmlAccessor<long>, IXmlAccessor<ulong>, IXmlAccessor<double>, IXmlAccessor<DateTime>
    {
        #region IXmlAccessor<string> Members

        public void Write(XmlNode node, string value)
        {
            // In XmlSettingsHive the node is the value element found or just created for the key
            // and name, so repeated writes of one name reach the same element.
            node.WriteString(value);
        }

        public string Read(XmlNode node, string defaultValue)
        {
            // XmlSettingsHive calls Read only when the value element exists, and any exception
            // raised here becomes the default there.
            return node.ReadString(defaultValue);
        }

        #endregion

        #region IXmlAccessor<char> Members

        public void Write(XmlNode node, char value)
        {
            // Unlike StringRegistryAccessor, char and Guid have their own extensions here instead
            // of going through the string overload.
            node.WriteChar(value);
        }

        public char Read(XmlNode node, char defaultValue)
        {
            return node.ReadChar(defaultValue);
        }

        #endregion

        #region IXmlAccessor<Guid> Members

        public void Write(XmlNode node, Guid value)
        {
            node.WriteGuid(value);
        }

        public Guid Read(XmlNode node, Guid defaultValue)
        {
            return node.ReadGuid(defaultValue);
        }

        #endregion

        #region IXmlAccessor<int> Members

        public void Write(XmlNode node, int value)
        {
            // Numeric overloads are chosen by T alone, so a setting written as int and read as
            // long is parsed by ReadLong from the same node.
            node.WriteInt(value);
        }

        public int Read(XmlNode node, int defaultValue)
        {
            return node.ReadInt(defaultValue);
        }

        #endregion

        #region IXmlAccessor<uint> Members

        public void Write(XmlNode node, uint value)
        {
            node.WriteUInt(value);
        }

        public uint Read(XmlNode node, uint defaultValue)
        {
            return node.ReadUInt(defaultValue);
        }

        #endregion

        #region IXmlAccessor<short> Members

        public void Write(XmlNode node, short value)
        {
            node.WriteShort(value);
        }

        public short Read(XmlNode node, short defaultValue)
        {
            return node.ReadShort(defaultValue);
        }

        #endregion

        #region IXmlAccessor<ushort> Members

        public void Write(XmlNode node, ushort value)
        {
            node.WriteUShort(value);
        }

        public ushort Read(XmlNode node, ushort defaultValue)
        {
            return node.ReadUShort(defaultValue);
        }

        #endregion

        #region IXmlAccessor<byte> Members

        public void Write(XmlNode node, byte value)
        {
            // Signed and unsigned types of one width are separate interfaces, so byte and sbyte
            // each need their own registration in XmlSettingsHive.
            node.WriteByte(value);
        }

        public byte Read(XmlNode node, byte defaultValue)
        {
            return node.ReadByte(defaultValue);
        }

        #endregion

        #region IXmlAccessor<sbyte> Members

        public void Write(XmlNode node, sbyte value)
        {
            node.WriteSByte(value);
        }

        public sbyte Read(XmlNode node, sbyte defaultValue)
        {
            return node.ReadSByte(defaultValue);
        }

        #endregion

        #region IXmlAccessor<float> Members

        public void Write(XmlNode node, float value)
        {
            node.WriteFloat(value);
        }

        public float Read(XmlNode node, float defaultValue)
        {
            // Float and double use different extensions, so asking for float on a node written
            // with WriteDouble parses that text with ReadFloat.
            return node.ReadFloat(defaultValue);
        }

        #endregion

        #region IXmlAccessor<bool> Members

        public void Write(XmlNode node, bool value)
        {
            node.WriteBool(value);
        }

        public bool Read(XmlNode node, bool defaultValue)
        {
            // The bool extension alone decides which text it reads as true or false, and it
            // receives the caller's default.
            return node.ReadBool(defaultValue);
        }

        #endregion

        #region IXmlAccessor<long> Members

        public void Write(XmlNode node, long value)
        {
            node.WriteLong(value);
        }

        public long Read(XmlNode node, long defaultValue)
        {
            return node.ReadLong(defaultValue);
        }

        #endregion

        #region IXmlAccessor<ulong> Members

        public void Write(XmlNode node, ulong value)
        {
            node.WriteULong(value);
        }

        public ulong Read(XmlNode node, ulong defaultValue)
        {
            return node.ReadULong(defaultValue);
        }

        #endregion

        #region IXmlAccessor<double> Members

        public void Write(XmlNode node, double value)
        {
            node.WriteDouble(value);
        }

        public double Read(XmlNode node, double defaultValue)
        {
            return node.ReadDouble(defaultValue);
        }

        #endregion

        #region IXmlAccessor<DateTime> Members

        public void Write(XmlNode node, DateTime value)
        {
            node.WriteDateTime(value);
        }

        public DateTime Read(XmlNode node, DateTime defaultValue)
        {
            // Keeping DateTime in both this interface list and the XmlSettingsHive table is what
            // lets the cast there find this overload.
            return node.ReadDateTime(defaultValue);
        }

        #endregion
    }
}
