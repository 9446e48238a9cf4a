/*
 * Checks TileUtil's map helpers one call at a time on small TileDataBlock maps, whose two byte
 * layers are stored row by row so tile (x, y) sits at index y * width + x. Seeded Random instances
 * make the placement and path tests repeat exactly, and the last test builds a zeroed 1 MB ROM
 * holding only the pointers and pieces that extractVanillaMap follows for one map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoMAncientCave.acnew.mapgen;
using Xunit;

namespace SoMAncientCave.Tests
{
    public class TileUtilTests
    {
        /// <summary>
        /// Width and height are set before fill, which then covers the whole map they describe.
        /// </summary>
        private static TileDataBlock map(int width, int height, byte l1, byte l2)
        {
            TileDataBlock data = new TileDataBlock();
            data.width = width;
            data.height = height;
            TileUtil.fill(data, l1, l2);
            return data;
        }

        [Fact]
        public void extractData_copiesAWindowOfA128WideMapWithChanges()
        {
            TileDataBlock source = new TileDataBlock();
            source.width = 128;
            source.height = 4;
            source.layer1Data = Enumerable.Range(0, 512).Select(i => (byte)i).ToArray();
            source.layer2Data = Enumerable.Range(0, 512).Select(i => (byte)(i + 1)).ToArray();

            // Layer 1 holds each index modulo 256, so the 3x2 window at (2, 1) takes 130–132 from
            // row 1 and 258–260, read as 2–4, from row 2; the change map turns only layer 1's 131
            // into 0xFF.
            TileDataBlock part = TileUtil.extractData(source, 2, 1, 3, 2,
                new Dictionary<byte, byte> { { 131, 0xFF } }, new Dictionary<byte, byte>());

            Assert.Equal(3, part.width);
            Assert.Equal(2, part.height);
            Assert.Equal(new byte[] { 130, 0xFF, 132, 2, 3, 4 }, part.layer1Data);
            Assert.Equal(new byte[] { 131, 132, 133, 3, 4, 5 }, part.layer2Data);
        }

        [Fact]
        public void fillOverloads_writeWholeMapsRectanglesPatternsAndCircles()
        {
            TileDataBlock data = map(6, 5, 1, 2);
            Assert.True(data.layer1Data.All(b => b == 1) && data.layer2Data.All(b => b == 2));

            // The 5x5 rectangle at (4, 3) runs past the right and bottom edges of the 6x5 map,
            // while (3, 3), just left of it, keeps its 1.
            TileUtil.fill(data, 4, 3, 5, 5, 7, 8);
            Assert.Equal(7, data.layer1Data[3 * 6 + 4]);
            Assert.Equal(8, data.layer2Data[4 * 6 + 5]);
            Assert.Equal(7, data.layer1Data[4 * 6 + 0]); // x past the edge wraps onto the next row
            Assert.Equal(1, data.layer1Data[3 * 6 + 3]);

            // The 2x2 pattern is tiled by position: row 0 repeats layer 1's {1, 2} and row 1
            // repeats layer 2's {7, 8}.
            TileUtil.fill(data, new byte[] { 1, 2, 3, 4 }, new byte[] { 5, 6, 7, 8 }, 2, 2);
            Assert.Equal(new byte[] { 1, 2, 1, 2, 1, 2 }, data.layer1Data.Take(6));
            Assert.Equal(new byte[] { 7, 8, 7, 8, 7, 8 }, data.layer2Data.Skip(6).Take(6));

            TileDataBlock circle = map(5, 5, 0, 0);
            // Radius 1 around (2, 2) covers the centre and its four neighbours; the diagonal (1,
            // 1), about 1.41 away, stays 0.
            TileUtil.fillCircle(circle, 2, 2, 1, 9, 9);
            Assert.Equal(5, circle.layer1Data.Count(b => b == 9));
            Assert.Equal(9, circle.layer2Data[1 * 5 + 2]);
            Assert.Equal(0, circle.layer1Data[1 * 5 + 1]);
        }

        [Fact]
        public void fillIf_writesOnlyWhereBothChecksPass()
        {
            TileDataBlock data = map(4, 1, 1, 2);
            data.layer1Data[1] = 3;
            data.layer2Data[2] = 5;

            // -1 leaves a layer unchanged; index 1 fails the layer-1 check and index 2 the layer-2
            // check, so 9 lands only at indices 0 and 3.
            TileUtil.fillIf(data, 0, 0, 4, 1, -1, 9, new List<byte> { 1 }, new List<byte> { 2 });
            Assert.Equal(new byte[] { 1, 3, 1, 1 }, data.layer1Data);
            Assert.Equal(new byte[] { 9, 2, 5, 9 }, data.layer2Data);

            // An empty list skips that layer's check, so only index 2, whose layer 2 is 5, gets 6.
            TileUtil.fillIf(data, 0, 0, 4, 1, 6, -1, new List<byte>(), new List<byte> { 5 });
            Assert.Equal(new byte[] { 1, 3, 6, 1 }, data.layer1Data);
        }

        [Fact]
        public void tryToRandomlyPlaceBlock_placesInsideTheBufferOrGivesUp()
        {
            TileDataBlock block = map(2, 3, 7, 8);
            TileDataBlock data = map(20, 20, 1, 2);
            data.layer1Data[0] = 0; // an obstruction outside any buffered spot's reach is fine

            int x, y;
            Assert.True(TileUtil.tryToRandomlyPlaceBlock(data, block, 1, 2, 2, new Random(3), out x, out y));
            // The upper limits are map size minus block size minus 2, e.g. 20 - 2 - 2 = 16 for x.
            Assert.InRange(x, 4, 20 - 2 - 2);
            Assert.InRange(y, 4, 20 - 3 - 2);
            for (int j = -2; j < 5; j++)
            {
                for (int i = -2; i < 4; i++)
                {
                    bool inBlock = i >= 0 && i < 2 && j >= 0 && j < 3;
                    Assert.Equal(inBlock ? 7 : 1, data.layer1Data[(y + j) * 20 + x + i]);
                    Assert.Equal(inBlock ? 8 : 2, data.layer2Data[(y + j) * 20 + x + i]);
                }
            }
            Assert.Equal(6, data.layer1Data.Count(b => b == 7));

            // With layer 2 at 3 instead of 2 no spot qualifies; the failed try returns false,
            // zeroes both outputs and writes nothing.
            TileDataBlock blocked = map(20, 20, 1, 3);
            Assert.False(TileUtil.tryToRandomlyPlaceBlock(blocked, block, 1, 2, 2, new Random(3), out x, out y));
            Assert.Equal(0, x + y);
            Assert.True(blocked.layer1Data.All(b => b == 1));
        }

        [Fact]
        public void makeStraightPath_paintsFromStartToEnd()
        {
            TileDataBlock data = map(8, 8, 0, 0);
            // The path runs from (6, 2) back to (2, 2) and includes both ends, five tiles in all.
            TileUtil.makeStraightPath(data, 6, 2, 2, 2, 0, 5, 6);
            for (int x = 0; x < 8; x++)
            {
                Assert.Equal(x >= 2 && x <= 6 ? 5 : 0, data.layer1Data[2 * 8 + x]);
            }
            Assert.Equal(5, data.layer1Data.Count(b => b == 5));

            TileDataBlock diagonal = map(8, 8, 0, 0);
            // The diagonal from (1, 5) to (5, 1) passes (3, 3), leaving the box's other two
            // corners at 0.
            TileUtil.makeStraightPath(diagonal, 1, 5, 5, 1, 0, 5, 6);
            Assert.Equal(6, diagonal.layer2Data[5 * 8 + 1]);
            Assert.Equal(6, diagonal.layer2Data[3 * 8 + 3]);
            Assert.Equal(6, diagonal.layer2Data[1 * 8 + 5]);
            Assert.Equal(0, diagonal.layer2Data[1 * 8 + 1]);
            Assert.Equal(0, diagonal.layer2Data[5 * 8 + 5]);
        }

        [Fact]
        public void makeRandomPath_drawsAWalkToTheEdgeOrRefuses()
        {
            byte[] grass = { 1 };
            TileDataBlock data = map(64, 64, 1, 1);
            XyPos end = new XyPos(-1, -1);
            Assert.True(TileUtil.makeRandomPath(data, 0, 32, 1, 1, grass, grass, 4, 5, new Random(2), 10, true, 5, end));
            Assert.Equal(4, data.layer1Data[32 * 64 + 0]);
            Assert.Equal(5, data.layer2Data[31 * 64 + 0]);
            Assert.InRange(data.layer1Data.Count(b => b == 4), 30, 64 * 64 - 1);

            TileDataBlock walled = map(64, 64, 1, 1);
            for (int y = 0; y < 64; y++) walled.layer1Data[y * 64 + 20] = 9;
            // The column of 9, not in the grass list, cuts the map at x = 20; the call fails and
            // leaves no tile of 4 behind.
            Assert.False(TileUtil.makeRandomPath(walled, 0, 32, 1, 1, grass, grass, 4, 5, new Random(2), 10, false, 5, new XyPos(0, 0)));
            Assert.Equal(0, walled.layer1Data.Count(b => b == 4));
        }

        [Fact]
        public void extractVanillaMap_placesEachSectionsPiecesOnItsLayer()
        {
            byte[] rom = new byte[0x100000];
            // map 3's event data pointer, at 0x85000 + 3*2, relative to 0x80000
            rom[0x85006] = 0x00;
            rom[0x85007] = 0x10;
            byte[] events =
            {
                0, 0, 1, 50 * 2, 50 * 2,       // piece 1 at (50, 50), before the first marker: not drawn
                0xFF,
                0, 0, 1, 10 * 2, 20 * 2,       // piece 1 at (10, 20), layer 1
                0xFE,
                0, 0, 200, 1 * 2, 2 * 2 + 1,  // piece 200 + 512 = 712 at (1, 2), layer 2
                0xFF,
            };
            // Pointer 0x1000, read low byte first at 0x85006, plus 0x80000 gives 0x81000.
            Array.Copy(events, 0, rom, 0x81000, events.Length);
            // piece pointer table at 0xD0006, indexed by piece number - 1
            rom[0xD0006] = 0x00;
            rom[0xD0007] = 0x02;
            Array.Copy(new byte[] { 2, 2, 0x11, 0x12, 0x13, 0x14 }, 0, rom, 0xD0200, 6);
            rom[0xD0006 + 711 * 2] = 0x40;
            rom[0xD0006 + 711 * 2 + 1] = 0x00;
            // Piece 712's pointer 0x0040 resolves to 0xF0040, not 0xD0040, since its three-tile
            // row is read from there.
            Array.Copy(new byte[] { 3, 1, 0x21, 0x22, 0x23 }, 0, rom, 0xF0040, 5);

            TileDataBlock vanilla = TileUtil.extractVanillaMap(rom, 3);

            Assert.Equal(128, vanilla.width);
            Assert.Equal(new byte[] { 0x11, 0x12 }, vanilla.layer1Data.Skip(20 * 128 + 10).Take(2));
            Assert.Equal(new byte[] { 0x13, 0x14 }, vanilla.layer1Data.Skip(21 * 128 + 10).Take(2));
            Assert.Equal(new byte[] { 0x21, 0x22, 0x23 }, vanilla.layer2Data.Skip(2 * 128 + 1).Take(3));
            // These counts match just the two drawn pieces, so the entry at (50, 50) added
            // nothing.
            Assert.Equal(4, vanilla.layer1Data.Count(b => b != 0));
            Assert.Equal(3, vanilla.layer2Data.Count(b => b != 0));
        }
    }
}
