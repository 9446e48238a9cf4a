/*
 * Turns cells that hold the tree-placement tile into tree tiles built from 2x2 blocks. placeTrees
 * first marks candidate cells in a bool grid and then thins that grid in three passes. Only fully
 * filled blocks survive, blocks with no tree block directly above or below are dropped, and on
 * block rows y = 2, 6, 10, ... lone blocks are dropped and the ends of each run lose their outer
 * column. Each pass reads a snapshot, so removals do not cascade within one pass. A last sweep
 * sets tile types through Tilesets.setForMap for each block, choosing edge, middle, lower-edge and
 * stump types from which neighbouring cells are still trees, and replaces marker tiles that were
 * thinned away.
 */
namespace SoMAncientCave.acnew.mapgen
{
    public class Tileset0TreeGenerator
    {
        /// <summary>
        /// Grid indexes are row-major, y * map.width + x. Every array here is sized from
        /// layer2Data.Length, so layer1Data is expected to be at least as long when it is the
        /// marker layer.
        /// </summary>
        public static void placeTrees(TileDataBlock map, int tilesetNum)
        {
            // The tile def gives both the tile number that marks a tree spot and, through its
            // layer2 flag, which of the two map layers carries that marker.
            Tilesets.TileDef treeIndicator = Tilesets.getTileNum(tilesetNum, Tilesets.TILETYPE_TREE_PLACEMENT_INDICATOR);

            // layer2 is a private copy of the marker layer, so the first pass reads values that
            // cannot change under it; trees holds the per-cell result that every pass updates.
            byte[] layer2 = new byte[map.layer2Data.Length];
            bool[] trees = new bool[map.layer2Data.Length];

            // layerInQuestion is the map's own array, not a copy, so the leftover-marker checks in
            // the last sweep see anything written to that array earlier in the sweep.
            byte[] layerInQuestion = treeIndicator.layer2 ? map.layer2Data : map.layer1Data;

            for (int i = 0; i < map.layer2Data.Length; i++)
            {
                layer2[i] = layerInQuestion[i];
                trees[i] = layer2[i] == treeIndicator.tileNum;
            }

            //first pass
            for (int y = 0; y < map.height; y += 2)
            {
                for (int x = 0; x < map.width; x += 2)
                {
                    // With an odd width or height, the last column or row has no full block, so it
                    // is skipped and its cells keep the per-cell marker test from above. Example:
                    // width 5 gives blocks at x = 0 and 2, and x = 4 is skipped because 4 > 3.
                    bool outOfBounds = y > map.height - 2;
                    if (x > map.width - 2 || outOfBounds)
                    {
                        //ignore
                        continue;
                    }

                    // A block becomes tree only when all four cells hold the marker; three out of
                    // four clears all four cells.
                    int treesInSquare = 0;
                    for(int j=0; j<2; j++)
                    {
                        for(int i=0; i<2; i++)
                        {
                            if(layer2[(y+j)*map.width + x+i] == treeIndicator.tileNum) treesInSquare++;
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
            // orig is the snapshot this pass reads, so clearing one block cannot make its
            // neighbour look isolated during the same pass.
            for(int i=0; i<trees.Length; i++)
            {
                orig[i] = trees[i];
            }
            // Block rows from y = 2 up to, but not including, height - 2 are tested through each
            // block's top-left cell. A tree block with no tree block two rows above and none two
            // rows below is cleared, so surviving trees are at least two blocks tall. The bounds
            // keep y - 2 and y + 2 inside the map, which means the first block row and the last
            // are never tested. Example: blocks at y = 4 and 6 keep each other, while a block at y
            // = 4 alone is cleared.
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
                // A fresh snapshot of the second pass's result, so the left and right tests below
                // see each block as it was before any trimming in this pass.
                orig[i] = trees[i];
            }
            // Only block rows y = 2, 6, 10, ... are trimmed. A lone block is removed, and the
            // outer column of each end block of a run is removed. Past the map's left or right
            // edge there is no tree.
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
                    // Example: a run of two blocks at x = 4 and 6 on one of these rows keeps only
                    // columns 5 and 6. Column 4 is cleared by this branch and column 7 by the next
                    // one.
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

            // The final sweep works through each block. It works out which neighbouring cells are
            // empty, then sets tile types for the block's four cells in the order top-left,
            // top-right, bottom-left, bottom-right.
            for (int y = 0; y < map.height; y += 2)
            {
                // This is true on the same rows the third pass trimmed, y = 2, 6, 10, ..., and on
                // them every ternary below picks the left/right opposite of its pair.
                bool useAlternateSprites = (y % 4) == 2;

                for (int x = 0; x < map.width; x += 2)
                {
                    int checkLeft = x - 1;
                    int checkRight = x + 2;
                    int checkAbove = y - 1;
                    int checkBelow = y + 2;
                    // Each b... flag below is true only when its neighbour is inside these bounds
                    // and is not a tree; a neighbour off the map gives false, the same as a tree.
                    // The bright and bbelow bounds, x + 2 < width - 1 and y + 2 < height - 1, are
                    // one cell stricter than the array needs.
                    bool bleftok = checkLeft >= 0;
                    bool brightok = checkRight < map.width - 1;
                    bool baboveok = checkAbove >= 0;
                    // bbelowok also guarantees that rows y + 2 and y + 3 exist for the trunk and
                    // stump writes below. Example: with height 10, y = 6 gives 8 < 9, so rows 8
                    // and 9 are written; y = 8 gives 10 < 9, which is false, so nothing is written
                    // past the bottom.
                    bool bbelowok = checkBelow < map.height - 1;

                    bool bleft = bleftok && !trees[y * map.width + checkLeft];

                    bool bright = brightok && !trees[y * map.width + checkRight];

                    bool babove = baboveok && !trees[checkAbove * map.width + x];

                    bool babove2 = baboveok && !trees[checkAbove * map.width + x + 1];

                    bool bbelow = bbelowok && !trees[checkBelow * map.width + x];

                    bool bbelow2 = bbelowok && !trees[checkBelow * map.width + x + 1];

                    // babove3 holds when both the cell right of the block and the cell above its
                    // top-right are empty, and babove4 is the same test on the left side. They
                    // decide whether a bottom cell keeps its edge type at the foot of a tree.
                    bool babove3 = baboveok && brightok && !trees[y * map.width + checkRight] && !trees[checkAbove * map.width + x + 1];
                    bool babove4 = baboveok && bleftok && !trees[y * map.width + checkLeft] && !trees[checkAbove * map.width + x];

                    // The loop and the i tests only fix the order of the four cell updates. The x
                    // + 1 and y + 1 bounds skip cells that lie past an odd right or bottom edge.
                    for (int i = 0; i < 4; i++)
                    {
                        if (i == 0)
                        {   //top-left tile
                            if (trees[y * map.width + x])
                            {
                                if (babove)
                                {   //empty area above, is the top slanting bit of tree
                                    Tilesets.setForMap(map, tilesetNum, x, y, Tilesets.TILETYPE_GRASS_NOCOLLISION_SPRITES_ON_TOP);
                                    Tilesets.setForMap(map, tilesetNum, x, y, useAlternateSprites ? Tilesets.TILETYPE_TREE_UPPERRIGHT_EDGE : Tilesets.TILETYPE_TREE_UPPERLEFT_EDGE);
                                }
                                else
                                {   //top part of head
                                    Tilesets.setForMap(map, tilesetNum, x, y, useAlternateSprites ? Tilesets.TILETYPE_TREE_UPPERRIGHT : Tilesets.TILETYPE_TREE_UPPERLEFT);
                                }
                            }
                            else
                            {
                                // A cell that held the marker but is no longer a tree after
                                // thinning gets the invisible non-collision and grass types, so no
                                // marker tile is left behind. The test reads the live layer, so a
                                // cell already rewritten earlier in this sweep, for example by the
                                // trunk or stump writes of the block above, may no longer match.
                                if (layerInQuestion[y * map.width + x] == treeIndicator.tileNum)
                                {
                                    Tilesets.setForMap(map, tilesetNum, x, y, Tilesets.TILETYPE_INVISIBLE_NONCOLLISIONLAYER);
                                    Tilesets.setForMap(map, tilesetNum, x, y, Tilesets.TILETYPE_GRASS_NOCOLLISION_SPRITES_ON_TOP);
                                }
                            }
                        }
                        if (i == 1 && x + 1 < map.width)
                        {   //top-right tile
                            if (trees[y * map.width + x + 1])
                            {
                                if (babove2)
                                {   //empty area above, is the top slanting bit of tree
                                    Tilesets.setForMap(map, tilesetNum, x + 1, y, Tilesets.TILETYPE_GRASS_NOCOLLISION_SPRITES_ON_TOP);
                                    Tilesets.setForMap(map, tilesetNum, x + 1, y, useAlternateSprites ? Tilesets.TILETYPE_TREE_UPPERLEFT_EDGE : Tilesets.TILETYPE_TREE_UPPERRIGHT_EDGE);
                                }
                                else
                                {   //top part of head
                                    Tilesets.setForMap(map, tilesetNum, x + 1, y, useAlternateSprites ? Tilesets.TILETYPE_TREE_UPPERLEFT : Tilesets.TILETYPE_TREE_UPPERRIGHT);
                                }
                            }
                            else
                            {
                                if(layerInQuestion[y * map.width + x+1] == treeIndicator.tileNum)
                                {
                                    Tilesets.setForMap(map, tilesetNum, x + 1, y, Tilesets.TILETYPE_INVISIBLE_NONCOLLISIONLAYER);
                                    Tilesets.setForMap(map, tilesetNum, x + 1, y, Tilesets.TILETYPE_GRASS_NOCOLLISION_SPRITES_ON_TOP);
                                }
                            }
                        }
                        if (i == 2 && y + 1 < map.height)
                        {   //bottom-left tile
                            if (trees[(y + 1) * map.width + x])
                            {   //presence of a tile in the bottom-left implies the top-left and top-right must exist
                                // The bottom-left cell takes the edge types when the cell left of
                                // the block's top row or the cell two rows below is empty. bleft
                                // tests row y, not y + 1.
                                if (bleft || bbelow)
                                {   //middle of tree?
                                    Tilesets.setForMap(map, tilesetNum, x, y + 1, useAlternateSprites ? Tilesets.TILETYPE_TREE_MIDRIGHT_EDGE : Tilesets.TILETYPE_TREE_MIDLEFT_EDGE);
                                    Tilesets.setForMap(map, tilesetNum, x, y + 1, useAlternateSprites ? Tilesets.TILETYPE_TREE_MIDRIGHT_EDGE_COLLISION : Tilesets.TILETYPE_TREE_MIDLEFT_EDGE_COLLISION);

                                    if (bbelow)
                                    {   //bottom of the tree
                                        // babove4 can only be true when bleft is, so this reduces
                                        // to !babove4. The cell keeps its edge type only when the
                                        // left cell and the cell above are both empty; otherwise
                                        // it becomes collision grass plus the middle type.
                                        if (!bleft || !babove4)
                                        {
                                            Tilesets.setForMap(map, tilesetNum, x, y + 1, Tilesets.TILETYPE_GRASS_COLLISION);
                                            Tilesets.setForMap(map, tilesetNum, x, y + 1, useAlternateSprites ? Tilesets.TILETYPE_TREE_MIDDLERIGHT : Tilesets.TILETYPE_TREE_MIDDLELEFT);
                                        }
                                        // The trunk extends into rows y + 2 and y + 3, which
                                        // bbelow says are not tree cells: a lower edge goes on y +
                                        // 2, and an invisible collision tile and a stump go on y +
                                        // 3. These cells belong to the next block row and can be
                                        // set again when that row is swept.
                                        Tilesets.setForMap(map, tilesetNum, x, y + 2, Tilesets.TILETYPE_GRASS_COLLISION);
                                        Tilesets.setForMap(map, tilesetNum, x, y + 2, useAlternateSprites ? Tilesets.TILETYPE_TREE_LOWERRIGHT_EDGE : Tilesets.TILETYPE_TREE_LOWERLEFT_EDGE);
                                        Tilesets.setForMap(map, tilesetNum, x, y + 3, Tilesets.TILETYPE_INVISIBLE_NONCOLLISIONLAYER);
                                        Tilesets.setForMap(map, tilesetNum, x, y + 3, Tilesets.TILETYPE_INVISIBLE_COLLISION);
                                        Tilesets.setForMap(map, tilesetNum, x, y + 3, useAlternateSprites ? Tilesets.TILETYPE_TREE_STUMP_RIGHT : Tilesets.TILETYPE_TREE_STUMP_LEFT);
                                    }
                                }
                                else
                                {   //collision only
                                    // This is a cell with tree cells both to its left and below
                                    // it. It becomes an edge only when the cell above the top-left
                                    // is empty; otherwise it is a plain middle.
                                    if (babove)
                                    {
                                        Tilesets.setForMap(map, tilesetNum, x, y + 1, useAlternateSprites ? Tilesets.TILETYPE_TREE_MIDRIGHT_EDGE : Tilesets.TILETYPE_TREE_MIDLEFT_EDGE);
                                        Tilesets.setForMap(map, tilesetNum, x, y + 1, useAlternateSprites ? Tilesets.TILETYPE_TREE_MIDRIGHT_EDGE_COLLISION : Tilesets.TILETYPE_TREE_MIDLEFT_EDGE_COLLISION);
                                    }
                                    else
                                    {
                                        Tilesets.setForMap(map, tilesetNum, x, y + 1, Tilesets.TILETYPE_GRASS_COLLISION);
                                        Tilesets.setForMap(map, tilesetNum, x, y + 1, useAlternateSprites ? Tilesets.TILETYPE_TREE_MIDDLERIGHT : Tilesets.TILETYPE_TREE_MIDDLELEFT);
                                    }
                                }
                            }
                            else
                            {
                                if(layerInQuestion[(y + 1) * map.width + x] == treeIndicator.tileNum)
                                {
                                    Tilesets.setForMap(map, tilesetNum, x, y + 1, Tilesets.TILETYPE_INVISIBLE_NONCOLLISIONLAYER);
                                    Tilesets.setForMap(map, tilesetNum, x, y + 1, Tilesets.TILETYPE_GRASS_NOCOLLISION_SPRITES_ON_TOP);
                                }
                            }
                        }
                        if (i == 3 && x + 1 < map.width && y + 1 < map.height)
                        {   //bottom-right tile
                            if (trees[(y + 1) * map.width + x + 1])
                            {
                                // Mirrors the bottom-left case using bright, bbelow2 and babove3,
                                // with the left and right tile types swapped.
                                if (bright || bbelow2)
                                {   //middle of tree?
                                    Tilesets.setForMap(map, tilesetNum, x + 1, y + 1, useAlternateSprites ? Tilesets.TILETYPE_TREE_MIDLEFT_EDGE : Tilesets.TILETYPE_TREE_MIDRIGHT_EDGE);
                                    Tilesets.setForMap(map, tilesetNum, x + 1, y + 1, useAlternateSprites ? Tilesets.TILETYPE_TREE_MIDLEFT_EDGE_COLLISION : Tilesets.TILETYPE_TREE_MIDRIGHT_EDGE_COLLISION);

                                    if (bbelow2)
                                    {   //bottom of the tree
                                        // babove3 implies bright, so this reduces to !babove3,
                                        // just as on the left side.
                                        if (!bright || !babove3)
                                        {
                                            Tilesets.setForMap(map, tilesetNum, x + 1, y + 1, Tilesets.TILETYPE_GRASS_COLLISION);
                                            Tilesets.setForMap(map, tilesetNum, x + 1, y + 1, useAlternateSprites ? Tilesets.TILETYPE_TREE_MIDDLELEFT : Tilesets.TILETYPE_TREE_MIDDLERIGHT);
                                        }
                                        Tilesets.setForMap(map, tilesetNum, x + 1, y + 2, Tilesets.TILETYPE_GRASS_COLLISION);
                                        Tilesets.setForMap(map, tilesetNum, x + 1, y + 2, useAlternateSprites ? Tilesets.TILETYPE_TREE_LOWERLEFT_EDGE : Tilesets.TILETYPE_TREE_LOWERRIGHT_EDGE);
                                        Tilesets.setForMap(map, tilesetNum, x + 1, y + 3, Tilesets.TILETYPE_INVISIBLE_NONCOLLISIONLAYER);
                                        Tilesets.setForMap(map, tilesetNum, x + 1, y + 3, Tilesets.TILETYPE_INVISIBLE_COLLISION);
                                        Tilesets.setForMap(map, tilesetNum, x + 1, y + 3, useAlternateSprites ? Tilesets.TILETYPE_TREE_STUMP_LEFT : Tilesets.TILETYPE_TREE_STUMP_RIGHT);
                                    }
                                }
                                else
                                {   //collision only
                                    if (babove2)
                                    {
                                        Tilesets.setForMap(map, tilesetNum, x + 1, y + 1, useAlternateSprites ? Tilesets.TILETYPE_TREE_MIDLEFT_EDGE : Tilesets.TILETYPE_TREE_MIDRIGHT_EDGE);
                                        Tilesets.setForMap(map, tilesetNum, x + 1, y + 1, useAlternateSprites ? Tilesets.TILETYPE_TREE_MIDLEFT_EDGE_COLLISION : Tilesets.TILETYPE_TREE_MIDRIGHT_EDGE_COLLISION);
                                    }
                                    else
                                    {
                                        Tilesets.setForMap(map, tilesetNum, x + 1, y + 1, Tilesets.TILETYPE_GRASS_COLLISION);
                                        Tilesets.setForMap(map, tilesetNum, x + 1, y + 1, useAlternateSprites ? Tilesets.TILETYPE_TREE_MIDDLELEFT : Tilesets.TILETYPE_TREE_MIDDLERIGHT);
                                    }
                                }
                            }
                            else
                            {
                                // The same leftover-marker replacement as for the other three
                                // cells, read from the live layer.
                                if(layerInQuestion[(y + 1) * map.width + x + 1] == treeIndicator.tileNum)
                                {
                                    Tilesets.setForMap(map, tilesetNum, x + 1, y + 1, Tilesets.TILETYPE_INVISIBLE_NONCOLLISIONLAYER);
                                    Tilesets.setForMap(map, tilesetNum, x + 1, y + 1, Tilesets.TILETYPE_GRASS_NOCOLLISION_SPRITES_ON_TOP);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
