/*
 * Contract for protobuf types: write themselves to a CodedOutputStream and supply their
 * MessageParser.
 */
using Google.Protobuf;

namespace Core.DataManagement
{
    public interface IProtobuffSerializer
    {
        void WriteTo(CodedOutputStream output);

        MessageParser GetParser();
    }
}
