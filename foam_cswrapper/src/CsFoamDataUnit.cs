using System.IO;
using System.Text;
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace foam_cswrapper
{
    /// <summary>
    /// CsFoam: CS-Wrapper for FOAM.DLL
    /// </summary>
    ///
    /// CsFoamDataUnit
    ///
    public class
        CsFoamDataUnit :
        System.IDisposable
    {
        #region Import functions (guarded)
        /// <summary>
        /// Each native entry point is declared twice with the same signature and the same
        /// EntryPoint name, once from foam32 and once from foam. Only the wrappers in the next
        /// region call these declarations, and they pick one through Is64Bit, so the library that
        /// does not match the process bitness is not called. Cdecl has to match how the native
        /// exports are built; in a 32-bit process a mismatch leaves the stack unbalanced after the
        /// call. A new import needs both declarations plus a wrapper that dispatches on Is64Bit.
        /// </summary>
        [DllImport("foam32", EntryPoint = "FoamDupDataUnit", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr Foam32DupDataUnit( [In] IntPtr hOrig );

        [DllImport("foam", EntryPoint = "FoamDupDataUnit", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr Foam64DupDataUnit( [In] IntPtr hOrig );

        [DllImport("foam32", EntryPoint = "FoamCreateDataUnit", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr Foam32CreateDataUnit();

        [DllImport("foam", EntryPoint = "FoamCreateDataUnit", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr Foam64CreateDataUnit();

        [DllImport("foam32", EntryPoint = "FoamCreateDataUnitWithEncoding", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr Foam32CreateDataUnitWithEncoding(int encoding);

        [DllImport("foam", EntryPoint = "FoamCreateDataUnitWithEncoding", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr Foam64CreateDataUnitWithEncoding(int encoding);

        [DllImport("foam32", EntryPoint = "FoamFreeDataUnit", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void Foam32FreeDataUnit( [In] IntPtr hData );

        [DllImport("foam", EntryPoint = "FoamFreeDataUnit", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void Foam64FreeDataUnit( [In] IntPtr hData );

        [DllImport("foam32", EntryPoint = "FoamSetEncoding", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void Foam32SetEncoding([In] IntPtr pData, int encoding);

        [DllImport("foam", EntryPoint = "FoamSetEncoding", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void Foam64SetEncoding([In] IntPtr pData, int encoding);

        [DllImport("foam32", EntryPoint = "FoamGetEncoding", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32GetEncoding([In] IntPtr pData);

        [DllImport("foam", EntryPoint = "FoamGetEncoding", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64GetEncoding([In] IntPtr pData);

        [DllImport("foam32", EntryPoint = "FoamRead", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr Foam32Read([In] Stream in_pStream) ;  //out of memory on fail

        [DllImport("foam", EntryPoint = "FoamRead", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr Foam64Read([In] Stream in_pStream) ;  //out of memory on fail

        [DllImport("foam32", EntryPoint = "FoamReadWithEncoding", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr Foam32ReadWithEncoding([In] Stream in_pStream, int encoding);

        [DllImport("foam", EntryPoint = "FoamReadWithEncoding", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr Foam64ReadWithEncoding([In] Stream in_pStream, int encoding);

        [DllImport("foam32", EntryPoint = "FoamReadBuffer", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr Foam32ReadBuffer([In] IntPtr in_pStream) ;  //out of memory on fail

        [DllImport("foam", EntryPoint = "FoamReadBuffer", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr Foam64ReadBuffer([In] IntPtr in_pStream) ;  //out of memory on fail

        [DllImport("foam32", EntryPoint = "FoamReadBufferWithEncoding", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr Foam32ReadBufferWithEncoding([In] IntPtr buffer, int encoding);

        [DllImport("foam", EntryPoint = "FoamReadBufferWithEncoding", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr Foam64ReadBufferWithEncoding([In] IntPtr buffer, int encoding);

        [DllImport("foam32", EntryPoint = "FoamWrite", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32Write([In] Stream in_pStream, [In] IntPtr in_hData );

        [DllImport("foam", EntryPoint = "FoamWrite", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64Write([In] Stream in_pStream, [In] IntPtr in_hData );

        [DllImport("foam32", EntryPoint = "FoamRemove", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32Remove( [In] IntPtr in_pName, int in_nIndex, [In] IntPtr in_hData );

        [DllImport("foam", EntryPoint = "FoamRemove", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64Remove( [In] IntPtr in_pName, int in_nIndex, [In] IntPtr in_hData );

        [DllImport("foam32", EntryPoint = "FoamCreateSubUnit", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr Foam32CreateSubUnit( [In] IntPtr in_pName, int in_nIndex, [In] IntPtr in_hData );

        [DllImport("foam", EntryPoint = "FoamCreateSubUnit", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr Foam64CreateSubUnit( [In] IntPtr in_pName, int in_nIndex, [In] IntPtr in_hData );

        [DllImport("foam32", EntryPoint = "FoamInsertAsSubUnit", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr Foam32InsertAsSubUnit( [In] IntPtr in_pName, int in_nIndex, [In] IntPtr in_hDest, [In] IntPtr in_hAdd );

        [DllImport("foam", EntryPoint = "FoamInsertAsSubUnit", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr Foam64InsertAsSubUnit( [In] IntPtr in_pName, int in_nIndex, [In] IntPtr in_hDest, [In] IntPtr in_hAdd );

        /// <summary>
        /// The Select and ArraySelect imports write the value through the first ref parameter and
        /// return an int status. The callers here treat a nonzero status as success. The trailing
        /// params IntPtr[] is marshalled as an array of handles. EnumArray and the typed get
        /// methods pass this unit's handle followed by NULLDataUnit.
        /// </summary>
        [DllImport("foam32", EntryPoint = "FoamSelectBool", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SelectBool(ref int pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam", EntryPoint = "FoamSelectBool", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SelectBool(ref int pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam32", EntryPoint = "FoamArraySelectBool", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32ArraySelectBool(ref int pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam", EntryPoint = "FoamArraySelectBool", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64ArraySelectBool(ref int pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam32", EntryPoint = "FoamSelectChar", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SelectChar(ref IntPtr pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam", EntryPoint = "FoamSelectChar", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SelectChar(ref IntPtr pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam32", EntryPoint = "FoamSelectUChar", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SelectUChar(ref byte pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam", EntryPoint = "FoamSelectUChar", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SelectUChar(ref byte pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam32", EntryPoint = "FoamArraySelectChar", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32ArraySelectChar(ref IntPtr pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam", EntryPoint = "FoamArraySelectChar", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64ArraySelectChar(ref IntPtr pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam32", EntryPoint = "FoamArraySelectUChar", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32ArraySelectUChar(ref byte pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam", EntryPoint = "FoamArraySelectUChar", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64ArraySelectUChar(ref byte pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam32", EntryPoint = "FoamSelectShort", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SelectShort(ref short pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam", EntryPoint = "FoamSelectShort", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SelectShort(ref short pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam32", EntryPoint = "FoamArraySelectShort", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32ArraySelectShort(ref short pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam", EntryPoint = "FoamArraySelectShort", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64ArraySelectShort(ref short pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam32", EntryPoint = "FoamSelectUShort", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SelectUShort(ref ushort pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam", EntryPoint = "FoamSelectUShort", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SelectUShort(ref ushort pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam32", EntryPoint = "FoamArraySelectUShort", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32ArraySelectUShort(ref ushort pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam", EntryPoint = "FoamArraySelectUShort", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64ArraySelectUShort(ref ushort pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        /// <summary>
        /// The native LONG and ULONG map to 32-bit int and uint, and LONGLONG and ULONGLONG to
        /// 64-bit long and ulong. These widths are the same in 32-bit and 64-bit processes.
        /// </summary>
        [DllImport("foam32", EntryPoint = "FoamSelectLong", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SelectLong(ref int pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam", EntryPoint = "FoamSelectLong", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SelectLong(ref int pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam32", EntryPoint = "FoamArraySelectLong", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32ArraySelectLong(ref int pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam", EntryPoint = "FoamArraySelectLong", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64ArraySelectLong(ref int pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam32", EntryPoint = "FoamSelectULong", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SelectULong(ref uint pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam", EntryPoint = "FoamSelectULong", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SelectULong(ref uint pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam32", EntryPoint = "FoamArraySelectULong", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32ArraySelectULong(ref uint pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam", EntryPoint = "FoamArraySelectULong", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64ArraySelectULong(ref uint pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam32", EntryPoint = "FoamSelectLongLong", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SelectLongLong(ref long pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam", EntryPoint = "FoamSelectLongLong", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SelectLongLong(ref long pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam32", EntryPoint = "FoamArraySelectLongLong", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32ArraySelectLongLong(ref long pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam", EntryPoint = "FoamArraySelectLongLong", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64ArraySelectLongLong(ref long pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam32", EntryPoint = "FoamSelectULongLong", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SelectULongLong(ref ulong pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam", EntryPoint = "FoamSelectULongLong", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SelectULongLong(ref ulong pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam32", EntryPoint = "FoamArraySelectULongLong", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32ArraySelectULongLong(ref ulong pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam", EntryPoint = "FoamArraySelectULongLong", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64ArraySelectULongLong(ref ulong pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam32", EntryPoint = "FoamSelectFloat", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SelectFloat(ref float pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam", EntryPoint = "FoamSelectFloat", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SelectFloat(ref float pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam32", EntryPoint = "FoamArraySelectFloat", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32ArraySelectFloat(ref float pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam", EntryPoint = "FoamArraySelectFloat", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64ArraySelectFloat(ref float pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam32", EntryPoint = "FoamSelectDouble", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SelectDouble(ref double pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam", EntryPoint = "FoamSelectDouble", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SelectDouble(ref double pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam32", EntryPoint = "FoamArraySelectDouble", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32ArraySelectDouble(ref double pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam", EntryPoint = "FoamArraySelectDouble", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64ArraySelectDouble(ref double pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        /// <summary>
        /// String selects return a pointer to a zero-terminated native string through ppDest. The
        /// callers in this class copy it into a managed string with Marshal.PtrToStringAnsi or
        /// Utf8Ptr2String and never free the pointer themselves.
        /// </summary>
        [DllImport("foam32", EntryPoint = "FoamSelectString", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SelectString(ref IntPtr ppDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam", EntryPoint = "FoamSelectString", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SelectString(ref IntPtr ppDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam32", EntryPoint = "FoamSelectStringCrypt", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SelectStringCrypt(ref IntPtr ppDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam", EntryPoint = "FoamSelectStringCrypt", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SelectStringCrypt(ref IntPtr ppDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam32", EntryPoint = "FoamArraySelectString", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32ArraySelectString(ref IntPtr ppDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam", EntryPoint = "FoamArraySelectString", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64ArraySelectString(ref IntPtr ppDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam32", EntryPoint = "FoamGetStringW", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32GetStringW(ref IntPtr ppDest, [In] IntPtr pName, int nIndex, [In] IntPtr dataunit);

        [DllImport("foam", EntryPoint = "FoamGetStringW", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64GetStringW(ref IntPtr ppDest, [In] IntPtr pName, int nIndex, [In] IntPtr dataunit);

        [DllImport("foam32", EntryPoint = "FoamArraySelectStringCrypt", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32ArraySelectStringCrypt(ref IntPtr ppDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam", EntryPoint = "FoamArraySelectStringCrypt", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64ArraySelectStringCrypt(ref IntPtr ppDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam32", EntryPoint = "FoamGetStringWCrypt", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32GetStringWCrypt(ref IntPtr ppDest, [In] IntPtr pName, int nIndex, [In] IntPtr dataunit);

        [DllImport("foam", EntryPoint = "FoamGetStringWCrypt", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64GetStringWCrypt(ref IntPtr ppDest, [In] IntPtr pName, int nIndex, [In] IntPtr dataunit);

        [DllImport("foam32", EntryPoint = "FoamSelectSubUnit", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr Foam32SelectSubUnit([In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam", EntryPoint = "FoamSelectSubUnit", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr Foam64SelectSubUnit([In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam32", EntryPoint = "FoamArraySelectSubUnit", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr Foam32ArraySelectSubUnit([In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam", EntryPoint = "FoamArraySelectSubUnit", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr Foam64ArraySelectSubUnit([In] IntPtr pName, int nIndex, params IntPtr[] dataunits);

        /// <summary>
        /// The enumeration imports return FOAM_DATA_TYPE directly, so that enum's underlying type
        /// must have the same width as the native return value. A result of 0 ends every element
        /// enumeration loop in this class. pEnum is the cursor: it starts as NULLEnumHandle and
        /// each call updates it in place.
        /// </summary>
        [DllImport("foam32", EntryPoint = "FoamGetFirstElement", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern FOAM_DATA_TYPE Foam32GetFirstElement( [In] IntPtr hData, ref IntPtr ppMemberName, ref IntPtr pEnum );

        [DllImport("foam", EntryPoint = "FoamGetFirstElement", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern FOAM_DATA_TYPE Foam64GetFirstElement([In] IntPtr hData, ref IntPtr ppMemberName, ref IntPtr pEnum);

        [DllImport("foam32", EntryPoint = "FoamGetNextElement", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern FOAM_DATA_TYPE Foam32GetNextElement( ref IntPtr ppMemberName, ref IntPtr pEnum );

        [DllImport("foam", EntryPoint = "FoamGetNextElement", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern FOAM_DATA_TYPE Foam64GetNextElement(ref IntPtr ppMemberName, ref IntPtr pEnum);

        /// <summary>
        /// GetFirstIndex returns the first array index of the named member and primes pEnum.
        /// GetNextIndex continues from pEnum alone, without the name. EnumArray and EnumArrayBuf
        /// stop at a negative index, and isElementSet stops at -1.
        /// </summary>
        [DllImport("foam32", EntryPoint = "FoamGetFirstIndex", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32GetFirstIndex([In] IntPtr hData, [In]IntPtr pName, ref IntPtr pEnum);

        [DllImport("foam", EntryPoint = "FoamGetFirstIndex", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64GetFirstIndex([In] IntPtr hData, [In] IntPtr pName, ref IntPtr pEnum);

        [DllImport("foam32", EntryPoint = "FoamGetNextIndex", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32GetNextIndex(ref IntPtr pEnum);

        [DllImport("foam", EntryPoint = "FoamGetNextIndex", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64GetNextIndex(ref IntPtr pEnum);

        [DllImport("foam32", EntryPoint = "FoamGetElementType", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern FOAM_DATA_TYPE Foam32GetElementType([In] IntPtr hData, [In] IntPtr pName);

        [DllImport("foam", EntryPoint = "FoamGetElementType", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern FOAM_DATA_TYPE Foam64GetElementType([In] IntPtr hData, [In] IntPtr pName);

        /// <summary>
        /// A managed bool parameter is marshalled as a 4-byte BOOL by default. The matching select
        /// import writes into an int instead, and getBool maps that int back with != 0.
        /// </summary>
        [DllImport("foam32", EntryPoint = "FoamSetBool", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SetBool([In] bool Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam", EntryPoint = "FoamSetBool", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SetBool([In] bool Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        /// <summary>
        /// With CharSet.Ansi, a char argument is converted to a single ANSI byte on the way in.
        /// Reading works differently: the char select hands back a string pointer, and getChar
        /// takes the first character of that string.
        /// </summary>
        [DllImport("foam32", EntryPoint = "FoamSetChar", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SetChar([In] char Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam", EntryPoint = "FoamSetChar", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SetChar([In] char Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam32", EntryPoint = "FoamSetUChar", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SetUChar([In] byte Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam", EntryPoint = "FoamSetUChar", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SetUChar([In] byte Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam32", EntryPoint = "FoamSetShort", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SetShort([In] short Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam", EntryPoint = "FoamSetShort", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SetShort([In] short Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam32", EntryPoint = "FoamSetUShort", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SetUShort([In] ushort Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam", EntryPoint = "FoamSetUShort", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SetUShort([In] ushort Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam32", EntryPoint = "FoamSetLong", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SetLong([In] int Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam", EntryPoint = "FoamSetLong", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SetLong([In] int Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam32", EntryPoint = "FoamSetULong", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SetULong([In] uint Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam", EntryPoint = "FoamSetULong", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SetULong([In] uint Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam32", EntryPoint = "FoamSetLongLong", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SetLongLong([In] long Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam", EntryPoint = "FoamSetLongLong", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SetLongLong([In] long Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam32", EntryPoint = "FoamSetULongLong", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SetULongLong([In] ulong Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam", EntryPoint = "FoamSetULongLong", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SetULongLong([In]ulong Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam32", EntryPoint = "FoamSetFloat", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SetFloat([In] float Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam", EntryPoint = "FoamSetFloat", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SetFloat([In] float Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam32", EntryPoint = "FoamSetDouble", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SetDouble([In] double Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam", EntryPoint = "FoamSetDouble", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SetDouble([In] double Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam32", EntryPoint = "FoamSetString", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SetString([In] IntPtr pSrc, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam", EntryPoint = "FoamSetString", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SetString([In] IntPtr pSrc, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam32", EntryPoint = "FoamSetStringW", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SetStringW([In] IntPtr pSrc, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam", EntryPoint = "FoamSetStringW", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SetStringW([In] IntPtr pSrc, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam32", EntryPoint = "FoamSetStringCrypt", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SetStringCrypt([In] IntPtr pSrc, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam", EntryPoint = "FoamSetStringCrypt", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SetStringCrypt([In] IntPtr pSrc, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam32", EntryPoint = "FoamSetStringWCrypt", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SetStringWCrypt([In] IntPtr pSrc, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam", EntryPoint = "FoamSetStringWCrypt", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SetStringWCrypt([In] IntPtr pSrc, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        /// <summary>
        /// The byte array is marshalled as an [In] buffer, and lenSrc tells the native side how
        /// many bytes to take. setBin and setBinCrypt always pass the array's full Length.
        /// </summary>
        [DllImport("foam32", EntryPoint = "FoamSetBin", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SetBin([In] byte[] pSrc, int lenSrc, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam", EntryPoint = "FoamSetBin", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SetBin([In] byte[] pSrc, int lenSrc, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam32", EntryPoint = "FoamSetBinCrypt", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SetBinCrypt([In] byte[] pSrc, int lenSrc, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam", EntryPoint = "FoamSetBinCrypt", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SetBinCrypt([In] byte[] pSrc, int lenSrc, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        /// <summary>
        /// getMemberCount returns this import's result as the element count of a member. The array
        /// getters and setters size their loops by it.
        /// </summary>
        [DllImport("foam32", EntryPoint = "FoamPackArray", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32PackArray([In] IntPtr hData, [In] IntPtr pName);

        [DllImport("foam", EntryPoint = "FoamPackArray", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64PackArray([In] IntPtr hData, [In] IntPtr pName);

        [DllImport("foam32", EntryPoint = "FoamSetFileByName", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SetFileByName([In] IntPtr pPath, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam", EntryPoint = "FoamSetFileByName", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SetFileByName([In] IntPtr pPath, [In] IntPtr pName, int nIndex, [In] IntPtr hData);

        [DllImport("foam32", EntryPoint = "FoamSelectFileByName", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32SelectFileByName([In] IntPtr pPath, [In] IntPtr pName, int nIndex, params IntPtr[] pData);

        [DllImport("foam", EntryPoint = "FoamSelectFileByName", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64SelectFileByName([In] IntPtr pPath, [In] IntPtr pName, int nIndex, params IntPtr[] pData);

        [DllImport("foam32", EntryPoint = "FoamArraySelectFileByName", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam32ArraySelectFileByName([In] IntPtr pPath, [In] IntPtr pName, int nIndex, params IntPtr[] pData);

        [DllImport("foam", EntryPoint = "FoamArraySelectFileByName", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Foam64ArraySelectFileByName([In] IntPtr pPath, [In] IntPtr pName, int nIndex, params IntPtr[] pData);

        /// <summary>
        /// The dump string lives in native memory and is released through Foam2StringFree, the
        /// matching native call. DumpBuf copies it into a managed string before releasing it. The
        /// mode crosses the boundary as an int.
        /// </summary>
        [DllImport("foam32", EntryPoint = "Foam2String", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr Foam32ToString([In] IntPtr hData, int mode);

        [DllImport("foam", EntryPoint = "Foam2String", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr Foam64ToString([In] IntPtr hData, int mode);

        [DllImport("foam32", EntryPoint = "Foam2StringFree", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void Foam32ToStringFree([In] IntPtr sz);

        [DllImport("foam", EntryPoint = "Foam2StringFree", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void Foam64ToStringFree([In] IntPtr sz);
        #endregion

        #region Import functions (unguarded)
        /// <summary>
        /// The wrappers in this region take the same arguments as the imports and only forward them
        /// to the 32-bit or 64-bit declaration. Enums such as FOAM_ENCODING and FOAMTOSTRING_MODE
        /// are cast to int on the way, so their numeric values must equal the native codes.
        /// </summary>
        internal static IntPtr FoamDupDataUnit([In] IntPtr hOrig)
        {
            return Is64Bit ? Foam64DupDataUnit(hOrig) : Foam32DupDataUnit(hOrig);
        }

        /// <summary>
        /// These two statics cache the pointer-size test for Is64Bit. They are shared by all
        /// instances and never reset.
        /// </summary>
        static bool bIs64Initialized = false;
        static bool bIs64Bit = false;

        /// <summary>
        /// Chooses between the two import sets once per process. The pointer size is read with
        /// Marshal.SizeOf(typeof(IntPtr)): 4 bytes selects the foam32 entry points and 8 bytes the
        /// foam entry points. Every wrapper in the next region reads this property on each call,
        /// and the cached answer never changes afterwards, so one process always talks to the same
        /// library.
        /// </summary>
        private static bool Is64Bit
        {
            get
            {
                if (!bIs64Initialized)
                {
                    if (Marshal.SizeOf(typeof(IntPtr)) == 4){
                        bIs64Bit = false;
                    }
                    else if (Marshal.SizeOf(typeof(IntPtr)) == 8){
                        bIs64Bit = true;
                    }
                    // The flag is set after the size test, so a concurrent first call never reads
                    // it before bIs64Bit is stored. Any other pointer size is cached as well:
                    // bIs64Bit then stays false and every call goes to the foam32 imports.
                    bIs64Initialized = true;
                }

                return bIs64Bit;
            }
        }

        internal static IntPtr FoamCreateDataUnit()
        {
            return Is64Bit ? Foam64CreateDataUnit() : Foam32CreateDataUnit();
        }

        internal static IntPtr FoamCreateDataUnitWithEncoding(FOAM_ENCODING encoding)
        {
            return Is64Bit ? Foam64CreateDataUnitWithEncoding((int)encoding) : Foam32CreateDataUnitWithEncoding((int)encoding);
        }

        /// <summary>
        /// Releases a native unit. resetObject calls this only when the wrapper owns the handle,
        /// that is when AutoDelete is true; CsFoamInit.SetEnv frees its probe unit with it.
        /// </summary>
        internal static void FoamFreeDataUnit([In] IntPtr hData)
        {
            if (Is64Bit)
            {
                Foam64FreeDataUnit(hData);
            }
            else
            {
                Foam32FreeDataUnit(hData);
            }
        }

        internal static void FoamSetEncoding([In] IntPtr pData, FOAM_ENCODING encoding)
        {
            if (Is64Bit)
            {
                Foam64SetEncoding(pData, (int)encoding);
            }
            else
            {
                Foam32SetEncoding(pData, (int)encoding);
            }
        }

        internal static FOAM_ENCODING FoamGetEncoding([In] IntPtr pData)
        {
            return Is64Bit ? (FOAM_ENCODING)Foam64GetEncoding(pData) : (FOAM_ENCODING)Foam32GetEncoding(pData);
        }

        internal static IntPtr FoamRead([In] Stream in_pStream)
        {
            return Is64Bit ? Foam64Read(in_pStream) : Foam32Read(in_pStream);
        }

        internal static IntPtr FoamReadWithEncoding([In] Stream in_pStream, FOAM_ENCODING encoding)
        {
            return Is64Bit ? Foam64ReadWithEncoding(in_pStream, (int)encoding) : Foam32ReadWithEncoding(in_pStream, (int)encoding);
        }

        internal static IntPtr FoamReadBuffer([In] IntPtr in_pStream)
        {
            return Is64Bit ? Foam64ReadBuffer(in_pStream) : Foam32ReadBuffer(in_pStream);
        }

        internal static IntPtr FoamReadBufferWithEncoding([In] IntPtr buffer, FOAM_ENCODING encoding)
        {
            return Is64Bit ? Foam64ReadBufferWithEncoding(buffer, (int)encoding) : Foam32ReadBufferWithEncoding(buffer, (int)encoding);
        }

        internal static int FoamWrite([In] Stream in_pStream, [In] IntPtr in_hData)
        {
            return Is64Bit ? Foam64Write(in_pStream, in_hData) : Foam32Write(in_pStream, in_hData);
        }

        internal static int FoamRemove([In] IntPtr in_pName, int in_nIndex, [In] IntPtr in_hData)
        {
            return Is64Bit ? Foam64Remove(in_pName, in_nIndex, in_hData) : Foam32Remove(in_pName, in_nIndex, in_hData);
        }

        internal static IntPtr FoamCreateSubUnit([In] IntPtr in_pName, int in_nIndex, [In] IntPtr in_hData)
        {
            return Is64Bit ? Foam64CreateSubUnit(in_pName, in_nIndex, in_hData) : Foam32CreateSubUnit(in_pName, in_nIndex, in_hData);
        }

        internal static IntPtr FoamInsertAsSubUnit([In] IntPtr in_pName, int in_nIndex, [In] IntPtr in_hDest, [In] IntPtr in_hAdd)
        {
            return Is64Bit ? Foam64InsertAsSubUnit(in_pName, in_nIndex, in_hDest, in_hAdd) : Foam32InsertAsSubUnit(in_pName, in_nIndex, in_hDest, in_hAdd);
        }

        internal static int FoamSelectBool(ref int pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            return Is64Bit ? Foam64SelectBool(ref pDest, pName, nIndex, dataunits) : Foam32SelectBool(ref pDest, pName, nIndex, dataunits);
        }

        internal static int FoamArraySelectBool(ref int pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            return Is64Bit ? Foam64ArraySelectBool(ref pDest, pName, nIndex, dataunits) : Foam32ArraySelectBool(ref pDest, pName, nIndex, dataunits);
        }

        internal static int FoamSelectChar(ref IntPtr pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            return Is64Bit ? Foam64SelectChar(ref pDest, pName, nIndex, dataunits) : Foam32SelectChar(ref pDest, pName, nIndex, dataunits);
        }

        internal static int FoamSelectUChar(ref byte pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            return Is64Bit ? Foam64SelectUChar(ref pDest, pName, nIndex, dataunits) : Foam32SelectUChar(ref pDest, pName, nIndex, dataunits);
        }

        internal static int FoamArraySelectChar(ref IntPtr pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            return Is64Bit ? Foam64ArraySelectChar(ref pDest, pName, nIndex, dataunits) : Foam32ArraySelectChar(ref pDest, pName, nIndex, dataunits);
        }

        internal static int FoamArraySelectUChar(ref byte pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            return Is64Bit ? Foam64ArraySelectUChar(ref pDest, pName, nIndex, dataunits) : Foam32ArraySelectUChar(ref pDest, pName, nIndex, dataunits);
        }

        internal static int FoamArraySelectShort(ref short pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            return Is64Bit ? Foam64ArraySelectShort(ref pDest, pName, nIndex, dataunits) : Foam32ArraySelectShort(ref pDest, pName, nIndex, dataunits);
        }

        internal static int FoamArraySelectUShort(ref ushort pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            return Is64Bit ? Foam64ArraySelectUShort(ref pDest, pName, nIndex, dataunits) : Foam32ArraySelectUShort(ref pDest, pName, nIndex, dataunits);
        }

        internal static int FoamArraySelectLong(ref int pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            return Is64Bit ? Foam64ArraySelectLong(ref pDest, pName, nIndex, dataunits) : Foam32ArraySelectLong(ref pDest, pName, nIndex, dataunits);
        }

        internal static int FoamArraySelectULong(ref uint pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            return Is64Bit ? Foam64ArraySelectULong(ref pDest, pName, nIndex, dataunits) : Foam32ArraySelectULong(ref pDest, pName, nIndex, dataunits);
        }

        internal static int FoamArraySelectLongLong(ref long pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            return Is64Bit ? Foam64ArraySelectLongLong(ref pDest, pName, nIndex, dataunits) : Foam32ArraySelectLongLong(ref pDest, pName, nIndex, dataunits);
        }

        internal static int FoamArraySelectULongLong(ref ulong pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            return Is64Bit ? Foam64ArraySelectULongLong(ref pDest, pName, nIndex, dataunits) : Foam32ArraySelectULongLong(ref pDest, pName, nIndex, dataunits);
        }

        internal static int FoamArraySelectFloat(ref float pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            return Is64Bit ? Foam64ArraySelectFloat(ref pDest, pName, nIndex, dataunits) : Foam32ArraySelectFloat(ref pDest, pName, nIndex, dataunits);
        }

        internal static int FoamArraySelectDouble(ref double pDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            return Is64Bit ? Foam64ArraySelectDouble(ref pDest, pName, nIndex, dataunits) : Foam32ArraySelectDouble(ref pDest, pName, nIndex, dataunits);
        }

        internal static int FoamArraySelectString(ref IntPtr ppDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            return Is64Bit ? Foam64ArraySelectString(ref ppDest, pName, nIndex, dataunits) : Foam32ArraySelectString(ref ppDest, pName, nIndex, dataunits);
        }

        internal static int FoamGetStringW(ref IntPtr ppDest, [In] IntPtr pName, int nIndex, [In] IntPtr dataunit)
        {
            return Is64Bit ? Foam64GetStringW(ref ppDest, pName, nIndex, dataunit) : Foam32GetStringW(ref ppDest, pName, nIndex, dataunit);
        }

        internal static int FoamArraySelectStringCrypt(ref IntPtr ppDest, [In] IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            return Is64Bit ? Foam64ArraySelectStringCrypt(ref ppDest, pName, nIndex, dataunits) : Foam32ArraySelectStringCrypt(ref ppDest, pName, nIndex, dataunits);
        }

        internal static int FoamGetStringWCrypt(ref IntPtr ppDest, [In] IntPtr pName, int nIndex, [In] IntPtr dataunit)
        {
            return Is64Bit ? Foam64GetStringWCrypt(ref ppDest, pName, nIndex, dataunit) : Foam32GetStringWCrypt(ref ppDest, pName, nIndex, dataunit);
        }

        internal static IntPtr FoamArraySelectSubUnit([In] IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            return Is64Bit ? Foam64ArraySelectSubUnit(pName, nIndex, dataunits) : Foam32ArraySelectSubUnit(pName, nIndex, dataunits);
        }

        internal static FOAM_DATA_TYPE FoamGetFirstElement([In] IntPtr hData, ref IntPtr ppMemberName, ref IntPtr pEnum)
        {
            return Is64Bit ? Foam64GetFirstElement(hData, ref ppMemberName, ref pEnum) : Foam32GetFirstElement(hData, ref ppMemberName, ref pEnum);
        }

        internal static FOAM_DATA_TYPE FoamGetNextElement(ref IntPtr ppMemberName, ref IntPtr pEnum)
        {
            return Is64Bit ? Foam64GetNextElement(ref ppMemberName, ref pEnum) : Foam32GetNextElement(ref ppMemberName, ref pEnum);
        }

        internal static int FoamGetFirstIndex([In] IntPtr hData, [In]IntPtr pName, ref IntPtr pEnum)
        {
            return Is64Bit ? Foam64GetFirstIndex(hData, pName, ref pEnum) : Foam32GetFirstIndex(hData, pName, ref pEnum);
        }

        internal static int FoamGetNextIndex(ref IntPtr pEnum)
        {
            return Is64Bit ? Foam64GetNextIndex(ref pEnum) : Foam32GetNextIndex(ref pEnum);
        }

        internal static FOAM_DATA_TYPE FoamGetElementType([In] IntPtr hData, [In] IntPtr pName)
        {
            return Is64Bit ? Foam64GetElementType(hData, pName) : Foam32GetElementType(hData, pName);
        }

        internal static int FoamSetBool([In] bool Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData)
        {
            return Is64Bit ? Foam64SetBool(Src, pName, nIndex, hData) : Foam32SetBool(Src, pName, nIndex, hData);
        }

        internal static int FoamSetChar([In]char Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData)
        {
            return Is64Bit ? Foam64SetChar(Src, pName, nIndex, hData) : Foam32SetChar(Src, pName, nIndex, hData);
        }

        internal static int FoamSetUChar([In]byte Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData)
        {
            return Is64Bit ? Foam64SetUChar(Src, pName, nIndex, hData) : Foam32SetUChar(Src, pName, nIndex, hData);
        }

        internal static int FoamSetShort([In] short Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData)
        {
            return Is64Bit ? Foam64SetShort(Src, pName, nIndex, hData) : Foam32SetShort(Src, pName, nIndex, hData);
        }

        internal static int FoamSetUShort([In] ushort Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData)
        {
            return Is64Bit ? Foam64SetUShort(Src, pName, nIndex, hData) : Foam32SetUShort(Src, pName, nIndex, hData);
        }

        internal static int FoamSetLong([In] int Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData)
        {
            return Is64Bit ? Foam64SetLong(Src, pName, nIndex, hData) : Foam32SetLong(Src, pName, nIndex, hData);
        }

        internal static int FoamSetULong([In] uint Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData)
        {
            return Is64Bit ? Foam64SetULong(Src, pName, nIndex, hData) : Foam32SetULong(Src, pName, nIndex, hData);
        }

        internal static int FoamSetLongLong([In] long Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData)
        {
            return Is64Bit ? Foam64SetLongLong(Src, pName, nIndex, hData) : Foam32SetLongLong(Src, pName, nIndex, hData);
        }

        internal static int FoamSetULongLong([In]ulong Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData)
        {
            return Is64Bit ? Foam64SetULongLong(Src, pName, nIndex, hData) : Foam32SetULongLong(Src, pName, nIndex, hData);
        }

        internal static int FoamSetFloat([In] float Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData)
        {
            return Is64Bit ? Foam64SetFloat(Src, pName, nIndex, hData) : Foam32SetFloat(Src, pName, nIndex, hData);
        }

        internal static int FoamSetDouble([In] double Src, [In] IntPtr pName, int nIndex, [In] IntPtr hData)
        {
            return Is64Bit ? Foam64SetDouble(Src, pName, nIndex, hData) : Foam32SetDouble(Src, pName, nIndex, hData);
        }

        internal static int FoamSetString([In] IntPtr pSrc, [In] IntPtr pName, int nIndex, [In] IntPtr hData)
        {
            return Is64Bit ? Foam64SetString(pSrc, pName, nIndex, hData) : Foam32SetString(pSrc, pName, nIndex, hData);
        }

        internal static int FoamSetStringW([In] IntPtr pSrc, [In] IntPtr pName, int nIndex, [In] IntPtr hData)
        {
            return Is64Bit ? Foam64SetStringW(pSrc, pName, nIndex, hData) : Foam32SetStringW(pSrc, pName, nIndex, hData);
        }

        internal static int FoamSetStringCrypt([In] IntPtr pSrc, [In] IntPtr pName, int nIndex, [In] IntPtr hData)
        {
            return Is64Bit ? Foam64SetStringCrypt(pSrc, pName, nIndex, hData) : Foam32SetStringCrypt(pSrc, pName, nIndex, hData);
        }

        internal static int FoamSetStringWCrypt([In] IntPtr pSrc, [In] IntPtr pName, int nIndex, [In] IntPtr hData)
        {
            return Is64Bit ? Foam64SetStringWCrypt(pSrc, pName, nIndex, hData) : Foam32SetStringWCrypt(pSrc, pName, nIndex, hData);
        }

        internal static int FoamSetBin([In] byte[] pSrc, int lenSrc, [In] IntPtr pName, int nIndex, [In] IntPtr hData)
        {
            return Is64Bit ? Foam64SetBin(pSrc, lenSrc, pName, nIndex, hData) : Foam32SetBin(pSrc, lenSrc, pName, nIndex, hData);
        }

        internal static int FoamSetBinCrypt([In] byte[] pSrc, int lenSrc, [In] IntPtr pName, int nIndex, [In] IntPtr hData)
        {
            return Is64Bit ? Foam64SetBinCrypt(pSrc, lenSrc, pName, nIndex, hData) : Foam32SetBinCrypt(pSrc, lenSrc, pName, nIndex, hData);
        }

        internal static int FoamPackArray([In] IntPtr hData, [In] IntPtr pName)
        {
            return Is64Bit ? Foam64PackArray(hData, pName) : Foam32PackArray(hData, pName);
        }

        internal static int FoamSetFileByName([In] IntPtr pPath, [In] IntPtr pName, int nIndex, [In] IntPtr hData)
        {
            return Is64Bit ? Foam64SetFileByName(pPath, pName, nIndex, hData) : Foam32SetFileByName(pPath, pName, nIndex, hData);
        }

        internal static int FoamSelectFileByName([In] IntPtr pPath, [In] IntPtr pName, int nIndex, params IntPtr[] pData)
        {
            return Is64Bit ? Foam64SelectFileByName(pPath, pName, nIndex, pData) : Foam32SelectFileByName(pPath, pName, nIndex, pData);
        }

        internal static int FoamArraySelectFileByName([In] IntPtr pPath, [In] IntPtr pName, int nIndex, params IntPtr[] pData)
        {
            return Is64Bit ? Foam64ArraySelectFileByName(pPath, pName, nIndex, pData) : Foam32ArraySelectFileByName(pPath, pName, nIndex, pData);
        }

        /// <summary>
        /// Returns native memory that DumpBuf(mode), its only caller, passes to Foam2StringFree
        /// once the text is copied.
        /// </summary>
        internal static IntPtr Foam2String([In] IntPtr hData, FOAMTOSTRING_MODE mode)
        {
            return Is64Bit ? Foam64ToString(hData, (int)mode) : Foam32ToString(hData, (int)mode);
        }

        internal static void Foam2StringFree([In] IntPtr sz)
        {
            if (Is64Bit)
            { 
                Foam64ToStringFree(sz);
            }            
            else
            {
                Foam32ToStringFree(sz);
            }
        }
        #endregion

        /// <summary>
        /// Set by the first Dispose call, including the one the finalizer makes. A later call then
        /// neither frees nor touches the handle again.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Holds the last text built by DumpBuf() or DumpBufLine(). It persists between calls, so a
        /// call on an empty unit hands back the previous dump, or null if none was made.
        /// </summary>
        private string m_buf;

        /// <value> Set to true for error tracing.	</value>
        public bool DisplayErrors
        {
            get
            {
                return m_bDisplayErrors;
            }
            set
            {
                m_bDisplayErrors = value;
            }
        }
        /// <summary>
        /// When this is false, exceptions in the get, set and query methods are swallowed silently,
        /// and only the default or false result shows the failure. EnumArray and EnumArrayBuf
        /// report through CsFec.DisplayError regardless of this flag, because they are static.
        /// </summary>
        private bool m_bDisplayErrors;

        /// <value>indicates autodeletion of managed dataunits.	</value>
        public bool AutoDelete
        {
            get
            {
                return m_bAutodelete;
            }
            set
            {
                m_bAutodelete = value;
            }
        }
        /// <summary>
        /// Ownership flag. When it is true, resetObject and Dispose free the native unit through
        /// FoamFreeDataUnit. createDataUnit and dupDataUnit set it to true on success. getSubUnit
        /// and insertElementAsSubUnit clear it on wrappers that only point into another unit.
        /// setDataUnit leaves it unchanged when it swaps the handle, so a new handle inherits the
        /// old ownership.
        /// </summary>
        private bool m_bAutodelete;

        /// <value>Handle to FOAM C# data structure.	</value>
        public IntPtr Data
        {
            get
            {
                return m_hData;
            }
        }

        /// <value>
        /// NULL-Data unit.
        /// </value>
        public static IntPtr NULLDataUnit = IntPtr.Zero;

        /// <value>
        /// NULL-Enum-Handle.
        /// </value>
        public static IntPtr NULLEnumHandle = IntPtr.Zero;

        /// <value>
        /// if true, DumpBuf functions use old DumpBuf way used (output with \t)
        /// </value>
        public static bool DumpBufViaEnum = false;

        /// <value>
        /// if DumpBufVieEnum false, this defines the mode to
        /// getting the buffer content converted into a string.
        ///
        /// Because the CS-conversion between different representations of strings in different
        /// hardware environments is sometimes not safe, this mode can be changed by setting
        /// this parameter to \n
        /// FOAMTOSTRING_DEFAULT\n
        /// FOAMTOSTRING_MINIMAL\n
        /// \n
        /// with
        /// FOAMTOSTRING_DEFAULT -> array member content is separated by space (" "),
        /// FOAMTOSTRING_MINIMAL -> array member content is separated separated by '\0' character
        ///                         unit beginning and ending is enclosed by '\0' each.
        /// </value>
        public static FOAMTOSTRING_MODE DumpBufFoam2StringMode = FOAMTOSTRING_MODE.Default;

        /// <value>
        /// CS-DataUnit object to Ofma-DataUnit object conversion.\n
        /// pointer to DataUnit
        /// </value>
        ///
        /// SampleCode:
        /// --------------------
        ///	IntPtr myData = new CsFoam::CsFoamDataUnit();
        /// --------------------
        public static implicit operator IntPtr(CsFoamDataUnit oData)
        {
            // Hands out the raw handle without transferring ownership; this object still frees it
            // according to AutoDelete. A null reference throws NullReferenceException here.
            return (oData.Data);
        }

        /// <summary>
        /// Class constructor\n
        /// FOAM: FUNCTIONS \n
        /// FoamCreateDataUnit \n
        /// </summary>
        public CsFoamDataUnit():
            this(false, false)
        {}

        /// <summary>
        /// Class constructor\n
        /// FOAM: FUNCTIONS \n
        /// FoamCreateDataUnit \n
        /// </summary>
        public CsFoamDataUnit(bool arg_bCreateDataUnit) :
        this(arg_bCreateDataUnit, false)
        {}

        /// <summary>
        /// Class constructor\n
        /// FOAM: FUNCTIONS \n
        /// FoamCreateDataUnitWithEncoding \n
        /// </summary>
        public CsFoamDataUnit(bool arg_bCreateDataUnit, FOAM_ENCODING encoding):
        this(arg_bCreateDataUnit, encoding, false)
        {}
        
        /// <summary>
        /// Native handle of the unit. IntPtr.Zero means the object holds no data, and the get and
        /// set methods then return their default or false without calling the library.
        /// </summary>
        IntPtr m_hData = IntPtr.Zero;

        /// <summary>
        /// Class constructor\n
        /// FOAM: FUNCTIONS \n
        /// FoamCreateDataUnit \n
        /// </summary>
        public CsFoamDataUnit(bool arg_bCreateDataUnit, bool arg_bAutoDelete)
        {
            // createDataUnit allocates a fresh unit and sets AutoDelete to true; the line below
            // then replaces that flag.
            unsetDataUnit();
            if (arg_bCreateDataUnit)
                createDataUnit();
            // The argument overrides the true that createDataUnit has just stored. With the
            // default false, a unit created through this constructor is not freed by Dispose or by
            // the finalizer unless AutoDelete is set to true later.
            m_bAutodelete = arg_bAutoDelete;
        }

        /// <summary>
        /// Class constructor\n
        /// FOAM: FUNCTIONS \n
        /// FoamCreateDataUnitWithEncoding \n
        /// </summary>
        public CsFoamDataUnit(bool arg_bCreateDataUnit, FOAM_ENCODING encoding, bool arg_bAutoDelete)
        {
            unsetDataUnit();
            if (arg_bCreateDataUnit)
                createDataUnit(encoding);
            // As in the other constructor, the argument replaces the AutoDelete value that
            // createDataUnit(encoding) stored. Ownership follows arg_bAutoDelete even when
            // creation succeeded.
            m_bAutodelete = arg_bAutoDelete;
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        ///
        /// <param name="arg_oSrcData">
        /// Data unit handle to be used as referenced data unit.
        /// </param>
        public CsFoamDataUnit(IntPtr arg_oSrcData) :
            this(arg_oSrcData, false)
        {}

        /// <summary>
        /// Class constructor.
        /// </summary>
        ///
        /// <param name="arg_oSrcData">
        /// Data unit handle to be used as referenced data unit.
        /// </param>
        ///
        /// <param name="arg_bAutodelete">
        /// Initializes the object's autodeletion property.
        /// </param>
        public CsFoamDataUnit(IntPtr arg_oSrcData, bool arg_bAutodelete)
        {
            // Wraps an existing handle as it is. Nothing is copied, and this object frees the
            // native unit only when arg_bAutodelete is true. A zero handle gives an empty object.
            m_bAutodelete = arg_bAutodelete;
            m_hData = arg_oSrcData;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        ///
        /// <param name="arg_oSourceDataUnit">
        /// Referenced data unit. Referenced data never is deleted. Make a local copy.
        /// if this object is to be changed.
        /// </param>
        public CsFoamDataUnit(CsFoamDataUnit arg_oSourceDataUnit)
        {
            // The new object starts empty and unowned. dupDataUnit then makes an independent
            // native copy and sets AutoDelete to true, so this object frees its own copy while the
            // source keeps its unit. If the source holds no data, the result stays empty and
            // unowned.
            m_bAutodelete = false;
            unsetDataUnit();
            dupDataUnit(arg_oSourceDataUnit);
        }

        /// <summary>
        /// Class Destructor\n
        /// FOAM: FUNCTIONS \n
        /// FoamFreeDataUnit \n
        /// </summary>
        ///
        /// <param>
        /// none
        /// </param>
        ///
        /// <returns>
        /// no return
        /// </returns>
        ~CsFoamDataUnit()
        {
            // The finalizer goes through Dispose, so a unit with AutoDelete true is freed on
            // collection if nobody disposed it first.
            Dispose();
        }

        /// <summary>
        /// Class destructor called explicitly to free resources
        /// </summary>
        public void Dispose()
        {
        	// Dispose does not call GC.SuppressFinalize. The finalizer still runs later, finds
        	// disposed already set, and does nothing.
        	if (!(disposed))
        	{
        		// Resource Cleanup
        		if (m_bAutodelete) resetObject();
        		// Set whether or not anything was freed. After the first Dispose, a later change
        		// of AutoDelete has no effect on Dispose or on the finalizer.
        		disposed=true;        
        	}
        }

        /// <summary>
		/// access to the encoding of the datanunit in 
		/// COM style: you are recommended to reset the object after 
		/// using or to find other methods to save the unit the resource usage
		///
		/// CS-ENCAPSULATION: <Function>FoamSetEncoding</Function> \n
        /// </summary>
        /// <param name="encoding">new encoding</param>
        public void setEncoding(FOAM_ENCODING encoding)
        {
            // Changes the encoding on the native unit in place; this wrapper keeps no copy of it.
            FoamSetEncoding(m_hData, encoding);
        }

        /// <summary>
        /// query encoding of DataUnit
        /// </summary>
        /// <returns>encoding of this DataUnit</returns>
        public FOAM_ENCODING getEncoding()
        {
            // The native int is cast to FOAM_ENCODING unchecked, so a code that the enum does not
            // name still comes back as that number.
            return FoamGetEncoding(m_hData);
        }

        /// <summary>
        /// Test for datastructure\n
        /// </summary>
        ///
        /// <returns>
        /// TRUE if object contains valid data
        /// </returns>
        public bool isData()
        {
            // Only tests for a nonzero handle. It says nothing about whether the native unit
            // behind it still exists.
            return (m_hData != IntPtr.Zero);
        }

        /// <summary>
        /// Test for datastructure\n
        /// </summary>
        ///
        /// $param arg_hData
        ///
        /// <returns>
        /// TRUE if arg_hData contains valid Foam-data.
        /// </returns>
        public static bool isData(IntPtr arg_hData)
        {
            // Same nonzero test for a raw handle. It is used on sub-unit handles returned by the
            // library.
            return (arg_hData != IntPtr.Zero);
        }

        /// <summary>
        /// TRUE if a member element is already set.
        /// (no type check)
        /// </summary>
        ///
        /// <param name="arg_sMemberName">
        /// Name of the look up member element. Array index must be
        /// specified as argument of input parameter arg_iIndex.
        /// Index specified via fuzzy member string passed via
        /// parameter arg_sMemberName is always ignored.
        /// Use the ...at() friends in such case.
        /// Possible fuzzy member names are:
        /// 1> hugo   -> by default index 0 is selected.
        /// 2> hugo[] -> by default first index is selected.
        /// 3> hugo[final]  index.
        /// </param>
        ///
        /// <param name="arg_iIndex">
        /// Optional: If not supplied by programmer index 0 is selected,
        /// unless arg_sMemberName is a fuzzy string or arg_sMemberName
        /// indicates a struct array (see a).) For a struct array remember
        /// the token system (DU-syntax):
        ///
        /// a) X:[( struct { a[]:(); };
        ///         struct { };
        ///         struct { };
        ///         struct { q[]:("hallo","liebe","welt"); }; )]($(X[3].q[1]))
        ///         ->
        ///         looking for "X[3].q[1]" results in "liebe".
        ///         Where array index is interpreted as CASE element index.
        ///
        /// b) armyInfo:($(armyACity[3]), $(armyBCity[2]),..)
        ///
        /// c) contFoamBaseDataUnit:($(LIST_City:(city, cityID))) \n
        /// Here the look up index is used to go down to the n-th list element
        /// if LIST_City is fix size element. All elements of a variable size
        /// LIST_City can be accessed by repeated calls  (let n go from 0 to
        /// GetMemberCount() - 1).
        /// </param>
        ///
        /// <returns>
        /// TRUE if member element is already set.
        /// </returns>
        public bool isElementSet(string arg_sMemberName, int arg_iIndex = 0)
        {
            // Checks whether an element is set by walking the member's index enumeration instead
            // of reading a value, so it works for any member type. The name goes through
            // getCorrectMemberName first, and a null result (for example an empty name) returns
            // false at once.
            int i = -1;
            int iMemberIndex = arg_iIndex;
            bool isOk = false;
            string sStrippedName = null;
            if ((sStrippedName =
                getCorrectMemberName(arg_sMemberName, iMemberIndex, ref(iMemberIndex))) != null)
            {
                i = iMemberIndex;
                // -1 is mapped to index 0 for the search.
                if (i == -1)
                {
                    i = 0;
                }
                // Each search starts from a fresh cursor; getNextIndex continues from whatever
                // this handle holds.
                IntPtr hHandle = NULLEnumHandle;
                int iIndex = getFirstIndex(sStrippedName, ref(hHandle));
                // The walk stops at the wanted index or at the end marker -1. It does not assume
                // contiguous indices, so a member holding only indices 0 and 5 reports 5 as set
                // and 3 as not set.
                while (iIndex != -1 && iIndex != i)
                {
                    iIndex = getNextIndex(sStrippedName, ref(hHandle));
                }
                if (sStrippedName !=
                    arg_sMemberName)
                {
                    sStrippedName = null;
                }
                if (iIndex == i)
                {
                    isOk = true;
                }
            }
            return (isOk);
        }

        //---------------------------------------------------------------------------
        /// <summary>
        /// dump-string of stored information and return string
        ///
        /// CS-ENCAPSULATION: <Function>Foam2String</Function>
        /// </summary>
        /// <returns>dumpstring</returns>
        public string
            DumpBuf(FOAMTOSTRING_MODE mode)
        {
            // Returns null when the unit is empty or the native dump came back as a zero pointer.
            // Otherwise it returns a managed copy of the dump in the requested mode.
            String buf = null;

            if (this.isData())
            {
                IntPtr sz = Foam2String(m_hData, mode);
                if (sz != System.IntPtr.Zero)
                {	// convert from unmanaged string
                    // !!Caution!! does only work with C-Strings
                    buf = Marshal.PtrToStringAnsi(sz);
                    // Released only after PtrToStringAnsi has copied the text, so the returned
                    // string no longer depends on native memory.
                    Foam2StringFree(sz);
                }
            }
            return buf;
        }

        /// <summary>
        /// dump information of datastorage object to std-out
        /// </summary>
        public void Dump()
        {
            if (this.isData())
            {
                // DumpBufViaEnum and DumpBufFoam2StringMode are static, so changing either one
                // changes the dump style of every instance at once. The enumerated output goes
                // straight to the console, starting at indent level 1.
                if (DumpBufViaEnum)
                {
                    System.Console.WriteLine("(\n");
                    EnumDataUnit(m_hData, 1);
                    System.Console.WriteLine(")\n");
                }
                else
                {
                    System.Console.WriteLine(DumpBuf(DumpBufFoam2StringMode));
                }
            }
            return;
        }

        /// <summary>
        /// dump-string of stored information and return string
        /// </summary>
        ///
        /// <returns>dumpstring</returns>
        public string
         DumpBuf()
        {	// dump string to buffer string; no static variable needed.
            // Builds into m_buf and returns it. The enumeration path wraps the members in "(" and
            // ")" with CRLF line ends. The other path returns the native dump in
            // DumpBufFoam2StringMode.
            if (this.isData())
            {
                if (DumpBufViaEnum)
                {
                    m_buf = "(\r\n";
                    EnumDataUnitBuf(ref(m_buf), m_hData, 1);
                    m_buf += ")\r\n";
                }
                else
                {
                    m_buf = DumpBuf(DumpBufFoam2StringMode);
                }
            }
            // m_buf is not touched when the unit is empty, so the previous dump or null comes
            // back.
            return (m_buf);
        }

        //---------------------------------------------------------------------------
        /// <summary>
        /// dump-string of stored information and return string with
        /// no newline characters inside the string.
        /// </summary>
        ///
        /// <returns>dumpstring</returns>
        public string
        DumpBufLine()
        {	// dump string to buffer string; no static variable needed.
            if (this.isData())
            {
                if (DumpBufViaEnum)
                {
                    m_buf = "( ";
                    // An indent of -1 tells EnumArrayBuf to use single spaces and no line breaks,
                    // which keeps the result on one line.
                    EnumDataUnitBuf(ref(m_buf), m_hData, -1);
                    m_buf += " )";
                }
                else
                {
                    m_buf = DumpBuf(DumpBufFoam2StringMode);
                    // Flattens the native dump: tabs and carriage returns are dropped and each
                    // line feed becomes a space. For example, "(\n\tm1:(200)\n)" becomes "(
                    // m1:(200) )".
                    m_buf = m_buf.Replace("\t", "").Replace("\r", "").Replace("\n", " ");
                }
            }
            return (m_buf);
        }

        /// <summary>
        /// Prints one member to the console. The output is the type label and the member name, then
        /// every array element found through the index enumeration, then ";". Struct and data-unit
        /// elements open with "(" and have their own members printed recursively. Elements whose
        /// select call returns 0 or less are skipped without output.
        /// </summary>
        internal static void
        EnumArray(IntPtr arg_hData, String arg_sName,
            FOAM_DATA_TYPE arg_Type, int arg_iIndent)
        {
            IntPtr hHandle, hSubData;
            string typeName;
            int iIndex;
            Int32 rc = 0;
            string sz = null;
            Int16 s16 = 0;
            UInt16 u16 = 0;
            Int32 x32 = 0;
            UInt32 u32 = 0;
            Int64 x64 = 0;
            UInt64 u64 = 0;
            Double d64 = 0.0;
            Single f32 = 0.0f;
            byte a8 = 0;
            IntPtr szUnmanaged = IntPtr.Zero;
            // The member name is marshalled once and reused for every select call in the loop,
            // then released at the end of the method.
            IntPtr name = Marshal.StringToHGlobalAnsi(arg_sName);

            hHandle = NULLEnumHandle; // init here because data type can be bool...

            // This switch only picks the label printed before the member name. Types not listed
            // print as "?????".
            switch (arg_Type)
            {	// 64-bit change complete
                case FOAM_DATA_TYPE.FoamTypeBool:
                    typeName = "BOOL"; break;
                case FOAM_DATA_TYPE.FoamTypeChar:
                    typeName = "CHAR"; break;
                case FOAM_DATA_TYPE.FoamTypeUChar:
                    typeName = "UCHAR"; break;
                case FOAM_DATA_TYPE.FoamTypeShort:
                    typeName = "SHORT"; break;
                case FOAM_DATA_TYPE.FoamTypeUShort:
                    typeName = "USHORT"; break;
                case FOAM_DATA_TYPE.FoamTypeLong:
                    typeName = "LONG"; break;
                case FOAM_DATA_TYPE.FoamTypeULong:
                    typeName = "ULONG"; break;
                case FOAM_DATA_TYPE.FoamTypeLongLong:
                    typeName = "LONGLONG"; break;
                case FOAM_DATA_TYPE.FoamTypeULongLong:
                    typeName = "ULONGLONG"; break;
                case FOAM_DATA_TYPE.FoamTypeFloat:
                    typeName = "FLOAT"; break;
                case FOAM_DATA_TYPE.FoamTypeDouble:
                    typeName = "DOUBLE"; break;
                case FOAM_DATA_TYPE.FoamTypeString:
                    typeName = "STRING"; break;
                case FOAM_DATA_TYPE.FoamTypeStringCrypt:
                    typeName = "STRINGCRYPT"; break;
                case FOAM_DATA_TYPE.FoamTypeFile:
                    typeName = "FILE"; break;
                case FOAM_DATA_TYPE.FoamTypeBin:
                    typeName = "BINARY"; break;
                case FOAM_DATA_TYPE.FoamTypeStruct:
                    typeName = "STRUCT"; break;
                default:
                    typeName = "?????"; break;
            }
            // A non-negative indent gives 4 spaces per level, so level 2 starts with 8 spaces. A
            // negative indent gives a single space.
            if (arg_iIndent >= 0)
            {
                for (int i = 0; i < arg_iIndent * 4; i++)
                {
                    System.Console.Write(' ');
                }
            }
            else
            {
                System.Console.Write(' ');
            }
            System.Console.Write("{0} {1}: ", typeName,
                arg_sName);

            try
            {
                // Indices come from the enumeration, not from a counter, so gaps in the array are
                // skipped rather than printed as empty values.
                for (iIndex = FoamGetFirstIndex(arg_hData, name, ref (hHandle));
                    iIndex >= 0;
                    iIndex = FoamGetNextIndex(ref (hHandle)))
                {	// start passing each array element.
                    switch (arg_Type)
                    {
                        case FOAM_DATA_TYPE.FoamTypeBool:
                            rc = FoamArraySelectBool(
                                ref (x32), name,
                                iIndex, arg_hData, NULLDataUnit);
                            if (rc > 0)
                            {
                                System.Console.Write("{0} ",
                                    x32.ToString().ToUpper());
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeChar:
                            rc = FoamArraySelectChar(
                                ref (szUnmanaged), name,
                                iIndex, arg_hData, NULLDataUnit);
                            if (rc > 0)
                            {
                                sz = Marshal.PtrToStringAnsi(szUnmanaged);
                                System.Console.Write("{0} ", sz);
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeUChar:
                            rc = FoamArraySelectUChar(
                                ref (a8), name,
                                iIndex, arg_hData, NULLDataUnit);
                            if (rc > 0)
                            {
                                sz = a8.ToString();
                                System.Console.Write("{0} ", sz);
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeShort:
                            rc = FoamArraySelectShort(
                                ref (s16), name,
                                iIndex, arg_hData, NULLDataUnit);
                            if (rc > 0)
                            {
                                System.Console.Write("{0} ", s16.ToString());
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeUShort:
                            rc = FoamArraySelectUShort(
                                ref (u16), name,
                                iIndex, arg_hData, NULLDataUnit);
                            if (rc > 0)
                            {
                                System.Console.Write("{0} ", u16.ToString());
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeLong:
                            rc = FoamArraySelectLong(
                                ref (x32), name,
                                iIndex, arg_hData, NULLDataUnit);
                            if (rc > 0)
                            {
                                System.Console.Write("{0} ", x32.ToString());
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeULong:
                            rc = FoamArraySelectULong(
                                ref (u32), name,
                                iIndex, arg_hData, NULLDataUnit);
                            if (rc > 0)
                            {
                                System.Console.Write("{0} ", u32.ToString());
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeLongLong:
                            rc = FoamArraySelectLongLong(
                                ref (x64), name,
                                iIndex, arg_hData, NULLDataUnit);
                            if (rc > 0)
                            {
                                System.Console.Write("{0} ", x64.ToString());
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeULongLong:
                            rc = FoamArraySelectULongLong(
                                ref (u64), name,
                                iIndex, arg_hData, NULLDataUnit);
                            if (rc > 0)
                            {
                                System.Console.Write("{0} ", u64.ToString());
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeFloat:
                            rc = FoamArraySelectFloat(
                                ref (f32), name,
                                iIndex, arg_hData, NULLDataUnit);
                            if (rc > 0)
                            {
                                System.Console.Write("{0} ", f32);
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeDouble:
                            rc = FoamArraySelectDouble(
                                ref (d64),
                                name, iIndex,
                                arg_hData, NULLDataUnit);
                            if (rc > 0)
                            {
                                System.Console.Write("{0} ", d64.ToString());
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeString:
                            rc = FoamArraySelectString(
                                ref (szUnmanaged),
                                name, iIndex,
                                arg_hData, NULLDataUnit);
                            if (rc > 0)
                            {
                                // dump as ASCII:
                                sz = Marshal.PtrToStringAnsi(szUnmanaged);
                                System.Console.Write("\"{0}\" ", sz);
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeStringCrypt:
                            rc = FoamArraySelectStringCrypt(
                                ref (szUnmanaged),
                                name, iIndex,
                                arg_hData, NULLDataUnit);
                            if (rc > 0)
                            {
                                // dump as ASCII:
                                sz = Marshal.PtrToStringAnsi(szUnmanaged);
                                System.Console.Write("\"{0}\" ", sz);
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeStruct:
                        case FOAM_DATA_TYPE.FoamTypeDataUnit:
                            // The first struct element follows the member label on the same line.
                            // Later elements start on the new line left by the previous ")" and
                            // get the member's own indent.
                            if (iIndex > 0)
                            {
                                if (arg_iIndent >= 0)
                                {
                                    for (int i = 0;
                                        i < arg_iIndent * 4; i++)
                                    {
                                        System.Console.Write(' ');
                                    }
                                }
                                else
                                {
                                    System.Console.Write(' ');
                                }
                            }
                            System.Console.Write("( ");
                            // The sub-unit handle is selected from the parent and only read here;
                            // it is never freed by the dump.
                            hSubData = FoamArraySelectSubUnit(name,
                                iIndex, arg_hData, NULLDataUnit);
                            if (isData(hSubData))
                            { // digg
                                EnumDataUnit(hSubData, arg_iIndent + 1);
                            }

                            if (arg_iIndent >= 0)
                            {
                                for (int i = 0;
                                    i < arg_iIndent * 4 + 4; i++)
                                {
                                    System.Console.Write(' ');
                                }
                            }
                            else
                            {
                                System.Console.Write(' ');
                            }
                            System.Console.WriteLine(')');
                            break;
                    }
                }

                System.Console.WriteLine(";");
            }
            catch (Exception e)
            {
                CsFec.DisplayError(e);
                // just display...
            }

            // The catch above takes every exception, so the name buffer is released on every path
            // that reaches the try.
            Marshal.FreeHGlobal(name);
        }

        //---------------------------------------------------------------------------
        internal static void
        EnumArrayBuf(ref string arg_sBuf, IntPtr arg_hData, String arg_sName,
            FOAM_DATA_TYPE arg_Type, int arg_iIndent)
        {
            // Buffer variant of EnumArray. It appends one member to arg_sBuf instead of writing to
            // the console, keeping the text already in arg_sBuf in front, so EnumDataUnitBuf can
            // call it once per member on the same buffer. For indent 1 and a LONG member m1
            // holding 200 and 300, the appended text is "    LONG m1: 200 300 ; " followed by a
            // line break.
            IntPtr hHandle, hSubData;
            string typeName;
            int iIndex;
            Int32 rc = 0;
            string sz = null;
            Int16 s16 = 0;
            UInt16 u16 = 0;
            Int32 x32 = 0;
            UInt32 u32 = 0;
            Int64 x64 = 0;
            UInt64 u64 = 0;
            Double d64 = 0.0;
            Single f32 = 0.0f;
            byte a8 = 0;
            IntPtr szUnmanaged = IntPtr.Zero;
            IntPtr name = Marshal.StringToHGlobalAnsi(arg_sName);
            // Seeded with the caller's text. The final ToString is written back to arg_sBuf at the
            // end of the method.
            StringBuilder sb = new StringBuilder(
                arg_sBuf);

            switch (arg_Type)
            {	// 64-bit change complete
                case FOAM_DATA_TYPE.FoamTypeBool:
                    typeName = "BOOL"; break;
                case FOAM_DATA_TYPE.FoamTypeChar:
                    typeName = "CHAR"; break;
                case FOAM_DATA_TYPE.FoamTypeUChar:
                    typeName = "UCHAR"; break;
                case FOAM_DATA_TYPE.FoamTypeShort:
                    typeName = "SHORT"; break;
                case FOAM_DATA_TYPE.FoamTypeUShort:
                    typeName = "USHORT"; break;
                case FOAM_DATA_TYPE.FoamTypeLong:
                    typeName = "LONG"; break;
                case FOAM_DATA_TYPE.FoamTypeULong:
                    typeName = "ULONG"; break;
                case FOAM_DATA_TYPE.FoamTypeLongLong:
                    typeName = "LONGLONG"; break;
                case FOAM_DATA_TYPE.FoamTypeULongLong:
                    typeName = "ULONGLONG"; break;
                case FOAM_DATA_TYPE.FoamTypeFloat:
                    typeName = "FLOAT"; break;
                case FOAM_DATA_TYPE.FoamTypeDouble:
                    typeName = "DOUBLE"; break;
                case FOAM_DATA_TYPE.FoamTypeString:
                    typeName = "STRING"; break;
                case FOAM_DATA_TYPE.FoamTypeStringCrypt:
                    typeName = "STRINGCRYPT"; break;
                case FOAM_DATA_TYPE.FoamTypeFile:
                    typeName = "FILE"; break;
                case FOAM_DATA_TYPE.FoamTypeBin:
                    typeName = "BINARY"; break;
                case FOAM_DATA_TYPE.FoamTypeStruct:
                    typeName = "STRUCT"; break;
                case FOAM_DATA_TYPE.FoamTypeDataUnit:
                    typeName = "DATAUNIT"; break;
                default:
                    typeName = "?????"; break;
            }
            if (arg_iIndent >= 0)
            {
                for (int i = 0; i < arg_iIndent * 4; i++)
                {
                    sb.Append(" ");
                }
            }
            else
            {
                sb.Append(" ");
            }
            sb.AppendFormat("{0} {1}: ", typeName, arg_sName);

            try
            {
                hHandle = NULLEnumHandle; // init here because data type can be bool...
                iIndex = FoamGetFirstIndex(arg_hData, name, ref hHandle);
                while (iIndex >= 0)
                {	// passing each array element.
                    switch (arg_Type)
                    {
                        case FOAM_DATA_TYPE.FoamTypeBool:
                            rc = FoamArraySelectBool(ref (x32), name, iIndex, arg_hData, NULLDataUnit);
                            if (rc > 0)
                            {
                                sb.AppendFormat("{0} ", x32.ToString().ToUpper());
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeChar:
                            rc = FoamArraySelectChar(ref (szUnmanaged), name, iIndex, arg_hData, NULLDataUnit);
                            if (rc > 0)
                            {
                                sz = Marshal.PtrToStringAnsi(szUnmanaged);
                                sb.AppendFormat("{0} ", sz);
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeUChar:
                            rc = FoamArraySelectUChar(ref (a8), name, iIndex, arg_hData, NULLDataUnit);
                            if (rc > 0)
                            {
                                sz = a8.ToString();
                                sb.AppendFormat("{0} ", sz);
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeShort:
                            rc = FoamArraySelectShort(ref (s16), name, iIndex, arg_hData, NULLDataUnit);
                            if (rc > 0)
                            {
                                sb.AppendFormat("{0} ", s16);
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeUShort:
                            rc = FoamArraySelectUShort(ref (u16), name, iIndex, arg_hData, NULLDataUnit);
                            if (rc > 0)
                            {
                                sb.AppendFormat("{0} ", u16);
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeLong:
                            rc = FoamArraySelectLong(ref (x32), name, iIndex, arg_hData, NULLDataUnit);
                            if (rc > 0)
                            {
                                sb.AppendFormat("{0} ", x32);
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeULong:
                            rc = FoamArraySelectULong(ref (u32), name, iIndex, arg_hData, NULLDataUnit);
                            if (rc > 0)
                            {
                                sb.AppendFormat("{0} ", u32);
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeLongLong:
                            rc = FoamArraySelectLongLong(ref (x64), name, iIndex, arg_hData, NULLDataUnit);
                            if (rc > 0)
                            {
                                sb.AppendFormat("{0} ", x64);
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeULongLong:
                            rc = FoamArraySelectULongLong(ref (u64), name, iIndex, arg_hData, NULLDataUnit);
                            if (rc > 0)
                            {
                                sb.AppendFormat("{0} ", u64);
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeFloat:
                            rc = FoamArraySelectFloat(ref (f32), name, iIndex, arg_hData, NULLDataUnit);
                            if (rc > 0)
                            {
                                sb.AppendFormat("{0} ", f32);
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeDouble:
                            rc = FoamArraySelectDouble(
                                ref (d64),
                                name, iIndex,
                                arg_hData, NULLDataUnit);
                            if (rc > 0)
                            {
                                sb.AppendFormat("{0} ", d64);
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeString:
                            rc = FoamArraySelectString(ref (szUnmanaged), name, iIndex,arg_hData, NULLDataUnit);
                            if (rc > 0)
                            {	// dump as ASCII:
                                sz = Marshal.PtrToStringAnsi(szUnmanaged);
                                sb.AppendFormat("\"{0}\" ", sz);
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeStringCrypt:
                            rc = FoamArraySelectStringCrypt(ref (szUnmanaged), name, iIndex, arg_hData, NULLDataUnit);
                            if (rc > 0)
                            {	// dump as ASCII:
                                sz = Marshal.PtrToStringAnsi(szUnmanaged);
                                sb.AppendFormat("\"{0}\" ", sz);
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeStruct:
                        case FOAM_DATA_TYPE.FoamTypeDataUnit:
                            // With a non-negative indent, every struct element starts on a new
                            // line at the member's indent, and its "(" is followed by another line
                            // break. A negative indent keeps everything on one line, separated by
                            // single spaces.
                            if (arg_iIndent >= 0)
                            {
                                sb.AppendLine();
                                for (int i = 0; i < arg_iIndent * 4; i++)
                                {
                                    sb.Append(" ");
                                }
                            }
                            else
                            {
                                sb.Append(" ");
                            }
                            sb.Append("( ");
                            if (arg_iIndent >= 0)
                            {
                                sb.AppendLine();
                            }
                            hSubData = FoamArraySelectSubUnit(name, iIndex, arg_hData, NULLDataUnit);
                            if (isData(hSubData))
                            {	// digg
                                // The sub-unit is dumped into its own empty buffer first and then
                                // appended. The recursive call therefore cannot rewrite the text
                                // gathered so far in sb.
                                string szSub = String.Empty;
                                // -1 stays -1 for nested units, so a single-line dump stays on one
                                // line at every depth. Otherwise each nesting level adds one step
                                // of 4 spaces.
                                EnumDataUnitBuf(ref szSub, hSubData, (arg_iIndent < 0) ? -1 : arg_iIndent + 1);
                                sb.Append(szSub);
                            }

                            if (arg_iIndent >= 0)
                            {
                                for (int i = 0; i < arg_iIndent * 4; i++)
                                {
                                    sb.Append(" ");
                                }
                            }
                            else
                            {
                                sb.Append(" ");
                            }
                            sb.Append(")");
                            break;
                    }
                    // Advances the same cursor that FoamGetFirstIndex primed. The loop ends when a
                    // negative index comes back.
                    iIndex = FoamGetNextIndex(ref hHandle);
                }
                // Closes the member with "; ". The line break after it is added only for
                // non-negative indents, which keeps DumpBufLine output on one line.
                sb.Append("; ");
                if (arg_iIndent >= 0)
                {
                    sb.AppendLine();
                }
            }
            catch (Exception e)
            {
                CsFec.DisplayError(e); // just display...
            }
            Marshal.FreeHGlobal(name);
            // Runs after the catch too, so text appended before an exception still reaches the
            // caller.
            arg_sBuf = sb.ToString();
        }

        /// <summary>
        /// Enumerate complete datastorage and output into std::out.
        ///
        /// CS-ENCAPSULATION: <Function>FoamGetFirstElement</Function>\n
        /// </summary>
        /// <string>
        /// arg_hData
        /// </string>
        /// <param name="arg_iIndent">Indent being applied by beginning of each line.</param>
        /// <returns>no return value</returns>
        public static void
        EnumDataUnit(IntPtr arg_hData,
            int arg_iIndent)
        {
            // Walks all members of the unit in enumeration order and prints each one through
            // EnumArray. The loop ends when the library reports type 0.
            FOAM_DATA_TYPE
                type;
            IntPtr hHandle = NULLEnumHandle;
            IntPtr name = IntPtr.Zero;
            try
            {
                type = FoamGetFirstElement(arg_hData, ref name, ref hHandle);
                while (type != FOAM_DATA_TYPE.FoamTypeInvalid)
                {
                    // Copied at once, before the next FoamGetNextElement call overwrites name.
                    String s = Marshal.PtrToStringAnsi(name); // otherwise encoding mess
                    EnumArray(arg_hData, s,
                    type, arg_iIndent);
                    type = FoamGetNextElement(ref name, ref hHandle);
                }
            }
            catch (Exception e)
            {
                CsFec.DisplayError(e); // just display...
            }
        }

        /// <summary>
        /// Enumerate complete datastorage and output into std::out.
        ///
        /// CS-ENCAPSULATION: <Function>FoamGetFirstElement</Function>\n
        /// </summary>
        /// <string>
        /// arg_hData
        /// </string>
        /// <param name="arg_iIndent">Indent being applied by beginning of each line.</param>
        /// <returns>no return value</returns>
        public static void
        EnumDataUnitBuf(ref string arg_sBuf, IntPtr arg_hData, int arg_iIndent)
        {
            FOAM_DATA_TYPE type;
            IntPtr hHandle = NULLEnumHandle;
            IntPtr name = IntPtr.Zero;

            try
            {
                // Same walk as EnumDataUnit, except each member is appended to arg_sBuf instead of
                // going to the console.
                type = FoamGetFirstElement(arg_hData, ref name, ref hHandle);
                while (type != FOAM_DATA_TYPE.FoamTypeInvalid)
                {
                    String s = Marshal.PtrToStringAnsi(name); // otherwise encoding mess

                    EnumArrayBuf(ref arg_sBuf, 
                                arg_hData, s,
                                type, arg_iIndent);
                    type = FoamGetNextElement(ref name, ref hHandle);
                }
            }
            catch
            {
                // On any exception the whole buffer is replaced with CsFec.GetErrorString(), so
                // text gathered before the failure is discarded.
                arg_sBuf = CsFec.GetErrorString();
            }
        }

        /// <summary>
        /// Query current data handle.\n
        /// Allows referencing data level (no anylysis by this class).
        /// </summary>
        ///
        /// <returns>
        /// Pointer to Foam-data member instance.
        /// </returns>
        public IntPtr getDataUnit()
        {
            // Returns the raw handle. Ownership stays with this object as AutoDelete says.
            return (m_hData);
        }

        /// <summary>
        /// Query pointer to subunit. This subunit is set as referenced\n
        /// data unit for target data unit object (arg_roTargetDataUnit).\n
        /// Note: AutoDelete set to false (member won't be deleted).\n
        /// Allover range checks are done.\n
        ///
        /// CS-ENCAPSULATION: <Function>FoamArraySelectSubUnit</Function>\n
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of the look up member element. Array index must be
        /// specified as argument of input parameter arg_iIndex.
        /// Index specified via fuzzy member string passed via
        /// parameter arg_sMemberName is always ignored.
        /// Use the ...sub() friends in such case.
        /// Possible fuzzy member names are:
        /// 1> hugo   -> by default index 0 is selected.
        /// 2> hugo[] -> by default first index is selected.
        /// 3> hugo[final]  index.
        /// </param>
        ///
        /// <param name="arg_roTargetDataUnit">
        /// Const. reference to foreign data unit object.\n
        /// Content of this variable in destructuvely overwritten\n
        /// by passed value (arg_hDataUnit).
        /// </param>
        ///
        /// <returns>
        /// TRUE if sub unit is OK.
        /// </returns>
        public bool
        getSubUnit(String arg_sName,
            ref CsFoamDataUnit arg_roTargetDataUnit)
        {
            // Always selects index 0 of the member.
            return (getSubUnit(arg_sName, 0, ref (arg_roTargetDataUnit)));
        }

        /// <summary>
        /// Query pointer to subunit at the given index. This subunit is set as\n
        /// referenced data unit for target data unit object (arg_roTargetDataUnit).\n
        /// Note: AutoDelete set to false (member won't be deleted).\n
        ///
        /// CS-ENCAPSULATION: <Function>FoamArraySelectSubUnit</Function>\n
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of the look up member element.
        /// </param>
        ///
        /// <param name="arg_iIndex">
        /// Array index of the sub unit.
        /// </param>
        ///
        /// <param name="arg_roTargetDataUnit">
        /// Reference to foreign data unit object that receives the sub unit.
        /// </param>
        ///
        /// <returns>
        /// TRUE if sub unit is OK.
        /// </returns>
        public bool
        getSubUnit(String arg_sName, int arg_iIndex,
            ref CsFoamDataUnit arg_roTargetDataUnit)
        {
            if (this.isData())
            {
                try
                {
                    IntPtr hString = Marshal.StringToHGlobalAnsi(arg_sName);
                    // The target's old handle goes through setDataUnit, which frees it first if
                    // the target owned it. The target then points at the selected sub-unit. A null
                    // target throws inside the try, and that is reported only when DisplayErrors
                    // is set.
                    arg_roTargetDataUnit.setDataUnit(
                        FoamArraySelectSubUnit(hString,
                            arg_iIndex, m_hData, NULLDataUnit));
                    Marshal.FreeHGlobal(hString);
                    if (arg_roTargetDataUnit.isData())
                    {
                        // The target only refers into this unit's data, so AutoDelete is cleared
                        // to keep it from freeing the sub-unit. When the select finds nothing, the
                        // target is left empty and false comes back.
                        arg_roTargetDataUnit.AutoDelete = false;
                        return (true);
                    }
                    return (false);
                }
                catch (Exception e)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(e);
                    // just display...
                }
            }
            return (false);
        }

        /// <summary>
        /// Query handle to subunit. Used for internal referencing\n
        /// via member pData private member "own" content pointer.
        ///
        /// CS-ENCAPSULATION: <Function>FoamSelectSubUnit</Function>
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of the look up member element. Array index must be
        /// specified as argument of input parameter arg_iIndex.
        /// Index specified via fuzzy member string passed via
        /// parameter arg_sMemberName is always ignored.
        /// Use the ...at() friends in such case.
        /// Possible fuzzy member names are:
        /// 1> hugo   -> by default index 0 is selected.
        /// 2> hugo[] -> by default first index is selected.
        /// 3> hugo[final]  index.
        /// </param>
        ///
        /// <param name="arg_iIndex">
        /// Optional: If not supplied by programmer index 0 is selected,
        /// unless arg_sMemberName is a fuzzy string or arg_sMemberName
        /// indicates a struct array.
        /// </param>
        ///
        /// <returns>
        /// Handle to subunit; NULLDataUnit if not found
        /// </returns>
        public IntPtr
        getSubUnit(String arg_sName, int arg_iIndex = 0)
        {
            if (this.isData())
            {
                try
                {
                    IntPtr hString = Marshal.StringToHGlobalAnsi(arg_sName);
                    // Returns NULLDataUnit when the unit is empty, when the member is not found,
                    // or when the call throws. copyElementFrom wraps the result with AutoDelete
                    // false, so nothing in this class frees it.
                    IntPtr iHandle =
                        FoamArraySelectSubUnit(hString,
                            arg_iIndex, m_hData, NULLDataUnit);
                    Marshal.FreeHGlobal(hString);
                    return iHandle;
                }
                catch (Exception e)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(e);
                    // just display...
                }
            }
            return NULLDataUnit;
        }

        /// <summary>
        /// Query bool value of specified data unit.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of the look up member element. Array index must be
        /// specified as argument of input parameter arg_iIndex.
        /// Index specified via fuzzy member string passed via
        /// parameter arg_sMemberName is always ignored.
        /// Use the ...at() friends in such case.
        /// Possible fuzzy member names are:
        /// 1> hugo   -> by default index 0 is selected.
        /// 2> hugo[] -> by default first index is selected.
        /// 3> hugo[final]  index.
        /// </param>
        ///
        /// <param name="arg_bDefault">
        /// Initial bool value returned when look up was not successfull
        /// (when TRUE is returned),\n
        /// due to invalid name.\n
        /// </param>
        ///
        /// <param name="arg_piErrStore">
        /// reference to variable that stores return value of library call\n
        /// </param>
        ///
        /// <param name="arg_bDefault">
        /// Optional: If not supplied by programmer index 0 is selected,
        /// unless arg_sName is a fuzzy string or arg_sName
        /// indicates a struct array (see a).) For a struct array remember
        /// the token system (DU-syntax):
        ///
        /// a) X:[( struct { a[]:(); };
        ///         struct { };
        ///         struct { };
        ///         struct { q[]:("hallo","liebe","welt"); }; )]($(X[3].q[1]))
        ///         ->
        ///         looking for "X[3].q[1]" results in "liebe".
        ///         Where array index is interpreted as CASE element index.
        ///
        /// b) armyInfo:($(armyACity[3]), $(armyBCity[2]),..)
        ///
        /// c) contFoamBaseDataUnit:($(LIST_City:(city, cityID))) \n
        /// Here the look up index is used to go down to the n-th list element
        /// if LIST_City is fix size element. All elements of a variable size
        /// LIST_City can be accessed by repeated calls  (let n go from 0 to
        /// GetMemberCount() - 1).
        /// </param>
        ///
        /// <returns>
        /// see a) below.
        /// </returns>
        public bool
        getBool(string arg_sName, bool arg_bDefault,
         ref int arg_piErrStore, int arg_iIndex = 0)
        {
            // All typed getters share one contract. An empty unit returns the default without
            // writing arg_piErrStore. Otherwise arg_piErrStore receives the library status, and a
            // status of 0 returns the default.
            if (!this.isData())
            {
                return arg_bDefault;
            }
            Int32 storage = 0;
            try
            {
                IntPtr hString = Marshal.StringToHGlobalAnsi(arg_sName);
                arg_piErrStore = FoamArraySelectBool(ref (storage),
                        hString, arg_iIndex, m_hData, NULLDataUnit);
                Marshal.FreeHGlobal(hString);
            }
            catch (Exception e)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(e);
                // just display...
            }
            // If the native call throws, arg_piErrStore keeps whatever the caller passed in. A
            // value of 0 then gives the default, and any other value gives the zero-initialised
            // storage, here false. The same holds for every typed getter below.
            if (arg_piErrStore == 0)
            {
                return (arg_bDefault);
            }
            else
            {
                // The select writes an int, and any nonzero value reads as true.
                return (storage != 0);
            }
        }

        /// <summary>
        /// Query character value of specified data unit.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of the look up member element. Array index must be
        /// specified as argument of input parameter arg_iIndex.
        /// Index specified via fuzzy member string passed via
        /// parameter arg_sMemberName is always ignored.
        /// Use the ...at() friends in such case.
        /// Possible fuzzy member names are:
        /// 1> hugo   -> by default index 0 is selected.
        /// 2> hugo[] -> by default first index is selected.
        /// 3> hugo[final]  index.
        /// </param>
        ///
        /// <param name="arg_cDefault">
        /// Initial character value returned when look up was not
        /// successfull (when TRUE is returned), due to invalid name
        /// </param>
        ///
        /// <param name="arg_piErrStore">
        /// reference to variable that returns value of library call\n
        /// </param>
        ///
        /// <param name="arg_bDefault">
        /// Optional: If not supplied by programmer index 0 is selected,
        /// unless arg_sName is a fuzzy string or arg_sName
        /// indicates a struct array (see a).) For a struct array remember
        /// the token system (DU-syntax):
        ///
        /// a) X:[( struct { a[]:(); };
        ///         struct { };
        ///         struct { };
        ///         struct { q[]:("hallo","liebe","welt"); }; )]($(X[3].q[1]))
        ///         ->
        ///         looking for "X[3].q[1]" results in "liebe".
        ///         Where array index is interpreted as CASE element index.
        ///
        /// b) armyInfo:($(armyACity[3]), $(armyBCity[2]),..)
        ///
        /// c) contFoamBaseDataUnit:($(LIST_City:(city, cityID))) \n
        /// Here the look up index is used to go down to the n-th list element
        /// if LIST_City is fix size element. All elements of a variable size
        /// LIST_City can be accessed by repeated calls  (let n go from 0 to
        /// GetMemberCount() - 1).
        /// </param>
        ///
        /// <returns>
        /// see a) below
        /// </returns>
        ///
        public char
        getChar(string arg_sName, char arg_cDefault,
           ref int arg_piErrStore, int arg_iIndex = 0)
        {
            if (!this.isData())
            {
                return arg_cDefault;
            }
            // For a char member the library hands back a string pointer, and only its first
            // character is returned.
            IntPtr storage = IntPtr.Zero;
            string s;
            try
            {
                IntPtr hString = Marshal.StringToHGlobalAnsi(arg_sName);
                arg_piErrStore =
                FoamArraySelectChar(ref(storage),
                    hString, arg_iIndex, m_hData, NULLDataUnit);
                Marshal.FreeHGlobal(hString);
            }
            catch (Exception e)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(e);
                // just display...
            }
            if (arg_piErrStore == 0)
            {
                return (arg_cDefault);
            }
            else
            {
                // PtrToStringAnsi returns null for a zero pointer, and null maps to the default
                // below.
                s = Marshal.PtrToStringAnsi(storage);
                if (s != null)
                {
                    return (s.ToCharArray()[0]);
                }
                else
                {
                    return (arg_cDefault);
                }
            }
        }

        /// <summary>
        /// Query character value of specified data unit.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of the look up member element. Array index must be
        /// specified as argument of input parameter arg_iIndex.
        /// Index specified via fuzzy member string passed via
        /// parameter arg_sMemberName is always ignored.
        /// Use the ...at() friends in such case.
        /// Possible fuzzy member names are:
        /// 1> hugo   -> by default index 0 is selected.
        /// 2> hugo[] -> by default first index is selected.
        /// 3> hugo[final]  index.
        /// </param>
        ///
        /// <param name="arg_cDefault">
        /// Initial character value returned when look up was not
        /// successfull (when TRUE is returned), due to invalid name
        /// </param>
        ///
        /// <param name="arg_piErrStore">
        /// reference to variable that returns value of library call\n
        /// </param>
        ///
        /// <param name="arg_bDefault">
        /// Optional: If not supplied by programmer index 0 is selected,
        /// unless arg_sName is a fuzzy string or arg_sName
        /// indicates a struct array (see a).) For a struct array remember
        /// the token system (DU-syntax):
        ///
        /// a) X:[( struct { a[]:(); };
        ///         struct { };
        ///         struct { };
        ///         struct { q[]:("hallo","liebe","welt"); }; )]($(X[3].q[1]))
        ///         ->
        ///         looking for "X[3].q[1]" results in "liebe".
        ///         Where array index is interpreted as CASE element index.
        ///
        /// b) armyInfo:($(armyACity[3]), $(armyBCity[2]),..)
        ///
        /// c) contFoamBaseDataUnit:($(LIST_City:(city, cityID))) \n
        /// Here the look up index is used to go down to the n-th list element
        /// if LIST_City is fix size element. All elements of a variable size
        /// LIST_City can be accessed by repeated calls  (let n go from 0 to
        /// GetMemberCount() - 1).
        /// </param>
        ///
        /// <returns>
        /// see a) below for details.
        /// </returns>
        ///
        public byte
        getUChar(string arg_sName, byte arg_cDefault,
         ref int arg_piErrStore, int arg_iIndex = 0)
        {
            if (!this.isData())
            {
                return arg_cDefault;
            }

            // Same contract as getBool. The byte comes back as stored, 0 to 255.
            byte storage = 0;
            try
            {
                IntPtr hString = Marshal.StringToHGlobalAnsi(arg_sName);
                arg_piErrStore =
                    FoamArraySelectUChar(ref (storage),
                    hString, arg_iIndex, m_hData, NULLDataUnit);
                Marshal.FreeHGlobal(hString);
            }
            catch (Exception e)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(e);
                // just display...
            }
            if (arg_piErrStore == 0)
            {
                return (arg_cDefault);
            }
            else
            {
                return (storage);
            }
        }

        /// <summary>
        /// Query short value of specified data unit.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of the look up member element. Array index must be
        /// specified as argument of input parameter arg_iIndex.
        /// Index specified via fuzzy member string passed via
        /// parameter arg_sMemberName is always ignored.
        /// Use the ...at() friends in such case.
        /// Possible fuzzy member names are:
        /// 1> hugo   -> by default index 0 is selected.
        /// 2> hugo[] -> by default first index is selected.
        /// 3> hugo[final]  index.
        /// </param>
        ///
        /// <param name="arg_wDefault">
        /// Initial short value returned when look up was not
        /// successfull (when TRUE is returned), due to invalid name
        /// </param>
        ///
        /// <param name="arg_piErrStore">
        /// reference to variable that returns value of library call
        /// </param>
        ///
        /// <param name="arg_bDefault">
        /// Optional: If not supplied by programmer index 0 is selected,
        /// unless arg_sName is a fuzzy string or arg_sName
        /// indicates a struct array (see a).) For a struct array remember
        /// the token system (DU-syntax):
        ///
        /// a) X:[( struct { a[]:(); };
        ///         struct { };
        ///         struct { };
        ///         struct { q[]:("hallo","liebe","welt"); }; )]($(X[3].q[1]))
        ///         ->
        ///         looking for "X[3].q[1]" results in "liebe".
        ///         Where array index is interpreted as CASE element index.
        ///
        /// b) armyInfo:($(armyACity[3]), $(armyBCity[2]),..)
        ///
        /// c) contFoamBaseDataUnit:($(LIST_City:(city, cityID))) \n
        /// Here the look up index is used to go down to the n-th list element
        /// if LIST_City is fix size element. All elements of a variable size
        /// LIST_City can be accessed by repeated calls  (let n go from 0 to
        /// GetMemberCount() - 1).
        /// </param>
        ///
        /// <returns>
        /// see a) below for details.
        /// </returns>
        ///
        public short
        getShort(string arg_sName, short arg_wDefault,
         ref int arg_piErrStore, int arg_iIndex = 0)
        {
            if (!this.isData())
            {
                return arg_wDefault;
            }

            // Same contract as getBool. The value is read as 16 bits, -32768 to 32767.
            Int16 storage = 0;
            try
            {
                IntPtr hString = Marshal.StringToHGlobalAnsi(arg_sName);
                arg_piErrStore =
                    FoamArraySelectShort(ref(storage),
                    hString, arg_iIndex, m_hData, NULLDataUnit);
                Marshal.FreeHGlobal(hString);
            }
            catch (Exception e)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(e);
                // just display...
            }
            if (arg_piErrStore == 0)
            {
                return (arg_wDefault);
            }
            else
            {
                return (storage);
            }
        }

        /// <summary>
        /// Query unsigned short value of specified data unit.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of the look up member element. Array index must be
        /// specified as argument of input parameter arg_iIndex.
        /// Index specified via fuzzy member string passed via
        /// parameter arg_sMemberName is always ignored.
        /// Use the ...at() friends in such case.
        /// Possible fuzzy member names are:
        /// 1> hugo   -> by default index 0 is selected.
        /// 2> hugo[] -> by default first index is selected.
        /// 3> hugo[final]  index.
        /// </param>
        ///
        /// <param name="arg_wDefault">
        /// Initial short value returned when look up was not
        /// successfull (when TRUE is returned), due to invalid name
        /// </param>
        ///
        /// <param name="arg_piErrStore">
        /// reference to variable that returns value of library call
        /// </param>
        ///
        /// <param name="arg_bDefault">
        /// Optional: If not supplied by programmer index 0 is selected,
        /// unless arg_sName is a fuzzy string or arg_sName
        /// indicates a struct array (see a).) For a struct array remember
        /// the token system (DU-syntax):
        ///
        /// a) X:[( struct { a[]:(); };
        ///         struct { };
        ///         struct { };
        ///         struct { q[]:("hallo","liebe","welt"); }; )]($(X[3].q[1]))
        ///         ->
        ///         looking for "X[3].q[1]" results in "liebe".
        ///         Where array index is interpreted as CASE element index.
        ///
        /// b) armyInfo:($(armyACity[3]), $(armyBCity[2]),..)
        ///
        /// c) contFoamBaseDataUnit:($(LIST_City:(city, cityID))) \n
        /// Here the look up index is used to go down to the n-th list element
        /// if LIST_City is fix size element. All elements of a variable size
        /// LIST_City can be accessed by repeated calls  (let n go from 0 to
        /// GetMemberCount() - 1).
        /// </param>
        ///
        /// <returns>
        /// see a) below for details.
        /// </returns>
        ///
        public ushort
        getUShort(string arg_sName, ushort arg_wDefault,
         ref int arg_piErrStore, int arg_iIndex = 0)
        {
            if (!this.isData())
            {
                return arg_wDefault;
            }

            // Same contract as getBool. The value is read as unsigned 16 bits, 0 to 65535.
            UInt16 storage = 0;
            try
            {
                IntPtr hString = Marshal.StringToHGlobalAnsi(arg_sName);
                arg_piErrStore =
                    FoamArraySelectUShort(ref(storage),
                    hString, arg_iIndex, m_hData, NULLDataUnit);
                Marshal.FreeHGlobal(hString);
            }
            catch (Exception e)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(e);
                // just display...
            }
            if (arg_piErrStore == 0)
            {
                return (arg_wDefault);
            }
            else
            {
                return (storage);
            }
        }

        /// <summary>
        /// Query long value of specified data unit.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of the look up member element. Array index must be
        /// specified as argument of input parameter arg_iIndex.
        /// Index specified via fuzzy member string passed via
        /// parameter arg_sMemberName is always ignored.
        /// Use the ...at() friends in such case.
        /// Possible fuzzy member names are:
        /// 1> hugo   -> by default index 0 is selected.
        /// 2> hugo[] -> by default first index is selected.
        /// 3> hugo[final]  index.
        /// </param>
        ///
        /// <param name="arg_lDefault">
        /// Initial long value returned when look up was not
        /// successfull (when TRUE is returned), due to invalid name
        /// </param>
        ///
        /// <param name="arg_piErrStore">
        /// reference to variable that returns value of library call
        /// </param>
        ///
        /// <param name="arg_bDefault">
        /// Optional: If not supplied by programmer index 0 is selected,
        /// unless arg_sName is a fuzzy string or arg_sName
        /// indicates a struct array (see a).) For a struct array remember
        /// the token system (DU-syntax):
        ///
        /// a) X:[( struct { a[]:(); };
        ///         struct { };
        ///         struct { };
        ///         struct { q[]:("hallo","liebe","welt"); }; )]($(X[3].q[1]))
        ///         ->
        ///         looking for "X[3].q[1]" results in "liebe".
        ///         Where array index is interpreted as CASE element index.
        ///
        /// b) armyInfo:($(armyACity[3]), $(armyBCity[2]),..)
        ///
        /// c) contFoamBaseDataUnit:($(LIST_City:(city, cityID))) \n
        /// Here the look up index is used to go down to the n-th list element
        /// if LIST_City is fix size element. All elements of a variable size
        /// LIST_City can be accessed by repeated calls  (let n go from 0 to
        /// GetMemberCount() - 1).
        /// </param>
        ///
        /// <returns>
        /// see a) below for details.
        /// </returns>
        ///
        public int
        getLong(string arg_sName, int arg_lDefault,
         ref int arg_piErrStore, int arg_iIndex = 0)
        {
            if (!this.isData())
            {
                return arg_lDefault;
            }

            // Same contract as getBool. LONG is read as 32 bits here in both 32-bit and 64-bit
            // processes.
            Int32 storage = 0;
            try
            {
                IntPtr hString = Marshal.StringToHGlobalAnsi(arg_sName);
                arg_piErrStore =
                    FoamArraySelectLong(ref (storage),
                    hString, arg_iIndex, m_hData, NULLDataUnit);
                Marshal.FreeHGlobal(hString);
            }
            catch (Exception e)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(e);
                // just display...
            }
            if (arg_piErrStore == 0)
            {
                return (arg_lDefault);
            }
            else
            {
                return (storage);
            }
        }

        /// <summary>
        /// Query unsigned long value of specified data unit.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of the look up member element. Array index must be
        /// specified as argument of input parameter arg_iIndex.
        /// Index specified via fuzzy member string passed via
        /// parameter arg_sMemberName is always ignored.
        /// Use the ...at() friends in such case.
        /// Possible fuzzy member names are:
        /// 1> hugo   -> by default index 0 is selected.
        /// 2> hugo[] -> by default first index is selected.
        /// 3> hugo[final]  index.
        /// </param>
        ///
        /// <param name="arg_lDefault">
        /// Initial long value returned when look up was not
        /// successfull (when TRUE is returned), due to invalid name
        /// </param>
        ///
        /// <param name="arg_piErrStore">
        /// reference to variable that returns value of library call\n
        /// </param>
        ///
        /// <param name="arg_bDefault">
        /// Optional: If not supplied by programmer index 0 is selected,
        /// unless arg_sName is a fuzzy string or arg_sName
        /// indicates a struct array (see a).) For a struct array remember
        /// the token system (DU-syntax):
        ///
        /// a) X:[( struct { a[]:(); };
        ///         struct { };
        ///         struct { };
        ///         struct { q[]:("hallo","liebe","welt"); }; )]($(X[3].q[1]))
        ///         ->
        ///         looking for "X[3].q[1]" results in "liebe".
        ///         Where array index is interpreted as CASE element index.
        ///
        /// b) armyInfo:($(armyACity[3]), $(armyBCity[2]),..)
        ///
        /// c) contFoamBaseDataUnit:($(LIST_City:(city, cityID))) \n
        /// Here the look up index is used to go down to the n-th list element
        /// if LIST_City is fix size element. All elements of a variable size
        /// LIST_City can be accessed by repeated calls  (let n go from 0 to
        /// GetMemberCount() - 1).
        /// </param>
        ///
        /// <returns>
        /// see a) below for details.
        /// </returns>
        ///
        public uint
        getULong(string arg_sName, uint arg_lDefault,
         ref int arg_piErrStore, int arg_iIndex = 0)
        {
            if (!this.isData())
            {
                return arg_lDefault;
            }

            // Same contract as getBool. ULONG is read as unsigned 32 bits, 0 to 4294967295.
            UInt32 storage = 0;
            try
            {
                IntPtr hString = Marshal.StringToHGlobalAnsi(arg_sName);
                arg_piErrStore =
                    FoamArraySelectULong(ref (storage),
                    hString, arg_iIndex, m_hData, NULLDataUnit);
                Marshal.FreeHGlobal(hString);
            }
            catch (Exception e)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(e);
                // just display...
            }
            if (arg_piErrStore == 0)
            {
                return (arg_lDefault);
            }
            else
            {
                return (storage);
            }
        }

        /// <summary>
        /// Query long long value of specified data unit.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of the look up member element. Array index must be
        /// specified as argument of input parameter arg_iIndex.
        /// Index specified via fuzzy member string passed via
        /// parameter arg_sMemberName is always ignored.
        /// Use the ...at() friends in such case.
        /// Possible fuzzy member names are:
        /// 1> hugo   -> by default index 0 is selected.
        /// 2> hugo[] -> by default first index is selected.
        /// 3> hugo[final]  index.
        /// </param>
        ///
        /// <param name="arg_llDefault">
        /// Initial long value returned when look up was not
        /// successfull (when TRUE is returned), due to invalid name
        /// </param>
        ///
        /// <param name="arg_piErrStore">
        /// reference to variable that returns value of library call\n
        /// </param>
        ///
        /// <param name="arg_bDefault">
        /// Optional: If not supplied by programmer index 0 is selected,
        /// unless arg_sName is a fuzzy string or arg_sName
        /// indicates a struct array (see a).) For a struct array remember
        /// the token system (DU-syntax):
        ///
        /// a) X:[( struct { a[]:(); };
        ///         struct { };
        ///         struct { };
        ///         struct { q[]:("hallo","liebe","welt"); }; )]($(X[3].q[1]))
        ///         ->
        ///         looking for "X[3].q[1]" results in "liebe".
        ///         Where array index is interpreted as CASE element index.
        ///
        /// b) armyInfo:($(armyACity[3]), $(armyBCity[2]),..)
        ///
        /// c) contFoamBaseDataUnit:($(LIST_City:(city, cityID))) \n
        /// Here the look up index is used to go down to the n-th list element
        /// if LIST_City is fix size element. All elements of a variable size
        /// LIST_City can be accessed by repeated calls  (let n go from 0 to
        /// GetMemberCount() - 1).
        /// </param>
        ///
        /// <returns>
        /// see a) below for details.
        /// </returns>
        ///
        public long
        getLongLong(string arg_sName, long arg_llDefault,
         ref int arg_piErrStore, int arg_iIndex = 0)
        {
            if (!this.isData())
            {
                return arg_llDefault;
            }

            // Same contract as getBool. LONGLONG is read as 64 bits.
            Int64 storage = 0;
            try
            {
                IntPtr hString = Marshal.StringToHGlobalAnsi(arg_sName);
                arg_piErrStore =
                    FoamArraySelectLongLong(ref (storage),
                    hString, arg_iIndex, m_hData, NULLDataUnit);
                Marshal.FreeHGlobal(hString);
            }
            catch (Exception e)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(e);
                // just display...
            }
            if (arg_piErrStore == 0)
            {
                return (arg_llDefault);
            }
            else
            {
                return (storage);
            }
        }

        /// <summary>
        /// Query unsigned long long value of specified data unit.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of the look up member element. Array index must be
        /// specified as argument of input parameter arg_iIndex.
        /// Index specified via fuzzy member string passed via
        /// parameter arg_sMemberName is always ignored.
        /// Use the ...at() friends in such case.
        /// Possible fuzzy member names are:
        /// 1> hugo   -> by default index 0 is selected.
        /// 2> hugo[] -> by default first index is selected.
        /// 3> hugo[final]  index.
        /// </param>
        ///
        /// <param name="arg_llDefault">
        /// Initial long value returned when look up was not
        /// successfull (when TRUE is returned), due to invalid name
        /// </param>
        ///
        /// <param name="arg_piErrStore">
        /// reference to variable that returns value of library call\n
        /// </param>
        ///
        /// <param name="arg_bDefault">
        /// Optional: If not supplied by programmer index 0 is selected,
        /// unless arg_sName is a fuzzy string or arg_sName
        /// indicates a struct array (see a).) For a struct array remember
        /// the token system (DU-syntax):
        ///
        /// a) X:[( struct { a[]:(); };
        ///         struct { };
        ///         struct { };
        ///         struct { q[]:("hallo","liebe","welt"); }; )]($(X[3].q[1]))
        ///         ->
        ///         looking for "X[3].q[1]" results in "liebe".
        ///         Where array index is interpreted as CASE element index.
        ///
        /// b) armyInfo:($(armyACity[3]), $(armyBCity[2]),..)
        ///
        /// c) contFoamBaseDataUnit:($(LIST_City:(city, cityID))) \n
        /// Here the look up index is used to go down to the n-th list element
        /// if LIST_City is fix size element. All elements of a variable size
        /// LIST_City can be accessed by repeated calls  (let n go from 0 to
        /// GetMemberCount() - 1).
        /// </param>
        ///
        /// <returns>
        /// see a) below for details.
        /// </returns>
        ///
        public ulong
        getULongLong(string arg_sName, ulong arg_llDefault,
         ref int arg_piErrStore, int arg_iIndex = 0)
        {
            if (!this.isData())
            {
                return arg_llDefault;
            }

            // Same contract as getBool. ULONGLONG is read as unsigned 64 bits.
            UInt64 storage = 0;
            try
            {
                IntPtr hString = Marshal.StringToHGlobalAnsi(arg_sName);
                arg_piErrStore =
                    FoamArraySelectULongLong(ref (storage),
                    hString, arg_iIndex, m_hData, NULLDataUnit);
                Marshal.FreeHGlobal(hString);
            }
            catch (Exception e)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(e);
                // just display...
            }
            if (arg_piErrStore == 0)
            {
                return (arg_llDefault);
            }
            else
            {
                return (storage);
            }
        }

        /// <summary>
        /// Query float value of specified data unit.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of the look up member element. Array index must be
        /// specified as argument of input parameter arg_iIndex.
        /// Index specified via fuzzy member string passed via
        /// parameter arg_sMemberName is always ignored.
        /// Use the ...at() friends in such case.
        /// Possible fuzzy member names are:
        /// 1> hugo   -> by default index 0 is selected.
        /// 2> hugo[] -> by default first index is selected.
        /// 3> hugo[final]  index.
        /// </param>
        ///
        /// <param name="arg_fDefault">
        /// Initial single value returned when look up was not
        /// successfull (when TRUE is returned), due to invalid name
        /// </param>
        ///
        /// <param name="arg_piErrStore">
        /// reference to variable that returns value of library call\n
        /// </param>
        ///
        /// <param name="arg_bDefault">
        /// Optional: If not supplied by programmer index 0 is selected,
        /// unless arg_sName is a fuzzy string or arg_sName
        /// indicates a struct array (see a).) For a struct array remember
        /// the token system (DU-syntax):
        ///
        /// a) X:[( struct { a[]:(); };
        ///         struct { };
        ///         struct { };
        ///         struct { q[]:("hallo","liebe","welt"); }; )]($(X[3].q[1]))
        ///         ->
        ///         looking for "X[3].q[1]" results in "liebe".
        ///         Where array index is interpreted as CASE element index.
        ///
        /// b) armyInfo:($(armyACity[3]), $(armyBCity[2]),..)
        ///
        /// c) contFoamBaseDataUnit:($(LIST_City:(city, cityID))) \n
        /// Here the look up index is used to go down to the n-th list element
        /// if LIST_City is fix size element. All elements of a variable size
        /// LIST_City can be accessed by repeated calls  (let n go from 0 to
        /// GetMemberCount() - 1).
        /// </param>
        ///
        /// <returns>
        /// see a) below for details.
        /// </returns>
        ///
        public float
        getFloat(string arg_sName, float arg_fDefault,
         ref int arg_piErrStore, int arg_iIndex = 0)
        {
            if (!this.isData())
            {
                return arg_fDefault;
            }
            // Same contract as getBool. The float is returned exactly as the library wrote it,
            // with no conversion.
            Single storage = 0;
            try
            {
                IntPtr hString = Marshal.StringToHGlobalAnsi(arg_sName);
                arg_piErrStore =
                    FoamArraySelectFloat(ref (storage),
                    hString, arg_iIndex, m_hData, NULLDataUnit);
                Marshal.FreeHGlobal(hString);
            }
            catch (Exception e)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(e);
                // just display...
            }
            if (arg_piErrStore == 0)
            {
                return (arg_fDefault);
            }
            else
            {
                return (storage);
            }
        }

        /// <summary>
        /// Query double value of specified data unit.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of the look up member element. Array index must be
        /// specified as argument of input parameter arg_iIndex.
        /// Index specified via fuzzy member string passed via
        /// parameter arg_sMemberName is always ignored.
        /// Use the ...at() friends in such case.
        /// Possible fuzzy member names are:
        /// 1> hugo   -> by default index 0 is selected.
        /// 2> hugo[] -> by default first index is selected.
        /// 3> hugo[final]  index.
        /// </param>
        ///
        /// <param name="arg_dDefault">
        /// Initial double value returned when look up was not
        /// successfull (when TRUE is returned), due to invalid name
        /// </param>
        ///
        /// <param name="arg_piErrStore">
        /// reference to variable that returns value of library call\n
        /// </param>
        ///
        /// <param name="arg_bDefault">
        /// Optional: If not supplied by programmer index 0 is selected,
        /// unless arg_sName is a fuzzy string or arg_sName
        /// indicates a struct array (see a).) For a struct array remember
        /// the token system (DU-syntax):
        ///
        /// a) X:[( struct { a[]:(); };
        ///         struct { };
        ///         struct { };
        ///         struct { q[]:("hallo","liebe","welt"); }; )]($(X[3].q[1]))
        ///         ->
        ///         looking for "X[3].q[1]" results in "liebe".
        ///         Where array index is interpreted as CASE element index.
        ///
        /// b) armyInfo:($(armyACity[3]), $(armyBCity[2]),..)
        ///
        /// c) contFoamBaseDataUnit:($(LIST_City:(city, cityID))) \n
        /// Here the look up index is used to go down to the n-th list element
        /// if LIST_City is fix size element. All elements of a variable size
        /// LIST_City can be accessed by repeated calls  (let n go from 0 to
        /// GetMemberCount() - 1).
        /// </param>
        ///
        /// <returns>
        /// see a) below for details.
        /// </returns>
        ///
        public double
        getDouble(string arg_sName, double arg_dDefault,
         ref int arg_piErrStore, int arg_iIndex = 0)
        {
        	if (!this.isData())
				{
				  return arg_dDefault;
				}
            // Same contract as getBool. The double is returned exactly as the library wrote it.
            double storage = 0;

            try
            {
                IntPtr hString = Marshal.StringToHGlobalAnsi(arg_sName);
                arg_piErrStore =
                    FoamArraySelectDouble(ref (storage),
                    hString, arg_iIndex, m_hData, NULLDataUnit);
                Marshal.FreeHGlobal(hString);
            }
            catch (Exception e)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(e);
                // just display...
            }
            if (arg_piErrStore == 0)
            {
                return (arg_dDefault);
            }
            else
            {
                return (storage);
            }
        }

        /// <summary>
        /// Query encoded string value of specified data unit.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of the look up member element. Array index must be
        /// specified as argument of input parameter arg_iIndex.
        /// Index specified via fuzzy member string passed via
        /// parameter arg_sMemberName is always ignored.
        /// Use the ...at() friends in such case.
        /// Possible fuzzy member names are:
        /// 1> hugo   -> by default index 0 is selected.
        /// 2> hugo[] -> by default first index is selected.
        /// 3> hugo[final]  index.
        /// </param>
        ///
        /// <param name="arg_sDefault">
        /// Initial string value returned when look up was not
        /// successfull (when TRUE is returned), due to invalid name
        /// </param>
        ///
        /// <param name="arg_piErrStore">
        /// reference to variable that returns value of library call\n
        /// </param>
        ///
        /// <param name="arg_bDefault">
        /// Optional: If not supplied by programmer index 0 is selected,
        /// unless arg_sName is a fuzzy string or arg_sName
        /// indicates a struct array (see a).) For a struct array remember
        /// the token system (DU-syntax):
        ///
        /// a) X:[( struct { a[]:(); };
        ///         struct { };
        ///         struct { };
        ///         struct { q[]:("hallo","liebe","welt"); }; )]($(X[3].q[1]))
        ///         ->
        ///         looking for "X[3].q[1]" results in "liebe".
        ///         Where array index is interpreted as CASE element index.
        ///
        /// b) armyInfo:($(armyACity[3]), $(armyBCity[2]),..)
        ///
        /// c) contFoamBaseDataUnit:($(LIST_City:(city, cityID))) \n
        /// Here the look up index is used to go down to the n-th list element
        /// if LIST_City is fix size element. All elements of a variable size
        /// LIST_City can be accessed by repeated calls  (let n go from 0 to
        /// GetMemberCount() - 1).
        /// </param>
        ///
        /// <returns>
        /// see a) below for details.<br>
        /// return: data typed unicode string, zero terminated.
        /// </returns>
        ///
        public string
        getString(string arg_sName, string arg_sDefault,
         ref int arg_piErrStore, int arg_iIndex = 0)
        {
            // Same contract as getBool. The text is read as ANSI in the current code page, and a
            // success status with a zero pointer returns null.
            IntPtr storage = IntPtr.Zero;

            if (!this.isData())
            {
                return (arg_sDefault);
            }
            try
            {
                IntPtr hString = Marshal.StringToHGlobalAnsi(arg_sName);
                arg_piErrStore =
                    FoamArraySelectString(ref (storage),
                    hString, arg_iIndex, m_hData, NULLDataUnit);
                Marshal.FreeHGlobal(hString);
            }
            catch (Exception e)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(e);
                // just display...
            }
            if (arg_piErrStore == 0)
            {
                return (arg_sDefault);
            }
            else
            {
                // The managed copy is made here; the native pointer is neither kept nor freed.
                return (Marshal.PtrToStringAnsi(storage));
            }
        }

        /// <summary>
        /// Query function for unicode strings below D-7 api
        /// </summary>
        /// <param name="ptr"></param>
        /// <returns></returns>
        private static string 
            Utf8Ptr2String(IntPtr ptr)
        {
            // Reads a zero-terminated UTF-8 byte string from native memory. The length is found by
            // scanning for the first zero byte, the bytes before it are copied, and then they are
            // decoded. For the bytes 48 C3 A4 00 the length is 3 and the result is "Hä". The
            // pointer must be nonzero.
            int len = 0;
            while (Marshal.ReadByte(ptr, len) != 0) ++len;
            Byte[] buffer = new Byte[len];
            Marshal.Copy(ptr, buffer, 0, len);
            return System.Text.Encoding.UTF8.GetString(buffer);
        }

        /// <summary>
        /// Query wide string value of specified data unit.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of the look up member element. Array index must be
        /// specified as argument of input parameter arg_iIndex.
        /// Index specified via fuzzy member string passed via
        /// parameter arg_sMemberName is always ignored.
        /// Use the ...at() friends in such case.
        /// Possible fuzzy member names are:
        /// 1> hugo   -> by default index 0 is selected.
        /// 2> hugo[] -> by default first index is selected.
        /// 3> hugo[final]  index.
        /// </param>
        ///
        /// <param name="arg_sDefault">
        /// Initial string value returned when look up was not
        /// successfull (when TRUE is returned), due to invalid name
        /// </param>
        ///
        /// <param name="arg_piErrStore">
        /// reference to variable that returns value of library call\n
        /// </param>
        ///
        /// <param name="arg_bDefault">
        /// Optional: If not supplied by programmer index 0 is selected,
        /// unless arg_sName is a fuzzy string or arg_sName
        /// indicates a struct array (see a).) For a struct array remember
        /// the token system (DU-syntax):
        ///
        /// a) X:[( struct { a[]:(); };
        ///         struct { };
        ///         struct { };
        ///         struct { q[]:("hallo","liebe","welt"); }; )]($(X[3].q[1]))
        ///         ->
        ///         looking for "X[3].q[1]" results in "liebe".
        ///         Where array index is interpreted as CASE element index.
        ///
        /// b) armyInfo:($(armyACity[3]), $(armyBCity[2]),..)
        ///
        /// c) contFoamBaseDataUnit:($(LIST_City:(city, cityID))) \n
        /// Here the look up index is used to go down to the n-th list element
        /// if LIST_City is fix size element. All elements of a variable size
        /// LIST_City can be accessed by repeated calls  (let n go from 0 to
        /// GetMemberCount() - 1).
        /// </param>
        ///
        /// <returns>
        /// see a) below for details.<br>
        /// returns: string decoded from the utf-8 coded zero terminated member string.
        /// </returns>
        [Obsolete(
        "getStringW is unnessecary in Ofma7, since foam handles any conversion. Use getString instead")]
        public string
        getStringW(string arg_sName, string arg_sDefault,
         ref int arg_piErrStore, int arg_iIndex = 0)
        {	
            // Same lookup as getString, but Utf8Ptr2String decodes the bytes as UTF-8 instead of
            // using the ANSI code page.
            IntPtr storage = IntPtr.Zero;

            if (!this.isData())
            {
                return (arg_sDefault);
            }

            try
            {
                IntPtr hString = Marshal.StringToHGlobalAnsi(arg_sName);
                arg_piErrStore =
                    FoamArraySelectString(ref (storage),hString, arg_iIndex, m_hData, NULLDataUnit);
                Marshal.FreeHGlobal(hString);
            }
            catch (Exception e)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(e);
                // just display...
            }

            if (arg_piErrStore == 0)
            {
                return (arg_sDefault);
            }
            else
            {
                return (Utf8Ptr2String(storage));
            }
        }

        /// <summary>
        /// Assume member is an array of type string. Fetch all unicode strings till
        /// maximum (like getString()) or arg_sDefault is returned.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of the look up member element. Array index must be
        /// specified as argument of input parameter arg_iIndex.
        /// Index specified via fuzzy member string passed via
        /// parameter arg_sMemberName is always ignored.
        /// Use the ...at() friends in such case.
        /// Possible fuzzy member names are:
        /// 1> hugo   -> by default index 0 is selected.
        /// 2> hugo[] -> by default first index is selected.
        /// 3> hugo[final]  index.
        /// </param>
        ///
        /// <param name="arg_sDefault">
        /// Initial string value returned when look up was not
        /// successfull (when TRUE is returned), due to invalid name
        /// </param>
        ///
        /// <param name="arg_piErrStore">
        /// Content is set destructively due to IN and OUTPUT parameter
        /// character. If return value is TRUE then this value is the last
        /// entry of the parameter list in the member.
        /// </param>
        ///
        /// <returns>
        /// default
        /// </returns>
        public string[]
        getStringArray(String arg_sName, String[] arg_sDefault,
            ref int arg_piErrStore)
        {
            // Reads indices 0, 1, 2 and so on until the library returns 0, so reading stops at the
            // first missing index even if later indices exist. arg_piErrStore ends as the status
            // of the last successful read, or 0 when no read succeeded.
            string[] returnValue = null;

            if (!this.isData())
            {
                return (arg_sDefault);
            }
            try
            {
                int index = 0;
                ArrayList innerArray = new ArrayList();
                IntPtr storage = IntPtr.Zero;
                IntPtr hString = Marshal.StringToHGlobalAnsi(arg_sName);
                int rc = 0;
                arg_piErrStore = 0;
                while ((rc = FoamArraySelectString(ref (storage), hString, 
                                                    index, m_hData, NULLDataUnit)) != 0)
                {
                    arg_piErrStore = rc;
                    String v = Marshal.PtrToStringAnsi(storage);
                    innerArray.Add(v);
                    index++;
                    storage = IntPtr.Zero;
                }

                Marshal.FreeHGlobal(hString);

                // A member with no readable index 0 gives arg_sDefault, not an empty array.
                if (index > 0)
                {
                    returnValue = (string[])innerArray.ToArray(typeof(string));
                }
                else
                {
                    return arg_sDefault;
                }
            }
            catch (Exception e)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(e);
                // just display...
            }
            // If an exception escapes before the array is built, null comes back instead of
            // arg_sDefault.
            return (returnValue);                
        }

        /// <summary>
        /// Assume member is an array of type Unicode. Fetch all unicode strings till
        /// maximum (like getString()) or arg_sDefault is returned.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of the look up member element. Array index must be
        /// specified as argument of input parameter arg_iIndex.
        /// Index specified via fuzzy member string passed via
        /// parameter arg_sMemberName is always ignored.
        /// Use the ...at() friends in such case.
        /// Possible fuzzy member names are:
        /// 1> hugo   -> by default index 0 is selected.
        /// 2> hugo[] -> by default first index is selected.
        /// 3> hugo[final]  index.
        /// </param>
        ///
        /// <param name="arg_sDefault">
        /// Initial string value returned when look up was not
        /// successfull (when TRUE is returned), due to invalid name
        /// </param>
        ///
        /// <param name="arg_piErrStore">
        /// Content is set destructively due to IN and OUTPUT parameter
        /// character. If return value is TRUE then this value is the last
        /// entry of the parameter list in the member.
        /// </param>
        ///
        /// <returns>
        /// default utf-8 string or NULL since system <=6 
        /// does not support unicode type. 
        /// </returns>
        [Obsolete(
        "getStringWArray is unnessecary in Ofma7, since foam handles any conversion. Use getStringArray instead")]
        public string[]
        getStringWArray(String arg_sName, String[] arg_sDefault,
            ref int arg_piErrStore)
        {
            // UTF-8 counterpart of getStringArray, with the same stop at the first missing index.
            string[] returnValue = null;

            if (!this.isData())
            {
                return (arg_sDefault);
            }
            try
            {
                int index = 0;
                ArrayList innerArray = new ArrayList();
                IntPtr storage = IntPtr.Zero;
                IntPtr hString = Marshal.StringToHGlobalAnsi(arg_sName);
                int rc = 0;
                arg_piErrStore = 0;
                while ((rc = FoamArraySelectString(ref (storage), hString, 
                                                    index, m_hData, NULLDataUnit)) != 0)
                {
                    arg_piErrStore = rc;
                    String v = Utf8Ptr2String(storage);
                    innerArray.Add(v);
                    index++;
                    storage = IntPtr.Zero;
                }

                Marshal.FreeHGlobal(hString);

                if (index > 0)
                {
                    returnValue = (string[])innerArray.ToArray(typeof(string));
                }
                else
                {
                    return arg_sDefault;
                }
            }
            catch (Exception e)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(e);
                // just display...
            }
            return (returnValue);               
        }

        /// <summary>
        /// Query array of strings of specified data unit with C++ conform index control\n
        /// syntax (begin=0..<size().
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of the look up member element. Array index must be
        /// specified as argument of input parameter arg_iIndex.
        /// Index specified via fuzzy member string passed via
        /// parameter arg_sMemberName is always ignored.
        /// Use the ...at() friends in such case.
        /// Possible fuzzy member names are:
        /// 1> hugo   -> by default index 0 is selected.
        /// 2> hugo[] -> by default first index is selected.
        /// 3> hugo[final]  index.
        /// </param>
        ///
        /// <param name="arg_sDefault">
        /// Initial string array returned when look up was not
        /// successfull (when TRUE is returned), due to invalid name
        /// </param>
        ///
        /// <param name="arg_piErrStore">
        /// Content is set destructively due to IN and OUTPUT
        /// parameter
        /// character. If return value is TRUE then this value is the
        /// last
        /// entry of the parameter list in the member.
        /// </param>
        ///
        /// <returns>
        /// see a) below
        /// </returns>
        public string[]
        getStringArray2(String arg_sName, String[] arg_sDefault,
            ref int arg_piErrStore)
        {
            // Sizes the result by getMemberCount, then reads indices 0 to count-1. If any of these
            // reads fails, the whole call returns arg_sDefault rather than a partial array. A
            // count of 0 also returns the default.
            string[] returnValue = null;

            if (!this.isData())
            {
                return (arg_sDefault);
            }
            try
            {
                returnValue = new string[getMemberCount(arg_sName)];
                int rc = 0;
                arg_piErrStore = 0;
                for (int i = 0; i < returnValue.Length; i++)
                {
                    IntPtr storage = IntPtr.Zero;
                    IntPtr hString =
                        Marshal.StringToHGlobalAnsi(arg_sName);
                    rc = FoamArraySelectString(ref storage, hString, i, 
                                                    m_hData, NULLDataUnit);
                    Marshal.FreeHGlobal(hString);
                    if (rc == 0)
                    {
                        return (arg_sDefault);
                    }
                    else
                    {
                        arg_piErrStore = rc;
                        returnValue[i] =
                            Marshal.PtrToStringAnsi(storage);
                    }
                }
            }
            catch (Exception e)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(e);
                // just display...
            }
            if (returnValue.Length == 0)
            {
                return (arg_sDefault);
            }
            else
            {
                return (returnValue);
            }
        }

        /// <summary>
        /// Query array of Unicode strings of specified data unit with C++ conform index control\n
        /// syntax (begin=0..<size().
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of the look up member element. Array index must be
        /// specified as argument of input parameter arg_iIndex.
        /// Index specified via fuzzy member string passed via
        /// parameter arg_sMemberName is always ignored.
        /// Use the ...at() friends in such case.
        /// Possible fuzzy member names are:
        /// 1> hugo   -> by default index 0 is selected.
        /// 2> hugo[] -> by default first index is selected.
        /// 3> hugo[final]  index.
        /// </param>
        ///
        /// <param name="arg_sDefault">
        /// Initial string array returned when look up was not
        /// successfull (when TRUE is returned), due to invalid name
        /// </param>
        ///
        /// <param name="arg_piErrStore">
        /// Content is set destructively due to IN and OUTPUT
        /// parameter
        /// character. If return value is TRUE then this value is the
        /// last
        /// entry of the parameter list in the member.
        /// </param>
        ///
        /// <returns>
        /// see a) below
        /// </returns>
        [Obsolete(
        "getStringWArray2 is unnessecary in Ofma7, since foam handles any conversion. Use getStringArray2 instead")]
        public string[]
        getStringWArray2(String arg_sName, String[] arg_sDefault,
            ref int arg_piErrStore)
        {
            string[] returnValue = null;

            if (!this.isData())
            {
                return (arg_sDefault);
            }
            try
            {
                // UTF-8 counterpart of getStringArray2, with the same all-or-default rule.
                returnValue = new string[getMemberCount(arg_sName)];
                int rc = 0;
                arg_piErrStore = 0;
                for (int i = 0; i < returnValue.Length; i++)
                {
                    IntPtr storage = IntPtr.Zero;
                    IntPtr hString =
                        Marshal.StringToHGlobalAnsi(arg_sName);
                    rc = FoamArraySelectString(ref storage, hString, i, m_hData, NULLDataUnit);
                    Marshal.FreeHGlobal(hString);
                    if (rc == 0)
                    {
                        return (arg_sDefault);
                    }
                    else
                    {
                        arg_piErrStore = rc;
                        returnValue[i] =
                            Utf8Ptr2String(storage);
                    }
                }
            }
            catch (Exception e)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(e);
                // just display...
            }
            if (returnValue.Length == 0)
            {
                return (arg_sDefault);
            }
            else
            {
                return (returnValue);
            }
        }

        /// <summary>
        /// Query encrypted encoded string value of specified data unit.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of the look up member element. Array index must be
        /// specified as argument of input parameter arg_iIndex.
        /// Index specified via fuzzy member string passed via
        /// parameter arg_sMemberName is always ignored.
        /// Use the ...sub() friends in such case.
        /// Possible fuzzy member names are:
        /// 1> hugo   -> by default index 0 is selected.
        /// 2> hugo[] -> by default first index is selected.
        /// 3> hugo[final]  index.
        /// </param>
        ///
        /// <param name="arg_sDefault">
        /// Initial crypt string
        /// </param>
        ///
        /// <param name="arg_piErrStore">
        /// reference to variable that returns value of library call\n
        /// </param>
        ///
        /// <param name="arg_bDefault">
        /// Optional: If not supplied by programmer index 0 is selected,
        /// unless arg_sName is a fuzzy string or arg_sName
        /// indicates a struct array (see a).) For a struct array remember
        /// the token system (DU-syntax):
        ///
        /// a) X:[( struct { a[]:(); };
        ///         struct { };
        ///         struct { };
        ///         struct { q[]:("hallo","liebe","welt"); }; )]($(X[3].q[1]))
        ///         ->
        ///         looking for "X[3].q[1]" results in "liebe".
        ///         Where array index is interpreted as CASE element index.
        ///
        /// b) armyInfo:($(armyACity[3]), $(armyBCity[2]),..)
        ///
        /// c) contFoamBaseDataUnit:($(LIST_City:(city, cityID))) \n
        /// Here the look up index is used to go down to the n-th list element
        /// if LIST_City is fix size element. All elements of a variable size
        /// LIST_City can be accessed by repeated calls  (let n go from 0 to
        /// GetMemberCount() - 1).
        /// </param>
        ///
        /// <returns>
        /// see a) below for details.
        /// </returns>
        ///
        public string
        getStringCrypt(String arg_sName, String arg_sDefault,
         ref int arg_piErrStore, int arg_iIndex = 0)
        {
            // Same contract as getString, using the crypt select.
            IntPtr storage = IntPtr.Zero;

            if (!this.isData())
            {
                return (arg_sDefault);
            }
            try
            {
                IntPtr hString = Marshal.StringToHGlobalAnsi(arg_sName);
                arg_piErrStore =
                    FoamArraySelectStringCrypt(ref(storage),
                    hString, arg_iIndex, m_hData, NULLDataUnit);
                Marshal.FreeHGlobal(hString);
            }
            catch (Exception e)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(e);
                // just display...
            }
            if (arg_piErrStore == 0)
            {
                return (arg_sDefault);
            }
            else
            {
                return (Marshal.PtrToStringAnsi(storage));
            }
        }

        /// <summary>
        /// Query WString encrypted encoded string value of specified data unit.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of the look up member element. Array index must be
        /// specified as argument of input parameter arg_iIndex.
        /// Index specified via fuzzy member string passed via
        /// parameter arg_sMemberName is always ignored.
        /// Use the ...sub() friends in such case.
        /// Possible fuzzy member names are:
        /// 1> hugo   -> by default index 0 is selected.
        /// 2> hugo[] -> by default first index is selected.
        /// 3> hugo[final]  index.
        /// </param>
        ///
        /// <param name="arg_sDefault">
        /// Initial crypt string
        /// </param>
        ///
        /// <param name="arg_piErrStore">
        /// reference to variable that returns value of library call\n
        /// </param>
        ///
        /// <param name="arg_bDefault">
        /// Optional: If not supplied by programmer index 0 is selected,
        /// unless arg_sName is a fuzzy string or arg_sName
        /// indicates a struct array (see a).) For a struct array remember
        /// the token system (DU-syntax):
        ///
        /// a) X:[( struct { a[]:(); };
        ///         struct { };
        ///         struct { };
        ///         struct { q[]:("hallo","liebe","welt"); }; )]($(X[3].q[1]))
        ///         ->
        ///         looking for "X[3].q[1]" results in "liebe".
        ///         Where array index is interpreted as CASE element index.
        ///
        /// b) armyInfo:($(armyACity[3]), $(armyBCity[2]),..)
        ///
        /// c) contFoamBaseDataUnit:($(LIST_City:(city, cityID))) \n
        /// Here the look up index is used to go down to the n-th list element
        /// if LIST_City is fix size element. All elements of a variable size
        /// LIST_City can be accessed by repeated calls  (let n go from 0 to
        /// GetMemberCount() - 1).
        /// </param>
        ///
        /// <returns>
        /// see a) below for details.
        /// </returns>
        ///
        [Obsolete(
        "getStringWCrypt is unnessecary in Ofma7, since foam handles any conversion. Use getStringCrypt instead")]
        public string
        getStringWCrypt(String arg_sName, String arg_sDefault,
         ref int arg_piErrStore, int arg_iIndex = 0)
        {
            // Crypt select with UTF-8 decoding through Utf8Ptr2String. Otherwise it has the same
            // contract as getStringCrypt.
            IntPtr storage = IntPtr.Zero;

            if (!this.isData())
            {
                return (arg_sDefault);
            }
            try
            {
                IntPtr hString = Marshal.StringToHGlobalAnsi(arg_sName);
                arg_piErrStore =
                    FoamArraySelectStringCrypt(ref(storage),
                    hString, arg_iIndex, m_hData, NULLDataUnit);
                Marshal.FreeHGlobal(hString);
            }
            catch (Exception e)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(e);
                // just display...
            }
            if (arg_piErrStore == 0)
            {
                return (arg_sDefault);
            }
            else
            {
                return (Utf8Ptr2String(storage));
            }
        }

        /// <summary>
        /// Query encrypted encoded array of strings of specified data unit.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of the look up member element. Array index must be
        /// specified as argument of input parameter arg_iIndex.
        /// Index specified via fuzzy member string passed via
        /// parameter arg_sMemberName is always ignored.
        /// Use the ...sub() friends in such case.
        /// Possible fuzzy member names are:
        /// 1> hugo   -> by default index 0 is selected.
        /// 2> hugo[] -> by default first index is selected.
        /// 3> hugo[final]  index.
        /// </param>
        ///
        /// <param name="arg_sDefault">
        /// Initial string value returned when look up was not
        /// successfull (when TRUE is returned), due to invalid name
        /// </param>
        ///
        /// <param name="arg_piErrStore">
        /// reference to variable that returns value of library call\n
        /// </param>
        ///
        /// <returns>
        /// see a) below for details.
        /// </returns>
        ///
        public string[]
        getStringCryptArray(String arg_sName, String[] arg_sDefault,
            ref int arg_piErrStore)
        {
            string[] returnValue = null;

            if (!this.isData())
            {
                return (arg_sDefault);
            }
            try
            {
                int index = 0;
                ArrayList innerArray = new ArrayList();
                while (getStringCrypt(arg_sName,
                    null, ref (arg_piErrStore), index) != null)
                {
                    innerArray.Add(getStringCrypt(arg_sName,
                        null, ref (arg_piErrStore), index));
                    index++;
                }

                returnValue = (string[])innerArray.ToArray(typeof(string));
            }
            catch (Exception e)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(e);
                // just display...
            }
            if (returnValue == null || returnValue.Length == 0)
            {
                return (arg_sDefault);
            }
            else
            {
                return (returnValue);
            }
        }

        /// <summary>
        /// Query WString encrypted encoded array of strings of specified data unit.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of the look up member element. Array index must be
        /// specified as argument of input parameter arg_iIndex.
        /// Index specified via fuzzy member string passed via
        /// parameter arg_sMemberName is always ignored.
        /// Use the ...sub() friends in such case.
        /// Possible fuzzy member names are:
        /// 1> hugo   -> by default index 0 is selected.
        /// 2> hugo[] -> by default first index is selected.
        /// 3> hugo[final]  index.
        /// </param>
        ///
        /// <param name="arg_sDefault">
        /// Initial string value returned when look up was not
        /// successfull (when TRUE is returned), due to invalid name
        /// </param>
        ///
        /// <param name="arg_piErrStore">
        /// reference to variable that returns value of library call\n
        /// </param>
        ///
        /// <returns>
        /// see a) below for details.
        /// </returns>
        ///
        [Obsolete(
        "getStringWCryptArray is unnessecary in Ofma7, since foam handles any conversion. Use getStringCryptArray instead")]
        public string[]
        getStringWCryptArray(String arg_sName, String[] arg_sDefault,
            ref int arg_piErrStore)
        {
            string[] returnValue = null;

            if (!this.isData())
            {
                return (arg_sDefault);
            }
            try
            {
                int index = 0;
                ArrayList innerArray = new ArrayList();
                while (getStringWCrypt(arg_sName,
                    null, ref (arg_piErrStore), index) != null)
                {
                    innerArray.Add(getStringWCrypt(arg_sName,
                        null, ref (arg_piErrStore), index));
                    index++;
                }

                returnValue = (string[])innerArray.ToArray(typeof(string));
            }
            catch (Exception e)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(e);
                // just display...
            }
            if (returnValue == null || returnValue.Length == 0)
            {
                return (arg_sDefault);
            }
            else
            {
                return (returnValue);
            }
        }

        /// \brief
        /// Query encrypted encoded string value of specified data unit with
        /// contoll like: begin=0..<size() array [] marker is added by CS-environment.
        ///
        /// \param arg_sName
        /// Name of the look up member element. Array index must be
        /// specified as argument of input parameter arg_iIndex.
        /// Index specified via fuzzy member string passed via
        /// parameter arg_sMemberName is always ignored.
        /// Use the ...sub() friends in such case.
        /// Possible fuzzy member names are:
        /// 1> hugo   -> by default index 0 is selected.
        /// 2> hugo[] -> by default first index is selected.
        /// 3> hugo[final]  index.
        ///
        /// \param arg_sDefault
        /// Initial string array returned when look up was not
        /// successfull (when TRUE is returned), due to invalid name
        ///
        /// \param arg_piErrStore
        /// Content is set destructively due to IN and OUTPUT
        /// parameter
        /// character. If return value is TRUE then this value is the
        /// last
        /// entry of the parameter list in the member.
        ///
        /// \result
        /// see a) below for details.
        ///
        public string[]
        getStringCryptArray2(String arg_sName, String[] arg_sDefault,
            ref int arg_piErrStore)
        {
            // Each element goes through getStringCrypt with a null default, so a failed index
            // shows up as a null entry. Only the status of the last element decides whether the
            // array or arg_sDefault comes back. With a count of 0, arg_piErrStore keeps the
            // caller's value, and that value alone decides.
            string[] returnValue = null;

            if (!this.isData())
            {
                return (arg_sDefault);
            }
            try
            {
                returnValue = new string[getMemberCount(arg_sName)];
                for (int i = 0; i < returnValue.Length; i++)
                {
                    returnValue[i] = getStringCrypt(arg_sName,
                                null, ref (arg_piErrStore), i);
                }
            }
            catch (Exception e)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(e);
                // just display...
            }
            if (arg_piErrStore == 0)
            {
                return (arg_sDefault);
            }
            else
            {
                return (returnValue);
            }
        }

        /// <summary>
        /// Query WString encrypted encoded string value of specified data unit with
        /// contoll like: begin=0..<size() array [] marker is added by CS-environment.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of the look up member element. Array index must be
        /// specified as argument of input parameter arg_iIndex.
        /// Index specified via fuzzy member string passed via
        /// parameter arg_sMemberName is always ignored.
        /// Use the ...sub() friends in such case.
        /// Possible fuzzy member names are:
        /// 1> hugo   -> by default index 0 is selected.
        /// 2> hugo[] -> by default first index is selected.
        /// 3> hugo[final]  index.
        /// </param>
        ///
        /// <param name="arg_sDefault">
        /// Initial string array returned when look up was not
        /// successfull (when TRUE is returned), due to invalid name
        /// </param>
        ///
        /// <param name="arg_piErrStore">
        /// Content is set destructively due to IN and OUTPUT
        /// parameter
        /// character. If return value is TRUE then this value is the
        /// last
        /// entry of the parameter list in the member.
        /// </param>
        ///
        /// <returns>
        /// see a) below for details.
        /// </returns>
        [Obsolete(
        "getStringWCryptArray2 is unnessecary in Ofma7, since foam handles any conversion. Use getStringCryptArray2 instead")]
        public string[]
        getStringWCryptArray2(String arg_sName, String[] arg_sDefault,
            ref int arg_piErrStore)
        {
            string[] returnValue = null;

            if (!this.isData())
            {
                return (arg_sDefault);
            }
            try
            {
                // UTF-8 counterpart of getStringCryptArray2, with the same rule that the last
                // element's status decides the result.
                returnValue = new string[getMemberCount(arg_sName)];
                for (int i = 0; i < returnValue.Length; i++)
                {
                    returnValue[i] = getStringWCrypt(arg_sName,
                                null, ref (arg_piErrStore), i);
                }
            }
            catch (Exception e)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(e);
                // just display...
            }
            if (arg_piErrStore == 0)
            {
                return (arg_sDefault);
            }
            else
            {
                return (returnValue);
            }
        }

	/// <summary>
        /// Query file member.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Member name to be processed.
        /// </param>
        ///
        /// <param name="arg_sFileName">
        /// Filename to be written from the member.
        /// </param>
        ///
        /// <param name="arg_iIndex">
        /// Optional: If not supplied by programmer then index 0 is selected.
        /// </param>
        ///
        /// <returns>
        /// <br>
        /// 'true', if the array elements are all succesfully processed.\n
        /// 'false', if an array element could not be processed or error occured.
        /// </returns>
        public bool
        getFile(String arg_sName, String arg_sFileName,
         ref int arg_piErrStore, int arg_iIndex = 0)
        {
            // Both the file name and the member name are marshalled as ANSI, so the path must be
            // representable in the current code page. The result is true only when the library
            // returns nonzero. An empty unit gives false without calling the library.
            bool isOk = false;

            if (this.isData())
            {
                IntPtr hString =
                    Marshal.StringToHGlobalAnsi(arg_sFileName);
                IntPtr hName =
                    Marshal.StringToHGlobalAnsi(arg_sName);
                isOk = FoamArraySelectFileByName(hString,
                    hName, arg_iIndex, m_hData, NULLDataUnit) != 0;
                Marshal.FreeHGlobal(hString);
                Marshal.FreeHGlobal(hName);
            }

            return (isOk);
        }

        /// <summary>
        /// Retrieves first available member name.
        ///
        /// CS-ENCAPSULATION: <Function>FoamGetFirstElement</Function>\n
        /// </summary>
        ///
        /// <param name="arg_sMemberName">
        /// Reference to string pointer to store first element name\n
        /// found in passed members list handle.\n
        /// </param>
        ///
        /// <param name="arg_pEnum">
        /// Handle to enumerate method calls through dynamic resource\n
        /// of current object.
        /// </param>
        ///
        /// <returns>
        /// FoamTypeItem or FoamTypeInvalid if no item matching found.
        /// </returns>
        public FOAM_DATA_TYPE
        getFirstElement(ref String arg_sMemberName,
         ref IntPtr arg_pEnum)
        {
            // Starts an enumeration. Pass arg_pEnum as NULLEnumHandle and continue with
            // getNextElement on the same handle. An empty unit or a thrown call returns
            // FoamTypeInvalid and leaves the member name as it was.
            if (this.isData())
            {
                try
                {
                    IntPtr szUnmanaged = IntPtr.Zero;
                    FOAM_DATA_TYPE retc =
                        FoamGetFirstElement(m_hData,
                        ref (szUnmanaged), ref (arg_pEnum));
                    // The name is copied into a managed string before return, so callers never
                    // hold the native pointer.
                    arg_sMemberName = Marshal.PtrToStringAnsi(szUnmanaged);
                    return (retc);
                }
                catch (Exception e)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(e);
                    // just display...
                }
            }
            return (FOAM_DATA_TYPE.FoamTypeInvalid);
        }

        /// <summary>
        /// Retrieves next available member names.
        /// </summary>
        ///
        /// <param name="arg_ppMemberName">
        /// Reference to string pointer to store first element\n
        /// name found in passed members list handle.\n
        /// </param>
        ///
        /// <param name="arg_pNext">
        /// Handle to enumerate method calls through dynamic resource\n
        /// of current object.
        /// </param>
        ///
        /// <returns>
        /// FoamTypeItem or FoamTypeInvalid if no item matching found.
        /// </returns>
        public FOAM_DATA_TYPE
        getNextElement(ref String arg_ppMemberName, ref IntPtr arg_pNext)
        {
            if (this.isData())
            {
                try
                {
                    IntPtr szUnmanaged = IntPtr.Zero;
                    
                    // Continues purely from arg_pNext. The unit's own handle is not passed, so the
                    // cursor alone decides which unit and which position is walked.
                    FOAM_DATA_TYPE retc =
                        FoamGetNextElement(ref (szUnmanaged), ref (arg_pNext));
                    arg_ppMemberName = Marshal.PtrToStringAnsi(szUnmanaged);
                    return (retc);
                }
                catch (Exception e)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(e);
                    // just display...
                }
            }
            return (FOAM_DATA_TYPE.FoamTypeInvalid);
        }

        /// <summary>
        /// Retrieves first array index by passing member name.
        ///
        /// CS-ENCAPSULATION: <Function>FoamGetFirstIndex</Function>\n
        /// </summary>
        ///
        /// <param name="arg_sMemberName">
        /// Criterion to be used when looking for array indices and the data\n
        /// unit's current contents. The first hit is found.
        /// </param>
        ///
        /// <returns>
        /// First found index or -1 if no item matching found.
        /// </returns>
        public int
        getFirstIndex(String arg_sMemberName, ref IntPtr arg_pNext)
        {
            // Primes arg_pNext for getNextIndex. An empty unit or a thrown call returns -1, the
            // same end marker the loops in this class test for.
            if (this.isData())
            {
                try
                {
                    IntPtr hString =
                        Marshal.StringToHGlobalAnsi(arg_sMemberName);
                    int i = FoamGetFirstIndex(m_hData,
                        hString, ref (arg_pNext));
                    Marshal.FreeHGlobal(hString);
                    return (i);
                }
                catch (Exception e)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(e);
                    // just display...
                }
            }
            return (-1);
        }

        /// <summary>
        /// Retrieves next available array indices.
        /// </summary>
        ///
        /// <param name="arg_sMemberName">
        /// Criterion to be used when looking for array indices and the data\n
        /// unit's current contents.
        /// </param>
        ///
        /// <returns>
        /// Next found index or -1 if no item matching found.
        /// </returns>
        public int
        getNextIndex(String arg_sMemberName, ref IntPtr arg_pNext)
        {
            if (this.isData())
            {
                try
                {
                    // arg_sMemberName is not used. The next index depends only on the cursor that
                    // getFirstIndex primed, so passing a different name does not switch to another
                    // member.
                    return (FoamGetNextIndex(ref (arg_pNext)));
                }
                catch (Exception e)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(e);
                    // just display...
                }
            }
            return (-1); // end of list
        }

        /// <summary>
        /// Retrieves the type of passed member name.
        /// </summary>
        ///
        /// <param name="arg_sMemberName">
        /// Member name to be processed.
        /// </param>
        ///
        /// <returns>
        /// Data # from foamdefs.h.
        /// </returns>
        public FOAM_DATA_TYPE
        getElementType(String arg_sMemberName)
        {
            // Returns FoamTypeInvalid when the unit is empty or the call throws. copyElementFrom
            // compares the result against 0 to detect a missing member.
            if (this.isData())
            {
                try
                {
                    IntPtr hString =
                        Marshal.StringToHGlobalAnsi(arg_sMemberName);
                    FOAM_DATA_TYPE i =
                        FoamGetElementType(m_hData, hString);
                    Marshal.FreeHGlobal(hString);
                    return (i);
                }
                catch (Exception e)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(e);
                    // just display...
                }
            }
            return (FOAM_DATA_TYPE.FoamTypeInvalid);
        }

        /// <summary>
        /// Helper subroutine.
        ///
        /// Tool to set index based on fuzzy string input.
        /// </summary>
        ///
        /// <param name="arg_sFuzzyMemberName">
        /// Name of the array index aware member.
        /// Possible values are:
        /// [0..]
        /// List[]
        /// List[0]
        /// </param>
        ///
        /// <param name="arg_iFuzzyIndex">
        /// Index value used as fuzzy input element. Must be
        /// one of:
        /// [-1] Inverted index supplied - use member name index encoded.
        /// [0..] Array index instruction for following actions on the member
        ///       that is named as the parameter "arg_sFuzzyMemberName" mentions.
        /// </param>
        ///
        /// <param name="arg_riCorrectIndexStorage">
        /// Character to point to calculated value of real array element index
        /// </param>
        ///
        /// <returns>
        /// Name of the member w.o ending brackets [..][..][..]...
        /// </returns>
        internal static string
        getCorrectMemberName(String arg_sFuzzyMemberName,
         int arg_iFuzzyIndex, ref int arg_riCorrectIndexStorage)
        {
            // Splits a trailing [..] group off a member name. It returns null for an empty name,
            // for a name ending in ']' that has no '[', and for a name whose only '[' is the first
            // character. A name without a trailing ']' comes back unchanged and the index passes
            // through, so "m1" with index 3 yields "m1" and 3. arg_riCorrectIndexStorage is
            // written only when a name is returned. The name must not be null, because .Length is
            // read first.
            string sStrippedName;

            if (arg_sFuzzyMemberName.Length > 0)
            {
                int iTest;
                sStrippedName = arg_sFuzzyMemberName;
                if (arg_sFuzzyMemberName.LastIndexOf(
                    ']') == arg_sFuzzyMemberName.Length - 1)
                {
                    if (arg_sFuzzyMemberName.LastIndexOf(
                        '[') >= 0)
                    {
                        if ((iTest = arg_sFuzzyMemberName.LastIndexOf(
                            '[')) > 0)
                        {
                            // The appended '\0' ends the native C string where the bracket began
                            // once the name is marshalled, so the library sees "List" for
                            // "List[2]". It also makes the result compare unequal to the input
                            // string, and the callers compare against it.
                            sStrippedName = arg_sFuzzyMemberName.
                                Substring(0, iTest) + '\0';
                            if (arg_iFuzzyIndex == -1)
                            {
                                arg_iFuzzyIndex = arg_sFuzzyMemberName.
                                    LastIndexOf('[') + 1;
                            }
                        }
                        else
                        {
                            return (null);
                        }
                    }
                    else
                    {
                        return (null);
                    }
                }

                arg_riCorrectIndexStorage =
                    arg_iFuzzyIndex;

                return (sStrippedName);
            }
            return (null);
        }

        /// <summary>
        /// Write to file.
        /// </summary>
        ///
        /// <param name="arg_sFileName">
        /// File to be opened with data write access.
        /// </param>
        ///
        /// <returns>
        /// True if file could have been written.
        /// </returns>
        public bool
        writeData(String arg_sFileName)
        {
            // Saves through CsFoamConnection with "file/" put in front of the path. An existing
            // file is deleted first. The delete is skipped for a null or empty name or an empty
            // unit, but the connection is still opened.
            bool bReturn = false;

            if (this.isData() && arg_sFileName != null &&
                arg_sFileName.Length > 0 && File.Exists(arg_sFileName))
            {
                File.Delete(arg_sFileName);
            }

            CsFoamConnection oCon = new CsFoamConnection("file/" + arg_sFileName);
            if (oCon.isOk())
            {
                // The temporary wrapper takes the handle with AutoDelete false, so neither it nor
                // its finalizer frees this unit's data after the send.
                CsFoamDataUnit oData = new CsFoamDataUnit(m_hData);
                bReturn = oCon.sendData(ref (oData));
                oCon.disconnectFromServer();
            }

            return bReturn;
        }

        /// <summary>
        /// Get member element number.
        /// </summary>
        ///
        /// <param name="arg_sMemberName">
        /// Name of member element.
        /// </param>
        ///
        /// <returns>
        /// Number of array elements member-object\n
        /// by name in current object.
        /// </returns>
        public int
        getMemberCount(String arg_sMemberName)
        {
            // Returns the FoamPackArray result as the member's element count. It returns 0 for an
            // empty unit or a thrown call, and the array methods treat 0 as nothing to read.
            if (this.isData())
            {
                try
                {
                    IntPtr hString =
                        Marshal.StringToHGlobalAnsi(arg_sMemberName);
                    int iSize = FoamPackArray(m_hData, hString);
                    Marshal.FreeHGlobal(hString);

                    return (iSize);
                }
                catch (Exception e)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(e);
                    // just display...
                }
            }

            return (0);
        }

        /// <summary>
        /// Creates a new data lot.
        ///
        /// CS-ENCAPSULATION: <Function>FoamCreateDataUnit</Function>
        /// </summary>
        ///
        /// <returns>
        /// TRUE is returned for success.
        /// </returns>
        public bool createDataUnit()
        {
            // A unit this object owns is freed before the new one is created; an unowned handle is
            // only forgotten.
            resetObject();

            try
            {
                m_hData =
                    FoamCreateDataUnit();
            }
            catch (Exception e)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(e);
                // just display...
            }

            if (this.isData())
            {
                // Ownership is taken only after a nonzero handle came back. On failure the object
                // is left empty and AutoDelete keeps its previous value.
                m_bAutodelete = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Creates a new data lot with encoding.
        ///
        /// CS-ENCAPSULATION: <Function>FoamCreateDataUnitWithEncoding</Function>
        /// </summary>
        ///
        /// <returns>
        /// TRUE is returned for success.
        /// </returns>
        public bool createDataUnit(FOAM_ENCODING encoding)
        {
            resetObject();

            try
            {
                m_hData =
                    FoamCreateDataUnitWithEncoding(encoding);
            }
            catch (Exception e)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(e);
                // just display...
            }

            if (this.isData())
            {
                m_bAutodelete = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reset function.
        /// </summary>
        ///
        /// <returns>
        /// no return value
        /// </returns>
        public void resetObject()
        {
            // Frees the native unit only when AutoDelete is true, and forgets the handle in both
            // cases. AutoDelete itself is not changed, so a handle stored later through
            // setDataUnit is owned or not according to the current flag.
            if (this.isData())
            {
                if (m_bAutodelete)
                {
                    try
                    {
                        FoamFreeDataUnit(m_hData);
                    }
                    catch (Exception e)
                    {
                        if (DisplayErrors)
                            CsFec.DisplayError(e);
                        // just display...
                    }
                }
                unsetDataUnit();
            }

            return;
        }

        /// <summary>
        /// Set data unit.
        /// </summary>
        ///
        /// <param name="arg_oDataUnit">
        /// Data unit handle to be used as referenced data unit.
        /// </param>
        ///
        /// <returns>
        /// no return value
        /// </returns>
        public void setDataUnit(IntPtr arg_oDataUnit)
        {
            // resetObject frees the old unit only if this object owned it. The new handle then
            // inherits AutoDelete unchanged. getSubUnit clears the flag right after this call and
            // insertElementAsSubUnit clears it before, so the handles they store are never freed
            // through the wrapper.
            resetObject();
            m_hData = arg_oDataUnit;
        }

        /// <summary>
        /// Unset data unit. (Dangerous unless "this" is standing\n
        /// for the data structure.)
        /// </summary>
        ///
        /// <returns>
        /// no return value
        /// </returns>
        public void unsetDataUnit()
        {
            // Drops the handle without freeing it. The native unit is not released through this
            // object afterwards.
            m_hData = System.IntPtr.Zero;
            return;
        }

        /// <summary>
        /// remove member element at specified index.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// name of member element which is to be removed.
        /// </param>
        ///
        /// <param name="arg_iIndex">
        /// Optional: If not supplied by programmer index 0 is selected.
        /// </param>
        ///
        /// <returns>
        /// 'true', if removal was successfull\n
        /// 'false', if removal was not possible (index range, invalid name?).
        /// </returns>
        public bool removeElement(String arg_sName, int arg_iIndex = 0)
        {
            // True only when the library reports nonzero. copyElementFrom calls this with index -1
            // before it copies a member of a different type.
            if (this.isData())
            {
                try
                {
                    IntPtr hString =
                        Marshal.StringToHGlobalAnsi(arg_sName);
                    bool isOk = FoamRemove(hString,
                        arg_iIndex, m_hData) != 0;
                    Marshal.FreeHGlobal(hString);

                    return (isOk);
                }
                catch (Exception e)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(e);
                    // just display...
                }
            }

            return (false);
        }

        /// <summary>
        /// Create data unit and fill with dump string defining a valid buffer type. \n
        /// FOAM: FUNCTIONS \n
        /// FoamReadBuffer \n
        /// </summary>
        ///
        /// <param name="arg_sBuffer">
        /// Buffer string that fullfils the syntax rules as specified in I/O
        /// documentation such as ofma5, ofma6 user manual.\n
        /// Valid strings are:\n
        /// 1) (\n
        ///    m1:(200),\n
        ///    m2:("hello")\n
        ///    )\n
        ///    \n
        /// 2) (m1:(200),m2:("hello"))
        /// </param>
        ///
        /// <returns>
        /// Pointer to recently created data unit object.
        /// </returns>
        public static IntPtr
        createDataUnitFromBuffer(String arg_sBuffer)
        {
            // Parses the text into a new native unit, with the text marshalled as ANSI. Null or
            // empty text returns NULLDataUnit without calling the library, and any exception also
            // returns NULLDataUnit. The handle is returned bare, so nothing in this class frees it
            // unless it is wrapped with AutoDelete true.
            if (String.IsNullOrEmpty(arg_sBuffer))
            {
                return (NULLDataUnit);
            }

            try
            {
                IntPtr hString =
                    Marshal.StringToHGlobalAnsi(arg_sBuffer);
                IntPtr iHandle = FoamReadBuffer(hString);
                Marshal.FreeHGlobal(hString);

                return iHandle;
            }
            catch
            {
            }

            return (NULLDataUnit);
        }

        /// <summary>
        /// Create data unit and fill with dump string defining a valid buffer type. \n
        /// FOAM: FUNCTIONS \n
        /// FoamReadBufferWithEncoding \n
        /// </summary>
        ///
        /// <param name="arg_sBuffer">
        /// Buffer string that fullfils the syntax rules as specified in I/O
        /// documentation such as ofma5, ofma6 user manual.\n
        /// Valid strings are:\n
        /// 1) (\n
        ///    m1:(200),\n
        ///    m2:("hello")\n
        ///    )\n
        ///    \n
        /// 2) (m1:(200),m2:("hello"))
        /// </param>
        ///
        /// <returns>
        /// Pointer to recently created data unit object.
        /// </returns>
        public static IntPtr
        createDataUnitFromBuffer(String arg_sBuffer, FOAM_ENCODING encoding)
        {
            // Same as the overload above. The buffer is still marshalled as ANSI whatever encoding
            // is passed, and the encoding only goes to the native reader as an int.
            if (String.IsNullOrEmpty(arg_sBuffer))
            {
                return (NULLDataUnit);
            }

            try
            {
                IntPtr hString = Marshal.StringToHGlobalAnsi(arg_sBuffer);
                IntPtr iHandle = FoamReadBufferWithEncoding(hString, encoding);
                Marshal.FreeHGlobal(hString);
                return iHandle;
            }
            catch
            {
            }

            return (NULLDataUnit);
        }

        /// <summary>
        /// Creates sub unit from a given member element.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of member element.
        /// </param>
        ///
        /// <returns>
        /// data unit object as handle
        /// </returns>
        public IntPtr createSubUnit(String arg_sName)
        {
            // Calls the two-argument overload explicitly. A call with only a name binds here
            // rather than to the overload with the optional index, because C# prefers the
            // candidate that needs no omitted default.
            return createSubUnit(arg_sName, 0);
        }

        /// <summary>
        /// Creates sub unit from a given member element.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of member element.
        /// </param>
        ///
        /// <param name="arg_iIndex">
        /// Optional: If not supplied by programmer index 0 is selected.
        /// </param>
        ///
        /// <returns>
        /// data unit object as handle
        /// </returns>
        public IntPtr createSubUnit(String arg_sName, int arg_iIndex = 0)
        {
            if (this.isData())
            {
                try
                {
                    IntPtr hString =
                            Marshal.StringToHGlobalAnsi(arg_sName);
                    // Returns the handle of the created sub-unit, or NULLDataUnit for an empty
                    // unit or a thrown call. No wrapper is built around it here.
                    IntPtr iHandle = FoamCreateSubUnit(hString,
                        arg_iIndex, m_hData);
                    Marshal.FreeHGlobal(hString);

                    return iHandle;
                }
                catch (Exception e)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(e);
                    // just display...
                }
            }

            return (NULLDataUnit);
        }

        /// <summary>
        /// Inserts element into the data list of the current DataUnit.
        /// </summary>
        ///
        /// <param name="arg_roElement">
        /// Const. reference to foreign data unit object (member element).
        ///
        /// \note
        /// arg_roElement will not be deallocated after return (the memory in 
        /// this case belongs to "this"!). Deallocation must me done explicitly
        /// using resetObect() before object goes out of scope.
        /// </param>
        ///
        /// <param name="arg_sName">
        /// Name of member element.
        /// </param>
        ///
        /// <param name="arg_iIndex">
        /// Optional: If not supplied by programmer index 0 is selected.
        /// </param>
        ///
        /// <returns>
        /// <br>
        /// 'true', on success.\n
        /// 'false', on failure.
        /// </returns>
        ///
        /// <CS-ENCAPSULATION>FoamInsertAsSubUnit</CS-ENCAPSULATION>
        public bool insertElementAsSubUnit(ref CsFoamDataUnit arg_roElement,
            string arg_sName,
            int arg_iIndex = 0)
        {
            // Both units must hold data. Otherwise nothing changes and false comes back.
            if (this.isData() && arg_roElement.isData())
            { // should be good
                // Cleared before setDataUnit runs, so that resetObject inside it forgets the
                // element's original handle instead of freeing it. The flag stays false even when
                // the insert fails, and the element then no longer frees its original unit.
                arg_roElement.m_bAutodelete = false;

                try
                {
                    IntPtr hString =
                        Marshal.StringToHGlobalAnsi(arg_sName);
                    IntPtr iHandle = FoamInsertAsSubUnit(hString, arg_iIndex,
                        m_hData, arg_roElement.getDataUnit());
                    Marshal.FreeHGlobal(hString);

                    if (isData(iHandle))
                    {
                        // From here the element refers to the handle the insert returned inside
                        // this unit, still without ownership.
                        arg_roElement.setDataUnit(iHandle);

                        return (true);
                    }
                }
                catch (Exception e)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(e);
                    // just display...
                }
            }

            return (false);
        }

        /// <summary>
        /// Duplicates data unit with all managed stuff.\n
        /// Attention: existing object is reseted with\n
        /// resetObject() by this call.
        /// </summary>
        ///
        /// <param name="arg_oSource">
        /// Reference to foreign data unit object.
        /// </param>
        ///
        /// <returns>
        /// <br>
        /// 'true', if operation suceeded.<br>
        /// 'false', if passed reference is not valid.
        /// </returns>
        public bool
        dupDataUnit(CsFoamDataUnit arg_oSource)
        {
            // Runs before the source is read. Passing this object as its own source therefore
            // frees or forgets its data first, then finds no data and returns false.
            resetObject();

            if (arg_oSource.isData())
            {
                try
                {
                    // FoamDupDataUnit produces a separate native unit, and this object owns it
                    // from here on.
                    m_hData =  FoamDupDataUnit(arg_oSource.getDataUnit());
                    if (this.isData())
                    {
                        m_bAutodelete = true;
                        return true;
                    }
                }
                catch (Exception e)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(e);
                    // just display...
                }
            }
            return false;
        }

        /// <summary>
        /// Set bool data to member element.
        ///
        /// CS-ENCAPSULATION: <Function>FoamSetBool</Function>
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of member element.
        /// </param>
        ///
        /// <param name="arg_bValue">
        /// Bool value to be set as member character.
        /// </param>
        ///
        /// <param name="arg_iIndex">
        /// Optional: If not supplied by programmer index 0 is selected.
        /// </param>
        ///
        /// <returns>
        /// <br>
        /// 'true', if the array elements are all succesfully converted.\n
        /// 'false', if an array element could not be converted.
        /// </returns>
        public bool
        setBool(String arg_sName, bool arg_bValue, int arg_iIndex = 0)
        {
            // All typed setters share one contract. They return false for an empty unit or a
            // thrown call, and otherwise true when the library returns nonzero. The member name is
            // marshalled as ANSI and released right after the call.
            if (this.isData())
            {
                try
                {
                    IntPtr hString =
                        Marshal.StringToHGlobalAnsi(arg_sName);
                    bool isOk = FoamSetBool(arg_bValue,
                        hString, arg_iIndex, m_hData) != 0;
                    Marshal.FreeHGlobal(hString);

                    return isOk;
                }
                catch (Exception e)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(e);
                    // just display...
                }
            }
            return (false);
        }

        /// <summary>
        /// Set char data to member element.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of member element.
        /// </param>
        ///
        /// <param name="arg_cValue">
        /// Character to be set as member character.
        /// </param>
        ///
        /// <param name="arg_iIndex">
        /// Optional: If not supplied by programmer index 0 is selected.
        /// </param>
        ///
        /// <returns>
        /// <br>
        /// 'true', if the array elements are all succesfully converted.\n
        /// 'false', if an array element could not be converted.
        /// </returns>
        public bool
        setChar(String arg_sName, char arg_cValue, int arg_iIndex = 0)
        {
            if (this.isData())
            {
                try
                {
                    IntPtr hString = Marshal.StringToHGlobalAnsi(arg_sName);
                    // The char goes through the CharSet.Ansi conversion to one byte, so only
                    // characters of the current ANSI code page arrive as written.
                    bool isOk = FoamSetChar(arg_cValue,
                        hString, arg_iIndex, m_hData) != 0;
                    Marshal.FreeHGlobal(hString);

                    return isOk;
                }
                catch (Exception e)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(e);
                    // just display...
                }
            }
            return (false);
        }

        /// <summary>
        /// Set unsigned char data to member element.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of member element.
        /// </param>
        ///
        /// <param name="arg_cValue">
        /// Character to be set as member character.
        /// </param>
        ///
        /// <param name="arg_iIndex">
        /// Optional: If not supplied by programmer index 0 is selected.
        /// </param>
        ///
        /// <returns>
        /// <br>
        /// 'true', if the array elements are all succesfully converted.\n
        /// 'false', if an array element could not be converted.
        /// </returns>
        public bool
        setUChar(String arg_sName, byte arg_cValue, int arg_iIndex = 0)
        {
            if (this.isData())
            {
                try
                {
                    IntPtr hString = Marshal.StringToHGlobalAnsi(arg_sName);
                    // The byte is passed unchanged, 0 to 255.
                    bool isOk = FoamSetUChar(arg_cValue,
                        hString, arg_iIndex, m_hData) != 0;
                    Marshal.FreeHGlobal(hString);

                    return (isOk);
                }
                catch (Exception e)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(e);
                    // just display...
                }
            }
            return (false);
        }

        /// <summary>
        /// Set short data to member element.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of member element.
        /// </param>
        ///
        /// <param name="arg_wValue">
        /// Short integer to be set as member character.
        /// </param>
        ///
        /// <param name="arg_iIndex">
        /// Optional: If not supplied by programmer index 0 is selected.
        /// </param>
        ///
        /// <returns>
        /// <br>
        /// 'true', if the array elements are all succesfully converted.\n
        /// 'false', if an array element could not be converted.
        /// </returns>
        public bool
        setShort(String arg_sName, short arg_wValue, int arg_iIndex = 0)
        {
            if (this.isData())
            {
                try
                {
                    IntPtr hString =
                        Marshal.StringToHGlobalAnsi(arg_sName);
                    // The value is stored as a 16-bit SHORT.
                    bool isOk = FoamSetShort(arg_wValue,
                        hString, arg_iIndex, m_hData) != 0;
                    Marshal.FreeHGlobal(hString);

                    return (isOk);
                }
                catch (Exception e)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(e);
                    // just display...
                }
            }
            return (false);
        }

        /// <summary>
        /// Set unsigned short data to member element.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of member element.
        /// </param>
        ///
        /// <param name="arg_wValue">
        /// Short integer to be set as member character.
        /// </param>
        ///
        /// <param name="arg_iIndex">
        /// Optional: If not supplied by programmer index 0 is selected.
        /// </param>
        ///
        /// <returns>
        /// <br>
        /// 'true', if the array elements are all succesfully converted.\n
        /// 'false', if an array element could not be converted.
        /// </returns>
        public bool
        setUShort(String arg_sName, ushort arg_wValue, int arg_iIndex = 0)
        {
            if (this.isData())
            {
                try
                {
                    IntPtr hString =
                        Marshal.StringToHGlobalAnsi(arg_sName);
                    bool isOk = FoamSetUShort(arg_wValue,
                        hString, arg_iIndex, m_hData) != 0;
                    Marshal.FreeHGlobal(hString);

                    return (isOk);
                }
                catch (Exception e)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(e);
                    // just display...
                }
            }
            return (false);
        }

        /// <summary>
        /// Set long data to member element.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of member element.
        /// </param>
        ///
        /// <param name="arg_lValue">
        /// Long integer to be set as member character.
        /// </param>
        ///
        /// <param name="arg_iIndex">
        /// Optional: If not supplied by programmer index 0 is selected.
        /// </param>
        ///
        /// <returns>
        /// <br>
        /// 'true', if the array elements are all succesfully converted.\n
        /// 'false', if an array element could not be converted.
        /// </returns>
        public bool
        setLong(String arg_sName, int arg_lValue, int arg_iIndex = 0)
        {
            if (this.isData())
            {
                try
                {
                    IntPtr hString =
                        Marshal.StringToHGlobalAnsi(arg_sName);
                    // The value crosses as a 32-bit LONG; values outside int range go through
                    // setLongLong.
                    bool isOk = FoamSetLong(arg_lValue,
                        hString, arg_iIndex, m_hData) != 0;
                    Marshal.FreeHGlobal(hString);

                    return (isOk);
                }
                catch (Exception e)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(e);
                    // just display...
                }
            }
            return (false);
        }

        /// <summary>
        /// Set unsigned long data to member element.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of member element.
        /// </param>
        ///
        /// <param name="arg_lValue">
        /// Long integer to be set as member character.
        /// </param>
        ///
        /// <param name="arg_iIndex">
        /// Optional: If not supplied by programmer index 0 is selected.
        /// </param>
        ///
        /// <returns>
        /// <br>
        /// 'true', if the array elements are all succesfully converted.\n
        /// 'false', if an array element could not be converted.
        /// </returns>
        public bool
        setULong(String arg_sName, uint arg_lValue, int arg_iIndex = 0)
        {
            if (this.isData())
            {
                try
                {
                    IntPtr hString =
                        Marshal.StringToHGlobalAnsi(arg_sName);
                    bool isOk = FoamSetULong(arg_lValue,
                        hString, arg_iIndex, m_hData) != 0;
                    Marshal.FreeHGlobal(hString);

                    return (isOk);
                }
                catch (Exception e)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(e);
                    // just display...
                }
            }
            return (false);
        }

        /// <summary>
        /// Set long long data to member element.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of member element.
        /// </param>
        ///
        /// <param name="arg_llValue">
        /// Long long integer to be set as member character.
        /// </param>
        ///
        /// <param name="arg_iIndex">
        /// Optional: If not supplied by programmer index 0 is selected.
        /// </param>
        ///
        /// <returns>
        /// <br>
        /// 'true', if the array elements are all succesfully converted.\n
        /// 'false', if an array element could not be converted.
        /// </returns>
        public bool
        setLongLong(String arg_sName, long arg_llValue,
         int arg_iIndex = 0)
        {
            if (this.isData())
            {
                try
                {
                    IntPtr hString =
                        Marshal.StringToHGlobalAnsi(arg_sName);
                    // The value crosses as a 64-bit LONGLONG.
                    bool isOk = FoamSetLongLong(arg_llValue,
                        hString, arg_iIndex, m_hData) != 0;
                    Marshal.FreeHGlobal(hString);

                    return (isOk);
                }
                catch (Exception e)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(e);
                    // just display...
                }
            }
            return (false);
        }

        /// <summary>
        /// Set unsigned long long data to member element.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of member element.
        /// </param>
        ///
        /// <param name="arg_llValue">
        /// Long long integer to be set as member character.
        /// </param>
        ///
        /// <param name="arg_iIndex">
        /// Optional: If not supplied by programmer index 0 is selected.
        /// </param>
        ///
        /// <returns>
        /// <br>
        /// 'true', if the array elements are all succesfully converted.\n
        /// 'false', if an array element could not be converted.
        /// </returns>
        public bool
        setULongLong(String arg_sName, ulong arg_llValue,
         int arg_iIndex = 0)
        {
            if (this.isData())
            {
                try
                {
                    IntPtr hString =
                        Marshal.StringToHGlobalAnsi(arg_sName);
                    bool isOk = FoamSetULongLong(arg_llValue,
                        hString, arg_iIndex, m_hData) != 0;
                    Marshal.FreeHGlobal(hString);

                    return isOk;
                }
                catch (Exception e)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(e);
                    // just display...
                }
            }
            return (false);
        }

        /// <summary>
        /// Set float data to member element.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of member element.
        /// </param>
        ///
        /// <param name="arg_fValue">
        /// Single to be set as member character.
        /// </param>
        ///
        /// <param name="arg_iIndex">
        /// Optional: If not supplied by programmer index 0 is selected.
        /// </param>
        ///
        /// <returns>
        /// <br>
        /// 'true', if the array elements are all succesfully converted.\n
        /// 'false', if an array element could not be converted.
        /// </returns>
        public bool
        setFloat(String arg_sName, float arg_fValue, int arg_iIndex = 0)
        {
            if (this.isData())
            {
                try
                {
                    IntPtr hString =
                        Marshal.StringToHGlobalAnsi(arg_sName);
                    bool isOk = FoamSetFloat(arg_fValue,
                        hString, arg_iIndex, m_hData) != 0;
                    Marshal.FreeHGlobal(hString);

                    return isOk;
                }
                catch (Exception e)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(e);
                    // just display...
                }
            }
            return (false);
        }

        /// <summary>
        /// Set double data to member element.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of member element.
        /// </param>
        ///
        /// <param name="arg_dValue">
        /// Double to be set as member character.
        /// </param>
        ///
        /// <param name="arg_iIndex">
        /// Optional: If not supplied by programmer index 0 is selected.
        /// </param>
        ///
        /// <returns>
        /// <br>
        /// 'true', if the array elements are all succesfully converted.\n
        /// 'false', if an array element could not be converted.
        /// </returns>
        public bool
        setDouble(String arg_sName, double arg_dValue,
         int arg_iIndex = 0)
        {
            if (this.isData())
            {
                try
                {
                    IntPtr hString =
                        Marshal.StringToHGlobalAnsi(arg_sName);
                    bool isOk = FoamSetDouble(arg_dValue,
                        hString, arg_iIndex, m_hData) != 0;
                    Marshal.FreeHGlobal(hString);

                    return (isOk);
                }
                catch (Exception e)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(e);
                    // just display...
                }
            }
            return (false);
        }

        /// <summary>
        /// Set encoded string data to member element.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of member element.
        /// </param>
        ///
        /// <param name="arg_sValue">
        /// ANSI-Encoded string to be set as member character.\n
        /// You can use NULL as null-ptr string.
        /// </param>
        ///
        /// <param name="arg_iIndex">
        /// Optional: If not supplied by programmer index 0 is selected.
        /// </param>
        ///
        /// <returns>
        /// <br>
        /// 'true', if the array elements are all succesfully converted.\n
        /// 'false', if an array element could not be converted.
        /// </returns>
        public bool
        setString(String arg_sName, String arg_sValue,
         int arg_iIndex = 0)
        {
            if (this.isData())
            {
                try
                {
                    // String.IsNullOrEmpty turns both null and "" into "\0". StringToHGlobalAnsi
                    // would return IntPtr.Zero for null; with the substitution the library always
                    // receives a pointer to an empty C string.
                    IntPtr hString =
                        Marshal.StringToHGlobalAnsi(String.IsNullOrEmpty(arg_sValue) ? "\0" : arg_sValue); // don't like this...
                    IntPtr hName = Marshal.StringToHGlobalAnsi(arg_sName);
                    bool isOk = FoamSetString(hString,
                        hName,	arg_iIndex, m_hData) != 0;
                    Marshal.FreeHGlobal(hString);
                    Marshal.FreeHGlobal(hName);

                    return isOk;
                }
                catch (Exception e)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(e);
                    // just display...
                }
            }
            return (false);
        }

        /// <summary>
        /// function for unicode strings on old os version
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private static IntPtr
        String2Utf8Ptr(string s)
        {
            // The buffer has room for the worst-case UTF-8 length plus one zero byte, and the
            // array starts zero-filled. For "Hä", GetMaxByteCount(2) is 9, so 10 bytes are
            // allocated; GetBytes writes 3, and 4 bytes including the terminator are copied.
            int iLen = System.Text.Encoding.UTF8.GetMaxByteCount(s.Length) + 1;
            byte[] bytes = new byte[iLen];
            iLen = System.Text.Encoding.UTF8.GetBytes(s, 0, s.Length, bytes, 0) + 1;
            // Allocated with AllocHGlobal, so it is released with Marshal.FreeHGlobal, as
            // setStringW and setStringWCrypt do.
            IntPtr ptr = Marshal.AllocHGlobal(iLen);
            Marshal.Copy(bytes, 0, ptr, iLen);
            return ptr;
        }

        /// <summary>
        /// Set encoded wide string data to member element.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of member element.
        /// </param>
        ///
        /// <param name="arg_sValue">
        /// String to be set as member character.\n
        /// You can use NULL as null-ptr string.
        /// </param>
        ///
        /// <param name="arg_iIndex">
        /// Optional: If not supplied by programmer index 0 is selected.
        /// </param>
        ///
        /// <returns>
        /// <br>
        /// 'true', if the array elements are all succesfully converted.\n
        /// 'false', if an array element could not be converted.
        /// </returns>
        [Obsolete(
        "setStringW is unnessecary in Ofma7, since foam handles any conversion. Use setString instead")]
        public bool
        setStringW(String arg_sName, String arg_sValue,
         int arg_iIndex = 0)
        {
            if (this.isData())
            {
                try
                {
                    IntPtr hString =
                        String2Utf8Ptr(String.IsNullOrEmpty(arg_sValue) ? "\0" : arg_sValue); // don't like this...
                    IntPtr hName = Marshal.StringToHGlobalAnsi(arg_sName);
                    // The UTF-8 bytes go through FoamSetString, the same import setString uses.
                    // Only the byte encoding of the value differs.
                    bool isOk = FoamSetString(hString,
                        hName, arg_iIndex, m_hData) != 0;
                    Marshal.FreeHGlobal(hString);
                    Marshal.FreeHGlobal(hName);

                    return isOk;
                }
                catch (Exception e)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(e);
                    // just display...
                }
            }
            return (false);
        }

        /// <summary>
        /// Set encoded array of strings data to member element (foam 6)
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of member element.
        /// </param>
        ///
        /// <param name="arg_sValues">
        /// ANSI-coded array of string-array to be set as\n
        /// member array of that array of strings. If null then member array is
        /// cleared.\n
        /// This call is sufficient whether multiple or single value strings\n
        /// are to be written as member array.
        /// </param>
        ///
        /// <returns>
        /// <br>
        /// 'true', if the array elements are all succesfully converted.\n
        /// 'false', if an array element could not be converted.
        /// </returns>
        public bool
        setStringArray(String arg_sName, string[] arg_sValues)
        {
            // Rewrites a string array member. First removeElement is called for each index below
            // the old count, then the values are written from index 0 upward. Null entries are
            // written as empty strings, and a null array writes one empty string at index 0. An
            // empty array writes nothing and returns true. Only the result of the last write is
            // returned, so an earlier failed write is not reported when the last one succeeds.
            int i = 0;
            bool value = true;
            int max = getMemberCount(arg_sName);

            for (i = 0; i < max; i++)
            {
                removeElement(arg_sName, i);
            }
            max = getMemberCount(arg_sName);

            i = 0;
            if (arg_sValues == null)
            {
                value = setString(arg_sName, "", 0);
            }
            else
            {
                foreach (string szValue in arg_sValues)
                {
                    if (szValue != null)
                    {
                        value = setString(arg_sName, szValue, i++);
                    }
                    else
                    {
                        value = setString(arg_sName, "", i++);
                    }
                }
            }
            return (value);
        }

        /// \brief
        /// function for unicode strings on old os version
        [Obsolete(
        "setStringWArray is unnessecary in Ofma7, since foam handles any conversion. Use setStringArray instead")]
        public bool
        setStringWArray(String arg_sName, string[] arg_sValues)
        {
            int i = 0;
            bool value = true;
            int max = getMemberCount(arg_sName);

            for (i = 0; i < max; i++)
            {
                removeElement(arg_sName, i);
            }
            max = getMemberCount(arg_sName);

            i = 0;
            if (arg_sValues == null)
            {
                value = setStringW(arg_sName, "", 0);
            }
            else
            {
                foreach (string szValue in arg_sValues)
                {
                    if (szValue != null)
                    {
                        value = setStringW(arg_sName, szValue, i++);
                    }
                    else
                    {
                        value = setStringW(arg_sName, "", i++);
                    }
                }
            }
            return (value);
        }

        /// <summary>
        /// Set encoded array data to member element.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of member element.
        /// </param>
        ///
        /// <param name="arg_sValues">
        /// String array to be set as member character.
        /// </param>
        ///
        /// <returns>
        /// <br>
        /// 'true', if the array elements are all succesfully converted.\n
        /// 'false', if an array element could not be converted.
        /// </returns>
        public bool
        setStringArray2(String arg_sName, params string[] arg_sValues)
        {
            // Because of params, setStringArray2("n") passes an empty array and writes nothing.
            // setStringArray2("n", null) passes a null array and writes one empty string.
            return (setStringArray(arg_sName, arg_sValues));
        }

        /// <summary>
        /// Set encoded array of wide strings data to member element.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of member element.
        /// </param>
        ///
        /// <param name="arg_sValues">
        /// String array to be set as member character.
        /// </param>
        ///
        /// <returns>
        /// <br>
        /// 'true', if the array elements are all succesfully converted.\n
        /// 'false', if an array element could not be converted.
        /// </returns>
        [Obsolete(
        "setStringWArray2 is unnessecary in Ofma7, since foam handles any conversion. Use setStringArray2 instead")]
        public bool
        setStringWArray2(String arg_sName, params string[] arg_sValues)
        {
            return (setStringWArray(arg_sName, arg_sValues));
        }

        /// <summary>
        /// Set encrypted wide string data to member element.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of member element.
        /// </param>
        ///
        /// <param name="arg_sValue">
        /// Wide string to be set as crypt member character.\n
        /// You can use NULL as null-ptr string.
        /// </param>
        ///
        /// <param name="arg_iIndex">
        /// Optional: If not supplied by programmer index 0 is selected.
        /// </param>
        ///
        /// <returns>
        /// <br>
        /// 'true', if the array elements are all succesfully converted.\n
        /// 'false', if an array element could not be converted.
        /// </returns>
        public bool
        setStringCrypt(String arg_sName, String arg_sValue,
         int arg_iIndex = 0)
        {
            if (this.isData())
            {
                try
                {
                    // Same null-or-empty substitution as in setString, for the crypt member.
                    IntPtr hString = Marshal.StringToHGlobalAnsi(String.IsNullOrEmpty(arg_sValue) ? "\0" : arg_sValue);
                    IntPtr hName = Marshal.StringToHGlobalAnsi(arg_sName);
                    bool isOk = FoamSetStringCrypt(hString,
                        hName, arg_iIndex, m_hData) != 0;
                    Marshal.FreeHGlobal(hString);
                    Marshal.FreeHGlobal(hName);

                    return isOk;
                }
                catch (Exception e)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(e);
                    // just display...
                }
            }
            return (false);
        }

        /// <summary>
        /// Set encrypted wide string data to member element.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of member element.
        /// </param>
        ///
        /// <param name="arg_sValue">
        /// Wide string to be set as crypt member character.\n
        /// You can use NULL as null-ptr string.
        /// </param>
        ///
        /// <param name="arg_iIndex">
        /// Optional: If not supplied by programmer index 0 is selected.
        /// </param>
        ///
        /// <returns>
        /// <br>
        /// 'true', if the array elements are all succesfully converted.\n
        /// 'false', if an array element could not be converted.
        /// </returns>
        [Obsolete(
        "setStringWCrypt is unnessecary in Ofma7, since foam handles any conversion. Use setStringCrypt instead")]
        public bool
        setStringWCrypt(String arg_sName, String arg_sValue,
         int arg_iIndex = 0)
        {
            if (this.isData())
            {
                try
                {
                    IntPtr hString =
                        String2Utf8Ptr(String.IsNullOrEmpty(arg_sValue) ? "\0" : arg_sValue); // don't like this...
                    IntPtr hName = Marshal.StringToHGlobalAnsi(arg_sName);
                    bool isOk = FoamSetStringCrypt(hString,
                        hName, arg_iIndex, m_hData) != 0;
                    Marshal.FreeHGlobal(hString);
                    Marshal.FreeHGlobal(hName);

                    return isOk;
                }
                catch (Exception e)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(e);
                    // just display...
                }
            }
            return (false);
        }

        /// \brief
        /// Set encrypted encoded array of strings data to member element.
        ///
        /// \param arg_sName
        /// Name of member element.
        ///
        /// \param arg_szValues
        /// ANSI-coded array of string to be set as
        /// member array crypt. If null then member array is cleared.\n
        /// This call is sufficient whether multiple or single value strings
        /// are to be written as member array.
        ///
        /// \result
        /// true  if the array elements are all succesfully converted.
        /// false if an array element could not be converted.
        ///
        public bool
        setStringArrayCrypt(String arg_sName, string[] arg_sValues)
        {
            // Crypt counterpart of setStringArray, with the same rules for null arrays, null
            // entries and the returned result.
            int i = 0;
            bool value = true;
            int max = getMemberCount(arg_sName);

            for (i = 0; i < max; i++)
            {
                removeElement(arg_sName, i);
            }
            max = getMemberCount(arg_sName);

            i = 0;
            if (arg_sValues == null)
            {
                value = setStringCrypt(arg_sName, "", 0);
            }
            else
            {
                foreach (string szValue in arg_sValues)
                {
                    if (szValue != null)
                    {
                        value = setStringCrypt(arg_sName, szValue, i++);
                    }
                    else
                    {
                        value = setStringCrypt(arg_sName, "", i++);
                    }
                }
            }
            return (value);
        }

        /// \brief
        /// Set encrypted encoded array of strings data to member element.
        ///
        /// \param arg_sName
        /// Name of member element.
        ///
        /// \param arg_szValues
        /// ANSI-coded array of wide string to be set as
        /// member array crypt. If null then member array is cleared.\n
        /// This call is sufficient whether multiple or single value strings
        /// are to be written as member array.
        ///
        /// \result
        /// true  if the array elements are all succesfully converted.
        /// false if an array element could not be converted.
        ///
        [Obsolete(
        "setStringWArrayCrypt is unnessecary in Ofma7, since foam handles any conversion. Use setStringArrayCrypt instead")]
        public bool
        setStringWArrayCrypt(String arg_sName, string[] arg_sValues)
        {
            // UTF-8 crypt counterpart of setStringArray, with the same rules for null arrays, null
            // entries and the returned result.
            int i = 0;
            bool value = true;
            int max = getMemberCount(arg_sName);

            for (i = 0; i < max; i++)
            {
                removeElement(arg_sName, i);
            }
            max = getMemberCount(arg_sName);

            i = 0;
            if (arg_sValues == null)
            {
                value = setStringWCrypt(arg_sName, "", 0);
            }
            else
            {
                foreach (string szValue in arg_sValues)
                {
                    if (szValue != null)
                    {
                        value = setStringWCrypt(arg_sName, szValue, i++);
                    }
                    else
                    {
                        value = setStringWCrypt(arg_sName, "", i++);
                    }
                }
            }
            return (value);
        }

        /// <summary>
        /// Set encrypted encoded array of strings data to member element.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of member element.
        /// </param>
        ///
        /// <param name="arg_sValues">
        /// String array to be set as member character.
        /// </param>
        ///
        /// <returns>
        /// <br>
        /// 'true', if the array elements are all succesfully converted.\n
        /// 'false', if an array element could not be converted.
        /// </returns>
        public bool
        setStringArray2Crypt(String arg_sName, params string[] arg_sValues)
        {
            return (setStringArrayCrypt(arg_sName, arg_sValues));
        }

        /// <summary>
        /// Set encrypted encoded array of wide strings data to member element.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of member element.
        /// </param>
        ///
        /// <param name="arg_sValues">
        /// String array to be set as member character.
        /// </param>
        ///
        /// <returns>
        /// <br>
        /// 'true', if the array elements are all succesfully converted.\n
        /// 'false', if an array element could not be converted.
        /// </returns>
        [Obsolete(
        "setStringWArray2Crypt is unnessecary in Ofma7, since foam handles any conversion. Use setStringArray2Crypt instead")]
        public bool
        setStringWArray2Crypt(String arg_sName, params string[] arg_sValues)
        {
            return (setStringWArrayCrypt(arg_sName, arg_sValues));
        }

        /// <summary>
        /// Set binary data to member element.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of member element.
        /// </param>
        ///
        /// <param name="arg_bindata">
        /// Binary data to be set to member.
        /// </param>
        ///
        /// <param name="arg_iIndex">
        /// Optional: If not supplied by programmer index 0 is selected.
        /// </param>
        ///
        /// <returns>
        /// <br>
        /// 'true', if the array elements are all succesfully converted.\n
        /// 'false', if an array element could not be converted.
        /// </returns>
        public bool
        setBin(String arg_sName, byte[] bindata,
         int arg_iIndex = 0)
        {
            if (this.isData())
            {
                try
                {
                    // A null array returns false without calling the library. An empty array is
                    // passed with length 0.
                    if (bindata == null)
                    {
                        return false;
                    }
                    Int32 len = bindata.Length;
                    IntPtr hString =
                        Marshal.StringToHGlobalAnsi(arg_sName);
                    bool isOk = FoamSetBin(bindata, len,
                        hString, arg_iIndex, m_hData) != 0;
                    Marshal.FreeHGlobal(hString);

                    return isOk;
                }
                catch (Exception e)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(e);
                    // just display...
                }
            }
            return (false);
        }

        /// <summary>
        /// Set crypted binary data to member element.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of member element.
        /// </param>
        ///
        /// <param name="arg_bindata">
        /// Crypted Binary data to be set to member.
        /// </param>
        ///
        /// <param name="arg_iIndex">
        /// Optional: If not supplied by programmer index 0 is selected.
        /// </param>
        ///
        /// <returns>
        /// <br>
        /// 'true', if the array elements are all succesfully converted.\n
        /// 'false', if an array element could not be converted.
        /// </returns>
        public bool
        setBinCrypt(String arg_sName, byte[] bindata,
         int arg_iIndex = 0)
        {
            if (this.isData())
            {
                try
                {
                    if (bindata == null)
                    {
                        return false;
                    }
                    Int32 len = bindata.Length;
                    IntPtr hString =
                        Marshal.StringToHGlobalAnsi(arg_sName);
                    bool isOk = FoamSetBinCrypt(bindata,
                        len, hString, arg_iIndex, m_hData) != 0;
                    Marshal.FreeHGlobal(hString);

                    return (isOk);
                }
                catch (Exception e)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(e);
                    // just display...
                }
            }
            return (false);
        }

        /// <summary>
        /// Set file data to member element.
        /// </summary>
        ///
        /// <param name="arg_sName">
        /// Name of member element.
        /// </param>
        ///
        /// <param name="arg_sFileName">
        /// File to be set to member.
        /// </param>
        ///
        /// <param name="arg_iIndex">
        /// Optional: If not supplied by programmer index 0 is selected.
        /// </param>
        ///
        /// <returns>
        /// <br>
        /// 'true', if the array elements are all succesfully converted.\n
        /// 'false', if an array element could not be converted.
        /// </returns>
        public bool
        setFile(String arg_sName, String arg_sFileName, int arg_iIndex = 0)
        {
            if (!this.isData())
            {
                return (false);
            }

            // Unlike the other setters, this method has no try block, so exceptions from
            // marshalling or from loading the library reach the caller. A null file name is passed
            // as a zero pointer.
            IntPtr hString = Marshal.StringToHGlobalAnsi(arg_sFileName);
            IntPtr hName = Marshal.StringToHGlobalAnsi(arg_sName);
            bool isOk = FoamSetFileByName(hString, hName,
                arg_iIndex, m_hData) != 0;
            Marshal.FreeHGlobal(hString);
            Marshal.FreeHGlobal(hName);

            return (isOk);
        }

        /// <summary>
        /// Copy member from another data unit.\n
        /// CS is free of multiple overloads that\n
        /// differ only by parameter lists. We use\n
        /// default arguments here therefore.
        /// </summary>
        ///
        /// <param name="arg_roSource">
        /// Const. reference to foreign data unit object.
        /// </param>
        ///
        /// <param name="arg_sMemberName">
        /// Name of member element. Use null for whole member copy (default).
        /// </param>
        ///
        /// <returns>
        /// <br>
        /// 'true', if the array elements are all succesfully converted.\n
        /// 'false', if an array element could not be converted.
        /// </returns>
        public bool
        copyElementFrom(ref CsFoamDataUnit arg_roSource, String arg_sMemberName)
        {
            // Passes -1, so copyElementFrom(ref src, "m") copies every index of member m. Any call
            // with only two arguments binds to this overload rather than to the one with the
            // optional index, because C# prefers the candidate that needs no omitted default. The
            // optional 0 of the other overload is therefore reached only by passing an index
            // explicitly.
            return (copyElementFrom(ref (arg_roSource),
                arg_sMemberName, -1));
        }

        /// <summary>
        /// Copy member from another data unit.\n
        /// </summary>
        ///
        /// <param name="arg_roSource">
        /// Const. reference to foreign data unit object.
        /// </param>
        ///
        /// <param name="arg_sMemberName">
        /// Name of member element. Use null for whole member copy (default).
        /// </param>
        ///
        /// <param name="arg_iIndex">
        /// Optional: for use if only single element copy is needed (default None<-->-1).
        /// </param>
        ///
        /// <returns>
        /// <br>
        /// 'true', if the array elements are all succesfully converted.\n
        /// 'false', if an array element could not be converted.
        /// </returns>
        public bool
        copyElementFrom(ref CsFoamDataUnit arg_roSource,
            String arg_sMemberName, int arg_iIndex = 0)
        {
            int iMemberIndex;
            string sStrippedName;

            // A null member name copies every member of the source. Each one goes through the
            // two-argument overload, which copies all of its indices. The copy stops at the first
            // member that fails and returns false; members copied before it stay in this unit.
            if (arg_sMemberName == null)
            { // if member is NULL then all members are copied
                String sMemberName = null;
                IntPtr hEnum = NULLEnumHandle;
                FOAM_DATA_TYPE type = arg_roSource.getFirstElement(
                    ref (sMemberName), ref (hEnum));

                while (type != FOAM_DATA_TYPE.FoamTypeInvalid)
                {
                    if (!copyElementFrom(ref (arg_roSource), sMemberName))
                    {
                        return (false);
                    }
                    type = arg_roSource.getNextElement(ref (sMemberName),
                        ref (hEnum));
                }
                return (true);
            }

            // else...
            iMemberIndex = arg_iIndex;
            if ((sStrippedName =
                getCorrectMemberName(arg_sMemberName,
                iMemberIndex, ref (iMemberIndex))) != null)
            {
                FOAM_DATA_TYPE type = arg_roSource.getElementType(
                    sStrippedName);

                if (type != FOAM_DATA_TYPE.FoamTypeInvalid)
                {	// 0 = FoamTypeInvalid
                    bool isOk = true;

                    FOAM_DATA_TYPE targetType = getElementType(
                        sStrippedName);

                    if (targetType != FOAM_DATA_TYPE.FoamTypeInvalid && targetType != type)
                    {	// INVALID_TYPE &
                        // do not change type flag of a
                        // member so remove it, here
                        removeElement(sStrippedName, -1);
                    }

                    // -1 means all indices. The source indices are enumerated, and each one is
                    // copied by a recursive call with that index. The loop stops at the first
                    // failed index.
                    if (iMemberIndex == -1)
                    {
                        IntPtr hEnum = NULLEnumHandle;
                        int iIndex = arg_roSource.getFirstIndex(
                            sStrippedName, ref (hEnum));

                        while (iIndex != -1 && isOk)
                        {
                            // use recursive call here for access
                            // to array indices
                            isOk = copyElementFrom(ref (arg_roSource),
                                sStrippedName, iIndex);
                            iIndex = arg_roSource.getNextIndex(
                                sStrippedName, ref (hEnum));
                        }
                    }
                    else
                    {
                        // either same type or newly create one
                        int retc = 0;

                        // Types without a case here, such as UCHAR, STRINGCRYPT, BINARY and FILE,
                        // end in default and make the copy return false. For the listed scalar
                        // types, the getter's default (false, ' ', 0 or null) is written when the
                        // source read fails.
                        switch (type)
                        {
                            case FOAM_DATA_TYPE.FoamTypeBool:
                                {
                                    setBool(sStrippedName,
                                        arg_roSource.getBool(sStrippedName,
                                        false, ref (retc), iMemberIndex), iMemberIndex);
                                }
                                break;
                            case FOAM_DATA_TYPE.FoamTypeChar:
                                {
                                    setChar(sStrippedName,
                                        arg_roSource.getChar(sStrippedName,
                                        ' ', ref (retc), iMemberIndex), iMemberIndex);
                                }
                                break;
                            case FOAM_DATA_TYPE.FoamTypeShort:
                                {
                                    setShort(sStrippedName,
                                        arg_roSource.getShort(sStrippedName,
                                        0, ref (retc), iMemberIndex), iMemberIndex);
                                }
                                break;
                            case FOAM_DATA_TYPE.FoamTypeUShort:
                                {
                                    setUShort(sStrippedName,
                                        arg_roSource.getUShort(sStrippedName,
                                        0, ref (retc), iMemberIndex), iMemberIndex);
                                }
                                break;
                            case FOAM_DATA_TYPE.FoamTypeLong:
                                {
                                    setLong(sStrippedName,
                                        arg_roSource.getLong(sStrippedName,
                                        0, ref (retc), iMemberIndex), iMemberIndex);
                                }
                                break;
                            case FOAM_DATA_TYPE.FoamTypeULong:
                                {
                                    setULong(sStrippedName,
                                        arg_roSource.getULong(sStrippedName,
                                        0, ref (retc), iMemberIndex), iMemberIndex);
                                }
                                break;
                            case FOAM_DATA_TYPE.FoamTypeLongLong:
                                {
                                    setLongLong(sStrippedName,
                                        arg_roSource.getLongLong(sStrippedName,
                                        0, ref (retc), iMemberIndex), iMemberIndex);
                                }
                                break;
                            case FOAM_DATA_TYPE.FoamTypeULongLong:
                                {
                                    setULongLong(sStrippedName,
                                        arg_roSource.getULongLong(sStrippedName,
                                        0, ref (retc), iMemberIndex), iMemberIndex);
                                }
                                break;
                            case FOAM_DATA_TYPE.FoamTypeFloat:
                                {
                                    setFloat(sStrippedName,
                                        arg_roSource.getFloat(sStrippedName,
                                        0, ref (retc), iMemberIndex), iMemberIndex);
                                }
                                break;
                            case FOAM_DATA_TYPE.FoamTypeDouble:
                                {
                                    setDouble(sStrippedName,
                                        arg_roSource.getDouble(sStrippedName,
                                        0, ref (retc), iMemberIndex), iMemberIndex);
                                }
                                break;
                            case FOAM_DATA_TYPE.FoamTypeString:
                                {
                                    setString(sStrippedName,
                                        arg_roSource.getString(sStrippedName,
                                        null, ref (retc), iMemberIndex), iMemberIndex);
                                }
                                break;
                            // A struct element is inserted as a whole unit when the target has
                            // none at that index. When both exist, the source members are merged
                            // one by one into the target sub-unit, each with all of its indices.
                            case FOAM_DATA_TYPE.FoamTypeStruct:
                            case FOAM_DATA_TYPE.FoamTypeDataUnit:
                                {
                                    // Both wrappers are built with AutoDelete false, so disposing
                                    // or finalizing them frees nothing in either unit.
                                    CsFoamDataUnit subSource = new
                                        CsFoamDataUnit(arg_roSource.getSubUnit(sStrippedName,
                                                                                iMemberIndex ));
                                    if (subSource.isData())
                                    {	// parent has subunit member
                                        CsFoamDataUnit subTarget = new
                                            CsFoamDataUnit(getSubUnit(sStrippedName,
                                                                    iMemberIndex));
                                        if (!subTarget.isData())
                                        {
                                        // create sub unit and copy complete buffer into it
                                            insertElementAsSubUnit(ref (subSource), sStrippedName, iMemberIndex);
                                        }
                                        else
                                        {	// both sub units exist
                                            // now try to copy both
                                            IntPtr hEnum = NULLEnumHandle;
                                            String sMemberName = null;
                                            FOAM_DATA_TYPE subtype = subSource.getFirstElement(ref (sMemberName),
                                                    ref (hEnum));
                                            // Stops at the first member that fails to merge and
                                            // reports false.
                                            while (subtype != FOAM_DATA_TYPE.FoamTypeInvalid && isOk)
                                            { // recursive call to copyElementFrom member by member
                                                isOk = subTarget.copyElementFrom(ref (subSource),
                                                        sMemberName, -1);
                                                subtype = subSource.getNextElement(ref (sMemberName),
                                                        ref (hEnum));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        isOk = false;
                                    }
                                }
                                break;
                            default:
                                {
                                    isOk = false;
                                }
                                break;
                        } // switch (type)
                    }

                    if (sStrippedName != arg_sMemberName)
                    {
                        sStrippedName = null;
                    }
                    return (isOk); // member successfully copied from source to target
                } // if (type != FoamTypeInvalid) // 0 = FoamTypeInvalid
            }
            return (false);
        }


        /// \brief reading data unit from stream
        ///
        /// \param[in] arg_sFileName  file name for reading
        /// \return true if operation successful
        ///
        public bool
        readData(String arg_sFileName)
        {
            // Loads the file into this object through CsFoamConnection, with "file/" put in front
            // of the path. A null or empty name returns false, and so does a missing file, before
            // any connection is made.
            bool bReturn = false;

            if (null != arg_sFileName &&           
                arg_sFileName.Length > 0)
            {
                if (!File.Exists(arg_sFileName))
                {
                    return false;
                }

                CsFoamConnection oCon =
                    new CsFoamConnection("file/" + arg_sFileName);
                if (oCon.isOk())
                {
                    // Receives into this object itself rather than into a new wrapper.
                    bReturn = oCon.receiveData(this);
                    oCon.disconnectFromServer();
                }		
            }
            return bReturn;
        }
    }
}
