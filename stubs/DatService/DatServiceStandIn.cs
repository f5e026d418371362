// Web service stand-in (not the vendor's service): answers the program's SOAP 1.1 calls over HTTP
// on a loopback port. CheckVersion answers whether the version it is sent is at least the newest
// version given on the command line; LogError appends each report to the reports file, writes its
// screenshot beside it, and prints the report.
//
// Usage: mono DatServiceStandIn.exe <port> <newest version> <reports file>
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace DatServiceStandIn
{
    public static class Program
    {
        private const string ServiceNamespace = "http://www.ellatia.com";
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

        public static void Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("Usage: DatServiceStandIn.exe <port> <newest version> <reports file>");
                Environment.Exit(2);
            }
            Version newest = new Version(args[1]);
            string reports = Path.GetFullPath(args[2]);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://localhost:{0}/", args[0]));
            listener.Start();
            Console.WriteLine("Listening on http://localhost:{0}/ with newest version {1}", args[0], newest);
            int reportCount = 0;
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string reply;
                try
                {
                    XmlDocument request = new XmlDocument();
                    request.Load(context.Request.InputStream);
                    XmlNamespaceManager names = new XmlNamespaceManager(request.NameTable);
                    names.AddNamespace("s", SoapNamespace);
                    names.AddNamespace("d", ServiceNamespace);
                    XmlElement call = (XmlElement)request.SelectSingleNode("/s:Envelope/s:Body/*", names);
                    if (call.LocalName == "CheckVersion")
                    {
                        Version sent = new Version(call.SelectSingleNode("d:version", names).InnerText);
                        reply = string.Format("<CheckVersionResponse xmlns=\"{0}\"><CheckVersionResult>{1}</CheckVersionResult></CheckVersionResponse>",
                            ServiceNamespace, sent >= newest ? "true" : "false");
                    }
                    else if (call.LocalName == "LogError")
                    {
                        reportCount++;
                        XmlNode shot = call.SelectSingleNode("d:screenshot", names);
                        string shotFile = "none";
                        if (shot != null && shot.InnerText.Length > 0)
                        {
                            shotFile = string.Format("{0}.{1}.png", reports, reportCount);
                            File.WriteAllBytes(shotFile, Convert.FromBase64String(shot.InnerText));
                        }
                        string text = string.Format("=== Report {0} received {1:u}, screenshot: {2}{3}{4}{3}",
                            reportCount, DateTime.UtcNow, shotFile, Environment.NewLine, call.SelectSingleNode("d:report", names).InnerText);
                        File.AppendAllText(reports, text);
                        Console.Write(text);
                        reply = string.Format("<LogErrorResponse xmlns=\"{0}\" />", ServiceNamespace);
                    }
                    else
                        throw new InvalidOperationException("Unknown operation " + call.LocalName);
                }
                catch (Exception ex)
                {
                    context.Response.StatusCode = 500;
                    reply = string.Format("<s:Fault><faultcode>s:Client</faultcode><faultstring>{0}</faultstring></s:Fault>", SecurityElement(ex.Message));
                }
                byte[] body = Encoding.UTF8.GetBytes(string.Format("<s:Envelope xmlns:s=\"{0}\"><s:Body>{1}</s:Body></s:Envelope>", SoapNamespace, reply));
                context.Response.KeepAlive = false;
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private static string SecurityElement(string text)
        {
            return System.Security.SecurityElement.Escape(text);
        }
    }
}
