/*
 * Static P/Invoke declarations for functions exported by XFS.Dll, with no state on the managed
 * side. None of the file or search calls takes a handle, so the library itself must keep the
 * current catalogue, search and open file between calls. Strings are passed as ANSI, the default
 * for DllImport without a CharSet.
 */
#region

using System.Runtime.InteropServices;

#endregion

namespace X3_Script_Editor
{
    public class XVFS
    {
        [DllImport("XFS.Dll", EntryPoint = "XFS_OpenXFS")]
        public static extern int XFS_OpenXFS(string pathToX3);

        [DllImport("XFS.Dll", EntryPoint = "XFS_ReadFile")]
        public static extern int XFS_ReadFile(byte[] buffer, int bufferSize);

        [DllImport("XFS.Dll", EntryPoint = "XFS_AppendCatalog")]
        public static extern int XFS_AppendCatalogue(string catName);

        [DllImport("XFS.Dll", EntryPoint = "XFS_FindFirstFile")]
        public static extern int XFS_FindFirstFile(string filter);

        [DllImport("XFS.Dll", EntryPoint = "XFS_FindNextFile")]
        public static extern int XFS_FindNextFile();

        [DllImport("XFS.Dll", EntryPoint = "XFS_EndFind")]
        public static extern int XFS_EndFind();

        [DllImport("XFS.Dll", EntryPoint = "XFS_FileName")]
        public static extern string XFS_FileName();

        [DllImport("XFS.Dll", EntryPoint = "XFS_RealFileName")]
        public static extern string XFS_RealFileName();

        [DllImport("XFS.Dll", EntryPoint = "XFS_OpenFile")]
        public static extern int XFS_OpenFile();

        [DllImport("XFS.Dll", EntryPoint = "XFS_OpenNormalFile")]
        public static extern int XFS_OpenNormalFile(string file);

        [DllImport("XFS.Dll", EntryPoint = "XFS_FileSize")]
        public static extern int XFS_FileSize();

        [DllImport("XFS.Dll", EntryPoint = "XFS_CloseFile")]
        public static extern int XFS_CloseFile();

        [DllImport("XFS.Dll", EntryPoint = "XFS_FileState")]
        public static extern int XFS_FileState();

        /// <summary>
        /// Binds the same XFS_AppendCatalog entry point as XFS_AppendCatalogue above; the two
        /// differ only in name.
        /// </summary>
        [DllImport("XFS.Dll", EntryPoint = "XFS_AppendCatalog")]
        public static extern int XFS_AppendCatalog(string modfile);
    }
}
