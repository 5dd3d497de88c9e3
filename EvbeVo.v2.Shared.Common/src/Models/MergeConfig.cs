/*
 * Holds a barcode regex and the modification locks read from legacy config.
 */
namespace EvbeVo.v2.Shared.Common.Models
{
    public class MergeConfig
    {
        public string BarcodeRegex { get; set; }

        public ModificationLocks Blockades { get; set; }
    }
    
}
