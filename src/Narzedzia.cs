/*
 * Holds table metadata as two passive value types: one for a column definition and one for a
 * foreign-key entry. Neither type has behaviour or validation. Every field is public and is filled
 * only through the constructors, which store their arguments as given. Because both are structs,
 * assigning one copies all of its fields.
 */
using System.Data.SqlClient;
using System.Windows.Forms;

namespace Infra.Narzedzia
{
    public struct DefPolTabeli
    {
        public int pozycja;
        public string nazwa;
        public string typ;
        public int rozmiar;
        public int precyzja;
        public int skala;
        public string wartoscDomyslna;
        public bool nullable;
        public string wyrazenie;
        /// <summary>
        /// Stored as an int rather than a bool. The two shorter constructors set it to 0.
        /// </summary>
        public int isIdentity;

        /// <summary>
        /// Shortest overload: leaves wyrazenie null and isIdentity 0, so a caller that needs either
        /// value must use a longer overload.
        /// </summary>
        public DefPolTabeli(int pPozycja, string pNazwa, string pTyp, int pRozmiar, int pPrecyzja, int pSkala, string pWartDomyslna, bool pNullable)
        {
            pozycja = pPozycja;
            nazwa = pNazwa;
            typ = pTyp;
            rozmiar = pRozmiar;
            precyzja = pPrecyzja;
            skala = pSkala;
            wartoscDomyslna = pWartDomyslna;
            nullable = pNullable;
            wyrazenie = null;
            isIdentity = 0;
        }

        /// <summary>
        /// Same as the shortest overload but also stores wyrazenie; isIdentity still becomes 0.
        /// </summary>
        public DefPolTabeli(int pPozycja, string pNazwa, string pTyp, int pRozmiar, int pPrecyzja, int pSkala, string pWartDomyslna, bool pNullable, string pWyrazenie)
        {
            pozycja = pPozycja;
            nazwa = pNazwa;
            typ = pTyp;
            rozmiar = pRozmiar;
            precyzja = pPrecyzja;
            skala = pSkala;
            wartoscDomyslna = pWartDomyslna;
            nullable = pNullable;
            wyrazenie = pWyrazenie;
            isIdentity = 0;
        }

        /// <summary>
        /// Only overload that sets every field from its arguments.
        /// </summary>
        public DefPolTabeli(int pPozycja, string pNazwa, string pTyp, int pRozmiar, int pPrecyzja, int pSkala, string pWartDomyslna, bool pNullable, string pWyrazenie, int pIsIdentity)
        {
            pozycja = pPozycja;
            nazwa = pNazwa;
            typ = pTyp;
            rozmiar = pRozmiar;
            precyzja = pPrecyzja;
            skala = pSkala;
            wartoscDomyslna = pWartDomyslna;
            nullable = pNullable;
            wyrazenie = pWyrazenie;
            isIdentity = pIsIdentity;
        }
    }

    public struct KluczeObce
    {
        public string nazwaKlucza;
        public string tabela;
        public string pole;
        public string updateRule;
        public string deleteRule;

        /// <summary>
        /// Stores all five strings unchanged, including null or empty values.
        /// </summary>
        public KluczeObce(string pNazwaKlucza, string pTabela, string pPole, string pUpdateRule, string pDeleteRule)
        {
            nazwaKlucza = pNazwaKlucza;
            tabela = pTabela;
            pole = pPole;
            updateRule = pUpdateRule;
            deleteRule = pDeleteRule;
        }
    }
}
