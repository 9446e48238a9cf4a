/*
 * Drives an OptionsManager over a small real form with one control of each kind it registers, and
 * checks the two codes it produces. One is a readable text code of name=value pairs led by the
 * version; the other is a packed hex code of bit fields. The constructor builds the form with
 * fixed defaults, registers each control under a name with its allowed values, and registers the
 * test itself as a listener whose callback counts notifications in changes. changeAll moves every
 * control off its default and assertDefaults checks those defaults, so a test can write a code,
 * reset, and read it back. xUnit builds a fresh instance for each test and calls Dispose after it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using AncientCaveDerandomizer;
using SoMAncientCave;
using Xunit;

namespace SoMAncientCave.Tests
{
    public class OptionsManagerTests : IDisposable, OptionsManager.OptionsListener
    {
        /// <summary>
        /// Exposes the protected OnScroll so a test can raise Scroll, which setting Value from code
        /// does not raise.
        /// </summary>
        private class ScrollableTrackBar : TrackBar
        {
            public void scroll()
            {
                OnScroll(EventArgs.Empty);
            }
        }

        private readonly Form window = new Form();
        private readonly OptionsManager manager = new OptionsManager();
        private readonly CheckBox spoilers = new CheckBox();
        private readonly RadioButton[] difficulty = { new RadioButton(), new RadioButton(), new RadioButton() };
        /// <summary>
        /// Values 2, 5 and 8 are named slow, normal and fast at registration; 5 is the default and
        /// is named normal.
        /// </summary>
        private readonly ScrollableTrackBar speed = new ScrollableTrackBar { Minimum = 0, Maximum = 10, Value = 5 };
        /// <summary>
        /// A maximum of 100 needs seven bits in the packed code, and one decimal place lets 12.5
        /// appear in the text code.
        /// </summary>
        private readonly NumericUpDown boost = new NumericUpDown { Minimum = 0, Maximum = 100, DecimalPlaces = 1, Value = 10 };
        private readonly ComboBox mode = new ComboBox();
        private readonly TabControl tabs = new TabControl();
        private readonly CheckedListBox items = new CheckedListBox();
        private readonly PlandoForm plando = new PlandoForm();
        /// <summary>
        /// Counted up by optionsChanged; listenersHearEveryRegisteredControl only checks that it
        /// grows.
        /// </summary>
        private int changes = 0;

        private static readonly string VERSION = "version=" + AncientCaveGenerator.VERSION_NUMBER;

        public OptionsManagerTests()
        {
            difficulty[0].Checked = true;
            mode.Items.AddRange(new object[] { "Short", "Medium", "Long" });
            mode.SelectedIndex = 0;
            tabs.TabPages.Add("Simple");
            tabs.TabPages.Add("Advanced");
            items.Items.AddRange(new object[] { "Sword", "Axe", "Whip" });
            items.SetItemChecked(1, true);
            // The radio buttons get their own panel so WinForms treats only them as one exclusive
            // group.
            Panel radios = new Panel();
            radios.Controls.AddRange(difficulty);
            window.Controls.AddRange(new Control[] { spoilers, radios, speed, boost, mode, tabs, items });
            window.Show();

            manager.addCheckbox(spoilers, "spoilers");
            manager.addRadioButtonGroup(difficulty, "difficulty", new[] { "casual", "hard", "reallyhard" });
            manager.addTrackbar(speed, "speed", new[] { "slow", "normal", "fast" }, new[] { 2, 5, 8 });
            manager.addNumericUpDown(boost, "boost");
            manager.addComboBox(mode, "mode", new[] { "short", "medium", "long" });
            manager.addTabControl(tabs, "tab", new[] { "simple", "advanced" });
            manager.addCheckedListBox(items, "items", new[] { "sword", "axe", "whip" });
            // ItemCheck fires before the list updates its checked state, so the event itself is
            // handed on and the manager can take the new value from it.
            items.ItemCheck += (sender, e) => manager.processCheckedListBoxEvent(items, e);
            manager.addPlando(plando);
            // From here on, every notification the manager sends increments changes.
            manager.addOptionsListener(this);
        }

        public void optionsChanged()
        {
            changes++;
        }

        /// <summary>
        /// Disposing the form also disposes the controls inside it; the plando form is not among
        /// them, so it is disposed on its own.
        /// </summary>
        public void Dispose()
        {
            plando.Dispose();
            window.Dispose();
        }

        /// <summary>
        /// Every value differs from the constructor's, so each control must appear in the text
        /// code.
        /// </summary>
        private void changeAll()
        {
            spoilers.Checked = true;
            difficulty[2].Checked = true;
            speed.Value = 8;
            boost.Value = 12.5m;
            mode.SelectedIndex = 2;
            tabs.SelectedIndex = 1;
            items.SetItemChecked(0, true);
            plando.setPlandoSettingsString("bossA,bossB");
        }

        private void assertDefaults()
        {
            Assert.False(spoilers.Checked);
            Assert.True(difficulty[0].Checked && !difficulty[1].Checked && !difficulty[2].Checked);
            Assert.Equal(5, speed.Value);
            Assert.Equal(10m, boost.Value);
            Assert.Equal(0, mode.SelectedIndex);
            Assert.Equal(0, tabs.SelectedIndex);
            Assert.Equal(new[] { false, true, false }, Enumerable.Range(0, 3).Select(items.GetItemChecked));
            Assert.Equal("", plando.getPlandoSettingsString());
        }

        [Fact]
        public void textCode_writesChangedControlsAndRestoresAbsentOnesToDefaults()
        {
            // Only the tab is written at its default value; every other control at its default is
            // left out.
            Assert.Equal(VERSION + " tab=simple", manager.getOptionsStringNew());

            changeAll();
            string code = manager.getOptionsStringNew();
            Assert.Equal(VERSION + " spoilers=yes difficulty=reallyhard speed=fast boost=12.5 mode=long tab=advanced items=sword,axe plandoSettings=bossA,bossB", code);

            // A code holding nothing but the version puts every absent control back to its default
            // instead of keeping changeAll's values.
            manager.setOptionsNew(VERSION);
            assertDefaults();

            // Reading accepts On for a checked box and matches values regardless of case; writing
            // again yields the canonical yes and reallyhard.
            manager.setOptionsNew(code.Replace("yes", "On").Replace("reallyhard", "ReallyHard"));
            Assert.Equal(code, manager.getOptionsStringNew());
            Assert.Equal(12.5m, boost.Value);
        }

        [Fact]
        public void textCode_reportsEveryKindOfBadEntry()
        {
            // versionDetected is true when the version was read correctly, even though a value was
            // rejected.
            OptionsException e = Assert.Throws<OptionsException>(() => manager.setOptionsNew(VERSION + " difficulty=easy"));
            Assert.Equal(true, e.versionDetected);
            Assert.Contains("easy is not a valid value for difficulty", e.Message);
            e = Assert.Throws<OptionsException>(() => manager.setOptionsNew(VERSION + " boost=many"));
            Assert.Contains("not a valid value for boost", e.Message);
            // 101 is a valid number but lies above the up-down's maximum of 100.
            Assert.Throws<OptionsException>(() => manager.setOptionsNew(VERSION + " boost=101"));

            // Unknown names are gathered into one message, while the known spoilers entry is still
            // applied.
            e = Assert.Throws<OptionsException>(() => manager.setOptionsNew(VERSION + " foo=1 spoilers=yes bar=2"));
            Assert.Contains("Unrecognized properties: foo, bar", e.Message);
            Assert.True(spoilers.Checked);

            // With no version the flag is null; a wrong version below gives false instead.
            e = Assert.Throws<OptionsException>(() => manager.setOptionsNew("spoilers=yes"));
            Assert.Null(e.versionDetected);
            e = Assert.Throws<OptionsException>(() => manager.setOptionsNew("version=0.0 spoilers=yes"));
            Assert.Equal(false, e.versionDetected);
            Assert.True(spoilers.Checked);

            // The version must be the first token; anything before it is reported as an unexpected
            // string.
            e = Assert.Throws<OptionsException>(() => manager.setOptionsNew("spoilers " + VERSION));
            Assert.Null(e.versionDetected);
            Assert.Contains("Unexpected string: spoilers", e.Message);
        }

        [Fact]
        public void packedCode_roundTripsEveryControlInItsBits()
        {
            // A manager with no registered controls packs to an empty string.
            Assert.Equal("", new OptionsManager().getOptionsString());

            changeAll();
            // bit 0 checkbox, 1-2 radio index 2, 3-6 trackbar 8, 7-13 up-down 12, 14-15 combo 2,
            // 16 tab 1, 17-19 items (highest first): lowest bit first in each byte
            Assert.Equal("0B4C0D00", manager.getOptionsString());

            // Resetting first means the checks below prove that the packed code sets each control,
            // not that changeAll's values stayed behind.
            manager.setOptionsNew(VERSION);
            manager.setOptions("0B4C0D00");
            Assert.True(spoilers.Checked && difficulty[2].Checked);
            Assert.Equal(8, speed.Value);
            // 12.5 was packed as 12, so only the whole part survives this code.
            Assert.Equal(12m, boost.Value);
            Assert.Equal(2, mode.SelectedIndex);
            Assert.Equal(1, tabs.SelectedIndex);
            Assert.Equal(new[] { true, true, false }, Enumerable.Range(0, 3).Select(items.GetItemChecked));
            Assert.Equal("0B4C0D00", manager.getOptionsString());
        }

        [Fact]
        public void packedCode_holdsPowerOfTwoMaximaAndPassesAGroupWithNoButtonChecked()
        {
            // Each maximum is an exact power of two, so its field needs one more bit than the
            // value below it: 8 takes four bits and 16 takes five.
            OptionsManager edges = new OptionsManager();
            RadioButton[] group = { new RadioButton { Checked = true }, new RadioButton(), new RadioButton() };
            TrackBar bar = new TrackBar { Minimum = 0, Maximum = 8, Value = 8 };
            NumericUpDown upDown = new NumericUpDown { Minimum = 0, Maximum = 16, Value = 16 };
            edges.addRadioButtonGroup(group, "group", new[] { "a", "b", "c" });
            edges.addTrackbar(bar, "bar", new[] { "full" }, new[] { 8 });
            edges.addNumericUpDown(upDown, "upDown");

            // bits 0-1 radio index 0, 2-5 trackbar 8, 6-10 up-down 16
            Assert.Equal("440000", edges.getOptionsString());
            // index 3 has no button, so the group is left with none checked
            edges.setOptions("470000");
            Assert.True(group.All(button => !button.Checked));
            Assert.Equal(8, bar.Value);
            Assert.Equal(16m, upDown.Value);
            // The ten-second wait makes a call that never returns fail the test; a group with no
            // button checked packs as index 0, giving the same code as before.
            Task<string> code = Task.Run(() => edges.getOptionsString());
            Assert.True(code.Wait(10000));
            Assert.Equal("440000", code.Result);
        }

        [Fact]
        public void listenersHearEveryRegisteredControl()
        {
            // One edit per registered control; the trackbar moves through scroll because setting
            // Value raises no Scroll, and the list only changes its selection without toggling a
            // check.
            Action[] edits =
            {
                () => spoilers.Checked = true,
                () => difficulty[1].Checked = true,
                () => speed.scroll(),
                () => boost.Value = 20,
                () => mode.SelectedIndex = 1,
                () => tabs.SelectedIndex = 1,
                () => items.SelectedIndex = 2,
                () => plando.setPlandoSettingsString("x"),
            };
            foreach (Action edit in edits)
            {
                int before = changes;
                edit();
                // Each edit must send at least one notification; more than one is allowed.
                Assert.True(changes > before);
            }
        }

        [Fact]
        public void processCheckedListBoxEvent_keepsTheStatesBothCodesRead()
        {
            // Called directly like this, the list control still shows whip unchecked, so both
            // codes below must come from the state the manager took from the event's new value.
            manager.processCheckedListBoxEvent(items, new ItemCheckEventArgs(2, CheckState.Checked, CheckState.Unchecked));
            Assert.Equal(VERSION + " tab=simple items=axe,whip", manager.getOptionsStringNew());
            // trackbar 5 at bits 3-6, up-down 10 at bits 7-13, items 0b110 at bits 17-19
            Assert.Equal("50140600", manager.getOptionsString());
        }
    }
}
