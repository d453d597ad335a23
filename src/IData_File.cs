/*
 * Contracts for waveform data files: IFile exposes metadata, format and name, IData_File adds
 * reading and writing of per-channel segments and flat sample arrays, and IBARBData_File adds
 * writing raw short samples with an explicit value range.
 */
using System.Collections.Generic;
using Keysight.Wfe.WaveformLibrary;
using Keysight.Wfe.Common;

namespace Keysight.Wfe.FileOperations
{

    public interface IData_File : IFile
    {
        void WriteSegments(IDictionary<enumChannelID, IList<ISegment>> oSegmentListDitionary);
        float[] GetDataPoints();
        float[] GetDataPoints(enumChannelID Ch);
        IDictionary<enumChannelID, IList<ISegment>> ReadSegmentsList();
        IDictionary<enumMetaDataParams, object> ReadMetaData();
        IList<ISegment> ReadSegmentsDescription(enumChannelID oChannel);
        void LoadSegmentData(IDictionary<enumChannelID,SubArray<float>> mapCh2DataArray);
    }


    public interface IBARBData_File : IData_File
    {
        /// <summary>
        /// Takes short samples per channel along with a separate float minimum and maximum.
        /// </summary>
        void WriteSegments(IDictionary<enumChannelID, short[]> fDataPts, float fMin, float fMax);
    }

    public interface IFile
    {
        IDictionary<enumMetaDataParams, object> MetaData { get; set; }
        enumFileType FileType { get; }
        string FileName { get; }
    }
}
