namespace SoMAncientCave.hacks
{
    public class WattsWeaponLevelFix
    {
        public WattsWeaponLevelFix() { }

        /// <summary>
        /// Injects some code that will prevent the game from resetting the weapon levels when entering a control point.
        /// </summary>
        /// <param name="rom">Rom contents.</param>
        /// <param name="newCodeOffset">Ref to offset where injected code starts.</param>
        public void process(byte[] rom, ref int newCodeOffset)
        {
            //leaving cutscene codepath
            rom[0x7c20] = 0x22;
            rom[0x7c21] = (byte)(newCodeOffset);
            rom[0x7c22] = (byte)(newCodeOffset >> 8);
            // The three bytes after 0x22 are the target, low byte first, with 0xC0 added to the
            // bank. For example, offset 0x201234 is written as 34 12 E0.
            rom[0x7c23] = (byte)(((newCodeOffset >> 16)) + 0xC0);
            //new injected code
            rom[newCodeOffset++] = 0x9F;
            rom[newCodeOffset++] = 0xE8;
            rom[newCodeOffset++] = 0xE1;
            rom[newCodeOffset++] = 0x7E;
            rom[newCodeOffset++] = 0x9F;
            rom[newCodeOffset++] = 0xE3;
            rom[newCodeOffset++] = 0xE1;
            rom[newCodeOffset++] = 0x7E;

            // Final byte 0x6b returns to the patched call site.
            rom[newCodeOffset++] = 0x6b;

        }
    }
}
