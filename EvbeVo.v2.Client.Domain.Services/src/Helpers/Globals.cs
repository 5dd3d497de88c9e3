/*
 * Process-wide holder of the current engineer; UseThirdLanguage reads that engineer's setting and
 * is false while none is set.
 */
using EvbeVo.v2.Client.Domain.Entities;

namespace EvbeVo.v2.Client.Domain.Services.Helpers {
    public class Globals {
        public static Medewerker UserEngineer { get; private set; }

        public static void SetUserEngineer(Medewerker userEngineer) => UserEngineer = userEngineer;

        public static bool UseThirdLanguage => UserEngineer?.UseThirdLanguage ?? false;
    }
}
