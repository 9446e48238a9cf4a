/*
 * Contract for building a field from a world-map tile and both ROM images, returning composite
 * maps by key; offset, map and door counters are passed by ref.
 */
using System;
using System.Collections.Generic;
using SoMAncientCave.acnew.mapmgmt;

namespace SoMAncientCave.acnew.mapgen._interface
{
    interface FieldGenerator : MapGenerator
    {
        Dictionary<int, CompositeMap> createField(byte[] origRom, byte[] newRom, ref int newCodeOffset, ref int mapNum, ref int doorNum, WorldMapGrid.MapTile worldMapTile, Random r);
    }
}
