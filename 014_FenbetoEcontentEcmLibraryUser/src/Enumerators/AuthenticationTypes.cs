/*
 * Numbers authentication kinds from 0, so Interna is the enum's default value.
 */
namespace Fenbeto.Econtent.Ecm.Library.User.Enumerators
{
    public enum AuthenticationTypes
    {
        Interna = 0,
        Rede = 1,
        Automatica = 2,
        Silent = 3,
        Customizada = 4,
    }
}
