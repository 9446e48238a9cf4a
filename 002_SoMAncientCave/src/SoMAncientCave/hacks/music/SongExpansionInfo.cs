namespace SoMAncientCave.hacks.music
{
    /// <summary>
    /// Where the song and sample tables lie in the ROM image, and the next free song and sample
    /// numbers, which the songs advance as they write themselves.
    /// </summary>
    public class SongExpansionInfo
    {
        public int songOffsetsOffset;
        public int sampleTablesOffset;
        public int workingSongNum;
        public int sampleOffsetsOffset;
        public int sampleFrequenciesOffset;
        public int sampleLoopsOffset;
        public int sampleOtherOffset;
        public int workingSampleNum;
    }
}
