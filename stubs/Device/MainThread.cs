// Part of the device stand-in (stubs/Device): the phone's main (UI) thread, a single thread running posted work in order.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace TelnoZa.Device
{
    public class MainThread : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();
        private readonly Thread _thread;
        private int _running;

        public MainThread(Action<Exception> onCrash)
        {
            _thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var (callback, state) in _queue.GetConsumingEnumerable())
                {
                    Interlocked.Exchange(ref _running, 1);
                    try
                    {
                        callback(state);
                    }
                    catch (Exception e)
                    {
                        // Posted work that throws is handed to onCrash and the loop goes on with
                        // the next item. On an Android phone, an exception left unhandled on the
                        // main thread ends the app instead.
                        onCrash(e);
                    }
                    finally
                    {
                        Interlocked.Exchange(ref _running, 0);
                    }
                }
            }) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public bool IsIdle => _queue.Count == 0 && Volatile.Read(ref _running) == 0;

        public bool IsCurrent => Thread.CurrentThread == _thread;

        public override void Post(SendOrPostCallback d, object state) => _queue.Add((d, state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent)
            {
                d(state);
                return;
            }
            Exception error = null;
            using var done = new ManualResetEventSlim();
            Post(_ =>
            {
                try
                {
                    d(state);
                }
                catch (Exception e)
                {
                    error = e;
                }
                finally
                {
                    done.Set();
                }
            }, null);
            done.Wait();
            if (error != null) throw new AggregateException(error);
        }

        public T Invoke<T>(Func<T> func)
        {
            T result = default;
            Send(_ => result = func(), null);
            return result;
        }

        public void Invoke(Action action) => Send(_ => action(), null);

        public override SynchronizationContext CreateCopy() => this;
    }
}
