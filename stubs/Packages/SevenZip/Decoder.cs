// Stand-in for the LZMA SDK's decoder (SevenZip.Compression.LZMA.Decoder), handing the work on to
// SharpCompress's LzmaStream and reporting progress through ICodeProgress.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip
{
    public interface ICodeProgress
    {
        void SetProgress(long inSize, long outSize);
    }
}

namespace SevenZip.Compression.LZMA
{
    public class Decoder
    {
        byte[] m_properties;

        /// <summary>Takes the 5 property bytes of an LZMA header.</summary>
        public void SetDecoderProperties(byte[] properties)
        {
            if (properties == null || properties.Length < 5) throw new ArgumentException("LZMA properties need 5 bytes");
            m_properties = (byte[])properties.Clone();
        }

        /// <summary>Decodes <paramref name="outSize"/> bytes (all of the stream when negative) from the input.</summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            if (m_properties == null) throw new InvalidOperationException("SetDecoderProperties first");
            long start = inStream.Position;
            // Not disposed: disposing the LzmaStream would close the caller's input stream. inSize is only a hint
            // (callers pass the whole file's length, header included): the decoder reads what it needs.
            LzmaStream lzma = new LzmaStream(m_properties, inStream, -1, outSize);
            {
                byte[] buffer = new byte[81920];
                long written = 0;
                while (outSize < 0 || written < outSize)
                {
                    int want = outSize < 0 ? buffer.Length : (int)Math.Min(buffer.Length, outSize - written);
                    int n = lzma.Read(buffer, 0, want);
                    if (n <= 0) break;
                    outStream.Write(buffer, 0, n);
                    written += n;
                    progress?.SetProgress(inStream.Position - start, written);
                }
                if (outSize >= 0 && written < outSize) throw new IOException("LZMA data ended early");
            }
        }
    }
}
