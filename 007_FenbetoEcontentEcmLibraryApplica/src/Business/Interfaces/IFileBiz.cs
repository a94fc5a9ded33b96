/*
 * Declares file lookups, a user profile-image lookup that returns a string, and three Save
 * overloads.
 */
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using System.IO;

namespace Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces
{
	public interface IFileBiz
	{
		TResult Get<TResult>(TResult result, int id);
		string GetUserImageProfile(int userId);
		/// <summary>
		/// The Save overloads differ only in how content arrives: byte array, Stream or raw string.
		/// Each returns an int.
		/// </summary>
		int Save(int? id, string name, string fileName, string alias, byte[] data, string userLogin);
		int Save(int? id, string name, string fileName, string alias, Stream inputStream, string userLogin);
		int Save(int? id, string name, string fileName, string alias, string rawData, string userLogin);
	}
}
