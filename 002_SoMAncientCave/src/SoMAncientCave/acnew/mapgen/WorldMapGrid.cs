/*
 * Records which world-map grid cells hold a map and what each one is, and prints the layout to the
 * debug log. Cells live in a sparse dictionary keyed by y then x, so coordinates may be negative
 * and only occupied cells take space. setOccupied creates a MapTile that callers configure through
 * its chaining setters and its connections and miscData dictionaries; getTile and getAll read
 * cells back, and logWorldMap draws each cell as a 7×7 text box showing its exits, type and
 * tileset.
 */
using System;
using System.Collections.Generic;
using SoMAncientCave.logging;
using SoMAncientCave.acnew.mapmgmt;

namespace SoMAncientCave.acnew.mapgen
{
    public class WorldMapGrid
    {
        public class MapTile
        {
            public bool connectable;
            public string tilesetName;
            public string mapType;
            public int width, height;
            public int worldX, worldY;
            /// <summary>
            /// Keyed by direction as an int; logWorldMap checks the ObjDir values UP, DOWN, LEFT
            /// and RIGHT to draw exits, and the values stored under those keys are not read in this
            /// class.
            /// </summary>
            public Dictionary<int, int> connections = new Dictionary<int, int>();
            public Dictionary<string, object> miscData = new Dictionary<string, object>();

            /// <summary>
            /// Each setter returns this so calls can be chained, e.g. setOccupied(x,
            /// y).setTileset(...).setMapType(...).
            /// </summary>
            public MapTile setConnectable(bool connectable)
            {
                this.connectable = connectable;
                return this;
            }

            public MapTile setTileset(string tilesetName)
            {
                this.tilesetName = tilesetName;
                return this;
            }

            public MapTile setMapType(string mapType)
            {
                this.mapType = mapType;
                return this;
            }

            public MapTile setWidth(int width)
            {
                this.width = width;
                return this;
            }

            public MapTile setHeight(int height)
            {
                this.height = height;
                return this;
            }
        }

        private Dictionary<int, Dictionary<int, MapTile>> occupiedTiles = new Dictionary<int,Dictionary<int,MapTile>>();

        /// <summary>
        /// Replaces any tile already at (x, y) with a fresh one, discarding its connections and
        /// data, and returns it for configuration.
        /// </summary>
        public MapTile setOccupied(int x, int y)
        {
            if (!occupiedTiles.ContainsKey(y)) {
                occupiedTiles[y] = new Dictionary<int, MapTile>();
            }
            occupiedTiles[y][x] = new MapTile();
            occupiedTiles[y][x].worldX = x;
            occupiedTiles[y][x].worldY = y;
            return occupiedTiles[y][x];
        }

        /// <summary>
        /// Returns null for an unoccupied cell.
        /// </summary>
        public MapTile getTile(int x, int y)
        {
            if (!occupiedTiles.ContainsKey(y)) return null;
            if (!occupiedTiles[y].ContainsKey(x)) return null;
            return occupiedTiles[y][x];
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so changes made through it alter the grid.
        /// </summary>
        public Dictionary<int, Dictionary<int, MapTile>> getAll() {
            return occupiedTiles;
        }

        public void logWorldMap()
        {
            int WX = 7;
            int WY = WX;
            // The bounds start at 0, so the printed range always includes the origin even when it
            // is unoccupied.
            int minX = 0, minY = 0, maxX = 0, maxY = 0;
            Dictionary<string, string> typeToAbbr = new Dictionary<string, string>();
            typeToAbbr["field"] = "fld";
            typeToAbbr["boss"] = "bos";
            typeToAbbr["town"] = "twn";

            Dictionary<string, string> tileToAbbr = new Dictionary<string, string>();
            tileToAbbr["forest"] = "frs";
            tileToAbbr["cave"] = "cav";
            tileToAbbr["snow forest"] = "sno";
            tileToAbbr["ice country"] = "ice";
            tileToAbbr["upper land"] = "upp";
            tileToAbbr["pure land"] = "pur";
            tileToAbbr["desert"] = "des";

            LoggingService.logDebug("WORLD MAP:", "mapdata");
            foreach (int y in occupiedTiles.Keys) {
                if (y < minY) minY = y;
                if (y > maxY) maxY = y;
                foreach (int x in occupiedTiles[y].Keys) {
                    if (x < minX) minX = x;
                    if (x > maxX) maxX = x;
                }
            }
            // Each grid row prints as WY = 7 text lines: dy 0 is the top border with ^ for an UP
            // connection, dy 6 is the bottom with v for DOWN, dy 2 marks the origin with ***, dy 3
            // shows the type abbreviation between < and > for LEFT and RIGHT exits, and dy 4 shows
            // the tileset abbreviation.
            for (int y = minY; y <= maxY; y++) {
                for (int dy = 0; dy < WY; dy++) {
                    string row = "";
                    for (int x = minX; x <= maxX; x++) {
                        // A y between minY and maxY with no entries is drawn as an empty row.
                        if (occupiedTiles.ContainsKey(y) && occupiedTiles[y].ContainsKey(x)) {
                            MapTile mapTile = occupiedTiles[y][x];
                            if (dy == 0) {
                                char upExit = '-';
                                if (mapTile.connections.ContainsKey((int)ObjDir.UP)) {
                                    upExit = '^';
                                }
                                row += "/--" + upExit + "--\\";
                            } else if (dy == WY - 1) {
                                char downExit = '-';
                                if (mapTile.connections.ContainsKey((int)ObjDir.DOWN)) {
                                    downExit = 'v';
                                }
                                row += "\\--" + downExit + "--/";
                            } else if (dy == (WY / 2) - 1) {
                                if (x == 0 && y == 0) {
                                    row += "| *** |";
                                } else {
                                    row += "|     |";
                                }
                            } else if (dy == WY / 2) {
                                string abbr = "???";
                                if (mapTile.mapType != null && typeToAbbr.ContainsKey(mapTile.mapType)) {
                                    abbr = typeToAbbr[mapTile.mapType];
                                }
                                // Any mapType starting with "connector" shows as con, overriding
                                // the table; unknown or null values show ???.
                                if (mapTile.mapType != null && mapTile.mapType.StartsWith("connector")) {
                                    abbr = "con";
                                }
                                char leftExit = '|';
                                if (mapTile.connections.ContainsKey((int)ObjDir.LEFT)) {
                                    leftExit = '<';
                                }
                                char rightExit = '|';
                                if (mapTile.connections.ContainsKey((int)ObjDir.RIGHT)) {
                                    rightExit = '>';
                                }
                                row += leftExit + " " + abbr + " " + rightExit;
                            } else if (dy == (WY / 2) + 1) {
                                string abbr = "???";
                                if (mapTile.tilesetName != null && tileToAbbr.ContainsKey(mapTile.tilesetName)) {
                                    abbr = tileToAbbr[mapTile.tilesetName];
                                }
                                row += "| " + abbr + " |";
                            } else {
                                row += "|     |";
                            }
                        } else {
                            // Unoccupied cells print as a solid 7-character block, so the columns
                            // stay aligned.
                            row += "xxxxxxx";
                        }
                    }
                    LoggingService.logDebug(row, "mapdata");
                }
            }
        }
    }
}
