/*
 * Marks a control pink until it first gets focus. It then restores the color the control had when
 * the highlight began and unsubscribes, so the highlight is one-shot.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Demo
{
    public class HighlightSystem
    {
        private Control Control;
        private Color OriginalBackColor;
        private EventHandler GotFocusEventHandler = null;

        public HighlightSystem(Control ControlArg)
        {
            this.Control = ControlArg;
            this.OriginalBackColor = this.Control.BackColor;
            this.Control.BackColor = Color.Pink;
            this.GotFocusEventHandler = new EventHandler(this.Unhighlight);
            this.Control.GotFocus += this.GotFocusEventHandler;
        }

        private void Unhighlight(Object sender, EventArgs e)
        {
            this.Control.BackColor = this.OriginalBackColor;
            // After this, later focus changes leave the back color alone.
            this.Control.GotFocus -= this.GotFocusEventHandler;
        }
    }
}
