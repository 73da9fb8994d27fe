// Stand-in for Java.IO (Mono.Android): File over the host's file system and the FileDescriptor that
// asset descriptors hand to the media player.
namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string pathname)
        {
            Path = pathname;
        }

        internal string Path { get; }

        public bool Exists()
        {
            return System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);
        }

        public override string ToString()
        {
            return Path;
        }
    }

    public sealed class FileDescriptor : Java.Lang.Object
    {
        internal FileDescriptor(string path)
        {
            Path = path;
        }

        // The open file this descriptor stands for.
        internal string Path { get; }
    }
}
