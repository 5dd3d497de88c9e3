// Stand-in for the Android head's CloseApplication (ICloseApplication): ends the host's main loop,
// which ends the program.
using AndroidHost.Headless;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;

namespace AndroidHost.Dependencies
{
    public class HostCloseApplication : ICloseApplication
    {
        public void Close()
        {
            Screen.TextScreen.Current?.Close();
        }
    }
}
