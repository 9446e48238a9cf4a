namespace SoMAncientCave.hacks
{
    public class Layer3Changes
    {
        /// <summary>
        /// Start of the divide-by-ten subroutine, for JSL callers.
        /// </summary>
        public int div10SubrOffset;

        /// <summary>
        /// Writes the divide-by-ten subroutine at newCodeOffset and records where it starts. It
        /// takes the value in Y (16-bit index) with data bank 0, returns the remainder in A and
        /// leaves the quotient in $4214; the caller's register widths are kept.
        /// </summary>
        public void process(byte[] outRom, ref int newCodeOffset)
        {
            div10SubrOffset = newCodeOffset;
            byte[] code =
            {
                0x08,               // php
                0x8c, 0x04, 0x42,   // sty $4204: dividend
                0xe2, 0x20,         // sep #$20
                0xa9, 0x0a,         // lda #$0a
                0x8d, 0x06, 0x42,   // sta $4206: divisor, starts the division
                0xea, 0xea, 0xea, 0xea, 0xea, 0xea, 0xea, 0xea, // 16 cycles until the result is ready
                0x28,               // plp
                0xad, 0x16, 0x42,   // lda $4216: remainder
                0x6b,               // rtl
            };
            foreach (byte b in code)
            {
                outRom[newCodeOffset++] = b;
            }
        }
    }
}
