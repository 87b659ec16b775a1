using System.Linq;
using WindowsApplication1;
using Xunit;

/// <summary>
/// Insert line and Delete line, with the renumbering of lines and implicit variables.
/// </summary>
public class InsertDeleteTests
{
    /// <summary>
    /// Grid rows 1 to 5 number as 1, 2, 2.1, 2.2, 3; the result rows hold " Result =", with its
    /// leading space, as their command.
    /// </summary>
    static readonly string[] Script = { "1;;# setup;;;", "2;;READ_ADS1 1;;;", "2.1;; Result =;;;", "2.2;; Result =;;;", "3;;$A = 1;;;" };

    static string[] VarNames(Form1 form)
    {
        // Each listVars entry starts with the variable name, which ends at the first space.
        return form.scriptRt.listVars().Select(v => v.Split(' ')[0]).ToArray();
    }

    static void Select(Form1 form, int row)
    {
        // Any column of a row works, since selectedLineRow maps the row to its command line.
        form.gridScript.CurrentCell = form.gridScript.Rows[row].Cells[3];
    }

    [Fact]
    public void InsertLineMovesTheLinesBelowAndTheirVariables()
    {
        using (Form1 form = Ui.Start(Script))
        {
            Select(form, 3);
            Ui.Click(form.insertLineToolStripMenuItem);
            Assert.Equal(new[] { "1", "2", "3", "3.1", "3.2", "4" }, Ui.Column(form, 1));
            Assert.Equal(new[] { "# setup", "", "READ_ADS1 1", " Result =", " Result =", "$A = 1" }, Ui.Column(form, 3));
            Assert.Equal(new[] { "$3.1", "$3.2", "$A" }, VarNames(form));
            string changes = string.Join("\n", form.scriptRt.listChangeVars());
            Assert.Contains("new=[$3.1] old=[$2.1]", changes);
            Assert.Contains("new=[$3.2] old=[$2.2]", changes);
            Assert.Equal("Lines: 4", form.linesToolStripStatusLabel.Text);
        }

        using (Form1 form = Ui.Start())
        {
            Ui.Click(form.insertLineToolStripMenuItem);
            Assert.Equal(new[] { "1" }, Ui.Column(form, 1));
            // Typing READ_ADS1 into the empty line adds its two result rows and enables Run.
            Ui.Edit(form, 1, 3, "READ_ADS1 1");
            Assert.Equal(new[] { "1", "1.1", "1.2" }, Ui.Column(form, 1));
            Assert.True(form.runToolStripMenuItem.Enabled);
        }
    }

    [Fact]
    public void FirstInsertedLineIsTheExecutionLineAndRunsOnce()
    {
        using (Form1 form = Ui.Start())
        {
            Ui.Click(form.insertLineToolStripMenuItem);
            Ui.Edit(form, 1, 3, "$I = $I + 1");
            form.simulationCheckBox.Checked = false;
            Ui.Click(form.runToolStripMenuItem);
            Assert.Equal(new[] { "0x1" }, Ui.Column(form, 6));
            Assert.Equal(new[] { "pass" }, Ui.Column(form, 7));
            Ui.Click(form.runToolStripMenuItem);
            Assert.Equal(new[] { "0x2" }, Ui.Column(form, 6));
        }
    }

    [Fact]
    public void DeleteLineRemovesItWithItsResultRows()
    {
        using (Form1 form = Ui.Start(Script))
        {
            Select(form, 2);
            Ui.Click(form.insertLineToolStripMenuItem);
            Select(form, 2);
            Ui.Click(form.deleteLineToolStripMenuItem);
            Assert.Equal(new[] { "1", "2", "2.1", "2.2", "3" }, Ui.Column(form, 1));
            Assert.Equal(new[] { "$2.1", "$2.2", "$A" }, VarNames(form));

            Select(form, 4);
            Ui.Click(form.deleteLineToolStripMenuItem);
            Assert.Equal(new[] { "1", "2" }, Ui.Column(form, 1));
            Assert.Equal(new[] { "# setup", "$A = 1" }, Ui.Column(form, 3));
            Assert.Equal(new[] { "$A" }, VarNames(form));
        }
    }
}
