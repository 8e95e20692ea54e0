using System;
using System.Runtime.Serialization;

namespace NezBomber.Library
{
    /// <summary>
    /// Lets BinaryFormatter build only the messages of this library from what comes over the network.
    /// </summary>
    public class MessageBinder : SerializationBinder
    {
        public override Type BindToType(string _assemblyName, string _typeName)
        {
            Type _type = typeof(MessageBinder).Assembly.GetType(_typeName);
            if (_type == null)
                throw new SerializationException("Not a NezBomber message: " + _typeName);
            return _type;
        }
    }
}
