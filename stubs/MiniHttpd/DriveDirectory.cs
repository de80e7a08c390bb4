// Stand-in for the MiniHttpd library: the folder that HttpWebServer serves.
namespace MiniHttpd
{
    public class DriveDirectory
    {
        public DriveDirectory(string i_sPath)
        {
            Path = i_sPath;
        }

        public string Path { get; private set; }
    }
}
