namespace Renletec.Common.UAC.Server
{
    using System;
    using System.Runtime.Serialization;
    using Microsoft.Win32;

    /// <summary>
    /// Lets the elevated server read only the package types the client sends and the registry
    /// value kind they carry (the values themselves are primitives, strings and arrays, which the
    /// formatter reads without asking); any other type in the pipe's stream ends the session.
    /// </summary>
    internal sealed class PackageBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            var type = Type.GetType(typeName + ", " + assemblyName, false);

            if (type != null && (type.Assembly == typeof(DataPackage).Assembly || type == typeof(RegistryValueKind)))
            {
                return type;
            }

            throw new SerializationException("Unexpected type in the pipe: " + typeName);
        }
    }
}
