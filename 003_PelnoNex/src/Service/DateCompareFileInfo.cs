/*
 * Orders FileInfo objects by last write time, newest first, for any sort that takes an IComparer.
 */
using System.Collections.Generic;
using System.IO;

namespace PelnoNex.Service
{
    internal class DateCompareFileInfo : IComparer<FileInfo>
    {
        public int Compare(FileInfo fi1, FileInfo fi2)
        {
            int result = 0;
            // An older fi1 returns 1, so it sorts after fi2; equal times return 0.
            if (fi1.LastWriteTime == fi2.LastWriteTime)
                result = 0;
            else if (fi1.LastWriteTime < fi2.LastWriteTime)
                result = 1;
            else
                result = -1;

            return result;
        }
    }
}
