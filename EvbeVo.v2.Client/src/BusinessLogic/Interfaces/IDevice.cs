/*
 * Abstracts platform services. These cover device identity, OS version and connectivity, the
 * screen-awake and activity-resizing toggles, installing updates, launching apps and opening
 * files, a Bluetooth scanner hookup, nanosecond timing and trace logging.
 */
using System.Threading.Tasks;
using SharedConstantes = EvbeVo.v2.Shared.Common.Constantes;

namespace EvbeVo.v2.Client.BusinessLogic.Interfaces
{
    public interface IDevice
    {
        string DeviceName();
        string DeviceId();
        string OSVersion { get; }
        INetwork Network { get; }
        int AppDialogStyleId { get; }
        SharedConstantes.ConnectivityType GetConnectionType();
        void SetAwakeState(bool state);
        bool InstallUpdate(string urlToZip);
        bool LaunchApp(string PackageName);
        bool OpenFile(string filePath);
        Task EngageBluetoothSPPScanner();
        void UnassistCurrentActivityResizing();
        void AssistCurrentActivityResizing();
        long NanoTime();
        long AvgNanoTime { get; }
        void LogTrace(string tag, string message);
    }
}
