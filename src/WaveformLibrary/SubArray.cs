namespace Keysight.Wfe.WaveformLibrary
{
    /// <summary>
    /// A window of Count elements into Source, starting at an offset; index 0 is Source[offset].
    /// </summary>
    public class SubArray<T>
    {
        private readonly int m_iOffset;

        public SubArray(T[] source, int offset, int count)
        {
            Source = source;
            m_iOffset = offset;
            Count = count;
        }

        public T[] Source { get; private set; }

        public int Count { get; private set; }

        public T this[int index]
        {
            get { return Source[m_iOffset + index]; }
            set { Source[m_iOffset + index] = value; }
        }
    }
}
