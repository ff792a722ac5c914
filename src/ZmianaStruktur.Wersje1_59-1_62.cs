/*
 * Each method moves the database schema forward one version: it sets the splash text, calls
 * analBazy.DajSingleMode(true), applies its changes, then calls DajSingleMode(false), and returns
 * true only when every step reports success. Changes are made in one of two ways: through analBazy
 * helpers that take ArrayList batches of KluczeObce or DefPolTabeli entries, or through a T-SQL
 * script that baza runs inside a transaction. A helper returning false, or an exception from the
 * script, ends the method at once with false. On the script path the exception text is also
 * recorded in ostatniKomunikat. Versions 1.59 to 1.62 add tables tied to KPKOP, XKOP and XTPKOpis
 * rows and change column definitions.
 */
using System;
using System.Data.SqlClient;
using System.Collections;

using Infra.Bazy;
using Infra.Formy;

namespace Infra.Narzedzia
    {
    public partial class ZmianaStruktur
        {
        /// <summary>
        /// Moves the foreign key KPKOP_KPKOPJezyki_FK1 off KPKOPKursy onto KPKOPJezyki, then
        /// creates six tables with a single script.
        /// </summary>
        bool Wersja1_59()
            {
            splash.Napis = "Zmieniam struktury do wersji 1.59";
            // Every later step runs between this call with true and the matching call with false
            // at the end; a false here stops the method before anything is changed.
            if (analBazy.DajSingleMode(true) == false)
                return false;
            ArrayList ZmianaFK = new ArrayList();
            ZmianaFK.Add(new KluczeObce("KPKOP_KPKOPJezyki_FK1", "KPKOP", "NrEwid", "NO ACTION", "NO ACTION"));
            analBazy.UsunFK("KPKOPKursy", ZmianaFK);
            // The list is emptied and refilled with an identical entry, so DodajFK receives the
            // same definition just removed from KPKOPKursy, now applied to KPKOPJezyki.
            ZmianaFK.Clear();
            ZmianaFK.Add(new KluczeObce("KPKOP_KPKOPJezyki_FK1", "KPKOP", "NrEwid", "NO ACTION", "NO ACTION"));
            if (analBazy.DodajFK("KPKOPJezyki", ZmianaFK) == false)
                return false;
            // Each block checks dbo.sysobjects for a user table of that name and runs its CREATE
            // and ALTER statements only when the table is absent. Rerunning the script therefore
            // skips tables that already exist, and their keys are not added again. Each KPKOP
            // child table has a clustered key of NrEwid, TypUmowy, NrUmowy and one date or term
            // column. For example, a second row in KPKOPKary for the same person, contract and
            // DataKary is rejected. Each of these tables has a foreign key to KPKOP that cascades
            // updates and deletes. XKOPDokId instead links to XKOP through the column pair NrEwid
            // and SySlow.
            string zapytanie = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPKOPKary') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPKOPKary (
                NrEwid int not null,
                TypUmowy char(1) not null,
                NrUmowy varchar(10) not null,
                DataKary datetime not null,
                RodzajKary char(1) not null,
                KodKary varchar(7) not null,
                Kwota decimal(10,2) not null,
                Uzasadnienie varchar(50) not null,
                DataPrzedawnienia datetime null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPKOPKary
                add constraint KPKOPKary_PK primary key clustered 
                (NrEwid, TypUmowy, NrUmowy, DataKary)
            alter table KPKOPKary
                add constraint KPKOP_KPKOPKary_FK1 foreign key 
                    (NrEwid)
                 references KPKOP 
                    (NrEwid) 
                    on update CASCADE on delete CASCADE
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPKOPNagrody') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPKOPNagrody (
                NrEwid int not null,
                TypUmowy char(1) not null,
                NrUmowy varchar(10) not null,
                DataNagrody datetime not null,
                RodzajNagrody char(1) not null,
                KodNagrody varchar(7) not null,
                Kwota decimal(10,2) not null,
                Uzasadnienie varchar(50) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPKOPNagrody
                add constraint KPKOPNagrody_PK primary key clustered 
                (NrEwid, TypUmowy, NrUmowy, DataNagrody)
            alter table KPKOPNagrody
                add constraint KPKOP_KPKOPNagrody_FK1 foreign key 
                    (NrEwid)
                 references KPKOP 
                    (NrEwid) 
                    on update CASCADE on delete CASCADE
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPKOPBadania') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPKOPBadania (
                NrEwid int not null,
                TypUmowy char(1) not null,
                NrUmowy varchar(10) not null,
                DataBadania datetime not null,
                KodBadania varchar(7) not null,
                WynikBadania varchar(20) not null,
                DataNastBad datetime null,
                KodNastBad varchar(7) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPKOPBadania
                add constraint KPKOPBadania_PK primary key clustered 
                (NrEwid, TypUmowy, NrUmowy, DataBadania)
            alter table KPKOPBadania
                add constraint KPKOP_KPKOPBadania_FK1 foreign key 
                    (NrEwid)
                 references KPKOP 
                    (NrEwid) 
                    on update CASCADE on delete CASCADE
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPKOPKursBHP') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPKOPKursBHP (
                NrEwid int not null,
                TypUmowy char(1) not null,
                NrUmowy varchar(10) not null,
                DataKursu datetime not null,
                KodKursu varchar(7) not null,
                DataNastKursu datetime null,
                KodNastKursu varchar(7) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPKOPKursBHP
                add constraint KPKOPKursBHP_PK primary key clustered 
                (NrEwid, TypUmowy, NrUmowy, DataKursu)
            alter table KPKOPKursBHP
                add constraint KPKOP_KPKOPKursBHP_FK1 foreign key 
                    (NrEwid)
                 references KPKOP 
                    (NrEwid) 
                    on update CASCADE on delete CASCADE
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPArkuszOcenyPracownik') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPArkuszOcenyPracownik (
                NrEwid int not null,
                TypUmowy char(1) not null,
                NrUmowy varchar(10) not null,
                TerminOceny varchar(10) not null,
                DataArkusza datetime not null,
                DataOceny datetime not null,
                OkresObserwacjiOd datetime null,
                OkresObserwacjiDo datetime null,
                KodOceny varchar(7) not null,
                DataNastOceny datetime null,
                Oceniajacy varchar(35) not null,
                Nota varchar(20) null,
                Opinia varchar(2048) not null,
                Wnioski varchar(2048) not null,
                UwagiKierJednostki varchar(2048) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPArkuszOcenyPracownik
                add constraint KPArkuszOcenyPracownik_PK primary key clustered 
                (NrEwid, TypUmowy, NrUmowy, TerminOceny)
            alter table KPArkuszOcenyPracownik
                add constraint KPKOP_KPArkuszOcenyPracownik_FK1 foreign key 
                    (NrEwid)
                 references KPKOP 
                    (NrEwid) 
                    on update CASCADE on delete CASCADE
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XKOPDokId') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XKOPDokId (
                NrEwid int not null,
                SySlow varchar(3) not null,
                TypDokum varchar(7) not null,
                NrDokum varchar(15) not null,
                DataWyd datetime not null,
                OrganWyd varchar(30) not null,
                MiejsceWyd varchar(30) not null,
                DataWazn datetime null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XKOPDokId
                add constraint XKOPDokId_PK primary key clustered 
                (SySlow, NrEwid, TypDokum, NrDokum)
            alter table XKOPDokId
                add constraint XKOP_XKOPDokId_FK1 foreign key 
                    (NrEwid, SySlow)
                 references XKOP 
                    (NrEwid, SySlow) 
                    on update CASCADE on delete CASCADE
            end

";
            try
                {
                // The connection is opened before the transaction and closed after the transaction
                // is committed with true; the catch block closes them in the same order.
                baza.OtworzPolaczenie();
                baza.OtworzTransakcje();
                // The whole script goes to PolBezW in one call inside the open transaction, so an
                // exception from any block leaves this try and reaches the rollback path below.
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
                baza.ZamknijPolaczenie();
                }
            catch (Exception e)
                {
                // Passing false closes the transaction without committing, and this happens before
                // the connection is closed.
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
                // Exception.ToString keeps the type, message and stack trace in ostatniKomunikat
                // for the caller; the message box appears only when pokazujKomunikaty is true.
                ostatniKomunikat = e.ToString();
                if (pokazujKomunikaty == true)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                // Returning here also skips the closing DajSingleMode(false) call further down.
                return false;
                }
            // This is reached only after the script has been committed; its result decides the
            // method's return value.
            if (analBazy.DajSingleMode(false) == false)
                return false;
            return true;
            }

        /// <summary>
        /// Adds a second foreign key to KPKOPJezyki, two columns to KPKOPKursBHP and a column
        /// redefinition on KPKOP. All three changes go through analBazy helpers rather than a
        /// script, and a false from any of them aborts.
        /// </summary>
        bool Wersja1_60()
            {
            splash.Napis = "Zmieniam struktury do wersji 1.60";
            if (analBazy.DajSingleMode(true) == false)
                return false;
            ArrayList ZmianaFK = new ArrayList();
            // KPKOPJezyki gets XJezyki_KPKOPJezyki_FK1 on SyJezyka, next to the KPKOP key that
            // version 1.59 put on the same table.
            ZmianaFK.Add(new KluczeObce("XJezyki_KPKOPJezyki_FK1", "XJezyki", "SyJezyka", "NO ACTION", "NO ACTION"));
            if (analBazy.DodajFK("KPKOPJezyki", ZmianaFK) == false)
                return false;
            ArrayList ZmianaPol = new ArrayList();
            // The two new varchar columns have lengths 15 and 50 and take 8 and 9 as their first
            // argument. KPKOPKursBHP must already exist, and it is created by the 1.59 script.
            ZmianaPol.Add(new DefPolTabeli(8, "NrSwiadectwa", "varchar", 15, 0, 0, "", false,"''"));
            ZmianaPol.Add(new DefPolTabeli(9, "NazwaPodmiotu", "varchar", 50, 0, 0, "", false, "''"));
            if (analBazy.DodajPolaDoTabeli("KPKOPKursBHP", ZmianaPol) == false)
                return false;
            // The list is cleared so that the KPKOP call below receives only the StanCyw entry and
            // not the two KPKOPKursBHP columns.
            ZmianaPol.Clear();
            // StanCyw on KPKOP is redefined as varchar(50), with the same trailing arguments as
            // the two columns added above.
            ZmianaPol.Add(new DefPolTabeli(0, "StanCyw", "varchar", 50, 0, 0, "", false, "''"));
            if (analBazy.ZmienDefPol("KPKOP", ZmianaPol) == false)
                return false;
            if (analBazy.DajSingleMode(false) == false)
                return false;
            return true;
            }

        /// <summary>
        /// Creates four FKGenerator tables with one script, using the same transaction and error
        /// handling as Wersja1_59.
        /// </summary>
        bool Wersja1_61()
            {
            splash.Napis = "Zmieniam struktury do wersji 1.61";
            if (analBazy.DajSingleMode(true) == false)
                return false;
            // FKGeneratorPKRodzaj, FKGeneratorPKScenariusze and FKGeneratorPKAlgorytmy are created
            // before FKGeneratorPKWykaz because its foreign keys reference them. XTPKOpis and
            // FKRejestry are not created here and must already exist, or an ALTER statement fails
            // and the transaction is closed with false. Every table is keyed first on OkresO, and
            // each Wykaz foreign key pairs OkresO with one more column. PKKontoRoznic is nullable,
            // and SQL Server does not check a composite foreign key when any key column is null,
            // so FK2 is enforced only when that column is filled.
            string zapytanie = @"

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKGeneratorPKRodzaj') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKGeneratorPKRodzaj (
                OkresO smallint not null,
                PKRodzaj varchar(6) not null,
                NzRodzaj varchar(60) not null,
                OpisRodzaj varchar(120) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKGeneratorPKRodzaj
                add constraint FKGeneratorPKRodzaj_PK primary key clustered 
                (OkresO, PKRodzaj)
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKGeneratorPKScenariusze') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKGeneratorPKScenariusze (
                OkresO smallint not null,
                ScenariuszSy varchar(15) not null,
                ScenariuszNz varchar(60) not null,
                ScenariuszOpis varchar(255) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKGeneratorPKScenariusze
                add constraint FKGeneratorPKScenariusze_PK primary key clustered 
                (OkresO, ScenariuszSy)
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKGeneratorPKAlgorytmy') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKGeneratorPKAlgorytmy (
                OkresO smallint not null,
                SyAlgorytmu varchar(6) not null,
                AlgorytmNz varchar(60) not null,
                AlgorytmOpis varchar(255) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKGeneratorPKAlgorytmy
                add constraint FKGeneratorPKAlgorytmy_PK primary key clustered 
                (OkresO, SyAlgorytmu)
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKGeneratorPKWykaz') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKGeneratorPKWykaz (
                OkresO smallint not null,
                Konto varchar(30) not null,
                PKSymbol varchar(15) not null,

                ScenariuszSy varchar(15) not null,
                ScenariuszLp smallint not null,
                PKRodzaj varchar(6) not null,
                SyAlgorytmu varchar(6) not null,
                PKNazwa varchar(60) not null,
                PKOpis varchar(255) null,
                PKKontoRoznic varchar(30) null,
                PKSyRejestru varchar(6) not null,
                PKAlgTrescDowod varchar(6) not null,
                PKTrescDowod varchar(40) not null,
                PKAlgTrescDekret varchar(6) not null,
                PKTrescDekret varchar(40) not null,

                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKGeneratorPKWykaz
                add constraint FKGeneratorPKWykaz_PK primary key clustered 
                (OkresO, Konto, PKSymbol)
            alter table FKGeneratorPKWykaz
                add constraint XTPKOpis_FKGeneratorPKWykaz_FK1 foreign key 
                    (OkresO, Konto)
                 references XTPKOpis 
                    (OkresO, Konto) 
                    on update NO ACTION on delete NO ACTION
            alter table FKGeneratorPKWykaz
                add constraint XTPKOpis_FKGeneratorPKWykaz_FK2 foreign key 
                    (OkresO, PKKontoRoznic)
                 references XTPKOpis 
                    (OkresO, Konto) 
                    on update NO ACTION on delete NO ACTION
            alter table FKGeneratorPKWykaz
                add constraint FKGeneratorPKScenariusze_FKGeneratorPKWykaz_FK1 foreign key 
                    (OkresO, ScenariuszSy)
                 references FKGeneratorPKScenariusze 
                    (OkresO, ScenariuszSy) 
                    on update NO ACTION on delete NO ACTION
            alter table FKGeneratorPKWykaz
                add constraint FKGeneratorPKRodzaj_FKGeneratorPKWykaz_FK1 foreign key 
                    (OkresO, PKRodzaj)
                 references FKGeneratorPKRodzaj 
                    (OkresO, PKRodzaj) 
                    on update NO ACTION on delete NO ACTION
            alter table FKGeneratorPKWykaz
                add constraint FKGeneratorPKAlgorytmy_FKGeneratorPKWykaz_FK1 foreign key 
                    (OkresO, SyAlgorytmu)
                 references FKGeneratorPKAlgorytmy 
                    (OkresO, SyAlgorytmu) 
                    on update NO ACTION on delete NO ACTION
            alter table FKGeneratorPKWykaz
                add constraint FKRejestry_FKGeneratorPKWykaz_FK1 foreign key 
                    (OkresO, PKSyRejestru)
                 references FKRejestry 
                    (OkresO, SyRejestru) 
                    on update NO ACTION on delete NO ACTION
            end

";
            try
                {
                // Same sequence as in Wersja1_59: open the connection, open the transaction, run
                // the script, commit with true, close the connection.
                baza.OtworzPolaczenie();
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
                baza.ZamknijPolaczenie();
                }
            catch (Exception e)
                {
                // On failure the transaction is closed with false, the exception text is stored
                // and optionally shown, and the method returns false.
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
                ostatniKomunikat = e.ToString();
                if (pokazujKomunikaty == true)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
                }
            // This is reached only after the four-table script has been committed.
            if (analBazy.DajSingleMode(false) == false)
                return false;
            return true;
            }

        /// <summary>
        /// Only redefines TytulNauk on KPKOP as varchar(10). Its eighth argument is true where the
        /// earlier entries passed false, and its last argument is empty.
        /// </summary>
        bool Wersja1_62()
            {
            ArrayList ZmianaPol = new ArrayList();
            splash.Napis = "Zmieniam struktury do wersji 1.62";
            if (analBazy.DajSingleMode(true) == false)
                return false;
            ZmianaPol.Clear();
            ZmianaPol.Add(new DefPolTabeli(0, "TytulNauk", "varchar", 10, 0, 0, "", true, ""));
            // A false from the redefinition returns at once, so DajSingleMode(false) is not called
            // on that path.
            if (analBazy.ZmienDefPol("KPKOP", ZmianaPol) == false)
                return false;
            // As in every version method, DajSingleMode(false) is reached only when the change
            // succeeded, and its result becomes the return value.
            if (analBazy.DajSingleMode(false) == false)
                return false;
            return true;
            }
        }
    }
