using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using RalneVio.Classes.Json;

namespace RalneVio.Classes.EspressoClasses
{
    /// <summary>
    /// Calls the Espresso web services under one base address and parses their JSON answers.
    /// </summary>
    public class EspressoCalls
    {
        private readonly string _baseAddress;

        public EspressoCalls(string baseAddress)
        {
            _baseAddress = baseAddress;
        }

        /// <summary>
        /// Sends the key values as the URL-encoded query string; a failed call throws.
        /// </summary>
        public IJson CallWebApi(string apiPath, string method, NameValueCollection keyValues)
        {
            var query = string.Join("&", keyValues.AllKeys.Select(key => Uri.EscapeDataString(key) + "=" + Uri.EscapeDataString(keyValues[key])));
            var request = WebRequest.Create(_baseAddress + apiPath + "?" + query);
            request.Method = method;

            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return Json.Json.Parse(reader.ReadToEnd());
            }
        }
    }
}
