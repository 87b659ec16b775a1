/*
 * Declares the entry points of the native Tio32.dll, loaded from the relative path
 * "ownfiles\Tio32.dll", together with its return codes, log levels, device identifiers, buffer
 * sizes, token flags and two sequential-layout structs. Imports whose C# name ends in Adr map
 * through EntryPoint to the export without that suffix and take an int adr as the first argument.
 * Methods with pointer parameters are declared unsafe, so callers need an unsafe context and
 * pinned buffers. The status enum reuses several of the integer codes, so a returned int can be
 * cast to it.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

public class Tio32API {
    // DLL functions
    // ==============


    [DllImport(@"ownfiles\Tio32.dll")]
    public static extern int tio32_Open();

    [DllImport(@"ownfiles\Tio32.dll")]
    public static extern int tio32_Close();

    /// <summary>
    /// pCmd is marshaled as a writable character buffer sized by its capacity, and Len passes a
    /// length to the native side with it.
    /// </summary>
    [DllImport(@"ownfiles\Tio32.dll")]
    public static extern int tio32_GetTimeStamp(StringBuilder pCmd, int Len);

    [DllImport(@"ownfiles\Tio32.dll")]
    public static extern int tio32_ShowWnd();

    [DllImport(@"ownfiles\Tio32.dll")]
    public static extern int tio32_HideWnd();

    /// <summary>
    /// cnt is passed by reference so the native side can write a count back, and pAdr points to
    /// caller-owned ints.
    /// </summary>
    [DllImport(@"ownfiles\Tio32.dll")]
    public unsafe static extern int tio32_GetBoardCount(ref int cnt, int* pAdr);

    /// <summary>
    /// pTx and pRx are raw byte pointers, so the caller must keep both buffers pinned for the whole
    /// call.
    /// </summary>
    [DllImport(@"ownfiles\Tio32.dll", EntryPoint = "tio32_SendReceive32")]
    public unsafe static extern int tio32_SendReceive32Adr(int adr, byte* pTx, byte* pRx);

    [DllImport(@"ownfiles\Tio32.dll", EntryPoint = "tio32_TestBoardAvail")]
    public unsafe static extern int tio32_TestBoardAvailAdr(int adr, int* dev);


    /// <summary>
    /// Every StringBuilder here is an output buffer marshaled at its current capacity, and the int
    /// pointers let the native side report lengths.
    /// </summary>
    [DllImport(@"ownfiles\Tio32.dll", EntryPoint = "tio32_RunMnemo")]
    public unsafe static extern int tio32_RunMnemoAdr(int adr, StringBuilder pCmd,
        int* pResLen, StringBuilder pResult,
        byte* pTx, byte* pRx, int* pReadLen, StringBuilder ReadVals,
        int* pAckLen, StringBuilder AckVals);

    /// <summary>
    /// The struct is passed by reference so the native side can fill its fields, cmdProps included.
    /// </summary>
    [DllImport(@"ownfiles\Tio32.dll", EntryPoint = "tio32_ConvertCmd")]
    public static extern int tio32_ConvertCmd(StringBuilder pCmd, StringBuilder pResult, ref TCmdResultStruct pCmdResStruct);

    [DllImport(@"ownfiles\Tio32.dll", EntryPoint = "tio32_GetResults")]
    public unsafe static extern int tio32_GetResults(byte* pRx, ref TCmdResultStruct pCmdResStruct,
        int* pResLen, StringBuilder pResult,
        int* pReadLen, StringBuilder ReadVals,
        int* pAckLen, StringBuilder AckVals);


    [DllImport(@"ownfiles\Tio32.dll", EntryPoint = "tio32_ReadDoubleFromEEPROM")]
    public static extern int tio32_ReadDoubleFromEEPROMAdr(int adr, ref double pVal, int memadr);

    [DllImport(@"ownfiles\Tio32.dll", EntryPoint = "tio32_WriteDoubleToEEPROM")]
    public static extern int tio32_WriteDoubleToEEPROMAdr(int adr, double pVal, int memadr);

    [DllImport(@"ownfiles\Tio32.dll", EntryPoint = "tio32_LoadCalibrationConstants")]
    public static extern int tio32_LoadCalibrationConstantsAdr(int adr);

    [DllImport(@"ownfiles\Tio32.dll", EntryPoint = "tio32_Read_ADS1100")]
    public static extern int tio32_Read_ADS1100Adr(int adr, int adsNo, int mode, ref int pCode, ref double pVal, double refUser);

    [DllImport(@"ownfiles\Tio32.dll", EntryPoint = "tio32_AdsMux")]
    public static extern int tio32_AdsMuxAdr(int adr, int muxNo, int in_n, int in_p);

    [DllImport(@"ownfiles\Tio32.dll", EntryPoint = "tio32_ReadILoop")]
    public static extern int tio32_ReadILoopAdr(int adr, ref int code, ref double pVal);

    [DllImport(@"ownfiles\Tio32.dll", EntryPoint = "tio32_SetCurrentVoltageMode")]
    public static extern int tio32_SetCurrentVoltageModeAdr(int adr, int mode );
    

    [DllImport(@"ownfiles\Tio32.dll", EntryPoint = "tio32_WriteDAC")]
    public static extern int tio32_WriteDACAdr(int adr, int dacNo, int dacMode, double val, double userRef);


    // ConstantsStructs
    // ==============

	public const int OK_VAL = 0;
	/// <summary>
	/// Success is 0 and every failure code is negative.
	/// </summary>
	public const int FAIL_VAL = -1;

	public const int ERR_BRACE_MATCH = -4;
	public const int ERR_DIV_BY_ZERO = -5;
	public const int ERR_TOO_LESS_ARGS = -6;
	public const int ERR_TOO_MANY_ARGS = -7;
	public const int ERR_INVAL_ARG = -8;
	public const int ERR_WRONG_DEV = -10;
	public const int ERR_NO_WRITE_HANDLE = -11;
	public const int ERR_NO_READ_HANDLE = -12;
	public const int ERR_READ_TIMEOUT = -13;

    public const int ERR_READ_UNDEF = -15;

	public const int ERR_WRITE_FAIL = -20;

    public const int ERR_SCRIPT_WRONG_COL = -80; // script on next card requested

	public const int ERR_ALREADY_OPENED = -100;
	public const int ERR_NOT_OPENED = -105;

	/// <summary>
	/// Status codes of the DLL calls, tested by the script runtime. PAR1_ERROR and PAR2_ERROR
	/// take negative values that no constant above uses.
	/// </summary>
	public enum status {
		OK = OK_VAL,
		CMD_ERROR = FAIL_VAL,
		PAR1_ERROR = -2,
		PAR2_ERROR = -3,
		/// <summary>
		/// EXEC_ERROR equals ERR_WRITE_FAIL (-20) and E_NO_DEVICE equals ERR_WRONG_DEV (-10), so
		/// these DLL codes cast directly to enum members.
		/// </summary>
		EXEC_ERROR = ERR_WRITE_FAIL,
		E_NO_DEVICE = ERR_WRONG_DEV
	};

	public const int INFO_START = 1;
	public const int INFO_NO_ADDR = 10;

	/// <summary>
	/// Levels rise with detail. CVariableData logs at LOGLEVL_ALL.
	/// </summary>
	public const int LOGLEVL_ONLYSTARTSTOP = 0;
	public const int LOGLEVL_ALL = 1;
	public const int LOGLEVL_FINHIDS = 2;
	public const int LOGLEVL_TESTTXRX = 3;
	public const int LOGLEVL_MAX = 10; // hoechste
/// <summary>
/// Byte size constant for transmit and receive buffers.
/// </summary>
public const int TIO32_TXRX_BUF_LEN = 32;
public const int C_TI_VendorID = 1105;
public const int C_USBDAQ_ProdID1 = 4660;	// Type-1   Device with full options
public const int C_USBDAQ_ProdID2 = 4661;	// Type-2	Device with full options
public const int C_USBDAQ_ProdID3 = 4662;	// Type-3   Device with limited options
public const int C_USBDAQ_ProdID4 = 4663;	// Type-4   Device with full options + SPI

/// <summary>
/// Memory size constant, 8192.
/// </summary>
public const int C_USBDAQ_MemSize = 8192;
public const int MAX_DEVICEPATHNAME_LEN = 1000;
public const int LOG_STR_SIZE = 50;
public const int LOG_STR_SIZE2 = 100;


public const int MAX_CMD_TOKEN = 20;
public const int MAX_TOKEN_LEN = 15;
public const int PROPS_LEN = 1000; // be consistent with tio32_CmmandParser.h

/// <summary>
/// Each flag is a distinct power of two, so flags can be combined with OR and tested with AND:
/// TOKEN_CMD | TOKEN_READ gives 18.
/// </summary>
public const int TOKEN_NONE = 0;
public const int TOKEN_TRANS = 1;
public const int TOKEN_CMD = 2;
public const int TOKEN_PARAM = 4;
public const int TOKEN_NUM = 8;
public const int TOKEN_READ = 16;
public const int TOKEN_STAT = 32;

// EEPROM variables code part
public const double MIN_EEPROM_NUMBER_VAL = -10.0; 
/// <summary>
/// Bounds of the range [-10.0, 10.0] defined for EEPROM number values.
/// </summary>
public const double MAX_EEPROM_NUMBER_VAL = 10.0;


// Not here, only for signalisation to Tio32.dll !!!
public const string tio32_NumberDecimalSeparator = ".";




    /// <summary>
    /// Sequential layout keeps the field order matching the native struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
	public struct TCmdResultStruct {
        /// <summary>
        /// Marshaled inline as a fixed block of PROPS_LEN characters. A longer string is truncated
        /// so that the terminating null still fits.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PROPS_LEN)] public string cmdProps;

        public int numTokens;
		public int numCmds;
		public int numReads;
		public int numStatus;
		/// <summary>
		/// Native side fills these counters and errorPos through tio32_ConvertCmd or
		/// tio32_GetResults.
		/// </summary>
		public int errorPos;
	} ;

    /// <summary>
    /// Without MarshalAs attributes, the two strings marshal as pointers and readVal as a 4-byte
    /// Win32 BOOL.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
	public struct TCmdTokenStruct {
        public string tokenString;
        public string tokenWord;
 		public int tokenType;
		public int pos;
		public int paramCnt;
		public int cmdPos;
		public int paramNo;
		public int resultPos;
		public bool readVal;
	} ;
};
