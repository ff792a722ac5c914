/*
 * Brings the database schema up through versions 2.16 to 2.27, with one private method per version
 * that returns true on success and false at the first failed step. Every method sets the splash
 * text and calls analBazy.DajSingleMode(true). It then applies its changes and ends with
 * DajSingleMode(false); a failing step returns before that closing call. Column and key changes go
 * through analBazy helpers that take ArrayLists of DefPolTabeli, KluczeObce or plain column names,
 * while new tables are created by T-SQL scripts run with baza.PolBezW. Script failures are caught,
 * kept in ostatniKomunikat and shown in a message box only when pokazujKomunikaty is set.
 */
using System;
using System.Collections;

using Infra.Narzedzia;
using Infra.Bazy;
using Infra.Formy;


namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Adds two cost-allocation columns to XSlObiektyDekretacjiKP and creates the tables
        /// XKPRozdKo, KPRozdzielnikStan and KPRozdzielnikKosztowDef, each only when it is missing.
        /// </summary>
        private bool Wersja2_16()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.16";
            // XSlObiektyDekretacjiKP 
            if (!analBazy.DajSingleMode(true))
                return false;
            // One list is reused for each table: it is cleared, filled with column definitions and
            // passed to a single analBazy call.
            ArrayList defPol = new ArrayList();

            defPol.Clear();
            // The last DefPolTabeli argument is SQL text, here "0" for the bit column and the
            // quoted literal "''" for the varchar column below; the first arguments, 10 and 11,
            // differ per column.
            defPol.Add(new DefPolTabeli(10, "RozdzielnikKosztow", "bit"         ,  1,  0,  0,     "", false, "0" ));
            defPol.Add(new DefPolTabeli(11, "KontoKosztowWNWzor", "varchar"     , 30,  0,  0,     "", false, "''" ));
            // Both definitions go in one call, and a false result stops the upgrade before any
            // table is created.
            if (!analBazy.DodajPolaDoTabeli("XSlObiektyDekretacjiKP", defPol))
                return false;

            // XKPRozdKo
            string skrypt = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('XKPRozdKo') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XKPRozdKo (
                OkresO smallint not null,
                RejestrLP char(1) not null,
                NrDokumentu varchar(15) not null,
                RodzajKosztow varchar(7) not null,
                Rok smallint not null,
                Miesiac smallint not null,
                ListaPlac smallint not null,
                NrEwid int not null,
                NrUmowy varchar(10) not null,
                KontoKosztow varchar(30) not null,
                GrupaZdarz varchar(3) not null,
                SymbolZdarz varchar(15) not null,
                RodzajDokumentow char(1) not null,
                NrSystemu char(1) not null,
                WartoscLPPodst decimal(16,2) not null,
                WartoscLPWylac decimal(16,2) not null,
                WartoscDoPodzialu decimal(16,2) not null,
                WspolczPodzialu decimal(15,10) not null,
                ProcentOdpisu decimal(13,3) not null,
                WartoscKosztu decimal(16,2) not null,
                KluczInfo varchar(70) not null,
                Info2 varchar(15) not null,
                Info3 varchar(15) not null,
                Info4 varchar(15) not null,
                Info5 varchar(15) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table XKPRozdKo
                    add constraint XKPRozdKo_PK primary key clustered 
                    (OkresO, RejestrLP, NrDokumentu, RodzajKosztow, Rok, Miesiac, ListaPlac, NrEwid, NrUmowy, KontoKosztow, GrupaZdarz, SymbolZdarz)
            end
            ";

            // The script looks in sysobjects for a user table of this name and runs the create and
            // the key only when none exists, so a second run changes nothing and an existing
            // XKPRozdKo keeps its columns and keys. The clustered key spans 12 columns, OkresO
            // through SymbolZdarz. WspolczPodzialu as decimal(15,10) keeps 10 digits after the
            // point and 5 before it, and ProcentOdpisu as decimal(13,3) keeps 3 decimals.
            try
            {
                 // PolBezW gets the whole batch, so the create table and the alter table that adds
                 // the key are sent in one call.
                 baza.PolBezW(skrypt);
            }
            catch (Exception ex)
            {
                // The full exception text, stack trace included, is kept in ostatniKomunikat for
                // the caller and shown only when pokazujKomunikaty is true. The method then
                // returns false, so the later scripts do not run.
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // KPRozdzielnikStan
            skrypt = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPRozdzielnikStan') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPRozdzielnikStan (
                OkresO smallint not null,
                RejestrLP char(1) not null,
                RokObrach smallint not null,
                McObrach smallint not null,
                NrListy smallint not null,
                DataObliczeniaRozdzielnika datetime null,
                ZastosujPodzielnikiKontKosztow bit not null,
                CzyPodzielnikWlasny bit not null,
                CzyPodzielnikObcy bit not null,
                NrListyWymaganejDoWyliczenia smallint not null,
                DataOstAktualizacjiLP datetime null,
                DataOstAktualizacjiPodzielnika datetime null,
                CzyKorygowany bit not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table KPRozdzielnikStan
                    add constraint KPRozdzielnikStan_PK primary key clustered 
                    (OkresO, RejestrLP, RokObrach, McObrach, NrListy)
            end
            ";

            // KPRozdzielnikStan gets a five-column key (OkresO, RejestrLP, RokObrach, McObrach,
            // NrListy); of its four datetime columns, all but DataCzas may be null.
            try
            {
                 baza.PolBezW(skrypt);
            }
            catch (Exception ex)
            {
                // Same handling as for the first script: the message is kept, optionally shown,
                // and false is returned.
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // KPRozdzielnikKosztowDef
            skrypt = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPRozdzielnikKosztowDef') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPRozdzielnikKosztowDef (
                OkresO smallint not null,
                RejestrLP char(1) not null,
                KluczKosztow varchar(7) not null,
                SyZak varchar(3) not null,
                KolejnoscObliczania smallint not null,
                Opis varchar(80) not null,
                CzyStosowacPodzielniki bit not null,
                JakiPodzielnik char(1) not null,
                KluczPodzielnika varchar(7) not null,
                SposobRozliczania char(1) not null,
                ProcOdpisu decimal(5,2) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table KPRozdzielnikKosztowDef
                    add constraint KPRozdzielnikKosztowDef_PK primary key clustered 
                    (OkresO, RejestrLP, KluczKosztow, SyZak, KolejnoscObliczania)
            end
            ";

            // KolejnoscObliczania is part of the key, so the same OkresO, RejestrLP, KluczKosztow
            // and SyZak can appear in several rows with different order numbers; ProcOdpisu as
            // decimal(5,2) holds at most 999.99.
            try
            {
                 baza.PolBezW(skrypt);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }


            // Reached only when all three table steps succeeded; the result of leaving single mode
            // becomes the method's result.
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Makes no structure change: it only enters and leaves single mode, and its result is that
        /// of those two calls.
        /// </summary>
        private bool Wersja2_17()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.17";

            if (!analBazy.DajSingleMode(true))
                return false;

            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Changes the definitions of two existing date columns through ZmienDefPol, one table per
        /// call.
        /// </summary>
        private bool Wersja2_18()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.18";

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList defPol = new ArrayList();
            ArrayList defFK = new ArrayList();

            // 1. XKOPDokId
            defPol.Clear();
            // ZmienDefPol gets the column name DataWyd with type datetime and length 8; the first
            // argument is 0, as in every ZmienDefPol call in this file.
            defPol.Add(new DefPolTabeli(0, "DataWyd", "datetime", 8, 0, 0, "0", true, "0"));
            if (!analBazy.ZmienDefPol("XKOPDokId", defPol))
                return false;

            // 2. KPKOPWykszt
            defPol.Clear();
            // The same change for DataRozpoczecia in KPKOPWykszt needs its own call because the
            // table name is a parameter of ZmienDefPol.
            defPol.Add(new DefPolTabeli(0, "DataRozpoczecia", "datetime", 8, 0, 0, "0", true, "0"));
            if (!analBazy.ZmienDefPol("KPKOPWykszt", defPol))
                return false;

            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Creates four FKDzienniki tables in dependency order: FKDziennikiFunkcje and
        /// FKDziennikiWzorce come first because the scripts for FKDziennikiWzorceSzablony and
        /// FKDziennikiFunkcjeJez declare foreign keys to them.
        /// </summary>
        private bool Wersja2_19()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.19";

            if (!analBazy.DajSingleMode(true))
                return false;

            string skrypt = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKDziennikiFunkcje') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKDziennikiFunkcje (
                WzrDzRodz varchar(10) not null,
                NrFunkcji smallint not null,
                TypKol char(1) not null,
                DzFunNzRaport1 varchar(30) not null,
                DzFunNzRaport2 varchar(30) not null,
                DzFunFunkcjaNz varchar(60) not null,
                IloscZnakow smallint not null,
                CzySort bit not null,
                CzyKluczSumy bit not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table FKDziennikiFunkcje
                    add constraint FKDziennikiFunkcje_PK primary key clustered 
                    (WzrDzRodz, NrFunkcji)
            end
            ";

            // FKDziennikiFunkcje is keyed by (WzrDzRodz, NrFunkcji) and has no foreign keys, so it
            // can be created first; the later scripts reference exactly this key.
            try
            {
                 baza.PolBezW(skrypt);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }

            skrypt = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKDziennikiWzorce') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKDziennikiWzorce (
                OkresO smallint not null,
                Operat varchar(10) not null,
                WzrDzSymb varchar(30) not null,
                WzrDzRodz varchar(10) not null,
                WzrDzNazwa varchar(120) not null,
                WzrDzOpis varchar(512) not null,
                WzrDzInfo char(1) not null,
                WzrDzIlZnakow smallint not null,
                CzyWpisInstalacyjny bit not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table FKDziennikiWzorce
                    add constraint FKDziennikiWzorce_PK primary key clustered 
                    (OkresO, Operat, WzrDzSymb, WzrDzRodz)
                alter table FKDziennikiWzorce
                    add constraint XOkresy_FKDziennikiWzorce_FK1 foreign key 
                        (OkresO)
                     references XOkresy
                        (OkresO)
                        on update no action on delete no action
            end
            ";

            // FKDziennikiWzorce references XOkresy by OkresO, so XOkresy must already exist or the
            // script fails and the method returns false. With no action on update and delete, an
            // XOkresy row still used here can be neither deleted nor rekeyed.
            try
            {
                 baza.PolBezW(skrypt);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }

            skrypt = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKDziennikiWzorceSzablony') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKDziennikiWzorceSzablony (
                OkresO smallint not null,
                Operat varchar(10) not null,
                WzrDzSymb varchar(30) not null,
                WzrDzRodz varchar(10) not null,
                NrKolWyd smallint not null,
                NrWierszaWyd smallint not null,
                NrFunkcji smallint not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                alter table FKDziennikiWzorceSzablony
                    add constraint FKDziennikiWzorceSzablony_PK primary key clustered 
                    (OkresO, Operat, WzrDzSymb, WzrDzRodz, NrKolWyd, NrWierszaWyd)
                alter table FKDziennikiWzorceSzablony
                    add constraint FKDziennikiWzorce_FKDziennikiWzorceSzablony_FK1 foreign key 
                        (OkresO, Operat, WzrDzSymb, WzrDzRodz)
                     references FKDziennikiWzorce
                        (OkresO, Operat, WzrDzSymb, WzrDzRodz)
                        on update cascade on delete cascade
                alter table FKDziennikiWzorceSzablony
                    add constraint FKDziennikiFunkcje_FKDziennikiWzorceSzablony_FK1 foreign key 
                        (WzrDzRodz, NrKolWyd)
                     references FKDziennikiFunkcje
                        (WzrDzRodz, NrFunkcji)
                        on update no action on delete no action
            end
            ";
            // FKDziennikiWzorceSzablony has two foreign keys. Deleting or rekeying a
            // FKDziennikiWzorce row cascades to its template rows, while the link to
            // FKDziennikiFunkcje pairs WzrDzRodz and NrKolWyd on this side with the parent key;
            // Wersja2_20 later rebuilds that link.
            try
            {
                 baza.PolBezW(skrypt);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }

            skrypt = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKDziennikiFunkcjeJez') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKDziennikiFunkcjeJez (
                WzrDzRodz varchar(10) not null,
                NrFunkcji smallint not null,
                SyJezyka varchar(3) not null,
                DzFunNzRaport1 varchar(30) not null,
                DzFunNzRaport2 varchar(30) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table FKDziennikiFunkcjeJez
                    add constraint FKDziennikiFunkcjeJez_PK primary key clustered 
                    (WzrDzRodz, NrFunkcji, SyJezyka)
                alter table FKDziennikiFunkcjeJez
                    add constraint FKDziennikiFunkcje_FKDziennikiFunkcjeJez_FK1 foreign key 
                        (WzrDzRodz, NrFunkcji)
                     references FKDziennikiFunkcje
                        (WzrDzRodz, NrFunkcji)
                        on update cascade on delete cascade
            end
            ";
            // FKDziennikiFunkcjeJez extends the FKDziennikiFunkcje key with SyJezyka, giving one
            // row per function and language. Deleting a function deletes its language rows through
            // the cascade.
            try
            {
                 baza.PolBezW(skrypt);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }

            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Rebuilds the foreign key from FKDziennikiWzorceSzablony to FKDziennikiFunkcje.
        /// </summary>
        private bool Wersja2_20()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.20";

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList defFK = new ArrayList();

            // 1. FKDziennikiWzorceSzablony
            defFK = analBazy.UsunFKMiedzyTabelami("FKDziennikiFunkcje", "FKDziennikiWzorceSzablony");
            // UsunFKMiedzyTabelami drops the key between the two tables and returns a list of
            // KluczeObce that is then used as that key's description. Index 1 is read as the
            // second column entry, which in the Wersja2_19 script is NrKolWyd paired with
            // NrFunkcji.
            KluczeObce klucz = (KluczeObce)defFK[1];
            // When pole already reads NrFunkcji, the list is left as it is and DodajFK is not
            // called.
            if (klucz.pole != "NrFunkcji")
            {
                klucz.pole = "NrFunkcji";
                // Writing the changed value back into the list keeps the change whether KluczeObce
                // is a class or a struct.
                defFK[1] = klucz;
                // DodajFK re-creates the key on the child table from the edited list, so the
                // second entry now names NrFunkcji.
                if (!analBazy.DodajFK("FKdziennikiWzorceSzablony", defFK))
                    return false;
            }

            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Replaces KPSlFormPit with XSlFormularzePodatkowe and rekeys KPTPrzychPIT to match; both
        /// tables are emptied before any structural change.
        /// </summary>
        private bool Wersja2_21()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.21";

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList lista = new ArrayList();

            // KPSlFormPit
            lista = analBazy.DajNazwyTabel();
            // The log trigger of KPSlFormPit is removed only when the table list contains
            // KPSlFormPit_LOG; DajStringSQL builds the removal script and baza runs it.
            if (lista.Contains("KPSlFormPit_LOG"))
            {
                DajStringSQL stringSql = new DajStringSQL(analBazy);
                string skrypt = stringSql.UsunLogTrigger("KPSlFormPit");
                baza.PolBezW(skrypt);
            }
            // Rows are deleted from KPTPrzychPIT before KPSlFormPit, child before parent, so the
            // key between them cannot block the deletes. These PolBezW calls sit outside any
            // try/catch, so an exception here leaves the method to its caller instead of returning
            // false.
            baza.PolBezW("delete from KPTPrzychPIT");
            baza.PolBezW("delete from KPSlFormPit");
            // The key between the two tables is dropped before the rename; unlike in Wersja2_20,
            // the returned list is not kept.
            analBazy.UsunFKMiedzyTabelami("KPSlFormPit", "KPTPrzychPIT");

            // After the rename, every later step in this method refers to XSlFormularzePodatkowe.
            if (!analBazy.ZmianaNazwyTabeli("KPSlFormPit", "XSlFormularzePodatkowe"))
                return false;

            lista.Clear();
            // SymbDeklaracji gets the name of the existing column SymbPit as its last argument
            // instead of a literal, and this step runs while SymbPit is still present; SymbPit is
            // removed further down.
            lista.Add(new DefPolTabeli(1, "SymbDeklaracji", "varchar", 10, 0, 0, "", false, "SymbPit"));
            lista.Add(new DefPolTabeli(5, "McOd", "smallint", 16, 0, 0, "", false, "0"));
            lista.Add(new DefPolTabeli(6, "Opis", "varchar", 80, 0, 0, "", false, "''"));
            lista.Add(new DefPolTabeli(7, "ProgramObslugi", "varchar", 10, 0, 0, "", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("XSlFormularzePodatkowe", lista))
                return false;

            lista.Clear();
            // The list now holds plain column names in key order, making the new key
            // (SymbDeklaracji, Rok, NumerWzoru).
            lista.Add("SymbDeklaracji");
            lista.Add("Rok");
            lista.Add("NumerWzoru");
            if (!analBazy.ZmienPKTabeli("XSlFormularzePodatkowe", lista))
                return false;

            lista.Clear();
            // UsunPolaTabeli takes DefPolTabeli entries without the final argument and runs only
            // after ZmienPKTabeli has set the new key.
            lista.Add(new DefPolTabeli(0, "SymbPit", "varchar", 10, 0, 0, "", false));
            lista.Add(new DefPolTabeli(0, "NrLicencji", "varchar", 40, 0, 0, "", false));
            if (!analBazy.UsunPolaTabeli("XSlFormularzePodatkowe", lista))
                return false;

            // KPTPrzychPIT
            lista.Clear();
            // NumerWzoru must exist before the key change below, which includes it.
            lista.Add(new DefPolTabeli(4, "NumerWzoru", "smallint", 16, 0, 0, "", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("KPTPrzychPIT", lista))
                return false;

            lista.Clear();
            // The key of KPTPrzychPIT becomes (Rok, KodPrzych, SymbPit, NumerWzoru), in that
            // order.
            lista.Add("Rok");
            lista.Add("KodPrzych");
            lista.Add("SymbPit");
            lista.Add("NumerWzoru");
            if (!analBazy.ZmienPKTabeli("KPTPrzychPIT", lista))
                return false;

            lista.Clear();
            // All three KluczeObce entries share one constraint name, so together they describe
            // one composite key from KPTPrzychPIT to XSlFormularzePodatkowe. Each entry names a
            // single column and passes "cascade" for both rule arguments.
            lista.Add(new KluczeObce("XSlFormularzePodatkowe_KPTPrzychPIT_FK1", "XSlFormularzePodatkowe", "SymbPit", "cascade", "cascade"));
            lista.Add(new KluczeObce("XSlFormularzePodatkowe_KPTPrzychPIT_FK1", "XSlFormularzePodatkowe", "Rok", "cascade", "cascade"));
            lista.Add(new KluczeObce("XSlFormularzePodatkowe_KPTPrzychPIT_FK1", "XSlFormularzePodatkowe", "NumerWzoru", "cascade", "cascade"));
            if (!analBazy.DodajFK("KPTPrzychPIT", lista))
                return false;

            if (!analBazy.DodajFK("KPTPrzychPIT", lista))
                return false;

            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Changes one column definition, DataRozpDzial in XFirmaCechy, through ZmienDefPol.
        /// </summary>
        private bool Wersja2_22()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.22";

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList defPol = new ArrayList();

            // 1. XFirmaCechy
            defPol.Clear();
            defPol.Add(new DefPolTabeli(0, "DataRozpDzial", "datetime", 10, 0, 0, "", true, ""));
            if (!analBazy.ZmienDefPol("XFirmaCechy", defPol))
                return false;

            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Extends the key of KPKOPBadania and creates three KP tables, each only when it is
        /// missing.
        /// </summary>
        private bool Wersja2_23()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.23";

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList defPK = new ArrayList();

            // 1. KPKOPBadania
            defPK = analBazy.DajPKTabeli("KPKOPBadania");
            // DajPKTabeli gives the current key columns in order, and KodBadania is appended last
            // only when absent. A key (A, B) becomes (A, B, KodBadania), and a rerun finds
            // KodBadania and skips ZmienPKTabeli.
            if (!defPK.Contains("KodBadania"))
            {
                defPK.Add("KodBadania");
                if (!analBazy.ZmienPKTabeli("KPKOPBadania", defPK))
                    return false;
            }

            // 2. KPSlRozne_XSlSkLp
            string skrypt = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPSlRozne_XSlSkLp') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPSlRozne_XSlSkLp (
                SymbSlow varchar(3) not null,
                Kod varchar(7) not null,
                KodSkl varchar(8) not null,
                OdDnia datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                alter table KPSlRozne_XSlSkLp
                    add constraint KPSlRozne_XSlSkLp_PK primary key clustered 
                    (SymbSlow, Kod, KodSkl, OdDnia)
                alter table KPSlRozne_XSlSkLp
                    add constraint XSlSkPl_KPSlRozne_XSlSkLp_FK1 foreign key 
                        (KodSkl)
                     references XSlSkPl
                        (KodSkl)
                        on update no action on delete no action
                alter table KPSlRozne_XSlSkLp
                    add constraint KPSlRozne_XSlSkLp_FK1 foreign key 
                        (SymbSlow, Kod)
                     references KPSlRozne
                        (SymbSlow, Kod)
                        on update no action on delete no action
            end
            ";
            // KPSlRozne_XSlSkLp is keyed on (SymbSlow, Kod, KodSkl, OdDnia), so the same component
            // can be linked to one KPSlRozne entry several times with different start dates.
            // XSlSkPl and KPSlRozne must both exist for its foreign keys, and with no action a
            // referenced parent row cannot be deleted.
            try
            {
                 baza.PolBezW(skrypt);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // 3. KPSlWarSzczeg_StanowSl
            skrypt = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPSlWarSzczeg_StanowSl') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPSlWarSzczeg_StanowSl (
                SymbSlow varchar(3) not null,
                Kod varchar(7) not null,
                SySlow varchar(3) not null,
                KodStPr varchar(7) not null,
                OdDnia datetime not null,
                DoDnia datetime null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                alter table KPSlWarSzczeg_StanowSl
                    add constraint KPSlWarSzczeg_StanowSl_PK primary key clustered 
                    (SymbSlow, Kod, SySlow, KodStPr)
                alter table KPSlWarSzczeg_StanowSl
                    add constraint KPSlRozne_KPSlWarSzczeg_StanowSl_FK1 foreign key 
                        (SymbSlow, Kod)
                     references KPSlRozne
                        (SymbSlow, Kod)
                        on update no action on delete no action
                alter table KPSlWarSzczeg_StanowSl
                    add constraint KPSlStPr_KPSlWarSzczeg_StanowSl_FK1 foreign key 
                        (SySlow, Kod)
                     references KPSlStPr
                        (SySlow, Kod)
                        on update no action on delete no action
            end
            ";
            // KPSlWarSzczeg_StanowSl leaves OdDnia out of its key, so each (SymbSlow, Kod, SySlow,
            // KodStPr) can appear only once, and DoDnia may be null. Its two foreign keys need
            // KPSlRozne and KPSlStPr to exist.
            try
            {
                 baza.PolBezW(skrypt);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // 4. KPKOPWarunkiSzczegolne
            skrypt = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPKOPWarunkiSzczegolne') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPKOPWarunkiSzczegolne (
                NrEwid int not null,
                Rok smallint not null,
                PodstDodat char(1) not null,
                OdDnia datetime not null,
                NrUmowy varchar(10) not null,
                TypUmowy char(1) not null,
                DoDnia datetime null,
                KodStPr varchar(7) not null,
                KodWarSzczeg varchar(7) not null,
                KodZUS varchar(10) not null,
                DniPracy smallint not null,
                Opis varchar(80) not null,
                ZrodloDanych char(1) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                alter table KPKOPWarunkiSzczegolne
                    add constraint KPKOPWarunkiSzczegolne_PK primary key clustered 
                    (NrEwid, Rok, PodstDodat, OdDnia)
                alter table KPKOPWarunkiSzczegolne
                    add constraint KPKOP_KPSlWarSzczeg_StanowSl_FK1 foreign key 
                        (NrEwid)
                     references KPKOP
                        (NrEwid)
                        on update no action on delete no action
            end
            ";
            // KPKOPWarunkiSzczegolne is keyed on (NrEwid, Rok, PodstDodat, OdDnia) and references
            // KPKOP by NrEwid alone, so KPKOP must exist and a referenced KPKOP row cannot be
            // deleted.
            try
            {
                 baza.PolBezW(skrypt);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }

            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Adds Opis255 to KPLimityNaglowki and creates KPLimityKategorie.
        /// </summary>
        private bool Wersja2_24()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.24";

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList defPol = new ArrayList();

            // 1. KPLimityNaglowki
            defPol.Clear();
            // Opis255 is varchar(255), and its last argument is the column name NazwaSkr rather
            // than a literal.
            defPol.Add(new DefPolTabeli(7, "Opis255", "varchar", 255, 0, 0, "", false, "NazwaSkr"));
            if (!analBazy.DodajPolaDoTabeli("KPLimityNaglowki", defPol))
                return false;

            // 2. KPLimityKategorie
            string skrypt = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPLimityKategorie') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPLimityKategorie (
                NrTablicyKP int not null,
                Kateg varchar(7) not null,
                Opis varchar(80) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                alter table KPLimityKategorie
                    add constraint KPLimityKategorie_PK primary key clustered 
                    (NrTablicyKP, Kateg)
            end
            ";
            // KPLimityKategorie is keyed by (NrTablicyKP, Kateg) and declares no foreign key, so
            // its creation does not depend on other tables.
            try
            {
                 baza.PolBezW(skrypt);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }

            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Adds PodstDodat and DataWaznosci to KPKUPiCSlowSO in one call.
        /// </summary>
        private bool Wersja2_25()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.25";

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList defPol = new ArrayList();

            // 1. KPKUPiCSlowSO
            defPol.Clear();
            defPol.Add(new DefPolTabeli(8, "PodstDodat", "char", 1, 0, 0, "", false, "' '" ));
            // DataWaznosci uses the DefPolTabeli form without a final argument, while PodstDodat
            // above passes "' '", a one-space literal for its char(1) column.
            defPol.Add(new DefPolTabeli(9, "DataWaznosci", "datetime", 10, 0, 0, "", true));
           if (!analBazy.DodajPolaDoTabeli("KPKUPiCSlowSO", defPol))
                return false;

            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Adds DniEtatoChoroby to KPStZatrS and creates XWalutyNominaly.
        /// </summary>
        private bool Wersja2_26()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.26";

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList defPol = new ArrayList();

            // 1. KPStZatrS
            defPol.Clear();
            // For this decimal column the length slot is 0 and the next two slots are 10 and 6,
            // where the text and bit columns elsewhere in this file pass 0 and 0.
            defPol.Add(new DefPolTabeli(28, "DniEtatoChoroby", "decimal", 0, 10, 6, "0", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("KPStZatrS", defPol))
                return false;

            // 2. XWalutyNominaly
            string skrypt = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('XWalutyNominaly') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XWalutyNominaly (
                SyWaluty varchar(3) not null,
                Nominal decimal(10,2) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                alter table XWalutyNominaly
                    add constraint XWalutyNominaly_PK primary key clustered 
                    (SyWaluty, Nominal)
                alter table XWalutyNominaly
                    add constraint XWalutyNominaly_XWykazWalut_FK1 foreign key 
                        (SyWaluty)
                     references XWykazWalut
                        (SyWaluty)
                        on update cascade on delete cascade
            end
            ";
            // XWalutyNominaly is keyed on (SyWaluty, Nominal), so each currency holds one row per
            // nominal value, such as 500.00 in decimal(10,2). Deleting a currency from XWykazWalut
            // deletes its nominals, and changing its SyWaluty carries over through the cascade.
            try
            {
                 baza.PolBezW(skrypt);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }

            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Like Wersja2_17, it only enters and leaves single mode.
        /// </summary>
        private bool Wersja2_27()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.27";

            if (!analBazy.DajSingleMode(true))
                return false;

            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

    }
}
