using System;

namespace SoMAncientCave
{
    public class CharacterPaletteRandomizer
    {
        /// <summary>
        /// A colour with 8-bit channels, read from and packed back into the game's 15-bit colours
        /// (5 bits a channel, red lowest).
        /// </summary>
        public class CharacterColor
        {
            public int r, g, b;

            /// <summary>
            /// Reads the two-byte little-endian colour at offset.
            /// </summary>
            public void fromRom(byte[] rom, int offset)
            {
                int value = rom[offset] | (rom[offset + 1] << 8);
                r = (value & 0x1F) * 8;
                g = ((value >> 5) & 0x1F) * 8;
                b = ((value >> 10) & 0x1F) * 8;
            }

            /// <summary>
            /// Adds to each channel, clamped to 0..255.
            /// </summary>
            public void add(int dr, int dg, int db)
            {
                r = Math.Max(0, Math.Min(255, r + dr));
                g = Math.Max(0, Math.Min(255, g + dg));
                b = Math.Max(0, Math.Min(255, b + db));
            }

            /// <summary>
            /// The 15-bit colour with its two bytes swapped: writing the high byte of this value
            /// first and then the low byte stores the colour in the order fromRom reads.
            /// </summary>
            public UInt16 RomValue
            {
                get
                {
                    int value = (r >> 3) | ((g >> 3) << 5) | ((b >> 3) << 10);
                    return (UInt16)(((value & 0xFF) << 8) | (value >> 8));
                }
            }
        }
    }
}
