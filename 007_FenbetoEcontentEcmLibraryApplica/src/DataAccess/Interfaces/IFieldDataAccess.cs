using System.Data;
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using Fenbeto.Econtent.Ecm.Library.Application.Enumerators;

namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces
{
    /// <summary>
    /// Field access for one application; rows come back as DataTable and saves take plain values,
    /// not entities.
    /// </summary>
    public interface IFieldDataAccess
    {
        /// <summary>
        /// Every column is a separate argument, so a new field column changes this signature and
        /// every implementation. saveMask and ignoreSymbols are plain bools and must always be
        /// given.
        /// </summary>
        void Save(int? id, int? pickListId, int applicationId, string name, string alias, string description, short dataType,
            int order, int? length, bool? zoomActived, int? positionLeft, int? positionRight, int? positionTop, int? positionBottom, string serializeFile, 
            int? fieldPrecision, int? scale, string mask, bool saveMask, int? width, int? comparisonOperator, bool ignoreSymbols);

        /// <summary>
        /// Método responsável por salvar uma collection de campos
        /// </summary>
        void Save(FieldCollection fields, int applicationId);

        /// <summary>
        /// resultType picks Basic or Recognize rows. Common has the same value as Basic, so the two
        /// cannot be told apart here.
        /// </summary>
        DataTable Get(int? id, string name, int? applicationId, FieldType resultType);

        /// <summary>
        /// Método responsável por retornar os campos a partir de determinada aplicação
        /// </summary>
        /// <returns>Conjunto de campos referente a uma aplicação</returns>
        DataTable GetByApplication(int applicationId, IFenbetoConnection connection);

        DataTable GetFieldAndHasValue(int applicationId);

        void Remove(int id);

        DataTable GetTableStructure(string applicationCode, string tableSuffix);
    }
}
