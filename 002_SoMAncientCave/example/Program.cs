/*
 * Runs a sample sequence of the library's calls on a ROM image and writes the result to the second
 * argument. The code hacks share one running offset, newCodeOffset, which each advances by ref
 * past what it writes, so their order decides where each one lands. TimerDialogue is handed the
 * Layer3Changes instance only after its process has set div10SubrOffset. Songs are written the
 * same way from their own offset; then a world map is generated and logged and the generated
 * events printed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SoMAncientCave;
using SoMAncientCave.acnew.events;
using SoMAncientCave.acnew.mapgen;
using SoMAncientCave.hacks;
using SoMAncientCave.hacks.music;
using SoMAncientCave.hacks.unused;

namespace SoMAncientCave.Example
{
    /// <summary>
    /// Shows the library's calls on a ROM: Example.exe input.sfc output.sfc
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            byte[] input = File.ReadAllBytes(args[0]);
            // The image is always 0x400000 bytes: a longer input is cut off and a shorter one
            // leaves zeros at the end.
            byte[] rom = new byte[0x400000];
            Array.Copy(input, rom, Math.Min(input.Length, rom.Length));
            // The hacks write their code from here upward, and the line after them prints how far
            // they got.
            int newCodeOffset = 0x300000;

            new EnemyChanges().process(rom, ref newCodeOffset, 20, DifficultyEnum.HARD);
            new StatusGlow().process(rom, ref newCodeOffset, false);
            new WhipFix().process(rom);
            new WattsWeaponLevelFix().process(rom, ref newCodeOffset);
            Layer3Changes layer3 = new Layer3Changes();
            layer3.process(rom, ref newCodeOffset);
            // CustomEventManager writes three bytes per event number from 0x3F0000, so events 13,
            // 24 and 25 land at 0x3F0027, 0x3F0048 and 0x3F004B. All of these lie below the song
            // tables at 0x3F0100.
            new TimerDialogue().process(rom, ref newCodeOffset, layer3, new CustomEventManager(rom, 0x3F0000));
            Console.WriteLine("hacks: code written up to 0x" + newCodeOffset.ToString("X6"));

            // workingSongNum and workingSampleNum stay 0, so the first song and sample numbers
            // handed out start at 0.
            SongExpansionInfo info = new SongExpansionInfo
            {
                songOffsetsOffset = 0x3F0100, sampleTablesOffset = 0x3F0200, sampleOffsetsOffset = 0x3F0400,
                sampleFrequenciesOffset = 0x3F0500, sampleLoopsOffset = 0x3F0600, sampleOtherOffset = 0x3F0700,
            };
            Song[] songs =
            {
                new Ff4MusicImporter("tinyloop.bin", new Dictionary<byte, byte> { { 1, 5 } }, new List<string>(), new Dictionary<byte, byte>(),
                    new Dictionary<byte, double>(), new List<byte>(), 0x7F, new Dictionary<int, string>(), new[] { "field" }),
                new Ff6MusicImporter("tinyloop.bin", new Dictionary<byte, byte> { { 1, 6 } }, new List<string>(), new Dictionary<byte, byte>(),
                    new Dictionary<byte, double>(), new List<byte>(), new Dictionary<byte, byte>(), new Dictionary<byte, byte>(),
                    new Dictionary<byte, byte>(), new Dictionary<int, string>(), new[] { "boss" }),
                new Zanarkand(),
            };
            // Music goes at 0x380000, apart from the hack code at 0x300000; each song's start and
            // end offsets are printed.
            int musicOffset = 0x380000;
            foreach (Song song in songs)
            {
                int start = musicOffset;
                song.process(rom, ref musicOffset, info, new ImportedSnesSamples());
                Console.WriteLine("song " + song.getName() + ": 0x" + start.ToString("X6") + "-0x" + musicOffset.ToString("X6"));
            }

            WorldMapGrid grid = new WorldMapGrid();
            // The fixed seed 7 gives the generator the same Random sequence on every run, on a 64
            // by 64 grid.
            WorldMapGenerator.generateWorldMapStructure(new Random(7), grid, 64, 64);
            grid.logWorldMap();

            Dictionary<int, List<byte>> events = new Dictionary<int, List<byte>>();
            new NewAcEventGenerator().makeEvents(events, 0x12);
            Console.WriteLine("start event 1024: " + BitConverter.ToString(events[1024].ToArray()));

            // The full 0x400000-byte image is written, even when the input was shorter.
            File.WriteAllBytes(args[1], rom);
            Console.WriteLine("wrote " + args[1]);
        }
    }
}
