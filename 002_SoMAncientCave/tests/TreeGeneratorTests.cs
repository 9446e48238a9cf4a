using System;
using System.Linq;
using SoMAncientCave.acnew.mapgen;
using Xunit;

namespace SoMAncientCave.Tests
{
    public class TreeGeneratorTests
    {
        private const byte MARKER = 0x94;

        /// <summary>
        /// Map23's grass, with a 4x4 block of tree markers at (4, 4) and a stray marker at (12, 12).
        /// </summary>
        private static TileDataBlock markedMap()
        {
            TileDataBlock map = new TileDataBlock();
            map.width = 16;
            map.height = 16;
            TileUtil.fill(map, 0xBB, 0x04);
            TileUtil.fill(map, 4, 4, 4, 4, 0xBB, MARKER);
            map.layer2Data[12 * 16 + 12] = MARKER;
            return map;
        }

        [Fact]
        public void placeTrees_turnsAMarkerBlockIntoATreeAndClearsStrays()
        {
            TileDataBlock old = markedMap();
            WorldMapTests.captureLog(() => Tileset0TreeGeneratorOld.placeTrees(old, MARKER));
            TileDataBlock tiles = markedMap();
            Tileset0TreeGenerator.placeTrees(tiles, 0);

            foreach (TileDataBlock map in new[] { old, tiles })
            {
                Assert.DoesNotContain(MARKER, map.layer2Data);
                // the stray marker becomes invisible over grass
                Assert.Equal(0, map.layer2Data[12 * 16 + 12]);
                Assert.Equal(148, map.layer1Data[12 * 16 + 12]);
                // the crown's top row and the row below it
                Assert.Equal(new byte[] { 89, 90, 89, 90 }, map.layer2Data.Skip(4 * 16 + 4).Take(4));
                Assert.Equal(new byte[] { 148, 148, 148, 148 }, map.layer1Data.Skip(4 * 16 + 4).Take(4));
                Assert.Equal(new byte[] { 105, 106, 105, 106 }, map.layer2Data.Skip(5 * 16 + 4).Take(4));
                Assert.Equal(new byte[] { 108, 109, 108, 109 }, map.layer1Data.Skip(5 * 16 + 4).Take(4));
                // the trimmed lower block: its trunk, then the stumps two rows past the markers
                Assert.Equal(new byte[] { 107, 108 }, map.layer2Data.Skip(7 * 16 + 5).Take(2));
                Assert.Equal(new byte[] { 103, 104 }, map.layer2Data.Skip(8 * 16 + 5).Take(2));
                Assert.Equal(new byte[] { 75, 76 }, map.layer1Data.Skip(9 * 16 + 5).Take(2));
                Assert.Equal(0x04, map.layer2Data[3 * 16 + 4]);
            }
            Assert.Equal(old.layer1Data, tiles.layer1Data);
            Assert.Equal(old.layer2Data, tiles.layer2Data);
        }

        /// <summary>
        /// Grass with a marker column two wide and six tall at the left edge, the right edge or both.
        /// </summary>
        private static TileDataBlock edgeMap(bool leftEdge, bool rightEdge)
        {
            TileDataBlock map = new TileDataBlock();
            map.width = 16;
            map.height = 16;
            TileUtil.fill(map, 0xBB, 0x04);
            if (leftEdge) TileUtil.fill(map, 0, 0, 2, 6, 0xBB, MARKER);
            if (rightEdge) TileUtil.fill(map, 14, 0, 2, 6, 0xBB, MARKER);
            return map;
        }

        [Fact]
        public void placeTrees_trimsAnEdgeBlockWithoutLookingAcrossTheMap()
        {
            Action<TileDataBlock>[] generators = { map => Tileset0TreeGeneratorOld.placeTrees(map, MARKER), map => Tileset0TreeGenerator.placeTrees(map, 0) };
            foreach (Action<TileDataBlock> placeTrees in generators)
            {
                TileDataBlock left = edgeMap(true, false);
                TileDataBlock right = edgeMap(false, true);
                TileDataBlock both = edgeMap(true, true);
                WorldMapTests.captureLog(() => { placeTrees(left); placeTrees(right); placeTrees(both); });
                // each half comes out the same whatever stands at the other edge
                for (int y = 0; y < 16; y++)
                {
                    Assert.Equal(left.layer1Data.Skip(y * 16).Take(8), both.layer1Data.Skip(y * 16).Take(8));
                    Assert.Equal(left.layer2Data.Skip(y * 16).Take(8), both.layer2Data.Skip(y * 16).Take(8));
                    Assert.Equal(right.layer1Data.Skip(y * 16 + 8).Take(8), both.layer1Data.Skip(y * 16 + 8).Take(8));
                    Assert.Equal(right.layer2Data.Skip(y * 16 + 8).Take(8), both.layer2Data.Skip(y * 16 + 8).Take(8));
                }
            }
        }
    }
}
