using System.CodeDom.Compiler;
using System.Reactive.Linq;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Views.KeuringsObject;
using EvbeVo.v2.Shared;
using Caliburn.Micro.Xamarin.Forms;
using Newtonsoft.Json;
using NLog;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfTreeView.XForms;
using Xamarin.Forms;
using ZXing;
using Device = Xamarin.Forms.Device;

namespace EvbeVo.v2.Client.ViewModels.KeuringsObject
{
    public partial class KeuringsObjectViewModel : CYSANOValidatingScreen, IIsSingleton
    {
    }
}
