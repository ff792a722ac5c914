/*
 * Applies schema upgrades for versions 3.17 through 3.23, one private method per version, each
 * returning true on success and false on the first failed step. Every method follows the same
 * frame: set and optionally show the splash text, switch the database to single-user mode through
 * analBazy, make its changes, hide the splash and switch single-user mode off. Changes go either
 * through analBazy helpers that add columns or change definitions and keys, or through raw T-SQL
 * batches run by baza inside a transaction. When a batch throws, the transaction is rolled back,
 * the exception text is kept in ostatniKomunikat and shown only when pokazujKomunikaty is set.
 */
using System;
using System.Collections;
using Infra.Bazy;
using Infra.Formy;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur {

        /// <summary>
        /// Redefines a column of FKGeneratorPKDef, then creates a lookup table of link types and a
        /// table linking XSlSkPl entries to each other.
        /// </summary>
        private bool Wersja3_17() {
            splash.Napis = "Zmieniam struktury do wersji 3.17";
            if(pokazujKomunikaty) splash.Show();

            //ustaw tryb pracy jednoosobowy
            if(!analBazy.DajSingleMode(true)) return false;

            ArrayList listaPol = new ArrayList();
            ArrayList listaPolP = new ArrayList();

            listaPol.Clear();
            // The list given to ZmienDefPol holds a single definition, so KodFunkcjiEtykiet
            // (varchar, length 30) is the only column of FKGeneratorPKDef this call touches.
            listaPol.Add(new DefPolTabeli(0, "KodFunkcjiEtykiet", "varchar", 30, 0, 0, "", true));
            if(!analBazy.ZmienDefPol("FKGeneratorPKDef", listaPol)) return false;

            //NOWA
            string zapytanie = @"
            if not exists
            (select * from dbo.sysobjects where id = object_id('XSlSkPlPowiazaniaOpisy')
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XSlSkPlPowiazaniaOpisy(
                TypPowiazania varchar(2) NOT NULL,
                Opis varchar(60) NOT NULL,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

            alter table XSlSkPlPowiazaniaOpisy
                add constraint XSlSkPlPowiazaniaOpisy_PK primary key clustered
                (TypPowiazania)
            end

            ";
            // The "if not exists" test on sysobjects makes the batch a no-op when the table is
            // already there, so the step can run again on a database that has it. It must run
            // before the next batch, because XSlSkPlPowiazania has a foreign key to this table.
            try {
                // Each batch gets its own connection and transaction, and the transaction is
                // committed by passing true.
                baza.OtworzPolaczenie();
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
                baza.ZamknijPolaczenie();
            }
            catch(Exception e) {
                // Passing false rolls back whatever part of the batch had run, so a failed CREATE
                // leaves no half-built table behind. The connection is then closed and the table
                // name is put in front of the message so the failing step can be found.
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
                ostatniKomunikat = "XSlSkPlPowiazaniaOpisy: " + e.ToString();
                if(pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            //NOWA
            zapytanie = @"
            if not exists
            (select * from dbo.sysobjects where id = object_id('XSlSkPlPowiazania')
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XSlSkPlPowiazania(
                KodSkladnika varchar(8) not null,
                TypPowiazania varchar(2) NOT NULL,
                KodSkladnikaPowiazanego varchar(8) NOT NULL,
                Aktywne bit not null default 1,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

            alter table XSlSkPlPowiazania
                add constraint XSlSkPlPowiazania_PK primary key clustered
                (KodSkladnika, TypPowiazania, KodSkladnikaPowiazanego)

            alter table XSlSkPlPowiazania
                add constraint XSlSkPl_XSlSkPlPowiazania_FK1 foreign key
                    (KodSkladnika)
                 references XSlSkPl
                    (KodSkl)
                    on update CASCADE on delete CASCADE
            alter table XSlSkPlPowiazania
                add constraint XSlSkPl_XSlSkPlPowiazania_FK2 foreign key
                    (KodSkladnikaPowiazanego)
                 references XSlSkPl
                    (KodSkl)
                    on update NO ACTION on delete NO ACTION
            alter table XSlSkPlPowiazania
                add constraint XSlSkPlPowiazaniaOpisy_XSlSkPlPowiazania_FK1 foreign key
                    (TypPowiazania)
                 references XSlSkPlPowiazaniaOpisy
                    (TypPowiazania)
                    on update CASCADE on delete CASCADE
            end
            ";
            // Both XSlSkPl foreign keys point at the same table, so only FK1 cascades and FK2 uses
            // NO ACTION. SQL Server rejects a second cascade path to the same table. The three
            // foreign keys are added inside the "if not exists" block with the table, so a rerun
            // skips them.
            try {
                // Runs only after XSlSkPlPowiazaniaOpisy is in place. If the FK3 reference to it
                // fails, the whole batch, including the CREATE TABLE, is rolled back and the
                // method returns false.
                baza.OtworzPolaczenie();
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
                baza.ZamknijPolaczenie();
            }
            catch(Exception e) {
                // Same rollback-and-report path as the previous batch, with the message prefixed
                // by this table's name.
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
                ostatniKomunikat = "XSlSkPlPowiazania: " + e.ToString();
                if(pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }


            // The splash is hidden before single-user mode is released, so it stays on screen for
            // the whole time the database is locked.
            splash.Hide();

            //zdejmij tryb pracy jednoosobowy
            if(!analBazy.DajSingleMode(false)) return false;

            return true;
        }

        /// <summary>
        /// Adds two columns to KPSlUmowy through analBazy; no raw SQL is run for this version.
        /// </summary>
        private bool Wersja3_18() {
            splash.Napis = "Zmieniam struktury do wersji 3.18";
            if(pokazujKomunikaty) splash.Show();

            //ustaw tryb pracy jednoosobowy
            if(!analBazy.DajSingleMode(true)) return false;

            ArrayList listaPol = new ArrayList();
            ArrayList listaPolP = new ArrayList();

            //KPSlUmowy dodajemy powiązane parametry typu LimitMcy, DataStartLimit
            listaPol.Clear();
            // The first argument of each DefPolTabeli (5 and 6) differs per entry, and the list is
            // passed as a whole to DodajPolaDoTabeli, which returns false to stop the method.
            listaPol.Add(new DefPolTabeli( 5, "LimitMcy", "smallint", 16, 0, 0, "0", false, "0" ));
            listaPol.Add(new DefPolTabeli( 6, "DataStartLimit", "datetime", 8, 0, 0, "", true));
            if(!analBazy.DodajPolaDoTabeli("KPSlUmowy", listaPol)) return false;

            splash.Hide();
            //zdejmij tryb pracy jednoosobowy
            if(!analBazy.DajSingleMode(false)) return false;

            return true;
        }

        /// <summary>
        /// Only switches single-user mode on and off around the splash; no table, column or view is
        /// changed for this version.
        /// </summary>
        private bool Wersja3_19() {
            splash.Napis = "Zmieniam struktury do wersji 3.19";
            if(pokazujKomunikaty) splash.Show();

            //ustaw tryb pracy jednoosobowy
            if(!analBazy.DajSingleMode(true)) return false;

            ArrayList listaZap = new ArrayList();
            ArrayList listaZapP = new ArrayList();

            splash.Hide();
            //zdejmij tryb pracy jednoosobowy
            if(!analBazy.DajSingleMode(false)) return false;

            return true;
        }

        /// <summary>
        /// Adds ZrodloNick to CRMZlecNag, fills it from the existing Zrodlo text, then drops and
        /// recreates the FKViewObiektyRozrachunkowe view.
        /// </summary>
        private bool Wersja3_20() {
            splash.Napis = "Zmieniam struktury do wersji 3.20";
            if(pokazujKomunikaty) splash.Show();

            //ustaw tryb pracy jednoosobowy
            if(!analBazy.DajSingleMode(true)) return false;

            ArrayList listaPol = new ArrayList();
            ArrayList listaPolP = new ArrayList();

            //CRMZlecNag dodajemy powiązane parametry 
            listaPol.Clear();
            // The column must exist before the loop below, because every update writes into it.
            listaPol.Add(new DefPolTabeli(19, "ZrodloNick", "varchar", 64, 0, 0, "''", false, "''"));
            if(!analBazy.DodajPolaDoTabeli("CRMZlecNag", listaPol)) return false;

            // Reads every CRMZlecNag row and issues one UPDATE per row that has a separator. Rows
            // with no separator keep whatever value the new column was given when it was added.
            foreach(DataRow dr in baza.PolDajDT_DA(@"select * from CRMZlecNag").Rows) {
                string zrodlo = dr["Zrodlo"].ToString();
                string nrZlec = dr["NrZlec"].ToString();
                // A colon takes precedence and the first space is used only when no colon exists.
                // For example "Mail: abc" splits at index 4, while "Tel 123" has no colon and
                // splits at the space at index 3.
                int pozDwPunk = zrodlo.IndexOf(":");
                if(pozDwPunk < 0) pozDwPunk = zrodlo.IndexOf(" ");
                // IndexOf returns either -1 or an index below Length, so the second test always
                // holds once a separator was found. A separator in the last position yields an
                // empty ZrodloNick.
                if(pozDwPunk >= 0 && pozDwPunk < zrodlo.Length) {
                    // Takes everything after the separator and trims it. Tracing "Mail: abc": the
                    // start is 5 and the length is 9 - 4 - 1 = 4, giving " abc", which trims to
                    // "abc".
                    string zrodNick = zrodlo.Substring(pozDwPunk + 1, zrodlo.Length - pozDwPunk - 1).Trim();
                    // Both values go in as AnsiString parameters whose size is the string's own
                    // length, and the row is matched by NrZlec. If several rows share a NrZlec,
                    // they all receive the value of whichever row is processed last.
                    baza.PolBezW("update CRMZlecNag set ZrodloNick=@0 where NrZlec=@1", zrodNick, DbType.AnsiString, zrodNick.Length,
                        nrZlec, DbType.AnsiString, nrZlec.Length);
                }
            }

            //ALTER VIEW :
            string zapytanie = @"
            if exists
   (select * from dbo.sysobjects where id = object_id('FKViewObiektyRozrachunkowe') )
   begin
    drop view FKViewObiektyRozrachunkowe
   end
            ";
            // The DROP runs as a separate batch because SQL Server requires CREATE VIEW to be the
            // first statement of its batch, so it cannot follow the DROP in one string.
            try {
                baza.OtworzPolaczenie();
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
                baza.ZamknijPolaczenie();
            }
            catch(Exception e) {
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
                ostatniKomunikat = "FKViewObiektyRozrachunkowe: " + e.ToString();
                if(pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

             // Builds the view from four SELECTs joined by UNION, which also removes duplicate
             // rows. The 26 names in the column list replace the branch aliases by position, so
             // the branch alias 'Typ' appears as TypKth. String concatenation with + yields NULL
             // for the whole name when any part is NULL, given SQL Server's default concat-null
             // setting.
             zapytanie = @"
CREATE VIEW FKViewObiektyRozrachunkowe (OkresO, SySlow, SyAnal, NazwaSkr, NzPelna, SyKraj, KodPoczt, IdPocztaMiejsc, NzPocztaMiejsc, IdMiejsowosc, NzMiejscowosc, Ulica, NrDomu, NrLokalu, NIP, Pesel, Regon, TypKth, SyFormyPrawnej, NzFormyPrawnej, OsobaPrawna, TabelaZrodlowa, OperZaloz, DataCzasZaloz, Oper, DataCzas)
AS
(
	SELECT   FKObEw.OkresO
			,FKObEw.[SySlow]
			,[SyKth] as SyAnal
			,[NaSkrKth] as NazwaSkr
			,[NaKth1]+' '+[NaKth2]+' '+[NaKth3]+' '+[NaKth4]+' '+[NaKth5]+' '+[NaKth6] as NzPelna
			,XSlKth.[SyKraj]
			,[KodPoczt]
			,[IdPocztaMiejsc]
			,MiastoPoczta.NMiasta AS NzPocztaMiejsc
			,[IdMiejscowosc]
			,Miasto.NMiasta AS NzMiejscowosc
			,[Ulica]
			,[NrDomu]
			,[NrLokalu]
			,[NIP]
			,[Pesel]
			,[Regon]
			,[TypKth] as 'Typ'
			,XSlKth.[SyFormyPraw]
			,XFormyPrawne.Nazwa as [NzFormyPrawnej]
			,XFormyPrawne.OsobaPrawna
			,'XSlKth' as TabelaZrodlowa
			,XSlKth.[OperOtw] as [OperZaloz]
			,XSlKth.[DataOtw] as [DataCzasZaloz]
			,XSlKth.[Oper]
			,XSlKth.[DataCzas]
	FROM XSlKth
	inner join FKObEw on XSlKth.SySlow = FKObEw.SySlow  
	left outer join XFormyPrawne on XSlKth.SyFormyPraw = XFormyPrawne.SyFormyPraw     
	LEFT OUTER JOIN XSlMiast Miasto ON XSlkth.IdMiejscowosc = Miasto.NrMiasta
	LEFT OUTER JOIN XSlMiast MiastoPoczta ON XSlkth.[IdPocztaMiejsc] = MiastoPoczta.NrMiasta
	      
	union SELECT 
			 FKObEw.OkresO
			,FKObEw.[SySlow]
			,convert(varchar(15), [NrEwid]) as SyAnal
			,[NazwaSkr]
			,[Nazwisko]+' '+[Imie1]+' '+[Imie2] as NzPelna
			,[AdStKraj] as [SyKraj]
			,[AdStKod] as [KodPoczt]
			,[AdStNrPoczta] as [IdPocztaMiejsc]
			,MiastoPoczta.NMiasta AS NzPocztaMiejsc
			,[AdStNrMiasta] as [IdMiejscowosc]
			,Miasto.NMiasta AS NzMiejscowosc
			,[AdStUlica] as [Ulica]
			,[AdStNrDomu] as [NrDomu]
			,[AdKNrMiesz] as [NrLokalu]
			,[NIP]
			,[Pesel]
			,'nd.' as [Regon]
			,'C' as 'Typ'
			,'Osoba '+[Plec] as [SyFormyPrawnej]
			,'Osoba - '+[Plec] as [NzFormyPrawnej]
			,'false' as [OsobaPrawna]
			,'XKOP' as TabelaZrodlowa
			,XKOP.[OperZaloz]
			,XKOP.[DataCzas] as [DataCzasZaloz]
			,XKOP.[Oper]
			,XKOP.[DataCzas]
	FROM XKOP
	inner join FKObEw on XKOP.SySlow = FKObEw.SySlow    
	LEFT OUTER JOIN XSlMiast Miasto ON [AdStNrMiasta] = Miasto.NrMiasta
	LEFT OUTER JOIN XSlMiast MiastoPoczta ON [AdStNrPoczta] = MiastoPoczta.NrMiasta
	where [ZgodaNaPrzetw] <> '0' 
	      
	union SELECT 
			 FKObEw.OkresO
			,FKObEw.[SySlow]
			,[SyAnal]
			,[NazwaSkr]
			,[NzPelna]
			,null as [SyKraj]
			,null as [KodPoczt]
			,null as [IdPocztaMiejsc]
			,null as [NzPocztaMiejsc]
			,null as [IdMiejscowosc]
			,null as NzMiejscowosc
			,null as [Ulica]
			,null as [NrDomu]
			,null as [NrLokalu]
			,null as [NIP]
			,null as [Pesel]
			,null as [Regon]
			,SUBSTRING(FKObEw.SySlow,1,1) as 'Typ'
			,null as [SyFormyPrawnej]
			,null as [NzFormyPrawnej]
			,null as [OsobaPrawna]
			,'XSlAnal' as TabelaZrodlowa
			,XSlAnal.[OperZaloz]
			,XSlAnal.[DataCzasZaloz]
			,XSlAnal.[Oper]
			,XSlAnal.[DataCzas]
	FROM XSlAnal
	inner join FKObEw on XSlAnal.SySlow = FKObEw.SySlow 
	where SUBSTRING(FKObEw.SySlow,1,1)='I'   
	      
	union SELECT 
			 FKObEw.OkresO
			,'XUS' as SySlow
			,[NrUS]  as SyAnal
			,[NazwaSkr]
			,[NzUS1]+' '+[NzUS2] as NzPelna
			,'PL' as [SyKraj]
			,[KodPoczt]
			,XSlUS.[NrMiasta] as [IdPocztaMiejsc]    
			,MiastoPoczta.NMiasta AS NzPocztaMiejsc
			,XSlUS.[NrMiasta] as [IdMiejscowosc]
			,Miasto.NMiasta AS NzMiejscowosc
			,[Ulica]
			,[NrDomu]
			,[NrMieszk] as [NrLokalu]
			,null as [NIP]
			,null as [Pesel]
			,null as [Regon]
			,'U' as 'Typ'
			,'US' as [SyFormyPrawnej]
			,'Urząd Skarbowy' as [NzFormyPrawnej]
			,null as [OsobaPrawna]
			,'XSlUS' as TabelaZrodlowa
			,null as [OperZaloz]
			,null as [DataCzasZaloz]
			,XSlUS.[Oper]
			,XSlUS.[DataCzas]
	FROM FKObEw  
	full join XSlUS on SySlow = 'XUS'  
	LEFT OUTER JOIN XSlMiast Miasto ON XSlUS.[NrMiasta] = Miasto.NrMiasta
	LEFT OUTER JOIN XSlMiast MiastoPoczta ON XSlUS.[NrMiasta] = MiastoPoczta.NrMiasta
	where SySlow='XUS'
)            ";
            // If this CREATE fails, the view dropped in the previous batch stays dropped, because
            // the two ran in separate transactions.
            try {
                baza.OtworzPolaczenie();
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
                baza.ZamknijPolaczenie();
            }
            catch(Exception e) {
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
                ostatniKomunikat = "FKViewObiektyRozrachunkowe: " + e.ToString();
                if(pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            splash.Hide();
            //zdejmij tryb pracy jednoosobowy
            if(!analBazy.DajSingleMode(false)) return false;

            return true;
        }

        /// <summary>
        /// Creates the HBPozycjePrzelewu table, whose rows hang off HBDyspozycjePrzelewu through a
        /// cascading foreign key.
        /// </summary>
        private bool Wersja3_21() {
            splash.Napis = "Zmieniam struktury do wersji 3.21";
            if(pokazujKomunikaty)
                if(pokazujKomunikaty) splash.Show();

            //ustaw tryb pracy jednoosobowy
            if(!analBazy.DajSingleMode(true)) return false;

            ArrayList listaPol = new ArrayList();
            ArrayList listaPolP = new ArrayList();

            listaPol.Clear();
            

            // The primary key has ten columns, and OkresOFK is stored but not part of it. The
            // foreign key on (OkresO, System, NrPrzelewu) cascades, so deleting or renumbering a
            // row in HBDyspozycjePrzelewu does the same to its rows here. HBDyspozycjePrzelewu
            // must already exist with that key for the batch to succeed.
            string zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('HBPozycjePrzelewu') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table HBPozycjePrzelewu(
                OkresO smallint not null,
                System varchar(10) not null,
                NrPrzelewu int not null,
                OkresOFK smallint not null,
                RokFK smallint not null,
                MiesFK smallint not null,
                DowodNr varchar(15) not null,
                NrPozycjiKs smallint not null,
                NrDekretu smallint not null,
                ZStrony varchar(2) not null,
                NrPozycjiRozr smallint not null,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE HBPozycjePrzelewu
                    ADD CONSTRAINT HBPozycjePrzelewu_PK PRIMARY KEY CLUSTERED 
                    (OkresO, System, NrPrzelewu, RokFK, MiesFK, DowodNr, NrPozycjiKs, NrDekretu, ZStrony, NrPozycjiRozr)
            alter table HBPozycjePrzelewu
                add constraint HBDyspozycjePrzelewu_HBPozycjePrzelewu_FK1 foreign key 
                    (OkresO, System, NrPrzelewu)
                references HBDyspozycjePrzelewu
                    (OkresO, System, NrPrzelewu)
                    on update cascade on delete cascade
            end
            ";
            // Unlike the batches in Wersja3_17 and Wersja3_20, only a transaction is opened and
            // closed here; OtworzPolaczenie and ZamknijPolaczenie are not called.
            try {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch(Exception e) {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "HBPozycjePrzelewu: " + e.ToString();
                if(pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            splash.Hide();
            //zdejmij tryb pracy jednoosobowy
            if(!analBazy.DajSingleMode(false)) return false;

            return true;
        }

        /// <summary>
        /// Drops and recreates FKViewObiektyRozrachunkowe once more, changing how its XSlAnal
        /// branch joins FKObEw.
        /// </summary>
        private bool Wersja3_22() {
            splash.Napis = "Zmieniam struktury do wersji 3.22";
            if(pokazujKomunikaty)
                if(pokazujKomunikaty) splash.Show();

            //ustaw tryb pracy jednoosobowy
            if(!analBazy.DajSingleMode(true)) return false;

            ArrayList listaPol = new ArrayList();
            ArrayList listaPolP = new ArrayList();

            //ALTER VIEW :
            listaPol.Clear();

            string zapytanie = @"            
if exists 
   (select * from dbo.sysobjects where id = object_id('FKViewObiektyRozrachunkowe') )
   begin
	drop view FKViewObiektyRozrachunkowe
   end
            ";
            // The DROP again runs as its own batch, for the same CREATE VIEW rule, and uses a
            // distinct "Drop" message prefix so a failure here can be told apart from a failure in
            // the CREATE step.
            try {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch(Exception e) {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "FKViewObiektyRozrachunkowe Drop: " + e.ToString();
                if(pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            //ALTER VIEW :
            zapytanie = @"
            CREATE VIEW FKViewObiektyRozrachunkowe (OkresO, SySlow, SyAnal, NazwaSkr, NzPelna, SyKraj, KodPoczt, IdPocztaMiejsc, NzPocztaMiejsc, IdMiejsowosc, NzMiejscowosc, Ulica, NrDomu, NrLokalu, NIP, Pesel, Regon, TypKth, SyFormyPrawnej, NzFormyPrawnej, OsobaPrawna, TabelaZrodlowa, OperZaloz, DataCzasZaloz, Oper, DataCzas)
AS
(
	SELECT   FKObEw.OkresO
			,FKObEw.[SySlow]
			,[SyKth] as SyAnal
			,[NaSkrKth] as NazwaSkr
			,[NaKth1]+' '+[NaKth2]+' '+[NaKth3]+' '+[NaKth4]+' '+[NaKth5]+' '+[NaKth6] as NzPelna
			,XSlKth.[SyKraj]
			,[KodPoczt]
			,[IdPocztaMiejsc]
			,MiastoPoczta.NMiasta AS NzPocztaMiejsc
			,[IdMiejscowosc]
			,Miasto.NMiasta AS NzMiejscowosc
			,[Ulica]
			,[NrDomu]
			,[NrLokalu]
			,[NIP]
			,[Pesel]
			,[Regon]
			,[TypKth] as 'Typ'
			,XSlKth.[SyFormyPraw]
			,XFormyPrawne.Nazwa as [NzFormyPrawnej]
			,XFormyPrawne.OsobaPrawna
			,'XSlKth' as TabelaZrodlowa
			,XSlKth.[OperOtw] as [OperZaloz]
			,XSlKth.[DataOtw] as [DataCzasZaloz]
			,XSlKth.[Oper]
			,XSlKth.[DataCzas]
	FROM XSlKth
	inner join FKObEw on XSlKth.SySlow = FKObEw.SySlow  
	left outer join XFormyPrawne on XSlKth.SyFormyPraw = XFormyPrawne.SyFormyPraw     
	LEFT OUTER JOIN XSlMiast Miasto ON XSlkth.IdMiejscowosc = Miasto.NrMiasta
	LEFT OUTER JOIN XSlMiast MiastoPoczta ON XSlkth.[IdPocztaMiejsc] = MiastoPoczta.NrMiasta
	      
	union SELECT 
			 FKObEw.OkresO
			,FKObEw.[SySlow]
			,convert(varchar(15), [NrEwid]) as SyAnal
			,[NazwaSkr]
			,[Nazwisko]+' '+[Imie1]+' '+[Imie2] as NzPelna
			,[AdStKraj] as [SyKraj]
			,[AdStKod] as [KodPoczt]
			,[AdStNrPoczta] as [IdPocztaMiejsc]
			,MiastoPoczta.NMiasta AS NzPocztaMiejsc
			,[AdStNrMiasta] as [IdMiejscowosc]
			,Miasto.NMiasta AS NzMiejscowosc
			,[AdStUlica] as [Ulica]
			,[AdStNrDomu] as [NrDomu]
			,[AdKNrMiesz] as [NrLokalu]
			,[NIP]
			,[Pesel]
			,'nd.' as [Regon]
			,'C' as 'Typ'
			,'Osoba '+[Plec] as [SyFormyPrawnej]
			,'Osoba - '+[Plec] as [NzFormyPrawnej]
			,'false' as [OsobaPrawna]
			,'XKOP' as TabelaZrodlowa
			,XKOP.[OperZaloz]
			,XKOP.[DataCzas] as [DataCzasZaloz]
			,XKOP.[Oper]
			,XKOP.[DataCzas]
	FROM XKOP
	inner join FKObEw on XKOP.SySlow = FKObEw.SySlow    
	LEFT OUTER JOIN XSlMiast Miasto ON [AdStNrMiasta] = Miasto.NrMiasta
	LEFT OUTER JOIN XSlMiast MiastoPoczta ON [AdStNrPoczta] = MiastoPoczta.NrMiasta
	where [ZgodaNaPrzetw] <> '0' 
	      
	union SELECT 
			 FKObEw.OkresO
			,FKObEw.[SySlow]
			,[SyAnal]
			,[NazwaSkr]
			,[NzPelna]
			,null as [SyKraj]
			,null as [KodPoczt]
			,null as [IdPocztaMiejsc]
			,null as [NzPocztaMiejsc]
			,null as [IdMiejscowosc]
			,null as NzMiejscowosc
			,null as [Ulica]
			,null as [NrDomu]
			,null as [NrLokalu]
			,null as [NIP]
			,null as [Pesel]
			,null as [Regon]
			,SUBSTRING(FKObEw.SySlow,1,1) as 'Typ'
			,null as [SyFormyPrawnej]
			,null as [NzFormyPrawnej]
			,null as [OsobaPrawna]
			,'XSlAnal' as TabelaZrodlowa
			,XSlAnal.[OperZaloz]
			,XSlAnal.[DataCzasZaloz]
			,XSlAnal.[Oper]
			,XSlAnal.[DataCzas]
	FROM XSlAnal
	inner join FKObEw on XSlAnal.OkresO = FKObEw.OkresO AND XSlAnal.SySlow = FKObEw.SySlow 
	where SUBSTRING(FKObEw.SySlow,1,1)='I'   
	      
	union SELECT 
			 FKObEw.OkresO
			,'XUS' as SySlow
			,[NrUS]  as SyAnal
			,[NazwaSkr]
			,[NzUS1]+' '+[NzUS2] as NzPelna
			,'PL' as [SyKraj]
			,[KodPoczt]
			,XSlUS.[NrMiasta] as [IdPocztaMiejsc]    
			,MiastoPoczta.NMiasta AS NzPocztaMiejsc
			,XSlUS.[NrMiasta] as [IdMiejscowosc]
			,Miasto.NMiasta AS NzMiejscowosc
			,[Ulica]
			,[NrDomu]
			,[NrMieszk] as [NrLokalu]
			,null as [NIP]
			,null as [Pesel]
			,null as [Regon]
			,'U' as 'Typ'
			,'US' as [SyFormyPrawnej]
			,'Urząd Skarbowy' as [NzFormyPrawnej]
			,null as [OsobaPrawna]
			,'XSlUS' as TabelaZrodlowa
			,null as [OperZaloz]
			,null as [DataCzasZaloz]
			,XSlUS.[Oper]
			,XSlUS.[DataCzas]
	FROM FKObEw  
	full join XSlUS on SySlow = 'XUS'  
	LEFT OUTER JOIN XSlMiast Miasto ON XSlUS.[NrMiasta] = Miasto.NrMiasta
	LEFT OUTER JOIN XSlMiast MiastoPoczta ON XSlUS.[NrMiasta] = MiastoPoczta.NrMiasta
	where SySlow='XUS'
)            ";
            // The only change from the Wersja3_20 definition is that XSlAnal rows now also match
            // FKObEw on OkresO. Example: if FKObEw holds SySlow 'I1' for OkresO 1 and 2 and
            // XSlAnal holds one 'I1' row for OkresO 1, the old view gave two rows and this one
            // gives one.
            try {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch(Exception e) {
                // On failure the view stays dropped, because the DROP was already committed, and
                // the method returns false.
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "FKViewObiektyRozrachunkowe: " + e.ToString();
                if(pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            splash.Hide();
            //zdejmij tryb pracy jednoosobowy
            if(!analBazy.DajSingleMode(false)) return false;

            return true;
        }

        /// <summary>
        /// Extends the primary key of KPKOPKursBHP with KodKursu and adds a column to
        /// KPSlWarSzczeg_StanowSl.
        /// </summary>
        private bool Wersja3_23() {
            splash.Napis = "Zmieniam struktury do wersji 3.23";
            if(pokazujKomunikaty)
                if(pokazujKomunikaty) splash.Show();

            //ustaw tryb pracy jednoosobowy
            if(!analBazy.DajSingleMode(true)) return false;

            ArrayList listaPol = new ArrayList();
            ArrayList listaPolP = new ArrayList();

            //KPKOPKursBHP dodajemy pole KodKursu
            listaPol.Clear();
            // listaPol is replaced by the key column names that DajPKTabeli returns for the table.
            listaPol = analBazy.DajPKTabeli("KPKOPKursBHP");
            // Checking membership first makes this step skip on a rerun; otherwise the new key
            // becomes the old columns followed by KodKursu.
            if(!listaPol.Contains("KodKursu")) {
                listaPol.Add("KodKursu");
                if(!analBazy.ZmienPKTabeli("KPKOPKursBHP", listaPol)) return false;
            }

            //KPSlWarSzczeg_StanowSl dodajemy pole MetodaObliczDni
            listaPol.Clear();
            // Clear empties the list of key names returned above so the same variable can carry
            // the single column definition passed to DodajPolaDoTabeli.
            listaPol.Add(new DefPolTabeli(7, "MetodaObliczDni", "char", 1, 0, 0, "'S'", false, "'S'"));
            if(!analBazy.DodajPolaDoTabeli("KPSlWarSzczeg_StanowSl", listaPol)) return false;

            splash.Hide();
            //zdejmij tryb pracy jednoosobowy
            if(!analBazy.DajSingleMode(false)) return false;

            return true;
        }
    }
}
