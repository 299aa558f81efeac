/*
 * Generic serializer that writes a value to a file path and reads it back.
 */
namespace Core.DataManagement
{
    public interface ISerialiser
    {
        void Serialize<T>(string fullPath, T sourceData);

        T DeSerialize<T>(string fullPath);
    }
}
