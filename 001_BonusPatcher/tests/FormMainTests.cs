/*
 * Exercises formMain's private fields and handlers by reading and invoking them by name through
 * reflection, so these tests track the form's internal member names rather than a public API. Each
 * test instance gets its own form and its own temporary directory, created in the constructor and
 * removed together with the form in Dispose. Patch tests build a synthetic ROM, run calcMD5 first
 * so the form records the header size, and then apply the base patch and the eight resource
 * patches in index order. Parallel test runs are switched off for the assembly, which keeps the
 * readme test's change of the process-wide current directory from reaching tests that would
 * otherwise run alongside it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BonusPatcher.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BonusPatcher.Tests
{
    public class FormMainTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test starts from a
        /// freshly constructed form.
        /// </summary>
        private readonly formMain form = new formMain();
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so the directory name is unique to
        /// this test instance.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public FormMainTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            form.Dispose();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Returns the value of a private instance field. An unknown name makes GetField return
        /// null, so the call fails with a NullReferenceException; a wrong T fails the cast.
        /// </summary>
        private T field<T>(string name)
        {
            return (T)typeof(formMain).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        /// <summary>
        /// Unwrapping TargetInvocationException lets a test see the method's own exception type
        /// instead of the reflection wrapper.
        /// </summary>
        private object call(string name, params object[] args)
        {
            try
            {
                return typeof(formMain).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// Each byte is i * 7 truncated to 8 bits, so byte 37 holds 259 &amp; 0xFF = 3. Because 7
        /// is odd, the value is zero only at multiples of 256, so almost any stray write changes a
        /// byte. The file name carries the length: 0x400000 gives rom4194304.sfc, which the MD5
        /// test opens by that name.
        /// </summary>
        private string writeRom(int length)
        {
            byte[] rom = new byte[length];
            for (int i = 0; i < length; i++) rom[i] = (byte)(i * 7);
            string path = Path.Combine(dir, "rom" + length + ".sfc");
            File.WriteAllBytes(path, rom);
            return path;
        }

        /// <summary>
        /// Fills ips[] as formMain_Load does once SD3GER203.IPS has passed its check; the check
        /// itself needs the translation's own file.
        /// </summary>
        private void loadPatches(byte[] basePatch)
        {
            // The array returned here is the form's own instance, so writing slots 0 to 8 fills
            // the form's ips directly.
            byte[][] ips = field<byte[][]>("ips");
            ips[0] = basePatch;
            ips[1] = Resources.LOGOS_SD3_GER;
            ips[2] = Resources.LEVEL_UP_ICONS;
            ips[3] = Resources.Y_MENU_OVERVIEW_ICONS_GER;
            ips[4] = Resources.TOWN_SIGNS_TEXT_GER;
            ips[5] = Resources.FONT_BIG_ALTERNATIVE_GER;
            ips[6] = Resources.FONT_SMALL_ALTERNATIVE_GER;
            ips[7] = Resources._3_PLAYER_ENABLE;
            ips[8] = Resources.TOWN_SIGNS_ICONS_GER;
        }

        /// <summary>
        /// IPS layout: "PATCH", then records of a 3-byte big-endian offset and a 2-byte size, then
        /// "EOF". The first record has offset 0x012345 and size 3, followed by three literal bytes.
        /// The second has offset 0x000010 and size 0, which marks a run: a 2-byte count of 4, then
        /// the value 0xEE.
        /// </summary>
        private static readonly byte[] basePatch =
        {
            (byte)'P', (byte)'A', (byte)'T', (byte)'C', (byte)'H',
            0x01, 0x23, 0x45, 0x00, 0x03, 0xAA, 0xBB, 0xCC, // three literal bytes at 0x012345
            0x00, 0x00, 0x10, 0x00, 0x00, 0x00, 0x04, 0xEE, // a run of four 0xEE at 0x000010
            (byte)'E', (byte)'O', (byte)'F'
        };

        /// <summary>
        /// A file of 0x400200 bytes is expected to carry a 0x200-byte header, so every patch offset
        /// lands 0x200 further into the file.
        /// </summary>
        [Theory]
        [InlineData(0x400000, 0)]
        [InlineData(0x400200, 0x200)]
        public void applyIPS_writesLiteralAndRunRecordsBehindTheHeader(int length, int header)
        {
            string rom = writeRom(length);
            byte[] before = File.ReadAllBytes(rom);
            loadPatches(basePatch);
            // calcMD5 has to run first, because it sets the header field that the assertion reads
            // and that the patch offsets are shifted by.
            call("calcMD5", rom);
            Assert.Equal(header, field<int>("header"));

            call("applyIPS", rom, 0);
            // With the options the form has when built, the byte-by-byte check below requires
            // these eight calls to leave every byte outside the base patch's seven unchanged.
            for (int i = 1; i <= 8; i++) call("applyIPS", rom, i);

            byte[] after = File.ReadAllBytes(rom);
            Assert.Equal(length, after.Length);
            // With header 0x200, the literal record lands at file offset 0x012545.
            Assert.Equal(new byte[] { 0xAA, 0xBB, 0xCC }, after.Skip(header + 0x012345).Take(3));
            Assert.Equal(new byte[] { 0xEE, 0xEE, 0xEE, 0xEE }, after.Skip(header + 0x10).Take(4));
            for (int i = 0; i < length; i++)
            {
                // The patched bytes are header + 0x012345 through 0x012347 and header + 0x10
                // through 0x13; every other byte must match the original.
                bool patched = (i >= header + 0x012345 && i < header + 0x012348) || (i >= header + 0x10 && i < header + 0x14);
                if (!patched) Assert.Equal(before[i], after[i]);
            }
        }

        /// <summary>
        /// The same data behind 0x200 zero bytes must give the same string as the bare data, and a
        /// file one byte over 0x400200 gives "". The plain result is only checked for its length of
        /// 47 characters.
        /// </summary>
        [Fact]
        public void calcMD5_skipsTheHeaderAndRefusesLargerFiles()
        {
            byte[] data = File.ReadAllBytes(writeRom(0x400000));
            string headered = Path.Combine(dir, "headered.smc");
            File.WriteAllBytes(headered, new byte[0x200].Concat(data).ToArray());

            string plain = (string)call("calcMD5", Path.Combine(dir, "rom4194304.sfc"));
            Assert.Equal(47, plain.Length);
            Assert.Equal(plain, (string)call("calcMD5", headered));

            Assert.Equal("", (string)call("calcMD5", writeRom(0x400201)));
        }

        /// <summary>
        /// Hovering either radio button of each of the six option groups must set a preview image.
        /// The HashSet count of 12 means no two of the twelve hover texts are equal.
        /// </summary>
        [Fact]
        public void previewShowsEachOptionAndResetRestoresEverything()
        {
            Label label = field<Label>("labelPreview");
            PictureBox preview = field<PictureBox>("pictureBoxPreview");
            string[] options = { "GameTitle", "LevelUp", "YMenu", "TownSigns", "BigFont", "SmallFont" };
            var texts = new System.Collections.Generic.HashSet<string>();
            foreach (string option in options)
            {
                for (int n = 1; n <= 2; n++)
                {
                    // The image is cleared before each hover, so NotNull proves that this
                    // particular handler set it.
                    preview.Image = null;
                    call("radioButton" + n + option + "_MouseEnter", form, EventArgs.Empty);
                    Assert.NotNull(preview.Image);
                    texts.Add(label.Text);
                }
                // Leaving option 2 checked in every group gives the reset something to switch
                // back.
                field<RadioButton>("radioButton2" + option).Checked = true;
            }
            Assert.Equal(12, texts.Count);

            preview.Image = null;
            call("buttonStart_MouseEnter", form, EventArgs.Empty);
            Assert.NotNull(preview.Image);
            string start = label.Text;

            // Hovering another option moves the label away from the start text, so the label can
            // only match again if the reset restores it.
            call("radioButton2YMenu_MouseEnter", form, EventArgs.Empty);
            call("buttonReset_Click", form, EventArgs.Empty);
            Assert.Equal(start, label.Text);
            Assert.Equal(224, preview.Image.Height);
            foreach (string option in options)
            {
                Assert.True(field<RadioButton>("radioButton1" + option).Checked);
                Assert.False(field<RadioButton>("radioButton2" + option).Checked);
            }
            Assert.False(field<CheckBox>("checkBox3Player").Checked);
        }

        [Theory]
        [InlineData(typeof(formGameTitle), 4)]
        [InlineData(typeof(formLevelUp), 2)]
        [InlineData(typeof(formYMenu), 2)]
        [InlineData(typeof(formTownSigns), 2)]
        [InlineData(typeof(formBigFont), 2)]
        [InlineData(typeof(formSmallFont), 2)]
        public void compareFormsOpenWithTheirPictures(Type type, int pictures)
        {
            // Activator.CreateInstance needs a public parameterless constructor on each compare
            // form.
            using (Form compare = (Form)Activator.CreateInstance(type))
            {
                // Show raises Load, so pictures set while loading are in place before the picture
                // boxes are counted.
                compare.Show();
                PictureBox[] boxes = compare.Controls.OfType<PictureBox>().ToArray();
                Assert.Equal(pictures, boxes.Length);
                Assert.All(boxes, b => Assert.Equal(new System.Drawing.Size(256, 224), b.Image.Size));
                compare.Close();
            }
        }

        [Fact]
        public void readmeFormShowsReadmeTxt()
        {
            // formReadme is given no path, so the test puts README.TXT in the temporary directory
            // and makes that the current directory. It restores the old directory in finally, even
            // when an assertion fails, and the CRLF text must come back unchanged.
            string cwd = Directory.GetCurrentDirectory();
            File.WriteAllText(Path.Combine(dir, "README.TXT"), "Zeile 1\r\nZeile 2");
            Directory.SetCurrentDirectory(dir);
            try
            {
                using (formReadme readme = new formReadme())
                {
                    readme.Show();
                    TextBox box = readme.Controls.OfType<TextBox>().Single();
                    Assert.Equal("Zeile 1\r\nZeile 2", box.Text);
                    readme.Close();
                }
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
            }
        }
    }
}
