/*
 * Lets a task run without the caller awaiting it. Cancellation is ignored, and any other exception
 * goes to the optional handler or is dropped when there is none.
 */
using System;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.Extensions.Helper
{
    public static class TaskUtilities
    {
        public static async void FireAndForgetSafeAsync(this Task task, IErrorHandler handler = null)
        {
            try
            {
                await task;
            }
            catch (OperationCanceledException cancelledEx)
            {
            }
            catch (Exception ex)
            {
                handler?.HandleError(ex);
            }
        }
    }
}
