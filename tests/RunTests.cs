/*
 * Runs scripts through the main window, simulated or on the board, and checks the Result and
 * Pass/Fail columns (6 and 7), the overall status label and the menu states afterwards.
 * Breakpoints and the execution line are set beforehand by double-clicking the Status and Line
 * columns, and Stop is pressed from a timer while a run is in progress.
 */
using System.Linq;
using System.Windows.Forms;
using WindowsApplication1;
using Xunit;

/// <summary>
/// Run simulated and on the board, Stop, breakpoints, equations, limits and the Variables view.
/// </summary>
public class RunTests
{
    /// <summary>
    /// Turns simulation off and sets the given address; with an empty address, equations and
    /// WRITE_DAC_A still pass, as a test below shows.
    /// </summary>
    static Form1 Board(string address, params string[] script)
    {
        Form1 form = Ui.Start(script);
        form.simulationCheckBox.Checked = false;
        form.addressTextBox.Text = address;
        return form;
    }

    /// <summary>
    /// Both cultures expect a point as the decimal separator in the results.
    /// </summary>
    [Theory]
    [InlineData("en-US")]
    [InlineData("de-DE")]
    public void RunSimulatedWritesResultsAndOverallFail(string culture)
    {
        using (Form1 form = Ui.Start("1;;READ_ADS1 1;;;", "1.1;; Result =;1;5;", "1.2;; Result =;;20000;",
                                     "2;;READDOUBLEFROMEEPROM 10;;;", "2.1;; Result =;;;"))
        {
            Ui.InCulture(culture, () => Ui.Click(form.runToolStripMenuItem));
            Assert.Equal(new[] { "", "4.9999", "0x5555", "", "-0.9990" }, Ui.Column(form, 6));
            Assert.Equal(new[] { "pass", "pass", "FAIL", "pass", "pass" }, Ui.Column(form, 7));
            Assert.Equal("FAIL", form.resultToolStripStatusLabel.Text);
            Assert.True(form.runToolStripMenuItem.Enabled);
            Assert.False(form.stopToolStripMenuItem.Enabled);
        }
    }

    [Fact]
    public void BreakpointStopsBeforeItsLineAndRunResumes()
    {
        using (Form1 form = Ui.Start("1;;# a;;;", "2;;# b;;;", "3;;# c;;;", "4;;# d;;;"))
        {
            // A breakpoint on row 3 stops the run before that line, leaving the execution line at
            // 3 with its command cell highlighted.
            Ui.DoubleClick(form, 3, 0);
            Ui.Click(form.runToolStripMenuItem);
            Assert.Equal(new[] { "pass", "pass", "", "" }, Ui.Column(form, 7));
            Assert.Equal(3, form.scriptRt.actualLine);
            Assert.Same(form.scriptRt.cellViewActualLine, form.gridScript[3, 3].View);
            Assert.Equal("PASS", form.resultToolStripStatusLabel.Text);

            // Run resumes from the breakpoint line instead of stopping there again.
            Ui.Click(form.runToolStripMenuItem);
            Assert.Equal(new[] { "pass", "pass", "pass", "pass" }, Ui.Column(form, 7));
        }
    }

    [Fact]
    public void RunStartsAtTheExecutionLine()
    {
        using (Form1 form = Ui.Start("1;;# a;;;", "2;;# b;;;", "3;;# c;;;"))
        {
            Ui.DoubleClick(form, 2, 1);
            Ui.Click(form.runToolStripMenuItem);
            Assert.Equal(new[] { "", "pass", "pass" }, Ui.Column(form, 7));
        }
    }

    [Fact]
    public void StopDuringAPauseEndsTheRunAfterThatLine()
    {
        using (Form1 form = Ui.Start("1;;PAUSE 500;;;", "2;;# b;;;"))
        using (Timer stop = new Timer { Interval = 100 })
        {
            bool editableWhileRunning = true;
            stop.Tick += (sender, e) =>
            {
                // Both the grid and Run must stay locked while the run is in progress.
                editableWhileRunning = !form.gridScript.ReadOnly || form.runToolStripMenuItem.Enabled;
                form.stopToolStripMenuItem.PerformClick();
            };
            stop.Start();
            Ui.Click(form.runToolStripMenuItem);
            Assert.Equal(new[] { "pass", "" }, Ui.Column(form, 7));
            Assert.False(editableWhileRunning);
        }
    }

    [Theory]
    [InlineData("END", "")]
    [InlineData("STOP", "")]
    [InlineData("END", "1")]
    public void EndAndStopEndTheRun(string command, string address)
    {
        using (Form1 form = Ui.Start("1;;# a;;;", "2;;" + command + ";;;", "3;;# c;;;"))
        {
            // The third case runs on the board at address 1, because simulation is used only when
            // there is no address.
            form.simulationCheckBox.Checked = (address == "");
            form.addressTextBox.Text = address;
            Ui.Click(form.runToolStripMenuItem);
            Assert.Equal(new[] { "pass", "pass", "" }, Ui.Column(form, 7));
        }
    }

    [Fact]
    public void RunEndsWhenTheLastLineHasNoNumber()
    {
        using (Form1 form = Ui.Start("1;;# a;;;", "2;;# b;;;"))
        {
            // A last line without a number ends the run before it.
            form.gridScript[2, 1].Value = "";
            Ui.Click(form.runToolStripMenuItem);
            Assert.Equal(new[] { "pass", "" }, Ui.Column(form, 7));
        }
    }

    [Fact]
    public void ParameterErrorsFailTheLine()
    {
        using (Form1 form = Ui.Start("1;;WRITE_DAC_A 9 1;;;", "2;;SETCURRVOLTMODE 7;;;", "3;;WRITEDOUBLETOEEPROM 20 5;;;",
                                     "4;;READ_ADS1 9;;;", "4.1;; Result =;;;", "4.2;; Result =;;;"))
        {
            Ui.Click(form.runToolStripMenuItem);
            Assert.Equal(new[] { "", "", "", "", "", "" }, Ui.Column(form, 6));
            Assert.Equal(new[] { "CMD?", "CMD?", "CMD?", "CMD?", "", "" }, Ui.Column(form, 7));
            Assert.Equal("FAIL", form.resultToolStripStatusLabel.Text);
        }
    }

    [Fact]
    public void EquationsAreComputedWithoutAddressAndShownInVariables()
    {
        using (Form1 form = Board("", "1;;$A = 2 + 3 * 4;;;", "2;;$B = $A / 4.0;;;", "3;;$C = 1 / 0;;;", "4;;WRITE_DAC_A 2.5 1;;;"))
        {
            Ui.Click(form.runToolStripMenuItem);
            Assert.Equal(new[] { "0xE", "3.5", "", "" }, Ui.Column(form, 6));
            Assert.Equal(new[] { "pass", "pass", "CMD?", "pass" }, Ui.Column(form, 7));

            string[] shown = Ui.Click(form.variablesToolStripMenuItem).Single().Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
            Assert.Contains("$A ................. [I] = 14", shown);
            Assert.Contains("$B ................. [D] = 3.5", shown);
            Assert.Contains("ChangeVar's", shown);
        }
    }

    [Fact]
    public void RunOnTheBoardAtAnAddress()
    {
        using (Form1 form = Board("1", "1;;WRITEDOUBLETOEEPROM 1.25 100;;;", "2;;READDOUBLEFROMEEPROM 100;;;", "2.1;; Result =;;;",
                                  "3;;$V = $2.1 * 2;;;", "4;;WRITE_DAC_A 2.5 1;;;", "5;;ADS_MUX1 1 2;;;", "6;;SETCURRVOLTMODE 1;;;",
                                  "7;;READ_ADS1 1;;;", "7.1;; Result =;1;;", "7.2;; Result =;;;"))
        {
            Ui.Click(form.runToolStripMenuItem);
            Assert.Equal(new[] { "", "", "1.2500", "2.5", "", "", "", "", "0.0000", "0x0" }, Ui.Column(form, 6));
            Assert.Equal(new[] { "pass", "pass", "pass", "pass", "pass", "pass", "pass", "pass", "FAIL", "pass" }, Ui.Column(form, 7));
            Assert.Equal("FAIL", form.resultToolStripStatusLabel.Text);
        }
    }

    [Fact]
    public void LimitsTakeNumbersHexAndBooleans()
    {
        // A boolean result passes only against a matching boolean low limit, so true fails against
        // both FALSE and 1; $G passes with 0x10 and 16.0, the same value written two ways.
        using (Form1 form = Board("", "1;;$T = 1 < 2;TRUE;;", "2;;$F = 1 < 2;FALSE;;", "3;;$H = 0x10;;0xF;", "4;;$G = 0x10;0x10;16.0;",
                                  "5;;$N = 1 < 2;1;;"))
        {
            Ui.Click(form.runToolStripMenuItem);
            Assert.Equal(new[] { "True", "True", "0x10", "0x10", "True" }, Ui.Column(form, 6));
            Assert.Equal(new[] { "pass", "FAIL", "FAIL", "pass", "FAIL" }, Ui.Column(form, 7));
        }
    }
}
