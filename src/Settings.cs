/*
 * Declares option enums for file reading and writing, among them the keys of the untyped settings
 * dictionary that ImportExportFactory reads for import and export.
 */
namespace Keysight.Wfe.FileOperations
{
    public enum enumSettings
    {
        eDefault,
        eUser
    }

    public enum enumSkip
    {
        eNone,
        eLeading,
        eTrailing
    }

    public enum enumReaderType
    {
        eNotSpecified,
        eSegment,
        eDataPoints
    }

    /// <summary>
    /// Import casts the eEndian setting straight to this type, so it must be stored as an enum
    /// value rather than as text.
    /// </summary>
    public enum enumEndian
    {
        eBigEndian,
        eLittleEndian
    }


    public enum enumLineDelimiter
    {
        eCR,
        eLF,
        eCRLF
    }

    public enum enumByteOrder
    {
        eLSB,
        eMSB
    }

    public enum enumArbFilter
    {
        eArbFilterOff,
        eArbFilterNormal,
        eArbFilterStep
    }

    public enum enumDataType
    {
        eDataTypeShort,
        eDataTypePlusMinusOne
    }

    public enum enumFileReadWriteOptions
    {
        eSkipLeadingBytes, eSkipTrailingBytes, eReadasFloat, eReadasDouble
    }


    internal enum enumOldSegments
    {
        SineSegment,
        TriangleSegment,
        SquareSegment,
        SawToothSegment,
        NegativeSawToothSegment,
        SincSegment,
        ExpRiseSegment,
        ExpFallSegment,
        NoiseSegment,
        DCSegment,
        ArbitrarySegment
    }


    /// <summary>
    /// Keys ImportExportFactory looks up in the settings dictionary; which ones must be present
    /// depends on the import branch, BIN or text.
    /// </summary>
    public enum enumImportExportSettings
    {
        eRowsToSkipFromTop, eRowsToRead, eSelectedIndexes, eEndian, eBytesToSkip, ePointsCountCh1, ePointsCountCh2,
        eHeaderText, eDelimetersList,
        eMinimumSamples, eMaximumSamples, eMaxVoltage, eMinVoltage, eInstrument
    }

}
