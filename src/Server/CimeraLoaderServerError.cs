/*
 * Builds the service's fixed messages as new CimeraError values. CLS001 and CLS002 describe
 * failures with nonzero codes, while CLS003 and CLS004 describe a normal start with code 0.
 */
using ZalvaRen.CimeraLoader.Common;

namespace ZalvaRen.CimeraLoader.Server
{
    public static class CimeraLoaderServerError
    {
        public static CimeraError CLS001(global::System.Exception rzException)
        {
            // The full exception text, stack trace included, goes into Diagnostics, while the
            // message text keeps only the exception's Message.
            return new CimeraError("CLS001", 12, "Unexpected error in the service's start or stop: " + rzException.Message, rzException.ToString());
        }

        public static CimeraError CLS002(string rzDirectory)
        {
            return new CimeraError("CLS002", 8, "The Loader_Directory folder does not exist: " + rzDirectory);
        }

        public static CimeraError CLS003(int rzPort, string rzDirectory)
        {
            return new CimeraError("CLS003", 0, "The loader server listens on port " + rzPort + " and hands out the files of " + rzDirectory);
        }

        public static CimeraError CLS004()
        {
            return new CimeraError("CLS004", 0, "The start procedure has ended");
        }
    }
}
