/*
 * Scans Razor view files for JavaScript data calls and reports each call it can read as XML, using
 * plain string searches rather than a parser. ParseAllViewsInFolder walks every .cshtml file under
 * a folder and passes each one to ParseEspressoView. It then sorts the returned fragments: those
 * starting with an EspressoComponent element go into the main report, and all others go into a
 * FailedParsing section placed after them. ParseEspressoView looks for BindDataTo(, var urltoCall
 * = or a get-style CallWebApi( call, and pulls out the URL, the data key and the key fields.
 * Progress is raised through NotifyProgress once per file.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Xml.Linq;

namespace RalneVio.Classes
{
    /// <summary>
    /// Holds no state between calls apart from the event subscribers, so one instance can parse
    /// many folders.
    /// </summary>
    public class EspressoViewParser
    {
        /// <summary>
        /// Raised after each file with the running progress total; the raise is skipped when
        /// nothing is subscribed.
        /// </summary>
        public event ParseViewsDelegate NotifyProgress;

        #region Method: ParseAllViewsInFolder
        /// <summary>
        /// Returns the whole report as one XML string: one root element, every file's component
        /// elements in file order, then the FailedParsing element. Exceptions from file access or
        /// parsing are rethrown to the caller.
        /// </summary>
        public string ParseAllViewsInFolder(string FolderName)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("<?xml version=\"1.0\" encoding=\"WINDOWS-1252\"?>");
                sb.Append("<EspressoStandardDataCalls>");
                StringBuilder fp = new StringBuilder();
                fp.Append("<FailedParsing>");

                // The step is an integer division, so the total can end below 10000: with 3 files
                // the step is 3333 and the last report is 9999.
                int progress = 0;
                // Progress is scaled to 10000 in total; with 400 files each step is 25. An empty
                // folder counts as one file, so it gives an empty report.
                int step = 10000 / Math.Max(1, Directory.GetFiles(FolderName, "*.cshtml", SearchOption.AllDirectories).Length);

                // AllDirectories makes the scan include views in subfolders as well as the top
                // folder.
                foreach (string cshtmlFile in Directory.GetFiles(FolderName, "*.cshtml", SearchOption.AllDirectories))
                {
                    string result = ParseEspressoView(cshtmlFile);
                    // A failure marker ends a file's scan, so a file yields either components
                    // (possibly followed by one marker), a single marker, or an empty string.
                    // Empty strings land in the failed branch but add nothing.
                    if (result.StartsWith("<EspressoComponent "))
                    {
                        sb.Append(result);
                    }
                    else
                    {
                        fp.Append(result);
                    }

                    progress += step;

                    if (NotifyProgress != null)
                        NotifyProgress(new ParseViewsEventArgs(progress));
                }


                // The failed section is closed and then nested inside the root after all
                // components, so the root element is closed only once.
                fp.Append("</FailedParsing>");

                sb.Append(fp);
                sb.Append("</EspressoStandardDataCalls>");
                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion


        #region Method: ParseEspressoView
        /// <summary>
        /// Extracts every readable data call in one view and returns their XML fragments joined
        /// together, or an empty string when no call is found. Each pass of the loop handles one
        /// call; a pass continues the loop only when it emits a component.
        /// </summary>
        public string ParseEspressoView(string Filename)
        {
            try
            {
                StringBuilder espressoComponentXML = new StringBuilder();
                // Declared outside the loop, so in the var urltoCall and CallWebApi forms it keeps
                // whatever value the previous call left. Its first value matches the closing of a
                // '@Url.Content("...")' wrapper.
                string endQuote = @""")'";

                string cshtmlString = File.ReadAllText(Filename);
                bool moreToParse = true;
                int startPosition = 0;
                while (moreToParse)
                {
                    // The loop stops unless this pass emits a complete component.
                    moreToParse = false;
                    int urlStartPosition = 0;
                    // Fresh for each call, so key fields from one call never leak into the next.
                    List<string> keyFieldsMapped = new List<string>();

                    int oldStartPosition = startPosition;
                    // BindDataTo( is tried first. The other forms are searched only when no
                    // BindDataTo( remains after the previous match, and each search starts from
                    // oldStartPosition, so nothing before the last match is looked at again.
                    startPosition = cshtmlString.IndexOf("BindDataTo(", oldStartPosition);

                    if (startPosition == -1)
                    {
                        startPosition = cshtmlString.IndexOf(@"var urltoCall =", oldStartPosition);

                        if (startPosition > -1)
                        {
                            // The URL is taken to start just after the first double quote
                            // following the declaration. If no quote exists, the position becomes
                            // 0, and that later skips the call.
                            urlStartPosition = cshtmlString.IndexOf(@"""", startPosition) + 1;
                        }
                    }
                    else
                    {
                        // The URL is the second argument, so both quote kinds are searched from
                        // the first comma after BindDataTo(.
                        endQuote = @"""";

                        int sQuote = cshtmlString.IndexOf("'", cshtmlString.IndexOf(",", startPosition));
                        int dQuote = cshtmlString.IndexOf(endQuote, cshtmlString.IndexOf(",", startPosition));

                        // A single quote before any double quote means a single-quoted URL. In
                        // BindDataTo(g, '@Url.Content("~/api/x")', ...) the end marker becomes
                        // ")', while in BindDataTo(g, 'api/x', ...) it becomes a single quote.
                        if (sQuote > -1 && sQuote < dQuote)
                        {
                            if (cshtmlString.Substring(sQuote + 1, @"@Url.Content(""".Length) == @"@Url.Content(""")
                            {
                                endQuote = @""")'";
                            }
                            else
                            {
                                endQuote = "'";
                            }
                        }

                        // This position is used only when the wrapper search below falls back;
                        // otherwise the wrapper position replaces it.
                        urlStartPosition = cshtmlString.IndexOf(endQuote, cshtmlString.IndexOf(",", startPosition)) + 1;
                    }

                    // BindDataTo and urltoCall calls always count as reads; only CallWebApi calls
                    // are checked for their method.
                    bool isGetMethod = true;

                    if (startPosition == -1)
                    {
                        // Walks CallWebApi( occurrences until one counts as a get. Both method
                        // literals are searched from the call to the end of the file, so the
                        // nearer literal decides. If 'post' is 50 characters after the call and
                        // 'get' is 300 characters after it, the call is skipped.
                        startPosition = cshtmlString.IndexOf(@"CallWebApi(", oldStartPosition);
                        isGetMethod = false;

                        while (startPosition > -1 && !isGetMethod)
                        {
                            int getPos = cshtmlString.IndexOf("'get'", startPosition);

                            // The single-quoted literal is preferred; the double-quoted form is
                            // looked for only when no single-quoted one follows.
                            if (getPos == -1)
                            {
                                getPos = cshtmlString.IndexOf("\"get\"", startPosition);
                            }

                            int postPos = cshtmlString.IndexOf("'post'", startPosition);

                            if (postPos == -1)
                            {
                                postPos = cshtmlString.IndexOf("\"post\"", startPosition);
                            }

                            // A missing get literal always means not a get. A missing post literal
                            // with a get present always means a get.
                            isGetMethod = getPos < postPos;

                            if (getPos == -1)
                                isGetMethod = false;
                            else if (postPos == -1)
                                isGetMethod = true;

                            urlStartPosition = cshtmlString.IndexOf(@"""", startPosition) + 1;

                            // Moves past the rejected call. When none remain, startPosition
                            // becomes -1 and isGetMethod stays false, so nothing is emitted and
                            // the loop ends.
                            if (!isGetMethod)
                                startPosition = cshtmlString.IndexOf(@"CallWebApi(", startPosition + @"CallWebApi(".Length);
                        }
                    }

                    // Keeps the following searches starting inside the string when no call form
                    // was found.
                    if (startPosition < 0)
                        startPosition = 0;

                    // The '@Url.Content(" wrapper is 15 characters long. If the wrapper starts at
                    // 1150 for a call at 1000, the URL text begins at 1165.
                    int ixContent = cshtmlString.IndexOf(@"'@Url.Content(""", startPosition);
                    int contLength = @"'@Url.Content(""".Length;

                    // A wrapper more than 200 characters past the call, or none at all, is treated
                    // as belonging to another call. The URL then starts at urlStartPosition and
                    // ends at a plain double quote, unless a single-quoted URL was found.
                    if (ixContent - startPosition > 200 || ixContent == -1)
                    {
                        contLength = 0;
                        ixContent = urlStartPosition;

                        if (endQuote != "'")
                        {
                            endQuote = @"""";
                        }
                    }

                    // A zero start means no opening quote was found for the URL, so the call is
                    // dropped and the loop ends.
                    if (isGetMethod && ixContent > 0)
                    {                        
                        // The URL ends at the next end marker, so a wrapped URL excludes the
                        // closing ")' text.
                        int ixDQuote2 = cshtmlString.IndexOf(endQuote, ixContent + 1);

                        if (ixContent > 0)
                        {
                            string dataUrl = cshtmlString.Substring(ixContent + contLength, ixDQuote2 - (ixContent + contLength));
                            bool isStandardCallStructure = false;
                            string dataKey = string.Empty;

                            // The standard layout is URL, then the key as the next argument. Only
                            // whitespace, ")" or ")'" may sit between the URL's end marker and the
                            // following comma.
                            int ixComma = cshtmlString.IndexOf(',', ixDQuote2 + endQuote.Length);

                            if (ixComma > -1)
                            {
                                string betweenUrlAndComma = cshtmlString.Substring(ixDQuote2 + endQuote.Length, ixComma - (ixDQuote2 + endQuote.Length));
                                if (string.IsNullOrEmpty(betweenUrlAndComma.Trim()) || betweenUrlAndComma == ")" || betweenUrlAndComma == ")'")
                                {
                                    isStandardCallStructure = true;
                                }
                            }

                            if (isStandardCallStructure)
                            {
                                int ixdKey = cshtmlString.IndexOf(",", ixDQuote2 + endQuote.Length + 1);
                                // The data key is the text between the comma after the URL and the
                                // next comma. A "//" comment and anything after it is cut.
                                dataKey = cshtmlString.Substring(ixDQuote2 + endQuote.Length + 1, ixdKey - (ixDQuote2 + endQuote.Length) - 1);
                                if (dataKey.IndexOf("//") > -1)
                                {
                                    dataKey = dataKey.Remove(dataKey.IndexOf("//"));
                                }
                                

                                // The argument after the data key names a variable whose object
                                // literal lists the key fields.
                                int ixKeys = cshtmlString.IndexOf(",", ixdKey + 1);

                                if (ixKeys > 0)
                                {
                                    string keyMapper = cshtmlString.Substring(ixdKey + 1, ixKeys - ixdKey - 1).Trim();

                                    if (!string.IsNullOrEmpty(keyMapper))
                                    {
                                        // LastIndexOf from that comma finds the nearest
                                        // declaration of the named variable before the call's
                                        // argument list. Its text runs to the first "};".
                                        int ixKeyMapper = cshtmlString.LastIndexOf(@"var " + keyMapper + @" =", ixKeys);
                                        if (ixKeyMapper > -1)
                                        {
                                            int ixKeyMapperEnd = cshtmlString.IndexOf("};", ixKeyMapper);
                                            string keymapStr = cshtmlString.Substring(ixKeyMapper, ixKeyMapperEnd - ixKeyMapper);
                                            int startMapper = 0;
                                            // Each colon marks one property name: the word between
                                            // the preceding space and the colon. It is capitalised
                                            // and kept once. With { customerId: a, orderNo: b }
                                            // the fields are CustomerId and OrderNo; Operator,
                                            // SessionId and RawDataToPost are never kept.
                                            while (keymapStr.IndexOf(":", startMapper) > 0)
                                            {
                                                int ixMapKey = keymapStr.IndexOf(":", startMapper);
                                                int ixKeyStart = keymapStr.LastIndexOf(" ", ixMapKey);
                                                if (ixKeyStart > -1)
                                                {
                                                    string keyfield = keymapStr.Substring(ixKeyStart, ixMapKey - ixKeyStart).Trim();
                                                    if (!string.IsNullOrEmpty(keyfield))
                                                    {
                                                        keyfield = keyfield.Substring(0, 1).ToUpper() + keyfield.Substring(1);

                                                        if (keyfield != "Operator" && keyfield != "SessionId" && keyfield != "RawDataToPost" && !keyFieldsMapped.Contains(keyfield))
                                                            keyFieldsMapped.Add(keyfield);
                                                    }
                                                }
                                                startMapper = ixMapKey + 1;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // In the non-standard layout the data key comes from the nearest
                                // "var dataKey = ..." statement before the call, else the first one
                                // after it. Without one the key stays empty.
                                int ixDeclaration = cshtmlString.LastIndexOf("var dataKey = ", ixContent);
                                if (ixDeclaration == -1)
                                    ixDeclaration = cshtmlString.IndexOf("var dataKey = ", ixContent);
                                if (ixDeclaration > -1)
                                {
                                    int ixStart = ixDeclaration + "var dataKey = ".Length;
                                    int ixEnd = cshtmlString.IndexOf(";", ixStart);
                                    // The key is the raw expression up to the first semicolon, for
                                    // example "Orders_" + customerId.
                                    dataKey = cshtmlString.Substring(ixStart, ixEnd - ixStart);
                                }
                            }

                            // A key that is just the offlineData variable is replaced by the
                            // expression in that variable's declaration, found case-insensitively.
                            if (dataKey.ToUpper().Trim() == "OFFLINEDATA")
                            {
                                int ixStart = cshtmlString.ToUpper().IndexOf("VAR OFFLINEDATA = ") + "VAR OFFLINEDATA = ".Length;
                                int ixEnd = cshtmlString.IndexOf(";", ixStart);
                                dataKey = cshtmlString.Substring(ixStart, ixEnd - ixStart);
                            }
                            
                            // Both a URL and a key are required; otherwise the file gets a
                            // no-data-calls marker and the loop ends.
                            if (!string.IsNullOrEmpty(dataUrl) && !string.IsNullOrEmpty(dataKey))
                            {
                                // Extractions of 500 characters or more are reported as a bad
                                // structure rather than emitted.
                                if (dataKey.Length < 500 && dataUrl.Length < 500)
                                {
                                    // A URL without a slash gets an invalid-URL marker and ends
                                    // the scan for this file.
                                    if (dataUrl.Contains(@"/"))
                                    {
                                        espressoComponentXML.AppendFormat("<EspressoComponent Name=\"{0}\">", Path.GetFileNameWithoutExtension(Filename));
                                        // Wrapping the text in XText escapes characters such as &
                                        // and < when it is formatted into the element.
                                        espressoComponentXML.AppendFormat("<DataUrl>{0}</DataUrl>", new XText(dataUrl));

                                        string eachDataKey = dataKey;
                                        int startKeyPos = 0;
                                        bool hasSessionVars = false;
                                        StringBuilder keyFields = new StringBuilder();
                                        // Each getSessionValue("X") in the key adds KeyField X and
                                        // removes X from the mapped fields, so a field is not
                                        // listed twice. Scanning continues from the end of each
                                        // match.
                                        while (eachDataKey.IndexOf("getSessionValue(\"", startKeyPos) > -1)
                                        {
                                            int sessionValueStart = eachDataKey.IndexOf(@"getSessionValue(""", startKeyPos);
                                            int sessionValueEnd = eachDataKey.IndexOf(@""")", sessionValueStart + @"getSessionValue(""".Length);
                                            string sessionValue = eachDataKey.Substring(sessionValueStart + @"getSessionValue(""".Length, sessionValueEnd - (sessionValueStart + @"getSessionValue(""".Length));
                                            startKeyPos = sessionValueEnd;
                                            keyFields.AppendFormat("<KeyField>{0}</KeyField>", new XText(sessionValue));

                                            if (keyFieldsMapped.Contains(sessionValue))
                                                keyFieldsMapped.Remove(sessionValue);

                                            hasSessionVars = true;
                                        }

                                        // A concatenated key without session calls has each
                                        // segment after a '+' that holds no double quote treated
                                        // as a variable. "Orders_" + customerId becomes "Orders_"
                                        // +getSessionValue("CustomerId"), with KeyField
                                        // CustomerId; the leading space goes with the replaced
                                        // segment. The part before the first '+' is never treated
                                        // as a variable.
                                        if (eachDataKey.Contains("+") && !hasSessionVars)
                                        {
                                            Dictionary<string, string> fieldsMapped = new Dictionary<string, string>();
                                            
                                            int ixPos = eachDataKey.IndexOf("+");
                                            while (ixPos > -1)
                                            {
                                                int start = ixPos;
                                                ixPos = eachDataKey.IndexOf("+", start + 1);
                                                int end = ixPos;

                                                if (ixPos == -1)
                                                    end = eachDataKey.Length;

                                                string keyPart = eachDataKey.Substring(start + 1, end - start - 1);

                                                if (!keyPart.Contains("\"") && !fieldsMapped.ContainsKey(keyPart))
                                                {
                                                    string field = keyPart.Trim();
                                                    field = (field.Substring(0, 1)).ToUpper() + field.Remove(0, 1);
                                                    // Keyed by the raw segment, so a variable repeated
                                                    // in the key is rewritten and listed only once.
                                                    fieldsMapped.Add(keyPart, field);
                                                    dataKey = dataKey.Replace(keyPart, @"getSessionValue(""" + field + @""")");
                                                    keyFields.AppendFormat("<KeyField>{0}</KeyField>", new XText(field));

                                                    if (keyFieldsMapped.Contains(field))
                                                        keyFieldsMapped.Remove(field);
                                                }
                                            }
                                        }

                                        // A key read from a declaration is cut at its last "//",
                                        // as a key read from the call was cut above.
                                        if (dataKey.LastIndexOf("//") > -1)
                                            dataKey = dataKey.Remove(dataKey.LastIndexOf("//"));

                                        espressoComponentXML.AppendFormat("<DataKey>{0}</DataKey>", new XText(dataKey));

                                        // Mapped fields left over after the session fields are
                                        // removed are listed after them.
                                        foreach (string keyfield in keyFieldsMapped)
                                        {
                                            keyFields.AppendFormat("<KeyField>{0}</KeyField>", new XText(keyfield));
                                        }

                                        espressoComponentXML.Append(keyFields);

                                        espressoComponentXML.Append("</EspressoComponent>");
                                        // The next pass searches from one character past this
                                        // call's start, so the same call is not found again.
                                        startPosition++;
                                        moreToParse = true;
                                    }
                                    else
                                   {
                                        espressoComponentXML.AppendFormat("<EspressoInvalidUrl Name=\"{0}\"/>", Path.GetFileNameWithoutExtension(Filename));
                                    }
                                }
                                else
                                { 
                                    espressoComponentXML.AppendFormat("<EspressoBadStructure Name=\"{0}\"/>", Path.GetFileNameWithoutExtension(Filename));
                                }
                            }
                            else
                            {
                                espressoComponentXML.AppendFormat("<EspressoNoDataCalls Name=\"{0}\"/>", Path.GetFileNameWithoutExtension(Filename));
                            }
                        }
                    }
                }

                // Holds every component from this file, possibly followed by one failure marker,
                // or is empty.
                return espressoComponentXML.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
    }
}
