namespace Keysight.Wfe.FileOperations
{
    /// <summary>
    /// The .wvf waveform file, which keeps each segment's description.
    /// </summary>
    public interface IWVF_File : IData_File
    {
    }
}
