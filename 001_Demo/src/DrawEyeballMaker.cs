using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Demo
{
    public class DrawEyeballMaker
    {
        private Button Button;
        private TextBox TextBox;
        private ToolTip ToolTip;

        public DrawEyeballMaker(Button Button,
                                TextBox TextBox,
                                ToolTip ToolTip)
        {
            this.Button = Button;
            this.TextBox = TextBox;
            this.ToolTip = ToolTip;
            // The icon is drawn on every repaint of the button, so anything that changes
            // PasswordChar must call Invalidate on the button to refresh it.
            Button.Paint += this.DrawEyeball;
        }

        /**
         * Function: DrawEyeball
         * Summary: This is the function that is called when the Button needs to be repainted.
         *          this means 2 things: that the user just clicked the button, or that they clicked elsewhere.
         *          This function decides, based on whether the TextBox hides the password, what to draw in the button and which tooltip to show.
         */
        private void DrawEyeball(Object sender, PaintEventArgs pe)
        {
            Control control = sender as Control;

            double height = 10;
            double width = 20;
            float Xpos = 4;
            float Ypos = 4;

            double curveCutInV = 5;
            int eyeballRadius = 3;

            Point eyeLeftC = new Point(0, (int)(height / 2));
            Point eyeLeftTop = new Point((int)(width / 3), (int)(height / 2 - curveCutInV));
            Point eyeLeftBottom = new Point((int)(width * 2 / 3), (int)(height / 2 - curveCutInV));

            Point eyeRightC = new Point((int)(width / 3), (int)(height / 2 + curveCutInV));
            Point eyeRightC1 = new Point((int)(width * 2 / 3), (int)(height / 2 + curveCutInV));
            Point eyeRightC2 = new Point((int)width, (int)(height / 2));

            Point eyeballTopLeft = new Point((int)(width / 2), (int)(height / 2));

            Graphics pb = pe.Graphics;
            pb.SmoothingMode = SmoothingMode.AntiAlias;
            // All points below are relative to a 20 by 10 box offset 4 pixels from the button's
            // corner; the translation is undone at the end so later painting on the same Graphics
            // is not shifted.
            pb.TranslateTransform(Xpos, Ypos);

            Color color = Color.Black;
            if (!control.Enabled) color = Color.Gray;
            Pen pen = new Pen(color);

            // Only '*' counts as hidden here, which matches the two values the password toggler
            // sets.
            if (this.TextBox.PasswordChar == '*')
            {
                // Control points all at or below mid-height give a lower arc only, drawn as a
                // closed eye while the text is hidden.
                Point[] points = { eyeLeftC, eyeRightC, eyeRightC1, eyeRightC2 };
                pb.DrawCurve(pen, points);
                this.ToolTip.SetToolTip(this.Button, "Show");
            }
            else
            {
                Point[] points = { eyeLeftC, eyeLeftTop, eyeLeftBottom, eyeRightC2 };
                pb.DrawCurve(pen, points);
                // Pupil centered at (10, 5) with radius 3: the box starts at (7, 2) and is 5 by 5
                // pixels.
                pb.DrawEllipse(pen, (int)(width / 2 - eyeballRadius), (int)(height / 2 - eyeballRadius), 2 * eyeballRadius - 1, 2 * eyeballRadius - 1);
                this.ToolTip.SetToolTip(this.Button, "Hide");
            }
            pb.TranslateTransform(-Xpos, -Ypos);
            pb.SmoothingMode = SmoothingMode.None;
            pen.Dispose();
        }
    }
}
