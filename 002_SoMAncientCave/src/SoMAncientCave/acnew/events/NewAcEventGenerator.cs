/*
 * Builds one event script as a byte list and stores it under key 1024 in the caller's dictionary
 * of modified events, replacing any entry already there; the script changes flags, issues a door
 * command for startDoor, sets a flag and ends.
 */
using System.Collections.Generic;

using SoMAncientCave.rando;

namespace SoMAncientCave.acnew.events
{
    public class NewAcEventGenerator
    {
        public void makeEvents(Dictionary<int, List<byte>> modifiedEvents, int startDoor)
        {
            List<byte> mapEvent = new List<byte>();
            modifiedEvents[1024] = mapEvent;
            mapEvent.Add(EventCommandEnum.INCREMENT_FLAG.Value);
            mapEvent.Add((byte)(0xf8));
            // The door number's high byte is added to the DOOR_BASE command byte and its low byte
            // follows, so startDoor 0x123 gives DOOR_BASE+1 then 0x23.
            mapEvent.Add((byte)(EventCommandEnum.DOOR_BASE.Value + (startDoor >> 8)));
            mapEvent.Add((byte)startDoor);
            mapEvent.Add(EventCommandEnum.DECREMENT_FLAG.Value);
            mapEvent.Add((byte)(0xf8));
            mapEvent.Add(EventCommandEnum.SET_FLAG.Value);
            mapEvent.Add((byte)(0xc));
            mapEvent.Add((byte)(0x1));
            mapEvent.Add(EventCommandEnum.INCREMENT_FLAG.Value);
            mapEvent.Add((byte)(0x0));
            mapEvent.Add(EventCommandEnum.END.Value);
        }
    }
}
