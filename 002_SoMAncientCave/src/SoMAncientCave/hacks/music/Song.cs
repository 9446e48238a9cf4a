using SoMAncientCave.logging;

namespace SoMAncientCave.hacks.music
{
    /// <summary>
    /// A song that converts itself into the game's sound-driver commands and writes itself, with
    /// its tables, into the ROM image.
    /// </summary>
    public abstract class Song
    {
        public abstract string getName();
        public abstract string[] getType();
        public abstract int getNumSamples();
        public abstract byte[] getEchoStuff();
        public abstract CustomMusic.EncodedSongSizeInfo process(byte[] outRom, ref int offset, SongExpansionInfo info, ImportedSnesSamples extraSamples);

        protected void debugLog(string message, string category)
        {
            LoggingService.logDebug(message, category);
        }
    }
}
