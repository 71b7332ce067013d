/*
 * WCF contract for listing loader files, and the data contract that carries each file's relative
 * path, size in bytes and last write time in UTC.
 */
namespace ZalvaRen.CimeraLoader.Server
{
    [global::System.ServiceModel.ServiceContract()]
    public interface ILoaderServer
    {
        [global::System.ServiceModel.OperationContract()]
        global::System.Collections.Generic.List<LoaderFile> ListFiles();
    }

    [global::System.Runtime.Serialization.DataContract()]
    public class LoaderFile
    {
        /// <summary>
        /// LoaderServer fills this with the platform's directory separator between folders.
        /// </summary>
        [global::System.Runtime.Serialization.DataMember()]
        public string RelativePath { get; set; }

        [global::System.Runtime.Serialization.DataMember()]
        public long Size { get; set; }

        [global::System.Runtime.Serialization.DataMember()]
        public global::System.DateTime LastWriteTimeUtc { get; set; }
    }
}
