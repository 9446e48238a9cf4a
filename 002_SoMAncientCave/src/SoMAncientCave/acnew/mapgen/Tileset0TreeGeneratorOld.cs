/*
 * Turns marker tiles in a map's layer 2 into trees, writing fixed tile numbers straight into
 * layer1Data and layer2Data. placeTrees builds a bool grid of marker cells, keeps only fully
 * marked 2x2 blocks, drops blocks without a tree block above or below, and on block rows y = 2, 6,
 * 10, ... drops lone blocks and trims one column off each end of a run. A final sweep writes each
 * block's cells from its empty neighbours, including a trunk and a stump below the lowest block,
 * and turns leftover marker cells into grass. The surviving tree grid is then logged row by row at
 * debug level.
 */
using SoMAncientCave.logging;

namespace SoMAncientCave.acnew.mapgen
{
    public class Tileset0TreeGeneratorOld
    {

        /// <summary>
        /// The marker is always read from layer2Data; no tileset is consulted. Indexes are
        /// row-major, y * map.width + x.
        /// </summary>
        public static void placeTrees(TileDataBlock map, byte treeIndicatorValueL2)
        {
            // Tile numbers for one tileset, fixed in code; every write below uses these names
            // rather than looking types up.
            byte GRASS_NO_COLLISION_SPRITES_ON_TOP = 91;
            byte TREE_UPPERLEFT = 92;
            byte TREE_MIDLEFT = 107;
            byte TREE_MIDRIGHT = 108;
            byte TREE_UPPERRIGHT = 90;
            byte TREE_MIDDLERIGHT = 104;
            byte INVISIBLE_NONCOLLISION = 0;
            byte TREE_STUMP_LEFT = 76;
            byte TREE_MIDDLELEFT = 103;
            byte TREE_STUMP_RIGHT = 75;
            byte TREE_LOWERLEFT = 106;
            byte TREE_LOWERRIGHT = 105;
            byte TREE_UPPERLEFT2 = 109;
            byte TREE_UPPERRIGHT2 = 108;
            byte TREE_UPPERRIGHT_EDGE = 89;
            byte GRASS_COLLISION_NOSPRITES = 169;
            byte GRASS_COLLISION_SPRITES_ON_TOP = 148;
            byte TREE_MIDLEFT2 = 187;

            // layer2 is a copy used only by the first pass. The final sweep's marker tests read
            // map.layer2Data itself, which that same sweep is rewriting.
            byte[] layer2 = new byte[map.layer2Data.Length];
            bool[] trees = new bool[map.layer2Data.Length];

            for (int i = 0; i < map.layer2Data.Length; i++)
            {
                layer2[i] = map.layer2Data[i];
                trees[i] = layer2[i] == treeIndicatorValueL2;
            }

            //first pass
            for (int y = 0; y < map.height; y += 2)
            {
                for (int x = 0; x < map.width; x += 2)
                {
                    // With an odd width or height, the trailing column or row is skipped, so its
                    // cells keep the per-cell marker result. Example: height 7 processes y = 0, 2
                    // and 4, while y = 6 is skipped because 6 > 5.
                    bool outOfBounds = y > map.height - 2;
                    if (x > map.width - 2 || outOfBounds)
                    {
                        //ignore
                        continue;
                    }

                    // All four cells must match for the block to count; any mismatch clears the
                    // whole block.
                    int treesInSquare = 0;
                    for(int j=0; j<2; j++)
                    {
                        for(int i=0; i<2; i++)
                        {
                            if(layer2[(y+j)*map.width + x+i] == treeIndicatorValueL2) treesInSquare++;
                        }
                    }
                    for (int j = 0; j < 2; j++)
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            trees[(y+j)*map.width + x+i] = treesInSquare == 4;
                        }
                    }
                }
            }

            //second pass
            bool[] orig = new bool[trees.Length];
            // A snapshot, so clearing one block cannot change how its neighbours are judged in
            // this pass.
            for(int i=0; i<trees.Length; i++)
            {
                orig[i] = trees[i];
            }
            // A tree block is cleared when the blocks two rows above and two rows below are both
            // empty. Example: with blocks only at y = 2 and 4, neither is cleared because each
            // sees the other. A block at y = 8 with empty blocks at 6 and 10 is cleared.
            for (int y = 2; y < map.height - 2; y += 2)
            {
                for (int x = 0; x < map.width; x += 2)
                {
                    int checkAbove = y - 2;
                    int checkBelow = y + 2;
                    if (orig[y * map.width + x] && !orig[checkAbove * map.width + x] && !orig[checkBelow*map.width+x])
                    {
                        for (int j = 0; j < 2; j++)
                        {
                            for (int i = 0; i < 2; i++)
                            {
                                trees[(y + j) * map.width + x + i] = false;
                            }
                        }
                    }
                }
            }

            //third pass
            for (int i = 0; i < trees.Length; i++)
            {
                // A fresh snapshot, so each left and right test sees the blocks before this pass
                // trims any of them.
                orig[i] = trees[i];
            }
            // Only every other block row (y = 2, 6, 10, ...) is trimmed. On those rows a lone
            // block is removed, and the outer column of each end block is removed, so a run of
            // three blocks keeps four columns. Past the map's left or right edge there is no tree.
            for (int y = 2; y < map.height - 2; y += 4)
            {
                for (int x = 0; x < map.width; x += 2)
                {
                    int checkLeft = x - 2;
                    int checkRight = x + 2;
                    bool treeLeft = checkLeft >= 0 && orig[y * map.width + checkLeft];
                    bool treeRight = checkRight < map.width && orig[y * map.width + checkRight];
                    if (orig[y * map.width + x] && !treeLeft && !treeRight)
                    {   //3 wide trees get removed
                        for (int j = 0; j < 2; j++)
                        {
                            for (int i = 0; i < 2; i++)
                            {
                                trees[(y + j) * map.width + x + i] = false;
                            }
                        }
                    }
                    // Example: a run of two blocks at x = 0 and 2 keeps columns 1 and 2. Off the
                    // left edge counts as no tree, so x = 0 loses column 0, and x = 2 loses column
                    // 3.
                    if (orig[y * map.width + x] && !treeLeft && treeRight)
                    {   //only tree squares on right side remain
                        trees[y*map.width+x] = false;
                        trees[(y+1)*map.width+x] = false;
                    }
                    if (orig[y * map.width + x] && treeLeft && !treeRight)
                    {   //only tree squares on left side remain
                        trees[y*map.width+x+1] = false;
                        trees[(y+1)*map.width+x+1] = false;
                    }
                }
            }

            for (int y = 0; y < map.height; y += 2)
            {
                // On rows with y % 4 == 2, the same rows the third pass trimmed, every ternary
                // below picks the other value of its pair.
                bool useAlternateSprites = (y % 4) == 2;

                for (int x = 0; x < map.width; x += 2)
                {
                    int checkLeft = x - 1;
                    int checkRight = x + 2;
                    int checkAbove = y - 1;
                    int checkBelow = y + 2;
                    // Each b... flag is true only when its neighbour is inside these bounds and
                    // not a tree, so a neighbour off the map counts like a tree. The right and
                    // below bounds are one cell stricter than the array needs.
                    bool bleftok = checkLeft >= 0;
                    bool brightok = checkRight < map.width - 1;
                    bool baboveok = checkAbove >= 0;
                    // This bound also guarantees that rows y + 2 and y + 3 exist for the trunk
                    // writes. Example: with height 10, y = 6 passes because 8 < 9, and y = 8
                    // fails.
                    bool bbelowok = checkBelow < map.height - 1;

                    bool bleft = bleftok && !trees[y * map.width + checkLeft];

                    bool bright = brightok && !trees[y * map.width + checkRight];

                    bool babove = baboveok && !trees[checkAbove * map.width + x];

                    bool babove2 = baboveok && !trees[checkAbove * map.width + x + 1];

                    bool bbelow = bbelowok && !trees[checkBelow * map.width + x];

                    bool bbelow2 = bbelowok && !trees[checkBelow * map.width + x + 1];

                    // babove3 needs both the right cell and the cell above the top-right to be
                    // empty; babove4 is the left-side counterpart.
                    bool babove3 = baboveok && brightok && !trees[y * map.width + checkRight] && !trees[checkAbove * map.width + x + 1];
                    bool babove4 = baboveok && bleftok && !trees[y * map.width + checkLeft] && !trees[checkAbove * map.width + x];

                    for (int i = 0; i < 4; i++)
                    {
                        if (i == 0)
                        {   //top-left tile
                            if (trees[y * map.width + x])
                            {
                                // An edge top cell writes layer2 and also puts
                                // GRASS_COLLISION_SPRITES_ON_TOP in layer1. The inner case below
                                // writes only layer2 and leaves layer1 unchanged.
                                if (babove)
                                {   //empty area above, is the top slanting bit of tree
                                    map.layer2Data[y * map.width + x] = useAlternateSprites ? TREE_UPPERRIGHT : TREE_UPPERRIGHT_EDGE;
                                    map.layer1Data[y * map.width + x] = GRASS_COLLISION_SPRITES_ON_TOP;
                                }
                                else
                                {   //top part of head
                                    map.layer2Data[y * map.width + x] = useAlternateSprites ? TREE_UPPERLEFT : GRASS_NO_COLLISION_SPRITES_ON_TOP;
                                }
                            }
                            else
                            {
                                // A marker cell thinned away gets layer1 set and layer2 cleared to
                                // INVISIBLE_NONCOLLISION. The test reads map.layer2Data directly,
                                // so a cell the block above already rewrote with its y + 2 or y +
                                // 3 trunk tiles is compared by its new value, not by the marker it
                                // held.
                                if (map.layer2Data[y * map.width + x] == treeIndicatorValueL2)
                                {
                                    map.layer1Data[y * map.width + x] = GRASS_COLLISION_SPRITES_ON_TOP;
                                    map.layer2Data[y * map.width + x] = INVISIBLE_NONCOLLISION;
                                }
                            }
                        }
                        if (i == 1 && x + 1 < map.width)
                        {   //top-right tile
                            if (trees[y * map.width + x + 1])
                            {
                                if (babove2)
                                {   //empty area above, is the top slanting bit of tree
                                    map.layer2Data[y * map.width + x + 1] = useAlternateSprites ? TREE_UPPERRIGHT_EDGE : TREE_UPPERRIGHT;
                                    map.layer1Data[y * map.width + x + 1] = GRASS_COLLISION_SPRITES_ON_TOP;
                                }
                                else
                                {   //top part of head
                                    map.layer2Data[y * map.width + x+1] = useAlternateSprites ? GRASS_NO_COLLISION_SPRITES_ON_TOP : TREE_UPPERLEFT;
                                }
                            }
                            else
                            {
                                if(map.layer2Data[y * map.width + x+1] == treeIndicatorValueL2)
                                {
                                    map.layer1Data[y * map.width + x + 1] = GRASS_COLLISION_SPRITES_ON_TOP;
                                    map.layer2Data[y * map.width + x + 1] = INVISIBLE_NONCOLLISION;
                                }
                            }
                        }
                        if (i == 2 && y + 1 < map.height)
                        {   //bottom-left tile
                            if (trees[(y + 1) * map.width + x])
                            {   //presence of a tile in the bottom-left implies the top-left and top-right must exist
                                // The edge case fires when the cell left of the block's top row or
                                // the cell two rows below is empty, and it writes both layers.
                                if (bleft || bbelow)
                                {   //middle of tree?
                                    map.layer2Data[(y + 1) * map.width + x] = useAlternateSprites ? TREE_LOWERLEFT : TREE_LOWERRIGHT;
                                    map.layer1Data[(y + 1) * map.width + x] = useAlternateSprites ? TREE_UPPERLEFT2 : TREE_UPPERRIGHT2;

                                    if (bbelow)
                                    {   //bottom of the tree
                                        // babove4 implies bleft, so this reduces to !babove4: the
                                        // edge values stay only when the left cell and the cell
                                        // above are both empty.
                                        if (!bleft || !babove4)
                                        {
                                            map.layer2Data[(y + 1) * map.width + x] = useAlternateSprites ? TREE_MIDRIGHT : TREE_MIDLEFT;
                                            map.layer1Data[(y + 1) * map.width + x] = TREE_MIDLEFT2;
                                        }
                                        // The trunk fills rows y + 2 and y + 3, which bbelow says
                                        // are not tree cells, writing a stump in layer1 and
                                        // INVISIBLE_NONCOLLISION in layer2 on the lower row. These
                                        // rows can be written again when the next block row is
                                        // swept.
                                        map.layer1Data[(y + 2) * map.width + x] = TREE_MIDLEFT2;
                                        map.layer2Data[(y + 2) * map.width + x] = useAlternateSprites ? TREE_MIDDLERIGHT : TREE_MIDDLELEFT;
                                        map.layer1Data[(y + 3) * map.width + x] = useAlternateSprites ? TREE_STUMP_LEFT : TREE_STUMP_RIGHT;
                                        map.layer2Data[(y + 3) * map.width + x] = INVISIBLE_NONCOLLISION;
                                    }
                                }
                                else
                                {   //collision only
                                    // This cell has tree cells to its left and below it. It uses
                                    // the edge values only when the cell above the top-left is
                                    // empty; otherwise it uses the middle values.
                                    if (babove)
                                    {
                                        map.layer2Data[(y + 1) * map.width + x] = useAlternateSprites ? TREE_LOWERLEFT : TREE_LOWERRIGHT;
                                        map.layer1Data[(y + 1) * map.width + x] = useAlternateSprites ? TREE_UPPERLEFT2 : TREE_UPPERRIGHT2;
                                    }
                                    else
                                    {
                                        map.layer2Data[(y + 1) * map.width + x] = useAlternateSprites ? TREE_MIDRIGHT : TREE_MIDLEFT;
                                        map.layer1Data[(y + 1) * map.width + x] = TREE_MIDLEFT2;
                                    }
                                }
                            }
                            else
                            {
                                if(map.layer2Data[(y + 1) * map.width + x] == treeIndicatorValueL2)
                                {
                                    map.layer1Data[(y + 1) * map.width + x] = GRASS_COLLISION_SPRITES_ON_TOP;
                                    map.layer2Data[(y + 1) * map.width + x] = INVISIBLE_NONCOLLISION;
                                }
                            }
                        }
                        if (i == 3 && x + 1 < map.width && y + 1 < map.height)
                        {   //bottom-right tile
                            if (trees[(y + 1) * map.width + x + 1])
                            {
                                // Mirrors the bottom-left case using bright, bbelow2 and babove3,
                                // with each left/right pair swapped.
                                if (bright || bbelow2)
                                {   //middle of tree?
                                    map.layer2Data[(y + 1) * map.width + x + 1] = useAlternateSprites ? TREE_LOWERRIGHT : TREE_LOWERLEFT;
                                    map.layer1Data[(y + 1) * map.width + x + 1] = useAlternateSprites ? TREE_UPPERRIGHT2 : TREE_UPPERLEFT2;

                                    if (bbelow2)
                                    {   //bottom of the tree
                                        // babove3 implies bright, so this reduces to !babove3.
                                        if (!bright || !babove3)
                                        {
                                            map.layer2Data[(y + 1) * map.width + x + 1] = useAlternateSprites ? TREE_MIDLEFT : TREE_MIDRIGHT;
                                            map.layer1Data[(y + 1) * map.width + x + 1] = TREE_MIDLEFT2;
                                        }
                                        map.layer1Data[(y + 2) * map.width + x + 1] = TREE_MIDLEFT2;
                                        map.layer2Data[(y + 2) * map.width + x + 1] = useAlternateSprites ? TREE_MIDDLELEFT : TREE_MIDDLERIGHT;
                                        map.layer1Data[(y + 3) * map.width + x + 1] = useAlternateSprites ? TREE_STUMP_RIGHT : TREE_STUMP_LEFT;
                                        map.layer2Data[(y + 3) * map.width + x + 1] = INVISIBLE_NONCOLLISION;
                                    }
                                }
                                else
                                {   //collision only
                                    // The same test as babove2, written out inline.
                                    if (baboveok && !trees[checkAbove * map.width + x + 1])
                                    {
                                        map.layer2Data[(y + 1) * map.width + x + 1] = useAlternateSprites ? TREE_LOWERRIGHT : TREE_LOWERLEFT;
                                        map.layer1Data[(y + 1) * map.width + x + 1] = useAlternateSprites ? TREE_UPPERRIGHT2 : TREE_UPPERLEFT2;
                                    }
                                    else
                                    {
                                        map.layer2Data[(y + 1) * map.width + x + 1] = useAlternateSprites ? TREE_MIDLEFT : TREE_MIDRIGHT;
                                        map.layer1Data[(y + 1) * map.width + x + 1] = TREE_MIDLEFT2;
                                    }
                                }
                            }
                            else
                            {
                                if(map.layer2Data[(y + 1) * map.width + x + 1] == treeIndicatorValueL2)
                                {
                                    map.layer1Data[(y + 1) * map.width + x + 1] = GRASS_COLLISION_SPRITES_ON_TOP;
                                    map.layer2Data[(y + 1) * map.width + x + 1] = INVISIBLE_NONCOLLISION;
                                }
                            }
                        }
                    }
                }
            }
            // Dumps the final tree grid after all map writes, one log line per map row, with X for
            // a tree cell and a space otherwise.
            LoggingService.logDebug("TREE EXISTENCE:", "mapdata");
            for (int y = 0; y < map.height; y += 1)
            {
                // The row label is padded to three characters before ": ". Example: y = 7 gives "7
                // : " followed by one character per column.
                string line = "" + (int)y;
                while (line.Length < 3) line += " ";
                line += ": ";
                for (int x = 0; x < map.width; x += 1)
                {
                    bool val = trees[y * map.width + x];
                    line += (val ? 'X' : ' ');
                }
                LoggingService.logDebug(line, "mapdata");
            }
        }
    }
}
