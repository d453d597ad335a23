/*
 * Contract for files used in import and export, read or written one channel at a time, with
 * Settings and DataDelimiter set before writing as ImportExportFactory.Export does.
 */
using Keysight.Wfe.WaveformLibrary;
using System.Collections.Generic;
using Keysight.Wfe.Common;

namespace Keysight.Wfe.FileOperations
{
    public interface IImportFile
    {

        enumFileType FileType { get; }
        string FileName { get; }
        enumSettings Settings { set; get; }

        enumDataDelimiter DataDelimiter { set; get; }

        float[] ReadSegments(enumChannelID eChannelID);
        void WriteSegments(IDictionary<enumChannelID, IList<ISegment>> oSegmentListDitionary, enumChannelID eChannelID);
        IDictionary<enumChannelID, IList<ISegment>> ReadSegmentsList(enumChannelID eChannelID);
    }
}
