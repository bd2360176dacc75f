// Part of the device stand-in (stubs/Device): the phone's network. It counts the app's HTTP calls under way, from .NET's
// own HttpClient diagnostics, and while the network is off it sends each call to a closed port, so that it fails.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;

namespace TelnoZa.Device
{
    public sealed class NetworkActivity : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        private readonly Func<bool> _isOff;
        private int _inFlight;

        public NetworkActivity(Func<bool> isOff)
        {
            _isOff = isOff;
            DiagnosticListener.AllListeners.Subscribe(this);
        }

        public int InFlight => Volatile.Read(ref _inFlight);

        void IObserver<DiagnosticListener>.OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
            {
                listener.Subscribe(this, name => name == "System.Net.Http.Request" || name == "System.Net.Http.Response");
            }
        }

        void IObserver<KeyValuePair<string, object>>.OnNext(KeyValuePair<string, object> value)
        {
            if (value.Key == "System.Net.Http.Request")
            {
                Interlocked.Increment(ref _inFlight);
                if (_isOff() && value.Value?.GetType().GetProperty("Request")?.GetValue(value.Value) is HttpRequestMessage request)
                {
                    request.RequestUri = new UriBuilder(request.RequestUri) { Host = "127.0.0.1", Port = 9 }.Uri;
                }
            }
            else if (value.Key == "System.Net.Http.Response")
            {
                Interlocked.Decrement(ref _inFlight);
            }
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }
    }
}
