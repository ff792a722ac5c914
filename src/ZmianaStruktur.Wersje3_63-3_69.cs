/*
 * Upgrades an SQL Server database schema in steps, with one private method for each structure
 * version from 3.63 to 3.69. Each method returns true only when all its steps succeed. Every
 * method uses the same frame: set the splash caption, show it only when pokazujKomunikaty is set,
 * switch analBazy into single mode, apply the changes, hide the splash and leave single mode. New
 * tables come from guarded T-SQL batches that baza runs in transactions, while column, key and
 * foreign-key changes go through analBazy helpers that return a bool. Versions build on each
 * other: 3.64 widens columns that 3.63 creates, 3.65 needs FAWykCen before FAPozCen, and 3.68
 * drops and rebuilds the import tables from 3.67.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using Infra.Bazy;
using Infra.Formy;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Creates FAKorNag and then FAKorPoz, each only if it is missing. This order is required
        /// because FAKorPoz's foreign key references FAKorNag. FAKorNag's own foreign key needs
        /// FAFaktNag to exist when its batch runs.
        /// </summary>
        private bool Wersja3_63()
        {
            // The caption is set even when the splash stays hidden, and Hide is called at the end
            // either way, so the frame does not depend on pokazujKomunikaty.
            splash.Napis = "Zmieniam struktury do wersji 3.63";
            if (pokazujKomunikaty) splash.Show();
            // If entering single mode fails, the method stops before any SQL is sent.
            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList tabSql = new ArrayList();
            ArrayList pl = new ArrayList();

            // The sysobjects/OBJECTPROPERTY guard turns the batch into a no-op when a user table
            // named FAKorNag already exists. Running this version again therefore leaves an
            // existing table, its columns and its constraints as they are. The primary key and the
            // four-column foreign key to FAFaktNag are added only in the same pass that creates
            // the table. Cascading update and delete mean that changing or deleting a FAFaktNag
            // row carries through to the FAKorNag rows that match its four key columns.
            string instrukcja = @"
                    if not exists 
                    (select * from dbo.sysobjects where id = object_id('FAKorNag') 
                    and OBJECTPROPERTY(id,'IsUserTable') = 1)
                    begin
                        create table FAKorNag( 
                        RejestrKorekt varchar(8) not null, 
                        NrKorekty int not null, 
                        RokKorekty int not null, 
                        MiesiacKorekty int not null, 
                        FormatNumeruKorekty varchar(10) not null, 
                        ZnakRozdzielajacy varchar(1) not null, 
                        RejestrFaktur varchar(8) not null, 
                        NrFaktury int not null, 
                        RokSprzedazy int not null, 
                        MiesiacSprzedazy int not null, 
                        DataKorekty datetime not null, 
                        SposobZaplaty varchar(2) not null, 
                        NazwaSposobuZaplaty varchar(30) not null, 
                        TypZaplaty varchar(1) not null, 
                        TerminZaplaty datetime null, 
                        WystawilUpowazniony varchar(30) not null, 
                        Wydrukowano bit not null, 
                        PrzyczynaKorekty varchar(128) not null, 
                        PrzetranDoFK bit not null, 
                        PlatnikSySlow varchar(3) not null, 
                        PlatnikSyKth varchar(15) not null, 
                        PlatnikTypKth char(1) not null, 
                        PlatnikSyKraj varchar(2) not null, 
                        PlatnikNaSkrKth varchar(35) not null, 
                        PlatnikNaKth1 varchar(35) not null, 
                        PlatnikNaKth2 varchar(35) not null, 
                        PlatnikNaKth3 varchar(35) not null, 
                        PlatnikNaKth4 varchar(35) not null, 
                        PlatnikNaKth5 nvarchar(35) not null, 
                        PlatnikNaKth6 nvarchar(35) not null, 
                        PlatnikKodPoczt varchar(15) not null, 
                        PlatnikPoczta varchar(35) not null, 
                        PlatnikMiejscowosc varchar(35) not null, 
                        PlatnikUlica varchar(50) not null, 
                        PlatnikNrDomu varchar(10) not null, 
                        PlatnikNrLokalu varchar(10) not null, 
                        PlatnikNIP varchar(20) not null, 

                        Oper varchar(10) not null, 
                        DataCzas datetime not null)

                        ALTER TABLE FAKorNag ADD CONSTRAINT PK_FAKorNag PRIMARY KEY CLUSTERED (RejestrKorekt, NrKorekty, RokKorekty, MiesiacKorekty)
                        alter table FAKorNag
                            add constraint FAFaktNag_FAKorNag_FK1 foreign key 
                                (RejestrFaktur, NrFaktury, RokSprzedazy, MiesiacSprzedazy)
                            references FAFaktNag
                                (RejestrFaktur, NrFaktury, RokSprzedazy, MiesiacSprzedazy)
                                on update cascade on delete cascade
                    END
            ";

            // Each batch runs in a transaction of its own. The success path passes true to
            // ZamknijTransakcje, and any exception from opening the transaction or from the batch
            // passes false.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(instrukcja);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                // Exception.ToString includes the exception type, message and stack trace, and the
                // table-name prefix shows which batch failed. The text is kept in ostatniKomunikat
                // even when no message box is shown.
                ostatniKomunikat = "FAKorNag: " + e.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // FAKorPoz keys each line by its header's four key columns plus Lp. For example, lines
            // with Lp 1 and 2 under the same header share RejestrKorekt, NrKorekty, RokKorekty and
            // MiesiacKorekty and differ only in Lp. The cascade chains with FAKorNag's, so
            // deleting a FAFaktNag row removes its FAKorNag rows and, through them, their FAKorPoz
            // rows. KodCennika and KodPozycjiCennikowej start as varchar(8) here and are widened
            // in 3.64.
            instrukcja = @"
                if not exists 
                (select * from dbo.sysobjects where id = object_id('FAKorPoz') 
                and OBJECTPROPERTY(id,'IsUserTable') = 1)
                begin
                    create table FAKorPoz( 
                        RejestrKorekt varchar(8) not null, 
                        NrKorekty int not null, 
                        RokKorekty int not null, 
                        MiesiacKorekty int not null, 
                        Lp int not null, 
                        KodCennika varchar(8) not null, 
                        NazwaCennika varchar(30) not null, 
                        KodPozycjiCennikowej varchar(8) not null, 
                        NazwaPozycji1 varchar(100) not null, 
                        NazwaPozycji2 varchar(100) not null, 
                        NazwaPozycji3 varchar(100) not null, 
                        NazwaPozycji4 varchar(100) not null, 
                        NazwaPozycji5 varchar(100) not null, 
                        JednostkaMiary varchar(10) not null, 
                        Ilosc decimal(13,3) not null, 
                        Cena decimal(14,5) not null, 
                        NettoWartosc decimal(14,2) not null, 
                        VatProcent decimal(4,1) not null, 
                        VatWartosc decimal(14,2) not null, 
                        SWW varchar(20) not null, 
                        SyZak int not null, 
                        SyMag int not null, 
                        SyMat varchar(20) not null, 
                        WyrCen int not null, 
                        Oper varchar(10) not null, 
                        DataCzas datetime not null)

                    alter table FAKorPoz
                        add constraint FAKorPoz_PK primary key clustered 
                            (RejestrKorekt, NrKorekty, RokKorekty, MiesiacKorekty, Lp)
                    alter table FAKorPoz
                        add constraint FAKorNag_FAKorPoz_FK1 foreign key 
                            (RejestrKorekt, NrKorekty, RokKorekty, MiesiacKorekty)
                        references FAKorNag
                            (RejestrKorekt, NrKorekty, RokKorekty, MiesiacKorekty)
                            on update cascade on delete cascade
                end
            ";

            // If this batch fails, the method returns false even though the FAKorNag batch above
            // was already closed with true.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(instrukcja);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "FAKorPoz: " + e.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // This point is reached only when both batches succeeded. Single mode is left last, so
            // the return value also reports whether leaving it worked.
            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Widens two FAKorPoz columns through ZmienDefPol. The table changed here is the one that
        /// 3.63 creates.
        /// </summary>
        private bool Wersja3_64()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.64";
            if (pokazujKomunikaty) splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList tabSql = new ArrayList();
            ArrayList pl = new ArrayList();
            pl.Clear();
            // The length 16 matches KodCennika and KodPozycjiCennikowej as 3.65 builds them in
            // FAWykCen and FAPozCen.
            pl.Add(new DefPolTabeli(0, "KodCennika", "varchar", 16, 0, 0, "", false)); 
            pl.Add(new DefPolTabeli(0, "KodPozycjiCennikowej", "varchar", 16, 0, 0, "", false)); 
            // If ZmienDefPol reports failure, the method returns before hiding the splash or
            // leaving single mode.
            if (!analBazy.ZmienDefPol("FAKorPoz", pl)) return false;

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Makes sure FAWykCen and FAPozCen both exist with 16-character KodCennika columns, the
        /// expected primary keys and a cascading foreign key from FAPozCen to FAWykCen. Tables that
        /// already exist are inspected and changed through analBazy instead of being recreated. A
        /// missing FAPozCen is created whole from a batch.
        /// </summary>
        private bool Wersja3_65()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.65";
            if (pokazujKomunikaty) splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList pl = new ArrayList();
            ArrayList tabSql = new ArrayList();

            // Creates FAWykCen only when it is missing. A table that already exists in an older
            // form is handled by the checks that follow.
            string instrukcja = @"
                    if not exists 
                    (select * from dbo.sysobjects where id = object_id('FAWykCen') 
                    and OBJECTPROPERTY(id,'IsUserTable') = 1)
                    begin
                        create table FAWykCen( 
                        KodCennika                    varchar(16) not null,
                        Nazwa                         varchar(30) not null,
                        MaxUpust                      decimal(4,1) not null,

                        Oper varchar(10) not null, 
                        DataCzas datetime not null)

                        ALTER TABLE FAWykCen ADD CONSTRAINT PK_FAWykCen PRIMARY KEY CLUSTERED (KodCennika)
                    END
            ";

            // The caption, transaction and error frame are the same as in 3.63, with FAWykCen as
            // the message prefix.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(instrukcja);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "FAWykCen: " + e.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // Reads the current shape of FAWykCen after the batch: the KodCennika definition, the
            // primary key's name and its key columns. For a table the batch has just created,
            // these give PK_FAWykCen and length 16, so the rework below is skipped.
            DefPolTabeli defTabs = analBazy.DajDefKolumnyTabeli("FAWykCen","KodCennika");
            string nazwaPK = analBazy.DajNazwePKTabeli("FAWykCen");
            pl = analBazy.DajPKTabeli("FAWykCen");

            // Any one condition triggers the rework. These are: no key columns at all, KodCennika
            // shorter than 16, or a key with a different name. For example, an older varchar(8)
            // column gives rozmiar 8, and 8 < 16 selects the branch.
            if (pl.Count == 0 || defTabs.rozmiar < 16 || nazwaPK != "PK_FAWykCen")
            {
                // The foreign key from FAPozCen is removed first because SQL Server does not allow
                // altering a column that takes part in a foreign key. A link between the two
                // tables is restored below, either by DodajFK or by the FAPozCen creation batch.
                analBazy.UsunFKMiedzyTabelami("FAWykCen", "FAPozCen");
                pl.Clear();
                // The column is widened before the key is rebuilt, so the new primary key sits on
                // the 16-character column.
                pl.Add(new DefPolTabeli(0, "KodCennika", "varchar", 16, 0, 0, "", false)); 
                if (!analBazy.ZmienDefPol("FAWykCen", pl)) return false;

                pl.Clear();
                // ZmienPKTabeli takes plain column names in key order, not DefPolTabeli entries,
                // so the list is cleared and refilled with strings.
                pl.Add("KodCennika");
                if (!analBazy.ZmienPKTabeli("FAWykCen", pl)) return false;
            }

            // If FAPozCen already exists, its shape is checked and corrected. Otherwise the else
            // branch creates it from scratch.
            if (analBazy.CzyJestTabela("FAPozCen"))
            {
                defTabs = analBazy.DajDefKolumnyTabeli("FAPozCen", "KodCennika");
                nazwaPK = analBazy.DajNazwePKTabeli("FAPozCen");
                pl = analBazy.DajPKTabeli("FAPozCen");

                // Applies the same three tests as for FAWykCen, but here the expected key name is
                // PK_FAPozCen and both code columns are checked through KodCennika's size.
                if (pl.Count == 0 || defTabs.rozmiar < 16 || nazwaPK != "PK_FAPozCen")
                {
                    // The two key columns are widened to 16, and JednostkaMiary is set to
                    // varchar(10) in the same call.
                    pl.Clear();
                    pl.Add(new DefPolTabeli(0, "KodCennika", "varchar", 16, 0, 0, "", false));
                    pl.Add(new DefPolTabeli(0, "KodPozycjiCennikowej", "varchar", 16, 0, 0, "", false));
                    pl.Add(new DefPolTabeli(0, "JednostkaMiary", "varchar", 10, 0, 0, "", false));
                    if (!analBazy.ZmienDefPol("FAPozCen", pl)) return false;

                    pl.Clear();
                    // Defines a two-column key: KodCennika first, then KodPozycjiCennikowej.
                    pl.Add("KodCennika");
                    pl.Add("KodPozycjiCennikowej");
                    if (!analBazy.ZmienPKTabeli("FAPozCen", pl)) return false;
                }

                // The two-column key is set again after the conditional block. This runs on every
                // pass through this branch, whether or not the block above ran.
                pl.Clear();
                pl.Add("KodCennika");
                pl.Add("KodPozycjiCennikowej");
                if (!analBazy.ZmienPKTabeli("FAPozCen", pl)) return false;

                pl.Clear();
                // The foreign key is described by its name, the referenced table, the column and
                // two cascade options. DodajFK applies it on every pass through this branch.
                pl.Add(new KluczeObce("FAWykCen_FAPozCen", "FAWykCen", "KodCennika", "cascade", "cascade"));
                if (!analBazy.DodajFK("FAPozCen", pl)) return false;
            }
            else
            {
                // This batch sets both the two-column primary key and the cascading foreign key to
                // FAWykCen. FAWykCen exists by now because of the batch at the top of the method.
                instrukcja = @"
                if not exists 
                (select * from dbo.sysobjects where id = object_id('FAPozCen') 
                and OBJECTPROPERTY(id,'IsUserTable') = 1)
                begin
                    create table FAPozCen( 
                        KodCennika                    varchar(16) not null,
                        KodPozycjiCennikowej          varchar(16) not null,             
                        NazwaPozycji1                 varchar(100) not null,
                        NazwaPozycji2                 varchar(100) not null,
                        NazwaPozycji3                 varchar(100) not null,            
                        NazwaPozycji4                 varchar(100) not null,
                        NazwaPozycji5                 varchar(100) not null,
                        JednostkaMiary                varchar(10) not null,            
                        VATProcent                    decimal(4,1) not null,             
                        SWW                           varchar(20) not null,            
                        MaxUpust                      decimal(4,1) not null,             
                        Cena1                         decimal(14,5) not null,            
                        Cena2                         decimal(14,5) not null,
                        Cena3                         decimal(14,5) not null,
                        Cena4                         decimal(14,5) not null,
                        Cena5                         decimal(14,5) not null,           

                        Oper varchar(10) not null, 
                        DataCzas datetime not null)

                    alter table FAPozCen
                        add constraint FAPozCen_PK primary key clustered (KodCennika,KodPozycjiCennikowej)
                    alter table FAPozCen
                        add constraint FAWykCen_FAPozCen_FK1 foreign key 
                            (KodCennika)
                        references FAWykCen
                            (KodCennika)
                            on update cascade on delete cascade
                end
            ";

                // If this fails, the method returns false after the FAWykCen batch and any changes
                // above have already been sent.
                try
                {
                    baza.OtworzTransakcje();
                    baza.PolBezW(instrukcja);
                    baza.ZamknijTransakcje(true);
                }
                catch (Exception e)
                {
                    baza.ZamknijTransakcje(false);
                    ostatniKomunikat = "FAPozCen: " + e.ToString();
                    if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                    return false;
                }

            }

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Adds one table in a single guarded batch, using the same frame as the other versions.
        /// </summary>
        private bool Wersja3_66()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.66";
            if (pokazujKomunikaty) splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList pl = new ArrayList();
            ArrayList tabSql = new ArrayList();

            // UtilAutoFormFill holds one row per combination of Login, Okno and Zestaw, and
            // Wartosci can hold up to 4000 characters.
            string instrukcja = @"
                    if not exists 
                    (select * from dbo.sysobjects where id = object_id('UtilAutoFormFill') 
                    and OBJECTPROPERTY(id,'IsUserTable') = 1)
                    begin
                        CREATE TABLE UtilAutoFormFill(
                               Login varchar(10) NOT NULL,
                               Okno varchar(256) NOT NULL,
                               Zestaw varchar(128) NOT NULL,
                               Wartosci varchar(4000) NOT NULL,
                               Oper varchar(10) NOT NULL,
                               DataCzas datetime NOT NULL)
                        ALTER TABLE UtilAutoFormFill ADD CONSTRAINT PK_UtilAutoFormFill PRIMARY KEY CLUSTERED (Login, Okno, Zestaw)
                    END
            ";

            // A failure is reported with the UtilAutoFormFill prefix and makes the method return
            // false.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(instrukcja);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "UtilAutoFormFill: " + e.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Adds four columns to KPAbsenc, then creates KPImportZLA and its child table
        /// KPImportZLAUmowy. The child comes second because its foreign key references the parent.
        /// </summary>
        private bool Wersja3_67()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.67";
            if (pokazujKomunikaty) splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList pl = new ArrayList();
            ArrayList tabSql = new ArrayList();

            pl.Clear();
            // The three text columns pass quoted literals ('' or a single space) in two argument
            // slots along with false. The datetime column below passes null and true instead. The
            // leading numbers run from 32 to 35.
            pl.Add(new DefPolTabeli(32, "NazwiskoImieCzR", "varchar", 40, 0, 0, "''", false, "''"));
            pl.Add(new DefPolTabeli(33, "PokrewienstwoCzR", "char", 1, 0, 0, "' '", false, "' '"));
            pl.Add(new DefPolTabeli(34, "DataUrodzCzR", "datetime", 10, 0, 0, null, true));
            pl.Add(new DefPolTabeli(35, "PodstawaPrawna", "varchar", 50, 0, 0, "''", false, "''"));
            // DodajPolaDoTabeli must succeed before any table is created. If it returns false, the
            // method returns before KPImportZLA is created.
            if (!analBazy.DodajPolaDoTabeli("KPAbsenc", pl)) return false;

            // KPImportZLA rows are keyed by Seria, Numer and Pesel. NrEwid is nullable, and SQL
            // Server does not check a foreign key whose column is null, so a row need not point to
            // KPKOP. A row that does point to KPKOP is deleted together with that KPKOP row
            // because of on delete cascade.
            string instrukcja = @"
                if not exists 
                (select * from dbo.sysobjects where id = object_id('KPImportZLA') 
                and OBJECTPROPERTY(id,'IsUserTable') = 1)
                begin
                    create table KPImportZLA( 
                        Seria varchar(2) not null,
                        Numer varchar(7) not null,             
                        Pesel varchar(11) not null,
                        Imie varchar(22) not null,
                        Nazwisko varchar(31) not null,            
                        Ubezpieczony char(1) not null,
                        Paszport varchar(15) not null,
                        DataUrodz datetime null,            
                        KodPoczt varchar(15) not null,             
                        Miejscowosc varchar(25) not null,            
                        Ulica varchar(30) not null,             
                        NrDomu varchar(7) not null,            
                        NrLokalu varchar(7) not null,            
                        OdDnia datetime not null,
                        DoDnia datetime not null,
                        SzpiOdDnia datetime null,            
                        SzpiDoDnia datetime null,            
                        Wskazanie char(1) not null,
                        Kodych varchar(15) not null,
                        NrStatCh varchar(3) not null,
                        Pokrew char(1) not null,
                        DataUrodzCzR datetime null,            
                        RodzIdPlatnika char(1) not null,
                        IdPlatnika varchar(15) not null,            
                        PrzychNazwa varchar(31) not null,            
                        PrzychKodPoczt varchar(15) not null,            
                        PrzychMiasto varchar(26) not null,            
                        PrzychUlica varchar(30) not null,            
                        PrzychNrDomu varchar(7) not null,            
                        PrzychNrLokalu varchar(7) not null,            
                        NrLekarza int not null,            
                        ImieLekarza varchar(22) not null,            
                        NazwiskoLekarza varchar(30) not null,            
                        DataWystawienia datetime not null,            
                        NrEwid int null,  
                        Kodch1 char(1) not null,
                        Kodch2 char(1) not null,
                        Kodch3 char(1) not null,
                        Kodch4 char(1) not null,          
                        Zarejestrowany bit not null,            
                        NrBledu smallint not null,            
                        TrescBledu varchar(100) not null,            
                        OperPobiera varchar(10) not null, 
                        DataPobrania datetime not null,

                        Oper varchar(10) not null, 
                        DataCzas datetime not null)

                    alter table KPImportZLA
                        add constraint KPImportZLA_PK primary key clustered (Seria, Numer, Pesel)
                    alter table KPImportZLA
                        add constraint KPKOP_KPImportZLA_FK1 foreign key 
                            (NrEwid)
                        references KPKOP
                            (NrEwid)
                            on update cascade on delete cascade
                end
            ";

            // This follows the same transaction and error pattern, with the KPImportZLA prefix.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(instrukcja);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "KPImportZLA: " + e.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // KPImportZLAUmowy keys its rows by the parent's three key columns plus NrUmowy. One
            // KPImportZLA row can therefore have several rows here, one for each NrUmowy, and they
            // follow the parent on update and delete.
            instrukcja = @"
                if not exists 
                (select * from dbo.sysobjects where id = object_id('KPImportZLAUmowy') 
                and OBJECTPROPERTY(id,'IsUserTable') = 1)
                begin
                    create table KPImportZLAUmowy( 
                        Seria varchar(2) not null,
                        Numer varchar(7) not null,             
                        Pesel varchar(11) not null,
                        NrUmowy varchar(10) not null,             
                        TypUmowy char(1) not null,
                        PodstDodat char(1) not null,            
                        Zakonczona bit not null,
                        TypAbsencji varchar(2) not null,
                        KodAbsencjiLimit varchar(8) not null,             
                        KodAbsSzpitalLimit varchar(8) not null,             
                        KodAbsNast varchar(8) not null,             
                        KodAbsSzpitalNast varchar(8) not null,             
                        DataRejestracji datetime not null,
                        OperRejestruje varchar(10) not null, 

                        Oper varchar(10) not null, 
                        DataCzas datetime not null)

                    alter table KPImportZLAUmowy
                        add constraint KPImportZLAUmowy_PK primary key clustered (Seria, Numer, Pesel, NrUmowy)
                    alter table KPImportZLAUmowy
                        add constraint KPImportZLA_KPImportZLAUmowy_FK1 foreign key 
                            (Seria, Numer, Pesel)
                        references KPImportZLA
                            (Seria, Numer, Pesel)
                            on update cascade on delete cascade
                end
            ";

            // The message prefix names KPImportZLAUmowy, which tells this failure apart from the
            // KPImportZLA one above.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(instrukcja);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "KPImportZLAUmowy: " + e.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Rebuilds the two import tables from 3.67 with a different delete rule towards KPKOP,
        /// then adds XSlSkPlAbs.
        /// </summary>
        private bool Wersja3_68()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.68";
            if (pokazujKomunikaty) splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList pl = new ArrayList();
            ArrayList tabSql = new ArrayList();

            // Any existing import tables are dropped, and with them any rows they hold.
            // KPImportZLAUmowy is dropped first because its foreign key references KPImportZLA.
            // Both drops run outside any transaction and outside the try blocks, so an exception
            // here is not turned into a false result or a message by this method. If
            // KPImportZLAUmowy is missing while KPImportZLA exists, its drop is skipped.
            if (analBazy.CzyJestTabela("KPImportZLA"))
            {
                if (analBazy.CzyJestTabela("KPImportZLAUmowy"))
                    baza.PolBezW("drop table KPImportZLAUmowy");
                baza.PolBezW("drop table KPImportZLA");
            }

            // Unlike 3.67, the foreign key to KPKOP uses on delete set null. Deleting a KPKOP row
            // keeps its import rows and clears their NrEwid, which works because NrEwid is
            // nullable. After the drops above, the guard finds no KPImportZLA and the batch runs.
            string instrukcja = @"
                if not exists 
                (select * from dbo.sysobjects where id = object_id('KPImportZLA') 
                and OBJECTPROPERTY(id,'IsUserTable') = 1)
                begin
                    create table KPImportZLA( 
                        Seria varchar(2) not null,
                        Numer varchar(7) not null,             
                        Pesel varchar(11) not null,
                        Imie varchar(22) not null,
                        Nazwisko varchar(31) not null,            
                        Ubezpieczony char(1) not null,
                        Paszport varchar(15) not null,
                        DataUrodz datetime null,            
                        KodPoczt varchar(15) not null,             
                        Miejscowosc varchar(25) not null,            
                        Ulica varchar(30) not null,             
                        NrDomu varchar(7) not null,            
                        NrLokalu varchar(7) not null,            
                        OdDnia datetime not null,
                        DoDnia datetime not null,
                        SzpiOdDnia datetime null,            
                        SzpiDoDnia datetime null,            
                        Wskazanie char(1) not null,
                        Kodych varchar(15) not null,
                        NrStatCh varchar(3) not null,
                        Pokrew char(1) not null,
                        DataUrodzCzR datetime null,            
                        RodzIdPlatnika char(1) not null,
                        IdPlatnika varchar(15) not null,            
                        PrzychNazwa varchar(31) not null,            
                        PrzychKodPoczt varchar(15) not null,            
                        PrzychMiasto varchar(26) not null,            
                        PrzychUlica varchar(30) not null,            
                        PrzychNrDomu varchar(7) not null,            
                        PrzychNrLokalu varchar(7) not null,            
                        NrLekarza int not null,            
                        ImieLekarza varchar(22) not null,            
                        NazwiskoLekarza varchar(30) not null,            
                        DataWystawienia datetime not null,            
                        NrEwid int null,  
                        Kodch1 char(1) not null,
                        Kodch2 char(1) not null,
                        Kodch3 char(1) not null,
                        Kodch4 char(1) not null,          
                        Zarejestrowany bit not null,            
                        NrBledu smallint not null,            
                        TrescBledu varchar(100) not null,            
                        OperPobiera varchar(10) not null, 
                        DataPobrania datetime not null,

                        Oper varchar(10) not null, 
                        DataCzas datetime not null)
                    alter table KPImportZLA
                        add constraint KPImportZLA_PK primary key clustered (Seria, Numer, Pesel)
                    alter table KPImportZLA
                        add constraint KPKOP_KPImportZLA_FK1 foreign key 
                            (NrEwid)
                        references KPKOP
                            (NrEwid)
                            on update cascade on delete set null
                end
            ";

            // If creating KPImportZLA fails here, any old import tables were already dropped
            // above, and the method returns false.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(instrukcja);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "KPImportZLA: " + e.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // This definition matches 3.67. It runs after KPImportZLA is created so that its
            // foreign key can reference that table.
            instrukcja = @"
                if not exists 
                (select * from dbo.sysobjects where id = object_id('KPImportZLAUmowy') 
                and OBJECTPROPERTY(id,'IsUserTable') = 1)
                begin
                    create table KPImportZLAUmowy( 
                        Seria varchar(2) not null,
                        Numer varchar(7) not null,             
                        Pesel varchar(11) not null,
                        NrUmowy varchar(10) not null,             
                        TypUmowy char(1) not null,
                        PodstDodat char(1) not null,            
                        Zakonczona bit not null,
                        TypAbsencji varchar(2) not null,
                        KodAbsencjiLimit varchar(8) not null,             
                        KodAbsSzpitalLimit varchar(8) not null,             
                        KodAbsNast varchar(8) not null,             
                        KodAbsSzpitalNast varchar(8) not null,             
                        DataRejestracji datetime not null,
                        OperRejestruje varchar(10) not null, 

                        Oper varchar(10) not null, 
                        DataCzas datetime not null)

                    alter table KPImportZLAUmowy
                        add constraint KPImportZLAUmowy_PK primary key clustered (Seria, Numer, Pesel, NrUmowy)
                    alter table KPImportZLAUmowy
                        add constraint KPImportZLA_KPImportZLAUmowy_FK1 foreign key 
                            (Seria, Numer, Pesel)
                        references KPImportZLA
                            (Seria, Numer, Pesel)
                            on update cascade on delete cascade
                end
            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(instrukcja);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "KPImportZLAUmowy: " + e.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // The primary key of XSlSkPlAbs is KodSkl alone, so each XSlSkPl code can have at most
            // one row here. The cascading foreign key renames or removes that row along with its
            // XSlSkPl row, and XSlSkPl must exist for the batch to succeed.
            instrukcja = @"
                if not exists 
                (select * from dbo.sysobjects where id = object_id('XSlSkPlAbs') 
                and OBJECTPROPERTY(id,'IsUserTable') = 1)
                begin
                    create table XSlSkPlAbs( 
                        KodSkl varchar(8) not null,
                        ZLAKodyChoroby varchar(10) not null,             
                        ZLAPokrewienstwo char(1) not null,
                        PrzyslugujeOdWieku smallint not null,             
                        PrzyslugujeDoWieku smallint not null,
                        JakiOkresZasilkowy varchar(10) not null,

                        Oper varchar(10) not null, 
                        DataCzas datetime not null)

                    alter table XSlSkPlAbs
                        add constraint XSlSkPlAbs_PK primary key clustered (KodSkl)
                    alter table XSlSkPlAbs
                        add constraint XSlSkPl_XSlSkPlAbs_FK1 foreign key 
                            (KodSkl)
                        references XSlSkPl
                            (KodSkl)
                            on update cascade on delete cascade
                end
            ";

            // Same error pattern with the XSlSkPlAbs prefix. The two import tables created above
            // stay in place when this batch fails.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(instrukcja);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "XSlSkPlAbs: " + e.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Adds a single table in one guarded batch, using the same frame as the other versions.
        /// </summary>
        private bool Wersja3_69()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.69";
            if (pokazujKomunikaty) splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList pl = new ArrayList();
            ArrayList tabSql = new ArrayList();

            // UtilParams holds one row per pair of Login and Parametr, and Wartosc can hold up to
            // 256 characters.
            string instrukcja = @"
                if not exists 
                (select * from dbo.sysobjects where id = object_id('UtilParams') 
                and OBJECTPROPERTY(id,'IsUserTable') = 1)
                begin
                    CREATE TABLE UtilParams (
                           Login varchar(10) NOT NULL,
                           Parametr varchar(20) NOT NULL,
                           Wartosc varchar(256) NOT NULL,
                           Oper varchar(10) NOT NULL,
                           DataCzas datetime NOT NULL)

                    alter table UtilParams
                        add constraint UtilParams_PK primary key clustered (Login, Parametr)
                end
            ";

            // A failure is reported with the UtilParams prefix and makes the method return false.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(instrukcja);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "UtilParams: " + e.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // This point is reached only when the batch succeeded, and the result then depends on
            // leaving single mode.
            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

    }
}
