/*
 * Serializer choice for scene configuration: none, protobuf or Newtonsoft JSON.
 */
using System;

namespace Core.SceneConfigurator
{
    [Serializable]
    public enum SerializableType
    {
        None,
        Protobuf,
        Newtonsoft
    }
}
