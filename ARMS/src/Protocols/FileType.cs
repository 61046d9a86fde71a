/*
 * Selects how NewSendCommand frames outgoing bytes: checksummed text or binary payload.
 */
namespace ARMS.Protocols
{
    public enum FileType
    {
        ASCIIFile = 0,
        BinFile = 1
    }
}
