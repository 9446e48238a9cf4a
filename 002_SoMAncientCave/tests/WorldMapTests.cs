/*
 * Tests world-map generation: the random grid of map cells and their paired doors, the text
 * drawing of that grid, the dispatch from cell type to tileset builder, one field builder and the
 * start event. Generator progress goes to standard output, so captureLog swaps Console.Out for a
 * StringWriter around a call and restores it afterwards; because Console.Out is shared by the
 * whole process, the assembly attribute turns off parallel tests so one test's capture cannot
 * swallow another's output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SoMAncientCave.acnew.events;
using SoMAncientCave.acnew.mapgen;
using SoMAncientCave.acnew.mapgen.vanillalike;
using SoMAncientCave.acnew.mapmgmt;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SoMAncientCave.Tests
{
    public class WorldMapTests
    {
        /// <summary>
        /// Runs action with standard output captured, and returns what was written.
        /// </summary>
        internal static string captureLog(Action action)
        {
            // The finally block puts the old writer back even when action throws, so later output
            // is not lost into this log.
            TextWriter original = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(original);
            }
            return log.ToString();
        }

        [Fact]
        public void generateWorldMapStructure_pairsEveryDoorWithinItsEdge()
        {
            WorldMapGrid grid = new WorldMapGrid();
            captureLog(() => WorldMapGenerator.generateWorldMapStructure(new Random(7), grid, 64, 48));

            WorldMapGrid.MapTile origin = grid.getTile(0, 0);
            Assert.Equal("town", origin.mapType);
            Assert.Equal(64, origin.width);
            Assert.Equal(48, origin.height);
            Assert.Equal("forest", origin.tilesetName);
            Assert.NotEmpty(origin.connections);

            // Door keys 0 to 3 are indexed as up, down, left, right: dx and dy give the
            // neighbour's offset and opposite the key its matching door must use, e.g. a key-3
            // door at (0, 0) needs a key-2 door at (1, 0).
            int[] dx = { 0, 0, -1, 1 };
            int[] dy = { -1, 1, 0, 0 };
            int[] opposite = { 1, 0, 3, 2 };
            var types = new HashSet<string>();
            // getAll groups cells by y, then by x, and each cell must carry the same coordinates
            // as its keys.
            foreach (var row in grid.getAll())
            {
                foreach (var cell in row.Value)
                {
                    WorldMapGrid.MapTile tile = cell.Value;
                    Assert.Equal(row.Key, tile.worldY);
                    Assert.Equal(cell.Key, tile.worldX);
                    // Types can carry fields after a colon, as in connector:desert:3, so only the
                    // part before it is collected.
                    types.Add(tile.mapType.Split(':')[0]);
                    if (tile.mapType != "town")
                    {
                        Assert.InRange(tile.width, 40, 79);
                        Assert.InRange(tile.height, 40, 79);
                    }
                    foreach (var door in tile.connections)
                    {
                        WorldMapGrid.MapTile other = grid.getTile(tile.worldX + dx[door.Key], tile.worldY + dy[door.Key]);
                        Assert.NotNull(other);
                        Assert.True(other.connections.ContainsKey(opposite[door.Key]));
                        // Up and down doors lie along the width, left and right ones along the
                        // height, at positions from 15 to the edge length minus 16; e.g. 64 wide
                        // allows 15 to 48.
                        int edge = door.Key < 2 ? tile.width : tile.height;
                        // Town doors are rounded down to even, so 15 can become 14.
                        Assert.InRange(door.Value, tile.mapType == "town" ? 14 : 15, edge - 16);
                    }
                }
            }
            Assert.Contains("field", types);
            Assert.Contains("connector", types);
            Assert.Contains("boss", types);
        }

        [Fact]
        public void generateWorldMapStructure_givesATownOnTheGridOnlyItsOwnDoorsToppedUpToTwo()
        {
            WorldMapGrid grid = new WorldMapGrid();
            // A town already stands on the grid with one door, down at 20, before generation
            // starts.
            grid.setOccupied(0, 0).setWidth(64).setHeight(48).setConnectable(true).setMapType("town").setTileset("forest")
                .connections[(int)ObjDir.DOWN] = 20;
            string log = captureLog(() => WorldMapGenerator.generateWorldMapStructure(new Random(7), grid, 64, 48));

            // Exactly two adjacent maps are logged from 0/0, one of them 0/1 behind the preset
            // down door.
            string[] made = log.Split('\n').Where(line => line.Contains("Making adjacent map from 0/0 ")).ToArray();
            Assert.Equal(2, made.Length);
            Assert.Contains(made, line => line.Contains(" to 0/1 "));
        }

        [Fact]
        public void logWorldMap_drawsEachCellWithItsExits()
        {
            WorldMapGrid grid = new WorldMapGrid();
            grid.setOccupied(0, 0).setMapType("town").setTileset("forest").connections[(int)ObjDir.RIGHT] = 20;
            WorldMapGrid.MapTile connector = grid.setOccupied(1, 0).setMapType("connector:desert:3").setTileset("desert");
            connector.connections[(int)ObjDir.LEFT] = 20;
            connector.connections[(int)ObjDir.DOWN] = 30;
            grid.setOccupied(1, 1).setMapType("boss").connections[(int)ObjDir.UP] = 30;

            // Each cell is drawn as a 7x7 box: type and tileset as three-letter tags, *** on the
            // town, ??? for a missing tileset, paired doors as >< or v over ^, and xxxxxxx where
            // no cell stands.
            string[] lines = captureLog(grid.logWorldMap).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

            Assert.Equal(new[]
            {
                "[mapdata] WORLD MAP:",
                "[mapdata] /-----\\/-----\\",
                "[mapdata] |     ||     |",
                "[mapdata] | *** ||     |",
                "[mapdata] | twn >< con |",
                "[mapdata] | frs || des |",
                "[mapdata] |     ||     |",
                "[mapdata] \\-----/\\--v--/",
                "[mapdata] xxxxxxx/--^--\\",
                "[mapdata] xxxxxxx|     |",
                "[mapdata] xxxxxxx|     |",
                "[mapdata] xxxxxxx| bos |",
                "[mapdata] xxxxxxx| ??? |",
                "[mapdata] xxxxxxx|     |",
                "[mapdata] xxxxxxx\\-----/",
            }, lines);

            // rows between the bounds with no cells at all are drawn empty
            WorldMapGrid below = new WorldMapGrid();
            below.setOccupied(0, 2).setMapType("field");
            lines = captureLog(below.logWorldMap).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            // Rows 0 to 2 are drawn, 7 lines each, after the header; lines[18] is the fourth line
            // of row 2's box, where the type tag goes.
            Assert.Equal(1 + 3 * 7, lines.Length);
            Assert.True(lines.Skip(1).Take(14).All(line => line == "[mapdata] xxxxxxx"));
            Assert.Equal("[mapdata] | fld |", lines[18]);
        }

        /// <summary>
        /// Records which builder was called and returns one empty CompositeMap keyed by the current
        /// mapNum, advancing it, so the dispatch test can count both calls and maps.
        /// </summary>
        private class RecordingTilesetGenerator : TilesetGenerator
        {
            public List<string> calls = new List<string>();

            private Dictionary<int, CompositeMap> made(ref int mapNum, string call)
            {
                calls.Add(call);
                var maps = new Dictionary<int, CompositeMap>();
                maps[mapNum++] = new CompositeMap();
                return maps;
            }

            public override Dictionary<int, CompositeMap> createTown(byte[] origRom, byte[] newRom, ref int newCodeOffset,
                ref int mapNum, ref int doorNum, WorldMapGrid.MapTile worldMapTile, Random r)
            {
                return made(ref mapNum, "town");
            }

            public override Dictionary<int, CompositeMap> createField(byte[] origRom, byte[] newRom, ref int newCodeOffset,
                ref int mapNum, ref int doorNum, WorldMapGrid.MapTile worldMapTile, Random r)
            {
                return made(ref mapNum, "field");
            }

            public override Dictionary<int, CompositeMap> createConnector(byte[] origRom, byte[] newRom, ref int newCodeOffset,
                ref int mapNum, ref int doorNum, WorldMapGrid.MapTile worldMapTile, Random r, string nextTileset, int doorDir)
            {
                return made(ref mapNum, "connector " + nextTileset + " " + doorDir);
            }

            public override void postProcessWorldMapGeneration(WorldMapGrid worldMap, Random r)
            {
            }
        }

        [Fact]
        public void generateMaps_picksTheBuilderForTheCellType()
        {
            var generator = new RecordingTilesetGenerator();
            int offset = 0, mapNum = 10, doorNum = 0;
            WorldMapGrid grid = new WorldMapGrid();
            Random r = new Random(1);

            foreach (string type in new[] { "town", "field", "boss", "connector:snow forest:2" })
            {
                var maps = generator.generateMaps(null, null, ref offset, ref mapNum, ref doorNum, grid.setOccupied(0, 0).setMapType(type), r);
                // A boss cell calls no builder and yields no maps.
                Assert.Equal(type == "boss" ? 0 : 1, maps.Count);
            }

            // The connector type's fields after the colons reach createConnector as the tileset
            // name and door direction, "snow forest" and 2.
            Assert.Equal(new[] { "town", "field", "connector snow forest 2" }, generator.calls);
            // Three builder calls starting from 10 leave mapNum at 13.
            Assert.Equal(13, mapNum);
        }

        [Fact]
        public void map23CreateField_fillsAndReturnsNull()
        {
            int offset = 0, mapNum = 0, doorNum = 0;
            WorldMapGrid.MapTile tile = new WorldMapGrid().setOccupied(0, 0).setWidth(40).setHeight(50).setMapType("field");
            // A 40x50 field cell is built with null ROMs, and the method returns null rather than
            // a set of maps.
            Assert.Null(new Map23().createField(null, null, ref offset, ref mapNum, ref doorNum, tile, new Random(1)));
        }

        [Fact]
        public void makeEvents_writesTheStartEvent()
        {
            var events = new Dictionary<int, List<byte>>();
            // Door number 0x123 splits into DOOR_BASE + 1 and the low byte 0x23, as the expected
            // bytes below show; the script lands under key 1024.
            new NewAcEventGenerator().makeEvents(events, 0x123);

            var cmd = rando.EventCommandEnum.INCREMENT_FLAG;
            Assert.Equal(new byte[]
            {
                cmd.Value, 0xF8,
                (byte)(rando.EventCommandEnum.DOOR_BASE.Value + 1), 0x23,
                rando.EventCommandEnum.DECREMENT_FLAG.Value, 0xF8,
                rando.EventCommandEnum.SET_FLAG.Value, 0x0C, 0x01,
                cmd.Value, 0x00,
                rando.EventCommandEnum.END.Value
            }, events[1024]);
        }
    }
}
