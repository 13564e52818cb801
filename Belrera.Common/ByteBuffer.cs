using System;

namespace Belrera.Common
{/*
    This class starts at a base capacity (defaults to 1024, min 0) which is where the buffer will size to.
    When the data exceeds the base capacity, the buffer will expand by 1024 byte chunks.
    The buffer expand as much as it needs to when data is added... in theory 
    This class has a max capacity of 655360 which allows for your buffer to be 640k
    The class will throw an ArgumentException when your resize your buffer past 655360
*/
    public class ByteBuffer
    {
        private const int defaultCapacity = 1024;
        private const int defaultMaxCapacity = 655360; // 640k
        private const int bufferChunkSize = 1024; // When you expand, how much should you expand by

        // Buffer capacity management
        private int capacity;
        private int maxCapacity;

        // This is the buffer
        private byte[] buffer;

        // This is the index in the buffer where insertion of data will occur
        private int bufferPointer;

        public ByteBuffer()
        {
            capacity = ByteBuffer.defaultCapacity;
            maxCapacity = ByteBuffer.defaultMaxCapacity;

            Reset();
        }

        /// <summary>
        /// Capacity may be 0, and the first non-empty append then grows the array to whole chunks.
        /// </summary>
        public ByteBuffer(int capacity, int maxCapacity)
        {
            if (capacity < 0)
                throw new ArgumentOutOfRangeException("capacity", capacity, "Capacity cannot be less than 0");

            if (maxCapacity <= 0)
                throw new ArgumentOutOfRangeException("maxCapacity", maxCapacity, "Maximum capacity cannot be less than or equal to 0");

            if (maxCapacity < capacity)
                throw new ArgumentOutOfRangeException("maxCapacity", maxCapacity, "Maximum capacity cannot be less than capacity");

            this.capacity = capacity;
            this.maxCapacity = maxCapacity;

            Reset();
        }

        /// <summary>
        /// The length, of the actual data stored in the buffer
        /// </summary>

        public int BufferLength
        {
            get
            {
                // The array is usually larger than this, and only this many bytes hold data.
                return bufferPointer;
            }
        }

        public void Append(byte[] value)
        {
            if (value == null)
                throw new ArgumentNullException("value", "value cannot be null");

            adjustCapacity(value.Length);

            Array.Copy(value, 0, buffer, bufferPointer, value.Length);

            bufferPointer += value.Length;
        }

        public void Insert(int index, byte[] value)
        {
            // An index equal to BufferLength is allowed and behaves like Append.
            if (index < 0 || index > bufferPointer)
                throw new ArgumentOutOfRangeException("index", index, "index must be less than the buffer length and greater than 0");

            if (value == null)
                throw new ArgumentNullException("value", "value cannot be null");

            adjustCapacity(value.Length);

            // The tail is shifted right before the new bytes are written, because writing first
            // would overwrite data the shift still needs. Array.Copy treats the overlapping ranges
            // as if through a temporary copy.
            Array.Copy(buffer, index, buffer, index + value.Length, bufferPointer - index);
            Array.Copy(value, 0, buffer, index, value.Length);

            bufferPointer += value.Length;
        }

        public void Remove(int startIndex, int length)
        {
            if (startIndex < 0)
                throw new ArgumentOutOfRangeException("startIndex", startIndex, "startIndex can not be less than 0");

            if (length <= 0 || startIndex + length > bufferPointer)
                throw new ArgumentOutOfRangeException("length", length, "length must be less than the buffer length and greater than 0");

            var dataStart = startIndex + length;
            var dataSize = bufferPointer - dataStart;

            // Bytes left past the new end are not cleared, and only the first BufferLength bytes
            // are meaningful.
            if (dataSize > 0)
                Array.Copy(buffer, dataStart, buffer, startIndex, dataSize);

            bufferPointer -= length;
        }

        public void Reset()
        {
            // This allocates a fresh array at the base capacity, so a buffer that has grown
            // shrinks back.
            buffer = new byte[capacity];
            bufferPointer = 0;
        }

        /// <summary>
        /// Looks through the entire buffer for the byte[] you pass as a parameter
        /// </summary>
        /// <param name="value">Value to seek in the buffer</param>
        /// <returns>Index of the value in the buffer (-1 if not found)</returns>
        public int IndexOf(byte[] value)
        {
            return IndexOf(value, 0, bufferPointer);
        }

        /// <summary>
        /// Looks through the buffer starting at the index specified in the startIndex parameter for the byte[] specified in the value parameter
        /// </summary>
        /// <param name="value">Value to seek in the buffer</param>
        /// <param name="startIndex">Starting index in the buffer to seek for the value</param>
        /// <returns>Index of the value in the buffer (-1 if not found)</returns>
        public int IndexOf(byte[] value, int startIndex)
        {
            return IndexOf(value, startIndex, bufferPointer - startIndex);
        }

        /// <summary>
        /// Looks through the buffer starting at the index specified in the startIndex parameter, through the the length specified for the byte[] specified in the value parameter
        /// </summary>
        /// <param name="value">Value to seek in the buffer</param>
        /// <param name="startIndex">Starting index in the buffer to seek for the value</param>
        /// <param name="length">Number of bytes from startIndex to search for the value</param>
        /// <returns>Index of the value in the buffer (-1 if not found)</returns>
        public int IndexOf(byte[] value, int startIndex, int length)
        {
            if (value == null)
                throw new ArgumentNullException("value", "value cannot be null");

            if (value.Length == 0)
                throw new ArgumentOutOfRangeException("value", value, "value length must be greater than 0");

            if (startIndex < 0)
                throw new ArgumentOutOfRangeException("startIndex", startIndex, "startIndex must be less than the buffer length and greater than 0");

            // A zero length is accepted and always returns -1.
            if (length < 0 || startIndex + length > bufferPointer)
                throw new ArgumentOutOfRangeException("length", length, "length must be less than the buffer length and greater than 0");

            var bufferStartIndex = startIndex;
            var bufferCount = length;

            var firstByteOfSearchedValue = Array.IndexOf(buffer, value[0], bufferStartIndex, bufferCount);

            while (firstByteOfSearchedValue != -1)
            {
                // Once a first-byte hit leaves too little room for the whole value, every later
                // hit leaves even less, so the search stops here.
                if (firstByteOfSearchedValue + value.Length > startIndex + length)
                    return -1;

                var found = true;
                for (var i = 1; i < value.Length; i++)
                    if (buffer[firstByteOfSearchedValue + i] != value[i])
                    {
                        found = false;
                        break;
                    }

                if (found)
                    return firstByteOfSearchedValue;

                bufferStartIndex = firstByteOfSearchedValue + 1;
                // Narrows the window to what follows the failed candidate while keeping its end
                // fixed. For example, with startIndex 10, length 20 and a miss at 14, the next
                // scan covers 15 bytes from 15, still ending at 30.
                bufferCount = length - (firstByteOfSearchedValue - startIndex) - 1;

                firstByteOfSearchedValue = Array.IndexOf(buffer, value[0], bufferStartIndex, bufferCount);
            }

            return -1;
        }

        /// <summary>
        /// Returns a chunk of the buffer as a byte[] object based on the start and length specified
        /// </summary>
        /// <param name="startIndex">Buffer starting index where the return byte[] begins</param>
        /// <param name="length">Length of the data to return.</param>
        /// <returns>A single dimention byte[] of the data in the buffer</returns>
        public byte[] GetBytes(int startIndex, int length)
        {
            if (startIndex < 0)
                throw new ArgumentOutOfRangeException("startIndex", startIndex, "startIndex must be less than the buffer length and greater than 0");

            if (length < 0 || startIndex + length > bufferPointer)
                throw new ArgumentOutOfRangeException("length", length, "length must be less than the buffer length and greater than or equal to 0");

            var chunk = new byte[length];

            Array.Copy(buffer, startIndex, chunk, 0, length);

            return chunk;
        }

        /// <summary>
        /// Returns a chunk of the buffer as a byte[] array based on the index and delimiter.
        /// </summary>
        /// <param name="delimiter">Delimiter used to define chunks.  The data located before the first delimiter or two delimiters back to back is [0] or index 0.</param>
        /// <param name="item">The 0 based index location of the item in the buffer where the data is desired to be returned from.</param>
        /// <returns>A single dimention byte[] of the data in the buffer when computed with the delimiter.  Will be null if index was not found with the given delimiter specified.</returns>
        public byte[] GetNthItem(byte[] delimiter, int item)
        {
            // Item 0 is the data before the first delimiter, and the last item runs to the end of
            // the data. Adjacent delimiters yield an empty array. Null means there were fewer than
            // item delimiters.
            if (item < 0)
                throw new ArgumentOutOfRangeException("item", item, "index must be greater than or equal to 0");
            if (delimiter == null)
                throw new ArgumentNullException("delimiter", "delimiter cannot be null");
            if (delimiter.Length == 0)
                throw new ArgumentException("delimiter cannot be empty", "delimiter");

            var arrCurrentIndex = 0;
            var arrStartIndex = 0;

            while (arrCurrentIndex < item)
            {
                var i = IndexOf(delimiter, arrStartIndex);
                if (i == -1)
                {
                    return null;
                }

                arrStartIndex = i + delimiter.Length;
                arrCurrentIndex++;
            }

            // The item ends at the next delimiter, or at BufferLength when none follows.
            var arrEndIndex = IndexOf(delimiter, arrStartIndex);
            if (arrEndIndex == -1)
                arrEndIndex = bufferPointer;
            return GetBytes(arrStartIndex, arrEndIndex - arrStartIndex);
        }

        private void adjustCapacity(int lengthToAdd)
        {
            var newLength = bufferPointer + lengthToAdd;

            if (newLength < buffer.Length)
                return;

            // Growth rounds the needed length up to whole 1024-byte chunks, capped at maxCapacity.
            // For example, 1000 bytes held plus 100 appended needs 1100, which becomes 2048. A
            // request past maxCapacity throws before anything changes, so the buffer keeps its
            // data.
            if (newLength > maxCapacity)
                throw new ArgumentException("The buffer cannot exceed " + maxCapacity + " bytes");

            // Buffer size is in chunks
            var newBufferSize = Math.Ceiling(Convert.ToDouble(newLength / (double)bufferChunkSize)) * bufferChunkSize;

            // Can not but the buffer above the max capolicity
            if (newBufferSize > maxCapacity)
                newBufferSize = maxCapacity;

            // Only the bytes up to bufferPointer are carried into the larger array.
            var temp = new byte[(int)newBufferSize];
            Array.Copy(buffer, 0, temp, 0, bufferPointer);

            buffer = temp;
        }
    }
}
