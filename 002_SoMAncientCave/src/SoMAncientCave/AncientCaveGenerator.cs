namespace SoMAncientCave
{
    public class AncientCaveGenerator
    {
        /// <summary>
        /// The generator version, written into settings codes and checked when they are read back.
        /// </summary>
        public const string VERSION_NUMBER = "1.0";
    }
}
