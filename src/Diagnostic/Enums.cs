namespace Keysight.Wfe.Diagnostic
{
    /// <summary>
    /// Severity of a reported event.
    /// </summary>
    public enum enumEventType
    {
        eWarning,
        MIN,
        MAJ
    }

    /// <summary>
    /// Part of the program that reports an event.
    /// </summary>
    public enum enumModuleType
    {
        ImportExport
    }
}
