/*
 * Declares business operations on an application's fields: lookup by id or name, per-application
 * listing with or without a shared connection, table-structure reads, removal, and saving one
 * field or a collection.
 */
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces
{
	public interface IFieldBiz
	{
		TResult Get<TResult>(TResult result, int id);
		TResult Get<TResult>(TResult result, string name);
		TResult GetByApplication<TResult>(TResult result, int applicationId);
		TResult GetByApplication<TResult>(TResult result, int applicationId, IFenbetoConnection connection);
		TResult GetFieldAndHasValue<TResult>(TResult result, int applicationId);
		DataTable GetTableStructure(string applicationCode, string tableSuffix);
		void Remove(int id);
		/// <summary>
		/// Most layout and format values are nullable. pickListId is nullable too, but dataType (a
		/// short), order and the strings must always be supplied.
		/// </summary>
		void Save(int? pickListId, int applicationId, string description, string name, string alias, short dataType, int order, int? length, bool? zoomActived, int? positionLeft, int? positionRight, int? positionTop, int? positionBottom, string serializeFile, int? fieldPrecision, int? scale, string mask, bool saveMask, int? width, int? comparisonOperator, bool ignoreSymbols);
		void SaveCollection(FieldCollection fields, int applicationId);
	}
}
