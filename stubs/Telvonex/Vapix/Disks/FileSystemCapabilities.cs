// Stand-in for the maker's library Telvonex.Vapix: a file system a device's disk can be formatted to and used with.
namespace Telvonex.Vapix.Disks
{
    public class FileSystemCapabilities
    {
        public FileSystemCapabilities(DiskFileSystem fileSystem)
        {
            FileSystem = fileSystem;
        }

        public DiskFileSystem FileSystem { get; private set; }
    }
}
