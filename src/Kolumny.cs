/*
 * Maps rows of the Kolumny table, keyed by funkcja and kolumnaNr, to objects with the same three
 * fields. Static methods query through a shared DostepBd, so SetBaza must be called before any of
 * them. Instance methods write the object's current fields back to the table. Rows become objects
 * through DataRow2Kolumny, and the two search methods scan an already loaded DataTable without
 * querying the database.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;

using Infra.Standardy;
using Infra.Bezpieczenstwo;
using Infra.Bazy;

namespace Infra.Narzedzia
{
    /// <summary>
    /// Tabela: Kolumny. Klasa, która będzie chronić dostęp do bazy danych (na zewnątrz widoczny tylko ten obiekt).
    /// Typowy obiekt biznesowy/dziedzinowy.
    /// </summary>
    public class Kolumny : IKlasaDziedzinowa
    {
        #region Zmienne prywatne
        /// <summary>
        /// Shared by every method; it stays null until SetBaza is called, so any query made before
        /// that throws NullReferenceException.
        /// </summary>
        private static DostepBd baza;
        private static Uprawnienia upr;
        #endregion

        public static void SetBaza(DostepBd baza1) { baza = baza1; }
        public static void SetUprawnienia(Uprawnienia upr1) { upr = upr1; }

        public string funkcja = "";
        public int? kolumnaNr = 0;
        public string kolumnaNazwa = "";

        public Kolumny(string funkcja, int? kolumnaNr, string kolumnaNazwa)
        {
            this.funkcja = funkcja;
            this.kolumnaNr = kolumnaNr;
            this.kolumnaNazwa = kolumnaNazwa;
        }

        public Kolumny() { }

        public static DataSet DajWszystko(DataSet ds)
        {
            baza.PolDajDS_DA("select funkcja, kolumnaNr, kolumnaNazwa from Kolumny", "Kolumny", ds);

            // The composite key on funkcja and kolumnaNr lets callers use Rows.Find with both
            // values, and makes the table reject a second row with the same pair.
            ds.Tables["Kolumny"].PrimaryKey = new DataColumn[] { ds.Tables["Kolumny"].Columns["funkcja"], ds.Tables["Kolumny"].Columns["kolumnaNr"] };

            return ds;
        }      
        
        public static Kolumny DajObiekt(string funkcja, int? kolumnaNr)
        {
            // Each parameter is passed as three entries: the value or DBNull.Value, its DbType,
            // and a size (the string length, 2 for the Int16 number, or 1 for a null).
            DataTable dt = baza.PolDajDT_DA("select funkcja, kolumnaNr, kolumnaNazwa from Kolumny where funkcja=@0 AND kolumnaNr=@1",
                new object[] {funkcja == null ? (object) DBNull.Value : funkcja, DbType.AnsiString, funkcja == null ? 1 : funkcja.Length
                                , kolumnaNr == null ? (object)DBNull.Value : kolumnaNr, DbType.Int16, kolumnaNr == null ? 1 : 2});

            // Only the first matching row is mapped; with no match the method returns null.
            Kolumny x = null; if (dt.Rows.Count > 0) { x = DataRow2Kolumny(dt.Rows[0]); }

            return x;
        }
        
        public static bool CzyIstnieje(string funkcja, int? kolumnaNr)
        {
            int iIle = baza.PolDajInt("select count(*) from Kolumny where funkcja=@0 AND kolumnaNr=@1",
                 new object[] {funkcja == null ? (object) DBNull.Value : funkcja, DbType.AnsiString, funkcja == null ? 1 : funkcja.Length
                    , kolumnaNr == null ? (object)DBNull.Value : kolumnaNr, DbType.Int16, kolumnaNr == null ? 1 : 2});
            // Any positive count gives true.
            return iIle > 0;
        }

        public bool Dopisz()
        {
            // INSERT
            baza.PolBezW("insert into Kolumny(funkcja, kolumnaNr, kolumnaNazwa) values (@0, @1, @2)",
                new object[] {
                    funkcja == null ? (object) DBNull.Value : funkcja, DbType.AnsiString, funkcja == null ? 1 : funkcja.Length
                    , kolumnaNr == null ? (object)DBNull.Value : kolumnaNr, DbType.Int16, kolumnaNr == null ? 1 : 2
                    , kolumnaNazwa == null ? (object)DBNull.Value : kolumnaNazwa, DbType.AnsiString, kolumnaNazwa == null ? 1 : kolumnaNazwa.Length
                });

            return true;
        }

        public bool Modyfikuj()
        {
            // The where clause takes the same funkcja and kolumnaNr as the set clause, so only
            // kolumnaNazwa of the row under the current key can change here.
            baza.PolBezW("update Kolumny set funkcja=@0, kolumnaNr=@1, kolumnaNazwa=@2 where funkcja=@3 and kolumnaNr=@4"
                ,
                new object[] {
                    funkcja == null ? (object) DBNull.Value : funkcja, DbType.AnsiString, funkcja == null ? 1 : funkcja.Length
                    , kolumnaNr == null ? (object)DBNull.Value : kolumnaNr, DbType.Int16, kolumnaNr == null ? 1 : 2
                    , kolumnaNazwa == null ? (object)DBNull.Value : kolumnaNazwa, DbType.AnsiString, kolumnaNazwa == null ? 1 : kolumnaNazwa.Length
                    , funkcja == null ? (object) DBNull.Value : funkcja, DbType.AnsiString, funkcja == null ? 1 : funkcja.Length
                    , kolumnaNr == null ? (object)DBNull.Value : kolumnaNr, DbType.Int16, kolumnaNr == null ? 1 : 2
                });
            return true;
        }

        public bool Usun()
        {
            baza.OtworzPolaczenie();
            // Only when flagTrans is true does this method commit or roll back and close the
            // connection; when it is false, both are left open here.
            bool flagTrans = baza.OtworzTransakcje();
            try
            {
                // The update and the delete share one transaction, so a failing delete also rolls
                // back the update when this method opened the transaction.
                Modyfikuj();
                baza.PolBezW("delete from Kolumny where funkcja=@0 and kolumnaNr=@1 "
                    ,
               new object[] {
                    funkcja == null ? (object) DBNull.Value : funkcja, DbType.AnsiString, funkcja == null ? 1 : funkcja.Length
                    , kolumnaNr == null ? (object)DBNull.Value : kolumnaNr, DbType.Int16, kolumnaNr == null ? 1 : 2
                });
                if (flagTrans) { baza.ZamknijTransakcje(true); baza.ZamknijPolaczenie(); }
            }
            catch (Exception ex)
            {
                if (flagTrans) { baza.ZamknijTransakcje(false); baza.ZamknijPolaczenie(); }
                throw ex;
            }

            return true;
        }

        public static Kolumny DataRow2Kolumny(DataRow dr)
        {
            try
            {
                // Fields start from their initial values, so a column missing from the row leaves
                // that value in place.
                Kolumny x = new Kolumny();
                // Each field is read in its own try so that a missing column or a failed parse
                // affects only that field.
                try
                {
                    x.funkcja = dr.IsNull("funkcja") ? null : dr["funkcja"].ToString();
                }
                catch { }
                try
                {
                    // The value goes through its string form, so a stored 7 of any integer type
                    // becomes 7; text that is not an integer leaves the field at 0.
                    x.kolumnaNr = dr.IsNull("kolumnaNr") ? (int?)null : int.Parse(dr["kolumnaNr"].ToString());
                }
                catch { }
                try
                {
                    x.kolumnaNazwa = dr.IsNull("kolumnaNazwa") ? null : dr["kolumnaNazwa"].ToString();
                }
                catch { }
                return x;
            }
            catch { return null; }
        }
        public static int SzukajPozWDT(Kolumny x, DataTable dt)
        {
            // NIE MOŻE UŻYWAĆ SZYBKIEGO DataTable.Select(...) bo zwraca pole DataRow
            // A DataRow nie gwarantuje, że bezpośrednio jest przypisany do danych w bazie.
            if (x != null)
            {
                // Linear scan comparing string forms of both key columns: for x with funkcja "A"
                // and kolumnaNr 3, a row holding "A" and 3 matches because both sides read "A" and
                // "3". A null kolumnaNr on x compares as an empty string.
                int i = 0; while (i < dt.Rows.Count && 
                                    (dt.Rows[i]["funkcja"].ToString() != x.funkcja.ToString() || dt.Rows[i]["kolumnaNr"].ToString() != x.kolumnaNr.ToString())) i++; 
                if (i != dt.Rows.Count) return i; else return -1;
            }
            return -1;
        }
        /// <summary>
        /// Wyszukuje pozycję w DataTable, ale tylko po jednej kolumnie/polu.
        /// </summary>
        /// <param name="nazwaKolumny"></param>
        /// <param name="wartKolumny"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static Kolumny SzukajPozWDTPoKolumnie(string nazwaKolumny, string wartKolumny, DataTable dt)
        {
            try
            {
                // Finds the first row whose value in the named column, as a string, equals
                // wartKolumny; an unknown column name throws inside the try and yields null.
                int i = 0; while (i < dt.Rows.Count && dt.Rows[i][nazwaKolumny].ToString() != wartKolumny) i++; if (i == dt.Rows.Count) return null;
                return Kolumny.DataRow2Kolumny(dt.Rows[i]);
            }
            catch { return null; }
        }
        #region Interfejs

        /// <summary>
        /// Returns null for every key; the other interface members likewise return fixed values
        /// without reading the object.
        /// </summary>
        public IKlasaDziedzinowa I_PobierzObiekt(string klucz)
        {
            return null;
        }

        public bool I_SprawdzPoprawnosc(string klucz)
        {
            return false;
        }

        public string I_PobierzOpis(string klucz)
        {
            return "";
        }

        public string I_DajKlucz()
        {
            return "";
        }

        #endregion
    }
}
