namespace SoMAncientCave.rando
{
    /// <summary>
    /// Event script commands, each with its command byte. DOOR_BASE carries a door number's high
    /// bits in its low nibble.
    /// </summary>
    public class EventCommandEnum
    {
        public static readonly EventCommandEnum END = new EventCommandEnum(0x00);
        public static readonly EventCommandEnum SET_FLAG = new EventCommandEnum(0x01);
        public static readonly EventCommandEnum INCREMENT_FLAG = new EventCommandEnum(0x02);
        public static readonly EventCommandEnum DECREMENT_FLAG = new EventCommandEnum(0x03);
        public static readonly EventCommandEnum DOOR_BASE = new EventCommandEnum(0x10);

        public byte Value;

        private EventCommandEnum(byte value)
        {
            Value = value;
        }
    }
}
