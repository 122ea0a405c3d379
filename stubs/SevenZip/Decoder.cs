// Stand-in for the 7-Zip LZMA SDK's C# API (SevenZip.Compression.LZMA.Decoder), handing the
// work on to SharpCompress's LZMA decoder, which has the same calls.
using System.IO;

namespace SevenZip.Compression.LZMA
{
    public class Decoder
    {
        private SharpCompress.Compressors.LZMA.Decoder decoder = new SharpCompress.Compressors.LZMA.Decoder();

        /// <summary>
        /// Passes the coder's own progress calls on to the SDK-style progress object.
        /// </summary>
        private class Progress : SharpCompress.Compressors.LZMA.ICodeProgress
        {
            public ICodeProgress target;
            public void SetProgress(long inSize, long outSize) { target.SetProgress(inSize, outSize); }
        }

        public void SetDecoderProperties(byte[] properties)
        {
            decoder.SetDecoderProperties(properties);
        }

        /// <summary>
        /// Decodes outSize bytes (the whole stream when outSize is -1, which needs an end marker).
        /// inSize is not a limit, as in the SDK. progress ends with the real sizes.
        /// </summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            long inStart = inStream.CanSeek ? inStream.Position : 0;
            long outStart = outStream.CanSeek ? outStream.Position : 0;
            if (outSize != 0)
                decoder.Code(inStream, outStream, inSize, outSize, progress == null ? null : new Progress { target = progress });
            if (progress != null)
                progress.SetProgress(inStream.CanSeek ? inStream.Position - inStart : -1, outStream.CanSeek ? outStream.Position - outStart : -1);
        }
    }
}
