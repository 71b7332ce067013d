/*
 * Lists every file under the Loader_Directory setting, searching subfolders too, as LoaderFile
 * entries; a missing folder makes GetFiles throw.
 */
namespace ZalvaRen.CimeraLoader.Server
{
    public class LoaderServer : ILoaderServer
    {
        public global::System.Collections.Generic.List<LoaderFile> ListFiles()
        {
            var lRoot = new global::System.IO.DirectoryInfo(global::System.Configuration.ConfigurationManager.AppSettings["Loader_Directory"]);
            var lFiles = new global::System.Collections.Generic.List<LoaderFile>();
            foreach (var lFile in lRoot.GetFiles("*", global::System.IO.SearchOption.AllDirectories))
            {
                // RelativePath cuts the root's full path off the front, then the leading
                // separator: root /tmp/x and file /tmp/x/sub/b.bin give sub/b.bin.
                lFiles.Add(new LoaderFile
                {
                    RelativePath = lFile.FullName.Substring(lRoot.FullName.Length).TrimStart(global::System.IO.Path.DirectorySeparatorChar),
                    Size = lFile.Length,
                    LastWriteTimeUtc = lFile.LastWriteTimeUtc
                });
            }

            return lFiles;
        }
    }
}
