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

            var expected = "{\"name\":\"Widget\",\"qty\":3,\"price\":2.5,\"active\":true,\"note\":null,\"tags\":[\"a\",\"b\"],\"bin\":{\"code\":\"B1\"}}";
            Assert.Equal(expected, json.ToJson());

            dynamic values = json.Dynamic;
            Assert.Equal(3, (int)values.qty.Value());
            Assert.Equal(2.5, (double)values.price.Value());
            Assert.True((bool)values.active.Value());
            Assert.Null(values.note.Value());
            Assert.Equal("B1", (string)values.bin.code.Value());
            Assert.False((bool)values.missing.Exists());

            var xml = Json.XmlFromJson("Root", json);
            Assert.Equal("<Root><name>Widget</name><qty value=\"Y\">3</qty><price value=\"Y\">2.5</price><active value=\"Y\">true</active>" +
                "<note value=\"Y\">null</note><tags array=\"Y\"><tags>a</tags><tags>b</tags></tags><bin><code>B1</code></bin></Root>",
                xml.ToString(SaveOptions.DisableFormatting));
            Assert.Equal("{\"Root\":" + expected + "}", Json.JsonFromXml(xml).ToJson());
        }

        [Fact]
        public void ArrayRootBecomesRepeatedItems()
        {
            var json = Json.Parse("[1, [\"x\"], {}]");

            Assert.Equal("[1,[\"x\"],{}]", json.ToJson());
            Assert.Equal("<List array=\"Y\"><Row value=\"Y\">1</Row><Row array=\"Y\"><Item>x</Item></Row><Row /></List>",
                Json.XmlFromJson("List", json, "Row").ToString(SaveOptions.DisableFormatting));
        }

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
