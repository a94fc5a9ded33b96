/*
 * Names four error correction levels, with H at 0 followed by L, M and Q.
 */
namespace Fenbeto.Econtent.Ecm.Library.Capture
{
    public enum ErrorCorrectionLevel
    {
        H = 0,
        L = 1,
        M = 2,
        Q = 3,
    }
}
