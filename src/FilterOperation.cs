/*
 * Declares the file formats the code distinguishes, the metadata keys read from waveform files,
 * and the text delimiters for data export.
 */
namespace Keysight.Wfe.FileOperations
{
    public enum enumFileType
    {
        eNotSpecified,
        eARB,
        eBIN,
        eBARB,
        eCSV,
        eDSEQ,
        eSEQ,
        eWVF,
        eWSP
    }

    public enum enumMetaDataParams
    {
        eSamplingRate, eInstrumentName, eMaxVal, eMinVal, eDataPointCount, eChannelcount, eThumbnail
    }

    public enum enumDataDelimiter
    {
        eSpace,
        eTab,
        eComma
    }
}
