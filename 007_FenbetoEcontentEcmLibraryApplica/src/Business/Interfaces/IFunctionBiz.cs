/*
 * Declares one lookup whose output type follows the caller's result argument.
 */
using Fenbeto.Econtent.Ecm.Library.Application.Entities;

namespace Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces
{
	public interface IFunctionBiz
	{
		TResult Get<TResult>(TResult result);
	}
}
