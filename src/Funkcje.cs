/*
 * Maps rows of the Funkcje database table to objects and back. Static methods load the whole table
 * into a DataSet, fetch one row by its funkcja key or count matching rows, while instance methods
 * insert, update or delete the row whose key is the object's funkcja field. All database work goes
 * through one static DostepBd shared by every instance, so SetBaza must be called before any query
 * or write method, or that field is still null. DataRow2Funkcje is the single row-to-object
 * conversion, reused by the key lookup and the column search, and both search helpers work on an
 * already loaded DataTable without querying the database.
 */
using System;
using System.Linq;
using Infra.Bazy;
using System.Data;
using Infra.Bezpieczenstwo;
using Infra.Standardy;



namespace Infra.Narzedzia
{
	public class Funkcje : IKlasaDziedzinowa
	{
        #region Zmienne statyczne

        /// <summary>
        /// Shared database helper for all static and instance methods; it stays null until SetBaza
        /// is called.
        /// </summary>
        private static DostepBd baza = null;
        private static Uprawnienia upr = null;
        #endregion Zmienne statyczne

        #region Metody statyczne
        public static void SetBaza(DostepBd baza1)
        {
            baza = baza1;
        }
        public static void SetUprawnienia(Uprawnienia upr1)
        {
            upr = upr1;
        }
        #endregion Metody statyczne

        #region Zmienne publiczne
        /// <summary>
        /// Public fields mirror the table columns one to one; the nullable ones let a database NULL
        /// come back as null and be written again as DBNull by Dopisz and Modyfikuj.
        /// </summary>
        public string grupa = "";
		public string funkcja = "";

		public string funkcjaNazwa = "";
		public string opis = "";
		public bool? tablica = false;
		public bool? parametr = false;
		public bool? kodKreskowy = false;
		public int? lp = 0;
		#endregion Zmienne publiczne

		#region Konstruktor

		public Funkcje(string grupa, string funkcja, string funkcjaNazwa, string opis, bool? tablica, bool? parametr, bool? kodKreskowy, int? lp)
		{
			this.grupa = grupa;
			this.funkcja = funkcja;
			this.funkcjaNazwa = funkcjaNazwa;
			this.opis = opis;
			this.tablica = tablica;
			this.parametr = parametr;
			this.kodKreskowy = kodKreskowy;
			this.lp = lp;
		}

		/// <summary>
		/// Keeps the field initializers, so an object built here and filled by DataRow2Funkcje
		/// holds "", false or 0 for any column that could not be read.
		/// </summary>
		public Funkcje()
		{
		}
		#endregion Konstruktor

		#region Metody statyczne
		/// <summary>
		///  Metoda statyczna wykorzystywane przy edycji w przeglądnięciu tabeli "Funkcje"
		/// </summary>
		public static DataSet DajWszystko(DataSet ds)
		{
			// Loads the rows into the DataSet the caller passes, under the table name "Funkcje";
			// making funkcja the primary key afterwards lets callers locate rows by key with
			// Rows.Find.
			baza.PolDajDS_DA(@"select grupa, funkcja, funkcjaNazwa, opis, tablica, parametr, kodKreskowy, lp from Funkcje", "Funkcje", ds);
			ds.Tables["Funkcje"].PrimaryKey = new DataColumn[] { ds.Tables["Funkcje"].Columns["funkcja"]};
			return ds;
		}
		/// <summary>
		///  Metoda statyczna wykorzystywane przy edycji w przeglądnięciu tabeli "Funkcje"
		/// </summary>
		/// <param name="funkcja"> Klucz funkcji </param>
		public static Funkcje DajObiekt(string funkcja)
		{
			// Each query parameter is passed as three array entries: the value (DBNull when null),
			// its DbType and a size, here the string length or 1 for null. For the key "ABC" the
			// entries are "ABC", AnsiString, 3.
			DataTable dt = baza.PolDajDT_DA(@"select grupa, funkcja, funkcjaNazwa, opis, tablica, parametr, kodKreskowy, lp from Funkcje where funkcja=@0", new object[] {(object)funkcja ?? DBNull.Value, DbType.AnsiString, funkcja==null?(object)1:funkcja.Length});
			Funkcje tmp = null;
			// With no matching row the result is null; if several rows match, only the first is
			// converted.
			if(dt.Rows.Count > 0)
			{
				tmp = DataRow2Funkcje(dt.Rows[0]);
			}
			return tmp;
		}

		/// <summary>
		///  Metoda statyczna wykorzystywane przy sprawdzaniu obiektu klasy "Funkcje"
		/// </summary>
		/// <param name="funkcja"> Klucz funkcji </param>
        public static bool CzyIstnieje(string funkcja)
        {
            return baza.PolDajInt(@"select count(*) from Funkcje where funkcja=@0", new object[] {(object)funkcja ?? DBNull.Value, DbType.AnsiString, funkcja==null?(object)1:funkcja.Length}) > 0;
        }
		#endregion Metody statyczne

		#region Metody Dopisz, Modyfikuj, Usun

        /// <summary>
        ///  Metoda do dodania do bazy obiektu
        /// </summary>
        public bool Dopisz()
		{
			// Eight parameter triples in column order fill @0 to @7; booleans are sent with size
			// 1, lp as Int32 with size 4, and any null field becomes DBNull. The result is true
			// whenever PolBezW returns.
			baza.PolBezW(@"insert into Funkcje(grupa, funkcja, funkcjaNazwa, opis, tablica, parametr, kodKreskowy, lp) values (@0, @1, @2, @3, @4, @5, @6, @7)", 
			             new object[] {(object)grupa ?? DBNull.Value, DbType.AnsiString, grupa==null?(object)1:grupa.Length,
			             (object)funkcja ?? DBNull.Value, DbType.AnsiString, funkcja==null?(object)1:funkcja.Length,
			             (object)funkcjaNazwa ?? DBNull.Value, DbType.AnsiString, funkcjaNazwa==null?(object)1:funkcjaNazwa.Length,
			             (object)opis ?? DBNull.Value, DbType.AnsiString, opis==null?(object)1:opis.Length,
			             (!tablica.HasValue?DBNull.Value:(object)tablica), DbType.Boolean, (!tablica.HasValue?(object)1:1),
			             (!parametr.HasValue?DBNull.Value:(object)parametr), DbType.Boolean, (!parametr.HasValue?(object)1:1),
			             (!kodKreskowy.HasValue?DBNull.Value:(object)kodKreskowy), DbType.Boolean, (!kodKreskowy.HasValue?(object)1:1),
			             (!lp.HasValue?DBNull.Value:(object)lp), DbType.Int32, (!lp.HasValue?(object)1:4)
			            			            });
			return true;
		}

        /// <summary>
        ///  Metoda do modyfikowania obiektu w bazie
        /// </summary>
        public bool Modyfikuj()
		{
			// The WHERE clause uses the current funkcja, the same value written by funkcja=@1, so
			// this updates the row whose key equals the object's key and cannot move a row to a
			// new key; the ninth triple fills @8.
			baza.PolBezW(@"update Funkcje set grupa=@0, funkcja=@1, funkcjaNazwa=@2, opis=@3, tablica=@4, parametr=@5, kodKreskowy=@6, lp=@7 where funkcja=@8",
			             new object[] {(object)grupa ?? DBNull.Value, DbType.AnsiString, grupa==null?(object)1:grupa.Length,
			             (object)funkcja ?? DBNull.Value, DbType.AnsiString, funkcja==null?(object)1:funkcja.Length,
			             (object)funkcjaNazwa ?? DBNull.Value, DbType.AnsiString, funkcjaNazwa==null?(object)1:funkcjaNazwa.Length,
			             (object)opis ?? DBNull.Value, DbType.AnsiString, opis==null?(object)1:opis.Length,
			             (!tablica.HasValue?DBNull.Value:(object)tablica), DbType.Boolean, (!tablica.HasValue?(object)1:1),
			             (!parametr.HasValue?DBNull.Value:(object)parametr), DbType.Boolean, (!parametr.HasValue?(object)1:1),
			             (!kodKreskowy.HasValue?DBNull.Value:(object)kodKreskowy), DbType.Boolean, (!kodKreskowy.HasValue?(object)1:1),
			             (!lp.HasValue?DBNull.Value:(object)lp), DbType.Int32, (!lp.HasValue?(object)1:4),
			             (object)funkcja ?? DBNull.Value, DbType.AnsiString, funkcja==null?(object)1:funkcja.Length
			            });
			return true;
		}

        /// <summary>
        /// Metoda do usuwania obiektu w bazie
        /// </summary>
        public bool Usun()
        {
            // Opens the connection and a transaction so the update and delete below run together;
            // the value OtworzTransakcje returns decides whether this method also finishes them.
            baza.OtworzPolaczenie();
            bool jestTransakcja = baza.OtworzTransakcje();
            try
            {
                // Writes the object's current fields to its row first, then deletes that row by
                // the same key; when this method owns the transaction, a failure in either step
                // rolls both back.
                Modyfikuj();
                baza.PolBezW(@"delete from Funkcje where funkcja=@0 ",
                             new object[] {(object)funkcja ?? DBNull.Value, DbType.AnsiString, funkcja==null?(object)1:funkcja.Length
                            });
                // Commit and close happen only when the transaction was opened here; otherwise
                // they are left as they are.
                if (jestTransakcja)
                {
                    baza.ZamknijTransakcje(true);
                    baza.ZamknijPolaczenie();
                }
            }
            catch(Exception e)
            {
                // Rolls back and closes under the same condition, then rethrows so the caller
                // still sees the failure.
                if (jestTransakcja)
                {
                    baza.ZamknijTransakcje(false);
                    baza.ZamknijPolaczenie();
                }
                throw e;
            }
            return true;
        }
		#endregion Metody Dopisz, Modyfikuj, Usun

		#region Metody pomocnicze i konwertujące
        /// <summary>
        /// Metoda konwertująca z DataRow na obiekt klasy Funkcje.
        /// </summary>
        /// <param name="dr"> DataRow </param>
		public static Funkcje DataRow2Funkcje(DataRow dr)
		{
			try
			{
				Funkcje tmp = new Funkcje();
				 // Each column is read in its own try block, so a missing column or a value that
				 // does not parse leaves only that field at its default while the others are still
				 // filled.
				 try
				 		{
 								tmp.grupa = dr.IsNull("grupa") ? null : (string)dr["grupa"].ToString();
				 		}
				 		catch{}
				 try
				 		{
 								tmp.funkcja = dr.IsNull("funkcja") ? null : (string)dr["funkcja"].ToString();
				 		}
				 		catch{}
				 try
				 		{
 								tmp.funkcjaNazwa = dr.IsNull("funkcjaNazwa") ? null : (string)dr["funkcjaNazwa"].ToString();
				 		}
				 		catch{}
				 try
				 		{
 								tmp.opis = dr.IsNull("opis") ? null : (string)dr["opis"].ToString();
				 		}
				 		catch{}
				 try
				 		{
 								// Booleans and lp are converted through their text form: a bool
 								// column gives "True" or "False", which Boolean.Parse accepts, and
 								// an int value 7 gives "7" for int.Parse.
 								tmp.tablica = dr.IsNull("tablica") ? (bool?)null : (bool)Boolean.Parse(dr["tablica"].ToString());
				 		}
				 		catch{}
				 try
				 		{
 								tmp.parametr = dr.IsNull("parametr") ? (bool?)null : (bool)Boolean.Parse(dr["parametr"].ToString());
				 		}
				 		catch{}
				 try
				 		{
 								tmp.kodKreskowy = dr.IsNull("kodKreskowy") ? (bool?)null : (bool)Boolean.Parse(dr["kodKreskowy"].ToString());
				 		}
				 		catch{}
				 try
				 		{
 								tmp.lp = dr.IsNull("lp") ? (int?)null : (int)int.Parse(dr["lp"].ToString());
				 		}
				 		catch{}
                 return tmp;

            }
            catch
            {
                // Reached only when an exception escapes the inner blocks.
                return null;
            }
		}

        /// <summary>
        /// Metoda umożliwiająca wyszukanie pozycji w DataTable odpowiadającej obiektowi Funkcje
        /// </summary>
        /// <param name="x">Obiekt klasy Funkcje</param>
        /// <param name="dt">DataTable "Funkcje"</param>
        public static int SzukajPozWDT(Funkcje x, DataTable dt)
        {
            if (x != null)
            {
                int i = 0;
                // Linear scan comparing the funkcja column as text with x.funkcja, stopping at the
                // first match. With rows "A", "B", "C" and x.funkcja "B" it stops at i = 1; with
                // no match i reaches Rows.Count and -1 is returned.
                for (; i < dt.Rows.Count && dt.Rows[i]["funkcja"].ToString() != x.funkcja.ToString(); i++) { }
                if (i != dt.Rows.Count)
                {
                    return i;
                }
                return -1;
            }
            return -1;
        }

        /// <summary>
        /// Finds the first row whose named column, as text, equals wartKolumny and converts it with
        /// DataRow2Funkcje; returns null when no row matches or when the lookup throws, for example
        /// for a column name the table lacks.
        /// </summary>
        public static Funkcje SzukajPozWDTPoKolumnie(string nazwaKolumny, string wartKolumny, DataTable dt)
        {
            try
            {
                int i = 0;
                for (; i < dt.Rows.Count && dt.Rows[i][nazwaKolumny].ToString() != wartKolumny; i++) { }
                if (i == dt.Rows.Count)
                {
                    return null;
                }
                return DataRow2Funkcje(dt.Rows[i]);
            }
            catch
            {
                return null;
            }
        }


		#endregion Metody pomocnicze i konwertujące

		#region Metody I_

		// Interfejs nie obsługuje własności unikalnych dla 1 klasy
		public IKlasaDziedzinowa I_PobierzObiekt(string klucz)
		{
			// The IKlasaDziedzinowa members return fixed values and use neither the key nor the
			// database.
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
		#endregion Metody I_
	}
}
