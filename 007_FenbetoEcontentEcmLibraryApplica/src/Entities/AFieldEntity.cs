using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.PickList.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.PickList.Entities;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Informações de Campos.
    /// </summary>
    public abstract class AFieldEntity
    {
        #region Propriedades
        /// <summary>
        /// Código Numérico do Campo.
        /// </summary>
        [AllowFilter("fieldId", DbType.Int32)]
        public int? Id { get; set; }

        /// <summary>
        /// Nome do Campo.
        /// </summary>
        [AllowFilter("fieldName", DbType.String)]
        public string Name { get; set; }

        /// <summary>
        /// Apelido do Campo.
        /// </summary>
        public string Alias { get; set; }

        /// <summary>
        /// Tipo de dado: 1-Texto, 2-Date, 3-Int, 4-Decimal
        /// </summary>
        public short DataType { get; set; }

        /// <summary>
        /// Tamanho máximo do campo no banco de dados.
        /// </summary>
        public int Length { get; set; }
        
        /// <summary>
        /// Quantidade de caracteres para a parte decimal.
        /// </summary>
        public int Precision { get; set; }
        
        /// <summary>
        /// Quantidade de caracteres para a parte inteira.
        /// </summary>
        public int Scale { get; set; }

        /// <summary>
        /// Exibe o botão de consulta de Zoom no campo.
        /// </summary>
        public bool ZoomActived { get; set; }

        /// <summary>
        /// Posição do Campo no Rodapé.
        /// </summary>
        public int PositionBottom { get; set; }

        /// <summary>
        /// Posição do Campo no Topo.
        /// </summary>
        public int PositionTop { get; set; }

        /// <summary>
        /// Posição no Campo no lado esquerdo.
        /// </summary>
        public int PositionLeft { get; set; }

        /// <summary>
        /// Posição no Campo no lado direito.
        /// </summary>
        public int PositionRight { get; set; }

        /// <summary>
        /// Ordenação do campo para Tab-Order.
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// Código numérico da tabela de Picklist.
        /// Usado no Zoom ao opção Carrega PickList.
        /// </summary>
        public int? PickListId { get; set; }

        /// <summary>
        /// Descrição do Campo.
        /// </summary>
        public string Description { get; set; }
        
        /// <summary>
        /// Grava o valor digitado no campo como mascara.
        /// </summary>
        public string Mask { get; set; }

        /// <summary>
        /// Marca que vai gravar o campo como mascara.
        /// </summary>
        public bool SaveMask { get; set; }

        /// <summary>
        /// Largura máxima para redimencionar o campo em jpeg - Aceita vários campos.
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Operador de comparação do Campo.
        /// 1 - Like
        /// 2 - Equal
        /// 3 - &gt;
        /// 4 - &lt;
        /// 5 - &gt;=
        /// 6 - &lt;=
        /// 7 - between
        /// </summary>
        public int Operator { get; set; }

        /// <summary>
        /// Ignorar Simbolos - Campo consulta fulltext.
        /// </summary>
        public bool IgnoreSymbols { get; set; }

        /// <summary>
        /// Rrtorna o objeto de Picklist.
        /// </summary>
        /// <param name="pickListBiz"></param>
        /// <returns></returns>
        public PickListEntity PickList(IPickListBiz pickListBiz)
        {
            // Loads the picklist at most once per instance, and a null result is retried on the
            // next call. Changing PickListId after a successful load keeps returning the old
            // cached object.
            if (_pickList == null)
            {
                // Fields without a picklist return null, and pickListBiz is not called.
                if (PickListId.HasValue)
                {
                    _pickList = pickListBiz.Get(new PickListEntity(), PickListId.Value, true);
                }
            }
            return _pickList;
        }

        /// <summary>
        /// Private storage for the cached picklist. Neither constructor sets it, so it always
        /// starts null.
        /// </summary>
        private PickListEntity _pickList { get; set; }

        /// <summary>
        /// Indica que o campo tem valor ou não: N - Não tem Valor Preenchido.
        /// </summary>
        public bool HasValue
        {
            // Plain stored flag. It is not derived from Id, PickListId or any other member.
            get;
            set;
        }

        #endregion

        #region Construtores
        /// <summary>
        /// Construtor de FieldEntity;
        /// </summary>
        protected AFieldEntity()
        {
        }

        /// <summary>
        /// Construtor de FieldEntity;
        /// </summary>
        protected AFieldEntity(int? id, string name, string alias, short dataType, int length, int precision, int scale, bool zoomActived,
            int positionBottom, int positionTop, int positionLeft, int positionRight, int order, int? pickListId, string description, string mask,
            bool saveMask, int width, int comparisonOperator, bool ignoreSymbols, bool hasValue)
        {
            // Plain copy of every argument. comparisonOperator lands in Operator, whose values are
            // listed in its summary. No range check is made here, so any int is accepted, and
            // DataType is stored without checking it against its listed values either.
            Id = id;
            Name = name;
            Alias = alias;
            DataType = dataType;
            Length = length;
            Precision = precision;
            Scale = scale;
            ZoomActived = zoomActived;
            PositionBottom = positionBottom;
            PositionTop = positionTop;
            PositionLeft = positionLeft;
            PositionRight = positionRight;
            Order = order;
            PickListId = pickListId;
            Description = description;
            Mask = mask;
            SaveMask = saveMask;
            Width = width;
            Operator = comparisonOperator;
            IgnoreSymbols = ignoreSymbols;
            HasValue = hasValue;
        }
        #endregion
    }
}
