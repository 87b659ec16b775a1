/*
 * Runs a line-numbered test script held in a SourceGrid table against a TIO32 device through
 * Tio32API, and keeps a copy of every grid row in script.lines. runExecute steps through the lines
 * by calling runLine and procLine. procLine handles the words in KEYWORDS itself: END, STOP, PAUSE
 * and the DAC, ADS, mux, EEPROM and loop-current commands. It evaluates "$VAR = formula" lines
 * with CFormula and sends every other line as mnemonic text to the device.
 * showResultsInGridAndSetImplVariable then extracts numbers or True/False from the result, writes
 * them into the rows below the command or onto the equation's own row, stores them in the rows'
 * '$' variables and checks them against the limit columns. The remaining methods keep
 * CVariableData in step with the grid when lines are edited, inserted or deleted, and record
 * renamed sub-line variables in a change list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Drawing;

using SourceGrid;
using SourceGrid.Cells;
using SourceGrid.Cells.Views;


namespace TestTio32Dll_cs
{

    /// <summary>
    /// Holds one script at a time. updateScript must fill script.lines from myGrid before a run.
    /// The list index then equals the grid row index, row 0 included, and lineNoToGridLineNo,
    /// toggleBreakPoint and updateScriptItem rely on that. Execution runs on the calling thread and
    /// pumps the message loop itself through Application.DoEvents.
    /// </summary>
    public class CScriptRuntime
    {
        public enum runtimeStates { E_RTS_NONE, E_RTS_RUNNING, E_RTS_STOPPED, E_RTS_BREAKED, E_RTS_FINISHED };
        /// <summary>
        /// Negative sentinels that procLine returns for STOP, for END and for a reached breakpoint.
        /// runExecute ends its loop on any of the three, and showResultsInGridAndSetImplVariable
        /// counts STOP and END as pass.
        /// </summary>
        public const int    STOP_RESULT = -1000010;
        public const int    END_RESULT  = -1000020;
        public const int    BREAK_RESULT = -1000030;

        /// <summary>
        /// -1 marks "no line". getLineNoFromLineString also compares IndexOf results with it, which
        /// works because IndexOf returns -1 when nothing is found.
        /// </summary>
        private const int INVALID_LINE_NO = (-1);

        // Equation-sing, to identify a result line as the value of an equation
        const string FORMULA_SIGN = "_eq_";
        /// <summary>
        /// Breakpoint marker in column 0. updateScript only recognises a cell that holds exactly
        /// this text, while toggleBreakPoint finds it anywhere in the cell with IndexOf and appends
        /// or removes it.
        /// </summary>
        const string BREAK_SIGN = "BRK";
        /// <summary>
        /// Markers of result rows. checkCmd looks for them as substrings, while
        /// createVarsFromScript only creates a row's implicit variable when the command cell equals
        /// one of them exactly, leading space included.
        /// </summary>
        public const string RESULT_LINE_STR = " Result =";
        public const string ACKS_LINE_STR = " Acks result =";

        /// <summary>
        /// Commands handled locally by procLine. In hardware mode a line whose first word is listed
        /// here is never sent as mnemonic text to the device, and isSysCmd treats it as a script
        /// command. The array can name the constants declared below because const values are fixed
        /// at compile time.
        /// </summary>
        public string[] KEYWORDS = { CMD_END, CMD_STOP, CMD_PAUSE, CMD_WRITE_DAC_A, CMD_WRITE_DAC_B, CMD_WRITE_DAC_C, CMD_WRITE_DAC_D, CMD_ADS_MUX1, CMD_ADS_MUX2,
                                     CMD_READDOUBLEFROMEEPROM,CMD_WRITEDOUBLETOEEPROM,CMD_READ_ADS1,CMD_READ_ADS2,CMD_SETCURRVOLTMODE,CMD_READILOOP };


        public const string CMD_END = "END";
        public const string CMD_STOP = "STOP";
        public const string CMD_PAUSE = "PAUSE";
        /// <summary>
        /// Prefix of every script variable. Implicit result variables are this sign followed by a
        /// row's line-number text, as toImpvarname builds them, e.g. $5.1.
        /// </summary>
        public const char   VAR_SIGN = '$';

        public const string CMD_WRITE_DAC_A = "WRITE_DAC_A";
        public const string CMD_WRITE_DAC_B = "WRITE_DAC_B";
        public const string CMD_WRITE_DAC_C = "WRITE_DAC_C";
        public const string CMD_WRITE_DAC_D = "WRITE_DAC_D";
        public const string CMD_READ_ADS1   = "READ_ADS1";
        public const string CMD_READ_ADS2   = "READ_ADS2";
        public const string CMD_READDOUBLEFROMEEPROM = "READDOUBLEFROMEEPROM";
        public const string CMD_WRITEDOUBLETOEEPROM = "WRITEDOUBLETOEEPROM";

        public const string CMD_ADS_MUX1    = "ADS_MUX1";
        public const string CMD_ADS_MUX2    = "ADS_MUX2";

        public const string CMD_SETCURRVOLTMODE = "SETCURRVOLTMODE";
        public const string CMD_READILOOP       = "READILOOP";

        public const string CMD_BREAK  = "BREAK";
        public const string CMD_GOTO   = "GOTO";


        /// <summary>
        /// Status texts for column 7. The PAR?/MD3? texts only decide inside the hl handlers
        /// whether the device is called. The text finally shown comes from the return-code mapping
        /// in showResultsInGridAndSetImplVariable.
        /// </summary>
        public const string PASS_STRING = "pass";
        public const string RES_SIM_OK  = "sim ok";
        public const string CMD_ERR_STRING = "CMD?";
        public const string FAIL_STRING = "FAIL";
        public const string ERR_NO_DEV = "NODEV";
        public const string ERR_PAR1      = "PAR1?";
        public const string ERR_PAR2      = "PAR2?";
        public const string ERR_PAR3      = "PAR3?";
        public const string ERR_MD3       = "MD3?";

        /// <summary>
        /// Per-line breakpoint state. E_LS_BREAK makes runExecute halt before that line, except on
        /// the first step of a run.
        /// </summary>
        public enum lineStates { E_LS_NONE, E_LS_BREAK, E_LS_STOP };
        /// <summary>
        /// Copy of one grid row's eight columns: status, line number, comment, command, two limits,
        /// result and pass/fail. Because it is a struct kept in a List, a change needs read, modify
        /// and write-back, as updateScriptItem and toggleBreakPoint do.
        /// </summary>
        struct scriptLineStructType {
            public string statusField;
            public string lineNoStr;
            public string comment;
            public string command;
            public string limitLow;
            public string limitHigh;
            public string result;
            public string PassFail;
            public lineStates lineStat;
        }
                                       
        private struct scriptStrucType {
            public runtimeStates state;
            public int actLine;
            public List<scriptLineStructType> lines;
        }

        private scriptStrucType   script;
        private Grid              myGrid = null;
        /// <summary>
        /// Current script line number, which is the text of column 1 and not a grid row index. It
        /// stays -1 until the actualLine setter first assigns it.
        /// </summary>
        private int               actExecLine = INVALID_LINE_NO;

        /// <summary>
        /// One-shot stop request, read and cleared by the stopIt getter.
        /// </summary>
        private bool              bstopIt = false;
        /// <summary>
        /// Integer line number of the last row read by updateScript. procLine ends the run with
        /// END_RESULT once actExecLine reaches it.
        /// </summary>
        private int               iscriptLinesCount = 0;


        /// <summary>
        /// Row styles: normal, current line (light blue) and invalid command (light pink).
        /// setRowBackground assigns one of these view objects to every cell of a row, so all rows
        /// in the same state share an instance.
        /// </summary>
        public SourceGrid.Cells.Views.Cell cellViewNormal = null;
        public SourceGrid.Cells.Views.Cell cellViewActualLine = null;
        public SourceGrid.Cells.Views.Cell cellViewSrcError = null;

        private FontFamily mFontFamily = null;
        public  Font       mFont       = null;

       
        /// <summary>
        /// Transmit and receive buffers, pinned and passed to tio32_RunMnemoAdr for each mnemonic
        /// line and reused between calls.
        /// </summary>
        private byte[]         txBuf = new byte[Tio32API.TIO32_TXRX_BUF_LEN];
        private byte[]         rxBuf = new byte[Tio32API.TIO32_TXRX_BUF_LEN];

        private string         scriptName = "";

        /// <summary>
        /// How the device is addressed. In E_DEVICE_NUMBER_MODE every hardware path throws
        /// eNoDeviceMode. In E_NO_ADDR_MODE mnemonic lines get INFO_NO_ADDR, while the hl handlers
        /// pass addrVal on in both modes that are not device-number mode.
        /// </summary>
        public enum addressModeType {E_NO_ADDR_MODE, E_DEVICE_NUMBER_MODE,E_ADDRESS_MODE };

        public struct addressType
        {
            public addressModeType addrType; 
            public int  addrVal;
        };

        private CLog log = null;
        public  CVariableData      vars = null;
        /// <summary>
        /// Overall result. It is set to -1 when any line fails, and only the passfailResult setter
        /// puts it back.
        /// </summary>
        private int                ipassfailResult = 0;

        /// <summary>
        /// changeList records variable renames (old_name, new_name) keyed by variable name. nvars
        /// is scratch storage for the sub-line variables collected while a line is inserted or
        /// deleted.
        /// </summary>
        private SortedList<string, CVariableData.VariableDataStruct> changeList = new SortedList<string, CVariableData.VariableDataStruct>();
        private SortedDictionary<string, CVariableData.VariableDataStruct> nvars = new SortedDictionary<string, CVariableData.VariableDataStruct>();

        /// <summary>
        /// A single shared exception instance, thrown whenever a hardware call is attempted in
        /// device-number mode. None of runExecute, runLine, procLine or the handlers catch it, so
        /// it reaches the caller of runExecute.
        /// </summary>
        private Exception eNoDeviceMode = new Exception("No device mode anymore");

        /// <summary>
        /// Evaluates the right-hand side of equation lines against vars; see doCalcEqu.
        /// </summary>
        private CFormula formula = new CFormula();


        /// <summary>
        /// Stores the grid and the log, starts with an empty line list and no current line, and
        /// builds the three row views with the given font. script.lines stays empty until
        /// updateScript is called.
        /// </summary>
        public CScriptRuntime(ref Grid gScript, FontFamily FontFamilyVal,
                                                Font      FontVal,
                                                CLog      logref)
        {
            myGrid = gScript;
            script = new scriptStrucType();
            script.lines = new List<scriptLineStructType>();

            script.state = runtimeStates.E_RTS_NONE;
            script.actLine = INVALID_LINE_NO;

            mFontFamily = FontFamilyVal;
            mFont = FontVal;


            cellViewNormal = new SourceGrid.Cells.Views.Cell();
            cellViewNormal.Font = mFont;

            cellViewActualLine = new SourceGrid.Cells.Views.Cell();
            cellViewActualLine.BackColor = Color.LightBlue;
            cellViewActualLine.Font = mFont;

            cellViewSrcError = new SourceGrid.Cells.Views.Cell();
            cellViewSrcError.BackColor = Color.LightPink;
            cellViewSrcError.Font = mFont;

            log = logref;

            // The variable store writes to the same log as this runtime.
            vars = new CVariableData(logref);
        }




        /*------------------------------------------------------------------*/
        public bool checkCmd(string cmdVal,ref Tio32API.TCmdResultStruct CmdResStructVal,ref CLineType lineType)
        {
            // Asks the TIO32 library whether cmdVal converts to a device command. Only when it
            // does not are the script-command, comment and result-row flags worked out, so a
            // caller that reads them should pass a fresh CLineType. isEmpty is set in every case.
            // The library receives a copy of the text in a StringBuilder and a 32-character error
            // buffer.
            int  dlen = 32;
            StringBuilder  sbFehler = new StringBuilder(dlen);

            StringBuilder  formelVal = new StringBuilder(cmdVal);
            int  resCode = 0;
            bool cmdIsValid=false;


            resCode = Tio32API.tio32_ConvertCmd(formelVal, sbFehler, ref CmdResStructVal);

            cmdIsValid = (resCode == (int)Tio32API.status.OK);


            lineType.isEmpty = (cmdVal == "");


            if (cmdIsValid == false) {

                // Wenn das Kommando nicht gefunden wurde, 
                // prüfe ob es ein Script Kommando ist
                lineType.isSysCmd = isSysCmd(cmdVal);

                lineType.isComment = cmdUtilities.isCommentLine(cmdVal);

                // A comment line is never classed as a result row. Any other rejected line is one
                // if it contains either result marker.
                if (lineType.isComment == false) {
                    lineType.isResult = false;
                    if (cmdVal.IndexOf(RESULT_LINE_STR) != -1)
                    {
                        lineType.isResult = true;
                    }
                    else if (cmdVal.IndexOf(ACKS_LINE_STR) != -1)
                    {
                        lineType.isResult = true;
                    }
                }
            }

            return cmdIsValid;
        }

        /// <summary>
        /// One expected result value of a local keyword command. getHlCmdResultLines fills only
        /// type, so cmd stays null.
        /// </summary>
        public struct cmdResultPairType
        {
            public string             cmd;
            public CVariableData.varTypeEnumeratType type;
        }

        /// <summary>
        /// Lists the typed values a keyword command produces, in the order they are written into
        /// the rows below it. READDOUBLEFROMEEPROM gives one double, and READ_ADS1, READ_ADS2 and
        /// READILOOP give a double and then an int. Any other text gives an empty list. Changing
        /// cmdres after Add is harmless because the List stores a copy of the struct.
        /// </summary>
        public List<cmdResultPairType>  getHlCmdResultLines(string cmd)
        {
            List<cmdResultPairType> cmdResLst = new List<cmdResultPairType>();
            cmdResultPairType cmdres = new cmdResultPairType();

            switch (cmd)
            {
                default:
                break;
                case CMD_READDOUBLEFROMEEPROM:
                    cmdres.type = CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE;
                    cmdResLst.Add(cmdres);
                break;

                case CMD_READ_ADS1:
                    cmdres.type = CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE;
                    cmdResLst.Add(cmdres);
                    cmdres.type = CVariableData.varTypeEnumeratType.E_INT_TYPE;
                    cmdResLst.Add(cmdres);
                break;
                case CMD_READ_ADS2:
                    cmdres.type = CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE;
                    cmdResLst.Add(cmdres);
                    cmdres.type = CVariableData.varTypeEnumeratType.E_INT_TYPE;
                    cmdResLst.Add(cmdres);
                break;
                case CMD_READILOOP:
                    cmdres.type = CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE;
                    cmdResLst.Add(cmdres);
                    cmdres.type = CVariableData.varTypeEnumeratType.E_INT_TYPE;
                    cmdResLst.Add(cmdres);
                break;

            }

            return cmdResLst;
        }

        /// <summary>
        /// Columns: 2 comment, 3 command, 4 low limit, 5 high limit. Other columns return
        /// ERR_SCRIPT_WRONG_COL and leave the line unchanged.
        /// </summary>
        public int updateScriptItem(int row, int col, string val,ref string errStringVal)
        {
            int rval = 0;
            // row indexes script.lines, which matches the grid row only after updateScript; a row
            // past the end throws ArgumentOutOfRangeException. The copy taken here is written back
            // at the end, so each column case persists.
            scriptLineStructType line = script.lines[row];
            errStringVal = "";

            switch (col)
            {
            case 2:// Comment
                line.comment = val;
                break;

            case 3:// Command
                line.command = val;
                CLineType lineType=new CLineType();
                Tio32API.TCmdResultStruct CmdResStruct=new Tio32API.TCmdResultStruct();
                // Only a command the TIO32 library accepts gets the normal view here. Any other
                // text gets the error view until the actualLine setter repaints the rows with its
                // broader test.
                bool isCmd= checkCmd(val,ref CmdResStruct, ref lineType);
                if(isCmd)
                    setRowBackground(row, cellViewNormal);
                else
                    setRowBackground(row,cellViewSrcError);
                break;

            case 4:// LimitLo
                line.limitLow = val;
                break;

            case 5:// LimitHi
                line.limitHigh = val;
                break;

            default:
                errStringVal = "Wrong column edited";
                rval =  Tio32API.ERR_SCRIPT_WRONG_COL;
                break;
            }

            script.lines[row] = line;

            return rval;
        }

        /// <summary>
        /// Rebuilds script.lines from every grid row, row 0 included, so the list index equals the
        /// grid row index. A cell whose Value is null throws in ToString. The exception is
        /// swallowed, -1 is returned and the list keeps the rows read so far. scriptLinesCount ends
        /// as the integer line number of the last row read in full, e.g. 12 when that row is
        /// "12.2".
        /// </summary>
        public int updateScript()
        {
            int rval = INVALID_LINE_NO;
            int lineNo = 0;
            try
            {
                script.lines.Clear();
                for (int m = 0; m < myGrid.RowsCount; m++)
                {
                    scriptLineStructType line = new scriptLineStructType();
                    line.statusField = myGrid[m, 0].Value.ToString();
                    line.lineNoStr = myGrid[m, 1].Value.ToString();
                    line.comment = myGrid[m, 2].Value.ToString();
                    line.command = myGrid[m, 3].Value.ToString();
                    line.limitLow = myGrid[m, 4].Value.ToString();
                    line.limitHigh = myGrid[m, 5].Value.ToString();
                    line.result = myGrid[m, 6].Value.ToString();
                    line.PassFail = myGrid[m, 7].Value.ToString();
                    // Only a status cell equal to BREAK_SIGN counts as a breakpoint; any other
                    // text there clears it.
                    if (line.statusField == BREAK_SIGN)
                        line.lineStat = lineStates.E_LS_BREAK;
                    else
                        line.lineStat = lineStates.E_LS_NONE;

                    script.lines.Add(line);

                    // Column 1 is the first CSV field, so this yields the row's line number with
                    // any ".sub" part cut off. If the last row's number is empty or not numeric,
                    // the count becomes -1.
                    lineNo = getLineNoFromLineString(mkCsvLine(m,false));
                }

                rval = 0;
            }
            catch (Exception ex)
            {
                rval = -1;
            }
            iscriptLinesCount = lineNo;
            return rval;
        }

        public string mkCsvLine(int i,bool all)
        {
            int eCol=5;
            string tstr="";

            if(all)
                eCol=7;

            for (int j = 1; j <= eCol; ++j)
            {
                if(myGrid[i,j].Value!=null)
                    tstr+=myGrid[i,j].Value.ToString()+';';
                else
                    tstr+=';';
            }

            return tstr;
        }


        /// <summary>
        /// Current line for execution. Setting it repaints the rows, clamps the value and
        /// highlights the matching grid row. procLine advances the run through this setter, so each
        /// step repaints the whole grid.
        /// </summary>
        public int actualLine
        {
            get
            {
                return actExecLine;
            }

            set
            {
               log.LogStr(5,"actualLine (1) set ="+value.ToString()+" (was="+actExecLine.ToString()+")");

               int gridLine = 1;

               // Falls eine alte Background-Zeile vorhanden ist dann zuruecksetzen
               // Es kann nur eine Marked-Zeile vorhanden sein (Wird immer zurueckgesetzt)
               if (actExecLine != INVALID_LINE_NO)
               {
                    gridLine = 1;
                    while (gridLine < myGrid.RowsCount)
                    {
                        if ((myGrid.RowsCount > 1) && (gridLine <= myGrid.RowsCount))
                        {
                            string szeilenNrValue = myGrid[gridLine, 1].Value.ToString();
                            if (szeilenNrValue != ""
                                && szeilenNrValue.IndexOf('.') >= 0)
                            {
                                ++gridLine;
                                continue;
                            }

                            CLineType lineType = new CLineType();
                            Tio32API.TCmdResultStruct CmdResStruct = new Tio32API.TCmdResultStruct();
                            string aktMatchVal = myGrid[gridLine, 3].Value.ToString(); // Get content of field[gridLine][Ble]
                            
                            bool isCmd = checkCmd(aktMatchVal, ref CmdResStruct, ref lineType);
                            if (isCmd | lineType.isSysCmd | lineType.isComment | lineType.isEmpty)
                                setRowBackground(gridLine, cellViewNormal);
                            else
                                setRowBackground(gridLine, cellViewSrcError);
                        }

                        ++gridLine;
                    }
               }

                // Clamps the new value. Above the line count it becomes Count-1, so 20 lines and a
                // value of 25 give 19. A negative value becomes 1, or leaves the line unchanged
                // when the list is empty. Any value from 0 to Count is taken as it is.
                if (script.lines.Count < value)
                {
                     actExecLine = script.lines.Count - 1;
                }
                else if (value < 0)
                {
                    if(script.lines.Count>0)
                       actExecLine = 1; // Kommentarzeilen und Result-Zeilen etc bleiben unberuecksichtigt
                }
                else
                {
                    actExecLine = value;
                }

                // Markieren
                gridLine = lineNoToGridLineNo(actExecLine); 
                // The line number was mapped to a grid row, and an unknown number maps to row 1,
                // so row 1 is highlighted in that case.
                if ((gridLine > 0) && (gridLine <= script.lines.Count))
                {
                    setRowBackground(gridLine, cellViewActualLine);
                }
              
               

                log.LogStr(5,"actualLine (e) set ="+actExecLine.ToString()+" griLine ="+gridLine.ToString());
            }
        }

        /// <summary>
        /// Gives every cell of one row the same view object; row must be an existing grid row.
        /// </summary>
        public void setRowBackground(int row, SourceGrid.Cells.Views.Cell bgView)
        {
            for (int i = 0; i < myGrid.ColumnsCount; ++i)
            {
                myGrid[row, i].View = bgView;
            }
        }


        public int lineNoToGridLineNo(int cmdLine)
        {
            int gridLine = 1;
            for (int i = 1; i < script.lines.Count; ++i)
            {
                if (script.lines[i].lineNoStr == cmdLine.ToString())
                {
                    gridLine = i;
                    break;
                }
            }
            return gridLine;
        }

        /// <summary>
        /// Reverse mapping: reads the row's column-1 text and drops any ".sub" part, so "12.2"
        /// gives 12. An empty cell gives 1, and non-numeric text makes Convert.ToInt32 throw.
        /// </summary>
        public int gridLineNoToLineNo(int gridLine)
        {
            int line = 1;
            string s = myGrid[gridLine, 1].Value.ToString();
            if (s != "")
            {
                int i = s.IndexOf('.');
                if (i >= 0)
                {
                    s = s.Remove(i, (s.Length - i));
                }
                line = Convert.ToInt32(s);
            }
            return line;
        }

        /// <summary>
        /// Reading consumes the request. The getter returns the flag and clears it, so only the
        /// first read after a request sees true. The setter always sets the flag to true.
        /// </summary>
        public bool stopIt
        {
            get
            {
                bool stop = bstopIt;
                if (bstopIt)
                    bstopIt = false;

                return stop;
            }
            set
            {
                bstopIt = true;
            }
        }

        public int passfailResult
        {
            get { return ipassfailResult; }
            set { ipassfailResult = value; }
        }



        /*------------------------------------------------------------------*/
        /*								    */
        /*------------------------------------------------------------------*/
        public int runExecute(int line,addressType addr,bool isSimulation)
        {
            // Runs lines from line onward until END, STOP, a breakpoint, a stop request or the
            // grid row count ends the loop, and always returns 0. line is what procLine executes
            // and is increased after each ordinary result. actualLine chooses the row checked for
            // a breakpoint.
            int  rval = 0;
            bool doRepeat = true;
            // The first step skips the breakpoint test, so a run resumed on a breakpoint line
            // executes that line instead of stopping on it again at once.
            bool showSkippLine = true;

            do
            {
                // Pruefen ob ein Breakpoint vorhanden ist
                int gridActLine = lineNoToGridLineNo(actualLine);
                int lineResult = 0;
                // A later line marked E_LS_BREAK is not executed. BREAK_RESULT ends the loop with
                // actualLine still on that line, so the next run starts there.
                if ((showSkippLine == false)
                    && (script.lines[gridActLine].lineStat == lineStates.E_LS_BREAK))
                {
                     lineResult = BREAK_RESULT; 
                }
                else
                {
                    lineResult = runLine(line,addr,isSimulation);

                    // DoEvents lets the grid repaint and a stop request arrive between lines, and
                    // the 50 ms sleep spaces the steps.
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }

                showSkippLine = false;
                switch (lineResult)
                {
                    case BREAK_RESULT:
                         doRepeat = false;
                    break;

                    case END_RESULT:
                        doRepeat = false;
                    break;

                    case STOP_RESULT:
                        doRepeat = false;
                    break;

                    default:
                        line += 1;
                    break;
                }
                // The loop also ends when line reaches the grid row count, or when the stopIt
                // getter reports a request; that read clears the request.
                if (line >= myGrid.RowsCount)
                {
                    doRepeat = false;
                }
                if (stopIt)
                    doRepeat = false;

                myGrid.Invalidate();

            }while(doRepeat);


            return rval;
        }

        /// <summary>
        /// Executes one line through procLine and then scrolls the grid. It shows the last row and
        /// then the row five above the row that was current before execution, or row 1 when that
        /// row is 5 or less. Example: current grid row 12 leads to row 7 being shown.
        /// </summary>
        public int runLine(int line,addressType addr,bool isSimulation)
        {
            int rval = 0;
            int gridLine = lineNoToGridLineNo(actualLine);

            rval = procLine(line, addr,isSimulation);
            
            // Ausgabe des Ergebnisses in die Grid-Zeile
            if (gridLine > 5)
                gridLine -= 5;
            else
                gridLine = 1;

            Position curPos1 = new Position(myGrid.RowsCount-1, 0);
            Position curPos2 = new Position(gridLine, 0);

            myGrid.ShowCell(curPos1,false);
            myGrid.ShowCell(curPos2,false);

            return rval;
        }

        /*------------------------------------------------------------------*/
        /*								    */
        /*------------------------------------------------------------------*/
        private int procLine(int line,addressType addr,bool isSimulation)
        {
            // Executes one script line. The first word selects a local keyword handler; in
            // hardware mode any other line is an equation or a device mnemonic. Status and values
            // then go to the grid and the current line advances. Once the last line is passed,
            // END_RESULT is returned in place of the line's own code. An unknown line number runs
            // grid row 1.
            int rval = 0;
            int gridLine = lineNoToGridLineNo(line);
            string firstcmdword = cmdUtilities.getFirstWordFromLine(script.lines[gridLine].command);

            // Kommando verarbeiten (PLUS NACHRICHT VERARBEITEN)
            List<string> parList = cmdUtilities.getStringsFromLine(script.lines[gridLine].command, ' ');


            // Auf Kommando prüfen
	        int dlen = 256;
            // res collects the values the handlers produce. dlen is its size limit and later tells
            // showResultsInGridAndSetImplVariable whether to parse res at all. dlen stays 256 for
            // most keywords and for simulated lines, so their res is parsed even when empty; the
            // EEPROM commands set it to the actual text length.
            StringBuilder res = new StringBuilder(dlen);
            // passfailStr starts empty, and the handlers test for that before calling the device.
            // The text they leave is replaced by the return-code mapping when the results are
            // shown.
            string passfailStr="";
            log.LogStr(5,"procLine line "+line.ToString() +"  cmd["+firstcmdword+"]");
            switch (firstcmdword)
	        {
                case "": // Dann ist es unsere Zeile, kein TIO Befehl
                    
                break;

                case CMD_END:
                    rval = END_RESULT;
                break;

                case CMD_STOP:
                    rval = STOP_RESULT;
                break;


                // PAUSE takes milliseconds from the second word, and the sleep blocks the thread
                // running the script. Its return of 0 or -1 decides whether the line shows pass or
                // CMD?.
                case CMD_PAUSE:
                    rval = doPause(parList[1]);
                   break;

                // The DAC letter becomes the number 1 to 4 passed to tio32_WriteDACAdr.
                case CMD_WRITE_DAC_A:
                    hlWriteDac(1,line,ref addr,isSimulation,ref rval,parList,ref passfailStr);
                break;

                case CMD_WRITE_DAC_B:
                    hlWriteDac(2, line,ref addr, isSimulation, ref rval,parList,ref passfailStr);
                break;

                case CMD_WRITE_DAC_C:
                    hlWriteDac(3, line,ref addr, isSimulation, ref rval,parList,ref passfailStr);
                break;

                case CMD_WRITE_DAC_D:
                    hlWriteDac(4, line,ref addr, isSimulation, ref rval,parList,ref passfailStr);
                break;

                case CMD_ADS_MUX1:
                    hlWriteMux(1, line, ref addr, isSimulation, ref rval, parList, ref passfailStr);
                break;

                case CMD_ADS_MUX2:
                    hlWriteMux(2, line, ref addr, isSimulation, ref rval, parList, ref passfailStr);
                break;

                // For the EEPROM commands dlen becomes the length of res. A write, which adds no
                // text, or a failed read therefore reports its status on the command row, and no
                // values are parsed.
                case CMD_READDOUBLEFROMEEPROM:
                    hlReadEepDbl( line,ref addr, isSimulation, ref rval, parList, ref passfailStr,ref res);
                    dlen = res.Length;
                break;

                case CMD_WRITEDOUBLETOEEPROM:
                    hlWriteEepDbl(line,ref addr, isSimulation, ref rval, parList, ref passfailStr,ref res);
                    dlen = res.Length;
                break;

                // READ_ADS1, READ_ADS2 and READILOOP leave dlen at 256, so on success their two
                // numbers are written into the next two rows.
                case CMD_READ_ADS1:
                    hlReadAdc(1, line,ref addr, isSimulation, ref rval, parList, ref passfailStr,ref res);
                break;

                case CMD_READ_ADS2:
                    hlReadAdc(2,line,ref addr,isSimulation, ref rval, parList, ref passfailStr,ref res);
                break;

                case CMD_SETCURRVOLTMODE:
                    hlSetCurrVoltMode(line,ref addr,isSimulation, ref rval, parList, ref passfailStr);
                break;

                case CMD_READILOOP:
                    hlReadILoop(line,ref addr,isSimulation, ref rval, parList, ref passfailStr,ref res);
                break;
            }

	        // Normale TIO Zeilen verarbeiten
            if((isSimulation==false) && (Array.IndexOf(KEYWORDS, firstcmdword) == -1))
            {
                    string formulaVarName="";
                    // In hardware mode, an equation is evaluated locally. Every other line that
                    // is no keyword handled in the switch above is sent as text to
                    // tio32_RunMnemoAdr, which sets rval and dlen.
                    if(isEquation(script.lines[gridLine].command,ref formulaVarName))
                    {
                        // The equation's result text comes back in res with the FORMULA_SIGN
                        // prefix, which keeps the value on the equation's own row.
                        rval=calculateEquation(gridLine,script.lines[gridLine].command,ref res);
                    }
                    else
                    {
                        // The command text and output buffers go to the library. dlen enters as
                        // the capacity of res and is passed by address, so the library can change
                        // the length that later decides whether res is parsed.
                        StringBuilder formelVal = new StringBuilder(script.lines[gridLine].command);
                        StringBuilder sbFehler = new StringBuilder(dlen);
                        StringBuilder prod = new StringBuilder(dlen);
                        
                        if(addr.addrType==addressModeType.E_DEVICE_NUMBER_MODE)
                            throw eNoDeviceMode;
                        else if(addr.addrType==addressModeType.E_ADDRESS_MODE)
                        {
                            int dnr=addr.addrVal;
                            int errLen = 0;
                            int prodLen = 0;
                            unsafe
                            {
                                // fixed pins both buffers so their addresses stay valid during the
                                // native call; this requires the project to allow unsafe code.
                                fixed(byte *txPtr=&txBuf[0], rxPtr=&rxBuf[0])
                                {
                                    rval = Tio32API.tio32_RunMnemoAdr(dnr, formelVal, &dlen, res, txPtr, rxPtr, &errLen, sbFehler, &prodLen, prod);
                                }
                            }
                            log.LogStr(5,"procLine tio32_RunMnemoAdr "+dnr.ToString()+"  ="+rval.ToString());
                        }
                        else
                        {
                            // Without an address the line reports INFO_NO_ADDR with dlen 0, so
                            // nothing is parsed and the status is written on the command row.
                            rval=Tio32API.INFO_NO_ADDR;dlen=0;
                            log.LogStr(5,"procLine NO_ADDR type["+addr.addrType+"]");
                        }

                    }
            }



            // Ausgabe des Ergebnisses und auszufuehrendes Postprocessing
            showResultsInGridAndSetImplVariable(rval,ref gridLine,dlen,res,ref passfailStr);


	        log.LogStr(5,"procLine actExecLine="+actExecLine.ToString()+" scriptLinesCount="+scriptLinesCount.ToString()+" rval = "+rval.ToString());
            if(actExecLine< scriptLinesCount)
                actualLine = actExecLine+1;
            else
                rval=END_RESULT;

            log.LogStr(5,"procLine break: actExecLine="+actExecLine.ToString()+" scriptLinesCount="+scriptLinesCount.ToString()+" rval = "+rval.ToString());

            // Each step goes through the actualLine setter, so the row colours are repainted on
            // every decrement. They stop at 1, since the setter turns -1 back into 1.
            while((actExecLine>scriptLinesCount) && (actExecLine>1))
            {   // Das wird bei der NEW Server OFFLINE Funktion benoetigt.
                actualLine-=1;
            }

            log.LogStr(5,"procLine return rval = "+rval.ToString());
            return rval;
        }

        /// <summary>
        /// Reads the loop current and relies on resStr arriving empty from procLine. Simulation
        /// gives fixed values. On success res gets the double with four decimals and the integer,
        /// separated by a space and independent of culture, e.g. "4.9999 21845". These become the
        /// next two result rows, in the order getHlCmdResultLines reports.
        /// </summary>
        private void hlReadILoop(int line, ref addressType addr, bool isSimulation, ref int rval, List<string> parList, ref string resStr,ref StringBuilder res)
        {
            int adcVal=0;
            double dval=0.0;

            log.LogStr(5, "hlReadILoop (hlc) line " + line.ToString() + "  cmd[" + parList[1] + " " + parList[2] + "]");

            if (resStr == "")
            {
                if (isSimulation)
                {
                    dval = 4.9999; adcVal = 21845; resStr = RES_SIM_OK; rval = 0;
                }
                else 
                {
                    if (addr.addrType == addressModeType.E_DEVICE_NUMBER_MODE)
                        throw eNoDeviceMode;

                    int devNo = addr.addrVal;
                    rval = Tio32API.tio32_ReadILoopAdr(devNo, ref adcVal,ref dval);
                    resStr = setResStr(rval, resStr);
                }
            }
            if (rval == 0)
                res.AppendFormat(CultureInfo.InvariantCulture, "{0:F4} {1:D}", dval,adcVal);
        }

        /// <summary>
        /// Sets current or voltage mode. The first parameter must be 1 or 2; a variable's value is
        /// not range-checked. A bad parameter sets rval to -1 and skips the device call, because
        /// resStr is no longer empty. No values are added to res.
        /// </summary>
        private void hlSetCurrVoltMode(int line, ref addressType addr, bool isSimulation, ref int rval,List<string> parList, ref string resStr)
        {
            log.LogStr(5, "hlSetCurrVoltMode (hlc) line " + line.ToString() + "  cmd[" + parList[1] + " " + parList[2] + "]");

            int par1 = 0;

            if (parToI16val(parList[1], ref par1, 1, 2) != 0)
            {
                rval = -1;
                resStr = ERR_PAR1;
            }

            if (resStr == "")
            {
                if (isSimulation)
                {
                    resStr = RES_SIM_OK; rval = 0;
                }
                else 
                {
                    if (addr.addrType == addressModeType.E_DEVICE_NUMBER_MODE)
                        throw eNoDeviceMode;

                    int devNo=addr.addrVal;
                    rval = Tio32API.tio32_SetCurrentVoltageModeAdr(devNo, par1);
                    resStr = setResStr(rval, resStr);
                }
            }
        }

        /// <summary>
        /// Reads converter adcNo through tio32_Read_ADS1100Adr. The first parameter must be 1 to 6.
        /// For 3 a second parameter is also required and must lie in 0 to 5; for other values par2
        /// stays 0.0. Any failed check sets rval to -1 and skips the device call. On success the
        /// double and the integer are appended as in hlReadILoop.
        /// </summary>
        private void hlReadAdc(int adcNo,int line,ref addressType addr, bool isSimulation, ref int rval, List<string> parList, ref string resStr,ref StringBuilder res)
        {
            log.LogStr(5,"hlReadAdc (hlc) line "+line.ToString() +"  cmd["+parList[1]+" "+parList[2]+"]");

            int par1=0;
	        double par2=0.0;


            if(parToI16val(parList[1],ref par1,1,6)!=0)
	        {
		        resStr=ERR_PAR1;
	        }

            par2=0.0;
	        if(par1==3)
	        {
		        if(parList[2]=="")
			        resStr = ERR_MD3;
		        else
                    if (parToDval(parList[2], ref par2, 0, 5) != 0)
                    {
                        resStr = ERR_PAR2;
                    }
	        }

            double dval=0.0;
            int adcVal=0;
            if (resStr == "")
            {
                if (isSimulation)
                {
                    dval = 4.9999; adcVal = 21845; resStr = RES_SIM_OK; rval=0;
                }
                else 
                {
                    if (addr.addrType == addressModeType.E_DEVICE_NUMBER_MODE)
                        throw eNoDeviceMode;

                    int devNo=addr.addrVal;
                    rval = Tio32API.tio32_Read_ADS1100Adr(devNo,adcNo,par1, ref adcVal, ref dval,par2);
                    log.LogStr(5,"hlReadAdc (hlc) iadc="+adcVal.ToString()+"  dadc="+dval.ToString());
                    resStr = setResStr(rval, resStr);
                }
            }
            else
                rval = -1;
            if (rval == 0)
            {
                res.AppendFormat(CultureInfo.InvariantCulture, "{0:F4} {1:D}", dval,adcVal);
            }

        }

        /// <summary>
        /// Sets ADS multiplexer muxNo; both parameters must be 1 to 4. resStr is cleared first. A
        /// failing second parameter leaves ERR_PAR2 even when the first also failed, and either way
        /// rval is -1 and the device is not called.
        /// </summary>
        private void hlWriteMux(int muxNo,int line, ref addressType addr,bool isSimulation,ref int rval, List<string> parList, ref string resStr)
        {
            log.LogStr(5, "hlWriteMux (hlc) line " + line.ToString() + "  cmd[" + parList[1] + " " + parList[2] + "]");
            int par1=0;
            int par2=0;

            resStr = "";

            if (parToI16val(parList[1], ref par1, 1, 4) != 0)
            {
                rval = -1;
                resStr = ERR_PAR1;
            }
            if (parToI16val(parList[2], ref par2, 1, 4) != 0)
            {
                rval = -1;
                resStr = ERR_PAR2;
            }

            if (resStr == "")
            {
                if (isSimulation)
                {
                    resStr = RES_SIM_OK; rval = 0;
                }
                else 
                {
                    if (addr.addrType == addressModeType.E_DEVICE_NUMBER_MODE)
                        throw eNoDeviceMode;

                    int devNo= addr.addrVal;
                    rval = Tio32API.tio32_AdsMuxAdr(devNo, muxNo, par1, par2);
                    resStr = setResStr(rval, resStr);
                }
            }

        }

        /// <summary>
        /// Writes a double to EEPROM. The first parameter is the value, bounded by
        /// MIN_EEPROM_NUMBER_VAL and MAX_EEPROM_NUMBER_VAL, and the second an index from 0 to
        /// C_USBDAQ_MemSize. Nothing is added to res, so procLine passes dlen 0 and the status is
        /// written on the command row.
        /// </summary>
        private void hlWriteEepDbl(int line, ref addressType addr, bool isSimulation, ref int rval, List<string> parList, ref string resStr, ref StringBuilder res)
        {
            log.LogStr(5, "writeEepDbl (hlc) line " + line.ToString() + "  cmd[" + parList[1] + " " + parList[2] + "]");
            double par1 = 0.0;
            int par2 = 0;


            resStr = "";

            if (parToDval(parList[1], ref par1, Tio32API.MIN_EEPROM_NUMBER_VAL, Tio32API.MAX_EEPROM_NUMBER_VAL) != 0)
            {
                rval = -1;
                resStr = ERR_PAR1;
            }
            if (parToI16val(parList[2], ref par2, 0, Tio32API.C_USBDAQ_MemSize) != 0)
            {
                rval = -1;
                resStr = ERR_PAR2;
            }

            if (resStr == "")
            {
                if (isSimulation)
                {
                    resStr = RES_SIM_OK; rval = 0;
                }
                else 
                {
                    if (addr.addrType == addressModeType.E_DEVICE_NUMBER_MODE)
                        throw eNoDeviceMode;

                    int devNo = addr.addrVal;
                    rval = Tio32API.tio32_WriteDoubleToEEPROMAdr(devNo, par1, par2);
                    resStr = setResStr(rval, resStr);
                }
            }

        }

        /// <summary>
        /// Maps a device return code to pass for 0 and FAIL for anything else; the incoming resStr
        /// is ignored.
        /// </summary>
        private static string setResStr(int rval, string resStr)
        {
            if (rval == 0)
                resStr = PASS_STRING;
            else
                resStr = FAIL_STRING;
            return resStr;
        }

        /// <summary>
        /// Reads a double from EEPROM at the index given by the only parameter, which must be 0 to
        /// C_USBDAQ_MemSize. A bad index sets ERR_PAR2 and rval to -1. Simulation yields -0.999,
        /// appended as "-0.9990".
        /// </summary>
        private void hlReadEepDbl(int line,ref addressType addr, bool isSimulation, ref int rval, List<string> parList, ref string resStr,ref StringBuilder res)
        {
            log.LogStr(5,"readEepDbl (hlc) line "+line.ToString() +"  cmd["+parList[1] + "]");
            double par1=0.0;
            int par2=0;


            resStr="";

            if(parToI16val(parList[1],ref par2,0,Tio32API.C_USBDAQ_MemSize)!=0)
            {
                rval=-1;
                resStr=ERR_PAR2;
            }

	        if(resStr=="")
	        {
                if (isSimulation)
                {
                    par1 = -0.999; resStr = RES_SIM_OK; rval = 0;
                }
                else 
                {
                    if (addr.addrType == addressModeType.E_DEVICE_NUMBER_MODE)
                        throw eNoDeviceMode;

                    int devNo = addr.addrVal;
                    rval = Tio32API.tio32_ReadDoubleFromEEPROMAdr(devNo, ref par1, par2);
                    resStr = setResStr(rval, resStr);
                }

                if (rval == 0)
                    res.AppendFormat(CultureInfo.InvariantCulture, "{0:F4}", par1);
	        }


        }


        /// <summary>
        /// Writes DAC dacNo. The second parameter is the mode, 1 to 6, and sets the range of the
        /// first: 0 to 5 for modes 1 and 5, 0 to 3 for 2 and 6, 0 to 65536 for 4. For mode 3 the
        /// range is 0 up to the third parameter, which must lie in 0 to 5. Example: "WRITE_DAC_A
        /// 2.5 3 4.0" passes, "WRITE_DAC_A 4.5 3 4.0" gives ERR_PAR1. A mode outside 1 to 6 matches
        /// no case and keeps ERR_PAR2.
        /// </summary>
        private void hlWriteDac(short dacNo, int line,ref addressType addr, bool isSimulation, ref int rval,List<string> parList, ref string resStr)
        {
            log.LogStr(5,"procLine (hlc) line "+line.ToString() +"  cmd["+parList[1]+"]");
	        double par1=0.0,par2=0.0;
            int par3=0;
 
          
	        if(parToI16val(parList[2],ref par3,1,6)!=0)
	        {
		        resStr=ERR_PAR2;
	        }

	        switch(par3)
	        {
	        case 1:
	        case 5:
                if (parToDval(parList[1], ref par1, 0.0, 5.0) != 0)
                {
                    resStr = ERR_PAR1;
                }
		        break;
	        case 2: 
	        case 6:
                if (parToDval(parList[1], ref par1, 0.0, 3.0) != 0)
                {
                    resStr = ERR_PAR1;
                }
		        break;
	        case 3:
		        // Without a third parameter par2 stays 0.0, so the first parameter is then checked
		        // against 0 to 0. A failing check there replaces ERR_MD3 with ERR_PAR1.
		        if(parList[3] =="")
			        resStr = ERR_MD3;
		        else
                    if (parToDval(parList[3], ref par2, 0.0, 5.0) != 0)
                    {
                        resStr = ERR_PAR3;
                    }
                if (parToDval(parList[1], ref par1, 0.0, par2) != 0)
                {
                    resStr = ERR_PAR1;
                }
		        break;
	        case 4:
                if (parToDval(parList[1], ref par1, 0, 65536.0) != 0)
                {
                    resStr = ERR_PAR1;
                }
		        break;
	        }

            if (resStr == "")
            {
                if (isSimulation)
                {
                    resStr = RES_SIM_OK; rval = 0;
                }
                else
                {
                    if (addr.addrType == addressModeType.E_DEVICE_NUMBER_MODE)
                        throw eNoDeviceMode;

                    int devNo = addr.addrVal;
                    rval = Tio32API.tio32_WriteDACAdr(devNo, dacNo, par3, par1, par2);
                    resStr = setResStr(rval, resStr);
                }
            }
            else
                rval = -1;

        }

        /// <summary>
        /// Turns a line's return code into a status text. It then either spreads the parsed values
        /// over the rows after the command or writes the status on the command row. gridLine is
        /// advanced for each value and passed back by ref. Each value is stored in its row's
        /// implicit variable, shown in column 6 and checked against that row's limit columns 4 and
        /// 5. Any status other than pass sets passfailResult to -1.
        /// </summary>
        private void showResultsInGridAndSetImplVariable(int rval, ref int gridLine, int dlen, StringBuilder res, ref string passfailStr)
        {
            double resd = 0.0;

            // END, STOP and OK count as pass. The command and parameter errors and any unknown
            // code give CMD?, EXEC_ERROR gives FAIL and E_NO_DEVICE gives NODEV.
            switch (rval)
            {
            case END_RESULT:
                passfailStr = PASS_STRING;
                break;

            case STOP_RESULT:
                passfailStr = PASS_STRING;
                break;

            case (int)Tio32API.status.OK:
                passfailStr = PASS_STRING;
                break;

            case (int)Tio32API.status.CMD_ERROR:
                passfailStr = CMD_ERR_STRING;
                break;

            case (int)Tio32API.status.PAR1_ERROR:
                passfailStr = CMD_ERR_STRING;
                break;

            case (int)Tio32API.status.PAR2_ERROR:
                passfailStr = CMD_ERR_STRING;
                break;

            case (int)Tio32API.status.EXEC_ERROR:
                passfailStr = FAIL_STRING;
                break;

            case (int)Tio32API.status.E_NO_DEVICE:

                passfailStr = ERR_NO_DEV;
                break;

            default:
                passfailStr = (CMD_ERR_STRING);
                break;
            }
            log.LogStr(5, "procLine resStr[" + passfailStr + "] rval=" + rval.ToString());


            // Wenn Result vorhanden aber erfolgreich, Ergebniswert mit Messbereich vergleichen
            if ((dlen > 0) && (rval == (int)Tio32API.status.OK))
            {
                log.LogStr(5, "procLine result values to show res = [" + res.ToString() + "]");

                // The command row gets the overall status first. A row with an empty command keeps
                // its column 7 unchanged.
                if (myGrid[gridLine, 3].Value.ToString() != "")
                    myGrid[gridLine, 7].Value = passfailStr;

                string resResString = res.ToString();


                // Normal values start on the row after the command and move down one row per
                // value. An equation's value stays on the equation row because the shift is 0.
                // Substring removes the prefix from the front of the text, where calculateEquation
                // puts it.
                int gridLineShift = 1; // normal //
                if (resResString.Contains(FORMULA_SIGN))
                {
                    gridLineShift = 0; // Formel //
                    // remove sign
                    resResString=resResString.Substring(FORMULA_SIGN.Length);
                }
 

                // Picks out signed decimals with an optional exponent, and the words True and
                // False. Example: "4.9999 21845" gives two matches and "-0.9990" gives one. Each
                // match is one value for one row.
                MatchCollection anzMatch = Regex.Matches(resResString, @"[-+]?[0-9]*\.?[0-9]+([eE][-+]?[0-9]+)?|(True|False){1}");
                for (int i = 0; i < anzMatch.Count; ++i)
                {
                    // Each value is judged on its own, so the status restarts at pass for every
                    // row.
                    passfailStr = PASS_STRING;
                    bool isBool = false;
                    bool boolVal = false;
                    //
                    // Es kann eine LimitLo,LimitHi und einen Messwert pro Zeile geben, hier wird nun der Messwert
                    // verarbeitet
                    //
                    // gridLineShift = 0 -> Formel für Gleichung( weil ja Kommandozeile angepasst werden muss)
                    // gridLineShift = 1 -> normal für Zeilen wie READ_ADS1 , auch dort folgt eine Zeile 
                    //                         mit Ackschnollegment und Ergebnis
                    gridLine = gridLine + gridLineShift;
                    string vstr = anzMatch[i].ToString();


                    // The target row's column-1 cell names the variable. Values are copied into v
                    // only when v.name is not null.
                    string implVarName = VAR_SIGN.ToString()
                                         + myGrid[gridLine, 1];// $lineNo
                    CVariableData.VariableDataStruct v = vars.get(implVarName);

                    if (vstr == "True" || vstr == "False")
                    {
                        // Boolean-Type
                        boolVal = Convert.ToBoolean(vstr);

                        if (v.name != null)
                        {
                            v.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            v.bval = boolVal;
                        }
                        isBool = true;
                    }
                    else
                    {
                        // Integer or Double tyüpe
                        try
                        {
                            // A match that parses as an int is shown in hex, e.g. 21845 as
                            // "0x5555" and -5 as "0xFFFFFFFB". A decimal such as "4.9999" makes
                            // Convert.ToInt32 throw and is taken as a double. The limits below are
                            // still compared with the decimal match text.
                            int ival = Convert.ToInt32(vstr);
                            // Hex-Ausgabe RealTerm next row kommt value nur in Decimal
                            vstr = String.Format("0x{0:X}", ival);

                            if (v.name != null)
                            {
                                v.varType = CVariableData.varTypeEnumeratType.E_INT_TYPE;
                                v.ival = ival;;
                            }
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                double dval = Convert.ToDouble(vstr, CultureInfo.InvariantCulture);

                                if (v.name != null)
                                {
                                    v.varType = CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE;
                                    v.dval = dval;
                                }
                            }
                            catch (Exception ex2)
                            {
                                // Text that is neither an int nor a double marks the variable
                                // invalid.
                                v.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            }
                        }
                    }

                    // Column 6 gets the hex text for integers and the match text for everything
                    // else.
                    myGrid[gridLine, 6].Value = vstr;
                    vars.set(v);

                    log.LogStr(5, "procLine result values in gridLine " + gridLine.ToString() + " = " + anzMatch[i].ToString());

                    if (isBool)
                    {
                        // Wert vergleichen
                        string checkStr = myGrid[gridLine, 4].Value.ToString();
                        // For boolean results, the low-limit column holds the expected True/False.
                        // A mismatch or another limit fails the line, and an empty cell skips the
                        // check.
                        if (checkStr != "")
                        {
                            bool compVal;
                            if (!bool.TryParse(checkStr, out compVal) || compVal != boolVal)
                                passfailStr = FAIL_STRING;
                        }
                    }
                    else
                    {
                        try
                        {
                            // Limits may be written in hex with "0x", because valStrToDouble
                            // accepts it. Both bounds are inclusive: 4.9999 with low 4.5 and high
                            // 5 passes, but with high 4.99 it fails.
                            resd = valStrToDouble(anzMatch[i].ToString());
                            string valStr = myGrid[gridLine, 4].Value.ToString();
                            double valForComparison = 0.0;

                            // Prüfe Limit Low
                            if (valStr != "")
                            {
                                valForComparison = valStrToDouble(valStr);
                                log.LogStr(5, "procLine check Lo: v=" + resd.ToString() + " : ll=" + valForComparison.ToString());

                                // An empty limit is not checked. If the value or a limit does not
                                // parse, the exception is logged and the line fails.
                                if (resd < valForComparison)
                                    passfailStr = FAIL_STRING;
                            }

                            // Prüfe Limit High
                            valStr = myGrid[gridLine, 5].Value.ToString();
                            if (valStr != "")
                            {
                                valForComparison = valStrToDouble(valStr);
                                log.LogStr(5, "procLine check Hi: v=" + resd.ToString() + " : ll=" + valForComparison.ToString());

                                if (resd > valForComparison)
                                    passfailStr = FAIL_STRING;
                            }
                        }
                        catch (Exception ex)
                        {
                            log.LogStr(5, "procLine Exception[" + ex.ToString() + "]");
                            passfailStr = FAIL_STRING;
                        }
                    }

                    if (passfailStr != PASS_STRING)
                        passfailResult = -1;

                    myGrid[gridLine, 7].Value = passfailStr;
                }
            }
            else
            {
                // Without values to show, the status goes on the command row itself, e.g. after a
                // write command or an error code.
                if (passfailStr != PASS_STRING)
                    passfailResult = -1;

                myGrid[gridLine, 7].Value = passfailStr;
            }
        }

        /// <summary>
        /// Reads an int parameter. It takes a user variable's int value, or its double cut toward
        /// zero, or else a plain number that must lie in minVal..maxVal inclusive. Returns 0 on
        /// success, and -1 for a variable without a numeric type, a number out of range or any
        /// conversion error. A plain number outside the range is still stored in intVal.
        /// </summary>
        private int parToI16val(string parStr, ref int intVal, int minVal, int maxVal)
        {
            int rval = 0;
            try
            {
                if (CVariableData.validUserVarname(parStr))
                {
                    CVariableData.VariableDataStruct v = vars.get(parStr);
                    rval = getVarNumVal(ref intVal, ref v);
                }
                else {
                    intVal = Convert.ToInt32(parStr);
                    if (intVal < minVal || intVal > maxVal)
                    {
                        rval = -1;
                    }
                }
            }
            catch (Exception ex)
            {
                rval = -1;

            }
            return rval;
        }

        /// <summary>
        /// Copies a numeric variable into an int: ints unchanged, doubles truncated toward zero, so
        /// 3.9 gives 3 and -3.9 gives -3. Other types return -1 and leave i16val unchanged.
        /// </summary>
        private static int getVarNumVal(ref int i16val,ref CVariableData.VariableDataStruct v)
        {
            // Consider convertions
            int rval = 0;
            if (v.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)
            {
                i16val = v.ival;
            }
            else if (v.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)
            {
                i16val = (int)v.dval;
            }
            else
            {
                rval = -1;
            }
            return rval;
        }

        /// <summary>
        /// Same for a double target; an int value widens exactly.
        /// </summary>
        private static int getVarNumVal(ref double dval, ref CVariableData.VariableDataStruct v)
        {
            // Consider convertions
            int rval = 0;
            if (v.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)
            {
                dval = v.ival;
            }
            else if (v.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)
            {
                dval = v.dval;

            }
            else
                rval = -1;

            return rval;
        }

        /// <summary>
        /// As parToI16val: a variable's value is not checked against minVal..maxVal. Plain numbers
        /// must lie inside that range, ends included.
        /// </summary>
        private int parToDval(string parStr, ref double dval, double minVal, double maxVal)
        {
            int rval = 0;
            try
            {
                if (CVariableData.validUserVarname(parStr))
                {
                    CVariableData.VariableDataStruct v = vars.get(parStr);
                    rval = getVarNumVal(ref dval, ref v);
                }
                else {
                    // Plain numbers use the invariant culture, so the decimal separator is always
                    // '.', whatever the system settings.
                    dval = Convert.ToDouble(parStr, CultureInfo.InvariantCulture);
                    if (dval < minVal || dval > maxVal)
                    {
                        rval = -1;
                    }
                }
            }
            catch (Exception ex)
            {
                rval = -1;

            }
            return rval;
        }

        /// <summary>
        /// Evaluates an equation line and returns its status code. The "CALXXX" placeholder in
        /// column 7 is replaced in every outcome, because an equation line keeps dlen at 256 and
        /// showResultsInGridAndSetImplVariable writes column 7 on both of its branches. On success
        /// res gets FORMULA_SIGN followed by the short text of the new value.
        /// </summary>
        private int calculateEquation(int gridLine, string equation, ref StringBuilder resultStr)
        {
            int rval = 0;
            myGrid[gridLine, 7].Value = "CALXXX";
            CVariableData.VariableDataStruct newVar = new CVariableData.VariableDataStruct();
            // Process formula and return in newVar what happened

           
                rval = doCalcEqu(equation, ref newVar);
                if (rval == (int)Tio32API.status.OK)
                {

                    resultStr.AppendFormat("{0}", FORMULA_SIGN + CVariableData.toShortString(newVar));
                }

            return rval;
        }

        /// <summary>
        /// Splits "target = formula" with the same pattern as isEquation. The target is '$'
        /// followed by upper-case letters, digits and '_', or an implicit name such as "$3.1".
        /// Example: "$SUM = $3.1 * 2" gives "$SUM" and "$3.1 * 2". CFormula computes the formula
        /// against vars. On success the target gets the result's type and value, otherwise it is
        /// marked invalid, and it is saved either way. Without a match the method returns -1 and
        /// changes nothing.
        /// </summary>
        private int doCalcEqu(string equation,ref CVariableData.VariableDataStruct v)
        {
            int rval = -1;
            int readPos = INVALID_LINE_NO;
            CVariableData.VariableDataStruct newVar=new CVariableData.VariableDataStruct();
            if(equation.Contains("="))
            {
                // is equation /Formula
                Regex   regLeft  = new Regex(  @"(?<var>\$[_A-Z]+[_A-Z0-9]*|\$[0-9]+\.[0-9]+)\s*=\s*(?<formula>.+)");
                Match   match   = regLeft.Match(equation);
                if(match.Success==true)
                {
                    string   varName  = match.Groups["var"].ToString();
                    string   formulaStr  = match.Groups["formula"].ToString();

                    // Get Calc Variable or create one
                    v=vars.get(varName);

                    // calculate formula
                    rval=formula.doFormula(formulaStr,ref newVar,ref readPos,ref vars);
                    if(rval==(int)Tio32API.status.OK)
                    {
                        // Save float SingleData as resultstring(for view only)
                        v.varType = newVar.varType;
                        if (v.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)
                        {
                            v.dval = newVar.dval;
                        }
                        else if (v.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)
                        {
                            v.ival = newVar.ival;
                        }
                        else if (v.varType == CVariableData.varTypeEnumeratType.E_BOOL_TYPE)
                        {
                            v.bval = newVar.bval;
                        }
                    }
                    else {
                        v.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                    }
                   vars.set(v);
                }
            }
            else {
                rval = -1;
            }

            return rval;
        }

        /// <summary>
        /// Case-sensitive test for the substring TRUE: "ISTRUE" gives true and "True" gives false.
        /// </summary>
        private bool valStrToBool(string s)
        {
            bool val = false;

                int i = s.IndexOf("TRUE");
                if(i>-1)
                {
                    val = true;
                }
            return val;
        }

        /// <summary>
        /// Accepts "0x" hex text or invariant decimal text. The "0x" is removed wherever it occurs
        /// and the rest is parsed as a 32-bit int, so "0x1F" gives 31 and "0xFFFFFFFB" gives -5,
        /// the inverse of the hex display. Invalid text throws, which
        /// showResultsInGridAndSetImplVariable turns into FAIL.
        /// </summary>
        private double valStrToDouble(string s)
        {
            double val = 0.0;
            int i = s.IndexOf("0x");
            if (i > -1)
            {
                s = s.Remove(i, 2);
                val = int.Parse(s, System.Globalization.NumberStyles.HexNumber);
            }
            else
            {
                val = Convert.ToDouble(s, CultureInfo.InvariantCulture);
            }
            return val;
        }

        /// <summary>
        /// Integer counterpart of valStrToDouble. Decimal text goes through Convert.ToInt32, so it
        /// must have no fractional part.
        /// </summary>
        private int valStrToInt(string s)
        {
            int val = 0;
            int i = s.IndexOf("0x");
            if (i > -1)
            {
                s = s.Remove(i, 2);
                val = int.Parse(s, System.Globalization.NumberStyles.HexNumber);
            }
            else
            {
                val = Convert.ToInt32(s);
            }
            return val;
        }

        /*------------------------------------------------------------------*/
        /*								    */
        /*------------------------------------------------------------------*/
        public int doPause(string sduration)
        {
            // Sleeps the given number of milliseconds on the calling thread, which stops the UI
            // from responding meanwhile. Text that does not parse returns -1 after Sleep(0). A
            // value of -1 waits indefinitely, and other negative values make Thread.Sleep throw.
            int rval = 0;
            int duration = 0;

            try
            {
                duration = Convert.ToInt32(sduration);
            }
            catch (Exception ex)
            {
                rval = -1;  // Wrong conversion
            }

            System.Threading.Thread.Sleep(duration);

            return rval;
        }

        /*------------------------------------------------------------------*/
        /*								    */
        /*------------------------------------------------------------------*/
        public bool isSysCmd(string cmd)
        {
            // True when the first word is a KEYWORDS entry or the whole line is an equation.
            // checkCmd asks this only for text the device library rejected.
            bool ergebnis = false;
            List<string> parList = cmdUtilities.getStringsFromLine(cmd, ' ');

            int index = Array.IndexOf(KEYWORDS, parList[0]);
            if (index != -1) ergebnis = true;

            if (!ergebnis)
            {
                string varname = "";
                ergebnis = isEquation(cmd, ref varname);
            }
            
            return ergebnis;
        }

        /*------------------------------------------------------------------*/
        /*								    */
        /*------------------------------------------------------------------*/
        public bool isEquation(string cmd, ref string varName)
        {
            // Requires an '=', the target pattern shared with doCalcEqu, and a name that passes
            // CVariableData's user or implicit name test. varName is set whenever the pattern
            // matches, even if the name test then fails, so it is only meaningful after a true
            // result.
            bool isEquation = false;



            // Any = Char - is it an equation?
            if (cmd.Contains("="))
            {
                Regex regLeft = new Regex(@"(?<var>\$[_A-Z]+[_A-Z0-9]*|\$[0-9]+\.[0-9]+)\s*=\s*(?<formula>.+)");
                Match match = regLeft.Match(cmd);
                if (match.Success == true)
                {
                    string varNameLocal = match.Groups["var"].ToString();

                    varName=varNameLocal;

                    // Check if it is a valid Var or an internal var
                    bool currLocVar=CVariableData.validUserVarname(varNameLocal);
                    bool isLocVar=CVariableData.valImplVarname(varNameLocal);
                    if(currLocVar | isLocVar)
                    {
                        if(varNameLocal[0]=='$')
                        {
                            isEquation=true;
                        }
                    }
                }
            }

            return isEquation;
        }

        /// <summary>
        /// True when no collected nvars entry has svar as its old name.
        /// </summary>
        bool isNotChangedInNvars(string svar)
        {
            bool rval = true;

            foreach (KeyValuePair<string, CVariableData.VariableDataStruct> pair in nvars)
            {
                CVariableData.VariableDataStruct v = pair.Value;

                if (v.old_name == svar) {
                    rval = false;
                    break;
                }
            }

            return rval;
        }

        /*------------------------------------------------------------------*/
        /*								    */
        /*------------------------------------------------------------------*/
        public void toggleBreakPoint(int lineNo)
        {
            // Starts from the clicked row and walks up past result rows, whose numbers contain
            // '.', to the command row that owns them. It then toggles BREAK_SIGN in that row's
            // status cell and the matching lineStat. Example: clicking "4.2" toggles the row
            // numbered 4. The grid row index is used directly in script.lines, which matches after
            // updateScript.
            int i = lineNo;
            string lstring = myGrid[i, 1].Value.ToString();
            while (lstring.IndexOf('.') >= 0)
            {
                --i;
                lstring = myGrid[i, 1].Value.ToString();
            }

            string s_sf = myGrid[i, 0].Value.ToString();
            int index = s_sf.IndexOf(BREAK_SIGN);

            bool setBreak = (index < 0);

            scriptLineStructType line = script.lines[i];
            if (setBreak == true) {
                line.lineStat = lineStates.E_LS_BREAK;
                s_sf = s_sf + BREAK_SIGN;
            } else {
                line.lineStat = lineStates.E_LS_NONE;
                s_sf = s_sf.Remove(index, BREAK_SIGN.Length);
            }
            script.lines[i] = line;
            myGrid[i, 0].Value = s_sf;
        }

        public string actualScriptName
        {
            get{ return scriptName; }
            set{ scriptName = value; }
        }

        internal int getLineNoFromLineString(string line)
        {
            // Takes the first ';'-separated field and cuts off any ".sub" part, so "12.1;..."
            // gives 12. Text without ';', or with a non-numeric first field, gives -1.
            int lineNo = INVALID_LINE_NO;

            int i = line.IndexOf(';');
            if (i != INVALID_LINE_NO)
            {
                try
                {
                    string tmpStr = line.Substring(0, i);
                    i = tmpStr.IndexOf('.');
                    if (i != INVALID_LINE_NO)
                        tmpStr = tmpStr.Substring(0, i);
                    lineNo = Convert.ToInt32(tmpStr);
                }
                catch (Exception ex)
                {
                    lineNo = INVALID_LINE_NO;
                }
            }
            return lineNo;
        }




        /// <summary>
        /// Derives the variables the script should have from grid rows 1 onward. An equation row
        /// gives its target as an int 0. A row whose command equals a result marker gives the '$'
        /// variable of its line number as an int 0. A later row with the same name replaces the
        /// earlier entry. vars itself is not changed here.
        /// </summary>
        public SortedDictionary<string, CVariableData.VariableDataStruct> createVarsFromScript()
        {
            SortedDictionary<string, CVariableData.VariableDataStruct> _vars = new SortedDictionary<string, CVariableData.VariableDataStruct>();
            for (int i = 1;
                     i < myGrid.RowsCount;
                     ++i)
                     {
                        string cmdString = myGrid[i, 3].Value.ToString();
                        // Is it an assignment ?
                        string varName="";
                        CVariableData.VariableDataStruct v=new CVariableData.VariableDataStruct();
                        v.name="";

                        if(isEquation(cmdString,ref varName))
                        {
                            v=createVar(varName);
                        }
                        else if(cmdString==RESULT_LINE_STR
                                |cmdString==ACKS_LINE_STR)
                        {
                            v=createImplVar(myGrid[i,1].Value.ToString());
                        }
                     
                        if(v.name!="") 
                        {
                            _vars[v.name]=v;
                        }
                     }

            return _vars;
        }



        public int scriptLinesCount
        {
            get { return iscriptLinesCount; }
            set { iscriptLinesCount = value; }
        }





        internal List<string> listVars()
        {
            return vars.listAll();
        }

        /// <summary>
        /// Builds a user variable of int type with value 0, without registering it.
        /// </summary>
        internal CVariableData.VariableDataStruct createVar(string varName)
        {
            CVariableData.VariableDataStruct v = new CVariableData.VariableDataStruct();

            v.ival = 0;
            v.varType = CVariableData.varTypeEnumeratType.E_INT_TYPE;

            v.name = varName;

            return v;
        }

        /// <summary>
        /// Builds an implicit variable without registering it; "5.1" gives "$5.1" as an int 0.
        /// </summary>
        internal CVariableData.VariableDataStruct createImplVar(string lineNoStr)
        {
            return (new CVariableData.VariableDataStruct() { ival = 0, varType = CVariableData.varTypeEnumeratType.E_INT_TYPE, name = toImpvarname(lineNoStr) });
        }
            
        /// <summary>
        /// Typed variant that also adds the variable to vars.
        /// </summary>
        internal CVariableData.VariableDataStruct createImplVar(string lineNoStr, CVariableData.varTypeEnumeratType type)
        {
            CVariableData.VariableDataStruct v = new CVariableData.VariableDataStruct();

            v.ival = 0;
            v.varType = type;
            v.name = toImpvarname(lineNoStr);

            vars.add(v);

            return v;
        }



        public string toImpvarname(string lineNoStr)
        {
            return ('$'+lineNoStr);
        }



        public CVariableData.VariableDataStruct getVar(string name)
        {
             return vars.get(name);
        }

        internal void addVar(CVariableData.VariableDataStruct v)
        {
            vars.add(v);
        }

        internal void deleteAllVars()
        {
            vars.deleteAll();
        }

        internal void deleteVar(string name)
        {
            vars.del(name);
        }

        internal void clearChangeList()
        {
            changeList.Clear();
        }

        /// <summary>
        /// The index follows changeList's key order, which is the sorted variable names, not the
        /// order in which the renames were recorded. An index past the end throws.
        /// </summary>
        internal void GetChangeNames(int index, ref string s_old, ref string s_new)
        {
            s_old = changeList.Values[index].old_name;
            s_new = changeList.Values[index].new_name;
        }

        public CVariableData.VariableDataStruct getChangeVar(int idx)
        {
            return changeList.Values[idx];
        }

        internal int GetChangeListCount()
        {
            return changeList.Count;
        }

        /*------------------------------------------------------------------*/
        /*								    */
        /*------------------------------------------------------------------*/
        internal List<string> printChgList()
        {
            // One text per recorded rename, with its new and old names, sorted alphabetically. An
            // empty list yields the single entry " -- empty --".
            List<string> vlist = new List<string>();
            foreach (KeyValuePair<string, CVariableData.VariableDataStruct> pair in changeList)
            {
                string vstring = CVariableData.toString(pair.Value);
                CVariableData.VariableDataStruct v = pair.Value;
                vstring += " new=[" + v.new_name + "] old=[" + v.old_name + "]";
                vlist.Add(vstring);
            }
            if (vlist.Count == 0)
                vlist.Add(" -- empty --");
            vlist.Sort();
            return vlist;
        }

        internal void nvarsClear()
        {
            nvars.Clear();
        }

        /// <summary>
        /// Entries are keyed by v.name, and SortedDictionary.Add throws if that name has already
        /// been collected.
        /// </summary>
        internal void nvarsAdd(string key,CVariableData.VariableDataStruct v)
        {
            nvars.Add(v.name, v);
        }

        /*------------------------------------------------------------------*/
        /*								    */
        /*------------------------------------------------------------------*/
        internal IEnumerable<KeyValuePair<string, CVariableData.VariableDataStruct>> nvarsGetCopy()
        {
            // Returns a snapshot, so callers can iterate over it while vars and changeList change.
            return new SortedDictionary<string, CVariableData.VariableDataStruct>(nvars);
        }

        internal void setVars(SortedDictionary<string, CVariableData.VariableDataStruct> mvars)
        {
            vars.setAll(mvars);
        }


        /*------------------------------------------------------------------*/
        /*								    */
        /*------------------------------------------------------------------*/
        internal void updateVarsAfterDelLine(int lineNo, string cmd)
        {
            // Keeps vars in step after line lineNo, whose command was cmd, was deleted. An
            // assigned variable is dropped once no remaining row assigns it. Unless the deleted
            // row was the last one, the deleted line's sub-variables are removed, and those of the
            // rows below are collected and renamed one line down through
            // changeNvarsCopyToVars(-1).
            string varname = "";

            if (isEquation(cmd, ref varname))
            {
                bool found = false;
                string varname_local = "";
                for (int i = 1; i < myGrid.RowsCount; ++i)
                {
                    if (isEquation(myGrid[i, 3].Value.ToString(), ref varname_local))
                    {
                        if (varname == varname_local)
                        {
                            found = true;
                            break;
                        }
                    }
                }
                if (found == false)
                    vars.del(varname);
            }
          
            // Update vars bla.x-Var in unterzeilen
            
	        // Exit Function if last line deleted
	        if(lineNo < (myGrid.Rows.Count-1)) {


                // 1) Zuerst alle positiv-Sub-Vars löschen ( die in allen Fällen kommen )
                nvarsClear();

                // Drops the sub variables of the deleted line. Example: lineNo = 5 removes "$5.1"
                // and "$5.2".
                foreach (KeyValuePair<string, CVariableData.VariableDataStruct> pair in vars.getCopy())
                {
                    CVariableData.VariableDataStruct v = pair.Value;

                 string varname_local = v.name;
                    string[] parList = varname_local.Split('.');
                    if (parList.GetLength(0) == 2)
                    {
                        string iStr = parList[0].Trim();
                        iStr = iStr.Remove(0, 1);
                        if (iStr == lineNo.ToString())
                        {
                            vars.del(v.name);
                        }
                    }

                }

                // Save bla.x vars in new vars after del (Because they must be shifted into previous)
                for (int i = lineNo; i < myGrid.Rows.Count; ++i)
                {
                    int prevLine = -1;
                    string iStr = "";
                    string sub = "";
                    // A row now numbered N.x has its value stored under the name for line N+1, so
                    // row "6.1" reads "$7.1". That variable leaves vars and goes into nvars, to be
                    // recorded as renamed to "$6.1".
                    string lineNoStr = myGrid[i, 1].Value.ToString();
                    if (lineNoStr.IndexOf(".") != -1)
                    {
                        string[] parList = lineNoStr.Split('.');
                        if (parList.GetLength(0) == 2)
                        {
                            sub = parList[1].Trim();
                            iStr = parList[0].Trim();

                            prevLine = Convert.ToInt32(iStr) + 1;
                            lineNoStr = toImpvarname(prevLine.ToString() + '.' + sub);
                            CVariableData.VariableDataStruct v = getVar(lineNoStr);
                            // Wenn es Variablen gibt dann einsortieren
                            if (v.name != null)
                            {
                                vars.del(lineNoStr);
                                nvarsAdd(v.name, v);
                            }
                        }
                    }
                }



               changeNvarsCopyToVars(-1);




            }
        }

        /*------------------------------------------------------------------*/
        /*								    */
        /*------------------------------------------------------------------*/
        internal void updateVarsAfterInsLine(int row)
        {
            // After a row was inserted at row, collects the sub-variables from one row above it
            // downward, never above row 1. For each "$N.x" it then records "$(N-1).x" as the old
            // name. Nothing happens when the insert is at the last row.
            if (row < (myGrid.Rows.Count-1))
            {
                // 1) Verschiebe alle bisher eingefügten Vars von unten nach oben beginnend
                int startRow = row;
                if (startRow > 1)
                    --startRow;
                checkImplVarsToNvars(startRow);

                changeNvarsCopyToVars(1);
            }
        }

        /// <summary>
        /// For each collected "$N.x" the rename goes into old_name and new_name while name stays
        /// the same. With inc -1, old is "$N.x" and new is "$(N-1).x", e.g. "$7.1" to "$6.1". With
        /// inc +1, old is "$(N-1).x" and new is "$N.x". Each variable is added to vars again, and
        /// changeList keeps the first rename recorded per name. Names without exactly one '.' are
        /// skipped, and any other inc throws.
        /// </summary>
        void changeNvarsCopyToVars(int inc)
        {
            foreach (KeyValuePair<string, CVariableData.VariableDataStruct> pair in nvarsGetCopy())
            {

                // Add new Var with old_name = old var name
                CVariableData.VariableDataStruct v = pair.Value;

                string[] parList = v.name.Split('.');
                if (parList.GetLength(0) == 2)
                {
                    v.old_name = v.name;

                    string iStr = parList[0].Trim();
                    // Remove(0, 1) drops the leading '$' before the line number is parsed.
                    iStr = iStr.Remove(0, 1);
                    string sub = parList[1].Trim();
                    int line = Convert.ToInt32(iStr);
                    if (inc == -1)
                    {
                        --line;
                        iStr = "$" + line.ToString();
                        v.new_name = iStr + '.' + sub;
                    }
                    else if (inc == +1)
                    {
                        --line;
                        iStr = "$" + line.ToString();
                        v.new_name = v.name;
                        v.old_name = iStr + '.' + sub;
                    }
                    else
                    {
                        throw new Exception("Wrong increment");
                    }
 
                    vars.add(v);

                   if (!changeList.ContainsKey(v.name))
                       changeList.Add(v.name, v);
                }
            }
        }

        /// <summary>
        /// Collects every "N.x" row from startRow down into nvars. An existing variable is removed
        /// from vars first; a missing one is created with only its name set.
        /// </summary>
        private void checkImplVarsToNvars(int startRow)
        {
            nvarsClear();
            for (int line = startRow; line < myGrid.Rows.Count; ++line)
            {
                // The lookup name is '$' plus the row's number text, e.g. "$4.2".
                string lineNoStr = myGrid[line, 1].Value.ToString();
                if (lineNoStr.IndexOf(".") != -1)
                {

                    // Entweder kommt sie von unten schon geschoben, dann geben wir sie nach oben weiter
                    // oder es ist eine neue und muss kreiert werden
                    string varname = toImpvarname(lineNoStr);
                    CVariableData.VariableDataStruct v = getVar(varname);
                    if (v.name != null)
                    {// Die Variable wurde schon eingefürt (von DOWN-Schritt oben kommend
                        vars.del(varname);
                    }
                    else
                    {
                        v = new CVariableData.VariableDataStruct();
                        v.name=varname;
                    }
                    nvarsAdd(v.name, v);
                }
            }
        }

        /// <summary>
        /// Makes vars match the script. Names from createVarsFromScript that are missing in vars
        /// are added as new int-0 variables. Names only in vars are deleted, and names in both keep
        /// their current value and type. Both differences are computed before either change is
        /// applied.
        /// </summary>
        internal void updateVarsAfterChange()
        {
            SortedDictionary<string, CVariableData.VariableDataStruct> aktVars = createVarsFromScript();

            // Compare created Aktvars with old vars and add missing vars
            SortedDictionary<string, CVariableData.VariableDataStruct> newVars = new SortedDictionary<string, CVariableData.VariableDataStruct>();
            foreach (KeyValuePair<string, CVariableData.VariableDataStruct> pair in aktVars)
            {
                CVariableData.VariableDataStruct v = pair.Value;
                if(!vars.isContained(v.name))
                    newVars[v.name]=v;
            }

            // Compare old Vars with created Aktvars and delete vars that are not needed anymore
            SortedDictionary<string, CVariableData.VariableDataStruct> delVars = new SortedDictionary<string, CVariableData.VariableDataStruct>();
            foreach (KeyValuePair<string, CVariableData.VariableDataStruct> pair in vars.getCopy())
            {
                CVariableData.VariableDataStruct v = pair.Value;
                if (!aktVars.ContainsKey(v.name))
                    delVars[v.name]=v;
            }

            // Delete Vars
            foreach (KeyValuePair<string, CVariableData.VariableDataStruct> pair in delVars)
            {
                CVariableData.VariableDataStruct v = pair.Value;
                vars.del(v.name);
            }

            // Add             
            foreach (KeyValuePair<string, CVariableData.VariableDataStruct> pair in newVars)
            {
                CVariableData.VariableDataStruct v = pair.Value;
                vars.add(v);
            }
        }

        /// <summary>
        /// Returns the change list text preceded by an empty line and the heading "ChangeVar's".
        /// </summary>
        internal List<string> listChangeVars()
        {
            List<string> rList = new List<string>();
            rList.AddRange(printChgList());

            rList.Insert(0, "ChangeVar's");
            rList.Insert(0, "");

            return rList;
        }
    }
}
