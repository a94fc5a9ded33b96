using System;
using System.Collections.Generic;
using System.Configuration;

namespace Fenbeto.Econtent.Ecm.Library.Helper
{
    /// <summary>
    /// Classe que abstrai a utilização de filtros e paginação em classes Data, para evitar a duplicidade de código.
    /// </summary>
    public class Filter
    {
        #region Attributes
        /// <summary>
        /// Dicionário com os campos de filtro e valores. Conta, {"CONTA", "12345678"}.
        /// </summary>
        public Dictionary<string, string> Items { get; private set; }

        /// <summary>
        /// Linha inicial de paginação.
        /// </summary>
        public int? StartRow { get; set; }

        /// <summary>
        /// Linha final de paginação.
        /// </summary>
        public int? EndRow { get; set; }

        #endregion

        #region Constructors
        /// <summary>
        /// Construtor.
        /// </summary>
        /// <param name="defaultPaging">Indica se o filtro será criado com as configurações padrão do appSettings.</param>
        public Filter(bool defaultPaging)
        {
            // Paging bounds come from the appSettings keys DefaultStartRow and DefaultEndRow. A
            // missing or empty key leaves that bound null.
            if (defaultPaging)
            {
                this.InitializeDefaultSettingsPaging();
            }

            // Items is created in both constructors, whatever the paging choice, so Add can always
            // be called.
            this.Items = new Dictionary<string, string>();
        }

        /// <summary>
        /// Construtor.
        /// </summary>
        /// <param name="startRow">Linha inicial para paginação.</param>
        /// <param name="endRow">Linha final para paginação.</param>
        public Filter(int startRow, int endRow)
        {
            // Nothing checks that startRow is not greater than endRow.
            this.StartRow = startRow;
            this.EndRow = endRow;

            this.Items = new Dictionary<string, string>();
        }
        #endregion

        #region Inicialize
        /// <summary>
        /// Inicializando paginação padrão a partir do arquivo de configurações.
        /// </summary>
        private void InitializeDefaultSettingsPaging()
        {
            var startRow = ConfigurationManager.AppSettings["DefaultStartRow"];
            var endRow = ConfigurationManager.AppSettings["DefaultEndRow"];

            if (!String.IsNullOrEmpty(startRow))
            {
                this.StartRow = ExtendsHelper.ToInt(startRow);
            }

            if (!String.IsNullOrEmpty(endRow))
            {
                this.EndRow = ExtendsHelper.ToInt(endRow);
            }
        }
        #endregion

        #region Dictionary Operations
        /// <summary>
        /// Adicinona uma item de filtro ao dicionário.
        /// </summary>
        /// <param name="field">Nome do campo no banco de dados.</param>
        /// <param name="value">Valor do campo.</param>
        public void Add(string field, string value)
        {
            // Dictionary.Add throws on a duplicate field name and on a null field. To change an
            // existing value, go through Items by key.
            this.Items.Add(field, value);
        }
        #endregion
    }
}
