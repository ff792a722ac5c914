/*
 * Upgrades the database schema and reference data step by step through versions 5.66 to 5.75, with
 * one method per version. Each method sets the splash caption, shows the splash only when
 * pokazujKomunikaty is set, and switches the database to single mode through
 * analBazy.DajSingleMode(true). It then applies its changes, hides the splash and calls
 * DajSingleMode(false). A method returns false as soon as a step reports failure, and where an
 * exception around the main change is caught, the error text is kept in ostatniKomunikat and shown
 * in a MessageBox when messages are enabled. Raw SQL goes through baza.PolBezW, while table,
 * column and key checks and changes go through analBazy.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Windows.Forms;
using Infra.Bazy;
using Infra.Formy;

namespace Infra.Narzedzia
{
	/// <summary>
	/// narzędzia do zmiany struktur
	/// </summary>
	public partial class ZmianaStruktur
	{
		/// <summary>
		/// Widens money columns to DECIMAL(10,2) in MDTDecyzje, MDTUpomnieniaOdsetki and
		/// MDTWplatySzczegoly and in their W and WITD variants, all in one transaction.
		/// </summary>
		bool Wersja5_66()
		{
			splash.Napis = "Zmieniam struktury do wersji 5.66";
			
			// The splash is shown only when messages are shown. Hide is called anyway on the
			// success path.
			if(pokazujKomunikaty) 
				splash.Show();
			
			// If single mode cannot be obtained, the method stops before touching any table and
			// returns false.
			if(!analBazy.DajSingleMode(true))
				return false;

			ArrayList pola = new ArrayList();
			ArrayList indeksy = new ArrayList();
			ArrayList polaUsun = new ArrayList();

			// The current definition of MDTUpomnieniaOdsetki.Odsetki serves as the marker for
			// whether the ALTER batch below has already run.
			DefPolTabeli def = analBazy.DajDefKolumnyTabeli("MDTUpomnieniaOdsetki", "Odsetki");

			// A null name means the column definition was not found, and the upgrade is reported
			// as failed.
			if(def.nazwa == null)
				return false;

			// Only a precision other than 10 triggers the batch. For example, a column already at
			// DECIMAL(10,2) has precision 10, so the whole block is skipped and a rerun changes
			// nothing. Because Odsetki is altered in the same committed batch as every other
			// column, its precision stands for all of them.
			if(def.precyzja != 10)
			{
				// The connection is opened here and closed on both the commit path and the
				// exception path, so any new branch inside must keep that pairing.
				baza.OtworzPolaczenie();
				baza.OtworzTransakcje();

				try
				{
					// All ALTER statements go through a single PolBezW call inside the open
					// transaction, so an exception from any of them reaches the catch, where the
					// transaction is closed with false.
					baza.PolBezW(@"
ALTER TABLE MDTDecyzje ALTER COLUMN KwotaDecyzji DECIMAL(10,2);
ALTER TABLE MDTDecyzje ALTER COLUMN KwotaGITD DECIMAL(10,2);
ALTER TABLE MDTDecyzje ALTER COLUMN KwotaSad DECIMAL(10,2);
ALTER TABLE MDTDecyzje ALTER COLUMN KwotaRaty DECIMAL(10,2);
ALTER TABLE MDTDecyzje ALTER COLUMN KwotaTytul DECIMAL(10,2);
ALTER TABLE MDTDecyzjeW ALTER COLUMN KwotaDecyzji DECIMAL(10,2);
ALTER TABLE MDTDecyzjeW ALTER COLUMN KwotaGITD DECIMAL(10,2);
ALTER TABLE MDTDecyzjeW ALTER COLUMN KwotaSad DECIMAL(10,2);
ALTER TABLE MDTDecyzjeW ALTER COLUMN KwotaRaty DECIMAL(10,2);
ALTER TABLE MDTDecyzjeW ALTER COLUMN KwotaTytul DECIMAL(10,2);
ALTER TABLE MDTDecyzjeWITD ALTER COLUMN KwotaDecyzji DECIMAL(10,2);
ALTER TABLE MDTDecyzjeWITD ALTER COLUMN KwotaGITD DECIMAL(10,2);
ALTER TABLE MDTDecyzjeWITD ALTER COLUMN KwotaSad DECIMAL(10,2);
ALTER TABLE MDTDecyzjeWITD ALTER COLUMN KwotaRaty DECIMAL(10,2);
ALTER TABLE MDTDecyzjeWITD ALTER COLUMN KwotaTytul DECIMAL(10,2);
ALTER TABLE MDTUpomnieniaOdsetki ALTER COLUMN Naleznosc DECIMAL(10,2);
ALTER TABLE MDTUpomnieniaOdsetki ALTER COLUMN Odsetki DECIMAL(10,2);
ALTER TABLE MDTUpomnieniaOdsetkiW ALTER COLUMN Naleznosc DECIMAL(10,2);
ALTER TABLE MDTUpomnieniaOdsetkiW ALTER COLUMN Odsetki DECIMAL(10,2);
ALTER TABLE MDTUpomnieniaOdsetkiWITD ALTER COLUMN Naleznosc DECIMAL(10,2);
ALTER TABLE MDTUpomnieniaOdsetkiWITD ALTER COLUMN Odsetki DECIMAL(10,2);
ALTER TABLE MDTWplatySzczegoly ALTER COLUMN Naleznosc DECIMAL(10,2);
ALTER TABLE MDTWplatySzczegoly ALTER COLUMN Odsetki DECIMAL(10,2);
ALTER TABLE MDTWplatySzczegolyW ALTER COLUMN Naleznosc DECIMAL(10,2);
ALTER TABLE MDTWplatySzczegolyW ALTER COLUMN Odsetki DECIMAL(10,2);
ALTER TABLE MDTWplatySzczegolyWITD ALTER COLUMN Naleznosc DECIMAL(10,2);
ALTER TABLE MDTWplatySzczegolyWITD ALTER COLUMN Odsetki DECIMAL(10,2);
");

					// The transaction is closed with true only after the whole batch ran without
					// an exception, and only then is the connection closed.
					baza.ZamknijTransakcje(true);
					baza.ZamknijPolaczenie();
				}
				catch(System.Exception bl)
				{
					// Closing the transaction with false and then the connection mirrors the order
					// used on the success path.
					baza.ZamknijTransakcje(false);
					baza.ZamknijPolaczenie();
					// The message names the step, followed by the full exception text, which
					// includes the stack trace.
					ostatniKomunikat = "Mandaty rozmiar pola: " + bl.ToString();
					
					if(pokazujKomunikaty)
						MessageBox.Show(ostatniKomunikat);

					return false;
				}
			}

			// Reached both when the batch ran and when the precision was already 10.
			splash.Hide();

			if(!analBazy.DajSingleMode(false))
				return false;

			return true;
		}

		/// <summary>
		/// The 5.67 change is done entirely by DaneInstalacyjne.DopiszWersja5_67 on baza. Its
		/// outcome is not checked here, so an exception from it propagates out of this method.
		/// </summary>
		bool Wersja5_67()
		{
			splash.Napis = "Zmieniam struktury do wersji 5.67";
			
			if(pokazujKomunikaty) 
				splash.Show();

			if(!analBazy.DajSingleMode(true))
				return false;
			
			ArrayList pola = new ArrayList();
			ArrayList indeksy = new ArrayList();
			ArrayList polaUsun = new ArrayList();
			
			DaneInstalacyjne.DopiszWersja5_67(baza);
			
			splash.Hide();
			if(!analBazy.DajSingleMode(false))
				return false;
			
			return true;
		}

		/// <summary>
		/// Moves the PIT-8AR entry for one year in XSlFormularzePodatkowe from pattern number 13 to
		/// 14. Because the WHERE clause requires NumerWzoru=13, a second run finds no rows and
		/// leaves the table as it is.
		/// </summary>
		bool Wersja5_68()
		{
			splash.Napis = "Zmieniam struktury do wersji 5.68";
			
			if(pokazujKomunikaty) 
				splash.Show();
			
			if(!analBazy.DajSingleMode(true))
				return false;
			
			ArrayList pola = new ArrayList();
			ArrayList indeksy = new ArrayList();
			ArrayList polaUsun = new ArrayList();
			
			baza.PolBezW(@"update XSlFormularzePodatkowe set NumerWzoru=14 where SymbDeklaracji='PIT-8AR' and Rok=2024 and NumerWzoru=13");
			
			splash.Hide();
			if(!analBazy.DajSingleMode(false))
				return false;
			
			return true;
		}

		/// <summary>
		/// Adds one holiday row to XSwieta, marks that day in KPKalenDaty, then runs
		/// DaneInstalacyjne.DopiszWersja5_69, in that order.
		/// </summary>
		bool Wersja5_69()
		{
			splash.Napis = "Zmieniam struktury do wersji 5.69";
			
			if(pokazujKomunikaty) 
				splash.Show();
			
			if(!analBazy.DajSingleMode(true))
				return false;
			
			ArrayList pola = new ArrayList();
			ArrayList indeksy = new ArrayList();
			ArrayList polaUsun = new ArrayList();
			
			// The IF NOT EXISTS check on DataDD keeps a rerun from inserting a second row for the
			// same day. Oper is set to 'Instal' and DataCzas to the server time from getdate().
			baza.PolBezW(@"
if not exists 
            (select * from XSwieta where DataDD = CONVERT(DATETIME, '2025-12-24', 120))
            insert into XSwieta (DataDD, NazwaSwieta, RodzajSwieta, ObnizaWymCZP, DataOK, Aktywny, Oper, DataCzas) 
                          values(CONVERT(DATETIME, '2025-12-24', 120), 'Wigilia Bożego Narodzenia', 'SS', 1, 1, 1, 'Instal', getdate())");

			// The calendar row for the same day gets RodzajDnia and RodzajDniaNorma 'SS', matching
			// the RodzajSwieta just inserted, and zero hours in both GodzNom and GodzNomNorma. If
			// no calendar row exists for that day, the update affects no rows.
			baza.PolBezW(@"
update KPKalenDaty set RodzajDnia='SS',GodzNom=0, RodzajDniaNorma='SS', GodzNomNorma=0 where DataDD=CONVERT(DATETIME, '2025-12-24', 120)");
			
			// Runs after both statements above and, like 5.67, its outcome is not checked here.
			DaneInstalacyjne.DopiszWersja5_69(baza);
			
			splash.Hide();
			if(!analBazy.DajSingleMode(false))
				return false;
			
			return true;
		}

		/// <summary>
		/// Gives the money columns of the _LOG tables decimal precision 10 and scale 2 through
		/// analBazy.ZmienDefPol, one table at a time. Each table is checked with CzyJestTabela
		/// first, so a database that lacks some of these tables simply skips them.
		/// </summary>
		bool Wersja5_70()
		{
			splash.Napis = "Zmieniam struktury do wersji 5.70";
			
			if(pokazujKomunikaty) 
				splash.Show();
			
			if(!analBazy.DajSingleMode(true))
				return false;
			
			ArrayList pola = new ArrayList();
			ArrayList indeksy = new ArrayList();
			ArrayList polaUsun = new ArrayList();
			
			// The same pattern repeats for every table below: clear pola, add one DefPolTabeli per
			// column, then call ZmienDefPol with that table's name.
			if(analBazy.CzyJestTabela("MDTDecyzje_LOG")) //1,2IO
			{
				// Clearing is needed because pola is shared by all the blocks. Without it, each
				// ZmienDefPol call would also receive the columns of every earlier table.
				pola.Clear();
				// Every column in this method is described with "decimal", 10, 2, "0" and false.
				// The 10 and 2 match the DECIMAL(10,2) that 5.66 set on the base tables.
				pola.Add(new DefPolTabeli(0, "KwotaDecyzji", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "KwotaGITD", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "KwotaSAD", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "KwotaRaty", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "KwotaTytul", "decimal", 0, 10, 2, "0", false));
				analBazy.ZmienDefPol("MDTDecyzje_LOG", pola);
			}
			
			if(analBazy.CzyJestTabela("MDTDecyzjeW_LOG")) //1,2IO
			{
				pola.Clear();
				pola.Add(new DefPolTabeli(0, "KwotaDecyzji", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "KwotaGITD", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "KwotaSAD", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "KwotaRaty", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "KwotaTytul", "decimal", 0, 10, 2, "0", false));
				analBazy.ZmienDefPol("MDTDecyzjeW_LOG", pola);
			}

			if(analBazy.CzyJestTabela("MDTDecyzjeWITD_LOG")) //1,2IO
			{
				pola.Clear();
				pola.Add(new DefPolTabeli(0, "KwotaDecyzji", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "KwotaGITD", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "KwotaSAD", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "KwotaRaty", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "KwotaTytul", "decimal", 0, 10, 2, "0", false));
				analBazy.ZmienDefPol("MDTDecyzjeWITD_LOG", pola);
			}

			// The Kaucje log tables take four amount columns: Kwota and the three
			// KwotaPrzeksiegowania variants.
			if(analBazy.CzyJestTabela("MDTKaucje_LOG")) //1,2IO
			{
				pola.Clear();
				pola.Add(new DefPolTabeli(0, "Kwota", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "KwotaPrzeksiegowania", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "KwotaPrzeksiegowaniaZ", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "KwotaPrzeksiegowaniaN", "decimal", 0, 10, 2, "0", false));
				analBazy.ZmienDefPol("MDTKaucje_LOG", pola);
			}

			if(analBazy.CzyJestTabela("MDTKaucjeW_LOG")) //1,2IO
			{
				pola.Clear();
				pola.Add(new DefPolTabeli(0, "Kwota", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "KwotaPrzeksiegowania", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "KwotaPrzeksiegowaniaZ", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "KwotaPrzeksiegowaniaN", "decimal", 0, 10, 2, "0", false));
				analBazy.ZmienDefPol("MDTKaucjeW_LOG", pola);
			}

			if(analBazy.CzyJestTabela("MDTKaucjeWITD_LOG")) //1,2IO
			{
				pola.Clear();
				pola.Add(new DefPolTabeli(0, "Kwota", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "KwotaPrzeksiegowania", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "KwotaPrzeksiegowaniaZ", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "KwotaPrzeksiegowaniaN", "decimal", 0, 10, 2, "0", false));
				analBazy.ZmienDefPol("MDTKaucjeWITD_LOG", pola);
			}

			if(analBazy.CzyJestTabela("MDTKolejneTytuly_LOG")) //1,2IO
			{
				pola.Clear();
				pola.Add(new DefPolTabeli(0, "KwotaTytul", "decimal", 0, 10, 2, "0", false));
				analBazy.ZmienDefPol("MDTKolejneTytuly_LOG", pola);
			}

			if(analBazy.CzyJestTabela("MDTKolejneTytulyW_LOG")) //1,2IO
			{
				pola.Clear();
				pola.Add(new DefPolTabeli(0, "KwotaTytul", "decimal", 0, 10, 2, "0", false));
				analBazy.ZmienDefPol("MDTKolejneTytulyW_LOG", pola);
			}

			if(analBazy.CzyJestTabela("MDTKolejneTytulyWITD_LOG")) //1,2IO
			{
				pola.Clear();
				pola.Add(new DefPolTabeli(0, "KwotaTytul", "decimal", 0, 10, 2, "0", false));
				analBazy.ZmienDefPol("MDTKolejneTytulyWITD_LOG", pola);
			}

			if(analBazy.CzyJestTabela("MDTRaty_LOG")) //1,2IO
			{
				pola.Clear();
				pola.Add(new DefPolTabeli(0, "KwotaRaty", "decimal", 0, 10, 2, "0", false));
				analBazy.ZmienDefPol("MDTRaty_LOG", pola);
			}

			if(analBazy.CzyJestTabela("MDTRatyW_LOG")) //1,2IO
			{
				pola.Clear();
				pola.Add(new DefPolTabeli(0, "KwotaRaty", "decimal", 0, 10, 2, "0", false));
				analBazy.ZmienDefPol("MDTRatyW_LOG", pola);
			}

			if(analBazy.CzyJestTabela("MDTRatyWITD_LOG")) //1,2IO
			{
				pola.Clear();
				pola.Add(new DefPolTabeli(0, "KwotaRaty", "decimal", 0, 10, 2, "0", false));
				analBazy.ZmienDefPol("MDTRatyWITD_LOG", pola);
			}

			if(analBazy.CzyJestTabela("MDTUpomnienia_LOG")) //1,2IO
			{
				pola.Clear();
				pola.Add(new DefPolTabeli(0, "Koszt", "decimal", 0, 10, 2, "0", false));
				analBazy.ZmienDefPol("MDTUpomnienia_LOG", pola);
			}

			if(analBazy.CzyJestTabela("MDTUpomnieniaW_LOG")) //1,2IO
			{
				pola.Clear();
				pola.Add(new DefPolTabeli(0, "Koszt", "decimal", 0, 10, 2, "0", false));
				analBazy.ZmienDefPol("MDTUpomnieniaW_LOG", pola);
			}

			if(analBazy.CzyJestTabela("MDTUpomnieniaWITD_LOG")) //1,2IO
			{
				pola.Clear();
				pola.Add(new DefPolTabeli(0, "Koszt", "decimal", 0, 10, 2, "0", false));
				analBazy.ZmienDefPol("MDTUpomnieniaWITD_LOG", pola);
			}

			if(analBazy.CzyJestTabela("MDTUpomnieniaAnulowane_LOG")) //1,2IO
			{
				pola.Clear();
				pola.Add(new DefPolTabeli(0, "Koszt", "decimal", 0, 10, 2, "0", false));
				analBazy.ZmienDefPol("MDTUpomnieniaAnulowane_LOG", pola);
			}

			if(analBazy.CzyJestTabela("MDTUpomnieniaAnulowaneW_LOG")) //1,2IO
			{
				pola.Clear();
				pola.Add(new DefPolTabeli(0, "Koszt", "decimal", 0, 10, 2, "0", false));
				analBazy.ZmienDefPol("MDTUpomnieniaAnulowaneW_LOG", pola);
			}

			if(analBazy.CzyJestTabela("MDTUpomnieniaAnulowaneWITD_LOG")) //1,2IO
			{
				pola.Clear();
				pola.Add(new DefPolTabeli(0, "Koszt", "decimal", 0, 10, 2, "0", false));
				analBazy.ZmienDefPol("MDTUpomnieniaAnulowaneWITD_LOG", pola);
			}

			// The UpomnieniaOdsetki and WplatySzczegoly log tables take Naleznosc and Odsetki, the
			// same pair that 5.66 altered in their base tables.
			if(analBazy.CzyJestTabela("MDTUpomnieniaOdsetki_LOG")) //1,2IO
			{
				pola.Clear();
				pola.Add(new DefPolTabeli(0, "Naleznosc", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "Odsetki", "decimal", 0, 10, 2, "0", false));
				analBazy.ZmienDefPol("MDTUpomnieniaOdsetki_LOG", pola);
			}

			if(analBazy.CzyJestTabela("MDTUpomnieniaOdsetkiW_LOG")) //1,2IO
			{
				pola.Clear();
				pola.Add(new DefPolTabeli(0, "Naleznosc", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "Odsetki", "decimal", 0, 10, 2, "0", false));
				analBazy.ZmienDefPol("MDTUpomnieniaOdsetkiW_LOG", pola);
			}

			if(analBazy.CzyJestTabela("MDTUpomnieniaOdsetkiWITD_LOG")) //1,2IO
			{
				pola.Clear();
				pola.Add(new DefPolTabeli(0, "Naleznosc", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "Odsetki", "decimal", 0, 10, 2, "0", false));
				analBazy.ZmienDefPol("MDTUpomnieniaOdsetkiWITD_LOG", pola);
			}

			// The Wplaty log tables carry OplataKomornicza and ProwizjaBankowa alongside Kwota.
			if(analBazy.CzyJestTabela("MDTWplaty_LOG")) //1,2IO
			{
				pola.Clear();
				pola.Add(new DefPolTabeli(0, "Kwota", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "OplataKomornicza", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "ProwizjaBankowa", "decimal", 0, 10, 2, "0", false));
				analBazy.ZmienDefPol("MDTWplaty_LOG", pola);
			}

			if(analBazy.CzyJestTabela("MDTWplatyW_LOG")) //1,2IO
			{
				pola.Clear();
				pola.Add(new DefPolTabeli(0, "Kwota", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "OplataKomornicza", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "ProwizjaBankowa", "decimal", 0, 10, 2, "0", false));
				analBazy.ZmienDefPol("MDTWplatyW_LOG", pola);
			}

			if(analBazy.CzyJestTabela("MDTWplatyWITD_LOG")) //1,2IO
			{
				pola.Clear();
				pola.Add(new DefPolTabeli(0, "Kwota", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "OplataKomornicza", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "ProwizjaBankowa", "decimal", 0, 10, 2, "0", false));
				analBazy.ZmienDefPol("MDTWplatyWITD_LOG", pola);
			}

			if(analBazy.CzyJestTabela("MDTWplatySzczegoly_LOG")) //1,2IO
			{
				pola.Clear();
				pola.Add(new DefPolTabeli(0, "Naleznosc", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "Odsetki", "decimal", 0, 10, 2, "0", false));
				analBazy.ZmienDefPol("MDTWplatySzczegoly_LOG", pola);
			}

			if(analBazy.CzyJestTabela("MDTWplatySzczegolyW_LOG")) //1,2IO
			{
				pola.Clear();
				pola.Add(new DefPolTabeli(0, "Naleznosc", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "Odsetki", "decimal", 0, 10, 2, "0", false));
				analBazy.ZmienDefPol("MDTWplatySzczegolyW_LOG", pola);
			}

			if(analBazy.CzyJestTabela("MDTWplatySzczegolyWITD_LOG")) //1,2IO
			{
				pola.Clear();
				pola.Add(new DefPolTabeli(0, "Naleznosc", "decimal", 0, 10, 2, "0", false));
				pola.Add(new DefPolTabeli(0, "Odsetki", "decimal", 0, 10, 2, "0", false));
				analBazy.ZmienDefPol("MDTWplatySzczegolyWITD_LOG", pola);
			}
					
			// Reached whether or not any of the log tables existed.
			splash.Hide();
			if(!analBazy.DajSingleMode(false))
				return false;

			return true;
		}

		/// <summary>
		/// Runs the same UPDATE against both KPSlTypSkPl and XSlSkPl, each limited to SySlowSkPl
		/// 'A'. Both statements set TypSkPl to 'O', so running them twice gives the same result as
		/// running them once.
		/// </summary>
		bool Wersja5_71()
		{
			splash.Napis = "Zmieniam struktury do wersji 5.71";
			
			if(pokazujKomunikaty) 
				splash.Show();
			
			if(!analBazy.DajSingleMode(true))
				return false;
			
			ArrayList pola = new ArrayList();
			ArrayList indeksy = new ArrayList();
			ArrayList polaUsun = new ArrayList();
			
			baza.PolBezW(@"update KPSlTypSkPl set TypSkPl='O' where SySlowSkPl='A' and TypSkPl='O '");
			baza.PolBezW(@"update XSlSkPl set TypSkPl='O' where SySlowSkPl='A' and TypSkPl='O '");
			
			splash.Hide();
			if(!analBazy.DajSingleMode(false))
				return false;
			
			return true;
		}

		/// <summary>
		/// Creates KPWyplatyOsobyKontrolaObliczen inside its own transaction.
		/// </summary>
		bool Wersja5_72()
		{
			splash.Napis = "Zmieniam struktury do wersji 5.72";
			
			if(pokazujKomunikaty) 
				splash.Show();
			
			if(!analBazy.DajSingleMode(true))
				return false;
			
			// The sysobjects check with IsUserTable makes the script do nothing when the table
			// already exists, so a rerun does not fail on CREATE TABLE. The key has nine columns:
			// the eight that identify a KPWyplatyosoby row plus PodsDodat, which allows one
			// control row per PodsDodat value for each payout row. The foreign key cascades on
			// update and delete, so control rows follow changes to their parent row and are
			// removed with it.
			string cmd = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('KPWyplatyOsobyKontrolaObliczen')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table KPWyplatyOsobyKontrolaObliczen(
                    OkresO smallint not null,
                    RejestrLP char(1) not null,                 
                    RokObrach smallint not null,
                    McObrach smallint not null,
                    NrListy smallint not null,
                    NrEwid int not null,                               
                    NrUmowyWyplaty varchar(10) not null,                 
                    TypUmowy char(1) not null,
                    PodsDodat char(1) not null,                 
                    IleSkladnikowBezX smallint not null,
                    SumaWartosciLPBezX decimal(15,5) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table KPWyplatyOsobyKontrolaObliczen
                        add constraint KPWyplatyOsobyKontrolaObliczen_PK primary key clustered(OkresO, RejestrLP, RokObrach, McObrach,
                                                                                               NrListy, NrEwid, NrUmowyWyplaty, TypUmowy, PodsDodat)

                    alter table KPWyplatyOsobyKontrolaObliczen
                        add constraint KPWyplatyOsoby_KPWyplatyOsobyKontrolaObliczen_FK1 foreign key 
                            (OkresO, RejestrLP, RokObrach, McObrach, NrListy, NrEwid, NrUmowyWyplaty, TypUmowy)
                        references KPWyplatyosoby
                            (OkresO, RejestrLP, RokObrach, McObrach, NrListy, NrEwid, NrUmowyWyplaty, TypUmowy)
                            on update cascade on delete cascade
                end
            ";

			try
			{
				// The create and both ALTER TABLE statements run as one PolBezW call inside this
				// transaction, which is closed with true only when no exception occurs.
				baza.OtworzTransakcje();
				baza.PolBezW(cmd);
				baza.ZamknijTransakcje(true);
			}
			catch(Exception bl)
			{
				// Any exception from opening the transaction, running the script or committing
				// ends up here.
				baza.ZamknijTransakcje(false);
				// ostatniKomunikat keeps the table name and the exception text after the method
				// returns false.
				ostatniKomunikat = "KPWyplatyOsobyKontrolaObliczen: " + bl.ToString();
				if(pokazujKomunikaty)
					MessageBox.Show(ostatniKomunikat);
				return false;
			}
			
			splash.Hide();
			if(!analBazy.DajSingleMode(false))
				return false;
			
			return true;
		}

		/// <summary>
		/// Narrows the key of KPWyplatyOsobyKontrolaObliczen to the eight payout columns and then
		/// drops PodsDodat, removing the per-PodsDodat split that 5.72 created.
		/// </summary>
		bool Wersja5_73()
		{
			splash.Napis = "Zmieniam struktury do wersji 5.73";
			
			if(pokazujKomunikaty) 
				splash.Show();

			if(!analBazy.DajSingleMode(true))
				return false;
			
			ArrayList pola = new ArrayList();
			ArrayList indeksy = new ArrayList();
			ArrayList polaUsun = new ArrayList();
			
			// Here pola holds column name strings, the form passed to ZmienPKTabeli, instead of
			// DefPolTabeli objects.
			pola.Clear();
			pola.Add("OkresO");
			pola.Add("RejestrLP");
			pola.Add("RokObrach");
			pola.Add("McObrach");
			pola.Add("NrListy");
			pola.Add("NrEwid");
			pola.Add("NrUmowyWyplaty");
			pola.Add("TypUmowy");
			// The key must change before PodsDodat is removed, because SQL Server will not drop a
			// column that is still part of a primary key constraint; swapping these two steps
			// would make the removal fail. Rows that differ only in PodsDodat would collide under
			// the new eight-column key.
			if(!analBazy.ZmienPKTabeli("KPWyplatyOsobyKontrolaObliczen", pola))
				return false;
			
			// pola is cleared and reused, now with one DefPolTabeli describing the column to drop
			// as char of length 1, its type in the 5.72 script.
			pola.Clear();
			pola.Add(new DefPolTabeli(0, "PodsDodat", "char", 1, 0, 0, "", false));
			if(!analBazy.UsunPolaTabeli("KPWyplatyOsobyKontrolaObliczen", pola))
				return false;
			
			splash.Hide();
			
			if(!analBazy.DajSingleMode(false))
				return false;
			
			return true;
		}

		/// <summary>
		/// Creates KPWyplatySkladnikiKopiaAuto, keyed by the payout columns plus KodSkPl, with the
		/// same existence check, transaction handling and cascading foreign key to KPWyplatyOsoby
		/// as in 5.72.
		/// </summary>
		bool Wersja5_74()
		{
			splash.Napis = "Zmieniam struktury do wersji 5.74";
			
			if(pokazujKomunikaty) 
				splash.Show();
			
			if(!analBazy.DajSingleMode(true))
				return false;
			
			// KodSkPl is varchar(7) here, and 5.75 recreates the table with varchar(8). Because of
			// the IF NOT EXISTS check, running this script on a database that already has the
			// table changes nothing.
			string cmd = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('KPWyplatySkladnikiKopiaAuto')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table KPWyplatySkladnikiKopiaAuto(
                    OkresO smallint not null,
                    RejestrLP char(1) not null,
                    RokObrach smallint not null,
                    McObrach smallint not null,
                    NrListy smallint not null,
                    NrEwid int not null,
                    NrUmowyWyplaty varchar(10) not null,
                    TypUmowy char(1) not null,
                    KodSkPl varchar(7) not null,
                    WartoscLP decimal(15,5) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table KPWyplatySkladnikiKopiaAuto
                        add constraint KPWyplatySkladnikiKopiaAuto_PK primary key clustered(OkresO, RejestrlP, RokObrach, McObrach, NrListy, NrEwid, NrUmowyWyplaty, TypUmowy, KodSkPl)

                    alter table KPWyplatySkladnikiKopiaAuto
                        add constraint KPWyplatyOsoby_KPWyplatySkladnikiKopiaAuto_FK1 foreign key 
                            (OkresO, RejestrlP, RokObrach, McObrach, NrListy, NrEwid, NrUmowyWyplaty, TypUmowy)
                        references KPWyplatyOsoby
                            (OkresO, RejestrlP, RokObrach, McObrach, NrListy, NrEwid, NrUmowyWyplaty, TypUmowy)
                            on update cascade on delete cascade
                end
            ";

			try
			{
				baza.OtworzTransakcje();
				baza.PolBezW(cmd);
				baza.ZamknijTransakcje(true);
			}
			catch(Exception bl)
			{
				baza.ZamknijTransakcje(false);
				ostatniKomunikat = "FARejNrSyst: " + bl.ToString();
				if(pokazujKomunikaty)
					MessageBox.Show(ostatniKomunikat);
				return false;
			}
			
			splash.Hide();

			if(!analBazy.DajSingleMode(false))
				return false;
			
			return true;
		}

		/// <summary>
		/// Drops KPWyplatySkladnikiKopiaAuto and recreates it with KodSkPl widened to varchar(8).
		/// Any rows in the table are lost when it is dropped.
		/// </summary>
		bool Wersja5_75()
		{
			splash.Napis = "Zmieniam struktury do wersji 5.75";
			
			if(pokazujKomunikaty) 
				splash.Show();
			
			if(!analBazy.DajSingleMode(true))
				return false;
			
			ArrayList pola = new ArrayList();

			// The drop runs outside any transaction and any exception from it is ignored. On a
			// database without the table, the DROP fails and the method still goes on to the
			// create.
			try
			{
				baza.PolBezW(@"drop table KPWyplatySkladnikiKopiaAuto");
			}
			catch {}
			
			// Identical to the 5.74 script except for KodSkPl varchar(8). Because of the existence
			// check, if the drop above failed while the table still existed, this script does
			// nothing and the old width stays.
			string cmd = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('KPWyplatySkladnikiKopiaAuto')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table KPWyplatySkladnikiKopiaAuto(
                    OkresO smallint not null,
                    RejestrLP char(1) not null,
                    RokObrach smallint not null,
                    McObrach smallint not null,
                    NrListy smallint not null,
                    NrEwid int not null,
                    NrUmowyWyplaty varchar(10) not null,
                    TypUmowy char(1) not null,
                    KodSkPl varchar(8) not null,
                    WartoscLP decimal(15,5) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table KPWyplatySkladnikiKopiaAuto
                        add constraint KPWyplatySkladnikiKopiaAuto_PK primary key clustered(OkresO, RejestrlP, RokObrach, McObrach, NrListy, NrEwid, NrUmowyWyplaty, TypUmowy, KodSkPl)

                    alter table KPWyplatySkladnikiKopiaAuto
                        add constraint KPWyplatyOsoby_KPWyplatySkladnikiKopiaAuto_FK1 foreign key 
                            (OkresO, RejestrlP, RokObrach, McObrach, NrListy, NrEwid, NrUmowyWyplaty, TypUmowy)
                        references KPWyplatyOsoby
                            (OkresO, RejestrlP, RokObrach, McObrach, NrListy, NrEwid, NrUmowyWyplaty, TypUmowy)
                            on update cascade on delete cascade
                end
            ";

			// Same transaction handling as in 5.74: the transaction is closed with true after the
			// script succeeds and with false in the catch.
			try
			{
				baza.OtworzTransakcje();
				baza.PolBezW(cmd);
				baza.ZamknijTransakcje(true);
			}
			catch(Exception bl)
			{
				baza.ZamknijTransakcje(false);
				ostatniKomunikat = "FARejNrSyst: " + bl.ToString();
				if(pokazujKomunikaty)
					MessageBox.Show(ostatniKomunikat);
				return false;
			}
			
			splash.Hide();

			if(!analBazy.DajSingleMode(false))
				return false;
			
			return true;
		}
	}
}
