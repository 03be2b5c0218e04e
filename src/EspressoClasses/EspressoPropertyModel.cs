/*
 * Plain data holder pairing a property name with its description text.
 */
namespace RalneVio.Classes.EspressoClasses
{
    public class EspressoPropertyModel
    {
        public string Name { get; set; }

        public string Description { get; set; }
    }
}
