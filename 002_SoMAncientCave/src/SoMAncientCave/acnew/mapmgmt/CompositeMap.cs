namespace SoMAncientCave.acnew.mapmgmt
{
    /// <summary>
    /// A map made by a generator, the value type of the generators' result dictionaries.
    /// </summary>
    public class CompositeMap
    {
    }
}
