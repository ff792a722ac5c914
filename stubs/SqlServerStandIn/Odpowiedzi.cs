// Stand-in for Microsoft SQL Server that executes nothing: the answers it gives are only those
// that a run or a test lists here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace SqlServerStandIn
{
    /// <summary>
    /// One result column: its name and SQL type (int, smallint, tinyint, bigint, bit, varchar,
    /// char, nvarchar, datetime, decimal(p,s), float, varbinary).
    /// </summary>
    public class Kolumna
    {
        public string Nazwa;
        public string Typ;
        public byte Precyzja = 18;
        public byte Skala;

        /// <summary>"Nazwa typ, Nazwa decimal(12,2), ..."</summary>
        public static List<Kolumna> ParsujListe(string definicje)
        {
            List<Kolumna> lista = new List<Kolumna>();
            int poczatek = 0, nawiasy = 0;
            for (int i = 0; i <= definicje.Length; i++)
            {
                if (i < definicje.Length && definicje[i] == '(') nawiasy++;
                if (i < definicje.Length && definicje[i] == ')') nawiasy--;
                if (i == definicje.Length || (definicje[i] == ',' && nawiasy == 0))
                {
                    lista.Add(Parsuj(definicje.Substring(poczatek, i - poczatek)));
                    poczatek = i + 1;
                }
            }
            return lista;
        }

        private static Kolumna Parsuj(string definicja)
        {
            string[] czesci = definicja.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            Kolumna k = new Kolumna { Nazwa = czesci[0], Typ = czesci[1].Trim().ToLowerInvariant() };
            int nawias = k.Typ.IndexOf('(');
            if (nawias > 0)
            {
                string[] ps = k.Typ.Substring(nawias + 1).TrimEnd(')').Split(',');
                k.Typ = k.Typ.Substring(0, nawias);
                if (k.Typ == "decimal")
                {
                    k.Precyzja = byte.Parse(ps[0]);
                    k.Skala = ps.Length > 1 ? byte.Parse(ps[1]) : (byte)0;
                }
            }
            return k;
        }

        /// <summary>
        /// The value of one cell, from its text in the answers; NULL is a database null.
        /// </summary>
        public object Wartosc(string tekst)
        {
            if (tekst == "NULL")
                return null;
            CultureInfo c = CultureInfo.InvariantCulture;
            switch (Typ)
            {
                case "int": return int.Parse(tekst, c);
                case "smallint": return short.Parse(tekst, c);
                case "tinyint": return byte.Parse(tekst, c);
                case "bigint": return long.Parse(tekst, c);
                case "bit": return tekst == "1" || tekst.Equals("true", StringComparison.OrdinalIgnoreCase);
                case "datetime": return DateTime.Parse(tekst, c);
                case "decimal": return decimal.Parse(tekst, c);
                case "float": return double.Parse(tekst, c);
                case "varbinary":
                    byte[] b = new byte[tekst.Length / 2];
                    for (int i = 0; i < b.Length; i++)
                        b[i] = Convert.ToByte(tekst.Substring(2 * i, 2), 16);
                    return b;
                case "varchar":
                case "char":
                case "nvarchar":
                    return tekst;
                default:
                    throw new NotSupportedException("Typ kolumny " + Typ);
            }
        }
    }

    /// <summary>
    /// The answer to every statement whose text contains Fragment (case ignored): either rows, or
    /// an error with the message Blad.
    /// </summary>
    public class Odpowiedz
    {
        public string Fragment;
        public List<Kolumna> Kolumny = new List<Kolumna>();
        public List<object[]> Wiersze = new List<object[]>();
        public string Blad;

        /// <summary>
        /// kolumny: "Nazwa typ, Nazwa typ, ..."; each row: values separated by '|'.
        /// </summary>
        public static Odpowiedz Utworz(string fragment, string kolumny, IEnumerable<string> wiersze)
        {
            Odpowiedz o = new Odpowiedz { Fragment = fragment };
            o.Kolumny = Kolumna.ParsujListe(kolumny);
            foreach (string w in wiersze)
                o.DodajWiersz(w);
            return o;
        }

        private void DodajWiersz(string wiersz)
        {
            string[] pola = wiersz.Split('|');
            object[] wartosci = new object[Kolumny.Count];
            for (int i = 0; i < Kolumny.Count; i++)
                wartosci[i] = Kolumny[i].Wartosc(pola[i].Trim());
            Wiersze.Add(wartosci);
        }

        /// <summary>
        /// Reads an answers file: blocks that start with "zapytanie: fragment", followed by
        /// "kolumny: ..." and "wiersz: ..." lines, or by "blad: message". Lines starting with #
        /// are comments.
        /// </summary>
        public static List<Odpowiedz> WczytajPlik(string plik)
        {
            List<Odpowiedz> lista = new List<Odpowiedz>();
            Odpowiedz biezaca = null;
            foreach (string linia in File.ReadAllLines(plik))
            {
                if (linia.Trim().Length == 0 || linia.TrimStart().StartsWith("#"))
                    continue;
                int dwukropek = linia.IndexOf(':');
                string klucz = linia.Substring(0, dwukropek).Trim();
                string wartosc = linia.Substring(dwukropek + 1).Trim();
                switch (klucz)
                {
                    case "zapytanie":
                        biezaca = new Odpowiedz { Fragment = wartosc };
                        lista.Add(biezaca);
                        break;
                    case "kolumny":
                        biezaca.Kolumny = Kolumna.ParsujListe(wartosc);
                        break;
                    case "wiersz":
                        biezaca.DodajWiersz(wartosc);
                        break;
                    case "blad":
                        biezaca.Blad = wartosc;
                        break;
                    default:
                        throw new FormatException("Nieznany wpis w pliku odpowiedzi: " + linia);
                }
            }
            return lista;
        }
    }

    /// <summary>
    /// One statement that reached the server, its parameter values in order, and what became of
    /// its transaction: "" (none), "otwarta", "zatwierdzona" or "wycofana".
    /// </summary>
    public class Zapis
    {
        public string Tekst;
        /// <summary>The parameters' declaration sent with sp_executesql, e.g. "@0 varchar(3),@1 int".</summary>
        public string Deklaracja = "";
        public List<KeyValuePair<string, object>> Parametry = new List<KeyValuePair<string, object>>();
        public string Transakcja = "";

        public object[] Wartosci()
        {
            return Parametry.ConvertAll(p => p.Value).ToArray();
        }

        public override string ToString()
        {
            string s = Tekst.Trim() + (Deklaracja.Length > 0 ? "\n    (" + Deklaracja + ")" : "");
            foreach (KeyValuePair<string, object> p in Parametry)
                s += "\n    " + p.Key + " = " + (p.Value == null ? "NULL" : p.Value is DateTime ? ((DateTime)p.Value).ToString("yyyy-MM-dd HH:mm:ss") : Convert.ToString(p.Value, CultureInfo.InvariantCulture));
            return s;
        }
    }
}
