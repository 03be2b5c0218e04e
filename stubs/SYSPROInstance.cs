// Stand-in for the ERP system's instance library (SYSPROInstanceLibrary): the ERP system is a
// host program and is not rebuilt here. It holds a list of application names and answers the one
// business-object query the library makes of it.
using System;
using System.Linq;
using System.Xml.Linq;

namespace SYSPROInstanceLibrary
{
    public class SYSPROInstance
    {
        private readonly string[] _applicationNames;

        public SYSPROInstance(params string[] applicationNames)
        {
            _applicationNames = applicationNames;
        }

        /// <summary>
        /// ESPQRY for FileType AL lists the held applications as Query/Application/Row/Name; any
        /// other query throws.
        /// </summary>
        public string CallBusinessObjectQuery(string businessObject, string xmlIn)
        {
            var fileType = XDocument.Parse(xmlIn).Descendants("FileType").Select(x => x.Value).FirstOrDefault();
            if (businessObject != "ESPQRY" || fileType != "AL")
            {
                throw new NotSupportedException("Business object " + businessObject + " is not held by this stand-in");
            }

            return new XElement("Query",
                new XElement("Application", _applicationNames.Select(name => new XElement("Row", new XElement("Name", name))))).ToString();
        }
    }
}
