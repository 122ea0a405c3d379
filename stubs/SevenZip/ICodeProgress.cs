// Stand-in for the 7-Zip LZMA SDK's C# API (SevenZip.ICodeProgress): the coders below report
// their progress through it.
namespace SevenZip
{
    public interface ICodeProgress
    {
        void SetProgress(long inSize, long outSize);
    }
}
