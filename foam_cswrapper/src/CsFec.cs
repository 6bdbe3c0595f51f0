/*
 * Reads the last error from the native FOAM library and turns it into text. The FecErr codes are
 * grouped in blocks per library, and FecErrInf mirrors the native error record. Each native
 * function is imported twice: from "foam32" and from "foam". Is64Bit checks the process once and
 * caches the result, and the three internal dispatchers use it to pick which import to call. The
 * public GetErrorString overloads build on those dispatchers, except the int overload, which only
 * names the enum member.
 */
using System;
using System.Runtime.InteropServices;

namespace foam_cswrapper // CsFec
{
    public class CsFec
    {
        /// <summary>
        /// Each block starts at an explicit value and the members after it count up by one. For
        /// example, FecNoMemory is 4096, so FecLogOpen is 4097 and FecWrongMsgType is 4112. Most
        /// block starts lie 256 apart, so a block can hold up to 256 codes before it runs into the
        /// next one.
        /// </summary>
        public enum FecErr
        {
            /* Error handling */
            FecSuccess				= 0,
            /// <summary>
            /// Codes 1 to 4 name which member of FecErrInf.detail holds the native error number.
            /// </summary>
            FecAnsiErr				= 1,
            FecWinErr				= 2,
            FecSockErr				= 3,
            FecSnfsErr				= 4,

            /* general */
            FecNoMemory				= 4096, 
            FecLogOpen,
            FecBaseCfg,
            FecBaseDirUndefined,		
            FecHostUndefined,			
            FecUidPortUndefined,
            FecCfgPortUndefined,		
            FecNetworkError,			
            FecInternalError,		
            FecNotInitialized,
            FecAlreadyInitialized,
            FecInvArg,
            FecFileNotFound,
            FecConversionError,
            FecTempError,
            FecMissingParameter,
            FecWrongMsgType,

            /* lower libs */
            FecFecLibErr			= 8192,

            /* FOAM-library */
            FecFoamInvConnType		= 12288,	
            FecFoamInvConnHandle,			
            FecFoamConnClosed,			
            FecFoamMoreData,			
            FecFoamRemoteAbort,
            FecFoamEndOfTransmission,
            FecFoamInvChar,			
            FecFoamInvArg,
            FecFoamInvData,
            FecFoamInvType,			
            FecFoamWriteStream,			
            FecFoamSyntaxErr,			
            FecFoamEof,				
            FecFoamSeekFailed,
            FecFoamBreakRequested,
            FecFoamConnBroken,			
            FecFoamMsgSize,			
            FecFoamMsgType,				
            FecFoamTimeout,				

            /* LOGFILE-library */
            FecLogInvArg			= 12544,	

            /* CFG-library */
            FecCfgNoCmd				= 12800, 
            FecCfgInvCmd,			
            FecCfgNoName,
            FecCfgNoData,
            FecCfgFileNotFound,
            FecCfgFileNotLocked,		
            FecCfgFileCorrupt,
            FecCfgFileCreate,			
            FecCfgPathCreate,
            FecCfgFileLocked,			
            FecCfgCreateLock,			
            FecCfgLockNotHeld,			
            FecCfgFileWrite,			
            FecCfgFileUnexpected,		
            FecCfgOpenDir,				
            FecCfgEntryNotFound,
            FecCfgStopRequested,

            /* UID-lib */
            FecUidCfgFileAccess		= 13056,	

            /* CTRL-lib */
            FecCtrlInvConnType		= 13312,	
            FecCtrlInvMsgType,			
            FecCtrlMissingPar,
            FecCtrlInvJobId,
                                
            /* JOBMGR-lib */
            FecInitAgain			= 14336, 
            FecInitLoadLibrary,		
            FecInitMapFunction,	

            /* SOCKET-library */
            FecWsaSysNotReady		= 14592,	
            FecWsaNotSupported,			
            FecWsaInProgress,					
            FecWsaProcLim,			
            FecWsaFault,				

            /* DOC Client API */
            FecDocNoSuchDocument	= 14848,
            FecDocNoSuchFormat,				

            /* gw ISDN */
            FEC_ISDN_OK				= 16384,
            FEC_ISDN_NO_MEM,
            FEC_ISDN_RENAME_ERROR,
            FEC_ISDN_BUG,
            FEC_ISDN_DCH_START_FAILED,
            FEC_ISDN_OPEN_CONFIG_FAILED,
            FEC_ISDN_OPEN_JOB_FAILED, 
            FEC_ISDN_OPEN_STATUS_FAILED,
            FEC_ISDN_REOPENSTATUS_FAILED,
            FEC_ISDN_DCH_EXEC,
            FEC_ISDN_CANT_STAT_REQ_DIR,
            FEC_ISDN_REQ_IS_NO_DIR,	
            FEC_ISDN_CANT_STAT_TMP_DIR,	
            FEC_ISDN_TMP_IS_NO_DIR,	
            FEC_ISDN_CANT_OPEN_REQ_DIR,	
            FEC_ISDN_CANTCREATE,
            FEC_ISDN_NO_MSG,
            FEC_ISDN_ILLEGAL_PARAM,
            FEC_ISDN_DCH_DIED,
            FEC_ISDN_NO_PID,
            FEC_ISDN_SIGHUP,
            FEC_ISDN_NO_POLLFILE,
            FEC_ISDN_BCH_EXEC,
            /// <summary>
            /// This restarts the ISDN range at 16640, 256 above FEC_ISDN_OK. The first ISDN run
            /// ends at FEC_ISDN_BCH_EXEC = 16405, so the two runs do not overlap.
            /// </summary>
            FEC_ISDN_NORMAL_CALL_CLEARING	= 16640,
            FEC_ISDN_ERR_GET_JOBPARAM_FAILED,
            FEC_ISDN_ERR_CRASH,
            FEC_ISDN_ERR_LOCAL_BUSY,		
            FEC_ISDN_ERR_NETWORK_BUSY,		
            FEC_ISDN_ERR_REMOTE_BUSY,		
            FEC_ISDN_ERR_NO_ANSWER,			
            FEC_ISDN_ERR_ILLEGAL_NUMBER,	
            FEC_ISDN_ERR_NO_CALLED_PARTY,	
            FEC_ISDN_ERR_CALL_LOST,			
            FEC_ISDN_ERR_USER_ABORT,		

            /* gw Dchannel */
            FEC_DCHAN_OPEN_CONFIG_FAILED	= 16896,
            FEC_DCHAN_MDMINIT_FAILED,
            FEC_DCHAN_SIGHUP,
            FEC_DCHAN_SIGCHLD,

            /* gw FAX */
            FEC_FAX_END_OF_FAX				= 17152,
            FEC_FAX_ERR_NO_MEM,
            FEC_FAX_ERR_CRASH,
            FEC_FAX_ERR_PANIC,
            FEC_FAX_ERR_SEGV,
            FEC_FAX_ERR_ARGUMENTS,
            FEC_FAX_ERR_OPEN_CONFIG_FAILED,
            FEC_FAX_ERR_OPEN_JOB_FAILED,
            FEC_FAX_ERR_OPEN_STATUS_FAILED,
            FEC_FAX_ERR_UNSUPPORTED_IMAGE_TYPE,
            FEC_FAX_ERR_OPEN_TX_IMAGE,
            FEC_FAX_ERR_OPEN_RX_IMAGE,
            FEC_FAX_ERR_NO_SERNUM,
            FEC_FAX_ERR_NO_OEM_CODE,
            FEC_FAX_ERR_FILE_IO_ERROR,
            FEC_FAX_ERR_CODING_ERROR,
            FEC_FAX_ERR_NO_ANSWER,
            FEC_FAX_ERR_NEG_CONFIRM,
            FEC_FAX_ERR_FTT_ONLY,
            FEC_FAX_ERR_PPR_ONLY,
            FEC_FAX_ERR_RETRY_ERROR,
            FEC_FAX_ERR_DCN_RECEIVED,
            FEC_FAX_ERR_NO_MORE_RX_DATA,
            FEC_FAX_ERR_BFT_INCOMPATIBLE,
            FEC_FAX_ERR_CANT_POLL,
            FEC_FAX_ERR_T30_ERROR,
            FEC_FAX_ERR_DISCONNECT,
            FEC_FAX_ERR_TX_TIMEOUT,
            FEC_FAX_ERR_LAPI_ERROR,
            FEC_FAX_ERR_G3_64K_FAILED,

            /// <summary>
            /// FecMax takes the next value after FEC_FAX_ERR_G3_64K_FAILED (17181), which makes it
            /// 17182. It is one past the last code, not a limit for each block.
            /// </summary>
            FecMax,
        }

        // FecErrInf
        [StructLayout(LayoutKind.Sequential)]
        public struct FecErrInf 
	    {
            /// <summary>
            /// Marshalled as the enum's underlying int at offset 0, so the record is 8 bytes, with
            /// detail at offset 4.
            /// </summary>
            public FecErr code;
            public details detail;
            /// <summary>
            /// The native error number of codes 1 to 4; the three members overlay one 4-byte slot
            /// at offset 0.
            /// </summary>
            [StructLayout(LayoutKind.Explicit)]
            public struct details
            {
                /// <summary>
                /// The three members share the same bits. An ansi value of -1 reads as 4294967295
                /// through win, so read only the member that matches code.
                /// </summary>
                [FieldOffset(0)]
                public int ansi;
                [FieldOffset(0)]
                public int snfs;
                [FieldOffset(0)]
                public uint win;
            }
        }

        /// <summary>
        /// Set once by the Is64Bit getter. While it is false, bIs64Bit holds no decision yet.
        /// </summary>
        static private bool bIs64Initialized = false;

        static private bool bIs64Bit = false;

        /// <summary>
        /// Each pair binds the same native entry point in two library names. The DLL is resolved at
        /// its first call, so only the library that Is64Bit selects is loaded.
        /// </summary>
        [DllImport("foam32", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint="FecGetErr")]
        private static extern FecErrInf Fec32GetErr();

        [DllImport("foam", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FecGetErr")]
        private static extern FecErrInf Fec64GetErr();

        /// <summary>
        /// The record is passed by value, so code and detail reach the native side unchanged. The
        /// returned pointer refers to native memory and is read by the callers with
        /// PtrToStringAnsi.
        /// </summary>
        [DllImport("foam32", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FecGetErrText")]
        private static extern IntPtr Fec32GetErrText(FecErrInf Error);

        [DllImport("foam", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FecGetErrText")]
        private static extern IntPtr Fec64GetErrText(FecErrInf Error);

        [DllImport("foam32", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FecGetErrMsg")]
        private static extern IntPtr Fec32GetErrMsg();

        [DllImport("foam", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FecGetErrMsg")]
        private static extern IntPtr Fec64GetErrMsg();


        /// <summary>
        /// The Mono check comes first, so under Mono "foam32" is chosen even in a process with
        /// 8-byte pointers.
        /// </summary>
        static private bool Is64Bit
        {
            get 
            {
                // The first call decides the value and every later call returns the cached flag
                // without checking again.
                if (!bIs64Initialized)
                {
                    // determine if we are running as a 64 or 32 bit process
                    if (Type.GetType("Mono.Runtime") != null)
                    {
                        // Mono runtime
                        bIs64Bit = false;
                    }
                    else if (Marshal.SizeOf(typeof(IntPtr)) == 4)
                    {
                        // 32 bit process
                        bIs64Bit = false;
                    }
                    else if (Marshal.SizeOf(typeof(IntPtr)) == 8)
                    {
                        // 64 bit process
                        bIs64Bit = true;
                    }
                    // Marked after the checks, so a concurrent first call never reads the flag set
                    // before bIs64Bit is stored; an unexpected pointer size leaves bIs64Bit false.
                    bIs64Initialized = true;
                }

                return bIs64Bit; 
            }
        }

        // static methods

        static internal FecErrInf FecGetErr()
        {
            // Returns the native library's last error record. GetErrorString(ref string) passes
            // this same record on to FecGetErrText.
            if (Is64Bit)
                return Fec64GetErr();
            else
                return Fec32GetErr();
        }

        static internal IntPtr FecGetErrText(FecErrInf Error)
        {
            if (Is64Bit)
                return Fec64GetErrText(Error);
            else
                return Fec32GetErrText(Error);
        }

        /// <summary>
        /// Unlike FecGetErrText, this takes no error record; the native side supplies the message
        /// for its current error.
        /// </summary>
        static internal IntPtr FecGetErrMsg()
        {
            if (Is64Bit)
                return Fec64GetErrMsg();
            else
                return Fec32GetErrMsg();
        }
        // ----------


        static public FecErrInf GetErrorString(ref string buf) 
        {
                // get last error from FOAM library
                FecErrInf Err = FecGetErr();

                // This must use the record just fetched, so the text matches the returned code
                // rather than a later error.
                IntPtr pErrText = FecGetErrText(Err);
                // PtrToStringAnsi returns null for a zero pointer, so buf can come back null.
                buf = Marshal.PtrToStringAnsi(pErrText);
            // The record is returned alongside the text, so the caller can check code and, for
            // codes 1 to 4, read the matching detail member.
            return Err;
        }

        static public String GetErrorString()
        {
            // Converts the native message as ANSI text. A zero pointer gives null.
            return Marshal.PtrToStringAnsi(FecGetErrMsg());
        }

        static public String GetErrorString(int arg_iErrorCode)
        {
            // Only maps the number to the enum member's name; the native library is not consulted.
            // For example, 4097 gives "FecLogOpen", while a value with no member, such as 14847,
            // comes back as its digits, "14847".
            return ((FecErr) arg_iErrorCode).ToString();
        }

        static public void DisplayError(Exception LastError)
        {}

        static public void DisplayError(Exception LastError, String sCaption)
        {}
    }
}
