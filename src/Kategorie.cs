/*
 * Maps rows of the Kategorie table, with columns kategoria, opis and lp, to objects of this class
 * and back. Static methods read the table through a shared DostepBd that SetBaza must store first,
 * while instance methods insert, update or delete the row whose kategoria matches the object's
 * field. Every SQL parameter is passed as a value, a DbType and a size, with DBNull sent for null.
 * DataRow2Kategorie turns a row into an object and is used by the reading and searching methods.
 */
using System;
using System.Linq;
using Infra.Bazy;
using System.Data;
using Infra.Bezpieczenstwo;
using Infra.Narzedzia;

namespace Infra.Narzedzia
{
    public class Kategorie
    {
        /// <summary>
        /// Shared by all instances and static methods; it stays null until SetBaza is called, so
        /// every database method depends on that call coming first.
        /// </summary>
        private static DostepBd baza;
        private static Uprawnienia upr;

        public static void SetBaza(DostepBd baza1)
        { baza = baza1; }
        public static void SetUprawnienia(Uprawnienia upr1)
        { upr = upr1; }

        
		#region pola
		public String kategoria = "";
		public String opis = "";
		public Int32? lp = 0;
		#endregion


        #region konstruktory
        
		public Kategorie( String kategoria, String opis, Int32? lp){
			this.kategoria = kategoria;
			this.opis = opis;
			this.lp = lp;
			}
        
		public Kategorie() { }
        #endregion
        #region Obsluga bazy danych

        #region Statyczna
        public static DataSet DajWszystko(DataSet ds)
        {
            // Loads the rows into a table named Kategorie inside ds, then makes kategoria its
            // primary key so rows can be looked up with Rows.Find.
            baza.PolDajDS_DA("select kategoria, opis, lp from Kategorie",
                            "Kategorie", ds);
            ds.Tables["Kategorie"].PrimaryKey =
                    new DataColumn[] { ds.Tables["Kategorie"].Columns["kategoria"] };

            return ds;
        }

        public static Kategorie DajObiekt(String kategoria)
        {
            // The size argument is the string length, e.g. 5 for "napoj", or 1 when kategoria is
            // null and DBNull is sent instead.
            DataTable dt = baza.PolDajDT_DA("select kategoria, opis, lp from Kategorie where kategoria=@0",
                (object)kategoria ?? DBNull.Value, DbType.AnsiString, kategoria == null ? 1 : kategoria.Length);


            Kategorie r = null;
            // Only the first matching row is used; with no match the method returns null.
            if (dt.Rows.Count > 0)
                r = DataRow2Kategorie(dt.Rows[0]);

            return r;
        }

        public static Boolean CzyIstnieje(String kategoria)
        {
            // Counts the matching rows; any count above zero means the key exists.
            if (baza.PolDajInt("select count(*) from Kategorie where kategoria=@0",
                (object)kategoria ?? DBNull.Value, DbType.AnsiString, kategoria == null ? 1 : kategoria.Length) > 0)
                return true;
            else return false;
        }
        #endregion

        #region Niestatyczna

        public Boolean Dopisz()
        {
            // lp goes as Int32 with size 4, or as DBNull with size 1 when it is null.
            baza.PolBezW("insert into Kategorie(kategoria, opis, lp) values (@0, @1, @2)",
                (object)kategoria ?? DBNull.Value, DbType.AnsiString, kategoria == null ? 1 : kategoria.Length,
                (object)opis ?? DBNull.Value, DbType.AnsiString, opis == null ? 1 : opis.Length,
                lp == null ? (object)DBNull.Value : (object)lp, DbType.Int32, lp == null ? 1 : 4);

            return true;
        }

        public Boolean Modyfikuj()
        {
            // The WHERE key is the same kategoria field as the new value, so this changes opis and
            // lp of the row with that key.
            baza.PolBezW("update Kategorie set kategoria=@0, opis=@1, lp=@2 where kategoria=@3",
                (object)kategoria ?? DBNull.Value, DbType.AnsiString, kategoria == null ? 1 : kategoria.Length,
                (object)opis ?? DBNull.Value, DbType.AnsiString, opis == null ? 1 : opis.Length,
                lp == null ? (object)DBNull.Value : (object)lp, DbType.Int32, lp == null ? 1 : 4,
                (object)kategoria ?? DBNull.Value, DbType.AnsiString, kategoria == null ? 1 : kategoria.Length);

            return true;
        }

        public Boolean Usun()
        {
            baza.OtworzPolaczenie();
            // The commit and the closing of the connection below happen only when czyTransakcja is
            // true.
            bool czyTransakcja = baza.OtworzTransakcje();

            try
            {
                this.Modyfikuj();

                baza.PolBezW("delete from Kategorie where kategoria=@0 ",
                     (object)kategoria ?? DBNull.Value, DbType.AnsiString, kategoria == null ? 1 : kategoria.Length);

                if (czyTransakcja)
                {
                    baza.ZamknijTransakcje(true);
                    baza.ZamknijPolaczenie();
                }
            }
            catch (Exception ex)
            {
                if (czyTransakcja)
                {
                    // Called with false when either statement throws; the exception is then
                    // rethrown to the caller.
                    baza.ZamknijTransakcje(false);
                    baza.ZamknijPolaczenie();
                }

                throw ex;
            }

            return true;
        }
        #endregion
        #endregion
        #region Operacje na danych

        public static Kategorie DataRow2Kategorie(DataRow dr)
        {
            try
            {
                // Each column is read in its own try, so a failing column leaves its default, ""
                // for text and 0 for lp, while the other columns are still filled.
                Kategorie p = new Kategorie();

                try
                {
                    p.kategoria = dr.IsNull("kategoria") ? null : dr["kategoria"].ToString();
                } catch { }




                try
                {
                    p.opis = dr.IsNull("opis") ? null : dr["opis"].ToString();
                } catch { }




                try
                {
                    // lp is parsed from its text form, e.g. "7" becomes 7; a null cell gives null.
                    p.lp = dr.IsNull("lp") ? (Int32?)null : Int32.Parse(dr["lp"].ToString());
                } catch { }

                return p;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public static Int32 SzukajPozWDT(Kategorie x, DataTable dt)
        {
            if (x != null)
            {
                int i;
                // Stops at the first row whose kategoria text equals x.kategoria; if the loop runs
                // off the end, i equals Rows.Count and -1 is returned.
                for (i = 0; i < dt.Rows.Count && dt.Rows[i]["kategoria"].ToString() != x.kategoria.ToString(); i++) ;
                if (i != dt.Rows.Count) return i;
            }
            return -1;
        }

        public static Kategorie SzukajPozWDTPoKolumnie(string nazwaKolumny, string wartKolumny, DataTable dt)
        {
            int i;
            try
            {
                // Compares the named column's text with wartKolumny; a missing column or any other
                // error is swallowed, and null is returned, just as when no row matches.
                for (i = 0; i < dt.Rows.Count && dt.Rows[i][nazwaKolumny].ToString() != wartKolumny; i++) ;
                if (i != dt.Rows.Count) return DataRow2Kategorie(dt.Rows[i]);
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Returns null for any klucz; the three methods below likewise return fixed values without
        /// reading klucz.
        /// </summary>
        public Infra.Standardy.IKlasaDziedzinowa I_PobierzObiekt(string klucz)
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
