/*
 * Checks the Json parser: writing compact JSON back out, reading values through the dynamic view,
 * and round trips through XML with XmlFromJson and JsonFromXml. Other tests cover an array root,
 * empty containers, names that are not valid XML names, culture-independent number reading, and
 * malformed input that must throw.
 */
using System;
using System.Xml.Linq;
using RalneVio.Classes.Json;
using Xunit;

namespace RalneVio.Tests
{
    public class JsonTests
    {
        [Fact]
        public void ParsesWritesAndConvertsThroughXml()
        {
            var json = Json.Parse("{ \"name\": \"Widget\", \"qty\": 3, \"price\": 2.5, \"active\": true, \"note\": null,\n  \"tags\": [\"a\", \"b\"], \"bin\": { \"code\": \"B1\" } }");

            // ToJson drops all whitespace and keeps the members in their original order.
            var expected = "{\"name\":\"Widget\",\"qty\":3,\"price\":2.5,\"active\":true,\"note\":null,\"tags\":[\"a\",\"b\"],\"bin\":{\"code\":\"B1\"}}";
            Assert.Equal(expected, json.ToJson());

            dynamic values = json.Dynamic;
            Assert.Equal(3, (int)values.qty.Value());
            Assert.Equal(2.5, (double)values.price.Value());
            Assert.True((bool)values.active.Value());
            Assert.Null(values.note.Value());
            Assert.Equal("B1", (string)values.bin.code.Value());
            // A missing member can still be reached through the dynamic view, where Exists reports
            // false instead of throwing.
            Assert.False((bool)values.missing.Exists());

            var xml = Json.XmlFromJson("Root", json);
            // In the XML, strings become plain elements, while numbers, booleans and null get
            // value="Y". Arrays get array="Y" with one child per item, each named after the array,
            // and nested objects become nested elements.
            Assert.Equal("<Root><name>Widget</name><qty value=\"Y\">3</qty><price value=\"Y\">2.5</price><active value=\"Y\">true</active>" +
                "<note value=\"Y\">null</note><tags array=\"Y\"><tags>a</tags><tags>b</tags></tags><bin><code>B1</code></bin></Root>",
                xml.ToString(SaveOptions.DisableFormatting));
            // JsonFromXml keeps the root element as a member, so the round trip wraps the original
            // object under "Root".
            Assert.Equal("{\"Root\":" + expected + "}", Json.JsonFromXml(xml).ToJson());
        }

        [Fact]
        public void ArrayRootBecomesRepeatedItems()
        {
            var json = Json.Parse("[1, [\"x\"], {}]");

            Assert.Equal("[1,[\"x\"],{}]", json.ToJson());
            // The third argument names the items of the root array, here Row. The items of a
            // nested array fall back to Item, and an empty object is marked object="Y".
            Assert.Equal("<List array=\"Y\"><Row value=\"Y\">1</Row><Row array=\"Y\"><Item>x</Item></Row><Row object=\"Y\" /></List>",
                Json.XmlFromJson("List", json, "Row").ToString(SaveOptions.DisableFormatting));
        }

        [Fact]
        public void EmptyArraysEmptyObjectsAndAnyNameSurviveXml()
        {
            // Names with a space or a leading digit, nested empty arrays and empty objects must
            // all come back unchanged, so whatever XmlFromJson does to them, JsonFromXml has to
            // undo.
            var json = "{\"a\":[[]],\"b\":{},\"c\":[{}],\"first name\":1,\"2nd\":[\"x\"]}";

            var xml = Json.XmlFromJson("R", Json.Parse(json));

            Assert.Equal("{\"R\":" + json + "}", Json.JsonFromXml(xml).ToJson());
        }

        [Fact]
        public void NumbersAreReadInvariantlyAndBeyondInt()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // German culture writes decimals with a comma, yet 2.5 must still be read as 2.5. The
            // id is larger than int.MaxValue, so it must come back as a long. The finally block
            // restores the culture for the other tests.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                dynamic values = Json.Parse("{\"price\": 2.5, \"id\": 12345678901, \"delta\": -3}").Dynamic;

                Assert.Equal(2.5, (double)values.price.Value());
                Assert.Equal(12345678901L, (long)values.id.Value());
                Assert.Equal(-3, (int)values.delta.Value());
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Each input breaks JSON in one way: a missing colon, an unquoted name, an unclosed array,
        /// a missing comma, and an unknown literal. The last case shows that a bare string is not
        /// accepted as a document.
        /// </summary>
        [Theory]
        [InlineData("{\"a\" 1}")]
        [InlineData("{a: 1}")]
        [InlineData("[1, 2")]
        [InlineData("[1 2]")]
        [InlineData("{\"a\": yes}")]
        [InlineData("\"text\"")]
        public void BadInputThrows(string input)
        {
            Assert.ThrowsAny<Exception>(() => Json.Parse(input));
        }
    }
}
