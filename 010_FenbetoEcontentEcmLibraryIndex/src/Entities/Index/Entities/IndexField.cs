/*
 * Builds, field by field, the SQL text for an application's index data table and its procedures.
 * Each Add call stores an IndexFieldEntity and appends a fragment to many StringBuilders: column
 * definitions, procedure parameters, select, insert and update lists, static and dynamic WHERE
 * clauses, sort cases and picklist joins. The constructor sets the templates once from the
 * connection's provider, with @p names for SQL Server and p names otherwise. MakeFields turns a
 * numeric data type into database type text through IIndexDataAccess.GetDbType. AlterTable
 * compares the collected fields with the existing {code}_DATA table and returns a rename, ALTER
 * COLUMN and ADD script. The builders only grow, so they hold the text of every field added so
 * far.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Fenbeto.Connection.Builders;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Enums;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;


namespace Fenbeto.Econtent.Ecm.Library.Index.Entities.Index.Entities
{
    /// <summary>
    /// Derives from Collection&lt;IndexFieldEntity&gt;, and Add here is an overload with more
    /// parameters. The base Add(item) only stores the entity and appends no SQL.
    /// </summary>
    public class IndexFieldCollection : System.Collections.ObjectModel.Collection<IndexFieldEntity>
    {
        #region Templates Mask Variables
        /// <summary>
        /// Templates filled by the constructor. For the ones passed to MakeFields, {0} is the field
        /// name, {1} the database type text, {2} the size suffix and {3} the null text, which
        /// MakeFields always sets empty.
        /// </summary>
        private string FormatCreateTable;
        private string FormatProcParameters;
        private string FormatMultiProcParameters;
        private string FormatSelect;
        private string FormatInsertTo;
        private string FormatBoolNameFields;
        private string FormatInsertValues;
        private string TunningFormat;
        private string TunningMultiFormat;
        private string FormatWhereData;
        private string FormatDinamicWhereData;
        private string FormatMultiDinamicWhereData;
        private string FormatDinamicWhereBetweenData;
        private string FormatDinamicWhereBetween;
        private string FormatDinamicInputData;
        private string FormatDinamicSetInputData;
        private string FormatWhereBetweenData;
        private string FormatWhereBetween;
        private string FormatMultiWhere;
        private string TuningWhereData;
        private string TuningWhereBetweenDate;
        private string TuningWhereBetween;
        private string TuningMulti;
        private string FormatParmDefinition;
        private string FormatParmDefinitionMulti;
        
        private string FormatUpdateSet;
        private string FormatSort;
        private string FormatNewColumnHeader;
        private string FormatNewColumnCommand;
        private string FormatNewColumn;
        private string FormatRenameColumnHeader;
        private string FormatRenameColumn;
        private string FormatAlterColumnHeader;
        private string FormatAlterColumn;
        private string FormatGo; 

        
        #endregion  

        /// <summary>
        /// Returns a new List copied from the items on each read, so changes to it do not alter the
        /// collection.
        /// </summary>
        public IList<IndexFieldEntity> All { get { return Items.ToList(); } }
 
        public DataProvider DtProvider { get; private set; }
        
        public StringBuilder CreateTable { get; private set; }
        public StringBuilder ProcParameters { get; private set; }
        public StringBuilder TuningProcParameters { get; private set; }
        public StringBuilder ParmDefinition { get; private set; }
        public StringBuilder InsertTo { get; private set; }
        public StringBuilder SelectNameFields { get; private set; } 
        public StringBuilder InsertValues { get; private set; }
        public StringBuilder WhereData { get; private set; }
        public StringBuilder DinamicWhereData { get; private set; }
        public StringBuilder DinamicInputData { get; private set; }
        public StringBuilder DinamicSetInputData { get; private set; }
        public StringBuilder WhereTuningData { get; private set; }
        public StringBuilder UpdateSet { get; private set; }
        public StringBuilder Sort { get; private set; }
        /// <summary>
        /// Names listed here, matched case-insensitively, are treated by AlterTable as changed even
        /// when the existing column already matches, so they get renamed and added again.
        /// </summary>
        public List<string> AlterColumnName { get; set; }

       
        #region PicList
        private string FormatSortPickList;
        private string FormatJoinOrderPickList;
        public StringBuilder SortPickList { get; private set; }
        public StringBuilder JoinOrderPickList { get; private set; }

        private string FormatJoinPickList;
        public StringBuilder JoinPickList { get; private set; }
        private string FormatJoinSelect;
        #endregion

        /// <summary>
        /// Gera o comando ALTER TABLE
        /// </summary>
        /// <param name="applicationCode"></param>
        /// <returns></returns>
        public StringBuilder AlterTable(string applicationCode, Application.Business.Interfaces.IFieldBiz fieldBiz, DataAccess.Interfaces.IIndexDataAccess indexDataAccess)
        {
            // Compares each field with the existing column of the same name in the {code}_DATA
            // table. A missing column goes to the ADD list. A type change, a shorter length, a
            // nullability change or a name in AlterColumnName renames the old column and adds a
            // new one. A longer length produces an in-place ALTER COLUMN. For example, a field of
            // length 100 over a column with MaxLength 50 yields ALTER COLUMN, while length 20 over
            // the same column yields a rename plus ADD.
            StringBuilder cmd = new StringBuilder();
            DataTable dtTable;
            DataColumn dataColumn;
            ArrayList alterColumn = new ArrayList(), renameColumn = new ArrayList(), alterColumnMore = new ArrayList();

            // For an application code ABC this is ABC_DATA, the table every generated statement
            // targets.
            string defultFullTextName = string.Format("{0}_DATA", applicationCode);

            dtTable = fieldBiz.GetTableStructure(applicationCode, "_DATA");

            foreach (IndexFieldEntity field in this)
            {
                bool resuAlterColumn = false;
                bool resuRenameColumn = false;
                bool resultAlterColumnMore = false;

                
                // The DataColumnCollection indexer returns null for an unknown name, which marks a
                // column that does not exist yet.
                dataColumn = dtTable.Columns[field.Name];
                if (dataColumn == null)
                    resuAlterColumn = true;
                else
                { 
                    string conditionType = indexDataAccess.GetDbType(field.DataType).ToString();
                    // A field whose type maps to DbType.Double is accepted over a column whose CLR
                    // type is Double or Single. Any other type must have the same name as the
                    // column's CLR type, for example DbType.Int32 against Int32.
                    if (string.Equals(conditionType, DbType.Double.ToString(), StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (!string.Equals(DbType.Double.ToString(), dataColumn.DataType.Name, StringComparison.CurrentCultureIgnoreCase))
                        {
                            if (!string.Equals(DbType.Single.ToString(), dataColumn.DataType.Name, StringComparison.CurrentCultureIgnoreCase))
                            {
                                resultAlterColumnMore = true;
                            }
                        }
                    }
                    else
                        resultAlterColumnMore = (!string.Equals(conditionType, dataColumn.DataType.Name, StringComparison.CurrentCultureIgnoreCase)) ? true : resultAlterColumnMore;

                    #region comparando o Tamanho do campo
                   
                    // Sizes are compared only when the column reports a positive MaxLength, so
                    // columns without a length never trigger a length change.
                    if (dataColumn.MaxLength > 0)
                    {
                        resultAlterColumnMore = (field.Length < dataColumn.MaxLength) ? true : resultAlterColumnMore;
                        resuRenameColumn = (field.Length > dataColumn.MaxLength) ? true : resuRenameColumn;

                    }
                    #endregion
                    resultAlterColumnMore = (field.AllowNull != dataColumn.AllowDBNull) ? true : resultAlterColumnMore;
                    // For an existing column, ADD is needed exactly when the column is renamed, so
                    // the new definition takes over the old name.
                    resuAlterColumn = resultAlterColumnMore;

                    if (this.AlterColumnName != null && this.AlterColumnName.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(this.AlterColumnName.Where(x => string.Equals(x, field.Name, StringComparison.CurrentCultureIgnoreCase)).Select(x => x).FirstOrDefault()))
                        {
                            resuAlterColumn = true;
                            resultAlterColumnMore = true;
                        }

                    }

                }

                if (resuAlterColumn)
                {
                    // Added columns are joined with ", " into a single ADD clause.
                    if (alterColumn.Count > 0)
                        alterColumn.Add(", ");

                    alterColumn.Add(this.MakeFields(FormatNewColumn, field.Name, field.DataType, field.Length, field.Precision, field.Scale, field.AllowNull, indexDataAccess));
                }
                if (resultAlterColumnMore)
                    renameColumn.Add(string.Format(FormatRenameColumn, defultFullTextName, field.Name, field.Name + DateTime.Now.ToString("yyyyMMddhhmm")));

                if (resuRenameColumn)
                    alterColumnMore.Add(this.MakeFields(FormatAlterColumn, field.Name, field.DataType, field.Length, field.Precision, field.Scale, field.AllowNull, indexDataAccess));
            }

            #region Renomear Coluna
            // Output order matters. Renames come first so the names are free, then each ALTER
            // COLUMN with its own header and GO, and last one ALTER TABLE Add for every new or
            // rebuilt column. Each rename also drops the column from a full-text index before
            // calling SP_RENAME, and its header template is empty.
            if (renameColumn.Count > 0)
            {
                cmd.Append(string.Format(FormatRenameColumnHeader, defultFullTextName));
                cmd.Append(string.Concat(renameColumn.ToArray()));
            }
            #endregion 

            #region Alter Column More
            foreach (var item in alterColumnMore)
            {
                cmd.AppendFormat(FormatAlterColumnHeader, defultFullTextName);
                cmd.Append(item);
                cmd.Append(FormatGo);
            }
            #endregion 

            #region Alter Column
            if (alterColumn.Count > 0)
            {
                cmd.Append(string.Format(FormatNewColumnHeader, defultFullTextName));
                cmd.Append(string.Format(FormatNewColumnCommand, string.Concat(alterColumn.ToArray())));
                cmd.Append(FormatGo);
            }
            #endregion 

            return cmd;
        }

        /// <summary>
        /// Creates every builder empty and fills the template fields. The Oracle variants use p
        /// names with := defaults. Several dynamic templates are empty strings outside SQL Server,
        /// so those builders stay empty there.
        /// </summary>
        public IndexFieldCollection(IConnectionHelper connectionHelper)
        {
            
            this.DtProvider = connectionHelper.ProviderType;

            this.CreateTable = new StringBuilder();
            this.ProcParameters = new StringBuilder();
            this.InsertTo = new StringBuilder();
            this.SelectNameFields = new StringBuilder();
            this.InsertValues = new StringBuilder();
            this.WhereData = new StringBuilder();
            this.DinamicWhereData = new StringBuilder();
            this.DinamicInputData = new StringBuilder();
            this.DinamicSetInputData = new StringBuilder();
            this.WhereTuningData = new StringBuilder();
            this.UpdateSet = new StringBuilder();
            this.Sort = new StringBuilder();
            this.TuningProcParameters = new StringBuilder();
            this.ParmDefinition = new StringBuilder();
            this.SortPickList = new StringBuilder();
            this.JoinOrderPickList = new StringBuilder();
            this.JoinPickList = new StringBuilder();

            bool DtSql = this.DtProvider == DataProvider.SqlServer;

            #region Templates
            

            FormatCreateTable = "\n {0} {1} {2} {3},";
            FormatProcParameters = DtSql ? "\n @p{0} {1} {2} = NULL," : "\n p{0} {1} {2} := NULL,";
            FormatMultiProcParameters = DtSql ? "\n @p{0} varchar(max) = NULL," : "\n p{0} varchar(max) := NULL,";
            FormatSelect = "\n  APP_DATA.{0},";
            FormatInsertTo = " {0},";
            // Booleans are shown as 'Sim' or 'Não', or as an empty string when NULL, under the
            // original column name.
            FormatBoolNameFields = " CASE WHEN APP_DATA.{0} IS NULL THEN '' ELSE (CASE WHEN APP_DATA.{0} = 1 THEN 'Sim' ELSE 'Não' END) END AS {0},";
            FormatInsertValues = DtSql ? " @p{0}," : " p{0},";
            
            // Tuning templates produce quoted pieces joined with +, so the result is SQL that
            // builds a string at run time; parameters here use the @s prefix on both providers.
            TunningFormat = "\n '@s{0} {1} {2},' + ";
            TunningMultiFormat = "\n '@s{0}  varchar(max),' + ";
            // When ignoreSymbols is set, {2} and {3} wrap the parameter in dbo.fnRemoveSymbols( ).
            // The non-SQL Server form has no such placeholders, so there the flag changes nothing
            // in this clause. A NULL parameter disables the filter.
            FormatWhereData = DtSql ? "\n (APP_DATA.{0} {1} {2}@p{0}{3} OR @p{0} IS NULL) AND" : "(APP_DATA.{0} {1} p{0} OR p{0} IS NULL) AND";
            FormatDinamicWhereData = DtSql ? "\n IF @p{0} IS NOT NULL " +
                                     "\n SET @sqlCommand = @sqlCommand + 'AND (APP_DATA.{0} = @i_p{0}) '" : "";

            // For a field X, @pX = '1,2' appends a filter that APP_DATA.X is IN the comma-split
            // values; with '1' the filter is plain equality.
            FormatMultiDinamicWhereData = DtSql ? "\n IF @p{0} IS NOT NULL " +
                                             "\n   IF CHARINDEX(',', @p{0}) > 0 " +
                                             "\n    SET @sqlCommand = @sqlCommand + 'AND (APP_DATA.{0} IN(SELECT * FROM fnSplit(@i_p{0},'',''))) '  " +
                                             "\n   ELSE " +
                                             "\n    SET @sqlCommand = @sqlCommand + 'AND (APP_DATA.{0} = @i_p{0}) '" : "";

            // Matches the whole day of the given value, from 00:00:00 to 23:59:59; quotes are
            // doubled because the text is appended inside a SQL string literal.
            FormatDinamicWhereBetweenData = DtSql ? "\n IF @p{0} IS NOT NULL " +
                                            "\n SET @sqlCommand = @sqlCommand + 'AND APP_DATA.{0} >= @p{0} + '' 00:00:00'' " +
                                             "AND APP_DATA.{0} <= @p{0} + '' 23:59:59'''" : "";

            FormatDinamicWhereBetween = "\n \n IF @p{0} IS NOT NULL " +
                                  "\n SET @sqlCommand = @sqlCommand + CASE WHEN @p{0} IS NOT NULL THEN " +
                                  "'AND (APP_DATA.{0} = @p{0}) ' ELSE '' END +  " +
                                  "\n CASE WHEN (@p{0}_A IS NOT NULL OR @p{0}_B IS NOT NULL) THEN " +
                                  "\n 'AND (APP_DATA.{0} >= ISNULL(@s{0}_A, @s{0}_B)) ' + " +
                                  "\n 'AND (APP_DATA.{0} <= ISNULL(@s{0}_B, @s{0}_A)) ' ELSE '' END + ";

            FormatDinamicInputData = DtSql ? "\n @i_p{0} {1} {2}," : "";
            FormatDinamicSetInputData = DtSql ? "\n @i_p{0} = @p{0}," : "";
            // Two independent filters: @pX alone matches that whole day, and the _A/_B pair gives
            // a range. If only one bound is set, ISNULL substitutes the other. So _A = D alone
            // matches from D to D 23:59:59, and _B = D alone matches from D 00:00:00 to D.
            FormatWhereBetweenData = DtSql ?
                                     "\n (@p{0} IS NULL OR (APP_DATA.{0} >= @p{0} + ' 00:00:00' AND APP_DATA.{0} <= @p{0} + ' 23:59:59')) AND " +
                                     "\n ((@p{0}_A IS NULL AND @p{0}_B IS NULL) OR " +
                                     "((APP_DATA.{0} >= ISNULL(@p{0}_A, @p{0}_B + ' 00:00:00')) AND (APP_DATA.{0} <= ISNULL(@p{0}_B, @p{0}_A + ' 23:59:59')))) AND" :
                                     "\n (@p{0} IS NULL OR (APP_DATA.{0} >= @p{0} + ' 00:00:00' AND APP_DATA.{0} <= @p{0} + ' 23:59:59')) AND " +
                                     "\n ((@p{0}_A IS NULL AND @p{0}_B IS NULL) OR" +
                                     "((APP_DATA.{0} >= ISNULL(@p{0}_A, @p{0}_B + ' 00:00:00')) AND (APP_DATA.{0} <= ISNULL(@p{0}_B, @p{0}_A + ' 23:59:59')))) AND";

            // Same shape for non-date values; with only one bound set, ISNULL makes both bounds
            // equal, which reduces the range to equality.
            FormatWhereBetween = DtSql ? "\n (@p{0} IS NULL OR APP_DATA.{0} = @p{0}) AND " +
                                 "\n ((@p{0}_A IS NULL AND @p{0}_B IS NULL) OR " +
                                 "((APP_DATA.{0} >= ISNULL(@p{0}_A, @p{0}_B)) AND (APP_DATA.{0} <= ISNULL(@p{0}_B, @p{0}_A)))) AND" :
                                 "\n (@p{0} IS NULL OR APP_DATA.{0} = @p{0}) AND " +
                                 "\n ((@p{0}_A IS NULL AND @p{0}_B IS NULL) OR" +
                                 "((APP_DATA.{0} >= ISNULL(@p{0}_A, @p{0}_B)) AND (APP_DATA.{0} <= ISNULL(@p{0}_B, @p{0}_A)))) AND";

            // A NULL parameter disables the filter; otherwise the column must be in the
            // comma-split list, read through TABLE(...) in the non-SQL Server form.
            FormatMultiWhere = DtSql ? "\n (APP_DATA.{0} IN(SELECT * FROM fnSplit(@p{0},',')) OR @p{0} IS NULL) AND"
                                     : "(APP_DATA.{0} IN(SELECT * FROM TABLE(fnSplit(p{0},','))) OR p{0} IS NULL) AND";

            // Each CASE adds its AND clause to the runtime string only when the @p parameter is
            // non-NULL, and adds nothing otherwise.
            TuningWhereData = "\n CASE WHEN @p{0} IS NOT NULL THEN " +
                              "\n 'AND (APP_DATA.{0} {1} {2}@s{0}{3}) ' " +
                              "\n ELSE '' END + ";

            TuningWhereBetweenDate = "\n CASE WHEN (@p{0} IS NOT NULL) THEN " +
                                    "\n 'AND (APP_DATA.{0} >= @s{0} + '' 00:00:00'' AND APP_DATA.{0} <= @s{0} + '' 23:59:59'') ' ELSE '' END + " +
                                    "\n CASE WHEN (@p{0}_A IS NOT NULL OR @p{0}_B IS NOT NULL) THEN " +
                                    "\n 'AND (APP_DATA.{0} >= ISNULL(@s{0}_A, @s{0}_B) + '' 00:00:00'') ' + " +
                                    "\n 'AND (APP_DATA.{0} <= ISNULL(@s{0}_B, @s{0}_A) + '' 23:59:59'') ' ELSE '' END + ";

            TuningWhereBetween = "\n CASE WHEN @p{0} IS NOT NULL THEN " +
                                  "'AND (APP_DATA.{0} = @p{0}) ' ELSE '' END +  " +
                                  "\n CASE WHEN (@p{0}_A IS NOT NULL OR @p{0}_B IS NOT NULL) THEN " +
                                  "\n 'AND (APP_DATA.{0} >= ISNULL(@s{0}_A, @s{0}_B)) ' + " +
                                  "\n 'AND (APP_DATA.{0} <= ISNULL(@s{0}_B, @s{0}_A)) ' ELSE '' END + ";

            TuningMulti =
                                    "\n CASE WHEN @p{0} IS NOT NULL THEN " +
                                    "\n 'AND (APP_DATA.{0} IN(SELECT * FROM fnSplitVarchar(@s{0},'',''))) ' ELSE '' END + ";

            // Assigns each @p value to its @s counterpart; interval fields get the extra _A and _B
            // pair.
            FormatParmDefinition = "\n @s{0} = @p{0}, ";
            FormatParmDefinitionMulti = "\n @s{0}_A = @p{0}_A, " +
                                        "\n @s{0}_B = @p{0}_B, ";
                                    
            FormatUpdateSet = DtSql ? "\n {0} = @p{0}," : "\n {0} = p{0},";
            FormatSort = "\n WHEN '{0}' THEN 'APP_DATA.{0}'";
            // Ends a batch; the trailing -- comments out anything appended on the same line.
            FormatGo = "\nGO -- \n";
            
            #region PickList
            // Picklist fields sort by the display column of a joined subquery aliased {name}_TB.
            // The join-order form is a quoted string, which is why Add doubles the quotes in
            // pickSelect before using it there.
            FormatSortPickList = "\n WHEN '{0}' THEN '{0}_TB.{1}'";
            FormatJoinOrderPickList = "\n WHEN '{0}' THEN 'LEFT JOIN ({1}) AS {0}_TB ON APP_DATA.{0} = {0}_TB.[{2}]'";
            FormatJoinPickList = "\n LEFT JOIN ({1}) AS {0}_TB ON APP_DATA.{0} = {0}_TB.[{2}]";
            FormatJoinSelect = "\n {0}_TB.[{1}] AS PICK_LIST_DISP{0},";
            #endregion

            // Used only by AlterTable. MakeFields completes the ADD and ALTER COLUMN clauses,
            // while the rename form takes the table name, the old name and the new name.
            FormatNewColumnHeader = "\nALTER TABLE [dbo].[{0}] ";
            FormatNewColumnCommand = "\nAdd {0} ";
            FormatNewColumn = "{0} {1} {2} {3}";
            FormatRenameColumnHeader = "";
            FormatRenameColumn = "\n IF EXISTS (SELECT NAME FROM sys.fulltext_index_columns ic INNER JOIN sys.columns cl ON ic.column_id = cl.column_id AND ic.[object_id] = cl.[object_id] WHERE ic.object_id = object_id('{0}') and NAME = '{1}')  BEGIN  ALTER FULLTEXT INDEX ON [dbo].[{0}] DROP ([{1}]); END; \n exec SP_RENAME '{0}.{1}', '{2}' , 'COLUMN' \n GO -- ";
           
            FormatAlterColumnHeader = "\nALTER TABLE [dbo].[{0}] ";
            FormatAlterColumn = "\nALTER COLUMN {0} {1} {2} {3} \n ";
            #endregion

        }

        /// <summary>
        /// Stores a new IndexFieldEntity and appends that field's fragment to each relevant
        /// builder. Templates are chosen by Operator, multiSelect, ignoreSymbols, the data type and
        /// whether the entity has a picklist. Returns the stored entity.
        /// </summary>
        public IndexFieldEntity Add(string name, string alias, int dataType, int length, int precision, int scale, Fenbeto.Econtent.Ecm.Library.Index.Enumerators.ComparisonOperatorTypes Operator, bool allowNull, bool multiSelect, bool ignoreSymbols, string pickIdField, string pickDisplayField, string pickSelect, DataAccess.Interfaces.IIndexDataAccess indexDataAccess)
        {
            
            IndexFieldEntity indexField = new IndexFieldEntity(name, alias, dataType, length, precision, scale, allowNull, pickIdField, pickDisplayField, pickSelect);
            base.Add(indexField);

            this.CreateTable.Append(this.MakeFields(FormatCreateTable, name, dataType, length, precision, scale, allowNull, indexDataAccess));

            // An interval field takes three parameters, X, X_A and X_B, all with the field's own
            // type and length.
            if (Operator == Econtent.Ecm.Library.Index.Enumerators.ComparisonOperatorTypes.interval)
            {
                this.ProcParameters.Append(this.MakeFields(FormatProcParameters, name, dataType, length, precision, scale, allowNull, indexDataAccess));
                this.ProcParameters.Append(this.MakeFields(FormatProcParameters, name + "_A", dataType, length, precision, scale, allowNull, indexDataAccess));
                this.ProcParameters.Append(this.MakeFields(FormatProcParameters, name + "_B", dataType, length, precision, scale, allowNull, indexDataAccess));

                this.TuningProcParameters.Append(this.MakeFields(TunningFormat, name, dataType, length, precision, scale, allowNull, indexDataAccess));
                this.TuningProcParameters.Append(this.MakeFields(TunningFormat, name + "_A", dataType, length, precision, scale, allowNull, indexDataAccess));
                this.TuningProcParameters.Append(this.MakeFields(TunningFormat, name + "_B", dataType, length, precision, scale, allowNull, indexDataAccess));

                this.ParmDefinition.Append(string.Format(FormatParmDefinition, name));
                this.ParmDefinition.Append(string.Format(FormatParmDefinitionMulti, name));
            }
            else
            {
                // The three like operators widen the parameter by 10, capped at 8000; for example,
                // length 7995 becomes 8005 and then 8000.
                int sizeField = (Operator == Econtent.Ecm.Library.Index.Enumerators.ComparisonOperatorTypes.likeContains || Operator == Econtent.Ecm.Library.Index.Enumerators.ComparisonOperatorTypes.likeEndsWith || Operator == Econtent.Ecm.Library.Index.Enumerators.ComparisonOperatorTypes.likeStartsWith) ? (length + 10) : length;
                if (sizeField > 8000)
                    sizeField = 8000;

                // Multi-select fields take their value as varchar(max) text, because several
                // values arrive as one comma-separated list.
                this.ProcParameters.Append(this.MakeFields(multiSelect ? FormatMultiProcParameters : FormatProcParameters, name, dataType, sizeField, precision, scale, allowNull, indexDataAccess));
                this.TuningProcParameters.Append(this.MakeFields(multiSelect ? TunningMultiFormat : TunningFormat, name, dataType, sizeField, precision, scale, allowNull, indexDataAccess));
                this.ParmDefinition.Append(string.Format(FormatParmDefinition, name));
            }

            if (dataType == 6) //bool
                this.SelectNameFields.Append(FormatBoolNameFields.Replace("{0}", name));
            else
            {
                this.SelectNameFields.Append(string.Format(FormatSelect, name));
                // A picklist field also selects its display column from the joined table as
                // PICK_LIST_DISP followed by the field name.
                if (indexField.Picklist)
                {
                    this.SelectNameFields.Append(string.Format(FormatJoinSelect, name, pickDisplayField));
                }
            }

            this.InsertTo.Append(string.Format(FormatInsertTo, name));
            this.InsertValues.Append(string.Format(FormatInsertValues, name));
            this.UpdateSet.Append(string.Format(FormatUpdateSet, name));

            // Each field lands in exactly one sort builder: picklist fields in SortPickList, all
            // others in Sort.
            if (indexField.Picklist)
            {
                this.SortPickList.Append(string.Format(FormatSortPickList, name, pickDisplayField));
                this.JoinOrderPickList.Append(string.Format(FormatJoinOrderPickList, name, pickSelect.Replace("'", "''"), pickIdField));

                // JoinPickList takes pickSelect unescaped, because this join is plain SQL rather
                // than a quoted string.
                this.JoinPickList.Append(string.Format(FormatJoinPickList, name, pickSelect, pickIdField));
            }
            else
                this.Sort.Append(string.Format(FormatSort, name));

            // The multi-select templates ignore the operator and symbol arguments passed below,
            // since they always filter with IN.
            string whereSelect = (multiSelect ? FormatMultiWhere : FormatWhereData);
            string tunningSelect = (multiSelect ? TuningMulti : TuningWhereData);
            // Reads the operator text from the enum value's Description attribute.
            string conditionType = GetComparisonOperator(Operator);

            // Interval fields add nothing to DinamicInputData or DinamicSetInputData, and only
            // DateTime intervals add to DinamicWhereData.
            if (Operator == Econtent.Ecm.Library.Index.Enumerators.ComparisonOperatorTypes.interval)
            {
                if (dataType == 7) //DateTime
                {
                    this.WhereData.Append(string.Format(FormatWhereBetweenData, name));
                    this.DinamicWhereData.Append(string.Format(FormatDinamicWhereBetweenData, name));
                    this.WhereTuningData.Append(string.Format(TuningWhereBetweenDate, name));
                }
                else
                {
                    this.WhereData.Append(string.Format(FormatWhereBetween, name));
                    this.WhereTuningData.Append(string.Format(TuningWhereBetween, name));
                }
            }
            else
            {
                // DinamicInputData below uses the field's declared length, not the widened
                // sizeField used for the procedure parameters.
                this.WhereData.Append(string.Format(whereSelect, name, conditionType, (ignoreSymbols ? "dbo.fnRemoveSymbols(" : string.Empty), (ignoreSymbols ? ")" : string.Empty)));
                this.WhereTuningData.Append(string.Format(tunningSelect, name, conditionType, (ignoreSymbols ? "dbo.fnRemoveSymbols(" : string.Empty), (ignoreSymbols ? ")" : string.Empty)));
                this.DinamicWhereData.Append(multiSelect ? string.Format(FormatMultiDinamicWhereData, name) : string.Format(FormatDinamicWhereData, name));
                this.DinamicInputData.Append(this.MakeFields(FormatDinamicInputData, name, dataType, length, precision, scale, allowNull, indexDataAccess));
                this.DinamicSetInputData.Append(string.Format(FormatDinamicSetInputData, name));
            }

            return indexField;

        }

        /// <summary>
        /// Resolves the DbType through GetDbType, builds a size suffix and fills the template with
        /// the name, the type text, the suffix and an always-empty null text. Decimal gives
        /// (precision,scale), Double gives (precision), String gives (length), and other types give
        /// none. For a String field of length 50, FormatCreateTable yields the name, the provider's
        /// type text, then (50) and a trailing comma.
        /// </summary>
        private string MakeFields(string format, string name, int dataType, int lenght, int precision, int scale, bool allowNull, DataAccess.Interfaces.IIndexDataAccess indexDataAccess)
        {
            DbType dbType = indexDataAccess.GetDbType(dataType);
            string length = string.Empty;
            string nullable = "";
            switch (dbType)
            {
                case DbType.Decimal:
                    length = "(" + precision.ToString() + "," + scale.ToString() + ")";
                    break;
                case DbType.Double:
                    length = "(" + precision.ToString() + ")";
                    break;
                case DbType.String:
                    length = "(" + lenght.ToString() + ")";
                    break;
                default:
                    length = string.Empty;
                    break;
            }
            string dtType = this.DtProvider == DataProvider.SqlServer ? new SqlBuilder(string.Empty).GetDBType(dbType).ToString() : OracleBuilder.GetDBTypeDatabase(dbType);

            return string.Format(format, name, dtType, length, nullable);
        }

        /// <summary>
    /// Responsável por extrair o valor do atributo Description do Enum ComparisonOperatorTypes 
    /// </summary>
    /// <param name="Operator">ComparisonOperatorTypes</param>
    /// <returns></returns>
    public static string GetComparisonOperator(Enum Operator)
    {
        // Looks up the enum member named by the value and returns its first DescriptionAttribute's
        // text; a member without that attribute makes the [0] index throw.
        return
            ((System.ComponentModel.DescriptionAttribute)
             Operator.GetType().GetMember(Operator.ToString())[0].GetCustomAttributes(
            typeof(System.ComponentModel.DescriptionAttribute), false)[0]).Description;
    }

    }

    /// <summary>
    /// Holds one field's definition as given to IndexFieldCollection.Add; every property has a
    /// private setter, so values are fixed once the constructor runs.
    /// </summary>
    public class IndexFieldEntity
    {
        public string Name { get; private set; }
        public string Alias { get; private set; }
        public int DataType { get; private set; }
        public int Length { get; private set; }
        public int Precision { get; private set; }
        public int Scale { get; private set; }
        public bool AllowNull { get; private set; }

        public bool Picklist { get; private set; }
        public string PickIdField { get; private set; }
        public string PickDisplayField { get; private set; }
        public string PickSelect { get; private set; }

        /// <summary>
        /// Leaves every property at its default, so Picklist is false.
        /// </summary>
        public IndexFieldEntity()
        {
        }

        public IndexFieldEntity(string name
                                , string alias
                                , int dataType
                                , int length
                                , int precision
                                , int scale
                                , bool allowNull
                                , string pickIdField
                                , string pickDisplayField
                                , string pickSelect)
        {
            this.Name = name;
            this.Alias = alias;
            this.DataType = dataType;
            this.Length = length;
            this.Precision = precision;
            this.Scale = scale;
            this.AllowNull = allowNull;
            this.PickIdField = pickIdField;
            this.PickDisplayField = pickDisplayField;
            // Picklist is true only when the id field, display field and select text are all
            // non-empty; Add relies on it to choose the join and sort templates.
            this.Picklist = !string.IsNullOrEmpty(pickIdField)
                                        && !string.IsNullOrEmpty(pickDisplayField)
                                        && !string.IsNullOrEmpty(pickSelect);
            this.PickSelect = pickSelect;
        }
    }
}
