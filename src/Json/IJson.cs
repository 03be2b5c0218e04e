/*
 * Contract for objects that serialize themselves to a JSON string and expose an object through
 * Dynamic.
 */
namespace RalneVio.Classes.Json
{
    public interface IJson
    {
        string ToJson();

        object Dynamic { get; }
    }
}
