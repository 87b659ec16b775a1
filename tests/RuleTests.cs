/*
 * Checks the pieces the runtime builds on, one at a time: CFormula evaluation with its error codes
 * and error position, the naming and typing rules of CVariableData, and the splitting helpers of
 * cmdUtilities. Each formula is evaluated against a fresh variable set that holds only $X = 2.5.
 */
using System.Collections.Generic;
using TestTio32Dll_cs;
using Xunit;

/// <summary>
/// The rules that the jobs rest on: the formula engine, variable names and types, and the
/// splitting of script lines and token lists.
/// </summary>
public class RuleTests
{
    static CVariableData NewVars()
    {
        // CLog writes only for calls at or below LOGLEVL_ONLYSTARTSTOP.
        return new CVariableData(new CLog("unwritten.log", Tio32API.LOGLEVL_ONLYSTARTSTOP));
    }

    static int Formula(string text, out CVariableData.VariableDataStruct result)
    {
        CVariableData vars = NewVars();
        vars.add(new CVariableData.VariableDataStruct { name = "$X", varType = CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE, dval = 2.5 });
        result = new CVariableData.VariableDataStruct();
        int errPos = -1;
        // Returns 0 on success and a negative code on failure; the value goes into result.
        return new CFormula().doFormula(text, ref result, ref errPos, ref vars);
    }

    /// <summary>
    /// Integer division truncates toward zero: 7 / 2 is 3 and -7 % 3 is -1. A double operand makes
    /// a double, shown with .0 when whole, so $X * 2 is 5.0. 0x80000000 / -1 stays -2147483648 and
    /// its remainder is 0.
    /// </summary>
    [Theory]
    [InlineData("2 + 3 * 4", "14")]
    [InlineData("8 - 3 - 2", "3")]
    [InlineData("(2 + 3) * 4", "20")]
    [InlineData("2 * -3", "-6")]
    [InlineData("7 / 2", "3")]
    [InlineData("1 + 0.5", "1.5")]
    [InlineData("$X * 2", "5.0")]
    [InlineData("1 < 2 == TRUE", "True")]
    [InlineData("!FALSE && TRUE || FALSE", "True")]
    [InlineData("0xFF & 0X0f | 1 << 4", "31")]
    [InlineData("1.25E-3 * 1000", "1.25")]
    [InlineData("-7 % 3", "-1")]
    [InlineData("--3", "3")]
    [InlineData("0x80000000 / -1", "-2147483648")]
    [InlineData("0x80000000 % -1", "0")]
    [InlineData("1.0E20 * 1", "1E+20")]
    public void FormulaComputesWithPrecedenceAndTypes(string text, string expected)
    {
        CVariableData.VariableDataStruct result;
        Assert.Equal(0, Formula(text, out result));
        Assert.Equal(expected, CVariableData.toShortString(result));
    }

    /// <summary>
    /// The cases group as follows: -1 for an unreadable operand (a comment, lower-case true, or an
    /// integer out of range); -4 for an unclosed bracket; -5 for division or remainder by zero,
    /// integer or double; -6 for a missing final operand; -8 for an operand or operator out of
    /// place or of the wrong type.
    /// </summary>
    [Theory]
    [InlineData("# 3", -1)]
    [InlineData("true", -1)]
    [InlineData("99999999999", -1)]
    [InlineData("(1 + 2", -4)]
    [InlineData("1 / 0", -5)]
    [InlineData("1.5 / 0", -5)]
    [InlineData("5 % 0", -5)]
    [InlineData("2 +", -6)]
    [InlineData("2 3", -8)]
    [InlineData("2 ~3", -8)]
    [InlineData("2(3)", -8)]
    [InlineData("== 2", -8)]
    [InlineData("TRUE + 1", -8)]
    [InlineData("1.5 % 2", -8)]
    public void FormulaErrors(string text, int expected)
    {
        CVariableData.VariableDataStruct result;
        Assert.Equal(expected, Formula(text, out result));
    }

    [Fact]
    public void FormulaGivesTheErrorPosition()
    {
        CVariableData vars = NewVars();
        CVariableData.VariableDataStruct result = new CVariableData.VariableDataStruct();
        int errPos = -1;
        Assert.Equal(-8, new CFormula().doFormula("2 3", ref result, ref errPos, ref vars));
        // In "2 3" the position is 2, the index of the unexpected 3.
        Assert.Equal(2, errPos);
    }

    [Fact]
    public void FormulaReadsAndWritesNumbersAlikeInEveryCulture()
    {
        // A culture whose decimal separator is a comma must still read and print "1.5" and "2.5"
        // with a dot.
        Ui.InCulture("de-DE", () =>
        {
            CVariableData.VariableDataStruct result;
            Assert.Equal(0, Formula("1.5 + 1", out result));
            Assert.Equal("2.5", CVariableData.toShortString(result));
        });
    }

    [Fact]
    public void VariableNamesAndTypes()
    {
        // Per these cases, a user name may not hold a second $ or be a dotted line number, while
        // "$1.1" is valid as an implicit name and "$1$2" is not.
        Assert.True(CVariableData.validUserVarname("$A"));
        Assert.True(CVariableData.validUserVarname("x$a"));
        Assert.False(CVariableData.validUserVarname("$a$b"));
        Assert.False(CVariableData.validUserVarname("$1.1"));
        Assert.True(CVariableData.valImplVarname("$1.1"));
        Assert.False(CVariableData.valImplVarname("$1$2"));

        CVariableData vars = NewVars();
        vars.add(new CVariableData.VariableDataStruct { name = "$B", varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE });
        vars.add(new CVariableData.VariableDataStruct { name = "$2.1", varType = CVariableData.varTypeEnumeratType.E_BOOL_TYPE });
        // Adding a name already present returns -1.
        Assert.Equal(-1, vars.add(new CVariableData.VariableDataStruct { name = "$B" }));
        var expected = new Dictionary<string, CVariableData.varTypeEnumeratType>
        {
            { "1.5", CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE },
            { "1e5", CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE },
            { "TRUE", CVariableData.varTypeEnumeratType.E_BOOL_TYPE },
            { "$B", CVariableData.varTypeEnumeratType.E_BOOL_TYPE },
            { "$2.1", CVariableData.varTypeEnumeratType.E_BOOL_TYPE },
            { "1 2", CVariableData.varTypeEnumeratType.E_INVALID_TYPE },
        };
        // A literal or a variable name yields its type: both variables were added as bool, and "1
        // 2" is no single value, so it is invalid.
        foreach (var pair in expected)
        {
            CVariableData.VariableDataStruct v = new CVariableData.VariableDataStruct();
            vars.doFindVarType(ref v, pair.Key);
            Assert.Equal(pair.Value, v.varType);
        }

        // A whole double prints with .0, and an invalid value prints the marker " [I] = ".
        Assert.Equal("3.0", CVariableData.toShortString(new CVariableData.VariableDataStruct { varType = CVariableData.varTypeEnumeratType.E_DOUBLE_TYPE, dval = 3 }));
        Assert.Equal(" [I] = ", CVariableData.toShortString(new CVariableData.VariableDataStruct { varType = CVariableData.varTypeEnumeratType.E_INVALID_TYPE }));
    }

    [Fact]
    public void LinesSplitIntoAtLeastFiveFields()
    {
        // Fields split on ';' and are padded to at least five; a sixth field is kept, and a line
        // starting with # stays whole, semicolons included.
        Assert.Equal(new[] { "2.1", "", " Result =", "1", "5", "" }, cmdUtilities.getStringsFromLine("2.1;; Result =;1;5;", ';'));
        Assert.Equal(new[] { "a", "b", "", "", "" }, cmdUtilities.getStringsFromLine("a;b", ';'));
        Assert.Equal(new[] { "# a;b", "", "", "", "" }, cmdUtilities.getStringsFromLine("# a;b", ';'));
        Assert.Equal(new[] { "", "", "", "", "" }, cmdUtilities.getStringsFromLine("", ';'));

        // The first word ends at the first space, but a comment line comes back whole, and an
        // empty line gives "".
        Assert.Equal("READ_ADS1", cmdUtilities.getFirstWordFromLine("READ_ADS1 1 2"));
        Assert.Equal("# a b", cmdUtilities.getFirstWordFromLine("# a b"));
        Assert.Equal("", cmdUtilities.getFirstWordFromLine(""));
    }

    [Fact]
    public void TokensTakeWordTypeAndReadFlagFromSevenWords()
    {
        List<Tio32API.TCmdTokenStruct> tokens = new List<Tio32API.TCmdTokenStruct>();
        // The empty part between ";;" yields no token, so four parts give three tokens. The part
        // that is not seven words keeps only its text in tokenString, with a null tokenWord.
        Assert.Equal(1, cmdUtilities.getTokens("ADC 16 0 1 0 0 0;SET 2 0 1 0 0 0;;odd words", ref tokens));
        Assert.Equal(3, tokens.Count);
        Assert.Equal("ADC", tokens[0].tokenWord);
        Assert.Equal(16, tokens[0].tokenType);
        Assert.True(tokens[0].readVal);
        Assert.Equal(2, tokens[1].tokenType);
        Assert.False(tokens[1].readVal);
        Assert.Null(tokens[2].tokenWord);
        Assert.Equal("odd words", tokens[2].tokenString);
    }
}
