// Stand-in for Android.OS and Java.IO of the Android platform, which these machines can't have:
// only the members that the game's Android start calls. The device's public folders are folders
// of this machine's user.
using System.IO;

namespace Android.OS
{
    public class Bundle
    {
    }

    public static class Environment
    {
        public static readonly string DirectoryDocuments = "Documents";

        /// <summary>The public folder of that type, created when missing.</summary>
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            string home = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData, System.Environment.SpecialFolderOption.Create);
            return new Java.IO.File(Directory.CreateDirectory(Path.Combine(home, "Android", type)).FullName);
        }
    }
}

namespace Java.IO
{
    public class File
    {
        private readonly string path;

        public File(string path) => this.path = path;

        public override string ToString() => path;
    }
}
