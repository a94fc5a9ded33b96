/*
 * Casts x to T, with typeHolder used only to let T be inferred.
 */
namespace Fenbeto.Econtent.Ecm.Library.Helper
{
    public class GeneralHelper
    {
        public static T Cast<T>(T typeHolder, object x) => (T)x;
    }
}
