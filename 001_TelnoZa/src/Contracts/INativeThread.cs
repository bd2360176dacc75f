/*
 * Runs an async delegate either on a background thread or on the main thread.
 */
using System;
using System.Threading.Tasks;

namespace TelnoZa.Contracts
{
    public interface INativeThread
    {
        void InvokeInBackgroundThread(Func<Task> func);
        void InvokeOnMainThread(Func<Task> func);
    }
}
