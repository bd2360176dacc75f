/*
 * Implements INativeThread by running an async delegate either on a thread-pool thread or by
 * posting it to the Android main looper. Neither method waits for the work to finish. Each returns
 * at once, and any exception the delegate throws is caught and dropped, so callers get no
 * completion or error signal.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelnoZa.Droid.Implementations
{
    public class NativeThread_Android : Contracts.INativeThread
    {

        public void InvokeInBackgroundThread(Func<Task> func)
        {
            ThreadPool.QueueUserWorkItem(async delegate
            {
                try
                {
                    await func.Invoke();
                }
                catch (Exception)
                {
                }
            });
        }

        public void InvokeOnMainThread(Func<Task> func)
        {
            using (var h = new Android.OS.Handler(Android.OS.Looper.MainLooper))
            {
                h.Post(async () =>
                {
                    try
                    {
                        await func.Invoke();
                    }
                    catch
                    {
                    }
                });
            }
        }
    }
}
