/*
 * Declares an NFC tag event, its nested delegate type and a method that reports a tag ID.
 */
namespace EvbeVo.v2.Client.BusinessLogic.Interfaces
{
    public interface INfcReader
    {
        event NfcTagRead NfcTagReadEvent;

        void OnNfcTagRead(string tagId);

        public delegate void NfcTagRead(string id);
    }
}
