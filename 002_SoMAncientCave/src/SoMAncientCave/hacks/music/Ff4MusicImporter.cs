/*
 * Converts a song stored as an embedded FF4-format resource into this program's song command
 * format. It writes the result into the ROM buffer at the running offset, together with a 16-entry
 * sample table and a three-byte song pointer. The constructor supplies the per-song lookup tables.
 * process assigns the song's samples to slots from 0x20 upward, reads the resource header and each
 * channel's jump-back target, and in stage one translates each of the eight channels into a list
 * of SongCommand objects. Those lists are then post-processed (sample slots are compacted and
 * loops paired with an F5 command are unrolled), and stage two serialises them and fills the
 * header, sample table and pointer entry. offset is advanced past everything written, and
 * info.workingSongNum goes up by one per call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace SoMAncientCave.hacks.music
{
    public class Ff4MusicImporter : Song
    {
        /// <summary>
        /// Returned as the song name, and also used as the suffix of the embedded resource that
        /// process loads.
        /// </summary>
        private string resourceName;
        /// <summary>
        /// Keyed by FF4 sample number; the value is the sample number placed in the song's sample
        /// table, and also the key checked in customSampleRemapping.
        /// </summary>
        private Dictionary<byte, byte> samples;
        /// <summary>
        /// Only its count is used here, as the song's sample count.
        /// </summary>
        private List<string> sampleResources;
        /// <summary>
        /// Octave offset per sample number as stored in the song's slots. process adds entries to
        /// this shared dictionary for remapped samples, so they remain for later calls.
        /// </summary>
        private Dictionary<byte, byte> sampleOctaveModifiers;
        /// <summary>
        /// Volume multiplier keyed by FF4 sample number; a sample without an entry is treated as 1.
        /// </summary>
        private Dictionary<byte, double> sampleVolume;
        /// <summary>
        /// FF4 sample numbers whose selection skips the coarse tune reset command.
        /// </summary>
        private List<byte> percussionSamples;
        /// <summary>
        /// Handed back unchanged by getType.
        /// </summary>
        string[] type;
        /// <summary>
        /// Master volume, emitted once at the head of channel 0.
        /// </summary>
        private byte volume;
        /// <summary>
        /// Keyed by sample number from samples; the string is passed to extraSamples.lookup, which
        /// supplies the replacement slot value.
        /// </summary>
        private Dictionary<int, string> customSampleRemapping;


        /// <summary>
        /// Stores the references as given; the dictionaries and lists are not copied here, so
        /// process works on the caller's objects.
        /// </summary>
        public Ff4MusicImporter(string resourceName, Dictionary<byte, byte> samples, List<string> sampleResources,
            Dictionary<byte, byte> sampleOctaveModifiers, Dictionary<byte, double> sampleVolume,
            List<byte> percussionSamples, byte volume, Dictionary<int, string> customSampleRemapping, string[] type)
        {
            this.resourceName = resourceName;
            this.samples = samples;
            this.sampleResources = sampleResources;
            this.sampleOctaveModifiers = sampleOctaveModifiers;
            this.sampleVolume = sampleVolume;
            this.percussionSamples = percussionSamples;
            this.volume = volume;
            this.customSampleRemapping = customSampleRemapping;
            this.type = type;
        }

        public override string getName()
        {
            return resourceName;
        }
        public override string[] getType()
        {
            return type;
        }
        /// <summary>
        /// Counts sampleResources, not the entries of samples.
        /// </summary>
        public override int getNumSamples()
        {
            return sampleResources.Count;
        }
        public override byte[] getEchoStuff()
        {
            return new byte[] {0x13, 0x8F};
        }
        /// <summary>
        /// Works in three passes over the song: translate each channel into commands, rewrite those
        /// command lists, then write bytes into outRom starting at offset. Every position written
        /// is derived from offset or from the info tables, and offset ends just past the last
        /// channel byte.
        /// </summary>
        public override CustomMusic.EncodedSongSizeInfo process(byte[] outRom, ref int offset, SongExpansionInfo info, ImportedSnesSamples extraSamples)
        {
            // FF4 sample number to slot byte, where the slot byte is 0x20 plus an index into
            // songSamples.
            Dictionary<byte, byte> ff4SampleToSpc700Sample = new Dictionary<byte, byte>();
            CustomMusic.EncodedSongSizeInfo sizeInfo = new CustomMusic.EncodedSongSizeInfo();

            debugLog("BEGINNING SONG CONVERSION FOR " + resourceName, "ff4");

            // Holds at most 16 distinct sample numbers; a seventeenth distinct value would index
            // past the array and throw IndexOutOfRangeException.
            ushort[] songSamples = new ushort[16];
            int songSampleNum = 0;
            foreach (byte originalFf4Sample in samples.Keys)
            {
                int match = -1;
                for (int i = 0; i < 16; i++)
                {
                    // Looks for a slot already holding the same sample number, so FF4 samples
                    // mapped to one sample share one slot.
                    if (songSamples[i] == samples[originalFf4Sample])
                    {
                        match = i;
                    }
                }
                if (match == -1)
                {
                    songSamples[songSampleNum] = samples[originalFf4Sample];
                    ushort use = songSamples[songSampleNum];
                    // A remapped sample replaces the slot value with whatever extraSamples.lookup
                    // returns for its name.
                    if (customSampleRemapping.ContainsKey(use))
                    {
                        songSamples[songSampleNum] = (ushort)extraSamples.lookup(customSampleRemapping[use]);

                        if (sampleOctaveModifiers.ContainsKey(samples[originalFf4Sample]))
                        {
                            // The octave modifier is copied to the new number because the 0xDB
                            // handler looks modifiers up by the value stored in songSamples, not
                            // by the original number.
                            sampleOctaveModifiers[(byte)songSamples[songSampleNum]] = sampleOctaveModifiers[samples[originalFf4Sample]];
                        }
                    }
                    // Example: the third distinct sample gets index 2, so its FF4 number maps to
                    // slot 0x22.
                    ff4SampleToSpc700Sample[originalFf4Sample] = (byte)(0x20 + (songSampleNum));
                    debugLog("Sample table [" + (songSampleNum) + "] = " + samples[originalFf4Sample], "sd3");

                    songSampleNum++;
                }
                else
                {
                    ff4SampleToSpc700Sample[originalFf4Sample] = (byte)(0x20 + match);
                    debugLog("Duplicate sample " + originalFf4Sample.ToString("X") + " index " + match, "sd3");
                }
            }

            // RESERVE SPACE FOR SAMPLE TABLE
            int sampleTableOffset = offset;
            offset += 32; // 16 shorts
            Assembly _assembly;
            Stream resx;
            // The song bytes come from an assembly resource, not from outRom.
            _assembly = Assembly.GetExecutingAssembly();
            // The resource must be embedded under this name; GetManifestResourceStream returns
            // null otherwise, and reading Length on the next line then throws.
            resx = _assembly.GetManifestResourceStream("SoMAncientCave.Resources.ff4." + resourceName);
            byte[] originalSongData = new byte[resx.Length];
            resx.Read(originalSongData, 0, (int)resx.Length);
            resx.Close();

            int readPos = 0;
            // Header word: the song length, little-endian.
            ushort ff4SongLength = (ushort)(originalSongData[readPos] + (originalSongData[readPos + 1] << 8));
            debugLog("FF4 song length = " + ff4SongLength.ToString("X"), "ff4");
            readPos += 2;

            // Eight little-endian channel offsets follow; an offset of 0 marks an unused channel.
            ushort[] ff4ChannelOffsets = new ushort[8];
            for (int i = 0; i < 8; i++)
            {
                ff4ChannelOffsets[i] = (ushort)(originalSongData[readPos] + (originalSongData[readPos + 1] << 8));
                debugLog("FF4 channel offset [" + i + "] = " + ff4ChannelOffsets[i].ToString("X"), "ff4");
                readPos += 2;
            }

            // Channel data begins after the 18 header bytes. A channel's file position is 18 plus
            // the difference between its offset and channel 0's offset.
            int ff4ChannelStart = readPos;
            debugLog("Starting FF4 song processing at " + ff4ChannelStart.ToString("X"), "ff4");

            // 22 bytes are reserved for the output header: length at +0, first data offset at +2,
            // eight channel pointers at +4 to +19, and the end offset at +20.
            int sampleTablePosition = offset;
            offset += 22;

            int[] channelStarts = new int[8];

            // Collects slot bytes (0x20 and up) actually selected by 0xDB commands, across all
            // channels; only these slots reach the final sample table.
            List<int> overridenFf4Samples = new List<int>();
            List<byte> exceededSamples = new List<byte>();
            List<byte> volumesFound = new List<byte>();

            Dictionary<byte, byte> modulateVolume = new Dictionary<byte, byte>();
            modulateVolume[0xDA] = 0x02;
            modulateVolume[0xD2] = 0x03;
            modulateVolume[0xDB] = 0x01;
            modulateVolume[0xF2] = 0x03;
            modulateVolume[0xF3] = 0x03;
            modulateVolume[0xD4] = 0x01;
            modulateVolume[0xD5] = 0x02;
            modulateVolume[0xD8] = 0x03;
            modulateVolume[0xDC] = 0x01;
            modulateVolume[0xDD] = 0x01;
            modulateVolume[0xDE] = 0x02;
            modulateVolume[0xEA] = 0x02;

            // Find where each channel jumps back to
            List<int> loopPoints = new List<int>();
            // For each channel, looks at the three bytes just before the next channel starts,
            // where a jump command would end this channel.
            for (int channel = 0; channel < 8; channel++)
            {
                int loopPoint = 0;
                if (channel < 7 && ff4ChannelOffsets[channel + 1] != 0)
                {
                    // Example: offsets 0x2000 and 0x2040 put channel 1 at 0x12 + 0x40 = 0x52, so a
                    // three-byte jump for channel 0 would start at 0x4F.
                    loopPoint = ff4ChannelStart + (ff4ChannelOffsets[channel + 1] - ff4ChannelOffsets[0]) - 3;
                }
                else
                {
                    // The last channel, or one followed by an unused channel, is checked at
                    // ff4SongLength - 1 instead.
                    loopPoint = ff4SongLength - 1;
                }

                // 0xF4 is the jump opcode handled in stage one; its next two bytes are the target
                // address, little-endian.
                if (loopPoint != 0 && originalSongData[loopPoint] == 0xF4)
                {
                    int target = originalSongData[loopPoint + 1] + (originalSongData[loopPoint + 2] << 8);
                    loopPoints.Add(target);
                    debugLog("Channel " + channel + " jumps back to " + target.ToString("X"), "ff4");
                }
                else
                {
                    // -1 means the channel has no jump back, so no loop start marker is inserted
                    // for it.
                    loopPoints.Add(-1);
                }
            }

            // Stage one: extract channel data and populate sample map
            List<List<CustomMusic.SongCommand>> channelData = new List<List<CustomMusic.SongCommand>>();
            // Stage one does not touch outRom or offset; each channel becomes a list of commands
            // whose jumps still refer to list indices.
            for (int channel = 0; channel < 8; channel++)
            {
                List<CustomMusic.SongCommand> channelBytes = new List<CustomMusic.SongCommand>();
                channelData.Add(channelBytes);

                channelStarts[channel] = offset;

                // Converts the channel offset to a file position using the rule described at
                // ff4ChannelStart.
                int readPos2 = ff4ChannelStart + (ff4ChannelOffsets[channel] - ff4ChannelOffsets[0]);
                readPos = readPos2;

                debugLog("-----------------------------------------", "sd3");
                debugLog("Starting FF4 channel " + channel + " processing at " + readPos2.ToString("X"), "ff4");
                debugLog("-----------------------------------------", "sd3");

                // The master volume command goes only into channel 0.
                if (channel == 0)
                {
                    channelBytes.Add(new CustomMusic.SongCommand(new byte[] { 0xF8, volume })); // Set master volume
                }

                // Active channels start with vibrato reset to a fixed default; unused channels get
                // only the channel-off command.
                if (ff4ChannelOffsets[channel] != 0)
                {
                    channelBytes.Add(new CustomMusic.SongCommand(new byte[] { 0xE2 })); // Vibrato off
                    channelBytes.Add(new CustomMusic.SongCommand(new byte[] { 0xD9, 0x20, 0x28, 0xC4 })); // Default vibrato
                }
                else
                {
                    channelBytes.Add(new CustomMusic.SongCommand(new byte[] { 0xF2 })); // Channel off
                }

                // Per-channel translation state, reset for every channel.
                int currentNote = -1;
                // Starts at octave 5 until an octave command changes it; the loop marker below
                // uses this value.
                byte currentOctave = 5;
                byte currentOctaveOffset = 0;
                byte currentSample = 0;
                byte currentSampleFf4 = 0;

                // -1 never equals a real multiplier, so the first 0xDB after a volume command
                // re-sends the volume.
                double currentVolume = -1;
                // 0 means no 0xF2 volume has been seen yet on this channel.
                int currentGeneralVolume = 0;

                bool tiePriorNote = false;
                List<int> tiedNotes = new List<int>();

                bool songDone = false;

                // Index in channelBytes of the loop marker; -1 while the channel has no loop
                // start.
                int loopStart = -1;

                // Parameters of a pending pitch slide from 0xD6; -1 means none is pending, and the
                // next note consumes them.
                int p1 = -1;
                int p2 = -1;
                int p3 = -1;

                // Running sum of note and rest lengths, used only in log messages.
                double cnum = 0;
                while (!songDone)
                {
                    // Unused channels leave the loop before reading any byte.
                    if (ff4ChannelOffsets[channel] == 0) break;

                    // The logged address is the file position plus 0x1FFE.
                    debugLog("Command at FF4 ARAM: " + (readPos + 0x1FFE).ToString("X") + " output offset " + channelBytes.Count.ToString("X"), "ff4");
                    byte opcode = originalSongData[readPos];

                    // 8190 is 0x1FFE, so this converts the jump target address back to a file
                    // position. Example: target 0x2050 matches readPos 0x52.
                    if (readPos == loopPoints[channel] - 8190)
                    {
                        // The loop start records the index of an octave set command, so playback
                        // re-establishes the octave, including the sample offset, every time the
                        // jump returns here.
                        loopStart = channelBytes.Count;
                        channelBytes.Add(new CustomMusic.SongCommand(new byte[] { 0xE4, (byte)(currentOctave + currentOctaveOffset) }));
                    }

                    // readPos is advanced before the branches, so readPos - 1 is the opcode's own
                    // position, which is passed to most SongCommand constructors.
                    readPos++;
                    if (opcode < 0xB4) // Note in range C-E-6
                    {
                        // Notes pack a pitch and a length: opcode = note * 15 + length, with note
                        // 0 to 11 and length 0 to 14.
                        int length = opcode % 0x0F;
                        int note = opcode / 0x0F;

                        double[] lengthValue = new double[] { 128, 96, 64, 42.6, 48, 32, 21.3, 24, 16, 10.6, 8, 5.3, 4, 2.6, 2 };
                        // Normal 128 96 64 48 32 24 16 12 8 6 4 3 2 1.5 1
                        // Triplet 42.6 21.3 10.6 5.3 2.6
                        int[] orderCorrection = new int[] { 0, 1, 2, 4, 3, 5, 7, 6, 8, 9, 10, 11, 12, 13, 14 };

                        debugLog(resourceName + " original note length = " + length + " [" + lengthValue[length] + "]", "ff4");
                        // orderCorrection swaps length indices 3 and 4, and 6 and 7, because the
                        // two formats order those lengths differently; every other index is
                        // unchanged.
                        if (p1 == -1)
                        {
                            length = orderCorrection[length];

                            // Example: FF4 0x12 (18) is note 1 with length 3, corrected to 4,
                            // giving output 0x13.
                            opcode = (byte)(note * 0x0F + length);
                            channelBytes.Add(new CustomMusic.SongCommand(new byte[] { opcode }, readPos - 1));
                            string[] noteNames = new string[] { "C", "C#", "D", "D#", "E", "F", "F#", "G", "G#", "A", "A#", "B" };
                            debugLog(opcode.ToString("X") + ": Note " + opcode.ToString("X") + " = " + noteNames[note] + "-" + currentOctave + "[" + (lengthValue[length]) + "] at " + cnum, "ff4");
                            // The log index here is the corrected one, into a table listed in FF4
                            // order.
                            cnum += lengthValue[length];
                        }
                        else
                        {
                            // Inverse of ff4NoteDurationValues: a tick count maps to its output
                            // length index.
                            Dictionary<int, int> durationMap = new Dictionary<int, int>();
                            durationMap[192] = 0;
                            durationMap[144] = 1;
                            durationMap[96] = 2;
                            durationMap[72] = 3;
                            durationMap[64] = 4;
                            durationMap[48] = 5;
                            durationMap[36] = 6;
                            durationMap[32] = 7;
                            durationMap[24] = 8;
                            durationMap[16] = 9;
                            durationMap[12] = 10;
                            durationMap[8] = 11;
                            durationMap[6] = 12;
                            durationMap[4] = 13;
                            durationMap[3] = 14;
                            byte[] ff4NoteDurationValues = new byte[] { 192, 144, 96, 72, 64, 48, 36, 32, 24, 16, 12, 8, 6, 4, 3 };

                            int noteStart = p1;
                            // The duration table is in output order, so it is indexed with the
                            // order-corrected length. p1 and any remaining ticks must both be keys
                            // of durationMap, or the lookups below throw. For example, length 2
                            // (96) with p1 = 48 gives 48 + 48, that is indices 5 and 5.
                            int noteEnd = ff4NoteDurationValues[orderCorrection[length]] - p1;

                            // The note is first played for the slide's delay length p1 only.
                            int noteStartVal = durationMap[noteStart];
                            int noteEndVal = noteEnd > 0 ? durationMap[noteEnd] : 0;

                            // Set note length
                            byte startRestOpcode = (byte)(note * 0x0F + noteStartVal);
                            // The note opcode reuses the pitch with the delay's length index, so
                            // no order correction is needed here.
                            channelBytes.Add(new CustomMusic.SongCommand(new byte[] { startRestOpcode }));

                            // Pitch slide command with the two remaining 0xD6 parameters.
                            channelBytes.Add(new CustomMusic.SongCommand(new byte[] { 0xD6, (byte)p2, (byte)p3 }));

                            // rest for remaining time, unless the slide's delay took the whole note
                            if (noteEnd > 0)
                            {
                                // 180 is 0xB4, the same range the continue branch below emits, so
                                // the remaining ticks extend the slid note. Example: noteEndVal 5
                                // gives 0xB9.
                                byte finalEndRest = (byte)(180 + noteEndVal);
                                channelBytes.Add(new CustomMusic.SongCommand(new byte[] { finalEndRest }));
                            }
                            // Clearing the parameters limits each slide to the next note only.
                            p1 = -1;
                            p3 = -1;
                            p2 = -1;
                        }
                    }
                    else if (opcode < 0xC3) // Rest, length
                    {
                        // FF4 rests occupy 0xB4 to 0xC2; 0xB4 is 180, a multiple of 15, so the
                        // remainder is the length index.
                        int restLength = opcode % 0x0F;

                        double[] lengthValue = new double[] { 128, 96, 64, 42.6, 48, 32, 21.3, 24, 16, 10.6, 8, 5.3, 4, 2.6, 2 };

                        debugLog(resourceName + " original rest length = " + restLength + " [" + lengthValue[restLength] + "]", "ff4");

                        int[] orderCorrection = new int[] { 0, 1, 2, 4, 3, 5, 7, 6, 8, 9, 10, 11, 12, 13, 14 };

                        restLength = orderCorrection[restLength];

                        opcode = (byte)(0xB4 + restLength);

                        // The emitted byte is 0xC3 plus the corrected length, moving FF4 rests
                        // into the range that FF4 uses for continued notes. Example: FF4 0xB7 has
                        // index 3, corrected to 4, and is emitted as 0xC7.
                        channelBytes.Add(new CustomMusic.SongCommand(new byte[] { (byte)(opcode + 0x0F) }, readPos - 1));
                        debugLog("readpos " + readPos + " " + opcode.ToString("X") + ": Rest " + opcode.ToString("X") + " = [" + (lengthValue[restLength]) + "] at " + cnum, "ff4");
                        cnum += lengthValue[restLength];
                    }
                    else if (opcode < 0xD2) // CONT note length
                    {
                        // This is parsed the exact same on the playback end as restnote
                        int continuedNoteLength = opcode % 0x0F;
                        double[] lengthValue = new double[] { 128, 96, 64, 42.6, 48, 32, 21.3, 24, 16, 10.6, 8, 5.3, 4, 2.6, 2 };

                        debugLog(resourceName + " original cont length = " + continuedNoteLength + " [" + lengthValue[continuedNoteLength] + "]", "ff4");

                        int[] orderCorrection = new int[] { 0, 1, 2, 4, 3, 5, 7, 6, 8, 9, 10, 11, 12, 13, 14 };
                        continuedNoteLength = orderCorrection[continuedNoteLength];
                        // The reverse move: FF4 continues 0xC3 to 0xD1 are emitted as 0xB4 plus
                        // the corrected length. Example: FF4 0xC6 has index 3, corrected to 4, and
                        // is emitted as 0xB8.
                        opcode = (byte)(0xC3 + continuedNoteLength);
                        channelBytes.Add(new CustomMusic.SongCommand(new byte[] { (byte)(opcode - 0x0F) }, readPos - 1));
                        debugLog(opcode.ToString("X") + ": Cont " + opcode.ToString("X") + " = [" + (lengthValue[continuedNoteLength]) + "] at " + cnum, "ff4");
                        cnum += lengthValue[continuedNoteLength];
                    }
                    else if (opcode == 0xE1)
                    {
                        // Relative octave changes also update currentOctave, so later loop markers
                        // and octave commands carry the right value.
                        channelBytes.Add(new CustomMusic.SongCommand(new byte[] { 0xE5 }, readPos - 1));
                        currentOctave++;
                        debugLog("Octave up", "sd3");
                    }
                    else if (opcode == 0xE2)
                    {
                        channelBytes.Add(new CustomMusic.SongCommand(new byte[] { 0xE6 }, readPos - 1));
                        currentOctave--;
                        debugLog("Octave down", "sd3");
                    }
                    else if (opcode == 0xDA)
                    {
                        byte newOctave = originalSongData[readPos];
                        currentOctave = newOctave;
                        // The output octave includes the current sample's octave offset;
                        // currentOctave keeps the unshifted value.
                        channelBytes.Add(new CustomMusic.SongCommand(new byte[] { 0xE4, (byte)(newOctave + currentOctaveOffset) }, readPos - 1));

                        readPos++;
                        debugLog("Octave = " + newOctave, "sd3");
                    }
                    else if (opcode == 0xF4)
                    {
                        // Without a loop start marker, the jump is translated into a channel end.
                        if (loopStart == -1)
                        {
                            channelBytes.Add(new CustomMusic.SongCommand(new byte[] { 0xF2 }, readPos - 1));
                            debugLog("Ending channel", "sd3");
                        }
                        else
                        {
                            // The jump target is a command index. Stage two writes it only when
                            // that index was already mapped, which holds because loopStart is
                            // always set before the channel's 0xF4 is reached. Unrolling a loop
                            // before it moves the index along with the commands.
                            channelBytes.Add(new CustomMusic.SongCommand(new byte[] { 0xFA, (byte)loopStart, (byte)(loopStart >> 8) }, readPos - 1));
                            debugLog("Looping to " + loopStart.ToString("X"), "sd3");
                        }

                        // The two address bytes are skipped, and translation of this channel stops
                        // here.
                        readPos += 2; // skip jump point
                        songDone = true;
                    }
                    else if (opcode == 0xD2)
                    {
                        // Of the three parameter bytes, only the third, the tempo, is kept.
                        readPos += 2; // skip two bytes at this point
                        byte newTempo = originalSongData[readPos];
                        channelBytes.Add(new CustomMusic.SongCommand(new byte[] { 0xF3, newTempo }, readPos - 3));

                        readPos++;
                        debugLog("Song speed = " + newTempo.ToString("X"), "sd3");
                    }
                    else if (opcode == 0xD6)
                    {
                        // Slide parameters are only stored here; the next note turns them into
                        // commands.
                        byte p1Fetch = originalSongData[readPos];
                        byte p2Fetch = originalSongData[readPos + 1];
                        byte p3Fetch = originalSongData[readPos + 2];

                        readPos += 3;

                        p1 = p1Fetch;
                        p2 = p2Fetch;
                        p3 = p3Fetch;
                        debugLog("Pitch slide p1 = " + p1Fetch.ToString("X") + " p2 = " + p2Fetch.ToString("X") + " p3 = " + p3Fetch.ToString("X"), "sd3");
                    }
                    else if (opcode == 0xDB)
                    {
                        // Sample select; the FF4 number is translated through the slot map built
                        // at the start.
                        byte sampleSelect = originalSongData[readPos];
                        // An FF4 sample missing from samples falls back to slot 0x20.
                        byte spc700sample = 0x20;
                        if (ff4SampleToSpc700Sample.ContainsKey(sampleSelect))
                        {
                            spc700sample = ff4SampleToSpc700Sample[sampleSelect];
                        }
                        else
                        {
                            if (!exceededSamples.Contains(sampleSelect))
                            {
                                exceededSamples.Add(sampleSelect);
                            }
                        }

                        // Marks the slot as used, so the compaction after stage one keeps it.
                        if (!overridenFf4Samples.Contains(spc700sample))
                        {
                            overridenFf4Samples.Add(spc700sample);
                        }

                        channelBytes.Add(new CustomMusic.SongCommand(new byte[] { 0xEA, (byte)(spc700sample) }, readPos - 1));
                        // Non-percussion samples also get coarse tune reset to 4.
                        if (!percussionSamples.Contains(sampleSelect))
                        {
                            channelBytes.Add(new CustomMusic.SongCommand(new byte[] { 0xEE, 0x04 })); // reset coarse tune
                        }
                        readPos++;

                        // Reads the sample number held by the selected slot; the octave offset and
                        // the volume below depend on it.
                        byte result = (byte)songSamples[spc700sample - 0x20];
                        currentSample = result;
                        currentSampleFf4 = sampleSelect;

                        byte previousOctave = currentOctaveOffset;
                        // The octave offset changes only when the new sample has a modifier;
                        // otherwise the previous sample's offset stays in effect.
                        if (sampleOctaveModifiers.ContainsKey(result))
                        {
                            currentOctaveOffset = sampleOctaveModifiers[result];
                        }

                        // An octave command is emitted only when the offset actually changed.
                        if (previousOctave != currentOctaveOffset)
                        {
                            debugLog("Sample octave change; old=" + previousOctave + " new=" + currentOctaveOffset, "ff4");
                            channelBytes.Add(new CustomMusic.SongCommand(new byte[] { 0xE4, (byte)(currentOctave + currentOctaveOffset) })); // Set octave
                        }

                        // Per-sample scaling is applied only once a 0xF2 volume has set
                        // currentGeneralVolume. A sample with no factor uses 1. Re-sending is
                        // skipped when the factor is unchanged.
                        if (currentGeneralVolume != 0)
                        {
                            double mod = sampleVolume.ContainsKey(currentSampleFf4) ? sampleVolume[currentSampleFf4] : 1;
                            if (currentVolume != mod)
                            {
                                currentVolume = mod;
                                // Example: volume 0x80 with multiplier 0.75 gives 96, which is
                                // emitted as 0x60.
                                int newValue = (int)(currentGeneralVolume * mod);
                                if (newValue > 0xFF)
                                {
                                    newValue = 0xFF;
                                }
                                if (newValue < 0x00)
                                {
                                    newValue = 0x00;
                                }
                                channelBytes.Add(new CustomMusic.SongCommand(new byte[] { 0xD2, (byte)(newValue) }));
                            }
                        }

                        debugLog("Sample = " + spc700sample.ToString("X") + "[ff4=" + sampleSelect.ToString("X") + "]", "ff4");
                    }
                    else if (opcode == 0xF2)
                    {
                        // Volume: two parameter bytes are skipped and the third is the level.
                        double modifier = 1;
                        readPos++; // skip two bytes
                        readPos++;
                        byte volume2 = originalSongData[readPos];

                        // The multiplier comes from the FF4 sample selected last; a channel with
                        // no 0xDB yet uses FF4 sample 0.
                        if (sampleVolume.ContainsKey(currentSampleFf4))
                        {
                            modifier = sampleVolume[currentSampleFf4];
                        }
                        currentVolume = modifier;
                        currentGeneralVolume = volume2;
                        // The result is clamped to 0 to 255; for example 192 * 1.5 = 288 becomes
                        // 0xFF. It goes below 0 only with a negative multiplier.
                        int newValue = (int)(volume2 * modifier);
                        if (newValue > 0xFF)
                        {
                            newValue = 0xFF;
                        }
                        if (newValue < 0x00)
                        {
                            newValue = 0x00;
                        }

                        channelBytes.Add(new CustomMusic.SongCommand(new byte[] { 0xD2, (byte)(newValue) }, readPos - 1));

                        readPos++;
                        debugLog("Volume = " + volume2.ToString("X"), "ff4");
                    }
                    else if (opcode == 0xF3)
                    {
                        // Panning follows the same layout: two skipped bytes, then the value.
                        readPos++;
                        readPos++;
                        byte panning = originalSongData[readPos];

                        channelBytes.Add(new CustomMusic.SongCommand(new byte[] { 0xD4, panning }, readPos - 1));

                        readPos++;
                        debugLog("Panning = " + panning.ToString("X"), "ff4");
                    }
                    else if (opcode == 0xD4)
                    {
                        // These commands only have their parameter bytes skipped, with no output.
                        readPos++;
                        debugLog("Unknown D4, 1 param", "ff4");
                    }
                    else if (opcode == 0xD5)
                    {
                        readPos++;
                        readPos++;
                        debugLog("Unknown D5, 2 params", "ff4");
                    }
                    else if (opcode == 0xD8)
                    {
                        // The three parameters are read for the log only; the emitted vibrato
                        // command has fixed values.
                        byte p1Read = originalSongData[readPos];
                        readPos++;
                        byte p2Read = originalSongData[readPos];
                        readPos++;
                        // Semitone | Speed | Depth
                        byte p3Read = originalSongData[readPos];
                        readPos++;


                        channelBytes.Add(new CustomMusic.SongCommand(new byte[] { 0xD7, 0x04, 0x40, 0xC2 }, readPos - 1));
                        debugLog("Vibrato D8, 3 params " + p1Read + " " + p2Read + " " + p3Read, "ff4");
                    }
                    else if (opcode == 0xE8)
                    {
                        // Vibrato off is translated to output opcode 0xD8, a different meaning
                        // from FF4's 0xD8 above.
                        channelBytes.Add(new CustomMusic.SongCommand(new byte[] { 0xD8 }, readPos - 1));
                        debugLog("Vibrato off E8", "ff4");
                    }
                    else if (opcode == 0xDC)
                    {
                        readPos++;
                        debugLog("Unknown DC, 1 param", "ff4");
                    }
                    else if (opcode == 0xDD)
                    {
                        readPos++;
                        debugLog("Unknown DD, 1 param", "ff4");
                    }
                    else if (opcode == 0xDE)
                    {
                        readPos++;
                        readPos++;
                        debugLog("Unknown DE, 2 params", "ff4");
                    }
                    else if (opcode == 0xEA)
                    {
                        // Its two parameter bytes are skipped. Unrecognised opcodes consume none.
                        readPos += 2;
                        debugLog("Unknown EA, 2 params", "ff4");
                    }
                    else if (opcode == 0xE0)
                    {
                        // Loop start with repeat count, and 0xF0 below as loop end; these become
                        // the 0xF0/0xF1 pair that the unrolling pass looks for.
                        byte loops = originalSongData[readPos];
                        channelBytes.Add(new CustomMusic.SongCommand(new byte[] { 0xF0, loops }, readPos - 1));
                        readPos++;
                        debugLog("--------------------------------------------------- Loop start; iters: " + loops, "ff4");
                    }
                    else if (opcode == 0xF0)
                    {
                        channelBytes.Add(new CustomMusic.SongCommand(new byte[] { 0xF1 }, readPos - 1));
                        debugLog("--------------------------------------------------- Loop end", "ff4");
                    }
                    else if (opcode == 0xF5)
                    {
                        // Copied unchanged, parameters included; the unrolling pass reads its
                        // first and last two bytes.
                        byte p1Read = originalSongData[readPos];
                        byte p2Read = originalSongData[readPos + 1];
                        byte p3Read = originalSongData[readPos + 2];
                        readPos++;
                        readPos++;
                        readPos++;
                        // readPos - 4 is the opcode position after the three increments.
                        channelBytes.Add(new CustomMusic.SongCommand(new byte[] { 0xF5, p1Read, p2Read, p3Read }, readPos - 4));
                        debugLog("Unknown F5, 3 params", "ff4");
                    }
                    else
                    {
                        // The loop continues with the next byte.
                        debugLog("Unknown music cmd: " + opcode.ToString("X"), "ff4");
                    }
                }
            }

            // Builds the final sample table from the used slots only, in slot order, and maps each
            // old slot byte to its compacted one.
            List<ushort> channelSampleTable = new List<ushort>();
            Dictionary<ushort, ushort> sampleToFix = new Dictionary<ushort, ushort>();
            for (int i = 0; i < 16; i++)
            {
                ushort spc700sample = (ushort)(0x20 + i);
                if (overridenFf4Samples.Contains(spc700sample))
                {
                    channelSampleTable.Add(songSamples[spc700sample - 0x20]);
                    // Count is 1-based after the Add, so Count + 0x1F equals 0x20 plus the new
                    // index. Example: if only slots 0x20 and 0x23 were used, 0x23 becomes 0x21.
                    sampleToFix[spc700sample] = (ushort)(channelSampleTable.Count + 0x1F); // add 20 to correlate to spc700 number
                }
            }

            // Perform sample number correction. We added some samples at the start, so we have to update all the references to the samples we imported here!
            for (int channel = 0; channel < 8; channel++)
            {
                for (int c = 0; c < channelData[channel].Count; c++)
                {
                    // In these lists, only sample select commands begin with 0xEA, and each
                    // carries a slot recorded in overridenFf4Samples, so the lookup below finds
                    // it.
                    if (channelData[channel][c].commands[0] == 0xEA)
                    {
                        ushort source = channelData[channel][c].commands[1];
                        channelData[channel][c].commands[1] = (byte)(sampleToFix[source]);
                    }
                }
            }

            // Stop some infinite loops, such as in Loop.spc
            for (int channel = 0; channel < 8; channel++)
            {
                // Unrolls a loop whose end is reached after both a loop start and an F5 command
                // have been seen, so the F5 exit condition is baked into straight-line commands.
                List<CustomMusic.SongCommand> chan = channelData[channel];
                // Index of the latest 0xF0 loop start and latest 0xF5 in this channel; both are
                // cleared only after a loop is unrolled.
                int fireOpcodePos = -1;
                int fireOpcodeCheckPos = -1;
                for (int i = 0; i < chan.Count; i++)
                {
                    CustomMusic.SongCommand opcode = chan[i];
                    if (opcode.commands[0] == 0xF0)
                    {
                        fireOpcodePos = i;
                    }
                    if (opcode.commands[0] == 0xF5)
                    {
                        fireOpcodeCheckPos = i;
                    }

                    if (opcode.commands[0] == 0xF1)
                    {
                        if (fireOpcodePos != -1 && fireOpcodeCheckPos != -1)
                        {
                            // New approach: Find inner command. Delete all commands except it. Repeat inner command N times.

                            int modifyStart = fireOpcodePos + 1;
                            int modifyEnd = i - 1;

                            // The output loop runs loopTimes + 1 passes. The F5 command's first
                            // parameter minus one selects the pass on which it ends the loop.
                            int loopTimes = chan[fireOpcodePos].commands[1];
                            int conditionTimes = chan[fireOpcodeCheckPos].commands[1] - 1;
                            int conditionTime = chan[fireOpcodeCheckPos].commands[2] + (chan[fireOpcodeCheckPos].commands[3] << 8);

                            // Body of the loop without the F5 command; innerTime is the position
                            // the F5 had within that body.
                            List<CustomMusic.SongCommand> innerCommands = new List<CustomMusic.SongCommand>();
                            int innerTime = 0;
                            for (int n = modifyStart; n <= modifyEnd; n++)
                            {
                                if (chan[n].commands[0] == 0xF5)
                                {
                                    innerTime = innerCommands.Count;
                                }
                                else
                                {
                                    innerCommands.Add(chan[n]);
                                }
                            }

                            // Removes the whole loop, from the 0xF0 through the 0xF1, before
                            // inserting the unrolled copy.
                            chan.RemoveRange(fireOpcodePos, (i - fireOpcodePos) + 1);
                            List<CustomMusic.SongCommand> insertCommands = new List<CustomMusic.SongCommand>();

                            bool insertContinue = true;
                            // Example: F0 03, A, F5 02 xx xx, B, F1 gives body [A, B], innerTime 1
                            // and conditionTimes 1. Pass 0 copies A and B, pass 1 copies A and
                            // then stops, giving A B A. If conditionTimes matches no pass, all
                            // passes are copied in full.
                            for (int n = 0; insertContinue && n <= loopTimes; n++)
                            {
                                for (int m = 0; insertContinue && m < innerCommands.Count; m++)
                                {
                                    // Reached note we need to take out
                                    // 0xF5, 0x00, 0xB4+n, 0x00
                                    if (m == innerTime && n == conditionTimes)
                                    {
                                        insertContinue = false;
                                    }
                                    else
                                    {
                                        insertCommands.Add(innerCommands[m]);
                                    }
                                }
                            }

                            chan.InsertRange(fireOpcodePos, insertCommands);

                            // Commands after the loop moved by the change in length, so the jump
                            // back to one of them and the scan index move with them.
                            int shift = insertCommands.Count - (i - fireOpcodePos + 1);
                            foreach (CustomMusic.SongCommand command in chan)
                            {
                                int jumpTarget = command.commands[0] == 0xFA ? command.commands[1] + (command.commands[2] << 8) : -1;
                                if (jumpTarget > i)
                                {
                                    command.commands[1] = (byte)(jumpTarget + shift);
                                    command.commands[2] = (byte)((jumpTarget + shift) >> 8);
                                }
                            }
                            i += shift;

                            fireOpcodePos = -1;
                            fireOpcodeCheckPos = -1;
                        }
                    }
                }
            }

            // Offset has not moved since the header was reserved, so +2 holds the start of channel
            // 0's data.
            outRom[sampleTablePosition + 2] = (byte)offset;
            outRom[sampleTablePosition + 3] = (byte)(offset >> 8);

            // Stage two: write channel data and channel pointers
            for (int channel = 0; channel < 8; channel++)
            {
                // Each channel pointer is the low 16 bits of the ROM offset where that channel's
                // commands begin.
                outRom[sampleTablePosition + 4 + (channel * 2)] = (byte)offset;
                outRom[sampleTablePosition + 5 + (channel * 2)] = (byte)(offset >> 8);
                List<CustomMusic.SongCommand> chan = channelData[channel];

                // Command index to the ROM offset where that command starts; this resolves the
                // index-based jumps from stage one.
                Dictionary<int, int> offsetMapping = new Dictionary<int, int>();
                for (int i = 0; i < chan.Count; i++)
                {
                    // The mapping is recorded before the command is written, so a jump back to
                    // index i lands on that command's first byte.
                    offsetMapping[i] = offset;
                    CustomMusic.SongCommand opcode = chan[i];
                    if (opcode.commands[0] == 0xFA)
                    {
                        int jumpTarget = chan[i].commands[1] + (chan[i].commands[2] << 8);
                        // A target not yet mapped, that is a forward jump, writes nothing for this
                        // command, not even the opcode.
                        if (offsetMapping.ContainsKey(jumpTarget))
                        {
                            int nativeTarget = offsetMapping[jumpTarget];
                            outRom[offset++] = chan[i].commands[0];
                            outRom[offset++] = (byte)(nativeTarget);
                            outRom[offset++] = (byte)(nativeTarget >> 8);
                        }
                    }
                    else
                    {
                        // Every other command is copied byte for byte.
                        foreach (byte b in chan[i].commands)
                        {
                            outRom[offset++] = b;
                        }
                    }
                }
            }

            // Write sample table
            for (int channel = 0; channel < 16; channel++)
            {
                // Entries beyond the used slots are zero-filled, so each song has a full 32-byte
                // table at sampleTablesOffset plus 32 times its song number.
                if (channel < channelSampleTable.Count)
                {
                    debugLog("ff4 sample table at " + channel + " = " + channelSampleTable[channel], "ff4");
                    // Each entry is a little-endian 16-bit sample number.
                    outRom[info.sampleTablesOffset + info.workingSongNum * 32 + (channel * 2)] = (byte)channelSampleTable[channel];
                    outRom[info.sampleTablesOffset + info.workingSongNum * 32 + (channel * 2) + 1] = (byte)(channelSampleTable[channel] >> 8);
                }
                else
                {
                    // empty
                    outRom[info.sampleTablesOffset + info.workingSongNum * 32 + (channel * 2)] = 0;
                    outRom[info.sampleTablesOffset + info.workingSongNum * 32 + (channel * 2) + 1] = 0;
                }
            }

            // The same compacted list is returned to the caller.
            sizeInfo.sampleTable.AddRange(channelSampleTable);

            int newEndPos = offset;

            // Measured from +2, so the length word does not count itself. Example: header at
            // 0x1000 and end 0x1400 give 0x3FE.
            int songLength = newEndPos - (sampleTablePosition + 2);
            debugLog("Total ff4 song length: " + songLength, "ff4");

            outRom[sampleTablePosition] = (byte)songLength;
            outRom[sampleTablePosition + 1] = (byte)(songLength >> 8);

            // +20 holds the low 16 bits of the end offset.
            outRom[sampleTablePosition + 20] = (byte)newEndPos;
            outRom[sampleTablePosition + 21] = (byte)(newEndPos >> 8);

            // Three-byte pointer per song: the low 16 bits of the header position, then the bank
            // byte.
            outRom[info.songOffsetsOffset + (info.workingSongNum * 3)] = (byte)sampleTablePosition;
            outRom[info.songOffsetsOffset + (info.workingSongNum * 3) + 1] = (byte)(sampleTablePosition >> 8);
            // The bank byte is bits 16 and up plus 0xC0. Example: position 0x21000 is written as
            // 00 10 C2.
            outRom[info.songOffsetsOffset + (info.workingSongNum * 3) + 2] = (byte)((sampleTablePosition >> 16) + 0xC0);

            // Incremented only after the sample table and pointer writes, which index by the
            // current song number; the next call writes to the following slots.
            info.workingSongNum++;

            return sizeInfo;
        }
    }
}
