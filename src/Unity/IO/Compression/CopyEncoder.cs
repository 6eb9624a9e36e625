/*
 * Writes a DEFLATE stored (uncompressed) block: a 3-bit header, LEN and its one's complement NLEN,
 * then the raw input bytes copied straight into the output buffer.
 */
using System.Diagnostics.Contracts;
using System.Runtime.CompilerServices;
using System.Security;
using System;

namespace Unity.IO.Compression {
     internal class CopyEncoder {
        private const int PaddingSize = 5;
        private const int MaxUncompressedBlockSize = 65536;

        public CopyEncoder() {
        }

        /// <summary>
        /// This method takes input stream and output it directly to DeflateStream
        /// </summary>
        /// <param name="input">Input stream to read data from</param>
        /// <param name="output">Output stream to write compressed data to</param>
        public void GetBlock(DeflateInput input, OutputBuffer output, bool isFinal) {
            int bytesToWrite = 0;
            if (input != null) {
                // The data is limited by the free space left after the padding and any pending
                // bits; the padding leaves room for the header and the four LEN/NLEN bytes.
                bytesToWrite = Math.Min(input.Count, output.FreeBytes - PaddingSize - output.BitsInBuffer);

                // Caps the data at 65531 bytes so a block never exceeds the 64 KiB limit.
                if (bytesToWrite > MaxUncompressedBlockSize - PaddingSize) {
                    bytesToWrite = MaxUncompressedBlockSize - PaddingSize;
                }
            }
            if (isFinal) {
                // BFINAL is the low bit; BTYPE 00 selects a stored block.
                output.WriteBits(3, 0x01);
            } else {
                output.WriteBits(3, 0x00);
            }
            // Stored-block lengths must begin on a byte boundary, so the header bits are flushed
            // first.
            output.FlushBits(); // Flush block header

            WriteLenNLen((ushort)bytesToWrite, output);
            // With null input an empty block is written, with LEN 0 and NLEN 0xFFFF.
            if (input != null && bytesToWrite > 0) {
                output.WriteBytes(input.Buffer, input.StartIndex, bytesToWrite);
                input.ConsumeBytes(bytesToWrite);
            }
        }

        private void WriteLenNLen(ushort len, OutputBuffer output) {
            output.WriteUInt16(len);
            // NLEN lets a decoder check LEN; e.g. a LEN of 10 (0x000A) gives 0xFFF5.
            ushort notLen = (ushort)~len;
            output.WriteUInt16(notLen);
        }
    }
}
