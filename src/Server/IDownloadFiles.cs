/*
 * WCF contract for fetching one file's bytes as a stream by relative path.
 */
namespace ZalvaRen.CimeraLoader.Server
{
    [global::System.ServiceModel.ServiceContract()]
    public interface IDownloadFiles
    {
        [global::System.ServiceModel.OperationContract()]
        global::System.IO.Stream DownloadFile(string rzRelativePath);
    }
}
