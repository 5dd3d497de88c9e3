/*
 * Resolves to the platform effect registered under the name "EvbeVo.SearchBarEffect".
 */
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Controls
{
    public class SearchBarEffect : RoutingEffect
    {
        public SearchBarEffect() : base("EvbeVo.SearchBarEffect")
        {

        }
    }
}
