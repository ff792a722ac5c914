/*
 * Maps rows of the TypyGrupy database table, identified by the combination of kategoria, typ and
 * grupa, to objects of this class and back. Static methods read through a shared DostepBd set by
 * SetBaza, which must happen before any of them runs: DajWszystko fills a DataSet, DajObiekt and
 * CzyIstnieje look up one key, and DataRow2TypyGrupy turns rows into objects. Instance methods
 * Dopisz, Modyfikuj and Usun write the object's current three fields back. The search helpers scan
 * an already loaded DataTable in memory without going to the database.
 */
namespace Infra.Narzedzia {
    using System;
    using Infra.Bazy;
    using System.Data;
    using Infra.Bezpieczenstwo;
    using Infra.Standardy;

    public class TypyGrupy
        : IKlasaDziedzinowa {
        /// <summary>
        /// Shared by every instance and static method; each database call dereferences it, so
        /// SetBaza has to be called first.
        /// </summary>
        private static DostepBd baza;
        private static Uprawnienia upr;
        public static void SetBaza(DostepBd baza1) {
            baza = baza1;
        }
        public static void SetUprawnienia(Uprawnienia upr1) {
            upr = upr1;
        }

        /// <summary>
        /// Fields start as empty strings, but the constructor or DataRow2TypyGrupy can set them to
        /// null, which is then sent to the database as DBNull.
        /// </summary>
        public String kategoria = "";
        public String typ = "";
        public String grupa = "";

        public TypyGrupy(String kategoria, String typ, String grupa) {
            this.kategoria = kategoria;
            this.typ = typ;
            this.grupa = grupa;
        }
        public TypyGrupy() {
        }
        public static DataSet DajWszystko(DataSet ds) {
            baza.PolDajDS_DA("select kategoria, typ, grupa from TypyGrupy", "TypyGrupy", ds);
            // The three columns together form the key, so rows can be found with Rows.Find on the
            // composite key; if loaded rows repeat a key, setting the key throws.
            ds.Tables["TypyGrupy"].PrimaryKey = new DataColumn[] { ds.Tables["TypyGrupy"].Columns["kategoria"], ds.Tables["TypyGrupy"].Columns["typ"], ds.Tables["TypyGrupy"].Columns["grupa"] };
            return ds;
        }
        public static TypyGrupy DajObiekt(String kategoria, String typ, String grupa) {
            // Each parameter is a triple of value (or DBNull), AnsiString type and size, where
            // size is the string length or 1 for null, e.g. "abc" gives 3.
            DataTable dt = baza.PolDajDT_DA("select kategoria, typ, grupa from TypyGrupy where kategoria=@0 AND typ=@1 AND grupa=@2", (object)kategoria ?? DBNull.Value, DbType.AnsiString, kategoria == null ? 1 : kategoria.Length, (object)typ ?? DBNull.Value, DbType.AnsiString, typ == null ? 1 : typ.Length, (object)grupa ?? DBNull.Value, DbType.AnsiString, grupa == null ? 1 : grupa.Length);
            TypyGrupy x = null;
            // Only the first row is used, and null is returned when no row matches.
            if(dt.Rows.Count > 0)
                x = TypyGrupy.DataRow2TypyGrupy(dt.Rows[0]);
            return x;
        }
        public static bool CzyIstnieje(String kategoria, String typ, String grupa) {
            // True when at least one row has the exact key triple.
            return baza.PolDajInt("select count(*) from TypyGrupy where kategoria=@0 AND typ=@1 AND grupa=@2", (object)kategoria ?? DBNull.Value, DbType.AnsiString, kategoria == null ? 1 : kategoria.Length, (object)typ ?? DBNull.Value, DbType.AnsiString, typ == null ? 1 : typ.Length, (object)grupa ?? DBNull.Value, DbType.AnsiString, grupa == null ? 1 : grupa.Length) > 0;
        }
        public bool Dopisz() {
            baza.PolBezW("insert into TypyGrupy(kategoria, typ, grupa) values (@0, @1, @2)", (object)kategoria ?? DBNull.Value, DbType.AnsiString, kategoria == null ? 1 : kategoria.Length, (object)typ ?? DBNull.Value, DbType.AnsiString, typ == null ? 1 : typ.Length, (object)grupa ?? DBNull.Value, DbType.AnsiString, grupa == null ? 1 : grupa.Length);
            
            // The result is always true; a failed insert is reported only by an exception from the
            // database layer.
            return true;
        }
        public bool Modyfikuj() {
            // The where clause binds the same current field values as the set clause, so @3 to @5
            // repeat @0 to @2.
            baza.PolBezW("update TypyGrupy set kategoria=@0, typ=@1, grupa=@2 where kategoria=@3 and typ=@4 and grupa=@5", (object)kategoria ?? DBNull.Value, DbType.AnsiString, kategoria == null ? 1 : kategoria.Length, (object)typ ?? DBNull.Value, DbType.AnsiString, typ == null ? 1 : typ.Length, (object)grupa ?? DBNull.Value, DbType.AnsiString, grupa == null ? 1 : grupa.Length, (object)kategoria ?? DBNull.Value, DbType.AnsiString, kategoria == null ? 1 : kategoria.Length, (object)typ ?? DBNull.Value, DbType.AnsiString, typ == null ? 1 : typ.Length, (object)grupa ?? DBNull.Value, DbType.AnsiString, grupa == null ? 1 : grupa.Length);
            
            return true;
        }
        public bool Usun() {
            baza.OtworzPolaczenie();
            // nowaTrans is true only when this call started the transaction, and only then does it
            // commit and close; otherwise an outer caller owns the transaction.
            bool nowaTrans=baza.OtworzTransakcje();
            try {
                Modyfikuj();
                baza.PolBezW("delete from TypyGrupy where kategoria=@0 and typ=@1 and grupa=@2 ", (object)kategoria ?? DBNull.Value, DbType.AnsiString, kategoria == null ? 1 : kategoria.Length, (object)typ ?? DBNull.Value, DbType.AnsiString, typ == null ? 1 : typ.Length, (object)grupa ?? DBNull.Value, DbType.AnsiString, grupa == null ? 1 : grupa.Length);
                if (nowaTrans) {
                    baza.ZamknijTransakcje(true);
                    baza.ZamknijPolaczenie();
                }
            } catch (Exception ex) {
                // Rolls back only a transaction this call owns, then rethrows so the caller sees
                // the failure.
                if(nowaTrans) {
                    baza.ZamknijTransakcje(false);
                    baza.ZamknijPolaczenie();
                }
                throw ex;
            }
            return true;
        }
        public static TypyGrupy DataRow2TypyGrupy(DataRow dr) {
            try {
                TypyGrupy dz = new TypyGrupy();
                // Each column is read on its own, so a missing column leaves that field at its
                // default "" while DBNull becomes null.
                try { dz.kategoria = dr.IsNull("kategoria") ? null : dr["kategoria"].ToString(); } catch { }
                try { dz.typ = dr.IsNull("typ") ? null : dr["typ"].ToString(); } catch { }
                try { dz.grupa = dr.IsNull("grupa") ? null : dr["grupa"].ToString(); } catch { }

                return dz;
            } catch { return null; }
        }
        public static int SzukajPozWDT(TypyGrupy x, DataTable dt) {
            if(x != null) {
                int i;
                // Linear scan comparing string forms of all three columns; for rows
                // (A,1,x),(A,1,y) and key (A,1,y) it stops at index 1.
                for(i = 0; i < dt.Rows.Count && (dt.Rows[i]["kategoria"].ToString() != x.kategoria.ToString() || dt.Rows[i]["typ"].ToString() != x.typ.ToString() || dt.Rows[i]["grupa"].ToString() != x.grupa.ToString()); i++) ;
                if(i != dt.Rows.Count) return i;
                return -1;
            }
            return -1;
        }
        public static TypyGrupy SzukajPozWDTPoKolumnie(string nazwaKolumny, String wartKolumny, DataTable dt) {
            try {
                int i;
                // DBNull cells convert to "", so an empty wartKolumny matches them; an unknown
                // column name lands in the catch and gives null.
                for(i = 0; i < dt.Rows.Count && dt.Rows[i][nazwaKolumny].ToString() != wartKolumny; i++) ;
                if(i == dt.Rows.Count) return null;
                return DataRow2TypyGrupy(dt.Rows[i]);
            } catch { return null; }
        }

        /// <summary>
        /// These interface members return fixed values and ignore the key.
        /// </summary>
        public IKlasaDziedzinowa I_PobierzObiekt(string klucz) {
            return null;
        }
        public bool I_SprawdzPoprawnosc(string klucz) {
            return false;
        }
        public string I_PobierzOpis(string klucz) {
            return "";
        }
        public string I_DajKlucz() {
            return "";
        }
    }
}
