/*
 * Upgrades a SQL Server database schema step by step from version 2.34 to 2.38, with one bool
 * method for each version. Each step shows its label on the splash screen and asks analBazy for
 * single mode. It then applies its changes and releases single mode, returning true only when
 * every call reported success. Column changes go through analBazy helpers that take an ArrayList
 * of column names or DefPolTabeli descriptions. New tables come from raw T-SQL batches run by
 * baza.PolBezW. Exceptions from those batches are stored in ostatniKomunikat and shown in a
 * message box when pokazujKomunikaty is set.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Collections;
using System.Windows.Forms;
using Infra;
using Infra.Bazy;
using Infra.Formy;

namespace Infra.Narzedzia
{
	public partial class ZmianaStruktur
	{
		// wersja 2.34
		bool Wersja2_34()
		{
			// Uwaga. 0 - nie, długość w buforze DefPolTabeli to ilość bajtów
			splash.Napis = "Zmieniam struktury do wersji 2.34";
			// Single mode is requested before anything else, so a false result here ends the step
			// before the database is touched.
			if (!analBazy.DajSingleMode(true)) return false;
			ArrayList defPrzed = new ArrayList();
			ArrayList defPo = new ArrayList();
			// Every row of FKRozrachunkiCechy is deleted, with no filter, before its key is
			// redefined. With the table empty, no existing row can collide with the new primary
			// key.
			string zapytanie = "delete from FKRozrachunkiCechy";
			try
			{
				// This delete runs without OtworzTransakcje around it, unlike the table batches in
				// later steps.
				baza.PolBezW(zapytanie);
			}
			catch (Exception e)
			{
				// Exception.ToString keeps the exception type, message and stack trace, so
				// ostatniKomunikat holds more than the bare SQL error text.
				ostatniKomunikat = e.ToString();
				// The text is kept in ostatniKomunikat whether or not the message box is shown.
				if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
				return false;
			}

			// The same defPrzed list is reused for each analBazy call, so it is cleared before
			// every refill, even when it is still empty.
			defPrzed.Clear();
			// Here the list holds plain column names rather than DefPolTabeli objects, and their
			// order gives the new key of FKRozrachunkiCechy: (OkresO, NrWyjatku).
			defPrzed.Add("OkresO");
			defPrzed.Add("NrWyjatku");
			if (!analBazy.ZmienPKTabeli("FKRozrachunkiCechy", defPrzed)) return false;

			// Clearing matters here: without it, the two key names above would be passed to
			// ZmienDefPol along with the DefPolTabeli entry.
			defPrzed.Clear();
			// Konto gets a varchar definition of length 30 with empty default text and true in the
			// last argument.
			defPrzed.Add(new DefPolTabeli(0, "Konto", "varchar", 30, 0, 0, "", true));
			if (!analBazy.ZmienDefPol("FKRozrachunkiCechy", defPrzed)) return false;

			// Single mode is switched off only after all the changes above have succeeded.
			if (!analBazy.DajSingleMode(false)) return false;
			return true;
		}

		// wersja 2.35
		bool Wersja2_35()
		{
			// Uwaga. 0 - nie, długość w buforze DefPolTabeli to ilość bajtów
			splash.Napis = "Zmieniam struktury do wersji 2.35";
			// Same framing as 2.34: single mode is turned on first and off last, and the step
			// returns false on the first call that fails.
			if (!analBazy.DajSingleMode(true)) return false;
			ArrayList defPrzed = new ArrayList();
			ArrayList defPo = new ArrayList();

			// Zmiany w FKDekrety
			if (!analBazy.ZmienNazweKolumny("FKDekrety", "Podatek", "PodatekWN")) return false;
			// The renames keep the existing data under the new ...WN names. The matching ...MA
			// columns are then added beside them, not copied from them.
			if (!analBazy.ZmienNazweKolumny("FKDekrety", "DataZobPod", "DataZobPodWN")) return false;
			defPrzed.Clear();
			// The quotes belong to the strings themselves, so ' ' reaches the helper as a SQL
			// literal for a single space. It is given in both default arguments, together with
			// false.
			defPrzed.Add(new DefPolTabeli(20, "PodatekMA", "char", 1, 0, 0, "' '", false,"' '"));
			// DataZobPodMA has no default text and true in the flag position, the same pairing
			// used for Konto in 2.34.
			defPrzed.Add(new DefPolTabeli(21, "DataZobPodMA", "datetime", 10, 0, 0, "", true));
			// Both new columns go to DodajPolaDoTabeli in a single list.
			if (!analBazy.DodajPolaDoTabeli("FKDekrety", defPrzed)) return false;

			if (!analBazy.DajSingleMode(false)) return false;
			return true;
		}

		// wersja 2.36
		bool Wersja2_36()
		{
			// Uwaga. 0 - nie, długość w buforze DefPolTabeli to ilość bajtów
			splash.Napis = "Zmieniam struktury do wersji 2.36";
			// Version 2.36 first adds three columns to FKDokVat and then creates five tables,
			// parents before children.
			if (!analBazy.DajSingleMode(true)) return false;
			ArrayList defPrzed = new ArrayList();
			ArrayList defPo = new ArrayList();

			// zmiany w FKDokVat
			defPrzed.Clear();
			// The three new columns carry quoted default literals: a space for StatusVat and '0'
			// for each of the two bit columns.
			defPrzed.Add(new DefPolTabeli(6, "StatusVat", "varchar", 10, 0, 0, "' '", false,"' '"));
			defPrzed.Add(new DefPolTabeli(7, "ObrotKrajowy", "bit", 1, 0, 0, "'0'",false,"'0'"));
			defPrzed.Add(new DefPolTabeli(8, "Zaplacona", "bit", 1, 0, 0, "'0'", false,"'0'"));
			if (!analBazy.DodajPolaDoTabeli("FKDokVat", defPrzed)) return false;

			// The existence check wraps the whole batch, constraints included. A rerun skips it
			// once FKDokVatOperacje exists, and a table that already exists without these
			// constraints never gets them. OBJECTPROPERTY IsUserTable limits the match to user
			// tables.
			string zapytanie = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKDokVatOperacje') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKDokVatOperacje (
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                DowodNr varchar(15) not null,
                DokLp smallint not null,
                VatLpOperacji smallint not null,
                VatSymbOperacji varchar(10) not null,
                VatProcRozliczenia real not null,
                OPKwotaBrutto decimal(10,2) not null,
                VatOpisOperacji varchar(255) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKDokVatOperacje
                add constraint FKDokVatOperacje_PK primary key clustered 
                (OkresO, Rok, Mies, DowodNr, DokLp, VatLpOperacji)
            alter table FKDokVatOperacje
                add constraint FKDokVat_FKDokVatOperacje_FK1 foreign key 
                    (OkresO, Rok, Mies, DowodNr, DokLp)
                 references FKDokVat (OkresO, Rok, Mies, DowodNr, DokLp) 
                    on update CASCADE on delete CASCADE
            end
";
			try
			{
				// Each table batch opens and closes its own transaction, so a failure in a later
				// batch leaves tables created by earlier batches in place.
				baza.OtworzTransakcje();
				baza.PolBezW(zapytanie);
				// ZamknijTransakcje receives true only after PolBezW has returned without
				// throwing.
				baza.ZamknijTransakcje(true);
			}
			catch (Exception e)
			{
				// The transaction is closed with false on the failure path, before the error is
				// recorded and the step returns.
				baza.ZamknijTransakcje(false);
				ostatniKomunikat = e.ToString();
				if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
				return false;
			}

			// This table references both FKDokVatOperacje and FKDokPoz, so both must exist before
			// this batch runs. Its rows follow FKDokVatOperacje on update and delete (CASCADE), so
			// deleting an FKDokVat row removes its operations and then their lines. A FKDokPoz row
			// that still has lines here cannot be deleted or rekeyed (NO ACTION).
			zapytanie = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKDokVatOperacjePoz') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKDokVatOperacjePoz (
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                DowodNr varchar(15) not null,
                DokLp smallint not null,
                DokLpPoz smallint not null,
                VatLpOperacji smallint not null,
                OPKwotaPozBrutto decimal(10,2) not null,
                OPKwotaPozNetto decimal(10,2) not null,
                OPKwotaPozVat decimal(10,2) not null,
                OPKwotaPozBruttoR decimal(10,2) not null,
                OPKwotaPozNettoR decimal(10,2) not null,
                OPKwotaPozVatR decimal(10,2) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKDokVatOperacjePoz
                add constraint FKDokVatOperacjePoz_PK primary key clustered 
                (OkresO, Rok, Mies, DowodNr, DokLp, DokLpPoz, VatLpOperacji)
            alter table FKDokVatOperacjePoz
                add constraint FKDokVatOperacje_FKDokVatOperacjePoz_FK1 foreign key 
                    (OkresO, Rok, Mies, DowodNr, DokLp, VatLpOperacji)
                 references FKDokVatOperacje (OkresO, Rok, Mies, DowodNr, DokLp, VatLpOperacji) 
                    on update CASCADE on delete CASCADE
            alter table FKDokVatOperacjePoz
                add constraint FKDokPoz_FKDokVatOperacjePoz_FK1 foreign key 
                    (OkresO, Rok, Mies, DowodNr, DokLp, DokLpPoz)
                 references FKDokPoz (OkresO, Rok, Mies, DowodNr, DokLp, DokLpPoz) 
                    on update NO ACTION on delete NO ACTION
            end
";
			// Same transaction and error handling as the batches above and below.
			try
			{
				baza.OtworzTransakcje();
				baza.PolBezW(zapytanie);
				baza.ZamknijTransakcje(true);
			}
			catch (Exception e)
			{
				baza.ZamknijTransakcje(false);
				ostatniKomunikat = e.ToString();
				if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
				return false;
			}

			// FKVatSumy references XOkresy by OkresO with NO ACTION, so a period cannot be deleted
			// while sum definitions point at it. FKVatSumy must be created before FKRejVatSumy,
			// which references it.
			zapytanie = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKVatSumy') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKVatSumy (
                OkresO smallint not null,
                RokObOd smallint not null,
                McObOd smallint not null,
                WzorzecSumyVat varchar(10) not null,
                SySumyVat varchar(10) not null,
                JakiVat char(1) not null,
                LpSumyKolPrezent smallint not null,
                NzSumy varchar(180) not null,
                WyborDokWgJakie varchar(120) not null,
                CzyWyborStawekVat bit not null,
                JakSumyWgStawekVat varchar(6) not null,
                CzyWpisInstalacyjny bit not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKVatSumy
                add constraint FKVatSumy_PK primary key clustered 
                (OkresO, RokObOd, McObOd, WzorzecSumyVat, SySumyVat)
            alter table FKVatSumy
                add constraint XOkresy_FKVatSumy_FK1 foreign key 
                    (OkresO)
                 references XOkresy (OkresO) 
                    on update NO ACTION on delete NO ACTION
            end
";
			try
			{
				baza.OtworzTransakcje();
				baza.PolBezW(zapytanie);
				baza.ZamknijTransakcje(true);
			}
			catch (Exception e)
			{
				baza.ZamknijTransakcje(false);
				ostatniKomunikat = e.ToString();
				if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
				return false;
			}

			// FKRejVatSumy extends the five-column FKVatSumy key with WyborDokWg and
			// WyborDokLpDef. Its link back is NO ACTION, so an FKVatSumy row that still has
			// selection rows cannot be deleted directly.
			zapytanie = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKRejVatSumy') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKRejVatSumy (
                OkresO smallint not null,
                RokObOd smallint not null,
                McObOd smallint not null,
                WzorzecSumyVat varchar(10) not null,
                SySumyVat varchar(10) not null,
                WyborDokWg varchar(4) not null,
                WyborDokLpDef smallint not null,
                WyborDokDzialanie char(1) not null,
                WyborDokRodzDef char(1) not null,
                WyborDokKlucz varchar(30) not null,
                WyborDokKluczOd varchar(30) not null,
                WyborDokKluczDo varchar(30) not null,
                CzyWpisInstalacyjny bit not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKRejVatSumy
                add constraint FKRejVatSumy_PK primary key clustered 
                (OkresO, RokObOd, McObOd, WzorzecSumyVat, SySumyVat, WyborDokWg, WyborDokLpDef)
            alter table FKRejVatSumy
                add constraint FKVatSumy_FKRejVatSumy_FK1 foreign key 
                    (OkresO, RokObOd, McObOd, WzorzecSumyVat, SySumyVat)
                 references FKVatSumy (OkresO, RokObOd, McObOd, WzorzecSumyVat, SySumyVat)
                    on update NO ACTION on delete NO ACTION
            end
";
			try
			{
				baza.OtworzTransakcje();
				baza.PolBezW(zapytanie);
				baza.ZamknijTransakcje(true);
			}
			catch (Exception e)
			{
				baza.ZamknijTransakcje(false);
				ostatniKomunikat = e.ToString();
				if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
				return false;
			}

			// Rows here follow their FKRejVatSumy row on update and delete through the full
			// seven-column key (CASCADE). WyborDokWg and WyborDokLpDef are part of that foreign
			// key but not of this table's own primary key. The XTabVat link needs XTabVat to exist
			// with a primary or unique key on (OkresO, PozVat).
			zapytanie = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKRejVatSumyStawki') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKRejVatSumyStawki (
                OkresO smallint not null,
                RokObOd smallint not null,
                McObOd smallint not null,
                WzorzecSumyVat varchar(10) not null,
                SySumyVat varchar(10) not null,
                RodzDefWyboru char(1) not null,
                PozVat varchar(5) not null,
                WyborDokWg varchar(4) not null,
                WyborDokLpDef smallint not null,
                CzyWpisInstalacyjny bit not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKRejVatSumyStawki
                add constraint FKRejVatSumyStawki_PK primary key clustered 
                (OkresO, RokObOd, McObOd, WzorzecSumyVat, SySumyVat, RodzDefWyboru, PozVat)
            alter table FKRejVatSumyStawki
                add constraint FKRejVatSumy_FKRejVatSumyStawki_FK1 foreign key 
                    (OkresO, RokObOd, McObOd, WzorzecSumyVat, SySumyVat, WyborDokWg, WyborDokLpDef)
                 references FKRejVatSumy (OkresO, RokObOd, McObOd, WzorzecSumyVat, SySumyVat, WyborDokWg, WyborDokLpDef)
                    on update CASCADE on delete CASCADE
            alter table FKRejVatSumyStawki
                add constraint XTabVat_FKRejVatSumyStawki_FK1 foreign key 
                    (OkresO, PozVat)
                 references XTabVat (OkresO, PozVat)
                    on update NO ACTION on delete NO ACTION
            end
";
			try
			{
				baza.OtworzTransakcje();
				baza.PolBezW(zapytanie);
				baza.ZamknijTransakcje(true);
			}
			catch (Exception e)
			{
				baza.ZamknijTransakcje(false);
				ostatniKomunikat = e.ToString();
				if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
				return false;
			}

			// This line is reached only when all five batches succeeded or found their tables
			// already present.
			if (!analBazy.DajSingleMode(false)) return false;
			return true;
		}

		// wersja 2.37
		bool Wersja2_37()
		{
			// Uwaga. 0 - nie, długość w buforze DefPolTabeli to ilość bajtów
			splash.Napis = "Zmieniam struktury do wersji 2.37";
			if (!analBazy.DajSingleMode(true)) return false;
			ArrayList defPrzed = new ArrayList();
			ArrayList defPo = new ArrayList();

			// zmiany w FKDokVat
			defPrzed.Clear();
			// These 13 entries differ only in the column name; every other argument is zero, empty
			// or false.
			defPrzed.Add(new DefPolTabeli(0, "VatRozliczenie", "", 0, 0, 0, "",false));
			defPrzed.Add(new DefPolTabeli(0, "VatAtrubut", "", 0, 0, 0, "", false));
			defPrzed.Add(new DefPolTabeli(0, "VatAutoAtrybut", "", 0, 0, 0, "", false));
			defPrzed.Add(new DefPolTabeli(0, "VatAutoMiesiac", "", 0, 0, 0, "", false));
			defPrzed.Add(new DefPolTabeli(0, "VatAutoRok", "", 0, 0, 0, "", false));
			defPrzed.Add(new DefPolTabeli(0, "OperatorAuto", "", 0, 0, 0, "", false));
			defPrzed.Add(new DefPolTabeli(0, "DataCzasAuto", "", 0, 0, 0, "", false));
			defPrzed.Add(new DefPolTabeli(0, "VatDecAtrybut", "", 0, 0, 0, "", false));
			defPrzed.Add(new DefPolTabeli(0, "VatDecMiesiac", "", 0, 0, 0, "", false));
			defPrzed.Add(new DefPolTabeli(0, "VatDecRok", "", 0, 0, 0, "", false));
			defPrzed.Add(new DefPolTabeli(0, "DataCzasDec", "", 0, 0, 0, "", false));
			defPrzed.Add(new DefPolTabeli(0, "OperDec", "", 0, 0, 0, "", false));
			defPrzed.Add(new DefPolTabeli(0, "CzyKorDeklaracji", "", 0, 0, 0, "", false));
			// All 13 FKDokVat columns are removed in one call, and any data held in them goes with
			// them.
			if (!analBazy.UsunPolaTabeli("FKDokVat", defPrzed)) return false;

			if (!analBazy.DajSingleMode(false)) return false;
			return true;
		}

		// wersja 2.38
		bool Wersja2_38()
		{
			// Version 2.38 creates five tables, each guarded by the same sysobjects existence
			// check and run in its own transaction.
			splash.Napis = "Zmieniam struktury do wersji 2.38";
			if (!analBazy.DajSingleMode(true)) return false;
			ArrayList defPrzed = new ArrayList();
			ArrayList defPo = new ArrayList();

			// FKVatFunkcje has no foreign keys and is keyed by (WzrVatRodz, NrFunkcji). It comes
			// first because FKVatFunkcjeJez references it.
			string zapytanie = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKVatFunkcje') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKVatFunkcje (
                WzrVatRodz varchar(10) not null,
                NrFunkcji smallint not null,
                TypKol char(1) not null,
                VatFunNzRaport1 varchar(30) not null,
                VatFunNzRaport2 varchar(30) not null,
                VatFunFunkcjaNz varchar(60) not null,
                IloscZnakow smallint not null,
                CzySort bit not null,
                CzyKluczSumy bit not null,
                CzyTylko1Wiersz bit not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKVatFunkcje
                add constraint FKVatFunkcje_PK primary key clustered 
                (WzrVatRodz, NrFunkcji)
            end
            ";
			try
			{
				// A failure in this batch ends the step before any of the four later tables is
				// attempted.
				baza.OtworzTransakcje();
				baza.PolBezW(zapytanie);
				baza.ZamknijTransakcje(true);
			}
			catch (Exception e)
			{
				baza.ZamknijTransakcje(false);
				ostatniKomunikat = e.ToString();
				if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
				return false;
			}

			// Language rows follow FKVatFunkcje on update and delete (CASCADE). The NO ACTION link
			// to XJezyki means XJezyki must exist before this step, and a language still used here
			// cannot be deleted.
			zapytanie = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKVatFunkcjeJez') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKVatFunkcjeJez (
                WzrVatRodz varchar(10) not null,
                NrFunkcji smallint not null,
                SyJezyka varchar(3) not null,
                VatFunNzRaport1 varchar(30) not null,
                VatFunNzRaport2 varchar(30) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKVatFunkcjeJez
                add constraint FKVatFunkcjeJez_PK primary key clustered 
                (WzrVatRodz, NrFunkcji, SyJezyka)
            alter table FKVatFunkcjeJez
                add constraint FKVatFunkcje_FKVatFunkcjeJez_FK1 foreign key 
                    (WzrVatRodz, NrFunkcji)
                 references FKVatFunkcje (WzrVatRodz, NrFunkcji) 
                    on update CASCADE on delete CASCADE
            alter table FKVatFunkcjeJez
                add constraint XJezyki_FKVatFunkcjeJez_FK1 foreign key 
                    (SyJezyka)
                 references XJezyki (SyJezyka) 
                    on update no action on delete no action
            end
            ";
			try
			{
				baza.OtworzTransakcje();
				baza.PolBezW(zapytanie);
				baza.ZamknijTransakcje(true);
			}
			catch (Exception e)
			{
				baza.ZamknijTransakcje(false);
				ostatniKomunikat = e.ToString();
				if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
				return false;
			}

			// FKVatWzorce is keyed by (OkresO, Operat, WzrVatSymb, WzrVatRodz) and tied to XOkresy
			// the same way as FKVatSumy. Its WzrVatRodz column has the same type as in
			// FKVatFunkcje, but no constraint links the two tables.
			zapytanie = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKVatWzorce') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKVatWzorce (
                OkresO smallint not null,
                Operat varchar(10) not null,
                WzrVatSymb varchar(30) not null,
                WzrVatRodz varchar(10) not null,
                WzrVatNazwa varchar(120) not null,
                WzrVatOpis varchar(512) not null,
                WzrVatInfo char(1) not null,
                WzrVatIlZnakow smallint not null,
                CzyWpisInstalacyjny bit not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKVatWzorce
                add constraint FKVatWzorce_PK primary key clustered 
                (OkresO, Operat, WzrVatSymb, WzrVatRodz)
            alter table FKVatWzorce
                add constraint XOkresy_FKVatWzorce_FK1 foreign key 
                    (OkresO)
                 references XOkresy (OkresO) 
                    on update no action on delete no action
            end
            ";
			try
			{
				baza.OtworzTransakcje();
				baza.PolBezW(zapytanie);
				baza.ZamknijTransakcje(true);
			}
			catch (Exception e)
			{
				baza.ZamknijTransakcje(false);
				ostatniKomunikat = e.ToString();
				if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
				return false;
			}

			// Template cells, addressed by NrKolWyd and NrWierszaWyd, follow their FKVatWzorce row
			// on update and delete. NrFunkcji is stored with no foreign key to FKVatFunkcje, so
			// the schema does not check it.
			zapytanie = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKVatWzorceSzablony') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKVatWzorceSzablony (
                OkresO smallint not null,
                Operat varchar(10) not null,
                WzrVatSymb varchar(30) not null,
                WzrVatRodz varchar(10) not null,
                NrKolWyd smallint not null,
                NrWierszaWyd smallint not null,
                NrFunkcji smallint not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKVatWzorceSzablony
                add constraint FKVatWzorceSzablony_PK primary key clustered 
                (OkresO, Operat, WzrVatSymb, WzrVatRodz, NrKolWyd, NrWierszaWyd)
            alter table FKVatWzorceSzablony
                add constraint FKVatWzorce_FKVatWzorceSzablony_FK1 foreign key 
                    (OkresO, Operat, WzrVatSymb, WzrVatRodz)
                 references FKVatWzorce (OkresO, Operat, WzrVatSymb, WzrVatRodz) 
                    on update CASCADE on delete CASCADE
            end
            ";
			try
			{
				baza.OtworzTransakcje();
				baza.PolBezW(zapytanie);
				baza.ZamknijTransakcje(true);
			}
			catch (Exception e)
			{
				baza.ZamknijTransakcje(false);
				ostatniKomunikat = e.ToString();
				if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
				return false;
			}

			// FKVatSymbOperacji is keyed by (OkresO, VatSymbOperacji). FKDokVatOperacje from 2.36
			// also has a VatSymbOperacji column, but no constraint ties the two tables together.
			zapytanie = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKVatSymbOperacji') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKVatSymbOperacji (
                OkresO smallint not null,
                VatSymbOperacji varchar(10) not null,
                NzOperacji varchar(180) not null,
                CzyWpisInstalacyjny bit not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKVatSymbOperacji
                add constraint FKVatSymbOperacji_PK primary key clustered 
                (OkresO, VatSymbOperacji)
            alter table FKVatSymbOperacji
                add constraint XOkresy_FKVatSymbOperacji_FK1 foreign key 
                    (OkresO)
                 references XOkresy (OkresO) 
                    on update no action on delete no action
            end
            ";
			try
			{
				baza.OtworzTransakcje();
				baza.PolBezW(zapytanie);
				baza.ZamknijTransakcje(true);
			}
			catch (Exception e)
			{
				baza.ZamknijTransakcje(false);
				ostatniKomunikat = e.ToString();
				if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
				return false;
			}

			// This line is reached only after all five batches in 2.38 succeeded or found their
			// tables already present.
			if (!analBazy.DajSingleMode(false)) return false;
			return true;
		}
	}
}
