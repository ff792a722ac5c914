/*
 * Maps rows of the Grupy table, keyed by the grupa column, to objects of this class and back. A
 * single static DostepBd, set through SetBaza before any other call, serves every instance and
 * every static method. Static methods read the whole table into a DataSet, fetch one object by key
 * or test whether a key exists. Instance methods insert, update or delete the row matching the
 * object's fields. DataRow2Grupy turns rows into objects both for the fetch and for the DataTable
 * search helpers.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using Infra.Standardy;
using Infra.Narzedzia;

namespace Infra.Narzedzia
{
    public class Grupy : Infra.Standardy.IKlasaDziedzinowa
    {
        /// <summary>
        /// Shared by all instances and static methods; it stays null until SetBaza runs, so any
        /// database method called before that throws a NullReferenceException.
        /// </summary>
        private static Infra.Bazy.DostepBd baza;
        private static Infra.Bezpieczenstwo.Uprawnienia upr;

        public static void SetBaza(Infra.Bazy.DostepBd baza1)
        {
            baza = baza1;
        }
        public static void SetUprawnienia(Infra.Bezpieczenstwo.Uprawnienia upr1)
        {
            upr = upr1;
        }
      
        //pola klasy
        public string grupa = "";
        public string opis = "";
        /// <summary>
        /// lp may hold null, which is written to the database as DBNull; a new object starts with
        /// 0.
        /// </summary>
        public Nullable<int> lp = 0;
      
        // konstruktor
        public Grupy(string grupa, string opis, Nullable<int> lp)
        {
            this.grupa = grupa;
            this.opis = opis;
            this.lp = lp;
        }

        public Grupy() {}

        //udostepnia DataSet
        public static DataSet DajWszystko(DataSet ds)
        {
         
          baza.PolDajDS_DA("select grupa, opis, lp from Grupy", "Grupy", ds);
          // Declaring grupa as primary key lets callers look rows up with Rows.Find, and adding a
          // second row with the same grupa then throws a ConstraintException.
          ds.Tables["Grupy"].PrimaryKey = new[] { ds.Tables["Grupy"].Columns["grupa"] };
          return ds;
        }

        //udostepnia obiekt klasy
        public static Grupy DajObiekt(string grupa)
        {
          // Each query parameter is passed as a triple of value, DbType and size: a null string
          // becomes DBNull with size 1, otherwise the size is its length, so grupa "ABC" goes as
          // "ABC", AnsiString, 3.
          DataTable dt  = baza.PolDajDT_DA("select grupa, opis, lp from Grupy where grupa=@0", (grupa == null ? (object)DBNull.Value : grupa), DbType.AnsiString, (grupa == null ? 1 : grupa.Length));
          Grupy o = null;
          // Returns the first matching row as an object, or null when the key matches nothing.
          if (dt.Rows.Count > 0)
          {
            o = DataRow2Grupy(dt.Rows[0]);
          }
          return o;
        }
      
        //odpowiada na pytanie czy istnieje taki obiekt
        public static bool CzyIstnieje(string grupa) 
        {
          string kwerenda = "select count(*) from Grupy where grupa=@0";
          // True when at least one row has this grupa; a null key is sent as DBNull.
          return baza.PolDajInt(kwerenda       , (grupa == null ? (object)DBNull.Value : grupa), DbType.AnsiString, (grupa == null ? 1 : grupa.Length)) > 0;
        }
        
        //dopisuje obiekt do bazy danych
        public bool Dopisz()
        {
          string kwerenda = "insert into Grupy(grupa, opis, lp) values (@0, @1, @2)";
          // An int lp is sent with size 4, and a null lp goes as DBNull with size 1; the method
          // returns true once the call returns.
          baza.PolBezW(kwerenda, (grupa == null ? (object)DBNull.Value : grupa), DbType.AnsiString, (grupa == null ? 1 : grupa.Length), (opis == null ? (object)DBNull.Value : opis), DbType.AnsiString, (opis == null ? 1 : opis.Length), (!lp.HasValue ? (object)DBNull.Value : (object)(int)lp), DbType.Int32, (!lp.HasValue ? 1 : 4));
          return true;
        }

        //dokonuje modyfikacji w bazie danych
        public bool Modyfikuj()
        {
          string kwerenda = "update Grupy set grupa=@0, opis=@1, lp=@2 where grupa=@3";
          baza.PolBezW(kwerenda, (grupa == null ? (object)DBNull.Value : grupa), DbType.AnsiString, (grupa == null ? 1 : grupa.Length), (opis == null ? (object)DBNull.Value : opis), DbType.AnsiString, (opis == null ? 1 : opis.Length), (!lp.HasValue ? (object)DBNull.Value : (object)(int)lp), DbType.Int32, (!lp.HasValue ? 1 : 4), (this.grupa == null ? (object)DBNull.Value : this.grupa), DbType.AnsiString, (this.grupa == null ? 1 : grupa.Length));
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
                string kwerenda = "delete from Grupy where grupa=@0 ";
                baza.PolBezW(kwerenda, (grupa == null ? (object)DBNull.Value : grupa), DbType.AnsiString, (grupa == null ? 1 : grupa.Length));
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
        public static Grupy DataRow2Grupy(DataRow dr)
        {
          // The outer catch returns null if building the object fails.
          try
          { 
            Grupy o = new Grupy();
            // Each column is read in its own try, so a missing or unreadable column leaves that
            // field at its initial value ("" or 0) instead of losing the whole row.
            try
            {
              o.grupa = dr.IsNull("grupa") ? (string)null : (string)dr["grupa"].ToString();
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
              // lp goes through its string form, so a stored 7 becomes "7" and then 7; if parsing
              // fails, lp stays 0.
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
        /// Linear search for the first row whose grupa, as a string, equals x.grupa; returns its
        /// index, or -1 when x is null or no row matches. For rows "A", "B" and x.grupa "B" it
        /// returns 1. A null x.grupa throws a NullReferenceException.
        /// </summary>
        public static int SzukajPozWDT(Grupy x, DataTable dt)
        {
          if (x != null)
          {
            int i;
            for (i = 0; (i < dt.Rows.Count) && (dt.Rows[i]["grupa"].ToString() != x.grupa.ToString()); i++)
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
        /// Scans for the first row whose named column, as a string, equals wartKolumny and returns
        /// that row as an object; returns null when nothing matches or any exception occurs, such
        /// as an unknown column name.
        /// </summary>
        public static Grupy SzukajPozWDTPoKolumnie(string nazwaKolumny, string wartKolumny, DataTable dt)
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
            return Infra.Narzedzia.Grupy.DataRow2Grupy(dt.Rows[i]);
          }
          catch
          {
            return null;
          }
        }
        //interfejsowe
        //klasa implementuje interfejs Infra.Standardy.IKlasaDziedzinowa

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
