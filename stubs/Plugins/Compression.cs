// Stand-in for Unity.IO.Compression, a Unity port of System.IO.Compression: GZipStream and CompressionMode for
// NetworkController, and DeflateInput/OutputBuffer as called by src/Unity/IO/Compression/CopyEncoder.cs.
using System;
using System.IO;

namespace Unity.IO.Compression
{
    public enum CompressionMode { Decompress, Compress }

    /// <summary>A gzip stream; hands on to System.IO.Compression.GZipStream.</summary>
    public class GZipStream : Stream
    {
        private readonly System.IO.Compression.GZipStream inner;

        public GZipStream(Stream stream, CompressionMode mode)
        {
            this.inner = new System.IO.Compression.GZipStream(stream, mode == CompressionMode.Compress ? System.IO.Compression.CompressionMode.Compress : System.IO.Compression.CompressionMode.Decompress);
        }

        public override bool CanRead { get { return this.inner.CanRead; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return this.inner.CanWrite; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public override void Flush() { this.inner.Flush(); }
        public override int Read(byte[] buffer, int offset, int count) { return this.inner.Read(buffer, offset, count); }
        public override void Write(byte[] buffer, int offset, int count) { this.inner.Write(buffer, offset, count); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) this.inner.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>The bytes still to be deflated: Count bytes of Buffer from StartIndex on.</summary>
    public class DeflateInput
    {
        public byte[] Buffer { get; set; }
        public int Count { get; set; }
        public int StartIndex { get; set; }

        public void ConsumeBytes(int n)
        {
            this.StartIndex += n;
            this.Count -= n;
        }
    }

    /// <summary>Deflate output: bits are packed LSB-first into a byte array.</summary>
    public class OutputBuffer
    {
        private readonly byte[] bytes;
        private int pos;
        private uint bitBuf;
        private int bitCount;

        public OutputBuffer(byte[] output) { this.bytes = output; }

        public int FreeBytes { get { return this.bytes.Length - this.pos; } }
        public int BitsInBuffer { get { return this.bitCount; } }

        /// <summary>Appends the low n bits of bits (n up to 16).</summary>
        public void WriteBits(int n, uint bits)
        {
            this.bitBuf |= (bits & ((1u << n) - 1)) << this.bitCount;
            this.bitCount += n;
            while (this.bitCount >= 8)
            {
                this.bytes[this.pos++] = (byte)this.bitBuf;
                this.bitBuf >>= 8;
                this.bitCount -= 8;
            }
        }

        /// <summary>Pads the pending bits with zeros up to a byte boundary.</summary>
        public void FlushBits()
        {
            if (this.bitCount > 0) WriteBits(8 - this.bitCount, 0);
        }

        /// <summary>Writes a 16-bit value, low byte first.</summary>
        public void WriteUInt16(ushort value) { WriteBits(16, value); }

        public void WriteBytes(byte[] source, int offset, int count)
        {
            if (this.bitCount == 0)
            {
                Array.Copy(source, offset, this.bytes, this.pos, count);
                this.pos += count;
            }
            else
            {
                for (int i = 0; i < count; i++) WriteBits(8, source[offset + i]);
            }
        }
    }
}
