// Stand-in for Xamarin.Essentials: MainThread, run on the device's main thread through Platform.MainThreadContext.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        // Set by the device before the app starts; null (plain tests): everything runs inline, IsMainThread is true.
        public static SynchronizationContext MainThreadContext { get; set; }
    }

    public static class MainThread
    {
        public static bool IsMainThread
        {
            get
            {
                var context = Platform.MainThreadContext;
                // With no context set, every thread counts as the main thread, so each call runs
                // inline on the caller; Essentials checks the platform's UI thread instead.
                return context == null || SynchronizationContext.Current == context;
            }
        }

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread) action();
            else Platform.MainThreadContext.Post(_ => action(), null);
        }

        public static Task InvokeOnMainThreadAsync(Action action) =>
            InvokeOnMainThreadAsync(() => { action(); return true; });

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func)
        {
            if (IsMainThread) return Task.FromResult(func());
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            BeginInvokeOnMainThread(() =>
            {
                try { done.TrySetResult(func()); }
                catch (Exception ex) { done.TrySetException(ex); }
            });
            return done.Task;
        }

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) =>
            InvokeOnMainThreadAsync(async () => { await funcTask(); return true; });

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask)
        {
            if (IsMainThread) return funcTask();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            BeginInvokeOnMainThread(async () =>
            {
                try { done.TrySetResult(await funcTask()); }
                catch (Exception ex) { done.TrySetException(ex); }
            });
            return done.Task;
        }

        public static Task<SynchronizationContext> GetMainThreadSynchronizationContextAsync() =>
            InvokeOnMainThreadAsync(() => SynchronizationContext.Current);
    }
}
