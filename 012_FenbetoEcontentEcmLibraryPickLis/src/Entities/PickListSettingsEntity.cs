using Fenbeto.Econtent.Ecm.Library.PickList.Enumerators;

namespace Fenbeto.Econtent.Ecm.Library.PickList.Entities
{
    /// <summary>
    /// Classe para armazenar as configurações de execução de PickList.
    /// </summary>
    public class PickListSettingsEntity : APickListEntity
    {
        #region Propriedades
        /// <summary>
        /// Tipo de dado do Campo de Identificação.
        /// </summary>
        public DataGroupTypes IdFieldDataGroup { get; set; }

        /// <summary>
        /// String de conexão da base do PickList.
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// Tipo da base do PickList.
        /// </summary>
        public DatabaseTypes DataBaseType { get; set; }

        /// <summary>
        /// Usuário da base do PickList.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Senha da base do PickList.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Tipo de seleção: Select ou Procedure.
        /// </summary>
        public SelectTypes SelectType { get; set; }

        /// <summary>
        /// Select ou nome da Procedure.
        /// </summary>
        public string SelectCommand { get; set; }

        /// <summary>
        /// Package da Procedure (Oracle).
        /// </summary>
        public string Package { get; set; }

        /// <summary>
        /// Usa a conexão do eContent.
        /// </summary>
        public bool ConvergeConnection { get; set; }

        /// <summary>
        /// Código numérico da Empresa.
        /// </summary>
        public int? CompId { get; set; }
        #endregion

        #region Construtores
        /// <summary>
        /// Construtor de PickListSettingsEntity;
        /// </summary>
        public PickListSettingsEntity()
        {
        }

        /// <summary>
        /// Construtor de PickListSettingsEntity;
        /// </summary>
        public PickListSettingsEntity(int id, string name, string alias, string fieldNameId, string fieldNameDisplay,
            ModalTypes modalType, bool multiSelection, DataGroupTypes idFieldDataGroup, string connectionString,
            DatabaseTypes dataBaseType, string userName, string password, SelectTypes selectType, string selectCommand,
            string package, bool convergeConnection, int? compId, bool active, PicklistType type)
            : base(id, name, alias, fieldNameId, fieldNameDisplay, modalType, multiSelection, active, type)
        {
            IdFieldDataGroup = idFieldDataGroup;
            ConnectionString = connectionString;
            DataBaseType = dataBaseType;
            UserName = userName;
            Password = password;
            SelectType = selectType;
            SelectCommand = selectCommand;
            Package = package;
            ConvergeConnection = convergeConnection;
            CompId = compId;
        }
        #endregion
    }
}
