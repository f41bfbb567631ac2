/*
 * Tests DrariNix's BaseClientService.GetResult against a one-request HttpListener on the loopback
 * address, and the DrariNix extension methods. Serve starts the listener and answers a single
 * request on a background task while the test thread makes the call. It then hands back the
 * request headers the task saw, so a test can check both what GetResult returned and what it sent.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DrariNix.Api;
using DrariNix.Extensions;
using Xunit;

namespace Dyno.Tests
{
    public class DrariNixTests
    {
        public class Reading
        {
            public string name;
            /// <summary>
            /// The value -1 lets a test tell that deserialisation left the field untouched.
            /// </summary>
            public double value = -1;
        }

        private class ReadingService : BaseClientService
        {
            /// <summary>
            /// This lets the tests call GetResult with a base address and a method path.
            /// </summary>
            public static T Get<T>(string apiBaseUrl, string apiMethod) where T : class, new()
            {
                return GetResult<T>(apiBaseUrl, apiMethod);
            }
        }

        /// <summary>
        /// Serves one request on the loopback address with the status and body given, and returns
        /// the request's headers.
        /// </summary>
        private static T Serve<T>(int status, string body, Func<string, T> get, out WebHeaderCollection headers)
        {
            // Binding to port 0 makes the system pick a free port. The listener is stopped at once
            // so that HttpListener can take the same port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string address = "http://127.0.0.1:" + port + "/";
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add(address);
                listener.Start();
                Task<WebHeaderCollection> served = Task.Run(() =>
                {
                    // GetContext blocks until the one request arrives, so the served task ends
                    // only after get has called the address.
                    HttpListenerContext context = listener.GetContext();
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.StatusCode = status;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                    return (WebHeaderCollection)context.Request.Headers;
                });
                try
                {
                    // get runs on the test thread while the task answers. If it throws, the
                    // finally block still collects the headers before the listener is disposed.
                    return get(address);
                }
                finally
                {
                    // The wait is capped at five seconds; if the task has not finished by then,
                    // headers is null.
                    headers = served.Wait(5000) ? served.Result : null;
                }
            }
        }

        [Fact]
        public void GetResultDeserialisesTheJsonWithTheApiHeaders()
        {
            // The token set on Global.Instance is sent as "Bearer token-1" in the Authorization
            // header.
            Global.Instance.ApiToken = "token-1";
            Reading reading = Serve(200, "{\"name\":\"Boost\",\"value\":1.25}", a => ReadingService.Get<Reading>(a, "readings/1"), out WebHeaderCollection headers);

            Assert.Equal("Boost", reading.name);
            Assert.Equal(1.25, reading.value);
            Assert.Equal("Bearer token-1", headers["Authorization"]);
            Assert.Equal("application/json", headers["Accept"]);
            Assert.Equal("1", headers["X-Version"]);
        }

        [Fact]
        public void MalformedJsonGivesANewResultAndOtherStatusesThrow()
        {
            // A 200 response with a body that cannot be parsed returns a new Reading with its
            // defaults instead of throwing.
            Reading reading = Serve(200, "{not json", a => ReadingService.Get<Reading>(a, ""), out _);
            Assert.Null(reading.name);
            Assert.Equal(-1, reading.value);

            // A status other than 200, here 404 and then 204, throws a plain Exception with the
            // message shown.
            Exception e = Assert.Throws<Exception>(() => Serve(404, "{}", a => ReadingService.Get<Reading>(a, ""), out _));
            Assert.Equal("Internal server Error", e.Message);
            Assert.Throws<Exception>(() => Serve(204, "", a => ReadingService.Get<Reading>(a, ""), out _));
        }

        [Fact]
        public void ExtensionsDoAsTheirCommentsSay()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // The invariant culture makes "2.5" parse with a dot as the decimal separator; the
            // earlier culture is put back in finally.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                Assert.Equal(2.5, "2.5".ToDouble());
                // Both unparseable text and null give 0 rather than an exception.
                Assert.Equal(0, "two".ToDouble());
                Assert.Equal(0, ((string)null).ToDouble());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            // The difference is the absolute gap, 1.5 whichever way round the values are. Equal
            // values return false.
            Assert.True(2.5.IsLesserThan(4, out double difference));
            Assert.Equal(1.5, difference);
            Assert.False(4.0.IsLesserThan(2.5, out difference));
            Assert.Equal(1.5, difference);
            Assert.False(3.0.IsLesserThan(3, out difference));

            using (Form form = new Form())
            {
                Panel panel = new Panel();
                TextBox box = new TextBox { Name = "box" };
                panel.Controls.Add(box);
                form.Controls.Add(panel);
                // With true the search goes into the panel; with false only direct children are
                // searched. A name that matches a control of the wrong type gives null.
                Assert.Same(box, form.FindControlByName<TextBox>("box", true));
                Assert.Null(form.FindControlByName<TextBox>("box", false));
                Assert.Null(form.FindControlByName<Button>("box", true));
            }

            EventHandler handler = null;
            // Calling it on a null handler raises nothing and does not throw.
            handler.BindEventHandler(this, EventArgs.Empty);
            object seen = null;
            handler += (s, e) => seen = s;
            handler.BindEventHandler(this, EventArgs.Empty);
            Assert.Same(this, seen);
            KeyEventHandler keys = (s, e) => seen = e.KeyCode;
            // The same call works with other delegate types; here the KeyEventArgs reach the
            // handler.
            keys.BindEventHandler(this, new KeyEventArgs(Keys.F5));
            Assert.Equal(Keys.F5, seen);
        }
    }
}
