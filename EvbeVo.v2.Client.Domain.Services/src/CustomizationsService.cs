using EvbeVo.v2.Client.Domain.Services.Interfaces;
using System;

namespace EvbeVo.v2.Client.Domain.Services
{
    public class CustomizationsService : ICustomizationsService
    {
        /// <summary>
        /// Static, so every instance and caller sees the value set by the most recent SetTorvirixBE
        /// call; false until then.
        /// </summary>
        public static bool IsTorvirixBE { get; private set; }

        public CustomizationsService()
        {

        }

        public void SetTorvirixBE(Guid licenseId)
        {
            IsTorvirixBE = licenseId == new Guid("92bf8394-e76e-ed11-885f-0200c0a81402");
        }
    }
}
