/*
 * Wraps a native networking library's connection handle in a disposable object, choosing on each
 * call between the foam32 and foam native libraries. Every instance method works on the one handle
 * in m_hCon: listening, connecting, sending and receiving all go through static shims that forward
 * to the matching 32- or 64-bit entry point, and isOk treats a zero handle as no connection.
 * Listening stores a callback and its argument in a static dictionary under an ID that the native
 * side passes back to OnFoamConnect_static, which wraps each incoming handle and invokes the
 * stored delegate. Exceptions from native calls are caught and reported through CsFec only when
 * bDisplayErrors is set, so callers see failure only as a false return.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace foam_cswrapper
{
    /// <summary>
    /// Holds at most one native handle at a time; m_bAutoDisconnect decides whether Dispose closes
    /// it.
    /// </summary>
    public class CsFoamConnection : IDisposable
    {
        /// <summary>
        /// The native library calls back through this delegate with the StdCall convention, unlike
        /// the Cdecl imports below; szConn comes by reference and is read as an ANSI string, and
        /// pArg carries the ID chosen in startListen.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int FOAM_ON_CONNECT(ref nint szConn, nint hCon, nint pArg);

        /// <summary>
        /// Lazy cache for Is64Bit: bIs64Initialized records whether bIs64Bit has been filled in
        /// yet.
        /// </summary>
        private static bool bIs64Initialized = false;
        private static bool bIs64Bit = false;

        /// <summary>
        /// Decides once which native library to call and caches the answer. Under Mono it reports
        /// false whatever the pointer size; otherwise a 4-byte nint gives false and an 8-byte nint
        /// gives true. Any other size leaves bIs64Bit false but still marks the cache as filled.
        /// </summary>
        private static bool Is64Bit
        {
            get
            {
                if (!bIs64Initialized)
                {
                    if (Type.GetType("Mono.Runtime") != null)
                        bIs64Bit = false;
                    else
                    {
                        if (Marshal.SizeOf(typeof(nint)) == 4)
                            bIs64Bit = false;
                        else if (Marshal.SizeOf(typeof(nint)) == 8)
                            bIs64Bit = true;
                    }
                    bIs64Initialized = true;
                }
                return bIs64Bit;
            }
        }

        /// <summary>
        /// Each native entry point is imported twice under the same EntryPoint, once from foam32
        /// and once from foam, and the static shims below pick one by Is64Bit. DllImport resolves a
        /// library on the first call of its method, so only the chosen side's library is loaded.
        /// </summary>
        [DllImport("foam32", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FoamListen")]
        private static extern nint Foam32Listen(nint pInterface, FOAM_ON_CONNECT pCB, nint pArg, int lFlags);

        [DllImport("foam", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FoamListen")]
        private static extern nint Foam64Listen(nint pInterface, FOAM_ON_CONNECT pCB, nint pArg, int lFlags);

        [DllImport("foam32", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FoamConnect")]
        private static extern nint Foam32Connect(nint pDest);

        [DllImport("foam", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FoamConnect")]
        private static extern nint Foam64Connect(nint pDest);

        [DllImport("foam32", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FoamConnectTcpTimeout")]
        private static extern nint Foam32ConnectTcpTimeout(nint pDest, uint to_msec);

        [DllImport("foam", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FoamConnectTcpTimeout")]
        private static extern nint Foam64ConnectTcpTimeout(nint pDest, uint to_msec);

        [DllImport("foam32", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FoamDisconnect")]
        private static extern int Foam32Disconnect(nint hCon);

        [DllImport("foam", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FoamDisconnect")]
        private static extern int Foam64Disconnect(nint hCon);

        [DllImport("foam32", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FoamClientBreak")]
        internal static extern int Foam32ClientBreak(nint hCon);

        [DllImport("foam", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FoamClientBreak")]
        private static extern int Foam64ClientBreak(nint hCon);

        [DllImport("foam32", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FoamGetLocalPort")]
        private static extern ushort Foam32GetLocalPort(nint hCon);

        [DllImport("foam", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FoamGetLocalPort")]
        private static extern ushort Foam64GetLocalPort(nint hCon);

        [DllImport("foam32", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FoamGetLocalName")]
        private static extern nint Foam32GetLocalName(nint hCon);

        [DllImport("foam", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FoamGetLocalName")]
        private static extern nint Foam64GetLocalName(nint hCon);

        [DllImport("foam32", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FoamReceive")]
        private static extern nint Foam32Receive(nint hCon);

        [DllImport("foam", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FoamReceive")]
        private static extern nint Foam64Receive(nint hCon);

        [DllImport("foam32", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FoamReceiveWithEnconding")]
        private static extern nint Foam32ReceiveWithEnconding(nint hCon, int encoding);

        [DllImport("foam", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FoamReceiveWithEnconding")]
        private static extern nint Foam64ReceiveWithEnconding(nint hCon, int encoding);

        [DllImport("foam32", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FoamReceiveTimeout")]
        private static extern nint Foam32ReceiveTimeout(nint hCon, uint ulSecs);

        [DllImport("foam", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FoamReceiveTimeout")]
        private static extern nint Foam64ReceiveTimeout(nint hCon, uint ulSecs);

        [DllImport("foam32", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FoamReceiveTimeoutWithEncoding")]
        private static extern nint Foam32ReceiveTimeoutWithEncoding(nint hCon, uint ulSecs, int encoding);

        [DllImport("foam", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FoamReceiveTimeoutWithEncoding")]
        private static extern nint Foam64ReceiveTimeoutWithEncoding(nint hCon, uint ulSecs, int encoding);


        [DllImport("foam32", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FoamSend")]
        private static extern int Foam32Send(nint hCon, nint hData);

        [DllImport("foam", SetLastError = false, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FoamSend")]
        private static extern int Foam64Send(nint hCon, nint hData);

        /// <summary>
        /// Zero handle, the value isOk treats as no connection.
        /// </summary>
        public static nint NULLConnection = IntPtr.Zero;

        /// <summary>
        /// pArg is the dictionary ID that comes back to OnFoamConnect_static as its third argument;
        /// the returned handle is stored in m_hCon by startListen.
        /// </summary>
        internal static nint FoamListen(IntPtr pInterface, FOAM_ON_CONNECT pCB, IntPtr pArg, int lFlags)
        {
            if (Is64Bit) return Foam64Listen(pInterface, pCB, pArg, lFlags);
            return Foam32Listen(pInterface, pCB, pArg, lFlags);
        }
        internal static nint FoamConnect(nint pDest)
        {
            if (Is64Bit) return Foam64Connect(pDest);
            return Foam32Connect(pDest);
        }
        internal static nint FoamConnectTcpTimeout(nint pDest, uint to_msec)
        {
            if (Is64Bit) return Foam64ConnectTcpTimeout(pDest, to_msec);
            return Foam32ConnectTcpTimeout(pDest, to_msec);
        }

        internal static int FoamDisconnect(IntPtr hCon)
        {
            if (Is64Bit) return Foam64Disconnect(hCon);
            return Foam32Disconnect(hCon);
        }

        internal static int FoamClientBreak(IntPtr hCon)
        {
            if (Is64Bit) return Foam64ClientBreak(hCon);
            return Foam32ClientBreak(hCon);
        }

        /// <summary>
        /// Reads the cached bIs64Bit field instead of the Is64Bit property, so the 64-bit entry is
        /// taken only once Is64Bit has been evaluated; within this class FoamListen or FoamConnect
        /// runs before it.
        /// </summary>
        internal static ushort FoamGetLocalPort(IntPtr hCon)
        {
            if (bIs64Bit) return Foam64GetLocalPort(hCon);
            return Foam32GetLocalPort(hCon);
        }

        internal static nint FoamGetLocalName(IntPtr hCon)
        {
            if (bIs64Bit)  return Foam64GetLocalName(hCon);
            return Foam32GetLocalName(hCon);
        }

        internal static nint FoamReceive(IntPtr hCon)
        {
            if (Is64Bit) return Foam64Receive(hCon);
            return Foam32Receive(hCon);
        }

        /// <summary>
        /// The enum is passed to native code as its underlying int value.
        /// </summary>
        internal static nint FoamReceiveWithEnconding(IntPtr hCon, FOAM_ENCODING encoding)
        {
            if (Is64Bit) return Foam64ReceiveWithEnconding(hCon, (int)encoding);
            return Foam32ReceiveWithEnconding(hCon, (int)encoding);
        }

        internal static nint FoamReceiveTimeout(nint hCon, uint ulSecs)
        {
            if (Is64Bit) return Foam64ReceiveTimeout(hCon, ulSecs);
            return Foam32ReceiveTimeout(hCon, ulSecs);
        }

        internal static nint FoamReceiveTimeoutWithEncoding(nint hCon, uint ulSecs, FOAM_ENCODING encoding)
        {
            if (Is64Bit) return Foam64ReceiveTimeoutWithEncoding(hCon, ulSecs, (int)encoding);
            return Foam32ReceiveTimeoutWithEncoding(hCon, ulSecs, (int)encoding);
        }

        internal static int FoamSend(IntPtr hCon, IntPtr hData)
        {
            if (Is64Bit) return Foam64Send(hCon, hData);
            return Foam32Send(hCon, hData);
        }
        /// <summary>
        /// Native connection or listener handle; zero means none, and every public operation checks
        /// it through isOk before calling native code.
        /// </summary>
        internal nint m_hCon = IntPtr.Zero;
        /// <summary>
        /// Shared by all instances: maps the ID handed to FoamListen to the delegate and argument
        /// to use when a client connects. Entries are added in startListen and looked up in
        /// OnFoamConnect_static.
        /// </summary>
        private static Dictionary<IntPtr, CallbackAndArgument> OnConnectArguments;
        private bool disposed = false;

        public bool bDisplayErrors = false;
        /// <summary>
        /// Kept in a static field so the delegate handed to native code stays reachable by the
        /// garbage collector while the native side may still call it; it is created on the first
        /// startListen and reused afterwards.
        /// </summary>
        private static FOAM_ON_CONNECT FOAM_ON_CONNECTReference;

        /// <summary>
        /// When true, Dispose disconnects the handle; wrappers made for incoming connections set it
        /// to true.
        /// </summary>
        internal bool m_bAutoDisconnect = false;
        public delegate int OnConnectDelegate(string sConn, Object oConn, Object pArg);

        internal ushort m_Port = 0;

        public ushort Port
        {
            get
            {
                return m_Port;
            }
        }


        internal string m_Ip = null;

        public string IpAddress
        {
            get
            {
                return m_Ip;
            }
        }

        /// <summary>
        /// Wraps an existing handle, such as one delivered to the connect callback; with
        /// arg_bAutoDisconnect false the caller stays responsible for closing it.
        /// </summary>
        public CsFoamConnection(nint arg_hCon, bool arg_bAutoDisconnect)
        {
            m_hCon = arg_hCon;
            m_bAutoDisconnect = arg_bAutoDisconnect;
        }

        public CsFoamConnection(bool arg_bAutoDisconnect)
        {
            m_bAutoDisconnect = arg_bAutoDisconnect;
        }

        /// <summary>
        /// Connects immediately and owns the result; if the connect fails, m_hCon stays zero and
        /// isOk reports false instead of the constructor throwing.
        /// </summary>
        public CsFoamConnection(string arg_sClientInterface)
        {
            m_hCon = IntPtr.Zero;
            m_bAutoDisconnect = true;
            connectToServer(arg_sClientInterface);
        }

        /// <summary>
        /// Lets an undisposed connection still be closed when it is collected; the disposed flag
        /// stops a second disconnect after an explicit Dispose.
        /// </summary>
        ~CsFoamConnection()
        {
            Dispose();
        }

        /// <summary>
        /// Disconnects only when a handle is held and this object owns it; m_hCon, m_Port and m_Ip
        /// are left as they were.
        /// </summary>
        public void Dispose()
        {
            if (!disposed)
            {
                if (this.isOk() && (m_bAutoDisconnect))
                    FoamDisconnect(m_hCon);
                disposed = true;
            }
        }

        /// <summary>
        /// Passes fixed values for the argument and flags straight through to the overload below.
        /// </summary>
        public bool startListen(string arg_sInterface, OnConnectDelegate arg_delOnConnect)
        {
            return startListen(arg_sInterface, 42, 4, arg_delOnConnect);
        }

        /// <summary>
        /// Closes any current handle, registers the callback under a new ID, starts the native
        /// listener and, when a handle comes back, records its local port and address. Returns
        /// isOk, so a zero handle from the native call reads as false.
        /// </summary>
        public bool startListen(string arg_sInterface, Object arg_p, int arg_lFlags, OnConnectDelegate
            arg_delOnConnect)
        {
            // The listener reuses m_hCon, so a handle already held is disconnected before it is
            // replaced.
            stopListen();
            try
            {
                // The ANSI copy lives in unmanaged memory and is freed right after FoamListen
                // returns.
                IntPtr ipInterface = Marshal.StringToHGlobalAnsi(arg_sInterface);
                if (FOAM_ON_CONNECTReference == null)
                {
                    FOAM_ON_CONNECTReference = OnFoamConnect_static;
                }
                CallbackAndArgument oCaa = new CallbackAndArgument(arg_delOnConnect, typeof(OnConnectDelegate), arg_p);
                if (OnConnectArguments == null)
                {
                    OnConnectArguments = new Dictionary<nint, CallbackAndArgument>();
                }
                // Dictionary.Add throws on a duplicate ID; the catch below turns that into a false
                // return.
                OnConnectArguments.Add(oCaa.ID, oCaa);
                // oCaa.ID travels to native code as pArg and comes back in OnFoamConnect_static to
                // find this registration.
                m_hCon = FoamListen(ipInterface, FOAM_ON_CONNECTReference, oCaa.ID, arg_lFlags);
                Marshal.FreeHGlobal(ipInterface);
                if (this.isOk())
                {
                    m_Port = FoamGetLocalPort(m_hCon);
                    nint ipName = FoamGetLocalName(m_hCon);
                    // Copies the native name into a managed string so IpAddress can return it
                    // later.
                    m_Ip = Marshal.PtrToStringAnsi(ipName);
                }
            }
            catch (Exception ex)
            {
                if (this.bDisplayErrors)
                    CsFec.DisplayError(ex);
            }
            return this.isOk();
        }

        /// <summary>
        /// Returns true only when a handle was held and FoamDisconnect returned a value above zero;
        /// only then are the handle, port and address cleared. A result of 0 or less leaves all
        /// three unchanged and returns false.
        /// </summary>
        public bool stopListen()
        {
            if (this.isOk())
            {
                try
                {
                    if (FoamDisconnect(m_hCon) > 0)
                    {
                        m_hCon = IntPtr.Zero;
                        m_Port = 0;
                        m_Ip = null;
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    if (this.bDisplayErrors)
                        CsFec.DisplayError(ex);
                }
            }
            return false;
        }

        /// <summary>
        /// Connects with no timeout argument; the local port and name are read only after a nonzero
        /// handle comes back.
        /// </summary>
        public bool connectToServer(string arg_sDestination)
        {
            // Closes any connection this instance already holds before m_hCon is overwritten.
            disconnectFromServer();
            try
            {
                IntPtr ipDestination = Marshal.StringToHGlobalAnsi(arg_sDestination);
                m_hCon = FoamConnect(ipDestination);
                Marshal.FreeHGlobal(ipDestination);
                if (this.isOk())
                {
                    m_Port = FoamGetLocalPort(m_hCon);
                    nint ipName = FoamGetLocalName(m_hCon);
                    m_Ip = Marshal.PtrToStringAnsi(ipName);
                }
            }
            catch (Exception ex)
            {
                if (this.bDisplayErrors)
                    CsFec.DisplayError(ex);
            }
            return this.isOk();
        }

        /// <summary>
        /// Same flow as the overload above, but through FoamConnectTcpTimeout, with arg_uiTimeout
        /// passed unchanged as to_msec.
        /// </summary>
        public bool connectToServer(string arg_sDestination, uint arg_uiTimeout)
        {
            // Closes any connection this instance already holds before m_hCon is overwritten.
            disconnectFromServer();
            try
            {
                IntPtr ipDestination = Marshal.StringToHGlobalAnsi(arg_sDestination);
                m_hCon = FoamConnectTcpTimeout(ipDestination, arg_uiTimeout);
                Marshal.FreeHGlobal(ipDestination);
                if (this.isOk())
                {
                    m_Port = FoamGetLocalPort(m_hCon);
                    nint ipName = FoamGetLocalName(m_hCon);
                    m_Ip = Marshal.PtrToStringAnsi(ipName);
                }
            }
            catch (Exception ex)
            {
                if (this.bDisplayErrors)
                    CsFec.DisplayError(ex);
            }
            return this.isOk();
        }

        /// <summary>
        /// Same logic as stopListen; both close whichever handle m_hCon holds, listener or client.
        /// </summary>
        public bool disconnectFromServer()
        {
            if (this.isOk())
            {
                try
                {
                    if (FoamDisconnect(m_hCon) > 0)
                    {
                        m_hCon = IntPtr.Zero;
                        m_Port = 0;
                        m_Ip = null;
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    if (this.bDisplayErrors)
                        CsFec.DisplayError(ex);
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true when the native break call returns a value above zero; unlike
        /// disconnectFromServer, it leaves the handle, port and address unchanged.
        /// </summary>
        public bool clientBreak()
        {
            if (this.isOk())
            {
                try
                {
                    return FoamClientBreak(m_hCon) > 0;
                }
                catch (Exception ex)
                {
                    if (this.bDisplayErrors)
                        CsFec.DisplayError(ex);
                }
            }
            return false;
        }

        /// <summary>
        /// Sends only when a handle is held and the unit holds data; any nonzero result from
        /// FoamSend counts as success. The ref parameter is not reassigned here.
        /// </summary>
        public bool sendData(ref CsFoamDataUnit arg_roDataUnit)
        {
            if (this.isOk() && arg_roDataUnit.isData())
            {
                try
                {
                    return FoamSend(m_hCon, arg_roDataUnit.getDataUnit()) != 0;
                }
                catch (Exception ex)
                {
                    if (this.bDisplayErrors)
                        CsFec.DisplayError(ex);
                }
            }
            return false;
        }

        /// <summary>
        /// Resets the unit and sets AutoDelete before the receive, then hands the returned native
        /// handle to setDataUnit. The result is whatever isData reports afterwards, so a caught
        /// exception leaves the unit in its reset state; with no handle held the unit is not
        /// touched and the result is false.
        /// </summary>
        public bool receiveData(CsFoamDataUnit arg_roDataUnit)
        {
            if (this.isOk())
            {
                arg_roDataUnit.resetObject();
                arg_roDataUnit.AutoDelete = true;
                try
                {
                    nint hDataUnit = FoamReceive(m_hCon);
                    arg_roDataUnit.setDataUnit(hDataUnit);
                }
                catch (Exception ex)
                {
                    if (this.bDisplayErrors)
                        CsFec.DisplayError(ex);
                }
                return arg_roDataUnit.isData();
            }
            return false;
        }

        /// <summary>
        /// Same flow as receiveData above, with the encoding forwarded as its int value.
        /// </summary>
        public bool receiveData(CsFoamDataUnit arg_roDataUnit, FOAM_ENCODING encoding)
        {
            if (this.isOk())
            {
                arg_roDataUnit.resetObject();
                arg_roDataUnit.AutoDelete = true;
                try
                {
                    nint hDataUnit = FoamReceiveWithEnconding(m_hCon, encoding);
                    arg_roDataUnit.setDataUnit(hDataUnit);
                }
                catch (Exception ex)
                {
                    if (this.bDisplayErrors)
                        CsFec.DisplayError(ex);
                }
                return arg_roDataUnit.isData();
            }
            return false;
        }

        /// <summary>
        /// Builds a wrapper that does not disconnect on Dispose; virtual so a subclass can return
        /// its own connection type.
        /// </summary>
        public virtual CsFoamConnection createConnectionHandler(nint arg_hCon)
        {
            return new CsFoamConnection(arg_hCon, false);
        }

        /// <summary>
        /// Each call creates an owning wrapper (auto-disconnect true) for the new handle, reads
        /// arg_sConn as an ANSI string and dispatches to the delegate registered under arg_p,
        /// returning its int result to native code. If no registration matches, it returns 0 and
        /// the wrapper is left to the finalizer, which then disconnects the handle.
        /// </summary>
        public static int OnFoamConnect_static(ref nint arg_sConn, nint arg_hCon, nint arg_p)
        {
            CsFoamConnection oConn = new CsFoamConnection(arg_hCon, true);
            string sConn = Marshal.PtrToStringAnsi(arg_sConn);
            if ((OnConnectArguments != null) && OnConnectArguments.ContainsKey(arg_p))
            {
                CallbackAndArgument oCaa = OnConnectArguments[arg_p];
                // The callback was stored as an OnConnectDelegate in startListen, so this cast
                // matches; the delegate receives the new wrapper as oConn and the argument given
                // to startListen.
                return ((OnConnectDelegate)oCaa.CallBack)(sConn, oConn, oCaa.Argument);
            }
            return 0;
        }

        /// <summary>
        /// Timeout is passed unchanged as the native ulSecs argument; the unit is reset and the
        /// result judged exactly as in receiveData.
        /// </summary>
        public bool receiveDataTimeout(ref CsFoamDataUnit arg_roDataUnit, uint Timeout)
        {
            if (this.isOk())
            {
                arg_roDataUnit.resetObject();
                arg_roDataUnit.AutoDelete = true;
                try
                {
                    arg_roDataUnit.setDataUnit(FoamReceiveTimeout(m_hCon, Timeout));
                }
                catch (Exception ex)
                {
                    if (this.bDisplayErrors)
                        CsFec.DisplayError(ex);
                }
                return arg_roDataUnit.isData();
            }
            return false;
        }

        /// <summary>
        /// Same as the overload above, with the encoding forwarded as its int value.
        /// </summary>
        public bool receiveDataTimeout(ref CsFoamDataUnit arg_roDataUnit, uint Timeout, FOAM_ENCODING encoding)
        {
            if (this.isOk())
            {
                arg_roDataUnit.resetObject();
                arg_roDataUnit.AutoDelete = true;
                try
                {
                    arg_roDataUnit.setDataUnit(FoamReceiveTimeoutWithEncoding(m_hCon, Timeout, encoding));
                }
                catch (Exception ex)
                {
                    if (this.bDisplayErrors)
                        CsFec.DisplayError(ex);
                }
                return arg_roDataUnit.isData();
            }
            return false;
        }

        /// <summary>
        /// A connection counts as open exactly when its handle is nonzero; the native side is not
        /// asked whether it is still alive.
        /// </summary>
        public bool isOk()
        {
            return m_hCon != IntPtr.Zero;
        }

        public nint getConnection()
        {
            return m_hCon;
        }

        /// <summary>
        /// Lets an instance be passed where a native handle is expected; converting a null instance
        /// throws NullReferenceException.
        /// </summary>
        public static implicit operator nint(CsFoamConnection oConn)
        {
            return oConn.getConnection();
        }
    }
}
