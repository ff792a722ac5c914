namespace Infra.Bezpieczenstwo
{
    /// <summary>
    /// Uprawnienia użytkownika, przekazywane słownikom przez SetUprawnienia; słowniki tylko je
    /// przechowują.
    /// </summary>
    public class Uprawnienia
    {
    }
}
