/*
 * Reads and writes byte protocols in sequence. ByteReader walks a fixed array with a cursor, and
 * ByteWriter appends into a buffer that doubles when full. Both handle unsigned integers of 1 to 4
 * bytes in either byte order and strings of an exact byte length, ASCII by default. Each read or
 * write first checks or grows room, then moves Position by exactly the bytes used. Calls must
 * therefore follow the order of the protocol's fields.
 */
using System;
using System.Text;

namespace PelleRio
{
    /// <summary>
    /// Reader für binäre Protokolle: ASCII, Little-/Big-Endian, variable Längen.
    /// </summary>
    public sealed class ByteReader
    {
        private readonly Byte[] _data;
        public Int32 Position { get; private set; }
        /// <summary>
        /// Never negative, since every read calls EnsureAvailable before moving Position.
        /// </summary>
        public Int32 Remaining { get { return _data.Length - Position; } }

        public ByteReader(Byte[] data)
        {
            if (data == null) throw new ArgumentNullException("data");
            _data = data;
            Position = 0;
        }

        /// <summary>
        /// Liest 'length' Bytes als string im angegebene Encoding.
        /// </summary>
        public String ReadString(Int32 length, Encoding encoding = null)
        {
            EnsureAvailable(length);
            if (encoding == null) encoding = Encoding.ASCII;

            String s = encoding.GetString(_data, Position, length);
            Position += length;
            return s;
        }

        /// <summary>
        /// Liest eine Ganzzahl aus 'lengthBytes' Bytes (1..4). littleEndian=false erzwingt Big-Endian.
        /// </summary>
        public UInt32 ReadUInt(Int32 lengthBytes, Boolean littleEndian = true)
        {
            if (lengthBytes < 1 || lengthBytes > 4) throw new ArgumentOutOfRangeException("lengthBytes", "Erlaubt sind 1..4 Bytes.");
            EnsureAvailable(lengthBytes);

            UInt32 value = 0;
            // Little-endian puts the first byte lowest, so bytes 34 12 give 0x1234. Big-endian
            // shifts earlier bytes up, so bytes 12 34 also give 0x1234.
            if (littleEndian)
            {
                for (Int32 i = 0; i < lengthBytes; i++)
                {
                    value |= ((UInt32)_data[Position + i]) << (8 * i);
                }
            }
            else
            {
                for (Int32 i = 0; i < lengthBytes; i++)
                {
                    value = (value << 8) | _data[Position + i];
                }
            }

            Position += lengthBytes;
            return value;
        }

        /// <summary>
        /// Liest eine vorzeichenlose Ganzzahl als Int (max. 2^31-1 Bytes semantisch).
        /// </summary>
        public Int32 ReadInt(Int32 lengthBytes, Boolean littleEndian = true)
        {
            // The unchecked cast keeps the bits, so a 4-byte 0xFFFFFFFF reads as -1; widths of 1
            // to 3 bytes always give non-negative results.
            return unchecked((Int32)ReadUInt(lengthBytes, littleEndian));
        }

        /// <summary>
        /// Liest 'length' Bytes als Byte-Array.
        /// </summary>
        public Byte[] ReadBytes(Int32 length)
        {
            EnsureAvailable(length);
            var result = new Byte[length];
            Buffer.BlockCopy(_data, Position, result, 0, length);
            Position += length;
            return result;
        }

        private void EnsureAvailable(Int32 length)
        {
            // A failed check throws before Position moves, so the reader's state is unchanged.
            if (length < 0) throw new ArgumentOutOfRangeException("length");
            if (Remaining < length) throw new InvalidOperationException(String.Format("Nicht genug Daten: benötigt {0}, vorhanden {1}.", length, Remaining));
        }
    }

    /// <summary>
    /// Writer für binäre Protokolle: erweiterbarer Puffer, ASCII, Little/Big-Endian.
    /// </summary>
    public sealed class ByteWriter
    {
        private Byte[] _buffer;
        public Int32 Position { get; private set; }
        /// <summary>
        /// Length is the write cursor, not the buffer size. With the existing-buffer constructor
        /// and startIndex 5, the first five caller bytes count as written and appear in ToArray.
        /// </summary>
        public Int32 Length { get { return Position; } }

        public ByteWriter(Int32 initialCapacity = 64)
        {
            if (initialCapacity < 0) throw new ArgumentOutOfRangeException("initialCapacity");
            _buffer = new Byte[initialCapacity];
            Position = 0;
        }

        public ByteWriter(Byte[] existingBuffer, Int32 startIndex = 0)
        {
            if (existingBuffer == null) throw new ArgumentNullException("existingBuffer");
            if (startIndex < 0 || startIndex > existingBuffer.Length) throw new ArgumentOutOfRangeException("startIndex");
            // Writes land in the caller's array until growth is needed. Array.Resize then switches
            // to a new array, and later writes no longer reach the original.
            _buffer = existingBuffer;
            Position = startIndex;
        }

        public void WriteByte(Byte value)
        {
            EnsureCapacity(1);
            _buffer[Position++] = value;
        }

        public void WriteBytes(Byte[] data)
        {
            if (data == null) throw new ArgumentNullException("data");
            EnsureCapacity(data.Length);
            Buffer.BlockCopy(data, 0, _buffer, Position, data.Length);
            Position += data.Length;
        }

        /// <summary>
        /// Schreibt 'value' als String mit exakt 'length' Bytes (Padding \0).
        /// </summary>
        public void WriteString(String value, Int32 length, Encoding encoding = null)
        {
            if (value == null) throw new ArgumentNullException("value");
            if (length < 0) throw new ArgumentOutOfRangeException("length");
            if (encoding == null) encoding = Encoding.ASCII;

            Byte[] raw = encoding.GetBytes(value);
            EnsureCapacity(length);

            // Encoded text longer than length is cut, and shorter text is padded with zero bytes,
            // so "AB" at length 4 writes 41 42 00 00. The cut counts bytes, so with a multi-byte
            // encoding a character can be split.
            Int32 toCopy = raw.Length < length ? raw.Length : length;
            if (toCopy > 0) Buffer.BlockCopy(raw, 0, _buffer, Position, toCopy);

            for (Int32 i = toCopy; i < length; i++) _buffer[Position + i] = 0;

            Position += length;
        }

        /// <summary>
        /// Schreibt eine vorzeichenlose Ganzzahl mit fester Breite (1..4 Bytes), wahlweise Endianness.
        /// </summary>
        public void WriteUInt(UInt32 value, Int32 lengthBytes, Boolean littleEndian = true)
        {
            if (lengthBytes < 1 || lengthBytes > 4) throw new ArgumentOutOfRangeException("lengthBytes", "Erlaubt sind 1..4 Bytes.");
            EnsureCapacity(lengthBytes);

            if (littleEndian)
            {
                for (Int32 i = 0; i < lengthBytes; i++) _buffer[Position + i] = (Byte)((value >> (8 * i)) & 0xFF);
            }
            else
            {
                // Big-endian writes the highest kept byte first. Bits above lengthBytes are
                // dropped, so 0x1234 at width 1 writes only 34.
                for (Int32 i = 0; i < lengthBytes; i++) _buffer[Position + i] = (Byte)((value >> (8 * (lengthBytes - 1 - i))) & 0xFF);
            }
            Position += lengthBytes;
        }

        public void WriteInt(Int32 value, Int32 lengthBytes, Boolean littleEndian = true)
        {
            // Negative values keep their two's-complement bits, so -1 at width 2 writes FF FF.
            WriteUInt(unchecked((UInt32)value), lengthBytes, littleEndian);
        }

        /// <summary>
        /// Liefert den realen Nutzinhalt (ohne freie Pufferkapazität).
        /// </summary>
        public Byte[] ToArray()
        {
            var result = new Byte[Position];
            if (Position > 0) Buffer.BlockCopy(_buffer, 0, result, 0, Position);
            return result;
        }

        /// <summary>
        /// Zugriff auf den Rohpuffer (wachsend, enthält evtl. nicht-genullte freie Kapazität).
        /// Verwende vorrangig ToArray().
        /// </summary>
        public Byte[] GetBufferUnsafe() { return _buffer; }

        private void EnsureCapacity(Int32 additionalBytes)
        {
            if (additionalBytes < 0) throw new ArgumentOutOfRangeException("additionalBytes");
            Int32 needed = Position + additionalBytes;
            if (needed <= _buffer.Length) return;

            // Growth doubles from the current size, or from 64 for an empty buffer. A 64-byte
            // buffer needing 130 bytes goes to 128 and then 256.
            Int32 newSize = _buffer.Length == 0 ? 64 : _buffer.Length;
            while (newSize < needed) newSize *= 2;

            Array.Resize(ref _buffer, newSize);
        }
    }
}
