namespace RalneVio.Classes
{
    /// <summary>
    /// Handler signature raised once views have been parsed, receiving their results in the event
    /// arguments.
    /// </summary>
    public delegate void ParseViewsDelegate(ParseViewsEventArgs _args);
}
