/*
 * Checks script loading, saving and cell editing in the main window grid, where row 0 holds the
 * captions and each later row is a script line or a sub-line such as 2.1. Tests open a shared
 * script through Ui.Start, edit cells through the grid's editing control while collecting any
 * message boxes shown, and set breakpoints and the execution line by double-clicking.
 */
using System.IO;
using System.Linq;
using WindowsApplication1;
using Xunit;

/// <summary>
/// Start, open, save, editing commands, comments and limits, breakpoints and the execution line.
/// </summary>
public class ScriptEditTests
{
    /// <summary>
    /// Six lines in the file's field order line;comment;command;low;high: a comment, READ_ADS1 with
    /// two result sub-lines, an unknown command FOO and END.
    /// </summary>
    static readonly string[] Script =
    {
        "1;start;# a comment;;;", "2;;READ_ADS1 1;;;", "2.1;; Result =;1;5;", "2.2;; Result =;;;", "3;;FOO 7;;;", "4;;END;;;"
    };

    [Fact]
    public void StartShowsTheCaptionRow()
    {
        using (Form1 form = Ui.Start())
        {
            // A new window has only the caption row.
            Assert.Equal(1, form.gridScript.RowsCount);
            Assert.Equal("Status Line Comment Command Limit low Limit high Result Pass/Fail",
                string.Join(" ", Enumerable.Range(0, 8).Select(col => form.gridScript[0, col].ToString())));
        }
    }

    [Fact]
    public void OpenShowsTheLinesFromTheFirst()
    {
        using (Form1 form = Ui.Start(Script))
        {
            Assert.Equal(new[] { "1", "2", "2.1", "2.2", "3", "4" }, Ui.Column(form, 1));
            Assert.Equal(new[] { "# a comment", "READ_ADS1 1", " Result =", " Result =", "FOO 7", "END" }, Ui.Column(form, 3));
            Assert.Equal("1", form.gridScript[3, 4].ToString());
            Assert.Equal(1, form.scriptRt.actualLine);
            Assert.Same(form.scriptRt.cellViewActualLine, form.gridScript[1, 3].View);
            Assert.Equal("Lines: 4", form.linesToolStripStatusLabel.Text);
            Assert.EndsWith(Path.GetFileName(form.scriptRt.actualScriptName), form.Text);
        }
    }

    [Fact]
    public void SaveThenOpenGivesTheSameRows()
    {
        string file = Path.GetTempFileName();
        using (Form1 form = Ui.Start(Script))
            form.saveScript(file);
        // Saving writes the rows back exactly as they were read, leading spaces and empty fields
        // included.
        Assert.Equal(Script, File.ReadAllLines(file));
        using (Form1 form = Ui.Start(File.ReadAllLines(file)))
        {
            Assert.Equal(new[] { "1", "2", "2.1", "2.2", "3", "4" }, Ui.Column(form, 1));
            Assert.Equal(new[] { "", "", "1", "", "", "" }, Ui.Column(form, 4));
        }
        File.Delete(file);
    }

    [Fact]
    public void EditCommandRebuildsTheLine()
    {
        using (Form1 form = Ui.Start(Script))
        {
            Assert.Empty(Ui.Edit(form, 5, 3, "read_ads2 1"));
            Assert.Equal(new[] { "1", "2", "2.1", "2.2", "3", "3.1", "3.2", "4" }, Ui.Column(form, 1));
            Assert.Equal(new[] { "READ_ADS2 1", " Result =", " Result =", "END" }, Ui.Column(form, 3).Skip(4));
            Assert.Contains(form.scriptRt.listVars(), v => v.StartsWith("$3.2 "));

            // Changing the command of a result sub-line is refused with an error naming that line.
            Assert.Equal(new[] { "Error in line 2.1" }, Ui.Edit(form, 3, 3, "X"));
        }
    }

    [Fact]
    public void EditCommentAndLimitsCleansAndChecksThem()
    {
        using (Form1 form = Ui.Start(Script))
        {
            // Comments are trimmed but keep their case.
            Assert.Empty(Ui.Edit(form, 1, 2, "  Mixed Case  "));
            Assert.Equal("Mixed Case", form.gridScript[1, 2].ToString());

            // Only the low limit accepts booleans, so the two columns report different messages;
            // hex limits are stored in uppercase.
            Assert.Equal(new[] { "Limit should be a valid number" }, Ui.Edit(form, 3, 5, "xyz"));
            Assert.Equal(new[] { "Limit should be a valid number or boolean" }, Ui.Edit(form, 3, 4, "xyz"));
            Assert.Empty(Ui.Edit(form, 3, 4, "0xff"));
            Assert.Equal("0xFF", form.gridScript[3, 4].ToString());
            Assert.Empty(Ui.Edit(form, 3, 5, "1.5"));
            // A boolean is a limit only as the low one.
            Assert.Empty(Ui.Edit(form, 3, 4, "true"));
            Assert.Single(Ui.Edit(form, 3, 5, "true"));
        }
    }

    [Fact]
    public void DoubleClickOnStatusTogglesTheBreakpointOfTheLine()
    {
        using (Form1 form = Ui.Start(Script))
        {
            Ui.DoubleClick(form, 3, 0);
            Assert.Equal("BRK", form.gridScript[2, 0].ToString());
            Ui.DoubleClick(form, 2, 0);
            Assert.Equal("", form.gridScript[2, 0].ToString());

            // The caption row is no line.
            Ui.DoubleClick(form, 0, 0);
            Ui.DoubleClick(form, 0, 1);
            // Double-clicks on the caption row change neither its caption nor the execution line.
            Assert.Equal("Status", form.gridScript[0, 0].ToString());
            Assert.Equal(1, form.scriptRt.actualLine);
        }
    }

    [Fact]
    public void DoubleClickOnLineSetsTheExecutionLine()
    {
        using (Form1 form = Ui.Start(Script))
        {
            Ui.DoubleClick(form, 6, 1);
            Assert.Equal(4, form.scriptRt.actualLine);
            Assert.Same(form.scriptRt.cellViewActualLine, form.gridScript[6, 3].View);
            Assert.Same(form.scriptRt.cellViewSrcError, form.gridScript[5, 3].View);
            Assert.Same(form.scriptRt.cellViewNormal, form.gridScript[1, 3].View);
        }
    }
}
