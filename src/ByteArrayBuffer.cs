using System;
using System.Linq;
using UnityEngine;

public class ByteArrayBuffer
    {
        private const int DEAFULT_INITIAL_BUFFER_SIZE = 1024;

        /// <summary>
        /// Holds the buffered bytes, with unread data always starting at index 0; it stays null
        /// until the first write or expansion.
        /// </summary>
        private byte[] _buffer;

        /// <summary>
        /// Count of bytes currently held, which is also the index where the next write lands.
        /// </summary>
        private int _position;

        public byte[] Buffer
        {
            get
            {
                return _buffer;
            }
        }

        public int Length
        {
            get
            {
                return _position;
            }
        }

        public int PeekInt()
        {
            return _buffer.ReadInt(0);
        }

        public int PeekInt(int offset)
        {
            return _buffer.ReadInt(offset);
        }

        public void Write(byte[] data)
        {
            // Grows the buffer before copying when it is unallocated or when the incoming bytes
            // would run past its end.
            if (_buffer == null || _position + data.Length > _buffer.Length)
            {
                ExpandBuffer(_position + data.Length);
            }

            for (int i = 0; i < data.Length; i++)
            {
                _buffer[_position++] = data[i];
            }
        }

        public byte[] Read(int count)
        {
            // Never returns more bytes than are held, so the returned array may be shorter than
            // count.
            int bytesToRead = Mathf.Min(_position, count);
            byte[] readBytes = new byte[bytesToRead];
            for (int i = 0; i < bytesToRead; i++)
            {
                readBytes[i] = _buffer[i];
            }

            Skip(count);

            return readBytes;
        }

        public void Skip(int count)
        {
            if (count > 0)
            {
                int skipped = Mathf.Min(_position, count);

                // Shifts the remaining bytes to the front; with 10 held and 4 skipped, bytes 4..9
                // move to 0..5 and the length becomes 6.
                for (int i = 0; i < _position - skipped; i++)
                {
                    _buffer[i] = _buffer[skipped + i];
                }

                _position -= skipped;
            }
        }

        public void ExpandBuffer(int minSize)
        {
            if (_buffer == null)
            {
                // For minSize 1500, the nearest power of two is 1024, which is doubled to 2048, so
                // the buffer starts at 2048 bytes.
                _buffer = new byte[Mathf.Max(DEAFULT_INITIAL_BUFFER_SIZE, ClosestLargerPowerOfTwo(minSize))];
            }
            else
            {
                byte[] expanded = new byte[CalculateExpandedSize(minSize)];
                for (int i = 0; i < _position; i++)
                {
                    expanded[i] = _buffer[i];
                }

                _buffer = expanded;
            }
        }

        private int CalculateExpandedSize(int minSize)
        {
            // At least doubles the current size, so repeated writes reallocate rarely.
            return Mathf.Max(_buffer.Length * 2, ClosestLargerPowerOfTwo(minSize));
        }

        private int ClosestLargerPowerOfTwo(int value)
        {
            // The nearest power of two may fall below the value, and one doubling then brings it
            // to at least the value.
            int closestPowerOfTwo = Mathf.ClosestPowerOfTwo(value);
            if (closestPowerOfTwo < value)
            {
                closestPowerOfTwo *= 2;
            }

            return closestPowerOfTwo;
        }
    }
