/*
 * Checks EspressoViewParser on small .cshtml views written to a fresh temporary folder, which
 * Dispose deletes. The folder report is XML with one EspressoComponent per data call, named after
 * its view file, followed by a FailedParsing list. The views cover BindDataTo and CallWebApi
 * calls, urltoCall and dataKey variables, and an offlineData variable. The expected results show
 * data keys rewritten into getSessionValue lookups and key fields listed per call.
 * ParseEspressoView is also run on single views and returns just their elements.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using RalneVio.Classes;
using Xunit;

namespace RalneVio.Tests
{
    public class EspressoViewParserTests : IDisposable
    {
        /// <summary>
        /// The Guid in the name keeps separate test instances from sharing a folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "views-" + Guid.NewGuid().ToString("N"));

        public EspressoViewParserTests()
        {
            Directory.CreateDirectory(Path.Combine(folder, "Inventory"));
            // The Url.Content wrapper is expected to reduce to ~/api/Customer/GetList. Customer
            // and Branch are expected as capitalised key fields, but the operator member is not.
            // The DataKey keeps the leading space of the argument text.
            Write("Customers.cshtml", "@model Espresso.Models.Customer\n<div id=\"customers\"></div>\n<script>\n" +
                "    var customerKeys = { customer: getSessionValue(\"Customer\"), branch: branchCode, operator: op };\n" +
                "    BindDataTo('#customers', '@Url.Content(\"~/api/Customer/GetList\")', \"Customer\" + getSessionValue(\"Customer\"), customerKeys, true);\n</script>\n");
            // The view is stored in a subfolder, so its presence in the report shows that the
            // folder scan goes into subdirectories. The plain variables warehouse and stockCode
            // are expected to turn into getSessionValue("Warehouse") and
            // getSessionValue("StockCode") in the DataKey.
            Write(Path.Combine("Inventory", "Stock.cshtml"), "<div id=\"stock\"></div>\n<script>\n" +
                "    var stockKeys = { warehouse: warehouse, stockCode: stockCode };\n" +
                "    BindDataTo(\"#stock\", \"/api/Inventory/GetStock\", \"Stock\" + warehouse + stockCode, stockKeys, false);\n</script>\n");
            // There is no BindDataTo call here: the urltoCall and dataKey variables alone give a
            // component, and it has no key fields.
            Write("CustomerList.cshtml", "<ul id=\"list\"></ul>\n<script>\n    var dataKey = \"CustomerList\";\n" +
                "    var urltoCall = \"/api/Customer/List\";\n    loadList(urltoCall, dataKey);\n</script>\n");
            // The view has two CallWebApi calls, yet the report is expected to hold a single
            // Customer component, built from the 'get' call to /api/Customer/Get.
            Write(Path.Combine("Inventory", "Customer.cshtml"), "<form id=\"customer\"></form>\n<script>\n" +
                "    function save() { CallWebApi(\"/api/Customer/Save\", \"Customer\", saveKeys, 'post', saved); }\n" +
                "    function load() { CallWebApi(\"/api/Customer/Get\", \"Customer\" + getSessionValue(\"Customer\"), loadKeys, 'get', show); }\n</script>\n");
            // The URL GetOrders has no /api path. This view is expected to appear under
            // FailedParsing as EspressoInvalidUrl rather than as a component.
            Write("Orders.cshtml", "<div id=\"orders\"></div>\n<script>\n    BindDataTo(\"#orders\", \"GetOrders\", orderKey, orderKeys, false);\n</script>\n");
        }

        private void Write(string name, string content)
        {
            File.WriteAllText(Path.Combine(folder, name), content);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Returns a component's children as Name:Value strings, so their order and content can be
        /// checked in one assertion. Single fails the test if the name appears twice or not at all.
        /// </summary>
        private static string[] Component(XElement report, string name)
        {
            var component = report.Elements("EspressoComponent").Single(x => (string)x.Attribute("Name") == name);
            return component.Elements().Select(x => x.Name.LocalName + ":" + x.Value).ToArray();
        }

        [Fact]
        public void ParseAllViewsInFolderReportsComponentsAndFailures()
        {
            var parser = new EspressoViewParser();
            var progress = new List<int>();
            // The expected progress runs from 2000 to 10000 in steps of 2000, one step for each of
            // the five views.
            parser.NotifyProgress += args => progress.Add(args.CurrentProgress);

            var report = XElement.Parse(parser.ParseAllViewsInFolder(folder));

            Assert.Equal(new[] { "DataUrl:~/api/Customer/GetList", "DataKey: \"Customer\" + getSessionValue(\"Customer\")", "KeyField:Customer", "KeyField:Branch" },
                Component(report, "Customers"));
            Assert.Equal(new[] { "DataUrl:/api/Inventory/GetStock", "DataKey: \"Stock\" +getSessionValue(\"Warehouse\")+getSessionValue(\"StockCode\")", "KeyField:Warehouse", "KeyField:StockCode" },
                Component(report, "Stock"));
            Assert.Equal(new[] { "DataUrl:/api/Customer/List", "DataKey:\"CustomerList\"" }, Component(report, "CustomerList"));
            Assert.Equal(new[] { "DataUrl:/api/Customer/Get", "DataKey: \"Customer\" + getSessionValue(\"Customer\")", "KeyField:Customer" },
                Component(report, "Customer"));
            Assert.Equal(4, report.Elements("EspressoComponent").Count());
            // FailedParsing is expected as the last element, after all the components.
            Assert.Equal("FailedParsing", report.Elements().Last().Name.LocalName);
            Assert.Equal("<FailedParsing><EspressoInvalidUrl Name=\"Orders\" /></FailedParsing>", report.Elements().Last().ToString(SaveOptions.DisableFormatting));
            Assert.Equal(new[] { 2000, 4000, 6000, 8000, 10000 }, progress);
        }

        [Fact]
        public void AnEmptyFolderGivesAnEmptyReport()
        {
            Directory.CreateDirectory(Path.Combine(folder, "Empty"));

            // Even with no views, the report carries the XML declaration with WINDOWS-1252
            // encoding and an empty FailedParsing element. The Empty folder sits inside the test
            // folder, so Dispose removes it too.
            Assert.Equal("<?xml version=\"1.0\" encoding=\"WINDOWS-1252\"?><EspressoStandardDataCalls><FailedParsing></FailedParsing></EspressoStandardDataCalls>",
                new EspressoViewParser().ParseAllViewsInFolder(Path.Combine(folder, "Empty")));
        }

        [Fact]
        public void EachNonStandardCallTakesTheDataKeyDeclaredForIt()
        {
            // Two functions each declare their own dataKey before their urltoCall. Each call is
            // expected to take the key declared in its own function, not the first one in the
            // file.
            Write("Lists.cshtml", "<script>\n    function customers() { var dataKey = \"Customers\";\n        var urltoCall = \"/api/Customer/List\";\n        load(urltoCall, dataKey); }\n" +
                "    function suppliers() { var dataKey = \"Suppliers\";\n        var urltoCall = \"/api/Supplier/List\";\n        load(urltoCall, dataKey); }\n</script>\n");
            // A urltoCall with no dataKey is expected to give a self-closed EspressoNoDataCalls
            // element instead of a component.
            Write("NoKey.cshtml", "<script>\n    var urltoCall = \"/api/Customer/List\";\n    load(urltoCall);\n</script>\n");

            // ParseEspressoView can return several sibling elements, so the result is wrapped in
            // <r> to make one parsable document.
            var report = XElement.Parse("<r>" + new EspressoViewParser().ParseEspressoView(Path.Combine(folder, "Lists.cshtml")) + "</r>");

            Assert.Equal(new[] { "\"Customers\"", "\"Suppliers\"" }, report.Elements().Select(x => x.Element("DataKey").Value));
            Assert.Equal("<EspressoNoDataCalls Name=\"NoKey\"/>", new EspressoViewParser().ParseEspressoView(Path.Combine(folder, "NoKey.cshtml")));
        }

        [Fact]
        public void UrlsAndKeysAreEscapedInTheReport()
        {
            // The URL contains & and the key contains angle brackets. XElement.Parse succeeds only
            // if both were escaped, and Value gives the text back unescaped. The plain variable
            // text becomes getSessionValue("Text").
            Write("Search.cshtml", "<script>\n    BindDataTo(\"#found\", \"/api/Search?text=a&max=5\", \"<Search>\" + text, null, false);\n</script>\n");

            var component = XElement.Parse(new EspressoViewParser().ParseEspressoView(Path.Combine(folder, "Search.cshtml")));

            Assert.Equal("/api/Search?text=a&max=5", component.Element("DataUrl").Value);
            Assert.Equal(" \"<Search>\" +getSessionValue(\"Text\")", component.Element("DataKey").Value);
        }

        [Fact]
        public void ParseEspressoViewResolvesAnOfflineDataKey()
        {
            // The call passes the variable offlineData as its key. The expected DataKey is the
            // expression assigned to that variable, and Customer is expected as its key field.
            Write("Offline.cshtml", "<script>\n    var offlineData = \"Orders\" + getSessionValue(\"Customer\");\n" +
                "    BindDataTo(\"#orders\", \"/api/Order/List\", offlineData, null, false);\n</script>\n");

            Assert.Equal("<EspressoComponent Name=\"Offline\"><DataUrl>/api/Order/List</DataUrl><DataKey>\"Orders\" + getSessionValue(\"Customer\")</DataKey>" +
                "<KeyField>Customer</KeyField></EspressoComponent>", new EspressoViewParser().ParseEspressoView(Path.Combine(folder, "Offline.cshtml")));
        }

        [Fact]
        public void EachDataCallListsOnlyItsOwnKeyFields()
        {
            // The view makes two calls with separate key objects. The first call is expected to
            // list Warehouse, BinCode and Bin, with Warehouse only once although it appears in
            // both the key string and the key object. The second lists ShelfCode and Shelf, so no
            // field crosses over from the other call.
            Write("Bins.cshtml", "<script>\n    var binKeys = { warehouse: warehouse, bin: binCode };\n" +
                "    BindDataTo(\"#bins\", \"/api/Inventory/GetBins\", \"Bins\" + warehouse + binCode, binKeys, false);\n" +
                "    var shelfKeys = { shelf: shelfCode };\n" +
                "    BindDataTo(\"#shelves\", \"/api/Inventory/GetShelves\", \"Shelves\" + shelfCode, shelfKeys, false);\n</script>\n");

            var report = XElement.Parse("<r>" + new EspressoViewParser().ParseEspressoView(Path.Combine(folder, "Bins.cshtml")) + "</r>");

            Assert.Equal(new[] { "Warehouse", "BinCode", "Bin" }, report.Elements().First().Elements("KeyField").Select(x => x.Value));
            Assert.Equal(new[] { "ShelfCode", "Shelf" }, report.Elements().Last().Elements("KeyField").Select(x => x.Value));
        }
    }
}
