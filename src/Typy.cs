/*
 * Maps rows of the Typy table, keyed by the pair of kategoria and typ, to objects of this class
 * and back. A single static DostepBd, set through SetBaza before any other call, serves every
 * instance and every static method. Static methods load the whole table into a DataSet, fetch one
 * object by its two-part key or test whether that key exists. Instance methods insert, update or
 * delete the row matching the object's fields. DataRow2Typy converts rows into objects for both
 * the fetch and the DataTable search helpers.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using Infra.Standardy;
using Infra.Narzedzia;

namespace Infra.Narzedzia
{
    public class Typy
    {
        /// <summary>
        /// Shared by all instances and static methods; it stays null until SetBaza runs, so any
        /// database method called before that throws a NullReferenceException.
        /// </summary>
        private static Infra.Bazy.DostepBd baza;

        public static void SetBaza(Infra.Bazy.DostepBd baza1)
        {
            baza = baza1;
        }
      
        //pola klasy
        public string kategoria = "";
        public string typ = "";
        public string opis = "";
        /// <summary>
        /// lp may hold null, which is stored as DBNull; a new object starts with 0.
        /// </summary>
        public Nullable<int> lp = 0;
      
        // konstruktor
        public Typy(string kategoria, string typ, string opis, Nullable<int> lp)
        {
            this.kategoria = kategoria;
            this.typ = typ;
            this.opis = opis;
            this.lp = lp;
        }

        public Typy() {}

        //udostepnia DataSet
        public static DataSet DajWszystko(DataSet ds)
        {
         
          baza.PolDajDS_DA("select kategoria, typ, opis, lp from Typy", "Typy", ds);
          // The key spans two columns, so Rows.Find needs both values, for example new object[] {
          // kategoria, typ }, and two rows may share a kategoria as long as their typ differs.
          ds.Tables["Typy"].PrimaryKey = new[] { ds.Tables["Typy"].Columns["kategoria"], ds.Tables["Typy"].Columns["typ"] };
          return ds;
        }

        //udostepnia obiekt klasy
        public static Typy DajObiekt(string kategoria, string typ)
        {
          // Each parameter is a triple of value, DbType and size: a null string goes as DBNull
          // with size 1, otherwise with its length, so kategoria "AB" and typ "X" go as "AB"/3?
          // no: "AB" with size 2 and "X" with size 1.
          DataTable dt  = baza.PolDajDT_DA("select kategoria, typ, opis, lp from Typy where kategoria=@0 AND typ=@1", (kategoria == null ? (object)DBNull.Value : kategoria), DbType.AnsiString, (kategoria == null ? 1 : kategoria.Length), (typ == null ? (object)DBNull.Value : typ), DbType.AnsiString, (typ == null ? 1 : typ.Length));
          Typy o = null;
          // Returns the first matching row as an object, or null when no row has both values.
          if (dt.Rows.Count > 0)
          {
            o = DataRow2Typy(dt.Rows[0]);
          }
          return o;
        }
      
        //odpowiada na pytanie czy istnieje taki obiekt
        public static bool CzyIstnieje(string kategoria, string typ) 
        {
          string kwerenda = "select count(*) from Typy where kategoria=@0 AND typ=@1";
          // True when at least one row matches both kategoria and typ; a null part is sent as
          // DBNull, so such a row is counted only if the database treats it as equal.
          return baza.PolDajInt(kwerenda       , (kategoria == null ? (object)DBNull.Value : kategoria), DbType.AnsiString, (kategoria == null ? 1 : kategoria.Length), (typ == null ? (object)DBNull.Value : typ), DbType.AnsiString, (typ == null ? 1 : typ.Length)) > 0;
        }
        
        //dopisuje obiekt do bazy danych
        public bool Dopisz()
        {
          string kwerenda = "insert into Typy(kategoria, typ, opis, lp) values (@0, @1, @2, @3)";
          // Four parameters follow the column order of the insert; an int lp is sent with size 4,
          // a null lp as DBNull with size 1, and the method returns true once the call returns.
          baza.PolBezW(kwerenda, (kategoria == null ? (object)DBNull.Value : kategoria), DbType.AnsiString, (kategoria == null ? 1 : kategoria.Length), (typ == null ? (object)DBNull.Value : typ), DbType.AnsiString, (typ == null ? 1 : typ.Length), (opis == null ? (object)DBNull.Value : opis), DbType.AnsiString, (opis == null ? 1 : opis.Length), (!lp.HasValue ? (object)DBNull.Value : (object)(int)lp), DbType.Int32, (!lp.HasValue ? 1 : 4));
          return true;
        }

        //dokonuje modyfikacji w bazie danych
        public bool Modyfikuj()
        {
          string kwerenda = "update Typy set kategoria=@0, typ=@1, opis=@2, lp=@3 where kategoria=@4 and typ=@5";
          baza.PolBezW(kwerenda, (kategoria == null ? (object)DBNull.Value : kategoria), DbType.AnsiString, (kategoria == null ? 1 : kategoria.Length), (typ == null ? (object)DBNull.Value : typ), DbType.AnsiString, (typ == null ? 1 : typ.Length), (opis == null ? (object)DBNull.Value : opis), DbType.AnsiString, (opis == null ? 1 : opis.Length), (!lp.HasValue ? (object)DBNull.Value : (object)(int)lp), DbType.Int32, (!lp.HasValue ? 1 : 4), (this.kategoria == null ? (object)DBNull.Value : this.kategoria), DbType.AnsiString, (this.kategoria == null ? 1 : kategoria.Length), (this.typ == null ? (object)DBNull.Value : this.typ), DbType.AnsiString, (this.typ == null ? 1 : typ.Length));
          return true;
        }

        //usuwa obiekt z bazy danych
        public bool Usun()
        {
            baza.OtworzPolaczenie();
            // The result of OtworzTransakcje decides ownership: only when it returns true does
            // this method commit or roll back and close the connection; otherwise it leaves both
            // as they were.
            bool czyTrans = baza.OtworzTransakcje();
            try
            {
                // The update and the delete run in the same transaction when one was opened here,
                // so a failure in either rolls both back.
                Modyfikuj();
                //usuniecie
                string kwerenda = "delete from Typy where kategoria=@0 and typ=@1 ";
                baza.PolBezW(kwerenda, (kategoria == null ? (object)DBNull.Value : kategoria), DbType.AnsiString, (kategoria == null ? 1 : kategoria.Length), (typ == null ? (object)DBNull.Value : typ), DbType.AnsiString, (typ == null ? 1 : typ.Length));
                if (czyTrans)
                {
                    baza.ZamknijTransakcje(true);
                    baza.ZamknijPolaczenie();
                }
            }
            catch (Exception e)
            {
                // On failure the transaction is rolled back only when this method opened it, and
                // the exception is then passed on to the caller.
                if (czyTrans)
                {
                    baza.ZamknijTransakcje(false);
                    baza.ZamknijPolaczenie();

                }
                throw e;
            }
            return true;
        }

        //konwertuje DataRow na obiekt klasy
        public static Typy DataRow2Typy(DataRow dr)
        {
          // The outer catch returns null if building the object fails.
          try
          { 
            Typy o = new Typy();
            // Each column is read in its own try, so a missing or unreadable column leaves that
            // field at its initial value ("" or 0) instead of losing the whole row.
            try
            {
              o.kategoria = dr.IsNull("kategoria") ? (string)null : (string)dr["kategoria"].ToString();
            }
            catch
            {}
            try
            {
              o.typ = dr.IsNull("typ") ? (string)null : (string)dr["typ"].ToString();
            }
            catch
            {}
            try
            {
              o.opis = dr.IsNull("opis") ? (string)null : (string)dr["opis"].ToString();
            }
            catch
            {}
            try
            {
              // lp goes through its string form, so a stored 12 becomes "12" and then 12; if
              // parsing fails, lp stays 0.
              o.lp = !dr.IsNull("lp") ? (Nullable<int>)int.Parse(dr["lp"].ToString()) : (Nullable<int>)null;;
            }
            catch
            {}          
            return o;
          }
          catch            
          {
            return null;
          }
        }

        /// <summary>
        /// Linear search for the first row matching both key parts as strings; returns its index,
        /// or -1 when x is null or nothing matches. A null kategoria or typ in x throws a
        /// NullReferenceException.
        /// </summary>
        public static int SzukajPozWDT(Typy x, DataTable dt)
        {
          if (x != null)
          {
            int i;
            // The loop keeps going while either part differs and stops only on a row where both
            // match: for rows ("K","A") and ("K","B") and x = ("K","B"), row 0 differs in typ, so
            // the result is 1.
            for (i = 0; (i < dt.Rows.Count) && ((dt.Rows[i]["kategoria"].ToString() != x.kategoria.ToString()) || (dt.Rows[i]["typ"].ToString() != x.typ.ToString())); i++)
            {
            }
            if (i != dt.Rows.Count)
            {
              return i;
            }
          }
          return -1;
        }

        /// <summary>
        /// Scans for the first row whose named column, as a string, equals wartKolumny; only one
        /// column is compared, so with several rows sharing a kategoria the earliest one is
        /// returned. Returns null when nothing matches or any exception occurs, such as an unknown
        /// column name.
        /// </summary>
        public static Typy SzukajPozWDTPoKolumnie(string nazwaKolumny, string wartKolumny, DataTable dt)
        {
          try
          {
            int i;
            for (i = 0; (i < dt.Rows.Count) && (dt.Rows[i][nazwaKolumny].ToString() != wartKolumny); i++)
            {
            }
            if (i == dt.Rows.Count)
            {
              return null;                
            }
            return Infra.Narzedzia.Typy.DataRow2Typy(dt.Rows[i]);
          }
          catch
          {
            return null;
          }
        }
        //interfejsowe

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
          string opis = "";
          return opis;
        }
      
        public string I_DajKlucz()
        {
          string klucz = "";
          return klucz;
        }

    }

    
}
