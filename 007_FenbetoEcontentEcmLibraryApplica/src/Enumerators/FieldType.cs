namespace Fenbeto.Econtent.Ecm.Library.Application.Enumerators
{
    public enum FieldType
    {
        Basic,
        /// <summary>
        /// Somente os campos de reconhecimento de uma aplicação
        /// </summary>
        Recognize,
        /// <summary>
        /// Common is 0, the same as Basic and default(FieldType).
        /// </summary>
        Common = Basic
    }
}
