// Stand-in for the metadata web service (an outside server that can't be had here). It answers
// GET /api/MetadataWeb/GetPropertiesInComponent?ComponentId=X and
// GET /api/MetadataWeb/GetPropertiesInComponents?ComponentIds=X,Y on 127.0.0.1 with the
// components held in a JSON data file, such as components.json beside this file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace MetadataWeb
{
    public class MetadataWebService
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, Component> _components;

        public MetadataWebService(int port, string dataFile)
        {
            _components = JsonConvert.DeserializeObject<List<Component>>(File.ReadAllText(dataFile)).ToDictionary(x => x.ComponentId);
            _listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        }

        /// <summary>
        /// Usage: MetadataWeb.exe port dataFile. Serves until the process is stopped.
        /// </summary>
        public static void Main(string[] args)
        {
            new MetadataWebService(int.Parse(args[0]), args[1]).Start();
            Console.WriteLine("Metadata web service stand-in on http://127.0.0.1:{0}/ (Ctrl+C stops it)", args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }

                using (var response = context.Response)
                {
                    var query = context.Request.QueryString;
                    object answer;
                    switch (context.Request.Url.AbsolutePath)
                    {
                        case "/api/MetadataWeb/GetPropertiesInComponent":
                            answer = Find(query["ComponentId"]);
                            break;
                        case "/api/MetadataWeb/GetPropertiesInComponents":
                            answer = (query["ComponentIds"] ?? "").Split(',').Select(Find).ToList();
                            break;
                        default:
                            response.StatusCode = 404;
                            continue;
                    }

                    var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
                    response.ContentType = "application/json";
                    response.OutputStream.Write(body, 0, body.Length);
                }
            }
        }

        private Component Find(string componentId)
        {
            Component component;
            if (componentId != null && _components.TryGetValue(componentId, out component))
            {
                return component;
            }
            return new Component { ErrorMessage = "Component " + componentId + " was not found" };
        }

        public class Component
        {
            public string ComponentId { get; set; }
            public string ComponentType { get; set; }
            public List<Property> Properties { get; set; }
            public string ErrorMessage { get; set; }
        }

        public class Property
        {
            public string Name { get; set; }
            public string Description { get; set; }
        }
    }
}
