/*
 * Sends one world-grid cell to the map builders of a concrete tileset and collects the maps they
 * return into one dictionary keyed by map number. The cell's mapType picks the builder: "town" and
 * "field" call createTown and createField, "boss" builds nothing, and a type of the form
 * connector:<tileset>:<direction> calls createConnector with those two parts. The ref counters for
 * ROM offset, map number and door number are passed straight through, so whatever a builder
 * advances carries over to later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoMAncientCave.acnew.mapgen._interface;
using SoMAncientCave.acnew.mapmgmt;

namespace SoMAncientCave.acnew.mapgen
{
    public abstract class TilesetGenerator : FieldGenerator, MapGenerator
    {
        public Dictionary<int, CompositeMap> generateMaps(byte[] origRom, byte[] newRom, ref int newCodeOffset,
            ref int mapNum, ref int doorNum, WorldMapGrid.MapTile worldMapTile, Random r)
        {
            var allMaps = new Dictionary<int, CompositeMap>();
            switch (worldMapTile.mapType)
            {
                case "town":
                    var townMaps = createTown(origRom, newRom, ref newCodeOffset, ref mapNum,
                        ref doorNum, worldMapTile, r);

                    townMaps.ToList().ForEach(x => allMaps.Add(x.Key, x.Value));

                    break;
                case "field":
                    var fieldMaps = createField(origRom, newRom, ref newCodeOffset, ref mapNum,
                        ref doorNum, worldMapTile, r);

                    fieldMaps.ToList().ForEach(x => allMaps.Add(x.Key, x.Value));
                    break;

                case "boss":
                    break;
            }
            // This is checked after the switch because a connector type carries its parameters in
            // the string, so it never matches a case label. int.Parse throws if the third part is
            // not a number.
            if (worldMapTile.mapType.StartsWith("connector"))
            {
                var connectorInfo = worldMapTile.mapType.Split(new[] { ':' });
                var connectorMaps = createConnector(origRom, newRom, ref newCodeOffset, ref mapNum, ref doorNum,
                    worldMapTile, r, connectorInfo[1], int.Parse(connectorInfo[2]));

                connectorMaps.ToList().ForEach(x => allMaps.Add(x.Key, x.Value));
            }

            return allMaps;
        }

        public abstract Dictionary<int, CompositeMap> createTown(byte[] origRom, byte[] newRom, ref int newCodeOffset,
            ref int mapNum, ref int doorNum, WorldMapGrid.MapTile worldMapTile, Random r);

        public abstract Dictionary<int, CompositeMap> createField(byte[] origRom, byte[] newRom, ref int newCodeOffset,
            ref int mapNum, ref int doorNum, WorldMapGrid.MapTile worldMapTile, Random r);

        public abstract Dictionary<int, CompositeMap> createConnector(byte[] origRom, byte[] newRom, ref int newCodeOffset,
            ref int mapNum, ref int doorNum, WorldMapGrid.MapTile worldMapTile, Random r, string nextTileset, int doorDir);

        public abstract void postProcessWorldMapGeneration(WorldMapGrid worldMap, Random r);

    }
}
