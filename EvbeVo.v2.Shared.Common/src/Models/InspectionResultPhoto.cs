/*
 * Pairs an image title with Base64 text. The constructor takes the title first, then the Base64
 * string.
 */
namespace EvbeVo.v2.Shared.Common.Models
{
    public class InspectionResultPhoto
    {
        public InspectionResultPhoto(string title, string base64)
        {
            Base64 = base64;
            ImageTitle = title;
        }
        public string Base64 { get; set; }
        public string ImageTitle { get; set; }
    }
}
