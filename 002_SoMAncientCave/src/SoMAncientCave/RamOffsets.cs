namespace SoMAncientCave
{
    /// <summary>
    /// Work-RAM addresses (24-bit, bank 7E) that the hacks keep their own state in.
    /// </summary>
    public class RamOffsets
    {
        /// <summary>
        /// StatusGlow: three per-character bytes each, indexed by character.
        /// </summary>
        public static int STATUSGLOW_STATUS_BYTE_1 = 0x7EFA00;
        public static int STATUSGLOW_STATUS_BYTE_2 = 0x7EFA03;
    }
}
