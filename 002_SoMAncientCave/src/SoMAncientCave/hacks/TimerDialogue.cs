/*
 * Emits three 65816 routines into the ROM image at newCodeOffset and registers each start offset
 * with the custom event manager. Two of them read a 16-bit argument from bank $C9 script data
 * through the cursor word at $7EA1D1. They treat it as an address in bank $7E and write the value
 * stored there as decimal digits into the buffer starting at $7EA22F. The third formats the four
 * bytes at $7ECF18-$7ECF1B as digit pairs with separator bytes in that same buffer. Every digit
 * comes from a JSL to layer3.div10SubrOffset: the remainder returns in A and the quotient is read
 * from $4214, and $B5 is added to each digit before it is stored.
 */
namespace SoMAncientCave.hacks
{
    // prints current timer to dialogue box
    public class TimerDialogue
    {
        /// <summary>
        /// The emission order is the 16-bit printer, then the 32-bit printer, then the timer
        /// formatter. newCodeOffset ends just past the timer formatter's RTL.
        /// </summary>
        public void process(byte[] outRom, ref int newCodeOffset, Layer3Changes layer3, CustomEventManager customEventManager)
        {
            // Each offset is captured before its routine is written, so it is that routine's first
            // byte.
            int routineOffsetFor24 = newCodeOffset;
            print16BitValueToDialogue(outRom, ref newCodeOffset, layer3);
            int routineOffsetFor25 = newCodeOffset;
            print32BitValueToDialogue(outRom, ref newCodeOffset, layer3);
            int routineOffsetFor13 = newCodeOffset;
            // Registration runs in the order 13, 24, 25, which differs from the order the code was
            // emitted.
            customEventManager.registerNewEvent(routineOffsetFor13);
            customEventManager.registerNewEvent(routineOffsetFor24);
            customEventManager.registerNewEvent(routineOffsetFor25);

            // Read once here and reused for all four JSL operands below.
            int div10SubrOffset = layer3.div10SubrOffset;

            // LDA #$00 / PHA / PLB sets the data bank to 0, so the absolute operands $4207 and
            // $4214 reach the hardware registers. STZ $4207 then clears that register before any
            // division.
            outRom[newCodeOffset++] = 0xa9;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x48;
            outRom[newCodeOffset++] = 0xab;
            outRom[newCodeOffset++] = 0x9c;
            outRom[newCodeOffset++] = 0x07;
            outRom[newCodeOffset++] = 0x42;
            // REP #$20 / LDA #$0000 / TAY / SEP #$20 zeroes the accumulator's hidden high byte.
            // Later TAY transfers after 8-bit loads therefore give the divider a Y with a zero
            // high byte.
            outRom[newCodeOffset++] = 0xc2;
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0xa9;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0xa8;
            outRom[newCodeOffset++] = 0xe2;
            outRom[newCodeOffset++] = 0x20;

            // LDA $7ECF18 / TAY / JSL divide-by-ten, then add $B5 to the remainder and push it.
            // The quotient from $4214 also gets $B5 and goes to $7EA22F, and the popped remainder
            // goes to $7EA230. For example, 42 writes 4+$B5, then 2+$B5.
            outRom[newCodeOffset++] = 0xaf;
            outRom[newCodeOffset++] = 0x18;
            outRom[newCodeOffset++] = 0xcf;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0xa8;
            outRom[newCodeOffset++] = 0x22;
            // The JSL operand is low, middle and bank byte of the offset, with $C0 added to the
            // bank byte. A file offset of 0x201234 therefore becomes $E0:1234.
            outRom[newCodeOffset++] = (byte)div10SubrOffset;
            outRom[newCodeOffset++] = (byte)(div10SubrOffset >> 8);
            outRom[newCodeOffset++] = (byte)((div10SubrOffset >> 16) + 0xc0);
            outRom[newCodeOffset++] = 0x18;
            outRom[newCodeOffset++] = 0x69;
            outRom[newCodeOffset++] = 0xb5;
            outRom[newCodeOffset++] = 0x48;
            outRom[newCodeOffset++] = 0xad;
            outRom[newCodeOffset++] = 0x14;
            outRom[newCodeOffset++] = 0x42;
            outRom[newCodeOffset++] = 0x18;
            outRom[newCodeOffset++] = 0x69;
            outRom[newCodeOffset++] = 0xb5;
            outRom[newCodeOffset++] = 0x8f;
            outRom[newCodeOffset++] = 0x2f;
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0x68;
            outRom[newCodeOffset++] = 0x8f;
            outRom[newCodeOffset++] = 0x30;
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0x7e;
            // Fixed separator byte $C5 follows the first pair, at $7EA231.
            outRom[newCodeOffset++] = 0xa9;
            outRom[newCodeOffset++] = 0xc5;
            outRom[newCodeOffset++] = 0x8f;
            outRom[newCodeOffset++] = 0x31;
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0x7e;

            // Same steps for $7ECF19: digits at $7EA232-$7EA233, then separator $C5 at $7EA234.
            outRom[newCodeOffset++] = 0xaf;
            outRom[newCodeOffset++] = 0x19;
            outRom[newCodeOffset++] = 0xcf;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0xa8;
            outRom[newCodeOffset++] = 0x22;
            outRom[newCodeOffset++] = (byte)div10SubrOffset;
            outRom[newCodeOffset++] = (byte)(div10SubrOffset >> 8);
            outRom[newCodeOffset++] = (byte)((div10SubrOffset >> 16) + 0xc0);
            outRom[newCodeOffset++] = 0x18;
            outRom[newCodeOffset++] = 0x69;
            outRom[newCodeOffset++] = 0xb5;
            outRom[newCodeOffset++] = 0x48;
            outRom[newCodeOffset++] = 0xad;
            outRom[newCodeOffset++] = 0x14;
            outRom[newCodeOffset++] = 0x42;
            outRom[newCodeOffset++] = 0x18;
            outRom[newCodeOffset++] = 0x69;
            outRom[newCodeOffset++] = 0xb5;
            outRom[newCodeOffset++] = 0x8f;
            outRom[newCodeOffset++] = 0x32;
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0x68;
            outRom[newCodeOffset++] = 0x8f;
            outRom[newCodeOffset++] = 0x33;
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0xa9;
            outRom[newCodeOffset++] = 0xc5;
            outRom[newCodeOffset++] = 0x8f;
            outRom[newCodeOffset++] = 0x34;
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0x7e;

            // Same steps for $7ECF1A into $7EA235-$7EA236, but the separator stored at $7EA237 is
            // $BF.
            outRom[newCodeOffset++] = 0xaf;
            outRom[newCodeOffset++] = 0x1a;
            outRom[newCodeOffset++] = 0xcf;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0xa8;
            outRom[newCodeOffset++] = 0x22;
            outRom[newCodeOffset++] = (byte)div10SubrOffset;
            outRom[newCodeOffset++] = (byte)(div10SubrOffset >> 8);
            outRom[newCodeOffset++] = (byte)((div10SubrOffset >> 16) + 0xc0);
            outRom[newCodeOffset++] = 0x18;
            outRom[newCodeOffset++] = 0x69;
            outRom[newCodeOffset++] = 0xb5;
            outRom[newCodeOffset++] = 0x48;
            outRom[newCodeOffset++] = 0xad;
            outRom[newCodeOffset++] = 0x14;
            outRom[newCodeOffset++] = 0x42;
            outRom[newCodeOffset++] = 0x18;
            outRom[newCodeOffset++] = 0x69;
            outRom[newCodeOffset++] = 0xb5;
            outRom[newCodeOffset++] = 0x8f;
            outRom[newCodeOffset++] = 0x35;
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0x68;
            outRom[newCodeOffset++] = 0x8f;
            outRom[newCodeOffset++] = 0x36;
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0xa9;
            outRom[newCodeOffset++] = 0xbf;
            outRom[newCodeOffset++] = 0x8f;
            outRom[newCodeOffset++] = 0x37;
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0x7e;

            // $7ECF1B is scaled before printing. v/2 goes to $7ECF1C and v/8 to $7ECF1D as
            // scratch, then v + v/2 + v/8 is summed in 8 bits. No CLC precedes the ADCs, so the
            // bit shifted out by the last LSR is added too. v = 32 gives 32+16+4 = 52, while v =
            // 36 gives 36+18+1+4 = 59.
            outRom[newCodeOffset++] = 0xaf;
            outRom[newCodeOffset++] = 0x1b;
            outRom[newCodeOffset++] = 0xcf;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0x48;
            outRom[newCodeOffset++] = 0x4a;
            outRom[newCodeOffset++] = 0x8f;
            outRom[newCodeOffset++] = 0x1c;
            outRom[newCodeOffset++] = 0xcf;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0x4a;
            outRom[newCodeOffset++] = 0x4a;
            outRom[newCodeOffset++] = 0x8f;
            outRom[newCodeOffset++] = 0x1d;
            outRom[newCodeOffset++] = 0xcf;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0x68;
            outRom[newCodeOffset++] = 0x6f;
            outRom[newCodeOffset++] = 0x1c;
            outRom[newCodeOffset++] = 0xcf;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0x6f;
            outRom[newCodeOffset++] = 0x1d;
            outRom[newCodeOffset++] = 0xcf;
            outRom[newCodeOffset++] = 0x7e;
            // The scaled sum is split into two digits at $7EA238-$7EA239 using the same
            // divide-and-offset steps.
            outRom[newCodeOffset++] = 0xa8;
            outRom[newCodeOffset++] = 0x22;
            outRom[newCodeOffset++] = (byte)div10SubrOffset;
            outRom[newCodeOffset++] = (byte)(div10SubrOffset >> 8);
            outRom[newCodeOffset++] = (byte)((div10SubrOffset >> 16) + 0xc0);
            outRom[newCodeOffset++] = 0x18;
            outRom[newCodeOffset++] = 0x69;
            outRom[newCodeOffset++] = 0xb5;
            outRom[newCodeOffset++] = 0x48;
            outRom[newCodeOffset++] = 0xad;
            outRom[newCodeOffset++] = 0x14;
            outRom[newCodeOffset++] = 0x42;
            outRom[newCodeOffset++] = 0x18;
            outRom[newCodeOffset++] = 0x69;
            outRom[newCodeOffset++] = 0xb5;
            outRom[newCodeOffset++] = 0x8f;
            outRom[newCodeOffset++] = 0x38;
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0x68;
            outRom[newCodeOffset++] = 0x8f;
            outRom[newCodeOffset++] = 0x39;
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0x7e;

            // Zero byte at $7EA23A ends the text after the last pair.
            outRom[newCodeOffset++] = 0xa9;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x8f;
            outRom[newCodeOffset++] = 0x3a;
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0x7e;

            // Sets the data bank to $7E before RTL, since it was switched to 0 at the start.
            outRom[newCodeOffset++] = 0xa9;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0x48;
            outRom[newCodeOffset++] = 0xab;
            outRom[newCodeOffset++] = 0x6b;
        }

        /// <summary>
        /// Emits a routine that prints a 16-bit value as up to five decimal digits. They are
        /// right-aligned in $7EA22F-$7EA233, with a zero byte at $7EA234. Slots to the left of the
        /// number keep the fill byte $80.
        /// </summary>
        private void print16BitValueToDialogue(byte[] outRom, ref int newCodeOffset, Layer3Changes layer3)
        {
            int div10SubrOffset = layer3.div10SubrOffset;

            // Terminator first, at $7EA234, just past the five digit slots.
            outRom[newCodeOffset++] = 0xa9;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x8f;
            outRom[newCodeOffset++] = 0x34;
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0x7e;

            // All five slots are preset to $80, and the loop overwrites only the slots it reaches.
            // A value of 305 fills just $7EA231-$7EA233.
            outRom[newCodeOffset++] = 0xa9;
            outRom[newCodeOffset++] = 0x80;
            outRom[newCodeOffset++] = 0x8f;
            outRom[newCodeOffset++] = 0x2f;
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0x8f;
            outRom[newCodeOffset++] = 0x30;
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0x8f;
            outRom[newCodeOffset++] = 0x31;
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0x8f;
            outRom[newCodeOffset++] = 0x32;
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0x8f;
            outRom[newCodeOffset++] = 0x33;
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0x7e;

            // PHX saves X for the exit's PLX. In 16-bit A the cursor is read, X becomes cursor+1,
            // and cursor+2 is stored back. LDA $C90000,X then reads the argument word from the two
            // bytes after the cursor position. That word is used as a bank-$7E address, and the
            // value found there is pushed for the loop.
            outRom[newCodeOffset++] = 0xda;
            outRom[newCodeOffset++] = 0xc2;
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0xaf;
            outRom[newCodeOffset++] = 0xd1;
            outRom[newCodeOffset++] = 0xa1;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0x1a;
            outRom[newCodeOffset++] = 0xaa;
            outRom[newCodeOffset++] = 0x1a;
            outRom[newCodeOffset++] = 0x8f;
            outRom[newCodeOffset++] = 0xd1;
            outRom[newCodeOffset++] = 0xa1;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0xbf;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0xc9;
            outRom[newCodeOffset++] = 0xaa;
            outRom[newCodeOffset++] = 0xbf;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0x48;
            // LDX #$A233 starts at the rightmost slot; digits are produced least significant first
            // and move left.
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0x33;
            outRom[newCodeOffset++] = 0xa2;

            // Loop head. Each pass sets data bank 0, clears $4207, pulls the pending 16-bit value
            // into Y and divides in 8-bit A. The backward BRA lands here, so the body up to that
            // BRA must fit in a signed 8-bit displacement.
            int loopStartOffset = newCodeOffset;
            outRom[newCodeOffset++] = 0xe2;
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0xa9;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x48;
            outRom[newCodeOffset++] = 0xab;
            outRom[newCodeOffset++] = 0x9c;
            outRom[newCodeOffset++] = 0x07;
            outRom[newCodeOffset++] = 0x42;
            outRom[newCodeOffset++] = 0xc2;
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0xa9;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0xa8;
            outRom[newCodeOffset++] = 0x68;
            outRom[newCodeOffset++] = 0xa8;
            outRom[newCodeOffset++] = 0xe2;
            outRom[newCodeOffset++] = 0x20;
            // Remainder plus $B5 is stored at $7E0000,X, then DEX moves one slot left.
            outRom[newCodeOffset++] = 0x22;
            outRom[newCodeOffset++] = (byte)div10SubrOffset;
            outRom[newCodeOffset++] = (byte)(div10SubrOffset >> 8);
            outRom[newCodeOffset++] = (byte)((div10SubrOffset >> 16) + 0xc0);
            outRom[newCodeOffset++] = 0x18;
            outRom[newCodeOffset++] = 0x69;
            outRom[newCodeOffset++] = 0xb5;
            outRom[newCodeOffset++] = 0x9f;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0xca;
            // CPX #$A22E ends after five digits, and BEQ +$0A jumps straight to the exit.
            // Otherwise a zero quotient exits via BEQ +3, and a nonzero one is pushed as the next
            // value. For 305, digits 5, 0, 3 land at $7EA233, $7EA232, $7EA231. A value of 0 still
            // writes one digit.
            outRom[newCodeOffset++] = 0xe0;
            outRom[newCodeOffset++] = 0x2e;
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0xf0;
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0xc2;
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0xad;
            outRom[newCodeOffset++] = 0x14;
            outRom[newCodeOffset++] = 0x42;
            outRom[newCodeOffset++] = 0xf0;
            outRom[newCodeOffset++] = 0x03;
            outRom[newCodeOffset++] = 0x48;
            // The displacement counts from the byte after the two-byte BRA. This loop spans 46
            // bytes, so the difference is -46, and the cast in C#'s default unchecked context
            // stores 0xD2.
            int branchEndOffset = newCodeOffset + 2;
            outRom[newCodeOffset++] = 0x80;
            outRom[newCodeOffset++] = (byte)(loopStartOffset - branchEndOffset);

            // Both exits meet here: SEP #$20 leaves A 8-bit, PLX restores the entry X, and RTL
            // returns.
            outRom[newCodeOffset++] = 0xe2;
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0xfa;
            outRom[newCodeOffset++] = 0x6b;
        }

        /// <summary>
        /// This routine prints two adjacent 16-bit words from an argument, each pointing into bank
        /// 7E. The low word takes up to four digits in A233-A236, all four when the high word is
        /// not 0, and the high word takes up to four digits in A22F-A232. The result is
        /// high*10000 + low when low is below 10000.
        /// </summary>
        private void print32BitValueToDialogue(byte[] outRom, ref int newCodeOffset, Layer3Changes layer3)
        {
            // Read once for the JSLs in both digit loops.
            int div10SubrOffset = layer3.div10SubrOffset;

            // Terminator at $7EA237 closes the eight digit slots $7EA22F-$7EA236.
            outRom[newCodeOffset++] = 0xa9;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x8f;
            outRom[newCodeOffset++] = 0x37;
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0x7e;

            // Fills all eight slots with $80; when the high word is 0, the left four slots stay
            // $80.
            outRom[newCodeOffset++] = 0xa9;
            outRom[newCodeOffset++] = 0x80;
            outRom[newCodeOffset++] = 0x8f;
            outRom[newCodeOffset++] = 0x2f;
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0x8f;
            outRom[newCodeOffset++] = 0x30;
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0x8f;
            outRom[newCodeOffset++] = 0x31;
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0x8f;
            outRom[newCodeOffset++] = 0x32;
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0x8f;
            outRom[newCodeOffset++] = 0x33;
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0x8f;
            outRom[newCodeOffset++] = 0x34;
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0x8f;
            outRom[newCodeOffset++] = 0x35;
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0x8f;
            outRom[newCodeOffset++] = 0x36;
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0x7e;

            // Same cursor read as the 16-bit printer, except the argument address is pushed before
            // the low word it points to is loaded and pushed. Top first, the stack holds the low
            // word, then the address. The address is needed again to reach the high word at
            // address+2.
            outRom[newCodeOffset++] = 0xda;
            outRom[newCodeOffset++] = 0xc2;
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0xaf;
            outRom[newCodeOffset++] = 0xd1;
            outRom[newCodeOffset++] = 0xa1;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0x1a;
            outRom[newCodeOffset++] = 0xaa;
            outRom[newCodeOffset++] = 0x1a;
            outRom[newCodeOffset++] = 0x8f;
            outRom[newCodeOffset++] = 0xd1;
            outRom[newCodeOffset++] = 0xa1;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0xbf;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0xc9;
            outRom[newCodeOffset++] = 0x48;
            outRom[newCodeOffset++] = 0xaa;
            outRom[newCodeOffset++] = 0xbf;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0x48;
            // Low-word digits start at the rightmost slot $7EA236.
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0x36;
            outRom[newCodeOffset++] = 0xa2;

            // First loop head; the body matches the 16-bit printer's up to the digit store, then A
            // goes to 16 bits for the tests.
            int loopStartOffset = newCodeOffset;
            outRom[newCodeOffset++] = 0xe2;
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0xa9;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x48;
            outRom[newCodeOffset++] = 0xab;
            outRom[newCodeOffset++] = 0x9c;
            outRom[newCodeOffset++] = 0x07;
            outRom[newCodeOffset++] = 0x42;
            outRom[newCodeOffset++] = 0xc2;
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0xa9;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0xa8;
            outRom[newCodeOffset++] = 0x68;
            outRom[newCodeOffset++] = 0xa8;
            outRom[newCodeOffset++] = 0xe2;
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0x22;
            outRom[newCodeOffset++] = (byte)div10SubrOffset;
            outRom[newCodeOffset++] = (byte)(div10SubrOffset >> 8);
            outRom[newCodeOffset++] = (byte)((div10SubrOffset >> 16) + 0xc0);
            outRom[newCodeOffset++] = 0x18;
            outRom[newCodeOffset++] = 0x69;
            outRom[newCodeOffset++] = 0xb5;
            outRom[newCodeOffset++] = 0x9f;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0xc2;
            outRom[newCodeOffset++] = 0x20;
            // The first loop writes four digits, ending when X reaches A232. If the quotient
            // reaches 0 first, the high word at the saved offset + 2 is looked at: when it is 0,
            // the saved offset is discarded and the routine returns; otherwise 0 is pushed, so the
            // low word is padded with zeros up to A233 before the high word is printed.
            outRom[newCodeOffset++] = 0xca;
            outRom[newCodeOffset++] = 0xe0;
            outRom[newCodeOffset++] = 0x32;
            outRom[newCodeOffset++] = 0xa2;
            // BEQ +$1D skips 29 bytes to the PLA after this loop's BRA. The quotient is not pushed
            // on that path, so the argument address is on top of the stack there.
            outRom[newCodeOffset++] = 0xf0;
            outRom[newCodeOffset++] = 0x1d;
            outRom[newCodeOffset++] = 0xad;
            outRom[newCodeOffset++] = 0x14;
            outRom[newCodeOffset++] = 0x42;
            // BNE +$15 skips the 21 bytes of high-word test and zero push, landing on the PHA that
            // pushes the nonzero quotient.
            outRom[newCodeOffset++] = 0xd0;
            outRom[newCodeOffset++] = 0x15;
            // TXY / LDA $01,S / TAX / LDA $7E0002,X, then PHP / TYX / PLP keeps its zero flag
            outRom[newCodeOffset++] = 0x9b;
            // LDA $01,S reads the argument address without popping it. Y can hold X here because
            // every pass reloads Y from the stack before dividing.
            outRom[newCodeOffset++] = 0xa3;
            outRom[newCodeOffset++] = 0x01;
            outRom[newCodeOffset++] = 0xaa;
            outRom[newCodeOffset++] = 0xbf;
            outRom[newCodeOffset++] = 0x02;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0x08;
            outRom[newCodeOffset++] = 0xbb;
            outRom[newCodeOffset++] = 0x28;
            // BNE +5 skips the early exit when the high word is nonzero. On a zero high word, PLA
            // drops the argument address so PLX gets the saved X.
            outRom[newCodeOffset++] = 0xd0;
            outRom[newCodeOffset++] = 0x05;
            outRom[newCodeOffset++] = 0x68;
            outRom[newCodeOffset++] = 0xe2;
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0xfa;
            outRom[newCodeOffset++] = 0x6b;
            // Pushing 0 makes the next passes print zeros, padding the low word to four digits.
            // With low 7 and high 3 the result is 7 at $7EA236, zeros at $7EA235-$7EA233, then 3
            // at $7EA232, reading 30007.
            outRom[newCodeOffset++] = 0xa9;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x48;
            // This loop spans 67 bytes, so the displacement is -67, stored as 0xBD.
            int branchEndOffset = newCodeOffset + 2;
            outRom[newCodeOffset++] = 0x80;
            outRom[newCodeOffset++] = (byte)(loopStartOffset - branchEndOffset);

            // PLA recovers the argument address, and two INCs step to the high word, loaded
            // through X. BNE +4 skips the exit when the high word is nonzero. That word is then
            // pushed as the second loop's value, and X restarts at $7EA232.
            outRom[newCodeOffset++] = 0x68;
            outRom[newCodeOffset++] = 0x1a;
            outRom[newCodeOffset++] = 0x1a;
            outRom[newCodeOffset++] = 0xaa;
            outRom[newCodeOffset++] = 0xbf;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0xd0;
            outRom[newCodeOffset++] = 0x04;
            outRom[newCodeOffset++] = 0xe2;
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0xfa;
            outRom[newCodeOffset++] = 0x6b;
            outRom[newCodeOffset++] = 0x48;
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0x32;
            outRom[newCodeOffset++] = 0xa2;

            // Second loop, for the high word; loopStartOffset and branchEndOffset are reused.
            loopStartOffset = newCodeOffset;
            outRom[newCodeOffset++] = 0xe2;
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0xa9;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x48;
            outRom[newCodeOffset++] = 0xab;
            outRom[newCodeOffset++] = 0x9c;
            outRom[newCodeOffset++] = 0x07;
            outRom[newCodeOffset++] = 0x42;
            outRom[newCodeOffset++] = 0xc2;
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0xa9;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0xa8;
            outRom[newCodeOffset++] = 0x68;
            outRom[newCodeOffset++] = 0xa8;
            outRom[newCodeOffset++] = 0xe2;
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0x22;
            outRom[newCodeOffset++] = (byte)div10SubrOffset;
            outRom[newCodeOffset++] = (byte)(div10SubrOffset >> 8);
            outRom[newCodeOffset++] = (byte)((div10SubrOffset >> 16) + 0xc0);
            outRom[newCodeOffset++] = 0x18;
            outRom[newCodeOffset++] = 0x69;
            outRom[newCodeOffset++] = 0xb5;
            outRom[newCodeOffset++] = 0x9f;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0xc2;
            outRom[newCodeOffset++] = 0x20;
            // Here the quotient is tested before DEX, so a zero quotient exits at once and the
            // high word gets no zero padding. Otherwise CPX #$A22E allows four digits, $7EA232
            // down to $7EA22F, before BEQ +3 exits.
            outRom[newCodeOffset++] = 0xad;
            outRom[newCodeOffset++] = 0x14;
            outRom[newCodeOffset++] = 0x42;
            outRom[newCodeOffset++] = 0xd0;
            outRom[newCodeOffset++] = 0x04;
            outRom[newCodeOffset++] = 0xe2;
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0xfa;
            outRom[newCodeOffset++] = 0x6b;
            outRom[newCodeOffset++] = 0xca;
            outRom[newCodeOffset++] = 0xe0;
            outRom[newCodeOffset++] = 0x2e;
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0xf0;
            outRom[newCodeOffset++] = 0x03;
            outRom[newCodeOffset++] = 0x48;
            // Span: 30 bytes to the store, then 20 more through the BRA, 50 in all, so the byte is
            // 0xCE.
            branchEndOffset = newCodeOffset + 2;
            outRom[newCodeOffset++] = 0x80;
            outRom[newCodeOffset++] = (byte)(loopStartOffset - branchEndOffset);

            // Exit after four high digits. Like every exit in this routine, it sets 8-bit A,
            // restores X and returns with RTL.
            outRom[newCodeOffset++] = 0xe2;
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0xfa;
            outRom[newCodeOffset++] = 0x6b;
        }
    }
}
