/*
 * Opens a read stream on a file named relative to the Loader_Directory setting; a missing file
 * makes OpenRead throw.
 */
namespace ZalvaRen.CimeraLoader.Server
{
    public class FileDownloadServer : IDownloadFiles
    {
        public global::System.IO.Stream DownloadFile(string rzRelativePath)
        {
            return global::System.IO.File.OpenRead(global::System.IO.Path.Combine(global::System.Configuration.ConfigurationManager.AppSettings["Loader_Directory"], rzRelativePath));
        }
    }
}
