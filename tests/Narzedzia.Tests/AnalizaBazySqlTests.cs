/*
 * Exercises AnalizaBazySql and DaneInstalacyjne.SprawdzLOGi against a SerwerTestowy created anew
 * for each test, because xUnit builds a fresh class instance per test. Each test registers canned
 * answers or errors with WczytajOdpowiedzi, DodajOdpowiedz or DodajBlad. It then runs one schema
 * change, log check, backup, restore or procedure upgrade. Finally it inspects the recorded
 * statements through Zawierajace and Zapisy: their text order, parameter values and transaction
 * outcome, plus the static ostatniKomunikat. The constructor resets the static message fields
 * first, since statics outlive each test instance.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Infra.Narzedzia;
using Xunit;

namespace Narzedzia.Tests
{
    // Zmiany struktury tabel, dziennik zmian (_LOG), kopia zapasowa i odtwarzanie bazy.
    public class AnalizaBazySqlTests : IDisposable
    {
        private readonly SerwerTestowy s = new SerwerTestowy();
        private readonly AnalizaBazySql analiza;

        public AnalizaBazySqlTests()
        {
            // Static fields persist across tests, so they are reset here; without clearing
            // ostatniKomunikat, the check for an empty message in the procedure test could see
            // text left by an earlier failing test.
            AnalizaBazySql.pokazujKomunikaty = false;
            AnalizaBazySql.ostatniKomunikat = "";
            analiza = new AnalizaBazySql(s.Baza);
        }

        public void Dispose()
        {
            s.Dispose();
        }

        private void TabelaXKOP()
        {
            // The answer file is read from the test assembly's output folder, so Dane/XKOP.txt
            // must be present there at run time.
            s.Serwer.WczytajOdpowiedzi(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Dane", "XKOP.txt"));
        }

        /// <summary>
        /// Asserts that the fragments occur in the given order, using ordinal search. Each search
        /// starts one character after the previous match's start, so a missing fragment (IndexOf
        /// gives -1) or an earlier occurrence fails. Example: "abcab" with "ab","c" finds 0, then
        /// 2.
        /// </summary>
        private static void PoKolei(string tekst, params string[] fragmenty)
        {
            int poz = -1;
            foreach (string f in fragmenty)
            {
                int nast = tekst.IndexOf(f, poz + 1, StringComparison.Ordinal);
                Assert.True(nast > poz, "brak po kolei: " + f + "\n" + tekst);
                poz = nast;
            }
        }

        [Fact]
        public void DodajPolaDoTabeli_KluczeZdjetePrzedIOdtworzonePo_DziennikTakze()
        {
            TabelaXKOP();

            // The "''" argument shows up as the column default and the CONVERT expression as the
            // fill value in the expected script below.
            Assert.True(analiza.DodajPolaDoTabeli("XKOP", new ArrayList { new DefPolTabeli(7, "NrAkt", "varchar", 10, 0, 0, "''", false, "CONVERT(varchar(10),NrEwid)") }));

            // Single proves the whole change is sent as one batch containing exactly one "begin
            // tran".
            string skrypt = s.Zawierajace("begin tran").Single().Tekst;
            // Foreign keys on both sides and the primary key are dropped before the column is
            // added, then restored. The _LOG table gets the same column, as nullable, with its key
            // rebuilt. The outcome rests on the accumulated @e.
            PoKolei(skrypt,
                "begin tran",
                "alter table XKOP drop constraint XSlUS_XKOP_FK1",
                "alter table KPKOP drop constraint XKOP_KPKOP_FK1",
                "alter table XKOP drop constraint XKOP_PK",
                "alter table XKOP add NrAkt varchar(10) null default '' with values",
                "exec('update XKOP set NrAkt = CONVERT(varchar(10),NrEwid)')",
                "exec('alter table XKOP alter column NrAkt varchar(10) not null')",
                "alter table XKOP add constraint XKOP_PK primary key (NrEwid, SySlow)",
                "alter table XKOP add constraint XSlUS_XKOP_FK1 foreign key (NrUS)\n\treferences XSlUS (NrUS) on update NO ACTION on delete NO ACTION",
                "alter table KPKOP add constraint XKOP_KPKOP_FK1 foreign key (NrEwid, SySlow)\n\treferences XKOP (NrEwid, SySlow) on update CASCADE on delete NO ACTION",
                "alter table XKOP_LOG drop constraint XKOP_LOG_PK",
                "alter table XKOP_LOG add NrAkt varchar(10) null",
                "alter table XKOP_LOG add constraint XKOP_LOG_PK primary key (NrEwid, SySlow, Oper, DataCzas, Akcja, LogId)",
                "if @e > 0\n\trollback tran\nelse\n\tcommit tran");
            // The trigger drop must precede the script and its re-creation follow it; FindIndex
            // returning -1 for any of the three breaks the chained comparison.
            int usuniety = s.Zapisy.FindIndex(z => z.Tekst.Contains("drop trigger XKOP_LOG_TRG"));
            int utworzony = s.Zapisy.FindIndex(z => z.Tekst.StartsWith("create trigger XKOP_LOG_TRG on XKOP"));
            int zmiana = s.Zapisy.FindIndex(z => z.Tekst == skrypt);
            Assert.True(0 <= usuniety && usuniety < zmiana && zmiana < utworzony);
        }

        [Fact]
        public void NieudanyKawalek_WycofujeCalySkrypt_BezNowegoWyzwalacza()
        {
            TabelaXKOP();
            // Any recorded statement containing "begin tran" fails with this message, so the whole
            // script is rejected.
            s.Serwer.DodajBlad("begin tran", "Cannot alter column");

            Assert.False(analiza.ZmienDefPol("XKOP", new ArrayList { new DefPolTabeli(3, "Nazwisko", "varchar", 80, 0, 0, "", false, "''") }));

            // The error is reported with the table name and a colon as prefix.
            Assert.StartsWith("XKOP:Cannot alter column", AnalizaBazySql.ostatniKomunikat);
            string skrypt = s.Zawierajace("begin tran").Single().Tekst;
            // Nulls are filled with the new default before the column becomes not null, and every
            // step adds @@error into @e so the final check can roll back.
            PoKolei(skrypt, "update XKOP set Nazwisko = '' where Nazwisko is null\nselect @e=@e+@@error",
                "alter table XKOP alter column Nazwisko varchar(80) not null\nselect @e=@e+@@error",
                "if @e > 0\n\trollback tran");
            // After a failed script the log trigger is not recreated.
            Assert.Empty(s.Zawierajace("create trigger"));
        }

        [Fact]
        public void UsunPolaTabeli_ZdejmujeKazdaWartoscDomyslnaTabeli()
        {
            TabelaXKOP();
            // Two default constraints come back, one for a column not being removed, so the test
            // shows every DF__XKOP_ default is dropped, not only the removed column's.
            s.Serwer.DodajOdpowiedz("='XKOP' and object_name(object_id) like 'DF__XKOP_%'", "name varchar", "DF__XKOP__Nazwis__1A2B", "DF__XKOP__NrUS__3C4D");

            Assert.True(analiza.UsunPolaTabeli("XKOP", new ArrayList { new DefPolTabeli(3, "Nazwisko", "varchar", 50, 0, 0, "", false) }));

            Assert.NotEmpty(s.Zawierajace("alter table XKOP drop constraint DF__XKOP__Nazwis__1A2B"));
            Assert.NotEmpty(s.Zawierajace("alter table XKOP drop constraint DF__XKOP__NrUS__3C4D"));
        }

        [Fact]
        public void ZmianaNazwyKolumnyKlucza_PrzechodziNaTabeleLOG_TabeleWskazujaceZachowujaSwojeKolumny()
        {
            TabelaXKOP();

            Assert.True(analiza.ZmienNazweKolumny("XKOP", "NrEwid", "NrEwidencyjny"));

            // KPKOP keeps its own column name NrEwid but now references the renamed key; the
            // XKOP_LOG column is renamed too, between dropping and re-adding its key.
            PoKolei(s.Zawierajace("begin tran").Single().Tekst,
                "exec sp_rename 'XKOP.NrEwid', 'NrEwidencyjny', 'COLUMN'",
                "alter table XKOP add constraint XKOP_PK primary key (NrEwidencyjny, SySlow)",
                "alter table KPKOP add constraint XKOP_KPKOP_FK1 foreign key (NrEwid, SySlow)\n\treferences XKOP (NrEwidencyjny, SySlow)",
                "alter table XKOP_LOG drop constraint XKOP_LOG_PK",
                "exec sp_rename 'XKOP_LOG.NrEwid', 'NrEwidencyjny', 'COLUMN'",
                "alter table XKOP_LOG add constraint XKOP_LOG_PK primary key (NrEwidencyjny, SySlow, Oper, DataCzas, Akcja, LogId)");
        }

        [Fact]
        public void SprawdzLOGi_TworzyDziennikIWyzwalacz_TylkoGdyGoBrak()
        {
            // KPKOP has no _LOG table in this list while XKOP does, so only KPKOP_LOG should be
            // created.
            s.Serwer.DodajOdpowiedz("INFORMATION_SCHEMA.TABLES", "TABLE_NAME varchar", "KPKOP", "XKOP", "XKOP_LOG");
            // The image column Zdjecie is absent from the expected log table below, so such
            // columns are left out of the log.
            s.Serwer.DodajOdpowiedz("INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'KPKOP'",
                SerwerTestowy.KolumnyDefinicjiPol,
                "1 | NrEwid | int | NULL | 10 | 0 | NULL | NO | 0",
                "2 | ImieOjca | varchar | 15 | NULL | NULL | NULL | YES | 0",
                "3 | Zdjecie | image | 2147483647 | NULL | NULL | NULL | YES | 0",
                "4 | Oper | varchar | 10 | NULL | NULL | NULL | NO | 0",
                "5 | DataCzas | datetime | NULL | NULL | NULL | NULL | NO | 0");
            // NrEwid is the only key column, so the log key becomes NrEwid followed by Oper,
            // DataCzas, Akcja and LogId.
            s.Serwer.DodajOdpowiedz("TABLE_NAME = 'KPKOP' and CONSTRAINT_NAME IN", "COLUMN_NAME varchar", "NrEwid");

            DaneInstalacyjne.SprawdzLOGi(s.Baza);

            Assert.Equal("create table KPKOP_LOG (\n\tNrEwid int not null,\n\tImieOjca varchar(15) null,\n\tOper varchar(10) not null,\n\tDataCzas datetime not null,\n" +
                         "\tAkcja char(1) not null,\n\tLogId int identity(1,1) not null)\n" +
                         "alter table KPKOP_LOG add constraint KPKOP_LOG_PK primary key (NrEwid, Oper, DataCzas, Akcja, LogId)\n",
                         s.Zawierajace("create table KPKOP_LOG").Single().Tekst);
            string wyzwalacz = s.Zawierajace("create trigger KPKOP_LOG_TRG").Single().Tekst;
            // Deleted rows are logged with action 'D' and inserted rows with 'U'.
            Assert.Contains("insert into KPKOP_LOG (NrEwid, ImieOjca, Oper, DataCzas, Akcja) select NrEwid, ImieOjca, Oper, DataCzas, 'D' from deleted", wyzwalacz);
            Assert.Contains("'U' from inserted", wyzwalacz);
            Assert.Empty(s.Zawierajace("create table XKOP_LOG"));
            Assert.Single(s.Zawierajace("create table XMedia_LOG"));
        }

        [Fact]
        public void KopiaZapasowa_ZdalnaZapisujePlikZKolumnyWyniku_LokalnaNaSerwerze()
        {
            string plik = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".bak");
            // 250 distinct bytes, returned by the canned answer as one hex string in a varbinary
            // column.
            byte[] kopia = Enumerable.Range(0, 250).Select(i => (byte)i).ToArray();
            s.Serwer.DodajOdpowiedz("SELECT BulkColumn FROM OPENROWSET", "BulkColumn varbinary", BitConverter.ToString(kopia).Replace("-", ""));
            // A longer 700-byte file exists beforehand; equality with the 250 bytes proves it is
            // fully overwritten, not patched.
            File.WriteAllBytes(plik, new byte[700]);

            // With the last argument false the bytes come back through the OPENROWSET query and
            // are written to the local file; with true the server backs up directly to the path
            // passed as @1.
            Assert.True(analiza.BackupDataBase("Infra", plik, false, false));
            Assert.True(analiza.BackupDataBase("Infra", "D:\\kopie\\Infra.bak", false, true));

            Assert.Equal(kopia, File.ReadAllBytes(plik));
            File.Delete(plik);
            Assert.Equal(new object[] { "Infra", "D:\\kopie\\Infra.bak" }, s.Zawierajace("backup database @0 to disk = @1").Last().Wartosci());
            Assert.Single(s.Zawierajace("CREATE TABLE _Tymczasowa (Plik image)"));
        }

        /// <summary>SQL.TXT w katalogu bieżącym, procedury zapisane w bazie pod numerem 2.</summary>
        private bool ZmienWersjeProc(int wersjaDo)
        {
            // The current directory is process-wide, so it is saved and restored in finally;
            // otherwise later tests would run in a deleted folder.
            string katalog = Environment.CurrentDirectory, tmp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(tmp);
            // Sections are marked by -->>WERSJA<<n and statements are separated by go; version 3
            // holds two procedures.
            File.WriteAllText(Path.Combine(tmp, "SQL.TXT"), "--Release 5\n-->>WERSJA<<1\ncreate procedure P1 as select 1\ngo\n-->>WERSJA<<2\ncreate procedure P2 as select 2\ngo\n" +
                "-->>WERSJA<<3\ncreate procedure P3 as select 3\ngo\ncreate procedure P3b as select 3\ngo\n-->>WERSJA<<4\ncreate procedure P4 as select 4\ngo\n" +
                "-->>WERSJA<<5\ncreate procedure P5 as select 5\ngo\n");
            s.XWersjaDbZModulDll();
            // The stored PROC version is 2, so only sections above 2 and up to the target are
            // applied.
            s.Serwer.DodajOdpowiedz("where ModulDll='PROC'", "ModulDll varchar, Numer1 smallint", "PROC | 2");
            Environment.CurrentDirectory = tmp;
            try
            {
                return analiza.ZmienWersjeProc(wersjaDo);
            }
            finally
            {
                Environment.CurrentDirectory = katalog;
                Directory.Delete(tmp, true);
            }
        }

        [Fact]
        public void ProceduryZSQLTXT_WersjePowyzejZapisanejDoDocelowej_WJednejTransakcji()
        {
            // Target 4 with stored 2 runs sections 3 and 4: P3, P3b, P4; P1, P2 and P5 are
            // skipped.
            Assert.True(ZmienWersjeProc(4));

            Assert.Equal(new[] { "create procedure P3 as select 3", "create procedure P3b as select 3", "create procedure P4 as select 4" },
                s.Zawierajace("create procedure").Select(z => z.Tekst.Trim()).ToArray());
            // The new version 4 is sent as a short, matching the smallint Numer1 column.
            Assert.Equal((short)4, s.Zawierajace("UPDATE XWersjaDB SET Numer1=@0").Single().Wartosci()[0]);
            Assert.All(s.Zawierajace("create procedure").Concat(s.Zawierajace("UPDATE XWersjaDB")), z => Assert.Equal("zatwierdzona", z.Transakcja));
            Assert.Equal("", AnalizaBazySql.ostatniKomunikat);
        }

        [Fact]
        public void ProceduryZSQLTXT_OdrzuconyKawalek_WycofujeWszystko()
        {
            // Failing P4 must also undo P3 and P3b from the same transaction, and the version row
            // is never updated.
            s.Serwer.DodajBlad("create procedure P4", "Incorrect syntax");

            Assert.False(ZmienWersjeProc(4));
            Assert.Contains("Incorrect syntax", AnalizaBazySql.ostatniKomunikat);
            Assert.Empty(s.Zawierajace("UPDATE XWersjaDB"));
            Assert.All(s.Zawierajace("create procedure"), z => Assert.Equal("wycofana", z.Transakcja));
        }

        [Fact]
        public void OdtworzenieBazy_PlikiZKopiiNaMiejscePlikowBazy()
        {
            // The log file is listed before the data file, so the parameters below show names are
            // matched by type D or L, not by list position.
            s.Serwer.DodajOdpowiedz("restore filelistonly", "LogicalName nvarchar, Type char", "Infra_log | L", "Infra | D");
            s.Serwer.DodajOdpowiedz("physical_name from sys.database_files where type = 0", "physical_name nvarchar", "C:\\dane\\Infra.mdf");
            s.Serwer.DodajOdpowiedz("physical_name from sys.database_files where type = 1", "physical_name nvarchar", "C:\\dane\\Infra_log.ldf");

            Assert.True(analiza.RestoreDataBase("Infra", "D:\\kopie\\Infra.bak", false));

            Assert.Equal(new object[] { "Infra", "D:\\kopie\\Infra.bak", "Infra", "C:\\dane\\Infra.mdf", "Infra_log", "C:\\dane\\Infra_log.ldf" },
                s.Zawierajace("restore database @0").Single().Wartosci());
        }
    }
}
