/*
 * Routes calls for a native data library to one of two same-named sets of entry points, in
 * "foam32" or "foam". Is64Bit picks the set once per process and caches the choice in two static
 * fields. Each dispatcher reads Is64Bit and forwards its arguments unchanged to the matching
 * import. Init, ReInit and UseSnfs copy the native error text into a managed string and report
 * success for two return codes. SetEnv extends the process search path, then checks that the
 * library loads by creating and freeing one data unit.
 */
using System;
using System.Runtime.InteropServices;

namespace foam_cswrapper
{
    public class CsFoamInit
    {
        /// <summary>
        /// Set after the first read of Is64Bit, so the Mono and pointer-size checks run only once
        /// per process.
        /// </summary>
        private static bool bIs64Initialized;
        /// <summary>
        /// Stays false under Mono, in a 32-bit process, and when the pointer size is neither 4 nor
        /// 8.
        /// </summary>
        private static bool bIs64Bit;

        /// <summary>
        /// Each pair binds one native entry point from two libraries. A library is loaded on its
        /// first call, so the one Is64Bit never picks does not have to be present.
        /// </summary>
        [DllImport("foam32", EntryPoint = "FoamCreateDataUnit", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern /*FOAM_DATA_HANDLE*/ IntPtr Foam32CreateDataUnit();
        [DllImport("foam", EntryPoint = "FoamCreateDataUnit", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern /*FOAM_DATA_HANDLE*/ IntPtr Foam64CreateDataUnit();

        [DllImport("foam32", EntryPoint = "FoamUseSnfs", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 Foam32UseSnfs(ref IntPtr sErr, /*HINSTANCE*/ IntPtr iLibHandle);
        [DllImport("foam", EntryPoint = "FoamUseSnfs", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 Foam64UseSnfs(ref IntPtr sErr, /*HINSTANCE*/ IntPtr iLibHandle);

        /// <summary>
        /// sErr is passed by reference so the native side can hand back a pointer to ANSI error
        /// text.
        /// </summary>
        [DllImport("foam32", EntryPoint = "FoamInit", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 Foam32Init(ref IntPtr sErr);
        [DllImport("foam", EntryPoint = "FoamInit", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 Foam64Init(ref IntPtr sErr);

        [DllImport("foam32", EntryPoint = "FoamReInit", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 Foam32ReInit(ref IntPtr sErr, /*HINSTANCE*/ IntPtr iLibHandle);
        [DllImport("foam", EntryPoint = "FoamReInit", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 Foam64ReInit(ref IntPtr sErr, /*HINSTANCE*/ IntPtr iLibHandle);

        [DllImport("foam32", EntryPoint = "FoamSetWriteMode", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void Foam32SetWriteMode(FOAM_WRITE_MODE mode);
        [DllImport("foam", EntryPoint = "FoamSetWriteMode", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void Foam64SetWriteMode(FOAM_WRITE_MODE mode);

        /// <summary>
        /// Mono always gets the 32-bit library. Otherwise the size of IntPtr decides: 8 in a 64-bit
        /// .NET process selects "foam", and 4 selects "foam32".
        /// </summary>
        private static bool Is64Bit
        {
            get
            {
                if (!bIs64Initialized)
                {
                    // Is the runtime Mono?
                    if (Type.GetType("Mono.Runtime") != null)
                    {
                        // Force foam32 under Mono.
                        bIs64Bit = false;
                    }
                    else if (Marshal.SizeOf(typeof(IntPtr)) == 4)
                    {
                        bIs64Bit = false;
                    }
                    else if (Marshal.SizeOf(typeof(IntPtr)) == 8)
                    {
                        bIs64Bit = true;
                    }
                    // Only check once, and mark it only once bIs64Bit is stored.
                    bIs64Initialized = true;
                }

                return bIs64Bit;
            }
        }

        internal static IntPtr FoamCreateDataUnit()
        {
            if (Is64Bit)
            {
                return Foam64CreateDataUnit();
            }
            else
            {
                return Foam32CreateDataUnit();
            }
        }
        private static int FoamUseSnfs(ref IntPtr sErr, IntPtr iLibHandle)
        {
            if (Is64Bit)
            {
                return Foam64UseSnfs(ref sErr, iLibHandle);
            }
            else
            {
                return Foam32UseSnfs(ref sErr, iLibHandle);
            }
        }
        private static int FoamInit(ref IntPtr sErr)
        {
            if (Is64Bit)
            {
                return Foam64Init(ref sErr);
            }
            else
            {
                return Foam32Init(ref sErr);
            }
        }
        private static int FoamReInit(ref IntPtr sErr, IntPtr iLibHandle)
        {
            if (Is64Bit)
            {
                return Foam64ReInit(ref sErr, iLibHandle);
            }
            else
            {
                return Foam32ReInit(ref sErr, iLibHandle);
            }
        }
        internal static void FoamSetWriteMode(FOAM_WRITE_MODE mode)
        {
            if (Is64Bit)
            {
                Foam64SetWriteMode(mode);
            }
            else
            {
                Foam32SetWriteMode(mode);
            }
        }

        /// <summary>
        /// Appends arg_sPath to the current process's Path with a ";" separator, e.g. "C:\a" plus
        /// "C:\foam" gives "C:\a;C:\foam". Null or empty input skips the append but still runs the
        /// load probe. If Path is unset, the read returns null and the new value starts with ";".
        /// </summary>
        public static bool SetEnv(String arg_sPath)
        {
            if (arg_sPath != null && arg_sPath.Length > 0)
            {
                String sPath = Environment.GetEnvironmentVariable("Path");
                sPath += ";" + arg_sPath;
                Environment.SetEnvironmentVariable("Path", sPath);
            }
            try
            {
                // Creating a data unit forces the native library to load. A missing DLL or entry
                // point throws, which is caught and reported as false. The returned handle is
                // freed at once.
                IntPtr foamDataHandle = FoamCreateDataUnit();
                CsFoamDataUnit.FoamFreeDataUnit(foamDataHandle);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The incoming arg_iErr is ignored and replaced by the native return code. If sErr is
        /// still IntPtr.Zero afterwards, arg_sErr is null. Code 0 and ESOCK_FLG_DOT_CONS both
        /// return true, so a true result can come with a nonzero arg_iErr.
        /// </summary>
        public static bool UseSnfs(out String arg_sErr, ref int arg_iErr)
        {
            IntPtr sErr = IntPtr.Zero;
            arg_iErr = FoamUseSnfs(ref sErr, IntPtr.Zero);
            arg_sErr = Marshal.PtrToStringAnsi(sErr);
            return (arg_iErr == 0 || arg_iErr == (int)FOAM_SOCKET_ERRORS.ESOCK_FLG_DOT_CONS);
        }
        /// <summary>
        /// Same contract as UseSnfs, with a zero library handle passed to the native ReInit.
        /// </summary>
        public static bool ReInit(out String arg_sErr, ref int arg_iErr)
        {
            IntPtr sErr = IntPtr.Zero;
            arg_iErr = FoamReInit(ref sErr, IntPtr.Zero);
            arg_sErr = Marshal.PtrToStringAnsi(sErr);
            return (arg_iErr == 0 || arg_iErr == (int)FOAM_SOCKET_ERRORS.ESOCK_FLG_DOT_CONS);
        }
        /// <summary>
        /// Same contract as UseSnfs; the native Init takes no library handle.
        /// </summary>
        public static bool Init(out String arg_sErr, ref int arg_iErr)
        {
            IntPtr sErr = IntPtr.Zero;
            arg_iErr = FoamInit(ref sErr);
            arg_sErr = Marshal.PtrToStringAnsi(sErr);
            return (arg_iErr == 0 || arg_iErr == (int)FOAM_SOCKET_ERRORS.ESOCK_FLG_DOT_CONS);
        }
        public static void SetWriteMode(FOAM_WRITE_MODE mode)
        {
            FoamSetWriteMode(mode);
        }
    }
}
