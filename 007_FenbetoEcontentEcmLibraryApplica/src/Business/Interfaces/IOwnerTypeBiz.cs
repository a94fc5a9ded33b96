/*
 * Declares one lookup filtered by optional id, name and alias.
 */
namespace Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces
{
	public interface IOwnerTypeBiz
	{
		TResult Get<TResult>(TResult result, int? id, string name, string alias);
	}
}
