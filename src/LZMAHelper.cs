/*
 * Compresses one file into another with the SevenZip LZMA encoder and restores it with the
 * decoder. The compressed file starts with a header of the encoder's properties, then the
 * uncompressed length as 8 bytes. Both methods report progress through the given CodeProgress.
 */
using UnityEngine;
using SevenZip.Compression.LZMA;
using System.IO;

public class LZMAHelper
{
    public LZMAHelper()
    {
    }

    public static void Compress(string inpath, string outpath, CodeProgress progress)
    {
        Encoder encoder = new Encoder();

        FileStream inStream = new FileStream(inpath, FileMode.Open);
        FileStream outStream = new FileStream(outpath, FileMode.Create);

        encoder.WriteCoderProperties(outStream);
        // BitConverter writes in the machine's byte order, and DeCompress reads the value back
        // with ToInt64.
        outStream.Write(System.BitConverter.GetBytes(inStream.Length), 0, 8);

        encoder.Code(inStream, outStream, inStream.Length, -1, progress);

        outStream.Flush();
        outStream.Close();
        inStream.Close();
    }

    public static void DeCompress(string inpath, string outpath, CodeProgress progress)
    {
        Decoder decoder = new Decoder();

        using FileStream inStream = new FileStream(inpath, FileMode.Open);
        using FileStream outStream = new FileStream(outpath, FileMode.Create);

        // This size must match what WriteCoderProperties wrote at the start of the compressed
        // file; the next 8 bytes hold the original length.
        int propertiesSize = 5;
        byte[] properties = new byte[propertiesSize];
        inStream.Read(properties, 0, properties.Length);

        byte[] fileLengthBytes = new byte[8];
        inStream.Read(fileLengthBytes, 0, 8);
        long fileLength = System.BitConverter.ToInt64(fileLengthBytes, 0);

        decoder.SetDecoderProperties(properties);
        // fileLength from the header tells the decoder how many output bytes to produce.
        decoder.Code(inStream, outStream, inStream.Length, fileLength, progress);

        outStream.Flush();
        outStream.Close();
        inStream.Close();
    }
}
