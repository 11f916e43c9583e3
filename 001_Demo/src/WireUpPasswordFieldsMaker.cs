using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Demo
{
    public class WireUpPasswordFieldsMaker
    {
        /**
         * Function: WireUpPasswordFieldsMaker
         * Summary: takes in a Button and a TextBox, and creates events to show and hide the password.
         * Params:  ButtonArg, the Button that you use to toggle showing and hiding password
         *          TextBoxArg, the TextBox in which your control types the password.
         */
        private Button Button;
        private TextBox TextBox;

        public WireUpPasswordFieldsMaker(Button ButtonArg,
                                         TextBox TextBoxArg)
        {
            this.Button = ButtonArg;
            this.TextBox = TextBoxArg;

            // Click flips the state; LostFocus below always forces it back to hidden.
            this.Button.Click += this.TogglePassword;

            // need to make sure the behavior is "HidePassword" when focus is lost
            this.Button.LostFocus += this.HidePassword;
        }

        /**
         * Function: TogglePassword
         * Summary: Toggles the state of showing or hiding a password. If the TextBox has the password visible, then
         *          it will make it hidden, and vice versa.
         * Params:  Object sender
         *          EventArgs e
         * Retn:    void
         */
        private void TogglePassword(Object sender, EventArgs e)
        {
            // '\0' means the TextBox shows plain text; any other character masks it, so the text
            // starts as shown unless already masked.
            if (this.TextBox.PasswordChar == '\0')
            {
                this.TextBox.PasswordChar = '*';
            }
            else
            {
                this.TextBox.PasswordChar = '\0';
            }

            // this makes the icon on the button flip from eyeball to eyeball with line through it.
            this.Button.Invalidate();
        }

        /**
         * Function: HidePassword
         * Summary: Causes the TextBox to show an asterisk in the place of password characters. This
         *          is used when the user clicks elsewhere on the form.
         * Params:  Object sender
         *          EventArgs e
         * Retn:    void
         */
        private void HidePassword(Object sender, EventArgs e)
        {
            this.TextBox.PasswordChar = '*';
            // Repaint so the eye icon matches the hidden state.
            this.Button.Invalidate();
        }
    }
}
