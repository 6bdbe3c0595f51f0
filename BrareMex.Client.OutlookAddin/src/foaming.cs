/*
 * Finds the messaging server's components by asking its controller for the registration list, then
 * talks to them to read and write per-user settings and to list resources on the server.
 * CreateFoamInitStrings is the entry step, and every method except GetConfigurationFile calls it
 * first. It fills static host and port fields that InfoConn, VoiceConn and the CFG and SNFS
 * connections are built from, so those fields are shared by all callers and overwritten on each
 * call. GetUserInfo, SetUserInfo and GetMsxCoverPages may first read configuration sets through
 * GetFmsrvCfgSets, which fetches a file through GetConfigurationFile, to learn the info and voice
 * component names. They then exchange data units with the info or voice server and copy the reply
 * fields into the global settings. GetVoxProjectNames and GetVoxLanguageNames instead open an SNFS
 * client, list directories, parse each one's event.ini and release the client with UMount.
 */
using System;
using System.Windows.Forms;
using foam_cswrapper;
using snfs_cswrapper;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using NSpring.Logging;
using System.Diagnostics;
using System.Collections.Specialized;
using System.Security.Cryptography;
using System.Net.Mail;
using System.Configuration.Install;
using Microsoft.Office.Tools.Outlook;
 
namespace BrareMex.Client.OutlookAddin {
    /// <summary>
    /// Static helper that finds the messaging server's components through its controller and talks
    /// to them. Every server name and port found is kept in static fields that all callers share.
    /// </summary>
    public class foaming
    {

        #region constants
        //-----------------------------------------------------------------------------
        // CONSTANTS
        //-----------------------------------------------------------------------------
        /* Configuration files and dirs */
        private const String FMS_COMPTAB_NAME = "comptab";
        private const String FMS_CFG_DEFAULT = "default";
        private const String FMS_CTRL_FMTLIST = "FormatList";
        private const String FMS_CTRL_ADDRTYPE = "AddrType";
        private const String FMS_CTRL_FMTS = "Formats";

        private const String FMS_DIRTAB_NAME = "DirTab";
        private const String FMS_DIRTAB_COMP = "Computer";
        private const String FMS_DIRTAB_PATH = "BasePath";

        private const String FMS_CTRL_REC_CFG = "RecCfg";
        private const String FMS_CTRL_SEND_CFG = "SendCfg";

        private const String FMS_CMPLST = "ComponentList";
        private const String FMS_CMPLST_NAME = "Name";
        private const String FMS_CMPLST_EXE = "Executable";
        private const String FMS_CMPLST_PAR = "Parameters";
        private const String FMS_CMPLST_HOST = "Host";
        private const String FMS_CMPLST_RUN = "Run";
        private const String FMS_CMPLST_STOP_DELAY = "StopDelay";
        private const String FMS_CMPLST_ERR_NUM = "ErrNum";
        private const String FMS_CMPLST_ERR_TIME = "ErrTime";
        private const String FMS_CMPLST_CFG_COMPTYPE = "CfgCompType";

        private const String FMS_LOGDIR = "log";
        private const String FMS_CFGDIR = "cfg";
        private const String FMS_WORKDIR = "work";
        private const String FMS_INDIR = "in";
        private const String FMS_OUTDIR = "out";
        private const String FMS_DUMPDIR = "dump";

        private const String FMS_CFG_EXTENSION = ".cfg";
        private const String FMS_CFG_LOCKEXT = ".lck";
        private const String FMS_CFG_UID = "uid.uid";
        private const String FMS_JOBFILE_EXT = ".fmj";

        /// <summary>
        /// Field names used in the controller exchange: MsgType carries the request type, and the
        /// reply reports Result (0 means success) and, on failure, ErrText.
        /// </summary>
        private const string FMS_MSG_TYPE = "MsgType";
        private const string FMS_MSG_RESULT = "Result";
        private const string FMS_MSG_ERRTEXT = "ErrText";

        /// <summary>
        /// Passed as the export alias to each CsSnfsClient that GetVoxProjectNames and
        /// GetVoxLanguageNames create.
        /// </summary>
        private const string FOAM_SNFS_ALIAS = "<SNFS_EXPORT_ALIAS>";


        /// <summary>
        /// Command codes for the cmd field of a configuration request. GetConfigurationFile sends
        /// FoamCfgCmdGet.
        /// </summary>
        private const int FoamCfgCmdGet = 0;
        private const int FoamCfgCmdSet = 1;
        private const int FoamCfgCmdLock = 2;
        private const int FoamCfgCmdUnlock = 3;
        private const int FoamCfgCmdDel = 4;
        private const int FoamCfgCmdEnum = 5;
        private const int FoamCfgStartNotify = 6;
        private const int FoamCfgStopNotify = 7;

        /// <summary>
        /// Field names of configuration requests and replies: cmd and name go out, while resp and
        /// the data sub-unit are read back in GetConfigurationFile and GetFmsrvCfgSets.
        /// </summary>
        private const String FOAM_CFG_CMD = "cmd";
        private const String FOAM_CFG_NAME = "name";
        private const String FOAM_CFG_DATA = "data";
        private const String FOAM_CFG_RESP = "resp";
        private const String FOAM_CFG_FILE = "file";
        private const String FOAM_CFG_FILE_NUM = "file_num";
        private const String FOAM_CFG_DIR = "dir";
        private const String FOAM_CFG_DIR_NUM = "dir_num";

        private const String FOAM_BCFG_MAIN_SERVER = "MainServer";
        private const String FOAM_BCFG_CTRL_PORT = "CtrlPort";
        private const String FOAM_BCFG_CFG_PORT = "CfgPort";
        private const String FOAM_BCFG_BASE_DIR = "BaseDir";
        private const String FOAM_BCFG_BIN_DIR = "BinDir";

        private const int FMS_DEF_CTRL_PORT = 3216;

        /// <summary>
        /// Registered component names. CFG, UID and SNFS are compared case-insensitively against
        /// each RegName in the controller's list.
        /// </summary>
        private const String FMS_COMP_STARTER = "Starter";
        private const String FMS_COMP_UID = "UID";
        private const String FMS_COMP_CFG = "CFG";
        private const String FMS_COMP_CTRL = "CTRL";
        private const String FMS_COMP_SENDREC = "SendRec";
        private const String FMS_COMP_INOUT = "InOut";
        private const String FMS_COMP_CONV = "Conv";
        private const String FMS_COMP_DIST = "Dist";
        private const String FMS_COMP_SPLIT = "Split";
        private const String FMS_COMP_SNFS = "SNFS";

        private const String FMS_CTRL_REGCOMP_REQ = "RegCompReq";
        private const String FMS_CTRL_REGCOMP_CONF = "RegCompConf";
        private const String FMS_CTRL_REGTYPE = "RegType";
        /// <summary>
        /// RegName and RegPort, together with RegComputer below, are the fields read from each
        /// component entry of the registration list.
        /// </summary>
        private const String FMS_CTRL_REGNAME = "RegName";
        private const String FMS_CTRL_REGPORT = "RegPort";
        private const String FMS_CTRL_REGINITCREDIT = "RegInitCredit";
        private const string FMS_CTRL_REG_ADDR_FMT_MAP = "RegAddrFmtMap";
        private const string FMS_CTRL_REG_ADDR_TYPE = "RegAddrType";
        private const string FMS_CTRL_REG_FMT_TYPE = "RegFmtType";
        private const string FMS_CTRL_REG_ADDR_RANGE_MAP = "RegAddrRangeMap";
        private const string FMS_CTRL_REG_ADDR_RANGE = "RegAddrRange";
        private const string FMS_CTRL_REG_CONV_CAPS = "ConvCaps";
        private const string FMS_CTRL_REG_CONV_FROM = "From";
        private const string FMS_CTRL_REG_CONV_TO = "To";

        private const String FMS_CTRL_REGCHG_REQ = "RegChgReq";
        private const String FMS_CTRL_REGCHG_CONF = "RegChgConf";
        private const String FMS_CTRL_SUBCOMP = "SubComponent";

        /// <summary>
        /// RegListReq is the MsgType sent to the controller, and every component in its reply is a
        /// sub-unit named RegListComp.
        /// </summary>
        private const String FMS_CTRL_REGLIST_REQ = "RegListReq";
        private const String FMS_CTRL_REGLIST_CONF = "RegListConf";
        private const String FMS_CTRL_REGLIST_FILTER = "RegListFilter";
        private const String FMS_CTRL_REGLIST_COMPONENT = "RegListComp";
        private const String FMS_CTRL_REGCOMPUTER = "RegComputer";

        /// <summary>
        /// Static host and port strings filled by CreateFoamInitStrings. They are shared by every
        /// caller, and each call overwrites only the entries whose component it finds in the list.
        /// </summary>
        private static string sCfgSvrPort;
        private static string sCfgSvrName;
        private static string sUIDSvrPort;
        private static string sUIDSvrName;
        /// <summary>
        /// Host and port used to build the CsSnfsClient in GetVoxProjectNames and
        /// GetVoxLanguageNames.
        /// </summary>
        private static string sSNFSServerName;
        private static string sSNFSServerPort;
        private static string sInfoServerName;
        private static string sInfoServerPort;
        private static string sVoiceServerName;
        private static string sVoiceServerPort;
        private static string sVoiceGwServerName;
        private static string sVoiceGwServerPort;
        /// <summary>
        /// Built as "tcp/&lt;port&gt;/&lt;host&gt;", e.g. port 5000 on host srv gives
        /// "tcp/5000/srv". It is only meaningful after CreateFoamInitStrings has found the info
        /// component.
        /// </summary>
        internal static string InfoConn { get { return "tcp/" + sInfoServerPort + "/" + sInfoServerName; } }
        /// <summary>
        /// Same format as InfoConn, built from the voice component's fields and used for the
        /// voice-server socket in GetUserInfo and SetUserInfo. When no voice component was ever
        /// found, both fields are null and C# concatenation yields "tcp//".
        /// </summary>
        internal static string VoiceConn { get { return "tcp/" + sVoiceServerPort + "/" + sVoiceServerName; } }

        #endregion


        #region Methods

        #region Initialization

        /// <summary>
        /// Asks the controller at arg_sCtrlName/arg_sCtrlPort for its list of registered components
        /// and stores the host and port of the CFG, UID and SNFS components, plus those of the
        /// named info, voice and voice gateway components. Throws ArgumentNullException when the
        /// controller name or port is null or empty. Returns false when the controller can't be
        /// reached or it reports an error.
        /// </summary>
        internal static bool CreateFoamInitStrings(string arg_sCtrlName, string arg_sCtrlPort, string arg_sInfoComp, string arg_sVoiceComp, string arg_sVoiceGwComp)
        {
            // Logging comes before validation, so a null argument is logged as an empty string
            // before the check below throws.
            if (OMClientAddin_Globals.g_log != null)
            {
                OMClientAddin_Globals.g_log.Log(Level.Verbose, $"CreateFoamInitStrings - Ctrl Server: {arg_sCtrlName ?? ""}");
                OMClientAddin_Globals.g_log.Log(Level.Verbose, $"CreateFoamInitStrings - Ctrl Port: {arg_sCtrlPort ?? ""}");
            }
            // The getters below report through error. Throughout this class, error == 0 after a
            // read is treated as the field being absent, and that decides which fallback is used.
            int error = 0, j = 0;
            // This check runs before any connection is made. Empty input throws instead of
            // returning false, which is why every caller wraps this call in try/catch.
            if (string.IsNullOrEmpty(arg_sCtrlPort) || string.IsNullOrEmpty(arg_sCtrlName))
            {
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Warning, "CreateFoamInitStrings - Ctrl Port or Server is Empty");
                }
                throw new ArgumentNullException();
            }

            // Get Controller registry
            CsFoamConnection ctrlSock = new CsFoamConnection("tcp/" + arg_sCtrlPort + "/" + arg_sCtrlName);
            // The controller address uses the same tcp/port/host form as InfoConn. A false isOk is
            // treated as a failed connect, and nothing has to be closed on that path.
            if (!ctrlSock.isOk())
            {
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Warning, "CreateFoamInitStrings: Connect to tcp/" + arg_sCtrlPort + "/" + arg_sCtrlName + " failed");
                }
                return false;
            }
            // From here on, every failure path disconnects the controller socket before it returns
            // false, so no path leaves the connection open.
            CsFoamDataUnit sendData = new CsFoamDataUnit(true);
            if (!sendData.isData())
            {
                ctrlSock.disconnectFromServer();
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "CreateFoamInitStrings - CantCreateDataUnit");
                }
                return false;
            }
            // The request carries only MsgType set to RegListReq. No filter field is added, so the
            // controller is asked for its whole list.
            if (!sendData.setString(FMS_MSG_TYPE, FMS_CTRL_REGLIST_REQ, 0))
            {
                ctrlSock.disconnectFromServer();
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "CreateFoamInitStrings - CantSetString");
                }
                return false;
            }
            // The unit is passed by ref because the same object is reused to receive the reply.
            if (!ctrlSock.sendData(ref sendData))
            {
                ctrlSock.disconnectFromServer();
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "CreateFoamInitStrings - CantSendData");
                }
                return false;
            }
            // The controller's reply is read back into sendData, so the request unit is reused for
            // the response.
            if (!ctrlSock.receiveDataTimeout(ref sendData, 60000))
            {
                ctrlSock.disconnectFromServer();
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "CreateFoamInitStrings - CantReceiveData");
                }
                return false;
            }
            // Result defaults to 1, so a reply without a Result field also counts as a failure.
            if (sendData.getULong(FMS_MSG_RESULT, 1U, ref error, 0) != 0U)
            {
                ctrlSock.disconnectFromServer();
                if (OMClientAddin_Globals.g_log != null)
                {
                    // ErrText is read with "Error" as its fallback, so the log always shows some
                    // text even when the controller sends none.
                    OMClientAddin_Globals.g_log.Log(Level.Exception, $"CreateFoamInitStrings - Error {sendData.getString(FMS_MSG_ERRTEXT, "Error", ref error, 0)}");
                }
                return false;
            }
            // The controller connection is closed before the list is parsed. Everything after this
            // works only on the received unit.
            ctrlSock.disconnectFromServer();

            // At this point the reply's Result was 0, and only the received unit is used from here
            // on.
            if (OMClientAddin_Globals.g_log != null)
            {
                OMClientAddin_Globals.g_log.Log(Level.Verbose, "CreateFoamInitStrings - Analyzing RegListReq");
            }
            // Walks RegListComp sub-units by index until getSubUnit fails. An empty list leaves
            // every static field unchanged and still returns true.
            j = 0;
            // One unit is created and refilled by getSubUnit for each index. The loop tries 0, 1,
            // 2 and so on and stops at the first index that getSubUnit can't supply.
            CsFoamDataUnit regListComp = new CsFoamDataUnit();
            while (sendData.getSubUnit(FMS_CTRL_REGLIST_COMPONENT, j, ref regListComp))
            {
                // An entry without a RegName gets "NONAME", which never equals CFG, UID or SNFS.
                // It matches an info or voice name only when the caller passes that same text in
                // any letter case.
                string sRegName = regListComp.getString(FMS_CTRL_REGNAME, "NONAME", ref error, 0);
                // Names are matched case-insensitively. A component that isn't listed keeps
                // whatever host and port an earlier call stored.
                if (sRegName.ToLower().CompareTo(FMS_COMP_CFG.ToLower()) == 0)
                {
                    // A missing RegComputer falls back to the controller's name, so such a
                    // component is assumed to run on the controller's host.
                    sCfgSvrName = regListComp.getString(FMS_CTRL_REGCOMPUTER, arg_sCtrlName, ref error, 0);
                    // A loopback or any-address registration is only reachable on the server
                    // itself, so the controller's own name is used instead. Only the CFG entry
                    // gets this substitution.
                    if (sCfgSvrName.CompareTo("127.0.0.1") == 0 || sCfgSvrName.CompareTo("0.0.0.0") == 0)
                    {
                        sCfgSvrName = arg_sCtrlName;
                    }
                    // A missing port reads as 0 and is stored as the string "0".
                    sCfgSvrPort = regListComp.getUShort(FMS_CTRL_REGPORT, 0, ref error, 0).ToString();
                }
                // The checks are separate ifs, not else-ifs, so one entry can fill several
                // targets. With arg_sInfoComp "snfs", the SNFS entry also becomes the info
                // component.
                if (sRegName.ToLower().CompareTo(FMS_COMP_UID.ToLower()) == 0)
                {
                    sUIDSvrName = regListComp.getString(FMS_CTRL_REGCOMPUTER, arg_sCtrlName, ref error, 0);
                    sUIDSvrPort = regListComp.getUShort(FMS_CTRL_REGPORT, 0, ref error, 0).ToString();
                }
                // The SNFS host and port found here are what the two directory-listing methods
                // connect to.
                if (sRegName.ToLower().CompareTo(FMS_COMP_SNFS.ToLower()) == 0)
                {
                    sSNFSServerName = regListComp.getString(FMS_CTRL_REGCOMPUTER, arg_sCtrlName, ref error, 0);
                    sSNFSServerPort = regListComp.getUShort(FMS_CTRL_REGPORT, 0, ref error, 0).ToString();
                }
                // An empty or null component name means the caller doesn't need that component,
                // and it is skipped.
                if (!string.IsNullOrEmpty(arg_sInfoComp) && sRegName.ToLower().CompareTo(arg_sInfoComp.ToLower()) == 0)
                {
                    sInfoServerName = regListComp.getString(FMS_CTRL_REGCOMPUTER, arg_sCtrlName, ref error, 0);
                    // The port is first read at index 1. When that read reports error == 0, it is
                    // read again at index 0. With port entries {4000, 4001} this yields "4000";
                    // with only {4000} the index 1 read falls back and the result is also "4000".
                    sInfoServerPort = regListComp.getUShort(FMS_CTRL_REGPORT, 0, ref error, 1).ToString();
                    if (error == 0)
                    {
                        sInfoServerPort = regListComp.getUShort(FMS_CTRL_REGPORT, 0, ref error, 0).ToString();
                    }
                }
                // Same host lookup and index-1-then-index-0 port read as for the info component.
                if (!string.IsNullOrEmpty(arg_sVoiceComp) && sRegName.ToLower().CompareTo(arg_sVoiceComp.ToLower()) == 0)
                {
                    sVoiceServerName = regListComp.getString(FMS_CTRL_REGCOMPUTER, arg_sCtrlName, ref error, 0);
                    sVoiceServerPort = regListComp.getUShort(FMS_CTRL_REGPORT, 0, ref error, 1).ToString();
                    if (error == 0)
                    {
                        sVoiceServerPort = regListComp.getUShort(FMS_CTRL_REGPORT, 0, ref error, 0).ToString();
                    }
                }
                // The voice gateway host and port are stored like the others, but the shown code
                // builds no connection string from them.
                if (!string.IsNullOrEmpty(arg_sVoiceGwComp) && sRegName.ToLower().CompareTo(arg_sVoiceGwComp.ToLower()) == 0)
                {
                    sVoiceGwServerName = regListComp.getString(FMS_CTRL_REGCOMPUTER, arg_sCtrlName, ref error, 0);
                    sVoiceGwServerPort = regListComp.getUShort(FMS_CTRL_REGPORT, 0, ref error, 1).ToString();
                    if (error == 0)
                    {
                        sVoiceGwServerPort = regListComp.getUShort(FMS_CTRL_REGPORT, 0, ref error, 0).ToString();
                    }
                }
                // The next index is tried. The loop ends only when getSubUnit returns false, and
                // no count is read beforehand.
                j++;
            }
            // True means the list was read. It doesn't mean the named components were in it: their
            // fields may be null or still hold values from an earlier call.
            return true;
        }

        #endregion

        #region Connections

        /// <summary>
        /// Sends a "get" command for arg_sCfgFile over an open configuration connection and
        /// receives the file into arg_oTargetData. The target unit is created when it is null. On a
        /// send or receive failure the connection is disconnected. It is left open when the server
        /// answers with a nonzero resp, and the caller still owns it.
        /// </summary>
        internal static bool GetConfigurationFile(ref CsFoamConnection arg_oConn, ref CsFoamDataUnit arg_oTargetData, string arg_sCfgFile)
        {
            int error = 0;

            // Either failed precondition returns false without creating a request, touching
            // arg_oTargetData or closing the connection.
            if (!arg_oConn.isOk() || string.IsNullOrEmpty(arg_sCfgFile))
            {
                return false;
            }

            //Get Cfg File
            CsFoamDataUnit oDataUnit = new CsFoamDataUnit(true);
            // When the request unit can't be created, the method falls through to the final false
            // and leaves the connection as it was.
            if (oDataUnit.isData())
            {
                // The request holds cmd set to FoamCfgCmdGet and name set to the file name exactly
                // as given; GetFmsrvCfgSets passes "voiceclient".
                oDataUnit.setLong(FOAM_CFG_CMD, FoamCfgCmdGet, 0);
                oDataUnit.setString(FOAM_CFG_NAME, arg_sCfgFile, 0);
                // A unit is created only when the caller passed null. Because the parameter is by
                // ref, the caller then sees the new unit holding the reply.
                if (arg_oTargetData == null)
                {
                    arg_oTargetData = new CsFoamDataUnit();
                }
                if (!arg_oConn.sendData(ref oDataUnit))
                {
                    arg_oConn.disconnectFromServer();
                    return false;
                }

                // This receive takes no timeout argument, unlike the other requests in this class.
                // A failed receive closes the connection before returning.
                if (!arg_oConn.receiveData(arg_oTargetData))
                {
                    arg_oConn.disconnectFromServer();
                    return false;
                }
                // resp defaults to 1, so a reply without resp is treated as a failure.
                if (arg_oTargetData.getLong(FOAM_CFG_RESP, 1, ref error, 0) != 0)
                {
                    return false;
                }
                // On true the whole reply, including its data sub-unit, is in arg_oTargetData and
                // the connection is still open for the caller to close.
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Resolves the user's id on the info server, then loads the phone, fax and SMS numbers
        /// and, when a voicebox number is known, the voicemail settings from the voice server.
        /// Returns true only when the voicemail settings were read. Fetching the info alone still
        /// ends in false.
        /// </summary>
        internal static bool GetUserInfo()
        {
            // This try covers only the component lookup and CreateFoamInitStrings. The
            // ArgumentNullException thrown for an empty server or port ends here as false.
            try
            {
                // The components come from the configuration set only when no info component is
                // configured yet and a set name is given. Once a set has been applied,
                // FmsrvInfoComp is filled and later calls skip this lookup.
                if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvInfoComp) 
                 && !string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvCfgSet))
                {
                    if (OMClientAddin_Globals.g_log != null)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Verbose, "GetUserInfo: Get ConfigurationSets for Connection to Messaging Server");
                    }
                    try
                    {
                        // GetFmsrvCfgSets calls CreateFoamInitStrings itself with null names, so
                        // on this path the controller is queried twice: once for the CFG component
                        // and again below for info and voice.
                        Dictionary<string, Dictionary<string, string>> cfgSets = GetFmsrvCfgSets(OMClientAddin_Globals.g_Settings.FmsrvServer, OMClientAddin_Globals.g_Settings.FmsrvPort);
                        // A null result means the file couldn't be read. The component names then
                        // stay as they were, and CreateFoamInitStrings below runs with them.
                        if (cfgSets != null)
                        {
                            Dictionary<string, string> compSet = null;
                            // When the set is found, all three component names are overwritten.
                            // GetFmsrvCfgSets stores every key with an empty default, so a value
                            // missing from the file arrives here as "" rather than null.
                            if (cfgSets.TryGetValue(OMClientAddin_Globals.g_Settings.FmsrvCfgSet, out compSet))
                            {
                                string sComp;
                                if (compSet.TryGetValue("InfoComp", out sComp))
                                {
                                    // When the set's InfoComp is "", FmsrvInfoComp stays empty, so
                                    // the configuration lookup runs again on the next call.
                                    OMClientAddin_Globals.g_Settings.FmsrvInfoComp = sComp;
                                }
                                else
                                {
                                    OMClientAddin_Globals.g_Settings.FmsrvInfoComp = null;
                                }
                                if (compSet.TryGetValue("VoiceComp", out sComp))
                                {
                                    OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = sComp;
                                }
                                else
                                {
                                    OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = null;
                                }
                                if (compSet.TryGetValue("VoiceGW", out sComp))
                                {
                                    OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = sComp;
                                }
                                else
                                {
                                    OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = null;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // This inner catch returns false itself, so exceptions thrown while
                        // reading the sets never reach the outer catch.
                        if (OMClientAddin_Globals.g_log != null)
                        {
                            OMClientAddin_Globals.g_log.Log(Level.Exception, $"GetUserInfo: Can't get ConfigurationSets for Connection to Messaging Server\n{ex.Message}\n{ex.InnerException}\n{ex.StackTrace}\n{ex.Source}");
                        }
                        return false;
                    }
                }
                // Must run before InfoConn and VoiceConn are used, because it fills the static
                // host and port fields they are built from.
                if (!CreateFoamInitStrings(OMClientAddin_Globals.g_Settings.FmsrvServer, OMClientAddin_Globals.g_Settings.FmsrvPort, OMClientAddin_Globals.g_Settings.FmsrvInfoComp, OMClientAddin_Globals.g_Settings.FmsrvVoiceComp, OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp))
                {
                    // A false return means the controller couldn't be reached or reported an
                    // error. Nothing user-related has been sent yet.
                    if (OMClientAddin_Globals.g_log != null)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Exception, "GetUserInfo: Can't get Connection to Messaging Server\n");
                    }
                    return false;
                }
            }
            catch (Exception exc)
            {
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, $"GetUserInfo: Can't get Connection to Messaging Server:\n{exc.Message}\n{exc.InnerException}\n{exc.StackTrace}\n{exc.Source}");
                }
                return false;
            }

            //Get User Info
            var sUserId = OMClientAddin_Globals.g_Settings.UserName;
            // The login name is the starting id, and GetUserId may replace it below. From here on
            // no exception handler wraps the code.
            var outputData = new CsFoamDataUnit(true);
            if (outputData.isData())
            {
                // The lookup asks the info server, through the rpcinfo message type, for the id
                // that belongs to this login name.
                outputData.setString("Command", "GetUserId");
                outputData.setString("MessageType", "rpcinfo");
                outputData.setString("QueryString", sUserId);
                outputData.setString("QueryType", "login");
                // InfoConn is read here, after CreateFoamInitStrings filled the info fields. One
                // connection carries both requests and is closed after them on every path.
                CsFoamConnection iSocket = new CsFoamConnection(InfoConn);
                if (iSocket.isOk())
                {
                    if (OMClientAddin_Globals.g_log != null)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Debug, $"GetUserInfo: send GetUserId to InfoServer '{InfoConn}' '{outputData.DumpBuf()}'");
                    }
                    if (iSocket.sendData(ref outputData))
                    {
                        var inputData = new CsFoamDataUnit();
                        // The same timeout value is used for every info and voice request in this
                        // class; only the controller request uses a larger one.
                        if (iSocket.receiveDataTimeout(ref inputData, 10))
                        {
                            if (OMClientAddin_Globals.g_log != null)
                            {
                                OMClientAddin_Globals.g_log.Log(Level.Debug, $"GetUserInfo: receive GetUserId '{inputData.DumpBuf()}'");
                            }
                            int error = 0;
                            // The status comes from Status when present and from Result otherwise.
                            // A reply carrying neither counts as failed.
                            var status = inputData.getLong("Status", -1, ref error, 0);
                            // Status is absent, so Result is tried instead.
                            if (error == 0)
                            {
                                status = inputData.getLong(FMS_MSG_RESULT, -1, ref error, 0);
                            }
                            // A failed GetUserId is only logged. The flow continues with the login
                            // name as the id.
                            if ((status != 0) || (error == 0))
                            {
                                if (OMClientAddin_Globals.g_log != null)
                                {
                                    OMClientAddin_Globals.g_log.Log(Level.Exception, $"GetUserInfo: GetUserId failed --> trying Username '{sUserId}' as Id");
                                }
                            }
                            // The fallback passed here is the current id. An absent or empty
                            // UserId resets it to the login name.
                            sUserId = inputData.getString("UserId", sUserId, ref error, 0);
                            // Two cases end up with the login name. A reply without UserId returns
                            // the current id with error 0, and a reply with UserId "" is caught by
                            // the empty check.
                            if ((error == 0) || string.IsNullOrEmpty(sUserId))
                            {
                                sUserId = OMClientAddin_Globals.g_Settings.UserName;
                                if (OMClientAddin_Globals.g_log != null)
                                {
                                    OMClientAddin_Globals.g_log.Log(Level.Exception, $"GetUserInfo: GetUserId failed --> trying Username '{sUserId}' as Id");
                                }
                            }
                            // GetUserInfo goes over the same info-server connection that GetUserId
                            // used.
                            var fData = new CsFoamDataUnit(true);
                            // When this unit can't be created, no info request is sent, but the
                            // socket is still closed and the voice step below still runs.
                            if (fData.isData())
                            {
                                // The second request uses the resolved id rather than the login
                                // name, unless the lookup above fell back to it.
                                fData.setString("Command", "GetUserInfo");
                                fData.setString("MessageType", "rpcinfo");
                                fData.setString("UserId", sUserId);
                                if (OMClientAddin_Globals.g_log != null)
                                {
                                    OMClientAddin_Globals.g_log.Log(Level.Debug, $"GetUserInfo: send GetUserInfo to InfoServer '{InfoConn}' '{fData.DumpBuf()}'");
                                }
                                if (iSocket.sendData(ref fData))
                                {
                                    var otherData = new CsFoamDataUnit();
                                    if (iSocket.receiveDataTimeout(ref otherData, 10))
                                    {
                                        if (OMClientAddin_Globals.g_log != null)
                                        {
                                            OMClientAddin_Globals.g_log.Log(Level.Debug, $"GetUserInfo: receive GetUserInfo '{otherData.DumpBuf()}'");
                                        }
                                        // The same rule as for GetUserId: Status, then Result, and
                                        // a reply with neither counts as failed.
                                        status = otherData.getLong("Status", -1, ref error, 0);
                                        if (error == 0)
                                        {
                                            status = otherData.getLong(FMS_MSG_RESULT, -1, ref error, 0);
                                        }
                                        // A failed info reply is only logged. The settings are not
                                        // changed, and the voice step below still runs with
                                        // whatever VoxNumber already holds.
                                        if ((status != 0) || (error == 0))
                                        {
                                            if (OMClientAddin_Globals.g_log != null)
                                            {
                                                OMClientAddin_Globals.g_log.Log(Level.Exception, $"GetUserInfo: GetUserInfo failed with rc='{status}'");
                                            }
                                        }
                                        else
                                        {
                                            if (OMClientAddin_Globals.g_log != null)
                                            {
                                                OMClientAddin_Globals.g_log.Log(Level.Info, $"GetUserInfo: GetUserInfo with UserId '{sUserId}' succeeded");
                                            }
                                            // Each field falls back to the value already in the
                                            // settings, so absent fields keep their previous
                                            // values.
                                            OMClientAddin_Globals.g_Settings.VoxPhoneNumber = otherData.getString("CtiPhone", OMClientAddin_Globals.g_Settings.VoxPhoneNumber, ref error, 0);
                                            OMClientAddin_Globals.g_Settings.VoxToMyPhoneMsn = otherData.getString("ToMyPhoneOAD", OMClientAddin_Globals.g_Settings.VoxToMyPhoneMsn, ref error, 0);
                                            // When no ToMyPhoneOAD is given, CtiOad is used, and
                                            // an empty string when that is missing too.
                                            if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxToMyPhoneMsn))
                                            {
                                                // Both fields missing: VoxToMyPhoneMsn becomes "",
                                                // even when the settings held a value before.
                                                OMClientAddin_Globals.g_Settings.VoxToMyPhoneMsn = otherData.getString("CtiOad", "", ref error, 0);
                                            }
                                            // Both spellings are accepted: "Voicebox" first, then
                                            // "VoiceBox" when the first is absent. VoxNumber ends
                                            // up "" when neither exists, which skips the
                                            // voice-server step below.
                                            OMClientAddin_Globals.g_Settings.VoxNumber = otherData.getString("Voicebox", "", ref error, 0);
                                            // Voicebox was absent, so the capitalised spelling is
                                            // read instead.
                                            if (error == 0)
                                            {
                                                OMClientAddin_Globals.g_Settings.VoxNumber = otherData.getString("VoiceBox", "", ref error, 0);
                                            }
                                            // MWI number, fax number and SMS number each keep
                                            // their previous setting when the reply omits them.
                                            OMClientAddin_Globals.g_Settings.VoxMwi = otherData.getString("MwiPhoneNumber", OMClientAddin_Globals.g_Settings.VoxMwi, ref error, 0);
                                            OMClientAddin_Globals.g_Settings.FaxNumber = otherData.getString("FaxNumber", OMClientAddin_Globals.g_Settings.FaxNumber, ref error, 0);
                                            OMClientAddin_Globals.g_Settings.SmsNumber = otherData.getString("SmsNumber", OMClientAddin_Globals.g_Settings.SmsNumber, ref error, 0);
                                            // MaxSmsParts is read as a long with the current
                                            // setting as its fallback.
                                            OMClientAddin_Globals.g_Settings.SmsMaxParts = otherData.getLong("MaxSmsParts", OMClientAddin_Globals.g_Settings.SmsMaxParts, ref error, 0);
                                        }
                                    }
                                    else
                                    {
                                        if (OMClientAddin_Globals.g_log != null)
                                        {
                                            OMClientAddin_Globals.g_log.Log(Level.Exception, "GetUserInfo: can't receive UserInfo");
                                        }
                                    }
                                }
                                else
                                {
                                    if (OMClientAddin_Globals.g_log != null)
                                    {
                                        OMClientAddin_Globals.g_log.Log(Level.Exception, "GetUserInfo: can't send UserInfo request");
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (OMClientAddin_Globals.g_log != null)
                            {
                                OMClientAddin_Globals.g_log.Log(Level.Exception, "GetUserInfo: can't receive UserId");
                            }
                        }
                    }
                    else
                    {
                        if (OMClientAddin_Globals.g_log != null)
                        {
                            OMClientAddin_Globals.g_log.Log(Level.Exception, "GetUserInfo: can't send UserId request");
                        }
                    }
                    // Every path that follows a successful connect falls through to this
                    // disconnect, whether the exchanges succeeded or failed.
                    iSocket.disconnectFromServer();
                }
                else
                {
                    if (OMClientAddin_Globals.g_log != null)
                    {
                        // Connecting failed, for example because InfoConn is "tcp//" when no info
                        // component was found. The method still goes on to the voice step.
                        OMClientAddin_Globals.g_log.Log(Level.Exception, $"GetUserInfo:  can't connect to Infoserver {InfoConn}");
                    }
                }
            }

            // Voicemail settings are only requested for a user who has a voicebox address.
            if (!string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxNumber))
            {
                // VoxNumber comes from the info reply above or, when that step failed or was
                // skipped, from the value already in the settings. The request is sent in either
                // case.
                var fData = new CsFoamDataUnit(true);
                if (fData.isData())
                {
                    // Fixed header of a voice-client call. SetUserInfo sends the same header with
                    // SetMSXUserProps in place of GetMSXUserProps.
                    fData.setString("MessageType", "MSXVoiceClient");
                    fData.setString("Function", "MSXClientCall");
                    fData.setString("ClientFunction", "GetMSXUserProps");
                    // The voice gateway component name travels in the field "VoiceConn". It is
                    // separate from the VoiceConn connection string used for the socket.
                    fData.setString("VoiceComp", OMClientAddin_Globals.g_Settings.FmsrvVoiceComp);
                    fData.setString("VoiceConn", OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp);

                    // VoiceAddress names the mailbox whose properties are read.
                    fData.setString("VoiceAddress", OMClientAddin_Globals.g_Settings.VoxNumber);

                    // VoiceConn is built from the voice component's static fields. When the
                    // configured voice component wasn't found, they hold values from an earlier
                    // call or null.
                    var vSocket = new CsFoamConnection(VoiceConn);
                    if (vSocket.isOk())
                    {
                        if (OMClientAddin_Globals.g_log != null)
                        {
                            OMClientAddin_Globals.g_log.Log(Level.Debug, $"GetUserInfo: send GetMsxUserInfo to VoiceServer '{VoiceConn}' '{fData.DumpBuf()}'");
                        }
                        if (vSocket.sendData(ref fData))
                        {
                            var otherData = new CsFoamDataUnit();
                            if (vSocket.receiveDataTimeout(ref otherData, 10))
                            {
                                // The socket is closed before parsing, so the success and failure
                                // returns that follow need no further cleanup.
                                vSocket.disconnectFromServer();
                                int error = 0;
                                int result = 0;
                                if (OMClientAddin_Globals.g_log != null)
                                {
                                    OMClientAddin_Globals.g_log.Log(Level.Debug, "GetUserInfo: receive GetMsxUserInfo");
                                }
                                // The voice server reports success as ProcessFoamJob == 0. A reply
                                // without that field is also treated as a failure.
                                result = otherData.getLong("ProcessFoamJob", -1, ref error, 0);
                                if ((result != 0) || (error == 0))
                                {
                                    if (OMClientAddin_Globals.g_log != null)
                                    {
                                        // The server's Error text is read with "" as fallback,
                                        // only to add it to the log line.
                                        OMClientAddin_Globals.g_log.Log(Level.Exception, $"GetUserInfo: GetMsxUserInfo failed with rc='{result}' {otherData.getString("Error", "", ref error, 0)}");
                                    }
                                    return false;
                                }
                                // The allowed numbers are always replaced by exactly three
                                // entries, with "" for any that are missing. SetUserInfo writes
                                // back the same three slots.
                                OMClientAddin_Globals.g_Settings.VoxAllowed = new StringCollection();
                                OMClientAddin_Globals.g_Settings.VoxAllowed.Add(otherData.getString("AllowedNumber_1", "", ref error, 0));
                                OMClientAddin_Globals.g_Settings.VoxAllowed.Add(otherData.getString("AllowedNumber_2", "", ref error, 0));
                                OMClientAddin_Globals.g_Settings.VoxAllowed.Add(otherData.getString("AllowedNumber_3", "", ref error, 0));
                                // PIN, script, call logging, reporting flags, MWI mode,
                                // to-my-phone number and audio language each keep their current
                                // setting when the reply omits them.
                                OMClientAddin_Globals.g_Settings.VoxPin = otherData.getString("User_Pin", OMClientAddin_Globals.g_Settings.VoxPin, ref error, 0);
                                OMClientAddin_Globals.g_Settings.VoxProject = otherData.getString("User_Script", OMClientAddin_Globals.g_Settings.VoxProject, ref error, 0);
                                OMClientAddin_Globals.g_Settings.VoxLogCall = otherData.getString("User_Log_Call", OMClientAddin_Globals.g_Settings.VoxLogCall, ref error, 0);
                                OMClientAddin_Globals.g_Settings.VoxCallerNumberReporting = otherData.getString("User_EnableCallerNumberReporting", OMClientAddin_Globals.g_Settings.VoxCallerNumberReporting, ref error, 0);
                                OMClientAddin_Globals.g_Settings.VoxEnableCalendarReporting = otherData.getString("User_EnableCalendarReporting", OMClientAddin_Globals.g_Settings.VoxEnableCalendarReporting, ref error, 0);
                                OMClientAddin_Globals.g_Settings.VoxMwiMode = otherData.getString("User_MWI", OMClientAddin_Globals.g_Settings.VoxMwiMode, ref error, 0);
                                OMClientAddin_Globals.g_Settings.VoxToMyPhone = otherData.getString("User_ToMyPhoneNumber", OMClientAddin_Globals.g_Settings.VoxToMyPhone, ref error, 0);
                                OMClientAddin_Globals.g_Settings.VoxLanguage = otherData.getString("User_Audio", OMClientAddin_Globals.g_Settings.VoxLanguage, ref error, 0);
                                // This is the only path that returns true, and it is reached only
                                // after the voice server reports ProcessFoamJob == 0.
                                return true;
                            }
                            // Reached when the receive fails. The code then falls through to the
                            // disconnect below.
                            if (OMClientAddin_Globals.g_log != null)
                            {
                                OMClientAddin_Globals.g_log.Log(Level.Warning, "GetUserInfo: can't receive GetMsxUserInfo Result");
                            }
                        }
                        else
                        {
                            if (OMClientAddin_Globals.g_log != null)
                            {
                                OMClientAddin_Globals.g_log.Log(Level.Exception, "GetUserInfo: can't send SetUserInfo request");
                            }
                        }
                        // Closes the socket on the send and receive failure paths. The successful
                        // receive already closed it.
                        vSocket.disconnectFromServer();
                    }
                    else
                    {
                        if (OMClientAddin_Globals.g_log != null)
                        {
                            OMClientAddin_Globals.g_log.Log(Level.Exception, $"GetUserInfo:  can't connect to VoiceServer {VoiceConn}");
                        }
                    }
                }
            }
            // Reached when VoxNumber is empty, the request unit can't be created or the voice
            // exchange fails. Settings written by the info step are kept.
            return false;
        }

        /// <summary>
        /// Writes the voicemail settings held in g_Settings to the voice server for the current
        /// VoxNumber. The component lookup is the same as in GetUserInfo. Returns true only when
        /// the server answers with ProcessFoamJob == 0.
        /// </summary>
        internal static bool SetUserInfo()
        {
            // The lookup and CreateFoamInitStrings call match GetUserInfo's, so VoiceConn reflects
            // the current settings before anything is written.
            try
            {
                if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvInfoComp)
                 && !string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvCfgSet))
                {
                    if (OMClientAddin_Globals.g_log != null)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Verbose, "SetUserInfo: Get ConfigurationSets for Connection to Messaging Server");
                    }
                    try
                    {
                        // As in GetUserInfo, this also queries the controller once for the CFG
                        // component before the main lookup below.
                        Dictionary<string, Dictionary<string, string>> cfgSets = GetFmsrvCfgSets(OMClientAddin_Globals.g_Settings.FmsrvServer, OMClientAddin_Globals.g_Settings.FmsrvPort);
                        if (cfgSets != null)
                        {
                            Dictionary<string, string> compSet = null;
                            // An unknown set name leaves all three component names unchanged.
                            if (cfgSets.TryGetValue(OMClientAddin_Globals.g_Settings.FmsrvCfgSet, out compSet))
                            {
                                string sComp;
                                if (compSet.TryGetValue("InfoComp", out sComp))
                                {
                                    OMClientAddin_Globals.g_Settings.FmsrvInfoComp = sComp;
                                }
                                else
                                {
                                    OMClientAddin_Globals.g_Settings.FmsrvInfoComp = null;
                                }
                                if (compSet.TryGetValue("VoiceComp", out sComp))
                                {
                                    OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = sComp;
                                }
                                else
                                {
                                    OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = null;
                                }
                                if (compSet.TryGetValue("VoiceGW", out sComp))
                                {
                                    OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = sComp;
                                }
                                else
                                {
                                    OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = null;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (OMClientAddin_Globals.g_log != null)
                        {
                            OMClientAddin_Globals.g_log.Log(Level.Exception, $"SetUserInfo: Can't get ConfigurationSets for Connection to Messaging Server\n{ex.Message}\n{ex.InnerException}\n{ex.StackTrace}\n{ex.Source}");
                        }
                        return false;
                    }
                }
                // This must succeed before VoiceConn is used below. Failure returns false without
                // sending anything.
                if (!CreateFoamInitStrings(OMClientAddin_Globals.g_Settings.FmsrvServer, OMClientAddin_Globals.g_Settings.FmsrvPort, OMClientAddin_Globals.g_Settings.FmsrvInfoComp, OMClientAddin_Globals.g_Settings.FmsrvVoiceComp, OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp))
                {
                    if (OMClientAddin_Globals.g_log != null)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Exception, "SetUserInfo: Can't get Connection to Messaging Server\n");
                    }
                    return false;
                }
            }
            catch (Exception exc)
            {
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, $"SetUserInfo: Can't get Connection to Messaging Server\n{exc.Message}\n{exc.InnerException}\n{exc.StackTrace}\n{exc.Source}");
                }
                return false;
            }
            //Set User Info
            CsFoamDataUnit outputData = new CsFoamDataUnit(true);
            // When the unit can't be created, no request is sent and the method returns false.
            if (outputData.isData())
            {
                // The same header as the read in GetUserInfo, with SetMSXUserProps as the client
                // function.
                outputData.setString("MessageType", "MSXVoiceClient");
                outputData.setString("Function", "MSXClientCall");
                outputData.setString("ClientFunction", "SetMSXUserProps");
                outputData.setString("VoiceComp", OMClientAddin_Globals.g_Settings.FmsrvVoiceComp);
                outputData.setString("VoiceConn", OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp);

                // VoxNumber is sent as held in the settings. GetUserInfo fills it from the info
                // server's Voicebox field.
                outputData.setString("VoiceAddress", OMClientAddin_Globals.g_Settings.VoxNumber);
                // Exactly three AllowedNumber fields are always sent. Slots beyond the
                // collection's count are sent as "" so the server sees all three.
                if (OMClientAddin_Globals.g_Settings.VoxAllowed.Count>0)
                {
                    outputData.setString("AllowedNumber_1", OMClientAddin_Globals.g_Settings.VoxAllowed[0]);
                }
                else
                {
                    outputData.setString("AllowedNumber_1", "");
                }
                // With VoxAllowed holding {"111"}, the three fields become "111", "" and "".
                // Entries past the third are not sent.
                if (OMClientAddin_Globals.g_Settings.VoxAllowed.Count > 1)
                {
                    outputData.setString("AllowedNumber_2", OMClientAddin_Globals.g_Settings.VoxAllowed[1]);
                }
                else
                {
                    outputData.setString("AllowedNumber_2", "");
                }
                if (OMClientAddin_Globals.g_Settings.VoxAllowed.Count > 2)
                {
                    outputData.setString("AllowedNumber_3", OMClientAddin_Globals.g_Settings.VoxAllowed[2]);
                }
                else
                {
                    outputData.setString("AllowedNumber_3", "");
                }
                // The PIN is sent as it is, even when blank.
                outputData.setString("User_Pin", OMClientAddin_Globals.g_Settings.VoxPin);
                // A blank or whitespace value is sent as the marker "~D" instead of an empty
                // string. PIN and ToMyPhoneNumber are sent as they are.
                outputData.setString("User_Log_Call", string.IsNullOrWhiteSpace(OMClientAddin_Globals.g_Settings.VoxLogCall) ? "~D" : OMClientAddin_Globals.g_Settings.VoxLogCall);
                outputData.setString("User_EnableCallerNumberReporting", string.IsNullOrWhiteSpace(OMClientAddin_Globals.g_Settings.VoxCallerNumberReporting) ? "~D" : OMClientAddin_Globals.g_Settings.VoxCallerNumberReporting);
                outputData.setString("User_EnableCalendarReporting", string.IsNullOrWhiteSpace(OMClientAddin_Globals.g_Settings.VoxEnableCalendarReporting) ? "~D" : OMClientAddin_Globals.g_Settings.VoxEnableCalendarReporting);
                outputData.setString("User_MWI", string.IsNullOrWhiteSpace(OMClientAddin_Globals.g_Settings.VoxMwiMode) ? "~D" : OMClientAddin_Globals.g_Settings.VoxMwiMode);
                // The to-my-phone number is sent as it is, without the "~D" substitution.
                outputData.setString("User_ToMyPhoneNumber", OMClientAddin_Globals.g_Settings.VoxToMyPhone);

                // The socket address comes from the voice fields that CreateFoamInitStrings just
                // refreshed.
                var vSocket = new CsFoamConnection(VoiceConn);
                if (vSocket.isOk())
                {
                    if (OMClientAddin_Globals.g_log != null)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Debug, $"SetUserInfo: send SetMSXUserProps to VoiceServer '{VoiceConn}'");
                    }
                    if (vSocket.sendData(ref outputData))
                    {
                        var inputData = new CsFoamDataUnit();
                        // Only a received reply can lead to true. Send or receive failures fall
                        // through to the disconnect and to false.
                        if (vSocket.receiveDataTimeout(ref inputData, 10))
                        {
                            // The socket is closed first, so both returns below leave no
                            // connection open.
                            vSocket.disconnectFromServer();
                            int error = 0;
                            int result = 0;
                            if (OMClientAddin_Globals.g_log != null)
                            {
                                OMClientAddin_Globals.g_log.Log(Level.Debug, $"SetUserInfo: receive SetMSXUserProps '{inputData.DumpBuf()}'");
                            }
                            // Success is ProcessFoamJob == 0 with the field present, the same rule
                            // the read uses.
                            result = inputData.getLong("ProcessFoamJob", -1, ref error, 0);
                            if ((result != 0) || (error == 0))
                            {
                                if (OMClientAddin_Globals.g_log != null)
                                {
                                    OMClientAddin_Globals.g_log.Log(Level.Exception, $"SetUserInfo: SetMSXUserProps failed with rc='{result}' {inputData.getString("Error", "", ref error, 0)}");
                                }
                                return false;
                            }
                            // The server accepted the write. The shown code reads nothing else
                            // from the reply.
                            return true;
                        }
                        else
                        {
                            if (OMClientAddin_Globals.g_log != null)
                            {
                                OMClientAddin_Globals.g_log.Log(Level.Warning, "SetUserInfo: can't receive SetMSXUserProps Result");
                            }
                        }
                    }
                    else
                    {
                        if (OMClientAddin_Globals.g_log != null)
                        {
                            OMClientAddin_Globals.g_log.Log(Level.Exception, "SetUserInfo: can't send SetMSXUserProps request");
                        }
                    }
                    // Closes the socket after a send or receive failure.
                    vSocket.disconnectFromServer();
                }
                else
                {
                    if (OMClientAddin_Globals.g_log != null)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Exception, $"SetUserInfo:  can't connect to VoiceServer {VoiceConn}");
                    }
                }
            }
            // Reached on any failure that isn't logged as a rejected write by the server.
            return false;
        }


        /// <summary>
        /// Reads the "voiceclient" configuration file and returns its configuration sets, keyed by
        /// set name. Each set maps the ten component keys below to a name, with "" for missing
        /// ones. Returns null when the server, the CFG component or the file can't be reached.
        /// </summary>
        internal static Dictionary<string, Dictionary<string, string>> GetFmsrvCfgSets(string arg_sServer, string arg_sPort)
        {
            // This try covers only CreateFoamInitStrings, so an empty server or port ends as a
            // null result instead of an exception.
            try
            {
                // Passing null component names refreshes only the CFG, UID and SNFS entries and
                // leaves the info and voice fields as they were.
                if (!CreateFoamInitStrings(arg_sServer, arg_sPort, null, null, null))
                {
                    // CsFec.GetErrorString adds the library's last error text to the log line.
                    if (OMClientAddin_Globals.g_log != null)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Exception, $"GetFmsrvCfgSets: Can't get Connection to Messaging Server tcp/{arg_sPort}/{arg_sServer}  {CsFec.GetErrorString()}\n");
                    }
                    return null;
                }
            }
            catch (Exception exc)
            {
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, $"GetFmsrvCfgSets: Can't get Connection to Messaging Server:\n{exc.Message}\n{exc.InnerException}\n{exc.StackTrace}\n{exc.Source}");
                }
                return null;
            }

            // The CFG host and port come from the call above. When the controller listed no CFG
            // component, they hold earlier values or null, giving "tcp//", and isOk decides.
            CsFoamConnection cSocket = new CsFoamConnection("tcp/" + sCfgSvrPort + "/" + sCfgSvrName);
            if (!cSocket.isOk())
            {
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, $"GetFmsrvCfgSets: Can't get Configuration Connection to Messaging Server tcp/{sCfgSvrPort}/{sCfgSvrName} {CsFec.GetErrorString()}\n");
                }
                return null;
            }

            // The reply unit is created here so GetConfigurationFile receives directly into it.
            CsFoamDataUnit fDataRsp = new CsFoamDataUnit();
            // On success GetConfigurationFile leaves the connection open, so it is closed here. On
            // failure it may already be closed, and the else branch disconnects again.
            if (GetConfigurationFile(ref cSocket, ref fDataRsp, "voiceclient"))
            {
                cSocket.disconnectFromServer();
                Dictionary<string, Dictionary<string, string>> cfg = new Dictionary<string, Dictionary<string, string>>();
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Debug, $"GetFmsrvCfgSets: Analyzing file data {fDataRsp.DumpBuf()}\n");
                }
                // The file's contents are in the "data" sub-unit of the response.
                CsFoamDataUnit fData = new CsFoamDataUnit(fDataRsp.getSubUnit(FOAM_CFG_DATA, 0));
                // The elements of the data sub-unit are walked in order. getFirstElement returns
                // the first element's type and fills its name and an enumeration handle, and
                // getNextElement advances with that handle until FoamTypeInvalid.
                string sElemName = null;
                IntPtr hEnum = IntPtr.Zero;
                FOAM_DATA_TYPE found_type = fData.getFirstElement(ref sElemName, ref hEnum);
                // The error value from the reads below is never checked. A missing key simply
                // yields the "" fallback.
                int error = 0;
                while (found_type != FOAM_DATA_TYPE.FoamTypeInvalid)
                {
                    // Only sub-units are sets. Plain values at the top level of the file are
                    // skipped.
                    if (found_type == FOAM_DATA_TYPE.FoamTypeDataUnit)
                    {
                        // The set's sub-unit is fetched by element name. When isData is false the
                        // element adds no set.
                        var subUnit = new CsFoamDataUnit(fData.getSubUnit(sElemName, 0));
                        if (subUnit.isData())
                        {
                            Dictionary<string, string> cfgSet = new Dictionary<string, string>();
                            // Each set always gets the same ten keys. A set that holds only
                            // InfoComp "info1" yields InfoComp "info1" and "" for the other nine.
                            cfgSet.Add("StoreComp", subUnit.getString("StoreComp", "", ref error, 0));
                            cfgSet.Add("VoiceComp", subUnit.getString("VoiceComp", "", ref error, 0));
                            cfgSet.Add("VoiceGW", subUnit.getString("VoiceGW", "", ref error, 0));
                            cfgSet.Add("CtiComp", subUnit.getString("CtiComp", "", ref error, 0));
                            cfgSet.Add("InfoComp", subUnit.getString("InfoComp", "", ref error, 0));
                            cfgSet.Add("FifoComp", subUnit.getString("FifoComp", "", ref error, 0));
                            cfgSet.Add("FaxNfyComp", subUnit.getString("FaxNfyComp", "", ref error, 0));
                            cfgSet.Add("FaxSndComp", subUnit.getString("FaxSndComp", "", ref error, 0));
                            cfgSet.Add("SmsNfyComp", subUnit.getString("SmsNfyComp", "", ref error, 0));
                            cfgSet.Add("DialStoreComp", subUnit.getString("DialStoreComp", "", ref error, 0));
                            // Set names come from element names in the file. A repeated name would
                            // make Dictionary.Add throw, and the exception is not caught here.
                            cfg.Add(sElemName, cfgSet);
                        }
                    }
                    // The handle passed by ref keeps the enumeration position between calls.
                    found_type = fData.getNextElement(ref sElemName, ref hEnum);
                }
                // A file without sub-units yields an empty dictionary, which callers can tell
                // apart from the null returned when reading fails.
                return cfg;
            }
            else
            {
                // The file couldn't be fetched or the server's resp was nonzero, so the connection
                // is closed and null returned.
                cSocket.disconnectFromServer();
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, $"GetFmsrvCfgSets: Can't get Configuration File voiceclient.cfg {CsFec.GetErrorString()}\n");
                }
                return null;
            }
        }

        /// <summary>
        /// Lists the voice projects under data/voice on the SNFS server. The result maps each
        /// display name to its directory name. Returns null when the server or the directory can't
        /// be read.
        /// </summary>
        internal static Dictionary<string, string> GetVoxProjectNames(string arg_sServer, string arg_sPort)
        {
            // The refresh here matters only for the SNFS host and port. Exceptions, such as an
            // empty server or port, become a null result.
            try
            {
                if (!CreateFoamInitStrings(arg_sServer, arg_sPort, null, null, null))
                {
                    if (OMClientAddin_Globals.g_log != null)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Exception, $"GetVoxProjectNames: Can't get Connection to Messaging Server tcp/{arg_sPort}/{arg_sServer}  {CsFec.GetErrorString()}\n");
                    }
                    return null;
                }
            }
            catch (Exception exc)
            {
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, $"GetVoxProjectNames: Can't get Connection to Messaging Server:\n{exc.Message}\n{exc.InnerException}\n{exc.StackTrace}\n{exc.Source}");
                }
                return null;
            }

            // This command string is passed to the SNFS client along with the export alias.
            string sCommand = "FMSRVCFG_GET_VOICE_PROJECT_NAMES";
            // The client gets the SNFS host and port, the export alias and the command string. A
            // false isData is treated as a failed connect, and the method returns null.
            CsSnfsClient snfsCon = new CsSnfsClient(sSNFSServerName, sSNFSServerPort, FOAM_SNFS_ALIAS, sCommand);
            if (!snfsCon.isData())
            {
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, $"GetVoxProjectNames: Can't connect to snfs Server tcp/{sSNFSServerPort}/{sSNFSServerName}  {snfsCon.GetErrorString()}\n");
                }
                return null;
            }
            // GetDirectoryContent fills both arrays. Only the directory names are used; the file
            // list is ignored.
            string[] lstFiles = null;
            string[] lstDirs = null;
            // On failure the mount is released before returning. The success path releases it
            // after the loop.
            if (!snfsCon.GetDirectoryContent("data/voice", out lstDirs, out lstFiles))
            {
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, $"GetVoxProjectNames: Can't read snfs dir {snfsCon.GetErrorString()}\n");
                }
                snfsCon.UMount();
                return null;
            }
            if (OMClientAddin_Globals.g_log != null)
            {
                OMClientAddin_Globals.g_log.Log(Level.Debug, "GetVoxProjectNames: analyzing project directories");
            }
            // dicProjects maps display name to directory name. It is returned even when empty.
            var lstProjects = new StringCollection();
            var dicProjects = new Dictionary<string, string>();
            // Hidden directories (leading ".") are skipped. A directory without a readable
            // event.ini is skipped too, because everything after the read sits inside that branch.
            foreach (string project in lstDirs)
            {
                // A leading "." marks a hidden entry, which is never read.
                if (project.StartsWith("."))
                {
                    continue;
                }
                string sData = null;
                Dictionary<string, string> dicVoiceProps = new Dictionary<string, string>();
                // Paths are relative to the SNFS export: data/voice/<directory>/event.ini.
                var eventFile = "data/voice/" + project + "/event.ini";
                if (snfsCon.ReadTextFile(eventFile, out sData))
                {
                    // The file is split on "\n" and each line is trimmed, which also drops a
                    // trailing "\r". Only lines of the form key=value with exactly two non-empty
                    // parts are kept: "a=b=c", "=x" and "x=" are ignored. A key that appears twice
                    // makes Dictionary.Add throw.
                    foreach (string line in sData.Split(new string[]{"\n" }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        // Trimming also removes surrounding blanks, so "  Name = Demo  " passes
                        // the checks below.
                        string sLine = line.Trim();
                        if (sLine.Contains("=") && !sLine.StartsWith("=") && !sLine.EndsWith("="))
                        {
                            // RemoveEmptyEntries joins runs of "=", so "a==b" splits into "a" and
                            // "b" and is kept as a mapping from a to b.
                            var parts = sLine.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
                            if (parts.Length == 2)
                            {
                                var name = parts[0].Trim();
                                var value = parts[1].Trim();
                                // Key and value are trimmed again, so "Name = My Demo" stores
                                // "Name" mapped to "My Demo". Keys are case-sensitive, so "Name"
                                // and "name" can both exist.
                                dicVoiceProps.Add(name, value);
                            }
                        }
                    }
                    string sItem = null;
                    // A missing Loadable or Type key doesn't exclude the directory. Only a value
                    // present and different from "1" or "Project" does. Both spellings of each key
                    // are checked.
                    if (dicVoiceProps.TryGetValue("Loadable", out sItem) && (sItem != "1"))
                    {
                        continue;
                    }
                    // Only these two spellings are checked. A line "LOADABLE=0" matches neither,
                    // so the directory stays listed.
                    if (dicVoiceProps.TryGetValue("loadable", out sItem) && (sItem != "1"))
                    {
                        continue;
                    }
                    // Example: a file with "Type=Script" is skipped, while one without any Type
                    // line is kept.
                    if (dicVoiceProps.TryGetValue("Type", out sItem) && (sItem != "Project"))
                    {
                        continue;
                    }
                    if (dicVoiceProps.TryGetValue("type", out sItem) && (sItem != "Project"))
                    {
                        continue;
                    }
                    // The display name is taken from "Name", then "name", then the directory name.
                    // Of two projects with the same display name, the one listed last is kept.
                    if (dicVoiceProps.TryGetValue("Name", out sItem))
                    {
                        // The indexer overwrites instead of throwing, which is why a repeated
                        // display name keeps the later directory.
                        dicProjects[sItem] = project;
                        // lstProjects is filled but never returned. Only dicProjects leaves the
                        // method.
                        lstProjects.Add(sItem);
                    }
                    else if (dicVoiceProps.TryGetValue("name", out sItem))
                    {
                        // The lowercase key is used only when "Name" is absent.
                        dicProjects[sItem] = project;
                        lstProjects.Add(sItem);
                    }
                    else
                    {
                        // Without a name key, the directory name serves as both key and value.
                        dicProjects[project] = project;
                        lstProjects.Add(project);
                    }
                }
            }
            // The client is released after every directory has been looked at, and the collected
            // map is returned.
            snfsCon.UMount();
            return dicProjects;
        }

        /// <summary>
        /// Lists the audio languages under data/voice/Audio, mapping display name to directory
        /// name. It uses the same event.ini parsing as GetVoxProjectNames, but it checks only
        /// "Type" (value "Audio") and takes the name only from "Name".
        /// </summary>
        internal static Dictionary<string, string> GetVoxLanguageNames(string arg_sServer, string arg_sPort)
        {
            // Same connection refresh as in GetVoxProjectNames. Only the SNFS host and port are
            // used afterwards.
            try
            {
                if (!CreateFoamInitStrings(arg_sServer, arg_sPort, null, null, null))
                {
                    if (OMClientAddin_Globals.g_log != null)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Exception, $"GetVoxLanguageNames: Can't get Connection to Messaging Server tcp/{arg_sPort}/{arg_sServer}  {CsFec.GetErrorString()}\n");
                    }
                    return null;
                }
            }
            catch (Exception exc)
            {
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, $"GetVoxLanguageNames: Can't get Connection to Messaging Server:\n{exc.Message}\n{exc.InnerException}\n{exc.StackTrace}\n{exc.Source}");
                }
                return null;
            }
            // The command string sent to the SNFS client differs from the project listing.
            string sCommand = "FMSRVCFG_GET_AUDIO_PROJECT_NAMES";
            CsSnfsClient snfsCon = new CsSnfsClient(sSNFSServerName, sSNFSServerPort, FOAM_SNFS_ALIAS, sCommand);
            if (!snfsCon.isData())
            {
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, $"GetVoxLanguageNames: Can't connect to snfs Server tcp/{sSNFSServerPort}/{sSNFSServerName}  {snfsCon.GetErrorString()}\n");
                }
                return null;
            }
            string[] lstFiles = null;
            string[] lstDirs = null;
            // Languages are the subdirectories of data/voice/Audio. A failed listing releases the
            // client and returns null.
            if (!snfsCon.GetDirectoryContent("data/voice/Audio", out lstDirs, out lstFiles))
            {
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, $"GetVoxLanguageNames: Can't read snfs dir {snfsCon.GetErrorString()}\n");
                }
                snfsCon.UMount();
                return null;
            }
            if (OMClientAddin_Globals.g_log != null)
            {
                OMClientAddin_Globals.g_log.Log(Level.Debug, "GetVoxLanguageNames: analyzing project directories");
            }
            var lstAudios = new StringCollection();
            var dicAudios = new Dictionary<string, string>();
            // Hidden directories are skipped here as well, and a directory without a readable
            // event.ini adds nothing.
            foreach (string project in lstDirs)
            {
                if (project.StartsWith("."))
                {
                    continue;
                }
                string sData = null;
                Dictionary<string, string> dicVoiceProps = new Dictionary<string, string>();
                // Paths are relative to the export: data/voice/Audio/<directory>/event.ini.
                var eventFile = "data/voice/Audio/" + project + "/event.ini";
                if (snfsCon.ReadTextFile(eventFile, out sData))
                {
                    // Same key=value parsing as in GetVoxProjectNames, including the exception
                    // when a key repeats.
                    foreach (string line in sData.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        string sLine = line.Trim();
                        if (sLine.Contains("=") && !sLine.StartsWith("=") && !sLine.EndsWith("="))
                        {
                            var parts = sLine.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
                            if (parts.Length == 2)
                            {
                                var name = parts[0].Trim();
                                var value = parts[1].Trim();
                                dicVoiceProps.Add(name, value);
                            }
                        }
                    }
                    string sItem = null;
                    // Only the capitalised key is checked, so "type=Other" doesn't exclude the
                    // directory. A file without Type is kept.
                    if (dicVoiceProps.TryGetValue("Type", out sItem) && (sItem != "Audio"))
                    {
                        continue;
                    }
                    // A lowercase "name" key is not consulted, and such a directory is listed
                    // under its directory name.
                    if (dicVoiceProps.TryGetValue("Name", out sItem))
                    {
                        // Add is used instead of the indexer, so two languages with the same
                        // display name make Add throw, and the exception is not caught here.
                        dicAudios.Add(sItem, project);
                        lstAudios.Add(sItem);
                    }
                    else
                    {
                        dicAudios.Add(project, project);
                        lstAudios.Add(project);
                    }
                }
            }
            // The client is released only after the loop finishes, and the map is returned.
            snfsCon.UMount();
            return dicAudios;
        }

        /// <summary>
        /// Fetches the cover page and letterhead names from the info server, after the same
        /// component lookup as GetUserInfo. Returns true on success even when either list is
        /// absent. An absent list leaves its out parameter null instead of an empty list.
        /// </summary>
        internal static bool GetMsxCoverPages(out ArrayList lstCoverPages, out ArrayList lstLetterHeads)
        {
            // Both out parameters start as null, so every false return leaves them null.
            lstCoverPages = null;
            lstLetterHeads = null;
            try
            {
                // Same configuration-set lookup as GetUserInfo, run only while no info component
                // is configured and a set name is given.
                if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvInfoComp)
                 && !string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvCfgSet))
                {
                    if (OMClientAddin_Globals.g_log != null)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Verbose, "GetMsxCoverPages: Get ConfigurationSets for Connection to Messaging Server");
                    }
                    try
                    {
                        Dictionary<string, Dictionary<string, string>> cfgSets = GetFmsrvCfgSets(OMClientAddin_Globals.g_Settings.FmsrvServer, OMClientAddin_Globals.g_Settings.FmsrvPort);
                        if (cfgSets != null)
                        {
                            Dictionary<string, string> compSet = null;
                            if (cfgSets.TryGetValue(OMClientAddin_Globals.g_Settings.FmsrvCfgSet, out compSet))
                            {
                                string sComp;
                                if (compSet.TryGetValue("InfoComp", out sComp))
                                {
                                    OMClientAddin_Globals.g_Settings.FmsrvInfoComp = sComp;
                                }
                                else
                                {
                                    OMClientAddin_Globals.g_Settings.FmsrvInfoComp = null;
                                }
                                if (compSet.TryGetValue("VoiceComp", out sComp))
                                {
                                    OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = sComp;
                                }
                                else
                                {
                                    OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = null;
                                }
                                if (compSet.TryGetValue("VoiceGW", out sComp))
                                {
                                    OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = sComp;
                                }
                                else
                                {
                                    OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = null;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (OMClientAddin_Globals.g_log != null)
                        {
                            OMClientAddin_Globals.g_log.Log(Level.Exception, $"GetMsxCoverPages: Can't get ConfigurationSets for Connection to Messaging Server\n{ex.Message}\n{ex.InnerException}\n{ex.StackTrace}\n{ex.Source}");
                        }
                        return false;
                    }
                }
                // The info fields must be current before InfoConn is read below. Failure ends the
                // call with false.
                if (!CreateFoamInitStrings(OMClientAddin_Globals.g_Settings.FmsrvServer, OMClientAddin_Globals.g_Settings.FmsrvPort, OMClientAddin_Globals.g_Settings.FmsrvInfoComp, OMClientAddin_Globals.g_Settings.FmsrvVoiceComp, OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp))
                {
                    if (OMClientAddin_Globals.g_log != null)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Exception, "GetMsxCoverPages: Can't get Connection to Messaging Server\n");
                    }
                    return false;
                }
            }
            catch (Exception exc)
            {
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, $"GetMsxCoverPages: Can't get Connection to Messaging Server:\n{exc.Message}\n{exc.InnerException}\n{exc.StackTrace}\n{exc.Source}");
                }
                return false;
            }
            ////Get CoverPage List   
            CsFoamConnection cSocket = new CsFoamConnection(InfoConn);
            // The connection goes to the info component through InfoConn. A failed connect is only
            // logged before the final false.
            if (cSocket.isOk())
            {
                var outputData = new CsFoamDataUnit(true);
                if (outputData.isData())
                {
                    // The request carries only Command GetBaseDocuments and the rpcinfo message
                    // type. No user id is sent.
                    outputData.setString("Command", "GetBaseDocuments");
                    outputData.setString("MessageType", "rpcinfo");
                    if (OMClientAddin_Globals.g_log != null)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Debug, $"GetMsxCoverPages: send GetCoverPages to InfoServer '{InfoConn}' '{outputData.DumpBuf()}'");
                    }
                    if (cSocket.sendData(ref outputData))
                    {
                        var inputData = new CsFoamDataUnit();
                        // Send, receive or status failures all fall through to the shared
                        // disconnect below and end in false.
                        if (cSocket.receiveDataTimeout(ref inputData, 10))
                        {
                            int error = 0;
                            if (OMClientAddin_Globals.g_log != null)
                            {
                                OMClientAddin_Globals.g_log.Log(Level.Debug, $"GetMsxCoverPages: receive GetCoverPages '{inputData.DumpBuf()}'");
                            }
                            // Status first, then Result. A reply carrying neither counts as
                            // failed.
                            var status = inputData.getLong("Status", -1, ref error, 0);
                            if (error == 0)
                            {
                                status = inputData.getLong(FMS_MSG_RESULT, -1, ref error, 0);
                            }
                            // A failed status leaves both lists null and falls through to the
                            // disconnect and false.
                            if ((status != 0) || (error == 0))
                            {
                                if (OMClientAddin_Globals.g_log != null)
                                {
                                    OMClientAddin_Globals.g_log.Log(Level.Exception, $"GetMsxCoverPages: GetCoverPages failed with rc='{status}'");
                                }
                            }
                            else
                            {
                                if (OMClientAddin_Globals.g_log != null)
                                {
                                    OMClientAddin_Globals.g_log.Log(Level.Info, $"GetMsxCoverPages: GetCoverPages succeeded");
                                }
                                // On failure the lists stay null, because they are only created
                                // when the server returns an array.
                                string[] coverpages = inputData.getStringArray("Coverpages", null, ref error);
                                if (coverpages != null)
                                {
                                    if (lstCoverPages == null)
                                    {
                                        lstCoverPages = new ArrayList();
                                    }
                                    // AddRange copies the array's entries into the list, so the
                                    // list doesn't depend on the returned array.
                                    lstCoverPages.AddRange(coverpages); 
                                }
                                // The same error variable is passed again and never checked.
                                // Absence shows only as a null array.
                                string[] letterheads = inputData.getStringArray("Letterheads", null, ref error);
                                if (letterheads != null)
                                {
                                    if (lstLetterHeads == null)
                                    {
                                        lstLetterHeads = new ArrayList();
                                    }
                                    lstLetterHeads.AddRange(letterheads);
                                }
                                // On success the socket is closed before returning, because the
                                // shared disconnect below is skipped.
                                cSocket.disconnectFromServer();
                                return true;
                            }
                        }
                        else
                        {
                            if (OMClientAddin_Globals.g_log != null)
                            {
                                OMClientAddin_Globals.g_log.Log(Level.Exception, "GetMsxCoverPages: can't receive GetCoverPages");
                            }
                        }
                    }
                    else
                    {
                        if (OMClientAddin_Globals.g_log != null)
                        {
                            OMClientAddin_Globals.g_log.Log(Level.Exception, "GetMsxCoverPages: can't send GetCoverPages request");
                        }
                    }
                }
                // Every failure after a successful connect closes the socket here.
                cSocket.disconnectFromServer();
            }
            else
            {
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, $"GetMsxCoverPages:  can't connect to Infoserver {InfoConn}");
                }
            }
            // Reached on every failure path. Both out parameters are still null.
            return false;
        }
        #endregion

        #endregion
    }
}
