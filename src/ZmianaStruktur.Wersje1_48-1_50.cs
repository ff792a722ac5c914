/*
 * Brings the database schema up through three levels, with one method per level, and each method
 * relies on the analBazy, baza, splash, ostatniKomunikat and pokazujKomunikaty members the partial
 * class shares. Each method sets its progress text on splash and calls analBazy.DajSingleMode with
 * true. It then applies its changes, calls DajSingleMode with false and returns true. A helper
 * that returns false, or an exception from the SQL batch, makes the method return false at once.
 * Raw SQL goes through baza inside one connection and transaction. Column and key changes go
 * through analBazy helpers that take an ArrayList of definitions. Every table script is guarded by
 * an existence check, so a step can run again over tables it has already created.
 */
#region Using

using System;
using System.Collections;
using Infra;
using Infra.Bazy;
using Infra.Formy; 
using System.Windows.Forms;

#endregion

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {

#region Wersja

#region Wersja1_48

        /// <summary>
        /// Creates KPStZatrSoS with its key and its link to KPStZatrS, then rebuilds the primary
        /// key of XMPK from three columns; false means the step stopped at the first failed call.
        /// </summary>
        private bool Wersja1_48()
        {
            // Untyped list that is reused for each helper call; in this step it holds plain column
            // names for the key change.
            ArrayList defPol = new ArrayList();
            splash.Napis = "Zmieniam struktury do wersji 1.48";

            // Called with true before any change and with false at the end; a false result here
            // stops the step before anything is touched.
            if (!analBazy.DajSingleMode(true)) return false;

            // The whole script runs only when sysobjects has no user table named KPStZatrSoS, so a
            // rerun skips both the table and its two constraints. The primary key is the six
            // foreign key columns plus NrDef and LpPrez, so one KPStZatrS row can own many rows
            // here, for example NrDef 1 with LpPrez 1 and LpPrez 2. KPStZatrS must already have a
            // key on those six columns, or the foreign key fails and takes the batch with it.
            string sql =
            @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPStZatrSoS') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPStZatrSoS (
                SySlow varchar(3) not null,
                LpNaliczenia int not null,
                NrEwid int not null,
                NrUmowy varchar(10) not null,
                TypUmowy char(1) not null,
                DataZmiany datetime not null,
                NrDef smallint not null,
                LpPrez smallint not null,
                SySlowElem varchar(3) not null,
                KodElem varchar(7) not null,
                AdresPop varchar(100) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPStZatrSoS
                add constraint KPStZatrSoS_PK primary key clustered 
                (SySlow, LpNaliczenia, NrEwid, NrUmowy, TypUmowy, DataZmiany, NrDef, LpPrez)
            alter table KPStZatrSoS
                add constraint KPStZatrS_KPStZatrSoS_FK1 foreign key 
                    (SySlow, LpNaliczenia, NrEwid, NrUmowy, TypUmowy, DataZmiany)
                 references KPStZatrS 
                    (SySlow, LpNaliczenia, NrEwid, NrUmowy, TypUmowy, DataZmiany) 
                    on update NO ACTION on delete NO ACTION
            end
";

            // The connection and the transaction exist only for this script and are closed inside
            // the try, before the key change below.
            try
            {
                baza.OtworzPolaczenie();
                baza.OtworzTransakcje();
                // The entire script goes in one PolBezW call, so an error in the create or in
                // either alter ends in the catch below.
                baza.PolBezW(sql);
                // Closed with true only after the script returned without an exception; the catch
                // closes it with false instead.
                baza.ZamknijTransakcje(true);
                baza.ZamknijPolaczenie();
            }
            catch (Exception ex)
            {
                // Reached on an exception from opening, running or closing; the transaction is
                // closed with false and the connection is closed before the message is kept.
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
                // The full exception text, stack included, stays in ostatniKomunikat after the
                // false return; the message box appears only when pokazujKomunikaty is set.
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // Column list for the new XMPK key, handed to ZmienPKTabeli in this order with OkresO
            // first.
            defPol.Clear();
            defPol.Add("OkresO");
            defPol.Add("SySlow");
            defPol.Add("SyMPK");
            // This runs only after the table script succeeded; a false result ends the step before
            // DajSingleMode(false) is called.
            if (!analBazy.ZmienPKTabeli("XMPK", defPol)) return false;

            // Reached only when both the script and the key change succeeded.
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

#endregion

#region Wersja1_49

        /// <summary>
        /// Adds Lp and Priorytet to XSlowOperator, then rebuilds its primary key with Lp as the
        /// last of six columns.
        /// </summary>
        private bool Wersja1_49()
        {
            ArrayList defPol = new ArrayList();
            splash.Napis = "Zmieniam struktury do wersji 1.49";

            if (!analBazy.DajSingleMode(true)) return false;

            // Here the list holds DefPolTabeli objects rather than names, so it must be cleared
            // before the key list is built from strings.
            defPol.Clear();
            // Both new columns are smallint; the other constructor arguments are passed as they
            // stand.
            defPol.Add(new DefPolTabeli
                (6, "Lp", "smallint", 0, 0, 0, "", false));
            defPol.Add(new DefPolTabeli
                (14, "Priorytet", "smallint", 0, 0, 0, "", false));
            // The columns are added first because the key list below names Lp, which must exist
            // before a key can include it.
            if (!analBazy.DodajPolaDoTabeli("XSlowOperator", defPol)) return false;

            // With Lp in the key, rows that share Operator, SySlow, Tabela, Okres and Dzialanie
            // can coexist when their Lp differs, for example Lp 1 and Lp 2.
            defPol.Clear();
            defPol.Add("Operator");
            defPol.Add("SySlow");
            defPol.Add("Tabela");
            defPol.Add("Okres");
            defPol.Add("Dzialanie");
            defPol.Add("Lp");
            // A false result stops the step after the columns have already been added.
            if (!analBazy.ZmienPKTabeli("XSlowOperator", defPol)) return false;

            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

#endregion

#region Wersja1_50

        /// <summary>
        /// Creates the seniority, limit and external employment tables in one script and then ends
        /// single mode; unlike the two steps above, it makes no column or key change through
        /// analBazy.
        /// </summary>
        private bool Wersja1_50()
        {
            ArrayList defPol = new ArrayList();
            splash.Napis = "Zmieniam struktury do wersji 1.50";

            // Same entry check as the other steps; nothing below runs when it fails.
            if (!analBazy.DajSingleMode(true)) return false;

            // Order matters: KPStazNaglowki comes first because five later tables reference its
            // RodzStazu, and KPObcyPrac comes before KPObcyPracStaz. XSlSkPl, KPKUPiC and KPKOP
            // must already exist. Each block has its own existence check, so a rerun creates only
            // the tables that are still missing, together with their constraints.
            // KPStazNaglowki.KodSkl is nullable, and SQL Server does not check a foreign key on
            // null, so a header may name no XSlSkPl row. In KPStazTWymiary, for RodzStazu 1,
            // NrTablicySt 1 and one DataZmiany, StazMin 5.00 and 10.00 may coexist, but not 5.00
            // twice.
            string sql =
            @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPStazNaglowki') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPStazNaglowki (
                RodzStazu smallint not null,
                NazwaSkr varchar(35) not null,
                Kalendarzowo bit not null,
                RazyEtat bit not null,
                ProporcjaPelnyMcZatrud bit not null,
                SyJeWymiaru varchar(10) not null,
                DzienObliczWymiaruPlace char(1) not null,
                RodzStazPowiazany smallint not null,
                KodSkl varchar(8) null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPStazNaglowki
                add constraint KPStazNaglowki_PK primary key clustered 
                (RodzStazu)
            alter table KPStazNaglowki
                add constraint XSlSkPl_KPStazNaglowki_FK1 foreign key 
                    (KodSkl)
                 references XSlSkPl 
                    (KodSkl) 
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPStazKluczOdlicz') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPStazKluczOdlicz (
                RodzStazu smallint not null,
                KodSkl varchar(8) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPStazKluczOdlicz
                add constraint KPStazKluczOdlicz_PK primary key clustered 
                (RodzStazu, KodSkl)
            alter table KPStazKluczOdlicz
                add constraint KPStazNaglowki_KPStazKluczOdlicz_FK1 foreign key 
                    (RodzStazu)
                 references KPStazNaglowki 
                    (RodzStazu) 
                    on update NO ACTION on delete NO ACTION
            alter table KPStazKluczOdlicz
                add constraint XSlSkPl_KPStazKluczOdlicz_FK1 foreign key 
                    (KodSkl)
                 references XSlSkPl 
                    (KodSkl) 
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPStazTWymiary') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPStazTWymiary (
                RodzStazu smallint not null,
                NrTablicySt smallint not null,
                DataZmiany datetime not null,
                StazMin decimal(10,2) not null,
                StazMax decimal(10,2) not null,
                NazwaTablicySt varchar(35) not null,
                Wymiar decimal(10,2) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPStazTWymiary
                add constraint KPStazTWymiary_PK primary key clustered 
                (RodzStazu, NrTablicySt, DataZmiany, StazMin)
            alter table KPStazTWymiary
                add constraint KPStazNaglowki_KPStazTWymiary_FK1 foreign key 
                    (RodzStazu)
                 references KPStazNaglowki 
                    (RodzStazu) 
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPUPStaz')
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPUPStaz (
                NrEwid int not null,
                TypUmowy char(1) not null,
                NrUmowy varchar(10) not null,
                RodzStazu smallint not null,
                Zalicz char(1) not null,
                ZalOkrOd datetime null,
                ZalOkrDo datetime null,
                LLMMDD varchar(8) not null,
                DataCiagl datetime null,
                OkresyZaliczDni int not null,
                OkresyOdliczDni int not null,
                KorektaDni int not null,
                NrTablicySt smallint not null,
                DataUprWyplaty datetime null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPUPStaz
                add constraint KPUPStaz_PK primary key clustered 
                (NrEwid, TypUmowy, NrUmowy, RodzStazu)
            alter table KPUPStaz
                add constraint KPStazNaglowki_KPUPStaz_FK1 foreign key 
                    (RodzStazu)
                 references KPStazNaglowki 
                    (RodzStazu) 
                    on update NO ACTION on delete NO ACTION
            alter table KPUPStaz
                add constraint KPKUPiC_KPUpStaz_FK1 foreign key 
                    (TypUmowy, NrEwid, NrUmowy)
                 references KPKUPiC 
                    (TypUmowy, NrEwid, NrUmowy) 
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPLimityAbsPrac') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPLimityAbsPrac (
                NrEwid int not null,
                Rok smallint not null,
                PodstDodat char(1) not null,
                KodSkl varchar(8) not null,
                DataUprawn datetime not null,
                LpZapisu int not null,
                TypUmowy char(1) not null,
                NrUmowy varchar(10) not null,
                Akcja varchar(3) not null,
                WymEtatu varchar(7) not null,
                NormaDob decimal(4,2) not null,
                WymNabytyStaz decimal(7,2) not null,
                WymNabytyStazEtat decimal(7,2) not null,
                Opis varchar(80) not null,
                IlMcyZatrudn smallint not null,
                WymPrzysPropDni decimal(7,2) not null,
                LimitDni decimal(7,2) not null,
                LimitGodz decimal(7,2) not null,
                LimitNaZadanie decimal(7,2) not null,
                ZapisOperatora bit not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPLimityAbsPrac
                add constraint KPLimityAbsPrac_PK primary key clustered 
                (NrEwid, Rok, PodstDodat, KodSkl, DataUprawn, LpZapisu)
            alter table KPLimityAbsPrac
                add constraint XSlSkPl_KPLimityAbsPrac_FK1 foreign key 
                    (KodSkl)
                 references XSlSkPl 
                    (KodSkl) 
                    on update NO ACTION on delete NO ACTION
            alter table KPLimityAbsPrac
                add constraint KPKUPiC_KPLimityAbsPrac_FK1 foreign key 
                    (TypUmowy, NrEwid, NrUmowy)
                 references KPKUPiC 
                    (TypUmowy, NrEwid, NrUmowy) 
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPAbsencStaz') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPAbsencStaz (
                RodzStazu smallint not null,
                NrEwid int not null,
                PodstDodat char(1) not null,
                KodAbsencji varchar(8) not null,
                OdlOkrOd datetime not null,
                OdlOkrDo datetime null,
                Odlicz char(1) null,
                TypUmowy char(1) not null,
                NrUmowy varchar(10) not null,
                LLMMDD varchar(8) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPAbsencStaz
                add constraint KPAbsencStaz_PK primary key clustered 
                (RodzStazu, NrEwid, PodstDodat, KodAbsencji, OdlOkrOd)
            alter table KPAbsencStaz
                add constraint KPStazNaglowki_KPAbsencStaz_FK1 foreign key 
                    (RodzStazu)
                 references KPStazNaglowki 
                    (RodzStazu) 
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPAbsencStaz') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPAbsencStaz (
                RodzStazu smallint not null,
                NrEwid int not null,
                PodstDodat char(1) not null,
                KodAbsencji varchar(8) not null,
                OdlOkrOd datetime not null,
                OdlOkrDo datetime null,
                Odlicz char(1) null,
                TypUmowy char(1) not null,
                NrUmowy varchar(10) not null,
                LLMMDD varchar(8) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPAbsencStaz
                add constraint KPAbsencStaz_PK primary key clustered 
                (RodzStazu, NrEwid, PodstDodat, KodAbsencji, OdlOkrOd)
            alter table KPAbsencStaz
                add constraint KPStazNaglowki_KPAbsencStaz_FK1 foreign key 
                    (RodzStazu)
                 references KPStazNaglowki 
                    (RodzStazu) 
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPObcyPrac') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPObcyPrac (
                NrEwid int not null,
                LpZapisu int not null,
                DzZatrOd datetime null,
                DzZatrDo datetime null,
                NZaklad varchar(50) not null,
                KodZwoln varchar(7) not null,
                LLMMDD varchar(8) not null,
                StPracy varchar(30) not null,
                Etat varchar(7) not null,
                KodZawodu varchar(7) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPObcyPrac
                add constraint KPObcyPrac_PK primary key clustered 
                (NrEwid, LpZapisu)
            alter table KPObcyPrac
                add constraint KPKOP_KPObcyPrac_FK1 foreign key 
                    (NrEwid)
                 references KPKOP 
                    (NrEwid) 
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPObcyPracStaz') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPObcyPracStaz (
                NrEwid int not null,
                LpZapisu int not null,
                RodzStazu smallint not null,
                PodstDodat char(1) not null,
                ZaOkrOd datetime  not null,
                ZaOkrDo datetime null,
                Zalicz char(1) not null,
                LLMMDD varchar(8) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPObcyPracStaz
                add constraint KPObcyPracStaz_PK primary key clustered 
                (NrEwid, LpZapisu, RodzStazu, PodstDodat, ZaOkrOd)
            alter table KPObcyPracStaz
                add constraint KPObcyPrac_KPObcyPracStaz_FK1 foreign key 
                    (NrEwid, LpZapisu)
                 references KPObcyPrac 
                    (NrEwid, LpZapisu) 
                    on update NO ACTION on delete NO ACTION
            alter table KPObcyPracStaz
                add constraint KPStazNaglowki_KPObcyPracStaz_FK1 foreign key 
                    (RodzStazu)
                 references KPStazNaglowki 
                    (RodzStazu) 
                    on update NO ACTION on delete NO ACTION
            end

";

            // The same open, run and close pattern as in 1.48, applied here to the larger batch.
            try
            {
                baza.OtworzPolaczenie();
                baza.OtworzTransakcje();
                // All the table blocks go in one PolBezW call, so an exception in any block
                // reaches the single catch for the whole batch.
                baza.PolBezW(sql);
                // Closed with true only once every block has run without an exception.
                baza.ZamknijTransakcje(true);
                baza.ZamknijPolaczenie();
            }
            catch (Exception ex)
            {
                // Closes the transaction with false and the connection before the error text is
                // kept.
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
                // The message is kept for reading after the false return and is shown only when
                // pokazujKomunikaty is set.
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // No analBazy change follows the script, so DajSingleMode(false) comes straight after
            // the transaction is closed.
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

#endregion

#endregion

    }

}
