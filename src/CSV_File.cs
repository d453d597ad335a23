/*
 * Reads and writes delimited text in which each column is a channel and each line a sample. The
 * delimiter comes from DataDelimiter, and numbers use the invariant culture, so decimals need a
 * point. Empty fields let channels differ in length in both directions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Keysight.Wfe.Common;
using Keysight.Wfe.WaveformLibrary;

namespace Keysight.Wfe.FileOperations
{
    /// <summary>
    /// Delimited text: a line a sample, a column a channel.
    /// </summary>
    public class CSV_File : IImportFile
    {
        public CSV_File(string strFilePath)
        {
            FileName = strFilePath;
        }

        public enumFileType FileType
        {
            get { return enumFileType.eCSV; }
        }

        public string FileName { get; private set; }
        public enumSettings Settings { get; set; }
        public enumDataDelimiter DataDelimiter { get; set; }

        /// <summary>
        /// Tab or space where chosen; any other setting gives a comma.
        /// </summary>
        private char Delimiter
        {
            get
            {
                switch (DataDelimiter)
                {
                    case enumDataDelimiter.eTab: return '\t';
                    case enumDataDelimiter.eSpace: return ' ';
                    default: return ',';
                }
            }
        }

        public float[] ReadSegments(enumChannelID eChannelID)
        {
            // Always reads with the first column as Channel1, so eChannelID picks a column by its
            // channel number.
            return ReadSegmentsList(enumChannelID.Channel1)[eChannelID][0].GenerateData();
        }

        /// <summary>
        /// The first column becomes the given channel, the next column the channel after it.
        /// </summary>
        public IDictionary<enumChannelID, IList<ISegment>> ReadSegmentsList(enumChannelID eChannelID)
        {
            IDictionary<enumChannelID, IList<ISegment>> oDataSegmentList = new Dictionary<enumChannelID, IList<ISegment>>();
            // Blank lines are dropped, and at least one line must remain, because the column count
            // comes from the first row.
            string[][] rows = File.ReadAllLines(FileName).Where(strLine => strLine.Length > 0)
                .Select(strLine => strLine.Split(Delimiter)).ToArray();
            for (int nColumn = 0; nColumn < rows[0].Length; nColumn++)
            {
                // Missing or empty fields are skipped rather than padded. For example, lines
                // "1,2", "3," and "5" give Channel1 {1, 3, 5} and Channel2 {2}. ToArray runs
                // within each iteration, so every column reads its own nColumn.
                float[] fDataPoints = rows.Where(fields => nColumn < fields.Length && fields[nColumn].Length > 0)
                    .Select(fields => float.Parse(fields[nColumn], CultureInfo.InvariantCulture)).ToArray();
                // Enum arithmetic: a third column gets the value 3 even though no channel member
                // has that value.
                oDataSegmentList.Add(eChannelID + nColumn, new List<ISegment> { new ARBSegment(fDataPoints) });
            }
            return oDataSegmentList;
        }

        /// <summary>
        /// Writes a line a sample index with the channels side by side; a shorter channel leaves its
        /// field empty.
        /// </summary>
        public void WriteSegments(IDictionary<enumChannelID, IList<ISegment>> oSegmentListDitionary, enumChannelID eChannelID)
        {
            IList<float[]> columns = oSegmentListDitionary.Keys.OrderBy(eKey => eKey)
                .Select(eKey => oSegmentListDitionary[eKey].SelectMany(oSegment => oSegment.GenerateData()).ToArray()).ToList();
            // The longest channel sets the row count; the dictionary must hold at least one
            // channel for Max to succeed.
            int nRows = columns.Max(column => column.Length);
            using (StreamWriter oWriter = new StreamWriter(FileName))
            {
                for (int nRow = 0; nRow < nRows; nRow++)
                {
                    // The "R" format lets ReadSegmentsList parse back the same floats.
                    oWriter.WriteLine(String.Join(Delimiter.ToString(),
                        columns.Select(column => nRow < column.Length ? column[nRow].ToString("R", CultureInfo.InvariantCulture) : "")));
                }
            }
        }
    }
}
