/*
 * Tests for the options dialog. Each test builds an OptionsForm on an OptionsState, sets its
 * private controls by reflection and checks either the controls or the fields written back to the
 * state. The tests use a fixed en-US culture and a timer that answers message boxes and file or
 * colour dialogs. Running them one after another matters because the culture and
 * Application.OpenForms are shared by every test. Unit conversions are checked with worked
 * numbers: 1440 twips is one inch, 2.54 cm or 72 points.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Demo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Demo.Tests
{
    public class OptionsFormTests : IDisposable
    {
        /// <summary>
        /// The thread's culture before the test starts. Dispose puts it back, so a test that
        /// switches to de-DE does not affect later tests.
        /// </summary>
        private readonly CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        /// <summary>
        /// Texts of the message boxes answered by WhenModal, in the order they appeared. A test
        /// compares this list with the one warning it expects.
        /// </summary>
        private readonly List<string> shown = new List<string>();

        public OptionsFormTests()
        {
            // en-US fixes '.' as the decimal separator for typed numbers and makes inches the unit
            // chosen for an unset unit.
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }

        // Opens the dialog as the example does and shows it, so Apply and Cancel close a real window.
        private static OptionsForm Open(OptionsState state)
        {
            // Show and DoEvents let the form finish loading before the test reads or changes its
            // controls.
            OptionsForm form = new OptionsForm(state);
            form.Show();
            Application.DoEvents();
            return form;
        }

        private static T Get<T>(OptionsForm form, string field)
        {
            // Reads a private instance field of the form by name. A misspelt name makes GetField
            // return null and the test fail with a NullReferenceException.
            return (T)typeof(OptionsForm).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        // Answers the next modal window (message box or common dialog) once it is up, so no test hangs on it.
        private void WhenModal(Action<Form> answer)
        {
            // A Windows Forms timer ticks on the UI thread, so it keeps firing while a modal loop
            // pumps messages. That loop starts inside the PerformClick or call that comes next.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // The first visible open form that is not the options dialog is taken as the modal
                // window. Until one appears, the tick does nothing and the timer keeps polling.
                Form modal = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !(f is OptionsForm) && f.Visible);
                if (modal == null) return;
                // Stopped before answering, so each call to WhenModal handles exactly one modal
                // window.
                timer.Stop();
                // The private msgbox_text field exists only on the message box form, so common
                // dialogs add nothing to shown.
                FieldInfo text = modal.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                if (text != null) shown.Add((string)text.GetValue(modal));
                answer(modal);
            };
            timer.Start();
        }

        private void CloseMessageBox()
        {
            WhenModal(f => f.Close());
        }

        /// <summary>
        /// Walks every descendant depth-first, each parent before its children. This reaches
        /// controls nested in group boxes, panels and dialogs.
        /// </summary>
        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control k in All(c)) yield return k;
            }
        }

        [Fact]
        public void D1_Open_ShowsStoredValuesInTheirUnits()
        {
            // marginTop 1440 twips shown in cm gives 2.54. The state sets only the border-space
            // unit, so the expected border texts also rely on the state's default values.
            OptionsState state = new OptionsState { title = "Report", setMargins = true, hasBorder = true, paperSizeCustom = true, printPageNumbers = true, marginUnit = OptionsState.UNIT_CM, marginTop = 1440, borderSpaceUnit = OptionsState.UNIT_IN, pictQuality = 5 };
            OptionsForm form = Open(state);
            Assert.Equal("Report", Get<TextBox>(form, "TitleBox").Text);
            Assert.Equal("2.54", Get<TextBox>(form, "MarginTopTextBox").Text);
            Assert.Equal("1.5", Get<TextBox>(form, "BorderWidthTextBox").Text);
            Assert.Equal("0.5", Get<TextBox>(form, "BorderSpacingTextBox").Text);
            // An unset unit follows the locale: inches under en-US.
            Assert.Equal(0, Get<ComboBox>(form, "PaperSizeUnitComboBox").SelectedIndex);
            // 8.5 in an unset unit under en-US is 8.5 inches. The 0.25 for the page number
            // distance also comes from the state's default.
            Assert.Equal("8.5", Get<TextBox>(form, "PaperSizeWidthTextBox").Text);
            Assert.Equal("0.25", Get<TextBox>(form, "PageNumDistanceTextBox").Text);
            Assert.Equal(1, Get<ComboBox>(form, "PageNumVertAlignComboBox").SelectedIndex);
            Assert.Equal(1, Get<ComboBox>(form, "PageNumHorizAlignComboBox").SelectedIndex);
            // pictQuality 5 is shown at index 4. D2 confirms the mapping value = index + 1, since
            // index 0 is written back as 1.
            Assert.Equal(4, Get<ComboBox>(form, "PictQualityComboBox").SelectedIndex);
            Assert.Equal(1, Get<ComboBox>(form, "BorderTypeComboBox").SelectedIndex);
            Assert.True(Get<CheckBox>(form, "ClearBackgroundCheckBox").Checked);
            form.Close();
        }

        [Fact]
        public void D2_Apply_WritesEveryFieldBackInTwipsAndCloses()
        {
            OptionsState state = new OptionsState();
            OptionsForm form = Open(state);
            Get<TextBox>(form, "TitleBox").Text = "New";
            Get<CheckBox>(form, "MarginCheckBox").Checked = true;
            // Index 1 of the unit box is written back as UNIT_CM, so the margin texts below are
            // read as centimetres.
            Get<ComboBox>(form, "MarginUnitComboBox").SelectedIndex = 1;
            // A bottom margin of 1 cm becomes 566 twips below (1440 / 2.54 ≈ 566.9), so the
            // expected result drops the fraction rather than rounding up.
            Get<TextBox>(form, "MarginTopTextBox").Text = "2.54";
            Get<TextBox>(form, "MarginBottomTextBox").Text = "1";
            Get<TextBox>(form, "MarginLeftTextBox").Text = "0";
            Get<TextBox>(form, "MarginRightTextBox").Text = "0";
            Get<CheckBox>(form, "BorderCheckBox").Checked = true;
            // A border width of "2" becomes 40, which is 2 × 20 twips per point. Border spacing
            // "1" becomes 1440, one inch under the en-US default unit.
            Get<TextBox>(form, "BorderWidthTextBox").Text = "2";
            Get<TextBox>(form, "BorderSpacingTextBox").Text = "1";
            Get<CheckBox>(form, "PaperSizeCustomCheckBox").Checked = true;
            // Paper of 8 by 11 in the default inch unit gives 8 × 1440 = 11520 and 11 × 1440 =
            // 15840.
            Get<TextBox>(form, "PaperSizeWidthTextBox").Text = "8";
            Get<TextBox>(form, "PaperSizeHeightTextBox").Text = "11";
            Get<RadioButton>(form, "OrientLandscapeRadioButton").Checked = true;
            Get<CheckBox>(form, "PageNumCheckBox").Checked = true;
            Get<TextBox>(form, "PageNumDistanceTextBox").Text = "0.5";
            // Horizontal index 2 is stored as 8 and vertical index 0 as 1, so the stored alignment
            // codes are not the list indexes.
            Get<ComboBox>(form, "PageNumHorizAlignComboBox").SelectedIndex = 2;
            Get<ComboBox>(form, "PageNumVertAlignComboBox").SelectedIndex = 0;
            Get<CheckBox>(form, "OwnerPwdCheckBox").Checked = true;
            Get<TextBox>(form, "OwnerPwdTextBox").Text = "secret";
            Get<ComboBox>(form, "PictQualityComboBox").SelectedIndex = 0;
            Get<CheckBox>(form, "DuplexLongCheckBox").Checked = true;
            Get<CheckBox>(form, "HideCommentsCheckBox").Checked = true;
            // After Apply succeeds the form is disposed, so every assert below reads only the
            // state.
            Get<Button>(form, "ApplyButton").PerformClick();

            Assert.True(form.IsDisposed);
            Assert.Equal("New", state.title);
            Assert.Equal(OptionsState.UNIT_CM, state.marginUnit);
            Assert.Equal(1440, state.marginTop);
            Assert.Equal(566, state.marginBottom);
            Assert.Equal(40, state.borderWidth);
            Assert.Equal(1440, state.borderSpace);
            Assert.Equal(11520, state.paperSizeWidth);
            Assert.Equal(15840, state.paperSizeHeight);
            Assert.False(state.paperOrientIsPortrait);
            Assert.Equal(720, state.distanceFromEdge);
            Assert.Equal(8, state.horizontalAlignment);
            Assert.Equal(1, state.verticalAlignment);
            Assert.Equal("secret", state.ownerPassword);
            Assert.Equal(1, state.pictQuality);
            Assert.True(state.duplexLong);
            Assert.True(state.hideComments);
        }

        [Fact]
        public void D3_InvalidNumber_WarnsSwitchesTabAndHighlightsUntilFocused()
        {
            OptionsState state = new OptionsState { setMargins = true };
            OptionsForm form = Open(state);
            // Another tab is selected first, so the test can see Apply switch to the tab holding
            // the bad field.
            Get<TabControl>(form, "TabControls").SelectedIndex = 6;
            TextBox bottom = Get<TextBox>(form, "MarginBottomTextBox");
            // Saved to show that the pink highlight is undone once the box gets focus.
            Color before = bottom.BackColor;
            bottom.Text = "abc";
            // Set up before the click because Apply shows the warning modally and would block the
            // test until it is answered.
            CloseMessageBox();
            Get<Button>(form, "ApplyButton").PerformClick();

            Assert.Equal(new[] { "Margin bottom is an invalid number!" }, shown);
            // An invalid number stops Apply, so the form stays open.
            Assert.False(form.IsDisposed);
            Assert.Same(Get<TabPage>(form, "FormatTab"), Get<TabControl>(form, "TabControls").SelectedTab);
            Assert.Equal(Color.Pink, bottom.BackColor);
            bottom.Focus();
            Application.DoEvents();
            Assert.Equal(before, bottom.BackColor);
            form.Close();
        }

        [Fact]
        public void D4_Cancel_ClosesAndKeepsTheState()
        {
            OptionsState state = new OptionsState();
            OptionsForm form = Open(state);
            Get<TextBox>(form, "TitleBox").Text = "Changed";
            Get<CheckBox>(form, "HideCommentsCheckBox").Checked = true;
            Get<Button>(form, "CancelBtn").PerformClick();
            Assert.True(form.IsDisposed);
            // Cancel writes nothing back, so the title keeps the state's starting value, an empty
            // string.
            Assert.Equal("", state.title);
            Assert.False(state.hideComments);

            // An Apply that stops on a bad number leaves nothing written for Cancel to keep.
            state = new OptionsState();
            form = Open(state);
            Get<TextBox>(form, "TitleBox").Text = "Changed";
            Get<CheckBox>(form, "PaperSizeCustomCheckBox").Checked = true;
            Get<TextBox>(form, "PaperSizeWidthTextBox").Text = "abc";
            CloseMessageBox();
            // Apply stops at the bad width without writing the title or the paper fields. The
            // Cancel that follows therefore leaves the state exactly as it was created.
            Get<Button>(form, "ApplyButton").PerformClick();
            Get<Button>(form, "CancelBtn").PerformClick();
            Assert.Equal("", state.title);
            Assert.False(state.paperSizeCustom);
            Assert.Equal(OptionsState.UNIT_NONE, state.paperSizeUnit);
        }

        [Fact]
        public void D5_CheckBoxes_SwitchFieldsAndEmptyThemWhenOff()
        {
            OptionsState state = new OptionsState { hasBorder = true, hasOwnerPassword = true, ownerPassword = "pw" };
            OptionsForm form = Open(state);
            TextBox top = Get<TextBox>(form, "MarginTopTextBox");
            // setMargins is false in this state, so the margin boxes start disabled.
            Assert.False(top.Enabled);
            Get<CheckBox>(form, "MarginCheckBox").Checked = true;
            Assert.True(top.Enabled);
            TextBox width = Get<TextBox>(form, "BorderWidthTextBox");
            Get<CheckBox>(form, "BorderCheckBox").Checked = false;
            Assert.False(width.Enabled);
            // Clearing a section's check box both disables its boxes and empties them. The border
            // colour button is switched off along with them.
            Assert.Equal("", width.Text);
            Assert.False(Get<Button>(form, "ColorPreviewButton").Enabled);
            Get<CheckBox>(form, "OwnerPwdCheckBox").Checked = false;
            Assert.Equal("", Get<TextBox>(form, "OwnerPwdTextBox").Text);
            Get<CheckBox>(form, "PageNumCheckBox").Checked = true;
            Assert.True(Get<Label>(form, "PageNumPreviewLabel").Enabled);
            Get<CheckBox>(form, "PaperSizeCustomCheckBox").Checked = true;
            Assert.True(Get<ComboBox>(form, "PaperSizeUnitComboBox").Enabled);
            form.Close();
        }

        [Fact]
        public void D6_PasswordEye_ShowsHidesAndDrawsTheEye()
        {
            OptionsForm form = Open(new OptionsState { hasUserPassword = true, userPassword = "pw" });
            Get<TabControl>(form, "TabControls").SelectedTab = Get<TabPage>(form, "SecurityTab");
            TextBox box = Get<TextBox>(form, "UserPwdTextBox");
            // The eye button is found as the control right after the password box in the same
            // parent.
            Button eye = (Button)box.Parent.Controls[box.Parent.Controls.IndexOf(box) + 1];
            // The handlers on the button's Paint event are read from the component's private event
            // list, using Control's private static PaintEvent key. The one whose target is a
            // DrawEyeballMaker is the maker that draws the eye.
            object key = typeof(Control).GetField("PaintEvent", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            var events = (System.ComponentModel.EventHandlerList)typeof(System.ComponentModel.Component).GetProperty("Events", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(eye);
            object maker = events[key].GetInvocationList().Select(d => d.Target).OfType<DrawEyeballMaker>().Single();
            // The maker's private ToolTip field gives the tooltip whose text is checked, "Show" or
            // "Hide".
            ToolTip tip = (ToolTip)typeof(DrawEyeballMaker).GetField("ToolTip", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(maker);

            int closedInk = Ink(eye);
            Assert.Equal('*', box.PasswordChar);
            Assert.Equal("Show", tip.GetToolTip(eye));
            eye.PerformClick();
            // Clicking shows the password, with PasswordChar '\0', and the drawn eye gets more
            // dark pixels than the closed one.
            Assert.Equal('\0', box.PasswordChar);
            Assert.True(Ink(eye) > closedInk);
            Assert.Equal("Hide", tip.GetToolTip(eye));
            // Calls OnLostFocus directly to act as if focus moved away. This must hide the
            // password again and redraw the closed eye.
            typeof(Control).GetMethod("OnLostFocus", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(eye, new object[] { EventArgs.Empty });
            Assert.Equal('*', box.PasswordChar);
            Assert.Equal(closedInk, Ink(eye));
            form.Close();
        }

        // Paints the button and counts the dark pixels of the eye drawn on it.
        private static int Ink(Button button)
        {
            using (Bitmap bitmap = new Bitmap(button.Width, button.Height))
            {
                button.DrawToBitmap(bitmap, new Rectangle(0, 0, button.Width, button.Height));
                int ink = 0;
                // Only the top-left 30×20 pixels are counted, where the eye is drawn. Pixels with
                // brightness below 0.3 count as ink.
                for (int x = 0; x < 30 && x < bitmap.Width; x++)
                    for (int y = 0; y < 20 && y < bitmap.Height; y++)
                        if (bitmap.GetPixel(x, y).GetBrightness() < 0.3) ink++;
                return ink;
            }
        }

        [Fact]
        public void D7_PageNumberPreview_FollowsTheFormatBoxes()
        {
            OptionsForm form = Open(new OptionsState { printPageNumbers = true });
            Label preview = Get<Label>(form, "PageNumPreviewLabel");
            // The default format puts "[ " before and " ]" after the "5 of 12" sample. Changing
            // the before and after boxes rebuilds the preview at once.
            Assert.Equal("[ 5 of 12 ]", preview.Text);
            Get<TextBox>(form, "PageNumBeforeTextBox").Text = "Page";
            Get<TextBox>(form, "PageNumAfterTextBox").Text = "";
            // The separating spaces remain even when the after text is empty, so the preview ends
            // with a space.
            Assert.Equal("Page 5 of 12 ", preview.Text);
            form.Close();
        }

        [Fact]
        public void D8_NumberBoxes_TurnRedOnNegativeOrUnreadable()
        {
            OptionsForm form = Open(new OptionsState { setMargins = true });
            TextBox top = Get<TextBox>(form, "MarginTopTextBox");
            // The colour is checked as each text is set, so validation runs on text change and not
            // only on Apply. A negative number and "1..2" both turn red, while "2" is black.
            top.Text = "-1";
            Assert.Equal(Color.Red, top.ForeColor);
            top.Text = "2";
            Assert.Equal(Color.Black, top.ForeColor);
            top.Text = "1..2";
            Assert.Equal(Color.Red, top.ForeColor);
            form.Close();
        }

        [Fact]
        public void D9_BorderColour_DialogSetsThePreviewAndItsCaption()
        {
            OptionsState state = new OptionsState { hasBorder = true };
            OptionsForm form = Open(state);
            Button preview = Get<Button>(form, "ColorPreviewButton");
            // The caption starts white, so the state's default border colour counts as dark.
            Assert.Equal(Color.White, preview.ForeColor);
            Get<ColorDialog>(form, "ColorDialog").Color = Color.Yellow;
            // Setting DialogResult on the colour dialog's window closes it as accepted, so the
            // colour already set on the ColorDialog becomes the choice.
            WhenModal(f => f.DialogResult = DialogResult.OK);
            preview.PerformClick();
            Assert.Equal(Color.Yellow.ToArgb(), preview.BackColor.ToArgb());
            // The caption colour follows the chosen background: black on yellow, as GetBWColor
            // gives.
            Assert.Equal(Color.Black, preview.ForeColor);
            Get<Button>(form, "ApplyButton").PerformClick();
            // Apply also writes the colour. Only ARGB values are compared, because the dialog may
            // return an unnamed colour that does not equal Color.Yellow.
            Assert.Equal(Color.Yellow.ToArgb(), state.borderColor.ToArgb());
        }

        [Fact]
        public void D10_EmbeddedFiles_AddSelectRemoveSaveAndReopen()
        {
            OptionsState state = new OptionsState();
            OptionsForm form = Open(state);
            Get<TabControl>(form, "TabControls").SelectedTab = Get<TabPage>(form, "CompatTab");
            Button add = Get<Button>(form, "AddButton");
            // Adding files is allowed only after CMPL_PDFA3 is chosen as the compliance level.
            Assert.False(add.Enabled);
            Get<ComboBox>(form, "CompLevelComboBox").SelectedIndex = OptionsState.CMPL_PDFA3;
            Assert.True(add.Enabled);
            add.PerformClick();
            add.PerformClick();
            add.PerformClick();
            Control group = add.Parent;
            List<Button> selects = All(group).OfType<Button>().Where(b => b.Text == "Select").ToList();
            List<Button> removes = All(group).OfType<Button>().Where(b => b.Text == "Remove").ToList();
            List<TextBox> descs = All(group).OfType<TextBox>().ToList();
            // Saved to show that removing the middle row moves the third row up into its place.
            int secondRowY = selects[1].Top;

            // A temp file exists on disk, so the open dialog accepts its path.
            string file = Path.GetTempFileName();
            WhenModal(dialog =>
            {
                // The file-name box is the editable drop-down of exact type ComboBox, which
                // excludes derived combo boxes in the dialog. The path typed there is accepted
                // with the "Open" button.
                All(dialog).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                All(dialog).OfType<Button>().First(b => b.Text == "Open").PerformClick();
            });
            selects[2].PerformClick();
            descs[2].Text = "third";
            removes[1].PerformClick();
            Assert.Equal(secondRowY, selects[2].Top);
            Assert.DoesNotContain(selects[1], All(group));

            Get<Button>(form, "ApplyButton").PerformClick();
            // embedFiles holds path and description pairs in row order. After the middle row is
            // removed, the untouched first row keeps its "Not selected" path and default
            // description, followed by the chosen file and "third".
            Assert.Equal(new object[] { "Not selected", "description of the file", file, "third" }, state.embedFiles.ToArray());

            OptionsForm again = Open(state);
            // Reopening the dialog rebuilds one row per stored pair. The rows' path labels are the
            // ones with AutoEllipsis.
            List<Label> paths = All(Get<Button>(again, "AddButton").Parent).OfType<Label>().Where(l => l.AutoEllipsis).ToList();
            Assert.Equal(new[] { "Not selected", file }, paths.Select(l => l.Text));
            again.Close();
            File.Delete(file);
        }

        [Fact]
        public void Conversions_TwipsBothWaysLocaleDefaultAndBadUnit()
        {
            OptionsForm form = new OptionsForm(new OptionsState());
            // 2.54 cm is 1440 twips, 0.5 in is 720 and 1.5 pt is 30. The cm result is compared to
            // six decimals, since it need not be exact in floating point.
            Assert.Equal(1440, form.ConvertToTwips(2.54, OptionsState.UNIT_CM), 6);
            Assert.Equal(720, form.ConvertToTwips(0.5, OptionsState.UNIT_IN));
            Assert.Equal(30, form.ConvertToTwips(1.5, OptionsState.UNIT_PT));
            Assert.Equal(2.54, form.ConvertFromTwips(1440, OptionsState.UNIT_CM), 6);
            Assert.Equal(0.5, form.ConvertFromTwips(720, OptionsState.UNIT_IN));
            Assert.Equal(1.5, form.ConvertFromTwips(30, OptionsState.UNIT_PT));
            // UNIT_NONE takes the locale's unit: 1440 twips is 1 inch under en-US and 2.54 cm
            // under de-DE. LocaleUnits gives 0 and 1 for these two cultures.
            Assert.Equal(1, form.ConvertFromTwips(1440, OptionsState.UNIT_NONE));
            Assert.Equal(0, form.LocaleUnits());
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
            Assert.Equal(1, form.LocaleUnits());
            Assert.Equal(2.54, form.ConvertFromTwips(1440, OptionsState.UNIT_NONE), 6);
            CloseMessageBox();
            // An unknown unit, here 7, gives -1 and shows a warning, which the timer answers.
            Assert.Equal(-1, form.ConvertToTwips(1, 7));
            Assert.Equal(new[] { "No valid unit specified!" }, shown);
            form.Dispose();
        }

        [Fact]
        public void GetBWColor_BlackOnLightWhiteOnDark()
        {
            OptionsForm form = new OptionsForm(new OptionsState());
            Assert.Equal(Color.Black, form.GetBWColor(Color.Yellow));
            // Grey (120,120,120) gets a white caption, while (121,120,120) gets black. These two
            // colours mark where the switch happens.
            Assert.Equal(Color.White, form.GetBWColor(Color.FromArgb(120, 120, 120)));
            Assert.Equal(Color.Black, form.GetBWColor(Color.FromArgb(121, 120, 120)));
            form.Dispose();
        }

        [Fact]
        public void FormBuilder_WrapsAtTheRightMarginAndThrowsWhenAControlDoesNotFit()
        {
            // With these arguments, Tab(1) starts controls at x 20. The second control fits on the
            // row at x 85, and the third wraps to the next row at y 25.
            FormBuilder builder = new FormBuilder(100, 100, 5, 5, 0, 0, 0, 0, 20, 20);
            builder.SetParent(new Panel());
            builder.Tab(1);
            TextBox first = new TextBox();
            builder.Add(first, "a", 60);
            TextBox second = new TextBox();
            builder.Add(second, "b", 30);
            Assert.Equal(new Point(20, 0), first.Location);
            Assert.Equal(new Point(85, 0), second.Location);
            TextBox third = new TextBox();
            builder.Add(third, "c", 30);
            Assert.Equal(new Point(20, 25), third.Location);
            // Tabs deeper than the width are given up one by one on the next line.
            FormBuilder deep = new FormBuilder(100, 100, 5, 5, 0, 0, 0, 0, 20, 20);
            deep.SetParent(new Panel());
            // Five tab steps do not fit. The following control drops to the next row with fewer
            // tabs and lands at x 80.
            deep.Tab(5);
            deep.Add(new TextBox(), "d", 10);
            TextBox next = new TextBox();
            deep.Add(next, "e", 10);
            Assert.Equal(new Point(80, 25), next.Location);
            FormBuilder narrow = new FormBuilder(50, 100, 5, 5, 0, 0, 30, 30, 20, 20);
            narrow.SetParent(new Panel());
            // With this narrower layout and these margins no control fits, so Add throws a plain
            // Exception with this message.
            Exception e = Assert.Throws<Exception>(() => narrow.Add(new TextBox(), "f", 10));
            Assert.Equal("Error: Control does not fit!", e.Message);
        }
    }
}
