namespace Renletec.Common.UAC.Server
{
    using System;
    using System.Runtime.Serialization;
    using Microsoft.Win32;

    /// <summary>
    /// Lets the elevated server read only the package types the client sends and the registry
    /// values they carry; any other type in the pipe's stream ends the session.
    /// </summary>
    internal sealed class PackageBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            var type = Type.GetType(typeName + ", " + assemblyName, false);

            if (type != null && (type.Assembly == typeof(DataPackage).Assembly || type == typeof(RegistryValueKind)
                || type.IsPrimitive || type == typeof(string) || type == typeof(byte[]) || type == typeof(string[])))
            {
                return type;
            }

            throw new SerializationException("Unexpected type in the pipe: " + typeName);
        }
    }
}
