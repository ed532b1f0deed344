// Stand-in: .NET Framework's FileStream is not IAsyncDisposable, so `await using FileStream`
// does not compile. Declared in the namespace of the file that uses it, this subclass wins
// the name lookup; DisposeAsync disposes synchronously.
namespace SyneRex.Updates
{
    internal sealed class FileStream : System.IO.FileStream, IAsyncDisposable
    {
        public FileStream(string path, FileMode mode, FileAccess access, FileShare share, int bufferSize, FileOptions options)
            : base(path, mode, access, share, bufferSize, options)
        {
        }

        public ValueTask DisposeAsync()
        {
            Dispose();
            return default;
        }
    }
}
