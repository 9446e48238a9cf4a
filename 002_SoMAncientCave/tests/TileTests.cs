/*
 * Checks the SNES graphics helpers: conversion between 15-bit colour words and 8-bit RGB, tile
 * encoders and decoders for 4, 3 and 2 bits per pixel and a linear form, and drawing a tile onto a
 * Graphics or a raw BGR buffer. Round trips use pattern, whose 64 indices vary so every bit plane
 * holds both values, while small hand-built byte arrays pin down the exact bit layout. The drawing
 * tests share a three-colour palette and a tile with only its first two pixels set. They paint
 * over a lime background so untouched pixels stay recognisable.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using Someditc;
using Xunit;

namespace SoMAncientCave.Tests
{
    public class TileTests
    {
        [Fact]
        public void palette_readsAndWritesFifteenBitColoursAndTheTopBit()
        {
            byte[] raw = new byte[32];
            raw[0] = 0xFF; raw[1] = 0x7F; // white
            raw[2] = 0x1F; raw[3] = 0x80; // red, top bit set
            raw[4] = 0xE0; raw[5] = 0x03; // green
            raw[6] = 0x00; raw[7] = 0x7C; // blue
            SNESPalette palette = new SNESPalette();
            // Each colour word is low byte first, with red in bits 0-4, green in 5-9 and blue in
            // 10-14; each 5-bit channel becomes the channel times 8, so 0x03E0 gives green 31,
            // which becomes 248, and bit 15 goes to otherBit.
            palette.FromRawData(raw);

            Assert.Equal(new byte[] { 248, 248, 248, 248, 0, 0, 0, 248, 0, 0, 0, 248 }, palette.Serialize().Take(12));
            Assert.Equal(new[] { false, true, false, false }, palette.otherBit.Take(4));
            Assert.Equal(raw, palette.ToRawData());

            // Serialize carries only the RGB bytes, so the copy gets the colours but loses red's
            // top bit.
            SNESPalette copy = SNESPalette.DeSerialize(palette.Serialize());
            Assert.Equal(palette.data, copy.data);
            Assert.False(copy.otherBit[1]);
        }

        /// <summary>
        /// Index i becomes (i * 7 + i / 8) &amp; mask; for example i = 9 gives 64 &amp; 15 = 0. A
        /// mask of 15 fills four planes and a mask of 7 fills three.
        /// </summary>
        private static SNESTile pattern(int mask)
        {
            SNESTile tile = new SNESTile();
            tile.setData(Enumerable.Range(0, 64).Select(i => (byte)((i * 7 + i / 8) & mask)).ToArray());
            return tile;
        }

        /// <summary>
        /// Runs a writer over an in-memory stream and returns every byte it wrote.
        /// </summary>
        private static byte[] written(System.Action<BinaryWriter> write)
        {
            MemoryStream stream = new MemoryStream();
            write(new BinaryWriter(stream));
            return stream.ToArray();
        }

        [Fact]
        public void fourBppCodecs_writeAndReadBackTilesAndRows()
        {
            SNESTile tile = pattern(15);
            byte[] packed = SNESTile.To4BppData(tile);
            Assert.Equal(tile.data, SNESTile.LoadSingleTile4bppBuffer(packed).data);

            byte[] rom = new byte[0x1000];
            SNESTile.WriteTile4bpp(rom, 0x100, tile);
            Assert.Equal(packed, rom.Skip(0x100).Take(32));
            Assert.Equal(tile.data, SNESTile.LoadTile4bpp(rom, 0x100).data);

            // Each copy carries its own position as pixel 0, so a decoder that swapped or repeated
            // tiles would fail; 16 tiles of 32 bytes make 512.
            SNESTile[] row = Enumerable.Range(0, 16).Select(t => { SNESTile c = tile.copy(); c.data[0] = (byte)t; return c; }).ToArray();
            byte[] rowData = written(w => SNESTile.WriteTileRow4bpp(w, row));
            Assert.Equal(512, rowData.Length);
            rowData.CopyTo(rom, 0x200);
            Assert.All(Enumerable.Range(0, 16), t =>
            {
                Assert.Equal(row[t].data, SNESTile.LoadTileRow4bpp(rom, 0x200)[t].data);
                Assert.Equal(row[t].data, SNESTile.LoadTileRow4bppBuffer(rowData)[t].data);
            });

            // planes 0 and 1 of row 0 in bytes 0 and 1, planes 2 and 3 in bytes 16 and 17
            byte[] known = new byte[32];
            known[0] = 0x80;
            known[1] = 0x80;
            known[17] = 0x01;
            known[18] = 0x40;
            // Bit 7 is the leftmost pixel. Bytes 0 and 1 set both low planes of pixel 0, giving 3.
            // Bit 0 of byte 17 is plane 3 of row 0's last pixel, giving 8. Bit 6 of byte 18 is
            // plane 2 of row 1's second pixel, index 9, giving 4.
            SNESTile decoded = SNESTile.LoadTile4bpp(known, 0);
            Assert.Equal(3, decoded.data[0]);
            Assert.Equal(8, decoded.data[7]);
            Assert.Equal(4, decoded.data[8 + 1]);
            Assert.Equal(3, decoded.data.Count(b => b != 0));
        }

        [Fact]
        public void threeBppCodecs_writeAndReadBackTilesAndRows()
        {
            SNESTile tile = pattern(7);
            // Only the last pixel varies per tile, held to three bits; a row of 16 tiles at 24
            // bytes each is 384.
            SNESTile[] row = Enumerable.Range(0, 16).Select(t => { SNESTile c = tile.copy(); c.data[63] = (byte)(t & 7); return c; }).ToArray();
            byte[] rowData = written(w => SNESTile.WriteTileRow3bpp(w, row));
            Assert.Equal(384, rowData.Length);
            byte[] rom = new byte[0x400];
            rowData.CopyTo(rom, 0x10);
            Assert.All(Enumerable.Range(0, 16), t =>
            {
                Assert.Equal(row[t].data, SNESTile.LoadTileRow3bpp(rom, 0x10)[t].data);
                Assert.Equal(row[t].data, SNESTile.LoadTileRow3bppBuffer(rowData)[t].data);
            });
            // plane 2 of row 3 is byte 16 + 3
            byte[] known = new byte[24];
            known[19] = 0x80;
            // The 360 zero bytes fill out a full 384-byte row; bit 7 of byte 19 sets pixel 0 of
            // row 3, index 24, to 4.
            Assert.Equal(4, SNESTile.LoadTileRow3bppBuffer(known.Concat(new byte[360]).ToArray())[0].data[3 * 8]);

            // Encoding a four-bit pattern keeps only three planes, so it decodes to the mask-7
            // tile.
            byte[] planar = SNESTile.To3BPPPlanar(pattern(15));
            Assert.Equal(tile.data, SNESTile.LoadTile3BPPPlanar(planar).data);
            Assert.Equal(tile.data, SNESTile.LoadTile3bppCompressed(new byte[5].Concat(planar).ToArray(), 5).data);
            // row 1's three planes are bytes 3, 4 and 5
            Assert.Equal(new byte[] { 1, 2, 4, 0 }, SNESTile.LoadTile3bppCompressed(new byte[] { 0, 0, 0, 0x80, 0x40, 0x20 }.Concat(new byte[18]).ToArray(), 0).data.Skip(8).Take(4));
        }

        [Fact]
        public void twoBppAndLinearCodecs_decodeKnownBytes()
        {
            // bitTest counts from the top: position 0 is 0x80 and position 7 is 0x01.
            Assert.True(SNESTile.bitTest(0x80, 0));
            Assert.True(SNESTile.bitTest(0x01, 7));
            Assert.False(SNESTile.bitTest(0x80, 7));

            byte[] twoBpp = new byte[17];
            twoBpp[1] = 0x9C; // 10 01 11 00
            // Reading starts at offset 1, and each pixel takes two adjacent bits with the first as
            // its low bit: 10 gives 1, 01 gives 2, 11 gives 3.
            Assert.Equal(new byte[] { 1, 2, 3, 0 }, SNESTile.LoadTile2BPPPlanar(twoBpp, 1).data.Take(4));

            byte[] linear = new byte[40];
            linear[4] = 0x21;
            // Four bits per pixel, low nibble first: 0x21 gives pixel 1 then pixel 2.
            SNESTile tile = SNESTile.LoadTileLinear(linear, 4);
            Assert.Equal(new byte[] { 1, 2, 0 }, tile.data.Take(3));

            SNESTile full = pattern(15);
            MemoryStream stream = new MemoryStream(new byte[40]);
            // Writes 32 bytes for the 64 pixels starting at byte 6 of the 40-byte stream, then
            // reads them back from the same place.
            SNESTile.SaveTileLinear(new BinaryWriter(stream), 6, full);
            Assert.Equal(full.data, SNESTile.LoadTileLinear(stream.ToArray(), 6).data);

            // copy must give the tile its own pixel array, so changing the copy leaves the
            // original alone.
            SNESTile copy = full.copy();
            copy.data[0] = 99;
            Assert.NotEqual(99, full.data[0]);
            Assert.Equal(full.data, SNESTile.DeSerialize(full.Serialize()).data);
        }

        private static SNESPalette drawPalette()
        {
            SNESPalette palette = new SNESPalette();
            palette.data[0, 2] = 248;                          // 0: blue
            palette.data[1, 0] = 248;                          // 1: red
            palette.data[2, 0] = palette.data[2, 1] = palette.data[2, 2] = 248; // 2: white
            return palette;
        }

        /// <summary>
        /// Only pixels 0 and 1 of row 0 are set, to red and white; all the rest are index 0.
        /// </summary>
        private static SNESTile drawTile()
        {
            SNESTile tile = new SNESTile();
            tile.data[0] = 1;
            tile.data[1] = 2;
            return tile;
        }

        private static Bitmap draw(System.Action<Graphics> action)
        {
            Bitmap target = new Bitmap(32, 32);
            using (Graphics g = Graphics.FromImage(target))
            {
                g.Clear(Color.Lime);
                action(g);
            }
            return target;
        }

        private static void assertPixel(Bitmap b, int x, int y, int r, int g, int bl)
        {
            Color c = b.GetPixel(x, y);
            Assert.Equal(new[] { r, g, bl }, new[] { (int)c.R, (int)c.G, (int)c.B });
        }

        [Fact]
        public void draw_paintsZoomedPixelsWithTransparencyHighlightAndMirrors()
        {
            SNESPalette p = drawPalette();
            SNESTile tile = drawTile();

            // The position is multiplied by the zoom, so x 1 at zoom 2 puts pixel 0 at columns 2-3
            // and pixel 1 at 4-5, while index 0 at column 6 is left lime.
            Bitmap zoomed = draw(g => tile.Draw(1, 0, 2, g, p, false, false));
            assertPixel(zoomed, 2, 0, 248, 0, 0);
            assertPixel(zoomed, 3, 1, 248, 0, 0);
            assertPixel(zoomed, 4, 1, 248, 248, 248);
            assertPixel(zoomed, 6, 0, 0, 255, 0);
            assertPixel(zoomed, 1, 0, 0, 255, 0);

            // With both flags set, index 0 at x 2 is painted as well; pixels 0 and 2 come out
            // (0,32,64) and the white pixel (192,212,255) instead of their palette colours.
            Bitmap index0 = draw(g => tile.Draw(0, 0, 1, g, p, true, true));
            assertPixel(index0, 0, 0, 0, 32, 64);
            assertPixel(index0, 1, 0, 192, 212, 255);
            assertPixel(index0, 2, 0, 0, 32, 64);

            // An integer here names the index left transparent: 2 skips the white pixel, and index
            // 0 is painted blue.
            Bitmap skip2 = draw(g => tile.Draw(0, 0, 1, g, p, 2, false));
            assertPixel(skip2, 0, 0, 248, 0, 0);
            assertPixel(skip2, 1, 0, 0, 255, 0);
            assertPixel(skip2, 2, 0, 0, 0, 248);

            // With both mirrors at zoom 2, pixel 0 lands at (7,7), drawn from 14, and pixel 1
            // lands at (6,7), drawn from column 12.
            Bitmap mirrored = draw(g => tile.Draw(0, 0, 2, g, p, 0, true, true, true));
            assertPixel(mirrored, 14, 14, 0, 32, 64);
            assertPixel(mirrored, 12, 15, 192, 212, 255);
            assertPixel(mirrored, 0, 0, 0, 255, 0);

            // DrawXMirror at x 1 flips the row: pixel 0 goes to column 1 + 7 = 8 and pixel 1 to
            // column 7.
            Bitmap xMirror = draw(g => tile.DrawXMirror(1, 1, 1, g, p, false, false));
            assertPixel(xMirror, 8, 1, 248, 0, 0);
            assertPixel(xMirror, 7, 1, 248, 248, 248);
            assertPixel(xMirror, 1, 1, 0, 255, 0);
        }

        [Fact]
        public void drawToBuffer_writesBgrPixelsAndClipsAtTheEdge()
        {
            // A 10 by 4 buffer at three bytes per pixel, filled with 7 so untouched bytes stand
            // out.
            byte[] buffer = Enumerable.Repeat((byte)7, 10 * 4 * 3).ToArray();
            drawTile().DrawToBuffer(6, 3, buffer, 10, 4, drawPalette(), false, true);

            // mirrored: index 1 at column 6 + 7 and index 2 at 6 + 6 fall off; nothing else but
            // index 0 remains in row 3
            Assert.True(buffer.All(b => b == 7));

            // Unmirrored at column 2 with index 0 drawn, row 3 gets red, white and blue as bytes
            // in blue, green, red order, while row 2 above the tile stays 7.
            drawTile().DrawToBuffer(2, 3, buffer, 10, 4, drawPalette(), true, false);
            Assert.Equal(new byte[] { 0, 0, 248, 248, 248, 248, 248, 0, 0 }, buffer.Skip((3 * 10 + 2) * 3).Take(9));
            Assert.Equal(7, buffer[(2 * 10 + 2) * 3]);
        }
    }
}
