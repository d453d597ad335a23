/*
 * Reads delimited or fixed-width text into per-channel arbitrary waveform segments, building on
 * the field reading inherited from TextFieldParser. Each selected column becomes one channel,
 * numbered in the order the column indexes are given. Leading rows can be skipped, and reading
 * stops once the maximum sample count is reached. Every channel must then hold at least the
 * minimum count. Any failure other than an ImportFileException is rethrown as one carrying a
 * resource message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Keysight.Wfe.Common;
using Keysight.Wfe.Resources;
using DevComponents.DotNetBar;
using Microsoft.VisualBasic.FileIO;
using Keysight.Wfe.Diagnostic;
using Keysight.Wfe.WaveformLibrary;

namespace Keysight.Wfe.FileOperations
{
    public class CustomTextFieldParser : TextFieldParser
    {
        public CustomTextFieldParser(string fileName) : base(fileName)
        {
        }

        /// <summary>
        /// Returns a dictionary keyed by enumChannelID values 1, 2, … in selectedIndexes order,
        /// each holding one ARBSegment. The voltage limits are only checked against the first row
        /// past maximumSamples, and values that were read are never clipped.
        /// </summary>
        public IDictionary<enumChannelID, IList<ISegment>> ReadSegmentsList(float minVoltage, float maxVoltage, int minimumSamples,
            int maximumSamples, int rowsToSkipFromTop, ArrayList selectedIndexes)
        {
            IDictionary<enumChannelID, IList<ISegment>> oDataSegmentList = new Dictionary<enumChannelID, IList<ISegment>>();
            try
            {
                // Holds one value buffer per selected column, kept in parallel with
                // selectedIndexes.
                IList<ArrayList> arrayList = new List<ArrayList>();
                for (int i = 0; i < selectedIndexes.Count; i++)
                {
                    ArrayList list = new ArrayList();
                    arrayList.Add(list);
                }

                string[] stringArray = null;
                int rowNumber = 0;
                while (!(this.EndOfData))
                {
                    stringArray = this.ReadFields();

                    // The post-decrement skips exactly rowsToSkipFromTop rows. For example, with 2
                    // the first two rows are read and discarded, and the counter then stays
                    // negative.
                    if (rowsToSkipFromTop-- > 0)
                        continue;
                    int i = 0;

                    foreach (int index in selectedIndexes)
                    {
                        float v = 0;
                        try
                        {
                            // If the field is not numeric or the index is out of range, the field
                            // to the left and then the one to the right are tried. If the right
                            // one also fails, the exception reaches the outer catch and becomes
                            // the invalid-data error.
                            v = (float)Convert.ToDouble(stringArray[index]);
                        }
                        catch (Exception)
                        {
                            try
                            {
                                v = (float)Convert.ToDouble(stringArray[index - 1]);
                            }
                            catch (Exception)
                            {
                                v = (float)Convert.ToDouble(stringArray[index + 1]);
                            }
                        }
                        // i advances once per selected column, so each value lands in the buffer
                        // at its column's position.
                        arrayList[i++].Add(v);
                    }

                    // Once maximumSamples data rows are read, the next row is inspected only to
                    // warn that the file holds more data when its value lies outside the voltage
                    // limits, and reading stops here.
                    if (++rowNumber == maximumSamples)
                    {
                        // If the file has exactly maximumSamples data rows, ReadFields returns
                        // null here. Indexing it then throws, the inner catch swallows that, and
                        // reading ends without a warning.
                        stringArray = this.ReadFields();
                        foreach (int index in selectedIndexes)
                        {
                            try
                            {
                                if ((float)Convert.ToDouble(stringArray[index]) < minVoltage || (float)Convert.ToDouble(stringArray[index]) > maxVoltage)
                                {

                                    // Answering Yes keeps the samples already read. Answering No
                                    // aborts the import with an ImportFileException.
                                    if (MessageBoxEx.Show(
                                        String.Format(ResourceLocator.GetString("Import_File_Error"), maximumSamples.ToString()),
                                        ResourceLocator.GetString("Import_Warning"),
                                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                                    { }
                                    else
                                        throw new ImportFileException(enumModuleType.ImportExport, enumEventType.MIN, "");
                                }
                            }
                            catch (Exception ex1)
                            {
                                // Parse failures on the extra row are ignored; only the user's
                                // refusal propagates.
                                if (ex1 is ImportFileException)
                                    throw ex1;
                            }
                            // This break ends the loop after its first pass, so only the first
                            // selected column is checked.
                            break;
                        }
                        // Stops reading, so the rest of the file is never parsed.
                        break;
                    }
                }

                int channel = 1;
                foreach (ArrayList list in arrayList)
                {
                    // Every row adds one value to each buffer, so all buffers are the same length.
                    // If one is too short, the first channel already raises the error.
                    if (list.Count < minimumSamples)
                    {
                        throw new ImportFileException(enumModuleType.ImportExport, enumEventType.MIN, "Cannot import as number of samples for selected instrument are less than " + minimumSamples);
                    }

                    int pointCount = 0;
                    // For a positive maximumSamples, reading stops at that many rows, so the clamp
                    // only caps the count. For example, a limit of 1000 with 1000 rows read gives
                    // 1000 points.
                    pointCount = (list.Count > maximumSamples) ? maximumSamples : list.Count;


                    float[] amplitudeArray = new float[pointCount]; // Amplitude array

                    for (int i = 0; i < pointCount; i++)
                        amplitudeArray[i] = Convert.ToSingle(list[i]);

                    IList<ISegment> segmentList = new List<ISegment>();
                    ISegment segment = new ARBSegment(amplitudeArray);
                    segmentList.Add(segment);
                    oDataSegmentList.Add((enumChannelID)channel++, segmentList);
                }
            }
            catch (Exception ex)
            {
                // ImportFileExceptions pass through as they are, including the user's No answer
                // and the minimum-sample error. Anything else is wrapped with a resource message.
                if (ex is ImportFileException)
                    throw ex;
                if (ex is OutOfMemoryException)
                    throw new ImportFileException(enumModuleType.ImportExport, enumEventType.MIN,
                            ResourceLocator.GetString("message_OutOfMemory_suggest"));
                throw new ImportFileException(enumModuleType.ImportExport, enumEventType.MIN,
                            ResourceLocator.GetString("message_InvalidDataImport"));
            }

            return oDataSegmentList;
        }

    }
}
