namespace mivevio.reader.api.App.Helpers.Win32
{
    using System;
    using System.Diagnostics;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Finds the process that started this one (Windows: ntdll's process information).
    /// </summary>
    public static class ParentProcessUtilities
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct ProcessBasicInformation
        {
            public IntPtr Reserved1;
            public IntPtr PebBaseAddress;
            public IntPtr Reserved2_0;
            public IntPtr Reserved2_1;
            public IntPtr UniqueProcessId;
            public IntPtr InheritedFromUniqueProcessId;
        }

        [DllImport("ntdll.dll")]
        private static extern int NtQueryInformationProcess(IntPtr processHandle, int processInformationClass, ref ProcessBasicInformation processInformation, int processInformationLength, out int returnLength);

        /// <summary>
        /// null when the parent is unknown or has ended.
        /// </summary>
        public static Process GetParentProcess()
        {
            try
            {
                var pbi = new ProcessBasicInformation();
                int returnLength;
                if (NtQueryInformationProcess(Process.GetCurrentProcess().Handle, 0, ref pbi, Marshal.SizeOf(pbi), out returnLength) != 0)
                    return null;
                return Process.GetProcessById(pbi.InheritedFromUniqueProcessId.ToInt32());
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
