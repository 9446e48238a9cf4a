/*
 * Static helpers that read and write two-layer tile blocks stored row-major (index y*width+x):
 * rebuilding vanilla maps from the ROM, copying sub-rectangles with tile substitution, filling
 * whole blocks, rectangles, circles or repeating patterns, placing a block at random inside empty
 * space, and carving straight or random wide paths. makeStraightPath paints through fillCircle,
 * while makeRandomPath only records cells as it walks and writes the map at the end, so a rejected
 * path leaves the map untouched. The fill methods allocate any null layer array from width*height,
 * so a block with only its size set can be passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SoMAncientCave.acnew.mapgen
{
    public class TileUtil
    {
        /// <summary>
        /// Copies the width×height rectangle whose top-left is (x, y) into a new block, replacing
        /// each tile value found as a key in that layer's change dictionary with its mapped value;
        /// other values are copied unchanged, and a mapping is applied once, not chained. Source
        /// rows use a fixed stride of 128, as in the 128×128 blocks extractVanillaMap returns,
        /// whatever sourceMap.width is; for example x=10, y=5 reads source index 5*128+10 = 650
        /// into result index 0.
        /// </summary>
        public static TileDataBlock extractData(TileDataBlock sourceMap, int x, int y, int width, int height, 
            Dictionary<byte, byte> layer1Changes, Dictionary<byte, byte> layer2Changes)
        {
            TileDataBlock ret = new TileDataBlock();
            ret.width = width;
            ret.height = height;
            ret.layer1Data = new byte[width * height];
            ret.layer2Data = new byte[width * height];
            for (int srcY = y; srcY < y + height; srcY++) {
                int retY = srcY - y;
                for (int srcX = x; srcX < x + width; srcX++) {
                    int retX = srcX - x;
                    byte layer1Val = sourceMap.layer1Data[(srcY * 128) + srcX];
                    byte layer2Val = sourceMap.layer2Data[(srcY * 128) + srcX];
                    if (layer1Changes.ContainsKey(layer1Val)) {
                        ret.layer1Data[retY * width + retX] = layer1Changes[layer1Val];
                    } else {
                        ret.layer1Data[retY * width + retX] = layer1Val;
                    }
                    if (layer2Changes.ContainsKey(layer2Val)) {
                        ret.layer2Data[retY * width + retX] = layer2Changes[layer2Val];
                    } else {
                        ret.layer2Data[retY * width + retX] = layer2Val;
                    }
                }
            }
            return ret;
        }

        public static void fill(TileDataBlock data,
                byte l1, byte l2)
        {
            if (data.layer1Data == null) data.layer1Data = new byte[data.width * data.height];
            if (data.layer2Data == null) data.layer2Data = new byte[data.width * data.height];
            for (int y = 0; y < data.height; y++) {
                for (int x = 0; x < data.width; x++) {
                    data.layer1Data[y * data.width + x] = l1;
                    data.layer2Data[y * data.width + x] = l2;
                }
            }
        }

        /// <summary>
        /// Within the rectangle, overwrites only tiles whose current values pass both checks: an
        /// empty check list accepts any value, otherwise the value must be in it. An l1 or l2 below
        /// zero leaves that layer untouched, which is why they are ints rather than bytes.
        /// </summary>
        public static void fillIf(TileDataBlock data, int xpos, int ypos, int width, int height,
                int l1, int l2, List<byte> l1Checks, List<byte> l2Checks)
        {
            if (data.layer1Data == null) data.layer1Data = new byte[data.width * data.height];
            if (data.layer2Data == null) data.layer2Data = new byte[data.width * data.height];
            for (int y = ypos; y < ypos + height; y++) {
                for (int x = xpos; x < xpos + width; x++) {
                    int ind = y * data.width + x;
                    // Only the flat index is bounds-checked, so cells above or below the block are
                    // skipped, while an x past the row end reaches the next row (x = width on row
                    // 3 writes row 4, column 0).
                    if (ind < 0 || ind >= data.layer1Data.Length) continue;
                    byte currentL1 = data.layer1Data[y * data.width + x];
                    byte currentL2 = data.layer2Data[y * data.width + x];
                    if ((l1Checks.Count == 0 || l1Checks.Contains(currentL1)) && (l2Checks.Count == 0 || l2Checks.Contains(currentL2))) {
                        if (l1 >= 0) data.layer1Data[y * data.width + x] = (byte)l1;
                        if (l2 >= 0) data.layer2Data[y * data.width + x] = (byte)l2;
                    }
                }
            }
        }

        /// <summary>
        /// Rectangle version of fill with the same flat-index bounds rule as fillIf, writing both
        /// layers unconditionally.
        /// </summary>
        public static void fill(TileDataBlock data, int xpos, int ypos, int width, int height,
                byte l1, byte l2)
        {
            if (data.layer1Data == null) data.layer1Data = new byte[data.width * data.height];
            if (data.layer2Data == null) data.layer2Data = new byte[data.width * data.height];
            for (int y = ypos; y < ypos + height; y++) {
                for (int x = xpos; x < xpos + width; x++) {
                    int ind = y * data.width + x;
                    if (ind < 0 || ind >= data.layer1Data.Length) continue;
                    data.layer1Data[y * data.width + x] = l1;
                    data.layer2Data[y * data.width + x] = l2;
                }
            }
        }

        /// <summary>
        /// Scans every tile of the block and paints those whose Euclidean distance from (xpos,
        /// ypos) is at most radius, so a centre outside the block paints only the overlapping part.
        /// Radius 1 paints the centre and its four orthogonal neighbours, since diagonals lie √2 ≈
        /// 1.41 away; radius 0 paints just the centre.
        /// </summary>
        public static void fillCircle(TileDataBlock data, int xpos, int ypos, int radius,
                byte l1, byte l2)
        {
            if (data.layer1Data == null) data.layer1Data = new byte[data.width * data.height];
            if (data.layer2Data == null) data.layer2Data = new byte[data.width * data.height];
            for (int y = 0; y < data.height; y++) {
                for (int x = 0; x < data.width; x++) {
                    int dispX = x - xpos;
                    int dispY = y - ypos;
                    double centerDist = Math.Sqrt(dispX * dispX + dispY * dispY);
                    if (centerDist <= radius) {
                        data.layer1Data[y * data.width + x] = l1;
                        data.layer2Data[y * data.width + x] = l2;
                    }
                }
            }
        }

        /// <summary>
        /// Tiles specified block over the whole tile map
        /// </summary>
        /// <param name="data">Initialized tile data block to modify</param>
        /// <param name="width">only to help avoid index out of bounds</param>
        public static void fill(TileDataBlock data, byte[] l1, byte[] l2, int width, int height)
        {
            if (data.layer1Data == null) data.layer1Data = new byte[data.width * data.height];
            if (data.layer2Data == null) data.layer2Data = new byte[data.width * data.height];
            for (int y = 0; y < data.height; y++) {
                for (int x = 0; x < data.width; x++) {
                    // The pattern repeats by modulo, so l1 and l2 need width*height entries; with
                    // a 2×2 pattern, tile (3, 1) reads pattern cell (1, 1), index 1*2+1 = 3.
                    int xmod = x % width;
                    int ymod = y % height;
                    data.layer1Data[y * data.width + x] = l1[(ymod * width) + xmod];
                    data.layer2Data[y * data.width + x] = l2[(ymod * width) + xmod];
                }
            }
        }

        /// <summary>
        /// Tries up to 1000 random top-left corners for a window of block size plus bufferSize on
        /// every side; a window is accepted only if all its tiles equal l1Indicator on layer 1 and
        /// l2Indicator on layer 2, so the buffer ring keeps the block at least bufferSize tiles
        /// from anything else. On success the block is copied into the window's interior and xLoc,
        /// yLoc give the block's own top-left; on failure both are 0 and the map is unchanged.
        /// </summary>
        public static bool tryToRandomlyPlaceBlock(TileDataBlock map, TileDataBlock block, byte l1Indicator, byte l2Indicator, int bufferSize, Random r, out int xLoc, out int yLoc)
        {
            int absBufferLeft = bufferSize;
            // The last allowed corner leaves room for the block, the right buffer and one more
            // column: with map width 64, block width 10 and buffer 2 this is 51, so horizIterMax
            // is 49 and corners fall in 2..50, keeping the 14-wide window inside columns 2..63.
            int absBufferRight = map.width - block.width - bufferSize - 1;
            int absBufferTop = bufferSize;
            int absBufferBottom = map.height - block.height - bufferSize - 1;
            int horizIterMax = absBufferRight - absBufferLeft;
            int vertIterMax = absBufferBottom - absBufferTop;

            for (int count = 0; count < 1000; count++) {
                // The modulus needs horizIterMax and vertIterMax above zero; a map exactly block +
                // 2*buffer + 1 tiles across gives zero, and % then throws DivideByZeroException.
                int attemptLeftBound = (r.Next() % horizIterMax) + absBufferLeft;
                int attemptTopBound = (r.Next() % vertIterMax) + absBufferTop;
                bool valid = true;
                for (int blockY = attemptTopBound; blockY < attemptTopBound + block.height + (bufferSize * 2) && valid == true; blockY++) {
                    for (int blockX = attemptLeftBound; blockX < attemptLeftBound + block.width + (bufferSize * 2) && valid == true; blockX++) {
                        // Rejects any window that runs past the right or bottom edge of the map.
                        if (blockX >= map.width || blockY >= map.height) {
                            valid = false;
                        } else {
                            if (map.layer1Data[blockY * map.width + blockX] != l1Indicator || map.layer2Data[blockY * map.width + blockX] != l2Indicator) {
                                // whatever is here is an obstruction of the path
                                valid = false;
                            }
                        }
                    }
                }
                if (valid) {
                    // must fit in, place block
                    for (int blockY = attemptTopBound + bufferSize; blockY < attemptTopBound + bufferSize + block.height; blockY++) {
                        int blockYOffset = blockY - (attemptTopBound + bufferSize);
                        for (int blockX = attemptLeftBound + bufferSize; blockX < attemptLeftBound + bufferSize + block.width; blockX++) {
                            int blockXOffset = blockX - (attemptLeftBound + bufferSize);
                            map.layer1Data[blockY * map.width + blockX] = block.layer1Data[blockYOffset * block.width + blockXOffset];
                            map.layer2Data[blockY * map.width + blockX] = block.layer2Data[blockYOffset * block.width + blockXOffset];
                        }
                    }
                    // The reported position excludes the buffer, e.g. corner (20, 7) with buffer 2
                    // gives xLoc 22, yLoc 9.
                    xLoc = attemptLeftBound + bufferSize;
                    yLoc = attemptTopBound + bufferSize;
                    return true;
                }
            }
            xLoc = 0;
            yLoc = 0;
            return false;
        }

        /// <summary>
        /// Paints circles along the line from the start point to the end point. The sum of the x
        /// and y spans sets the number of steps. If start equals end, totalDist is 0 and the
        /// division gives NaN.
        /// </summary>
        public static void makeStraightPath(TileDataBlock map, int startX, int startY, int endX, int endY, int radius, byte l1, byte l2)
        {
            int absMinX = startX < endX ? startX : endX;
            int absMaxX = startX > endX ? startX : endX;
            int absMinY = startY < endY ? startY : endY;
            int absMaxY = startY > endY ? startY : endY;
            int yDist = absMaxY - absMinY;
            int xDist = absMaxX - absMinX;
            int totalDist = yDist + xDist;
            // Example: from (0, 0) to (4, 2) totalDist is 6, so seven circles are painted, and
            // count 3 gives pctTraveled 0.5 and paints (2, 1). The casts truncate toward zero, and
            // stepping by the summed spans moves at most one tile per step along either axis, so
            // the circles leave no gaps.
            for (int count = 0; count <= totalDist; count++) {
                double pctTraveled = (double)count / totalDist;
                int paintX = (int)(startX + (pctTraveled * (endX - startX)));
                int paintY = (int)(startY + (pctTraveled * (endY - startY)));
                TileUtil.fillCircle(map, paintX, paintY, radius, l1, l2);
            }
        }

        /// <summary>
        /// Walks a wide path from (startX, startY) one tile per iteration, turning at right angles
        /// at random, and records the 2*width+1 cells across the path at each step. Before each
        /// step, the cross-section widened by buffer on both sides must stay inside the map and
        /// hold only tiles listed in layer1Checks and layer2Checks; when it does not, a partial
        /// path ends after that iteration and a full path returns false. The walk also fails if it
        /// re-enters its own older cells, is shorter than desiredIters, or (full path only) ends
        /// heading in a direction not in validExitDirs.
        /// </summary>
        public static bool makeRandomPath(TileDataBlock map, int startX, int startY, int width, int buffer, byte[] layer1Checks, byte[] layer2Checks,
            byte layer1DrawTile, byte layer2DrawTile, Random r, int desiredIters, bool partialPath, int screenEdgeSize, XyPos outFinalPos, List<int> validExitDirs = null)
        {
            // Directions are 0 up (y-1), 1 down (y+1), 2 left (x-1) and 3 right (x+1), the same
            // order as ObjDir. A start on an edge heads away from it, e.g. startX 0 heads right; a
            // start in the interior picks a random direction.
            int initialDir = 0;
            if (startX == 0) {
                initialDir = 3;
            } else if (startX == map.width - 1) {
                initialDir = 2;
            } else if (startY == 0) {
                initialDir = 1;
            } else if (startY == map.height - 1) {
                initialDir = 0;
            } else {
                initialDir = r.Next() % 4;
            }

            bool hitExit = false;
            // Parallel lists of recorded cells and the iteration at which each was recorded; the
            // same cell may appear more than once.
            List<int> filledWidePathX = new List<int>();
            List<int> filledWidePathY = new List<int>();
            List<int> filledWidePathIters = new List<int>();

            int dir = initialDir;
            int currentX = startX;
            int currentY = startY;
            int sameDirCount = 0;
            int iters = 0;
            bool nearScreenEdge = false;
            while (!hitExit) {
                if (!nearScreenEdge) {
                    if (!(currentX <= screenEdgeSize && currentX >= map.width - screenEdgeSize && currentY <= screenEdgeSize) ||
                            currentY < map.height - screenEdgeSize) {
                        nearScreenEdge = true;
                    }
                }
                // Moving horizontally, the checked cross-section is the column at currentX; moving
                // vertically, it is the row at currentY.
                if (dir == 2 || dir == 3) {
                    for (int yDisp = currentY - buffer - width; yDisp <= currentY + buffer + width; yDisp++) {
                        if (yDisp < 0 || yDisp >= map.height) {
                            if (partialPath) {
                                // Breaking out still lets this iteration record its cells and move
                                // once more; the while test then ends the walk.
                                hitExit = true;
                                break;
                            } else {
                                return false;
                            }
                        }
                        if (!layer1Checks.Contains(map.layer1Data[yDisp * map.width + currentX])) {
                            if (partialPath) {
                                hitExit = true;
                                break;
                            } else {
                                return false;
                            }
                        }
                        if (!layer2Checks.Contains(map.layer2Data[yDisp * map.width + currentX])) {
                            if (partialPath) {
                                hitExit = true;
                                break;
                            } else {
                                return false;
                            }
                        }
                    }
                    for (int actualY = currentY - width; actualY <= currentY + width; actualY++) {
                        for (int ind = 0; ind < filledWidePathX.Count; ind++) {
                            // A cell recorded more than width*3+1 iterations ago means the path
                            // has looped back onto itself, which fails even a partial path;
                            // younger cells are allowed because a turn overlaps the last few
                            // cross-sections. With width 2 the window is 7 iterations.
                            if (filledWidePathX[ind] == currentX && filledWidePathY[ind] == actualY && filledWidePathIters[ind] + (width * 3) + 1 < iters) {
                                return false;
                            }
                        }
                        filledWidePathX.Add(currentX);
                        filledWidePathY.Add(actualY);
                        filledWidePathIters.Add(iters);
                    }
                } else {
                    for (int xDisp = currentX - buffer - width; xDisp <= currentX + buffer + width; xDisp++) {
                        if (xDisp < 0 || xDisp >= map.width) {
                            if (partialPath) {
                                hitExit = true;
                                break;
                            } else {
                                return false;
                            }
                        }
                        if (!layer1Checks.Contains(map.layer1Data[currentY * map.width + xDisp])) {
                            if (partialPath) {
                                hitExit = true;
                                break;
                            } else {
                                return false;
                            }
                        }
                        if (!layer2Checks.Contains(map.layer2Data[currentY * map.width + xDisp])) {
                            if (partialPath) {
                                hitExit = true;
                                break;
                            } else {
                                return false;
                            }
                        }
                    }
                    for (int actualX = currentX - width; actualX <= currentX + width; actualX++) {
                        for (int ind = 0; ind < filledWidePathX.Count; ind++) {
                            if (filledWidePathX[ind] == actualX && filledWidePathY[ind] == currentY && filledWidePathIters[ind] + (width * 3) + 1 < iters) {
                                return false;
                            }
                        }
                        filledWidePathX.Add(actualX);
                        filledWidePathY.Add(currentY);
                        filledWidePathIters.Add(iters);
                    }
                }
                // Turns are always perpendicular: vertical headings switch to left or right and
                // horizontal ones to up or down.
                int changeDirSpacing = 50;
                Dictionary<int, List<int>> newDirs = new Dictionary<int, List<int>>();
                newDirs[0] = new int[] { 2, 3 }.ToList();
                newDirs[1] = new int[] { 2, 3 }.ToList();
                newDirs[2] = new int[] { 0, 1 }.ToList();
                newDirs[3] = new int[] { 0, 1 }.ToList();
                bool okayToChange = true;
                // While nearScreenEdge is set, a path heading toward an edge and already within
                // screenEdgeSize of it may not turn, so it keeps its heading toward that edge.
                if (nearScreenEdge) {
                    switch (dir) {
                        case 0:
                            if (currentY <= screenEdgeSize) {
                                okayToChange = false;
                            }
                            break;
                        case 1:
                            if (currentY >= (map.height - screenEdgeSize)) {
                                okayToChange = false;
                            }
                            break;
                        case 2:
                            if (currentX <= screenEdgeSize) {
                                okayToChange = false;
                            }
                            break;
                        case 3:
                            if (currentX >= (map.width - screenEdgeSize)) {
                                okayToChange = false;
                            }
                            break;
                    }
                }
                // A turn needs more than width*2 straight steps; after that it happens with chance
                // 1/(50 - sameDirCount) and is forced at 50. With width 2 the first possible turn
                // is at 5 steps (chance 1/45), and at 40 steps the chance is 1/10. The modulus
                // stays positive because the forced test short-circuits first.
                if (okayToChange && sameDirCount > width * 2 &&  (sameDirCount >= changeDirSpacing || r.Next() % (changeDirSpacing - sameDirCount) == 0)) {
                    sameDirCount = 0;
                    dir = newDirs[dir][r.Next() % newDirs[dir].Count];
                    // A turn does not advance the path; it shifts the centre width tiles against
                    // the new heading (turning to 0, which steps y-1, adds width to y).
                    switch (dir) {
                        case 0:
                            currentY += width;
                            break;
                        case 1:
                            currentY -= width;
                            break;
                        case 2:
                            currentX += width;
                            break;
                        case 3:
                            currentX -= width;
                            break;
                    }
                } else {
                    XyPos backup = new XyPos(currentX, currentY);
                    switch (dir) {
                        case 0:
                            currentY -= 1;
                            break;
                        case 1:
                            currentY += 1;
                            break;
                        case 2:
                            currentX -= 1;
                            break;
                        case 3:
                            currentX += 1;
                            break;
                    }
                    // Stepping off the map is how a full path normally finishes: outFinalPos
                    // receives the last in-map position and the loop ends before iters is counted.
                    // outFinalPos is written only here, so a walk ended by a failed check leaves
                    // it as passed in.
                    if (currentX < 0 || currentX >= map.width || currentY < 0 || currentY >= map.height) {
                        outFinalPos.x = backup.x;
                        outFinalPos.y = backup.y;
                        break;
                    }
                }
                sameDirCount++;
                iters++;
            }
            // This also applies to partial paths, so a walk that stopped early is rejected.
            if (iters < desiredIters) {
                return false;
            }
            // A null validExitDirs accepts any final heading; partial paths skip this test.
            if (!partialPath && validExitDirs != null && !validExitDirs.Contains(dir)) {
                return false;
            }
            // draw the path
            for (int ind = 0; ind < filledWidePathX.Count; ind++) {
                // Cells recorded more than once are written again with the same tiles.
                map.layer1Data[filledWidePathY[ind] * map.width + filledWidePathX[ind]] = layer1DrawTile;
                map.layer2Data[filledWidePathY[ind] * map.width + filledWidePathX[ind]] = layer2DrawTile;
            }
            return true;
        }

        /// <summary>
        /// Rebuilds a 128×128 vanilla map from the original ROM. A little-endian 16-bit entry at
        /// 544768 + mapNum*2, added to 524288, points to a stream of 5-byte piece records split
        /// into sections by 0xFE or 0xFF bytes, and the third marker ends the stream. Pieces before
        /// the first marker are decoded but written to neither layer; pieces after the first marker
        /// go to layer 1 and pieces after the second go to layer 2, each copied at its offset
        /// without clipping.
        /// </summary>
        public static TileDataBlock extractVanillaMap(byte[] origRom, int mapNum)
        {
            TileDataBlock ret = new TileDataBlock();
            ret.width = 128;
            ret.height = 128;
            ret.layer1Data = new byte[128 * 128];
            ret.layer2Data = new byte[128 * 128];

            int mapEventDataPointer = 524288 + origRom[544768 + mapNum * 2] + (origRom[544768 + mapNum * 2 + 1] << 8);
            int outerIndex = 0;
            while (outerIndex < 3) {
                byte val = origRom[mapEventDataPointer];
                if (val == 0xFE || val == 0xFF) {
                    outerIndex++;
                    mapEventDataPointer++;
                } else {
                    int valX = origRom[mapEventDataPointer];
                    int valY = origRom[mapEventDataPointer + 1];
                    // The piece number is byte 2, plus 256 if bit 0 of byte 3 is set and 512 if
                    // bit 0 of byte 4 is set, minus 1; the upper seven bits of bytes 3 and 4 give
                    // the offset. Example: bytes 0x10, 0x07, 0x04 give piece 16+256-1 = 271 at
                    // offset (3, 2).
                    int mapPieceBaseNum = origRom[mapEventDataPointer + 2] + ((origRom[mapEventDataPointer + 3] & 0x1) > 0 ? 256 : 0) + ((origRom[mapEventDataPointer + 4] & 0x1) > 0 ? 512 : 0);
                    mapPieceBaseNum -= 1;
                    int offsetX = origRom[mapEventDataPointer + 3] / 2;
                    int offsetY = origRom[mapEventDataPointer + 4] / 2;
                    // The piece's 16-bit pointer comes from a table at 851974, and the base it is
                    // added to depends on mapPieceBaseNum - 1: up to 163 uses 851968, 164..518
                    // uses 917504, 519..768 uses 983040 and above 768 uses 786432. Piece 271 (270)
                    // therefore resolves against 917504.
                    int mapPiecePointersOffset = origRom[851974 + mapPieceBaseNum * 2] + (origRom[851974 + mapPieceBaseNum * 2 + 1] << 8);
                    int mapPiecePointer = 851968 + mapPiecePointersOffset;
                    if (mapPieceBaseNum - 1 > 163 && mapPieceBaseNum - 1 <= 518) {
                        mapPiecePointer = 917504 + mapPiecePointersOffset;
                    } else if (mapPieceBaseNum - 1 > 518 && mapPieceBaseNum - 1 <= 768) {
                        mapPiecePointer = 983040 + mapPiecePointersOffset;
                    } else if (mapPieceBaseNum - 1 > 768) {
                        mapPiecePointer = 786432 + mapPiecePointersOffset;
                    }
                    MapPiece mapPiece = MapPieceLoader.DecodeMap(origRom, mapPiecePointer);
                    for (int pieceY = 0; pieceY < mapPiece.height; pieceY++) {
                        for (int pieceX = 0; pieceX < mapPiece.width; pieceX++) {
                            int mapX = pieceX + offsetX;
                            int mapY = pieceY + offsetY;
                            if (outerIndex == 1) {
                                ret.layer1Data[mapY * 128 + mapX] = mapPiece.data[pieceY * mapPiece.width + pieceX];
                            } else if (outerIndex == 2) {
                                ret.layer2Data[mapY * 128 + mapX] = mapPiece.data[pieceY * mapPiece.width + pieceX];
                            }
                        }
                    }
                    // A piece record takes 5 bytes, while a section marker advances by one.
                    mapEventDataPointer += 5;
                }
            }
            return ret;
        }
    }
}
