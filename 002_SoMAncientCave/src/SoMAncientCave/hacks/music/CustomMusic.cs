using System.Collections.Generic;

namespace SoMAncientCave.hacks.music
{
    public class CustomMusic
    {
        public const string SONGTYPELABEL_PALACE = "palace";

        /// <summary>
        /// One sound-driver command: the opcode and its parameters.
        /// </summary>
        public class SongCommand
        {
            public byte[] commands;
            /// <summary>
            /// Where the command came from in the source song, or -1.
            /// </summary>
            public int sourceOffset = -1;

            public SongCommand(byte[] commands)
            {
                this.commands = commands;
            }

            public SongCommand(byte[] commands, int sourceOffset)
            {
                this.commands = commands;
                this.sourceOffset = sourceOffset;
            }
        }

        /// <summary>
        /// What a song wrote: the sample ids of its sample table.
        /// </summary>
        public class EncodedSongSizeInfo
        {
            public List<ushort> sampleTable = new List<ushort>();
        }
    }
}
