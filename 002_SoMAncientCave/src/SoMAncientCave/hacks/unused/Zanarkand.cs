/*
 * Builds one custom song as a subclass of Song: it generates six note channels and two near-empty
 * channels as byte commands, writes them with a header into the output ROM, and then appends four
 * compressed instrument samples. makeNote turns each note name, length and volume into commands.
 * It keeps per-channel state in currentSample, currentOctave, currentVolume and totalLength, so
 * reset must run before each channel is filled. process lays out the song, turns loop commands
 * into ROM addresses and fills the song and sample tables through SongExpansionInfo. It then calls
 * addSample, which chains loadSample, a low-pass filter and compressSample to store each sample
 * with its frequency and loop point.
 */
using SoMAncientCave.hacks.music;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SongCommand = SoMAncientCave.hacks.music.CustomMusic.SongCommand;
using EncodedSongSizeInfo = SoMAncientCave.hacks.music.CustomMusic.EncodedSongSizeInfo;

namespace SoMAncientCave.hacks.unused {
    /// <summary>
    /// Song subclass whose overrides return a fixed name, type, sample count and echo bytes, and
    /// whose process writes the song and its samples into the ROM buffer.
    /// </summary>
    public class Zanarkand : Song {

        /// <summary>
        /// Four inclusive ranges of note values (octave*12 + semitone), one per sample index. The
        /// constructor builds them as 0-50, 51-65, 66-80 and 81-120.
        /// </summary>
        private List<List<int>> sampleNoteRanges = new List<List<int>>();
        /// <summary>
        /// Maps the two-character note prefix used by makeNote, such as "C#" or "D-", to its
        /// semitone 0 to 11. A '-' marks a natural note, and a name not in the map throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<string, byte> noteNameValues = new Dictionary<string, byte>();
        /// <summary>
        /// Tick length for each duration index; makeNote writes the index, not the ticks, into the
        /// command byte. Entries holding 0x00FFFFFF exceed any length passed here, so the greedy
        /// search never picks those indexes. The final entry 1 lets every positive length be split
        /// completely.
        /// </summary>
        private int[] noteLengths = { 64, 48, 32, 0x00FFFFFF, 24, 16, 0x00FFFFFF, 12, 8, 0x00FFFFFF, 4, 0x00FFFFFF, 2, 0x00FFFFFF, 1 };

        /// <summary>
        /// Last sample, octave and volume emitted in the current channel. A value of -1 means
        /// nothing has been emitted since reset, so the first note writes all three; makeNote
        /// compares against these and emits commands only on change.
        /// </summary>
        private int currentSample = -1;
        private int currentOctave = -1;
        private int currentVolume = -1;

        /// <summary>
        /// Ticks emitted since the last reset; used only for log output, including the start
        /// position shown in logs.
        /// </summary>
        private int totalLength = 0;

        /// <summary>
        /// Per-sample octave offset added to the note's octave before it is written, so higher
        /// samples are played with lower octave numbers; sample 3 uses -2.
        /// </summary>
        int[] sampleOctaves = new int[] { 0, -1, -1, -2 };
        /// <summary>
        /// Byte written after 0xD4 whenever makeNote switches to that sample.
        /// </summary>
        int[] samplePanning = new int[] { 96, 112, 144, 160 };
        /// <summary>
        /// Factor applied to every volume played with that sample; sample 0 gets 0.7, so volume 31
        /// becomes 21.
        /// </summary>
        double[] sampleVolume = new double[] { 0.7, 1.0, 1.0, 1.0 };

        /// <summary>
        /// Fills the two lookup tables. baseD shifts the three inner sample boundaries together,
        /// while 0 and 120 stay fixed.
        /// </summary>
        public Zanarkand() {
            int baseD = 0;
            int s1 = 50;
            int s2 = 65;
            int s3 = 80;

            sampleNoteRanges.Add(new int[] { 0, s1 + baseD }.ToList());
            sampleNoteRanges.Add(new int[] { s1 + 1 + baseD, s2 + baseD }.ToList());
            sampleNoteRanges.Add(new int[] { s2 + 1 + baseD, s3 + baseD }.ToList());
            sampleNoteRanges.Add(new int[] { s3 + 1 + baseD, 120 }.ToList());

            noteNameValues["C-"] = 0;
            noteNameValues["C#"] = 1;
            noteNameValues["D-"] = 2;
            noteNameValues["D#"] = 3;
            noteNameValues["E-"] = 4;
            noteNameValues["F-"] = 5;
            noteNameValues["F#"] = 6;
            noteNameValues["G-"] = 7;
            noteNameValues["G#"] = 8;
            noteNameValues["A-"] = 9;
            noteNameValues["A#"] = 10;
            noteNameValues["B-"] = 11;
        }

        public override string getName() {
            return "zanarkand theme";
        }

        /// <summary>
        /// Matches the four addSample calls in process and the four sample numbers placed in this
        /// song's sample table.
        /// </summary>
        public override int getNumSamples() {
            return 4;
        }

        public override string[] getType() {
            return new string[] { CustomMusic.SONGTYPELABEL_PALACE };
        }

        public override byte[] getEchoStuff() {
            return new byte[] { 31, 143 };
        }

        /// <summary>
        /// Returns the index of the first range containing noteValue; values above 120 match none
        /// and fall back to sample 0. Example: E-7 gives 7*12+4 = 88, which lies in 81-120, so
        /// sample 3.
        /// </summary>
        private int getSample(byte noteValue) {
            for (int s = 0; s < sampleNoteRanges.Count; s++) {
                if (noteValue >= sampleNoteRanges[s][0] &&
                    noteValue <= sampleNoteRanges[s][1]) {
                    return s;
                }
            }
            return 0;
        }

        /// <summary>
        /// Clears per-channel state so the next channel starts by emitting sample, panning, octave
        /// and volume again. process calls it before each of the six note channels.
        /// </summary>
        private void reset() {
            debugLog("----- new channel -----", "ff10");
            currentOctave = -1;
            currentSample = -1;
            currentVolume = -1;
            totalLength = 0;
        }

        /// <summary>
        /// Overload that never forces the sample and octave commands.
        /// </summary>
        private void makeNote(List<SongCommand> channel, string note, int length, int volume) {
            makeNote(channel, note, length, volume, false);
        }

        /// <summary>
        /// Appends the commands for one note or rest: state commands first, then duration commands.
        /// note is either "R" for a rest or a two-character name plus an octave number, such as
        /// "F#6". When forceOctaveSet is true, sample, panning and an absolute octave are written
        /// even if unchanged. process uses this on the first note played after each loop index, so
        /// a jump back replays from a known state.
        /// </summary>
        private void makeNote(List<SongCommand> channel, string note, int length, int volume, bool forceOctaveSet) {
            bool noteOn = true;
            // 0xC3 is the base byte for continuation chunks of a held note; rests replace it with
            // 0xB4 below.
            byte noteRest = 0xC3;
            byte noteNumber = 0;
            if (note == "R") {
                //rest
                noteOn = false;
                noteRest = 0xB4;
            } else {
                //note set octave, panning, and volume
                string noteName = note.Substring(0, 2);
                noteNumber = noteNameValues[noteName];
                int noteOct = int.Parse(note.Substring(2));
                byte noteVal = (byte)(noteOct * 12 + noteNumber);

                int sampleToUse = getSample(noteVal);
                // A sample change writes two commands: 0xEA with 0x20 plus the sample index, then
                // 0xD4 with that sample's panning byte.
                if (sampleToUse != currentSample || forceOctaveSet) {
                    currentSample = sampleToUse;
                    debugLog("sample set for note " + note + ": " + currentSample, "ff10");
                    channel.Add(new SongCommand(new byte[] { 0xEA, (byte)(0x20 + currentSample) }));
                    channel.Add(new SongCommand(new byte[] { 0xD4, (byte)(samplePanning[currentSample]) }));
                }

                // currentSample equals sampleToUse at this point, so the scaling uses the newly
                // chosen sample. Example: C-4 (48, sample 0) at volume 31 becomes (int)21.7 = 21.
                volume = (int)(volume * sampleVolume[currentSample]);

                // Example: E-7 uses sample 3 with offset -2, so octave 5 is written.
                noteOct += sampleOctaves[sampleToUse];
                // A change of exactly one octave uses the one-byte commands 0xE5 (up) or 0xE6
                // (down). Any other change, or a forced set, writes 0xE4 with the absolute octave.
                // The relative forms rely on currentOctave matching what was last emitted in this
                // channel.
                if (noteOct != currentOctave || forceOctaveSet) {
                    if (noteOct == currentOctave + 1 && !forceOctaveSet) {
                        channel.Add(new SongCommand(new byte[] { 0xE5 }));
                    } else if (noteOct == currentOctave - 1 && !forceOctaveSet) {
                        channel.Add(new SongCommand(new byte[] { 0xE6 }));
                    } else {
                        channel.Add(new SongCommand(new byte[] { 0xE4, (byte)noteOct }));
                    }
                    currentOctave = noteOct;
                    debugLog("octave set: " + currentOctave, "ff10");
                }
                // Volume is re-sent only when it moves by more than 4 from the last sent value, so
                // small variations reuse the previous setting. The byte written is volume*4, so 47
                // becomes 188.
                if (Math.Abs(volume - currentVolume) > 4) {
                    channel.Add(new SongCommand(new byte[] { 0xD2, (byte)(volume * 4) }));
                    currentVolume = volume;
                    debugLog("volume set: " + currentVolume, "ff10");
                }
            }
            // Greedy split of the length into durations from noteLengths, largest first. Example:
            // 53 ticks becomes 48 (index 1), 4 (index 10) and 1 (index 14). A length of 0 emits
            // nothing.
            int lengthLeft = length;
            while (lengthLeft > 0) {
                int noteLength = -1;
                for (int l = 0; l < noteLengths.Length; l++) {
                    if (noteLengths[l] <= lengthLeft) {
                        noteLength = l;
                        lengthLeft -= noteLengths[l];
                        break;
                    }
                }
                // Position inside a 256-tick span, halved; only logged.
                double startPos = totalLength % 256 / 2.0;
                // Only the first chunk starts a note: its byte is semitone*15 + duration index, so
                // C# (1) for 32 ticks (index 2) gives 17. The largest, B with index 14, gives 179,
                // just below the rest base 0xB4. noteOn is cleared at the end of each pass, so
                // later chunks take the else branch.
                if (noteOn) {
                    byte noteCommand = (byte)(noteNumber * 15 + noteLength);
                    channel.Add(new SongCommand(new byte[] { noteCommand }));
                    debugLog("[start pos = " + startPos + "] Note " + note + " length " + noteLengths[noteLength], "ff10");
                } else {
                    // Later chunks of a note use 0xC3 + index, and every chunk of a rest uses 0xB4
                    // + index, because noteRest stays 0xB4 for rests.
                    byte noteRCommand = (byte)(noteRest + noteLength);
                    if (noteRest == 0xB4) {
                        debugLog("[start pos = " + startPos + "] Rest  length " + noteLengths[noteLength], "ff10");
                    } else {
                        debugLog("Cont  length " + noteLengths[noteLength], "ff10");
                    }
                    channel.Add(new SongCommand(new byte[] { noteRCommand }));
                }
                totalLength += noteLengths[noteLength];

                noteOn = false;
            }
        }

        /// <summary>
        /// Writes the whole song at offset and advances offset past it and past the four samples
        /// stored after it. The layout is a 0x16-byte header, then the command streams of eight
        /// channels in order, then the sample data. The header is filled afterwards, once the
        /// channel addresses and the end are known. SongExpansionInfo supplies the table offsets
        /// and the song and sample counters, and both counters are advanced here.
        /// </summary>
        public override EncodedSongSizeInfo process(byte[] outRom, ref int offset, SongExpansionInfo info, ImportedSnesSamples extraSamples) {
            int startOffset = offset;
            // Reserves 22 header bytes: two for length, two for the data start, sixteen for the
            // eight channel starts and two for the end address.
            offset += 0x16;

            EncodedSongSizeInfo esi = new EncodedSongSizeInfo();

            byte ch0LoopPos = 0;
            byte ch1LoopPos = 0;
            byte ch2LoopPos = 0;
            byte ch3LoopPos = 0;

            // Ticks removed from the final note or rest of channels 0 to 4; channel 5 subtracts
            // the same 32 as a literal.
            int trimAll = 32;

            List<List<SongCommand>> channels = new List<List<SongCommand>>();

            // Each channel is built after a fresh reset because makeNote's sample, octave, volume
            // and length state is shared across calls.
            reset();
            List<SongCommand> ch0 = new List<SongCommand>();
            // Channel 0 alone starts with three commands (0xF3 0x56, 0xE2, 0xF8 180) ahead of its
            // notes; every other channel starts with 0xE2 only.
            ch0.Add(new SongCommand(new byte[] { 0xF3, 0x56 }));
            ch0.Add(new SongCommand(new byte[] { 0xE2 }));
            ch0.Add(new SongCommand(new byte[] { 0xF8, 180 }));
            makeNote(ch0, "E-7", 33, 47);
            makeNote(ch0, "E-7", 18, 55);
            makeNote(ch0, "R", 1, 0);
            makeNote(ch0, "E-7", 53, 43);
            makeNote(ch0, "R", 1, 0);
            makeNote(ch0, "D-7", 32, 47);
            makeNote(ch0, "D-7", 18, 55);
            makeNote(ch0, "F#7", 53, 44);
            makeNote(ch0, "R", 1, 0);
            makeNote(ch0, "B-6", 16, 43);
            makeNote(ch0, "B-6", 17, 49);
            makeNote(ch0, "B-6", 17, 52);
            makeNote(ch0, "B-6", 51, 52);
            makeNote(ch0, "F#6", 39, 52);
            makeNote(ch0, "F#6", 62, 47);
            makeNote(ch0, "R", 8, 0);
            makeNote(ch0, "E-5", 41, 43);
            makeNote(ch0, "E-7", 20, 59);
            makeNote(ch0, "R", 22, 0);
            makeNote(ch0, "G-7", 10, 55);
            makeNote(ch0, "R", 7, 0);
            makeNote(ch0, "C-5", 89, 39);
            // Command index where the repeat starts. The 0xFA command at the channel's end stores
            // it as two bytes, low first, and process swaps it for the ROM address of that
            // command. The next note forces its state so that replay does not depend on how the
            // channel ended.
            int l0_1 = ch0.Count;
            makeNote(ch0, "G-5", 32, 21, true);
            makeNote(ch0, "G-5", 16, 31);
            makeNote(ch0, "C-6", 47, 43);
            makeNote(ch0, "F#5", 23, 35);
            makeNote(ch0, "E-6", 9, 63);
            makeNote(ch0, "F#5", 16, 39);
            makeNote(ch0, "R", 7, 0);
            makeNote(ch0, "D-4", 40, 43);
            makeNote(ch0, "G-5", 32, 37);
            makeNote(ch0, "G-5", 15, 29);
            makeNote(ch0, "C-6", 47, 50);
            makeNote(ch0, "D-4", 23, 35);
            makeNote(ch0, "G-6", 15, 63);
            makeNote(ch0, "C-5", 10, 37);
            makeNote(ch0, "R", 7, 0);
            makeNote(ch0, "D-4", 39, 43);
            makeNote(ch0, "G-5", 31, 35);
            makeNote(ch0, "G-5", 16, 32);
            makeNote(ch0, "G-6", 46, 55);
            makeNote(ch0, "R", 8, 0);
            makeNote(ch0, "A-4", 30, 39);
            makeNote(ch0, "C-5", 9, 47);
            makeNote(ch0, "R", 7, 0);
            makeNote(ch0, "D-4", 31, 41);
            makeNote(ch0, "F#4", 8, 39);
            makeNote(ch0, "D-5", 50, 35);
            makeNote(ch0, "B-5", 53, 49);
            makeNote(ch0, "A-3", 31, 25);
            makeNote(ch0, "F#4", 16, 28);
            makeNote(ch0, "C-4", 95, 31);
            makeNote(ch0, "A-6", 47, 54);
            makeNote(ch0, "A-6", 39, 47);
            makeNote(ch0, "C-6", 9, 39);
            makeNote(ch0, "R", 7, 0);
            makeNote(ch0, "D-5", 39, 41);
            makeNote(ch0, "E-4", 47, 41);
            makeNote(ch0, "B-4", 48, 32);
            makeNote(ch0, "F#7", 53, 50);
            makeNote(ch0, "A-6", 48, 52);
            makeNote(ch0, "R", 1, 0);
            makeNote(ch0, "E-7", 54, 57);
            makeNote(ch0, "B-3", 31, 28);
            makeNote(ch0, "D-5", 17, 39);
            makeNote(ch0, "A-5", 15, 49);
            makeNote(ch0, "E-6", 16, 63);
            makeNote(ch0, "D-6", 16, 63);
            makeNote(ch0, "A-3", 30, 49);
            makeNote(ch0, "C#6", 17, 58);
            makeNote(ch0, "F#6", 51, 47);
            makeNote(ch0, "G#5", 53, 35);
            makeNote(ch0, "B-5", 53, 44);
            makeNote(ch0, "F#4", 56, 24);
            makeNote(ch0, "B-2", 139 - trimAll, 24);
            // Ends channel 0 with the jump command built from l0_1.
            ch0.Add(new SongCommand(new byte[] { 0xFA, (byte)l0_1, (byte)(l0_1 >> 8) }));
            debugLog("ch0 total length: " + totalLength, "ff10");


            ///////////////////////////////////////////////////////////////////////////////////////

            reset();
            List<SongCommand> ch1 = new List<SongCommand>();
            ch1.Add(new SongCommand(new byte[] { 0xE2 }));
            makeNote(ch1, "E-5", 51, 21);
            makeNote(ch1, "R", 1, 0);
            makeNote(ch1, "C-7", 53, 23);
            makeNote(ch1, "R", 1, 0);
            makeNote(ch1, "D-5", 50, 30);
            makeNote(ch1, "D-7", 53, 43);
            makeNote(ch1, "R", 2, 0);
            makeNote(ch1, "C-5", 50, 21);
            makeNote(ch1, "G-6", 50, 29);
            makeNote(ch1, "B-4", 101, 23);
            makeNote(ch1, "R", 16, 0);
            makeNote(ch1, "B-5", 33, 35);
            makeNote(ch1, "E-6", 51, 39);
            makeNote(ch1, "C-7", 86, 47);
            makeNote(ch1, "C-7", 11, 51);
            // Loop start for channel 1, recorded just before its forced note.
            int l1_1 = ch1.Count;
            makeNote(ch1, "E-4", 24, 30, true);
            makeNote(ch1, "F#5", 24, 39);
            makeNote(ch1, "B-5", 47, 24);
            makeNote(ch1, "D-6", 31, 54);
            makeNote(ch1, "D-6", 17, 54);
            makeNote(ch1, "R", 15, 0);
            makeNote(ch1, "G-4", 32, 47);
            makeNote(ch1, "E-4", 23, 37);
            makeNote(ch1, "F#5", 24, 31);
            makeNote(ch1, "B-5", 16, 33);
            makeNote(ch1, "F#6", 31, 62);
            makeNote(ch1, "R", 16, 0);
            makeNote(ch1, "D-5", 15, 49);
            makeNote(ch1, "F#5", 15, 37);
            makeNote(ch1, "B-6", 16, 59);
            makeNote(ch1, "G-4", 32, 43);
            makeNote(ch1, "E-4", 23, 35);
            makeNote(ch1, "B-5", 24, 54);
            makeNote(ch1, "B-5", 46, 41);
            makeNote(ch1, "R", 15, 0);
            makeNote(ch1, "D-5", 15, 47);
            makeNote(ch1, "D-6", 17, 54);
            makeNote(ch1, "R", 14, 0);
            makeNote(ch1, "G-4", 32, 47);
            makeNote(ch1, "E-5", 16, 47);
            makeNote(ch1, "E-5", 17, 52);
            makeNote(ch1, "E-5", 17, 55);
            makeNote(ch1, "C-5", 53, 25);
            makeNote(ch1, "E-5", 31, 35);
            makeNote(ch1, "F#5", 16, 52);
            makeNote(ch1, "E-5", 24, 54);
            makeNote(ch1, "E-5", 31, 43);
            makeNote(ch1, "E-5", 41, 35);
            makeNote(ch1, "A-4", 47, 18);
            makeNote(ch1, "R", 8, 0);
            makeNote(ch1, "C-5", 39, 21);
            makeNote(ch1, "R", 15, 0);
            makeNote(ch1, "G-5", 31, 43);
            makeNote(ch1, "G-7", 46, 59);
            makeNote(ch1, "R", 8, 0);
            makeNote(ch1, "F#5", 31, 41);
            makeNote(ch1, "E-6", 9, 47);
            makeNote(ch1, "R", 1, 0);
            makeNote(ch1, "F#5", 53, 24);
            makeNote(ch1, "E-6", 48, 33);
            makeNote(ch1, "R", 2, 0);
            makeNote(ch1, "B-5", 53, 20);
            makeNote(ch1, "R", 8, 0);
            makeNote(ch1, "F#4", 23, 43);
            makeNote(ch1, "F#5", 8, 61);
            makeNote(ch1, "F#4", 9, 47);
            makeNote(ch1, "B-5", 15, 43);
            makeNote(ch1, "B-5", 16, 50);
            makeNote(ch1, "B-5", 16, 47);
            makeNote(ch1, "E-5", 30, 50);
            makeNote(ch1, "B-5", 17, 49);
            makeNote(ch1, "F#3", 51, 43);
            makeNote(ch1, "G#6", 53, 50);
            makeNote(ch1, "G-3", 34, 25);
            makeNote(ch1, "B-4", 19, 28);
            makeNote(ch1, "A-4", 36, 28);
            makeNote(ch1, "A-5", 20, 49);
            makeNote(ch1, "B-5", 139 - trimAll, 52);
            ch1.Add(new SongCommand(new byte[] { 0xFA, (byte)l1_1, (byte)(l1_1 >> 8) }));
            debugLog("ch1 total length: " + totalLength, "ff10");


            ///////////////////////////////////////////////////////////////////////////////////////

            reset();
            List<SongCommand> ch2 = new List<SongCommand>();
            ch2.Add(new SongCommand(new byte[] { 0xE2 }));
            makeNote(ch2, "B-5", 51, 18);
            makeNote(ch2, "R", 1, 0);
            makeNote(ch2, "G-7", 53, 43);
            makeNote(ch2, "R", 1, 0);
            makeNote(ch2, "A-5", 50, 28);
            makeNote(ch2, "B-4", 53, 24);
            makeNote(ch2, "R", 10, 0);
            makeNote(ch2, "G-5", 42, 35);
            makeNote(ch2, "C-6", 49, 29);
            makeNote(ch2, "R", 8, 0);
            makeNote(ch2, "F#5", 94, 41);
            makeNote(ch2, "R", 24, 0);
            makeNote(ch2, "A-5", 25, 44);
            makeNote(ch2, "C-6", 51, 39);
            makeNote(ch2, "F-4", 97, 28);
            // Here the loop starts at a rest, which writes no state, so the forced set goes on the
            // following note.
            int l2_1 = ch2.Count;
            makeNote(ch2, "R", 8, 0);
            makeNote(ch2, "B-4", 24, 39, true);
            makeNote(ch2, "E-6", 16, 59);
            makeNote(ch2, "R", 1, 0);
            makeNote(ch2, "C-5", 38, 20);
            makeNote(ch2, "C-5", 9, 35);
            makeNote(ch2, "D-4", 22, 33);
            makeNote(ch2, "G-5", 16, 43);
            makeNote(ch2, "C-5", 8, 39);
            makeNote(ch2, "B-5", 24, 50);
            makeNote(ch2, "A-4", 24, 47);
            makeNote(ch2, "R", 8, 0);
            makeNote(ch2, "B-4", 40, 43);
            makeNote(ch2, "C-5", 38, 29);
            makeNote(ch2, "C-5", 8, 47);
            makeNote(ch2, "F#6", 8, 43);
            makeNote(ch2, "A-4", 15, 44);
            makeNote(ch2, "E-6", 8, 55);
            makeNote(ch2, "F#6", 15, 50);
            makeNote(ch2, "G-6", 24, 52);
            makeNote(ch2, "A-4", 24, 47);
            makeNote(ch2, "E-6", 31, 62);
            makeNote(ch2, "E-6", 16, 63);
            makeNote(ch2, "C-6", 46, 49);
            makeNote(ch2, "F#5", 23, 41);
            makeNote(ch2, "G-5", 7, 31);
            makeNote(ch2, "C-6", 16, 44);
            makeNote(ch2, "G-5", 31, 44);
            makeNote(ch2, "G-5", 17, 54);
            makeNote(ch2, "C-4", 15, 24);
            makeNote(ch2, "B-5", 16, 55);
            makeNote(ch2, "B-5", 18, 57);
            makeNote(ch2, "F#5", 53, 35);
            makeNote(ch2, "C-5", 23, 21);
            makeNote(ch2, "G-5", 9, 50);
            makeNote(ch2, "B-3", 15, 14);
            makeNote(ch2, "R", 8, 0);
            makeNote(ch2, "G-4", 87, 37);
            makeNote(ch2, "R", 8, 0);
            makeNote(ch2, "E-5", 24, 39);
            makeNote(ch2, "E-7", 15, 50);
            makeNote(ch2, "E-7", 16, 46);
            makeNote(ch2, "D-7", 15, 47);
            makeNote(ch2, "C-7", 16, 52);
            makeNote(ch2, "G-6", 23, 39);
            makeNote(ch2, "A-5", 16, 44);
            makeNote(ch2, "D-6", 7, 49);
            makeNote(ch2, "R", 8, 0);
            makeNote(ch2, "B-4", 39, 41);
            makeNote(ch2, "R", 16, 0);
            makeNote(ch2, "B-5", 15, 54);
            makeNote(ch2, "F#7", 17, 61);
            makeNote(ch2, "R", 2, 0);
            makeNote(ch2, "F#6", 53, 14);
            makeNote(ch2, "A-4", 31, 31);
            makeNote(ch2, "C-6", 16, 41);
            makeNote(ch2, "R", 2, 0);
            makeNote(ch2, "B-4", 35, 18);
            makeNote(ch2, "B-4", 18, 37);
            makeNote(ch2, "R", 16, 0);
            makeNote(ch2, "B-4", 15, 44);
            makeNote(ch2, "D-6", 17, 62);
            makeNote(ch2, "R", 7, 0);
            makeNote(ch2, "D-4", 15, 39);
            makeNote(ch2, "A-4", 16, 44);
            makeNote(ch2, "D-4", 9, 47);
            makeNote(ch2, "A-5", 31, 54);
            makeNote(ch2, "C#5", 16, 47);
            makeNote(ch2, "C#6", 51, 54);
            makeNote(ch2, "C#6", 35, 47);
            makeNote(ch2, "C#6", 18, 54);
            makeNote(ch2, "G-5", 35, 24);
            makeNote(ch2, "D-5", 18, 19);
            makeNote(ch2, "C#5", 37, 20);
            makeNote(ch2, "A-4", 19, 33);
            makeNote(ch2, "F#5", 54, 35);
            makeNote(ch2, "F#5", 85 - trimAll, 47);
            ch2.Add(new SongCommand(new byte[] { 0xFA, (byte)l2_1, (byte)(l2_1 >> 8) }));
            debugLog("ch2 total length: " + totalLength, "ff10");


            ///////////////////////////////////////////////////////////////////////////////////////

            reset();
            List<SongCommand> ch3 = new List<SongCommand>();
            ch3.Add(new SongCommand(new byte[] { 0xE2 }));
            makeNote(ch3, "R", 9, 0);
            makeNote(ch3, "E-6", 16, 50);
            makeNote(ch3, "B-6", 16, 43);
            makeNote(ch3, "F#7", 10, 58);
            makeNote(ch3, "R", 1, 0);
            makeNote(ch3, "C-6", 53, 24);
            makeNote(ch3, "R", 9, 0);
            makeNote(ch3, "D-6", 16, 55);
            makeNote(ch3, "A-6", 16, 57);
            makeNote(ch3, "C-7", 10, 43);
            makeNote(ch3, "B-6", 53, 24);
            makeNote(ch3, "R", 18, 0);
            makeNote(ch3, "D-6", 16, 37);
            makeNote(ch3, "E-6", 18, 37);
            makeNote(ch3, "E-6", 41, 33);
            makeNote(ch3, "D-7", 12, 57);
            makeNote(ch3, "R", 12, 0);
            makeNote(ch3, "B-5", 16, 41);
            makeNote(ch3, "D-6", 70, 54);
            makeNote(ch3, "E-7", 16, 54);
            makeNote(ch3, "E-7", 16, 59);
            makeNote(ch3, "C-6", 17, 39);
            makeNote(ch3, "A-5", 51, 32);
            makeNote(ch3, "R", 15, 0);
            makeNote(ch3, "F-5", 16, 43);
            makeNote(ch3, "A-5", 15, 43);
            makeNote(ch3, "F-6", 16, 47);
            makeNote(ch3, "F-6", 16, 47);
            makeNote(ch3, "A-6", 19, 55);
            // As in channel 2, the loop begins with a rest and the next note carries the forced
            // state.
            int l3_1 = ch3.Count;
            makeNote(ch3, "R", 16, 0);
            makeNote(ch3, "E-5", 24, 47, true);
            makeNote(ch3, "A-5", 8, 39);
            makeNote(ch3, "R", 8, 0);
            makeNote(ch3, "G-5", 15, 39);
            makeNote(ch3, "F#5", 8, 47);
            makeNote(ch3, "E-6", 16, 50);
            makeNote(ch3, "R", 8, 0);
            makeNote(ch3, "A-4", 16, 39);
            makeNote(ch3, "E-5", 8, 30);
            makeNote(ch3, "A-5", 15, 39);
            makeNote(ch3, "G-3", 32, 41);
            makeNote(ch3, "B-4", 16, 43);
            makeNote(ch3, "E-6", 16, 63);
            makeNote(ch3, "E-5", 15, 47);
            makeNote(ch3, "E-6", 8, 63);
            makeNote(ch3, "A-5", 8, 43);
            makeNote(ch3, "R", 8, 0);
            makeNote(ch3, "G-5", 23, 37);
            makeNote(ch3, "G-6", 16, 57);
            makeNote(ch3, "A-5", 23, 49);
            makeNote(ch3, "G-5", 8, 47);
            makeNote(ch3, "A-5", 16, 33);
            makeNote(ch3, "G-3", 31, 43);
            makeNote(ch3, "B-4", 16, 43);
            makeNote(ch3, "R", 16, 0);
            makeNote(ch3, "E-5", 22, 47);
            makeNote(ch3, "F#6", 9, 61);
            makeNote(ch3, "C-5", 15, 23);
            makeNote(ch3, "F#6", 15, 52);
            makeNote(ch3, "E-6", 7, 54);
            makeNote(ch3, "C-5", 9, 44);
            makeNote(ch3, "D-6", 23, 57);
            makeNote(ch3, "E-5", 8, 43);
            makeNote(ch3, "F#5", 15, 39);
            makeNote(ch3, "B-5", 23, 52);
            makeNote(ch3, "A-4", 15, 43);
            makeNote(ch3, "A-5", 9, 62);
            makeNote(ch3, "B-5", 25, 55);
            makeNote(ch3, "G-4", 16, 37);
            makeNote(ch3, "G-4", 9, 39);
            makeNote(ch3, "D-4", 36, 28);
            makeNote(ch3, "D-6", 17, 54);
            makeNote(ch3, "R", 8, 0);
            makeNote(ch3, "E-4", 23, 43);
            makeNote(ch3, "R", 1, 0);
            makeNote(ch3, "B-4", 15, 21);
            makeNote(ch3, "R", 16, 0);
            makeNote(ch3, "C-5", 23, 44);
            makeNote(ch3, "C-6", 31, 43);
            makeNote(ch3, "C-6", 16, 49);
            makeNote(ch3, "G-6", 9, 49);
            makeNote(ch3, "R", 16, 0);
            makeNote(ch3, "A-5", 16, 41);
            makeNote(ch3, "C-6", 15, 37);
            makeNote(ch3, "G-6", 17, 29);
            makeNote(ch3, "F-5", 15, 39);
            makeNote(ch3, "F-6", 15, 31);
            makeNote(ch3, "B-6", 31, 54);
            makeNote(ch3, "G-7", 12, 57);
            makeNote(ch3, "G-6", 19, 50);
            makeNote(ch3, "E-5", 15, 47);
            makeNote(ch3, "G-5", 16, 43);
            makeNote(ch3, "F#6", 23, 29);
            makeNote(ch3, "C#6", 23, 54);
            makeNote(ch3, "A-6", 64, 37);
            makeNote(ch3, "E-5", 16, 41);
            makeNote(ch3, "B-5", 16, 39);
            makeNote(ch3, "A-5", 7, 39);
            makeNote(ch3, "B-6", 5, 43);
            makeNote(ch3, "R", 15, 0);
            makeNote(ch3, "D#7", 36, 52);
            makeNote(ch3, "B-5", 23, 62);
            makeNote(ch3, "C#5", 24, 47);
            makeNote(ch3, "G-3", 16, 39);
            makeNote(ch3, "G-5", 15, 43);
            makeNote(ch3, "F#5", 17, 49);
            makeNote(ch3, "R", 8, 0);
            makeNote(ch3, "E-4", 14, 47);
            makeNote(ch3, "B-4", 16, 41);
            makeNote(ch3, "E-4", 9, 57);
            makeNote(ch3, "A-5", 16, 47);
            makeNote(ch3, "F#4", 16, 50);
            makeNote(ch3, "A-4", 19, 47);
            makeNote(ch3, "C#4", 54, 29);
            makeNote(ch3, "G-4", 34, 15);
            makeNote(ch3, "G-4", 18, 22);
            makeNote(ch3, "A-5", 27, 43);
            makeNote(ch3, "F#5", 12, 47);
            makeNote(ch3, "R", 26, 0);
            makeNote(ch3, "B-3", 16, 39);
            makeNote(ch3, "F#4", 18, 43);
            makeNote(ch3, "D#5", 96 - trimAll, 57);
            ch3.Add(new SongCommand(new byte[] { 0xFA, (byte)l3_1, (byte)(l3_1 >> 8) }));
            debugLog("ch3 total length: " + totalLength, "ff10");


            ///////////////////////////////////////////////////////////////////////////////////////

            reset();
            List<SongCommand> ch4 = new List<SongCommand>();
            ch4.Add(new SongCommand(new byte[] { 0xE2 }));
            makeNote(ch4, "R", 17, 0);
            makeNote(ch4, "G-6", 17, 47);
            makeNote(ch4, "D-5", 17, 33);
            makeNote(ch4, "R", 1, 0);
            makeNote(ch4, "C-5", 53, 28);
            makeNote(ch4, "R", 17, 0);
            makeNote(ch4, "F#6", 16, 52);
            makeNote(ch4, "C-5", 18, 35);
            makeNote(ch4, "B-5", 53, 22);
            makeNote(ch4, "R", 26, 0);
            makeNote(ch4, "C-6", 16, 31);
            makeNote(ch4, "F#6", 26, 37);
            makeNote(ch4, "A-6", 33, 51);
            makeNote(ch4, "R", 24, 0);
            makeNote(ch4, "C#6", 26, 43);
            makeNote(ch4, "B-6", 52, 47);
            makeNote(ch4, "A-4", 32, 29);
            makeNote(ch4, "E-7", 8, 59);
            makeNote(ch4, "D-6", 9, 59);
            makeNote(ch4, "R", 18, 0);
            makeNote(ch4, "D-7", 56, 62);
            makeNote(ch4, "G-5", 15, 44);
            makeNote(ch4, "C-6", 16, 43);
            makeNote(ch4, "C-6", 16, 50);
            makeNote(ch4, "G-6", 26, 62);
            // Loop start for channel 4, recorded just before its forced note.
            int l4_1 = ch4.Count;
            makeNote(ch4, "E-6", 25, 55, true);
            makeNote(ch4, "B-5", 16, 57);
            makeNote(ch4, "F#6", 8, 61);
            makeNote(ch4, "G-6", 16, 50);
            makeNote(ch4, "F#6", 15, 50);
            makeNote(ch4, "E-5", 16, 37);
            makeNote(ch4, "R", 16, 0);
            makeNote(ch4, "D-5", 16, 47);
            makeNote(ch4, "C-6", 15, 43);
            makeNote(ch4, "G-5", 40, 32);
            makeNote(ch4, "D-5", 8, 47);
            makeNote(ch4, "R", 23, 0);
            makeNote(ch4, "B-5", 16, 57);
            makeNote(ch4, "F#6", 8, 61);
            makeNote(ch4, "G-6", 23, 63);
            makeNote(ch4, "F#5", 9, 44);
            makeNote(ch4, "E-5", 15, 33);
            makeNote(ch4, "A-6", 23, 55);
            makeNote(ch4, "E-5", 8, 41);
            makeNote(ch4, "A-6", 16, 59);
            makeNote(ch4, "B-5", 39, 43);
            makeNote(ch4, "D-5", 8, 39);
            makeNote(ch4, "R", 8, 0);
            makeNote(ch4, "B-4", 15, 39);
            makeNote(ch4, "F#5", 16, 35);
            makeNote(ch4, "A-5", 8, 35);
            makeNote(ch4, "R", 7, 0);
            makeNote(ch4, "G-5", 15, 43);
            makeNote(ch4, "F#5", 8, 43);
            makeNote(ch4, "E-5", 16, 35);
            makeNote(ch4, "D-4", 22, 35);
            makeNote(ch4, "E-6", 8, 63);
            makeNote(ch4, "A-5", 16, 43);
            makeNote(ch4, "G-3", 31, 37);
            makeNote(ch4, "B-4", 16, 35);
            makeNote(ch4, "R", 8, 0);
            makeNote(ch4, "G-4", 8, 32);
            makeNote(ch4, "C-5", 16, 41);
            makeNote(ch4, "B-4", 18, 43);
            makeNote(ch4, "R", 18, 0);
            makeNote(ch4, "A-5", 34, 47);
            makeNote(ch4, "G-5", 17, 47);
            makeNote(ch4, "A-4", 15, 41);
            makeNote(ch4, "R", 9, 0);
            makeNote(ch4, "D-5", 8, 47);
            makeNote(ch4, "R", 30, 0);
            makeNote(ch4, "G-5", 16, 47);
            makeNote(ch4, "E-6", 15, 49);
            makeNote(ch4, "G-5", 16, 44);
            makeNote(ch4, "E-6", 17, 50);
            makeNote(ch4, "R", 24, 0);
            makeNote(ch4, "B-5", 15, 43);
            makeNote(ch4, "E-6", 9, 43);
            makeNote(ch4, "F-4", 23, 39);
            makeNote(ch4, "G-5", 8, 41);
            makeNote(ch4, "A-5", 16, 39);
            makeNote(ch4, "G-4", 30, 37);
            makeNote(ch4, "B-5", 13, 41);
            makeNote(ch4, "E-7", 25, 59);
            makeNote(ch4, "F#5", 16, 47);
            makeNote(ch4, "B-5", 8, 54);
            makeNote(ch4, "B-6", 31, 49);
            makeNote(ch4, "D-6", 16, 47);
            makeNote(ch4, "C#7", 71, 50);
            makeNote(ch4, "A-5", 16, 39);
            makeNote(ch4, "E-7", 13, 56);
            makeNote(ch4, "F#6", 3, 32);
            makeNote(ch4, "R", 45, 0);
            makeNote(ch4, "A-4", 9, 49);
            makeNote(ch4, "F#5", 32, 43);
            makeNote(ch4, "F#6", 16, 58);
            makeNote(ch4, "F#6", 16, 55);
            makeNote(ch4, "G-4", 16, 39);
            makeNote(ch4, "B-4", 16, 39);
            makeNote(ch4, "C#6", 15, 62);
            makeNote(ch4, "A-4", 15, 43);
            makeNote(ch4, "A-6", 17, 63);
            makeNote(ch4, "A-6", 8, 61);
            makeNote(ch4, "C#4", 16, 54);
            makeNote(ch4, "G#4", 16, 49);
            makeNote(ch4, "B-4", 12, 55);
            makeNote(ch4, "C#5", 17, 24);
            makeNote(ch4, "E-6", 35, 54);
            makeNote(ch4, "R", 34, 0);
            makeNote(ch4, "F#6", 19, 47);
            makeNote(ch4, "R", 37, 0);
            makeNote(ch4, "E-5", 19, 29);
            makeNote(ch4, "R", 17, 0);
            makeNote(ch4, "D#4", 17, 47);
            makeNote(ch4, "B-4", 104 - trimAll, 47);
            ch4.Add(new SongCommand(new byte[] { 0xFA, (byte)l4_1, (byte)(l4_1 >> 8) }));
            debugLog("ch4 total length: " + totalLength, "ff10");


            ///////////////////////////////////////////////////////////////////////////////////////

            reset();
            List<SongCommand> ch5 = new List<SongCommand>();
            ch5.Add(new SongCommand(new byte[] { 0xE2 }));
            makeNote(ch5, "R", 41, 0);
            makeNote(ch5, "D-7", 105, 43);
            makeNote(ch5, "E-7", 110, 59);
            makeNote(ch5, "R", 256, 0);
            makeNote(ch5, "R", 96, 0);
            // Channel 5 is mostly long rests; each 256-tick rest splits into four 64-tick rest
            // chunks.
            int l5_1 = ch5.Count;
            makeNote(ch5, "R", 160, 0);
            makeNote(ch5, "R", 256, 0);
            makeNote(ch5, "R", 256, 0);
            makeNote(ch5, "R", 256, 0);
            makeNote(ch5, "R", 256, 0);
            makeNote(ch5, "R", 212, 0);
            // The only note after the loop index, so it carries the forced state.
            makeNote(ch5, "G#4", 44, 35, true);
            makeNote(ch5, "R", 256 - 32, 0);
            ch5.Add(new SongCommand(new byte[] { 0xFA, (byte)l5_1, (byte)(l5_1 >> 8) }));
            debugLog("ch5 total length: " + totalLength, "ff10");



            ///////////////////////////////////////////////////////////////////////////////////////

            List<SongCommand> ch6 = new List<SongCommand>();
            // Channels 6 and 7 carry no notes: only 0xE2 followed by 0xF2, and no jump.
            ch6.Add(new SongCommand(new byte[] { 0xE2 }));
            ch6.Add(new SongCommand(new byte[] { 0xF2 }));

            List<SongCommand> ch7 = new List<SongCommand>();
            ch7.Add(new SongCommand(new byte[] { 0xE2 }));
            ch7.Add(new SongCommand(new byte[] { 0xF2 }));

            // The order of this list fixes the order of the channel pointers in the header.
            channels.Add(ch0);
            channels.Add(ch1);
            channels.Add(ch2);
            channels.Add(ch3);
            channels.Add(ch4);
            channels.Add(ch5);
            channels.Add(ch6);
            channels.Add(ch7);

            // Header bytes 2-3 get the low 16 bits of the data start, which is also where channel
            // 0 begins.
            outRom[startOffset + 2] = (byte)offset;
            outRom[startOffset + 3] = (byte)(offset >> 8);

            // Each channel's start address goes into header bytes 4+2c and 5+2c, low byte first,
            // and then its commands are copied byte by byte.
            for (int c = 0; c < 8; c++) {
                outRom[startOffset + 4 + c * 2] = (byte)offset;
                outRom[startOffset + 5 + c * 2] = (byte)(offset >> 8);

                List<SongCommand> cmd = channels[c];

                // Maps each command index to the ROM offset where it was written, so an 0xFA
                // command can turn its stored index into an address. When a jump is reached, the
                // map holds only earlier commands, which matches the backward jumps built above.
                Dictionary<int, int> cmdOffsets = new Dictionary<int, int>();

                for (int cp = 0; cp < cmd.Count; cp++) {
                    cmdOffsets[cp] = offset;
                    SongCommand command = cmd[cp];
                    // A jump is rewritten as 0xFA plus the 16-bit address of the target command; a
                    // target written at offset 0x12345 yields 0x45 then 0x23.
                    if (command.commands[0] == 0xFA) {
                        int pass = cmd[cp].commands[1] + (cmd[cp].commands[2] << 8);
                        if (cmdOffsets.ContainsKey(pass)) {
                            int po = cmdOffsets[pass];
                            outRom[offset++] = cmd[cp].commands[0];
                            outRom[offset++] = (byte)(po);
                            outRom[offset++] = (byte)(po >> 8);
                        }
                    } else {
                        foreach (byte b in cmd[cp].commands) {
                            outRom[offset++] = b;
                        }
                    }
                }
            }

            // This song's sample numbers are the next four after the counter as it stands now,
            // before the addSample calls below advance it.
            List<UInt16> samples = new List<ushort>();
            samples.Add((ushort)(info.workingSampleNum + 0x01));
            samples.Add((ushort)(info.workingSampleNum + 0x02));
            samples.Add((ushort)(info.workingSampleNum + 0x03));
            samples.Add((ushort)(info.workingSampleNum + 0x04));

            // Each song owns 0x20 bytes of sample table: sixteen two-byte entries, the four
            // numbers first and zeros after them.
            for (int data = 0; data < 0x10; data++) {
                if (data < samples.Count) {
                    outRom[info.sampleTablesOffset + info.workingSongNum * 0x20 + data * 2] = (byte)samples[data];
                    outRom[info.sampleTablesOffset + info.workingSongNum * 0x20 + data * 2 + 1] = (byte)(samples[data] >> 8);
                } else {
                    outRom[info.sampleTablesOffset + info.workingSongNum * 0x20 + data * 2] = 0;
                    outRom[info.sampleTablesOffset + info.workingSongNum * 0x20 + data * 2 + 1] = 0;
                }
            }
            esi.sampleTable.AddRange(samples);

            // Length counts from header byte 2 to the end of the channel data, so it excludes the
            // two length bytes themselves. Bytes 20-21 hold the low 16 bits of the end offset.
            int end = offset;
            int length = end - (startOffset + 2);

            outRom[startOffset + 0] = (byte)(length);
            outRom[startOffset + 1] = (byte)(length >> 8);
            outRom[startOffset + 20] = (byte)(end);
            outRom[startOffset + 21] = (byte)(end >> 8);
            // Song table entries are three bytes: the low and middle bytes of startOffset, then
            // the bits above 16 plus 0xC0.
            outRom[info.songOffsetsOffset + info.workingSongNum * 3] = (byte)(startOffset);
            outRom[info.songOffsetsOffset + info.workingSongNum * 3 + 1] = (byte)(startOffset >> 8);
            outRom[info.songOffsetsOffset + info.workingSongNum * 3 + 2] = (byte)((startOffset >> 16) + 0xC0);

            // Advanced only after this song's table entries have been written at the old number.
            info.workingSongNum++;

            // sizeModifier 1 keeps the sample lengths and the listed base frequencies unchanged;
            // it is also passed on for resampling in loadSample.
            double sizeModifier = 1;
            int sample1Freq = (int)(75000.0 * sizeModifier);
            int sample2Freq = (int)(17200.0 * sizeModifier);
            int sample3Freq = (int)(67000.0 * sizeModifier);
            int sample4Freq = (int)(95000.0 * sizeModifier);

            // The four samples are written after the song data. Each takes the next sample number
            // and advances offset, and the last argument sets that sample's low-pass filter value.
            addSample(outRom, ref offset, "ffxpiano_1.raw", sizeModifier, sample1Freq, -1, 0xE0FF, info, 18000);
            addSample(outRom, ref offset, "ffxpiano_2.raw", sizeModifier, sample2Freq, -1, 0xE0FF, info, 20000);
            addSample(outRom, ref offset, "ffxpiano_3.raw", sizeModifier, sample3Freq, -1, 0xE0FF, info, 20000);
            addSample(outRom, ref offset, "ffxpiano_4.raw", sizeModifier, sample4Freq, -1, 0xE0FF, info, 20000);

            return esi;
        }

        /// <summary>
        /// Stores one sample. It writes the sample's ROM address into the three-byte sample offset
        /// table, then the compressed data at offset, then frequency, loop point and otherValue
        /// into parallel two-byte tables. Every table is indexed by info.workingSampleNum, which is
        /// incremented last.
        /// </summary>
        private void addSample(byte[] outRom, ref int offset, string resourceName, double sizeModifier, int baseFreq, int loop, UInt16 otherValue, SongExpansionInfo info, int filterAmount) {
            outRom[info.sampleOffsetsOffset + info.workingSampleNum * 3] = (byte)(offset);
            outRom[info.sampleOffsetsOffset + info.workingSampleNum * 3 + 1] = (byte)(offset >> 8);
            outRom[info.sampleOffsetsOffset + info.workingSampleNum * 3 + 2] = (byte)((offset >> 16) + 0xC0);

            // loadSample yields 16-bit samples trimmed to a multiple of 16, as compressSample
            // encodes whole 16-sample blocks.
            short[] sample = loadSample(resourceName, sizeModifier);
            byte[] data = null;
            int err = Int32.MaxValue;

            // Compresses with t leading samples dropped and keeps the attempt with the smallest
            // error. The loop runs for t = 0 only, so the unshifted sample is used.
            for (int t = 0; t < 1; t++) {
                short[] workSample = new short[sample.Length];
                for (int p = t; p < sample.Length; p++) {
                    workSample[p - t] = sample[p];
                }

                // Each attempt goes through a low-pass FilterButterworth built from 22050,
                // filterAmount and 1.3 before compression.
                FilterButterworth lpf = new FilterButterworth(22050, filterAmount, FilterButterworth.PassType.Lowpass, 1.3f);
                lpf.filter(workSample);

                int e = 0;
                byte[] currentAttempt = compressSample(workSample, loop >= 0, out e);
                debugLog("FF10 sample " + resourceName + " error for attempt " + t + " = " + e, "ff10");
                if (e < err) {
                    data = currentAttempt;
                    err = e;
                }
            }


            foreach (byte b in data) {
                outRom[offset++] = b;
            }

            // Frequency is scaled by 9/16, so 75000 becomes (ushort)42187.5 = 42187 (0xA4CB). This
            // table stores the high byte first, unlike the other tables.
            ushort freq = (ushort)(baseFreq * (9.0 / 16.0));
            debugLog("sample frequency = " + freq.ToString("X"), "ff10");
            // With loop < 0 the loop point is the data length minus the two size bytes, which
            // equals the size compressSample wrote, a multiple of 9. The modulo step rounds any
            // other value down to a 9-byte block boundary. Example: 1600 samples give 909.
            ushort loopPoint = loop >= 0 ? (ushort)(loop * sizeModifier * 9.0 / 16.0) : (ushort)(data.Length - 2);
            if (loopPoint % 9 != 0) {
                loopPoint -= (ushort)(loopPoint % 9);
            }

            outRom[info.sampleFrequenciesOffset + info.workingSampleNum * 2 + 1] = (byte)(freq);
            outRom[info.sampleFrequenciesOffset + info.workingSampleNum * 2] = (byte)(freq >> 8);

            outRom[info.sampleLoopsOffset + info.workingSampleNum * 2] = (byte)(loopPoint);
            outRom[info.sampleLoopsOffset + info.workingSampleNum * 2 + 1] = (byte)(loopPoint >> 8);

            // otherValue, 0xE0FF for all four samples here, is stored low byte first.
            outRom[info.sampleOtherOffset + info.workingSampleNum * 2] = (byte)(otherValue);
            outRom[info.sampleOtherOffset + info.workingSampleNum * 2 + 1] = (byte)(otherValue >> 8);

            info.workingSampleNum++;
        }

        /// <summary>
        /// Reads an embedded resource under the ff10 folder of the manifest as little-endian signed
        /// 16-bit samples and resamples it by sizeModifier, taking the nearest lower source sample.
        /// Any exception while reading is caught, and the method then returns null.
        /// </summary>
        private short[] loadSample(string resourceName, double sizeModifier) {
            Assembly a = Assembly.GetExecutingAssembly();
            short[] sample = null;
            try {
                Stream stream = a.GetManifestResourceStream("SoMAncientCave.Resources.ff10." + resourceName);
                byte[] data = new byte[stream.Length];
                stream.Read(data, 0, (int)stream.Length);
                stream.Close();

                // The new sample count is bytes/2 scaled by sizeModifier, rounded down to a
                // multiple of 16, and sizeModifier is recomputed to match. Example: 10000 bytes at
                // 1.0 give 5000, cut to 4992, with modifier 0.9984.
                int newLength = (int)(data.Length * sizeModifier / 2);
                if (newLength % 16 != 0) {
                    newLength -= newLength % 16;
                    sizeModifier = 2 * (double)newLength / data.Length;
                }

                sample = new short[newLength];
                for (int i = 0; i < newLength; i++) {
                    // lookup is the byte index of the source sample, kept even and inside the
                    // data by the checks below.
                    int lookup = (int)(i / sizeModifier) * 2;
                    if (lookup % 2 != 0) {
                        lookup--;
                    }

                    if (lookup < 0) {
                        lookup = 0;
                    }
                    // Clamps to the last full two-byte sample.
                    if (lookup >= data.Length - 1) {
                        lookup = data.Length - 2;
                    }

                    // Low byte first; the sum is cast to short, so values at or above 0x8000
                    // become negative.
                    sample[i] = (short)(data[lookup] + (data[lookup + 1] << 8));

                }
            } catch (Exception except) {

            }
            return sample;
        }

        /// <summary>
        /// Encodes 16-bit samples into 9-byte blocks of sixteen four-bit codes. For each block it
        /// picks the scale and predictor that minimise the summed absolute error of the decoded
        /// result. The output starts with two size bytes and a 9-byte all-zero block, followed by
        /// one block per 16 input samples; a tail shorter than 16 is dropped. totalError returns
        /// the sum of the chosen blocks' errors.
        /// </summary>
        private byte[] compressSample(short[] input, bool loop, out int totalError) {

            int length = input.Length;

            // Room for length/16 blocks plus the leading block; 4992 samples give 312*9+9 = 2817,
            // and the array adds the two size bytes.
            int estimateSize = (length / 16) * 9;
            estimateSize += 9;

            byte[] output = new byte[estimateSize + 2];

            for (int l = 0; l < 9; l++) {
                output[l] = 0;
            }
            if (loop) {
                output[0] = 0x02;
            }
            int outOffset = 9;

            int inOffset = 0;

            short[] internalInput = new short[16];

            // Indexed [nybble, finalShift, position]: savedValues keeps the chosen four-bit code
            // and currentValues the decoded sample for each combination.
            byte[,,] savedValues = new byte[16, 4, 16]; //adjustment filter, final shift, nibble#
            short[,,] currentValues = new short[16, 4, 16];

            // The first two bytes hold estimateSize, low byte first.
            output[0] = (byte)estimateSize;
            output[1] = (byte)(estimateSize >> 8);
            // The last two decoded samples of the previous block, which feed the predictors at
            // positions 0 and 1 of the next block.
            short lastF = 0;
            short lastLastF = 0;

            totalError = 0;

            // Processes whole 16-sample blocks only.
            while (inOffset + 15 < length) {
                for (int p = 0; p < 16; p++)
                    internalInput[p] = input[inOffset + p];
                // In these loops adjustmentFilter walks the 16 positions in the block, finalShift
                // picks one of four predictors and nybble sets the step 2^nybble. Each position is
                // fitted against the decoded previous samples rather than the input ones, so
                // errors carry through exactly as a decoder would see them.
                for (int adjustmentFilter = 0; adjustmentFilter < 16; adjustmentFilter++) {
                    for (int finalShift = 0; finalShift < 4; finalShift++) {
                        for (int nybble = 0; nybble < 16; nybble++) {
                            int currentMultiplier = (int)Math.Pow(2, nybble);
                            short lastSample, lastLastSample;
                            // Previous samples come from the last block for positions 0 and 1, and
                            // from this combination's own decoded values after that.
                            if (adjustmentFilter == 0) {
                                lastSample = lastF;
                                lastLastSample = lastLastF;
                            } else if (adjustmentFilter == 1) {
                                lastSample = currentValues[nybble, finalShift, adjustmentFilter - 1];
                                lastLastSample = lastF;
                            } else {
                                lastSample = currentValues[nybble, finalShift, adjustmentFilter - 1];
                                lastLastSample = currentValues[nybble, finalShift, adjustmentFilter - 2];
                            }
                            // Tries all sixteen codes, read as signed -8..7, and keeps the one
                            // whose decoded value is nearest the input; code 0 always seeds the
                            // choice. Example: step 16, predictor 0, input -20: code 15 (-1) gives
                            // -16 with error 4, which beats -32.
                            for (int aNibble = 0; aNibble < 16; aNibble++) {
                                int actualNibble = aNibble;
                                if (actualNibble >= 8)
                                    actualNibble -= 16;
                                short calcedSample = 0;
                                // Predictor 0 uses the step alone. Predictors 1 to 3 add weighted
                                // previous decoded samples, and 2 and 3 also subtract the one
                                // before.
                                switch (finalShift) {
                                    case 0: calcedSample = (short)(actualNibble * currentMultiplier); break;
                                    case 1: calcedSample = (short)(actualNibble * currentMultiplier + lastSample * 15.0 / 16.0); break;
                                    case 2: calcedSample = (short)(actualNibble * currentMultiplier + lastSample * 61.0 / 32.0 - lastLastSample * 15.0 / 16.0); break;
                                    case 3: calcedSample = (short)(actualNibble * currentMultiplier + lastSample * 115.0 / 64.0 - lastLastSample * 13.0 / 16.0); break;
                                }
                                if (aNibble == 0 || Math.Abs(calcedSample - internalInput[adjustmentFilter]) < Math.Abs(currentValues[nybble, finalShift, adjustmentFilter] - internalInput[adjustmentFilter])) {
                                    currentValues[nybble, finalShift, adjustmentFilter] = calcedSample;
                                    savedValues[nybble, finalShift, adjustmentFilter] = (byte)aNibble;
                                }

                            }
                        }
                    }
                }
                // Picks the scale and predictor with the lowest summed absolute error over the
                // block; on ties the strict less-than keeps the earliest pair.
                int totalDifference = Int32.MaxValue;
                int adjFilter = -1;
                int shift = -1;

                for (int p = 0; p < 16; p++) {
                    for (int q = 0; q < 4; q++) {
                        int total = 0;
                        for (int a = 0; a < 16; a++) {
                            total += Math.Abs(currentValues[p, q, a] - internalInput[a]);
                        }
                        if (total < totalDifference) {
                            totalDifference = total;
                            adjFilter = p;
                            shift = q;
                        }
                    }
                }
                totalError += totalDifference;

                // Header flags: bit 1 is set when loop is true and bit 0 on the last block.
                // Example: 32 input samples give estimateSize 27. The second block, at outOffset
                // 18 with inOffset 16, meets both tests, while the first meets neither.
                byte typeByte = (byte)(loop ? 0x02 : 0x00);
                if (outOffset + 9 >= estimateSize || inOffset + 31 >= length) //if next chunk is the last chunk
                    typeByte |= 0x01;

                // The header byte holds the step exponent in the high nibble and the predictor in
                // bits 2-3. Example: exponent 4, predictor 2, last block without loop gives 64+8+1
                // = 73.
                byte shiftAFilterType = (byte)(adjFilter * 16 + shift * 4 + typeByte);
                output[outOffset + 2] = shiftAFilterType;

                // Two codes per byte, with the earlier sample in the high nibble.
                for (int aa = 0; aa < 8; aa++) {
                    byte u1 = savedValues[adjFilter, shift, aa * 2];
                    byte u2 = savedValues[adjFilter, shift, aa * 2 + 1];
                    byte byt = (byte)((u1 << 4) + u2);
                    output[outOffset + 3 + aa] = byt;
                }

                // Carries the chosen combination's final two decoded samples into the next block's
                // predictors.
                lastF = currentValues[adjFilter, shift, 15];
                lastLastF = currentValues[adjFilter, shift, 14];


                // Each pass consumes 16 input samples and fills one 9-byte block, with the header
                // at outOffset+2 and codes at outOffset+3 to +10, because the first two output
                // bytes hold the size.
                inOffset += 16;
                outOffset += 9;
            }
            debugLog("total sample error: " + totalError, "ff10");
            return output;
        }
    }
}
