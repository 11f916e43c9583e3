using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using System.IO;

namespace Demo
{
    // File embed in PDF stuff
    // didn't turn "Files to be embedded" into a control, because the UI element is so complicated, and its a micro-management optimization.
    public class FileEmbedStructure
    {
        /// <summary>
        /// Holds FileEmbedElement objects in on-screen order; Remove relies on that order to shift
        /// the rows below.
        /// </summary>
        private ArrayList FileEmbedList;
        private OptionsForm Form;
        private FormBuilder Builder;
        /// <summary>
        /// Increases with every element made and is never reused, so IDs stay unique even after
        /// removals or Clear.
        /// </summary>
        private int CurrentID;
        private int MaxWidth;
        public FileEmbedStructure(OptionsForm Form, FormBuilder Builder, int MaxWidth)
        {
            this.Form = Form;
            this.Builder = Builder;
            this.FileEmbedList = new ArrayList();
            this.MaxWidth = MaxWidth;
        }

        // deactivate ALL of the elements, because the deactivate preference is selected.
        // the other elements will not get added/disabled because of CreateFileEmbedHeader
        public void DeactivateAll()
        {
            for (int i = 0; i < this.FileEmbedList.Count; i++)
            {
                FileEmbedElement elem = this.FileEmbedList[i] as FileEmbedElement;
                elem.Deactivate();
            }
        }
        public void ActivateAll()
        {
            for (int i = 0; i < this.FileEmbedList.Count; i++)
            {
                FileEmbedElement elem = this.FileEmbedList[i] as FileEmbedElement;
                elem.Activate();
            }
        }

        /// <summary>
        /// Each element adds two builder lines (select row and description row) at the builder's
        /// current position.
        /// </summary>
        public void Add()
        {
            this.FileEmbedList.Add(new FileEmbedElement(this.Form, this.Builder, this, this.CurrentID++, this.MaxWidth));
        }

        public void Clear()
        {
            // Only empties the list; the element controls stay on their parent control.
            this.FileEmbedList.Clear();
        }

        // after adding an element... call this and youre gonna get its head.
        public FileEmbedElement GetHead()
        {
            // Throws when the list is empty.
            return (this.FileEmbedList[this.FileEmbedList.Count - 1] as FileEmbedElement);
        }
        // called by the window printer thing... use the saved strings to create file embeds.
        public void Add(String path, String desc)
        {
            // Same as Add() but fills in saved text afterwards, so the defaults set by the element
            // constructor are replaced.
            FileEmbedElement elem = new FileEmbedElement(this.Form, this.Builder, this, this.CurrentID++, this.MaxWidth);
            this.FileEmbedList.Add(elem);
            elem.SetPath(path);
            elem.SetDesc(desc);
        }

        // called by form.cs close to quick prefs state so it can be remembered by the app
        // entries are path then desc
        public ArrayList GetStringsForState()
        {
            // Flat list of path, desc, path, desc...; two entries per element, and Add(path, desc)
            // takes them back in pairs.
            ArrayList ret = new ArrayList();
            String fullStr = "";
            for (int i = 0; i < this.FileEmbedList.Count; i++)
            {
                FileEmbedElement elem = this.FileEmbedList[i] as FileEmbedElement;
                ret.Add(elem.GetPath());
                ret.Add(elem.GetDesc());
                fullStr = fullStr + elem.GetPath() + ":" + elem.GetDesc() + ",";
            }
            return ret;
        }
        private String GetListAsStringOfIDs()
        {
            String fullStr = "";
            for (int i = 0; i < this.FileEmbedList.Count; i++)
            {
                fullStr = fullStr + (this.FileEmbedList[i] as FileEmbedElement).ID + ", ";
            }
            return fullStr;
        }
        /// <summary>
        /// Removes the element with this ID, moves every later element up by its two lines, and
        /// shrinks the group box and the builder by the same amount.
        /// </summary>
        public void Remove(int ID)
        {
            bool hasFoundItem = false;
            for (int i = 0; i < this.FileEmbedList.Count; i++)
            {
                FileEmbedElement elem = this.FileEmbedList[i] as FileEmbedElement;
                if (!hasFoundItem)
                {
                    if (elem.ID == ID)
                    {
                        elem.RemoveElementsFromParentControl();
                        // Removal happens inside the loop, so i is decremented afterwards to land
                        // on the element that slid into slot i.
                        this.FileEmbedList.RemoveAt(i);
                        elem.DisposeElements();
                        hasFoundItem = true;
                        i--;// because we removed an element, the index will look behind during this iteration
                            // to deal with this, we decrement
                            // the element that was just before this one (now replaced) will take this element's place,
                            // and will not be side-effect shifted.
                    }
                }
                else
                {
                    // Each element is two lines tall, e.g. with a line height of 20 and spacing of
                    // 5 the rows below move up 50 pixels.
                    elem.shift(-Builder.LineHeightPlusSpacing() * 2);
                }
            }
            if (hasFoundItem)
            {
                // Moves the builder back two lines so the next added element fills the freed space
                // at the bottom.
                Builder.NewLines(-2);
                // The builder's parent is assumed to be the group box; any other control makes
                // this null and the resize throws.
                GroupBox parent = Builder.GetParent() as GroupBox;
                parent.Size = new Size(parent.Size.Width, parent.Size.Height - Builder.LineHeightPlusSpacing() * 2);
                Builder.GetParent().Invalidate();
            }
        }
    }
    public class FileEmbedElement
    {
        public FileEmbedStructure parent;
        /// <summary>
        /// Unique within one FileEmbedStructure because it comes from that structure's counter.
        /// </summary>
        public int ID; // used to be able to find youself in parent's list to remove yourself... 
                       // icky, but works.
        private FormBuilder Builder;
        private Label PathLabel;
        private Button SelectButton;
        private TextBox DescTextBox;
        private Button RemoveButton;

        public static Button CreateFileEmbedHeader(OptionsForm Form, FormBuilder Builder, int MaxWidth)
        {
            Builder.NewLine();
            int SpacingBig = Builder.GetHorizontalSpacing();
            Form.CreateLabel(Builder, "Files to be embedded", PathLabelWidth + SpacingBig + SelectButtonWidth);
            // An empty label used as a spacer so the Add button lines up with the Remove buttons
            // on the element rows below.
            Form.CreateLabel(Builder, "", MaxWidth - PathLabelWidth - SelectButtonWidth - RemoveButtonWidth - SpacingBig * 3);
            Button AddButton = Form.CreateButton(Builder, "Add", RemoveButtonWidth);
            return AddButton;
        }

        public void Deactivate()
        {
            PathLabel.Enabled = false;
            SelectButton.Enabled = false;
            DescTextBox.Enabled = false;
            RemoveButton.Enabled = false;
        }

        public void Activate()
        {
            PathLabel.Enabled = true;
            SelectButton.Enabled = true;
            DescTextBox.Enabled = true;
            RemoveButton.Enabled = true;
        }

        public String GetPath()
        {
            return PathLabel.Text;
        }
        public void SetPath(String path)
        {
            PathLabel.Text = path;
        }

        public String GetDesc()
        {
            return DescTextBox.Text;
        }
        public void SetDesc(String desc)
        {
            DescTextBox.Text = desc;
        }


        private const int PathLabelWidth = 60;
        private const int SelectButtonWidth = 60;
        private const int RemoveButtonWidth = 60;
        // parent is so that the element can remove itself from the parent structure later.
        public FileEmbedElement(OptionsForm Form, FormBuilder Builder, FileEmbedStructure parent, int ID, int MaxWidth)
        {
            this.Builder = Builder;
            this.parent = parent;
            this.ID = ID;
            int SpacingBig = Builder.GetHorizontalSpacing();
            Builder.NewLine();
            this.SelectButton = Form.CreateButton(Builder, "Select", SelectButtonWidth);
            // Path label width fills the row left after the Select and Remove buttons and their
            // spacing.
            this.PathLabel = Form.CreateLabel(Builder, "Not selected", MaxWidth - PathLabelWidth - RemoveButtonWidth - SpacingBig * 2);
            // Fixed size with ellipsis keeps long paths from pushing the Remove button out of
            // place.
            this.PathLabel.AutoSize = false;
            this.PathLabel.AutoEllipsis = true;
            this.RemoveButton = Form.CreateButton(Builder, "Remove", RemoveButtonWidth);
            Builder.NewLine();
            this.DescTextBox = Form.CreateTextBox(Builder, "Desc", MaxWidth, "description of the file");
            this.SelectButton.Click += this.SelectFile;
            this.RemoveButton.Click += this.RemoveSelf;
        }
        // event listener to cause the elem to remove from the list.
        public void RemoveSelf(object sender, EventArgs e)
        {
            // The parent removes and disposes this element's controls, so none of them should be
            // touched after this call.
            this.parent.Remove(this.ID);
        }

        public void RemoveElementsFromParentControl()
        {
            // Controls are detached from the same parent the builder placed them on.
            Control parent = this.Builder.GetParent();
            parent.Controls.Remove(this.SelectButton);
            parent.Controls.Remove(this.PathLabel);
            parent.Controls.Remove(this.RemoveButton);
            parent.Controls.Remove(this.DescTextBox);
        }

        public void DisposeElements()
        {
            this.SelectButton.Dispose();
            this.PathLabel.Dispose();
            this.RemoveButton.Dispose();
            this.DescTextBox.Dispose();
        }

        // called by the structure to shift this element down vertically.
        public void shift(int amount)
        {
            // A negative amount moves up; FileEmbedStructure.Remove passes a negative value.
            this.PathLabel.Location = new Point(this.PathLabel.Location.X, this.PathLabel.Location.Y + amount);
            this.SelectButton.Location = new Point(this.SelectButton.Location.X, this.SelectButton.Location.Y + amount);
            this.DescTextBox.Location = new Point(this.DescTextBox.Location.X, this.DescTextBox.Location.Y + amount);
            this.RemoveButton.Location = new Point(this.RemoveButton.Location.X, this.RemoveButton.Location.Y + amount);
        }

        // select a file in the explorer dialog, and set the path label appropriately.
        private void SelectFile(Object sender, EventArgs e)
        {
            using (OpenFileDialog OpenFileDialog1 = new OpenFileDialog()) // disposed!
            {
                OpenFileDialog1.InitialDirectory = "";
                OpenFileDialog1.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
                // FilterIndex is 1-based, so 2 selects "All files".
                OpenFileDialog1.FilterIndex = 2; // 2nd selection, defaults to all files.
                OpenFileDialog1.RestoreDirectory = true;

                if (OpenFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    // Only a confirmed choice changes the path; cancelling keeps the previous
                    // text.
                    PathLabel.Text = OpenFileDialog1.FileName;
                } 
            }
        }
    }

    // FormBuilder is effectively the text editor's (notepad) newline and carraige return...
    // This gets the controls ready to get added where they need to be.
    public class FormBuilder
    {
        // is the parent control.
        // what we will be adding controls to after the offset is calculated.
        private Control Parent;

        ////////// size of the form in pixels

        // we can use the width of the form... 
        // so that a FormBuilder defined at the form level can define even group box locations
        private int Width;
        // used so that the group boxes can dynamically resize.
        private int Height;

        ////////// Spacing ( in pixels) stuff

        // amount of space between horizontal controls
        private int HorizontalSpacing;

        // amount of space between vertical controls
        private int VerticalSpacing;

        ////////// Margin (in pixels) stuff

        // amount of empty space between the top of the form and any controls
        private int TopMargin;
        // amount of empty space between the bottom of the form and any controls
        private int BottomMargin;
        // amount of empty space between the left of the form and any controls
        private int LeftMargin;
        // amount of empty space between the right of the form and any controls
        private int RightMargin;

        ////////// general sizing (in pixels) stuff
        // see LineHeightPlusSpacing
        private int LineHeight;
        // see Tab
        private int TabWidth;
        /// <summary>
        /// Number of tab stops the next line starts at; Add lowers it when a row overflows.
        /// </summary>
        private int TabCount = 0;
        /// <summary>
        /// Increases with every added control, so keyboard tab order follows insertion order.
        /// </summary>
        private int TabIndex = 0;

        // this is a hack to allow functions that take pixels as a function parameter to take into account the last added element.
        private int BuilderX;
        /// <summary>
        /// Current top-left of the next control in pixels, relative to the parent.
        /// </summary>
        private int BuilderY;

        ////////// constructors!
        public FormBuilder(int Width, int Height, int HorizontalSpacing, int VerticalSpacing,
                           int TopMargin, int BottomMargin, int LeftMargin, int RightMargin, int LineHeight, int TabWidth)
        {
            this.Width = Width;
            this.Height = Height;

            this.HorizontalSpacing = HorizontalSpacing;
            this.VerticalSpacing = VerticalSpacing;

            this.TopMargin = TopMargin;
            this.BottomMargin = BottomMargin;
            this.LeftMargin = LeftMargin;
            this.RightMargin = RightMargin;

            this.LineHeight = LineHeight;

            this.TabWidth = TabWidth;

            this.ResetBuilderPosition();
        }

        ///////// informative functions about properties of the builder

        public int GetHorizontalSpacing()
        {
            return this.HorizontalSpacing;
        }

        // useful for how many lines a builder has taken up... you can multiply the output by the number of lines.
        public int LineHeightPlusSpacing()
        {
            return this.LineHeight + this.VerticalSpacing;
        }

        // gets the parent control, so that the classes that need this can add controls, or add height etc.
        public Control GetParent()
        {
            return this.Parent;
        }

        // computes the usable width of the window (pixels) when used on the entire window (not a group box.)
        // computes by taking the whole width of the window, and subtracting frame on left and right, as well as what the tab is using, by width and number of tabs.
        // also takes into account horizontal spacing.
        public int UsableWidth()
        {
            // Counts one tab more than TabCount and spacing on both sides, e.g. width 400, margins
            // 10 and 10, TabCount 0, tab 20, spacing 5 gives 400-20-20-10 = 350.
            return (this.Width - this.LeftMargin - this.RightMargin - ((this.TabCount + 1) * this.TabWidth) -
                this.HorizontalSpacing * 2);
        }

        // starts a group box. Returns a builder where you will do all the operations for elements inside of the group box.
        // this automatically places items inside. Its a great place to start making a group box stuff.
        // WARNING: it only supports ONE LINE OF GROUPED STUFF, and it uses all of the width of the window.
        public FormBuilder StartGroupBox(String GroupBoxTitle)
        {
            GroupBox grpbox = new GroupBox();
            grpbox.Text = GroupBoxTitle;
            // place the builder after the entire window stuff, and full window width.
            grpbox.Location = new Point(this.HorizontalSpacing, this.getHeightOfInternals());
            // The height is temporary; EndGroupBox sets the real height from the inner builder.
            grpbox.Size = new Size(this.Width - (this.HorizontalSpacing * 2), 1000 /*expand to as high as you want*/);
            // The inner builder always uses a fixed 400 by 500 area, not this builder's width, so
            // wrapping inside a group box is based on 400.
            FormBuilder GroupBoxBuilder = new FormBuilder(400, 500, this.HorizontalSpacing, this.VerticalSpacing,
                this.TopMargin + 5, this.BottomMargin, this.LeftMargin, this.RightMargin, this.LineHeight, this.TabWidth);
            GroupBoxBuilder.SetParent(grpbox);
            // Indents group box contents one tab so they sit inside the box frame.
            GroupBoxBuilder.Tab(1);
            return GroupBoxBuilder;
        }

        // takes a builder that was for a StartGroupBox, and adds the controls, resizes the group box, and offsets appropriately.
        public void EndGroupBox(FormBuilder EndingGroupBoxBuilder)
        {
            GroupBox GrpBox = EndingGroupBoxBuilder.Parent as GroupBox;
            // The group box is only added to this builder's parent here, so controls in it stay
            // hidden until EndGroupBox is called.
            GrpBox.Size = new Size(this.Width - 18, EndingGroupBoxBuilder.getHeightOfInternals());
            this.Parent.Controls.Add(GrpBox);
            // The extra 5 pixels leave a gap below the box before the next control.
            this.ApplyVerticalOffset(EndingGroupBoxBuilder.getHeightOfInternals() + 5);
        }
        public int getHeightOfInternals()
        {
            // The current line's top plus one line height and spacing above and below, e.g.
            // BuilderY 30, line 20, spacing 5 gives 60.
            return this.BuilderY + this.LineHeight + this.VerticalSpacing * 2;
        }

        public void SetParent(Control Parent)
        {
            this.Parent = Parent;
            // A new parent starts placement again at the top-left margins.
            this.ResetBuilderPosition();
        }

        private void ResetBuilderPosition()
        {
            this.BuilderX = this.LeftMargin;
            this.BuilderY = this.TopMargin;
        }

        // Tabbing = move the next stuff that you want to add to the right.
        public void Tab(int TabCountAddition)
        {
            this.TabCount += TabCountAddition;
            this.ApplyTabbing();
        }
        // when you add a line, you want it to start tabbed too.
        private void ApplyTabbing()
        {
            // Only resets X; Y is left as is.
            this.BuilderX = this.LeftMargin + (this.TabWidth * TabCount);
        }

        // "NewLine" without passing anything is used to go to the beginning of the next line.
        public void NewLine()
        {
            this.ApplyTabbing();
            // Moves down by a line; callers that only want to indent use Tab instead.
            this.BuilderY += (this.LineHeight + this.VerticalSpacing);
        }
        // "NewLines" jumps multiple lines, usually only needed for the main UI that shows the options.
        // can't have more than 1 line on a group box.
        public void NewLines(int NumLines)
        {
            this.ApplyTabbing();
            // Negative counts move up, which FileEmbedStructure.Remove uses after dropping an
            // element.
            this.BuilderY += ((this.LineHeight + this.VerticalSpacing) * NumLines);
        }

        // shifts the builder down, but doesn't move to beginning of line.
        public void ApplyVerticalOffset(int VerticalOffset)
        {
            this.BuilderY += VerticalOffset;
        }
        // shifts the builder right, but might want to apply tabbing/reset appropriately...
        public void ApplyHorizontalOffset(int HorizontalOffset)
        {
            this.BuilderX += HorizontalOffset;
        }

        // This adds an existing control and includes logic to newline when overflowing onto the next line. 
        // throws if the window is too small.
        public void Add(Control control, String name, int ControlWidth)
        {
            control.Location = new Point(this.BuilderX, this.BuilderY);
            // A width of -1 means fit the control to the measured width of its name text.
            if (ControlWidth == -1)
            {
                ControlWidth = this.getTextLength(control, name);
            }
            control.Size = new Size(ControlWidth, this.LineHeight);
            control.Name = name;
            control.TabIndex = this.TabIndex++;

            // Location must be set before adding, or the control shows at the origin.
            this.Parent.Controls.Add(control);// add the control... otherwise, it wont show up.

            this.BuilderX += ControlWidth + this.HorizontalSpacing;
            // dont wrap the line until this function is called again, in case we have two controls in a row.
            if(this.BuilderX >= this.Width - this.RightMargin)
            {
                // Wraps once the next X would reach the right margin, so the next control starts
                // on a new line.
                this.NewLine();
            }

            
            
            // If the line is still too wide, tabs are removed one at a time; when none are left
            // TabCount drops below zero and the check below throws.
            while(this.TabCount >= 0 && this.BuilderX >= this.Width - this.RightMargin)// loop to make sure they fit... otherwise
            {                                    // just move to left and keep after this element... error out at the end
                                                 // of any line? perfectly when the builder doesnt need to be tabby (r.e. in a group box)
                this.TabCount--;
                this.ApplyTabbing();// don't want user to Tab, if they didnt mean to.
            }
            if (this.TabCount < 0)
                throw new Exception("Error: Control does not fit!");
        }

        /// <summary>
        /// Reserves horizontal room with no control, as a spacer; unlike the other Add it never
        /// throws when tabs run out.
        /// </summary>
        public void Add(int ControlWidth)
        {
            this.BuilderX += ControlWidth + this.HorizontalSpacing;
            // dont wrap the line until this function is called again, in case we have two controls in a row.
            if (this.BuilderX >= this.Width - this.RightMargin)
            {
                this.NewLine();
            }


            while (this.TabCount >= 0 && this.BuilderX >= this.Width - this.RightMargin)// loop to make sure they fit... otherwise
            {                                    // just move to left and keep after this element... error out at the end
                                                 // of any line? perfectly when the builder doesnt need to be tabby (r.e. in a group box)
                this.TabCount--;
                this.ApplyTabbing();// don't want user to Tab, if they didnt mean to.
            }
        }

        // because these buttons never have text styling... then the computation will be accurate.
        private int getTextLength(Control control, string Text)
        {
            int width = 0;
            // use a disposable graphics object while we need it
            using (Graphics CreateGraphicsObject = control.CreateGraphics())
            {
                // Measures with the default system font, not the control's own font, so a control
                // with a different font may be sized wrongly.
                width = (int)CreateGraphicsObject.MeasureString(Text, SystemFonts.DefaultFont).Width;
            }

            // Five extra pixels of padding, e.g. a measured width of 42 gives 47.
            return width + 5;
        }
    }
}
