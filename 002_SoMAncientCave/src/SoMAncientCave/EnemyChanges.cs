/*
 * Patches a ROM image so that enemy stats are computed at run time from the byte at 7E:00DC,
 * replacing stretches of the original 65816 code. It fills those stretches with NOPs, writes JSL
 * hooks at four fixed file offsets, and assembles the routines the hooks call into free space
 * starting at newCodeOffset. Each hook is written just before its routine is emitted, so it
 * captures that routine's start address. newCodeOffset advances past every emitted byte and goes
 * back through ref, so later patchers can append after it. Difficulty picks which scaling
 * instructions are assembled, and numMaps sets the value used in place of that byte when it reads
 * 0xFD.
 */
namespace SoMAncientCave
{
    public class EnemyChanges
    {
        public void process(byte[] outRom, ref int newCodeOffset, int numMaps, DifficultyEnum difficulty)
        {
            // The four NOP ranges blank the original instructions. The JSL written afterwards at
            // 0x5625 must come after the fill, or the fill would erase it. Execution returns into
            // the NOPs and then into the original bytes between the ranges.
            for (int i = 0x5625; i <= 0x562E; i++) {
                outRom[i] = 0xEA;
            }
            for (int i = 0x5636; i <= 0x5643; i++) {
                outRom[i] = 0xEA;
            }
            for (int i = 0x5652; i <= 0x5666; i++) {
                outRom[i] = 0xEA;
            }
            for (int i = 0x567F; i <= 0x5688; i++) {
                outRom[i] = 0xEA;
            }
            // Opcode 0x22 is JSL with a 24-bit operand. The bank byte is (offset >> 16) + 0xC0 and
            // the low 16 bits are kept, so the file offset is assumed to map linearly into banks
            // 0xC0 and up. For example, offset 0x300000 becomes F0:0000.
            outRom[0x5625] = 0x22;
            outRom[0x5626] = (byte)newCodeOffset;
            outRom[0x5627] = (byte)(newCodeOffset >> 8);
            outRom[0x5628] = (byte)((newCodeOffset >> 16) + 0xC0);
            // Substitute base value: numMaps × 2, truncated to a byte. With 20 maps it is 40
            // (0x28).
            byte endNum = (byte)(numMaps * 2);
            // This sequence is LDA 7E:00DC, AND #$00FF, CMP #$00FD, BNE +3, LDA #endNum. It
            // assumes a 16-bit accumulator, since the immediates are two bytes. BNE +3 skips
            // exactly the three-byte LDA, so the masked byte is replaced only when it equals 0xFD.
            outRom[newCodeOffset++] = 0xaf;
            outRom[newCodeOffset++] = 0xdc;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0x29;
            outRom[newCodeOffset++] = 0xFF;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0xc9;
            outRom[newCodeOffset++] = 0xFD;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0xd0;
            outRom[newCodeOffset++] = 0x03;
            outRom[newCodeOffset++] = 0xa9;
            outRom[newCodeOffset++] = endNum;
            outRom[newCodeOffset++] = 0x00;
            // CLC is emitted for every difficulty. EASY then emits no ADC, so the base passes
            // through unchanged.
            outRom[newCodeOffset++] = 0x18;
            // ADC adds 2 for CASUAL, 12 for HARD and 24 for REALLYHARD.
            if (difficulty == DifficultyEnum.CASUAL) {
                outRom[newCodeOffset++] = 0x69;
                outRom[newCodeOffset++] = 0x02;
                outRom[newCodeOffset++] = 0x00;
            }
            else if (difficulty == DifficultyEnum.HARD)
            {
                outRom[newCodeOffset++] = 0x69;
                outRom[newCodeOffset++] = 0x0C;
                outRom[newCodeOffset++] = 0x00;
            }
            else if (difficulty == DifficultyEnum.REALLYHARD)
            {
                outRom[newCodeOffset++] = 0x69;
                outRom[newCodeOffset++] = 0x18;
                outRom[newCodeOffset++] = 0x00;
            }
            // SEP #$20 switches to an 8-bit accumulator and ASL doubles the value. The STA abs,Y
            // stores that follow write into a record selected by Y.
            outRom[newCodeOffset++] = 0xe2;
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x99;
            outRom[newCodeOffset++] = 0x88;
            outRom[newCodeOffset++] = 0xe1; //HP1
            if (difficulty != DifficultyEnum.REALLYHARD)
            {
                // PHA, LSR and LSR store a quarter of the doubled value as HP2, and PLA restores
                // the doubled value for the remaining stores. For example, 10 gives HP2 = 2 and
                // keeps 10 for the others. On REALLYHARD these bytes are omitted, so HP2 gets the
                // full doubled value.
                outRom[newCodeOffset++] = 0x48;
                outRom[newCodeOffset++] = 0x4A;
                outRom[newCodeOffset++] = 0x4A;
                
            }
            outRom[newCodeOffset++] = 0x99;
            outRom[newCodeOffset++] = 0x89;
            outRom[newCodeOffset++] = 0xe1; //HP2
            if (difficulty != DifficultyEnum.REALLYHARD)
                outRom[newCodeOffset++] = 0x68;
            outRom[newCodeOffset++] = 0x99;
            outRom[newCodeOffset++] = 0x8b;
            outRom[newCodeOffset++] = 0xe1; //HP3
            outRom[newCodeOffset++] = 0x99;
            outRom[newCodeOffset++] = 0x8c;
            outRom[newCodeOffset++] = 0xe1; //HP4
            outRom[newCodeOffset++] = 0x99;
            outRom[newCodeOffset++] = 0xa4;
            outRom[newCodeOffset++] = 0xe1; //HP5
            outRom[newCodeOffset++] = 0x99;
            outRom[newCodeOffset++] = 0x86; //screen hp
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0x99;
            outRom[newCodeOffset++] = 0x87;
            outRom[newCodeOffset++] = 0xe1;
            //trapcount
            byte[] enemyNums = { 0x5f, 0x71, 0x7a };
            foreach (byte enemyNum in enemyNums) {
                // The CPX operand is the enemy number × 29, so the override matches when X equals
                // that product. For example, 0x5F gives 2755 = 0x0AC3, emitted low byte first as
                // C3 0A.
                int enemyByte = enemyNum * 29;
                outRom[newCodeOffset++] = 0xe0;
                outRom[newCodeOffset++] = (byte)enemyByte;
                outRom[newCodeOffset++] = (byte)(enemyByte>>8);
                // BNE +10 skips exactly the ten bytes PHA, LDA #n, two STAs and PLA. PHA and PLA
                // keep the scaled value in A for the stores after the loop.
                outRom[newCodeOffset++] = 0xd0;
                outRom[newCodeOffset++] = 0x0a;
                outRom[newCodeOffset++] = 0x48;
                outRom[newCodeOffset++] = 0xa9;

                if (difficulty == DifficultyEnum.CASUAL)
                {
                    outRom[newCodeOffset++] = 0x04;
                }
                else if (difficulty == DifficultyEnum.HARD)
                {
                    outRom[newCodeOffset++] = 0x06;
                }
                else
                {
                    outRom[newCodeOffset++] = 0x08;
                }

                outRom[newCodeOffset++] = 0x99;
                outRom[newCodeOffset++] = 0x86;
                outRom[newCodeOffset++] = 0xe1;
                outRom[newCodeOffset++] = 0x99;
                outRom[newCodeOffset++] = 0x87;
                outRom[newCodeOffset++] = 0xe1;
                outRom[newCodeOffset++] = 0x68;
                
            }



            // LSR in 8-bit mode undoes the earlier doubling, then REP #$20 returns to a 16-bit
            // accumulator. Worked example on EASY with base 5: A is 5, then LSR gives crush 2, ASL
            // gives contact 4, and LSR plus three ASLs give xp 16.
            outRom[newCodeOffset++] = 0x4a;

            outRom[newCodeOffset++] = 0xc2;
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0x4a;
            outRom[newCodeOffset++] = 0x99; //crush damage
            outRom[newCodeOffset++] = 0xa5;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0x0a; //contact damage
            outRom[newCodeOffset++] = 0x99;
            outRom[newCodeOffset++] = 0xa8;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0x4A; //xp
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x0a;
            // CASUAL adds a fourth ASL, doubling xp. Base 5 then gives 32.
            if (difficulty == DifficultyEnum.CASUAL)
                outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x99;
            outRom[newCodeOffset++] = 0x8d;
            outRom[newCodeOffset++] = 0xe1;
            // On every difficulty except EASY, one more ASL doubles the value before the attack
            // comparison. This ASL sits before CPX, so it does not disturb the carry that BCC
            // tests.
            if(difficulty != DifficultyEnum.EASY)
                outRom[newCodeOffset++] = 0x0a;
            // CPX #$09DB sets carry when X is 0x09DB or above (87 × 29). BCC skips the following
            // shifts only for smaller X. On EASY, BCC +2 skips two ASLs: base 5 gives attack 16
            // below the threshold and 64 at or above it. Otherwise BCC +3 skips three ASLs,
            // turning 32 into either 32 or 256.
            outRom[newCodeOffset++] = 0xe0; //attack
            outRom[newCodeOffset++] = 0xdb;
            outRom[newCodeOffset++] = 0x09;
            outRom[newCodeOffset++] = 0x90;
            if (difficulty != DifficultyEnum.EASY)
            {
                outRom[newCodeOffset++] = 0x03;
                outRom[newCodeOffset++] = 0x0a;
            }
            else {
                outRom[newCodeOffset++] = 0x02;
            }
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x99;
            outRom[newCodeOffset++] = 0x82;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0x99;
            outRom[newCodeOffset++] = 0x84;
            outRom[newCodeOffset++] = 0xe1;
            //magic exp
            if (difficulty == DifficultyEnum.REALLYHARD)
                outRom[newCodeOffset++] = 0x4a;
            outRom[newCodeOffset++] = 0x99;
            outRom[newCodeOffset++] = 0xc8;
            outRom[newCodeOffset++] = 0xe1;
            // The base byte is reloaded with the same 0xFD substitution but without the difficulty
            // ADC. It is then divided by 8 with three LSRs, or by 16 on CASUAL. For example, 40
            // becomes 5, or 2 on CASUAL.
            outRom[newCodeOffset++] = 0xaf;
            outRom[newCodeOffset++] = 0xdc;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0x29;
            outRom[newCodeOffset++] = 0xFF;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0xc9;
            outRom[newCodeOffset++] = 0xFD;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0xd0;
            outRom[newCodeOffset++] = 0x03;
            outRom[newCodeOffset++] = 0xa9;
            outRom[newCodeOffset++] = endNum;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x18;
            outRom[newCodeOffset++] = 0x4a;
            outRom[newCodeOffset++] = 0x4a;
            outRom[newCodeOffset++] = 0x4a;
            if (difficulty == DifficultyEnum.CASUAL)
                outRom[newCodeOffset++] = 0x4a;
            outRom[newCodeOffset++] = 0xe2;
            outRom[newCodeOffset++] = 0x20;
            // On CASUAL, LDA #0 replaces the quotient, so both bytes below are stored as zero.
            if (difficulty == DifficultyEnum.CASUAL)
            {
                outRom[newCodeOffset++] = 0xa9;
                outRom[newCodeOffset++] = 0x00;
            }
            outRom[newCodeOffset++] = 0x99;//end enemy graphics
            outRom[newCodeOffset++] = 0xc4;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0x99;
            outRom[newCodeOffset++] = 0xc0;
            outRom[newCodeOffset++] = 0xe1;
            // REP #$20 restores the 16-bit accumulator before RTL, matching the width the routine
            // was entered with.
            outRom[newCodeOffset++] = 0xc2;
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0x6b;
            // The second hook at 0x477C gets the same treatment: the ranges are blanked first,
            // then the JSL overwrites their first four bytes.
            for (int i = 0x477C; i <= 0x47A0; i++)
            {
                outRom[i] = 0xEA;
            }
            for (int i = 0x47A8; i <= 0x47B5; i++)
            {
                outRom[i] = 0xEA;
            }
            outRom[0x477C] = 0x22;
            outRom[0x477D] = (byte)newCodeOffset;
            outRom[0x477E] = (byte)(newCodeOffset >> 8);
            outRom[0x477F] = (byte)((newCodeOffset >> 16) + 0xC0);
            // This routine first loads Y from direct page 0xBD, then repeats the first routine
            // with three differences. It skips the screen HP stores and the per-enemy overrides.
            // Its attack branch always uses BCC +3 over three shifts, including on EASY.
            outRom[newCodeOffset++] = 0xa4;
            outRom[newCodeOffset++] = 0xbd;
            outRom[newCodeOffset++] = 0xaf;
            outRom[newCodeOffset++] = 0xdc;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0x29;
            outRom[newCodeOffset++] = 0xFF;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0xc9;
            outRom[newCodeOffset++] = 0xFD;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0xd0;
            outRom[newCodeOffset++] = 0x03;
            outRom[newCodeOffset++] = 0xa9;
            outRom[newCodeOffset++] = endNum;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x18;
            if (difficulty == DifficultyEnum.CASUAL)
            {
                outRom[newCodeOffset++] = 0x69;
                outRom[newCodeOffset++] = 0x02;
                outRom[newCodeOffset++] = 0x00;
            }
            else if (difficulty == DifficultyEnum.HARD)
            {
                outRom[newCodeOffset++] = 0x69;
                outRom[newCodeOffset++] = 0x0C;
                outRom[newCodeOffset++] = 0x00;
            }
            else if (difficulty == DifficultyEnum.REALLYHARD)
            {
                outRom[newCodeOffset++] = 0x69;
                outRom[newCodeOffset++] = 0x18;
                outRom[newCodeOffset++] = 0x00;
            }
            outRom[newCodeOffset++] = 0xe2;
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x99;
            outRom[newCodeOffset++] = 0x88;
            outRom[newCodeOffset++] = 0xe1; //HP1
            if (difficulty != DifficultyEnum.REALLYHARD)
            {
                outRom[newCodeOffset++] = 0x48;
                outRom[newCodeOffset++] = 0x4A;
                outRom[newCodeOffset++] = 0x4A;

            }
            outRom[newCodeOffset++] = 0x99;
            outRom[newCodeOffset++] = 0x89;
            outRom[newCodeOffset++] = 0xe1; //HP2
            if (difficulty != DifficultyEnum.REALLYHARD)
                outRom[newCodeOffset++] = 0x68;
            outRom[newCodeOffset++] = 0x99;
            outRom[newCodeOffset++] = 0x8b;
            outRom[newCodeOffset++] = 0xe1; //HP3
            outRom[newCodeOffset++] = 0x99;
            outRom[newCodeOffset++] = 0x8c;
            outRom[newCodeOffset++] = 0xe1; //HP4
            outRom[newCodeOffset++] = 0x99;
            outRom[newCodeOffset++] = 0xa4;
            outRom[newCodeOffset++] = 0xe1; //HP5
            // There is no screen HP store here. The value goes straight into the same 8-bit-LSR,
            // 16-bit-LSR sequence as before.
            outRom[newCodeOffset++] = 0x4a;

            outRom[newCodeOffset++] = 0xc2;
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0x4a;
            outRom[newCodeOffset++] = 0x99; //crush damage
            outRom[newCodeOffset++] = 0xa5;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0x0a; //contact damage
            outRom[newCodeOffset++] = 0x99;
            outRom[newCodeOffset++] = 0xa8;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0x4A; //xp
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x0a;
            if (difficulty == DifficultyEnum.CASUAL)
                outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x99;
            outRom[newCodeOffset++] = 0x8d;
            outRom[newCodeOffset++] = 0xe1;
            if (difficulty != DifficultyEnum.EASY)
                outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0xe0; //attack
            outRom[newCodeOffset++] = 0xdb;
            outRom[newCodeOffset++] = 0x09;
            outRom[newCodeOffset++] = 0x90;
            outRom[newCodeOffset++] = 0x03;
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x0a;
            if (difficulty == DifficultyEnum.REALLYHARD)
                outRom[newCodeOffset++] = 0x4a;
            outRom[newCodeOffset++] = 0x99;
            outRom[newCodeOffset++] = 0xc8;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0xaf;
            outRom[newCodeOffset++] = 0xdc;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0x29;
            outRom[newCodeOffset++] = 0xFF;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0xc9;
            outRom[newCodeOffset++] = 0xFD;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0xd0;
            outRom[newCodeOffset++] = 0x03;
            outRom[newCodeOffset++] = 0xa9;
            outRom[newCodeOffset++] = endNum;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x18;
            outRom[newCodeOffset++] = 0x4a;
            outRom[newCodeOffset++] = 0x4a;
            outRom[newCodeOffset++] = 0x4a;
            if (difficulty == DifficultyEnum.CASUAL)
                outRom[newCodeOffset++] = 0x4a;
            outRom[newCodeOffset++] = 0xe2;
            outRom[newCodeOffset++] = 0x20;
            if (difficulty == DifficultyEnum.CASUAL)
            {
                outRom[newCodeOffset++] = 0xa9;
                outRom[newCodeOffset++] = 0x00;
            }
            outRom[newCodeOffset++] = 0x99;//end enemy graphics
            outRom[newCodeOffset++] = 0xc4;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0x99;
            outRom[newCodeOffset++] = 0xc0;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0xc2;
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0x6b;







            // The JSL fills four bytes, and the NOP at 0x49C9 pads the fifth byte of the replaced
            // instruction space.
            outRom[0x49C5] = 0x22;
            outRom[0x49C6] = (byte)newCodeOffset;
            outRom[0x49C7] = (byte)(newCodeOffset >>8);
            outRom[0x49C8] = (byte)((newCodeOffset >> 16) + 0xC0);
            outRom[0x49C9] = 0xEA;
            // If X is below 0x0600, the routine runs LDY #$1008 and LDA [$C0],Y and returns. BCS
            // +6 skips exactly those six bytes including the RTL. Otherwise it returns the byte at
            // 7E:00DC plus 8. The operand sizes assume 16-bit index registers (three-byte CPX and
            // LDY) and an 8-bit accumulator (two-byte ADC).
            outRom[newCodeOffset++] = 0xe0;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x06;
            outRom[newCodeOffset++] = 0xb0;
            outRom[newCodeOffset++] = 0x06;
            outRom[newCodeOffset++] = 0xa0;
            outRom[newCodeOffset++] = 0x08;
            outRom[newCodeOffset++] = 0x10;
            outRom[newCodeOffset++] = 0xb7;
            outRom[newCodeOffset++] = 0xc0;
            outRom[newCodeOffset++] = 0x6b;
            outRom[newCodeOffset++] = 0xaf;
            outRom[newCodeOffset++] = 0xdc;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0x18;
            outRom[newCodeOffset++] = 0x69;
            outRom[newCodeOffset++] = 0x08;
            outRom[newCodeOffset++] = 0x6b;

            // The fourth hook overwrites exactly four bytes at 0x462C with no NOP padding.
            outRom[0x462C] = 0x22;
            outRom[0x462D] = (byte)newCodeOffset;
            outRom[0x462E] = (byte)(newCodeOffset>>8);
            outRom[0x462F] = (byte)((newCodeOffset>>16)+0xC0);
            // The routine switches to a 16-bit accumulator and substitutes numMaps itself, not
            // doubled, when the byte reads 0xFD. Both difficulty branches emit ADC #10, so every
            // difficulty adds 10. For example, base 5 gives 15, and 0xFD with 20 maps gives 30.
            // SEP #$20 returns to 8-bit before RTL.
            outRom[newCodeOffset++] = 0xc2;
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0xaf;
            outRom[newCodeOffset++] = 0xdc;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x7e;
            outRom[newCodeOffset++] = 0x29;
            outRom[newCodeOffset++] = 0xFF;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0xc9;
            outRom[newCodeOffset++] = 0xFD;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0xd0;
            outRom[newCodeOffset++] = 0x03;
            outRom[newCodeOffset++] = 0xa9;
            outRom[newCodeOffset++] = (byte)numMaps;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x18;
            if (difficulty == DifficultyEnum.CASUAL)
            {
                outRom[newCodeOffset++] = 0x69;
                outRom[newCodeOffset++] = 0x0a;
                outRom[newCodeOffset++] = 0x00;
            }
            else
            {
                outRom[newCodeOffset++] = 0x69;
                outRom[newCodeOffset++] = 0x0a;
                outRom[newCodeOffset++] = 0x00;
            }
            outRom[newCodeOffset++] = 0xe2;
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0x6b;
        }
    }
}
