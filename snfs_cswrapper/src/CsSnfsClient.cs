/*
 * Wraps a native SNFS client library for .NET callers. A CsSnfsClient instance mounts one path
 * under an alias, then turns alias-relative paths into full paths for file, directory, copy,
 * rename and delete calls into that library. Each native function is imported twice, from "snfs32"
 * and from "snfs", and a small dispatcher picks one on every call through the cached Is64Bit
 * check. Public methods copy each path and mode string to unmanaged ANSI memory, call the native
 * function, free that memory, and turn the native result into a bool. Mount must succeed before
 * the path-based methods are useful, because MakePath prefixes the stored Alias; UMount, Dispose
 * or the finalizer releases the mount.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;

namespace snfs_cswrapper
{
    /// <summary>
    /// Quantum S.N.F.S. Client.
    /// 
    /// Easy usage of Quantum's S.N.F.S. client functions. 
    /// All paths are relative to the mounted snfs (see Mount method), 
    /// "/" should be used as path separator.
    /// 
    /// In order to release a snfs mount either invoke the Dispose() method
    /// or dispose the client variable (+ delete the client variable).
    /// It's recommended to allways specify a timeout for operations (i.e. Mount(path, alias, timeout)),
    /// in milliseconds. The default value (zero) is no timeout.
    /// </summary>
    public class CsSnfsClient : IDisposable
    {
        /// <summary>
        /// The members have the values 0, 1 and 2 and are cast to int and passed to snfs_fseek as
        /// the origin argument, in the same order as C's SEEK_SET, SEEK_CUR and SEEK_END.
        /// Reordering or renumbering them changes which origin the native call receives.
        /// </summary>
        public enum SeekOrigin
        {
            Begin,
            Current,
            End
        }

        #region MONO bit workaround

        /// <summary>
        /// Decides which of the two imported libraries every native call below uses: true selects
        /// the "snfs" entry points and false selects the "snfs32" ones. The answer is computed on
        /// the first read and cached in the two static fields below.
        /// </summary>
        private static bool Is64Bit
        {
            get
            {
                if (!bIs64Initialized)
                {
                    // The flag is set before the check, so the computation runs once per process.
                    // If the pointer size is neither 4 nor 8, bIs64Bit keeps its false default and
                    // the snfs32 imports are used.
                    bIs64Initialized = true;
                    // Under Mono the result is false whatever the pointer size, so every call
                    // there routes to the "snfs32" imports. Only other runtimes look at IntPtr's
                    // size: 4 bytes gives false and 8 gives true.
                    if (Type.GetType("Mono.Runtime") != null)
                    {
                        // UNIX
                        bIs64Bit = false;
                    }
                    else
                    {
                        // WINDOWS
                        if (System.Runtime.InteropServices.Marshal.SizeOf(typeof(IntPtr)) == 4)
                            bIs64Bit = false;
                        else if (System.Runtime.InteropServices.Marshal.SizeOf(typeof(IntPtr)) == 8)
                            bIs64Bit = true;
                    }
                }
                return bIs64Bit;
            }
        }

        /// <summary>
        /// Cache state for Is64Bit; both fields start false and only its getter writes them.
        /// </summary>
        private static bool bIs64Initialized = false;
        private static bool bIs64Bit = false;

        #endregion

        #region snfs wrapper

        public const string FMS_SNFS_EXPORTNAME = "FMS-SNFS-EXPORT-A4D9WDJK";

        /// <summary>
        /// Backing store for Alias and the value isData tests. Assigning it directly skips the
        /// setter and leaves m_pAlias holding the previous unmanaged copy, so code that changes the
        /// mount should go through Alias.
        /// </summary>
        internal string m_sAlias = null;

        #region dll imports

        // ------------------------------------------------------------------------------------------------------

        [DllImport("snfs32", EntryPoint = "snfs_strerror", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern IntPtr snfs32_strerror(int errno);

        /// <summary>
        /// Every native function is declared twice with the same entry point, once from "snfs32"
        /// and once from "snfs". Each pair is followed by an internal static method with the plain
        /// name that forwards to one of them. All string arguments are IntPtr, so the ANSI CharSet
        /// has no effect and callers marshal strings themselves with Marshal.StringToHGlobalAnsi.
        /// </summary>
        [DllImport("snfs", EntryPoint = "snfs_strerror", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern IntPtr snfs64_strerror(int errno);

        /// <summary>
        /// Returns a native pointer to a message for the given code. GetErrorString copies it with
        /// PtrToStringAnsi and does not free it.
        /// </summary>
        internal static IntPtr snfs_strerror(int errno)
        {
            if (Is64Bit)
                return snfs64_strerror(errno);
            return snfs32_strerror(errno);
        }

        // ------------------------------------------------------------------------------------------------------

        [DllImport("snfs32", EntryPoint = "snfs_errno", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs32_errno();

        [DllImport("snfs", EntryPoint = "snfs_errno", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs64_errno();

        /// <summary>
        /// Takes no argument, so the code it returns is not tied to any one client's alias.
        /// GetError reads it, so call that straight after the operation whose failure it should
        /// explain.
        /// </summary>
        internal static int snfs_errno()
        {
            if (Is64Bit)
                return snfs64_errno();
            return snfs32_errno();
        }

        // ------------------------------------------------------------------------------------------------------

        [DllImport("snfs32", EntryPoint = "snfs_mount", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs32_mount(IntPtr pathspec, IntPtr alias_path);

        [DllImport("snfs", EntryPoint = "snfs_mount", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs64_mount(IntPtr pathspec, IntPtr alias_path);

        internal static int snfs_mount(IntPtr pathspec, IntPtr alias_path)
        {
            if (Is64Bit)
                return snfs64_mount(pathspec, alias_path);
            return snfs32_mount(pathspec, alias_path);
        }

        // ------------------------------------------------------------------------------------------------------

        [DllImport("snfs32", EntryPoint = "snfs_mount_timeout", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs32_mount_timeout(IntPtr pathspec, IntPtr alias_path, uint to_msec);

        [DllImport("snfs", EntryPoint = "snfs_mount_timeout", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs64_mount_timeout(IntPtr pathspec, IntPtr alias_path, uint to_msec);

        /// <summary>
        /// Mount(path, alias, timeout) calls this with both strings already in unmanaged memory and
        /// counts only a return of 0 as success.
        /// </summary>
        internal static int snfs_mount_timeout(IntPtr pathspec, IntPtr alias_path, uint to_msec)
        {
            if (Is64Bit)
                return snfs64_mount_timeout(pathspec, alias_path, to_msec);
            return snfs32_mount_timeout(pathspec, alias_path, to_msec);
        }

        // ------------------------------------------------------------------------------------------------------

        [DllImport("snfs32", EntryPoint = "snfs_umount", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs32_umount(IntPtr alias_path);

        [DllImport("snfs", EntryPoint = "snfs_umount", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs64_umount(IntPtr alias_path);

        /// <summary>
        /// Takes the alias, not the mounted path. UMount passes AliasPtr, the unmanaged copy that
        /// the Alias setter keeps.
        /// </summary>
        internal static int snfs_umount(IntPtr alias_path)
        {
            if (Is64Bit)
                return snfs64_umount(alias_path);
            return snfs32_umount(alias_path);
        }

        // ------------------------------------------------------------------------------------------------------

        [DllImport("snfs32", EntryPoint = "snfs_copy", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs32_copy(IntPtr src_pathspec, IntPtr dst_pathspec);

        [DllImport("snfs", EntryPoint = "snfs_copy", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs64_copy(IntPtr src_pathspec, IntPtr dst_pathspec);

        internal static int snfs_copy(IntPtr src_pathspec, IntPtr dst_pathspec)
        {
            if (Is64Bit)
                return snfs64_copy(src_pathspec, dst_pathspec);
            return snfs32_copy(src_pathspec, dst_pathspec);
        }

        // ------------------------------------------------------------------------------------------------------

        [DllImport("snfs32", EntryPoint = "snfs_copy_timeout", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs32_copy_timeout(IntPtr src_pathspec, IntPtr dst_pathspec, uint to_msec);

        [DllImport("snfs", EntryPoint = "snfs_copy_timeout", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs64_copy_timeout(IntPtr src_pathspec, IntPtr dst_pathspec, uint to_msec);

        /// <summary>
        /// All four copy methods go through this call. Which of the two paths gets an alias prefix
        /// is decided by CopyFileAA, PA, AP or PP before the call, not here.
        /// </summary>
        internal static int snfs_copy_timeout(IntPtr src_pathspec, IntPtr dst_pathspec, uint to_msec)
        {
            if (Is64Bit)
                return snfs64_copy_timeout(src_pathspec, dst_pathspec, to_msec);
            return snfs32_copy_timeout(src_pathspec, dst_pathspec, to_msec);
        }

        // ------------------------------------------------------------------------------------------------------

        [DllImport("snfs32", EntryPoint = "snfs_fopen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern IntPtr snfs32_fopen(IntPtr pathspec, IntPtr mode);

        [DllImport("snfs", EntryPoint = "snfs_fopen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern IntPtr snfs64_fopen(IntPtr pathspec, IntPtr mode);

        internal static IntPtr snfs_fopen(IntPtr pathspec, IntPtr mode)
        {
            if (Is64Bit)
                return snfs64_fopen(pathspec, mode);
            return snfs32_fopen(pathspec, mode);
        }

        // ------------------------------------------------------------------------------------------------------

        [DllImport("snfs32", EntryPoint = "snfs_fopen_timeout", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern IntPtr snfs32_fopen_timeout(IntPtr pathspec, IntPtr mode, uint to_msec);

        [DllImport("snfs", EntryPoint = "snfs_fopen_timeout", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern IntPtr snfs64_fopen_timeout(IntPtr pathspec, IntPtr mode, uint to_msec);

        /// <summary>
        /// Returns a native file handle, with IntPtr.Zero meaning the open failed. Every file
        /// method in this class checks for zero before reading or writing, and closes a non-zero
        /// handle with snfs_fclose before returning.
        /// </summary>
        internal static IntPtr snfs_fopen_timeout(IntPtr pathspec, IntPtr mode, uint to_msec)
        {
            if (Is64Bit)
                return snfs64_fopen_timeout(pathspec, mode, to_msec);
            return snfs32_fopen_timeout(pathspec, mode, to_msec);
        }

        // ------------------------------------------------------------------------------------------------------

        [DllImport("snfs32", EntryPoint = "snfs_fclose", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs32_fclose(IntPtr filepointer);

        [DllImport("snfs", EntryPoint = "snfs_fclose", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs64_fclose(IntPtr filepointer);

        internal static int snfs_fclose(IntPtr filepointer)
        {
            if (Is64Bit)
                return snfs64_fclose(filepointer);
            return snfs32_fclose(filepointer);
        }

        // ------------------------------------------------------------------------------------------------------

        [DllImport("snfs32", EntryPoint = "snfs_fgets", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern IntPtr snfs32_fgets(IntPtr buffer, uint readlen, IntPtr filepointer);

        [DllImport("snfs", EntryPoint = "snfs_fgets", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern IntPtr snfs64_fgets(IntPtr buffer, uint readlen, IntPtr filepointer);

        /// <summary>
        /// ReadTextFile passes a 1024-byte buffer and its size. It treats a non-zero return as a
        /// pointer to the text just read and a zero return as the end of reading.
        /// </summary>
        internal static IntPtr snfs_fgets(IntPtr buffer, uint readlen, IntPtr filepointer)
        {
            if (Is64Bit)
                return snfs64_fgets(buffer, readlen, filepointer);
            return snfs32_fgets(buffer, readlen, filepointer);
        }

        // ------------------------------------------------------------------------------------------------------

        [DllImport("snfs32", EntryPoint = "snfs_fread", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern uint snfs32_fread(IntPtr buffer, uint readlen, uint number, IntPtr filepointer);

        [DllImport("snfs", EntryPoint = "snfs_fread", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern uint snfs64_fread(IntPtr buffer, uint readlen, uint number, IntPtr filepointer);

        /// <summary>
        /// ReadFile passes readlen 1 and number iReadLen, so the uint result is both the count of
        /// items and the count of bytes it copies out of the buffer.
        /// </summary>
        internal static uint snfs_fread(IntPtr buffer, uint readlen, uint number, IntPtr filepointer)
        {
            if (Is64Bit)
                return snfs64_fread(buffer, readlen, number, filepointer);
            return snfs32_fread(buffer, readlen, number, filepointer);
        }

        // ------------------------------------------------------------------------------------------------------

        [DllImport("snfs32", EntryPoint = "snfs_fputs", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs32_fputs(IntPtr buffer, IntPtr filepointer);

        [DllImport("snfs", EntryPoint = "snfs_fputs", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs64_fputs(IntPtr buffer, IntPtr filepointer);

        internal static int snfs_fputs(IntPtr buffer, IntPtr filepointer)
        {
            if (Is64Bit)
                return snfs64_fputs(buffer, filepointer);
            return snfs32_fputs(buffer, filepointer);
        }

        // ------------------------------------------------------------------------------------------------------

        [DllImport("snfs32", EntryPoint = "snfs_ftello", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern long snfs32_ftello(IntPtr filepointer);

        [DllImport("snfs", EntryPoint = "snfs_ftello", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern long snfs64_ftello(IntPtr filepointer);

        /// <summary>
        /// Returns a 64-bit offset, so FileLength can report sizes above the int range even though
        /// snfs_fseek only accepts an int offset.
        /// </summary>
        internal static long snfs_ftello(IntPtr filepointer)
        {
            if (Is64Bit)
                return snfs64_ftello(filepointer);
            return snfs32_ftello(filepointer);
        }

        // ------------------------------------------------------------------------------------------------------

        [DllImport("snfs32", EntryPoint = "snfs_fseek", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs32_fseek(IntPtr filepointer, int offset, int origin);

        [DllImport("snfs", EntryPoint = "snfs_fseek", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs64_fseek(IntPtr filepointer, int offset, int origin);

        /// <summary>
        /// The offset is a 32-bit int and the origin is a SeekOrigin value cast to int. FileLength
        /// only ever seeks with offset 0.
        /// </summary>
        internal static int snfs_fseek(IntPtr filepointer, int offset, int origin)
        {
            if (Is64Bit)
                return snfs64_fseek(filepointer, offset, origin);
            return snfs32_fseek(filepointer, offset, origin);
        }

        // ------------------------------------------------------------------------------------------------------

        [DllImport("snfs32", EntryPoint = "snfs_fwrite", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern uint snfs32_fwrite(IntPtr buffer, uint writelen, uint number, IntPtr filepointer);

        [DllImport("snfs", EntryPoint = "snfs_fwrite", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern uint snfs64_fwrite(IntPtr buffer, uint writelen, uint number, IntPtr filepointer);

        /// <summary>
        /// WriteFile passes the whole array as one item (writelen = array length, number = 1) and
        /// treats any non-zero result as success.
        /// </summary>
        internal static uint snfs_fwrite(IntPtr buffer, uint writelen, uint number, IntPtr filepointer)
        {
            if (Is64Bit)
                return snfs64_fwrite(buffer, writelen, number, filepointer);
            return snfs32_fwrite(buffer, writelen, number, filepointer);
        }

        // ------------------------------------------------------------------------------------------------------

        internal struct str_snfs_stat
        {
            /// <summary>
            /// Filled in place by snfs_stat and snfs_stat_timeout through a ref argument, so the
            /// field order and types must match what the native library writes. GetDirectoryContent
            /// reads only st_mode: value 1 sorts an entry into files and value 2 into directories.
            /// </summary>
            internal ushort st_mode;
            internal Int64 st_size;
            internal UInt64 st_mtime;
            internal UInt64 st_atime;
            internal UInt64 st_ctime;
        };

        [DllImport("snfs32", EntryPoint = "snfs_stat", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs32_stat(IntPtr pathspec, ref str_snfs_stat status);

        [DllImport("snfs", EntryPoint = "snfs_stat", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs64_stat(IntPtr pathspec, ref str_snfs_stat status);

        internal static int snfs_stat(IntPtr pathspec, ref str_snfs_stat status)
        {
            if (Is64Bit)
                return snfs64_stat(pathspec, ref status);
            return snfs32_stat(pathspec, ref status);
        }

        // ------------------------------------------------------------------------------------------------------

        [DllImport("snfs32", EntryPoint = "snfs_stat_timeout", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs32_stat_timeout(IntPtr pathspec, ref str_snfs_stat status, uint to_msec);

        [DllImport("snfs", EntryPoint = "snfs_stat_timeout", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs64_stat_timeout(IntPtr pathspec, ref str_snfs_stat status, uint to_msec);

        /// <summary>
        /// GetDirectoryContent calls this once per directory entry with a full alias-prefixed path,
        /// and reads the struct only when the call returns 0.
        /// </summary>
        internal static int snfs_stat_timeout(IntPtr pathspec, ref str_snfs_stat status, uint to_msec)
        {
            if (Is64Bit)
                return snfs64_stat_timeout(pathspec, ref status, to_msec);
            return snfs32_stat_timeout(pathspec, ref status, to_msec);
        }

        // ------------------------------------------------------------------------------------------------------

        [DllImport("snfs32", EntryPoint = "snfs_opendir", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern IntPtr snfs32_opendir(IntPtr pathspec);

        [DllImport("snfs", EntryPoint = "snfs_opendir", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern IntPtr snfs64_opendir(IntPtr pathspec);

        internal static IntPtr snfs_opendir(IntPtr pathspec)
        {
            if (Is64Bit)
                return snfs64_opendir(pathspec);
            return snfs32_opendir(pathspec);
        }

        // ------------------------------------------------------------------------------------------------------

        [DllImport("snfs32", EntryPoint = "snfs_opendir_timeout", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern IntPtr snfs32_opendir_timeout(IntPtr pathspec, uint to_msec);

        [DllImport("snfs", EntryPoint = "snfs_opendir_timeout", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern IntPtr snfs64_opendir_timeout(IntPtr pathspec, uint to_msec);

        /// <summary>
        /// Returns a directory handle, or IntPtr.Zero on failure. GetDirectoryContent returns false
        /// at once on zero and otherwise closes the handle with snfs_closedir after the listing.
        /// </summary>
        internal static IntPtr snfs_opendir_timeout(IntPtr pathspec, uint to_msec)
        {
            if (Is64Bit)
                return snfs64_opendir_timeout(pathspec, to_msec);
            return snfs32_opendir_timeout(pathspec, to_msec);
        }

        // ------------------------------------------------------------------------------------------------------

        [DllImport("snfs32", EntryPoint = "snfs_closedir", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs32_closedir(IntPtr directorypointer);

        [DllImport("snfs", EntryPoint = "snfs_closedir", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs64_closedir(IntPtr directorypointer);

        internal static int snfs_closedir(IntPtr directorypointer)
        {
            if (Is64Bit)
                return snfs64_closedir(directorypointer);
            return snfs32_closedir(directorypointer);
        }
        
        // ------------------------------------------------------------------------------------------------------

        [DllImport("snfs32", EntryPoint = "snfs_readdir", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs32_readdir(IntPtr directorypointer, IntPtr buffer, ref IntPtr iBuffer);

        [DllImport("snfs", EntryPoint = "snfs_readdir", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs64_readdir(IntPtr directorypointer, IntPtr buffer, ref IntPtr iBuffer);

        /// <summary>
        /// Writes the next entry's name into the buffer and a value through iBuffer.
        /// GetDirectoryContent passes a 1024-byte buffer and keeps reading only while the call
        /// returns 0 and that value is positive.
        /// </summary>
        internal static int snfs_readdir(IntPtr directorypointer, IntPtr buffer, ref IntPtr iBuffer)
        {
            if (Is64Bit)
                return snfs64_readdir(directorypointer, buffer, ref iBuffer);
            return snfs32_readdir(directorypointer, buffer, ref iBuffer);
        }

        // ------------------------------------------------------------------------------------------------------

        [DllImport("snfs32", EntryPoint = "snfs_remove", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs32_remove(IntPtr pathspec);

        [DllImport("snfs", EntryPoint = "snfs_remove", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs64_remove(IntPtr pathspec);

        internal static int snfs_remove(IntPtr pathspec)
        {
            if (Is64Bit)
                return snfs64_remove(pathspec);
            return snfs32_remove(pathspec);
        }

        // ------------------------------------------------------------------------------------------------------

        [DllImport("snfs32", EntryPoint = "snfs_remove_timeout", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs32_remove_timeout(IntPtr pathspec, uint to_msec);

        [DllImport("snfs", EntryPoint = "snfs_remove_timeout", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs64_remove_timeout(IntPtr pathspec, uint to_msec);

        /// <summary>
        /// DeleteFile passes an alias-prefixed path and counts a return of 0 as success.
        /// </summary>
        internal static int snfs_remove_timeout(IntPtr pathspec, uint to_msec)
        {
            if (Is64Bit)
                return snfs64_remove_timeout(pathspec, to_msec);
            return snfs32_remove_timeout(pathspec, to_msec);
        }

        // ------------------------------------------------------------------------------------------------------

        [DllImport("snfs32", EntryPoint = "snfs_rename", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs32_rename(IntPtr src_pathspec, IntPtr dst_pathspec);

        [DllImport("snfs", EntryPoint = "snfs_rename", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs64_rename(IntPtr src_pathspec, IntPtr dst_pathspec);

        internal static int snfs_rename(IntPtr src_pathspec, IntPtr dst_pathspec)
        {
            if (Is64Bit)
                return snfs64_rename(src_pathspec, dst_pathspec);
            return snfs32_rename(src_pathspec, dst_pathspec);
        }

        // ------------------------------------------------------------------------------------------------------

        [DllImport("snfs32", EntryPoint = "snfs_rename_timeout", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs32_rename_timeout(IntPtr src_pathspec, IntPtr dst_pathspec, uint to_msec);

        [DllImport("snfs", EntryPoint = "snfs_rename_timeout", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs64_rename_timeout(IntPtr src_pathspec, IntPtr dst_pathspec, uint to_msec);

        /// <summary>
        /// RenameFile resolves both paths through MakePath, so a rename stays under this client's
        /// alias unless a path contains both "[" and "]".
        /// </summary>
        internal static int snfs_rename_timeout(IntPtr src_pathspec, IntPtr dst_pathspec, uint to_msec)
        {
            if (Is64Bit)
                return snfs64_rename_timeout(src_pathspec, dst_pathspec, to_msec);
            return snfs32_rename_timeout(src_pathspec, dst_pathspec, to_msec);
        }

        // ------------------------------------------------------------------------------------------------------

        public enum snfs_loglevel
        {
            SNFS_LOGERROR                       =   1,     // Log errors
            SNFS_LOGWARNING                     =   2,     // Log warning level events
            SNFS_LOGINFO                        =   3,     // Log informational level events.
            SNFS_LOGDBG                         =   4      // Log detailed debug level events.
        };

        // ------------------------------------------------------------------------------------------------------

        [DllImport("snfs32", EntryPoint = "snfs_unset_logfunc", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs32_unset_logfunc();

        [DllImport("snfs", EntryPoint = "snfs_unset_logfunc", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int snfs64_unset_logfunc();

        /// <summary>
        /// Uses no client state. UnsetLog exposes it as a static method and discards its int
        /// result.
        /// </summary>
        internal static int snfs_unset_logfunc()
        {
            if (Is64Bit)
                return snfs64_unset_logfunc();
            return snfs32_unset_logfunc();
        }

        // ------------------------------------------------------------------------------------------------------

        #endregion

        private IntPtr m_pAlias = IntPtr.Zero;

        /// <summary>
        /// Keeps two copies of the mount alias in step: the managed string, and an unmanaged ANSI
        /// copy in m_pAlias that snfs_umount reads. Mount sets it after a successful mount, and
        /// UMount sets it to null after a successful unmount.
        /// </summary>
        public string Alias
        {
            get
            {
                return m_sAlias;
            }
            set
            {
                m_sAlias = value;
                // Frees the previous unmanaged copy first, so the client owns at most one alias
                // allocation at a time. Assigning the same value again still frees and reallocates
                // it.
                if (m_pAlias != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(m_pAlias);
                    m_pAlias = IntPtr.Zero;
                }
                // A null value leaves m_pAlias at IntPtr.Zero, which is the state UMount and
                // Dispose see after a successful unmount.
                if (value != null)
                    m_pAlias = Marshal.StringToHGlobalAnsi(value);
            }
        }
        /// <summary>
        /// Exposes the unmanaged alias for native calls. The memory belongs to the Alias setter,
        /// and callers must not free it.
        /// </summary>
        private IntPtr AliasPtr
        {
            get
            {
                return m_pAlias;
            }
        }

        #region constructors
        /// <summary>
        /// Creates an unmounted client. Call a Mount overload before using the path-based methods,
        /// because MakePath prefixes the still-null Alias.
        /// </summary>
        public CsSnfsClient()
        {
        }
        /// <summary>
        /// The mounting constructors ignore Mount's bool result, so a failed mount still produces
        /// an object. Check isData() afterwards to know whether a mount exists.
        /// </summary>
        public CsSnfsClient(string arg_sPath, string arg_sAlias)
        {
            Mount(arg_sPath, arg_sAlias);
        }
        public CsSnfsClient(string arg_sPath)
        {
            Mount(arg_sPath);
        }
        public CsSnfsClient(string arg_sRemoteHost, string arg_sRemotePort, string arg_sRemoteAlias, string arg_sAlias)
        {
            Mount(arg_sRemoteHost, arg_sRemotePort, arg_sRemoteAlias, arg_sAlias);
        }
        public CsSnfsClient(string arg_sRemoteHost, string arg_sRemotePort, string arg_sRemoteAlias)
        {
            Mount(arg_sRemoteHost, arg_sRemotePort, arg_sRemoteAlias);
        }

        #endregion

        #region destructors
        /// <summary>
        /// The finalizer runs Dispose, so a client that is dropped while mounted is unmounted on
        /// the finalizer thread, at a time chosen by the garbage collector.
        /// </summary>
        ~CsSnfsClient()
        {
            Dispose();
        }

        /// <summary>
        /// Unmounts only while an alias is held. After an explicit Dispose the finalizer still runs
        /// later, but if the unmount succeeded isData is then false and it does nothing. If the
        /// unmount failed, Alias is still set and the finalizer tries again.
        /// </summary>
        public void Dispose()
        {
            if (isData())
                UMount();
        }

        #endregion

        #region general methods
        
        /// <summary>
        /// checks whether a snfs mount is present
        /// </summary>
        /// <returns></returns>
        public bool isData()
        {
            // A mount counts as present when Alias is neither null nor empty. Mount refuses to run
            // while this is true, and UMount calls the native unmount only when it is true.
            return !string.IsNullOrEmpty(Alias);
        }

        #region Mount methods

        /// <summary>
        /// mounts a snfs path at local system
        /// </summary>
        /// <param name="arg_sPath"></param>
        /// <param name="arg_sAlias"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public bool Mount(string arg_sPath, string arg_sAlias, uint timeout)
        {
            // A second Mount on a mounted client returns false and leaves the existing mount
            // untouched; call UMount first to switch to another path.
            if (isData())
                return false;

            // Both strings are copied to unmanaged ANSI memory for the call and freed right after
            // it, whatever the result, so nothing is kept from a failed attempt.
            IntPtr pSnfsPath = Marshal.StringToHGlobalAnsi(arg_sPath);
            IntPtr pSnfsAlias = Marshal.StringToHGlobalAnsi(arg_sAlias);

            int iRes = snfs_mount_timeout(pSnfsPath, pSnfsAlias, timeout);

            Marshal.FreeHGlobal(pSnfsPath);
            Marshal.FreeHGlobal(pSnfsAlias);

            // Only a native result of 0 records the alias. On any other result the client stays
            // unmounted, and GetError and GetErrorString can report the reason.
            if (iRes == 0)
            {
                Alias = arg_sAlias;
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// mounts a snfs path at local system
        /// </summary>
        /// <param name="arg_sPath"></param>
        /// <param name="arg_sAlias"></param>
        /// <returns></returns>
        public bool Mount(string arg_sPath, string arg_sAlias)
        {
            return Mount(arg_sPath, arg_sAlias, 0);
        }
        /// <summary>
        /// mounts a snfs path at local system; alias is set to ("ALIAS_" + path)
        /// </summary>
        /// <param name="arg_sPath"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public bool Mount(string arg_sPath, uint timeout)
        {
            // Worked example: Mount("data") mounts "data" under the alias "ALIAS_data", so
            // MakePath("x.txt") then gives "ALIAS_data/x.txt".
            return Mount(arg_sPath, "ALIAS_" + arg_sPath, timeout);
        }
        /// <summary>
        /// mounts a snfs path at local system; alias is set to ("ALIAS_" + path)
        /// </summary>
        /// <param name="arg_sPath"></param>
        /// <returns></returns>
        public bool Mount(string arg_sPath)
        {
            return Mount(arg_sPath, "ALIAS_" + arg_sPath);
        }




        /// <summary>
        /// mounts a remote snfs path at local system
        /// </summary>
        /// <param name="arg_sRemoteHost"></param>
        /// <param name="arg_sRemotePort"></param>
        /// <param name="arg_sRemoteAlias"></param>
        /// <param name="arg_sAlias"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public bool Mount(string arg_sRemoteHost, string arg_sRemotePort, string arg_sRemoteAlias, string arg_sAlias, uint timeout)
        {
            // Builds the remote path spec "[host:port]/remoteAlias" and hands it to the local
            // Mount. Example: host "srv", port "5000" and remote alias "share" give
            // "[srv:5000]/share", mounted under the given alias. The port is a string and is
            // inserted exactly as given.
            return Mount("[" + _fixRemoteHostName(arg_sRemoteHost) + ":" + arg_sRemotePort + "]/" + arg_sRemoteAlias, arg_sAlias, timeout);
        }
        /// <summary>
        /// mounts a remote snfs path at local system
        /// </summary>
        /// <param name="arg_sRemoteHost"></param>
        /// <param name="arg_sRemotePort"></param>
        /// <param name="arg_sRemoteAlias"></param>
        /// <param name="arg_sAlias"></param>
        /// <returns></returns>
        public bool Mount(string arg_sRemoteHost, string arg_sRemotePort, string arg_sRemoteAlias, string arg_sAlias)
        {
            return Mount("[" + _fixRemoteHostName(arg_sRemoteHost) + ":" + arg_sRemotePort + "]/" + arg_sRemoteAlias, arg_sAlias);
        }
        /// <summary>
        /// mounts a remote snfs path at local system; local alias is set to ("ALIAS_" + remote alias)
        /// </summary>
        /// <param name="arg_sRemoteHost"></param>
        /// <param name="arg_sRemotePort"></param>
        /// <param name="arg_sRemoteAlias"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public bool Mount(string arg_sRemoteHost, string arg_sRemotePort, string arg_sRemoteAlias, uint timeout)
        {
            // The local alias comes from the remote alias alone. Remote alias "share" becomes
            // "ALIAS_share" whatever the host or port, so the same remote alias mounted from two
            // hosts yields equal local aliases.
            return Mount("[" + _fixRemoteHostName(arg_sRemoteHost) + ":" + arg_sRemotePort + "]/" + arg_sRemoteAlias, "ALIAS_" + arg_sRemoteAlias, timeout);
        }
        /// <summary>
        /// mounts a remote snfs path at local system; local alias is set to ("ALIAS_" + remote alias)
        /// </summary>
        /// <param name="arg_sRemoteHost"></param>
        /// <param name="arg_sRemotePort"></param>
        /// <param name="arg_sRemoteAlias"></param>
        /// <returns></returns>
        public bool Mount(string arg_sRemoteHost, string arg_sRemotePort, string arg_sRemoteAlias)
        {
            return Mount("[" + _fixRemoteHostName(arg_sRemoteHost) + ":" + arg_sRemotePort + "]/" + arg_sRemoteAlias, "ALIAS_" + arg_sRemoteAlias);
        }

        /// <summary>
        /// Wraps the host in brackets when it holds more than one colon and does not already start
        /// with "[", which separates an IPv6 literal from the ":port" that follows. Example:
        /// "fe80::1" becomes "[fe80::1]" and the spec reads "[[fe80::1]:5000]/share". "srv", "a:b"
        /// and "[fe80::1]" come back unchanged, and null or whitespace input is returned as is.
        /// </summary>
        private static string _fixRemoteHostName(string arg_sRemoteHost)
        {
            if (string.IsNullOrWhiteSpace(arg_sRemoteHost))
                return arg_sRemoteHost;
            else if (arg_sRemoteHost.IndexOf(':') != arg_sRemoteHost.LastIndexOf(':') && !arg_sRemoteHost.StartsWith("["))
                return "[" + arg_sRemoteHost + "]";
            else
                return arg_sRemoteHost;
        }

        #endregion
        /// <summary>
        /// Returns true when nothing is mounted, so a second call after a successful unmount also
        /// returns true. On native success Alias becomes null, which also frees the unmanaged
        /// alias. On failure Alias is kept, so a later UMount or Dispose can try again.
        /// </summary>
        public bool UMount()
        {
            if (isData())
            {
                if (snfs_umount(AliasPtr) == 0)
                {
                    Alias = null;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        public bool CopyFileAA(string arg_sSource, CsSnfsClient arg_snfsClient, string arg_sDestination)
        {
            // The timeout-less overloads in this class forward to the full overload with a timeout
            // of 0.
            return CopyFileAA(arg_sSource, arg_snfsClient, arg_sDestination, 0);
        }

        /// <summary>
        /// copy a file;
        /// source: this snfs client;
        /// destination: other snfs client;
        /// </summary>
        /// <param name="arg_sSource">path to the source file</param>
        /// <param name="arg_snfsClient">snfs client object for the destination</param>
        /// <param name="arg_sDestination">path to the destination file</param>
        /// <param name="timeout">timeout in milliseconds; 0 means disabled</param>
        /// <returns></returns>
        public bool CopyFileAA(string arg_sSource, CsSnfsClient arg_snfsClient, string arg_sDestination, uint timeout)
        {
            // The source is resolved against this client's alias through MakePath. The destination
            // is joined to the other client's Alias by plain concatenation, without MakePath's
            // backslash replacement or leading-slash check. Example: other alias "ALIAS_b" with
            // "dir/f.bin" gives "ALIAS_b/dir/f.bin", while "/dir/f.bin" gives
            // "ALIAS_b//dir/f.bin".
            IntPtr pSource = MakePathPtr(arg_sSource);
            IntPtr pDestination = Marshal.StringToHGlobalAnsi(arg_snfsClient.Alias + "/" + arg_sDestination);

            // Only a native result of 0 counts as success. Both strings are freed before
            // returning, whatever the result.
            int iResult = snfs_copy_timeout(pSource, pDestination, timeout);

            Marshal.FreeHGlobal(pSource);
            Marshal.FreeHGlobal(pDestination);

            return iResult == 0;
        }

        public bool CopyFilePA(string arg_sSource, string arg_sDestination)
        {
            return CopyFilePA(arg_sSource, arg_sDestination, 0);
        }

        /// <summary>
        /// copy a file;
        /// source: host navigation system;
        /// destination: this snfs client;
        /// </summary>
        /// <param name="arg_sSource">Host path to the source file</param>
        /// <param name="arg_sDestination">path to the destination file</param>
        /// <param name="timeout">timeout in milliseconds; 0 means disabled</param>
        /// <returns></returns>
        public bool CopyFilePA(string arg_sSource, string arg_sDestination, uint timeout)
        {
            // Only the destination goes through MakePath. The source is passed to the native copy
            // exactly as given.
            IntPtr pDestination = MakePathPtr(arg_sDestination);
            IntPtr pSource = Marshal.StringToHGlobalAnsi(arg_sSource);

            bool bResult = snfs_copy_timeout(pSource, pDestination, timeout) == 0;

            Marshal.FreeHGlobal(pDestination);
            Marshal.FreeHGlobal(pSource);

            return bResult;
        }

        public bool CopyFileAP(string arg_sSource, string arg_sDestination)
        {
            return CopyFileAP(arg_sSource, arg_sDestination, 0);
        }

        /// <summary>
        /// copy a file;
        /// source: this snfs client;
        /// destination: host navigation system;
        /// </summary>
        /// <param name="arg_sSource">path to the source file</param>
        /// <param name="arg_sDestination">Host path to the destination file</param>
        /// <param name="timeout">timeout in milliseconds; 0 means disabled</param>
        /// <returns></returns>
        public bool CopyFileAP(string arg_sSource, string arg_sDestination, uint timeout)
        {
            // Mirror of CopyFilePA: the source gets the alias prefix and the destination is passed
            // unchanged.
            IntPtr pSource = MakePathPtr(arg_sSource);
            IntPtr pDestination = Marshal.StringToHGlobalAnsi(arg_sDestination);

            bool bResult = snfs_copy_timeout(pSource, pDestination, timeout) == 0;

            Marshal.FreeHGlobal(pSource);
            Marshal.FreeHGlobal(pDestination);

            return bResult;
        }

        public bool CopyFilePP(string arg_sSource, string arg_sDestination)
        {
            return CopyFilePP(arg_sSource, arg_sDestination, 0);
        }

        /// <summary>
        /// copy a file;
        /// source: host navigation system;
        /// destination: host navigation system;
        /// </summary>
        /// <param name="arg_sSource">Host path to the source file</param>
        /// <param name="arg_sDestination">path to the destination file</param>
        /// <param name="timeout">timeout in milliseconds; 0 means disabled</param>
        /// <returns></returns>
        public bool CopyFilePP(string arg_sSource, string arg_sDestination, uint timeout)
        {
            // Neither path is prefixed, so this client's alias plays no part in the call.
            IntPtr pSource = Marshal.StringToHGlobalAnsi(arg_sSource);
            IntPtr pDestination = Marshal.StringToHGlobalAnsi(arg_sDestination);

            bool bResult = snfs_copy_timeout(pSource, pDestination, timeout) == 0;

            Marshal.FreeHGlobal(pSource);
            Marshal.FreeHGlobal(pDestination);

            return bResult;
        }

        public bool RenameFile(string arg_sSource, string arg_sDestination)
        {
            return RenameFile(arg_sSource, arg_sDestination, 0);
        }

        /// <summary>
        /// rename a file;
        /// </summary>
        /// <param name="arg_sSource">Host path to the source file</param>
        /// <param name="arg_sDestination">path to the destination file</param>
        /// <param name="timeout">timeout in milliseconds; 0 means disabled</param>
        /// <returns></returns>
        public bool RenameFile(string arg_sSource, string arg_sDestination, uint timeout)
        {
            // Both names go through MakePath, so source and destination resolve against the same
            // alias. A path that contains both "[" and "]" skips the alias, as MakePath describes.
            IntPtr pSource = MakePathPtr(arg_sSource);
            IntPtr pDestination = MakePathPtr(arg_sDestination);

            bool bResult = snfs_rename_timeout(pSource, pDestination, timeout) == 0;

            Marshal.FreeHGlobal(pSource);
            Marshal.FreeHGlobal(pDestination);

            return bResult;
        }

        public bool ReadTextFile(string arg_sRelativeFilePath, out string arg_sFileContent)
        {
            return ReadTextFile(arg_sRelativeFilePath, out arg_sFileContent, 0);
        }

        /// <summary>
        /// read a text(rt) file
        /// </summary>
        /// <param name="arg_sRelativeFilePath">relative file path to the text file to read</param>
        /// <param name="arg_sFileContent">file's content</param>
        /// <param name="timeout">timeout in milliseconds; 0 means disabled</param>
        /// <returns></returns>
        public bool ReadTextFile(string arg_sRelativeFilePath, out string arg_sFileContent, uint timeout)
        {
            // The out value stays null if the open fails, and becomes a string, possibly empty,
            // once the file has been opened.
            arg_sFileContent = null;

            IntPtr pFilePath = MakePathPtr(arg_sRelativeFilePath);
            // Opened in text mode "rt". Binary content is read by ReadFile, which opens with "rb".
            IntPtr pMode = Marshal.StringToHGlobalAnsi("rt");
            
            IntPtr pFilePointer = snfs_fopen_timeout(pFilePath, pMode, timeout);
            
            Marshal.FreeHGlobal(pFilePath);
            Marshal.FreeHGlobal(pMode);

            if (pFilePointer == IntPtr.Zero)
                return false;

            StringBuilder sb = new StringBuilder();
            // One 1024-byte buffer is reused for every snfs_fgets call, and each chunk the call
            // returns is appended to the builder in order.
            IntPtr pBuffer = Marshal.AllocHGlobal(1024);
            IntPtr pRead = IntPtr.Zero;
            // The loop stops at the first zero return. The method returns true afterwards whether
            // that zero came from the end of the file or from a failed read.
            while ((pRead = snfs_fgets(pBuffer, 1024, pFilePointer)) != IntPtr.Zero)
            {
                // Converts from the returned pointer up to the first zero byte, so a zero byte
                // inside the file ends that chunk's text.
                string sRead = Marshal.PtrToStringAnsi(pRead);
                sb.Append(sRead);
            }
            arg_sFileContent = sb.ToString();

            // The buffer and handle exist only on this path after a successful open; the early
            // return above has already freed its strings and has nothing else to release.
            Marshal.FreeHGlobal(pBuffer);
            snfs_fclose(pFilePointer);


            return true;
        }

        public bool ReadFile(string arg_sRelativeFilePath, out byte[] arg_bytFileContent)
        {
            return ReadFile(arg_sRelativeFilePath, out arg_bytFileContent, 0);
        }

        /// <summary>
        /// read a binary(rb) file
        /// </summary>
        /// <param name="arg_sRelativeFilePath">relative file path to the text file to read</param>
        /// <param name="arg_bytFileContent">file's content</param>
        /// <param name="timeout">timeout in milliseconds; 0 means disabled</param>
        /// <returns></returns>
        public bool ReadFile(string arg_sRelativeFilePath, out byte[] arg_bytFileContent, uint timeout)
        {
            // Null on failure; a byte array sized from FileLength once both opens have succeeded.
            arg_bytFileContent = null;

            long iLen;
            // The length comes from a separate open/seek/close in FileLength, with the same timeout.
            // The file is then opened a second time below.
            if (!FileLength(arg_sRelativeFilePath, out iLen, timeout))
                return false;

            IntPtr pFilePath = MakePathPtr(arg_sRelativeFilePath);
            IntPtr pMode = Marshal.StringToHGlobalAnsi("rb");

            IntPtr pFilePointer = snfs_fopen_timeout(pFilePath, pMode, timeout);

            Marshal.FreeHGlobal(pFilePath);
            Marshal.FreeHGlobal(pMode);

            if (pFilePointer == IntPtr.Zero)
                return false;

            // The array is sized from the length measured in the earlier open, and reads are
            // capped at that length. Bytes added to the file between the two opens are not read,
            // and if the file got shorter the tail of the array stays zero.
            arg_bytFileContent = new byte[iLen];

            long iTotalRead = 0;
            uint iRead = 0;
            IntPtr pBuffer = IntPtr.Zero;
            uint iReadLen = 1024;

            // Allocate max 1024 bytes
            if (iLen > iReadLen)
                pBuffer = Marshal.AllocHGlobal((int)iReadLen);
            else
            {
                // A file shorter than 1024 bytes gets a buffer of exactly its length and one read
                // request of that size. Example: a 300-byte file allocates 300 bytes and asks for
                // 300 one-byte items.
                pBuffer = Marshal.AllocHGlobal((int)iLen);
                iReadLen = (uint)iLen;
            }

            // snfs_fread reads iReadLen items of one byte, so its return value is the number of bytes
            // now in pBuffer. It is used both as the copy length and as the amount added to
            // iTotalRead. The loop ends on the first return of 0.
            while ((iRead = snfs_fread(pBuffer, 1, iReadLen, pFilePointer)) > 0)
            {
                // Trace for a 2500-byte file: reads of 1024, 1024 and 452 bytes fill offsets 0,
                // 1024 and 2048. After the third read iTotalRead equals iLen, so this branch is
                // taken, but it copies the same range as the else branch.
                if (iRead + iTotalRead >= iLen)
                {
                    // Reached only while the array is empty. It replaces the empty array with one
                    // sized to the bytes this read returned.
                    if (arg_bytFileContent.Length == 0)
                    {
                        // file length is zero
                        arg_bytFileContent = new byte[iRead];
                        Marshal.Copy(pBuffer, arg_bytFileContent, 0, (int)iRead);
                    }
                    else
                    {
                        Marshal.Copy(pBuffer, arg_bytFileContent, (int)(iTotalRead), (int)(iRead));
                    }
                }
                else
                {
                    Marshal.Copy(pBuffer, arg_bytFileContent, (int)(iTotalRead), (int)(iRead));
                }
                iTotalRead += iRead;

                // The next request is the smaller of 1024 and the bytes still missing. Once the
                // total reaches iLen the request becomes 0 items, and the loop ends when that read
                // returns 0.
                if (iLen - iTotalRead > 1024)
                    iReadLen = 1024;
                else
                    iReadLen = (uint)(iLen - iTotalRead);
            }


            Marshal.FreeHGlobal(pBuffer);
            snfs_fclose(pFilePointer);


            // Returns true after a successful open even if fewer than iLen bytes were read. The
            // array keeps its full length, with zeros after the last byte read.
            return true;
        }

        public bool FileLength(string arg_sRelativeFilePath, out long arg_lLength)
        {
            return FileLength(arg_sRelativeFilePath, out arg_lLength, 0);
        }

        /// <summary>
        /// returns a file's length in bytes
        /// </summary>
        /// <param name="arg_sRelativeFilePath">path to a file</param>
        /// <param name="arg_lLength">file length in bytes</param>
        /// <param name="timeout">timeout in milliseconds; 0 means disabled</param>
        /// <returns></returns>
        public bool FileLength(string arg_sRelativeFilePath, out long arg_lLength, uint timeout)
        {
            // bResult starts false and the length starts at 0, so every failure path reports a
            // length of 0.
            bool bResult = false;
            arg_lLength = 0;
            // open for binary reading
            IntPtr pFilePath = MakePathPtr(arg_sRelativeFilePath);
            IntPtr pMode = Marshal.StringToHGlobalAnsi("rb");
            IntPtr pFilePointer = snfs_fopen_timeout(pFilePath, pMode, timeout);
            Marshal.FreeHGlobal(pFilePath);
            Marshal.FreeHGlobal(pMode);

            if (pFilePointer == IntPtr.Zero)
                return false;

            // seek to the end of the file
            if (snfs_fseek(pFilePointer, 0, (int)SeekOrigin.End) == 0)
            {
                // After the seek to the end, the current offset equals the file size in bytes, for
                // example 2500 for a 2500-byte file. snfs_ftello's result is stored as it is.
                arg_lLength = snfs_ftello(pFilePointer);
                bResult = true;

                // seek to the beginning of the file
                snfs_fseek(pFilePointer, 0, (int)SeekOrigin.Begin);
            }
            else
            {
                bResult = false;
            }


            // The handle is closed right after the rewind, so the rewind has no effect callers can
            // see. ReadFile opens the file again on its own.
            snfs_fclose(pFilePointer);

            return bResult;
        }

        public bool WriteTextFile(string arg_sRelativeFilePath, string arg_sFileContent)
        {
            return WriteTextFile(arg_sRelativeFilePath, arg_sFileContent, 0);
        }

        /// <summary>
        /// write text(wt) to a file
        /// </summary>
        /// <param name="arg_sRelativeFilePath">relative file path to the text file to write</param>
        /// <param name="arg_sFileContent">new content</param>
        /// <returns></returns>
        public bool WriteTextFile(string arg_sRelativeFilePath, string arg_sFileContent, uint timeout)
        {
            // Opens in "wt" mode, the text counterpart of WriteFile's "wb". The file is opened
            // before the content is marshalled, so a failed open returns false without allocating
            // the content.
            IntPtr pFilePath = MakePathPtr(arg_sRelativeFilePath);
            IntPtr pMode = Marshal.StringToHGlobalAnsi("wt");

            IntPtr pFilePointer = snfs_fopen_timeout(pFilePath, pMode, timeout);

            Marshal.FreeHGlobal(pFilePath);
            Marshal.FreeHGlobal(pMode);

            if (pFilePointer == IntPtr.Zero)
                return false;

            // snfs_fputs receives a zero-terminated ANSI copy of the content. Only a result of
            // exactly 0 counts as success.
            IntPtr pBuffer = Marshal.StringToHGlobalAnsi(arg_sFileContent);

            bool bResult = snfs_fputs(pBuffer, pFilePointer) == 0;
            // The handle is closed before the buffer is freed and before the result is returned,
            // so the close runs even when the write reported failure. The close's own result does
            // not affect bResult.
            snfs_fclose(pFilePointer);
            Marshal.FreeHGlobal(pBuffer);

            return bResult;
        }

        public bool WriteFile(string arg_sRelativeFilePath, byte[] arg_bytWriteData)
        {
            return WriteFile(arg_sRelativeFilePath, arg_bytWriteData, 0);
        }

        /// <summary>
        /// write binary(wb) data to a file
        /// </summary>
        /// <param name="arg_sRelativeFilePath">relative file path to the text file to write</param>
        /// <param name="arg_bytWriteData">new content</param>
        /// <returns></returns>
        public bool WriteFile(string arg_sRelativeFilePath, byte[] arg_bytWriteData, uint timeout)
        {
            IntPtr pFilePath = MakePathPtr(arg_sRelativeFilePath);
            IntPtr pMode = Marshal.StringToHGlobalAnsi("wb");

            IntPtr pFilePointer = snfs_fopen_timeout(pFilePath, pMode, timeout);

            Marshal.FreeHGlobal(pFilePath);
            Marshal.FreeHGlobal(pMode);

            if (pFilePointer == IntPtr.Zero)
                return false;

            // One spare byte is allocated beyond the data, so an empty array still gets a non-zero
            // allocation. Only Length bytes are copied and written.
            IntPtr pBuffer = Marshal.AllocHGlobal(arg_bytWriteData.Length + 1);
            Marshal.Copy(arg_bytWriteData, 0, pBuffer, arg_bytWriteData.Length);

            // The whole array is one item, so success means the native write reported at least one
            // item written.
            bool bResult = snfs_fwrite(pBuffer, (uint)arg_bytWriteData.Length, 1, pFilePointer) != 0;
            snfs_fclose(pFilePointer);
            Marshal.FreeHGlobal(pBuffer);

            return bResult;
        }

        public bool DeleteFile(string arg_sRelativeFilePath)
        {
            return DeleteFile(arg_sRelativeFilePath, 0);
        }

        /// <summary>
        /// delete a file
        /// </summary>
        /// <param name="arg_sRelativeFilePath">relative file path to be deleted</param>
        /// <param name="timeout">timeout in milliseconds; 0 means disabled</param>
        /// <returns></returns>
        public bool DeleteFile(string arg_sRelativeFilePath, uint timeout)
        {
            // The path is resolved through MakePath and freed right after the call. A native
            // result of 0 means success.
            IntPtr pFilePath = MakePathPtr(arg_sRelativeFilePath);
            bool bResult = snfs_remove_timeout(pFilePath, timeout) == 0;
            Marshal.FreeHGlobal(pFilePath);
            return bResult;
        }

        public bool CreateFile(string arg_sRelativeFilePath)
        {
            return CreateFile(arg_sRelativeFilePath, 0);
        }

        /// <summary>
        /// create a file
        /// </summary>
        /// <param name="arg_sRelativeFilePath">relative file path to be created</param>
        /// <param name="timeout">timeout in milliseconds; 0 means disabled</param>
        /// <returns></returns>
        public bool CreateFile(string arg_sRelativeFilePath, uint timeout)
        {
            // Creates the file by opening it in the same "wb" mode as WriteFile and closing it at
            // once without writing. Success only means the open returned a handle.
            bool bResult = false;

            IntPtr pFilePath = MakePathPtr(arg_sRelativeFilePath);
            IntPtr pMode = Marshal.StringToHGlobalAnsi("wb");

            IntPtr pFilePointer = snfs_fopen_timeout(pFilePath, pMode, timeout);

            Marshal.FreeHGlobal(pFilePath);
            Marshal.FreeHGlobal(pMode);

            if (pFilePointer == IntPtr.Zero)
                return false;
            
            bResult = true;
            snfs_fclose(pFilePointer);
            

            return bResult;
        }

        public bool GetDirectoryContent(string arg_sRelativeDirectoryPath, out string[] arg_sDirectories, out string[] arg_sFiles)
        {
            return GetDirectoryContent(arg_sRelativeDirectoryPath, out arg_sDirectories, out arg_sFiles, 0);
        }

        /// <summary>
        /// Lists one directory: opens it, reads entry names one at a time, stats each entry at its
        /// full alias-prefixed path, and sorts the names into directories or files by st_mode.
        /// Returns false, with both outs null, only when the directory cannot be opened; a failed
        /// stat just drops that entry.
        /// </summary>
        public bool GetDirectoryContent(string arg_sRelativeDirectoryPath, out string[] arg_sDirectories, out string[] arg_sFiles, uint timeout)
        {
            arg_sDirectories = null;
            arg_sFiles       = null;

            // The managed form of the path is kept because each entry's stat path is built from
            // it. The unmanaged copy below is freed as soon as the directory is open.
            string sDirPath = MakePath(arg_sRelativeDirectoryPath);

            // open directory
            IntPtr pDirPath = MakePathPtr(arg_sRelativeDirectoryPath);
            IntPtr pDir = snfs_opendir_timeout(pDirPath, timeout);
            Marshal.FreeHGlobal(pDirPath);

            if (pDir == IntPtr.Zero)
                return false;

            IntPtr pBuffer = Marshal.AllocHGlobal(1024);
            // One stat struct is reused for every entry. It is read only after a successful stat,
            // so each entry is sorted by the mode its own stat wrote.
            str_snfs_stat statBuf = new str_snfs_stat();
            
            ArrayList directories = new ArrayList();
            ArrayList files = new ArrayList();
            
            IntPtr iBuffer = IntPtr.Zero;
            // An entry is processed only when readdir returns 0 and reports a positive value
            // through iBuffer. The first call that fails either test ends the listing.
            while (snfs_readdir(pDir, pBuffer, ref iBuffer) == 0 && iBuffer.ToInt64() > 0)
            {
                // The entry name is read from the 1024-byte buffer up to its first zero byte.
                string sEntry = Marshal.PtrToStringAnsi(pBuffer);

                // Stat the directory entry item and store its mode
                IntPtr pEntryPath = Marshal.StringToHGlobalAnsi(sDirPath + "/" + sEntry);
                // Example: with alias "ALIAS_data" and relative path "docs", entry "a.txt" is
                // stat'ed as "ALIAS_data/docs/a.txt". Entries whose st_mode is neither 1 nor 2, or
                // whose stat fails, appear in neither list.
                if (snfs_stat_timeout(pEntryPath, ref statBuf, timeout) == 0)
                {
                    if (statBuf.st_mode == 1)
                        files.Add(sEntry);
                    else if (statBuf.st_mode == 2)
                        directories.Add(sEntry);
                }
                // Freed whether or not the stat succeeded, so each loop pass allocates and frees
                // exactly one path string.
                Marshal.FreeHGlobal(pEntryPath);
            }
            Marshal.FreeHGlobal(pBuffer);

            // close the directory
	        snfs_closedir(pDir);

            // create seperated arrays for files and directories
            // On success both arrays are non-null, and they are empty when no entry qualified.
            arg_sDirectories = (string[])directories.ToArray(typeof(string));
            arg_sFiles = (string[])files.ToArray(typeof(string));
            return true;
        }

        /// <summary>
        /// returns the last error code of the snfs mount
        /// </summary>
        /// <returns></returns>
        public int GetError()
        {
            // snfs_errno takes no client argument, so the code is not tied to this instance's
            // mount or alias.
            return snfs_errno();
        }
        /// <summary>
        /// returns the last error message of the snfs mount
        /// </summary>
        /// <returns></returns>
        public string GetErrorString()
        {
            // Passes GetError's current code to snfs_strerror and copies the native message into a
            // managed string. The native pointer itself is not freed here.
            return Marshal.PtrToStringAnsi(snfs_strerror(GetError()));
        }

        /// <summary>
        /// creates a full path out of the alias and relative path value
        /// </summary>
        /// <param name="arg_sRelativePath">relative path</param>
        /// <returns></returns>
        public string MakePath(string arg_sRelativePath)
        {
            // Null or empty input yields the alias itself; this is how GetDirectoryContent lists
            // the root of the mount.
            if (string.IsNullOrEmpty(arg_sRelativePath))
                return Alias;

            string sPath = Alias;
            // A path that contains both "[" and "]" is treated as a full remote path spec, so the
            // alias is dropped and only backslashes become slashes. Example:
            // "[srv:5000]\share\a.txt" becomes "[srv:5000]/share/a.txt".
            if (arg_sRelativePath.Contains("[") && arg_sRelativePath.Contains("]"))
            {
                // remote mount --> path is maintained
                sPath = arg_sRelativePath.Replace('\\', '/');
            }
            else
            {
                // A separating slash is added only when the path does not already start with one.
                // With alias "ALIAS_data": "dir\f.txt" gives "ALIAS_data/dir/f.txt", and
                // "/dir/f.txt" or "\dir\f.txt" give the same result. On an unmounted client Alias
                // is null and string concatenation treats it as empty, so "dir" becomes "/dir".
                if (!arg_sRelativePath.StartsWith("\\") && !arg_sRelativePath.StartsWith("/"))
                    sPath += @"/";
                sPath += arg_sRelativePath.Replace('\\', '/');
            }
            return sPath;
        }

        private IntPtr MakePathPtr(string arg_sRelativePath)
        {
            // Returns unmanaged memory that the caller owns. Each caller in this class frees it
            // with Marshal.FreeHGlobal after its native call.
            return Marshal.StringToHGlobalAnsi(MakePath(arg_sRelativePath));
                
        }

        public static void UnsetLog()
        {
            // Static and needs no client instance, since the native call takes no arguments. Its
            // int result is discarded.
            snfs_unset_logfunc();
        }

        #endregion

        #endregion
    }
}
