/*
 * Builds a table of pulsing sprite palettes in free ROM space and emits 65816 routines that make a
 * character's palette cycle through a tinted glow for each active status. The nested C# loops
 * write 10 tint rows × 3 palette indices × 16 animation steps of 32 bytes each, starting at the
 * incoming newCodeOffset; the code follows the table, and newCodeOffset ends past the last emitted
 * byte. COLLECT_STATUS_FLAGS turns a character's status bits into a 10-bit mask at $A4 and a count
 * at $98, steps status byte 1 through the active statuses and stores the chosen row in status byte
 * 2. COMMON_APPLY_PALETTE copies the matching 32-byte block into the $DF20 and $0720 buffers, and
 * RESTORE_PALETTE copies the base colors back once no status is left. Jumps written over fixed
 * game offsets reach these routines on each palette update, after the game sets status bits, and
 * when all three palettes are reloaded; every jump target is a file offset whose bank byte gets
 * 0xC0 added.
 */
using System;


namespace SoMAncientCave.hacks
{
    /// <summary>
    /// Holds only the process method and keeps no fields, so every address it emits comes from
    /// offsets computed within one call.
    /// </summary>
    public class StatusGlow
    {
        /// <summary>
        /// Writes into outRom from newCodeOffset and advances it past everything emitted. outRom
        /// must already hold the game data this method reads (the sprite palettes and the 53 bytes
        /// copied near the end); the fixed offsets listed below are overwritten on every call.
        /// christmasMode changes only one stub, which then also sets the bit for row 0.
        /// </summary>
        public void process(byte[] outRom, ref int newCodeOffset, Boolean christmasMode)
        {
            // Start of the palette table. Block (row, weapon, cycle) begins at PALETTE_ADRESS +
            // row*1536 + weapon*512 + cycle*32, the same sum COMMON_APPLY_PALETTE builds in X.
            // Example: row 2, weapon 1, cycle 3 gives 3072 + 512 + 96 = 3680.
            int PALETTE_ADRESS = newCodeOffset;

            //
            // creates a palette for the whole 10 * 3 * 16 animation
            //
            
            for (int row = 0; row <= 9; row++)
            {
                // The 65816 side indexes this dimension with the index it derives from X values
                // below $0600 (0..2), so block weapon n holds the glow for the palette
                // RESTORE_PALETTE restores as index n.
                for (int weapon = 0; weapon <= 2; weapon++)
                {
                    // cycle is the animation step COMMON_APPLY_PALETTE takes from the low nibble
                    // of $e1b9,x, so 16 steps cover every value it can select.
                    for (int cycle = 0; cycle <= 15; cycle++)
                    {
                        // The zero word in color slot 0 keeps every block at 32 bytes, matching
                        // the ×32 strides and the 16-word copies in the emitted code.
                        outRom[newCodeOffset++] = 0x00;     // two bytes are unused
                        outRom[newCodeOffset++] = 0x00;
                        // frame is the color slot 1..15; each pass emits one 2-byte color, so a
                        // block is 2 + 15*2 = 32 bytes.
                        for (int frame = 1; frame <= 15; frame++)
                        {
                            // Absolute sine with a period of 16 steps of cycle+frame, so
                            // neighboring colors sit at neighboring phases and the pulse travels
                            // along the palette as cycle advances. Example: cycle 0, frame 8 gives
                            // |sin(π/2)| = 1; cycle 0, frame 4 gives 0.7071.
                            double sin1 = Math.Abs(Math.Sin((cycle + frame) * Math.PI / 16));
                            // sin2 and sin3 are the same wave shifted by 5 and 10 steps; several
                            // rows give each color channel its own phase with them.
                            double sin2 = Math.Abs(Math.Sin((cycle + frame + 5) * Math.PI / 16));
                            double sin3 = Math.Abs(Math.Sin((cycle + frame + 10) * Math.PI / 16));
                            // The Raised4 values use π/8, halving the period to 8 steps; rows 3
                            // and 6 use them for a faster pulse.
                            double sin1Raised4 = Math.Abs(Math.Sin((cycle + frame) * Math.PI / 8));
                            double sin2Raised4 = Math.Abs(Math.Sin((cycle + frame + 5) * Math.PI / 8));
                            double sin3Raised4 = Math.Abs(Math.Sin((cycle + frame + 10) * Math.PI / 8));
                            
                            // set to be nothing when appearing in the inventory
                            Boolean defaultColor = (weapon == 0 && frame == 1) || (weapon == 1 && frame == 1) || (weapon == 2 && (frame == 1 || frame == 2 || frame == 9)) || frame == 15;

                            // no glow pants
                            Boolean nopantsGlow = (weapon == 0 && (frame == 5 || frame == 6 || frame == 7)) || (weapon == 1 && (frame == 5 || frame == 6 || frame == 7)) || (weapon == 2 && (frame == 6 || frame == 7));

                            // get the base palette from sprite table
                            CharacterPaletteRandomizer.CharacterColor col = new CharacterPaletteRandomizer.CharacterColor();
                            // Reads this slot's color from the 30-byte sprite palette entry
                            // 128+weapon; frames 1..15 read offsets +2..+30. Example: weapon 1,
                            // frame 3 reads 528382 + 129*30 + 6 = 532258.
                            col.fromRom(outRom, 528382 + (128 + weapon) * 30 + frame * 2);
                            // Weapon 2 slots 1, 2 and 9 are set to 0x30 on every component in
                            // place of the ROM value; defaultColor is true for exactly these
                            // slots, so no row adds anything to them and they keep that value in
                            // every block.
                            if(weapon == 2 && (frame == 1 || frame == 2 || frame == 9))
                            {
                                col.r = 0x30;
                                col.g = 0x30;
                                col.b = 0x30;
                            }

                            // Both scale the cubed sine. Cubing keeps the wave near zero for most
                            // phases and sharpens the peak. Example: sin1 = 0.7071 cubes to
                            // 0.3536, giving (int)70.7 = 70 with pulseAdd and (int)-35.4 = -35
                            // with pulseSubtract, since the cast truncates toward zero.
                            double pulseAdd = 200f;
                            double pulseSubtract = -100f;

                            //
                            // add or subract bytes
                            //
                            switch (row)
                            {
                                // Each row shifts the base color by a fixed offset and then by the
                                // pulse; how out-of-range components are handled is up to
                                // CharacterColor.add. Row numbers equal the mask bits
                                // COLLECT_STATUS_FLAGS assigns: row 0 is $e190 & $04, which the
                                // christmasMode stub also sets.
                                case 0:     // white
                                    if (!defaultColor)
                                    {
                                        // All channels get +48 and then up to +200 at the wave
                                        // peak, so the color brightens evenly.
                                        col.add(48, 48, 48);
                                        col.add((int)(sin1 * sin1 * sin1 * pulseAdd), (int)(sin1 * sin1 * sin1 * pulseAdd), (int)(sin1 * sin1 * sin1 * pulseAdd));
                                    }
                                    break;

                                // Row 1 is $e190 & $80.
                                case 1:     // dark night
                                    if (!defaultColor)
                                    {
                                        // Same shape as row 0 with negative values: -48, then down
                                        // to -100 at the peak.
                                        col.add(-48, -48, -48);
                                        col.add((int)(sin1 * sin1 * sin1 * pulseSubtract), (int)(sin1 * sin1 * sin1 * pulseSubtract), (int)(sin1 * sin1 * sin1 * pulseSubtract));
                                    }
                                    break;

                                // Row 2 is $e191 & $20.
                                case 2:     // yellow
                                    // This row alone also spares the slots nopantsGlow marks
                                    // (frames 5–7 for weapons 0 and 1, 6–7 for weapon 2), which
                                    // keep their base color.
                                    if (!defaultColor && !nopantsGlow)
                                    {
                                        col.add(48, -48, 48);
                                        // Red and blue rise while green falls, all on the same
                                        // sin1 phase.
                                        col.add((int)(sin1 * sin1 * sin1 * pulseAdd), (int)(sin1 * sin1 * sin1 * pulseSubtract), (int)(sin1 * sin1 * sin1 * pulseAdd));
                                    }
                                    break;

                                // Row 3 is any bit of the high nibble of $e1ae.
                                case 3:     // cyan
                                    if (!defaultColor)
                                    {
                                        col.add(-48, -48, -48);
                                        // Each channel rises by up to 200 on its own phase-shifted
                                        // fast wave, so the channel that peaks changes along the
                                        // palette and over the cycle.
                                        col.add((int)(sin1Raised4 * sin1Raised4 * sin1Raised4 * pulseAdd), (int)(sin2Raised4 * sin2Raised4 * sin2Raised4 * pulseAdd), (int)(sin3Raised4 * sin3Raised4 * sin3Raised4 * pulseAdd));
                                    }
                                    break;

                                // Row 4 is $e1b0 & $02, the bit the stub at 584521 sets.
                                case 4:     // blue moon
                                    if (!defaultColor)
                                    {
                                        col.add(-96, -64, -128);
                                        // Green gets no pulse; red rises by up to 200 while blue
                                        // falls by up to 100.
                                        col.add((int)(sin1 * sin1 * sin1 * pulseAdd), 0, (int)(sin1 * sin1 * sin1 * pulseSubtract));
                                    }
                                    break;

                                // Row 5 is $e1b0 & $14.
                                case 5:     // holy pink
                                    if (!defaultColor)
                                    {
                                        col.add(96, -32, -32);
                                        // Red pulses with twice pulseAdd, up to +400. Negating the
                                        // pulseSubtract term makes blue rise by up to 100, so
                                        // green falls while blue rises.
                                        col.add((int)(sin1 * sin1 * sin1 * pulseAdd * 2), (int)(sin2 * sin2 * sin2 * pulseSubtract), -(int)(sin3 * sin3 * sin3 * pulseSubtract));
                                    }
                                    break;

                                // Row 6 is $e1b0 & $48.
                                case 6:     // dirty green
                                    if (!defaultColor)
                                    {
                                        col.add(48, 0, -48);
                                        // Fast wave scaled by 1.5: red up to +300, blue down to
                                        // -150, green untouched.
                                        col.add((int)(sin1Raised4 * sin1Raised4 * sin1Raised4 * pulseAdd * 1.5), 0, (int)(sin1Raised4 * sin1Raised4 * sin1Raised4 * pulseSubtract * 1.5));
                                    }
                                    break;

                                // Row 7 is $e1b1 & $10.
                                case 7:     // snake whore orange
                                    if (!defaultColor)
                                    {
                                        col.add(48, 48, -48);
                                        // Red and green rise on phases 0 and 5 while blue falls on
                                        // phase 10.
                                        col.add((int)(sin1 * sin1 * sin1 * pulseAdd), (int)(sin2 * sin2 * sin2 * pulseAdd), (int)(sin3 * sin3 * sin3 * pulseSubtract));
                                    }
                                    break;

                                // Row 8 is $e1b1 & $40.
                                case 8:     // toxic gore teal
                                    if (!defaultColor)
                                    {
                                        col.add(-48, 48, -48);
                                        // Green rises on phase 5 while red and blue fall on phases
                                        // 0 and 10.
                                        col.add((int)(sin1 * sin1 * sin1 * pulseSubtract), (int)(sin2 * sin2 * sin2 * pulseAdd), (int)(sin3 * sin3 * sin3 * pulseSubtract));
                                    }
                                    break;

                                // Row 9 is $e1b0 & $01.
                                case 9:     // jesus purple
                                    if (!defaultColor)
                                    {
                                        col.add(0, -24, 96);
                                        // Red and green fall on phases 0 and 5 while blue rises on
                                        // phase 10, on top of a fixed blue lift of 96.
                                        col.add((int)(sin1 * sin1 * sin1 * pulseSubtract), (int)(sin2 * sin2 * sin2 * pulseSubtract), (int)(sin3 * sin3 * sin3 * pulseAdd));
                                    }
                                    break;
                            }

                            //
                            // create 16 values for all animation frames
                            //

                            UInt16 palett = col.RomValue;

                            // High byte goes first, so a 16-bit load in the emitted code reads
                            // RomValue with its two bytes swapped; this order and RomValue's
                            // packing have to stay matched.
                            outRom[newCodeOffset++] = (byte)(palett >> 8);
                            outRom[newCodeOffset++] = (byte)palett;
                        }
                    }
                }
            }


            //
            // write the code
            //


            // restore the original palette
            int RESTORE_PALETTE = newCodeOffset;
            // RESTORE_PALETTE: entered with X holding a palette index, copies that index's base
            // colors into both buffers. Y, X and the full 16-bit A are saved and restored; A is
            // 8-bit on return.
            outRom[newCodeOffset++] = 0x5a;         // phy
            outRom[newCodeOffset++] = 0xda;         // phx
            outRom[newCodeOffset++] = 0xc2;         // 16 bit A
            outRom[newCodeOffset++] = 0x20;
            // The caller's A is pushed first and pulled last, below the Y offset pushed next.
            outRom[newCodeOffset++] = 0x48;         // pha value
            outRom[newCodeOffset++] = 0x8a;         // txa
            // A = X*32, this index's 32-byte slot in $DF20 and $0720; it passes through the stack
            // into Y.
            outRom[newCodeOffset++] = 0x0a;         // asl x 5
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x48;         // pha offsett
            // Source index X*30: X*2 is negated with eor/inc and added to X*32 on the stack.
            // Example: X = 2 gives 64 − 4 = 60.
            outRom[newCodeOffset++] = 0x8a;         // txa
            outRom[newCodeOffset++] = 0x0a;         // asl
            outRom[newCodeOffset++] = 0x49;         // eor #$ffff
            outRom[newCodeOffset++] = 0xff;
            outRom[newCodeOffset++] = 0xff;
            outRom[newCodeOffset++] = 0x1a;         // inc
            outRom[newCodeOffset++] = 0x18;         // clc
            outRom[newCodeOffset++] = 0x63;         // adc $01,s
            outRom[newCodeOffset++] = 0x01;
            outRom[newCodeOffset++] = 0xaa;         // tax
            // ply takes X*32 off the stack into Y, leaving only the saved A there.
            outRom[newCodeOffset++] = 0x7a;         // ply
            // Under the +0xC0 bank mapping used here, $C81EFE is file offset 532222 = 528382 +
            // 128*30, the base the table reads for weapon 0, so X*30 reaches the same entry block
            // weapon X was built from.
            outRom[newCodeOffset++] = 0xbf;         // loop: lda $c81efe,x
            outRom[newCodeOffset++] = 0xfe;
            outRom[newCodeOffset++] = 0x1e;
            outRom[newCodeOffset++] = 0xc8;
            // Each word goes to both $DF20 and $0720, the same pair COMMON_APPLY_PALETTE writes.
            outRom[newCodeOffset++] = 0x99;         // sta $df20,y
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0xdf;
            outRom[newCodeOffset++] = 0x99;         // sta $0720,y
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0x07;
            outRom[newCodeOffset++] = 0xc8;         // iny
            outRom[newCodeOffset++] = 0xc8;
            outRom[newCodeOffset++] = 0xe8;         // inx
            outRom[newCodeOffset++] = 0xe8;
            // Stops when Y crosses a 32-byte boundary; since Y starts at X*32 this moves exactly
            // 16 words. Example: X = 1 copies Y = $20..$3F.
            outRom[newCodeOffset++] = 0x98;         // tya
            outRom[newCodeOffset++] = 0x29;         // and #$001f
            outRom[newCodeOffset++] = 0x1f;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0xf0;         // beq
            outRom[newCodeOffset++] = 0x02;
            // 0xEA is −22, back to the lda at the loop head.
            outRom[newCodeOffset++] = 0x80;         // bra loop
            outRom[newCodeOffset++] = 0xea;
            outRom[newCodeOffset++] = 0x68;         // pla
            outRom[newCodeOffset++] = 0xe2;         // 8 bit A
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0xfa;         // plx
            outRom[newCodeOffset++] = 0x7a;         // ply
            outRom[newCodeOffset++] = 0x6b;         // rtl

            // collect the active status flags
            int COLLECT_STATUS_FLAGS = newCodeOffset;
            // COLLECT_STATUS_FLAGS: turns the game's per-character X into an index in Y, tests ten
            // status masks, builds the mask and count, then updates both status bytes. It
            // overwrites direct-page $98, $99, $A4 and $A5 and returns with 8-bit A; the stub at
            // 582428 is the only caller that saves $98 and $A4 around it.
            outRom[newCodeOffset++] = 0x5a;         // phy
            outRom[newCodeOffset++] = 0xc2;         // 16 bit A
            outRom[newCodeOffset++] = 0x20;
            // txa/xba/lsr makes the index: with a zero low byte, X = $0400 becomes $0004 after xba
            // and 2 after lsr.
            outRom[newCodeOffset++] = 0x8a;         // txa
            outRom[newCodeOffset++] = 0xeb;         // xba
            outRom[newCodeOffset++] = 0x4a;         // lsr
            outRom[newCodeOffset++] = 0xa8;         // tay
            // With A 16-bit, stz clears both $A4 and $A5, which hold the 10-bit mask.
            outRom[newCodeOffset++] = 0x64;         // stz $a4
            outRom[newCodeOffset++] = 0xa4;
            outRom[newCodeOffset++] = 0xe2;         // 8 bit A
            outRom[newCodeOffset++] = 0x20;
            // $98 counts active statuses; $99 is cleared for the row search below.
            outRom[newCodeOffset++] = 0x64;         // stz $98
            outRom[newCodeOffset++] = 0x98;
            outRom[newCodeOffset++] = 0x64;         // stz $99
            outRom[newCodeOffset++] = 0x99;

            // Each of the ten blocks tests one mask; when any masked bit is set it increments $98
            // and sets one mask bit. beq offset 8 skips the inc, lda, ora and sta pairs. Here
            // $e190 & $04 gives bit 0, row 0.
            outRom[newCodeOffset++] = 0xbd;         // lda $e190,x
            outRom[newCodeOffset++] = 0x90;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0x29;         // and #$04
            outRom[newCodeOffset++] = 0x04;
            outRom[newCodeOffset++] = 0xf0;         // beq
            outRom[newCodeOffset++] = 0x08;
            outRom[newCodeOffset++] = 0xe6;         // inc $98
            outRom[newCodeOffset++] = 0x98;
            outRom[newCodeOffset++] = 0xa5;         // lda $a4
            outRom[newCodeOffset++] = 0xa4;
            outRom[newCodeOffset++] = 0x09;         // ora #$01
            outRom[newCodeOffset++] = 0x01;
            outRom[newCodeOffset++] = 0x85;         // sta $a4
            outRom[newCodeOffset++] = 0xa4;

            // $e190 & $80 gives bit 1, row 1.
            outRom[newCodeOffset++] = 0xbd;         // lda $e190,x
            outRom[newCodeOffset++] = 0x90;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0x29;         // and #$80
            outRom[newCodeOffset++] = 0x80;
            outRom[newCodeOffset++] = 0xf0;         // beq
            outRom[newCodeOffset++] = 0x08;
            outRom[newCodeOffset++] = 0xe6;         // inc $98
            outRom[newCodeOffset++] = 0x98;
            outRom[newCodeOffset++] = 0xa5;         // lda $a4
            outRom[newCodeOffset++] = 0xa4;
            outRom[newCodeOffset++] = 0x09;         // ora #$02
            outRom[newCodeOffset++] = 0x02;
            outRom[newCodeOffset++] = 0x85;         // sta $a4
            outRom[newCodeOffset++] = 0xa4;

            // $e191 & $20 gives bit 2, row 2.
            outRom[newCodeOffset++] = 0xbd;         // lda $e191,x
            outRom[newCodeOffset++] = 0x91;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0x29;         // and #$20
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0xf0;         // beq
            outRom[newCodeOffset++] = 0x08;
            outRom[newCodeOffset++] = 0xe6;         // inc $98
            outRom[newCodeOffset++] = 0x98;
            outRom[newCodeOffset++] = 0xa5;         // lda $a4
            outRom[newCodeOffset++] = 0xa4;
            outRom[newCodeOffset++] = 0x09;         // ora #$04
            outRom[newCodeOffset++] = 0x04;
            outRom[newCodeOffset++] = 0x85;         // sta $a4
            outRom[newCodeOffset++] = 0xa4;

            // Any bit of $e1ae's high nibble counts once and gives bit 3.
            outRom[newCodeOffset++] = 0xbd;         // lda $e1ae,x
            outRom[newCodeOffset++] = 0xae;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0x29;         // and #$f0
            outRom[newCodeOffset++] = 0xf0;
            outRom[newCodeOffset++] = 0xf0;         // beq
            outRom[newCodeOffset++] = 0x08;
            outRom[newCodeOffset++] = 0xe6;         // inc $98
            outRom[newCodeOffset++] = 0x98;
            outRom[newCodeOffset++] = 0xa5;         // lda $a4
            outRom[newCodeOffset++] = 0xa4;
            outRom[newCodeOffset++] = 0x09;         // ora #$08
            outRom[newCodeOffset++] = 0x08;
            outRom[newCodeOffset++] = 0x85;         // sta $a4
            outRom[newCodeOffset++] = 0xa4;

            // The four $e1b0 masks ($02, $14, $48, $01) share no bits, so each bit of that byte
            // feeds at most one row; this one gives bit 4.
            outRom[newCodeOffset++] = 0xbd;         // lda $e1b0,x
            outRom[newCodeOffset++] = 0xb0;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0x29;         // and #$02
            outRom[newCodeOffset++] = 0x02;
            outRom[newCodeOffset++] = 0xf0;         // beq
            outRom[newCodeOffset++] = 0x08;
            outRom[newCodeOffset++] = 0xe6;         // inc $98
            outRom[newCodeOffset++] = 0x98;
            outRom[newCodeOffset++] = 0xa5;         // lda $a4
            outRom[newCodeOffset++] = 0xa4;
            outRom[newCodeOffset++] = 0x09;         // ora #$10
            outRom[newCodeOffset++] = 0x10;
            outRom[newCodeOffset++] = 0x85;         // sta $a4
            outRom[newCodeOffset++] = 0xa4;

            outRom[newCodeOffset++] = 0xbd;         // lda $e1b0,x
            outRom[newCodeOffset++] = 0xb0;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0x29;         // and #$14
            outRom[newCodeOffset++] = 0x14;
            outRom[newCodeOffset++] = 0xf0;         // beq
            outRom[newCodeOffset++] = 0x08;
            outRom[newCodeOffset++] = 0xe6;         // inc $98
            outRom[newCodeOffset++] = 0x98;
            outRom[newCodeOffset++] = 0xa5;         // lda $a4
            outRom[newCodeOffset++] = 0xa4;
            outRom[newCodeOffset++] = 0x09;         // ora #$20
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0x85;         // sta $a4
            outRom[newCodeOffset++] = 0xa4;

            outRom[newCodeOffset++] = 0xbd;         // lda $e1b0,x
            outRom[newCodeOffset++] = 0xb0;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0x29;         // and #$48
            outRom[newCodeOffset++] = 0x48;
            outRom[newCodeOffset++] = 0xf0;         // beq
            outRom[newCodeOffset++] = 0x08;
            outRom[newCodeOffset++] = 0xe6;         // inc $98
            outRom[newCodeOffset++] = 0x98;
            outRom[newCodeOffset++] = 0xa5;         // lda $a4
            outRom[newCodeOffset++] = 0xa4;
            outRom[newCodeOffset++] = 0x09;         // ora #$40
            outRom[newCodeOffset++] = 0x40;
            outRom[newCodeOffset++] = 0x85;         // sta $a4
            outRom[newCodeOffset++] = 0xa4;

            outRom[newCodeOffset++] = 0xbd;         // lda $e1b1,x
            outRom[newCodeOffset++] = 0xb1;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0x29;         // and #$10
            outRom[newCodeOffset++] = 0x10;
            outRom[newCodeOffset++] = 0xf0;         // beq
            outRom[newCodeOffset++] = 0x08;
            outRom[newCodeOffset++] = 0xe6;         // inc $98
            outRom[newCodeOffset++] = 0x98;
            outRom[newCodeOffset++] = 0xa5;         // lda $a4
            outRom[newCodeOffset++] = 0xa4;
            outRom[newCodeOffset++] = 0x09;         // ora #$80
            outRom[newCodeOffset++] = 0x80;
            outRom[newCodeOffset++] = 0x85;         // sta $a4
            outRom[newCodeOffset++] = 0xa4;

            // The last two statuses go into $A5, giving mask bits 8 and 9.
            outRom[newCodeOffset++] = 0xbd;         // lda $e1b1,x
            outRom[newCodeOffset++] = 0xb1;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0x29;         // and #$40
            outRom[newCodeOffset++] = 0x40;
            outRom[newCodeOffset++] = 0xf0;         // beq
            outRom[newCodeOffset++] = 0x08;
            outRom[newCodeOffset++] = 0xe6;         // inc $98
            outRom[newCodeOffset++] = 0x98;
            outRom[newCodeOffset++] = 0xa5;         // lda $a5
            outRom[newCodeOffset++] = 0xa5;
            outRom[newCodeOffset++] = 0x09;         // ora #$01
            outRom[newCodeOffset++] = 0x01;
            outRom[newCodeOffset++] = 0x85;         // sta $a5
            outRom[newCodeOffset++] = 0xa5;

            outRom[newCodeOffset++] = 0xbd;         // lda $e1b0,x
            outRom[newCodeOffset++] = 0xb0;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0x29;         // and #$01
            outRom[newCodeOffset++] = 0x01;
            outRom[newCodeOffset++] = 0xf0;         // beq
            outRom[newCodeOffset++] = 0x08;
            outRom[newCodeOffset++] = 0xe6;         // inc $98
            outRom[newCodeOffset++] = 0x98;
            outRom[newCodeOffset++] = 0xa5;         // lda $a5
            outRom[newCodeOffset++] = 0xa5;
            outRom[newCodeOffset++] = 0x09;         // ora #$02
            outRom[newCodeOffset++] = 0x02;
            outRom[newCodeOffset++] = 0x85;         // sta $a5
            outRom[newCodeOffset++] = 0xa5;

            // phx saves the game's X; tyx makes the index the subscript for the long-indexed
            // status bytes.
            outRom[newCodeOffset++] = 0xda;         // phx
            outRom[newCodeOffset++] = 0xbb;         // tyx
            // No active status: if status byte 1 is nonzero a glow was showing, so RESTORE_PALETTE
            // brings the base colors back, then status byte 1 is zeroed so later calls skip the
            // restore. bne $13 jumps over these 19 bytes.
            outRom[newCodeOffset++] = 0xa5;         // lda $98
            outRom[newCodeOffset++] = 0x98;
            outRom[newCodeOffset++] = 0xd0;         // bne
            outRom[newCodeOffset++] = 0x13;
            outRom[newCodeOffset++] = 0xbf;         // lda status
            // Status byte addresses go out as full 24-bit values with no bank adjustment, unlike
            // jsl targets.
            outRom[newCodeOffset++] = (byte)RamOffsets.STATUSGLOW_STATUS_BYTE_1;
            outRom[newCodeOffset++] = (byte)(RamOffsets.STATUSGLOW_STATUS_BYTE_1 >> 8);
            outRom[newCodeOffset++] = (byte)(RamOffsets.STATUSGLOW_STATUS_BYTE_1 >> 16);
            outRom[newCodeOffset++] = 0xf0;         // beq
            outRom[newCodeOffset++] = 0x04;
            outRom[newCodeOffset++] = 0x22;         // jsl restore palette
            outRom[newCodeOffset++] = (byte)RESTORE_PALETTE;
            outRom[newCodeOffset++] = (byte)(RESTORE_PALETTE >> 8);
            outRom[newCodeOffset++] = (byte)((RESTORE_PALETTE >> 16) + 0xc0);
            outRom[newCodeOffset++] = 0xa9;         // lda 0
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x9f;         // sta
            outRom[newCodeOffset++] = (byte)RamOffsets.STATUSGLOW_STATUS_BYTE_1;
            outRom[newCodeOffset++] = (byte)(RamOffsets.STATUSGLOW_STATUS_BYTE_1 >> 8);
            outRom[newCodeOffset++] = (byte)(RamOffsets.STATUSGLOW_STATUS_BYTE_1 >> 16);
            outRom[newCodeOffset++] = 0xfa;         // plx
            outRom[newCodeOffset++] = 0x7a;         // ply
            outRom[newCodeOffset++] = 0x6b;         // rtl

            // Status byte 1 is a 1-based counter over the active statuses: it becomes its value +
            // 1 while below the count, else 1. Example: a count of 3 gives 1, 2, 3, 1, …; a fresh
            // 0 becomes 1.
            outRom[newCodeOffset++] = 0xbf;         // lda status
            outRom[newCodeOffset++] = (byte)RamOffsets.STATUSGLOW_STATUS_BYTE_1;
            outRom[newCodeOffset++] = (byte)(RamOffsets.STATUSGLOW_STATUS_BYTE_1 >> 8);
            outRom[newCodeOffset++] = (byte)(RamOffsets.STATUSGLOW_STATUS_BYTE_1 >> 16);
            outRom[newCodeOffset++] = 0xc5;         // cmp $98
            outRom[newCodeOffset++] = 0x98;
            outRom[newCodeOffset++] = 0x90;         // bcc
            outRom[newCodeOffset++] = 0x02;
            outRom[newCodeOffset++] = 0xa9;         // lda 0
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x1a;         // inc
            outRom[newCodeOffset++] = 0x9f;         // sta
            outRom[newCodeOffset++] = (byte)RamOffsets.STATUSGLOW_STATUS_BYTE_1;
            outRom[newCodeOffset++] = (byte)(RamOffsets.STATUSGLOW_STATUS_BYTE_1 >> 8);
            outRom[newCodeOffset++] = (byte)(RamOffsets.STATUSGLOW_STATUS_BYTE_1 >> 16);
            // The loop shifts the 16-bit mask right once per pass with Y = 1..10, counting set
            // bits in $99, until that count reaches status byte 1; Y is then the 1-based position
            // of the matching bit.
            outRom[newCodeOffset++] = 0xa0;         // ldy 0
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x00;
            // $98, no longer needed as the count, now holds the row used if all ten passes finish
            // without the bcs exit.
            outRom[newCodeOffset++] = 0x64;         // stz $98
            outRom[newCodeOffset++] = 0x98;
            outRom[newCodeOffset++] = 0xc2;         // loop: 16 bit A
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0xa5;         // lda $a4
            outRom[newCodeOffset++] = 0xa4;
            outRom[newCodeOffset++] = 0xc8;         // iny
            // lsr moves the current bit into carry and the shrunken mask is stored back, so
            // $A4/$A5 ends holding only the bits not yet examined.
            outRom[newCodeOffset++] = 0x4a;         // lsr
            outRom[newCodeOffset++] = 0x85;         // sta $a4
            outRom[newCodeOffset++] = 0xa4;
            outRom[newCodeOffset++] = 0x90;         // bcc
            outRom[newCodeOffset++] = 0x0b;
            outRom[newCodeOffset++] = 0xe2;         // 8 bit A
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0xe6;         // inc $99
            outRom[newCodeOffset++] = 0x99;
            // This compares A, which holds the shifted mask's low byte; when it equals 1 the
            // current Y is copied into $98.
            outRom[newCodeOffset++] = 0xc9;         // cmp
            outRom[newCodeOffset++] = 0x01;
            outRom[newCodeOffset++] = 0xd0;         // bne
            outRom[newCodeOffset++] = 0x03;
            outRom[newCodeOffset++] = 0x98;         // tya
            outRom[newCodeOffset++] = 0x85;         // sta $98
            outRom[newCodeOffset++] = 0x98;
            // rep followed by sep leaves A 8-bit for the load of $99.
            outRom[newCodeOffset++] = 0xc2;         // 16 bit A
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0xe2;         // 8 bit A
            outRom[newCodeOffset++] = 0x20;
            // While no bit has been counted, $99 is zero and the compare is skipped. Otherwise bcs
            // leaves once $99 ≥ status byte 1, jumping 17 bytes to the tya below with Y still at
            // the matching position.
            outRom[newCodeOffset++] = 0xa5;         // lda $99
            outRom[newCodeOffset++] = 0x99;
            outRom[newCodeOffset++] = 0xf0;         // beq
            outRom[newCodeOffset++] = 0x06;
            outRom[newCodeOffset++] = 0xdf;         // cmp status
            outRom[newCodeOffset++] = (byte)RamOffsets.STATUSGLOW_STATUS_BYTE_1;
            outRom[newCodeOffset++] = (byte)(RamOffsets.STATUSGLOW_STATUS_BYTE_1 >> 8);
            outRom[newCodeOffset++] = (byte)(RamOffsets.STATUSGLOW_STATUS_BYTE_1 >> 16);
            outRom[newCodeOffset++] = 0xb0;         // bcs
            outRom[newCodeOffset++] = 0x11;
            // Ten passes cover mask bits 0–9, after which the loop falls through to the $98 path.
            // bra $D6 is −42, back to the rep at the loop head.
            outRom[newCodeOffset++] = 0xc0;         // cpy #$000a
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0xf0;         // beq
            outRom[newCodeOffset++] = 0x02;
            outRom[newCodeOffset++] = 0x80;         // bra loop
            outRom[newCodeOffset++] = 0xd6;

            // $98 path: and #$00ff drops $99 from the 16-bit load before the value goes to Y.
            outRom[newCodeOffset++] = 0xc2;         // 16 bit A
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0xa5;         // lda $98
            outRom[newCodeOffset++] = 0x98;
            outRom[newCodeOffset++] = 0x29;         // and #$00ff
            outRom[newCodeOffset++] = 0xff;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0xa8;         // tay
            outRom[newCodeOffset++] = 0xe2;         // 8 bit A
            outRom[newCodeOffset++] = 0x20;
            // Both paths meet here: status byte 2 = Y − 1, the 0-based row. Example: mask bits 1
            // and 4 with status byte 1 = 2 match at Y = 5, storing row 4.
            outRom[newCodeOffset++] = 0x98;         // tya
            outRom[newCodeOffset++] = 0x3a;         // dec
            outRom[newCodeOffset++] = 0x9f;         // sta
            outRom[newCodeOffset++] = (byte)RamOffsets.STATUSGLOW_STATUS_BYTE_2;
            outRom[newCodeOffset++] = (byte)(RamOffsets.STATUSGLOW_STATUS_BYTE_2 >> 8);
            outRom[newCodeOffset++] = (byte)(RamOffsets.STATUSGLOW_STATUS_BYTE_2 >> 16);
            // Pulls the game's X, saved before tyx, and the Y saved on entry.
            outRom[newCodeOffset++] = 0xfa;         // plx
            outRom[newCodeOffset++] = 0x7a;         // ply
            outRom[newCodeOffset++] = 0x6b;         // rtl

            // common code 
            int COMMON_APPLY_PALETTE = newCodeOffset;
            // COMMON_APPLY_PALETTE: copies the block picked by status byte 2, the palette index
            // and the cycle nibble of $e1b9,x into both buffers. It returns with no change when
            // status byte 1 is zero or when any of $e190 & $20, $e190 & $40 or $e191 & $80 is set.
            outRom[newCodeOffset++] = 0xda;         // phx for x reg saving
            outRom[newCodeOffset++] = 0xc2;         // 16 bit A
            outRom[newCodeOffset++] = 0x20;
            // Same X-to-index conversion as COLLECT_STATUS_FLAGS.
            outRom[newCodeOffset++] = 0x8a;         // txa
            outRom[newCodeOffset++] = 0xeb;         // xba
            outRom[newCodeOffset++] = 0x4a;         // lsr
            outRom[newCodeOffset++] = 0xaa;         // tax
            outRom[newCodeOffset++] = 0xe2;         // 8 bit A
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0xbf;         // lda status
            outRom[newCodeOffset++] = (byte)RamOffsets.STATUSGLOW_STATUS_BYTE_1;
            outRom[newCodeOffset++] = (byte)(RamOffsets.STATUSGLOW_STATUS_BYTE_1 >> 8);
            outRom[newCodeOffset++] = (byte)(RamOffsets.STATUSGLOW_STATUS_BYTE_1 >> 16);
            // Both paths pull the X pushed on entry, so the stack is balanced whether or not the
            // copy runs.
            outRom[newCodeOffset++] = 0xd0;         // bne
            outRom[newCodeOffset++] = 0x02;
            outRom[newCodeOffset++] = 0xfa;         // plx
            outRom[newCodeOffset++] = 0x6b;         // rtl
            outRom[newCodeOffset++] = 0xfa;         // plx
            // All three bne branches land on the rtl ending this block (offsets $10, $09, $02);
            // only when all three bits are clear does bra +1 hop over it.
            outRom[newCodeOffset++] = 0xbd;         // lda $e190,x
            outRom[newCodeOffset++] = 0x90;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0x29;         // and #$20
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0xd0;         // bne
            outRom[newCodeOffset++] = 0x10;
            outRom[newCodeOffset++] = 0xbd;         // lda $e190,x
            outRom[newCodeOffset++] = 0x90;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0x29;         // and #$40
            outRom[newCodeOffset++] = 0x40;
            outRom[newCodeOffset++] = 0xd0;         // bne
            outRom[newCodeOffset++] = 0x09;
            outRom[newCodeOffset++] = 0xbd;         // lda $e191,x
            outRom[newCodeOffset++] = 0x91;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0x29;         // and #$80
            outRom[newCodeOffset++] = 0x80;
            outRom[newCodeOffset++] = 0xd0;         // bne
            outRom[newCodeOffset++] = 0x02;
            outRom[newCodeOffset++] = 0x80;         // bra
            outRom[newCodeOffset++] = 0x01;
            outRom[newCodeOffset++] = 0x6b;         // rtl
            // Y and the game's X are pushed; X becomes the index again and Y gets index*32, the
            // slot in $DF20/$0720.
            outRom[newCodeOffset++] = 0x5a;         // phy
            outRom[newCodeOffset++] = 0xda;         // phx
            outRom[newCodeOffset++] = 0xc2;         // 16 bit A
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0x8a;         // txa
            outRom[newCodeOffset++] = 0xeb;         // xba
            outRom[newCodeOffset++] = 0x4a;         // lsr
            outRom[newCodeOffset++] = 0xaa;         // tax
            outRom[newCodeOffset++] = 0x0a;         // asl x 5
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0xa8;         // tay
            // lda #0 with 16-bit A clears the high byte, so the 8-bit row loaded next is
            // zero-extended for the 16-bit shifts.
            outRom[newCodeOffset++] = 0xa9;         // lda #0
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0xe2;         // 8 bit A
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0xbf;         // lda status
            outRom[newCodeOffset++] = (byte)RamOffsets.STATUSGLOW_STATUS_BYTE_2;
            outRom[newCodeOffset++] = (byte)(RamOffsets.STATUSGLOW_STATUS_BYTE_2 >> 8);
            outRom[newCodeOffset++] = (byte)(RamOffsets.STATUSGLOW_STATUS_BYTE_2 >> 16);
            // row*2 + row = row*3, then nine shifts multiply by 512: row*1536, one row's span in
            // the table (3 × 16 × 32 bytes).
            outRom[newCodeOffset++] = 0x0a;         // asl
            outRom[newCodeOffset++] = 0x18;         // clc
            outRom[newCodeOffset++] = 0x7f;         // adc status
            outRom[newCodeOffset++] = (byte)RamOffsets.STATUSGLOW_STATUS_BYTE_2;
            outRom[newCodeOffset++] = (byte)(RamOffsets.STATUSGLOW_STATUS_BYTE_2 >> 8);
            outRom[newCodeOffset++] = (byte)(RamOffsets.STATUSGLOW_STATUS_BYTE_2 >> 16);
            outRom[newCodeOffset++] = 0xc2;         // 16 bit A
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0x0a;         // asl x 9
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x0a;
            // The stack slot gathers the block offset: row*1536 here, plus index*512 next.
            outRom[newCodeOffset++] = 0x48;         // pha
            outRom[newCodeOffset++] = 0x8a;         // txa
            outRom[newCodeOffset++] = 0x0a;         // asl x 9
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x18;         // clc
            outRom[newCodeOffset++] = 0x63;         // adc $01,s
            outRom[newCodeOffset++] = 0x01;
            outRom[newCodeOffset++] = 0x83;         // sta $01,s
            outRom[newCodeOffset++] = 0x01;
            // pla/plx/pha moves the partial sum past the saved X, so the game's X is in X for the
            // $e1b9,x read and the sum is back on top of the stack.
            outRom[newCodeOffset++] = 0x68;         // pla
            outRom[newCodeOffset++] = 0xfa;         // plx
            outRom[newCodeOffset++] = 0x48;         // pha
            // Adds cycle*32, cycle being the low nibble of $e1b9,x. Example: row 4, index 1, cycle
            // 5 gives 6144 + 512 + 160 = 6816.
            outRom[newCodeOffset++] = 0xbd;         // lda $e1b9,x
            outRom[newCodeOffset++] = 0xb9;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0x29;         // and #$000f
            outRom[newCodeOffset++] = 0x0f;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x0a;         // asl x 5
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x0a;
            outRom[newCodeOffset++] = 0x18;         // clc
            outRom[newCodeOffset++] = 0x63;         // adc $01,s
            outRom[newCodeOffset++] = 0x01;
            outRom[newCodeOffset++] = 0x83;         // sta $01,s
            outRom[newCodeOffset++] = 0x01;
            outRom[newCodeOffset++] = 0x68;         // pla
            // The game's X is pushed again and X takes the block offset for the unrolled copy.
            outRom[newCodeOffset++] = 0xda;         // phx
            outRom[newCodeOffset++] = 0xaa;         // tax

            // copy 16 colors of the glow palette
            for (int color = 0; color < 16; color++)
            {
                // Unrolled: each color gets its own long load from table base + color*2 + X and is
                // stored through Y into the same slot of both buffers, so only X and Y vary at run
                // time.
                int source = PALETTE_ADRESS + color * 2;
                int target1 = 0xdf20 + color * 2;
                int target2 = 0x0720 + color * 2;
                outRom[newCodeOffset++] = 0xbf;     // lda palette,x
                outRom[newCodeOffset++] = (byte)source;
                outRom[newCodeOffset++] = (byte)(source >> 8);
                // Same long-address form as every jsl target: the file offset's bank byte plus
                // 0xC0.
                outRom[newCodeOffset++] = (byte)((source >> 16) + 0xc0);
                outRom[newCodeOffset++] = 0x99;     // sta,y
                outRom[newCodeOffset++] = (byte)target1;
                outRom[newCodeOffset++] = (byte)(target1 >> 8);
                outRom[newCodeOffset++] = 0x99;     // sta,y
                outRom[newCodeOffset++] = (byte)target2;
                outRom[newCodeOffset++] = (byte)(target2 >> 8);
            }

            // 8-bit A again, then the X and Y pushed at the start of the copy are pulled.
            outRom[newCodeOffset++] = 0xe2;         // 8 bit A
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0xfa;         // plx
            outRom[newCodeOffset++] = 0x7a;         // ply
            outRom[newCodeOffset++] = 0x6b;         // rtl

            // apply palette
            outRom[15141] = 0x22;                   // jsl
            // Offset 15141 becomes a jsl to the stub emitted next; the stub begins with its own
            // long call to $C04F7B before any glow logic.
            outRom[15142] = (byte)newCodeOffset;
            outRom[15143] = (byte)(newCodeOffset >> 8);
            outRom[15144] = (byte)((newCodeOffset >> 16) + 0xc0);
            outRom[newCodeOffset++] = 0x22;
            outRom[newCodeOffset++] = 0x7b;
            outRom[newCodeOffset++] = 0x4f;
            outRom[newCodeOffset++] = 0xc0;
            // Only X below $0600 goes on; bcs $0F reaches the rtl for larger X.
            outRom[newCodeOffset++] = 0xe0;         // cpx #$0600
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x06;
            outRom[newCodeOffset++] = 0xb0;         // bcs
            outRom[newCodeOffset++] = 0x0f;
            // The status refresh runs only on calls where the low nibble of $e1b9,x is 0, so
            // status byte 1 advances and the row can change only at those points, not in the
            // middle of a pulse.
            outRom[newCodeOffset++] = 0xbd;         // lda $e1b9,x
            outRom[newCodeOffset++] = 0xb9;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0x29;         // and #$0f
            outRom[newCodeOffset++] = 0x0f;
            outRom[newCodeOffset++] = 0xd0;         // bne
            outRom[newCodeOffset++] = 0x04;
            outRom[newCodeOffset++] = 0x22;
            outRom[newCodeOffset++] = (byte)COLLECT_STATUS_FLAGS;
            outRom[newCodeOffset++] = (byte)(COLLECT_STATUS_FLAGS >> 8);
            outRom[newCodeOffset++] = (byte)((COLLECT_STATUS_FLAGS >> 16) + 0xc0);
            // COMMON_APPLY_PALETTE runs on every call that passes the X check, after any refresh,
            // so status byte 2 is current when it picks the block.
            outRom[newCodeOffset++] = 0x22;
            outRom[newCodeOffset++] = (byte)COMMON_APPLY_PALETTE;
            outRom[newCodeOffset++] = (byte)(COMMON_APPLY_PALETTE >> 8);
            outRom[newCodeOffset++] = (byte)((COMMON_APPLY_PALETTE >> 16) + 0xc0);
            outRom[newCodeOffset++] = 0x6b;         // rtl

            // relic hacks !
            outRom[585051] = 0x22;                  // jsl
            // Each of these jumps covers five bytes with jsl + nop. Its stub does the or-and-store
            // on a status byte itself and, for X below $0600, calls COLLECT_STATUS_FLAGS so mask
            // and row take in the new bit at once. This one sets $40 in $e1b1,x, row 8.
            outRom[585052] = (byte)newCodeOffset;
            outRom[585053] = (byte)(newCodeOffset >> 8);
            outRom[585054] = (byte)((newCodeOffset >> 16) + 0xc0);
            outRom[585055] = 0xea;                  // nop

            outRom[newCodeOffset++] = 0x09;         // ora #$40
            outRom[newCodeOffset++] = 0x40;
            outRom[newCodeOffset++] = 0x9d;         // sta $e1b1,x
            outRom[newCodeOffset++] = 0xb1;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0xe0;         // cpx #$0600
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x06;
            outRom[newCodeOffset++] = 0xb0;         // bcs
            outRom[newCodeOffset++] = 0x04;
            outRom[newCodeOffset++] = 0x22;         // jsl
            outRom[newCodeOffset++] = (byte)COLLECT_STATUS_FLAGS;
            outRom[newCodeOffset++] = (byte)(COLLECT_STATUS_FLAGS >> 8);
            outRom[newCodeOffset++] = (byte)((COLLECT_STATUS_FLAGS >> 16) + 0xc0);
            outRom[newCodeOffset++] = 0x6b;         // rtl

            outRom[585411] = 0x22;                  // jsl
            // This stub sets $10 in $e1b1,x, row 7.
            outRom[585412] = (byte)newCodeOffset;
            outRom[585413] = (byte)(newCodeOffset >> 8);
            outRom[585414] = (byte)((newCodeOffset >> 16) + 0xc0);
            outRom[585415] = 0xea;                  // nop

            outRom[newCodeOffset++] = 0x09;         // ora #$10
            outRom[newCodeOffset++] = 0x10;
            outRom[newCodeOffset++] = 0x9d;         // sta $e1b1,x
            outRom[newCodeOffset++] = 0xb1;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0xe0;         // cpx #$0600
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x06;
            outRom[newCodeOffset++] = 0xb0;         // bcs
            outRom[newCodeOffset++] = 0x04;
            outRom[newCodeOffset++] = 0x22;         // jsl
            outRom[newCodeOffset++] = (byte)COLLECT_STATUS_FLAGS;
            outRom[newCodeOffset++] = (byte)(COLLECT_STATUS_FLAGS >> 8);
            outRom[newCodeOffset++] = (byte)((COLLECT_STATUS_FLAGS >> 16) + 0xc0);
            outRom[newCodeOffset++] = 0x6b;         // rtl

            outRom[582428] = 0x22;                  // jsl
            // This stub ands A with $A4, compares the result with $e190,x and returns without
            // storing or refreshing when they are equal; otherwise it stores and refreshes.
            outRom[582429] = (byte)newCodeOffset;
            outRom[582430] = (byte)(newCodeOffset >> 8);
            outRom[582431] = (byte)((newCodeOffset >> 16) + 0xc0);
            outRom[582432] = 0xea;                  // nop
            
            outRom[newCodeOffset++] = 0x25;         // and $a4
            outRom[newCodeOffset++] = 0xa4;
            outRom[newCodeOffset++] = 0xdd;         // cmp $e190,x
            outRom[newCodeOffset++] = 0x90;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0xd0;         // bne
            outRom[newCodeOffset++] = 0x01;
            outRom[newCodeOffset++] = 0x6b;         // rtl
            outRom[newCodeOffset++] = 0x9d;         // sta $e190,x
            outRom[newCodeOffset++] = 0x90;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0xe0;         // cpx #$0600
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x06;
            outRom[newCodeOffset++] = 0xb0;         // bcs
            outRom[newCodeOffset++] = 0x12;
            // $98 and $A4 are saved across COLLECT_STATUS_FLAGS, which overwrites them. The pushes
            // and pulls balance only with 16-bit A on entry; the rep after the call is needed
            // because that routine returns with 8-bit A. bcs $12 skips these 18 bytes to the rtl.
            outRom[newCodeOffset++] = 0xa5;         // lda $98
            outRom[newCodeOffset++] = 0x98;
            outRom[newCodeOffset++] = 0x48;         // pha
            outRom[newCodeOffset++] = 0xa5;         // lda $a4
            outRom[newCodeOffset++] = 0xa4;
            outRom[newCodeOffset++] = 0x48;         // pha
            outRom[newCodeOffset++] = 0x22;         // jsl
            outRom[newCodeOffset++] = (byte)COLLECT_STATUS_FLAGS;
            outRom[newCodeOffset++] = (byte)(COLLECT_STATUS_FLAGS >> 8);
            outRom[newCodeOffset++] = (byte)((COLLECT_STATUS_FLAGS >> 16) + 0xc0);
            outRom[newCodeOffset++] = 0xc2;         // 16 bit A
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0x68;         // pla
            outRom[newCodeOffset++] = 0x85;         // sta $a4
            outRom[newCodeOffset++] = 0xa4;
            outRom[newCodeOffset++] = 0x68;         // pla
            outRom[newCodeOffset++] = 0x85;         // sta $98
            outRom[newCodeOffset++] = 0x98;
            outRom[newCodeOffset++] = 0x6b;         // rtl

            outRom[584521] = 0x22;                  // jsl
            // This stub sets $02 in $e1b0,x (row 4); christmasMode decides whether it also sets
            // $04 in $e190,x.
            outRom[584522] = (byte)newCodeOffset;
            outRom[584523] = (byte)(newCodeOffset >> 8);
            outRom[584524] = (byte)((newCodeOffset >> 16) + 0xc0);
            outRom[584525] = 0xea;                  // nop

            if(christmasMode)                       // xmas
            {
                // The christmasMode variant also ors $04 into $e190,x, the bit mapped to row 0, so
                // rows 0 and 4 both count as active.
                outRom[newCodeOffset++] = 0x09;         // ora #$02
                outRom[newCodeOffset++] = 0x02;
                outRom[newCodeOffset++] = 0x9d;         // sta $e1b0,x
                outRom[newCodeOffset++] = 0xb0;
                outRom[newCodeOffset++] = 0xe1;
                outRom[newCodeOffset++] = 0xbd;         // lda $e190,x
                outRom[newCodeOffset++] = 0x90;
                outRom[newCodeOffset++] = 0xe1;
                outRom[newCodeOffset++] = 0x09;         // ora #$04
                outRom[newCodeOffset++] = 0x04;
                outRom[newCodeOffset++] = 0x9d;         // sta $e190,x
                outRom[newCodeOffset++] = 0x90;
                outRom[newCodeOffset++] = 0xe1;
            }
            else
            {
                outRom[newCodeOffset++] = 0x09;         // ora #$02
                outRom[newCodeOffset++] = 0x02;
                outRom[newCodeOffset++] = 0x9d;         // sta $e1b0,x
                outRom[newCodeOffset++] = 0xb0;
                outRom[newCodeOffset++] = 0xe1;
            }

            outRom[newCodeOffset++] = 0xe0;         // cpx #$0600
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x06;
            outRom[newCodeOffset++] = 0xb0;         // bcs
            outRom[newCodeOffset++] = 0x04;
            outRom[newCodeOffset++] = 0x22;         // jsl
            outRom[newCodeOffset++] = (byte)COLLECT_STATUS_FLAGS;
            outRom[newCodeOffset++] = (byte)(COLLECT_STATUS_FLAGS >> 8);
            outRom[newCodeOffset++] = (byte)((COLLECT_STATUS_FLAGS >> 16) + 0xc0);
            outRom[newCodeOffset++] = 0x6b;         // rtl

            outRom[584466] = 0x22;                  // jsl
            // This stub sets $14 in $e1b0,x, row 5.
            outRom[584467] = (byte)newCodeOffset;
            outRom[584468] = (byte)(newCodeOffset >> 8);
            outRom[584469] = (byte)((newCodeOffset >> 16) + 0xc0);
            outRom[584470] = 0xea;                  // nop

            outRom[newCodeOffset++] = 0x09;         // ora #$14
            outRom[newCodeOffset++] = 0x14;
            outRom[newCodeOffset++] = 0x9d;         // sta $e1b0,x
            outRom[newCodeOffset++] = 0xb0;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0xe0;         // cpx #$0600
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x06;
            outRom[newCodeOffset++] = 0xb0;         // bcs
            outRom[newCodeOffset++] = 0x04;
            outRom[newCodeOffset++] = 0x22;         // jsl
            outRom[newCodeOffset++] = (byte)COLLECT_STATUS_FLAGS;
            outRom[newCodeOffset++] = (byte)(COLLECT_STATUS_FLAGS >> 8);
            outRom[newCodeOffset++] = (byte)((COLLECT_STATUS_FLAGS >> 16) + 0xc0);
            outRom[newCodeOffset++] = 0x6b;         // rtl

            outRom[584899] = 0x22;                  // jsl
            // This stub sets $48 in $e1b0,x, row 6.
            outRom[584900] = (byte)newCodeOffset;
            outRom[584901] = (byte)(newCodeOffset >> 8);
            outRom[584902] = (byte)((newCodeOffset >> 16) + 0xc0);
            outRom[584903] = 0xea;                  // nop

            outRom[newCodeOffset++] = 0x09;         // ora #$48
            outRom[newCodeOffset++] = 0x48;
            outRom[newCodeOffset++] = 0x9d;         // sta $e1b0,x
            outRom[newCodeOffset++] = 0xb0;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0xe0;         // cpx #$0600
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x06;
            outRom[newCodeOffset++] = 0xb0;         // bcs
            outRom[newCodeOffset++] = 0x04;
            outRom[newCodeOffset++] = 0x22;         // jsl
            outRom[newCodeOffset++] = (byte)COLLECT_STATUS_FLAGS;
            outRom[newCodeOffset++] = (byte)(COLLECT_STATUS_FLAGS >> 8);
            outRom[newCodeOffset++] = (byte)((COLLECT_STATUS_FLAGS >> 16) + 0xc0);
            outRom[newCodeOffset++] = 0x6b;         // rtl

            outRom[584932] = 0x22;                  // jsl
            // ora $a4 takes direct-page $A4 as it is on entry, before COLLECT_STATUS_FLAGS
            // rewrites it; the result goes to $e1ae,x, whose high nibble maps to row 3.
            outRom[584933] = (byte)newCodeOffset;
            outRom[584934] = (byte)(newCodeOffset >> 8);
            outRom[584935] = (byte)((newCodeOffset >> 16) + 0xc0);
            outRom[584936] = 0xea;                  // nop

            outRom[newCodeOffset++] = 0x05;         // ora $a4
            outRom[newCodeOffset++] = 0xa4;
            outRom[newCodeOffset++] = 0x9d;         // sta $e1ae,x
            outRom[newCodeOffset++] = 0xae;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0xe0;         // cpx #$0600
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x06;
            outRom[newCodeOffset++] = 0xb0;         // bcs
            outRom[newCodeOffset++] = 0x04;
            outRom[newCodeOffset++] = 0x22;         // jsl
            outRom[newCodeOffset++] = (byte)COLLECT_STATUS_FLAGS;
            outRom[newCodeOffset++] = (byte)(COLLECT_STATUS_FLAGS >> 8);
            outRom[newCodeOffset++] = (byte)((COLLECT_STATUS_FLAGS >> 16) + 0xc0);
            outRom[newCodeOffset++] = 0x6b;         // rtl

            outRom[584494] = 0x22;                  // jsl
            // This stub sets $01 in $e1b0,x, row 9.
            outRom[584495] = (byte)newCodeOffset;
            outRom[584496] = (byte)(newCodeOffset >> 8);
            outRom[584497] = (byte)((newCodeOffset >> 16) + 0xc0);
            outRom[584498] = 0xea;                  // nop

            outRom[newCodeOffset++] = 0x09;         // ora #$01
            outRom[newCodeOffset++] = 0x01;
            outRom[newCodeOffset++] = 0x9d;         // sta $e1b0,x
            outRom[newCodeOffset++] = 0xb0;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0xe0;         // cpx #$0600
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x06;
            outRom[newCodeOffset++] = 0xb0;         // bcs
            outRom[newCodeOffset++] = 0x04;
            outRom[newCodeOffset++] = 0x22;         // jsl
            outRom[newCodeOffset++] = (byte)COLLECT_STATUS_FLAGS;
            outRom[newCodeOffset++] = (byte)(COLLECT_STATUS_FLAGS >> 8);
            outRom[newCodeOffset++] = (byte)((COLLECT_STATUS_FLAGS >> 16) + 0xc0);
            outRom[newCodeOffset++] = 0x6b;         // rtl

            outRom[26927] = 0x22;                   // jsl 
            // Six bytes become jsl + two nops. The stub reloads all three base palettes into both
            // buffers and ends by storing 1 to $1826.
            outRom[26928] = (byte)newCodeOffset;
            outRom[26929] = (byte)(newCodeOffset >> 8);
            outRom[26930] = (byte)((newCodeOffset >> 16) + 0xc0);
            outRom[26931] = 0xea;
            outRom[26932] = 0xea;

            // php and rep #$10 force 16-bit X for the 0..$20 index; plp later returns the caller's
            // register widths.
            outRom[newCodeOffset++] = 0xda;         // phx + php + 16 bit X + ldx 0
            outRom[newCodeOffset++] = 0x08;
            outRom[newCodeOffset++] = 0xc2;
            outRom[newCodeOffset++] = 0x10;
            outRom[newCodeOffset++] = 0xa2;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x00;

            // Three loops copy 32 bytes each in 2-byte steps from sources 30 bytes apart ($C81EFE,
            // $C81F1C, $C81F3A) into slots 32 bytes apart ($DF20/$0720, $DF40/$0740, $DF60/$0760),
            // the layout RESTORE_PALETTE uses for indices 0, 1 and 2.
            outRom[newCodeOffset++] = 0xbf;         // loop: lda $c81efe,x
            outRom[newCodeOffset++] = 0xfe;
            outRom[newCodeOffset++] = 0x1e;
            outRom[newCodeOffset++] = 0xc8;
            outRom[newCodeOffset++] = 0x9d;         // sta $df20,x
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0xdf;
            outRom[newCodeOffset++] = 0x9d;         // sta $0720,x
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0x07;
            outRom[newCodeOffset++] = 0xe8;         // inx
            outRom[newCodeOffset++] = 0xe8;
            outRom[newCodeOffset++] = 0xe0;         // cpx #$0020
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0x00;
            // bcc $EF is −17, back to the lda.
            outRom[newCodeOffset++] = 0x90;         // bcc loop
            outRom[newCodeOffset++] = 0xef;

            outRom[newCodeOffset++] = 0xa2;         // ldx 0
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0xbf;         // loop: lda $c81f1c,x
            outRom[newCodeOffset++] = 0x1c;
            outRom[newCodeOffset++] = 0x1f;
            outRom[newCodeOffset++] = 0xc8;
            outRom[newCodeOffset++] = 0x9d;         // sta $df40,x
            outRom[newCodeOffset++] = 0x40;
            outRom[newCodeOffset++] = 0xdf;
            outRom[newCodeOffset++] = 0x9d;         // sta $0740,x
            outRom[newCodeOffset++] = 0x40;
            outRom[newCodeOffset++] = 0x07;
            outRom[newCodeOffset++] = 0xe8;         // inx
            outRom[newCodeOffset++] = 0xe8;
            outRom[newCodeOffset++] = 0xe0;         // cpx #$0020
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x90;         // bcc loop
            outRom[newCodeOffset++] = 0xef;

            outRom[newCodeOffset++] = 0xa2;         // ldx 0
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0xbf;         // loop: lda $c81f3a,x
            outRom[newCodeOffset++] = 0x3a;
            outRom[newCodeOffset++] = 0x1f;
            outRom[newCodeOffset++] = 0xc8;
            outRom[newCodeOffset++] = 0x9d;         // sta $df60,x
            outRom[newCodeOffset++] = 0x60;
            outRom[newCodeOffset++] = 0xdf;
            outRom[newCodeOffset++] = 0x9d;         // sta $0760,x
            outRom[newCodeOffset++] = 0x60;
            outRom[newCodeOffset++] = 0x07;
            outRom[newCodeOffset++] = 0xe8;         // inx
            outRom[newCodeOffset++] = 0xe8;
            outRom[newCodeOffset++] = 0xe0;         // cpx #$0020
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x90;         // bcc loop
            outRom[newCodeOffset++] = 0xef;

            outRom[newCodeOffset++] = 0x28;         // plp
            outRom[newCodeOffset++] = 0xfa;         // plx
            // The immediate is three bytes, so this takes A to be 16-bit once plp has restored the
            // caller's flags.
            outRom[newCodeOffset++] = 0xa9;         // lda #$0001
            outRom[newCodeOffset++] = 0x01;
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x8d;         // sta $1826
            outRom[newCodeOffset++] = 0x26;
            outRom[newCodeOffset++] = 0x18;
            outRom[newCodeOffset++] = 0x6b;         // rtl

            //copy original code
            int ORIGINAL_CODE = newCodeOffset;
            // Copies the 53 bytes at 121101..121153 into the new area so the stub below can reach
            // them with jsl; each byte equal to 0x60 becomes 0x6b so the copy returns with rtl to
            // the long call.
            for (int i = 121101; i <= 121153; i++)
            {
                byte replacement = outRom[i];
                if (replacement == 0x60)        // rts
                    replacement = 0x6b;         // rtl
                outRom[newCodeOffset++] = replacement;
            }

            outRom[117316] = 0x22;                  // jsl
            // Eight bytes at 117316 become jsl + four nops.
            outRom[117317] = (byte)newCodeOffset;
            outRom[117318] = (byte)(newCodeOffset >> 8);
            outRom[117319] = (byte)((newCodeOffset >> 16) + 0xc0);
            outRom[117320] = 0xea;                  // nop
            outRom[117321] = 0xea;
            outRom[117322] = 0xea;                  // nop
            outRom[117323] = 0xea;

            // A is saved at 16 bits, and X too, so both come back exactly on each of the three
            // exits.
            outRom[newCodeOffset++] = 0xc2;         // 16 bit A
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0x48;         // pha
            outRom[newCodeOffset++] = 0xda;         // phx
            // X at or above $0600: restore X and A, or $88 into A, store it to $e100,x and run the
            // copy at ORIGINAL_CODE. bcc $0E skips these 14 bytes to label2.
            outRom[newCodeOffset++] = 0xe0;         // cpx
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0x06;
            outRom[newCodeOffset++] = 0x90;         // bcc label2
            outRom[newCodeOffset++] = 0x0e;
            outRom[newCodeOffset++] = 0xfa;         // plx
            outRom[newCodeOffset++] = 0x68;         // pla
            outRom[newCodeOffset++] = 0xe2;         // 8 bit A
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0x09;         // ora #$88
            outRom[newCodeOffset++] = 0x88;
            outRom[newCodeOffset++] = 0x9d;         // sta $e100,x
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0x22;         // jsl to original code 
            outRom[newCodeOffset++] = (byte)ORIGINAL_CODE;
            outRom[newCodeOffset++] = (byte)(ORIGINAL_CODE >> 8);
            outRom[newCodeOffset++] = (byte)((ORIGINAL_CODE >> 16) + 0xc0);
            outRom[newCodeOffset++] = 0x6b;         // rtl

            // Below $0600 that same 14-byte sequence runs only when status byte 1 for this index
            // is zero.
            outRom[newCodeOffset++] = 0x8a;         // label2: txa
            outRom[newCodeOffset++] = 0xeb;         // xba
            outRom[newCodeOffset++] = 0x4a;         // lsr
            outRom[newCodeOffset++] = 0xaa;         // tax
            outRom[newCodeOffset++] = 0xe2;         // 8 bit A
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0xbf;         // lda status
            outRom[newCodeOffset++] = (byte)RamOffsets.STATUSGLOW_STATUS_BYTE_1;
            outRom[newCodeOffset++] = (byte)(RamOffsets.STATUSGLOW_STATUS_BYTE_1 >> 8);
            outRom[newCodeOffset++] = (byte)(RamOffsets.STATUSGLOW_STATUS_BYTE_1 >> 16);
            // rep #$20 changes only the M flag, so the bne still tests the zero flag from the
            // status load.
            outRom[newCodeOffset++] = 0xc2;         // 16 bit A
            outRom[newCodeOffset++] = 0x20;
            // bne $0E jumps over the 14-byte path to the exit that restores X and A and returns
            // without the $88 store or the copied routine.
            outRom[newCodeOffset++] = 0xd0;         // bne
            outRom[newCodeOffset++] = 0x0e;
            outRom[newCodeOffset++] = 0xfa;         // plx
            outRom[newCodeOffset++] = 0x68;         // pla
            outRom[newCodeOffset++] = 0xe2;         // 8 bit A
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0x09;         // ora #$88
            outRom[newCodeOffset++] = 0x88;
            outRom[newCodeOffset++] = 0x9d;         // sta $e100,x
            outRom[newCodeOffset++] = 0x00;
            outRom[newCodeOffset++] = 0xe1;
            outRom[newCodeOffset++] = 0x22;         // jsl to original code 
            outRom[newCodeOffset++] = (byte)ORIGINAL_CODE;
            outRom[newCodeOffset++] = (byte)(ORIGINAL_CODE >> 8);
            outRom[newCodeOffset++] = (byte)((ORIGINAL_CODE >> 16) + 0xc0);
            outRom[newCodeOffset++] = 0x6b;         // rtl
            outRom[newCodeOffset++] = 0xfa;         // plx
            outRom[newCodeOffset++] = 0x68;         // pla
            outRom[newCodeOffset++] = 0xe2;         // 8 bit A
            outRom[newCodeOffset++] = 0x20;
            outRom[newCodeOffset++] = 0x6b;         // rtl
        }


    }

}
