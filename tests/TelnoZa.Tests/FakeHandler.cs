/*
 * An HttpMessageHandler that answers with queued status and body pairs in order, each as ld+json,
 * and records every request it gets. The assembly attribute here turns off parallel test runs for
 * the whole assembly.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TelnoZa.Tests
{
    /// <summary>Answers each request with the next queued response and keeps the requests it saw.</summary>
    public class FakeHandler : HttpMessageHandler
    {
        private readonly Queue<(HttpStatusCode Code, string Body)> _answers = new Queue<(HttpStatusCode, string)>();

        public List<HttpRequestMessage> Requests { get; } = new List<HttpRequestMessage>();

        public FakeHandler Answer(HttpStatusCode code, string body)
        {
            _answers.Enqueue((code, body));
            return this;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Requests.Add(request);
            // A request with nothing queued fails here, because Queue.Dequeue throws on an empty
            // queue.
            var (code, body) = _answers.Dequeue();
            return Task.FromResult(new HttpResponseMessage(code) { Content = new StringContent(body, Encoding.UTF8, "application/ld+json") });
        }
    }
}
