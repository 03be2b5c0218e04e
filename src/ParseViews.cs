namespace RalneVio.Classes
{
    /// <summary>
    /// Handler signature raised after each view is parsed, receiving the progress so far in the
    /// event arguments.
    /// </summary>
    public delegate void ParseViewsDelegate(ParseViewsEventArgs _args);
}
