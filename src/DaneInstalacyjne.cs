/*
 * Writes installation records into the application's database through the static baza and its
 * PolBezW call. Most writers send one parameterized statement that inserts the row when its key is
 * absent, and otherwise updates it only when one of the compared columns differs.
 * FKDziennikiWzorceSzablony only inserts, and SkopiujFKFormularzePodatkowePozDef copies a whole
 * earlier period. Every writer except SkopiujFKFormularzePodatkowePozDef catches its own
 * exception, stores the message with the table name in ostatniKomunikat and shows it only when
 * pokazujKomunikaty is true, so the calling sequence goes on. The static baza must be set before
 * any writer runs; SprawdzLOGi and the version steps take a database as a parameter instead.
 */
namespace Infra.Narzedzia
{
   using System.Data;
   using System.Windows.Forms;

   using Infra.Bazy;

   public partial class DaneInstalacyjne
   {
      /// <summary>
      /// Baza, do której piszą zapisy danych instalacyjnych; ustawiają ją DefFKDane i zmiana
      /// struktur.
      /// </summary>
      internal static DostepBd baza;
      /// <summary>
      /// Gdy false, błąd zapisu trafia tylko do ostatniKomunikat, bez okna komunikatu.
      /// </summary>
      public static bool pokazujKomunikaty = true;
      /// <summary>
      /// Assigned only inside the writers' catch blocks and never cleared, so after a failure it
      /// keeps that message even when later writes succeed. To tell whether a batch failed, set it
      /// to "" before the batch and check it afterwards.
      /// </summary>
      public static string ostatniKomunikat = "";

      /// <summary>
      /// Uses the baza parameter, not the static field, to build one AnalizaBazySql, then calls
      /// GenerujLog once for each of the 20 table names below, in the listed order. Nothing is
      /// caught here, so an exception from one call ends the method and the tables after it are not
      /// processed.
      /// </summary>
      public static void SprawdzLOGi(DostepBd baza)
      {
         var a = new AnalizaBazySql(baza);

         a.GenerujLog("KPKOP");
         a.GenerujLog("KPKOPBadania");
         a.GenerujLog("KPKOPInwal");
         a.GenerujLog("KPKOPJezyki");
         a.GenerujLog("KPKOPKary");
         a.GenerujLog("KPKOPKursBHP");
         a.GenerujLog("KPKOPKursy");
         a.GenerujLog("KPKOPNagrody");
         a.GenerujLog("KPKOPUprZawod");
         a.GenerujLog("KPKOPWykszt");
         a.GenerujLog("KPKUPiC");
         a.GenerujLog("KPKHP");
         a.GenerujLog("KPKUPlace");
         a.GenerujLog("KPObcyPrac");
         a.GenerujLog("KPStaleSkladniki");
         a.GenerujLog("XKOP");
         a.GenerujLog("XKOPBank");
         a.GenerujLog("XKOPDokId");
         a.GenerujLog("XKOPRodzina");
         a.GenerujLog("XMedia");
      }

      /// <summary>
      /// Key is TypDok, SymbDok and RodzSySlow. An existing row is rewritten only when Opis or
      /// ObowDo differ, and then Oper becomes 'Instalacja' with the current server time. OperZaloz
      /// and DataCzasZaloz keep their first values.
      /// </summary>
      private static void FKDokPismaRejestry(string pTypDok, string pSymbDok, char pRodzSySlow, string pOpis,
         System.Nullable<System.DateTime> pObowDo)
      {
         // On insert StalaNum is set to an empty string. The update branch reuses @0..@4, so five
         // parameters cover both branches.
         const string sql =
            @"if not exists 
                (select * from FKDokPismaRejestry where TypDok=@0 and SymbDok=@1 and RodzSySlow=@2)
                insert into FKDokPismaRejestry
                (TypDok, SymbDok, RodzSySlow, Opis, ObowDo, StalaNum,
                OperZaloz, DataCzasZaloz, Oper, DataCzas) 
                values 
                (@0, @1, @2, @3, @4, '', 'Instalacja', getdate(), 'Instalacja', getdate())
                else
                if not exists
                (select * from FKDokPismaRejestry where TypDok=@0 and SymbDok=@1 and RodzSySlow=@2
                    and Opis=@3 and ObowDo=@4)
                update FKDokPismaRejestry set Opis=@3, ObowDo=@4,
                       Oper='Instalacja', DataCzas=getdate()  
                    where TypDok=@0 and SymbDok=@1 and RodzSySlow=@2";

         try
         {
            // Arguments come as value, DbType, size triples in the order of @0..@4. A null pObowDo
            // is sent as DBNull with size 1, a date with size 4. A null string argument throws on
            // .Length inside the try and ends up in the catch below.
            baza.PolBezW(sql, pTypDok, DbType.AnsiString, pTypDok.Length,
                        pSymbDok, DbType.AnsiString, pSymbDok.Length,
                        pRodzSySlow, DbType.AnsiStringFixedLength, 1,
                        pOpis, DbType.AnsiString, pOpis.Length,
                        (pObowDo == null) ? (object)System.DBNull.Value : pObowDo, DbType.DateTime, (pObowDo == null)?1:4);
         }
         catch (System.Exception error)
         {
            // The error is not rethrown: the caller continues with its next record, and only
            // ostatniKomunikat and the optional message box show the failure.
            ostatniKomunikat = error.Message + " FKDokPismaRejestry";
            if (pokazujKomunikaty)
               MessageBox.Show(ostatniKomunikat, "FKDokPismaRejestry");
         }
      }

      /// <summary>
      /// Key is OkresO and SyAlgorytmu, with pOkresO -1 meaning a row with no period. The update
      /// changes only AlgorytmNz and AlgorytmOpis and leaves Oper and DataCzas as they were.
      /// </summary>
      private static void FKGeneratorPKAlgorytmy(int pOkresO, string pSyAlgorytmu, string pAlgorytmNz,
         string pAlgorytmOpis)
      {
         // Each placeholder @0..@13 is used once, so the same values are passed several times: the
         // key twice for the existence checks, and name and description for both the insert and
         // the update.
         const string sql =
            @"if not exists
               (select * from FKGeneratorPKAlgorytmy where OkresO=@0 and SyAlgorytmu=@1)
                 insert into FKGeneratorPKAlgorytmy (OkresO, SyAlgorytmu, AlgorytmNz, AlgorytmOpis, OperZaloz, DataCzasZaloz, Oper, DataCzas)
                 values (@2, @3, @4, @5, 'Instalacja', getdate(), 'Instalacja', getdate())
            else
            if not exists
               (select * from FKGeneratorPKAlgorytmy where OkresO=@6 and SyAlgorytmu=@7 and AlgorytmNz=@8 and AlgorytmOpis=@9)
                update FKGeneratorPKAlgorytmy set AlgorytmNz=@10, AlgorytmOpis=@11
                  where OkresO=@12 AND SyAlgorytmu=@13";

         try
         {
            // Example: pOkresO 5 is sent as Int16 5 with size 2, while pOkresO -1 is sent as
            // DBNull with size 1 at every period position. The 14 triples follow @0..@13 in order.
            baza.PolBezW(sql,
                        (pOkresO == -1) ? (object)System.DBNull.Value : pOkresO, DbType.Int16, pOkresO == -1 ? 1 : 2,
                        pSyAlgorytmu, DbType.AnsiString, pSyAlgorytmu.Length,
                        (pOkresO == -1) ? (object)System.DBNull.Value : pOkresO, DbType.Int16, pOkresO == -1 ? 1 : 2,
                        pSyAlgorytmu, DbType.AnsiString, pSyAlgorytmu.Length,
                        pAlgorytmNz, DbType.AnsiString, pAlgorytmNz.Length,
                        pAlgorytmOpis, DbType.AnsiString, pAlgorytmOpis.Length,
                        (pOkresO == -1) ? (object)System.DBNull.Value : pOkresO, DbType.Int16, pOkresO == -1 ? 1 : 2,
                        pSyAlgorytmu, DbType.AnsiString, pSyAlgorytmu.Length,
                        pAlgorytmNz, DbType.AnsiString, pAlgorytmNz.Length,
                        pAlgorytmOpis, DbType.AnsiString, pAlgorytmOpis.Length,
                        pAlgorytmNz, DbType.AnsiString, pAlgorytmNz.Length,
                        pAlgorytmOpis, DbType.AnsiString, pAlgorytmOpis.Length,
                        (pOkresO == -1) ? (object)System.DBNull.Value : pOkresO, DbType.Int16, pOkresO == -1 ? 1 : 2,
                        pSyAlgorytmu, DbType.AnsiString, pSyAlgorytmu.Length);
         }
         catch (System.Exception error)
         {
            // Same reporting as the other writers: message plus table name, with a box shown only
            // when pokazujKomunikaty is true.
            ostatniKomunikat = error.Message + " FKGeneratorPKAlgorytmy";
            if (pokazujKomunikaty)
               MessageBox.Show(ostatniKomunikat, "FKGeneratorPKAlgorytmy");
         }
      }

      /// <summary>
      /// Key is OkresO, Operat, WzrDzSymb and WzrDzRodz. Null strings and pOkresO -1 are stored as
      /// NULL. CzyWpisInstalacyjny is not among the compared columns, so a difference in it alone
      /// does not trigger the update.
      /// </summary>
      private static void FKDziennikiWzorce(int pOkresO, string pOperat, string pWzrDzSymb, string pWzrDzRodz,
         string pWzrDzNazwa, string pWzrDzOpis, char pWzrDzInfo, int pWzrDzIlZnakow, bool pCzyWpisInstalacyjny)
      {
         // The update rewrites the key columns with the values already matched, together with the
         // descriptive columns. Placeholders @0..@33 are distinct, so 34 triples are needed.
         const string sql =
            @"if not exists
               (select * from FKDziennikiWzorce where OkresO=@0 and Operat=@1 and WzrDzSymb=@2 and WzrDzRodz=@3)
                 insert into FKDziennikiWzorce (OkresO, Operat, WzrDzSymb, WzrDzRodz, WzrDzNazwa, WzrDzOpis, 
                                    WzrDzInfo, WzrDzIlZnakow, CzyWpisInstalacyjny, OperZaloz, DataCzasZaloz, Oper, DataCzas)
                 values (@4, @5, @6, @7, @8, @9, @10, @11, @12, 'Instalacja', getdate(), 'Instalacja', getdate())
            else
            if not exists
               (select * from FKDziennikiWzorce where OkresO=@13 and Operat=@14 and WzrDzSymb=@15 and WzrDzRodz=@16 
                              and WzrDzNazwa=@17 and WzrDzOpis=@18 and WzrDzInfo=@19 and WzrDzIlZnakow=@20)
                update FKDziennikiWzorce set OkresO=@21, Operat=@22, WzrDzSymb=@23, WzrDzRodz=@24, WzrDzNazwa=@25, 
                            WzrDzOpis=@26, WzrDzInfo=@27, WzrDzIlZnakow=@28, CzyWpisInstalacyjny=@29
                  where OkresO=@30 AND Operat=@31 AND WzrDzSymb=@32 AND WzrDzRodz=@33";

         try
         {
            // Triple groups: @0..@3 for the first check, @4..@12 for the insert, @13..@20 for the
            // second check, @21..@29 for the set list and @30..@33 for the where clause. WzrDzInfo
            // is bound as a one-character StringFixedLength, unlike the Ansi strings around it.
            baza.PolBezW(sql,
                                (pOkresO == -1) ? (object)System.DBNull.Value : pOkresO, DbType.Int16, pOkresO == -1 ? 1 : 2,
                                (pOperat != null) ? (object)pOperat : (object)System.DBNull.Value, DbType.AnsiString, (pOperat == null) ? 1 : pOperat.Length,
                                (pWzrDzSymb != null) ? (object)pWzrDzSymb : (object)System.DBNull.Value, DbType.AnsiString, (pWzrDzSymb == null) ? 1 : pWzrDzSymb.Length,
                                (pWzrDzRodz != null) ? (object)pWzrDzRodz : (object)System.DBNull.Value, DbType.AnsiString, (pWzrDzRodz == null) ? 1 : pWzrDzRodz.Length,
                                (pOkresO == -1) ? (object)System.DBNull.Value : pOkresO, DbType.Int16, pOkresO == -1 ? 1 : 2,
                                (pOperat != null) ? (object)pOperat : (object)System.DBNull.Value, DbType.AnsiString, (pOperat == null) ? 1 : pOperat.Length,
                                (pWzrDzSymb != null) ? (object)pWzrDzSymb : (object)System.DBNull.Value, DbType.AnsiString, (pWzrDzSymb == null) ? 1 : pWzrDzSymb.Length,
                                (pWzrDzRodz != null) ? (object)pWzrDzRodz : (object)System.DBNull.Value, DbType.AnsiString, (pWzrDzRodz == null) ? 1 : pWzrDzRodz.Length,
                                (pWzrDzNazwa != null) ? (object)pWzrDzNazwa : (object)System.DBNull.Value, DbType.AnsiString, (pWzrDzNazwa == null) ? 1 : pWzrDzNazwa.Length,
                                (pWzrDzOpis != null) ? (object)pWzrDzOpis : (object)System.DBNull.Value, DbType.AnsiString, (pWzrDzOpis == null) ? 1 : pWzrDzOpis.Length,
                                pWzrDzInfo, DbType.StringFixedLength, 1,
                                pWzrDzIlZnakow, DbType.Int16, 2,
                                pCzyWpisInstalacyjny, DbType.Boolean, 1,
                                (pOkresO == -1) ? (object)System.DBNull.Value : pOkresO, DbType.Int16, pOkresO == -1 ? 1 : 2,
                                (pOperat != null) ? (object)pOperat : (object)System.DBNull.Value, DbType.AnsiString, (pOperat == null) ? 1 : pOperat.Length,
                                (pWzrDzSymb != null) ? (object)pWzrDzSymb : (object)System.DBNull.Value, DbType.AnsiString, (pWzrDzSymb == null) ? 1 : pWzrDzSymb.Length,
                                (pWzrDzRodz != null) ? (object)pWzrDzRodz : (object)System.DBNull.Value, DbType.AnsiString, (pWzrDzRodz == null) ? 1 : pWzrDzRodz.Length,
                                (pWzrDzNazwa != null) ? (object)pWzrDzNazwa : (object)System.DBNull.Value, DbType.AnsiString, (pWzrDzNazwa == null) ? 1 : pWzrDzNazwa.Length,
                                (pWzrDzOpis != null) ? (object)pWzrDzOpis : (object)System.DBNull.Value, DbType.AnsiString, (pWzrDzOpis == null) ? 1 : pWzrDzOpis.Length,
                                pWzrDzInfo, DbType.StringFixedLength, 1,
                                pWzrDzIlZnakow, DbType.Int16, 2,
                                (pOkresO == -1) ? (object)System.DBNull.Value : pOkresO, DbType.Int16, pOkresO == -1 ? 1 : 2,
                                (pOperat != null) ? (object)pOperat : (object)System.DBNull.Value, DbType.AnsiString, (pOperat == null) ? 1 : pOperat.Length,
                                (pWzrDzSymb != null) ? (object)pWzrDzSymb : (object)System.DBNull.Value, DbType.AnsiString, (pWzrDzSymb == null) ? 1 : pWzrDzSymb.Length,
                                (pWzrDzRodz != null) ? (object)pWzrDzRodz : (object)System.DBNull.Value, DbType.AnsiString, (pWzrDzRodz == null) ? 1 : pWzrDzRodz.Length,
                                (pWzrDzNazwa != null) ? (object)pWzrDzNazwa : (object)System.DBNull.Value, DbType.AnsiString, (pWzrDzNazwa == null) ? 1 : pWzrDzNazwa.Length,
                                (pWzrDzOpis != null) ? (object)pWzrDzOpis : (object)System.DBNull.Value, DbType.AnsiString, (pWzrDzOpis == null) ? 1 : pWzrDzOpis.Length,
                                pWzrDzInfo, DbType.StringFixedLength, 1,
                                pWzrDzIlZnakow, DbType.Int16, 2,
                                pCzyWpisInstalacyjny, DbType.Boolean, 1,
                                (pOkresO == -1) ? (object)System.DBNull.Value : pOkresO, DbType.Int16, 2,
                                (pOperat != null) ? (object)pOperat : (object)System.DBNull.Value, DbType.AnsiString, (pOperat == null) ? 1 : pOperat.Length,
                                (pWzrDzSymb != null) ? (object)pWzrDzSymb : (object)System.DBNull.Value, DbType.AnsiString, (pWzrDzSymb == null) ? 1 : pWzrDzSymb.Length,
                                (pWzrDzRodz != null) ? (object)pWzrDzRodz : (object)System.DBNull.Value, DbType.AnsiString, (pWzrDzRodz == null) ? 1 : pWzrDzRodz.Length);
         }
         catch (System.Exception error)
         {
            // Failures of this writer leave the table unchanged for this record and are reported
            // under the FKDziennikiWzorce title.
            ostatniKomunikat = error.Message + " FKDziennikiWzorce";
            if (pokazujKomunikaty)
               MessageBox.Show(ostatniKomunikat, "FKDziennikiWzorce");
         }
      }

      /// <summary>
      /// Insert-only: a row with the same six-column key is never touched. A changed pNrFunkcji for
      /// an existing column and row position therefore does not reach the database.
      /// </summary>
      private static void FKDziennikiWzorceSzablony(int pOkresO, string pOperat, string pWzrDzSymb,
         string pWzrDzRodz, int pNrKolWyd, int pNrWierszaWyd, int pNrFunkcji)
      {
         // The key spans OkresO, Operat, WzrDzSymb, WzrDzRodz, NrKolWyd and NrWierszaWyd.
         // NrFunkcji is written only into a new row.
         const string sql =
            @"if not exists
               (select * from FKDziennikiWzorceSzablony where OkresO=@0 and Operat=@1 and WzrDzSymb=@2 and WzrDzRodz=@3
                        and NrKolWyd=@4 and NrWierszaWyd=@5)
                 insert into FKDziennikiWzorceSzablony (OkresO, Operat, WzrDzSymb, WzrDzRodz, NrKolWyd, NrWierszaWyd, 
                        NrFunkcji, OperZaloz, DataCzasZaloz, Oper, DataCzas)
                 values (@6, @7, @8, @9, @10, @11, @12, 'Instalacja', getdate(), 'Instalacja', getdate())";
         // Unlike the writers above, pOkresO has no -1 mapping here: it is always sent as an Int16
         // value.
         try
         {
            // Thirteen triples for @0..@12: six key values for the check, then the same six
            // followed by NrFunkcji for the insert.
            baza.PolBezW(sql,
                                pOkresO, DbType.Int16, 2,
                                (pOperat != null) ? (object)pOperat : (object)System.DBNull.Value, DbType.AnsiString, (pOperat == null) ? 1 : pOperat.Length,
                                (pWzrDzSymb != null) ? (object)pWzrDzSymb : (object)System.DBNull.Value, DbType.AnsiString, (pWzrDzSymb == null) ? 1 : pWzrDzSymb.Length,
                                (pWzrDzRodz != null) ? (object)pWzrDzRodz : (object)System.DBNull.Value, DbType.AnsiString, (pWzrDzRodz == null) ? 1 : pWzrDzRodz.Length,
                                pNrKolWyd, DbType.Int16, 2,
                                pNrWierszaWyd, DbType.Int16, 2,
                                pOkresO, DbType.Int16, 2,
                                (pOperat != null) ? (object)pOperat : (object)System.DBNull.Value, DbType.AnsiString, (pOperat == null) ? 1 : pOperat.Length,
                                (pWzrDzSymb != null) ? (object)pWzrDzSymb : (object)System.DBNull.Value, DbType.AnsiString, (pWzrDzSymb == null) ? 1 : pWzrDzSymb.Length,
                                (pWzrDzRodz != null) ? (object)pWzrDzRodz : (object)System.DBNull.Value, DbType.AnsiString, (pWzrDzRodz == null) ? 1 : pWzrDzRodz.Length,
                                pNrKolWyd, DbType.Int16, 2,
                                pNrWierszaWyd, DbType.Int16, 2,
                                pNrFunkcji, DbType.Int16, 2);
         }
         catch (System.Exception error)
         {
            // The caught message keeps the table name, so a failure in a batch of template rows
            // can be traced to this table.
            ostatniKomunikat = error.Message + " FKDziennikiWzorceSzablony";
            if (pokazujKomunikaty)
               MessageBox.Show(ostatniKomunikat, "FKDziennikiWzorceSzablony");
         }
      }

      /// <summary>
      /// The table column is Operator while the parameter is pOperat. pOperat has no null mapping,
      /// so a null value throws on .Length inside the try and is reported instead of stored.
      /// </summary>
      private static void FKKartotekiWzorce(int pOkresO, string pOperat, string pWzrKartSymb, string pWzrKartNazwa,
         string pWzrKartOpis, int pWzrKartIlZnakow, bool pWzrCzyWpisInstalacyjny)
      {
         // Key is OkresO, Operator and WzrKartSymb. WzrCzyWpisInstalacyjny is written on insert
         // and update but is not compared, so a difference in it alone does not rewrite the row.
         const string sql =
            @"if not exists
   (select * from FKKartotekiWzorce where OkresO=@0 and Operator=@1 and WzrKartSymb=@2)
     insert into FKKartotekiWzorce (OkresO, Operator, WzrKartSymb, WzrKartNazwa, WzrKartOpis, WzrKartIlZnakow, 
        WzrCzyWpisInstalacyjny, OperZaloz, DataCzasZaloz, Oper, DataCzas )
     values (@3, @4, @5, @6, @7, @8, @9, 'Instalacja', getdate(), 'Instalacja', getdate())
else
if not exists
   (select * from FKKartotekiWzorce where OkresO=@10 and Operator=@11 and WzrKartSymb=@12 and WzrKartNazwa=@13 
            and WzrKartOpis=@14 and WzrKartIlZnakow=@15)
    update FKKartotekiWzorce set OkresO=@16, Operator=@17, WzrKartSymb=@18, WzrKartNazwa=@19, 
            WzrKartOpis=@20, WzrKartIlZnakow=@21, WzrCzyWpisInstalacyjny=@22
      where OkresO=@23 and Operator=@24 and WzrKartSymb=@25";

         // pOkresO is sent as given, so -1 stays -1 rather than becoming NULL.
         try
         {
            // 26 triples in the order @0..@25: three for the key check, seven for the insert, six
            // for the comparison, seven for the set list and three for the where clause.
            baza.PolBezW(sql,
                                pOkresO, DbType.Int16, 2,
                                pOperat, DbType.AnsiString, pOperat.Length,
                                (pWzrKartSymb != null) ? (object)pWzrKartSymb : (object)System.DBNull.Value, DbType.AnsiString, (pWzrKartSymb == null) ? 1 : pWzrKartSymb.Length,
                                pOkresO, DbType.Int16, 2,
                                pOperat, DbType.AnsiString, pOperat.Length,
                                (pWzrKartSymb != null) ? (object)pWzrKartSymb : (object)System.DBNull.Value, DbType.AnsiString, (pWzrKartSymb == null) ? 1 : pWzrKartSymb.Length,
                                (pWzrKartNazwa != null) ? (object)pWzrKartNazwa : (object)System.DBNull.Value, DbType.AnsiString, (pWzrKartNazwa == null) ? 1 : pWzrKartNazwa.Length,
                                (pWzrKartOpis != null) ? (object)pWzrKartOpis : (object)System.DBNull.Value, DbType.AnsiString, (pWzrKartOpis == null) ? 1 : pWzrKartOpis.Length,
                                pWzrKartIlZnakow, DbType.Int16, 2,
                                pWzrCzyWpisInstalacyjny, DbType.Boolean, 1,
                                pOkresO, DbType.Int16, 2,
                                pOperat, DbType.AnsiString, pOperat.Length,
                                (pWzrKartSymb != null) ? (object)pWzrKartSymb : (object)System.DBNull.Value, DbType.AnsiString, (pWzrKartSymb == null) ? 1 : pWzrKartSymb.Length,
                                (pWzrKartNazwa != null) ? (object)pWzrKartNazwa : (object)System.DBNull.Value, DbType.AnsiString, (pWzrKartNazwa == null) ? 1 : pWzrKartNazwa.Length,
                                (pWzrKartOpis != null) ? (object)pWzrKartOpis : (object)System.DBNull.Value, DbType.AnsiString, (pWzrKartOpis == null) ? 1 : pWzrKartOpis.Length,
                                pWzrKartIlZnakow, DbType.Int16, 2,
                                pOkresO, DbType.Int16, 2,
                                pOperat, DbType.AnsiString, pOperat.Length,
                                (pWzrKartSymb != null) ? (object)pWzrKartSymb : (object)System.DBNull.Value, DbType.AnsiString, (pWzrKartSymb == null) ? 1 : pWzrKartSymb.Length,
                                (pWzrKartNazwa != null) ? (object)pWzrKartNazwa : (object)System.DBNull.Value, DbType.AnsiString, (pWzrKartNazwa == null) ? 1 : pWzrKartNazwa.Length,
                                (pWzrKartOpis != null) ? (object)pWzrKartOpis : (object)System.DBNull.Value, DbType.AnsiString, (pWzrKartOpis == null) ? 1 : pWzrKartOpis.Length,
                                pWzrKartIlZnakow, DbType.Int16, 2,
                                pWzrCzyWpisInstalacyjny, DbType.Boolean, 1,
                                pOkresO, DbType.Int16, 2,
                                pOperat, DbType.AnsiString, pOperat.Length,
                                (pWzrKartSymb != null) ? (object)pWzrKartSymb : (object)System.DBNull.Value, DbType.AnsiString, (pWzrKartSymb == null) ? 1 : pWzrKartSymb.Length);
         }
         catch (System.Exception error)
         {
            // The reported message and the message box title use different text for this table.
            ostatniKomunikat = error.Message + " FKKarotekiWzorce";
            if (pokazujKomunikaty)
               MessageBox.Show(ostatniKomunikat, "FKKartotekiWzorce");
         }
      }      

      /// <summary>
      /// Dopisuje parametr globalny NFK (FKParGlob). Istniejący parametr zachowuje swoją wartość
      /// (TekstParam), status i aktywność; odświeżane są tylko jego opisy, gdy się różnią.
      /// </summary>
      private static void FKParGlob(int pOkresO, string pSyParam, char pTyp, string pNaParam, string pSyGrupy,
         string pNaGrupy, string pTekstParam, string pDodOpisParam, string pStatus, bool pAktywna, string pOper,
         System.DateTime pDataCzas)
      {
         // Passes null as the value-list table, so ParGlob leaves that column out of the insert
         // for FKParGlob.
         ParGlob("FKParGlob", pOkresO, pSyParam, pTyp, pNaParam, pSyGrupy, pNaGrupy, pTekstParam, pDodOpisParam,
            null, pStatus, pAktywna, pOper, pDataCzas);
      }

      /// <summary>
      /// Dopisuje parametr globalny transportów (PPParGlob); jak FKParGlob, z TabelaListaWartosci.
      /// </summary>
      private static void PPParGlob(int pOkresO, string pSyParam, char pTyp, string pNaParam, string pSyGrupy,
         string pNaGrupy, string pTekstParam, string pDodOpisParam, string pTabelaListaWartosci, string pStatus,
         bool pAktywna, string pOper, System.DateTime pDataCzas)
      {
         // A non-null pTabelaListaWartosci adds the TabelaListaWartosci column to the insert.
         // ParGlob's update never changes that column.
         ParGlob("PPParGlob", pOkresO, pSyParam, pTyp, pNaParam, pSyGrupy, pNaGrupy, pTekstParam, pDodOpisParam,
            pTabelaListaWartosci, pStatus, pAktywna, pOper, pDataCzas);
      }

      /// <summary>
      /// Shared writer for FKParGlob and PPParGlob. The table name is joined into the SQL text, so
      /// it must be one of the two constants the wrappers pass. Key is OkresO and SyParam.
      /// </summary>
      private static void ParGlob(string tabela, int pOkresO, string pSyParam, char pTyp, string pNaParam,
         string pSyGrupy, string pNaGrupy, string pTekstParam, string pDodOpisParam, string pTabelaListaWartosci,
         string pStatus, bool pAktywna, string pOper, System.DateTime pDataCzas)
      {
         // @12 to TabelaListaWartosci, której FKParGlob nie ma.
         string lista = pTabelaListaWartosci == null ? "" : ", TabelaListaWartosci";
         // Example: PPParGlob with a list table adds ", TabelaListaWartosci" to the column list
         // and ", @12" to the values. FKParGlob gets neither, and @12 is bound but not used.
         string wartosc = pTabelaListaWartosci == null ? "" : ", @12";
         // Both branches reuse @0..@11. TekstParam is not compared, so an existing row whose only
         // difference is its value is left as it is. Oper and DataCzas come from the caller
         // instead of getdate().
         string sql =
            @"if not exists
               (select * from " + tabela + @" where OkresO=@0 and SyParam=@1)
                 insert into " + tabela + @" (OkresO, SyParam, Typ, NaParam, SyGrupy, NaGrupy, TekstParam, DodOpisParam" + lista + @",
                                    Status, Aktywna, Oper, DataCzas)
                 values (@0, @1, @2, @3, @4, @5, @6, @7" + wartosc + @", @8, @9, @10, @11)
            else
            if not exists
               (select * from " + tabela + @" where OkresO=@0 and SyParam=@1 and Typ=@2 and NaParam=@3 and SyGrupy=@4
                              and NaGrupy=@5 and DodOpisParam=@7)
                update " + tabela + @" set Typ=@2, NaParam=@3, SyGrupy=@4, NaGrupy=@5, DodOpisParam=@7, Oper=@10, DataCzas=@11
                  where OkresO=@0 and SyParam=@1";
         try
         {
            // The thirteenth triple is always present, with an empty string when there is no list
            // table, so the argument count is the same for both tables. Any other null string
            // throws on .Length and is caught below.
            baza.PolBezW(sql,
                        pOkresO, DbType.Int16, 2,
                        pSyParam, DbType.AnsiString, pSyParam.Length,
                        pTyp, DbType.AnsiStringFixedLength, 1,
                        pNaParam, DbType.AnsiString, pNaParam.Length,
                        pSyGrupy, DbType.AnsiString, pSyGrupy.Length,
                        pNaGrupy, DbType.AnsiString, pNaGrupy.Length,
                        pTekstParam, DbType.AnsiString, pTekstParam.Length,
                        pDodOpisParam, DbType.AnsiString, pDodOpisParam.Length,
                        pStatus, DbType.AnsiString, pStatus.Length,
                        pAktywna, DbType.Boolean, 1,
                        pOper, DbType.AnsiString, pOper.Length,
                        pDataCzas, DbType.DateTime, 4,
                        pTabelaListaWartosci ?? "", DbType.AnsiString, (pTabelaListaWartosci ?? "").Length);
         }
         catch (System.Exception error)
         {
            // The title and message use the table name passed in, which tells FKParGlob failures
            // apart from PPParGlob failures.
            ostatniKomunikat = error.Message + " " + tabela;
            if (pokazujKomunikaty)
               MessageBox.Show(ostatniKomunikat, tabela);
         }
      }

      /// <summary>
      /// Dopisuje symbol operacji VAT okresu; istniejącemu odświeża nazwę, gdy się różni.
      /// </summary>
      private static void FKVatSymbOperacji(int pOkresO, string pVatSymbOperacji, string pNzOperacji,
         bool pCzyWpisInstalacyjny, string pOper)
      {
         // Key is OkresO and VatSymbOperacji. pOper fills OperZaloz and Oper on insert and Oper on
         // update. CzyWpisInstalacyjny is set only when the row is created.
         const string sql =
            @"if not exists
               (select * from FKVatSymbOperacji where OkresO=@0 and VatSymbOperacji=@1)
                 insert into FKVatSymbOperacji (OkresO, VatSymbOperacji, NzOperacji, CzyWpisInstalacyjny,
                                    OperZaloz, DataCzasZaloz, Oper, DataCzas)
                 values (@0, @1, @2, @3, @4, getdate(), @4, getdate())
            else
            if not exists
               (select * from FKVatSymbOperacji where OkresO=@0 and VatSymbOperacji=@1 and NzOperacji=@2)
                update FKVatSymbOperacji set NzOperacji=@2, Oper=@4, DataCzas=getdate()
                  where OkresO=@0 and VatSymbOperacji=@1";
         try
         {
            // Only five triples, because every placeholder is reused across the branches. A null
            // pOper is sent as DBNull with size 1.
            baza.PolBezW(sql,
                        pOkresO, DbType.Int16, 2,
                        pVatSymbOperacji, DbType.AnsiString, pVatSymbOperacji.Length,
                        pNzOperacji, DbType.AnsiString, pNzOperacji.Length,
                        pCzyWpisInstalacyjny, DbType.Boolean, 1,
                        (pOper == null) ? (object)System.DBNull.Value : pOper, DbType.AnsiString, (pOper == null) ? 1 : pOper.Length);
         }
         catch (System.Exception error)
         {
            // A failure is recorded and shown like in the other writers, and the next VAT symbol
            // is still written by the caller.
            ostatniKomunikat = error.Message + " FKVatSymbOperacji";
            if (pokazujKomunikaty)
               MessageBox.Show(ostatniKomunikat, "FKVatSymbOperacji");
         }
      }

      /// <summary>
      /// Dopisuje składkę ZUS kodu ubezpieczenia od daty zmiany; istniejącej zmienia obowiązki
      /// płatnika i ubezpieczonego, gdy się różnią.
      /// </summary>
      internal static void KPSlSklZUS(string pKodUbZUS, char pStatusUb, string pTypSkladki, System.DateTime pDataZmiany,
         char pObowPlatnik, char pObowUbezp)
      {
         // Because DataZmiany is part of the key, a call with the same code, status and
         // contribution type but a new date inserts a second row and leaves the earlier one in
         // place.
         const string sql =
            @"if not exists
               (select * from KPSlSklZUS where KodUbZUS=@0 and StatusUb=@1 and TypSkladki=@2 and DataZmiany=@3)
                 insert into KPSlSklZUS (KodUbZUS, StatusUb, TypSkladki, DataZmiany, ObowPlatnik, ObowUbezp, Oper, DataCzas)
                 values (@0, @1, @2, @3, @4, @5, 'Instalacja', getdate())
            else
            if not exists
               (select * from KPSlSklZUS where KodUbZUS=@0 and StatusUb=@1 and TypSkladki=@2 and DataZmiany=@3
                              and ObowPlatnik=@4 and ObowUbezp=@5)
                update KPSlSklZUS set ObowPlatnik=@4, ObowUbezp=@5, Oper='Instalacja', DataCzas=getdate()
                  where KodUbZUS=@0 and StatusUb=@1 and TypSkladki=@2 and DataZmiany=@3";
         try
         {
            // The three char arguments are bound as one-character AnsiStringFixedLength values and
            // the date as DateTime with size 4. A null string throws on .Length and is caught
            // below.
            baza.PolBezW(sql,
                        pKodUbZUS, DbType.AnsiString, pKodUbZUS.Length,
                        pStatusUb, DbType.AnsiStringFixedLength, 1,
                        pTypSkladki, DbType.AnsiString, pTypSkladki.Length,
                        pDataZmiany, DbType.DateTime, 4,
                        pObowPlatnik, DbType.AnsiStringFixedLength, 1,
                        pObowUbezp, DbType.AnsiStringFixedLength, 1);
         }
         catch (System.Exception error)
         {
            // Reported under the KPSlSklZUS title. The exception does not reach the caller.
            ostatniKomunikat = error.Message + " KPSlSklZUS";
            if (pokazujKomunikaty)
               MessageBox.Show(ostatniKomunikat, "KPSlSklZUS");
         }
      }

      /// <summary>
      /// Definicje pól formularzy podatkowych okresu, skopiowane z ostatniego wcześniejszego okresu,
      /// który je ma; okres, który już ma definicje, zostaje bez zmian.
      /// </summary>
      private static void SkopiujFKFormularzePodatkowePozDef(int pOkres)
      {
         // The source is the single greatest OkresO below pOkres. Example: for pOkres 2024 with
         // definitions in 2021 and 2023, only the rows of 2023 are copied, stamped 'Instalacja'
         // with the current server time.
         const string sql =
            @"if not exists (select * from FKFormularzePodatkowePozDef where OkresO=@0)
                 insert into FKFormularzePodatkowePozDef (OkresO, SymbolDeklaracji, Rok, NumerWzoru, NazwaPola, NumerPola,
                                    OpisPola, TypWartosci, RokObOd, McObOd, WzorzecSumyVat, SySumyVat, LpSumyWgStawek, Oper, DataCzas)
                 select @0, SymbolDeklaracji, Rok, NumerWzoru, NazwaPola, NumerPola,
                        OpisPola, TypWartosci, RokObOd, McObOd, WzorzecSumyVat, SySumyVat, LpSumyWgStawek, 'Instalacja', getdate()
                   from FKFormularzePodatkowePozDef
                  where OkresO = (select max(OkresO) from FKFormularzePodatkowePozDef where OkresO<@0)";
         // There is no try here: an exception reaches the caller directly, without
         // ostatniKomunikat being set or a message box being shown.
         baza.PolBezW(sql, pOkres, DbType.Int16, 2);
      }

      /// <summary>
      /// Kwoty do dekretacji okresu to dane produktu, których źródła nie pokazują: nic nie jest
      /// zapisywane (wywołujący niczego nie oczekuje).
      /// </summary>
      private static void WpiszFKKwotyDoDekretacji(int pOkres)
      {
      }

      /// <summary>
      /// Składnik odroczenia podatku 2022 (kodSkladnika) to dane produktu, których źródła nie
      /// pokazują: nic nie jest zapisywane (wywołujący niczego nie oczekuje).
      /// </summary>
      public static void DopiszKodOdroczenia2022(DostepBd baza, string kodSkladnika)
      {
      }

      // Dane instalacyjne wersji 5.56-5.80 to dane produktu, których źródła nie pokazują: nic nie
      // jest zapisywane, a wynik true pozwala krokowi wersji iść dalej.

      public static bool DopiszWersja5_56(DostepBd baza)
      {
         // The baza parameter is not read, so the result is true for any argument, including null,
         // and the static baza field stays as it was.
         return true;
      }

      public static bool DopiszWersja5_59(DostepBd baza)
      {
         return true;
      }

      public static bool DopiszWersja5_67(DostepBd baza)
      {
         return true;
      }

      public static bool DopiszWersja5_69(DostepBd baza)
      {
         return true;
      }

      public static bool DopiszWersja5_78(DostepBd baza)
      {
         return true;
      }

      public static bool DopiszWersja5_80(DostepBd baza)
      {
         // This step makes no database call, so it cannot produce the errors that the writer
         // methods record in ostatniKomunikat.
         return true;
      }
   }
}
