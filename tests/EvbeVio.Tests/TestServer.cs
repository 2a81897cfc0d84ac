/*
 * Provides two test doubles: an HTTP server with fixed replies and a capture of the receipt
 * printer's port. TestServer finds a free loopback port, serves requests on a background thread
 * and records each request's path and body. ReceiptPrinter listens on port 9100 while the print
 * action runs, saves the job it receives and turns it into text with ps2ascii.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace EvbeVio.Tests
{
    /// <summary>A listener on 127.0.0.1 that answers each request with the next reply and keeps what it was sent.</summary>
    public sealed class TestServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string[] replies;
        private int served;
        public readonly string Url;
        public string LastPath, LastBody;

        public TestServer(params string[] replies)
        {
            this.replies = replies;
            // Binding to port 0 lets the system choose a free port. The port is released again so
            // HttpListener can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            // Requests are served on a background thread so the test thread can make calls at the
            // same time.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            try
            {
                while (listener.IsListening)
                {
                    var context = listener.GetContext();
                    LastPath = context.Request.Url.AbsolutePath;
                    LastBody = new StreamReader(context.Request.InputStream).ReadToEnd();
                    // With two replies, request 1 gets the first, and request 2 and every later
                    // one get the second.
                    byte[] body = Encoding.UTF8.GetBytes(replies[Math.Min(served++, replies.Length - 1)]);
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (Exception) { }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    /// <summary>The CUPS queue "receipt" that .ci/run sets up sends each job to 127.0.0.1:9100; this reads one job back as text.</summary>
    public static class ReceiptPrinter
    {
        public static string Printed(Action print)
        {
            var listener = new TcpListener(IPAddress.Loopback, 9100);
            // The listener starts before printing, so the job's connection can queue until it is
            // accepted.
            listener.Start();
            try
            {
                print();
                Task<TcpClient> job = listener.AcceptTcpClientAsync();
                // After 30 seconds without a connection the capture stops with a TimeoutException.
                if (!job.Wait(TimeSpan.FromSeconds(30)))
                    throw new TimeoutException("no job reached the printer");
                string file = Path.GetTempFileName();
                using (TcpClient client = job.Result)
                using (FileStream output = File.Create(file))
                    client.GetStream().CopyTo(output);
                // The job is converted to plain text so the tests can search it for amounts and
                // numbers.
                var ps2ascii = Process.Start(new ProcessStartInfo("ps2ascii", file) { UseShellExecute = false, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 });
                string text = ps2ascii.StandardOutput.ReadToEnd();
                ps2ascii.WaitForExit();
                return text;
            }
            finally
            {
                // Runs even after a failure or timeout, so port 9100 is free for the next capture.
                listener.Stop();
            }
        }
    }
}
