// Stand-in for Caliburn.Micro.Xamarin.Forms.FormsPlatformProvider: Caliburn's UI-thread work
// (Execute, property change notices) goes to the Xamarin.Forms main thread.
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Caliburn.Micro.Xamarin.Forms
{
    public class FormsPlatformProvider : DefaultPlatformProvider
    {
        public override void BeginOnUIThread(Action action) => Device.BeginInvokeOnMainThread(action);

        public override Task OnUIThreadAsync(Func<Task> action) => Device.InvokeOnMainThreadAsync(action);

        public override void OnUIThread(Action action)
        {
            if (!Device.IsInvokeRequired)
            {
                action();
                return;
            }

            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                throw error;
        }
    }
}
