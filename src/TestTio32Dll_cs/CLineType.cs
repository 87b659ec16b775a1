/*
 * Holds public flags marking a line's kind; each starts false and nothing keeps them exclusive.
 */
using System.Windows.Forms;
using static Tio32API;

namespace TestTio32Dll_cs
{
    public class CLineType
    {
        public bool isSysCmd = false;
        public bool isComment = false;
        public bool isEmpty = false;
        public bool isResult = false;
        public bool isCalculation = false;
    }
}
