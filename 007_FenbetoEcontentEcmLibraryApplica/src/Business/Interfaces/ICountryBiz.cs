/*
 * Declares one country lookup whose output type follows the caller's result argument.
 */
namespace Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces
{
	public interface ICountryBiz
	{
		TResult Get<TResult>(TResult result);
	}
}
