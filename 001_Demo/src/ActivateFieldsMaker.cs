/*
 * Enables or disables a fixed set of controls from one check box's state. ActivateFields has the
 * EventHandler signature, so it can be hooked to a change event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Demo
{
    public class ActivateFieldsMaker
    {
        private CheckBox CheckBox;
        private Control[] controls;

        public ActivateFieldsMaker(CheckBox CheckBox, params Control[] controls)
        {
            this.CheckBox = CheckBox;
            this.controls = controls;
        }

        public void ActivateFields(Object sender, EventArgs e)
        {
            if (this.CheckBox.Checked)
            {
                for (int i = 0; i < this.controls.Length; i++)
                {
                    this.controls[i].Enabled = true;

                    // extra un-highlighting
                    TextBox textBox = this.controls[i] as TextBox;
                    // Color.Empty lets the box fall back to its default back color, removing the
                    // pink set by HighlightSystem.
                    if (textBox != null) textBox.BackColor = Color.Empty;
                }
            }
            else
            {
                for (int i = 0; i < this.controls.Length; i++)
                {
                    this.controls[i].Enabled = false;

                    // clear the contents and unhighlight, since these might be greyed out, and might be text boxes.
                    TextBox textBox = this.controls[i] as TextBox;
                    if (textBox != null)
                    {
                        // Disabling also empties any text box, so checking the box again starts
                        // the fields blank.
                        textBox.Text = "";
                        textBox.BackColor = Color.Empty;
                    }
                }
            }
        }
    }
}
