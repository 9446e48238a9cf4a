using System.Collections.Generic;

namespace SoMAncientCave.hacks.music
{
    /// <summary>
    /// Samples imported into the ROM image, by name; the importer of the samples fills it.
    /// </summary>
    public class ImportedSnesSamples
    {
        public Dictionary<string, int> sampleNums = new Dictionary<string, int>();

        /// <summary>
        /// The sample number the sample imported under this name got.
        /// </summary>
        public int lookup(string name)
        {
            return sampleNums[name];
        }
    }
}
