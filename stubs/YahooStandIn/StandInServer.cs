// Stand-in HTTP server: accepts proxy requests ("GET http://host/path HTTP/1.1") and plain ones on 127.0.0.1,
// and hands each to the site that answers it.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace YahooStandIn
{
    public class StandInServer
    {
        private readonly YahooSite site;
        private TcpListener listener;

        public StandInServer(YahooSite site)
        {
            this.site = site;
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        /// <summary>
        /// Starts listening on 127.0.0.1; port 0 picks a free one.
        /// </summary>
        public void Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Thread thread = new Thread(acceptLoop);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void acceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                // a thread of its own: the callers may hold every thread of the pool while they wait for answers
                Thread worker = new Thread(() => serve(client));
                worker.IsBackground = true;
                worker.Start();
            }
        }

        private void serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    string[] requestLine = readLine(stream).Split(' ');
                    if (requestLine.Length < 2)
                        return; // the client left before its request
                    string host = null;
                    int contentLength = 0;
                    bool expectContinue = false;
                    string header;
                    while ((header = readLine(stream)).Length > 0)
                    {
                        int colon = header.IndexOf(':');
                        string name = header.Substring(0, colon).Trim();
                        string value = header.Substring(colon + 1).Trim();
                        if (name.Equals("Host", StringComparison.OrdinalIgnoreCase))
                            host = value;
                        else if (name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                            contentLength = int.Parse(value);
                        else if (name.Equals("Expect", StringComparison.OrdinalIgnoreCase) && value.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                            expectContinue = true;
                    }
                    if (expectContinue)
                    {
                        byte[] continueLine = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                        stream.Write(continueLine, 0, continueLine.Length);
                    }
                    // Only Content-Length sets the size of the body here. A chunked request body,
                    // which HTTP/1.1 servers must accept, is not read, so such a request is
                    // answered as if it had no body.
                    byte[] body = new byte[contentLength];
                    for (int read = 0, got; read < contentLength; read += got)
                    {
                        if ((got = stream.Read(body, read, contentLength - read)) == 0)
                            return; // the client left before its body
                    }

                    string target = requestLine[1];
                    Uri url = target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ? new Uri(target) : new Uri("http://" + host + target);
                    SiteAnswer answer = site.Answer(url, Encoding.UTF8.GetString(body));

                    byte[] content = Encoding.UTF8.GetBytes(answer.Text);
                    // Each connection carries one request and is closed after the answer, as the
                    // Connection: close header tells the client; a persistent connection is never
                    // kept open for further requests.
                    string head = string.Format("HTTP/1.1 {0} {1}\r\nContent-Type: {2}\r\nContent-Length: {3}\r\nConnection: close\r\nProxy-Connection: close\r\n\r\n",
                        answer.Status, answer.Status == 200 ? "OK" : "Not Found", answer.ContentType, content.Length);
                    byte[] headBytes = Encoding.ASCII.GetBytes(head);
                    stream.Write(headBytes, 0, headBytes.Length);
                    stream.Write(content, 0, content.Length);
                }
                catch (IOException)
                {
                }
            }
        }

        private static string readLine(Stream stream)
        {
            StringBuilder line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
            {
                if (b != '\r')
                    line.Append((char)b);
            }
            return line.ToString();
        }
    }
}
