using System;
using Keysight.Wfe.Diagnostic;

namespace Keysight.Wfe.FileOperations
{
    /// <summary>
    /// An import that cannot be done with the data and settings given.
    /// </summary>
    public class ImportFileException : Exception
    {
        public ImportFileException(enumModuleType eModuleType, enumEventType eEventType, string strMessage)
            : base(strMessage)
        {
        }
    }
}
