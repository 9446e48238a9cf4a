/*
 * Checks the code hacks byte for byte on a zeroed 0x400000 image, each writing its new code from
 * CODE upward through a ref offset. One helper decodes JSL targets by undoing the +0xC0 on the
 * bank, and another counts byte patterns in a range. Together they confirm that hooks point into
 * the new code in the expected order, that routines end in 0x6B (rtl in Layer3Changes' listing),
 * and that nothing lies past the final offset. The timer test runs Layer3Changes first, so
 * div10SubrOffset is CODE before TimerDialogue uses it, and then reads the table
 * CustomEventManager fills.
 */
using System;
using System.Linq;
using SoMAncientCave.hacks;
using Xunit;

namespace SoMAncientCave.Tests
{
    public class HacksTests
    {
        /// <summary>
        /// The same start of new code that the example program uses.
        /// </summary>
        private const int CODE = 0x300000;

        /// <summary>
        /// The 24-bit file offset a JSL at offset calls, undoing the +0xC0 on the bank.
        /// </summary>
        private static int jslTarget(byte[] rom, int offset)
        {
            // Fails unless the byte at offset is the JSL opcode.
            Assert.Equal(0x22, rom[offset]);
            // Bytes 22 00 00 F0 give 0x00 | 0x00 << 8 | (0xF0 - 0xC0) << 16 = 0x300000.
            return rom[offset + 1] | (rom[offset + 2] << 8) | ((rom[offset + 3] - 0xC0) << 16);
        }

        private static int count(byte[] rom, int from, int to, byte[] pattern)
        {
            int found = 0;
            // The pattern must fit wholly before to, and overlapping matches are each counted.
            for (int i = from; i + pattern.Length <= to; i++)
            {
                if (pattern.Select((b, j) => rom[i + j] == b).All(x => x)) found++;
            }
            return found;
        }

        /// <summary>
        /// Each row gives the difficulty, the bias added after CLC and the hit count. For EASY, -1
        /// stands for no bias, so the ADC is absent.
        /// </summary>
        [Theory]
        [InlineData(DifficultyEnum.EASY, -1, 8)]
        [InlineData(DifficultyEnum.CASUAL, 2, 4)]
        [InlineData(DifficultyEnum.HARD, 12, 6)]
        [InlineData(DifficultyEnum.REALLYHARD, 24, 8)]
        public void enemyChanges_hooksTheScalingRoutines(DifficultyEnum difficulty, int bias, int hits)
        {
            byte[] rom = new byte[0x400000];
            int offset = CODE;
            // numMaps is 20, which shows up below as the immediate 40 (numMaps * 2).
            new EnemyChanges().process(rom, ref offset, 20, difficulty);

            // The first hook calls the very start of the new code.
            Assert.Equal(CODE, jslTarget(rom, 0x5625));
            foreach (int[] range in new[] { new[] { 0x5629, 0x562E }, new[] { 0x5636, 0x5643 }, new[] { 0x5652, 0x5666 },
                new[] { 0x567F, 0x5688 }, new[] { 0x4780, 0x47A0 }, new[] { 0x47A8, 0x47B5 } })
            {
                // Every byte in these inclusive ranges must be 0xEA, nop in Layer3Changes'
                // listing.
                for (int i = range[0]; i <= range[1]; i++) Assert.Equal(0xEA, rom[i]);
            }
            // LDA $7E00DC ... LDA #numMaps*2, then CLC and the bias
            Assert.Equal(new byte[] { 0xAF, 0xDC, 0x00, 0x7E, 0x29, 0xFF, 0x00, 0xC9, 0xFD, 0x00, 0xD0, 0x03, 0xA9, 40, 0x00, 0x18 },
                rom.Skip(CODE).Take(16));
            // Without a bias, the byte after CLC is 0xE2 instead of ADC with the bias.
            if (bias < 0) Assert.Equal(0xE2, rom[CODE + 16]);
            else Assert.Equal(new byte[] { 0x69, (byte)bias, 0x00 }, rom.Skip(CODE + 16).Take(3));
            foreach (int enemy in new[] { 0x5F, 0x71, 0x7A })
            {
                // The compare value is the enemy number times 29: 0x5F * 29 = 0x0AC3, so the bytes
                // are C3 0A. Each of the three enemies must have exactly one such check, carrying
                // the row's hit count.
                int cpx = enemy * 29;
                Assert.Equal(1, count(rom, CODE, offset, new byte[] { 0xE0, (byte)cpx, (byte)(cpx >> 8), 0xD0, 0x0A, 0x48, 0xA9, (byte)hits }));
            }

            // The three other hooks must call routines that lie in this order between CODE and the
            // final offset.
            int second = jslTarget(rom, 0x477C), third = jslTarget(rom, 0x49C5), fourth = jslTarget(rom, 0x462C);
            Assert.Equal(0xEA, rom[0x49C9]);
            Assert.True(CODE < second && second < third && third < fourth && fourth < offset);
            // The byte before each target is 0x6B, so each routine starts right behind one that
            // ended in it.
            Assert.Equal(new byte[] { 0x6B, 0xA4, 0xBD }, rom.Skip(second - 1).Take(3));
            Assert.Equal(new byte[] { 0x6B, 0xE0, 0x00, 0x06 }, rom.Skip(third - 1).Take(4));
            Assert.Equal(new byte[] { 0x6B, 0xC2, 0x20 }, rom.Skip(fourth - 1).Take(3));
            // numMaps, 20, appears again 15 bytes into the fourth routine.
            Assert.Equal(20, rom[fourth + 15]);
            Assert.Equal(0x6B, rom[offset - 1]);
            // All bytes past offset stay zero, so the returned offset covers everything written.
            Assert.True(rom.Skip(offset).All(b => b == 0));
        }

        /// <summary>
        /// The 8-bit channels of the colour stored little-endian at offset.
        /// </summary>
        private static int[] colour(byte[] rom, int offset)
        {
            // Reads through CharacterColor.fromRom, so expected values are 8-bit channels,
            // multiples of 8.
            var col = new CharacterPaletteRandomizer.CharacterColor();
            col.fromRom(rom, offset);
            return new[] { col.r, col.g, col.b };
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void statusGlow_buildsThePaletteTableAndHooksTheGame(bool christmasMode)
        {
            byte[] rom = new byte[0x400000];
            // base colours of the three weapons' palettes: red 64, green 64, blue 64
            for (int i = 0; i < 3 * 30; i += 2)
            {
                rom[528382 + 128 * 30 + i] = 0x08;
                rom[528382 + 128 * 30 + i + 1] = 0x21;
            }
            // 0x001F decodes to red 248, green 0, blue 0.
            rom[528382 + 129 * 30 + 6] = 0x1F; // weapon 1, frame 3: pure red
            rom[528382 + 129 * 30 + 7] = 0x00;
            // the game routine that is copied, with an RTS to turn into RTL
            for (int i = 121101; i <= 121153; i++) rom[i] = 0x60;

            int offset = CODE;
            new StatusGlow().process(rom, ref offset, christmasMode);

            // Table layout: 16 frames of 2 bytes make a 32-byte cycle, 16 cycles make a 512-byte
            // weapon, and 3 weapons make a 1536-byte row. For example, entry(4, 1, 7, 0) = CODE +
            // 6144 + 512 + 224.
            Func<int, int, int, int, int> entry = (row, weapon, cycle, frame) => CODE + row * 1536 + weapon * 512 + cycle * 32 + frame * 2;
            Assert.Equal(0, rom[entry(4, 1, 7, 0)] | rom[entry(4, 1, 7, 0) + 1]);
            // yellow leaves the pants frames unchanged
            Assert.Equal(new[] { 248, 0, 248 }, colour(rom, entry(2, 1, 5, 3)));
            // Frame 3 of weapon 0 must differ from its base in this row, while frame 6 keeps it.
            Assert.NotEqual(new[] { 64, 64, 64 }, colour(rom, entry(2, 0, 5, 3)));
            Assert.Equal(new[] { 64, 64, 64 }, colour(rom, entry(2, 0, 5, 6)));
            // white and dark night move every channel up or down, and keep the inventory colours
            Assert.All(colour(rom, entry(0, 0, 3, 4)), c => Assert.True(c >= 112));
            // In row 1, every channel of this entry must be 16 or less.
            Assert.All(colour(rom, entry(1, 0, 3, 4)), c => Assert.True(c <= 16));
            // Frame 15 of row 0 keeps the base colour, and frame 9 of weapon 2 must come out at 48
            // per channel.
            Assert.Equal(new[] { 64, 64, 64 }, colour(rom, entry(0, 0, 3, 15)));
            Assert.Equal(new[] { 48, 48, 48 }, colour(rom, entry(0, 2, 3, 9)));

            // Ten rows of 1536 bytes end at CODE + 15360, where the code begins.
            int table = CODE + 15360;
            // Eleven hook sites. Each target must lie above the previous one, starting from the
            // table end, so the routines sit in hook order.
            int[] hooks = { 15141, 585051, 585411, 582428, 584521, 584466, 584899, 584932, 584494, 26927, 117316 };
            int previous = table;
            foreach (int hook in hooks)
            {
                int target = jslTarget(rom, hook);
                Assert.True(target > previous && target < offset);
                previous = target;
            }
            // A JSL takes four bytes, so the NOPs start at 26927 + 4 and 117316 + 4.
            Assert.Equal(new byte[] { 0xEA, 0xEA }, rom.Skip(26931).Take(2));
            Assert.Equal(new byte[] { 0xEA, 0xEA, 0xEA, 0xEA }, rom.Skip(117320).Take(4));
            // the copied routine ends in RTL, just before the last hook's routine
            int lastRoutine = jslTarget(rom, 117316);
            // The copied range 121101 to 121153 is 53 bytes, all preset to 0x60, and every one of
            // them must come out as 0x6B directly before the last routine.
            Assert.True(rom.Skip(lastRoutine - 53).Take(53).All(b => b == 0x6B));
            // The pattern appears exactly once with christmasMode on and never with it off.
            Assert.Equal(christmasMode ? 1 : 0, count(rom, table, offset, new byte[] { 0x09, 0x04, 0x9D, 0x90, 0xE1 }));
            Assert.True(rom.Skip(offset).All(b => b == 0));
        }

        [Fact]
        public void timerDialogue_registersItsRoutinesAndCallsDiv10()
        {
            byte[] rom = new byte[0x400000];
            int offset = CODE;
            Layer3Changes layer3 = new Layer3Changes();
            layer3.process(rom, ref offset);
            Assert.Equal(CODE, layer3.div10SubrOffset);
            Assert.Equal(0x6B, rom[offset - 1]);

            int table = 0x3F0000;
            int start = offset;
            new TimerDialogue().process(rom, ref offset, layer3, new CustomEventManager(rom, table));

            // Decodes a table entry the same way as jslTarget. An untouched entry of three zeros
            // gives -0xC00000, which is why the loop below adds 0xC00000 back and expects 0.
            Func<int, int> eventAddress = number => rom[table + number * 3] | (rom[table + number * 3 + 1] << 8) | ((rom[table + number * 3 + 2] - 0xC0) << 16);
            // CustomEventManager hands out 13, 24 and 25 in call order. With event 13 holding the
            // highest address, the first registration is the last routine written, and the routine
            // at start gets 24.
            Assert.Equal(start, eventAddress(24));
            Assert.True(eventAddress(25) > eventAddress(24) && eventAddress(13) > eventAddress(25));
            Assert.Equal(new byte[] { 0xA9, 0x00, 0x48, 0xAB, 0x9C, 0x07, 0x42 }, rom.Skip(eventAddress(13)).Take(7));
            Assert.Equal(new byte[] { 0xA9, 0x00, 0x8F, 0x34, 0xA2, 0x7E }, rom.Skip(eventAddress(24)).Take(6));
            Assert.Equal(0x6B, rom[eventAddress(25) - 1]);
            Assert.Equal(0x6B, rom[offset - 1]);
            for (int number = 0; number < 26; number++)
            {
                // Only the three custom numbers may be filled among entries 0 to 25.
                if (number != 13 && number != 24 && number != 25) Assert.Equal(0, eventAddress(number) + 0xC00000);
            }

            // 22 00 00 F0 is a JSL to 0x300000, which is div10SubrOffset; the new code must call
            // it seven times.
            byte[] jsl = { 0x22, 0x00, 0x00, 0xF0 };
            Assert.Equal(7, count(rom, start, offset, jsl));
            // the 32-bit print reads the high word (LDA $01,S / TAX / LDA $7E0002,X) before it ends on
            // a short low word, so a nonzero high word still gets the low word's zeros and its digits
            Assert.Equal(1, count(rom, eventAddress(25), eventAddress(13), new byte[] { 0xA3, 0x01, 0xAA, 0xBF, 0x02, 0x00, 0x7E }));
        }

        [Fact]
        public void whipAndWattsFixes_patchTheirCode()
        {
            byte[] rom = new byte[0x400000];
            new WhipFix().process(rom);
            Assert.Equal(0x1D, rom[0x586A]);
            Assert.Equal(0x4C, rom[0x14D8C7]);

            int offset = CODE;
            new WattsWeaponLevelFix().process(rom, ref offset);
            // The hook at 0x7C20 calls the first byte of the new code.
            Assert.Equal(CODE, jslTarget(rom, 0x7C20));
            // The whole routine is these nine bytes, ending in 0x6B, and offset advances by
            // exactly nine.
            Assert.Equal(new byte[] { 0x9F, 0xE8, 0xE1, 0x7E, 0x9F, 0xE3, 0xE1, 0x7E, 0x6B }, rom.Skip(CODE).Take(9));
            Assert.Equal(CODE + 9, offset);
        }
    }
}
