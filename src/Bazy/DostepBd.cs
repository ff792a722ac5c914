using System;
using System.Data;
using System.Data.SqlClient;

namespace Infra.Bazy
{
    /// <summary>
    /// Dostęp do bazy SQL Server przez System.Data.SqlClient: jedno połączenie i co najwyżej jedna
    /// transakcja. Polecenia idą przez otwarte połączenie i w otwartej transakcji; wywołanie bez
    /// otwartego połączenia otwiera i zamyka własne. Argumenty po tekście SQL to trójki (wartość,
    /// DbType, rozmiar): n-ta trójka to parametr @n. Wartość może być DBNull albo Paczką z precyzją
    /// i skalą.
    /// </summary>
    public class DostepBd
    {
        private readonly string connectionString;
        private SqlConnection polaczenie;
        private SqlTransaction transakcja;

        internal DostepBd(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public string DajConnectionString()
        {
            return connectionString;
        }

        /// <summary>
        /// Połączenie już otwarte zostaje takie, jakie jest.
        /// </summary>
        public void OtworzPolaczenie()
        {
            if (polaczenie != null)
                return;
            SqlConnection nowe = new SqlConnection(connectionString);
            nowe.Open();
            polaczenie = nowe;
        }

        public void ZamknijPolaczenie()
        {
            if (polaczenie == null)
                return;
            polaczenie.Close();
            polaczenie = null;
            transakcja = null;
        }

        /// <summary>
        /// Zwraca true tylko wtedy, gdy to wywołanie rozpoczęło transakcję; ten, kto dostał true,
        /// zatwierdza lub wycofuje ją i zamyka połączenie.
        /// </summary>
        public bool OtworzTransakcje()
        {
            if (transakcja != null)
                return false;
            OtworzPolaczenie();
            transakcja = polaczenie.BeginTransaction();
            return true;
        }

        /// <summary>
        /// true zatwierdza, false wycofuje otwartą transakcję.
        /// </summary>
        public void ZamknijTransakcje(bool zatwierdz)
        {
            if (transakcja == null)
                return;
            SqlTransaction t = transakcja;
            transakcja = null;
            // Transakcja zakończona już przez serwer nie ma połączenia.
            if (t.Connection == null)
                return;
            if (zatwierdz)
                t.Commit();
            else
                t.Rollback();
        }

        public void PolBezW(string sql, params object[] parametry)
        {
            Wykonaj(sql, parametry, k => k.ExecuteNonQuery());
        }

        public DataTable PolDajDT_DA(string sql, params object[] parametry)
        {
            DataTable dt = new DataTable();
            Wykonaj(sql, parametry, k => new SqlDataAdapter(k).Fill(dt));
            return dt;
        }

        public void PolDajDS_DA(string sql, string nazwaTabeli, DataSet ds)
        {
            Wykonaj(sql, new object[0], k => new SqlDataAdapter(k).Fill(ds, nazwaTabeli));
        }

        /// <summary>
        /// Pierwsza kolumna pierwszego wiersza jako tekst; "" gdy brak wiersza lub NULL.
        /// </summary>
        public string PolDajStr(string sql, params object[] parametry)
        {
            object wynik = Wykonaj(sql, parametry, k => k.ExecuteScalar());
            return wynik == null || wynik is DBNull ? "" : wynik.ToString();
        }

        /// <summary>
        /// Pierwsza kolumna pierwszego wiersza jako liczba; 0 gdy brak wiersza lub NULL.
        /// </summary>
        public int PolDajInt(string sql, params object[] parametry)
        {
            object wynik = Wykonaj(sql, parametry, k => k.ExecuteScalar());
            return wynik == null || wynik is DBNull ? 0 : Convert.ToInt32(wynik);
        }

        private T Wykonaj<T>(string sql, object[] parametry, Func<SqlCommand, T> polecenie)
        {
            bool wlasnePolaczenie = polaczenie == null;
            OtworzPolaczenie();
            try
            {
                using (SqlCommand k = new SqlCommand(sql, polaczenie, transakcja))
                {
                    for (int i = 0; i + 2 < parametry.Length; i += 3)
                    {
                        SqlParameter p = k.CreateParameter();
                        p.ParameterName = "@" + (i / 3);
                        p.DbType = (DbType)parametry[i + 1];
                        p.Size = Convert.ToInt32(parametry[i + 2]);
                        object wartosc = parametry[i];
                        Paczka paczka = wartosc as Paczka;
                        if (paczka != null)
                        {
                            p.Precision = paczka.precyzja;
                            p.Scale = paczka.skala;
                            wartosc = paczka.wartosc;
                        }
                        p.Value = wartosc ?? DBNull.Value;
                        k.Parameters.Add(p);
                    }
                    return polecenie(k);
                }
            }
            finally
            {
                if (wlasnePolaczenie)
                    ZamknijPolaczenie();
            }
        }
    }

    public static class FabrykaDostepu
    {
        public static DostepBd DajDostepBd(string connectionString)
        {
            return new DostepBd(connectionString);
        }
    }

    /// <summary>
    /// Wartość parametru razem z jego precyzją i skalą (np. decimal(16,2)).
    /// </summary>
    public class Paczka
    {
        internal readonly object wartosc;
        internal readonly byte precyzja;
        internal readonly byte skala;

        public Paczka(object wartosc, byte precyzja, byte skala)
        {
            this.wartosc = wartosc;
            this.precyzja = precyzja;
            this.skala = skala;
        }
    }
}
