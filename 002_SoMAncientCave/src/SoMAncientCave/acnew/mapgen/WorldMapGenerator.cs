/*
 * Builds an abstract world grid of map cells, starting with a town at (0,0). Each town taken from
 * a queue gets two edge doors with field cells behind them. Random walks then grow from cells
 * around the town until four have ended or the picks run out. A walk merges into a connectable
 * cell of the same tileset, stops at another occupied cell, or reaches its length, where it may
 * place a pair of connector cells that switch tileset and lead on to a new town, which joins the
 * queue. Cells live in the shared WorldMapGrid, each link stores a door offset on both cells keyed
 * by direction code, and a walk that places cells but stops short ends in a boss cell.
 */
using System.Collections.Generic;
using System.Linq;
using SoMAncientCave.logging;
using System;

namespace SoMAncientCave.acnew.mapgen
{
    public class WorldMapGenerator
    {
        /// <summary>
        /// Town doors sit this far in from their side, and every door offset keeps screenEdgeSize +
        /// 5 = 15 clear at each end of the edge. A side that gets a door must therefore be longer
        /// than 30, or the random offset has no range.
        /// </summary>
        private static int screenEdgeSize = 10;
        /// <summary>
        /// A walk aims for minBranchLength to maxBranchLength new cells, inclusive: 2, 3 or 4.
        /// </summary>
        private static int minBranchLength = 2;
        private static int maxBranchLength = 4;
        /// <summary>
        /// A town stops starting walks once this many have ended in a merge, a finished branch or a
        /// boss cell.
        /// </summary>
        private static int maxTownAreaConnections = 4;
        /// <summary>
        /// Field sides are drawn as minMapSize + r % (maxMapSize - minMapSize), which gives 40 to
        /// 79. That keeps them above the 30 that door offsets need.
        /// </summary>
        private static int minMapSize = 40;
        private static int maxMapSize = 80;
        /// <summary>
        /// Number of towns allowed in all, the origin included. Once numPopulatedTowns reaches it,
        /// branch ends place neither connectors nor towns.
        /// </summary>
        private static int totalNumTowns = 8;

        /// <summary>
        /// Grows the grid town by town from a queue seeded with the origin at (0,0). Each town a
        /// walk places is queued, so the loop ends when no walk adds a town and the queue empties.
        /// Every town cell is townMapWidth by townMapHeight, each of which must exceed 30 for door
        /// placement, and every random choice comes from r.
        /// </summary>
        public static void generateWorldMapStructure(Random r, WorldMapGrid mapGrid, int townMapWidth, int townMapHeight)
        { 
            var townCenter = new XyPos(0, 0);
            // Maps each direction code to the one facing it, so the cell across an edge stores its
            // door under the matching key.
            var oppositeDir = new Dictionary<int, int>() { { 0, 1 }, { 1, 0 }, { 2, 3 }, { 3, 2 } };
            // Indexed by direction code: 0 -> (0,-1), 1 -> (0,1), 2 -> (-1,0), 3 -> (1,0).
            var xMoveDelta = new int[] { 0, 0, -1, 1 };
            var yMoveDelta = new int[] { -1, 1, 0, 0 };
            // FIFO queue of towns whose surroundings are still to be built: towns are taken from
            // the front and appended at the back.
            var townsToConnectThroughAnotherMap = new List<XyPos>();
            townsToConnectThroughAnotherMap.Add(townCenter);
            // Counts towns placed so far, starting with the origin. It caps new towns and scales
            // how many towns one town may spawn.
            var numPopulatedTowns = 1;
            // Tileset of the town being processed and of the cells its walks place. It is replaced
            // by the grid's value for towns already placed, and switched mid-walk when a walk
            // crosses a connector.
            var srcTilesetName = "forest";
            // Tileset a walk left at its last connector, written into the partner connector so
            // that it points back.
            var lastSrcTilesetName = "";
            // Tilesets a connector can lead to. With one entry, that entry is always picked, even
            // when it equals the current tileset, because the reroll loop needs more than one
            // choice.
            var initConnectionTypes = new [] {"forest"};
            //for each town connected through another map to create:
            while (townsToConnectThroughAnotherMap.Count > 0)
            {
                var curTownToConnectThroughAnotherMap = townsToConnectThroughAnotherMap[0];
                townsToConnectThroughAnotherMap.RemoveAt(0);

                //get direction this town is connected through another map from if any
                var existingTile = mapGrid.getTile(curTownToConnectThroughAnotherMap.x,
                    curTownToConnectThroughAnotherMap.y);
                var connectionFromPreviousDirs = new List<int> { 0, 1, 2, 3 };
                // Towns that a walk queues are already on the grid, so this branch only takes a
                // town not yet placed, such as the origin on an empty grid. Two of the four
                // directions are removed at random, which leaves two door directions, and the town
                // cell is created with the current tileset.
                if (existingTile == null)
                {
                    connectionFromPreviousDirs.RemoveAt(r.Next() % connectionFromPreviousDirs.Count);
                    connectionFromPreviousDirs.RemoveAt(r.Next() % connectionFromPreviousDirs.Count);

                    mapGrid.setOccupied(curTownToConnectThroughAnotherMap.x, curTownToConnectThroughAnotherMap.y)
                        .setWidth(townMapWidth).setHeight(townMapHeight)
                        .setConnectable(true).setMapType("town").setTileset(srcTilesetName);
                }
                else
                {
                    // A town already on the grid keeps the edges it has, and the loop below tops
                    // them up to two distinct edges.
                    var foundConn = new List<int>(existingTile.connections.Keys);
                    srcTilesetName = existingTile.tilesetName;
                    connectionFromPreviousDirs = foundConn;
                    // Adds random distinct directions until there are two. A town reached by a
                    // walk usually holds only the edge it was entered through, so it gains one
                    // more.
                    while (connectionFromPreviousDirs.Count < 2)
                    {
                        var newDoor = r.Next() % 4;
                        if (!connectionFromPreviousDirs.Contains(newDoor))
                        {
                            connectionFromPreviousDirs.Add(newDoor);
                        }
                    }
                }
                //create external doors to connect this through another map to any other places it connects (including previously added)
                var doorsOnCurrentTownMap = generateTownMapExternalDoors(r, connectionFromPreviousDirs, curTownToConnectThroughAnotherMap, townMapWidth, townMapHeight);
                //create adjacent maps outside town map (along with connections)
                makeAdjacentMaps(r, curTownToConnectThroughAnotherMap, doorsOnCurrentTownMap, mapGrid, townMapWidth, townMapHeight, srcTilesetName);

                //for map town at current location, where can we connect west, north, east, south?
                var gridLocationsOfConnections = getInitialConnectionPossibilitiesNew(curTownToConnectThroughAnotherMap, mapGrid);
                var numFieldConnectionsThisTown = 0;
                var numNewTownsThisTown = 0;
                // Allows ceil(1 + 2 * towns / 8) new towns from this town. That is 2 while up to 4
                // towns exist (1 + 2*4/8 = 2.0), and 3 from 5 towns on (2.25 rounds up).
                var numMaxConnectionsThisTown = (int)Math.Ceiling(1 + (2*(float)numPopulatedTowns / totalNumTowns));
                // Counts towns this town has spawned, checked against numMaxConnectionsThisTown at
                // each branch end.
                var numConnectCheckAttempts = 0;
                // Counts loop passes, but the 100-pass limit is only checked when a pick is
                // skipped. It therefore stops a town whose remaining candidates are all unusable.
                var attempts = 0;
                var origSrcTilesetName = srcTilesetName;
                LoggingService.logDebug("PROCESSING TOWN AT " + curTownToConnectThroughAnotherMap + " WITH TILESET " + origSrcTilesetName, "mapdata");
                while (numFieldConnectionsThisTown < maxTownAreaConnections)
                {
                    attempts++;
                    // Each walk starts in the town's tileset, because a connector in the previous
                    // walk may have switched it.
                    srcTilesetName = origSrcTilesetName;
                    if (gridLocationsOfConnections.Count == 0)
                    {
                        // With no candidate cell at all, this town gets no more walks.
                        break;
                    }
                    //randomly pick a pair to join
                    var fieldPosToConnect = gridLocationsOfConnections[r.Next() % gridLocationsOfConnections.Count];
                    // Candidates stay in the list after they become boss or connector cells, so
                    // unconnectable ones are skipped here rather than removed.
                    if (!mapGrid.getTile(fieldPosToConnect.x, fieldPosToConnect.y).connectable)
                    {
                        if (attempts > 100)
                            break;
                        continue;
                    }

                    // Candidates with no empty neighbour left are skipped the same way.
                    var connectionPossibilities = getConnectionPossibilities(fieldPosToConnect, mapGrid);
                    if (connectionPossibilities.Count == 0)
                    {
                        if (attempts > 100)
                            break;
                        continue;
                    }

                    // The chosen empty cell becomes the walk's first field cell, linked to the
                    // candidate.
                    var attemptConnectTo = connectionPossibilities[r.Next() % connectionPossibilities.Count];
                    // Direction pool for the walk, biased away from the town. Each axis on which
                    // the start cell lies to one side of the town adds that outward direction, and
                    // a start cell in line with the town adds its outward direction twice. For a
                    // start cell to the right on the town's row the pool is [3, 3, 1, 0], so right
                    // is picked half the time and left never; a diagonal start down and right
                    // gives [3, 1].
                    var newDoorDirs = new List<int>();
                    if (fieldPosToConnect.x >= curTownToConnectThroughAnotherMap.x)
                    {
                        newDoorDirs.Add(3);
                        if (fieldPosToConnect.y == curTownToConnectThroughAnotherMap.y)
                        {
                            newDoorDirs.Add(3);
                        }
                    }

                    if (fieldPosToConnect.x <= curTownToConnectThroughAnotherMap.x)
                    {
                        newDoorDirs.Add(2);
                        if (fieldPosToConnect.y == curTownToConnectThroughAnotherMap.y)
                        {
                            newDoorDirs.Add(2);
                        }
                    }
                    if (fieldPosToConnect.y >= curTownToConnectThroughAnotherMap.y)
                    {
                        newDoorDirs.Add(1);
                        if (fieldPosToConnect.x == curTownToConnectThroughAnotherMap.x)
                        {
                            newDoorDirs.Add(1);
                        }
                    }
                    if (fieldPosToConnect.y <= curTownToConnectThroughAnotherMap.y)
                    {
                        newDoorDirs.Add(0);
                        if (fieldPosToConnect.x == curTownToConnectThroughAnotherMap.x)
                        {
                            newDoorDirs.Add(0);
                        }
                    }

                    //attemptConnectTo should be a field square

                    var newMapWidths = minMapSize + r.Next() % (maxMapSize - minMapSize);
                    var newMapHeights = minMapSize + r.Next() % (maxMapSize - minMapSize);

                    mapGrid.setOccupied(attemptConnectTo.x, attemptConnectTo.y).setConnectable(true)
                        .setWidth(newMapWidths).setHeight(newMapHeights).setMapType("field").setTileset(srcTilesetName);

                    createConnection(mapGrid, r, fieldPosToConnect.x, fieldPosToConnect.y, attemptConnectTo.x, attemptConnectTo.y);


                    var currentX = attemptConnectTo.x;
                    var currentY = attemptConnectTo.y;

                    LoggingService.logDebug("src=" + fieldPosToConnect + " dst=" + attemptConnectTo + " WORLD MAP PATHGEN ATTEMPT START", "mapdata");
                    mapGrid.logWorldMap();

                    // Counts cells placed by this walk beyond its first. It is reset to -1 after a
                    // connector so that the partner connector counts as 0.
                    var numFieldSquares = 0;
                    // Set when the walk merges or reaches its length. It stays false when the walk
                    // hits another cell or runs out of tries, which later turns the last cell into
                    // a boss.
                    var isFinished = false;
                    // Target of 2 + r % 3, so 2 to 4 cells.
                    var branchLength = minBranchLength + (r.Next() % (maxBranchLength - minBranchLength + 1));
                    var tries = 0;
                    // Direction of the step that placed the connector, used to point its partner
                    // back the opposite way.
                    var newConnTypeIndex = 0;

                    // tries limits random steps per branch, and is reset when a connector switches
                    // tilesets. A step into any occupied cell other than one this cell already has
                    // a door to ends the walk, whether it becomes a merge or not.
                    while (numFieldSquares < branchLength && tries < 50)
                    {
                        // Picks from the biased pool, so a direction listed twice is twice as
                        // likely.
                        var stepDir = newDoorDirs[r.Next()%newDoorDirs.Count];
                        var possibleNewX = currentX + xMoveDelta[stepDir];
                        var possibleNewY = currentY + yMoveDelta[stepDir];
                        tries++;

                        var possibleTile = mapGrid.getTile(possibleNewX, possibleNewY);
                        // A step back through an existing door, such as to the cell the walk came
                        // from, is no merge: another direction is tried.
                        if (possibleTile != null && mapGrid.getTile(currentX, currentY).connections.ContainsKey(stepDir)) continue;
                        if (possibleTile != null)
                        { 
                            // Merge: the walk joins a connectable cell of the same tileset. Unlike
                            // createConnection, both offsets are drawn independently, each in its
                            // own 15..side-15 range, and they overwrite any door already stored on
                            // those edges.
                            if (possibleTile.connectable && possibleTile.tilesetName == srcTilesetName)
                            {
                                var possibleTileDir = oppositeDir[stepDir];
                                var edgeMin = screenEdgeSize + 5;
                                // Vertical steps (codes 0 and 1) cross a top or bottom edge, so
                                // the offset runs along the width; horizontal steps use the
                                // height.
                                var maxedge = (stepDir < 2) ? possibleTile.width : possibleTile.height;
                                var edgeMax = maxedge - screenEdgeSize - 5;
                                var edgeDist = edgeMax - edgeMin;
                                var possibleSrc = edgeMin + r.Next()%edgeDist;

                                possibleTile.connections[possibleTileDir] = possibleSrc;

                                var edgeMinP = screenEdgeSize + 5;
                                var maxedgeP = (stepDir < 2) ? mapGrid.getTile(currentX, currentY).width : mapGrid.getTile(currentX, currentY).height;
                                var edgeMaxP = maxedgeP - screenEdgeSize - 5;
                                var edgeDistP = edgeMaxP - edgeMinP;

                                var possibleDest = edgeMinP + r.Next() % edgeDistP;
                                mapGrid.getTile(currentX, currentY).connections[stepDir] = possibleDest;

                                LoggingService.logDebug("Making door from " + currentX + "/" + currentY + " (" + possibleDest + ") to " + possibleNewX + "/" + possibleNewY + " (" + possibleSrc + ")", "mapdata");

                                isFinished = true;
                                break;
                            }
                            // Any other occupied cell ends the walk without a door to it.
                            break;
                        }
                        else
                        {
                            // Empty cell: the walk moves into it and counts one more cell.
                            numFieldSquares++;
                            var nextMapType = "field";
                            var nextMapTilesetName = "";
                            
                            // The last cell of the branch decides how the walk ends.
                            if (numFieldSquares == branchLength)
                            {

                                // No connector or town is placed once the town total is reached or
                                // this town has spawned its share. The cell then stays a field and
                                // the walk is finished.
                                if (numPopulatedTowns < totalNumTowns && numConnectCheckAttempts < numMaxConnectionsThisTown)
                                {
                                    // isFinished can only be true here in the stretch after a
                                    // connector, whose placement set it, so that stretch's last
                                    // cell becomes a town. Without an earlier connector in the
                                    // walk, the last cell becomes a connector instead, so every
                                    // new town lies beyond a connector pair.
                                    if (isFinished)
                                    {
                                        nextMapType = "town";
                                        numPopulatedTowns++;
                                        numConnectCheckAttempts++;
                                        numNewTownsThisTown++;
                                    }
                                    else
                                    {
                                        // Draws a target tileset, rerolling while it matches the
                                        // current one if there is any other choice.
                                        nextMapTilesetName = initConnectionTypes[r.Next() % initConnectionTypes.Length];
                                        while (nextMapTilesetName == srcTilesetName && initConnectionTypes.Length > 1)
                                        {
                                            nextMapTilesetName = initConnectionTypes[r.Next() % initConnectionTypes.Length];
                                        }

                                        // Connector type string, connector:<tileset>:<direction>,
                                        // which the tileset generators split into the target
                                        // tileset and the door direction. For example, stepping
                                        // right (3) into forest gives connector:forest:3.
                                        nextMapType = "connector:" + nextMapTilesetName + ":" + stepDir;
                                        newConnTypeIndex = stepDir; 
                                    }
                                }

                                // Ends the walk unless a connector was just placed; in that case
                                // the counter reset below keeps it going.
                                isFinished = true;
                            }
                            else
                            {
                                // The first cell after a connector, counted as 0, becomes its
                                // partner. It points back with the opposite direction and the
                                // tileset left behind, so a step right (3) gives connector:<old
                                // tileset>:2.
                                if (isFinished && numFieldSquares == 0)
                                {
                                    nextMapType = "connector:" + lastSrcTilesetName + ":" + oppositeDir[newConnTypeIndex];
                                }
                            }

                            var newMapWidth = minMapSize + r.Next() % (maxMapSize - minMapSize);
                            var newMapHeight = minMapSize + r.Next() % (maxMapSize - minMapSize);
                            // Town cells take the fixed town size and join the queue, so they get
                            // their own doors and walks later.
                            if (nextMapType == "town")
                            {
                                newMapWidth = townMapWidth;
                                newMapHeight = townMapHeight;
                                townsToConnectThroughAnotherMap.Add(new XyPos(possibleNewX, possibleNewY));
                            }

                            // Only field cells placed before the walk is finished become
                            // candidates for later walks from this town. The last cell of a
                            // branch, connector cells and everything past a connector do not.
                            if (nextMapType == "field" && !isFinished)
                            {
                                gridLocationsOfConnections.Add(new XyPos(possibleNewX, possibleNewY));
                            }

                            // The tileset is read before the switch below, so the first connector
                            // keeps the old tileset and its partner, placed next, gets the new
                            // one.
                            mapGrid.setOccupied(possibleNewX, possibleNewY).setConnectable(true)
                                .setWidth(newMapWidth).setHeight(newMapHeight).setMapType(nextMapType).setTileset(srcTilesetName);

                            // Connectors are made unconnectable, so no merge or later walk
                            // attaches to them.
                            if (nextMapType.Contains("connector:"))
                            {
                                mapGrid.getTile(possibleNewX, possibleNewY).setConnectable(false);
                            }
                           
                            //create connection between current tile and next tile
                            createConnection(mapGrid, r, currentX, currentY, possibleNewX, possibleNewY);

                            currentX = possibleNewX;
                            currentY = possibleNewY;

                            // Only a connector sets nextMapTilesetName. The walk then switches to
                            // the new tileset with a fresh 50 tries and the counter at -1, so
                            // after the partner it places branchLength more cells.
                            if (nextMapTilesetName.Length > 0)
                            {
                                tries = 0;
                                numFieldSquares = -1;
                                lastSrcTilesetName = srcTilesetName;
                                srcTilesetName = nextMapTilesetName;
                            }
                        }

                        LoggingService.logDebug("src=" + fieldPosToConnect + " dst=" + attemptConnectTo + " WORLD MAP PATHGEN WITH XPOS = " + currentX + " YPOS = " + currentY + " ITER " + numFieldSquares, "mapdata");

                        mapGrid.logWorldMap();
                    }
                    // A walk that placed cells but neither merged nor finished ends in an
                    // unconnectable boss cell. A walk whose first step failed, or whose 50 tries
                    // placed nothing, counts for nothing, and the town keeps trying.
                    if (!isFinished && numFieldSquares > 0)
                    {
                        mapGrid.getTile(currentX, currentY).setMapType("boss").setConnectable(false);
                        numFieldConnectionsThisTown++;
                    }
                    if (isFinished)
                    {
                        numFieldConnectionsThisTown++;
                    }
                }
            }
        }

        /// <summary>
        /// Links two orthogonally adjacent cells and stores on each the door offset along their
        /// shared edge. The source offset is random in 15..side-15, and the destination offset
        /// keeps the same fraction of its own range, so both doors sit at matching relative
        /// positions.
        /// </summary>
        private static void createConnection(WorldMapGrid mapGrid, Random r, int x1, int y1, int x2, int y2)
        {
            var oppositeDir = new Dictionary<int, int>() { { 0, 1 }, { 1, 0 }, { 2, 3 }, { 3, 2 } };
            var srcDir = 0;

            // Works out the direction code from the source to the destination using the coordinate
            // difference.
            if (y2 == y1 - 1)
            {
                srcDir = 0;
            }
            if (y2 == y1 + 1)
            {
                srcDir = 1;
            }
            if (x2 == x1 - 1)
            {
                srcDir = 2;
            }
            if (x2 == x1 + 1)
            {
                srcDir = 3;
            }
            switch (srcDir)
            {
                case 0:
                case 1:

                    //x1, y1 has dim of m
                    var m = mapGrid.getTile(x1, y1).width;
                    var edgeMin = screenEdgeSize + 5;
                    var edgeMax = m - screenEdgeSize - 5;
                    var edgeDist = edgeMax - edgeMin;
                    // The raw random step is kept so the destination offset can be scaled from it.
                    var screenEdge = r.Next()%edgeDist;
                    var srcLocation = edgeMin + screenEdge;


                    mapGrid.getTile(x1, y1).connections[srcDir] = srcLocation;

                    //x2, y2 has dim of n
                    var n = mapGrid.getTile(x2, y2).width;
                    var edgeMinP = screenEdgeSize + 5;
                    var edgeMaxP = n - screenEdgeSize - 5;
                    var edgeDistP = edgeMaxP - edgeMinP;
                    // Scales the step into the destination's range. With source width 40 (range
                    // 10) and step 5, the source door is at 20; for a destination of width 80
                    // (range 50) it lands at 15 + 5/10 * 50 = 40.
                    var destLocation = (int) (edgeMinP + ((double) screenEdge/edgeDist)*edgeDistP);

                    LoggingService.logDebug(
                        "Making vertical door from " + x1 + "/" + y1 + " (" + srcLocation + ") to " + x2 + "/" + y2 +
                        " (" + destLocation + ")", "mapdata");
                    mapGrid.getTile(x2, y2).connections[oppositeDir[srcDir]] = destLocation;

                    break;
                case 2:
                case 3:

                    //x1, y1 has dim of m
                    var m2 = mapGrid.getTile(x1, y1).height;
                    var edgeMin2 = screenEdgeSize + 5;
                    var edgeMax2 = m2 - screenEdgeSize - 5;
                    var edgeDist2 = edgeMax2 - edgeMin2;
                    var screenEdge2 = r.Next()%edgeDist2;
                    var srcLocation2 = edgeMin2 + screenEdge2;

                    mapGrid.getTile(x1, y1).connections[srcDir] = srcLocation2;

                    //x2, y2 has dim of n
                    var n2 = mapGrid.getTile(x2, y2).height;
                    var edgeMinP2 = screenEdgeSize + 5;
                    var edgeMaxP2 = n2 - screenEdgeSize - 5;
                    var edgeDistP2 = edgeMaxP2 - edgeMinP2;
                    var destLocation2 = (int) (edgeMinP2 + ((double) screenEdge2/edgeDist2)*edgeDistP2);

                    LoggingService.logDebug(
                        "Making horizontal door from " + x1 + "/" + y1 + " (" + srcLocation2 + ") to " + x2 + "/" + y2 +
                        " (" + destLocation2 + ")", "mapdata");
                    mapGrid.getTile(x2, y2).connections[oppositeDir[srcDir]] = destLocation2;

                    break;
            }
        }

        /// <summary>
        /// Gives each town door a field cell on the matching side of the town, telling the side
        /// from where the door sits on the town map. A side gets at most one field, and only if
        /// that grid cell is empty. The field takes the given tileset and stores a door offset
        /// scaled from the town door's position.
        /// </summary>
        private static void makeAdjacentMaps(Random r, XyPos gridTownPos, List<XyPos> externalDoors,
            WorldMapGrid mapGrid, int townMapWidth, int townMapHeight, string tileset)
        {
            // Keys are the sides already given a field, so a second door on the same side is
            // skipped.
            var adjacentMapsMade = new Dictionary<int, int>();
            var adjacentMapSelectionCheck = new Dictionary<int, int>();
            adjacentMapSelectionCheck[0] = 1;
            adjacentMapSelectionCheck[1] = 0;
            adjacentMapSelectionCheck[2] = 3;
            adjacentMapSelectionCheck[3] = 2;

            var adjacentMapSelection = new bool[9];
            var outerAdjacentMapSelection = new bool[9];

            adjacentMapSelection[4] = true;
            outerAdjacentMapSelection[4] = true;

            //create adjacent maps for possible connections for external doors
            foreach (var door in externalDoors)
            {
                // Door on the top door line: the field goes at y - 1 and faces the town with its
                // bottom edge (1).
                if (door.y == screenEdgeSize)
                {
                    if (adjacentMapsMade.ContainsKey(0) ||
                        mapGrid.getTile(gridTownPos.x, gridTownPos.y - 1) != null) continue;
                    adjacentMapsMade[0] = door.x;
                        
                    var newMapWidths = minMapSize + r.Next() % (maxMapSize - minMapSize);
                    var newMapHeights = minMapSize + r.Next() % (maxMapSize - minMapSize);

                    var edgeMin = screenEdgeSize + 5;
                    var edgeMax = newMapWidths - screenEdgeSize - 5;
                    var edgeDist = edgeMax - edgeMin;
                    // Fraction of the way along the town's edge between the two door lines. With
                    // town width 64 and door.x 30 it is (30 - 10) / (64 - 20) = 0.45, so for a
                    // field of width 50 (range 20) the field's door lands at (int)(15 + 0.45 * 20)
                    // = 24.
                    var ratio = ((double)door.x - screenEdgeSize)/((double)townMapWidth - screenEdgeSize*2);
                    var destLocation = (int) (edgeMin + (ratio*edgeDist));
                    
                    mapGrid.setOccupied(gridTownPos.x, gridTownPos.y - 1).setConnectable(true)
                        .setWidth(newMapWidths).setHeight(newMapHeights).setMapType("field").setTileset(tileset)
                        .connections[1] = destLocation;

                    // The town's own door offset is the door's coordinate along that edge.
                    mapGrid.getTile(gridTownPos.x, gridTownPos.y).connections[0] = door.x;
                        
                    adjacentMapSelection[1] = true;
                    outerAdjacentMapSelection[1] = true;

                    LoggingService.logDebug("Making adjacent map from " + gridTownPos.x + "/" + gridTownPos.y + " (" +
                                        door.x + ") to " + gridTownPos.x + "/" + (gridTownPos.y - 1) + " (" +
                                        destLocation + ")", "mapdata");
                    continue;
                }
                // Door on the bottom line: the field goes at y + 1 and faces the town with its top
                // edge (0).
                if (door.y == townMapHeight - screenEdgeSize)
                {
                    if (adjacentMapsMade.ContainsKey(1) ||
                        mapGrid.getTile(gridTownPos.x, gridTownPos.y + 1) != null) continue;
                    adjacentMapsMade[1] = door.x;

                    var newMapWidths = minMapSize + r.Next() % (maxMapSize - minMapSize);
                    var newMapHeights = minMapSize + r.Next() % (maxMapSize - minMapSize);

                    var edgeMin = screenEdgeSize + 5;
                    var edgeMax = newMapWidths - screenEdgeSize - 5;
                    var edgeDist = edgeMax - edgeMin;
                    var ratio = ((double)door.x - screenEdgeSize)/((double)townMapWidth - screenEdgeSize*2);
                    var destLocation = (int) (edgeMin + (ratio*edgeDist));

                    mapGrid.setOccupied(gridTownPos.x, gridTownPos.y + 1).setConnectable(true)
                        .setWidth(newMapWidths).setHeight(newMapHeights).setMapType("field").setTileset(tileset)
                        .connections[0] = destLocation;

                    mapGrid.getTile(gridTownPos.x, gridTownPos.y).connections[1] = door.x;

                    adjacentMapSelection[7] = true;
                    outerAdjacentMapSelection[7] = true;

                    LoggingService.logDebug("Making adjacent map from " + gridTownPos.x + "/" + gridTownPos.y + " (" +
                                        door.x + ") to " + gridTownPos.x + "/" + (gridTownPos.y + 1) + " (" +
                                        destLocation + ")", "mapdata");
                    continue;
                }
                // Door on the left line: the field goes at x - 1 and faces the town with its right
                // edge (3), and the ratio uses heights.
                if (door.x == screenEdgeSize)
                {
                    if (adjacentMapsMade.ContainsKey(2) ||
                        mapGrid.getTile(gridTownPos.x - 1, gridTownPos.y) != null) continue;
                    adjacentMapsMade[2] = door.y;

                    var newMapWidths = minMapSize + r.Next() % (maxMapSize - minMapSize);
                    var newMapHeights = minMapSize + r.Next() % (maxMapSize - minMapSize);

                    var edgeMin = screenEdgeSize + 5;
                    var edgeMax = newMapHeights - screenEdgeSize - 5;
                    var edgeDist = edgeMax - edgeMin;
                    var ratio = ((double) door.y - screenEdgeSize)/((double) townMapHeight - screenEdgeSize*2);
                    var destLocation = (int)(edgeMin + (ratio*edgeDist));

                    mapGrid.setOccupied(gridTownPos.x - 1, gridTownPos.y).setConnectable(true)
                        .setWidth(newMapWidths).setHeight(newMapHeights).setMapType("field").setTileset(tileset)
                        .connections[3] = destLocation;

                    mapGrid.getTile(gridTownPos.x, gridTownPos.y).connections[2] = door.y;

                    adjacentMapSelection[3] = true;
                    outerAdjacentMapSelection[3] = true;

                    LoggingService.logDebug("Making adjacent map from " + gridTownPos.x + "/" + gridTownPos.y + " (" +
                                        door.y + ") to " + (gridTownPos.x - 1) + "/" + gridTownPos.y + " (" +
                                        destLocation + ")", "mapdata");
                    continue;
                }
                // Door on the right line: the field goes at x + 1 and faces the town with its left
                // edge (2). A door on no door line is skipped.
                if (door.x != townMapWidth - screenEdgeSize) continue;
                {
                if (adjacentMapsMade.ContainsKey(3) ||
                    mapGrid.getTile(gridTownPos.x + 1, gridTownPos.y) != null) continue;
                adjacentMapsMade[3] = door.y;

                var newMapWidths = minMapSize + r.Next() % (maxMapSize - minMapSize);
                var newMapHeights = minMapSize + r.Next() % (maxMapSize - minMapSize);

                var edgeMin = screenEdgeSize + 5;
                var edgeMax = newMapHeights - screenEdgeSize - 5;
                var edgeDist = edgeMax - edgeMin;
                var ratio = ((double) door.y - screenEdgeSize)/((double) townMapHeight - screenEdgeSize*2);
                var destLocation = (int)(edgeMin + (ratio*edgeDist));

                mapGrid.setOccupied(gridTownPos.x + 1, gridTownPos.y).setConnectable(true)
                    .setWidth(newMapWidths).setHeight(newMapHeights).setMapType("field").setTileset(tileset)
                    .connections[2] = destLocation;

                mapGrid.getTile(gridTownPos.x, gridTownPos.y).connections[3] = door.y;

                adjacentMapSelection[5] = true;
                outerAdjacentMapSelection[5] = true;

                LoggingService.logDebug("Making adjacent map from " + gridTownPos.x + "/" + gridTownPos.y + " (" +
                                        door.y + ") to " + (gridTownPos.x + 1) + "/" + gridTownPos.y + " (" +
                                        destLocation + ")", "mapdata");
                }
            }

            //create additional adjacent maps between maps involved in town connection process
            var hasNewMaps = true;
            while (hasNewMaps)
            {
                hasNewMaps = false;
                for (var y = 0; y < 3; y++)
                {
                    for (var x = 0; x < 3; x++)
                    {
                        var index = y*3 + x;
                        var swapX = (y == 1) ? x : ((x == 1) ? 0 : 1);
                        var swapY = (y == 1) ? x : ((x == 1) ? 2 : 1);

                        var swapX2 = (x == 1) ? y : ((y == 1) ? 0 : 1);
                        var swapY2 = (x == 1) ? y : ((y == 1) ? 2 : 1);

                        var adjacentMapIndex = swapX2*3 + swapX;
                        var adjacentMapIndex2 = swapY2*3 + swapY;

                        if (adjacentMapSelection[index] || !outerAdjacentMapSelection[adjacentMapIndex] || !outerAdjacentMapSelection[adjacentMapIndex2])
                            continue;
                        adjacentMapSelection[index] = true;
                        if (r.Next() % 4 == 0) continue;
                        outerAdjacentMapSelection[index] = true;
                        hasNewMaps = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns one door per listed direction, in list order, in town-map coordinates. The
        /// coordinate across the side is fixed at screenEdgeSize from it, and the one along the
        /// side is random.
        /// </summary>
        private static List<XyPos> generateTownMapExternalDoors(Random r, List<int> dirs, XyPos gridTownPos,
            int townMapWidth, int townMapHeight)
        {
            var doorsMade = new List<XyPos>();

            foreach (var dir in dirs)
            {
                //get a pos for new external door
                switch (dir)
                {
                    case 0:
                        var edgeMin = screenEdgeSize + 5;
                        var edgeMax = townMapWidth - screenEdgeSize - 5;
                        var edgeDist = edgeMax - edgeMin;
                        // Offset in 15..side-16 before rounding.
                        var location = edgeMin + (r.Next()%edgeDist);
                        // Rounding down to even can lower the minimum, since 15 becomes 14. With
                        // townMapWidth 64, the range 15..48 becomes 14..48 in steps of 2.
                        location = (location/2)*2; //just some enforced "rough" alignment
                        // Top side: y is fixed at screenEdgeSize, which is how makeAdjacentMaps
                        // recognises it.
                        doorsMade.Add(new XyPos(location, screenEdgeSize));
                        break;
                    case 1:
                        var edgeMin1 = screenEdgeSize + 5;
                        var edgeMax1 = townMapWidth - screenEdgeSize - 5;
                        var edgeDist1 = edgeMax1 - edgeMin1;
                        var location1 = edgeMin1 + (r.Next()%edgeDist1);
                        location1 = (location1/2)*2;
                        // Bottom side, at y = townMapHeight - screenEdgeSize.
                        doorsMade.Add(new XyPos(location1, townMapHeight - screenEdgeSize));
                        break;
                    case 2:
                        var edgeMin2 = screenEdgeSize + 5;
                        var edgeMax2 = townMapHeight - screenEdgeSize - 5;
                        var edgeDist2 = edgeMax2 - edgeMin2;
                        var location2 = edgeMin2 + (r.Next()%edgeDist2);
                        location2 = (location2/2)*2;
                        // Left side, at x = screenEdgeSize, with the offset running along the
                        // height.
                        doorsMade.Add(new XyPos(screenEdgeSize, location2));
                        break;
                    case 3:
                        var edgeMin3 = screenEdgeSize + 5;
                        var edgeMax3 = townMapHeight - screenEdgeSize - 5;
                        var edgeDist3 = edgeMax3 - edgeMin3;
                        var location3 = edgeMin3 + (r.Next()%edgeDist3);
                        location3 = (location3/2)*2;
                        // Right side, at x = townMapWidth - screenEdgeSize.
                        doorsMade.Add(new XyPos(townMapWidth - screenEdgeSize, location3));
                        break;
                }
            }
            return doorsMade;
        }

        private static Dictionary<XyPos, List<XyPos>> getInitialConnectionPossibilities(XyPos gridTownPos, List<XyPos> externalDoors, WorldMapGrid mapGrid)
        {
            var returnValue = new Dictionary<XyPos, List<XyPos>>();

            //find touching spaces for external doors
            for (var i = gridTownPos.y - 1; i <= gridTownPos.y + 1; i++)
            {
                for (var j = gridTownPos.x-1; j <= gridTownPos.x+1; j++)
                {
                    var tile = mapGrid.getTile(j, i);
                    if (tile == null)
                        continue;

                    //door exists at this tile, search for possibilities
                    for (var p = i - 1; p <= i + 1; p++)
                    {
                        for (var m = j - 1; m <= j + 1; m++)
                        {
                            if (m == gridTownPos.x && p == gridTownPos.y)
                                continue;
                            if (mapGrid.getTile(m, p) != null)
                                continue;

                            var dist = Math.Abs(m - j) + Math.Abs(p - i);
                            if (dist == 1)
                            {
                                var curSrcPos = new XyPos(j, i);
                                if (!returnValue.ContainsKey(curSrcPos))
                                {
                                    returnValue[curSrcPos] = new List<XyPos>();
                                }
                                returnValue[curSrcPos].Add(new XyPos(m, p));
                            }
                        }
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Lists the occupied cells in the 3x3 block around the town, the town included, that have
        /// an empty orthogonal neighbour other than the town cell. They are scanned in row-major
        /// order from the row above.
        /// </summary>
        private static List<XyPos> getInitialConnectionPossibilitiesNew(XyPos gridTownPos, WorldMapGrid mapGrid)
        {
            var returnValue = new List<XyPos>();

            //find touching spaces for external doors
            for (var i = gridTownPos.y - 1; i <= gridTownPos.y + 1; i++)
            {
                for (var j = gridTownPos.x - 1; j <= gridTownPos.x + 1; j++)
                {
                    var tile = mapGrid.getTile(j, i);
                    if (tile == null)
                        continue;

                    //door exists at this tile, search for possibilities
                    for (var p = i - 1; p <= i + 1; p++)
                    {
                        for (var m = j - 1; m <= j + 1; m++)
                        {
                            if (m == gridTownPos.x && p == gridTownPos.y)
                                continue;
                            if (mapGrid.getTile(m, p) != null)
                                continue;

                            var dist = Math.Abs(m - j) + Math.Abs(p - i);
                            // Only the four orthogonal neighbours count, because a walk steps
                            // along one axis at a time.
                            if (dist != 1) continue;
                            var curSrcPos = new XyPos(j, i);
                            if (!returnValue.Contains(curSrcPos))
                            {
                                returnValue.Add(curSrcPos);
                            }
                        }
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Returns src's empty orthogonal neighbours, scanned from the row above. Diagonals and src
        /// itself are excluded by the distance test, and an empty list means src cannot start a
        /// walk.
        /// </summary>
        private static List<XyPos> getConnectionPossibilities(XyPos src, WorldMapGrid mapGrid)
        {
            var returnValue = new List<XyPos>();
            var gridPosX = src.x;
            var gridPosY = src.y;

            for (var i = gridPosY - 1; i <= gridPosY + 1; i++)
            {
                for (var j = gridPosX - 1; j <= gridPosX + 1; j++)
                {
                    if (mapGrid.getTile(j, i) != null) continue;
                    var dist = Math.Abs(j - gridPosX) + Math.Abs(i - gridPosY);
                    if (dist != 1) continue;
                    var curSrcPos = new XyPos(j, i);
                    if (!returnValue.Contains(curSrcPos))
                    {
                        returnValue.Add(curSrcPos);
                    }
                }
            }

            return returnValue;
        }

        private void generateFieldMap(Random r, Dictionary<int, int> doorLocations)
        {
        }
    }
}
