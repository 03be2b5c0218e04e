namespace RalneVio.Classes.Javascript
{
    /// <summary>
    /// Three parsing switches that the only constructor requires: ignore warnings, fix warnings and
    /// minify the outer scope. All three remain settable afterwards.
    /// </summary>
    public class JsParseOptions
    {
        public bool IgnoreWarnings { get; set; }
        public bool FixWarnings { get; set; }
        public bool MinifyOuterScope { get; set; }

        public JsParseOptions(bool ignoreWarnings, bool fixWarnings, bool minifyOuterScope)
        {
            IgnoreWarnings = ignoreWarnings;
            FixWarnings = fixWarnings;
            MinifyOuterScope = minifyOuterScope;
        }
    }
}
