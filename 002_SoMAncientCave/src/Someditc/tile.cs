/*
 * Converts 8×8 tile graphics and 16-colour palettes between packed byte layouts and plain
 * in-memory arrays, and renders tiles for display. SNESPalette turns 15-bit colour words into
 * 8-bit RGB triples and back. SNESTile holds one palette index per pixel; its static loaders build
 * tiles from 4bpp, 3bpp, 2-bit and nibble-packed bytes, and its writers pack them again. The Draw
 * methods read a palette's RGB table and paint a tile either onto a GDI+ Graphics, scaled by an
 * integer factor, or into a raw 3-bytes-per-pixel buffer.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Someditc
{
    /// <summary>
    /// Palette of 16 colours kept as 8-bit RGB, with one extra flag per entry taken from the top
    /// bit of each 15-bit colour word.
    /// </summary>
    public class SNESPalette
    {
        /// <summary>
        /// Indexed [colour, channel] with channel 0 = red, 1 = green, 2 = blue; after FromRawData
        /// each value is a multiple of 8 from 0 to 248.
        /// </summary>
        public byte[,] data = new byte[16, 3];
        /// <summary>
        /// Holds bit 7 of each colour's high byte, which the 15-bit colour itself does not use;
        /// ToRawData puts it back so the word round-trips unchanged.
        /// </summary>
        public bool[] otherBit = new bool[16];

        /// <summary>
        /// Reads 16 little-endian 16-bit words, so inData must hold at least 32 bytes. Each word
        /// packs red in bits 0–4, green in bits 5–9 and blue in bits 10–14.
        /// </summary>
        public void FromRawData(byte[] inData)
        {
            for (int i = 0; i < 16; i++)
            {
                byte ld = inData[i * 2];
                byte hd = inData[i * 2 + 1];

                byte r = (byte)(ld & 0x1F);
                // Green straddles both bytes: three bits from the top of the low byte and two from
                // the bottom of the high byte. For ld = 0xE0 and hd = 0x03 that is 7 + (3 << 3) =
                // 31.
                byte g = (byte)((ld >> 5) + ((hd & 0x3) << 3));
                byte b = (byte)((hd >> 2) & 0x1F);

                // Multiplying the 5-bit channels by 8 spreads 0–31 onto 0–248, so full intensity
                // becomes 248, not 255.
                data[i, 0] = (byte)(r * 8);
                data[i, 1] = (byte)(g * 8);
                data[i, 2] = (byte)(b * 8);

                otherBit[i] = (hd & 0x80) > 0;
            }
        }

        /// <summary>
        /// Inverse of FromRawData, producing 32 bytes. Dividing by 8 drops the low three bits, so a
        /// channel set to 250 is stored as 31 and reads back as 248.
        /// </summary>
        public byte[] ToRawData()
        {
            byte[] outData = new byte[32];

            for (int i = 0; i < 16; i++)
            {
                // Shift binds tighter than |, so green's low three bits land in bits 5–7. The byte
                // cast drops green's upper two bits here; the next line stores them.
                outData[i * 2] = (byte)(data[i, 0] / 8 | (data[i, 1] / 8) << 5);
                // Green's top two bits go to bits 0–1 and blue to bits 2–6. A channel value of at
                // most 255 gives at most 31, so bit 7 stays clear for otherBit.
                outData[i * 2 + 1] = (byte)((data[i, 1] / 8) >> 3 | (data[i, 2] / 8) << 2);

                if (otherBit[i])
                {
                    outData[i * 2 + 1] = (byte)(outData[i * 2 + 1] | 0x80);
                }
            }

            return outData;
        }

        /// <summary>
        /// Produces 48 bytes of R,G,B triples in entry order. The otherBit flags are not part of
        /// this layout.
        /// </summary>
        public byte[] Serialize()
        {
            byte[] result;

            result = new byte[sizeof(byte) * 16 * 3];

            for (int i = 0; i < 16; i++)
            {
                result[i * 3] = data[i, 0];
                result[i * 3 + 1] = data[i, 1];
                result[i * 3 + 2] = data[i, 2];
            }

            return result;
        }

        /// <summary>
        /// Reads the 48-byte triple layout written by Serialize; the new palette's otherBit entries
        /// keep their default false.
        /// </summary>
        public static SNESPalette DeSerialize(byte[] data)
        {
            SNESPalette result;
            result = new SNESPalette();

            for (int i = 0; i < 16; i++)
            {
                result.data[i, 0] = data[i * 3];
                result.data[i, 1] = data[i * 3 + 1];
                result.data[i, 2] = data[i * 3 + 2];
            }

            return result;
        }
    }

    /// <summary>
    /// One 8×8 tile stored as 64 palette indices, plus the converters between that form and packed
    /// tile bytes.
    /// </summary>
    public class SNESTile
    {
        /// <summary>
        /// Row-major, so pixel (x, y) is data[y * 8 + x]. The Draw methods index the 16-entry
        /// palette with these values, so they must stay below 16 when drawing.
        /// </summary>
        public byte[] data = new byte[64];

        /// <summary>
        /// Returns an independent tile whose 64 indices are copied one by one, so later edits to
        /// either tile do not affect the other.
        /// </summary>
        public SNESTile copy()
        {
            SNESTile q = new SNESTile();
            for (int i = 0; i < 64; i++)
            {
                q.data[i] = data[i];
            }
            return q;
        }

        /// <summary>
        /// Copies the first 64 bytes of newData into the existing array rather than replacing it,
        /// so newData must have at least 64 entries.
        /// </summary>
        public void setData(byte[] newData)
        {
            for (int i = 0; i < 64; i++)
            {
                data[i] = newData[i];
            }
        }

        public byte[] Serialize()
        {
            byte[] result;

            result = new byte[64];

            for (int i = 0; i < 64; i++)
            {
                result[i] = data[i];
            }

            return result;
        }

        /// <summary>
        /// Reads the same 64-byte layout Serialize returns; the input array is copied, not kept.
        /// </summary>
        public static SNESTile DeSerialize(byte[] data)
        {
            SNESTile result;
            result = new SNESTile();

            for (int i = 0; i < 64; i++)
            {
                result.data[i] = data[i];
            }

            return result;
        }

        /// <summary>
        /// Bit 0 means the most significant bit, matching the leftmost pixel of a packed row. For
        /// src = 0x80, bitTest(src, 0) is true and bitTest(src, 7) is false.
        /// </summary>
        public static bool bitTest(byte src, int bit)
        {
            if ((src >> (7 - bit)) % 2 == 1) return true;
            else return false;
        }

        /// <summary>
        /// Renders into a temporary bitmap scaled by m and then draws it at (xpos * m, ypos * m),
        /// so xpos and ypos are unscaled pixel positions. Skipped pixels stay unpainted in the
        /// fresh bitmap, letting what is already on g show through.
        /// </summary>
        public void Draw(int xpos, int ypos, int m, Graphics g, SNESPalette p, bool drawIndex0, bool highlight)
        {
            Bitmap buffer = new Bitmap(8 * m, 8 * m);
            Graphics bufferG = Graphics.FromImage(buffer);
            bufferG.InterpolationMode = InterpolationMode.NearestNeighbor;

            Color[] col = new Color[16];
            Color[] highlightCol = new Color[16];
            for (int i = 0; i < 16; i++)
            {
                byte red = p.data[i, 0];
                byte green = p.data[i, 1];
                byte blue = p.data[i, 2];
                col[i] = Color.FromArgb(red, green, blue);

                // Highlight reduces every colour to one of two tones by brightness. A sum of 384
                // is half of 3 × 256, so (248, 248, 0) at 496 becomes light blue and (120, 120,
                // 120) at 360 becomes dark blue.
                if (red + green + blue >= 384)
                {
                    red = 192;
                    green = 212;
                    blue = 255;
                }
                else
                {
                    red = 0;
                    green = 32;
                    blue = 64;
                }

                highlightCol[i] = Color.FromArgb(red, green, blue);
            }
            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    byte index = data[i * 8 + j];
                    // Index 0 is treated as transparent unless drawIndex0 asks for it to be
                    // painted.
                    if (drawIndex0 || index != 0)
                    {
                        Color c = highlight ? highlightCol[index] : col[index];
                        // At scale 1 each pixel is a single bitmap pixel, so SetPixel is used;
                        // larger scales fill an m×m square.
                        if (m == 1)
                        {
                            buffer.SetPixel(j, i, c);
                        }
                        else
                        {
                            using (SolidBrush brush = new SolidBrush(c)) bufferG.FillRectangle(brush, j * m, i * m, m, m);
                        }
                    }
                }
            }
            g.DrawImage(buffer, xpos * m, ypos * m);
            bufferG.Dispose();
            buffer.Dispose();
        }

        /// <summary>
        /// Like the drawIndex0 overload, but the skipped value is chosen by the caller. Because
        /// index is a byte, passing a value outside 0–255 such as -1 paints every pixel.
        /// </summary>
        public void Draw(int xpos, int ypos, int m, Graphics g, SNESPalette p, int noDrawIndex, bool highlight)
        {
            Bitmap buffer = new Bitmap(8 * m, 8 * m);
            Graphics bufferG = Graphics.FromImage(buffer);
            bufferG.InterpolationMode = InterpolationMode.NearestNeighbor;
            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    byte index = data[i * 8 + j];
                    if (index != noDrawIndex)
                    {
                        byte red = p.data[index, 0];
                        byte green = p.data[index, 1];
                        byte blue = p.data[index, 2];

                        if (highlight)
                        {
                            if (red + green + blue >= 384)
                            {
                                red = 192;
                                green = 212;
                                blue = 255;
                            }
                            else
                            {
                                red = 0;
                                green = 32;
                                blue = 64;
                            }
                        }

                        Color c = Color.FromArgb(red, green, blue);
                        using (SolidBrush brush = new SolidBrush(c)) bufferG.FillRectangle(brush, j * m, i * m, m, m);
                    }
                }
            }
            g.DrawImage(buffer, xpos * m, ypos * m);
            bufferG.Dispose();
            buffer.Dispose();
        }

        /// <summary>
        /// Writes directly into a packed image of bufferWidth × bufferHeight pixels, 3 bytes per
        /// pixel. Pixels that fall outside the buffer are clipped one by one, so a tile may hang
        /// off any edge. Skipped index-0 pixels leave the existing bytes untouched.
        /// </summary>
        public void DrawToBuffer(int xpos, int ypos, byte[] buffer, int bufferWidth, int bufferHeight, SNESPalette p, bool drawIndex0, bool mirror)
        {
            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    byte index = data[i * 8 + j];

                    // Mirroring flips only horizontally: source column 0 lands at xpos + 7 and
                    // column 7 at xpos.
                    int drawPosX = mirror ? 7 - j + xpos : j + xpos;
                    int drawPosY = i + ypos;

                    if (drawIndex0 || index != 0)
                    {
                        if (drawPosX >= 0 && drawPosX < bufferWidth && drawPosY >= 0 && drawPosY < bufferHeight)
                        {
                            byte red = p.data[index, 0];
                            byte green = p.data[index, 1];
                            byte blue = p.data[index, 2];

                            // Bytes go in blue, green, red order at offsets 0, 1, 2 of each pixel.
                            // For a 16-pixel-wide buffer, pixel (3, 2) starts at (2 * 16 + 3) * 3
                            // = 105.
                            buffer[(drawPosY * bufferWidth + drawPosX) * 3 + 2] = red;
                            buffer[(drawPosY * bufferWidth + drawPosX) * 3 + 1] = green;
                            buffer[(drawPosY * bufferWidth + drawPosX) * 3 + 0] = blue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scaled drawing with independent horizontal and vertical flips. Flipping moves whole m×m
        /// cells inside the temporary bitmap, so the output position is the same as unflipped.
        /// </summary>
        public void Draw(int xpos, int ypos, int m, Graphics g, SNESPalette p, int noDrawIndex, bool highlight, bool xMirror, bool yMirror)
        {
            Bitmap buffer = new Bitmap(8 * m, 8 * m);
            Graphics bufferG = Graphics.FromImage(buffer);
            bufferG.InterpolationMode = InterpolationMode.NearestNeighbor;
            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    byte index = data[i * 8 + j];
                    if (index != noDrawIndex)
                    {
                        byte red = p.data[index, 0];
                        byte green = p.data[index, 1];
                        byte blue = p.data[index, 2];

                        if (highlight)
                        {
                            if (red + green + blue >= 384)
                            {
                                red = 192;
                                green = 212;
                                blue = 255;
                            }
                            else
                            {
                                red = 0;
                                green = 32;
                                blue = 64;
                            }
                        }

                        Color c = Color.FromArgb(red, green, blue);

                        int newJ = j * m;
                        if (xMirror)
                        {
                            // A flipped column starts at m * (7 - j); with m = 2, column 0 is
                            // drawn at 14 and column 7 at 0.
                            newJ = m * 7 - j * m;
                        }
                        int newI = i * m;
                        if (yMirror)
                        {
                            newI = m * 7 - i * m;
                        }
                        using (SolidBrush brush = new SolidBrush(c)) bufferG.FillRectangle(brush, newJ, newI, m, m);
                    }
                }
            }
            g.DrawImage(buffer, xpos * m, ypos * m);
            bufferG.Dispose();
            buffer.Dispose();
        }

        /// <summary>
        /// Horizontal-only mirror of the drawIndex0 overload; rows stay in place and column j is
        /// painted at m * (7 - j).
        /// </summary>
        public void DrawXMirror(int xpos, int ypos, int m, Graphics g, SNESPalette p, bool drawIndex0, bool highlight)
        {
            Bitmap buffer = new Bitmap(8 * m, 8 * m);
            Graphics bufferG = Graphics.FromImage(buffer);
            bufferG.InterpolationMode = InterpolationMode.NearestNeighbor;
            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    byte index = data[i * 8 + j];
                    if (drawIndex0 || index != 0)
                    {
                        byte red = p.data[data[i * 8 + j], 0];
                        byte green = p.data[data[i * 8 + j], 1];
                        byte blue = p.data[data[i * 8 + j], 2];

                        if (highlight)
                        {
                            if (red + green + blue >= 384)
                            {
                                red = 192;
                                green = 212;
                                blue = 255;
                            }
                            else
                            {
                                red = 0;
                                green = 32;
                                blue = 64;
                            }
                        }

                        Color c = Color.FromArgb(red, green, blue);
                        using (SolidBrush brush = new SolidBrush(c)) bufferG.FillRectangle(brush, m * 7 - j * m, i * m, m, m);
                    }
                }
            }
            g.DrawImage(buffer, xpos * m, ypos * m);
            bufferG.Dispose();
            buffer.Dispose();
        }

        /// <summary>
        /// Decodes 16 consecutive tiles of 32 bytes each (512 bytes from offset). Within a tile,
        /// bytes 0–15 hold planes 0 and 1 interleaved row by row, and bytes 16–31 hold planes 2 and
        /// 3 the same way. Each set bit ORs its plane value into the zero-initialised pixel.
        /// </summary>
        public static SNESTile[] LoadTileRow4bpp(byte[] rom, int offset)
        {
            SNESTile[] result = new SNESTile[16];
            byte[] buffer = new byte[512];

            for (int i = 0; i < 512; i++)
            {
                buffer[i] = rom[offset + i];
            }

            for (int t = 0; t < 16; t++)
            {
                result[t] = new SNESTile();
                for (int r = 0; r < 32; r++)
                {
                    // Every two bytes cover one row, and the count restarts at byte 16. For r =
                    // 19: row (19 % 16) / 2 = 1, odd and ≥ 16, so it contributes plane value 8.
                    int inRowIndex = (r % 16) / 2;
                    for (int i = 0; i < 8; i++)
                    {
                        if (r < 16 && r % 2 == 0 && bitTest(buffer[t * 32 + r], i))
                        {
                            result[t].data[inRowIndex * 8 + i] |= 1;
                        }
                        if (r < 16 && r % 2 == 1 && bitTest(buffer[t * 32 + r], i))
                        {
                            result[t].data[inRowIndex * 8 + i] |= 2;
                        }
                        if (r >= 16 && r % 2 == 0 && bitTest(buffer[t * 32 + r], i))
                        {
                            result[t].data[inRowIndex * 8 + i] |= 4;
                        }
                        if (r >= 16 && r % 2 == 1 && bitTest(buffer[t * 32 + r], i))
                        {
                            result[t].data[inRowIndex * 8 + i] |= 8;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Single-tile form of LoadTileRow4bpp: reads 32 bytes from offset using the same plane
        /// interleaving.
        /// </summary>
        public static SNESTile LoadTile4bpp(byte[] rom, int offset)
        {
            SNESTile result = new SNESTile();
            byte[] buffer = new byte[32];

            for (int i = 0; i < 32; i++)
            {
                buffer[i] = rom[offset + i];
            }

            for (int r = 0; r < 32; r++)
            {
                int inRowIndex = (r % 16) / 2;
                for (int i = 0; i < 8; i++)
                {
                    if (r < 16 && r % 2 == 0 && bitTest(buffer[r], i))
                    {
                        result.data[inRowIndex * 8 + i] |= 1;
                    }
                    if (r < 16 && r % 2 == 1 && bitTest(buffer[r], i))
                    {
                        result.data[inRowIndex * 8 + i] |= 2;
                    }
                    if (r >= 16 && r % 2 == 0 && bitTest(buffer[r], i))
                    {
                        result.data[inRowIndex * 8 + i] |= 4;
                    }
                    if (r >= 16 && r % 2 == 1 && bitTest(buffer[r], i))
                    {
                        result.data[inRowIndex * 8 + i] |= 8;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Packs 16 tiles into 24 bytes each and writes them in order, so row must hold at least 16
        /// tiles. Bytes 0–15 carry planes 0 and 1 interleaved per row, and bytes 16–23 carry plane
        /// 2, one byte per row. Pixel bit 3 (value 8) has no place in this layout and is dropped.
        /// </summary>
        public static void WriteTileRow3bpp(BinaryWriter romFile, SNESTile[] row)
        {
            for (int ti = 0; ti < 16; ti++)
            {
                SNESTile t = row[ti];
                byte[] buffer = new byte[24];

                for (int r = 0; r < 24; r++)
                {
                    buffer[r] = 0;
                    for (int i = 0; i < 8; i++)
                    {
                        int targetX = i;
                        // In the first 16 bytes two bytes share a row; after that each byte is its
                        // own row, so r = 20 is row 4.
                        int targetY = r < 16 ? (r / 2) % 8 : r - 16;
                        // The 4bpp formula gives plane 3 for odd r ≥ 16; clamping makes every byte
                        // from 16 on read plane 2. For r = 17: (1 * 2) + 1 = 3, clamped to 2.
                        int planeIndex = ((r / 16) * 2) + r % 2;
                        if (planeIndex > 2)
                            planeIndex = 2;
                        int planeDivider = 1 << planeIndex;
                        bool plane = (t.data[targetY * 8 + targetX] & planeDivider) > 0;
                        if (plane)
                        {
                            // Pixel x goes to bit 7 - x, the inverse of bitTest, so pixel 0 is the
                            // most significant bit.
                            int bits = 1 << (7 - i);
                            buffer[r] |= (byte)bits;
                        }
                    }
                }
                romFile.Write(buffer);
            }
        }

        /// <summary>
        /// Packs 16 tiles into 32 bytes each, the inverse of LoadTileRow4bpp, and writes them at
        /// the writer's current position.
        /// </summary>
        public static void WriteTileRow4bpp(BinaryWriter romFile, SNESTile[] row)
        {
            for (int ti = 0; ti < 16; ti++)
            {
                SNESTile t = row[ti];
                byte[] buffer = new byte[32];

                for (int r = 0; r < 32; r++)
                {
                    buffer[r] = 0;
                    for (int i = 0; i < 8; i++)
                    {
                        int targetX = i;
                        int targetY = (r / 2) % 8;
                        // For r = 21: row (21 / 2) % 8 = 2 and plane (1 * 2) + 1 = 3, so that byte
                        // collects bit value 8 from row 2.
                        int planeIndex = ((r / 16) * 2) + r % 2;
                        int planeDivider = 1 << planeIndex;
                        bool plane = (t.data[targetY * 8 + targetX] & planeDivider) > 0;
                        if (plane)
                        {
                            int bits = 1 << (7 - i);
                            buffer[r] |= (byte)bits;
                        }
                    }
                }
                romFile.Write(buffer);
            }
        }

        /// <summary>
        /// Same 32-byte packing as WriteTileRow4bpp for one tile, copied into romFile at offset;
        /// offset + 32 must lie within the array.
        /// </summary>
        public static void WriteTile4bpp(byte[] romFile, int offset, SNESTile tile)
        {
            byte[] buffer = new byte[32];

            for (int r = 0; r < 32; r++)
            {
                buffer[r] = 0;
                for (int i = 0; i < 8; i++)
                {
                    int targetX = i;
                    int targetY = (r / 2) % 8;
                    int planeIndex = ((r / 16) * 2) + r % 2;
                    int planeDivider = 1 << planeIndex;
                    bool plane = (tile.data[targetY * 8 + targetX] & planeDivider) > 0;
                    if (plane)
                    {
                        int bits = 1 << (7 - i);
                        buffer[r] |= (byte)bits;
                    }
                }
            }

            for (int i = 0; i < 0x20; i++)
            {
                romFile[i + offset] = buffer[i];
            }
        }

        /// <summary>
        /// Returns the 32-byte 4bpp form of a tile in a new array, using the same packing as
        /// WriteTile4bpp.
        /// </summary>
        public static byte[] To4BppData(SNESTile tile)
        {
            byte[] buffer = new byte[32];

            for (int r = 0; r < 32; r++)
            {
                buffer[r] = 0;
                for (int i = 0; i < 8; i++)
                {
                    int targetX = i;
                    int targetY = (r / 2) % 8;
                    int planeIndex = ((r / 16) * 2) + r % 2;
                    int planeDivider = 1 << planeIndex;
                    bool plane = (tile.data[targetY * 8 + targetX] & planeDivider) > 0;
                    if (plane)
                    {
                        int bits = 1 << (7 - i);
                        buffer[r] |= (byte)bits;
                    }
                }
            }

            return buffer;
        }

        /// <summary>
        /// Same decoding as LoadTileRow4bpp but reads straight from the start of buffer, which must
        /// hold at least 512 bytes.
        /// </summary>
        public static SNESTile[] LoadTileRow4bppBuffer(byte[] buffer)
        {
            SNESTile[] result = new SNESTile[16];

            for (int t = 0; t < 16; t++)
            {
                result[t] = new SNESTile();
                for (int r = 0; r < 32; r++)
                {
                    int inRowIndex = (r % 16) / 2;
                    for (int i = 0; i < 8; i++)
                    {
                        if (r < 16 && r % 2 == 0 && bitTest(buffer[t * 32 + r], i))
                        {
                            result[t].data[inRowIndex * 8 + i] |= 1;
                        }
                        if (r < 16 && r % 2 == 1 && bitTest(buffer[t * 32 + r], i))
                        {
                            result[t].data[inRowIndex * 8 + i] |= 2;
                        }
                        if (r >= 16 && r % 2 == 0 && bitTest(buffer[t * 32 + r], i))
                        {
                            result[t].data[inRowIndex * 8 + i] |= 4;
                        }
                        if (r >= 16 && r % 2 == 1 && bitTest(buffer[t * 32 + r], i))
                        {
                            result[t].data[inRowIndex * 8 + i] |= 8;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Decodes one 4bpp tile from the first 32 bytes of buffer.
        /// </summary>
        public static SNESTile LoadSingleTile4bppBuffer(byte[] buffer)
        {
            SNESTile result = new SNESTile();

            for (int r = 0; r < 32; r++)
            {
                int inRowIndex = (r % 16) / 2;
                for (int i = 0; i < 8; i++)
                {
                    if (r < 16 && r % 2 == 0 && bitTest(buffer[r], i))
                    {
                        result.data[inRowIndex * 8 + i] |= 1;
                    }
                    if (r < 16 && r % 2 == 1 && bitTest(buffer[r], i))
                    {
                        result.data[inRowIndex * 8 + i] |= 2;
                    }
                    if (r >= 16 && r % 2 == 0 && bitTest(buffer[r], i))
                    {
                        result.data[inRowIndex * 8 + i] |= 4;
                    }
                    if (r >= 16 && r % 2 == 1 && bitTest(buffer[r], i))
                    {
                        result.data[inRowIndex * 8 + i] |= 8;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Decodes 16 tiles of 24 bytes each (384 bytes from offset), the inverse of
        /// WriteTileRow3bpp. Pixel values therefore range from 0 to 7.
        /// </summary>
        public static SNESTile[] LoadTileRow3bpp(byte[] rom, int offset)
        {
            SNESTile[] result = new SNESTile[16];
            byte[] buffer = new byte[384];

            for (int i = 0; i < 384; i++)
            {
                buffer[i] = rom[offset + i];
            }

            for (int t = 0; t < 16; t++)
            {
                result[t] = new SNESTile();
                for (int r = 0; r < 24; r++)
                {
                    // The first 16 bytes share two per row; bytes 16–23 each map to one row of
                    // plane 2.
                    int inRowIndex;
                    if (r < 16)
                        inRowIndex = (r % 16) / 2;
                    else
                        inRowIndex = r - 16;

                    for (int i = 0; i < 8; i++)
                    {
                        if (r < 16 && r % 2 == 0 && bitTest(buffer[t * 24 + r], i))
                        {
                            result[t].data[inRowIndex * 8 + i] |= 1;
                        }
                        if (r < 16 && r % 2 == 1 && bitTest(buffer[t * 24 + r], i))
                        {
                            result[t].data[inRowIndex * 8 + i] |= 2;
                        }
                        if (r >= 16 && bitTest(buffer[t * 24 + r], i))
                        {
                            result[t].data[inRowIndex * 8 + i] |= 4;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Same decoding as LoadTileRow3bpp, reading from the start of buffer, which must hold at
        /// least 384 bytes.
        /// </summary>
        public static SNESTile[] LoadTileRow3bppBuffer(byte[] buffer)
        {
            SNESTile[] result = new SNESTile[16];

            for (int t = 0; t < 16; t++)
            {
                result[t] = new SNESTile();
                for (int r = 0; r < 24; r++)
                {
                    int inRowIndex;
                    if (r < 16)
                        inRowIndex = (r % 16) / 2;
                    else
                        inRowIndex = r - 16;

                    for (int i = 0; i < 8; i++)
                    {
                        if (r < 16 && r % 2 == 0 && bitTest(buffer[t * 24 + r], i))
                        {
                            result[t].data[inRowIndex * 8 + i] |= 1;
                        }
                        if (r < 16 && r % 2 == 1 && bitTest(buffer[t * 24 + r], i))
                        {
                            result[t].data[inRowIndex * 8 + i] |= 2;
                        }
                        if (r >= 16 && bitTest(buffer[t * 24 + r], i))
                        {
                            result[t].data[inRowIndex * 8 + i] |= 4;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reads 24 bytes with the three planes of each row stored together: bytes r * 3, r * 3 + 1
        /// and r * 3 + 2 give plane values 1, 2 and 4 for row r. This is a different order from
        /// LoadTileRow3bpp.
        /// </summary>
        public static SNESTile LoadTile3bppCompressed(byte[] rom, int offset)
        {
            SNESTile result = new SNESTile();
            byte[] buffer = new byte[24];

            for (int i = 0; i < 24; i++)
            {
                buffer[i] = rom[offset + i];
            }

            byte[] uncompressed = new byte[8 * 8];
            for (int r = 0; r < 8; r++)
            {
                for (int i = 0; i < 8; i++)
                {
                    byte val = 0;
                    if (bitTest(buffer[r * 3], i))
                        val += 1;
                    if (bitTest(buffer[r * 3 + 1], i))
                        val += 2;
                    if (bitTest(buffer[r * 3 + 2], i))
                        val += 4;

                    uncompressed[r * 8 + i] = val;
                }
            }

            // Both arrays use the same y * 8 + x index, so this is a straight element-by-element
            // copy.
            for (int y = 0; y < 8; y++)
            {
                for (int x = 0; x < 8; x++)
                {
                    result.data[y * 8 + x] = uncompressed[y * 8 + x];
                }
            }

            return result;
        }

        /// <summary>
        /// Reads 32 bytes, each holding two adjacent pixels: the low nibble is the left pixel and
        /// the high nibble the right. For 0x3A, the even pixel gets 0xA and the odd pixel 3.
        /// </summary>
        public static SNESTile LoadTileLinear(byte[] rom, int offset)
        {
            SNESTile result = new SNESTile();
            byte[] buffer = new byte[32];

            for (int i = 0; i < 32; i++)
            {
                buffer[i] = rom[offset + i];
            }

            for (int r = 0; r < 32; r++)
            {
                result.data[r * 2] = (byte)(buffer[r] & 0xF);
                result.data[r * 2 + 1] = (byte)((buffer[r] & 0xF0) >> 4);
            }

            return result;
        }

        /// <summary>
        /// Seeks to offset and writes 32 bytes in the nibble order LoadTileLinear reads. Pixel
        /// values are expected to fit in 4 bits.
        /// </summary>
        public static void SaveTileLinear(BinaryWriter romFile, int offset, SNESTile tile)
        {
            SNESTile result = new SNESTile();
            romFile.Seek(offset, SeekOrigin.Begin);
            for (int r = 0; r < 32; r++)
            {
                byte value = (byte)(tile.data[r * 2] | (tile.data[r * 2 + 1] << 4));
                romFile.Write(value);
            }
        }

        /// <summary>
        /// Each of the 16 bytes packs four pixels at 2 bits each, starting from the most
        /// significant bit. Within each pair, the first bit adds 1 and the second adds 2. For 0x93
        /// (1001 0011) the four pixels are 1, 2, 0, 3.
        /// </summary>
        public static SNESTile LoadTile2BPPPlanar(byte[] rom, int offset)
        {
            SNESTile result = new SNESTile();
            byte[] buffer = new byte[16];

            for (int i = 0; i < 16; i++)
            {
                buffer[i] = rom[offset + i];
            }

            for (int r = 0; r < 16; r++)
            {
                byte src = buffer[r];
                for (int i = 0; i < 4; i++)
                {
                    if (bitTest(src, i * 2)) result.data[r * 4 + i] |= 1;
                    if (bitTest(src, i * 2 + 1)) result.data[r * 4 + i] |= 2;
                }
            }

            return result;
        }

        /// <summary>
        /// Reads 24 bytes from the start of buffer as three plane bytes per row, planes 0, 1 and 2
        /// in that order. This is the same layout as LoadTile3bppCompressed, without an offset.
        /// </summary>
        public static SNESTile LoadTile3BPPPlanar(byte[] buffer)
        {
            SNESTile result = new SNESTile();

            int bufferOffset = 0;
            for (int y = 0; y < 8; y++)
            {
                for (int p = 0; p < 3; p++)
                {
                    byte b = buffer[bufferOffset];
                    bufferOffset++;
                    for (int x = 0; x < 8; x++)
                    {
                        if (bitTest(b, x))
                        {
                            // Math.Pow(2, p) yields 1, 2 or 4 for p = 0–2, the same values as 1 <<
                            // p.
                            result.data[y * 8 + x] |= (byte)(Math.Pow(2, p));
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Inverse of LoadTile3BPPPlanar: builds 24 bytes with row y's three plane bytes at y * 3
        /// to y * 3 + 2. Pixel bit 3 is ignored.
        /// </summary>
        public static byte[] To3BPPPlanar(SNESTile tile)
        {
            byte[] buffer = new byte[24];

            for (int i = 0; i < 24; i++)
            {
                buffer[i] = 0;
            }

            for (int y = 0; y < 8; y++)
            {
                for (int x = 0; x < 8; x++)
                {
                    for (int p = 0; p < 3; p++)
                    {
                        if ((tile.data[y * 8 + x] & (1 << p)) > 0)
                        {
                            // For pixel (x = 2, y = 1) with value 5, planes 0 and 2 are set, so
                            // bit 0x20 goes into bytes 3 and 5.
                            int byteValue = 1 << (7 - x);
                            int index = y * 3 + p;
                            buffer[index] |= (byte)byteValue;
                        }
                    }
                }
            }

            return buffer;
        }
    }
}
