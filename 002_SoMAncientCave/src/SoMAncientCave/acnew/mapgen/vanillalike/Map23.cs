/*
 * A field generator whose createField sizes a tile block from the world-map tile, fills it
 * entirely with one layer-1/layer-2 tile pair, and returns null, so callers receive no composite
 * maps; its world-map hook does nothing.
 */
using System;
using System.Collections.Generic;
using SoMAncientCave.acnew.mapgen._interface;
using SoMAncientCave.acnew.mapmgmt;

namespace SoMAncientCave.acnew.mapgen.vanillalike
{
    /// <summary>
    /// A simple forest field
    /// </summary>
    public class Map23 : FieldGenerator
    {
        /// <summary>
        /// Leaves the world map unchanged.
        /// </summary>
        public void postProcessWorldMapGeneration(WorldMapGrid worldMap, Random r)
        {
        }

        public Dictionary<int, CompositeMap> createField(byte[] origRom, byte[] newRom, ref int newCodeOffset, ref int mapNum, ref int doorNum, WorldMapGrid.MapTile worldMapTile, Random r)
        {
            int ACTUALSIZE = 10;

            int width = worldMapTile.width;
            int height = worldMapTile.height;
            // The block starts with null layer arrays; TileUtil.fill allocates them from
            // width*height.
            TileDataBlock map = new TileDataBlock();
            map.width = worldMapTile.width;
            map.height = worldMapTile.height;
            byte grasstile1 = 0xBB;
            byte grasstile1back = 0x04;
            byte treetile = 0x94;
            TileUtil.fill(map, grasstile1, grasstile1back);
            return null;
        }

        void createRiver()
        {

        }
    }
}
