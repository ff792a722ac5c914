/*
 * Anonymises personal data by building one T-SQL batch as a string and passing it in a single call
 * to pBaza.PolBezW. The batch blanks or replaces identifying columns in XKOP, KPKOP and KPKHP,
 * empties seven related tables completely, and trims payroll tables to a three-year window.
 */
namespace Infra.Narzedzia
{
	/// <summary>
	/// Anonimizacja danych na podstawie ustaleń RODO
	/// </summary>
	public class AnonimizacjaDanych
	{
		/// <summary>
		/// Implementacja odr. 30
		/// Ustawienie danych osobowych w bazie na nieidentyfikujące osoby
		/// SKUTEK: Niemożliwe cofnięcie operacji
		/// </summary>
		public static void UsunDaneOsoboweRODO(Infra.Bazy.DostepBd pBaza)
		{
			// Every statement has no WHERE except the payroll ones, so each affects all rows.
			// Surnames and short names become the NrEwid text, and PESEL becomes a fixed
			// eleven-digit constant. The window is computed on the server as RokObrach BETWEEN the
			// current year minus 2 and the current year, inclusive; for year Y it keeps Y-2, Y-1
			// and Y. The KpWyplatySkladniki loop deletes 5000 rows per pass and stops after a pass
			// removes fewer than 5000. KPWyplatyOsoby rows inside the window are renamed, and rows
			// outside it are deleted.
			string cSql =
			"UPDATE XKOP " + "\r\n" +
			"SET" + "\t" +
			"Nazwisko = CONVERT(VARCHAR(50), NrEwid)," + "\r\n" + "\t" +
			"Imie1 = ''," + "\r\n" + "\t" +
			"Imie2 = ''," + "\r\n" + "\t" +
			"NazwaSkr = CONVERT(VARCHAR(35), NrEwid)," + "\r\n" + "\t" +
			"PESEL = '11111111111'," + "\r\n" + "\t" +
			"NIP = ''," + "\r\n" + "\t" +
			"AdStNrMiasta = NULL," + "\r\n" + "\t" +
			"AdTNrMiasta = NULL," + "\r\n" + "\t" +
			"AdKNrMiasta = NULL," + "\r\n" + "\t" +
			"AdStUlica = ''," + "\r\n" + "\t" +
			"AdTUlica = ''," + "\r\n" + "\t" +
			"AdKUlica = ''," + "\r\n" + "\t" +
			"AdStNrDomu = ''," + "\r\n" + "\t" +
			"AdTNrDomu = ''," + "\r\n" + "\t" +
			"AdKNrDomu = ''," + "\r\n" + "\t" +
			"AdStNrMiesz = ''," + "\r\n" + "\t" +
			"AdTNrMiesz = ''," + "\r\n" + "\t" +
			"AdKNrMiesz = ''," + "\r\n" + "\t" +
			"AdStNrPoczta = NULL," + "\r\n" + "\t" +
			"AdTNrPoczta = NULL," + "\r\n" + "\t" +
			"AdNrKPoczta = NULL," + "\r\n" + "\t" +
			"AdStKod = ''," + "\r\n" + "\t" +
			"AdTKod = ''," + "\r\n" + "\t" +
			"AdKKod = ''," + "\r\n" + "\t" +
			"NrAkt = ''" + "\r\n" + "\t" +
			"\r\n" +
			"DELETE FROM XKOPRodzina" + "\r\n" +
			"DELETE FROM XKOPDokId" + "\r\n" +
			"DELETE FROM XMedia" + "\r\n" +
			"DELETE FROM XKOPBank" + "\r\n" +
			"DELETE FROM KPKOPBadania" + "\r\n" +
			"DELETE FROM KPKOPInwal" + "\r\n" +
			"DELETE FROM KPKOPKary" + "\r\n" +
			"\r\n" +
			"\r\n" +
			"UPDATE KPKOP" + "\r\n" +
			"SET\t" +
			"ImieMatki = ''," + "\r\n" + "\t" +
			"ImieOjca = ''," + "\r\n" + "\t" +
			"NazRodowe = ''," + "\r\n" + "\t" +
			"NazRodMatki = ''," + "\r\n" + "\t" +
			"MiejsceUrodz = ''," + "\r\n" + "\t" +
			"ObywKraj = NULL," + "\r\n" + "\t" +
			"Narodowosc = ''" + "\r\n" +
			"\r\n" +
			"--KPWyplatySkladniki potrafia miec bardzo wiele wierszy, dlatego usuwamy w kawałkach po 5000 (szybciej)" + "\r\n" +
			"WHILE 1 = 1" + "\r\n" +
			"BEGIN" + "\r\n" + "\t" +
			"DELETE TOP(5000) FROM KpWyplatySkladniki" + "\r\n" + "\t" +
			"WHERE" + "\t" + "NOT (RokObrach BETWEEN DATEPART(YEAR, GETDATE()) - 2 AND DATEPART(YEAR, GETDATE()))" + "\r\n" + "\t" +
			"IF @@ROWCOUNT < 5000 BREAK;" + "\r\n" +
			"END" + "\r\n" +
			"\r\n" + "\t" +
			"\r\n" +
			"UPDATE KPWyplatyOsoby" + "\r\n" +
			"SET NazwiskoImie = CONVERT(VARCHAR(50), NrEwid)" + "\r\n" +
			"WHERE" + "\t" + "RokObrach BETWEEN DATEPART(YEAR, GETDATE()) - 2 AND DATEPART(YEAR, GETDATE())" + "\r\n" +
			"\r\n" +
			"DELETE FROM KPWyplatyOsoby" + "\r\n" +
			"WHERE" + "\t" + "NOT (RokObrach BETWEEN DATEPART(YEAR, GETDATE()) - 2 AND DATEPART(YEAR, GETDATE()))" + "\r\n" +
			"\r\n" +
			"SELECT * FROM KPWyplatyOsoby" + "\r\n" +
			"\r\n" +
			"UPDATE KPKHP" + "\r\n" +
			"SET" + "\t" +
			"NzKomorka = ''," + "\r\n" + "\t" +
			"NzStanowPr = ''";

				// The whole batch, including the SELECT over KPWyplatyOsoby, goes to the database
				// as one command. Statements are separated only by line breaks.
				pBaza.PolBezW(cSql);
		}
	}
}
