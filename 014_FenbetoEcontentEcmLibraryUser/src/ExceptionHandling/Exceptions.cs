namespace Fenbeto.ExceptionHandling
{
    /// <summary>
    /// Códigos de erro usados como código de <see cref="Fenbeto.CustomException.FenbetoCustomException"/>.
    /// </summary>
    public enum Exceptions
    {
        NotSpecified = 0
    }
}
