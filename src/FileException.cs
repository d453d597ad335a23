using System;
using Keysight.Wfe.Diagnostic;

namespace Keysight.Wfe.FileOperations
{
    /// <summary>
    /// A waveform or sequence file that cannot be used.
    /// </summary>
    public class FileException : Exception
    {
        public FileException(enumEventType eEventType, string strMessage, Exception innerException)
            : base(strMessage, innerException)
        {
        }
    }
}
