/*
 * Produces an application name that no existing application in the SYSPRO instance already uses,
 * and can first turn a free-text description into a usable name. SanitizeAppName optionally runs
 * the input through SanitizeEspressoDescription. It then lists existing applications through the
 * ESPQRY business object and compares names case-insensitively, ignoring surrounding spaces. While
 * a match exists, it appends an increasing counter to the starting name.
 */
using System;
using SYSPROInstanceLibrary;
using System.Text;
using System.Xml.Linq;
using System.Linq;
using System.Text.RegularExpressions;

namespace RalneVio.Classes.EspressoDuplicates
{
    public class EspressoDuplicates
    {
        public string SanitizeAppName(SYSPROInstance sysproClient, string ApplicationName, bool DescriptionGiven = false)
        {
            try
            {
                if (DescriptionGiven)
                {
                    ApplicationName = SanitizeEspressoDescription(ApplicationName);
                }

                // Counter numbers the candidate names; it is always appended to OriginalAppName,
                // so candidates run "Sales1", "Sales2" rather than "Sales12".
                int Counter = 1;
                bool ItemExists = false;
                string OriginalAppName = ApplicationName;

                // The loop ends once no row matches; despite its name, ItemExists becomes true
                // only when the candidate is free. Each pass sends the query again. Example: with
                // "Sales" and "Sales1" taken, "Sales" returns "Sales2".
                while (ItemExists == false)
                {
                    var sbQry = new StringBuilder();
                    sbQry.Append("<Query>");
                    sbQry.Append("<Key>");
                    sbQry.Append("<FileType>AL</FileType>");
                    sbQry.Append("</Key>");
                    sbQry.Append("</Query>");

                    var result = sysproClient.CallBusinessObjectQuery("ESPQRY", sbQry.ToString());
                    // The response must contain Query and Application elements; otherwise the
                    // chained Element calls return null and the next access throws.
                    var response = XDocument.Parse(result).Element("Query").Element("Application").Elements("Row");
                    if (response.Where(item => item.Element("Name").Value.ToUpper().Trim() == ApplicationName.ToUpper().Trim()).Count() == 0)
                    {
                        ItemExists = true;
                    }
                    else
                    {
                        ApplicationName = OriginalAppName + Counter.ToString();
                        Counter++;
                    }
                }

                return ApplicationName;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static string SanitizeEspressoDescription(string InputDescription)
        {
            try
            {
                if (String.IsNullOrEmpty(InputDescription))
                {
                    return string.Empty;
                }
                else
                {
                    // Each whitespace or listed punctuation character becomes one underscore, e.g.
                    // "Stock Take (v.2)" becomes "Stock_Take__v_2_". Null or empty input yields an
                    // empty string.
                    return Regex.Replace(InputDescription, @"[\s\\\?\+&%\/\$\^#\@\|\*\(\)\[\]\.:;'\-]", "_");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
