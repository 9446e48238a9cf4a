/*
 * Converts one song, read from an embedded resource, into the output song command format and
 * writes it into outRom, along with a song header, eight channel pointers and this song's 16-entry
 * sample table. The constructor only stores per-song tables keyed by the song's own sample
 * numbers, and process does all of the work in order. It assigns distinct source samples to slots,
 * reads the header and channel pointers, translates each channel's byte stream into a list of
 * output commands, compacts the sample slots to those actually used, unrolls loops that carry an
 * F5 marker, and then serializes everything. offset is left past all written bytes,
 * info.workingSongNum is advanced for the next song, and the caller's sampleOctaveModifiers
 * dictionary may gain entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace SoMAncientCave.hacks.music {

	public class Ff6MusicImporter : Song {
		String resourceName;
		/// <summary>
		/// Maps each sample number used by the song to a source sample value; in process, equal
		/// values share one slot and distinct values take slots 0x20 upward.
		/// </summary>
		Dictionary<byte, byte> samples;
		List<String> sampleResources;
		/// <summary>
		/// Base octave per song sample number, added to every absolute octave command while that
		/// sample is selected; process also writes entries into this dictionary when a sample is
		/// remapped.
		/// </summary>
		Dictionary<byte, byte> sampleOctaveModifiers;
		/// <summary>
		/// Volume factor per song sample number: output volume = source volume × factor × 2,
		/// clamped to 0–255.
		/// </summary>
		Dictionary<byte, double> sampleVolume;
		/// <summary>
		/// Song sample numbers after which no sustain, transpose or tuning commands are emitted.
		/// </summary>
		List<byte> percussionSamples;
		String[] type;
		/// <summary>
		/// EE parameter per song sample number; samples without an entry get 4.
		/// </summary>
		Dictionary<byte, byte>	sustains;
		/// <summary>
		/// Keyed by source sample value; the string is resolved to a sample number through
		/// extraSamples.lookup.
		/// </summary>
		Dictionary<int, String> customSampleRemapping;
		/// <summary>
		/// Transpose and tuning values per song sample number, emitted as E7 and E9 on a sample
		/// change.
		/// </summary>
		Dictionary<byte, byte>	transpose;
		Dictionary<byte, byte>	tuning;

		public Ff6MusicImporter(String resourceName, Dictionary<byte, byte> samples, List<String> sampleResources, Dictionary<byte, byte> sampleOctaveModifiers,
			Dictionary<byte, double> sampleVolume, List<byte> percussionSamples, Dictionary<byte, byte> sustains, Dictionary<byte, byte> transpose, Dictionary<byte, byte> tuning,
			Dictionary<int, String> customSampleRemapping, String[] type) {
			this.resourceName					= resourceName;
			this.samples						= samples;
			this.sampleResources				= sampleResources;
			this.sampleOctaveModifiers			= sampleOctaveModifiers;
			this.sampleVolume					= sampleVolume;
			this.percussionSamples				= percussionSamples;
			this.type							= type;
			this.sustains						= sustains;
			this.customSampleRemapping			= customSampleRemapping;
			this.transpose						= transpose;
			this.tuning							= tuning;
		}

		public override string getName() {
			return this.resourceName;
		}

		public override string[] getType() {
			return this.type;
		}

		/// <summary>
		/// Counts the resource list, not the entries of the samples dictionary.
		/// </summary>
		public override int getNumSamples() {
			return sampleResources.Count;
		}

		public override byte[] getEchoStuff() {
			return new byte[] { 0x13, 0x8F };
		}

		public override CustomMusic.EncodedSongSizeInfo process(byte[] outRom, ref int offset, SongExpansionInfo info, ImportedSnesSamples extraSamples) {
			// Song sample number → slot number (0x20 + slot index), used to translate sample
			// change commands.
			Dictionary<byte, byte> sampleDict = new Dictionary<byte, byte>();
			CustomMusic.EncodedSongSizeInfo retVal = new CustomMusic.EncodedSongSizeInfo();

			debugLog("BEGINNING SONG CONVERSION FOR " + resourceName, "ct");

			//Copy sample addresses to an array
			ushort[] sources = new ushort[16];
			// sources holds up to 16 slot values; sampleCount is the next free slot, and slot n is
			// referenced as 0x20+n.
			int sampleCount = 0;

			// Example in enumeration order: {1→0x05, 2→0x09, 3→0x05} gives key 1 slot 0x20, key 2
			// slot 0x21, and key 3 finds 0x05 in slot 0 and reuses 0x20.
			foreach (byte k in samples.Keys) {
				int foundSample = -1;

				// Scans all 16 slots and keeps the last matching index.
				for (int i = 0; i < 16; i++) {
					if (sources[i] == samples[k]) {
						foundSample = i;
					}
				}

				if (foundSample == -1) {
					sources[sampleCount] = samples[k];
					ushort source = sources[sampleCount];
					// The lookup key is the value before remapping; the slot then stores the
					// number returned by extraSamples.lookup.
					if (this.customSampleRemapping.ContainsKey(source)) {
						sources[sampleCount] = (ushort)extraSamples.lookup(this.customSampleRemapping[source]);

						//if we're remapping, we also potentially need to perform an octave remap based on key
						if (sampleOctaveModifiers.ContainsKey(samples[k])) {
							// Copies the modifier under the low byte of the remapped value, so it
							// is also found under that number.
							sampleOctaveModifiers[(byte)sources[sampleCount]] = sampleOctaveModifiers[samples[k]];
						}
					}

					sampleDict[k] = (byte)(0x20 + sampleCount);

					debugLog("Sample table [" + sampleCount + "] = " + samples[k], "ct");

					sampleCount++;
				} else {
					//add to sample dict
					sampleDict[k] = (byte)(0x20 + foundSample);

					debugLog("Duplicate sample " + k.ToString("X") + " index " + foundSample, "ct");
				}
			}

			int readPtr = offset;
			// Skips 0x20 bytes of output before the song header.
			offset += 0x20;

			//FF4 song
			Assembly thisExe;
			System.IO.Stream file;
			thisExe = System.Reflection.Assembly.GetExecutingAssembly();
			file = thisExe.GetManifestResourceStream("SoMAncientCave.Resources.ff6." + resourceName);
			byte[] songData = new byte[file.Length];
			file.Read(songData, 0, (int)file.Length);
			file.Close();

			int curFileIndex = 0;
			// Bytes 0–1 hold the data length and bytes 2–3 the base address the channel pointers
			// are relative to, both little-endian; bytes 4–5 are skipped.
			ushort songLength = (ushort)(songData[curFileIndex] + (songData[curFileIndex + 1] << 8));
			debugLog("FF4 song length = " + songLength.ToString("X"), "ct");
			curFileIndex += 2;
			ushort songHeader = (ushort)(songData[curFileIndex] + (songData[curFileIndex + 1] << 8));
			curFileIndex += 4;
			// Eight channel pointers follow at bytes 6–21; subtracting songHeader makes them
			// relative to that base address.
			ushort[] channelOffsets = new ushort[8];
			for (int i = 0; i < 8; i++) {
				channelOffsets[i] = (ushort)(songData[curFileIndex] + (songData[curFileIndex + 1] << 8));
				channelOffsets[i] = (ushort)(channelOffsets[i] - songHeader);
				debugLog("FF4 channel offset [" + i + "] = " + channelOffsets[i].ToString("X"), "ct");

				curFileIndex += 2;
			}

			// Channel data is read from file index 38, so channel i starts at 38 + (offset i −
			// offset 0).
			int readPtrCT = 38;
			debugLog("Starting FF4 song processing at " + readPtrCT.ToString("X"), "ct");

			int writePtr = offset;
			// Reserves the 22-byte song header: length word, data pointer, eight channel pointers
			// and end pointer, all filled in after the channels are written.
			offset += 22;

			int[] channelStarts = new int[8];
			List<int> usedSamples = new List<int>();
			List<byte> origUsedSamples = new List<byte>();
			List<int> channelJumpsBack = new List<int>();
			// Before parsing, inspects each channel's last command. For a channel followed by a
			// nonzero pointer it looks 3 bytes before the next channel's start; otherwise it looks
			// at the byte before songLength. A 0xF6 there is followed by a 16-bit destination,
			// kept in source address form; -1 means no jump.
			for (int i = 0; i < 8; i++) {
				int chOffset = 0;
				//walk to end of channel to see where we jump to...
				if ((i < 7) && (channelOffsets[i + 1] != 0)) {
					// Example: offsets 0x0000 and 0x0120 give chOffset = 38 + 0x120 − 3 = 0x143.
					chOffset = readPtrCT + (channelOffsets[i + 1] - channelOffsets[0]) - 3;
				} else {
					chOffset = songLength - 1;
				}
				if ((chOffset != 0) && (songData[chOffset] == 0xF6)) {
					ushort jumpDest = (ushort)(songData[chOffset + 1] + (songData[chOffset + 2] << 8));
					channelJumpsBack.Add(jumpDest);
					debugLog("Channel " + i + " jumps back to " + jumpDest.ToString("X"), "ct");
				} else {
					channelJumpsBack.Add(-1);
				}
			}
			List<List<CustomMusic.SongCommand>> channelCommandSet = new List<List<CustomMusic.SongCommand>>();
			
			for (int i = 0; i < 8; i++) {
				List<CustomMusic.SongCommand> currentArr = new List<CustomMusic.SongCommand>();
				channelCommandSet.Add(currentArr);
				channelStarts[i] = offset;
				int channelHeader = readPtrCT + (channelOffsets[i] - channelOffsets[0]);
				readPtr = channelHeader;

				debugLog("-----------------------------------------", "sd3");
				debugLog("Starting CT channel " + i + " processing at " + channelHeader.ToString("X"), "ct");
				debugLog("-----------------------------------------", "sd3");



				// Only channel 0 gets the extra F8 94, so its list starts with three commands and
				// the others start with two.
				if (i == 0) {
					currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xF8, 0x94 }));
				}

				//initialize channel formatting
				currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xE2 }));
				currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xD9, 0x20, 0x28, 0xC4 }));
				
				int pitchEditBarNum = -1;
				int pitchEditBarPitch = -1;
				int pitchEditBarRate = -1;

				// curOctave follows relative octave changes from 5; baseOctave stays 0 until a
				// sample with a modifier is selected.
				byte curOctave = 5;
				byte baseOctave = 0;
				byte curVolume = 0;
				byte curSample = 0x00;
				byte origSample = 0;
				byte curTranspose = 0;
				byte curTuning = 0;
				// Starts at -1 so that the first factor met always counts as a change.
				double lastSampleVolume = -1;

				bool endInChannel = false;
				int loopPoint = -1;
				double noteLength = 0;
				// A channel ends at its first 0xF6 or at the end of the file.
				while ((!endInChannel) && ((readPtr) < songData.Length)) {
					debugLog("Command at CT: " + readPtr.ToString("X") + " output offset " + currentArr.Count.ToString("X"), "ct");
					byte b = songData[readPtr]; //cmd to read

					// Turns the recorded destination into a file index (destination − songHeader +
					// 38). When parsing reaches that index, the index of the next command is
					// saved, so the final 0xF6 can become a jump back to it.
					if (readPtr == (channelJumpsBack[i] - songHeader + readPtrCT)) {
						loopPoint = currentArr.Count;
					}
					readPtr++;

					//FF4 note/length lookup is a little obscurely defined b.c. of duplicates...

					if (b < 0xA8) {
						// Bytes 0x00–0xA7 are notes: b / 14 is the pitch (0–11) and b % 14 the
						// length index. The remap skips index 1, so the output has 15 lengths per
						// pitch; e.g. 0x10 → pitch 1, length 2 → 3 → 1×15+3 = 0x12, which is 64
						// ticks.
						debugLog("Note orig value: " + b.ToString("X"), "ct");
						int noteVal = b % 14;
						int octVal = b / 14;

						int[] noteLengthValues = { 192, 144, 96, 64, 72, 48, 32, 36, 24, 16, 12, 8, 6, 4, 3 };
						int[] noteLengthValues2 = { 192, 96, 64, 72, 48, 32, 36, 24, 16, 12, 8, 6, 4, 3 };
						int[] noteLengthRemap = { 0, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14 };
						debugLog(resourceName + " original note length = " + noteVal + " [" + noteLengthValues2[noteVal] + "]", "ct");
						if (pitchEditBarNum == -1) {
							noteVal = noteLengthRemap[noteVal];
							b = (byte)((octVal * 15) + noteVal);
							currentArr.Add(new CustomMusic.SongCommand(new byte[] { b }, readPtr-1));

							string[] noteName = { "C", "C#", "D", "D#", "E", "F", "F#", "G", "G#", "A", "A#", "B" };

							debugLog(b.ToString("X") + ": Note " + b.ToString("X") + " = " + noteName[octVal] + "-" + curOctave + "[" +
								noteLengthValues[noteVal] + "] at " + noteLength, "ct");
							// noteLength totals ticks only for the log messages.
							noteLength += noteLengthValues[noteVal];
						} else {
							//handle ties
							Dictionary<int, int> lengthTies = new Dictionary<int, int>();
							lengthTies[192] = 0;
							lengthTies[144] = 1;
							lengthTies[96] = 2;
							lengthTies[72] = 3;
							lengthTies[64] = 4;
							lengthTies[48] = 5;
							lengthTies[36] = 6;
							lengthTies[32] = 7;
							lengthTies[24] = 8;
							lengthTies[16] = 9;
							lengthTies[12] = 10;
							lengthTies[8] = 11;
							lengthTies[6] = 12;
							lengthTies[4] = 13;
							lengthTies[3] = 14;

							byte[] noteLengthValues3 = { 192, 96, 72, 64, 48, 36, 32, 24, 16, 12, 8, 6, 4, 3 };

							int modFrom = pitchEditBarNum;
							int modToVal = noteLengthValues3[noteVal] - pitchEditBarNum;

							int modFromRecord = lengthTies[modFrom];
							int modToValValue = lengthTies[modToVal];

							byte lastTie = (byte)((octVal * 15) + modFromRecord);
							currentArr.Add(new CustomMusic.SongCommand(new byte[] { lastTie }));
							currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xD6, (byte)pitchEditBarPitch, (byte)pitchEditBarRate }));
							byte tieNote = (byte)(180 + (modToValValue));
							currentArr.Add(new CustomMusic.SongCommand(new byte[] { tieNote }));
							pitchEditBarNum = -1;
							pitchEditBarPitch = -1;
							pitchEditBarRate = -1;
						}

					} else if (b < 0xB6) {
						// 0xA8–0xB5 continue the current note. Since 0xA8 % 14 = 0 the index is
						// 0–13, and the output starts at 0xB4 (12×15); e.g. 0xAA → 2 → 3 → 0xB7.
						debugLog("Cont orig value: " + b.ToString("X"), "ct");
						int noteVal = b % 14;
						int[] noteLengthValues = { 192, 144, 96, 64, 72, 48, 32, 36, 24, 16, 12, 8, 6, 4, 3 };
						int[] noteLengthValues2 = { 192, 96, 64, 72, 48, 32, 36, 24, 16, 12, 8, 6, 4, 3 };

						debugLog(resourceName + " original cont length = " + noteVal + " [" + noteLengthValues2[noteVal] + "]", "ct");

						int[] noteLengthRemap = { 0, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14 };
						noteVal = noteLengthRemap[noteVal];
						b = (byte)(0xB4 + noteVal);
						currentArr.Add(new CustomMusic.SongCommand(new byte[] { b }, readPtr - 1));
						debugLog(b.ToString("X") + ": Cont " + b.ToString("X") + " = [" + noteLengthValues[noteVal] + "] at " + noteLength, "ct");
						noteLength += noteLengthValues[noteVal];
					} else if (b < 0xC4) {
						// 0xB6–0xC3 are rests, output from 0xC3 upward; e.g. 0xB6 → 0 → 0xC3 (192
						// ticks), and 0xB8 → 2 → 3 → 0xC6.
						debugLog("Rest orig value: " + b.ToString("X"), "ct");
						int noteVal = b % 14;
						int[] noteLengthValues = { 192, 144, 96, 64, 72, 48, 32, 36, 24, 16, 12, 8, 6, 4, 3 };
						int[] noteLengthValues2 = { 192, 96, 64, 72, 48, 32, 36, 24, 16, 12, 8, 6, 4, 3 };

						debugLog(resourceName + " original rest length = " + noteVal + " [" + noteLengthValues2[noteVal] + "]", "ct");

						int[] noteLengthRemap = { 0, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14 };
						noteVal = noteLengthRemap[noteVal];
						b = (byte)(0xC3 + noteVal);

						currentArr.Add(new CustomMusic.SongCommand(new byte[] { b }, readPtr - 1));

						debugLog("readpos " + readPtr + " " + b.ToString("X") + ": Rest " + b.ToString("X") + " = [" + noteLengthValues[noteVal] + "] at " + noteLength, "ct");
						noteLength += noteLengthValues[noteVal];
					} else if (b == 0xD7) {
						currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xE5 }, readPtr - 1));
						curOctave++;
						debugLog("Octave up", "ct");
					} else if (b == 0xD8) {
						currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xE6 }, readPtr - 1));
						curOctave--;
						debugLog("Octave down", "ct");
					} else if (b == 0xD6) {
						// The current sample's baseOctave is added to the output, while curOctave
						// keeps the unadjusted value so a later sample change can reapply it.
						byte newOctave = songData[readPtr];
						curOctave = newOctave;
						currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xE4, (byte)(newOctave + baseOctave) }, readPtr - 1));
						readPtr++;
						debugLog("Octave = " + newOctave, "ct");
					} else if (b == 0xF6) {
						//end track. either it will jump back elsewhere, or ends
						if (loopPoint == -1) {
							currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xF2 }, readPtr - 1));
							debugLog("Ending channel; total note length = " + noteLength, "ct");
						} else {
							// loopPoint is an index into this channel's command list, not a byte
							// offset. Unrolling a loop before it moves the index along with the
							// commands, and the convertOffsets pass rewrites the 0xFA operand into
							// an absolute output address.
							currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xFA, (byte)loopPoint, (byte)(loopPoint >> 8) }, readPtr - 1));
							debugLog("Looping to " + loopPoint.ToString("X") + "; total note length = " + noteLength, "ff6");
						}
						// Skips the two address bytes of the jump; this channel's parsing then
						// stops.
						readPtr++;
						readPtr++;
						endInChannel = true;
					} else if (b == 0xF0) {
						// Subtracts 6 from the speed parameter; values below 6 wrap modulo 256.
						byte newSpeed = (byte)(songData[readPtr] - 6);
						currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xF3, newSpeed }, readPtr - 1));
						readPtr++;
						debugLog("Song speed = " + newSpeed.ToString("X"), "ct");
					} else if (b == 0xC8) {
						//slide
						currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xD6, songData[readPtr], songData[readPtr + 1] }, readPtr - 1));
						readPtr++;
						readPtr++;
						debugLog("Pitch slide", "ff6");
					} else if (b == 0xDC) {
						//change sample
						byte prevOctave = 0;
						// origSample keeps the song's own number for the per-sample tables, while
						// newSample2 becomes the slot sent in EA.
						byte newSample = songData[readPtr];
						origSample = songData[readPtr];

						byte newSample2 = newSample;
						curSample = newSample2;
						// A number of 0x20 or above, or one with a slot, is mapped: a known number
						// gets its slot and an unknown one falls back to slot 0x20. A number below
						// 0x20 with no slot passes through unchanged.
						if ((newSample >= 0x20) || (sampleDict.ContainsKey(newSample))) {
							newSample2 = 0x20;
							if (sampleDict.ContainsKey(newSample)) {
								newSample2 = sampleDict[newSample];
							} else {
								if (!(origUsedSamples.Contains(newSample))) {
									origUsedSamples.Add(newSample);
								}
							}
							// usedSamples decides which slots survive the sample table compaction
							// after parsing.
							if (!usedSamples.Contains(newSample2)) {
								usedSamples.Add(newSample2);
							}

							byte mirrorSample = (byte)(sources[newSample2-0x20]);
							curSample = mirrorSample;
						}

						currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xEA, newSample2 }, readPtr - 1));

						if (!(percussionSamples.Contains(origSample))) {
							byte newSustain = 4;

							if (sustains.ContainsKey(origSample)) {
								newSustain = sustains[origSample];
							}

							currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xEE, newSustain }));

							// Transpose and tuning come from the sample's entry. Without an entry
							// they are reset to 0, but only when a previous sample left them
							// nonzero, which avoids redundant commands.
							if (transpose.ContainsKey(origSample)) {
								byte newTranspose = transpose[origSample];
								curTranspose = newTranspose;
								currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xE7, newTranspose }));
							} else{
								if (curTranspose != 0) {
									currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xE7, 0 }));
									curTranspose = 0;
								}
							}

							if (tuning.ContainsKey(origSample)) {
								byte newTuning = tuning[origSample];
								curTuning = newTuning;
								currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xE9, newTuning }));
							} else {
								if (curTuning != 0) {
									currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xE9, 0 }));
									curTuning = 0;
								}
							}
						}

						readPtr++;
						prevOctave = baseOctave;

						// baseOctave persists when the new sample has no modifier. On a change, E4
						// reapplies curOctave + baseOctave so the octave shift takes effect at
						// once.
						if (sampleOctaveModifiers.ContainsKey(origSample)) {
							baseOctave = sampleOctaveModifiers[origSample];
						}

						if (prevOctave != baseOctave) {
							debugLog("Sample octave change; old=" + prevOctave + " new=" + baseOctave, "ff6");
							currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xE4, (byte)(curOctave + baseOctave) }));
						}

						// Rescales only after a volume command has set curVolume, and only when
						// the factor differs from the last one used; e.g. curVolume 64 with factor
						// 1.5 gives 64×1.5×2 = 192 (0xC0).
						if ((sampleVolume.ContainsKey(origSample)) && (curVolume != 0)) {
							double newVol = sampleVolume[origSample];
							if (lastSampleVolume != newVol) {
								lastSampleVolume = newVol;
								int volumeSet = (int)(curVolume * newVol * 2.0);
								if (volumeSet > 255) { volumeSet = 255; }
								if (volumeSet < 0) { volumeSet = 0; }
								currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xD2, (byte)volumeSet }));
								debugLog("Sample Volume = " + volumeSet.ToString("X"), "ct");
							}
						}

						debugLog("Sample = " + newSample2.ToString("X") + "[ff4=" + newSample.ToString("X") + "]", "ff6");
					} else if (b == 0xC4) {
						// Example: volume 0x50 with no factor gives 80×2 = 160 (0xA0). Recording
						// the factor keeps the next sample change from emitting a duplicate volume
						// command.
						double volMod = 1;
						byte vol = songData[readPtr];
						if (sampleVolume.ContainsKey(origSample)) {
							volMod = sampleVolume[origSample];
							lastSampleVolume = volMod;
						}
						curVolume = vol; 
						int volSet = (int)(vol * volMod * 2.0);
						if (volSet > 255) { volSet = 255; }
						if (volSet < 0) { volSet = 0; }

						currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xD2, (byte)volSet }, readPtr - 1));
						readPtr++;
						debugLog("Volume = " + volSet.ToString("X"), "ff6");
					} else if (b == 0xC6) {
						//panning
						byte pan = songData[readPtr];
						// Doubles the pan value; the byte cast wraps values above 127.
						currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xD4, (byte)(pan * 2) }, readPtr - 1));
						readPtr++;
						debugLog("Panning = " + pan.ToString("X"), "ff6");
					} else if (b == 0xC9) {
						//pitch bend
						currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xD7, songData[readPtr], (byte)(songData[readPtr + 1] * 2), (byte)(songData[readPtr + 2] / 16) }, readPtr - 1));
						readPtr += 3;
					} else if (b == 0xCA) {
						//cancel pitch bend
						currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xD8 }, readPtr - 1));
					} else if (b == 0xCB) {
						//pitch bend
						currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xD9, songData[readPtr], (byte)(songData[readPtr + 1] * 2), (byte)(songData[readPtr + 2] / 16) }, readPtr - 1));
						readPtr += 3;
					} else if (b == 0xCC) {
						//cancel pitch bend
						currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xDA }, readPtr - 1));
					} else if (b == 0xDD) {
						// These four commands copy their single parameter unchanged under new
						// command numbers.
						currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xEB, songData[readPtr] }, readPtr - 1));
						readPtr++;
					} else if (b == 0xDE) {
						currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xEC, songData[readPtr] }, readPtr - 1));
						readPtr++;
					} else if (b == 0xDF) {
						currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xED, songData[readPtr] }, readPtr - 1));
						readPtr++;
					} else if (b == 0xE0) {
						currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xEE, songData[readPtr] }, readPtr - 1));
						readPtr++;
					} else if (b == 0xC5) {
						double volMod = 1;
						byte vol = songData[readPtr];
						if (sampleVolume.ContainsKey(origSample)) {
							volMod = sampleVolume[origSample];
							lastSampleVolume = volMod;
						}
						// The target level is doubled, scaled by the sample's factor and capped at
						// 255; the first parameter is copied unchanged.
						int vol2 = (int)(songData[readPtr + 1] * 2 * volMod);
						if (vol2 > 255) { vol2 = 255; }
						currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xD3, songData[readPtr], (byte)vol2 }, readPtr - 1));
						debugLog("Vol fade " + songData[readPtr].ToString("X") + " " + songData[readPtr + 1].ToString("X"), "ff6");
						readPtr++;
						readPtr++;
					} else {
						// Remaining commands are dropped unless listed otherwise. Each case
						// consumes its parameter bytes to keep parsing aligned, and a command
						// matching no case consumes none.
						switch (b) {
							case 0xCF:
							case 0xDA:
							case 0xDB:
							case 0xDD:
							case 0xDE:
							case 0xDF:
							case 0xE0:
							case 0xE8:
							case 0xE9:
							case 0xEA:
							case 0xF2:
							case 0xFD:
							//single param
							{
								byte p1 = songData[readPtr];
								readPtr++;
								debugLog("Unsupported one param cmd " + b.ToString("X") + ": " + p1.ToString("X"), "ff6");
							}
							break;

							case 0xC5:
							case 0xC7:
							case 0xCD:
							case 0xF1:
							case 0xF3:
							case 0xF7:
							case 0xF8:
							{
								readPtr++;
								readPtr++;
								debugLog("Unsupported two param cmd " + b.ToString("X"), "ct");
							}
							break;

							case 0xD8:
							case 0xC9:
							case 0xCB:
							case 0xFC:
							{
								readPtr++;
								readPtr++;
								readPtr++;
								debugLog("Unsupported three param cmd " + b.ToString("X"), "ff6");
							}
							break;

							case 0xD9:
							{
								byte transposeBy = songData[readPtr];
								currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xE7, transposeBy }, readPtr - 1));
								readPtr++;
								debugLog("Transpose by " + transposeBy.ToString("X"), "ff6");
							}
							break;

							case 0xF4:
							{
								readPtr++;
							}
							break;

							case 0xE2:
							{
								// E2/E3 become the F0 count and F1 loop markers that the unrolling
								// pass searches for.
								byte loopCount = songData[readPtr];
								currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xF0, loopCount }, readPtr - 1));
								readPtr++;

								debugLog("--------------------------------------------------- Loop start; iters: " + loopCount, "ff6");
							}
							break;

							case 0xE3:
							{
								currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xF1 }, readPtr - 1));
								debugLog("--------------------------------------------------- Loop end", "ff6");
							}
							break;

							case 0xF5:
							{
								byte p1 = songData[readPtr];
								byte p2 = songData[readPtr + 1];
								byte p3 = songData[readPtr + 2];
								
								readPtr++;
								readPtr++;
								readPtr++;

								// Records readPtr − 4 because readPtr was already advanced past
								// the three parameters.
								currentArr.Add(new CustomMusic.SongCommand(new byte[] { 0xF5, p1, p2, p3 }, readPtr - 4));

								debugLog("Unknown F5, 3 params", "ct");
							}
							break;

							default:
							{
								debugLog("Unknown music cmd: " + b.ToString("X"), "ff6");
							}
							break;
						}
					}


				}
			}
			//copy channel offset list

			List<ushort> samplesUsedSoM = new List<ushort>();
			// Compacts the used slots in ascending order; e.g. if only 0x20 and 0x23 are used,
			// 0x20 → 0x20 and 0x23 → 0x21, and samplesUsedSoM holds their two source values.
			Dictionary<ushort, ushort> conversionTable = new Dictionary<ushort, ushort>();
			for (int i = 0; i < 16; i++) {
				ushort checkVal = (ushort)(0x20 + i);
				if (usedSamples.Contains(checkVal)) {
					samplesUsedSoM.Add(sources[checkVal - 0x20]);
					conversionTable[checkVal] = (ushort)(samplesUsedSoM.Count + 0x1F);
				}
			}

			for (int i = 0; i < 8; i++) {
				// A channel still holding only its two setup commands gets an end command; channel
				// 0 starts with three, so this never applies to it.
				if (channelCommandSet[i].Count == 2) {
					channelCommandSet[i].Add(new CustomMusic.SongCommand(new byte[] { 0xF2 }));
				}

				for (int cmd = 0; cmd < channelCommandSet[i].Count; cmd++) {
					// Rewrites the EA parameters in place to the compacted slot numbers; values
					// missing from the table are left as they are.
					if (channelCommandSet[i][cmd].commands[0] == 0xEA) {
						ushort origSample = (ushort)channelCommandSet[i][cmd].commands[1];
						//map to new sample number -- ASSUME OUR MAP WITH THE LAST SAMPLE WAS CORRECT...
						if (conversionTable.ContainsKey(origSample)) {
							channelCommandSet[i][cmd].commands[1] = (byte)conversionTable[origSample];
						}
					}
				}
			}

			//resolve any unnecessary loop points -- quick & dirty
			#region
			for (int i = 0; i < 8; i++) {
				// Unrolls each F0…F1 loop when an F0 and an F5 have both been seen since the last
				// unrolled loop; the most recent of each is used.
				List<CustomMusic.SongCommand> curList = channelCommandSet[i];
				int possiblePoint1 = -1;
				int possiblePoint2 = -1;

				for (int checkCmd = 0; checkCmd < curList.Count; checkCmd++) {
					CustomMusic.SongCommand checkCommand = curList[checkCmd];
					if (checkCommand.commands[0] == 0xF0) {
						possiblePoint1 = checkCmd;
					}
					if (checkCommand.commands[0] == 0xF5) {
						possiblePoint2 = checkCmd;
					}
					if (checkCommand.commands[0] == 0xF1) {
						//if we find valid stuff, strip out the loops!
						if ((possiblePoint1 != -1) && (possiblePoint2 != -1)) {
							//replace with some ugly code

							int startPoint = possiblePoint1 + 1;
							int endPoint = checkCmd - 1;

							// The F0 count gives count+1 passes; F5's first parameter minus 1
							// names the pass that stops early at the F5's position.
							int loopPercent = curList[possiblePoint1].commands[1];
							int editPoint = curList[possiblePoint2].commands[1] - 1;
							int rate = curList[possiblePoint2].commands[2] + (curList[possiblePoint2].commands[3] << 8);
							
							List<CustomMusic.SongCommand> pasteOut = new List<CustomMusic.SongCommand>();
							int saveLoopStart = 0;
							// Copies the body strictly between F0 and F1 without its F5 commands;
							// saveLoopStart marks where the last F5 sat in that body.
							for (int cp = startPoint; cp <= endPoint; cp++) {
								if (!(curList[cp].commands[0] == 0xF5)) {
									pasteOut.Add(curList[cp]);
								} else {
									saveLoopStart = pasteOut.Count;
								}
							}

							//song pattern work done
							curList.RemoveRange(possiblePoint1, (checkCmd - possiblePoint1 + 1));
							List<CustomMusic.SongCommand> pasteUs = new List<CustomMusic.SongCommand>();

							bool continueToAdd = true;
							// Example: count 1 and an F5 parameter of 2 give editPoint 1, so pass
							// 0 copies the whole body and pass 1 stops at the F5 position. A
							// parameter of 0 gives editPoint −1, and all passes run in full.
							for (int j = 0; (continueToAdd) && (j <= loopPercent); j++) {
								for (int checkCommand2 = 0; (continueToAdd) && (checkCommand2 < pasteOut.Count); checkCommand2++) {
									if ((checkCommand2 == saveLoopStart) && (j == editPoint)) {
										continueToAdd = false;
									} else {
										pasteUs.Add(pasteOut[checkCommand2]);
									}
								}
							}

							// The unrolled commands take the place of the removed F0…F1 span.
							curList.InsertRange(possiblePoint1, pasteUs);

							// Commands after the loop moved by the change in length, so the jump
							// back to one of them and the scan index move with them.
							int shift = pasteUs.Count - (checkCmd - possiblePoint1 + 1);
							foreach (CustomMusic.SongCommand command in curList) {
								int jumpTarget = command.commands[0] == 0xFA ? command.commands[1] + (command.commands[2] << 8) : -1;
								if (jumpTarget > checkCmd) {
									command.commands[1] = (byte)(jumpTarget + shift);
									command.commands[2] = (byte)((jumpTarget + shift) >> 8);
								}
							}
							checkCmd += shift;

							// Resets the markers, so each later loop needs its own F0 and F5.
							possiblePoint1 = -1;
							possiblePoint2 = -1;
						}
					}
				}
			}
			#endregion

			// Writes the start of the channel data as a 16-bit address; only the low 16 bits of
			// offset are stored here and in the channel pointers.
			outRom[writePtr + 2] = (byte)(offset);
			outRom[writePtr + 3] = (byte)(offset >> 8);

			for (int i = 0; i < 8; i++) {
				debugLog("Channel " + i + " at offset " + offset.ToString("X"), "ct");
				outRom[writePtr+4+(i*2)] = (byte)(offset);
				outRom[writePtr+5+(i*2)] = (byte)(offset>>8);

				List<CustomMusic.SongCommand> cmdList = channelCommandSet[i];
				Dictionary<int, int> convertOffsets = new Dictionary<int, int>();
				// Records the output address of every command index before writing it, so a 0xFA
				// aiming at an earlier or equal index resolves to an absolute address. A 0xFA
				// whose target index isn't recorded writes nothing.
				for (int cp = 0; cp < cmdList.Count; cp++) {
					//song end == absolute jump version being rebuilt
					convertOffsets[cp] = offset;
					CustomMusic.SongCommand curCommand = cmdList[cp];
					if (curCommand.commands[0] == 0xFA) {
						int convertFrom = cmdList[cp].commands[1] + (cmdList[cp].commands[2] << 8);
						if (convertOffsets.ContainsKey(convertFrom)) {
							int convertTo = convertOffsets[convertFrom];
							outRom[offset++] = cmdList[cp].commands[0];
							outRom[offset++] = (byte)(convertTo);
							outRom[offset++] = (byte)(convertTo >> 8);
						}
					} else {
						foreach (byte v in cmdList[cp].commands) {
							outRom[offset++] = v;
						}
					}
				}
			}
			
			//samples are 16
			for (int i = 0; i < 16; i++) {
				// Each song owns 32 bytes (16 two-byte entries) of the sample table, in compacted
				// order, with zeros after the used entries.
				if (i < samplesUsedSoM.Count) {
					outRom[info.sampleTablesOffset + (info.workingSongNum * 32) + (i*2)] = (byte)(samplesUsedSoM[i]);
					outRom[info.sampleTablesOffset + (info.workingSongNum * 32) + (i*2) + 1] = (byte)(samplesUsedSoM[i] >> 8);
				} else {
					outRom[info.sampleTablesOffset + (info.workingSongNum * 32) + (i * 2)] = 0;
					outRom[info.sampleTablesOffset + (info.workingSongNum * 32) + (i * 2) + 1] = 0;
				}
			}
			// Only sampleTable is filled in on the returned size info.
			retVal.sampleTable.AddRange(samplesUsedSoM);

			int songEndPoint = offset;
			// Counts the bytes after the length word; e.g. writePtr 0x1000 and an end at 0x1200
			// give 0x1FE.
			int writePtrLength = songEndPoint - (writePtr+2);
			debugLog("Total song length: " + writePtrLength, "ct");
			outRom[writePtr + 0] = (byte)(writePtrLength);
			outRom[writePtr + 1] = (byte)(writePtrLength >> 8);
			outRom[writePtr + 20] = (byte)(songEndPoint);
			outRom[writePtr + 21] = (byte)(songEndPoint >> 8);

			// Three bytes per song: address low, address high, then bank = (writePtr >> 16) +
			// 0xC0; e.g. writePtr 0x21000 gives 00 10 C2.
			outRom[info.songOffsetsOffset + (info.workingSongNum * 3)] = (byte)(writePtr);
			outRom[info.songOffsetsOffset + (info.workingSongNum * 3) + 1] = (byte)(writePtr >> 8);

			outRom[info.songOffsetsOffset + (info.workingSongNum * 3) + 2] = (byte)((writePtr >> 16) + 0xC0);

			// The next song processed writes to the next song offset and sample table entries.
			info.workingSongNum++;

			return retVal;
		}
	}
}
