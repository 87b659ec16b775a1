/*
 * Evaluates a text formula of Int32, double and bool values, with variables taken from a
 * CVariableData, in two passes over shared stack fields. doFormula calls translate. translate
 * resets the fields with clear(), scans the pattern left to right, turns each literal or variable
 * into an operand, and hands each operator to handleOp, which uses the ranges in opTable to decide
 * when it joins the output. translate then reverses both stacks so they pop in reading order.
 * solveAll feeds that output token by token to solve, which leaves each result on argStack, so
 * solveAll and solve only read state that a translate on the same instance has left.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using static Tio32API;

namespace TestTio32Dll_cs
{
    /// <summary>
    /// Turns a formula into a postfix list and then evaluates it. Operators and ARG placeholders go
    /// into opStack, and the values they stand for go into varStack. Evaluation runs on argStack.
    /// Example "2+3*4": the output is ARG ARG ARG TMS PL with the values 2, 3, 4, which gives 3*4 =
    /// 12 and then 2+12 = 14. Error codes: FAIL_VAL (-1) for an unreadable token, an unparsable
    /// number or an extra ")"; ERR_BRACE_MATCH (-4) for unbalanced brackets; ERR_DIV_BY_ZERO (-5)
    /// for division or modulus by zero; ERR_TOO_LESS_ARGS (-6) for too few operands; ERR_INVAL_ARG
    /// (-8) for an operator in the wrong place or wrong operand types. All working state lives in
    /// fields, and clear() resets it at the start of every translate.
    /// </summary>
    public class CFormula
    {
        /// <summary>
        /// Type bits combined in typFlags. 18 is INT_FLG | DBL_FLG, used on the arithmetic,
        /// relational and unary minus rows; 19 adds BOOL_FLG for == and !=; 3 is BOOL_FLG | INT_FLG
        /// for |, &amp; and ^. The 65535 on newToken and argToken has all three bits set.
        /// </summary>
        private const Int32 BOOL_FLG = 1;
        private const Int32 INT_FLG = 2;
        private const Int32 DBL_FLG = 16;


        // **************************************************
        public struct ToperatorStruct
        {
            /// <summary>
            /// The sign text matched at the current scan position. "-" appears twice, for NEG and
            /// MI, and translate picks between the two by looking at the previous token.
            /// </summary>
            public string opSearch;  // searched signs, operators
            /// <summary>
            /// translate reads this value, not opSearch.Length, to put a row into the two-character
            /// or the one-character pass and to advance the scan by two, so it must equal the
            /// length of the sign.
            /// </summary>
            public Int32 opLen;      // length of opSearch
            /// <summary>
            /// The name that translate and solve compare against, such as "ARG", "BRR" or "NEG". It
            /// is also the key in opCalcDict, so it must be unique across opTable.
            /// </summary>
            public string opIntern;  // intern representation

            /// <summary>
            /// handleOp outputs a waiting operator when its range is not lower than the new one's,
            /// so higher ranges are computed first. For example, "1+2&lt;&lt;1" is (1+2)&lt;&lt;1 =
            /// 6, because PL's 12 beats SHL's 11. Brackets are recognised by name in translate and
            /// handleOp, not by this value.
            /// </summary>
            public Int32 range;      // higher range binds stronger, 
                                     // bracket range has to be 0
                                     // highest operator range has to be (..., 18, 0);
            public Int32 typFlags;   // bit array for accepted variable types
            /// <summary>
            /// solve pops this many values from argStack: 0 for ARG and brackets, 1 for NEG, NOT
            /// and CPL, and 2 for the rest. handleOp also treats 1 as the mark of a unary operator
            /// that must wait for its operand.
            /// </summary>
            public Int32 reqArgs;    // amount of required arguments for operator

            public ToperatorStruct(string ops, Int32 opl, string opi, Int32 rng, Int32 tfl, Int32 ra)
            {
                opSearch = ops;
                opLen = opl;
                opIntern = opi;
                range = rng;
                typFlags = tfl;
                reqArgs = ra;
            }
        }


        /// <summary>
        /// Holds the kind of the previous token. translate reads it to tell unary from binary
        /// minus, to reject an operator in the wrong place, and to reject two operands in a row.
        /// clear() sets it to newToken, so the start of a formula counts as a position where no
        /// operand has been seen yet.
        /// </summary>
        private ToperatorStruct lastToken;
        public bool solved;
        /// <summary>
        /// Row order matters. translate's single-character pass takes the first matching row, so a
        /// "-" is first read as NEG at index 0 and then switched to MI at index 1 when an operand
        /// stands before it. init also relies on NEG being at index 0 when it builds the sign
        /// lookup.
        /// </summary>
        private ToperatorStruct[] opTable =
        {
            new ToperatorStruct("-",  1, "NEG",   14, 18, 1), // special MINUS hard coded token
            new ToperatorStruct("-",  1, "MI",    12, 18, 2), // MINUS token
            new ToperatorStruct("+",  1, "PL",    12, 18, 2), // PLUS
            new ToperatorStruct("*",  1, "TMS",   13, 18, 2), // times
            new ToperatorStruct("/",  1, "DIV",   13, 18, 2), // divide 
            new ToperatorStruct("%",  1, "MOD",   13, 18, 2), // modulus
            new ToperatorStruct("!",  1, "NOT",   14,  1, 1), // not
            new ToperatorStruct("~",  1, "CPL",   14,  2, 1), // complement
            new ToperatorStruct("==", 2, "EQ",     9, 19, 2), // equal
            new ToperatorStruct("!=", 2, "NE",     9, 19, 2), // not equal
            new ToperatorStruct("<",  1, "LT",    10, 18, 2), // less than
            new ToperatorStruct("<=", 2, "LE",    10, 18, 2), // less equal
            new ToperatorStruct(">=", 2, "GE",    10, 18, 2), // greater equal
            new ToperatorStruct(">",  1, "GT",    10, 18, 2), // greater than
            new ToperatorStruct("|",  1, "OR",     6,  3, 2), // or
            new ToperatorStruct("&",  1, "AND",    8,  3, 2), // and
            new ToperatorStruct("||", 2, "ORL",    4,  1, 2), // or logical
            new ToperatorStruct("&&", 2, "ANDL",   5,  1, 2), // and logical
            new ToperatorStruct("^",  1, "XOR",    7,  3, 2), // exclusive or
            new ToperatorStruct("<<", 2, "SHL",   11,  2, 2), // shift left
            new ToperatorStruct(">>", 2, "SHR",   11,  2, 2), // shift right
            new ToperatorStruct("(",  1, "BRL",   15,  0, 0), // Bracket Left
            new ToperatorStruct(")",  1, "BRR",   15,  0, 0)  // bracket Right
        };

        /// <summary>
        /// A pseudo-token whose name is neither ARG nor BRR, so the start of a formula behaves like
        /// a position after an operator. Thus "-3" reads as NEG, and "*3" fails with ERR_INVAL_ARG
        /// at index 0.
        /// </summary>
        private ToperatorStruct newToken = new ToperatorStruct("", 0, "NEW", 0, 65535, 0);
        /// <summary>
        /// A placeholder pushed into opStack for each literal or variable, at the same moment its
        /// value goes into varStack. So the n-th ARG popped by solve takes the n-th value read from
        /// the pattern.
        /// </summary>
        private ToperatorStruct argToken = new ToperatorStruct("", 0, "ARG", 0, 65535, 0);

        // a dictionary created by init()
        // for faster searching operators
        private Dictionary<string, ToperatorStruct> opSearchDict = new Dictionary<string, ToperatorStruct>();

        // a dictionary created by init()
        // for faster searching operators
        private Dictionary<string, ToperatorStruct> opCalcDict = new Dictionary<string, ToperatorStruct>();

        /// <summary>
        /// During the scan this holds the postfix output with the newest token on top. After the
        /// reversal at the end of translate it holds the same sequence with the first token on top,
        /// ready for solveAll to pop.
        /// </summary>
        private Stack<ToperatorStruct> opStack = new Stack<ToperatorStruct>();
        /// <summary>
        /// Holds operators that are waiting for their right operand, and open left brackets.
        /// handleOp and the ")" branch move entries from here into opStack. It is also borrowed as
        /// scratch for the final reversal.
        /// </summary>
        private Stack<ToperatorStruct> opTmpStack = new Stack<ToperatorStruct>();
        /// <summary>
        /// The evaluation stack of solve. It starts empty after clear() or after the reversal in
        /// translate, which also borrows it as scratch to reverse varStack.
        /// </summary>
        private Stack<CVariableData.VariableDataStruct> argStack = new Stack<CVariableData.VariableDataStruct>();
        /// <summary>
        /// Holds operand values in reading order. After the reversal at the end of translate, Pop
        /// returns them from left to right, matching the order in which the ARG tokens are popped.
        /// </summary>
        private Stack<CVariableData.VariableDataStruct> varStack = new Stack<CVariableData.VariableDataStruct>();
        /// <summary>
        /// The left and right operands of the operator that solve is working on. They are fields,
        /// so they keep the last operands used after a call returns.
        /// </summary>
        private CVariableData.VariableDataStruct arg1 = new CVariableData.VariableDataStruct();
        private CVariableData.VariableDataStruct arg2 = new CVariableData.VariableDataStruct();
        /// <summary>
        /// The final value that solveAll sets and doFormula copies out. Its varType is
        /// E_INVALID_TYPE whenever evaluation did not end with exactly one value on argStack.
        /// </summary>
        private CVariableData.VariableDataStruct solution = new CVariableData.VariableDataStruct();
        /// <summary>
        /// The index in the pattern of the character where translate failed, or -1 if it did not
        /// fail. solve never sets it.
        /// </summary>
        private Int32 errPos = -1;

        /// <summary>
        /// Builds both lookup tables once. clear() runs again at the start of every translate, so
        /// one instance can evaluate many formulas, one at a time.
        /// </summary>
        public CFormula()
        {
            init();
        }

        /// <summary>
        /// Fills opSearchDict and opCalcDict from opTable. Running it a second time on the same
        /// instance would throw, because Dictionary.Add rejects a key that is already present.
        /// </summary>
        private void init()
        {
            Int32 l = opTable.GetLength(0);   // table length
            Int32 i;
            ToperatorStruct ops;

            // Starts at 1 because NEG and MI share the sign "-". Adding both rows would make
            // Dictionary.Add throw an ArgumentException, so the sign lookup keeps only MI.
            for (i = 1; i < l; i++)
            {
                ops = opTable[i];
                opSearchDict.Add(ops.opSearch, ops); // Add(opSearch, opSearchOffset)
            }

            // The internal names are all distinct, so every row is added here, NEG included.
            for (i = 0; i < l; i++)
            {
                ops = opTable[i];
                opCalcDict.Add(ops.opIntern, ops);   // Add(opIntern, opCalcOffset)
            }

            clear();
        }

        /// <summary>
        /// Resets all per-formula state so that leftovers from an earlier pattern cannot mix into a
        /// new one. opTable and the two dictionaries are left untouched.
        /// </summary>
        private void clear()
        {
            varStack.Clear();
            opStack.Clear();
            opTmpStack.Clear();
            argStack.Clear();
            // Makes the first token of the next pattern be judged as if it followed an operator: a
            // unary sign is allowed there, a binary operator is not.
            lastToken = newToken;
            // -1 marks "no error position". It stays -1 through a successful translate, because
            // only the error branches assign errPos.
            errPos = -1;
            arg1.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
            arg2.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
            solution.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
        }

        /// <summary>
        /// The public entry point: it translates the pattern, then evaluates it. On a translate
        /// error it returns at once, leaving result as it was passed in. A return of 0 with
        /// result.varType E_INVALID_TYPE means evaluation did not end with a single value; an empty
        /// or all-space pattern gives exactly that.
        /// </summary>
        public Int32 doFormula(string pattern, ref CVariableData.VariableDataStruct result, ref Int32 errPos, ref CVariableData vars)
        {
            Int32 ret = 0;

            // translate starts with clear(), so the stacks, lastToken and errPos from any earlier
            // call are gone before scanning begins.
            ret = translate(pattern, ref vars);
            // Copied before solveAll runs. For evaluation errors such as ERR_DIV_BY_ZERO the
            // caller therefore receives -1; only translate errors carry a position. The parameter
            // shadows the field, hence the this. prefix.
            errPos = this.errPos;
            if (ret != 0) return ret;

            // Runs only after a translate that returned 0, so the stacks hold a complete postfix
            // list with no brackets left in it.
            ret = solveAll();

            // On an evaluation error solveAll has already set solution to E_INVALID_TYPE, so the
            // caller gets an invalid value together with the nonzero code.
            result = solution;

            return ret;
        }


        /// <summary>
        /// translate a pattern
        /// </summary>
        /// <param name="pattern">pattern</param>
        /// <param name="vars">special variables</param>
        /// <returns>error value OK= 0</returns>
        private Int32 translate(string pattern, ref CVariableData vars)
        {
            Int32 ret = 0;
            bool found = false;
            Int32 tmpi;
            ToperatorStruct searched;
            Int32 offset;
            char ch;
            // Counts "(" characters not yet closed. It goes negative on an extra ")" and is
            // checked once more after the loop, including after an early break.
            Int32 bracketopen = 0;

            string spattern;
            string tmps;
            Regex re;
            Match m;
            // Reused for every literal: each branch sets varType and the one value field it needs
            // before pushing it.
            CVariableData.VariableDataStruct newVarData = new CVariableData.VariableDataStruct();

            clear();

            // i is advanced inside the body by the length of each token consumed. Every branch
            // that cannot read a token sets ret and leaves the loop with break.
            for (Int32 i = 0; i < pattern.Length;)
            {
                found = false;
                // Holds the unread rest of the pattern. Every test below looks only at the token
                // that starts at its first character.
                spattern = pattern.Substring(i);
                ch = spattern[0];
                if (ch == ' ')                        // spaces are simply omitted
                {
                    // Spaces are only skipped; they never join or split tokens. So "< =" is read
                    // as "<" followed by a lone "=", which matches nothing and ends in FAIL_VAL.
                    i++;        // advance
                }
                else
                {           // if (ch == ' ')
                    // Two-character operators are tried before one-character ones, so "<=" is not
                    // read as "<" followed by "=". All two-character operators are binary, so each
                    // needs an argument or ")" before it.
                    for (tmpi = 0; tmpi < opTable.Length; tmpi++) // are there operators using more than 1 character
                    {
                        if (spattern.Length > 1)         // is there enough space for these large operators
                        {
                            if (opTable[tmpi].opLen == 2)
                            {
                                // IndexOf searches the whole remainder. Only a hit at offset 0
                                // means the operator starts at the current position.
                                offset = spattern.IndexOf(opTable[tmpi].opSearch);
                                if (offset == 0)
                                {
                                    found = true;
                                    searched = opTable[tmpi];
                                    // Rejects a two-character operator at the start, after another
                                    // operator or after "(". For example, "==2" fails with errPos
                                    // 0.
                                    if (!(((lastToken.opIntern == "BRR") || (lastToken.opIntern == "ARG"))))
                                    {
                                        // i has not been advanced yet, so this position points at
                                        // the first character of the misplaced operator.
                                        errPos = i;                      // create error position
                                        ret = ERR_INVAL_ARG;      // ERR_8 is used anyway

                                        break;
                                    }
                                    i += 2;        // advance. Two chars used.
                                    handleOp(ref searched); // process operator
                                    lastToken = searched;
                                    // Ends the table scan. found makes the outer loop continue
                                    // with the next token instead of trying the one-character
                                    // pass.
                                    break;
                                } // if (offset == 0)
                            } // if (opTable[tmpi].opLen == 2)
                        } // if (spattern.Length > 1)
                    } // for (tmpi = ...)

                    if (ret != 0) break;

                    if (found) continue;

                    // The one-character pass. The first matching row wins, so a "-" always hits
                    // NEG at index 0 first; "<", ">", "!", "|" and "&" are reached here only when
                    // the two-character pass found no longer sign.
                    for (tmpi = 0; tmpi < opTable.Length; tmpi++)
                    {
                        if (opTable[tmpi].opLen < 2)
                        {
                            offset = spattern.IndexOf(opTable[tmpi].opSearch);
                            if (offset == 0)
                            {
                                found = true;
                                searched = opTable[tmpi];
                                // i is advanced before the checks below, which is why the error
                                // branches use i - 1 to point back at the operator itself.
                                i++;        // advance
                                if (tmpi == 0) // special case for minus, because there are two different minuses using 1 sign
                                {                     // as unary and as binary operator
                                    // A minus after an operand or ")" is binary. In "3-2" it
                                    // becomes MI. In "3*-2" the previous token is TMS, so NEG
                                    // stays, and the result is 3*(-2) = -6.
                                    if ((lastToken.opIntern == "ARG") || (lastToken.opIntern == "BRR"))
                                    {
                                        tmpi = 1;
                                        searched = opTable[tmpi];
                                    }
                                }
                                else
                                {

                                    // A "(" is allowed only where an operand may begin. It is
                                    // pushed straight onto opTmpStack without going through
                                    // handleOp, and it shields everything below it from the
                                    // operators that follow.
                                    if (searched.opIntern == "BRL")
                                    {
                                        if (!(((lastToken.opIntern == "ARG") || (lastToken.opIntern == "BRR"))))
                                        {
                                            opTmpStack.Push(searched);
                                            lastToken = searched;
                                            ++bracketopen;
                                        }
                                        else
                                        {
                                            // A "(" directly after an operand or ")" fails. For
                                            // example, "2(3)" gives ERR_INVAL_ARG with errPos 1.
                                            errPos = i - 1;                      // create error position
                                            ret = ERR_INVAL_ARG;      // ERR_8 is used anyway
                                        }
                                        break;
                                    }

                                    if (searched.opIntern == "BRR")
                                    {
                                        // ")" needs an operand or another ")" just before it, so
                                        // "()" and "(2+)" fail with ERR_INVAL_ARG at the ")".
                                        if ((lastToken.opIntern == "BRR") || (lastToken.opIntern == "ARG"))
                                        {
                                            // Moves every operator that has waited since the
                                            // matching "(" into the output; the "(" itself is
                                            // popped and dropped. For "(2+3)*4" this outputs PL at
                                            // the ")", giving ARG ARG PL ARG TMS = 20. With no "("
                                            // on the stack, the loop empties the whole stack.
                                            while (opTmpStack.Count > 0)
                                            {
                                                ToperatorStruct opTransfer = opTmpStack.Pop(); // look if brackets could be moved from, 
                                                if (opTransfer.opIntern != "BRL")              // up to BRL
                                                {
                                                    opStack.Push(opTransfer);
                                                }
                                                else break;
                                            }

                                            // Setting lastToken to the ")" lets a following binary
                                            // operator or another ")" be accepted, as in "(1+2)*3"
                                            // or "((1))".
                                            lastToken = searched;
                                            --bracketopen;
                                            // An extra ")", as in "2)", drives the count to -1
                                            // with errPos 1. The bracket check after the loop then
                                            // replaces this FAIL_VAL with ERR_BRACE_MATCH.
                                            if (bracketopen < 0)
                                            {
                                                errPos = i - 1;                                             // create error position
                                                ret = FAIL_VAL;
                                            }
                                        }
                                        else
                                        {
                                            errPos = i - 1;      // create error position
                                            ret = ERR_INVAL_ARG;
                                        }

                                        break;
                                    }
                                }

                                // Binary operators need an argument or ")" on their left. The
                                // unary NEG, NOT and CPL need none there, so "2 ~3" gives -8.
                                if (((lastToken.opIntern == "ARG") || (lastToken.opIntern == "BRR")) != ((searched.opIntern == "NEG") ||
                                        (searched.opIntern == "NOT") || (searched.opIntern == "CPL")))	// NEG meens special minus sign
                                {
                                    // NEG, NOT and CPL reach this call only where no operand
                                    // stands before them, and binary operators only right after
                                    // one, so handleOp always receives a token in a valid
                                    // position.
                                    handleOp(ref searched);   // process operator
                                    lastToken = searched;
                                }
                                else
                                {
                                    // Reached when a binary operator starts the formula or follows
                                    // an operator or "(", as in "*2" or "(+2", and when NOT or CPL
                                    // follows an operand or ")". For example, "2 ~3" fails here
                                    // with ERR_INVAL_ARG and errPos 2.
                                    errPos = i - 1;        // create error position
                                    ret = ERR_INVAL_ARG;
                                }

                                break;
                            } // if (offset == 0)
                        } // if (opTable[tmpi].opLen < 2)
                    } // for (tmpi = ...)

                    if (ret != 0) break;

                    if (found) continue;


                    // No operator matched, so an operand must start here. Right after another
                    // operand, that means two operands with nothing between them; "2 3" fails with
                    // errPos 2.
                    if (lastToken.opIntern == "ARG")
                    {
                        errPos = i;                // create error position
                        ret = ERR_INVAL_ARG;                  // ERR_8 is used anyway
                        break;
                    }

                    /* ARG (cannot be two arguments behind each other - likely is missing operator)! */

                    ch = spattern[0];

                    if (ch == '$')
                    {
                        // The first form is "$" followed by uppercase letters, digits and "_", not
                        // starting with a digit, such as "$SPEED_2". The second is "$", digits, a
                        // dot and digits, such as "$1.5". Matching is case-sensitive, so "$speed"
                        // does not match.
                        re = new Regex(@"\$[_A-Z]+[_A-Z0-9]*|\$[0-9]+[.]{1}[0-9]+");
                        m = re.Match(spattern);
                        if (m.Success)
                        {
                            // Match may find a "$" further along the remainder; only a match at
                            // position 0 belongs to the current token.
                            if (m.Groups[0].Index == 0)
                            {
                                tmps = m.Groups[0].ToString();
                                // i moves past the name before the lookup, so the name counts as
                                // consumed whether or not it is found.
                                i += tmps.Length;
                                CVariableData.VariableDataStruct tvar;
                                //        search variable-name
                                tvar = vars.get(tmps);
                                if (tvar.name != null)      // found variable in toolstab
                                {
                                    //          patch variable
                                    varStack.Push(tvar);
                                    lastToken = argToken;
                                    // The value and its ARG placeholder are pushed together,
                                    // keeping varStack and the ARG tokens in opStack in step.
                                    opStack.Push(lastToken);
                                    found = true;
                                }
                            } // if (m.Groups[0].Index == 0)
                        } // if (m.Success)
                    } // if (ch == '$')

                    if (found) continue;

                    // The length test requires at least one character after "0x". This runs before
                    // the decimal patterns because they would read the leading "0" alone and then
                    // stop at the "x".
                    if (spattern.Length > 2)
                    {
                        tmps = spattern.Substring(0, 2);
                        // ignoreCase is true, so "0X1F" and "0x1f" are both accepted, and
                        // HexNumber parsing takes digits of either case.
                        if (String.Compare(tmps, "0x", true) == 0)  // read hex
                        {
                            i += 2;        // advance
                            // The remainder is rebuilt after the prefix, so the hex digit match
                            // and its index check start just behind "0x".
                            spattern = pattern.Substring(i);
                            re = new Regex(@"[0-9A-Fa-f]+");
                            m = re.Match(spattern);
                            if (m.Success)
                            {
                                if (m.Groups[0].Index == 0)
                                {
                                    tmps = m.Groups[0].ToString();
                                    // HexNumber parsing reads the digits as a 32-bit pattern:
                                    // "0xFFFFFFFF" gives -1 and "0x80000000" gives Int32.MinValue.
                                    // A value above 0xFFFFFFFF makes TryParse fail, which ends in
                                    // FAIL_VAL.
                                    found = Int32.TryParse(tmps, System.Globalization.NumberStyles.HexNumber, null, out tmpi);
                                    if (found)
                                    {
                                        newVarData.varType = CVariableData.varTypeEnumeratType.E_INT_TYPE;
                                        newVarData.ival = tmpi;
                                        varStack.Push(newVarData);
                                        // Only the digits are added here; the two prefix
                                        // characters were added before the match.
                                        i += tmps.Length;     // advance x: i characters have been read
                                        lastToken = argToken;
                                        opStack.Push(lastToken);
                                        continue;
                                    } // Int32.TryParse
                                    else
                                    {
                                        errPos = i;                      // create error position
                                        ret = FAIL_VAL;/*IERR_HEX*/
                                        break;
                                    }
                                } // if (m.Groups[0].Index == 0)
                            } // if (m.Success)
                        } // if 0x
                    } // if (spattern.Length > 2)

                    // Needs a dot followed by at least one digit, such as ".5", "2.25" or
                    // "1.5E-3", with an uppercase E only. "2." does not match, so it is read as
                    // the integer 2 and the scan then fails on the ".".
                    re = new Regex(@"[0-9]*[.]{1}[0-9]+(E[-+]?[0-9]+)?");
                    m = re.Match(spattern);
                    if (m.Success)
                    {
                        // Without this check, "2+1.5" would match "1.5" further along. The index
                        // test leaves the "2" to the integer pattern below.
                        if (m.Groups[0].Index == 0)
                        {
                            tmps = m.Groups[0].ToString();
                            double tmpdbl;

                            // The invariant culture makes "." the decimal separator whatever the
                            // machine's locale. No sign is accepted, because a leading minus has
                            // already been taken as an operator.
                            found = double.TryParse(tmps, System.Globalization.NumberStyles.AllowDecimalPoint |
                                                          System.Globalization.NumberStyles.AllowExponent, System.Globalization.CultureInfo.InvariantCulture, out tmpdbl);
                            if (found)
                            {
                                newVarData.varType = CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE;
                                newVarData.dval = tmpdbl;
                                varStack.Push(newVarData);
                                i += tmps.Length;     // advance x: i characters have been read
                                lastToken = argToken;
                                opStack.Push(lastToken);
                                continue;
                            } // double.TryParse
                            else
                            {
                                errPos = i;                      // create error position
                                ret = FAIL_VAL;
                                break;
                            }
                        } // if (m.Group[0].Index == 0)
                    } // if (m.Success)


                    re = new Regex(@"[0-9]+");
                    m = re.Match(spattern);
                    if (m.Success)
                    {
                        if (m.Groups[0].Index == 0)
                        {
                            tmps = m.Groups[0].ToString();
                            // TryParse fails above 2147483647, which gives FAIL_VAL. So
                            // "-2147483648" cannot be written directly: the minus is a separate
                            // NEG, applied to a number that does not parse.
                            found = Int32.TryParse(tmps, out tmpi);
                            if (found)
                            {
                                newVarData.varType = CVariableData.varTypeEnumeratType.E_INT_TYPE;
                                newVarData.ival = tmpi;
                                varStack.Push(newVarData);
                                i += tmps.Length;     // advance x: i characters have been read
                                lastToken = argToken;
                                opStack.Push(lastToken);
                                continue;
                            } // Int32.TryParse
                            else
                            {
                                errPos = i;                      // create error position
                                ret = FAIL_VAL;/*IERR_HEX*/
                                break;
                            }
                        } // if (m.Group[0].Index == 0)
                    } // if (m.Success) 

                    // Only uppercase TRUE and FALSE are literals. "true" matches nothing and ends
                    // in FAIL_VAL at its first character.
                    re = new Regex(@"TRUE|FALSE");
                    m = re.Match(spattern);
                    if (m.Success)
                    {
                        if (m.Groups[0].Index == 0)
                        {
                            tmps = m.Groups[0].ToString();
                            bool tmpbool;
                            // bool.TryParse accepts these two words regardless of case, so found
                            // is true for every match that reaches this point.
                            found = bool.TryParse(tmps, out tmpbool);
                            if (found)
                            {
                                newVarData.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                                newVarData.bval = tmpbool;
                                varStack.Push(newVarData);
                                i += tmps.Length;     // advance x: i characters have been read
                                lastToken = argToken;
                                // Unlike the number branches, there is no continue here; the found
                                // check after this block moves on to the next token.
                                opStack.Push(lastToken);
                            }
                            else
                            {
                                errPos = i;                      // create error position
                                ret = FAIL_VAL;/*IERR_HEX*/
                                break;
                            }
                        }
                        else
                        {
                            // A TRUE or FALSE further along does not make the current character
                            // readable. For example, "a&&TRUE" fails here with errPos 0.
                            errPos = i;                      // create error position
                            ret = FAIL_VAL;
                            break;
                        }
                    }
                    else
                    {
                        // Nothing recognisable starts at this position, so the scan ends with
                        // FAIL_VAL pointing at this character.
                        errPos = i;                      // create error position
                        ret = FAIL_VAL;/*IERR_HEX*/
                        break;
                    }
                    if (found) continue;
                    // SUCCESS -> next loop iteration
                    // FAIL -> MUST return error
                } //  if (ch == ' ') - else-condition
            } // for (Int32 i = 0; i < pattern.Length; ...)

            // Operators still waiting are output last, topmost first. An unmatched "(" is moved
            // along with them, and the bracket check below then rejects the formula.
            while (opTmpStack.Count > 0)
            {
                opStack.Push(opTmpStack.Pop());
            }

            // opStack has the last output token on top. Pouring it through opTmpStack reverses it,
            // so Pop in solveAll returns the postfix tokens from first to last. Afterwards
            // opTmpStack refers to the emptied old stack.
            opTmpStack = opStack;
            opStack = new Stack<ToperatorStruct>();
            while (opTmpStack.Count > 0)
            {
                opStack.Push(opTmpStack.Pop());
            }

            // The same reversal for the values. argStack serves as scratch and ends empty, which
            // is the starting state solve needs.
            argStack = varStack;
            varStack = new Stack<CVariableData.VariableDataStruct>();
            while (argStack.Count > 0)
            {
                varStack.Push(argStack.Pop());
            }

            // This runs after a break too, so an open bracket replaces any earlier error code. For
            // example, "(2 3" returns ERR_BRACE_MATCH while errPos still points at the "3" (index
            // 3).
            if (bracketopen != 0)       // test if minus amount of brackets exists
            {
                ret = ERR_BRACE_MATCH;/*IERR_BRACKETS*/
            }

            return ret;
        }


        //*** put operator according to its range *** //
        private void handleOp(ref ToperatorStruct opNew)
        {

            // Precedence step: every waiting operator whose range is not lower than the new one
            // goes to the output first. Equal ranges are therefore evaluated left to right.
            // Example "8-3-2": the first MI is output before the second is stored, giving (8-3)-2
            // = 3 rather than 8-(3-2) = 7. A unary operator waits for its operand, so it moves
            // nothing of its own range: "--3" gives -(-3).
            ToperatorStruct opTransit = new ToperatorStruct();

            // Pops waiting operators one at a time until a stop condition holds or the stack runs
            // empty.
            while (opTmpStack.Count > 0)
            {
                opTransit = opTmpStack.Pop();
                // Example "2*3+4": PL finds TMS waiting with range 13, which is not below 12, so
                // TMS is output and PL then waits alone. The output is ARG ARG TMS ARG PL = 10.
                if ((opTransit.range < opNew.range) || (opTransit.opIntern == "BRL") || (opNew.reqArgs == 1))              // stop at operators with a lower range or at a left bracket
                {
                    opTmpStack.Push(opTransit);
                    opTmpStack.Push(opNew);
                    break;
                }
                // The popped operator binds at least as strongly as the new one, so it is computed
                // first and goes to the output.
                opStack.Push(opTransit);
            }

            // Reached when every waiting operator was output or the stack was empty to begin with.
            // In the stop case, opNew has already been pushed above.
            if (opTmpStack.Count == 0)
            {
                opTmpStack.Push(opNew);
            }
        } // void cformula::handleOp( const ToperatorStruct &opNew )


        /// <summary>
        /// Runs the postfix list that translate left behind: each token popped from opStack goes to
        /// solve, which updates argStack. It works correctly only once per translate, because the
        /// list is consumed as it runs.
        /// </summary>
        public Int32 solveAll()
        {
            Int32 ret = 0;
            // Stops at the first nonzero code and leaves later tokens unread. Those tokens are
            // discarded by the next clear().
            while ((opStack.Count > 0) && (ret == 0))
            {
                ret = solve(opStack.Pop());
            }

            // Exactly one value must remain. An empty pattern leaves none, so it returns 0 with an
            // E_INVALID_TYPE solution.
            if (ret == 0 && argStack.Count == 1 && opStack.Count == 0)
            {
                solution = argStack.Pop();
            }
            else
            {
                // Also taken when ret is 0 but the count of values is not one, so callers must
                // check varType as well as the return code.
                solution.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
            }

            return ret;
        } // Int32 cformula::solveAll()


        /// <summary>
        /// Applies one postfix token. ARG moves the next operand from varStack onto argStack;
        /// operators pop their operands, compute, and push one result. On any error nothing is
        /// pushed, so argStack keeps only the operands that were not popped.
        /// </summary>
        public Int32 solve(ToperatorStruct op)
        {
            Int32 ret = 0;
            CVariableData.VariableDataStruct ret_arg = new CVariableData.VariableDataStruct();

            // Catches operators that lack operands. For example, "2+" passes translate as ARG PL,
            // but PL finds only one value and returns ERR_TOO_LESS_ARGS.
            if (op.reqArgs > argStack.Count)
            {
                return ERR_TOO_LESS_ARGS;
            }

            switch (op.reqArgs)     // get required arguments
            {
                // The right operand is popped first because it was pushed last. In "8-3", arg2 = 3
                // and arg1 = 8, giving 5.
                case 2:
                    arg2 = argStack.Pop();
                    arg1 = argStack.Pop();
                    break;
                case 1:
                    arg1 = argStack.Pop();
                    break;
            } // switch ( op.reqArgs )

            if (ret != 0) return ret;
            switch (op.opIntern)    // proovide operator and push to argStack
            {
                // ARG needs no operands from argStack; it takes the next value in reading order
                // and makes it available to later operators.
                case "ARG":                       // constant or variable, if inside argStack, push it
                    // varStack holds exactly one value per ARG after a successful translate, so
                    // the empty case is reached only through a direct solve call with an extra ARG
                    // token.
                    if (varStack.Count > 0)
                    {
                        ret_arg = varStack.Pop();
                    }
                    else
                    {
                        ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;  // error, make it invalid value
                        ret = ERR_TOO_LESS_ARGS;                           // ERR_VARPASS
                    }
                    break;


                // Only numbers can be negated, so "-TRUE" fails with ERR_INVAL_ARG. An int stays
                // an int and a double stays a double.
                case "NEG":   // unary minus sign
                    switch (arg1.varType)
                    {
                        case CVariableData.varTypeEnumeratType.E_INT_TYPE:
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INT_TYPE;
                            ret_arg.ival = 0 - arg1.ival;
                            break;
                        case CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE:
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE;
                            ret_arg.dval = -arg1.dval;
                            break;
                        default:                                      // no valid variable
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            ret = ERR_INVAL_ARG;
                            break;
                    }
                    break;


                // Int minus int stays Int32. Any double operand makes the result a double, with
                // the int converted: "5-0.5" gives 4.5. A bool on either side fails with
                // ERR_INVAL_ARG.
                case "MI":            // substract
                    if (arg1.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)              // if first arg = int
                    {
                        if (arg2.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)          // if second arg = int
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INT_TYPE;
                            ret_arg.ival = arg1.ival - arg2.ival;
                        }
                        else if (arg2.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)     // if second arg = double
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE;
                            ret_arg.dval = arg1.ival - arg2.dval;
                        }
                        else
                        {                                // error missmatch first and second arg
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            ret = ERR_INVAL_ARG;
                        }
                    }
                    else if (arg1.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)     // if first arg = double
                    {
                        if (arg2.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)       // if second arg = double
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE;
                            ret_arg.dval = arg1.dval - arg2.dval;
                        }
                        else if (arg2.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)   // if second arg = int
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE;
                            ret_arg.dval = arg1.dval - arg2.ival;
                        }
                        else
                        {                                // error missmatch first and second arg
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            ret = ERR_INVAL_ARG;
                        }
                    }
                    else
                    {                                     // error missmatch first and second arg
                        ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                        ret = ERR_INVAL_ARG;
                    }
                    break;


                case "PL":        //add 
                    if (arg1.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)              // if first arg = int
                    {
                        if (arg2.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)          // if second arg = int
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INT_TYPE;
                            // Int32 results are not range-checked here. In C#'s default unchecked
                            // context, "2147483647+1" wraps to -2147483648.
                            ret_arg.ival = arg1.ival + arg2.ival;
                        }
                        else if (arg2.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)     // if second arg = double
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE;
                            ret_arg.dval = arg1.ival + arg2.dval;
                        }
                        else
                        {                                // error missmatch first and second arg
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            ret = ERR_INVAL_ARG;
                        }
                    }
                    else if (arg1.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)     // if first arg = double
                    {
                        if (arg2.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)       // if second arg = double
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE;
                            ret_arg.dval = arg1.dval + arg2.dval;
                        }
                        else if (arg2.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)   // if second arg = int
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE;
                            ret_arg.dval = arg1.dval + arg2.ival;
                        }
                        else
                        {                                // error missmatch first and second arg
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            ret = ERR_INVAL_ARG;
                        }
                    }
                    else
                    {                                 // error missmatch first and second arg
                        ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                        ret = ERR_INVAL_ARG;
                    }
                    break;


                // Follows the same type rules as MI and PL. Int products wrap in unchecked
                // arithmetic: "65536*65536" gives 0.
                case "TMS":        // multiply
                    if (arg1.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)              // if first arg = int
                    {
                        if (arg2.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)          // if second arg = int
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INT_TYPE;
                            ret_arg.ival = arg1.ival * arg2.ival;
                        }
                        else if (arg2.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)     // if second arg = double
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE;
                            ret_arg.dval = arg1.ival * arg2.dval;
                        }
                        else
                        {                                // error missmatch first and second arg
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            ret = ERR_INVAL_ARG;
                        }
                    }
                    else if (arg1.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)     // if first arg = double
                    {
                        if (arg2.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)       // if second arg = double
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE;
                            ret_arg.dval = arg1.dval * arg2.dval;
                        }
                        else if (arg2.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)   // if second arg = int
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE;
                            ret_arg.dval = arg1.dval * arg2.ival;
                        }
                        else
                        {                                // error missmatch first and second arg
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            ret = ERR_INVAL_ARG;
                        }
                    }
                    else
                    {                                 // error missmatch first and second arg
                        ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                        ret = ERR_INVAL_ARG;
                    }
                    break;


                case "DIV":       // divide 
                    if (arg1.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)              // if first arg = int
                    {
                        if (arg2.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)          // if second arg = int
                        {
                            // Integer division truncates toward zero: 7/2 = 3 and -7/2 = -3.
                            // Int32.MinValue / -1 wraps to Int32.MinValue, as -Int32.MinValue does.
                            if (arg2.ival != 0)
                            {
                                ret_arg.varType = CVariableData.varTypeEnumeratType.E_INT_TYPE;
                                // The Int64 step matters because Int32.MinValue / -1 throws
                                // OverflowException in C# even in unchecked code. In Int64 the
                                // quotient fits, and the cast brings it back to 32 bits.
                                ret_arg.ival = (Int32)((Int64)arg1.ival / arg2.ival);
                            }
                            else
                            {
                                ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                                ret = ERR_DIV_BY_ZERO;
                            }
                        }
                        else if (arg2.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)     // if second arg = double
                        {
                            // A double zero divisor is rejected as well, so "1/0.0" gives
                            // ERR_DIV_BY_ZERO rather than infinity. -0.0 compares equal to 0 and
                            // is rejected too.
                            if (arg2.dval != 0)
                            {
                                ret_arg.varType = CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE;
                                // A double divisor makes the division fractional: "7/2.0" gives
                                // 3.5, while "7/2" in the int branch gives 3.
                                ret_arg.dval = arg1.ival / arg2.dval;
                            }
                            else
                            {
                                ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                                ret = ERR_DIV_BY_ZERO;
                            }
                        }
                        else
                        {                                // error missmatch first and second arg
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            ret = ERR_INVAL_ARG;
                        }
                    }
                    else if (arg1.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)     // if first arg = double
                    {
                        if (arg2.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)       // if second arg = double
                        {
                            if (arg2.dval != 0)
                            {
                                ret_arg.varType = CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE;
                                ret_arg.dval = arg1.dval / arg2.dval;
                            }
                            else
                            {
                                ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                                ret = ERR_DIV_BY_ZERO;
                            }
                        }
                        else if (arg2.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)   // if second arg = int
                        {
                            if (arg2.ival != 0)
                            {
                                ret_arg.varType = CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE;
                                ret_arg.dval = arg1.dval / arg2.ival;
                            }
                            else
                            {
                                ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                                ret = ERR_DIV_BY_ZERO;
                            }
                        }
                        else
                        {                                // error missmatch first and second arg
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            ret = ERR_INVAL_ARG;
                        }
                    }
                    else
                    {                                 // error missmatch first and second arg
                        ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                        ret = ERR_INVAL_ARG;
                    }
                    break;


                // Only int % int is computed. "7.5%2" and "7%2.0" both fail with ERR_INVAL_ARG.
                case "MOD":     // modulus
                    if ((arg1.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE) &&               // modedit runs only for integers
                                (arg2.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE))
                    {
                        if (arg2.ival != 0)
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INT_TYPE;
                            // The remainder takes the sign of the dividend: "-7%3" gives -1 and
                            // "7%-3" gives 1. Widening to Int64 keeps Int32.MinValue % -1, which
                            // throws in Int32, from throwing; the result is 0.
                            ret_arg.ival = (Int32)((Int64)arg1.ival % arg2.ival);
                        }
                        else
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            ret = ERR_DIV_BY_ZERO;
                        }
                    }
                    else
                    {                                 // error missmatch first and second arg
                        ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                        ret = ERR_INVAL_ARG;
                    }
                    break;


                // Accepts only a bool, so "!1" fails with ERR_INVAL_ARG. Integer bit inversion is
                // done by CPL.
                case "NOT":      // not
                    if (arg1.varType == CVariableData.varTypeEnumeratType.E_BOOL_TYPE)
                    {
                        ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                        ret_arg.bval = !arg1.bval;
                    }
                    else
                    {
                        ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                        ret = ERR_INVAL_ARG;
                    }
                    break;


                // A bitwise complement on ints only: "~5" gives -6 and "~-1" gives 0.
                case "CPL":       // complement
                    if (arg1.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)
                    {
                        ret_arg.varType = CVariableData.varTypeEnumeratType.E_INT_TYPE;
                        ret_arg.ival = ~arg1.ival;
                    }
                    else
                    {
                        ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                        ret = ERR_INVAL_ARG;
                    }
                    break;


                // A bool compares only with a bool. Int and double mix, with the int converted, so
                // "2==2.0" gives TRUE and "TRUE==1" fails with ERR_INVAL_ARG.
                case "EQ":          // equal
                    if (arg1.varType == CVariableData.varTypeEnumeratType.E_BOOL_TYPE)              // if first arg = bool
                    {
                        if (arg2.varType == CVariableData.varTypeEnumeratType.E_BOOL_TYPE)
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            ret_arg.bval = arg1.bval == arg2.bval;
                        }
                        else
                        {                                 // error missmatch first and second arg
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            ret = ERR_INVAL_ARG;
                        }
                    }
                    else if (arg1.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)              // if first arg = int
                    {
                        if (arg2.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)          // if second arg = int
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            ret_arg.bval = arg1.ival == arg2.ival;
                        }
                        else if (arg2.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)     // if second arg = double
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            ret_arg.bval = arg1.ival == arg2.dval;
                        }
                        else
                        {                                // error missmatch first and second arg
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            ret = ERR_INVAL_ARG;
                        }
                    }
                    else if (arg1.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)     // if first arg = double
                    {
                        if (arg2.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)       // if second arg = double
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            ret_arg.bval = arg1.dval == arg2.dval;
                        }
                        else if (arg2.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)   // if second arg = int
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            ret_arg.bval = arg1.dval == arg2.ival;
                        }
                        else
                        {                                // error missmatch first and second arg
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            ret = ERR_INVAL_ARG;
                        }
                    }
                    else
                    {                                 // error missmatch first and second arg
                        ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                        ret = ERR_INVAL_ARG;
                    }
                    break;


                // Follows the same type rules as EQ with the result inverted: "1!=1.0" gives
                // FALSE.
                case "NE":       // not equal
                    if (arg1.varType == CVariableData.varTypeEnumeratType.E_BOOL_TYPE)
                    {
                        if (arg2.varType == CVariableData.varTypeEnumeratType.E_BOOL_TYPE)
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            ret_arg.bval = arg1.bval != arg2.bval;
                        }
                        else
                        {                                 // error missmatch first and second arg
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            ret = ERR_INVAL_ARG;
                        }
                    }
                    else if (arg1.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)              // if first arg = int
                    {
                        if (arg2.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)          // if second arg = int
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            ret_arg.bval = arg1.ival != arg2.ival;
                        }
                        else if (arg2.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)     // if second arg = double
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            ret_arg.bval = arg1.ival != arg2.dval;
                        }
                        else
                        {                                // error missmatch first and second arg
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            ret = ERR_INVAL_ARG;
                        }
                    }
                    else if (arg1.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)     // if first arg = double
                    {
                        if (arg2.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)       // if second arg = double
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            ret_arg.bval = arg1.dval != arg2.dval;
                        }
                        else if (arg2.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)   // if second arg = int
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            ret_arg.bval = arg1.dval != arg2.ival;
                        }
                        else
                        {                                // error missmatch first and second arg
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            ret = ERR_INVAL_ARG;
                        }
                    }
                    else
                    {                                 // error missmatch first and second arg
                        ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                        ret = ERR_INVAL_ARG;
                    }
                    break;


                // Ordering comparisons accept only int and double, so "TRUE<FALSE" fails. Their
                // range of 10 is above EQ's 9, so "1<2==TRUE" is read as (1<2)==TRUE, which gives
                // TRUE.
                case "LT":       // less than 
                    if (arg1.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)              // if first arg = int
                    {
                        if (arg2.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)          // if second arg = int
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            ret_arg.bval = arg1.ival < arg2.ival;
                        }
                        else if (arg2.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)     // if second arg = double
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            ret_arg.bval = arg1.ival < arg2.dval;
                        }
                        else
                        {                                // error missmatch first and second arg
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            ret = ERR_INVAL_ARG;
                        }
                    }
                    else if (arg1.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)     // if first arg = double
                    {
                        if (arg2.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)       // if second arg = double
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            ret_arg.bval = arg1.dval < arg2.dval;
                        }
                        else if (arg2.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)   // if second arg = int
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            ret_arg.bval = arg1.dval < arg2.ival;
                        }
                        else
                        {                                // error missmatch first and second arg
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            ret = ERR_INVAL_ARG;
                        }
                    }
                    else
                    {                                 // error missmatch first and second arg
                        ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                        ret = ERR_INVAL_ARG;
                    }
                    break;


                // Follows the same type rules as LT. Mixed int and double compare after converting
                // the int.
                case "LE":       // less than or equal
                    if (arg1.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)              // if first arg = int
                    {
                        if (arg2.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)          // if second arg = int
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            ret_arg.bval = arg1.ival <= arg2.ival;
                        }
                        else if (arg2.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)     // if second arg = double
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            ret_arg.bval = arg1.ival <= arg2.dval;
                        }
                        else
                        {                                // error missmatch first and second arg
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            ret = ERR_INVAL_ARG;
                        }
                    }
                    else if (arg1.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)     // if first arg = double
                    {
                        if (arg2.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)       // if second arg = double
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            ret_arg.bval = arg1.dval <= arg2.dval;
                        }
                        else if (arg2.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)   // if second arg = int
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            ret_arg.bval = arg1.dval <= arg2.ival;
                        }
                        else
                        {                                // error missmatch first and second arg
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            ret = ERR_INVAL_ARG;
                        }
                    }
                    else
                    {                                 // error missmatch first and second arg
                        ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                        ret = ERR_INVAL_ARG;
                    }
                    break;


                // Follows the same type rules as LT.
                case "GE":       // greater than or equal
                    if (arg1.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)              // if first arg = int
                    {
                        if (arg2.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)          // if second arg = int
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            ret_arg.bval = arg1.ival >= arg2.ival;
                        }
                        else if (arg2.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)     // if second arg = double
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            ret_arg.bval = arg1.ival >= arg2.dval;
                        }
                        else
                        {                                // error missmatch first and second arg
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            ret = ERR_INVAL_ARG;
                        }
                    }
                    else if (arg1.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)     // if first arg = double
                    {
                        if (arg2.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)       // if second arg = double
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            ret_arg.bval = arg1.dval >= arg2.dval;
                        }
                        else if (arg2.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)   // if second arg = int
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            ret_arg.bval = arg1.dval >= arg2.ival;
                        }
                        else
                        {                                // error missmatch first and second arg
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            ret = ERR_INVAL_ARG;
                        }
                    }
                    else
                    {                                 // error missmatch first and second arg
                        ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                        ret = ERR_INVAL_ARG;
                    }
                    break;


                // Follows the same type rules as LT.
                case "GT":       // greater than
                    if (arg1.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)              // if first arg = int
                    {
                        if (arg2.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)          // if second arg = int
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            ret_arg.bval = arg1.ival > arg2.ival;
                        }
                        else if (arg2.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)     // if second arg = double
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            ret_arg.bval = arg1.ival > arg2.dval;
                        }
                        else
                        {                                // error missmatch first and second arg
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            ret = ERR_INVAL_ARG;
                        }
                    }
                    else if (arg1.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)     // if first arg = double
                    {
                        if (arg2.varType == CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE)       // if second arg = double
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            ret_arg.bval = arg1.dval > arg2.dval;
                        }
                        else if (arg2.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)   // if second arg = int
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            ret_arg.bval = arg1.dval > arg2.ival;
                        }
                        else
                        {                                // error missmatch first and second arg
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            ret = ERR_INVAL_ARG;
                        }
                    }
                    else
                    {                                 // error missmatch first and second arg
                        ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                        ret = ERR_INVAL_ARG;
                    }
                    break;


                // Bool with bool gives a logical result; int with int gives a bitwise one: "12|3"
                // gives 15. Mixing bool and int fails with ERR_INVAL_ARG.
                case "OR":       // or
                    if (arg1.varType == CVariableData.varTypeEnumeratType.E_BOOL_TYPE)              // if first arg = bool
                    {
                        if (arg2.varType == CVariableData.varTypeEnumeratType.E_BOOL_TYPE)          // if second arg = bool
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            ret_arg.bval = arg1.bval || arg2.bval;
                        }
                        else
                        {                                 // error missmatch first and second arg
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            ret = ERR_INVAL_ARG;
                        }
                    }
                    else if (arg1.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE &&   // if first arg = int
                                arg2.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)   // if second arg = int
                    {
                        ret_arg.varType = CVariableData.varTypeEnumeratType.E_INT_TYPE;
                        ret_arg.ival = arg1.ival | arg2.ival;
                    }
                    else
                    {                                 // error missmatch first and second arg
                        ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                        ret = ERR_INVAL_ARG;
                    }
                    break;


                // Bool with bool gives a logical AND; int with int gives a bitwise one: "12&10"
                // gives 8. Since & has range 8 and == has 9, "1&1==1" is read as 1&(1==1) and
                // fails on the int and bool mix.
                case "AND":      // and
                    if (arg1.varType == CVariableData.varTypeEnumeratType.E_BOOL_TYPE)              // if first arg = bool
                    {
                        if (arg2.varType == CVariableData.varTypeEnumeratType.E_BOOL_TYPE)          // if second arg = bool
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            ret_arg.bval = arg1.bval && arg2.bval;
                        }
                        else
                        {                                 // error missmatch first and second arg
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            ret = ERR_INVAL_ARG;
                        }
                    }
                    else if (arg1.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE &&   // if first arg = int
                                arg2.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)   // if second arg = int
                    {
                        ret_arg.varType = CVariableData.varTypeEnumeratType.E_INT_TYPE;
                        ret_arg.ival = arg1.ival & arg2.ival;
                    }
                    else
                    {                                 // error missmatch first and second arg
                        ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                        ret = ERR_INVAL_ARG;
                    }
                    break;


                // Bool with bool is TRUE when the two differ; int with int is bitwise: "12^10"
                // gives 6.
                case "XOR":      // exclusive or
                    if (arg1.varType == CVariableData.varTypeEnumeratType.E_BOOL_TYPE)              // if first arg = bool
                    {
                        if (arg2.varType == CVariableData.varTypeEnumeratType.E_BOOL_TYPE)          // if second arg = bool
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            ret_arg.bval = (arg1.bval != arg2.bval);
                        }
                        else
                        {                                 // error missmatch first and second arg
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            ret = ERR_INVAL_ARG;
                        }
                    }
                    else if (arg1.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE &&   // if first arg = int
                                arg2.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)    // if second arg = int
                    {
                        ret_arg.varType = CVariableData.varTypeEnumeratType.E_INT_TYPE;
                        ret_arg.ival = arg1.ival ^ arg2.ival;
                    }
                    else
                    {                                 // error missmatch first and second arg
                        ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                        ret = ERR_INVAL_ARG;
                    }
                    break;


                // Unlike "|", only bools are accepted, so "1||2" fails. Both operands were already
                // evaluated before this runs.
                case "ORL":       // or logical
                    if (arg1.varType == CVariableData.varTypeEnumeratType.E_BOOL_TYPE)              // if first arg = bool
                    {            // if second arg = bool
                        if (arg2.varType == CVariableData.varTypeEnumeratType.E_BOOL_TYPE)
                        {
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            ret_arg.bval = (arg1.bval || arg2.bval);
                        }
                        else
                        {                                 // error missmatch first and second arg
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            ret = ERR_INVAL_ARG;
                        }
                    }
                    else
                    {                                 // error missmatch first and second arg
                        ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                        ret = ERR_INVAL_ARG;
                    }
                    break;


                // There is no short-circuit: both sides are computed before ANDL is reached. So
                // "FALSE && 1/0==1" still returns ERR_DIV_BY_ZERO.
                case "ANDL":       // and logical
                    if (arg1.varType == CVariableData.varTypeEnumeratType.E_BOOL_TYPE)              
                    {                                                                                 // if first arg = bool
                        if (arg2.varType == CVariableData.varTypeEnumeratType.E_BOOL_TYPE)
                        {                                                                           // if second arg = bool
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE;
                            ret_arg.bval = (arg1.bval && arg2.bval);
                        }
                        else
                        {                                                                           // error missmatch first and second arg
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            ret = ERR_INVAL_ARG;
                        }
                    }
                    else
                    {                                 // error missmatch first and second arg
                        ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                        ret = ERR_INVAL_ARG;
                    }
                    break;


                case "SHL":        // shift left
                    if (arg1.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)              // if first arg = int
                    {
                        if (arg2.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)          // if second arg = int
                        {
                            // The 0..31 test matters because C# uses only the low five bits of a
                            // 32-bit shift count, which would make "1<<32" give 1; here it fails
                            // with ERR_INVAL_ARG instead. "1<<31" gives Int32.MinValue.
                            if (arg2.ival >= 0 && arg2.ival < 32)
                            {
                                ret_arg.varType = CVariableData.varTypeEnumeratType.E_INT_TYPE;
                                ret_arg.ival = arg1.ival << arg2.ival;
                            }
                            else
                            {                                 // shift count out of range
                                ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                                ret = ERR_INVAL_ARG;
                            }
                        }
                        else
                        {                                 // error missmatch first and second arg
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            ret = ERR_INVAL_ARG;
                        }
                    }
                    else
                    {                                 // error missmatch first and second arg
                        ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                        ret = ERR_INVAL_ARG;
                    }
                    break;


                case "SHR":        // shift right
                    if (arg1.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)              // if first arg = int
                    {
                        if (arg2.varType == CVariableData.varTypeEnumeratType.E_INT_TYPE)          // if second arg = int
                        {
                            if (arg2.ival >= 0 && arg2.ival < 32)
                            {
                                ret_arg.varType = CVariableData.varTypeEnumeratType.E_INT_TYPE;
                                // An arithmetic shift that keeps the sign: "-8>>1" gives -4 and
                                // "-1>>31" gives -1.
                                ret_arg.ival = arg1.ival >> arg2.ival;
                            }
                            else
                            {                                 // shift count out of range
                                ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                                ret = ERR_INVAL_ARG;
                            }
                        }
                        else
                        {                                 // error missmatch first and second arg
                            ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                            ret = ERR_INVAL_ARG;
                        }
                    }
                    else
                    {                                 // error missmatch first and second arg
                        ret_arg.varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE;
                        ret = ERR_INVAL_ARG;
                    }
                    break;


                // These never appear in the output of a successful translate. A ")" is never
                // stored, and a "(" reaches opStack only when it is unmatched, in which case
                // translate reports ERR_BRACE_MATCH and doFormula does not evaluate.
                case "BRL":       // bracket left
                case "BRR":       // bracket right
                case "NEW":       // new
                    ret = FAIL_VAL;
                    break;

                default:
                    ret = FAIL_VAL;
                    break;
            } // switch (op.opIntern)

            // Only a successful step leaves a value. On error, argStack no longer holds the popped
            // operands, and solveAll stops right after this return.
            if (ret == 0)
            {
                argStack.Push(ret_arg);
            }

            return ret;
        } // Int32 cformula::solve( ToperatorStruct op )
    }

}
