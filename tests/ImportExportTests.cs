/*
 * Checks ImportExportFactory's text and binary import against settings dictionaries, and that
 * Export output reads back through Import. Import returns segments for each channel, and these are
 * flattened here by generating their samples. Text import is checked for skipped header rows, the
 * order in which columns become channels, the repair of fields that do not parse, and a minimum
 * row count. Binary import is checked for skipped leading bytes, byte order, point counts per
 * channel, the sample cap and a file that is too short.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Keysight.Wfe.Common;
using Keysight.Wfe.WaveformLibrary;
using Xunit;

namespace Keysight.Wfe.FileOperations.Tests
{
    public class ImportExportTests
    {
        /// <summary>
        /// Text import settings: one delimiter, a -10 to 10 voltage range, a minimum row count, at
        /// most 1000 samples, the header rows to skip, and the zero-based columns to read in the
        /// order they become channels.
        /// </summary>
        private static IDictionary<enumImportExportSettings, object> TextSettings(string strDelimiter, int rowsToSkip, int minimumSamples, params int[] columns)
        {
            return new Dictionary<enumImportExportSettings, object>
            {
                { enumImportExportSettings.eDelimetersList, new[] { strDelimiter } },
                { enumImportExportSettings.eMinVoltage, -10 },
                { enumImportExportSettings.eMaxVoltage, 10 },
                { enumImportExportSettings.eMinimumSamples, minimumSamples },
                { enumImportExportSettings.eMaximumSamples, 1000 },
                { enumImportExportSettings.eRowsToSkipFromTop, rowsToSkip },
                { enumImportExportSettings.eSelectedIndexes, new ArrayList(columns) }
            };
        }

        /// <summary>
        /// Binary settings: bytes to skip before the data, byte order, how many floats belong to
        /// channel 1 and then to channel 2, an instrument name, and a cap on samples per channel.
        /// </summary>
        private static IDictionary<enumImportExportSettings, object> BinSettings(int skipBytes, enumEndian eEndian, int pointsCh1, int pointsCh2, int maximumSamples)
        {
            return new Dictionary<enumImportExportSettings, object>
            {
                { enumImportExportSettings.eBytesToSkip, skipBytes },
                { enumImportExportSettings.eEndian, eEndian },
                { enumImportExportSettings.ePointsCountCh1, pointsCh1 },
                { enumImportExportSettings.ePointsCountCh2, pointsCh2 },
                { enumImportExportSettings.eInstrument, "33522B" },
                { enumImportExportSettings.eMaximumSamples, maximumSamples }
            };
        }

        private static float[] Samples(IDictionary<enumChannelID, IList<ISegment>> oData, enumChannelID eChannel)
        {
            return oData[eChannel].SelectMany(s => s.GenerateData()).ToArray();
        }

        [Fact]
        public void ImportText_SkipsRows_AndMakesTheSelectedColumnsChannels()
        {
            string strPath = TestFiles.NewPath("samples.txt");
            // Two header rows come first; rowsToSkip 2 drops both, so three samples remain per
            // column.
            File.WriteAllLines(strPath, new[] { "time;ch a;ch b", "s;V;V", "0;0.5;-1", "1;1.5;-2", "2;2.5;-3" });

            // Columns are listed as 2 then 1. The first listed index becomes Channel1, so Channel1
            // gets the third column and Channel2 the second, while column 0, the times, is never
            // read.
            var oData = ImportExportFactory.Import(TextSettings(";", 2, 3, 2, 1), strPath);

            Assert.Equal(new float[] { -1, -2, -3 }, Samples(oData, enumChannelID.Channel1));
            Assert.Equal(new float[] { 0.5f, 1.5f, 2.5f }, Samples(oData, enumChannelID.Channel2));
        }

        [Fact]
        public void ImportText_FieldThatDoesNotParse_TakesItsLeftThenRightNeighbour()
        {
            string strPath = TestFiles.NewPath("gaps.csv");
            // Only column 1 is read. "2" parses. Row 2's "?" takes its left neighbour, 4. Row 3's
            // "?" has the left neighbour "x", which also fails, so it takes its right neighbour,
            // 9.
            File.WriteAllLines(strPath, new[] { "1,2,3", "4,?,6", "x,?,9" });

            var oData = ImportExportFactory.Import(TextSettings(",", 0, 1, 1), strPath);

            Assert.Equal(new float[] { 2, 4, 9 }, Samples(oData, enumChannelID.Channel1));
        }

        [Fact]
        public void ImportText_FewerRowsThanTheMinimum_RaisesImportFileException()
        {
            string strPath = TestFiles.NewPath("short.csv");
            File.WriteAllLines(strPath, new[] { "1", "2" });

            // Two rows against a minimum of three must be refused rather than returned as a short
            // channel.
            Assert.Throws<ImportFileException>(() => ImportExportFactory.Import(TextSettings(",", 0, 3, 0), strPath));
        }

        [Fact]
        public void ImportBin_SkipsBytes_ReadsTwoChannelsBigEndian_UpToTheMaximum()
        {
            string strPath = TestFiles.NewPath("samples.bin");
            float[] values = { 1.5f, -2, 3, 4.25f, -5 };
            // Two filler bytes, then five floats whose bytes are reversed from BitConverter's
            // order, which gives big-endian on a little-endian machine.
            File.WriteAllBytes(strPath, new byte[] { 0xAA, 0xBB }.Concat(values.SelectMany(v => BitConverter.GetBytes(v).Reverse())).ToArray());

            // Channel 1 owns the first three floats and channel 2 the next two. The cap of 2 cuts
            // channel 1 to 1.5 and -2, dropping 3, yet channel 2 still starts after all three, at
            // 4.25.
            var oData = ImportExportFactory.Import(BinSettings(2, enumEndian.eBigEndian, 3, 2, 2), strPath);

            Assert.Equal(new float[] { 1.5f, -2 }, Samples(oData, enumChannelID.Channel1));
            Assert.Equal(new float[] { 4.25f, -5 }, Samples(oData, enumChannelID.Channel2));
        }

        [Fact]
        public void ImportBin_ShorterThanTheCountsAsk_RaisesImportFileException()
        {
            string strPath = TestFiles.NewPath("short.bin");
            File.WriteAllBytes(strPath, new byte[12]);

            // Twelve bytes hold three 4-byte floats, but the counts ask for 2 + 2 = 4 floats,
            // which is 16 bytes.
            Assert.Throws<ImportFileException>(() => ImportExportFactory.Import(BinSettings(0, enumEndian.eLittleEndian, 2, 2, 100), strPath));
        }

        [Theory]
        [InlineData("export.csv")]
        [InlineData("export.bin")]
        public void Export_ReadsBackThroughImport(string strFileName)
        {
            string strPath = TestFiles.NewPath(strFileName);
            var oData = new Dictionary<enumChannelID, IList<ISegment>>
            {
                { enumChannelID.Channel1, new List<ISegment> { new SineSegment(1, 6, 2, 0.1, 10, -30, 30) } },
                { enumChannelID.Channel2, new List<ISegment> { new ARBSegment(new float[] { 0.3f, -1.25f, 7, 1e-3f, 2, 0 }) } }
            };

            // With an empty settings dictionary the output format follows the extension. The
            // read-back expects channel 1 in column 0 or the first 6 floats, and channel 2 in
            // column 1 or the next 6, little-endian.
            ImportExportFactory.Export(oData, strPath, new Dictionary<enumImportExportSettings, object>());
            var oRead = ImportExportFactory.Import(strFileName.EndsWith(".csv") ? TextSettings(",", 0, 1, 0, 1)
                : BinSettings(0, enumEndian.eLittleEndian, 6, 6, 100), strPath);

            // Equality is exact, so values such as 1e-3 and the sine's fractions must come through
            // both formats unrounded.
            Assert.Equal(Samples(oData, enumChannelID.Channel1), Samples(oRead, enumChannelID.Channel1));
            Assert.Equal(Samples(oData, enumChannelID.Channel2), Samples(oRead, enumChannelID.Channel2));

            // A path that cannot be written reaches the caller.
            string strMissing = Path.Combine(Path.GetDirectoryName(strPath), "missing", strFileName);
            Assert.ThrowsAny<IOException>(() => ImportExportFactory.Export(oData, strMissing, new Dictionary<enumImportExportSettings, object>()));
        }
    }
}
