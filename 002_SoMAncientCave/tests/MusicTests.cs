using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SoMAncientCave.hacks;
using SoMAncientCave.hacks.music;
using SoMAncientCave.hacks.unused;
using Xunit;

namespace SoMAncientCave.Tests
{
    public class MusicTests
    {
        private const int SONG = 0x210000;

        private readonly byte[] rom = new byte[0x400000];
        private readonly SongExpansionInfo info = new SongExpansionInfo
        {
            songOffsetsOffset = 0x200000,
            sampleTablesOffset = 0x200100,
            sampleOffsetsOffset = 0x200400,
            sampleFrequenciesOffset = 0x200500,
            sampleLoopsOffset = 0x200600,
            sampleOtherOffset = 0x200700,
            workingSongNum = 3,
            workingSampleNum = 10,
        };

        private int word(int offset)
        {
            return rom[offset] | (rom[offset + 1] << 8);
        }

        private int bank21(int offset)
        {
            return 0x210000 | word(offset);
        }

        private void assertBytes(int offset, params int[] expected)
        {
            Assert.Equal(expected.Select(b => (byte)b), rom.Skip(offset).Take(expected.Length));
        }

        /// <summary>
        /// Checks the 22-byte song header at header and the song's 3-byte pointer, and returns the
        /// file offsets where the eight channels start.
        /// </summary>
        private int[] checkHeader(int header, int songNum)
        {
            int end = bank21(header + 20);
            Assert.Equal(end - (header + 2), word(header));
            Assert.Equal(header + 22, bank21(header + 2));
            assertBytes(info.songOffsetsOffset + songNum * 3, header & 0xFF, (header >> 8) & 0xFF, 0xE1);
            Assert.Equal(songNum + 1, info.workingSongNum);
            return Enumerable.Range(0, 8).Select(c => bank21(header + 4 + c * 2)).ToArray();
        }

        [Fact]
        public void ff4Importer_convertsTheSongAndRemapsItsSample()
        {
            ImportedSnesSamples imported = new ImportedSnesSamples();
            imported.sampleNums["piano"] = 0x2A;
            int offset = SONG;
            CustomMusic.EncodedSongSizeInfo size = null;
            // ff4 sample 1 is song sample 5, imported as "piano", an octave up and 1.5 times as loud
            Ff4MusicImporter song = new Ff4MusicImporter("tinyloop.bin", new Dictionary<byte, byte> { { 1, 5 } }, new List<string> { "piano" },
                new Dictionary<byte, byte> { { 5, 1 } }, new Dictionary<byte, double> { { 1, 1.5 } }, new List<byte>(), 0x7F,
                new Dictionary<int, string> { { 5, "piano" } }, new[] { "field" });
            WorldMapTests.captureLog(() => size = song.process(rom, ref offset, info, imported));

            int[] channels = checkHeader(SONG + 32, 3);
            int loop = channels[0] + 17;
            // volume, vibrato, octave 4, sample, coarse tune, the sample's octave offset, volume * 1.5;
            // at the loop point the octave again, D in length 64, D# with 48 and 42.6 swapped, octave up,
            // C, a rest, octave down, the conditional loop unrolled, and the jump back
            assertBytes(channels[0], 0xF8, 0x7F, 0xE2, 0xD9, 0x20, 0x28, 0xC4, 0xE4, 0x04, 0xEA, 0x20, 0xEE, 0x04, 0xE4, 0x05, 0xD2, 0x90,
                0xE4, 0x05, 0x20, 0x31, 0xE5, 0x05, 0xC6, 0xE6, 0x10, 0x11, 0x10, 0xFA, loop & 0xFF, (loop >> 8) & 0xFF);
            Assert.Equal(channels[1], channels[0] + 31);
            assertBytes(channels[1], 0xE2, 0xD9, 0x20, 0x28, 0xC4, 0xE4, 0x05, 0x00, 0xFA, (channels[1] + 5) & 0xFF, ((channels[1] + 5) >> 8) & 0xFF);
            Assert.Equal(channels[1] + 11, channels[2]);
            // DE and EA skip their two parameters; two conditional loops in a row, both unrolled; at
            // the loop point past them the octave; a slide after 48 of a triplet 64 with 16 left, and
            // one after 96 of a 96 with nothing left; the jump back to the octave
            loop = channels[2] + 9;
            assertBytes(channels[2], 0xE2, 0xD9, 0x20, 0x28, 0xC4, 0x10, 0x13, 0x12, 0x13, 0xE4, 0x05,
                0x05, 0xD6, 0x05, 0x06, 0xBD, 0x02, 0xD6, 0x05, 0x06, 0xFA, loop & 0xFF, (loop >> 8) & 0xFF);
            for (int c = 3; c < 8; c++)
            {
                Assert.Equal(channels[2] + 23 + (c - 3), channels[c]);
                Assert.Equal(0xF2, rom[channels[c]]);
            }
            Assert.Equal(channels[7] + 1, offset);

            assertBytes(info.sampleTablesOffset + 3 * 32, 0x2A, 0x00, 0x00, 0x00);
            Assert.True(rom.Skip(info.sampleTablesOffset + 3 * 32 + 2).Take(30).All(b => b == 0));
            Assert.Equal(new ushort[] { 0x2A }, size.sampleTable);
        }

        [Fact]
        public void ff6Importer_convertsTheSong()
        {
            int offset = SONG;
            CustomMusic.EncodedSongSizeInfo size = null;
            Ff6MusicImporter song = new Ff6MusicImporter("tinyloop.bin", new Dictionary<byte, byte> { { 1, 0x13 } }, new List<string> { "x" },
                new Dictionary<byte, byte>(), new Dictionary<byte, double>(), new List<byte>(), new Dictionary<byte, byte>(),
                new Dictionary<byte, byte>(), new Dictionary<byte, byte>(), new Dictionary<int, string>(), new[] { "boss" });
            WorldMapTests.captureLog(() => size = song.process(rom, ref offset, info, new ImportedSnesSamples()));

            int[] channels = checkHeader(SONG + 0x20, 3);
            int loop = channels[0] + 15;
            // octave 4, sample, sustain, volume doubled; at the loop point D with its length moved up
            // one slot, C, octave up, F, a rest, octave down, the conditional loop unrolled, the jump
            assertBytes(channels[0], 0xF8, 0x94, 0xE2, 0xD9, 0x20, 0x28, 0xC4, 0xE4, 0x04, 0xEA, 0x20, 0xEE, 0x04, 0xD2, 0x80,
                0x12, 0x1E, 0xE5, 0x06, 0xB8, 0xE6, 0x00, 0x02, 0x00, 0xFA, loop & 0xFF, (loop >> 8) & 0xFF);
            assertBytes(channels[1], 0xE2, 0xD9, 0x20, 0x28, 0xC4, 0x00, 0xFA, (channels[1] + 5) & 0xFF, ((channels[1] + 5) >> 8) & 0xFF);
            for (int c = 2; c < 7; c++)
            {
                assertBytes(channels[c], 0xE2, 0xD9, 0x20, 0x28, 0xC4, 0xF2);
            }
            // two conditional loops in a row, both unrolled, then the loop point and the jump to it
            loop = channels[7] + 9;
            assertBytes(channels[7], 0xE2, 0xD9, 0x20, 0x28, 0xC4, 0x00, 0x0F, 0x11, 0x0F, 0xE5, 0xFA, loop & 0xFF, (loop >> 8) & 0xFF);
            Assert.Equal(channels[7] + 13, offset);
            assertBytes(info.sampleTablesOffset + 3 * 32, 0x13, 0x00, 0x00, 0x00);
            Assert.Equal(new ushort[] { 0x13 }, size.sampleTable);
        }

        [Fact]
        public void zanarkand_writesItsSongThenItsFourSamples()
        {
            int offset = SONG;
            CustomMusic.EncodedSongSizeInfo size = null;
            WorldMapTests.captureLog(() => size = new Zanarkand().process(rom, ref offset, info, null));

            int[] channels = checkHeader(SONG, 3);
            // tempo, vibrato off, volume, then E-7: sample 3 with its pan, octave 7 - 2, volume 47 * 4,
            // and length 33 as 32 plus a continued 1
            assertBytes(channels[0], 0xF3, 0x56, 0xE2, 0xF8, 0xB4, 0xEA, 0x23, 0xD4, 0xA0, 0xE4, 0x05, 0xD2, 0xBC, 0x3E, 0xD1);
            assertBytes(channels[6], 0xE2, 0xF2, 0xE2, 0xF2);
            Assert.Equal(new ushort[] { 11, 12, 13, 14 }, size.sampleTable);
            assertBytes(info.sampleTablesOffset + 3 * 32, 11, 0, 12, 0, 13, 0, 14, 0, 0, 0);

            int sample = bank21(SONG + 20);
            int[] frequencies = { 0xA4CB, 0x25CB, 0x9337, 0xD0BD };
            for (int s = 0; s < 4; s++)
            {
                int n = 10 + s;
                assertBytes(info.sampleOffsetsOffset + n * 3, sample & 0xFF, (sample >> 8) & 0xFF, 0xE1);
                assertBytes(info.sampleFrequenciesOffset + n * 2, frequencies[s] >> 8, frequencies[s] & 0xFF);
                assertBytes(info.sampleLoopsOffset + n * 2, 27, 0);
                assertBytes(info.sampleOtherOffset + n * 2, 0xFF, 0xE0);
                // a silent 32-sample piece: the length, then two 9-byte blocks, the last one marked as the end
                assertBytes(sample, 27, 0);
                Assert.Equal(0x00, rom[sample + 11]);
                Assert.Equal(0x01, rom[sample + 20]);
                Assert.True(rom.Skip(sample + 2).Take(27).Count(b => b != 0) == 1);
                sample += 29;
            }
            Assert.Equal(sample, offset);
            Assert.Equal(14, info.workingSampleNum);
        }

        [Fact]
        public void butterworthLowpass_passesLowAndCutsHighFrequencies()
        {
            short[] low = Enumerable.Repeat((short)1000, 200).ToArray();
            short[] high = Enumerable.Range(0, 200).Select(i => (short)(i % 2 == 0 ? 1000 : -1000)).ToArray();
            FilterButterworth filter = new FilterButterworth(22050, 1000, FilterButterworth.PassType.Lowpass, 1.414f);
            filter.filter(low);
            filter.filter(high);

            Assert.InRange(low[199], 995, 1005);
            Assert.True(high.Skip(100).All(v => Math.Abs(v) < 20));
        }

        [Fact]
        public void resourceInjection_copiesResourcesToTheirAddresses()
        {
            new ResourceInjection().process(rom, new Dictionary<int, string> { { 0x1000, "ff4.tinyloop.bin" }, { 0x1234, "ff6.tinyloop.bin" } });

            foreach (var resource in new[] { Tuple.Create(0x1000, "ff4"), Tuple.Create(0x1234, "ff6") })
            {
                Stream stream = typeof(ResourceInjection).Assembly.GetManifestResourceStream("SoMAncientCave.Resources." + resource.Item2 + ".tinyloop.bin");
                byte[] data = new byte[stream.Length];
                stream.Read(data, 0, data.Length);
                Assert.Equal(data, rom.Skip(resource.Item1).Take(data.Length));
            }
        }
    }
}
