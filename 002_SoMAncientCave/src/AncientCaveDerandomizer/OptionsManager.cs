/*
 * Saves and restores the state of a set of WinForms controls as a settings code, in two formats: a
 * packed hex string and a readable, space-separated list of name=value pairs. Each add method
 * registers one control, or one radio-button group, under a property name. It records the
 * control's current value as the baseline, reserves a run of bits at the next free offset and
 * hooks a change event so every registered OptionsListener hears of edits. getOptionsString and
 * setOptions walk the controls by bit offset to pack and unpack them. getOptionsStringNew and
 * setOptionsNew write only values that differ from the baseline, read them back by name and reset
 * every unnamed control to its baseline. Registration order fixes the bit layout, so a packed code
 * reads back correctly only with the same controls added in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SoMAncientCave;
using System.Globalization;

namespace AncientCaveDerandomizer
{
    /// <summary>
    /// Each control kind has its own set of maps: the property name, its reverse lookup, the value
    /// the control held when it was registered and, where the text format needs them, the value
    /// names indexed like the control's positions.
    /// </summary>
    public class OptionsManager
    {
        /// <summary>
        /// A fixed culture makes decimal values from NumericUpDown controls use the same separator
        /// when written and when parsed, so a text code made on a machine with one locale reads
        /// back on a machine with another.
        /// </summary>
        private CultureInfo enUs = new CultureInfo("en-US");

        /// <summary>
        /// Key is the control's first bit offset in the packed code, value is the control itself
        /// (or the RadioButton[] for a group); the packed encoders step from one key to the next by
        /// adding each control's bit width.
        /// </summary>
        private Dictionary<int, object> options = new Dictionary<int, object>();
        /// <summary>
        /// Total bits reserved so far, which is also the key the next registered control gets.
        /// </summary>
        private int totalSize = 0;

        /// <summary>
        /// Live check states, one per item. The packed encoder and the text encoder read these
        /// lists rather than the control, and only processCheckedListBoxEvent updates them.
        /// </summary>
        private Dictionary<CheckedListBox, List<bool>> checkedListBoxStates = new Dictionary<CheckedListBox, List<bool>>();

        /// <summary>
        /// Baselines captured at registration. The text encoder omits a value equal to its
        /// baseline, and setOptionsNew restores the baseline for any property the string does not
        /// name.
        /// </summary>
        private Dictionary<CheckBox, bool> checkboxInitialValues = new Dictionary<CheckBox, bool>();
        private Dictionary<CheckBox, string> checkboxProperties = new Dictionary<CheckBox, string>();
        private Dictionary<string, CheckBox> checkboxPropertiesInv = new Dictionary<string, CheckBox>();

        /// <summary>
        /// Radio groups are keyed by array reference, so later lookups only work with the very
        /// array instance passed to addRadioButtonGroup, not a new array holding the same buttons.
        /// </summary>
        private Dictionary<RadioButton[], int> radioButtonInitialValues = new Dictionary<RadioButton[], int>();
        private Dictionary<RadioButton[], string> radioButtonProperties = new Dictionary<RadioButton[], string>();
        private Dictionary<string, RadioButton[]> radioButtonPropertiesInv = new Dictionary<string, RadioButton[]>();
        private Dictionary<RadioButton[], string[]> radioButtonPropertyValues = new Dictionary<RadioButton[], string[]>();

        private Dictionary<TrackBar, int> trackbarInitialValues = new Dictionary<TrackBar, int>();
        private Dictionary<TrackBar, string> trackbarProperties = new Dictionary<TrackBar, string>();
        private Dictionary<string, TrackBar> trackbarPropertiesInv = new Dictionary<string, TrackBar>();
        /// <summary>
        /// Names and numeric values are parallel arrays: valueNames[i] is the text for bar value
        /// values[i].
        /// </summary>
        private Dictionary<TrackBar, string[]> trackbarPropertyValueNames = new Dictionary<TrackBar, string[]>();
        private Dictionary<TrackBar, int[]> trackbarPropertyValues = new Dictionary<TrackBar, int[]>();

        private Dictionary<NumericUpDown, double> numericUpDownInitialValues = new Dictionary<NumericUpDown, double>();
        private Dictionary<NumericUpDown, string> numericUpDownProperties = new Dictionary<NumericUpDown, string>();
        private Dictionary<string, NumericUpDown> numericUpDownPropertiesInv = new Dictionary<string, NumericUpDown>();

        private Dictionary<ComboBox, int> comboboxInitialValues = new Dictionary<ComboBox, int>();
        private Dictionary<ComboBox, string> comboboxProperties = new Dictionary<ComboBox, string>();
        private Dictionary<string, ComboBox> comboboxPropertiesInv = new Dictionary<string, ComboBox>();
        private Dictionary<ComboBox, string[]> comboboxPropertyValues = new Dictionary<ComboBox, string[]>();

        private Dictionary<TabControl, int> tabInitialValues = new Dictionary<TabControl, int>();
        private Dictionary<TabControl, string> tabProperties = new Dictionary<TabControl, string>();
        private Dictionary<string, TabControl> tabPropertiesInv = new Dictionary<string, TabControl>();
        private Dictionary<TabControl, string[]> tabPropertyValues = new Dictionary<TabControl, string[]>();

        private Dictionary<CheckedListBox, List<bool>> checkedListBoxInitialValues = new Dictionary<CheckedListBox, List<bool>>();
        private Dictionary<CheckedListBox, string> checkedListBoxProperties = new Dictionary<CheckedListBox, string>();
        private Dictionary<string, CheckedListBox> checkedListBoxPropertiesInv = new Dictionary<string, CheckedListBox>();
        private Dictionary<CheckedListBox, string[]> checkedListBoxPropertyValues = new Dictionary<CheckedListBox, string[]>();

        /// <summary>
        /// Takes exactly one bit in the packed code, so totalSize grows by one.
        /// </summary>
        public void addCheckbox(CheckBox c, string propertyName)
        {
            options[totalSize] = c;
            checkboxInitialValues[c] = c.Checked;
            checkboxProperties[c] = propertyName;
            checkboxPropertiesInv[propertyName] = c;
            totalSize++;

            // Any check change, by the user or by the set methods, notifies the listeners.
            c.CheckedChanged += ListenerCallback;
        }

        /// <summary>
        /// Shared handler for every hooked control event; it ignores sender and arguments and calls
        /// each listener in the order they were added. With no listeners it does nothing.
        /// </summary>
        private void ListenerCallback(object sender, EventArgs e)
        {
            foreach (OptionsListener s in listeners)
            {
                s.optionsChanged();
            }
        }

        /// <summary>
        /// The group's packed width is ceil(log2(button count)) bits holding the checked button's
        /// index: 3 buttons give 2 bits, 5 give 3. valueNames is indexed like buttons.
        /// </summary>
        public void addRadioButtonGroup(RadioButton[] buttons, string propertyName, string[] valueNames)
        {
            int bitsNeeded = (int)Math.Ceiling(Math.Log(buttons.Length, 2));
            // The baseline is the index of the checked button; if several are checked, the last
            // one wins.
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i].Checked)
                {
                    radioButtonInitialValues[buttons] = i;
                }
            }

            // The text format separates entries with spaces, so a value name containing one could
            // not be read back; the message only warns and the group is still registered.
            foreach (string v in valueNames)
            {
                if (v.Contains(" "))
                {
                    MessageBox.Show("value contained space: " + v);
                }
            }

            radioButtonProperties[buttons] = propertyName;
            radioButtonPropertiesInv[propertyName] = buttons;
            radioButtonPropertyValues[buttons] = valueNames;

            options[totalSize] = buttons;
            totalSize += bitsNeeded;

            // Switching buttons within the group can raise CheckedChanged on more than one button,
            // so listeners may be called more than once per change.
            foreach (RadioButton r in buttons)
            {
                r.CheckedChanged += ListenerCallback;
            }
        }

        /// <summary>
        /// The text code writes the name at the same position as the bar's value in values, and
        /// reading it sets the bar to that value. The packed code stores the raw bar value in
        /// ceil(log2(Maximum + 1)) bits, so a Maximum of 10 gives 4 bits and one of 8 gives 4.
        /// </summary>
        public void addTrackbar(TrackBar bar, string propertyName, string[] valueNames, int[] values)
        {
            foreach (string v in valueNames)
            {
                if (v.Contains(" "))
                {
                    MessageBox.Show("value contained space: " + v);
                }
            }

            int bitsNeeded = (int)Math.Ceiling(Math.Log(bar.Maximum + 1, 2));

            options[totalSize] = bar;
            totalSize += bitsNeeded;
            
            trackbarProperties[bar] = propertyName;
            // The bar's raw Value is the baseline, and it is compared with the raw value, not the
            // name index, when writing text.
            trackbarInitialValues[bar] = bar.Value;
            trackbarProperties[bar] = propertyName;
            trackbarPropertiesInv[propertyName] = bar;
            trackbarPropertyValueNames[bar] = valueNames;
            trackbarPropertyValues[bar] = values;

            // Scroll is raised by user interaction, not when the set methods assign Value, so
            // restoring a code does not notify listeners through this bar.
            bar.Scroll += ListenerCallback;
        }

        /// <summary>
        /// The packed code stores the integer part of the value in ceil(log2(Maximum + 1)) bits, so
        /// a Maximum of 100 gives 7 bits. The text code keeps the full decimal value.
        /// </summary>
        public void addNumericUpDown(NumericUpDown upDown, string propertyName)
        {
            int bitsNeeded = (int)Math.Ceiling(Math.Log((double)upDown.Maximum + 1, 2));

            options[totalSize] = upDown;
            totalSize += bitsNeeded;

            numericUpDownProperties[upDown] = propertyName;
            // Kept as a double so the text encoder can compare it directly with the current value
            // converted the same way.
            numericUpDownInitialValues[upDown] = (double)upDown.Value;
            numericUpDownProperties[upDown] = propertyName;
            numericUpDownPropertiesInv[propertyName] = upDown;

            upDown.ValueChanged += ListenerCallback;
        }

        /// <summary>
        /// Packed width is ceil(log2(Items.Count)) bits holding SelectedIndex; valueNames must line
        /// up with the item indices because the text code looks names up by SelectedIndex.
        /// </summary>
        public void addComboBox(ComboBox comboBox, string propertyName, string[] valueNames)
        {
            foreach (string v in valueNames)
            {
                if (v.Contains(" "))
                {
                    MessageBox.Show("value contained space: " + v);
                }
            }

            // For example, 5 items give ceil(2.32) = 3 bits.
            int bitsNeeded = (int)Math.Ceiling(Math.Log(comboBox.Items.Count, 2));

            options[totalSize] = comboBox;
            totalSize += bitsNeeded;

            comboboxProperties[comboBox] = propertyName;
            // SelectedIndex is -1 when nothing is selected at registration time.
            comboboxInitialValues[comboBox] = comboBox.SelectedIndex;
            comboboxProperties[comboBox] = propertyName;
            comboboxPropertiesInv[propertyName] = comboBox;
            comboboxPropertyValues[comboBox] = valueNames;

            comboBox.SelectedIndexChanged += ListenerCallback;
        }

        /// <summary>
        /// Same scheme as the combo box but over TabCount: 3 tabs give 2 bits holding the selected
        /// tab index.
        /// </summary>
        public void addTabControl(TabControl tabs, string propertyName, string[] valueNames)
        {
            int bitsNeeded = (int)Math.Ceiling(Math.Log(tabs.TabCount, 2));

            options[totalSize] = tabs;
            totalSize += bitsNeeded;

            tabProperties[tabs] = propertyName;
            tabInitialValues[tabs] = tabs.SelectedIndex;
            tabProperties[tabs] = propertyName;
            tabPropertiesInv[propertyName] = tabs;
            tabPropertyValues[tabs] = valueNames;

            tabs.SelectedIndexChanged += ListenerCallback;
        }

        /// <summary>
        /// Unlike the other controls, a checked list box uses one bit per item, so its width equals
        /// Items.Count.
        /// </summary>
        public void addCheckedListBox(CheckedListBox checkedListBox, string propertyName, string[] valueNames)
        {
            int numItems = checkedListBox.Items.Count;
            options[totalSize] = checkedListBox;
            totalSize += numItems;

            // Two separate lists are built so the live state can change while the baseline stays
            // as registered.
            checkedListBoxStates[checkedListBox] = new List<bool>();
            checkedListBoxInitialValues[checkedListBox] = new List<bool>();
            for (int i = 0; i < numItems; i++)
            {
                checkedListBoxStates[checkedListBox].Add(checkedListBox.GetItemChecked(i));
                checkedListBoxInitialValues[checkedListBox].Add(checkedListBox.GetItemChecked(i));
            }

            checkedListBoxProperties[checkedListBox] = propertyName;
            checkedListBoxProperties[checkedListBox] = propertyName;
            checkedListBoxPropertiesInv[propertyName] = checkedListBox;
            checkedListBoxPropertyValues[checkedListBox] = valueNames;

            // SelectedIndexChanged follows item selection, not checking; check changes reach the
            // state list and the listeners only through processCheckedListBoxEvent.
            checkedListBox.SelectedIndexChanged += ListenerCallback;
        }

        private PlandoForm plandoForm = null;
        /// <summary>
        /// The plando form takes no bits in the packed code; it is only included in the text code
        /// and notifies listeners through its own change event.
        /// </summary>
        public void addPlando(PlandoForm plandoForm)
        {
            this.plandoForm = plandoForm;
            plandoForm.PlandoSettingsChanged += ListenerCallback;
        }

        /// <summary>
        /// This must be wired to the box's ItemCheck event. Without it the state list stays at its
        /// initial values and the box is never encoded as changed. Listeners hear each check
        /// change from here, once the new state is recorded.
        /// </summary>
        public void processCheckedListBoxEvent(CheckedListBox clb, ItemCheckEventArgs e)
        {
            // ItemCheck is raised before the control applies the new state, so NewValue is read
            // instead of asking the control.
            checkedListBoxStates[clb][e.Index] = e.NewValue == CheckState.Checked;
            ListenerCallback(clb, e);
        }

        /// <summary>
        /// Callback contract for anything that must react to a settings change; optionsChanged
        /// carries no detail, so an implementer has to read whatever state it needs itself.
        /// </summary>
        public interface OptionsListener
        {
            void optionsChanged();
        }

        /// <summary>
        /// Listeners are never removed, and each one is called once per event per time it was
        /// added.
        /// </summary>
        private List<OptionsListener> listeners = new List<OptionsListener>();
        public void addOptionsListener(OptionsListener listener)
        {
            listeners.Add(listener);
        }

        /// <summary>
        /// Builds the readable code: a version entry followed by one name=value entry per control
        /// whose value differs from its baseline. Tab controls are always written. A checked list
        /// box is written as a comma list of its checked item names. The plando string is appended
        /// last.
        /// </summary>
        public string getOptionsStringNew()
        {
            // The version entry comes first so setOptionsNew can tell which generator version the
            // string was made for.
            string ret = "version=" + AncientCaveGenerator.VERSION_NUMBER + " ";

            foreach (object o in options.Values)
            {
                if (o is CheckBox)
                {
                    CheckBox c = (CheckBox)o;
                    // Checked writes "yes" and unchecked "no", but only when that differs from the
                    // registration value.
                    if (c.Checked != checkboxInitialValues[c])
                    {
                        ret += checkboxProperties[c] + "=" + (c.Checked ? "yes" : "no") + " ";
                    }
                }
                else if (o is RadioButton[])
                {
                    RadioButton[] buttons = (RadioButton[])o;
                    for (int i = 0; i < buttons.Length; i++)
                    {
                        if (buttons[i].Checked)
                        {
                            // Only the first checked button is considered; the loop breaks after
                            // it whether or not anything was written.
                            if (i != radioButtonInitialValues[buttons])
                            {
                                ret += radioButtonProperties[buttons] + "=" + radioButtonPropertyValues[buttons][i] + " ";
                            }
                            break;
                        }
                    }
                }
                else if (o is TrackBar)
                {
                    TrackBar bar = (TrackBar)o;
                    int val = bar.Value;
                    // Finds the position of the bar's value in the values array; if the value
                    // occurs more than once, the last position is used for the name.
                    int index = -1;
                    for (int i = 0; i < trackbarPropertyValues[(bar)].Length; i++)
                    {
                        if (trackbarPropertyValues[(bar)][i] == val)
                        {
                            index = i;
                        }
                    }
                    if (val != trackbarInitialValues[bar])
                    {
                        ret += trackbarProperties[bar] + "=" + trackbarPropertyValueNames[bar][index] + " ";
                    }
                }
                else if (o is NumericUpDown)
                {
                    NumericUpDown upDown = (NumericUpDown)o;
                    double val = (double)upDown.Value;
                    // Values are written with the en-US culture, so 2.5 becomes "2.5" on any
                    // machine.
                    if (val != numericUpDownInitialValues[upDown])
                    {
                        ret += numericUpDownProperties[upDown] + "=" + val.ToString(enUs) + " ";
                    }
                }
                else if (o is ComboBox)
                {
                    ComboBox comboBox = (ComboBox)o;
                    int val = comboBox.SelectedIndex;
                    if (val != comboboxInitialValues[comboBox])
                    {
                        ret += comboboxProperties[comboBox] + "=" + comboboxPropertyValues[comboBox][val] + " ";
                    }
                }
                else if (o is TabControl)
                {
                    TabControl tabs = (TabControl)o;
                    int val = tabs.SelectedIndex;
                    // No baseline check here, so every tab control appears in the text code even
                    // when its selection is unchanged.
                    ret += tabProperties[tabs] + "=" + tabPropertyValues[tabs][val] + " ";
                }
                else if (o is CheckedListBox)
                {
                    CheckedListBox clb = (CheckedListBox)o;
                    // Any item that differs from its baseline causes the whole list of currently
                    // checked items to be written, not just the changed ones.
                    bool changedValues = false;
                    for (int i = 0; i < checkedListBoxStates[clb].Count; i++)
                    {
                        if (checkedListBoxInitialValues[clb][i] != checkedListBoxStates[clb][i])
                        {
                            changedValues = true;
                        }
                    }
                    if (changedValues)
                    {
                        // For example, items "a", "b", "c" with "a" and "c" checked give
                        // "name=a,c"; with none checked the entry is just "name=".
                        ret += checkedListBoxProperties[clb] + "=";
                        bool addedComma = false;
                        for (int i = 0; i < checkedListBoxStates[clb].Count; i++)
                        {
                            if (checkedListBoxStates[clb][i]) {
                                if (addedComma)
                                {
                                    ret += ",";
                                }
                                ret += checkedListBoxPropertyValues[clb][i];
                                addedComma = true;
                            }
                        }
                        ret += " ";
                    }
                }
            }
            // Whatever the plando form returns is appended as is, after the trailing space of the
            // last control entry.
            if (plandoForm != null)
            {
                ret += plandoForm.getPlandoSettingsString();
            }
            // Removes the trailing space left by the last entry.
            return ret.Trim();
        }

        /// <summary>
        /// Packs every registered control into a bit stream and returns it as uppercase hex, two
        /// characters per byte. With no controls registered it returns an empty string.
        /// </summary>
        public string getOptionsString()
        {
            if (!options.ContainsKey(0))
            {
                return "";
            }

            // One byte per started group of 8 bits plus one more: totalSize 3 gives ceil(1.375) =
            // 2 bytes, totalSize 16 gives 3.
            byte[] data = new byte[(int)Math.Ceiling((totalSize) / 8.0 + 1)];

            int n = 0;
            // The walk starts at offset 0 and each branch advances n by that control's width, then
            // looks up the control registered at the new offset; it stops at the first offset with
            // no control.
            object o = options[n];
            while (o != null)
            {
                int byteOffset = n / 8;
                if (o is CheckBox)
                {
                    if (((CheckBox)o).Checked)
                    {
                        // Stream bit n lands in byte n/8 at bit n%8, so bits fill each byte from
                        // its lowest bit up.
                        data[byteOffset] |= (byte)(1 << (n) % 8);
                    }
                    else
                    {
                        data[byteOffset] &= (byte)~(1 << (n) % 8);
                    }
                    n++;

                }
                else if (o is RadioButton[])
                {
                    RadioButton[] buttons = (RadioButton[])o;
                    // The width is recomputed here the same way addRadioButtonGroup did, so writer
                    // and reader agree without storing it.
                    int bitsNeeded = (int)Math.Ceiling(Math.Log(buttons.Length, 2));
                    int groupEnd = n + bitsNeeded;
                    for (int i = 0; i < buttons.Length; i++)
                    {
                        if (buttons[i].Checked)
                        {
                            int btVal = i;
                            // The index is written most significant bit first. Example: a checked
                            // checkbox at bit 0 then a 3-button group with button 2 checked at
                            // bits 1 and 2: 2 is binary 10, so stream bit 1 is set and bit 2
                            // clear, making the first byte 0x03 and the code "0300".
                            for (int j = bitsNeeded - 1; j >= 0; j--)
                            {
                                byteOffset = n / 8;
                                if ((btVal & (1 << j)) > 0)
                                {
                                    data[byteOffset] |= (byte)(1 << (n) % 8);
                                }
                                else
                                {
                                    data[byteOffset] &= (byte)~(1 << (n) % 8);
                                }
                                n++;
                            }

                            break;
                        }
                    }
                    // If no button is checked, the group's bits stay 0 and n still moves past
                    // them, so the next control starts where the reader expects it.
                    n = groupEnd;

                }
                else if (o is TrackBar)
                {
                    TrackBar bar = (TrackBar)o;
                    // Stores the raw Value, not its position in the values array, so the text
                    // names play no part in the packed code.
                    int bitsNeeded = (int)Math.Ceiling(Math.Log(bar.Maximum + 1, 2));
                    int val = bar.Value;
                    for (int j = bitsNeeded - 1; j >= 0; j--)
                    {
                        byteOffset = n / 8;
                        if ((val & (1 << j)) > 0)
                        {
                            data[byteOffset] |= (byte)(1 << (n) % 8);
                        }
                        else
                        {
                            data[byteOffset] &= (byte)~(1 << (n) % 8);
                        }
                        n++;
                    }
                }
                else if (o is NumericUpDown)
                {
                    NumericUpDown upDown = (NumericUpDown)o;
                    int bitsNeeded = (int)Math.Ceiling(Math.Log((double)upDown.Maximum + 1, 2));
                    // The cast drops any fraction, so 2.75 is packed as 2 and reads back as 2.
                    int val = (int)upDown.Value;
                    for (int j = bitsNeeded - 1; j >= 0; j--)
                    {
                        byteOffset = n / 8;
                        if ((val & (1 << j)) > 0)
                        {
                            data[byteOffset] |= (byte)(1 << (n) % 8);
                        }
                        else
                        {
                            data[byteOffset] &= (byte)~(1 << (n) % 8);
                        }
                        n++;
                    }
                }
                else if (o is ComboBox)
                {
                    ComboBox comboBox = (ComboBox)o;
                    int bitsNeeded = (int)Math.Ceiling(Math.Log(comboBox.Items.Count, 2));
                    // The selected index is written in the combo box's reserved width, most
                    // significant bit first.
                    int val = comboBox.SelectedIndex;
                    for (int j = bitsNeeded - 1; j >= 0; j--)
                    {
                        byteOffset = n / 8;
                        if ((val & (1 << j)) > 0)
                        {
                            data[byteOffset] |= (byte)(1 << (n) % 8);
                        }
                        else
                        {
                            data[byteOffset] &= (byte)~(1 << (n) % 8);
                        }
                        n++;
                    }
                }
                else if (o is TabControl)
                {
                    TabControl tabs = (TabControl)o;
                    int bitsNeeded = (int)Math.Ceiling(Math.Log(tabs.TabCount, 2));
                    int val = tabs.SelectedIndex;
                    for (int j = bitsNeeded - 1; j >= 0; j--)
                    {
                        byteOffset = n / 8;
                        if ((val & (1 << j)) > 0)
                        {
                            data[byteOffset] |= (byte)(1 << (n) % 8);
                        }
                        else
                        {
                            data[byteOffset] &= (byte)~(1 << (n) % 8);
                        }
                        n++;
                    }
                }
                else if (o is CheckedListBox)
                {
                    CheckedListBox clb = (CheckedListBox)o;
                    int numItems = clb.Items.Count;
                    // Builds an integer with bit i set when item i is checked, taken from the
                    // tracked state list rather than from the control.
                    int val = 0;
                    for (int i = 0; i < numItems; i++)
                    {
                        if (checkedListBoxStates[clb][i])
                        {
                            val |= (1 << i);
                        }
                    }
                    // Writing from the highest bit down puts the last item first in the stream:
                    // with items 0 and 2 of three checked, val is 0b101 and the stream gets 1, 0,
                    // 1.
                    for (int j = numItems - 1; j >= 0; j--)
                    {
                        byteOffset = n / 8;
                        if ((val & (1 << j)) > 0)
                        {
                            data[byteOffset] |= (byte)(1 << (n) % 8);
                        }
                        else
                        {
                            data[byteOffset] &= (byte)~(1 << (n) % 8);
                        }
                        n++;
                    }
                }
                // The next control must start exactly where this one ended; when no control is
                // keyed at n, the walk ends.
                o = (options.ContainsKey(n)) ? options[n] : null;
            }
            string ret = "";
            // Every byte, including the final extra one, becomes two uppercase hex digits, so the
            // code is always twice the buffer length.
            foreach (byte b in data)
            {
                ret += (b.ToString("X2"));
            }
            return ret;
        }

        /*
         * Takes a string in format of "X=Y" where X is a property name set by one of the adders, and Y is a new value
         * EX: setOptionsNew("showSpoilers=yes")
         */
        public void setOptionsNew(string enteredString)
        {
            // Entries are split on single spaces, so two spaces in a row produce an empty entry,
            // which has no '=' and throws below.
            string[] entries = enteredString.Trim().Split(' ');
            Dictionary<string, string> properties = new Dictionary<string, string>();
            bool? versionDetected = null;
            List<string> propertyKeys = new List<string>();
            foreach (string e in entries)
            {
                string entry = e.Trim();
                // Only the first '=' splits name from value, so a value may itself contain '='.
                int idx = entry.IndexOf('=');
                List<string> spl = new List<string>();
                if (idx >= 0)
                {
                    spl.Add(entry.Substring(0, idx));
                    spl.Add(entry.Substring(idx + 1));
                }
                if (spl.Count == 2)
                {
                    // A later entry with the same name replaces the earlier value, but the name is
                    // added to propertyKeys once per entry; only one copy is removed when it is
                    // applied, so a repeated name ends up reported as unrecognized.
                    properties[spl[0]] = spl[1];
                    if (spl[0] == "version")
                    {
                        // True on an exact match with the current version, false on any other; it
                        // stays null if no version entry appears, and is passed to every
                        // OptionsException so the caller can tell a version mismatch apart.
                        versionDetected = spl[1] == AncientCaveGenerator.VERSION_NUMBER;
                    }
                    else
                    {
                        propertyKeys.Add(spl[0]);
                    }
                }
                else
                {
                    // The exception is raised before any control is changed, since no control has
                    // been touched at this point.
                    throw new OptionsException(versionDetected, "Unexpected string: " + e);
                }
            }


            // Without a plandoSettings entry the form is given an empty string, so the plando
            // settings are also reset along with everything else.
            if (plandoForm != null)
            {
                if (properties.ContainsKey("plandoSettings"))
                {
                    plandoForm.setPlandoSettingsString(properties["plandoSettings"]);
                    propertyKeys.Remove("plandoSettings");
                }
                else
                {
                    plandoForm.setPlandoSettingsString("");
                }

            }

            // Every registered control is set here, named or not: unnamed ones go back to their
            // registration value. An exception partway through leaves the controls handled so far
            // already changed.
            foreach (object o in options.Values)
            {
                if (o is CheckBox)
                {
                    CheckBox c = (CheckBox)o;
                    bool val = checkboxInitialValues[c];
                    string propertyName = checkboxProperties[c];
                    if (properties.ContainsKey(propertyName))
                    {
                        propertyKeys.Remove(propertyName);
                        string propertyVal = properties[propertyName].ToLower();
                        // Matching is case-insensitive, and any text outside this list, such as
                        // "no" or "off", simply unchecks the box rather than raising an error.
                        val = propertyVal == "yes" || propertyVal == "y" || propertyVal == "1" || propertyVal == "on" || propertyVal == "enable" || propertyVal == "enabled" || propertyVal == "true";
                    }
                    // Assigning Checked fires CheckedChanged, so listeners run once per changed
                    // checkbox during the load.
                    c.Checked = val;
                }
                else if (o is RadioButton[])
                {
                    RadioButton[] buttons = (RadioButton[])o;
                    string propertyName = radioButtonProperties[buttons];
                    int val = radioButtonInitialValues[buttons];
                    if (properties.ContainsKey(propertyName))
                    {
                        propertyKeys.Remove(propertyName);
                        string propertyVal = properties[propertyName].ToLower();
                        bool valueFound = false;
                        // The name is matched case-insensitively against the group's value names;
                        // an unknown name throws before any button in the group changes.
                        for (int i = 0; i < radioButtonPropertyValues[buttons].Length; i++)
                        {
                            string vName = radioButtonPropertyValues[buttons][i];
                            if (propertyVal == vName.ToLower())
                            {
                                val = i;
                                valueFound = true;
                                break;
                            }
                        }
                        if (!valueFound)
                        {
                            throw new OptionsException(versionDetected, propertyVal + " is not a valid value for " + propertyName);
                        }
                    }
                    for (int i = 0; i < buttons.Length; i++)
                    {
                        buttons[i].Checked = i == val;
                    }
                }
                else if (o is TrackBar)
                {
                    TrackBar bar = (TrackBar)o;
                    string propertyName = trackbarProperties[bar];
                    int val = trackbarInitialValues[bar];
                    if (properties.ContainsKey(propertyName))
                    {
                        propertyKeys.Remove(propertyName);
                        string propertyVal = properties[propertyName].ToLower();
                        bool valueFound = false;
                        for (int i = 0; i < trackbarPropertyValueNames[(bar)].Length; i++)
                        {
                            string vName = trackbarPropertyValueNames[(bar)][i];
                            if (propertyVal == vName.ToLower())
                            {
                                val = trackbarPropertyValues[(bar)][i];
                                valueFound = true;
                                break;
                            }
                        }
                        if (!valueFound)
                        {
                            throw new OptionsException(versionDetected, propertyVal + " is not a valid value for " + propertyName);
                        }
                    }
                    // The value from the name table, or the baseline, is clamped to the bar's
                    // Minimum..Maximum before assignment.
                    bar.Value = val > bar.Maximum ? bar.Maximum : (val < bar.Minimum ? bar.Minimum : val);
                }
                else if (o is NumericUpDown)
                {
                    NumericUpDown upDown = (NumericUpDown)o;
                    string propertyName = numericUpDownProperties[upDown];
                    double val = numericUpDownInitialValues[upDown];
                    if (properties.ContainsKey(propertyName))
                    {
                        bool valueFound = false;
                        propertyKeys.Remove(propertyName);
                        try
                        {
                            // Parsing uses en-US, so "2.5" is accepted and "2,5" is not; a parse
                            // failure is swallowed and then reported as an invalid value below.
                            double propertyVal = double.Parse(properties[propertyName], enUs);

                            if ((propertyVal >= (double)upDown.Minimum) && (propertyVal <= (double)upDown.Maximum))
                            {
                                valueFound = true;
                                // Only values inside Minimum..Maximum are assigned; anything else
                                // leaves the control unchanged and throws.
                                upDown.Value = new decimal(propertyVal);
                            }
                        }
                        catch (Exception) { }
                        if (!valueFound)
                        {
                            throw new OptionsException(versionDetected, properties[propertyName] + " is not a valid value for " + propertyName);
                        }
                    }
                    else
                    {
                        // The baseline is converted back from double to decimal when no entry
                        // names this control.
                        upDown.Value = new decimal(val);
                    }
                }
                else if (o is ComboBox)
                {
                    ComboBox comboBox = (ComboBox)o;
                    string propertyName = comboboxProperties[comboBox];
                    int val = comboboxInitialValues[comboBox];
                    if (properties.ContainsKey(propertyName))
                    {
                        propertyKeys.Remove(propertyName);
                        string propertyVal = properties[propertyName].ToLower();
                        bool valueFound = false;
                        for (int i = 0; i < comboboxPropertyValues[(comboBox)].Length; i++)
                        {
                            string vName = comboboxPropertyValues[(comboBox)][i];
                            if (propertyVal == vName.ToLower())
                            {
                                val = i;
                                valueFound = true;
                                break;
                            }
                        }
                        if (!valueFound)
                        {
                            throw new OptionsException(versionDetected, propertyVal + " is not a valid value for " + propertyName);
                        }
                    }
                    int comboBoxMaxIndex = comboBox.Items.Count - 1;
                    int comboBoxMinIndex = 0;
                    // The index is clamped to 0..Items.Count-1 before assignment.
                    comboBox.SelectedIndex = val > comboBoxMaxIndex ? comboBoxMaxIndex : (val < comboBoxMinIndex ? comboBoxMinIndex : val);
                }
                else if (o is TabControl)
                {
                    TabControl tabs = (TabControl)o;
                    string propertyName = tabProperties[tabs];
                    int val = tabInitialValues[tabs];
                    if (properties.ContainsKey(propertyName))
                    {
                        propertyKeys.Remove(propertyName);
                        string propertyVal = properties[propertyName].ToLower();
                        bool valueFound = false;
                        for (int i = 0; i < tabPropertyValues[(tabs)].Length; i++)
                        {
                            string vName = tabPropertyValues[(tabs)][i];
                            if (propertyVal == vName.ToLower())
                            {
                                val = i;
                                valueFound = true;
                                break;
                            }
                        }
                        if (!valueFound)
                        {
                            throw new OptionsException(versionDetected, propertyVal + " is not a valid value for " + propertyName);
                        }
                    }
                    int tabMaxIndex = tabs.TabCount - 1;
                    int tabMinIndex = 0;
                    // Clamped to the valid tab range in the same way as the combo box index.
                    tabs.SelectedIndex = val > tabMaxIndex ? tabMaxIndex : (val < tabMinIndex ? tabMinIndex : val);
                }
                else if (o is CheckedListBox)
                {
                    CheckedListBox clb = (CheckedListBox)o;
                    string propertyName = checkedListBoxProperties[clb];
                    List<bool> val = checkedListBoxInitialValues[clb];
                    if (properties.ContainsKey(propertyName))
                    {
                        propertyKeys.Remove(propertyName);
                        // A named list replaces the baseline completely: each item becomes checked
                        // only if its name appears in the comma list, so "name=" unchecks all
                        // items.
                        val = new List<bool>();
                        string propertyVal = properties[propertyName].ToLower();
                        string[] vals = propertyVal.Split(',');
                        List<string> vals2 = new List<string>();
                        foreach (string v in vals)
                        {
                            vals2.Add(v.ToLower());
                        }
                        for (int i = 0; i < checkedListBoxPropertyValues[(clb)].Length; i++)
                        {
                            // Names in the list that match no item are ignored without an error.
                            val.Add(vals2.Contains(checkedListBoxPropertyValues[(clb)][i].ToLower()));
                        }
                    }
                    for (int i = 0; i < val.Count; i++)
                    {
                        // SetItemChecked raises ItemCheck, so if that event is wired to
                        // processCheckedListBoxEvent the tracked state list follows the new
                        // values.
                        clb.SetItemChecked(i, val[i]);
                    }
                }
            }
            // Any name left over matched no registered control; it is reported after all known
            // values have already been applied.
            if (propertyKeys.Count > 0)
            {
                string propStr = "";
                for (int i = 0; i < propertyKeys.Count; i++)
                {
                    propStr += propertyKeys[i];
                    if (i < (propertyKeys.Count-1))
                    {
                        propStr += ", ";
                    }
                }
                throw new OptionsException(versionDetected, "Unrecognized properties: " + propStr);
            }
            // The version check comes last, so a string with no version entry or a different one
            // is still fully applied and then throws with a null message.
            if (!versionDetected.HasValue || !versionDetected.Value)
            {
                throw new OptionsException(versionDetected, null);
            }
        }

        /// <summary>
        /// Reverse of getOptionsString: reads two hex digits per buffer byte and walks the controls
        /// by bit offset, setting each from its bits. Does nothing if no controls are registered.
        /// </summary>
        public void setOptions(string enteredString)
        {
            if (!options.ContainsKey(0))
            {
                return;
            }

            // The same size formula as the encoder, so exactly that many bytes are read and any
            // extra characters in the input are ignored.
            byte[] data = new byte[(int)Math.Ceiling((totalSize) / 8.0 + 1)];

            for (int i = 0; i < data.Length; i++)
            {
                // An input shorter than twice the buffer length makes Substring throw, and a
                // non-hex pair makes byte.Parse throw, before any control is changed.
                string hex = enteredString.Substring(i * 2, 2);
                data[i] = byte.Parse(hex, System.Globalization.NumberStyles.AllowHexSpecifier);
            }

            int n = 0;
            // Same walk as the encoder: the width consumed for each control moves n to the next
            // control's offset.
            object o = options[n];
            while (o != null)
            {

                int byteOffset = n / 8;
                // A checkbox reads the single bit at its offset; the other branches rebuild an
                // integer most significant bit first, mirroring the encoder.
                if (o is CheckBox)
                {
                    ((CheckBox)o).Checked = (data[byteOffset] & (1 << (n) % 8)) > 0;
                    n++;
                }
                else if (o is RadioButton[])
                {
                    RadioButton[] buttons = (RadioButton[])o;
                    int bitsNeeded = (int)Math.Ceiling(Math.Log(buttons.Length, 2));
                    int btVal = 0;
                    // With "0300" after a checkbox, stream bit 1 is set and bit 2 clear, so btVal
                    // becomes binary 10 = 2.
                    for (int j = bitsNeeded - 1; j >= 0; j--)
                    {
                        byteOffset = n / 8;
                        if ((data[byteOffset] & (1 << (n) % 8)) > 0)
                        {
                            btVal |= (1 << (j));
                        }
                        n++;
                    }
                    for (int i = 0; i < buttons.Length; i++)
                    {
                        // Exactly the button at the decoded index is checked; an index with no
                        // matching button leaves every button in the group unchecked.
                        buttons[i].Checked = (i == btVal);
                    }
                }
                else if (o is TrackBar)
                {
                    TrackBar bar = (TrackBar)o;
                    int bitsNeeded = (int)Math.Ceiling(Math.Log(bar.Maximum + 1, 2));
                    int val = 0;
                    for (int j = bitsNeeded - 1; j >= 0; j--)
                    {
                        byteOffset = n / 8;
                        if ((data[byteOffset] & (1 << (n) % 8)) > 0)
                        {
                            val |= (1 << (j));
                        }
                        n++;
                    }
                    // The decoded raw value is clamped to the bar's range, since the bit width can
                    // express values above Maximum.
                    bar.Value = val > bar.Maximum ? bar.Maximum : (val < bar.Minimum ? bar.Minimum : val);
                }
                else if (o is NumericUpDown)
                {
                    NumericUpDown upDown = (NumericUpDown)o;
                    int bitsNeeded = (int)Math.Ceiling(Math.Log((double)upDown.Maximum + 1, 2));
                    int val = 0;
                    for (int j = bitsNeeded - 1; j >= 0; j--)
                    {
                        byteOffset = n / 8;
                        if ((data[byteOffset] & (1 << (n) % 8)) > 0)
                        {
                            val |= (1 << (j));
                        }
                        n++;
                    }
                    // The decoded integer is clamped to the control's range; any fraction packed
                    // earlier was already lost.
                    upDown.Value = val > upDown.Maximum ? upDown.Maximum : (val < upDown.Minimum ? upDown.Minimum : val);
                }
                else if (o is ComboBox)
                {
                    ComboBox comboBox = (ComboBox)o;
                    int bitsNeeded = (int)Math.Ceiling(Math.Log(comboBox.Items.Count, 2));
                    int val = 0;
                    for (int j = bitsNeeded - 1; j >= 0; j--)
                    {
                        byteOffset = n / 8;
                        if ((data[byteOffset] & (1 << (n) % 8)) > 0)
                        {
                            val |= (1 << (j));
                        }
                        n++;
                    }
                    int comboBoxMaxIndex = comboBox.Items.Count - 1;
                    int comboBoxMinIndex = 0;
                    // Clamped to the valid item indices because the bit width can hold indices
                    // past the last item.
                    comboBox.SelectedIndex = val > comboBoxMaxIndex ? comboBoxMaxIndex : (val < comboBoxMinIndex ? comboBoxMinIndex : val);
                }
                else if (o is TabControl)
                {
                    TabControl tabs = (TabControl)o;
                    int bitsNeeded = (int)Math.Ceiling(Math.Log(tabs.TabCount, 2));
                    int val = 0;
                    for (int j = bitsNeeded - 1; j >= 0; j--)
                    {
                        byteOffset = n / 8;
                        if ((data[byteOffset] & (1 << (n) % 8)) > 0)
                        {
                            val |= (1 << (j));
                        }
                        n++;
                    }
                    int tabMaxIndex = tabs.TabCount - 1;
                    int tabMinIndex = 0;
                    tabs.SelectedIndex = val > tabMaxIndex ? tabMaxIndex : (val < tabMinIndex ? tabMinIndex : val);
                }
                else if (o is CheckedListBox)
                {
                    CheckedListBox clb = (CheckedListBox)o;
                    int numItems = clb.Items.Count;
                    int val = 0;
                    // Stream bits are read back into the same positions the encoder used, so the
                    // first bit read is the last item.
                    for (int j = numItems - 1; j >= 0; j--)
                    {
                        byteOffset = n / 8;
                        if ((data[byteOffset] & (1 << (n) % 8)) > 0)
                        {
                            val |= (1 << (j));
                        }
                        n++;
                    }
                    for (int i = 0; i < numItems; i++)
                    {
                        // Item i is checked when bit i is set; the tracked state list only follows
                        // if ItemCheck is wired to processCheckedListBoxEvent.
                        clb.SetItemChecked(i, ((val & (1 << i)) > 0));
                    }
                }
                // The loop ends at the first offset with no registered control, matching where the
                // encoder stopped.
                o = (options.ContainsKey(n)) ? options[n] : null;
            }
        }
    }
}
