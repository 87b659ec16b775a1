/*
 * Stand-in for Tio32.dll, the driver of the Tio32 USB DAQ board, which is a device and not on
 * this machine. It exports, by their native names, only the calls that TestTio32Dll_cs makes
 * and answers them as a board with no analog input would: it knows no device mnemonic,
 * acknowledges every mnemonic text, keeps an EEPROM of doubles while the process lives, reads 0
 * from every converter and accepts every setting.
 */
#define OK 0             /* Tio32API.status.OK */
#define CMD_ERROR (-1)   /* Tio32API.status.CMD_ERROR */
#define PAR2_ERROR (-3)  /* Tio32API.status.PAR2_ERROR */
#define MEM_SIZE 8192    /* Tio32API.C_USBDAQ_MemSize */

static double eeprom[MEM_SIZE + 1];

int tio32_Open(void) { return OK; }

int tio32_Close(void) { return OK; }

int tio32_ConvertCmd(char *pCmd, char *pResult, void *pCmdResStruct) { return CMD_ERROR; }

/* Every buffer and length is left as the caller passed it. */
int tio32_RunMnemo(int adr, char *pCmd, int *pResLen, char *pResult, unsigned char *pTx,
                   unsigned char *pRx, int *pReadLen, char *readVals, int *pAckLen, char *ackVals)
{
    return OK;
}

int tio32_ReadDoubleFromEEPROM(int adr, double *pVal, int memadr)
{
    if (memadr < 0 || memadr > MEM_SIZE)
        return PAR2_ERROR;
    *pVal = eeprom[memadr];
    return OK;
}

int tio32_WriteDoubleToEEPROM(int adr, double val, int memadr)
{
    if (memadr < 0 || memadr > MEM_SIZE)
        return PAR2_ERROR;
    eeprom[memadr] = val;
    return OK;
}

int tio32_Read_ADS1100(int adr, int adsNo, int mode, int *pCode, double *pVal, double refUser)
{
    *pCode = 0;
    *pVal = 0.0;
    return OK;
}

int tio32_AdsMux(int adr, int muxNo, int in_n, int in_p) { return OK; }

int tio32_ReadILoop(int adr, int *pCode, double *pVal)
{
    *pCode = 0;
    *pVal = 0.0;
    return OK;
}

int tio32_SetCurrentVoltageMode(int adr, int mode) { return OK; }

int tio32_WriteDAC(int adr, int dacNo, int dacMode, double val, double userRef) { return OK; }
