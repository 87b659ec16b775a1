using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using static Tio32API;


public class cmdUtilities
{
    public cmdUtilities()
    {

    }

    /*
     * splits a line at the given delimiter sign
     * and returns the result as a list of strings
     * if the given line is a comment line then the returned list
     * contains that original comment line
     * if the given line is empty then the list contains only an empty string
     * 
     * every line will result in a string-list with at least 5 entries
     * empty strings will be added as necesary
    */

    public static List<String> getStringsFromLine(String line, char delimiterSign)
    {
        List<String> lineList = new List<string>();

        String tmpStr = line;
        String tmpWord = "";
        int counter = 0;

        // A null line does not count as empty here and throws in isCommentLine.
        if (!isEmptyLine(line))
        {
            if (!isCommentLine(line))
            {
                // Consecutive or trailing delimiters give empty entries; they are not merged.
                while (counter < tmpStr.Length)
                {
                    if (tmpStr[counter] == delimiterSign)
                    {
                        lineList.Add(tmpWord);
                        tmpWord = "";
                    }
                    else
                    {
                        tmpWord += tmpStr[counter];
                    }
                    counter++;
                }
                lineList.Add(tmpWord);

            }
            else
            {    //comment line found
                lineList.Add(line);
            }
        }
        else
        {    //empty line found
            lineList.Add("");
        }
        // Pad to five entries so callers can read indexes 0 to 4 without a bounds check. For
        // example, "a;b;" gives "a", "b" and three empty strings.
        while (lineList.Count < 5)
        {
            lineList.Add("");
        }

        return lineList;
    }


    public static String getFirstWordFromLine(String line)
    {
        List<String> lineList = getStringsFromLine(line, ' ');

        String tmpWord = "";
        // The list always holds at least five entries, so this check always passes. For a comment
        // line the whole line is returned.
        if (lineList.Count > 0)
            tmpWord = lineList[0];

        return tmpWord;
    }


    /*
     * returns true if the string is empty
     */
    public static bool isEmptyLine(String line)
    {
        bool ret = (line == "");

        return ret;
    }


    /*
     * returns true if the first character is a "#"
     */
    public static bool isCommentLine(String line)
    {
        bool ret = false;

        if (line != "")
        {
            if (line[0] == '#')
                ret = true;
        }
        return ret;
    }





    /*
     * splits the propsLine into tokens and fill the tokenList
     */

    public static int getTokens(String propsLine, ref List<TCmdTokenStruct> tokenList)
    {
        List<String> tokenStringList = getStringsFromLine(propsLine, ';');

        for (int i = 0; i < tokenStringList.Count; i++)
        {
            TCmdTokenStruct stringToken = new TCmdTokenStruct();

            // Skipping empty entries keeps the padding from getStringsFromLine from turning into
            // tokens.
            if (tokenStringList[i] != "")
            {

                MatchCollection matchedMatches = Regex.Matches(tokenStringList[i], @"\w{1,}");
                // Only entries with exactly seven word runs get a word, type and read flag. Others
                // keep just tokenString.
                if (matchedMatches.Count == 7)
                {
                    stringToken.tokenWord = matchedMatches[0].Value;
                    // Throws a FormatException if the second word is not numeric.
                    stringToken.tokenType = Convert.ToInt32(matchedMatches[1].Value);
                    stringToken.readVal = false;
                    // Bit 16 or 32 marks a result or calculation token whose value is read back.
                    if ((stringToken.tokenType & 16) != 0 || (stringToken.tokenType & 32) != 0)
                        stringToken.readVal = true;

                }
                stringToken.tokenString = tokenStringList[i];
                tokenList.Add(stringToken);
            }
        }

       return 1;
    }



} //endclass
