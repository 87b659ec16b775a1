/*
 * Grid cell controller that cleans up an edited cell's text and then acts by column through the
 * owning Form1. Text outside column 2 is upper-cased, a hex prefix in columns 4 and 5 is rewritten
 * as lowercase "0x", and the trimmed text is stored back only if it differs. A column 3 edit turns
 * the row into a new script line that replaces the old one, while columns 4 and 5 are checked as
 * limits and only warned about. Unless the column 3 rebuild fails, a window message is then posted
 * to the form.
 */
using System;
using System.Windows.Forms;
using WindowsApplication1;
using SourceGrid;
using System.Globalization;

namespace WindowsApplication1
{
    public class ValueChangedEvent : SourceGrid.Cells.Controllers.ControllerBase
    {
        public override void OnValueChanged(SourceGrid.CellContext sender, System.EventArgs e)
        {
            int row = sender.Position.Row;
            int col = sender.Position.Column;
            if (sender.Value == null) sender.Value = "";

         if (sender.Value != null)
            {
            string val = sender.Value.ToString();
            int idx;
            if (col != 2)
            {
                val = val.ToUpper();
                if ((col == 4) || (col == 5))
                {
                    // Example: "0xff" becomes "0XFF", the "0X" at index 0 is cut to give "FF", and
                    // the result is "0xFF", with the lowercase prefix the limit checks below
                    // search for.
                    idx = val.IndexOf("0X"); // remove ex in X if hex number
                    if (idx > -1)
                    {
                        val = val.Remove(idx, 2);
                        val = "0x" + val;
                    }
                }

            }
            val = val.Trim();
            // Comparing with the current text means a value that is already normalized is not
            // written back again.
            if (val != sender.Value.ToString())
            {
                sender.Value = val;
                base.OnValueChanged(sender, e);
            }

            Form1 parentForm = sender.Grid.FindForm() as Form1;
            switch (col)
            {
                case 3:
                    string newLineString = parentForm.scriptRt.mkCsvLine(row,false);
                    try
                    {
                        // Column 1 holds the row's line number; a missing or non-numeric value
                        // throws here and lands in the catch, as does any failure in the steps
                        // that follow.
                        int orgLineNo = Convert.ToInt32(parentForm.gridScript[row, 1].Value.ToString());
                        parentForm.insertScriptLine(newLineString, row, orgLineNo);
                        parentForm.updateLineNumbers();
                        parentForm.scriptRt.updateScript();//get expression so that possible change in lines attr is done BEFORE...
                        int rm_line = parentForm.scriptRt.lineNoToGridLineNo(orgLineNo + 1);
                        if (rm_line < parentForm.gridScript.RowsCount)
                            parentForm.removeLine(rm_line);
                        parentForm.updateScriptAndXableForRun();
                        parentForm.updatescriptLinesToolStrip();
                        parentForm.scriptRt.updateVarsAfterChange();
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Error in line " + parentForm.gridScript[row, 1].Value.ToString(),
                            Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        // Returning here also skips the PostMessage call below.
                        return;
                    }
                    break;

                case 4:
                    checkLimitForNumberOrBool(val);
                    break;
                case 5:
                    checkLimitForNumber(val);
                    break;
            }

            //Win32API.postMessage need to that GUI doesnt freeze if user updatesscript within another
            //application's callback... Line string is taken into script runtime only after handling of callback ends !!
            Win32API.PostMessage(parentForm.Handle.ToInt32(), 1024, 0, 0);

        }
         else { };
        }

        /// <summary>
        /// Accepts empty text, a decimal int, a hex int with or without a "0x" prefix, or a double;
        /// anything else only shows an error box, and the cell keeps its value since nothing is
        /// returned or reset.
        /// </summary>
        private void checkLimitForNumber(string val)
        {
            bool goodNumber = true; ;
            if (val.Trim() == "") return; // empty string is ok

            try
            {
                int retVal = Convert.ToInt32(val);
            }
            catch (Exception)
            {
                goodNumber = false;
            }
            if (!goodNumber)
            {
                try {
                    // Example: "0x1F" fails the decimal parse, loses its prefix to become "1F",
                    // and parses as hex 31; plain "FF" also passes here.
                    int idx = val.IndexOf("0x"); // remove 0x in front of hex number
                    if (idx > -1)
                    {
                        val = val.Remove(idx, 2);
                    }
                    int newVal = int.Parse(val, System.Globalization.NumberStyles.HexNumber);
                    goodNumber = true;
                }
                catch (Exception)
                {
                    goodNumber = false;
                } // not an int number
                           
                if (!goodNumber)
                {
                    try
                    {
                        double retVal = Convert.ToDouble(val);
                        goodNumber = true;
                    }
                    catch (Exception)
                    {
                        goodNumber = false;
                    }
                }
            }

            if (!goodNumber)
            {
                // convert error: neither int nor double, nor hex
                MessageBox.Show("Limit should be a valid number",
                            Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
        }

        /// <summary>
        /// Runs the same number checks as checkLimitForNumber, with a boolean fallback.
        /// </summary>
        private void checkLimitForNumberOrBool(string val)
        {
            bool goodNumber = true; ;
            // goodBool starts true so that a valid number alone passes the final check.
            bool goodBool = true;
            if (val.Trim() == "") return; // empty string is ok

            try
            {
                int retVal = Convert.ToInt32(val);
            }
            catch (Exception)
            {
                goodNumber = false;
            }
            if (!goodNumber)
            {
                try
                {
                    int idx = val.IndexOf("0x"); // remove 0x in front of hex number
                    if (idx > -1)
                    {
                        val = val.Remove(idx, 2);
                    }
                    int newVal = int.Parse(val, System.Globalization.NumberStyles.HexNumber);
                    goodNumber = true;
                }
                catch (Exception)
                {
                    goodNumber = false;
                } // not an int number  

                if (!goodNumber)
                {
                    try
                    {
                        double retVal = Convert.ToDouble(val);
                        goodNumber = true;
                    }
                    catch (Exception)
                    {
                        goodNumber = false;
                    } // not double
                }
            }
            if (!goodNumber)
            {
                // convert error as neither int nor double, nor hex nor double
                bool boolVal;
                try
                {
                    // Convert.ToBoolean ignores case, so the upper-cased "TRUE" or "FALSE" coming
                    // from column 4 is accepted.
                    boolVal = Convert.ToBoolean(val);
                    goodBool = true;
                }
                catch (Exception)
                {
                    goodBool = false;
                }
            }

            if ((!goodBool) && (!goodNumber))
            {
                MessageBox.Show("Limit should be a valid number or boolean",
                            Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
