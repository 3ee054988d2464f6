/*
 * The file that Library.logConsole sends the console to; others may read it while it is written.
 */
using System.IO;

namespace lib.util
{
    public class ConsoleFileStream : FileStream
    {
        public ConsoleFileStream(string a_path, FileMode a_mode)
            : base(a_path, a_mode, FileAccess.Write, FileShare.ReadWrite)
        {
        }
    }
}
