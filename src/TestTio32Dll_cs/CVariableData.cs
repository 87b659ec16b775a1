/*
 * Stores named script variables in a dictionary sorted by name, each holding a type tag and one
 * value in a bool, int or double field. add inserts only names not yet present and logs the
 * outcome, while set inserts or overwrites without logging. get returns a placeholder for unknown
 * names. doFindVarType sets a variable's type from a piece of text: a number, a TRUE/FALSE
 * literal, an existing variable name, or otherwise invalid. toString builds padded lines for
 * listAll, and toShortString gives the bare value. setAll swaps in a whole dictionary, and getCopy
 * hands out a separate sorted copy of the current one.
 */
using System.CodeDom.Compiler;
using System.Text.RegularExpressions;
using System;
using System.Collections.Generic;

namespace TestTio32Dll_cs
{
    public class CVariableData
    {
        /// <summary>
        /// Only the value field that matches varType carries meaning. Because this is a struct, get
        /// returns a copy, so changing it stores nothing until it is passed to set.
        /// </summary>
        public struct VariableDataStruct
        {
            public string name;
            public varTypeEnumeratType varType;
            public bool bval;
            public int ival;
            public double dval;
            public int tag;
            public string guidVal;

            public string old_name;    // before renaming for recovery if necessary
            public string new_name;    // after rename order for user check
        };

        /// <summary>
        /// get returns E_EMPTY_TYPE for an unknown name, and doFindVarType sets E_INVALID_TYPE for
        /// text it cannot classify.
        /// </summary>
        public enum varTypeEnumeratType
        {
            E_EMPTY_TYPE = 0,
            E_INVALID_TYPE = 1,
            E_BOOL_TYPE = 2,
            E_INT_TYPE = 3,
            E_DOUBLE_TYPE = 4,
        };

        public const string FALSE_STR = "FALSE";
        public const string TRUE_STR = "TRUE";

        /// <summary>
        /// The key is always the struct's name field. setAll can replace this instance with the
        /// caller's dictionary.
        /// </summary>
        private SortedDictionary<string, VariableDataStruct> _vars = new SortedDictionary<string, VariableDataStruct>();


        private CLog log = null;
        int loglvl = Tio32API.LOGLEVL_ALL;


        /// <summary>
        /// The log is required because add writes to it on every call.
        /// </summary>
        public CVariableData(CLog logref)
        {
            log = logref;
            if (logref == null)
            {
                throw (new SystemException("Variable data class instantiation with null log reference impossible"));
            }
        }

        /// <summary>
        /// Counts the places where "$" is followed by a letter, and only exactly one passes: "$a"
        /// and "x$a" return true, while "$a$b" (two matches) and "a" (none) return false.
        /// </summary>
        public static bool validUserVarname(string s)
        {
            bool b = false;
            MatchCollection aMatches = Regex.Matches(s, "\\$\\p{L}");
            if (aMatches.Count == 1)
            {
                b = true;
            }
            return b;
        }

        /// <summary>
        /// Same count with "$" followed by a digit, so "$1" passes and "$x" fails.
        /// </summary>
        public static bool valImplVarname(string s)
        {
            bool b = false;
            MatchCollection aMatches = Regex.Matches(s, "\\$\\p{N}");
            if (aMatches.Count == 1)
            {
                b = true;
            }
            return b;
        }

        /// <summary>
        /// The GUID is written to the local copy before the name check. On a duplicate name the
        /// stored entry stays untouched and -1 is returned, and the log line is written in both
        /// cases.
        /// </summary>
        public int add(VariableDataStruct v)
        {
            int result = -1;
            v.guidVal = System.Guid.NewGuid().ToString();
            if (_vars.ContainsKey(v.name) == false)
            {
                _vars.Add(v.name, v);
                result = 0;
            }
            log.LogStr(loglvl, "addVariable " + toString(v) + " =" + result);


            return result;
        }

        /// <summary>
        /// A name "$a" with integer 5 becomes "$a " padded with dots to 20 characters, then " [I] =
        /// 5". E_INVALID_TYPE also shows "[I]" but with no value, and E_EMPTY_TYPE falls to "[?]".
        /// The double is formatted with the current culture here.
        /// </summary>
        public static string toString(VariableDataStruct v)
        {
            string s = v.name + " ";
            // Names of 20 or more characters are not cut, so their values shift right.
            s = s.PadRight(20, '.');
            switch (v.varType)
            {
                case varTypeEnumeratType.E_INVALID_TYPE:
                    s += " [I] = ";
                    break;
                case varTypeEnumeratType.E_BOOL_TYPE:
                    s += " [B] = ";
                    s += v.bval;
                    break;
                case varTypeEnumeratType.E_INT_TYPE:
                    s += " [I] = ";
                    s += v.ival;
                    break;
                case varTypeEnumeratType.E_DOUBLE_TYPE:
                    s += " [D] = ";
                    s += v.dval;
                    break;
                default:
                    s += " [?] ";
                    break;
            }
            return s;
        }


        /// <summary>
        /// Bools print as "True"/"False". Doubles use the invariant culture, so the decimal point
        /// is always ".", which is what the number pattern in doFindVarType expects.
        /// </summary>
        public static string toShortString(VariableDataStruct v)
        {
            string s = "";

            switch (v.varType)
            {
                case varTypeEnumeratType.E_INVALID_TYPE:
                    s += " [I] = ";
                    break;
                case varTypeEnumeratType.E_BOOL_TYPE:
                    s += v.bval;
                    break;
                case varTypeEnumeratType.E_INT_TYPE:
                    s += v.ival;
                    break;
                case varTypeEnumeratType.E_DOUBLE_TYPE:
                    s += v.dval.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    // A whole double such as 3 prints as "3". Appending ".0" gives "3.0", which
                    // doFindVarType reads back as a double, not an integer. "1E+20" is one already.
                    if (!s.Contains(".") && !s.Contains("E"))
                    {
                        s += ".0";
                    }
                    break;
                default:
                    s += " [?] ";
                    break;
            }
            return s;
        }

        /// <summary>
        /// A null or empty name is ignored without notice. Otherwise the entry is inserted or
        /// replaced, and guidVal is kept as the caller passed it.
        /// </summary>
        public void set(VariableDataStruct v)
        {
            if (v.name != null)
            {
                if (v.name != "")
                {
                    _vars[v.name] = v;
                }
            }
        }

        /// <summary>
        /// For an unknown name the result has a null name and E_EMPTY_TYPE, so callers can test
        /// either field to see whether the variable was found.
        /// </summary>
        public VariableDataStruct get(string name)
        {
            VariableDataStruct v = new VariableDataStruct();
            v.name = null;
            v.varType = varTypeEnumeratType.E_EMPTY_TYPE;
            if (_vars.ContainsKey(name))
            {
                v = _vars[name];
            }
            return v;

        }

        /// <summary>
        /// The list is never empty: with no variables it holds the single " -- empty --" line.
        /// Sorting is done on the formatted lines, which begin with the name.
        /// </summary>
        public List<string> listAll()
        {
            List<string> sl = new List<string>();

            foreach (KeyValuePair<string, VariableDataStruct> entry in _vars)
            {
                sl.Add(toString(entry.Value));
            }
            if (sl.Count == 0)
            {
                sl.Add(" -- empty --");
            }
            sl.Sort();

            return sl;
        }

        internal void deleteAll()
        {
            _vars.Clear();
        }

        /// <summary>
        /// A missing key is ignored.
        /// </summary>
        internal void del(string key)
        {
            if (_vars.ContainsKey(key))
            {
                _vars.Remove(key);
            }
        }


        /// <summary>
        /// Sets only varType and leaves the value fields to the caller. The text counts as a number
        /// when the pattern finds exactly one match and no "$": "-3" gives int and "2.5e3" gives
        /// double. "1-2" finds two matches ("1", "-2") and falls through to the later tests.
        /// </summary>
        internal void doFindVarType(ref VariableDataStruct v, string text)
        {
            // Group 1 captures the exponent, and the number branch below tests it.
            MatchCollection aMatches = Regex.Matches(text, @"[-+]?[0-9]*\.?[0-9]+([eE][-+]?[0-9]+)?");

            // Numbers are tested before variable names. A text with "$" is a name, even when it
            // holds one number, as "$1.1" does.
            if ((aMatches.Count == 1) && (text.IndexOf('$') == -1))
            {
                // its a number
                if ((text.IndexOf(".") != -1) || aMatches[0].Groups[1].Success)
                {
                    // Any "." or exponent decides the type: "1.5" and "1e5" are doubles.
                    v.varType = varTypeEnumeratType.E_DOUBLE_TYPE;
                }
                else
                {
                    v.varType = varTypeEnumeratType.E_INT_TYPE;
                }
            }
            else if ((text == FALSE_STR) || (text == TRUE_STR))
            {
                // The comparison is exact and case-sensitive, so "true" is not a bool.
                v.varType = varTypeEnumeratType.E_BOOL_TYPE;
            }
            else if (_vars.ContainsKey(text))
            {
                // its another variable
                // This takes the referenced variable's type, not its value.
                v.varType = get(text).varType;
            }
            else
            {
                // Unmatched text, such as a name not yet defined, ends here.
                v.varType = varTypeEnumeratType.E_INVALID_TYPE;
            }
        }


        // Call if all data shall be cleared and replaced hard (e.g. file loaded)
        internal void setAll(SortedDictionary<string, VariableDataStruct> mvars)
        {
            // The old dictionary is cleared before the swap. If mvars is that same instance, it
            // ends up empty. Afterwards the caller's dictionary is held by reference, so the
            // caller's later changes show here.
            deleteAll();
            _vars = mvars;
        }

        // Call if copy of all data exists, but all is cleared and replaced (e.g. used during file import)
        internal IEnumerable<KeyValuePair<string, VariableDataStruct>> getCopy()
        {
            // A new dictionary of struct copies, so clearing or replacing _vars afterwards leaves
            // this copy intact.
            return new SortedDictionary<string, VariableDataStruct>(this._vars);
        }


        internal bool isContained(string name)
        {
            return _vars.ContainsKey(name);
        }
    }
}
