/*
 * Runs EspressoModelParser against a local MetadataWebService that serves components.json. Each
 * test sends an XML request for one or several components and checks the XML or error text that
 * comes back. xUnit creates a new instance of the class for each test, so each test gets its own
 * service on a fresh port: the constructor starts it and Dispose stops it.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using MetadataWeb;
using RalneVio.Classes;
using Xunit;

namespace RalneVio.Tests
{
    public class EspressoModelParserTests : IDisposable
    {
        private readonly string baseAddress;
        private readonly MetadataWebService service;

        public EspressoModelParserTests()
        {
            var port = FreePort();
            baseAddress = "http://127.0.0.1:" + port;
            // components.json is read from the test output folder, so it has to be copied there
            // with the build.
            service = new MetadataWebService(port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "components.json"));
            service.Start();
        }

        public void Dispose()
        {
            service.Stop();
        }

        /// <summary>
        /// Binding to port 0 makes the system pick an unused port. The listener is stopped at once
        /// so that the service can bind the same port.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Builds the request document handed to the parser: the service's base address, one id or
        /// a comma-separated list of ids, and a company element.
        /// </summary>
        private static XDocument Request(string baseAddress, string componentId)
        {
            return new XDocument(new XElement("EspressoFunction",
                new XElement("BaseAddress", baseAddress), new XElement("ComponentId", componentId), new XElement("BELMEVELCompany", "EDU1")));
        }

        /// <summary>
        /// These are the two search-warehouse properties expected after the 005032 model's own
        /// properties. Their descriptions are written without CDATA, unlike the properties that
        /// come from the service.
        /// </summary>
        private const string Warehouse = "<Property><Name>SearchWarehouse</Name><Description>Search warehouse code</Description></Property>" +
            "<Property><Name>SearchWarehouseName</Name><Description>Search warehouse description</Description></Property>";

        [Fact]
        public void GetPropertiesInModelAddsWarehouseFieldsToStockComponents()
        {
            var parser = new EspressoModelParser();

            // 005032 gets the two search-warehouse properties appended after its own three, while
            // 005010 comes back with only its own three.
            Assert.Equal("<EspressoModel><ComponentId><![CDATA[005032]]></ComponentId><ComponentType><![CDATA[Query]]></ComponentType><ModelProperties>" +
                "<Property><Name>StockCode</Name><Description><![CDATA[Stock code]]></Description></Property>" +
                "<Property><Name>Warehouse</Name><Description><![CDATA[Warehouse]]></Description></Property>" +
                "<Property><Name>QtyOnHand</Name><Description><![CDATA[Quantity on hand]]></Description></Property>" +
                Warehouse + "</ModelProperties></EspressoModel>", parser.GetPropertiesInModel(Request(baseAddress, "005032")));
            Assert.Equal("<EspressoModel><ComponentId><![CDATA[005010]]></ComponentId><ComponentType><![CDATA[Query]]></ComponentType><ModelProperties>" +
                "<Property><Name>Customer</Name><Description><![CDATA[Customer code]]></Description></Property>" +
                "<Property><Name>Name</Name><Description><![CDATA[Customer name]]></Description></Property>" +
                "<Property><Name>Balance</Name><Description><![CDATA[Account balance]]></Description></Property>" +
                "</ModelProperties></EspressoModel>", parser.GetPropertiesInModel(Request(baseAddress, "005010")));
        }

        [Fact]
        public void GetPropertiesInModelsReturnsEachComponent()
        {
            // Two ids in one request give a wrapper whose EspressoModel children follow the order
            // of the request, not numeric order: 005025 comes before 005010.
            var models = XElement.Parse(new EspressoModelParser().GetPropertiesInModels(Request(baseAddress, "005025,005010")));

            Assert.Equal(new[] { "005025", "005010" }, models.Elements("EspressoModel").Select(x => (string)x.Element("ComponentId")));
            Assert.Equal(new[] { "Bin", "Warehouse" }, models.Elements("EspressoModel").First().Descendants("Name").Select(x => x.Value));
            Assert.Equal(3, models.Elements("EspressoModel").Last().Descendants("Property").Count());
        }

        [Fact]
        public void FailuresComeBackAsErrors()
        {
            var parser = new EspressoModelParser();

            // An error from the service comes back as text starting with "ERROR: " rather than as
            // an exception. For a list, a single unknown id makes the whole answer that one error.
            Assert.Equal("ERROR: Component 999999 was not found", parser.GetPropertiesInModel(Request(baseAddress, "999999")));
            Assert.Equal("ERROR: Component 999999 was not found", parser.GetPropertiesInModels(Request(baseAddress, "005010,999999")));
            // A freshly freed port has nothing listening on it, so the HTTP call itself fails, and
            // that failure also becomes "ERROR: " text.
            Assert.StartsWith("ERROR: ", parser.GetPropertiesInModel(Request("http://127.0.0.1:" + FreePort(), "005032")));
        }
    }
}
