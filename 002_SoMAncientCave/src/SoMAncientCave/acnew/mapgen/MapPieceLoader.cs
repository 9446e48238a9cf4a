namespace SoMAncientCave.acnew.mapgen
{
    /// <summary>
    /// A rectangular piece of a vanilla map: width*height tile bytes, row by row.
    /// </summary>
    public class MapPiece
    {
        public int width;
        public int height;
        public byte[] data;
    }

    public class MapPieceLoader
    {
        /// <summary>
        /// Reads the piece stored at offset: a width byte, a height byte, then the rows.
        /// </summary>
        public static MapPiece DecodeMap(byte[] rom, int offset)
        {
            MapPiece piece = new MapPiece();
            piece.width = rom[offset];
            piece.height = rom[offset + 1];
            piece.data = new byte[piece.width * piece.height];
            for (int i = 0; i < piece.data.Length; i++)
            {
                piece.data[i] = rom[offset + 2 + i];
            }
            return piece;
        }
    }
}
