// Stand-in for the 7-Zip LZMA SDK's C# API (SevenZip.Compression.LZMA.Encoder), handing the
// work on to SharpCompress's LzmaStream. Only the calls LZMAHelper makes are here.
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
    public class Encoder
    {
        // No end marker: the reader is given the length, as LZMAHelper writes it in its header.
        private LzmaEncoderProperties props = new LzmaEncoderProperties(false, 1 << 22);

        /// <summary>
        /// The 5 property bytes (lc/lp/pb byte, then the dictionary size, little-endian).
        /// </summary>
        public void WriteCoderProperties(Stream outStream)
        {
            using (LzmaStream s = new LzmaStream(props, false, Stream.Null))
            {
                outStream.Write(s.Properties, 0, s.Properties.Length);
            }
        }

        /// <summary>
        /// Encodes the rest of inStream (raw LZMA, no header). As in the SDK, inSize and outSize
        /// do not limit anything; progress gets the bytes read and written after each block.
        /// </summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            long inTotal = 0;
            long outStart = outStream.CanSeek ? outStream.Position : 0;
            byte[] buffer = new byte[1 << 16];
            using (LzmaStream s = new LzmaStream(props, false, outStream))
            {
                int n;
                while ((n = inStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    s.Write(buffer, 0, n);
                    inTotal += n;
                    if (progress != null)
                        progress.SetProgress(inTotal, outStream.CanSeek ? outStream.Position - outStart : -1);
                }
            }
            // Once more with the final output size, now that the coder has flushed.
            if (progress != null)
                progress.SetProgress(inTotal, outStream.CanSeek ? outStream.Position - outStart : -1);
        }
    }
}
