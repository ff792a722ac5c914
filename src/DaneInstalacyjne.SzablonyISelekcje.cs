/*
 * Three private static methods each write one seed row, stamped with the operator text
 * 'Instalacja', into a database table without duplicating it on a rerun. Each builds one T-SQL
 * batch with three outcomes. When no row has the same key columns, it inserts one. When a row has
 * the key but a non-key column differs, it updates that row. When an identical row exists, it
 * changes nothing. The batch goes to baza.PolBezW with one value, DbType and size triple per
 * placeholder. Exceptions from that call are caught, stored with a table name in the shared static
 * ostatniKomunikat, and shown in a message box only when pokazujKomunikaty is set.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using Infra.Bazy;

namespace Infra.Narzedzia
{
    public partial class DaneInstalacyjne
    {
        /// <summary>
        /// Ensures the FKKartotekiWzorceSzablony row for the key (pOkresO, pOperator, pWzrKartSymb,
        /// pKartKol, pKartWiersz) holds pNrKolWyd. Example with (1, "ABC", "X", 2, 3, 5): if no row
        /// has that key, one is inserted. If the row holds NrKolWyd 4, the second check finds no
        /// row with 5 and the update writes 5. If it already holds 5, the batch changes nothing.
        /// </summary>
        private static void FKKartotekiWzorceSzablony(int pOkresO, string pOperator, string pWzrKartSymb
          , int pKartKol, int pKartWiersz, int pNrKolWyd)
        {
            // Placeholders @0 to @27 are all distinct, so each key value is passed four times: key
            // check @0-@4, insert @5-@10, exact-match check @11-@16, update SET @17-@22 and update
            // WHERE @23-@27. The update rewrites the key columns with the values it matched on and
            // leaves Oper and DataCzas as they were. Only the insert stamps 'Instalacja' and
            // getdate().
            string insertUpdate = @"if not exists
   (select * from FKKartotekiWzorceSzablony where OkresO=@0 and Operator=@1 and WzrKartSymb=@2 and KartKol=@3 and KartWiersz=@4)
     insert into FKKartotekiWzorceSzablony (OkresO, Operator, WzrKartSymb, KartKol, KartWiersz, NrKolWyd, 
        OperZaloz, DataCzasZaloz, Oper, DataCzas)
     values (@5, @6, @7, @8, @9, @10, 'Instalacja', getdate(), 'Instalacja', getdate())
else
if not exists
   (select * from FKKartotekiWzorceSzablony where OkresO=@11 and Operator=@12 and WzrKartSymb=@13 and
                KartKol=@14 and KartWiersz=@15 and NrKolWyd=@16)
    update FKKartotekiWzorceSzablony set OkresO=@17, Operator=@18, WzrKartSymb=@19, KartKol=@20, 
                KartWiersz=@21, NrKolWyd=@22
      where OkresO=@23 and Operator=@24 and WzrKartSymb=@25 and KartKol=@26 and KartWiersz=@27";

            // Exceptions from the batch are recorded instead of rethrown, so the method returns
            // normally after a failed write.
            try
            {
                // Arguments come in groups of three (value, DbType, size) in the same order as the
                // placeholders, so adding or removing a placeholder shifts every later group. A
                // null string is sent as DBNull with size 1; any other string uses its length as
                // size, so "ABC" gives 3. The int parameters are declared as Int16 with size 2.
                baza.PolBezW(insertUpdate 
                  , pOkresO, System.Data.DbType.Int16, 2
                  , pOperator == null ? (object)System.DBNull.Value : (object)pOperator , System.Data.DbType.AnsiString, pOperator == null ? 1 : pOperator.Length 
                  , pWzrKartSymb == null ? (object)System.DBNull.Value : (object)pWzrKartSymb, System.Data.DbType.AnsiString, pWzrKartSymb == null ? 1 : pWzrKartSymb.Length
                  , pKartKol, System.Data.DbType.Int16, 2
                  , pKartWiersz, System.Data.DbType.Int16, 2
                  , pOkresO, System.Data.DbType.Int16, 2
                  , pOperator == null ? (object)System.DBNull.Value : (object)pOperator , System.Data.DbType.AnsiString, pOperator == null ? 1 : pOperator.Length
                  , pWzrKartSymb == null ? (object)System.DBNull.Value : (object)pWzrKartSymb, System.Data.DbType.AnsiString, pWzrKartSymb == null ? 1 : pWzrKartSymb.Length
                  , pKartKol, System.Data.DbType.Int16, 2
                  , pKartWiersz, System.Data.DbType.Int16, 2
                  , pNrKolWyd, System.Data.DbType.Int16, 2

                  , pOkresO, System.Data.DbType.Int16, 2
                  , pOperator == null ? (object)System.DBNull.Value : (object)pOperator , System.Data.DbType.AnsiString, pOperator == null ? 1 : pOperator.Length
                  , pWzrKartSymb == null ? (object)System.DBNull.Value : (object)pWzrKartSymb, System.Data.DbType.AnsiString, pWzrKartSymb == null ? 1 : pWzrKartSymb.Length
                  , pKartKol, System.Data.DbType.Int16, 2
                  , pKartWiersz, System.Data.DbType.Int16, 2
                  , pNrKolWyd, System.Data.DbType.Int16, 2
                  , pOkresO, System.Data.DbType.Int16, 2
                  , pOperator == null ? (object)System.DBNull.Value : (object)pOperator , System.Data.DbType.AnsiString, pOperator == null ? 1 : pOperator.Length
                  , pWzrKartSymb == null ? (object)System.DBNull.Value : (object)pWzrKartSymb, System.Data.DbType.AnsiString, pWzrKartSymb == null ? 1 : pWzrKartSymb.Length
                  , pKartKol, System.Data.DbType.Int16, 2
                  , pKartWiersz, System.Data.DbType.Int16, 2
                  , pNrKolWyd, System.Data.DbType.Int16, 2
                  , pOkresO, System.Data.DbType.Int16, 2
                  , pOperator == null ? (object)System.DBNull.Value : (object)pOperator , System.Data.DbType.AnsiString, pOperator == null ? 1 : pOperator.Length
                  , pWzrKartSymb == null ? (object)System.DBNull.Value : (object)pWzrKartSymb, System.Data.DbType.AnsiString, pWzrKartSymb == null ? 1 : pWzrKartSymb.Length
                  , pKartKol, System.Data.DbType.Int16, 2
                  , pKartWiersz, System.Data.DbType.Int16, 2
                  );
            }
            catch (System.Exception ex)
            {
                // The table name is appended so the stored text says which write failed. Each
                // failure overwrites ostatniKomunikat, so it holds only the latest message.
                ostatniKomunikat = ex.Message + " FKKartotekiWzorceSzablony";
                // Without pokazujKomunikaty the catch leaves no trace beyond ostatniKomunikat.
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat, "FKKartotekiWzorceSzablony");
            }
        }



        /// <summary>
        /// Ensures the FKObrotySaldaSelekcjaDef row for the five-column key (pOkresO, pOperator,
        /// pSelekcjaSymbFun, pSelekcjaObrSaldaSymb, pSelekcjaObrSymbPar) holds pSelekcjaObrWartPar.
        /// It follows the same insert, compare and update steps as FKKartotekiWzorceSzablony.
        /// Unlike that method, the insert fills only Oper and DataCzas, not OperZaloz or
        /// DataCzasZaloz.
        /// </summary>
        private static void FKObrotySaldaSelekcjaDef(int pOkresO, string pOperator, string pSelekcjaSymbFun, string pSelekcjaObrSaldaSymb
          , string pSelekcjaObrSymbPar, string pSelekcjaObrWartPar)
        {
            // Placeholder groups are key check @0-@4, insert @5-@10, check including the value
            // column @11-@16, SET @17-@22 and WHERE @23-@27, so the last group repeats only the
            // five key values. Example: a row with the same key and SelekcjaObrWartPar "A" is
            // rewritten when "B" is passed and left alone when "A" is passed.
            string insertUpdate = @"if not exists
   (select * from FKObrotySaldaSelekcjaDef where OkresO=@0 and Operator=@1 and SelekcjaSymbFun=@2 and SelekcjaObrSaldaSymb=@3 and
                SelekcjaObrSymbPar=@4)
     insert into FKObrotySaldaSelekcjaDef (OkresO, Operator, SelekcjaSymbFun, SelekcjaObrSaldaSymb, 
                SelekcjaObrSymbPar, SelekcjaObrWartPar, Oper, DataCzas)
     values (@5, @6, @7, @8, @9, @10, 'Instalacja', getdate())
else
if not exists
   (select * from FKObrotySaldaSelekcjaDef where OkresO=@11 and Operator=@12 and SelekcjaSymbFun=@13 and SelekcjaObrSaldaSymb=@14 and
                SelekcjaObrSymbPar=@15 and SelekcjaObrWartPar=@16)
    update FKObrotySaldaSelekcjaDef set OkresO=@17, Operator=@18, SelekcjaSymbFun=@19, SelekcjaObrSaldaSymb=@20, 
                SelekcjaObrSymbPar=@21, SelekcjaObrWartPar=@22
      where OkresO=@23 and Operator=@24 and SelekcjaSymbFun=@25 and SelekcjaObrSaldaSymb=@26 and SelekcjaObrSymbPar=@27";

            try
            {
                // The groups mirror the placeholder order. All five string arguments use the same
                // null-to-DBNull and length-as-size mapping, so a new column needs its group added
                // in every block where the SQL uses it.
                baza.PolBezW(insertUpdate
                  , pOkresO, System.Data.DbType.Int16, 2
                  , pOperator == null ? (object)System.DBNull.Value : (object)pOperator, System.Data.DbType.AnsiString, pOperator == null ? 1 : pOperator.Length
                  , pSelekcjaSymbFun == null ? (object)System.DBNull.Value : (object)pSelekcjaSymbFun, System.Data.DbType.AnsiString, pSelekcjaSymbFun == null ? 1 : pSelekcjaSymbFun.Length
                  , pSelekcjaObrSaldaSymb == null ? (object)System.DBNull.Value : (object)pSelekcjaObrSaldaSymb, System.Data.DbType.AnsiString, pSelekcjaObrSaldaSymb == null ? 1 : pSelekcjaObrSaldaSymb.Length
                  , pSelekcjaObrSymbPar == null ? (object)System.DBNull.Value : (object)pSelekcjaObrSymbPar, System.Data.DbType.AnsiString, pSelekcjaObrSymbPar == null ? 1 : pSelekcjaObrSymbPar.Length
                  , pOkresO, System.Data.DbType.Int16, 2
                  , pOperator == null ? (object)System.DBNull.Value : (object)pOperator, System.Data.DbType.AnsiString, pOperator == null ? 1 : pOperator.Length
                  , pSelekcjaSymbFun == null ? (object)System.DBNull.Value : (object)pSelekcjaSymbFun, System.Data.DbType.AnsiString, pSelekcjaSymbFun == null ? 1 : pSelekcjaSymbFun.Length
                  , pSelekcjaObrSaldaSymb == null ? (object)System.DBNull.Value : (object)pSelekcjaObrSaldaSymb, System.Data.DbType.AnsiString, pSelekcjaObrSaldaSymb == null ? 1 : pSelekcjaObrSaldaSymb.Length
                  , pSelekcjaObrSymbPar == null ? (object)System.DBNull.Value : (object)pSelekcjaObrSymbPar, System.Data.DbType.AnsiString, pSelekcjaObrSymbPar == null ? 1 : pSelekcjaObrSymbPar.Length
                  , pSelekcjaObrWartPar == null ? (object)System.DBNull.Value : (object)pSelekcjaObrWartPar, System.Data.DbType.AnsiString, pSelekcjaObrWartPar == null ? 1 : pSelekcjaObrWartPar.Length

                  , pOkresO, System.Data.DbType.Int16, 2
                  , pOperator == null ? (object)System.DBNull.Value : (object)pOperator, System.Data.DbType.AnsiString, pOperator == null ? 1 : pOperator.Length
                  , pSelekcjaSymbFun == null ? (object)System.DBNull.Value : (object)pSelekcjaSymbFun, System.Data.DbType.AnsiString, pSelekcjaSymbFun == null ? 1 : pSelekcjaSymbFun.Length
                  , pSelekcjaObrSaldaSymb == null ? (object)System.DBNull.Value : (object)pSelekcjaObrSaldaSymb, System.Data.DbType.AnsiString, pSelekcjaObrSaldaSymb == null ? 1 : pSelekcjaObrSaldaSymb.Length
                  , pSelekcjaObrSymbPar == null ? (object)System.DBNull.Value : (object)pSelekcjaObrSymbPar, System.Data.DbType.AnsiString, pSelekcjaObrSymbPar == null ? 1 : pSelekcjaObrSymbPar.Length
                  , pSelekcjaObrWartPar == null ? (object)System.DBNull.Value : (object)pSelekcjaObrWartPar, System.Data.DbType.AnsiString, pSelekcjaObrWartPar == null ? 1 : pSelekcjaObrWartPar.Length
                  , pOkresO, System.Data.DbType.Int16, 2
                  , pOperator == null ? (object)System.DBNull.Value : (object)pOperator, System.Data.DbType.AnsiString, pOperator == null ? 1 : pOperator.Length
                  , pSelekcjaSymbFun == null ? (object)System.DBNull.Value : (object)pSelekcjaSymbFun, System.Data.DbType.AnsiString, pSelekcjaSymbFun == null ? 1 : pSelekcjaSymbFun.Length
                  , pSelekcjaObrSaldaSymb == null ? (object)System.DBNull.Value : (object)pSelekcjaObrSaldaSymb, System.Data.DbType.AnsiString, pSelekcjaObrSaldaSymb == null ? 1 : pSelekcjaObrSaldaSymb.Length
                  , pSelekcjaObrSymbPar == null ? (object)System.DBNull.Value : (object)pSelekcjaObrSymbPar, System.Data.DbType.AnsiString, pSelekcjaObrSymbPar == null ? 1 : pSelekcjaObrSymbPar.Length
                  , pSelekcjaObrWartPar == null ? (object)System.DBNull.Value : (object)pSelekcjaObrWartPar, System.Data.DbType.AnsiString, pSelekcjaObrWartPar == null ? 1 : pSelekcjaObrWartPar.Length
                  , pOkresO, System.Data.DbType.Int16, 2
                  , pOperator == null ? (object)System.DBNull.Value : (object)pOperator, System.Data.DbType.AnsiString, pOperator == null ? 1 : pOperator.Length
                  , pSelekcjaSymbFun == null ? (object)System.DBNull.Value : (object)pSelekcjaSymbFun, System.Data.DbType.AnsiString, pSelekcjaSymbFun == null ? 1 : pSelekcjaSymbFun.Length
                  , pSelekcjaObrSaldaSymb == null ? (object)System.DBNull.Value : (object)pSelekcjaObrSaldaSymb, System.Data.DbType.AnsiString, pSelekcjaObrSaldaSymb == null ? 1 : pSelekcjaObrSaldaSymb.Length
                  , pSelekcjaObrSymbPar == null ? (object)System.DBNull.Value : (object)pSelekcjaObrSymbPar, System.Data.DbType.AnsiString, pSelekcjaObrSymbPar == null ? 1 : pSelekcjaObrSymbPar.Length

                  );
            }
            catch (System.Exception ex)
            {
                // As in the other methods, the appended table name identifies which write failed.
                ostatniKomunikat = ex.Message + " FKObrotySaldaSelekcjaDef";
                // The dialog appears only when pokazujKomunikaty is set, and its caption repeats
                // the table name.
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat, "FKObrotySaldaSelekcjaDef");
            }
        }



        /// <summary>
        /// Ensures the FKObrotySaldaSelekcjaWyk row for the four-column key (pOkresO, pOperator,
        /// pSelekcjaSymbFun, pSelekcjaObrSaldaSymb). The exact-match check compares SelekcjaNzDef
        /// and SelekcjaObrSaldaOpis but not CzyWpisInstalacyjny. A call that differs from the
        /// stored row only in pCzyWpisInstalacyjny therefore leaves the row unchanged.
        /// </summary>
        private static void FKObrotySaldaSelekcjaWyk(int pOkresO, string pOperator, string pSelekcjaSymbFun, string pSelekcjaObrSaldaSymb
          , string pSelekcjaNzDef, string pSelekcjaObrSaldaOpis, bool pCzyWpisInstalacyjny)
        {
            // Placeholders are key check @0-@3, insert @4-@10 with the flag, exact-match check
            // @11-@16 without it, SET @17-@23 with it, and WHERE @24-@27. Unlike the other two
            // batches, this update also sets DataCzas to getdate(), so a real change refreshes
            // that timestamp. OperZaloz and DataCzasZaloz keep the values written by the insert.
            string insertUpdate = @"if not exists
   (select * from FKObrotySaldaSelekcjaWyk where OkresO=@0 and Operator=@1 and SelekcjaSymbFun=@2 and SelekcjaObrSaldaSymb=@3)
     insert into FKObrotySaldaSelekcjaWyk (OkresO, Operator, SelekcjaSymbFun, SelekcjaObrSaldaSymb, SelekcjaNzDef, 
            SelekcjaObrSaldaOpis, CzyWpisInstalacyjny, OperZaloz, DataCzasZaloz, Oper, DataCzas )
     values (@4, @5, @6, @7, @8, @9, @10, 'Instalacja', getdate(), 'Instalacja', getdate())
else
if not exists
   (select * from FKObrotySaldaSelekcjaWyk where OkresO=@11 and Operator=@12 and SelekcjaSymbFun=@13 and SelekcjaObrSaldaSymb=@14 and
            SelekcjaNzDef=@15 and SelekcjaObrSaldaOpis=@16)
    update FKObrotySaldaSelekcjaWyk set OkresO=@17, Operator=@18, SelekcjaSymbFun=@19, SelekcjaObrSaldaSymb=@20, 
            SelekcjaNzDef=@21, SelekcjaObrSaldaOpis=@22, CzyWpisInstalacyjny=@23, DataCzas=getdate()
      where OkresO=@24 and Operator=@25 and SelekcjaSymbFun=@26 and SelekcjaObrSaldaSymb=@27";

            // A failure in this batch is recorded and not rethrown, as in the other two methods.
            try
            {
                // The groups per block here are 4, 7, 6, 7 and 4, because the flag appears only in
                // the insert and SET blocks. It is passed as DbType.Boolean with size 1; every
                // other group follows the same null and length rules as above.
                baza.PolBezW(insertUpdate
                  , pOkresO, System.Data.DbType.Int16, 2
                  , pOperator == null ? (object)System.DBNull.Value : (object)pOperator, System.Data.DbType.AnsiString, pOperator == null ? 1 : pOperator.Length
                  , pSelekcjaSymbFun == null ? (object)System.DBNull.Value : (object)pSelekcjaSymbFun, System.Data.DbType.AnsiString, pSelekcjaSymbFun == null ? 1 : pSelekcjaSymbFun.Length
                  , pSelekcjaObrSaldaSymb == null ? (object)System.DBNull.Value : (object)pSelekcjaObrSaldaSymb, System.Data.DbType.AnsiString, pSelekcjaObrSaldaSymb == null ? 1 : pSelekcjaObrSaldaSymb.Length
                  , pOkresO, System.Data.DbType.Int16, 2
                  , pOperator == null ? (object)System.DBNull.Value : (object)pOperator, System.Data.DbType.AnsiString, pOperator == null ? 1 : pOperator.Length
                  , pSelekcjaSymbFun == null ? (object)System.DBNull.Value : (object)pSelekcjaSymbFun, System.Data.DbType.AnsiString, pSelekcjaSymbFun == null ? 1 : pSelekcjaSymbFun.Length
                  , pSelekcjaObrSaldaSymb == null ? (object)System.DBNull.Value : (object)pSelekcjaObrSaldaSymb, System.Data.DbType.AnsiString, pSelekcjaObrSaldaSymb == null ? 1 : pSelekcjaObrSaldaSymb.Length
                  , pSelekcjaNzDef == null ? (object)System.DBNull.Value : (object)pSelekcjaNzDef, System.Data.DbType.AnsiString, pSelekcjaNzDef == null ? 1 : pSelekcjaNzDef.Length
                  , pSelekcjaObrSaldaOpis == null ? (object)System.DBNull.Value : (object)pSelekcjaObrSaldaOpis, System.Data.DbType.AnsiString, pSelekcjaObrSaldaOpis == null ? 1 : pSelekcjaObrSaldaOpis.Length
                  , pCzyWpisInstalacyjny, System.Data.DbType.Boolean, 1

                  , pOkresO, System.Data.DbType.Int16, 2
                  , pOperator == null ? (object)System.DBNull.Value : (object)pOperator, System.Data.DbType.AnsiString, pOperator == null ? 1 : pOperator.Length
                  , pSelekcjaSymbFun == null ? (object)System.DBNull.Value : (object)pSelekcjaSymbFun, System.Data.DbType.AnsiString, pSelekcjaSymbFun == null ? 1 : pSelekcjaSymbFun.Length
                  , pSelekcjaObrSaldaSymb == null ? (object)System.DBNull.Value : (object)pSelekcjaObrSaldaSymb, System.Data.DbType.AnsiString, pSelekcjaObrSaldaSymb == null ? 1 : pSelekcjaObrSaldaSymb.Length
                  , pSelekcjaNzDef == null ? (object)System.DBNull.Value : (object)pSelekcjaNzDef, System.Data.DbType.AnsiString, pSelekcjaNzDef == null ? 1 : pSelekcjaNzDef.Length
                  , pSelekcjaObrSaldaOpis == null ? (object)System.DBNull.Value : (object)pSelekcjaObrSaldaOpis, System.Data.DbType.AnsiString, pSelekcjaObrSaldaOpis == null ? 1 : pSelekcjaObrSaldaOpis.Length
                  , pOkresO, System.Data.DbType.Int16, 2
                  , pOperator == null ? (object)System.DBNull.Value : (object)pOperator, System.Data.DbType.AnsiString, pOperator == null ? 1 : pOperator.Length
                  , pSelekcjaSymbFun == null ? (object)System.DBNull.Value : (object)pSelekcjaSymbFun, System.Data.DbType.AnsiString, pSelekcjaSymbFun == null ? 1 : pSelekcjaSymbFun.Length
                  , pSelekcjaObrSaldaSymb == null ? (object)System.DBNull.Value : (object)pSelekcjaObrSaldaSymb, System.Data.DbType.AnsiString, pSelekcjaObrSaldaSymb == null ? 1 : pSelekcjaObrSaldaSymb.Length
                  , pSelekcjaNzDef == null ? (object)System.DBNull.Value : (object)pSelekcjaNzDef, System.Data.DbType.AnsiString, pSelekcjaNzDef == null ? 1 : pSelekcjaNzDef.Length
                  , pSelekcjaObrSaldaOpis == null ? (object)System.DBNull.Value : (object)pSelekcjaObrSaldaOpis, System.Data.DbType.AnsiString, pSelekcjaObrSaldaOpis == null ? 1 : pSelekcjaObrSaldaOpis.Length
                  , pCzyWpisInstalacyjny, System.Data.DbType.Boolean, 1
                  , pOkresO, System.Data.DbType.Int16, 2
                  , pOperator == null ? (object)System.DBNull.Value : (object)pOperator, System.Data.DbType.AnsiString, pOperator == null ? 1 : pOperator.Length
                  , pSelekcjaSymbFun == null ? (object)System.DBNull.Value : (object)pSelekcjaSymbFun, System.Data.DbType.AnsiString, pSelekcjaSymbFun == null ? 1 : pSelekcjaSymbFun.Length
                  , pSelekcjaObrSaldaSymb == null ? (object)System.DBNull.Value : (object)pSelekcjaObrSaldaSymb, System.Data.DbType.AnsiString, pSelekcjaObrSaldaSymb == null ? 1 : pSelekcjaObrSaldaSymb.Length
                  );
            }
            catch (System.Exception ex)
            {
                // The stored text carries a table tag so this failure can be told apart from those
                // of the other two methods.
                ostatniKomunikat = ex.Message + " FKOBrotySaldaSelakcjaWyk";
                // The caption uses the table name, and the dialog is shown only when
                // pokazujKomunikaty is set.
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat, "FKObrotySaldaSelekcjaWyk");
            }
        }


    }
}
