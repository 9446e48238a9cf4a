namespace SoMAncientCave.acnew.mapgen
{
    /// <summary>
    /// Tiles of a map or block on both layers, width*height bytes each, row by row.
    /// </summary>
    public class TileDataBlock
    {
        public int width;
        public int height;
        public byte[] layer1Data;
        public byte[] layer2Data;
    }
}
