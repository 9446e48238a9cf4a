/*
 * Turns a tileset number and a tile type into a tile number and layer, and writes that tile into a
 * TileDataBlock. Lookup goes by tileset number and then by type; only tileset 0 is defined, so any
 * other number, or a type not listed, throws KeyNotFoundException. setForMap bounds-checks the
 * cell before looking anything up, then indexes row by row as y * width + x into the layer the
 * definition names.
 */
using System.Collections.Generic;

namespace SoMAncientCave.acnew.mapgen
{
    /// <summary>
    /// Tile numbers, and the layer each lives on, for the tile types of each tileset. Tileset 0's
    /// numbers are those Tileset0TreeGeneratorOld writes for the same part of a tree, on the same
    /// layer, and Map23's tree marker.
    /// </summary>
    public class Tilesets
    {
        /// <summary>
        /// layer2 set means the tile goes into layer2Data, cleared means layer1Data.
        /// </summary>
        public class TileDef
        {
            public bool layer2;
            public byte tileNum;

            public TileDef(bool layer2, byte tileNum)
            {
                this.layer2 = layer2;
                this.tileNum = tileNum;
            }
        }

        /// <summary>
        /// These type numbers, 0 to 18, are keys into each tileset's dictionary, not tile numbers.
        /// </summary>
        public const int TILETYPE_TREE_PLACEMENT_INDICATOR = 0;
        public const int TILETYPE_GRASS_NOCOLLISION_SPRITES_ON_TOP = 1;
        public const int TILETYPE_GRASS_COLLISION = 2;
        public const int TILETYPE_INVISIBLE_NONCOLLISIONLAYER = 3;
        public const int TILETYPE_INVISIBLE_COLLISION = 4;
        public const int TILETYPE_TREE_UPPERLEFT = 5;
        public const int TILETYPE_TREE_UPPERRIGHT = 6;
        public const int TILETYPE_TREE_UPPERLEFT_EDGE = 7;
        public const int TILETYPE_TREE_UPPERRIGHT_EDGE = 8;
        public const int TILETYPE_TREE_MIDLEFT_EDGE = 9;
        public const int TILETYPE_TREE_MIDRIGHT_EDGE = 10;
        public const int TILETYPE_TREE_MIDLEFT_EDGE_COLLISION = 11;
        public const int TILETYPE_TREE_MIDRIGHT_EDGE_COLLISION = 12;
        public const int TILETYPE_TREE_MIDDLELEFT = 13;
        public const int TILETYPE_TREE_MIDDLERIGHT = 14;
        public const int TILETYPE_TREE_LOWERLEFT_EDGE = 15;
        public const int TILETYPE_TREE_LOWERRIGHT_EDGE = 16;
        public const int TILETYPE_TREE_STUMP_LEFT = 17;
        public const int TILETYPE_TREE_STUMP_RIGHT = 18;

        /// <summary>
        /// A tile number repeats only across the two layers: 0x94 (148) is the tree marker on layer
        /// 2 and grass on layer 1, 108 is the middle-right tree tile on layer 2 and the colliding
        /// mid-left edge on layer 1, and 0 appears once on each layer. A tile number therefore
        /// identifies a type only together with its layer.
        /// </summary>
        private static Dictionary<int, Dictionary<int, TileDef>> tilesets = new Dictionary<int, Dictionary<int, TileDef>>
        {
            {
                0, new Dictionary<int, TileDef>
                {
                    { TILETYPE_TREE_PLACEMENT_INDICATOR, new TileDef(true, 0x94) },
                    { TILETYPE_GRASS_NOCOLLISION_SPRITES_ON_TOP, new TileDef(false, 148) },
                    { TILETYPE_GRASS_COLLISION, new TileDef(false, 187) },
                    { TILETYPE_INVISIBLE_NONCOLLISIONLAYER, new TileDef(true, 0) },
                    { TILETYPE_INVISIBLE_COLLISION, new TileDef(false, 0) },
                    { TILETYPE_TREE_UPPERLEFT, new TileDef(true, 91) },
                    { TILETYPE_TREE_UPPERRIGHT, new TileDef(true, 92) },
                    { TILETYPE_TREE_UPPERLEFT_EDGE, new TileDef(true, 89) },
                    { TILETYPE_TREE_UPPERRIGHT_EDGE, new TileDef(true, 90) },
                    { TILETYPE_TREE_MIDLEFT_EDGE, new TileDef(true, 105) },
                    { TILETYPE_TREE_MIDRIGHT_EDGE, new TileDef(true, 106) },
                    { TILETYPE_TREE_MIDLEFT_EDGE_COLLISION, new TileDef(false, 108) },
                    { TILETYPE_TREE_MIDRIGHT_EDGE_COLLISION, new TileDef(false, 109) },
                    { TILETYPE_TREE_MIDDLELEFT, new TileDef(true, 107) },
                    { TILETYPE_TREE_MIDDLERIGHT, new TileDef(true, 108) },
                    { TILETYPE_TREE_LOWERLEFT_EDGE, new TileDef(true, 103) },
                    { TILETYPE_TREE_LOWERRIGHT_EDGE, new TileDef(true, 104) },
                    { TILETYPE_TREE_STUMP_LEFT, new TileDef(false, 75) },
                    { TILETYPE_TREE_STUMP_RIGHT, new TileDef(false, 76) },
                }
            },
        };

        /// <summary>
        /// Returns the whole definition, layer included, not just the number.
        /// </summary>
        public static TileDef getTileNum(int tilesetNum, int type)
        {
            return tilesets[tilesetNum][type];
        }

        /// <summary>
        /// Writes the type's tile number on its layer at (x, y); cells outside the map are skipped.
        /// </summary>
        public static void setForMap(TileDataBlock map, int tilesetNum, int x, int y, int type)
        {
            // On a 64-wide map, x = 64 or x = -1 is skipped without error, so a shape whose tiles
            // run past an edge is drawn only where it fits.
            if (x < 0 || y < 0 || x >= map.width || y >= map.height) return;
            // The lookup comes after the bounds check, so an unknown type at an off-map cell
            // returns without throwing. On the map, a 64-wide map puts (3, 2) at index 2 * 64 + 3
            // = 131.
            TileDef def = getTileNum(tilesetNum, type);
            (def.layer2 ? map.layer2Data : map.layer1Data)[y * map.width + x] = def.tileNum;
        }
    }
}
