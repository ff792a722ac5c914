/*
 * Creates the NFK module's reporting-period rows in FKOkresySprawozdawcze for one period from
 * XOkresy. The method reads the period's DataOd and DataDo, then checks that XOkresyModuly has an
 * NFK row for that period. It then runs a series of inserts, each guarded by "if not exists": a
 * year row (month 0) for the start year, rows 90 and 91 for the end year, the first month opened,
 * and every later month up to DataDo left unopened. Any failure sets ostatniKomunikat, shows a
 * message box when pokazujKomunikaty is set, and returns false. No step undoes rows inserted
 * before the failure.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.OleDb;
using Infra.Bazy;
using Infra;
using System.Windows.Forms;

namespace Infra.Narzedzia
{
  public partial class DaneInstalacyjne
  {
    #region Okresy sprawozdawcze

    /// <summary>
    /// Returns true once every statement has run, whether it inserted a row or found one already
    /// there. Because of the guards, running it again for the same period adds only the rows that
    /// are missing.
    /// </summary>
    public static bool DefFKOkresySprawozdawcze(int pOkres, DostepBd baza, string OperOtw)
    {
      string sqlIR;
      string Okr = pOkres.ToString();
      string Rok, Mies;

      // Doubling apostrophes lets the operator name sit inside the quoted SQL literals below. A
      // null OperOtw is concatenated as an empty string, giving ''.
      if (OperOtw != null)
      { OperOtw = OperOtw.Replace("'", "''"); }

      // Only the first matching row is read. Its dates are parsed with the current culture, and a
      // value that does not parse throws out of this method uncaught.
      DataTable tbl = baza.PolDajDT_DA("select * from XOkresy where OkresO=@0", pOkres, DbType.Int16, 2);
      if (tbl == null || tbl.Rows.Count == 0)
      {
        ostatniKomunikat = "NFK Okresy Sprawozdawcze: Brak okresu w XOkresy";
        if (pokazujKomunikaty)
        { MessageBox.Show(ostatniKomunikat); }
        return false;
      }
      DateTime dataOd, dataDo, tmpData;
      dataOd = DateTime.Parse(tbl.Rows[0]["DataOd"].ToString());
      dataDo = DateTime.Parse(tbl.Rows[0]["DataDo"].ToString());
      // Only the presence of a row is checked. None of its columns are read.
      tbl = baza.PolDajDT_DA("select * from XOkresyModuly where SymbolModulu='NFK' and OkresO=@0", pOkres, DbType.Int16, 2);
      if (tbl == null || tbl.Rows.Count == 0)
      {
        ostatniKomunikat = "NFK OkresySprawozdawcze: Brak okresu w XOkresyModuly";
        if (pokazujKomunikaty)
        { MessageBox.Show(ostatniKomunikat); }
        return false;
      }
  // Wszystko ok
  // Dodaj roczny rok 0
      Rok = dataOd.Year.ToString();
 
      // The year row takes the start year and status 'O', with OperOtw and getdate() recorded as
      // the opening.
      sqlIR = @"
if not exists (select * from FKOkresySprawozdawcze where OkresO=" + Okr + @" 
               and Rok=" + Rok + @" and mies=0)
   insert into FKOkresySprawozdawcze  
      (OkresO, Rok, Mies, SymbolModulu, Status, CzyPonowneOtwarcie,
       Blokada, OperOtw, DataOtw, DataOstOper, OperZamkn, DataZamkn, 
       OperPonowneOtw, DataPonowneOtw, OperBlokada, DataBlokada, Oper, DataCzas) 
values (" + Okr + @"," + Rok + @", 0, 'NFK', 'O', 0, 
       0, '" + OperOtw + @"', getdate(), null, '', null,
       '', null, '', null, '" + OperOtw + @"', getdate())";

      try
      {
        baza.PolBezW(sqlIR);
      }
      catch (Exception ex)
      {
        ostatniKomunikat = ex.Message;
        if (pokazujKomunikaty)
        { MessageBox.Show(ostatniKomunikat); }
        return false;
      }

      Rok = dataDo.Year.ToString();

      // Both rows use the end year and status 'N', with no opening operator or date. They are sent
      // as a single batch.
      sqlIR = @"
if not exists (select * from FKOkresySprawozdawcze where OkresO=" + Okr + @" 
               and Rok=" + Rok + @" and mies=90)
   insert into FKOkresySprawozdawcze  
      (OkresO, Rok, Mies, SymbolModulu, Status, CzyPonowneOtwarcie,
       Blokada, OperOtw, DataOtw, DataOstOper, OperZamkn, DataZamkn, 
       OperPonowneOtw, DataPonowneOtw, OperBlokada, DataBlokada, Oper, DataCzas) 
values (" + Okr + @"," + Rok + @", 90, 'NFK', 'N', 0, 
       0, '', null, null, '', null,
       '', null, '', null, '" + OperOtw + @"', getdate())

if not exists (select * from FKOkresySprawozdawcze where OkresO=" + Okr + @" 
               and Rok=" + Rok + @" and mies=91)
   insert into FKOkresySprawozdawcze  
      (OkresO, Rok, Mies, SymbolModulu, Status, CzyPonowneOtwarcie,
       Blokada, OperOtw, DataOtw, DataOstOper, OperZamkn, DataZamkn, 
       OperPonowneOtw, DataPonowneOtw, OperBlokada, DataBlokada, Oper, DataCzas) 
values (" + Okr + @"," + Rok + @", 91, 'NFK', 'N', 0, 
       0, '', null, null, '', null,
       '', null, '', null, '" + OperOtw + @"', getdate())";

      try
      {
        baza.PolBezW(sqlIR);
      }
      catch (Exception ex)
      {
        ostatniKomunikat = ex.Message;
        if (pokazujKomunikaty)
        { MessageBox.Show(ostatniKomunikat); }
        return false;
      }
      // pierwszy miesiąc otwarty

      Rok = dataOd.Year.ToString();
      // The first month is the only month row created as open ('O').
      Mies = dataOd.Month.ToString();

      sqlIR = @"
if not exists (select * from FKOkresySprawozdawcze where OkresO=" + Okr + @" 
               and Rok=" + Rok + @" and mies=" + Mies + @")
   insert into FKOkresySprawozdawcze  
      (OkresO, Rok, Mies, SymbolModulu, Status, CzyPonowneOtwarcie,
       Blokada, OperOtw, DataOtw, DataOstOper, OperZamkn, DataZamkn, 
       OperPonowneOtw, DataPonowneOtw, OperBlokada, DataBlokada, Oper, DataCzas) 
values (" + Okr + @"," + Rok + @", " + Mies + @", 'NFK', 'O', 0, 
       0, '" + OperOtw + @"', getdate(), null, '', null,
       '', null, '', null, '" + OperOtw + @"', getdate())";

      try
      {
        baza.PolBezW(sqlIR);
      }
      catch (Exception ex)
      {
        ostatniKomunikat = ex.Message;
        if (pokazujKomunikaty)
        { MessageBox.Show(ostatniKomunikat); }
        return false;
      }

      // The day of the month is kept, so full dates are compared. With DataOd 2023-01-15 and
      // DataDo 2023-12-10, the next candidate after 2023-11-15 is 2023-12-15, which exceeds
      // DataDo, so only February to November are added.
      tmpData = (dataOd.AddMonths(1));

      while (tmpData <= dataDo)
      {
        Rok = tmpData.Year.ToString();
        Mies = tmpData.Month.ToString();

     // Later months get status 'N', an empty OperOtw and a null DataOtw, matching rows 90 and 91.
     sqlIR = @"
if not exists (select * from FKOkresySprawozdawcze where OkresO=" + Okr + @" 
               and Rok=" + Rok + @" and mies=" + Mies + @")
   insert into FKOkresySprawozdawcze  
      (OkresO, Rok, Mies, SymbolModulu, Status, CzyPonowneOtwarcie,
       Blokada, OperOtw, DataOtw, DataOstOper, OperZamkn, DataZamkn, 
       OperPonowneOtw, DataPonowneOtw, OperBlokada, DataBlokada, Oper, DataCzas) 
values (" + Okr + @"," + Rok + @", " + Mies + @", 'NFK', 'N', 0, 
       0, '', null, null, '', null,
       '', null, '', null, '" + OperOtw + @"', getdate())";

      try
      {
        baza.PolBezW(sqlIR);
      }
      catch (Exception ex)
      {
        ostatniKomunikat = ex.Message;
        if (pokazujKomunikaty)
        { MessageBox.Show(ostatniKomunikat); }
        return false;
      }

      tmpData = tmpData.AddMonths(1);
      } 
      return true;
    }
    #endregion

  }

}
