namespace SoMAncientCave.acnew.mapgen
{
    /// <summary>
    /// A position on the world grid or on a map. Equal when x and y are equal, so fresh instances
    /// can be looked up in lists and used as dictionary keys.
    /// </summary>
    public class XyPos
    {
        public int x;
        public int y;

        public XyPos(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public override bool Equals(object obj)
        {
            XyPos other = obj as XyPos;
            return other != null && other.x == x && other.y == y;
        }

        public override int GetHashCode()
        {
            return (x * 397) ^ y;
        }

        public override string ToString()
        {
            return x + "/" + y;
        }
    }
}
