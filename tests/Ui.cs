using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using WindowsApplication1;

/// <summary>
/// Drives the main window as a user does, without its file dialogs.
/// </summary>
static class Ui
{
    /// <summary>
    /// A shown main window, with the given script lines opened from a file when there are any.
    /// </summary>
    public static Form1 Start(params string[] scriptLines)
    {
        Form1 form = new Form1();
        form.Show();
        if (scriptLines.Length > 0)
        {
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, scriptLines);
            form.loadScript(file);
            File.Delete(file);
        }
        Application.DoEvents();
        return form;
    }

    public static string[] Column(Form1 form, int col)
    {
        return Enumerable.Range(1, form.gridScript.RowsCount - 1).Select(row => form.gridScript[row, col].ToString()).ToArray();
    }

    /// <summary>
    /// Types text into a cell and commits it; returns the messages that the edit showed.
    /// </summary>
    public static List<string> Edit(Form1 form, int row, int col, string text)
    {
        return Messages(() =>
        {
            form.gridScript.CurrentCell = form.gridScript.Rows[row].Cells[col];
            form.gridScript.BeginEdit(true);
            form.gridScript.EditingControl.Text = text;
            form.gridScript.EndEdit();
            Application.DoEvents();
        });
    }

    public static void DoubleClick(Form1 form, int row, int col)
    {
        typeof(DataGridView).GetMethod("OnCellDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(form.gridScript, new object[] { new DataGridViewCellEventArgs(col, row) });
        Application.DoEvents();
    }

    public static List<string> Click(ToolStripItem item)
    {
        return Messages(() =>
        {
            item.PerformClick();
            Application.DoEvents();
        });
    }

    /// <summary>
    /// Runs the action, closing each message box it shows and returning their texts. Mono's
    /// message box keeps its text in the field msgbox_text.
    /// </summary>
    public static List<string> Messages(Action action)
    {
        List<string> texts = new List<string>();
        Timer timer = new Timer { Interval = 50 };
        timer.Tick += (sender, e) =>
        {
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
            {
                texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                box.Close();
            }
        };
        timer.Start();
        try
        {
            action();
        }
        finally
        {
            timer.Dispose();
        }
        return texts;
    }

    /// <summary>
    /// Runs the action with the named culture as the current one.
    /// </summary>
    public static void InCulture(string name, Action action)
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo(name);
        try
        {
            action();
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }
}
