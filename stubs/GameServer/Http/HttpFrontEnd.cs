// Stand-in for the game's HTTP servers (config address, storage, accounts, tracking, purchase check), their front end.
// A small HTTP/1.1 server on 127.0.0.1: requests in absolute form (as a proxy gets them from http_proxy) and in
// origin form with a Host header, bodies by Content-Length, keep-alive and Connection: close.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DDay.Server
{
    public class HttpMessage
    {
        public string Method;

        /// <summary>Host named by the request (absolute URI or Host header), lower case, without the port.</summary>
        public string Host;
        public int Port;

        /// <summary>Path, still escaped, and the query without '?'.</summary>
        public string Path;
        public string Query;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = new byte[0];

        public string BodyText
        {
            get { return Encoding.UTF8.GetString(Body); }
        }

        /// <summary>The query's parameters, unescaped ('+' stays '+': the client escapes with EscapeDataString).</summary>
        public Dictionary<string, string> QueryParameters()
        {
            var parameters = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (var pair in (Query ?? string.Empty).Split('&'))
            {
                if (pair.Length == 0)
                    continue;
                var equals = pair.IndexOf('=');
                var name = equals < 0 ? pair : pair.Substring(0, equals);
                var value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
                parameters[Uri.UnescapeDataString(name)] = Uri.UnescapeDataString(value);
            }
            return parameters;
        }
    }

    public class HttpAnswer
    {
        public int Status = 200;
        public string ContentType = "text/plain; charset=utf-8";
        public byte[] Body = new byte[0];
        public string Note;

        public static HttpAnswer Text(string text, string note = null, string contentType = "text/plain; charset=utf-8")
        {
            return new HttpAnswer { Body = Encoding.UTF8.GetBytes(text ?? string.Empty), ContentType = contentType, Note = note };
        }

        public static HttpAnswer Json(string json, string note = null)
        {
            return Text(json, note, "application/json; charset=utf-8");
        }

        public static HttpAnswer NotFound(string note)
        {
            return new HttpAnswer { Status = 404, Body = Encoding.UTF8.GetBytes("not found"), Note = note };
        }
    }

    public class HttpFrontEnd
    {
        readonly Func<HttpMessage, HttpAnswer> _handler;
        readonly Action<string> _log;
        readonly LoopbackListener _listener;
        readonly List<Socket> _clients = new List<Socket>();

        public HttpFrontEnd(Func<HttpMessage, HttpAnswer> handler, Action<string> log)
        {
            _handler = handler;
            _log = log;
            _listener = new LoopbackListener("http", Accepted);
        }

        public int Port
        {
            get { return _listener.Port; }
        }

        public void Start(int port)
        {
            _listener.Start(port);
        }

        void Accepted(Socket client)
        {
            lock (_clients)
                _clients.Add(client);
            new Thread(() => Serve(client)) { IsBackground = true, Name = "http" }.Start();
        }

        void Serve(Socket client)
        {
            try
            {
                client.ReceiveTimeout = 30000;
                var stream = new NetworkStream(client);
                while (!_listener.Stopping)
                {
                    var request = Read(stream);
                    if (request == null)
                        break;
                    HttpAnswer answer;
                    try
                    {
                        answer = _handler(request);
                    }
                    catch (Exception e)
                    {
                        answer = new HttpAnswer { Status = 500, Body = Encoding.UTF8.GetBytes(e.Message), Note = "failed: " + e.Message };
                    }
                    string connection;
                    var close = request.Headers.TryGetValue("Connection", out connection) && connection.Equals("close", StringComparison.OrdinalIgnoreCase);
                    Write(stream, answer, close);
                    _log(string.Format("http {0} http://{1}{2}{3}{4} -> {5}{6}", request.Method, request.Host,
                        request.Port == 80 ? string.Empty : ":" + request.Port, request.Path,
                        string.IsNullOrEmpty(request.Query) ? string.Empty : "?" + Shorten(request.Query), answer.Status,
                        answer.Note == null ? string.Empty : " " + answer.Note));
                    if (close)
                        break;
                }
            }
            catch (Exception)
            {
            }
            lock (_clients)
                _clients.Remove(client);
            client.Close();
        }

        static string Shorten(string text)
        {
            return text.Length <= 80 ? text : text.Substring(0, 77) + "...";
        }

        static string ReadLine(Stream stream)
        {
            var bytes = new List<byte>();
            while (true)
            {
                var b = stream.ReadByte();
                if (b < 0)
                    return bytes.Count == 0 ? null : Encoding.ASCII.GetString(bytes.ToArray());
                if (b == '\n')
                    break;
                bytes.Add((byte)b);
                if (bytes.Count > 65536)
                    throw new InvalidDataException("header line too long");
            }
            if (bytes.Count > 0 && bytes[bytes.Count - 1] == '\r')
                bytes.RemoveAt(bytes.Count - 1);
            return Encoding.ASCII.GetString(bytes.ToArray());
        }

        static byte[] ReadExactly(Stream stream, int count)
        {
            var data = new byte[count];
            var read = 0;
            while (read < count)
            {
                var n = stream.Read(data, read, count - read);
                if (n <= 0)
                    throw new EndOfStreamException();
                read += n;
            }
            return data;
        }

        /// <summary>Reads one request, or null at the end of the connection.</summary>
        HttpMessage Read(NetworkStream stream)
        {
            var line = ReadLine(stream);
            while (line != null && line.Length == 0)
                line = ReadLine(stream);
            if (line == null)
                return null;
            var parts = line.Split(' ');
            if (parts.Length < 3)
                throw new InvalidDataException("bad request line: " + line);
            var request = new HttpMessage { Method = parts[0].ToUpperInvariant() };
            for (var header = ReadLine(stream); !string.IsNullOrEmpty(header); header = ReadLine(stream))
            {
                var colon = header.IndexOf(':');
                if (colon > 0)
                    request.Headers[header.Substring(0, colon).Trim()] = header.Substring(colon + 1).Trim();
            }

            var target = parts[1];
            string authority;
            if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
            {
                var rest = target.Substring(7);
                var slash = rest.IndexOf('/');
                authority = slash < 0 ? rest : rest.Substring(0, slash);
                target = slash < 0 ? "/" : rest.Substring(slash);
            }
            else
            {
                request.Headers.TryGetValue("Host", out authority);
            }
            authority = authority ?? string.Empty;
            var portSeparator = authority.LastIndexOf(':');
            int port = 80;
            if (portSeparator > 0 && int.TryParse(authority.Substring(portSeparator + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out port))
                authority = authority.Substring(0, portSeparator);
            else
                port = 80;
            request.Host = authority.ToLowerInvariant();
            request.Port = port;
            var question = target.IndexOf('?');
            request.Path = question < 0 ? target : target.Substring(0, question);
            request.Query = question < 0 ? string.Empty : target.Substring(question + 1);

            string expect;
            if (request.Headers.TryGetValue("Expect", out expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
            {
                var go = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                stream.Write(go, 0, go.Length);
            }
            string length;
            if (request.Headers.TryGetValue("Content-Length", out length))
            {
                request.Body = ReadExactly(stream, int.Parse(length, CultureInfo.InvariantCulture));
            }
            return request;
        }

        static readonly Dictionary<int, string> Reasons = new Dictionary<int, string>
        {
            { 200, "OK" }, { 400, "Bad Request" }, { 403, "Forbidden" }, { 404, "Not Found" }, { 405, "Method Not Allowed" }, { 500, "Internal Server Error" }
        };

        static void Write(Stream stream, HttpAnswer answer, bool close)
        {
            string reason;
            Reasons.TryGetValue(answer.Status, out reason);
            var head = string.Format(CultureInfo.InvariantCulture,
                "HTTP/1.1 {0} {1}\r\nContent-Type: {2}\r\nContent-Length: {3}\r\nConnection: {4}\r\n\r\n",
                answer.Status, reason ?? "Status", answer.ContentType, answer.Body.Length, close ? "close" : "keep-alive");
            var bytes = Encoding.ASCII.GetBytes(head);
            var all = new byte[bytes.Length + answer.Body.Length];
            bytes.CopyTo(all, 0);
            answer.Body.CopyTo(all, bytes.Length);
            stream.Write(all, 0, all.Length);
            stream.Flush();
        }

        public void Stop()
        {
            _listener.Stop();
            Socket[] open;
            lock (_clients)
                open = _clients.ToArray();
            foreach (var client in open)
                client.Close();
        }
    }
}
