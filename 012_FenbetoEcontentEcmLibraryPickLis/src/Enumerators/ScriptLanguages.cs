/*
 * JScript, VBScript and Sql take 0, 1 and 2, so JScript is the default.
 */
namespace Fenbeto.Econtent.Ecm.Library.PickList.Enumerators
{
    public enum ScriptLanguages
    {
        JScript,
        VBScript,
        Sql
    }
}
