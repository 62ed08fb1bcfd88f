/*
 * Captures a window's position and state through user32 and turns it to and from XML text, so it
 * can be stored as a string and put back later. GetPlacement reads the native struct and
 * serializes it. SetPlacement parses the text and applies it, and returns without change on empty
 * or malformed input.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace LeptonUI
{
    /// <summary>
    /// Sequential layout keeps the fields in the order the native call expects.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int X, Y;
    }

    [Serializable, StructLayout(LayoutKind.Sequential)]
    public struct WINDOWPLACEMENT
    {
        public int length;
        public int flags;
        public int showCmd;
        public POINT minPosition;
        public POINT maxPosition;
        public RECT normalPosition;
    }

    /// <summary>
    /// Reads and restores a window's place through user32, keeping it as XML text.
    /// </summary>
    public static class WindowPlacement
    {
        /// <summary>
        /// Built once for the struct type and shared by both methods.
        /// </summary>
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(WINDOWPLACEMENT));

        [DllImport("user32.dll")]
        private static extern bool SetWindowPlacement(IntPtr hWnd, [In] ref WINDOWPLACEMENT lpwndpl);

        [DllImport("user32.dll")]
        private static extern bool GetWindowPlacement(IntPtr hWnd, out WINDOWPLACEMENT lpwndpl);

        /// <summary>
        /// An empty or unreadable text leaves the window where it is.
        /// </summary>
        public static void SetPlacement(IntPtr windowHandle, string placementXml)
        {
            if (string.IsNullOrEmpty(placementXml))
            {
                return;
            }

            WINDOWPLACEMENT placement;
            try
            {
                using (var reader = new StringReader(placementXml))
                {
                    placement = (WINDOWPLACEMENT)serializer.Deserialize(reader);
                }
            }
            catch (InvalidOperationException)
            {
                return;
            }

            // The native call reads length as the struct size, so it is set here rather than taken
            // from the stored text; flags are cleared for the same reason.
            placement.length = Marshal.SizeOf(typeof(WINDOWPLACEMENT));
            placement.flags = 0;
            SetWindowPlacement(windowHandle, ref placement);
        }

        public static string GetPlacement(IntPtr windowHandle)
        {
            WINDOWPLACEMENT placement;
            GetWindowPlacement(windowHandle, out placement);
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, placement);
                return writer.ToString();
            }
        }
    }
}
