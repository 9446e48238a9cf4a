/*
 * Common hook, taking the world map grid and a Random, shared by the field and town generator
 * contracts.
 */
using System;

namespace SoMAncientCave.acnew.mapgen._interface
{
    public interface MapGenerator
    {
        void postProcessWorldMapGeneration(WorldMapGrid worldMap, Random r);
    }
}
