namespace X3_Script_Editor
{
    /// <summary>
    /// The window message and scroll position types the editor's boxes use.
    /// </summary>
    public class Win32
    {
        public struct Point
        {
            public int x;
            public int y;
        }

        public enum Msg
        {
            WM_PAINT = 0x000F
        }
    }
}
