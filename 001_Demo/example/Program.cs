using System;
using System.Windows.Forms;
using Demo;

// Opens the options dialog on a fresh OptionsState and, once the window closes, prints each field
// as name=value so that what Apply or Cancel did can be read.
static class Program
{
    [STAThread]
    static void Main()
    {
        OptionsState state = new OptionsState();
        Application.Run(new OptionsForm(state));
        foreach (var field in typeof(OptionsState).GetFields())
        {
            if (field.IsLiteral) continue;
            object value = field.GetValue(state);
            if (value is System.Collections.ArrayList list)
                value = string.Join(",", list.ToArray());
            Console.WriteLine(field.Name + "=" + value);
        }
    }
}
