/*
 * Passes each scanned NFC tag id to the NfcTagReadEvent subscribers and swallows any exception
 * they throw.
 */
using EvbeVo.v2.Client.BusinessLogic.Interfaces;

namespace EvbeVo.v2.Client.BusinessLogic.Implementations
{
    public class NfcReader : INfcReader
    {
        public event INfcReader.NfcTagRead NfcTagReadEvent;

        public void OnNfcTagRead(string tagId)
        {
            try
            {
                NfcTagReadEvent?.Invoke(tagId);
            }
            catch
            {

            }
        }
    }
}
