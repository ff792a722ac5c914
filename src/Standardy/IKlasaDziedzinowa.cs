namespace Infra.Standardy
{
    /// <summary>
    /// Klasa dziedzinowa (słownik): obiekt po kluczu, sprawdzenie klucza, opis i klucz obiektu.
    /// </summary>
    public interface IKlasaDziedzinowa
    {
        IKlasaDziedzinowa I_PobierzObiekt(string klucz);
        bool I_SprawdzPoprawnosc(string klucz);
        string I_PobierzOpis(string klucz);
        string I_DajKlucz();
    }
}
