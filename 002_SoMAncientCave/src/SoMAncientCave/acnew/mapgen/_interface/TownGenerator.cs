/*
 * Contract for building a town from a world-map tile and both ROM images, returning composite maps
 * by key; offset, map and door counters are passed by ref.
 */
using System;
using System.Collections.Generic;
using SoMAncientCave.acnew.mapmgmt;

namespace SoMAncientCave.acnew.mapgen._interface
{
    public interface TownGenerator : MapGenerator
    {
        Dictionary<int, CompositeMap> createTown(byte[] origRom, byte[] newRom, ref int newCodeOffset, ref int mapNum, ref int doorNum, WorldMapGrid.MapTile worldMapTile, Random r);
    }
}
