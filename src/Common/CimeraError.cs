/*
 * Holds one service message as an identifier, a return code, a text and optional diagnostics;
 * ToString yields only the identifier and the text.
 */
namespace ZalvaRen.CimeraLoader.Common
{
    public class CimeraError
    {
        private readonly string mzId;
        private readonly string mzText;

        /// <summary>
        /// Diagnostics stays empty unless a detail is passed.
        /// </summary>
        public CimeraError(string rzId, int rzRC, string rzText, string rzDiagnostics = "")
        {
            mzId = rzId;
            RC = rzRC;
            mzText = rzText;
            Diagnostics = rzDiagnostics;
        }

        public int RC { get; }

        public string Diagnostics { get; }

        public override string ToString()
        {
            return mzId + " " + mzText;
        }
    }
}
