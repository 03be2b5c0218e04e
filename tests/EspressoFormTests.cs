/*
 * Checks that EspressoForm.GetForm recovers a form from Razor view text: the @model type, the
 * query-form name, the display groups with their members, and the text that ToString writes back.
 * Two smaller views cover a field placed before any display group and a view with no query form.
 */
using System.Linq;
using RalneVio.Classes;
using Xunit;

namespace RalneVio.Tests
{
    public class EspressoFormTests
    {
        [Fact]
        public void GetFormRecoversModelFormAndGroups()
        {
            // The view mixes a title block, HTML and two display groups. The expected members show
            // that both display and editable item pairs are collected, and that a nested path such
            // as m.Address.City keeps its dots.
            var view = "@model Espresso.Models.Customer\r\n@{\r\n    ViewBag.Title = \"Customer\";\r\n}\r\n<h2>Customer</h2>\r\n" +
                "@using (Html.EspressoBeginDataBoundQueryForm(\"CustomerQuery\"))\r\n{\r\n    <div class=\"groups\">\r\n" +
                "    @using (Html.EspressoBeginDisplayGroup(\"General\", \"General details\"))\r\n    {\r\n" +
                "        @Html.EspressoDisplayItemPairFor(m => m.Name)\r\n        @Html.EspressoEditableItemPairFor(m => m.Address.City)\r\n    }\r\n" +
                "    @using (Html.EspressoBeginDisplayGroup(\"Credit\", \"Credit control\"))\r\n    {\r\n" +
                "        @Html.EspressoDisplayItemPairFor(m => m.CreditLimit)\r\n    }\r\n    </div>\r\n}\r\n";

            var form = EspressoForm.GetForm(view);

            Assert.Equal("Espresso.Models.Customer", form.ModelName);
            Assert.Equal("CustomerQuery", form.Name);
            Assert.Equal(new[] { "General", "Credit" }, form.Groups.Select(x => x.Name));
            Assert.Equal(new[] { "General details", "Credit control" }, form.Groups.Select(x => x.Description));
            Assert.Equal(new[] { "Name", "Address.City" }, form.Groups[0].Members);
            Assert.Equal(new[] { "CreditLimit" }, form.Groups[1].Members);
            // In the expected ToString text, the @ signs, the title block and the HTML are gone,
            // and double quotes become single quotes. Both item-pair kinds are written as
            // EspressoItemPairFor, nesting is indented with tabs, a blank line follows each group,
            // and lines end in \r\n.
            Assert.Equal("model Espresso.Models.Customer\r\nusing (Html.EspressoBeginDataBoundQueryForm('CustomerQuery'))\r\n{\r\n" +
                "\tusing (Html.EspressoBeginDisplayGroup('General', 'General details'))\r\n\t{\r\n" +
                "\t\tHtml.EspressoItemPairFor(m => m.Name)\r\n\t\tHtml.EspressoItemPairFor(m => m.Address.City)\r\n\t}\r\n\r\n" +
                "\tusing (Html.EspressoBeginDisplayGroup('Credit', 'Credit control'))\r\n\t{\r\n" +
                "\t\tHtml.EspressoItemPairFor(m => m.CreditLimit)\r\n\t}\r\n\r\n}", form.ToString());
        }

        [Fact]
        public void GetFormKeepsAFieldBeforeAnyDisplayGroup()
        {
            // Lines end in \n only here, while the first test uses \r\n, so GetForm is expected to
            // handle either line ending.
            var form = EspressoForm.GetForm("@model Espresso.Models.Customer\n@using (Html.EspressoBeginDataBoundQueryForm(\"Q\"))\n{\n" +
                "    @Html.EspressoDisplayItemPairFor(m => m.Customer)\n    @using (Html.EspressoBeginDisplayGroup(\"General\", \"General details\"))\n    {\n" +
                "        @Html.EspressoDisplayItemPairFor(m => m.Name)\n    }\n}\n");

            // A field before the first display group lands in a group of its own whose Name is
            // null, and that group comes ahead of the named ones.
            Assert.Equal(new string[] { null, "General" }, form.Groups.Select(x => x.Name));
            Assert.Equal(new[] { "Customer" }, form.Groups[0].Members);
            Assert.Equal(new[] { "Name" }, form.Groups[1].Members);
        }

        [Fact]
        public void GetFormWithoutQueryFormKeepsTheModelName()
        {
            // A plain Html.BeginForm is not a query form, so Name stays null and no groups are
            // found, yet ModelName is still read from the @model line.
            var form = EspressoForm.GetForm("@model Espresso.Models.Order\n<div>@Model.OrderNumber</div>\n@using (Html.BeginForm()) { }\n");

            Assert.Equal("Espresso.Models.Order", form.ModelName);
            Assert.Null(form.Name);
            Assert.Empty(form.Groups);
        }
    }
}
