/*
 * Drives the script editor window: menu handlers load, save, insert and delete script rows in the
 * grid. After each change the form renumbers the lines and asks the script runtime to re-read the
 * grid, adjust its variables and decide whether Run is enabled. Running disables editing through
 * setRunning and calls runExecute from the current execution line directly in the click handler. A
 * finally block restores the menus before PASS or FAIL is shown. The tio32 library is opened when
 * the form loads and closed when it closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using TestTio32Dll_cs;

namespace WindowsApplication1
{
    /// <summary>
    /// Main window: the script grid, one script line per row below the caption row 0, with
    /// columns 0 Status, 1 Line, 2 Comment, 3 Command, 4 Limit low, 5 Limit high, 6 Result and
    /// 7 Pass/Fail. Every cell holds a string, "" when empty.
    /// </summary>
    public partial class Form1 : Form
    {
        /// <summary>
        /// The tests read this directly, for example through listVars and listChangeVars.
        /// </summary>
        public CScriptRuntime scriptRt = null;
        private CLog log = null;
        /// <summary>
        /// Set only between setRunning(true) and setRunning(false); while it is set,
        /// updateScriptAndXableForRun keeps Run disabled.
        /// </summary>
        private bool running = false;

        public Form1()
        {
            // Must run first, because it creates gridScript, which the runtime and the controllers
            // below are given.
            InitializeComponent();

            log = new CLog(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestTio32Dll_cs.log"), Tio32API.LOGLEVL_MAX);
            scriptRt = new CScriptRuntime(ref gridScript, gridScript.Font.FontFamily, gridScript.Font, log);
            gridScript.Controllers.Add(new ValueChangedEvent());
            gridScript.Controllers.Add(new MouseDblClickEvent());

            // Row 0 is the caption row, so every loop here starts at row 1, and RowsCount > 1
            // means the script has at least one line.
            gridScript.Rows.Add("Status", "Line", "Comment", "Command", "Limit low", "Limit high", "Result", "Pass/Fail");
            gridScript.Rows[0].ReadOnly = true;
            // Frozen and read-only, so the caption row can't be edited and a double-click on it
            // reaches no controller.
            gridScript.Rows[0].Frozen = true;

            // With only the caption row, RowsCount is 1, so Run starts disabled.
            updateScriptAndXableForRun();
            updatescriptLinesToolStrip();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // Paired with tio32_Close in Form1_FormClosed.
            Tio32API.tio32_Open();
        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            Tio32API.tio32_Close();
        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    loadScript(dlg.FileName);
            }
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                // Proposes the name the script was last loaded from or saved to.
                dlg.FileName = scriptRt.actualScriptName;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    saveScript(dlg.FileName);
            }
        }

        /// <summary>
        /// Replaces the script with the file's lines, each "Line;Comment;Command;Limit low;Limit
        /// high;" as mkCsvLine writes them, and starts from its first line.
        /// </summary>
        public void loadScript(string fileName)
        {
            // Removes every script row but keeps the caption row.
            while (gridScript.RowsCount > 1)
                gridScript.Rows.RemoveAt(1);
            // Blank lines are skipped. getStringsFromLine returns at least five fields, as
            // RuleTests check, so insertRow can always read fields 0 to 4.
            foreach (string line in File.ReadAllLines(fileName))
            {
                if (line != "")
                    insertRow(gridScript.RowsCount, cmdUtilities.getStringsFromLine(line, ';'));
            }
            // Line numbers read from the file are overwritten here, so the numbering in a file
            // need not be consistent.
            updateLineNumbers();
            updateScriptAndXableForRun();
            // Variables are rebuilt from the loaded rows and the change list is cleared, so no
            // renaming from the previous script carries over.
            scriptRt.setVars(scriptRt.createVarsFromScript());
            scriptRt.clearChangeList();
            setScriptName(fileName);
            // An empty file leaves actualLine as it was.
            if (gridScript.RowsCount > 1)
                scriptRt.actualLine = scriptRt.gridLineNoToLineNo(1);
            updatescriptLinesToolStrip();
        }

        public void saveScript(string fileName)
        {
            List<string> lines = new List<string>();
            // Result rows are written too, one line per grid row, in grid order.
            for (int row = 1; row < gridScript.RowsCount; ++row)
                lines.Add(scriptRt.mkCsvLine(row, false));
            File.WriteAllLines(fileName, lines);
            setScriptName(fileName);
        }

        private void setScriptName(string fileName)
        {
            scriptRt.actualScriptName = fileName;
            Text = "TestTio32Dll_cs - " + Path.GetFileName(fileName);
        }

        /// <summary>
        /// Inserts a row at the given index, columns 1 to 5 from fields 0 to 4.
        /// </summary>
        private void insertRow(int row, List<string> fields)
        {
            // Status, Result and Pass/Fail start empty; any field after the fifth is dropped, as
            // with the trailing empty field of "2.1;; Result =;1;5;".
            gridScript.Rows.Insert(row, "", fields[0], fields[1], fields[2], fields[3], fields[4], "", "");
        }

        private bool isResultRow(int row)
        {
            // Relies on the Command cell holding a non-null value; ToString on null would throw.
            string cmd = gridScript[row, 3].Value.ToString();
            return (cmd == CScriptRuntime.RESULT_LINE_STR) || (cmd == CScriptRuntime.ACKS_LINE_STR);
        }

        /// <summary>
        /// Numbers the rows 1, 2, ...; a result row gets "N.k", N from the command row above it.
        /// </summary>
        public void updateLineNumbers()
        {
            // Commands A, READ_ADS1, result, result, B are numbered 1, 2, 2.1, 2.2, 3. sub
            // restarts at 0 on each command row, and a result row with no command row above it
            // would get "0.k".
            int lineNo = 0;
            int sub = 0;
            for (int row = 1; row < gridScript.RowsCount; ++row)
            {
                if (isResultRow(row))
                {
                    gridScript[row, 1].Value = lineNo + "." + (++sub);
                }
                else
                {
                    gridScript[row, 1].Value = (++lineNo).ToString();
                    sub = 0;
                }
            }
        }

        /// <summary>
        /// Inserts csvLine as line lineNo at the given row, followed by one result row, with its
        /// implicit variable, for each value its command returns.
        /// </summary>
        public void insertScriptLine(string csvLine, int row, int lineNo)
        {
            List<string> fields = cmdUtilities.getStringsFromLine(csvLine, ';');
            // The number in the csv text is ignored in favour of lineNo.
            fields[0] = lineNo.ToString();
            insertRow(row, fields);

            int sub = 0;
            foreach (CScriptRuntime.cmdResultPairType result in scriptRt.getHlCmdResultLines(cmdUtilities.getFirstWordFromLine(fields[2])))
            {
                string subLineNo = lineNo + "." + (++sub);
                gridScript.Rows.Insert(row + sub, "", subLineNo, "", CScriptRuntime.RESULT_LINE_STR, "", "", "", "");
                scriptRt.createImplVar(subLineNo, result.type);
            }

            // Renumbering comes before updateScript, so the runtime reads the final numbers; the
            // variable update then receives the inserted row.
            updateLineNumbers();
            scriptRt.updateScript();
            scriptRt.updateVarsAfterInsLine(row);
        }

        /// <summary>
        /// Removes the command row at the given index together with its result rows.
        /// </summary>
        public void removeLine(int row)
        {
            // The line number and command are read before the rows go, because
            // updateVarsAfterDelLine needs both after the removal.
            int lineNo = scriptRt.gridLineNoToLineNo(row);
            string cmd = gridScript[row, 3].Value.ToString();

            gridScript.Rows.RemoveAt(row);
            // After each removal the next row moves up to the same index, so removing at row
            // continues until a command row or the end of the grid.
            while ((row < gridScript.RowsCount) && isResultRow(row))
                gridScript.Rows.RemoveAt(row);

            updateLineNumbers();
            scriptRt.updateScript();
            scriptRt.updateVarsAfterDelLine(lineNo, cmd);
        }

        public void updateScriptAndXableForRun()
        {
            int rval = scriptRt.updateScript();
            // Run needs a script that updateScript accepts with 0, at least one row below the
            // caption row, and no run in progress.
            runToolStripMenuItem.Enabled = (rval == 0) && (gridScript.RowsCount > 1) && !running;
        }

        public void updatescriptLinesToolStrip()
        {
            // Result rows are not counted: the insert test's six rows, two of them result rows,
            // show "Lines: 4".
            linesToolStripStatusLabel.Text = "Lines: " + scriptRt.scriptLinesCount;
        }

        public void setToActualExecutionLine(int row)
        {
            scriptRt.actualLine = scriptRt.gridLineNoToLineNo(row);
        }

        /// <summary>
        /// The grid row of the command line that holds the selected cell.
        /// </summary>
        private int selectedLineRow()
        {
            // With no current cell, or the caption row selected, row 1 is used.
            int row = (gridScript.CurrentCell != null) ? Math.Max(gridScript.CurrentCell.RowIndex, 1) : 1;
            return scriptRt.lineNoToGridLineNo(scriptRt.gridLineNoToLineNo(row));
        }

        private void insertLineToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int row = 1;
            int lineNo = 1;
            if (gridScript.RowsCount > 1)
            {
                row = selectedLineRow();
                lineNo = scriptRt.gridLineNoToLineNo(row);
            }
            // An all-empty line takes the selected line's number, pushing that line and every line
            // below it down by one.
            insertScriptLine(";;;;;", row, lineNo);
            if (gridScript.RowsCount == 2) // the grid had no line: start from this one, as loadScript does
                setToActualExecutionLine(1);
            afterLinesChanged();
        }

        private void deleteLineToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // With only the caption row there is nothing to delete.
            if (gridScript.RowsCount > 1)
            {
                removeLine(selectedLineRow());
                afterLinesChanged();
            }
        }

        private void afterLinesChanged()
        {
            // insertScriptLine and removeLine have already called updateScript; this recomputes
            // Run and the line count, and then lets the runtime finish its variable changes.
            updateScriptAndXableForRun();
            updatescriptLinesToolStrip();
            scriptRt.updateVarsAfterChange();
        }

        private void runToolStripMenuItem_Click(object sender, EventArgs e)
        {
            bool simulation = simulationCheckBox.Checked;
            CScriptRuntime.addressType addr = new CScriptRuntime.addressType();
            int addrVal;
            addr.addrType = CScriptRuntime.addressModeType.E_NO_ADDR_MODE;
            // In simulation the address box is ignored. Outside simulation, text that is not an
            // integer, including an empty box, also keeps E_NO_ADDR_MODE.
            if (!simulation && int.TryParse(addressTextBox.Text, out addrVal))
            {
                addr.addrType = CScriptRuntime.addressModeType.E_ADDRESS_MODE;
                addr.addrVal = addrVal;
            }

            // Reset before the run: 0 afterwards shows PASS, any other value FAIL.
            scriptRt.passfailResult = 0;
            setRunning(true);
            try
            {
                scriptRt.runExecute(scriptRt.actualLine, addr, simulation);
            }
            finally
            {
                setRunning(false);
            }
            resultToolStripStatusLabel.Text = (scriptRt.passfailResult == 0) ? "PASS" : "FAIL";
        }

        private void setRunning(bool on)
        {
            running = on;
            gridScript.ReadOnly = on;
            openToolStripMenuItem.Enabled = !on;
            editToolStripMenuItem.Enabled = !on;
            stopToolStripMenuItem.Enabled = on;
            // Recomputes Run's Enabled state from the new running value.
            updateScriptAndXableForRun();
        }

        private void stopToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Only sets the flag; when the run reacts to it is up to runExecute.
            scriptRt.stopIt = true;
        }

        private void variablesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            List<string> lines = scriptRt.listVars();
            // Variables first, then change entries, one per line in the message box.
            lines.AddRange(scriptRt.listChangeVars());
            MessageBox.Show(this, string.Join(Environment.NewLine, lines), "Variables");
        }
    }
}
