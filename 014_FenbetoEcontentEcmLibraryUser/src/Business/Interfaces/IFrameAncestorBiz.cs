/*
 * Declares adding a URL with an optional audience id, and listing all.
 */
namespace Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces
{
    public interface IFrameAncestorBiz
    {
        void Add(string url, int? jwtAudienceId);
        TResult GetAll<TResult>(TResult result);
    }
}
