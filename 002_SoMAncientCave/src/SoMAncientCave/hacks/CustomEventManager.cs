namespace SoMAncientCave.hacks
{
    /// <summary>
    /// Hands out the custom event numbers to new event routines, and writes each routine's 24-bit
    /// address into the custom event table, three bytes a number.
    /// </summary>
    public class CustomEventManager
    {
        private static int[] customEventNumbers = { 13, 24, 25 };
        private byte[] outRom;
        private int eventTableOffset;
        private int numRegistered = 0;

        public CustomEventManager(byte[] outRom, int eventTableOffset)
        {
            this.outRom = outRom;
            this.eventTableOffset = eventTableOffset;
        }

        public void registerNewEvent(int routineOffset)
        {
            int slot = eventTableOffset + customEventNumbers[numRegistered++] * 3;
            outRom[slot] = (byte)routineOffset;
            outRom[slot + 1] = (byte)(routineOffset >> 8);
            outRom[slot + 2] = (byte)((routineOffset >> 16) + 0xC0);
        }
    }
}
