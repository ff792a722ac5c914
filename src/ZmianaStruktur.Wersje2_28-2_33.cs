/*
 * Upgrades the database schema from version 2.28 through 2.33, with one private method per version
 * that returns true on success and false at its first failing step. Each method sets the splash
 * text and calls analBazy.DajSingleMode(true). It then changes the schema through analBazy
 * helpers, which add, drop, rename or redefine columns, replace primary keys and add foreign keys,
 * or through raw T-SQL run by baza.PolBezW, and ends with DajSingleMode(false). The methods share
 * the fields splash, analBazy, baza, ostatniKomunikat and pokazujKomunikaty. Later versions build
 * on earlier ones: 2.29 reworks the FKRDekrety columns and key laid down in 2.28 and recreates the
 * table 2.28 drops, and 2.33 adds foreign keys over what 2.32 creates, so they must run in
 * ascending order.
 */
using System;
using System.Data.SqlClient;
using System.Data.Common;
using System.Windows.Forms;
using Infra.Bazy;
using System.Collections;
using Infra.Formy;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Applies the 2.28 changes to FKDekrety, FKDekretyWaluta, FKRDekrety, XKontaBankowe,
        /// FKDokNag, FKDokNagWaluta, FKDowNag and XTPKOpis in a fixed order, stopping at the first
        /// helper that returns false. Every early return leaves before the closing
        /// DajSingleMode(false) call at the end.
        /// </summary>
        private bool Wersja2_28()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.28";
            // This call comes before any schema change, so if it fails the method returns with
            // nothing altered.
            if (!analBazy.DajSingleMode(true))
                return false;

             // Both lists are reused for every batch below and are cleared before each one, so
             // entries from one helper call never reach the next.
             ArrayList kluczeObce = new ArrayList();
            ArrayList polaTab = new ArrayList();


             // Runs before any FKRDekrety column is dropped, renamed or put into the new key
             // below. It is the only helper failure in this method that fills ostatniKomunikat and
             // may show a box; the other helpers just return false here.
             if (!analBazy.UsunConstraintKolumnTabeli("FKRDekrety"))
            {
                ostatniKomunikat="FKRDekrety - constraint";
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat, "Wersja 2.28", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // Renames the column in FKDekrety from DokretDokDtWys to DekretDokDtWys; the other two
            // arguments are the old and new names in that order.
            if (!analBazy.ZmienNazweKolumny("FKDekrety", "DokretDokDtWys", "DekretDokDtWys"))
                return false;

             polaTab.Clear();
            // Entries passed to UsunPolaTabeli carry only the column name; the other arguments are
            // zero, empty or false.
            polaTab.Add(new DefPolTabeli(0, "DekretRoznicaKorsowaWN", "", 0, 0, 0, "", false));
            polaTab.Add(new DefPolTabeli(0, "DekretRoznicaKorsowaMA", "", 0, 0, 0, "", false));
            if (!analBazy.UsunPolaTabeli("FKDekrety", polaTab))
                return false;

             polaTab.Clear();
            // The two char(1) columns RKursowaWN and RKursowaMA both pass "' '" as their text
            // arguments, while the datetime DataZobPod passes the boolean true and no default
            // text.
            polaTab.Add(new DefPolTabeli(18, "Podatek", "char", 1, 0, 0, "' '", false, "' '"));
            polaTab.Add(new DefPolTabeli(19, "DataZobPod", "datetime", 10, 0, 0, "", true));
            polaTab.Add(new DefPolTabeli(20, "RKursowaWN", "char", 1, 0, 0, "' '", false, "' '"));
            polaTab.Add(new DefPolTabeli(21, "RKursowaMA", "char", 1, 0, 0, "' '", false, "' '"));
            if (!analBazy.DodajPolaDoTabeli("FKDekrety", polaTab))
                return false;

             polaTab.Clear();
            // Adds one bank column and one name column for each side, WN and MA. The bank columns
            // are the ones the two foreign keys below pair with OkresO, so this batch has to
            // succeed first.
            polaTab.Add(new DefPolTabeli(12, "TKursuBankWN", "varchar", 8, 0, 0, "", true));
            polaTab.Add(new DefPolTabeli(13, "TKursuNzWN", "varchar", 35, 0, 0, "''", false, "''"));
            polaTab.Add(new DefPolTabeli(19, "TKursuBankMA", "varchar", 8, 0, 0, "", true));
            polaTab.Add(new DefPolTabeli(20, "TKursuNzMA", "varchar", 35, 0, 0, "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("FKDekretyWaluta", polaTab))
                return false;

             kluczeObce.Clear();
            // Both entries carry the same constraint name and go to DodajFK in one call, linking
            // OkresO and TKursuBankWN of FKDekretyWaluta to XTabKursowBanki.
            kluczeObce.Add(new KluczeObce("XTabKursowBanki_FKDekretyWaluta_PK1", "XTabKursowBanki", "OkresO", "no action", "no action"));
            kluczeObce.Add(new KluczeObce("XTabKursowBanki_FKDekretyWaluta_PK1", "XTabKursowBanki", "TKursuBankWN", "no action", "no action"));
            if (!analBazy.DodajFK("FKDekretyWaluta", kluczeObce))
                return false;

             kluczeObce.Clear();
            // A second key to the same table for the MA side. Its name ends in PK2 rather than
            // PK1, so it does not clash with the key added just above.
            kluczeObce.Add(new KluczeObce("XTabKursowBanki_FKDekretyWaluta_PK2", "XTabKursowBanki", "OkresO", "no action", "no action"));
            kluczeObce.Add(new KluczeObce("XTabKursowBanki_FKDekretyWaluta_PK2", "XTabKursowBanki", "TKursuBankMA", "no action", "no action"));
            if (!analBazy.DodajFK("FKDekretyWaluta", kluczeObce))
                return false;

             // The sysobjects check makes the drop a no-op when FKRDekretyRozliczenia is absent.
             // 2.29 later creates this table again, with references to the reworked FKRDekrety
             // key.
             string zapytanie = @"
            if exists 
            (select * from dbo.sysobjects where id = object_id('FKRDekretyRozliczenia') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
               drop table FKRDekretyRozliczenia
            end
            ";
            try
            {
                // Unlike the raw SQL in the later versions, this call is not wrapped in
                // OtworzPolaczenie and OtworzTransakcje.
                baza.PolBezW(zapytanie);
            }
            catch (Exception e)
            {
                // Stores the full exception text, including the stack trace, as the last message
                // shown or kept for the caller.
                ostatniKomunikat = e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

             polaTab.Clear();
            polaTab.Add(new DefPolTabeli(0, "CzyRKursowaZr", "", 0, 0, 0, "", false));
            polaTab.Add(new DefPolTabeli(0, "CzyRKursowaBl", "", 0, 0, 0, "", false));
            if (!analBazy.UsunPolaTabeli("FKRDekrety", polaTab))
                return false;

             // KontoKonwer becomes KontoAktual here, and 2.29 renames it again to OstatnieKonto,
             // so both steps must run in turn.
             if (!analBazy.ZmienNazweKolumny("FKRDekrety", "KontoKonwer", "KontoAktual"))
                return false;

             polaTab.Clear();
            // NrPozycjiRozr must exist before ZmienPKTabeli at the end of the next block puts it
            // in the key. KursRozl is added as int and DtOstKonwet as a datetime with true; 2.29
            // redefines the first and renames the second to KontoDataDo.
            polaTab.Add(new DefPolTabeli(9, "NrPozycjiRozr", "smallint", 16, 0, 0, "", false, "0"));
            polaTab.Add(new DefPolTabeli(10, "RodzOperRozr", "varchar", 2, 0, 0, "", false, "''"));
            polaTab.Add(new DefPolTabeli(16, "StatusWalR", "char", 1, 0, 0, "", false, "' '"));
            polaTab.Add(new DefPolTabeli(17, "SyWalRozl", "varchar", 3, 0, 0, "", false, "''"));
            polaTab.Add(new DefPolTabeli(18, "KursRozl", "int", 32, 0, 0, "", false, "0"));
            polaTab.Add(new DefPolTabeli(19, "KursJednPrzelRozl", "smallint", 16, 0, 0, "", false, "0"));
            polaTab.Add(new DefPolTabeli(20, "DataKursuRozl", "datetime", 10, 0, 0, "", true));
            polaTab.Add(new DefPolTabeli(28, "RKursowaWN", "char", 1, 0, 0, "' '", false, "' '"));
            polaTab.Add(new DefPolTabeli(29, "RKursowaMA", "char", 1, 0, 0, "' '", false, "' '"));
            polaTab.Add(new DefPolTabeli(37, "DtOstKonwet", "datetime", 10, 0, 0, "", true));
            if (!analBazy.DodajPolaDoTabeli("FKRDekrety", polaTab))
                return false;

             polaTab.Clear();
            // For ZmienPKTabeli the list holds plain column-name strings, not DefPolTabeli
            // entries. This nine-column key starts with WarstwaRozr, which 2.29 drops from the key
            // again.
            polaTab.Add("WarstwaRozr");
            polaTab.Add("OkresO");
            polaTab.Add("Rok");
            polaTab.Add("Mies");
            polaTab.Add("DowodNr");
            polaTab.Add("NrPozycjiKs");
            polaTab.Add("NrDekretu");
            polaTab.Add("ZStrony");
            polaTab.Add("NrPozycjiRozr");
            if (!analBazy.ZmienPKTabeli("FKRDekrety", polaTab))
                return false;

             polaTab.Clear();
            // ZmienDefPol redefines the existing column SyKlucz in XKontaBankowe as varchar(20),
            // instead of adding a new column.
            polaTab.Add(new DefPolTabeli(0, "SyKlucz", "varchar", 20, 0, 0, "", false));
            if (!analBazy.ZmienDefPol("XKontaBankowe", polaTab))
                return false;

             polaTab.Clear();
            polaTab.Add(new DefPolTabeli(14, "DoDnia", "datetime", 10, 0, 0, "", true));
            if (!analBazy.DodajPolaDoTabeli("XKontaBankowe", polaTab))
                return false;

             polaTab.Clear();
            // These three bank columns must be in FKDokNag before the five-column foreign key to
            // XKontaBankowe further down is added.
            polaTab.Add(new DefPolTabeli(39, "SyKrajBanku", "varchar", 2, 0, 0, "", true));
            polaTab.Add(new DefPolTabeli(40, "NrBanku", "varchar", 8, 0, 0, "", true));
            polaTab.Add(new DefPolTabeli(41, "NrKonta", "varchar", 60, 0, 0, "", true));
            if (!analBazy.DodajPolaDoTabeli("FKDokNag", polaTab))
                return false;

             polaTab.Clear();
            polaTab.Add(new DefPolTabeli(0, "DokKwotaTranVatPln", "", 0, 0, 0, "", false));
            if (!analBazy.UsunPolaTabeli("FKDokNag", polaTab))
                return false;

             kluczeObce.Clear();
            // All five entries share one constraint name and go to DodajFK together. They tie
            // SySlow, Analityka, SyKrajBanku, NrBanku and NrKonta of FKDokNag to XKontaBankowe.
            kluczeObce.Add(new KluczeObce("XKontaBankowe_FKDokNag_FK1", "XKontaBankowe", "SySlow", "no action", "no action"));
            kluczeObce.Add(new KluczeObce("XKontaBankowe_FKDokNag_FK1", "XKontaBankowe", "Analityka", "no action", "no action"));
            kluczeObce.Add(new KluczeObce("XKontaBankowe_FKDokNag_FK1", "XKontaBankowe", "SyKrajBanku", "no action", "no action"));
            kluczeObce.Add(new KluczeObce("XKontaBankowe_FKDokNag_FK1", "XKontaBankowe", "NrBanku", "no action", "no action"));
            kluczeObce.Add(new KluczeObce("XKontaBankowe_FKDokNag_FK1", "XKontaBankowe", "NrKonta", "no action", "no action"));
            if (!analBazy.DodajFK("FKDokNag", kluczeObce))
                return false;

             polaTab.Clear();
            // Drops the three rate and date columns from FKDokNagWaluta, after the FKDokNag
            // changes above.
            polaTab.Add(new DefPolTabeli(0, "DataKursTranVat", "", 0, 0, 0, "", false));
            polaTab.Add(new DefPolTabeli(0, "KursTranVat", "", 0, 0, 0, "", false));
            polaTab.Add(new DefPolTabeli(0, "DataKursRozl", "", 0, 0, 0, "", false));
            if (!analBazy.UsunPolaTabeli("FKDokNagWaluta", polaTab))
                return false;

             polaTab.Clear();
            // The bit column BzBo in FKDowNag passes "0" for both of its text arguments, unlike
            // the char columns, which pass "' '".
            polaTab.Add(new DefPolTabeli(34, "BzBo", "bit", 1, 0, 0, "0", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("FKDowNag", polaTab))
                return false;

             polaTab.Clear();
            polaTab.Add(new DefPolTabeli(24, "Nieczynne", "char", 1, 0, 0, "' '", false, "' '"));
            if (!analBazy.DodajPolaDoTabeli("XTPKOpis", polaTab))
                return false;

             // Single mode is switched back only on this path, after every step above has
             // succeeded.
             if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Applies the 2.29 changes. It re-keys FKRDekrety without WarstwaRozr, drops and renames
        /// columns, adds columns, fills null dates and redefines two columns. It then adds two
        /// foreign keys and creates FKRDekretyRozliczenia and FKDekretyKonwersja when they are
        /// missing. The raw SQL steps here run inside an explicit connection and transaction.
        /// </summary>
        private bool Wersja2_29()
        {
            splash.Napis="Zmieniam struktury do wersji 2.29";
            if (!analBazy.DajSingleMode(true))
                return false;

             ArrayList kluczeObce = new ArrayList();
            ArrayList polaTab = new ArrayList();

             // As in 2.28, this runs before the key change and column drops on FKRDekrety. A
             // failure sets ostatniKomunikat, and the box title names version 2.29.
             if (!analBazy.UsunConstraintKolumnTabeli("FKRDekrety"))
            {
                ostatniKomunikat="FKRDekrety - constraint";
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat, "Wersja 2.29", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }


             polaTab.Clear();
            // The new key is the 2.28 key without WarstwaRozr, eight columns from OkresO to
            // NrPozycjiRozr. It is exactly the column list that both FKRDekretyRozliczenia foreign
            // keys in the script below reference.
            polaTab.Add("OkresO");
            polaTab.Add("Rok");
            polaTab.Add("Mies");
            polaTab.Add("DowodNr");
            polaTab.Add("NrPozycjiKs");
            polaTab.Add("NrDekretu");
            polaTab.Add("ZStrony");
            polaTab.Add("NrPozycjiRozr");
            if (!analBazy.ZmienPKTabeli("FKRDekrety", polaTab))
                return false;

             polaTab.Clear();
            // WarstwaRozr is dropped only after it has left the key above, because SQL Server will
            // not drop a column used by a primary key constraint. RKursowaMA goes here, and
            // RKursowaWN is renamed to RKursowa just below.
            polaTab.Add(new DefPolTabeli(0, "WarstwaRozr", "", 0, 0, 0, "", false));
            polaTab.Add(new DefPolTabeli(0, "KonwersjaKonta", "", 0, 0, 0, "", false));
            polaTab.Add(new DefPolTabeli(0, "RKursowaMA", "", 0, 0, 0, "", false));
            if (!analBazy.UsunPolaTabeli("FKRDekrety", polaTab))
                return false;
            
             // These renames must come before the adds and foreign keys below, which use
             // OstatnieKonto and KontoDataDo.
             if (!analBazy.ZmienNazweKolumny("FKRDekrety", "KontoAktual", "OstatnieKonto"))
                return false;
            if (!analBazy.ZmienNazweKolumny("FKRDekrety", "DtOstKonwet", "KontoDataDo"))
                return false;
            if (!analBazy.ZmienNazweKolumny("FKRDekrety", "RKursowaWN", "RKursowa"))
                return false;

             polaTab.Clear();
            // TKursuOkresO and TKursuBank are the columns of the XTabKursowBanki key below, and
            // OstatniOkresO is half of the XTPKOpis key. All are added with "0" or "''" for their
            // text arguments.
            polaTab.Add(new DefPolTabeli(20, "TKursuOkresO", "smallint", 16, 0, 0, "0", false, "0"));
            polaTab.Add(new DefPolTabeli(21, "TKursuBank", "varchar", 8, 0, 0, "''", false, "''"));
            polaTab.Add(new DefPolTabeli(22, "TKursuNz", "varchar", 35, 0, 0, "''", false, "''"));
            polaTab.Add(new DefPolTabeli(37, "ArchiwumDataOd", "datetime", 10, 0, 0, "", true));
            polaTab.Add(new DefPolTabeli(38, "OstatniOkresO", "smallint", 16, 0, 0, "", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("FKRDekrety", polaTab))
                return false;

             // Sets every null KontoDataDo to the current date and leaves existing values alone,
             // so no row is null when ZmienDefPol redefines the column further down.
             string zapytanie = "update FKRDekrety set KontoDataDo=isnull(KontoDataDo, getdate())";
            
             try
            {
                // This step opens its own connection and transaction. ZamknijTransakcje gets true
                // on the success path and false in the catch, and the connection is closed on both
                // paths.
                baza.OtworzPolaczenie();
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
                baza.ZamknijPolaczenie();
            }
            catch (Exception e)
            {
                ostatniKomunikat = e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
                return false;
            }

             polaTab.Clear();
            // KursRozl changes from the int added in 2.28 to decimal with 10 and 5, matching the
            // decimal(10,5) of KursWzajemny in the script below. KontoDataDo now passes false
            // where it passed true when it was added as DtOstKonwet, which the null fill above
            // makes possible.
            polaTab.Add(new DefPolTabeli(0, "KursRozl", "decimal", 0, 10, 5, "", false));
            polaTab.Add(new DefPolTabeli(0, "KontoDataDo", "datetime", 10, 0, 0, "", false));
            if (!analBazy.ZmienDefPol("FKRDekrety", polaTab))
                return false;

             kluczeObce.Clear();
            // This key ties TKursuOkresO and TKursuBank, added a few steps earlier, to
            // XTabKursowBanki, so it can only run after that add succeeds.
            kluczeObce.Add(new KluczeObce("XTabKursowBanki_FKRDekrety_FK1", "XTabKursowBanki", "TKursuOkresO", "no action", "no action"));
            kluczeObce.Add(new KluczeObce("XTabKursowBanki_FKRDekrety_FK1", "XTabKursowBanki", "TKursuBank", "no action", "no action"));
            if (!analBazy.DodajFK("FKRDekrety", kluczeObce))
                return false;

             kluczeObce.Clear();
            // This key links OstatniOkresO and the renamed OstatnieKonto to XTPKOpis; it needs
            // both the rename and the add above.
            kluczeObce.Add(new KluczeObce("XTPKOpis_FKRDekrety_FK1", "XTPKOpis", "OstatniOkresO", "no action", "no action"));
            kluczeObce.Add(new KluczeObce("XTPKOpis_FKRDekrety_FK1", "XTPKOpis", "OstatnieKonto", "no action", "no action"));
            if (!analBazy.DodajFK("FKRDekrety", kluczeObce))
                return false;


             // Each CREATE is guarded by a sysobjects check, so a table that already exists is
             // kept unchanged. FKRDekretyRozliczenia references FKRDekrety twice, for the entry
             // and its counter entry, over the eight-column key set above. SQL Server requires
             // such referenced columns to form a primary or unique key, so the re-key must come
             // first. FKDekretyKonwersja cascades updates and deletes from FKDekrety's six
             // columns, so removing an FKDekrety row also removes its rows here.
             string zapRozr = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKRDekretyRozliczenia') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKRDekretyRozliczenia (
                OkresORozliczenia smallint not null,
                RokRozliczenia smallint not null,
                MiesRozliczenia smallint not null,
                NrRozliczenia smallint not null,
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                DowodNr varchar(15) not null,
                NrPozycjiKs smallint not null,
                NrDekretu smallint not null,
                ZStrony varchar(2) not null,
                NrPozycjiRozr smallint not null,
                OkresORozl smallint not null,
                RokRozl smallint not null,
                MiesRozl smallint not null,
                DowodNrRozl varchar(15) not null,
                NrPozycjiKsRozl smallint not null,
                NrDekretuRozl smallint not null,
                ZStronyRozl varchar(2) not null,
                NrPozycjiRozrRozl smallint not null,
                KwotaRozlWN decimal(12,2) not null,
                KwotaRozlMA decimal(12,2) not null,
                KwotaRozlWalWN decimal(12,2) not null,
                KwotaRozlWalMA decimal(12,2) not null,
                RodzajRozliczenia varchar(3) not null,
                RozliczDtSporzadzenia datetime not null,
                RozliczDtOperacji datetime not null,
                KursWzajemny decimal(10,5) not null,
                Archiwum bit not null,
                ArchiwumDataOd datetime null,
                KontoDataDo datetime not null,
                OstatniOkresO smallint not null,
                OstatnieKonto varchar(30) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKRDekretyRozliczenia
                add constraint FKRDekretyRozliczenia_PK primary key clustered 
                (OkresORozliczenia, RokRozliczenia, MiesRozliczenia, NrRozliczenia)
            alter table FKRDekretyRozliczenia
                add constraint FKRDekrety_FKRDekretyRozliczenia_FK1 foreign key 
                    (OkresO, Rok, Mies, DowodNr, NrPozycjiKs, NrDekretu, ZStrony, NrPozycjiRozr)
                 references FKRDekrety 
                    (OkresO, Rok, Mies, DowodNr, NrPozycjiKs, NrDekretu, ZStrony, NrPozycjiRozr) 
                    on update no action on delete no action
            alter table FKRDekretyRozliczenia
                add constraint FKRDekrety_FKRDekretyRozliczenia_FK2 foreign key 
                    (OkresORozl, RokRozl, MiesRozl, DowodNrRozl, NrPozycjiKsRozl, NrDekretuRozl, ZStronyRozl, NrPozycjiRozrRozl)
                 references FKRDekrety 
                    (OkresO, Rok, Mies, DowodNr, NrPozycjiKs, NrDekretu, ZStrony, NrPozycjiRozr) 
                    on update no action on delete no action
            alter table FKRDekretyRozliczenia
                add constraint XTPKOpis_FKRDekretyRozliczenia_FK1 foreign key 
                    (OstatniOkresO, OstatnieKonto)
                 references XTPKOpis 
                    (OkresO, Konto) 
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKDekretyKonwersja') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKDekretyKonwersja (
                WarstwaRoz smallint not null,
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                DowodNr varchar(15) not null,
                NrPozycjiKs smallint not null,
                NrDekretu smallint not null,
                ZStrony varchar(2) not null,
                Konto varchar(30) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKDekretyKonwersja
                add constraint FKDekretyKonwersja_PK primary key clustered 
                (WarstwaRoz, OkresO, Rok, Mies, DowodNr, NrPozycjiKs, NrDekretu, ZStrony)
            alter table FKDekretyKonwersja
                add constraint FKDekrety_FKDekretyKonwersja_FK1 foreign key 
                    (OkresO, Rok, Mies, DowodNr, NrPozycjiKs, NrDekretu)
                 references FKDekrety 
                    (OkresO, Rok, Mies, DowodNr, NrPozycjiKs, NrDekretu) 
                    on update cascade on delete cascade
            end

";
            // The whole script runs as one PolBezW call inside one transaction, and any exception
            // takes the catch path with false.
            try
            {
                baza.OtworzPolaczenie();
                baza.OtworzTransakcje();
                baza.PolBezW(zapRozr);
                baza.ZamknijTransakcje(true);
                baza.ZamknijPolaczenie();
            }
            catch (Exception e)
            {
                ostatniKomunikat = e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
                return false;
            }


             // This is reached only when the re-key, the column changes, both foreign keys and
             // both scripts have succeeded.
             if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Makes no schema change. It only sets the splash text and switches single mode on and
        /// off, returning false if either switch fails.
        /// </summary>
        private bool Wersja2_30()
        {
            splash.Napis="Zmieniam struktury do wersji 2.30";
            if (!analBazy.DajSingleMode(true))
                return false;


             if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Creates three per-language tables for report titles, report column descriptions and
        /// report questions, in one guarded script under one transaction.
        /// </summary>
        private bool Wersja2_31()
        {
            splash.Napis="Zmieniam struktury do wersji 2.31";
            if (!analBazy.DajSingleMode(true))
                return false;

            // Each table is keyed by SyJezyka plus the key of its base table. The base-table
            // foreign key cascades, so updating or deleting a base row carries over to its
            // translations. The XJezyki key uses no action, so SQL Server rejects deleting a
            // language that still has rows here.
            string zapytanie=@"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPRaportyTytulyJez') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPRaportyTytulyJez (
                SyJezyka varchar(3) not null,
                SyRaportu varchar(2) not null,
                NrRaportu smallint not null,
                TytulRaportu varchar(80) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPRaportyTytulyJez
                add constraint KPRaportyTytulyJez_PK primary key clustered 
                (SyJezyka, SyRaportu, NrRaportu)
            alter table KPRaportyTytulyJez
                add constraint KPRaportyTytuly_KPRaportyTytulyJez_FK1 foreign key 
                    (SyRaportu, NrRaportu)
                 references KPRaportyTytuly 
                    (SyRaportu, NrRaportu) 
                    on update cascade on delete cascade
            alter table KPRaportyTytulyJez
                add constraint XJezyki_KPRaportyTytulyJez_FK1 foreign key 
                    (SyJezyka)
                 references XJezyki 
                    (SyJezyka) 
                    on update no action on delete no action
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPRaportyDefKolumnyJez') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPRaportyDefKolumnyJez (
                SyJezyka varchar(3) not null,
                SyKolumny varchar(30) not null,
                OpisKolumny varchar(80) not null,
                OpisNaglowek varchar(25) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPRaportyDefKolumnyJez
                add constraint KPRaportyDefKolumnyJez_PK primary key clustered 
                (SyJezyka, SyKolumny)
            alter table KPRaportyDefKolumnyJez
                add constraint KPRaportyDefKolumny_KPRaportyDefKolumnyJez_FK1 foreign key 
                    (SyKolumny)
                 references KPRaportyDefKolumny 
                    (SyKolumny) 
                    on update cascade on delete cascade
            alter table KPRaportyDefKolumnyJez
                add constraint XJezyki_KPRaportyDefKolumnyJez_FK1 foreign key 
                    (SyJezyka)
                 references XJezyki 
                    (SyJezyka) 
                    on update no action on delete no action
            end


            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPRaportyDefPytaniaJez') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPRaportyDefPytaniaJez (
                SyJezyka varchar(3) not null,
                LpPytania smallint not null,
                TrescPytania varchar(80) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPRaportyDefPytaniaJez
                add constraint KPRaportyDefPytaniaJez_PK primary key clustered 
                (SyJezyka, LpPytania)
            alter table KPRaportyDefPytaniaJez
                add constraint KPRaportyDefPytania_KPRaportyDefPytaniaJez_FK1 foreign key 
                    (LpPytania)
                 references KPRaportyDefPytania 
                    (LpPytania) 
                    on update cascade on delete cascade
            alter table KPRaportyDefPytaniaJez
                add constraint XJezyki_KPRaportyDefPytaniaJez_FK1 foreign key 
                    (SyJezyka)
                 references XJezyki 
                    (SyJezyka) 
                    on update no action on delete no action
            end

";
            // This uses the same open, run, commit-or-rollback and close pattern as in 2.29, and
            // the method returns false if the script throws.
            try
            {
                baza.OtworzPolaczenie();
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
                baza.ZamknijPolaczenie();
            }
            catch (Exception e)
            {
                ostatniKomunikat = e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
                return false;
            }


             if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Creates FKRozrachunkiGrupy if it is missing, then adds eight columns to
        /// FKRozrachunkiCechy. Both are needed by the foreign keys that 2.33 adds.
        /// </summary>
        private bool Wersja2_32()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.32";
            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList polaTab = new ArrayList();

            // The table is keyed by OkresO and GrupaRoz, the pair that 2.33 references from
            // FKRozrachunkiCechy. OkresO also points to XOkresy with no action.
            string zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKRozrachunkiGrupy') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                CREATE TABLE FKRozrachunkiGrupy (
	                OkresO smallint NOT NULL,
	                GrupaRoz smallint NOT NULL,
	                NzGrupyRoz varchar(60) NOT NULL,
	                NzGrupyRozSkr varchar(20) NOT NULL,
	                AlgRoz varchar(10) NOT NULL,
	                MetRoz varchar(5) NOT NULL,
	                AutoRoz bit NOT NULL,
	                AutoRozJak varchar(10) NOT NULL,
	                OperZaloz varchar(10) NOT NULL,
	                DataCzasZaloz datetime NOT NULL,
	                Oper varchar(10) NOT NULL,
	                DataCzas datetime NOT NULL)
            alter table FKRozrachunkiGrupy
                add constraint FKRozrachunkiGrupy_PK primary key clustered 
                (OkresO, GrupaRoz)
            alter table FKRozrachunkiGrupy
                add constraint XOkresy_FKRozrachunkiGrupy_FK1 foreign key 
                    (OkresO)
                 references XOkresy 
                    (OkresO) 
                    on update no action on delete no action
            end
";
            try
            {
                baza.OtworzPolaczenie();
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
                baza.ZamknijPolaczenie();
            }
            catch (Exception e)
            {
                ostatniKomunikat = e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
                return false;
            }

            polaTab.Clear();
            // Only NrWyjatku is added with false and a "0" text argument; the other seven columns
            // pass true and no default text.
            polaTab.Add(new DefPolTabeli(7, "NrWyjatku", "smallint", 16, 0, 0, "", false, "0"));
            polaTab.Add(new DefPolTabeli(8, "SySlow", "varchar", 3, 0, 0, "", true));
            polaTab.Add(new DefPolTabeli(9, "Analityka", "varchar", 30, 0, 0, "", true));
            polaTab.Add(new DefPolTabeli(10, "GrupaRoz", "smallint", 16, 0, 0, "", true));
            polaTab.Add(new DefPolTabeli(11, "SyAnal", "varchar", 15, 0, 0, "", true));
            polaTab.Add(new DefPolTabeli(12, "SyKth", "varchar", 15, 0, 0, "", true));
            polaTab.Add(new DefPolTabeli(13, "NrEwid", "int", 32, 0, 0, "", true));
            polaTab.Add(new DefPolTabeli(14, "NrUs", "varchar", 3, 0, 0, "", true));
            if (!analBazy.DodajPolaDoTabeli("FKRozrachunkiCechy", polaTab))
                return false;

            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Adds six foreign keys from FKRozrachunkiCechy to FKRozrachunkiGrupy, FKObEw, XSlAnal,
        /// XSlKth, XKOP and XSlUS, one DodajFK call each. If one fails, the keys added before it
        /// stay in place.
        /// </summary>
        private bool Wersja2_33()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.33";
            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList kluczeObce = new ArrayList();
            kluczeObce.Clear();
            // This targets the table created in 2.32 and its GrupaRoz column, which is why this
            // version must follow 2.32.
            kluczeObce.Add(new KluczeObce("FKRozrachunkiGrupy_FKRozrachunkiCechy_FK1", "FKRozrachunkiGrupy", "OkresO", "no action", "no action"));
            kluczeObce.Add(new KluczeObce("FKRozrachunkiGrupy_FKRozrachunkiCechy_FK1", "FKRozrachunkiGrupy", "GrupaRoz", "no action", "no action"));
            if (!analBazy.DodajFK("FKRozrachunkiCechy", kluczeObce))
                return false;

            kluczeObce.Clear();
            kluczeObce.Add(new KluczeObce("FKObEw_FKRozrachunkiCechy_FK1", "FKObEw", "OkresO", "no action", "no action"));
            kluczeObce.Add(new KluczeObce("FKObEw_FKRozrachunkiCechy_FK1", "FKObEw", "SySlow", "no action", "no action"));
            if (!analBazy.DodajFK("FKRozrachunkiCechy", kluczeObce))
                return false;

            kluczeObce.Clear();
            // SyAnal, added in 2.32, joins OkresO and SySlow in a three-column key to XSlAnal.
            kluczeObce.Add(new KluczeObce("XSlAnal_FKRozrachunkiCechy_FK1", "XSlAnal", "OkresO", "no action", "no action"));
            kluczeObce.Add(new KluczeObce("XSlAnal_FKRozrachunkiCechy_FK1", "XSlAnal", "SySlow", "no action", "no action"));
            kluczeObce.Add(new KluczeObce("XSlAnal_FKRozrachunkiCechy_FK1", "XSlAnal", "SyAnal", "no action", "no action"));
            if (!analBazy.DodajFK("FKRozrachunkiCechy", kluczeObce))
                return false;

            kluczeObce.Clear();
            // SyKth, added in 2.32, is paired with SySlow against XSlKth.
            kluczeObce.Add(new KluczeObce("XSlKth_FKRozrachunkiCechy_FK1", "XSlKth", "SySlow", "no action", "no action"));
            kluczeObce.Add(new KluczeObce("XSlKth_FKRozrachunkiCechy_FK1", "XSlKth", "SyKth", "no action", "no action"));
            if (!analBazy.DodajFK("FKRozrachunkiCechy", kluczeObce))
                return false;

            kluczeObce.Clear();
            // NrEwid, added in 2.32 as int, is paired with SySlow against XKOP.
            kluczeObce.Add(new KluczeObce("XKOP_FKRozrachunkiCechy_FK1", "XKOP", "NrEwid", "no action", "no action"));
            kluczeObce.Add(new KluczeObce("XKOP_FKRozrachunkiCechy_FK1", "XKOP", "SySlow", "no action", "no action"));
            if (!analBazy.DodajFK("FKRozrachunkiCechy", kluczeObce))
                return false;

            kluczeObce.Clear();
            // This is the only single-entry key in this method, going to XSlUS.
            kluczeObce.Add(new KluczeObce("XSlUS_FKRozrachunkiCechy_FK1", "XSlUS", "NrUS", "no action", "no action"));
            if (!analBazy.DodajFK("FKRozrachunkiCechy", kluczeObce))
                return false;

            // Single mode is switched off only after all six foreign keys have been added.
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

    }
}
