// Stand-in for the Customer Data Service, the web service that no longer exists: a small SOAP 1.1
// server on an HttpListener that answers the seven operations the client sends, keeps jobs and
// data sources in memory and geocodes against gazetteer.csv beside it (kind, name, latitude,
// longitude). Every request must carry the account's user name and password (Basic).
// Usage: CustomerDataService.exe http://127.0.0.1:8089/ <user name> <password>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

namespace CustomerDataServiceStub
{
    public class Server : IDisposable
    {
        private const string NS = "http://s.mappoint.net/mappoint-30/";
        private const string HEADER = "EntityID,AddressLine,PrimaryCity,Subdivision,PostalCode,CountryRegion,Phone,Latitude,Longitude,MatchCode";

        private class Job
        {
            public string State = "CompletedSuccess";
            public string DataSourceName;
            public MemoryStream Upload;
            public string File;
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly string prefix;
        private readonly string authorization;
        // "PostalCode:98052" or "City:Redmond" -> "latitude,longitude"
        private readonly Dictionary<string, string> places = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Job> jobs = new Dictionary<string, Job>();
        private readonly Dictionary<string, string[]> dataSources = new Dictionary<string, string[]>();

        public Server(string prefix, string userName, string password)
        {
            this.prefix = prefix;
            authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password));
            foreach (string line in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "gazetteer.csv")))
            {
                string[] fields = line.Split(',');
                places[fields[0] + ":" + fields[1]] = fields[2] + "," + fields[3];
            }
            listener.Prefixes.Add(prefix);
        }

        public static void Main(string[] args)
        {
            using (Server server = new Server(args[0], args[1], args[2]))
            {
                server.Start();
                Console.WriteLine("Customer Data Service stand-in listening on " + args[0]);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; } // stopped
                    Handle(context);
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            string body;
            if (context.Request.Headers["Authorization"] != authorization)
            {
                response.StatusCode = 401;
                response.AddHeader("WWW-Authenticate", "Basic realm=\"CustomerDataService\"");
                body = "";
            }
            else if (context.Request.HttpMethod == "GET")
            {
                Job job;
                string jobID = context.Request.Url.Segments[context.Request.Url.Segments.Length - 1];
                response.StatusCode = jobs.TryGetValue(jobID, out job) && job.File != null ? 200 : 404;
                body = response.StatusCode == 200 ? job.File : "";
            }
            else
            {
                XmlDocument request = new XmlDocument();
                request.Load(context.Request.InputStream);
                XmlElement call = (XmlElement)request.GetElementsByTagName("Body", "http://schemas.xmlsoap.org/soap/envelope/")[0].FirstChild;
                string content;
                try
                {
                    string result = Call(call.LocalName, name => call[name, NS]);
                    content = "<" + call.LocalName + "Response xmlns=\"" + NS + "\">"
                        + (result == null ? "" : "<" + call.LocalName + "Result>" + SecurityElement.Escape(result) + "</" + call.LocalName + "Result>")
                        + "</" + call.LocalName + "Response>";
                }
                catch (ApplicationException ex)
                {
                    response.StatusCode = 500;
                    content = "<soap:Fault><faultcode>soap:Client</faultcode><faultstring>" + SecurityElement.Escape(ex.Message) + "</faultstring></soap:Fault>";
                }
                response.ContentType = "text/xml; charset=utf-8";
                body = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                    + content + "</soap:Body></soap:Envelope>";
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        // Runs one operation on its parameters; the result is the text of its Result element, or
        // null for none. An unknown job or data source is a fault.
        private string Call(string operation, Func<string, XmlElement> parameter)
        {
            switch (operation)
            {
                case "StartUpload":
                    return NewJob(new Job { State = "Loading", DataSourceName = parameter("specification")["DataSourceName", NS].InnerText, Upload = new MemoryStream() });
                case "UploadData":
                    {
                        Job job = FindJob(parameter("jobID").InnerText);
                        byte[] chunk = Convert.FromBase64String(parameter("buffer").InnerText);
                        job.Upload.Position = long.Parse(parameter("bytesPreviouslyUploaded").InnerText);
                        job.Upload.Write(chunk, 0, chunk.Length);
                        return job.Upload.Length.ToString();
                    }
                case "FinishUpload":
                    {
                        Job job = FindJob(parameter("jobID").InnerText);
                        string[] rows = Encoding.ASCII.GetString(job.Upload.ToArray()).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                        dataSources[job.DataSourceName] = rows.Skip(1).ToArray(); // after the header
                        job.State = "CompletedSuccess";
                        return null;
                    }
                case "GetJobState":
                    return FindJob(parameter("jobID").InnerText).State;
                case "StartDownload":
                    {
                        StringBuilder file = new StringBuilder("<encoding name='ISO-8859-1'>\r\n" + HEADER + "\r\n");
                        foreach (string row in FindDataSource(parameter("specification")["DataSourceName", NS].InnerText))
                        {
                            file.Append(Geocode(row.Split(','))).Append("\r\n");
                        }
                        return NewJob(new Job { File = file.ToString() });
                    }
                case "GetDownloadFileURL":
                    {
                        string jobID = parameter("jobID").InnerText;
                        if (FindJob(jobID).File == null) throw new ApplicationException("Job '" + jobID + "' has no download file.");
                        return prefix + "download/" + jobID;
                    }
                case "DeleteDataSource":
                    {
                        string name = parameter("DataSourceName").InnerText;
                        FindDataSource(name);
                        dataSources.Remove(name);
                        return NewJob(new Job());
                    }
                default:
                    throw new ApplicationException("Unknown operation '" + operation + "'.");
            }
        }

        // The first seven upload fields, then latitude, longitude and the match code: Good for a
        // known postal code, Imprecise for a known city, else Bad.
        private string Geocode(string[] fields)
        {
            string point;
            string matchCode = "Good";
            if (!places.TryGetValue("PostalCode:" + fields[4], out point))
            {
                matchCode = places.TryGetValue("City:" + fields[2], out point) ? "Imprecise" : "Bad";
            }
            return string.Join(",", fields, 0, 7) + "," + (point ?? ",") + "," + matchCode;
        }

        private string NewJob(Job job)
        {
            string jobID = "job" + (jobs.Count + 1);
            jobs.Add(jobID, job);
            return jobID;
        }

        private Job FindJob(string jobID)
        {
            Job job;
            if (!jobs.TryGetValue(jobID, out job)) throw new ApplicationException("Unknown job '" + jobID + "'.");
            return job;
        }

        private string[] FindDataSource(string name)
        {
            string[] rows;
            if (!dataSources.TryGetValue(name, out rows)) throw new ApplicationException("Unknown data source '" + name + "'.");
            return rows;
        }
    }
}
