/*
 * Gathers CimeraError messages in a get-only list that starts out empty.
 */
namespace ZalvaRen.CimeraLoader.Common
{
    public class ErrorInfo
    {
        public global::System.Collections.Generic.List<CimeraError> Errors { get; } = new global::System.Collections.Generic.List<CimeraError>();
    }
}
