/*
 * Upgrades the database schema from version 3.55 to 3.62, with one method per version that returns
 * false when a checked step fails and true after all its steps succeed. Each method sets the
 * splash caption and shows it only when pokazujKomunikaty is set. It then switches single mode on
 * with analBazy.DajSingleMode(true), applies its changes, hides the splash and switches single
 * mode off. Column removals, additions and redefinitions go through analBazy helpers fed an
 * ArrayList of DefPolTabeli entries, while new tables are built by SQL run through baza.PolBezW
 * inside a transaction. Later methods reference tables made by earlier ones, such as
 * PPTransportDokumenty pointing at PPTransporty from 3.56, so they must run in version order.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Windows.Forms;


using Infra.Bazy;
using Infra.Formy;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Drops the two advance-payment columns from FAFaktNag and creates the FAFaktPoz line
        /// table with a cascading foreign key back to FAFaktNag.
        /// </summary>
        bool Wersja3_55()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.55";
            // The caption is set in every case, but the splash is shown only in interactive mode;
            // splash.Hide later is called either way.
            if (pokazujKomunikaty)
            {
                splash.Show();
            }

            // Single mode is requested before any structural change and released only on the
            // success path at the end; a false result here stops the upgrade before anything is
            // touched.
            if (!analBazy.DajSingleMode(true))
            {
                return false;
            }

            // Removal entries carry only the column name; the numeric, type and default arguments
            // are left as zero, empty string or false.
            ArrayList listaUsuwanychPol = new ArrayList();

            listaUsuwanychPol.Clear();
            listaUsuwanychPol.Add(new DefPolTabeli(0, "DataZaliczki", "", 0, 0, 0, "", false));
            listaUsuwanychPol.Add(new DefPolTabeli(0, "KwotaZaliczki", "", 0, 0, 0, "", false));

            // Both columns go in a single UsunPolaTabeli call, so the helper's own result decides
            // whether FAFaktPoz is created at all.
            if (!analBazy.UsunPolaTabeli("FAFaktNag", listaUsuwanychPol))
            {
                return false;
            }

            // The sysobjects check with OBJECTPROPERTY IsUserTable makes the script idempotent:
            // object_id returns null for a missing name, so the begin..end block runs only when no
            // user table FAFaktPoz exists. If it already exists, the table and both constraints
            // are skipped as a whole, and an older layout is not altered.
            string zapytanie = @"
                if not exists 
                (select * from dbo.sysobjects where id = object_id('" + "FAFaktPoz" + @"') 
                and OBJECTPROPERTY(id,'IsUserTable') = 1)
                begin
                    create table " + "FAFaktPoz" + @"( 
                        RejestrFaktur varchar(8) not null, 
                        NrFaktury int not null, 
                        RokSprzedazy int not null, 
                        MiesiacSprzedazy int not null, 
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
                        CenaJednostkowa decimal(14,5) not null, 
                        UpustProcent decimal(4,1) not null, 
                        UpustWartosc decimal(14,2) not null, 
                        CenaPoUpuscie decimal(14,5) not null, 
                        NettoWartosc decimal(14,2) not null, 
                        VatProcent decimal(4,1) not null, 
                        VatWartosc decimal(14,2) not null, 
                        SWW varchar(20) not null, 
                        SyZak int not null, 
                        SyMag int not null, 
                        SyMat varchar(20) not null, 
                        WyrCen int not null, 
                        PozycjaZaliczkowa bit not null, 
                        CenIleMiejscDzies int not null, 
                        NrLinii int not null,
                        Tekst varchar(128) not null,
                        Oper varchar(10) not null, 
                        DataCzas datetime not null)

                    alter table " + "FAFaktPoz" + @"
                        add constraint " + "FAFaktPoz" + @"_PK primary key clustered 
                            (RejestrFaktur, NrFaktury, RokSprzedazy, MiesiacSprzedazy, Lp)
                    alter table FAFaktPoz
                        add constraint FAFaktNag_FAFaktPoz_FK1 foreign key 
                            (RejestrFaktur, NrFaktury, RokSprzedazy, MiesiacSprzedazy)
                        references FAFaktNag
                            (RejestrFaktur, NrFaktury, RokSprzedazy, MiesiacSprzedazy)
                            on update cascade on delete cascade
                end
            ";

            // The create table and both alter table statements run as one batch inside one
            // transaction, so the catch path closes that transaction with false before reporting.
            try
            {
                baza.OtworzTransakcje();
                // The foreign key targets the four-column key of FAFaktNag, which SQL Server
                // accepts only if those columns form a primary key or unique constraint there. The
                // cascade removes or renumbers a header's lines together with the header, and Lp
                // in the primary key keeps lines apart within one invoice.
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                // ZamknijTransakcje(false) is reached only from the catch, so it always closes the
                // transaction opened just above whose script threw.
                baza.ZamknijTransakcje(false);
                // The table name prefix tells which script failed; ex.ToString() keeps the
                // exception type and stack trace in ostatniKomunikat even when no message box is
                // shown.
                ostatniKomunikat = "FAFaktPoz: " + ex.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }

            // Reached only when every checked step succeeded; the early returns above skip this
            // and the single-mode release.
            splash.Hide();

            if (!analBazy.DajSingleMode(false))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the three transport tables by dropping them and then recreating PPAdresy,
        /// PPPodmioty and PPTransporty in an order that lets each foreign key find its parent.
        /// </summary>
        bool Wersja3_56()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.56";
            if (pokazujKomunikaty)
            {
                splash.Show();
            }

            if (!analBazy.DajSingleMode(true))
            {
                return false;
            }

            // Drop order follows the foreign keys created below: PPTransporty references both
            // PPAdresy and PPPodmioty, so it goes first. These three calls are not inside a try
            // and their results are not checked, so an exception from them leaves the method
            // without reaching any catch below.
            baza.PolBezW("drop table PPTransporty");
            baza.PolBezW("drop table PPAdresy");
            baza.PolBezW("drop table PPPodmioty");

            // PPAdresy and PPPodmioty are each created before PPTransporty, because its
            // constraints reference their IdAdresu and IdPodmiotu keys. Identity(1,1) numbers new
            // rows from 1, starting again after the drop above.
            string zapytanie = @"
                if not exists 
                (select * from dbo.sysobjects where id = object_id('" + "PPAdresy" + @"') 
                and OBJECTPROPERTY(id,'IsUserTable') = 1)
                begin
                    create table " + "PPAdresy" + @"( 
                        IdAdresu int identity(1,1) not null, 
                        SyKraj varchar(2) not null, 
                        Ulica varchar(80) not null, 
                        NrDomu varchar(10) not null, 
                        NrLokalu varchar(10) not null, 
                        Miejscowosc varchar(52) not null, 
                        KodPocztowy varchar(9) not null, 
                        Oper varchar(10) not null, 
                        DataCzas datetime not null)
                    alter table " + "PPAdresy" + @"
                        add constraint " + "PPAdresy" + @"_PK primary key clustered 
                            (IdAdresu)
                end
            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "PPAdresy: " + ex.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }

            // The foreign key to XSlKth requires that table to exist with a key on (SySlow,
            // SyKth). On delete set null is allowed because both columns are declared null. When
            // an XSlKth row is deleted, its PPPodmioty rows keep existing with both columns
            // emptied.
            zapytanie = @"
                if not exists 
                (select * from dbo.sysobjects where id = object_id('" + "PPPodmioty" + @"') 
                and OBJECTPROPERTY(id,'IsUserTable') = 1)
                begin
                    create table " + "PPPodmioty" + @"( 
                        IdPodmiotu int identity(1,1) not null, 
                        IdSisc varchar(17) not null, 
                        NazwaPodmiotu varchar(300) not null, 
                        RdIdPodatkowej varchar(10) not null, 
                        NrIdPodatkowej varchar(32) not null, 
                        SySlow varchar(3) null, 
                        SyKth varchar(15) null, 
                        Oper varchar(10) not null, 
                        DataCzas datetime not null)
                    alter table " + "PPPodmioty" + @"
                        add constraint " + "PPPodmioty" + @"_PK primary key clustered 
                            (IdPodmiotu)
                    alter table " + "PPPodmioty" + @"
                        add constraint " + "XSlKth_PPPodmioty" + @"_FK1 foreign key 
                            (SySlow, SyKth)
                        references XSlKth
                            (SySlow, SyKth)
                            on update cascade on delete set null
                end
            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "PPPodmioty: " + ex.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }

            // Every reference column in PPTransporty is nullable, so a transport can be saved
            // before its parties and addresses are known. The table points at PPPodmioty three
            // times (sender, receiver, carrier) and at PPAdresy five times. Constraint names get
            // FK1 to FK3 and FK1 to FK5 per parent table because names must be unique in the
            // schema.
            zapytanie = @"
                    if not exists 
                    (select * from dbo.sysobjects where id = object_id('" + "PPTransporty" + @"') 
                    and OBJECTPROPERTY(id,'IsUserTable') = 1)
                    begin
                        create table " + "PPTransporty" + @"( 
                        IdTransportu	INT	 identity(1,1) not null,
                        Kierunek	CHAR(1)	not null,
                        Stan	VARCHAR(20)	not null,
                        IdNadawcy	int	null,
                        IdAdresNadawcy	int null,
                        IdOdbiorcy	int null,
                        IdAdresOdbiorcy	int null,
                        IdAdresZaladunku	int	null,
                        PlanDataPrzewozu	DATETIME	null,
                        TowarKodCN	VARCHAR(8)	not null,
                        TowarKodPKWiU	VARCHAR(17)	not null,
                        TowarNazwa	VARCHAR(500)	not null,
                        TowarIlosc	DECIMAL(14,2)	not null,
                        TowarJednostka	VARCHAR(15)	not null,
                        TowarWaga	DECIMAL(8,2)	not null,
                        KomentarzWpr	VARCHAR(2000)	not null,
                        DataAnul	DATETIME	null,
                        KomentarzAnul	VARCHAR(2000)	not null,
                        IdPrzewoznik	int	null,
                        IdAdresPrzewoznika	int	null,
                        TrNrRej	VARCHAR(12)	not null,
                        TrNrRejPrzyczepy	VARCHAR(12)	not null,
                        TrNrZezwoleniaDr	VARCHAR(32)	not null,
                        TrDokRodzaj	VARCHAR(32)	not null,
                        TrDokNr	VARCHAR(32)	not null,
                        TrAdresDostawy	int	null,
                        TrDataRozp	DATETIME	null,
                        TrDataZak	DATETIME	null,
                        TrWyjPLMiejsce	VARCHAR(255)	not null,
                        TrWyjPLNrDrogi	VARCHAR(8)	not null,
                        TrWyjPKData	DATETIME	null,
                        KomentarzPrz	VARCHAR(2000)	not null,
                        ZamCzyZgodne	BIT	not null,
                        ZamRdNiezgodnosci	VARCHAR(32)	not null,
                        ZamData	DATETIME	null,
                        KomentarzZam	VARCHAR(2000)	not null,
                        NumerSENT	VARCHAR(18)	not null,
                        KluczSENTNadawcy	VARCHAR(7)	not null,
                        KluczSENTOdbiorcy	VARCHAR(7)	not null,
                        KluczSENTPrzewoznika	VARCHAR(7)	not null,
                        SyMat	VARCHAR(20)	not null,
                        WyrCen	INT	not null,
                        SyZak	INT	not null,
                        SyMag	INT	not null,
                        SyDok	VARCHAR(3)	not null,
                        NrDok	BIGINT	not null,

                        Oper varchar(10) not null, 
                        DataCzas datetime not null)

                        ALTER TABLE " + "PPTransporty" + @" 
                            ADD CONSTRAINT " + "PPTransporty" + @"_PK PRIMARY KEY CLUSTERED 
                                (IdTransportu)
                        alter table " + "PPTransporty" + @"
                            add constraint " + "PPPodmioty" + @"_" + "PPTransporty" + @"_FK1 foreign key 
                                (IdNadawcy)
                            references PPPodmioty
                                (IdPodmiotu)
                                    on update no action on delete no action
                        alter table " + "PPTransporty" + @"
                            add constraint " + "PPAdresy" + @"_" + "PPTransporty" + @"_FK1 foreign key 
                                (IdAdresNadawcy)
                            references PPAdresy
                                (IdAdresu)
                                    on update no action on delete no action
                        alter table " + "PPTransporty" + @"
                            add constraint " + "PPPodmioty" + @"_" + "PPTransporty" + @"_FK2 foreign key 
                                (IdOdbiorcy)
                            references PPPodmioty
                                (IdPodmiotu)
                                    on update no action on delete no action
                        alter table " + "PPTransporty" + @"
                            add constraint " + "PPAdresy" + @"_" + "PPTransporty" + @"_FK2 foreign key 
                                (IdAdresOdbiorcy)
                            references PPAdresy
                                (IdAdresu)
                                    on update no action on delete no action
                        alter table " + "PPTransporty" + @"
                            add constraint " + "PPAdresy" + @"_" + "PPTransporty" + @"_FK3 foreign key 
                                (IdAdresZaladunku)
                            references PPAdresy
                                (IdAdresu)
                                    on update no action on delete no action
                        alter table " + "PPTransporty" + @"
                            add constraint " + "PPPodmioty" + @"_" + "PPTransporty" + @"_FK3 foreign key 
                                (IdPrzewoznik)
                            references PPPodmioty
                                (IdPodmiotu)
                                    on update no action on delete no action
                        alter table " + "PPTransporty" + @"
                            add constraint " + "PPAdresy" + @"_" + "PPTransporty" + @"_FK4 foreign key 
                                (IdAdresPrzewoznika)
                            references PPAdresy
                                (IdAdresu)
                                    on update no action on delete no action
                        alter table " + "PPTransporty" + @"
                            add constraint " + "PPAdresy" + @"_" + "PPTransporty" + @"_FK5 foreign key 
                                (TrAdresDostawy)
                            references PPAdresy
                                (IdAdresu)
                                    on update no action on delete no action
                    END
            ";

            // The foreign keys use no action because SQL Server rejects several cascading keys
            // from one table to the same parent as multiple cascade paths. Deleting a PPAdresy or
            // PPPodmioty row still in use therefore fails instead of spreading.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "PPTransporty: " + ex.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }

            splash.Hide();

            if (!analBazy.DajSingleMode(false))
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Adds ten columns to XIDokDoD and creates the FAParGlob parameter table.
        /// </summary>
        bool Wersja3_57()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.57";
            if (pokazujKomunikaty)
            {
                splash.Show();
            }


            if (!analBazy.DajSingleMode(true))
            {
                return false;
            }

            ArrayList listaPol = new ArrayList();

            listaPol.Clear();
        
            // The first argument climbs by 3 for each VAT column: 23, 26, 29 up to 47 for Vat1 to
            // Vat9. The decimal entries use 15 and 2 for the precision and scale slots, and a bare
            // 0 for both default strings.
            listaPol.Add(new DefPolTabeli(23, "Vat1", "decimal", 0, 15, 2, "0", false, "0"));
            listaPol.Add(new DefPolTabeli(26, "Vat2", "decimal", 0, 15, 2, "0", false, "0"));
            listaPol.Add(new DefPolTabeli(29, "Vat3", "decimal", 0, 15, 2, "0", false, "0"));
            listaPol.Add(new DefPolTabeli(32, "Vat4", "decimal", 0, 15, 2, "0", false, "0"));
            listaPol.Add(new DefPolTabeli(35, "Vat5", "decimal", 0, 15, 2, "0", false, "0"));
            listaPol.Add(new DefPolTabeli(38, "Vat6", "decimal", 0, 15, 2, "0", false, "0"));
            listaPol.Add(new DefPolTabeli(41, "Vat7", "decimal", 0, 15, 2, "0", false, "0"));
            listaPol.Add(new DefPolTabeli(44, "Vat8", "decimal", 0, 15, 2, "0", false, "0"));
            listaPol.Add(new DefPolTabeli(47, "Vat9", "decimal", 0, 15, 2, "0", false, "0"));

            // The text column gives 255 in the length slot and zeros for precision and scale. Its
            // defaults are written '' as a quoted SQL empty string, unlike the bare 0 of the
            // decimal columns above.
            listaPol.Add(new DefPolTabeli(70, "TrescDod", "varchar", 255, 0, 0, "''", false, "''"));

            // All ten additions go in one call; a false result stops the method before FAParGlob
            // is created.
            if (!analBazy.DodajPolaDoTabeli("XIDokDoD", listaPol))
            {
                return false;
            }

            // FAParGlob is keyed by SyParam alone, so each parameter name can appear only once.
            // LpPrezentacji is an ordinary column and is not part of that key.
            string zapytanie = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('" + "FAParGlob" + @"') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table " + "FAParGlob" + @" (
                SyParam varchar(30) not null,
                LpPrezentacji smallint not null,
                NaParam varchar(80) not null,
                WartoscParam varchar(512) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table " + "FAParGlob" + @"
                add constraint " + "FAParGlob" + @"_PK primary key clustered 
                (SyParam)
            end
            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                // Unlike the 3.55 and 3.56 methods, the message stored here has no table name
                // prefix.
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }


            splash.Hide();

            if (!analBazy.DajSingleMode(false))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates PPTransportDokumenty, which hangs off PPTransporty, and the period-scoped
        /// PPParGlob table.
        /// </summary>
        bool Wersja3_58()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.58";
            if (pokazujKomunikaty)
            {
                splash.Show();
            }

            if (!analBazy.DajSingleMode(true))
            {
                return false;
            }

            // The foreign key cascades on update and delete, so removing a PPTransporty row
            // removes its documents. The key (IdTransportu, IdDokumentu) has no identity column,
            // so IdDokumentu values come from whatever inserts the rows. The reference also needs
            // PPTransporty from Wersja3_56 to exist, or the alter fails and the transaction is
            // closed with false.
            string zapytanie = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('" + "PPTransportDokumenty" + @"') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table " + "PPTransportDokumenty" + @" (
                IdTransportu	INT	not null,
                IdDokumentu	INT	not null,
                NrRef	VARCHAR(40)	not null,
                NrRefKorelacja	VARCHAR(40)	not null,
                TypDokumentu	VARCHAR(20)	not null,
                Dokument	IMAGE	not null,
                DataWyslania	DateTime	null,
                DataOtrzymania	DateTime	null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table " + "PPTransportDokumenty" + @"
                add constraint " + "PPTransportDokumenty" + @"_PK primary key clustered 
                (IdTransportu, IdDokumentu)
            alter table " + "PPTransportDokumenty" + @"
                add constraint " + "PPTransporty" + @"_" + "PPTransportDokumenty" + @"_FK1 foreign key 
                    (IdTransportu)
                references " + "PPTransporty" + @"
                    (IdTransportu)
                on update cascade on delete cascade
            end
            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                // ostatniKomunikat keeps the bare exception text; the table name is added only to
                // the text shown in the message box.
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show("PPTransportDokumenty: " + ostatniKomunikat);
                }
                return false;
            }

            // Parameters are keyed per period by (OkresO, SyParam), so one SyParam can hold a
            // separate row for each OkresO. The foreign key to XOkresy means a row can only be
            // stored for a period already present there, and no action blocks deleting a period
            // still in use.
            zapytanie = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('" + "PPParGlob" + @"') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table " + "PPParGlob" + @" (
                OkresO	SMALLINT not null,
                SyParam	VARCHAR(30) not null,
                Typ	CHAR(1) not null,
                NaParam	VARCHAR(80) not null,
                SyGrupy	VARCHAR(15) not null,
                NaGrupy	VARCHAR(50) not null,
                TekstParam	VARCHAR(512) not null,
                DodOpisParam	VARCHAR(512) not null,
                TabelaListaWartosci	VARCHAR(512) not null,
                Status	VARCHAR(3) not null,
                Aktywna	BIT not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table " + "PPParGlob" + @"
                add constraint " + "PPParGlob" + @"_PK primary key clustered 
                (OkresO, SyParam)
            alter table " + "PPParGlob" + @"
	            add constraint XOkresy_" + "PPParGlob" + @"_FK1 foreign key 
                    (OkresO)
	             references XOkresy 
                    (OkresO) on update no action on delete no action  
            end
            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show("PPParGlob: " + ostatniKomunikat);
                }
                return false;
            }

            splash.Hide();

            if (!analBazy.DajSingleMode(false))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates PPPojazdy and runs the PPParGlob script again.
        /// </summary>
        bool Wersja3_59()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.59";
            if (pokazujKomunikaty)
            {
                splash.Show();
            }

            if (!analBazy.DajSingleMode(true))
            {
                return false;
            }

            // Vehicles are keyed per period by (OkresO, IdPojazdu), with no identity column and,
            // unlike PPParGlob, no foreign key to XOkresy.
            string zapytanie = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('" + "PPPojazdy" + @"') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table " + "PPPojazdy" + @" (
                OkresO	SMALLINT not null,
                IdPojazdu	INT	not null,
                NrRej	VARCHAR(15)	not null,
                NazwaPojazdu	VARCHAR(80)	not null,
                Marka	VARCHAR(20)	not null,
                Model	VARCHAR(40)	not null,
                Ladownosc	DECIMAL(14,2)	not null,
                LadownoscJednostka	VARCHAR(15)	not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table " + "PPPojazdy" + @"
                add constraint " + "PPPojazdy" + @"_PK primary key clustered 
                (OkresO, IdPojazdu)
            end
            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show("PPPojazdy: " + ostatniKomunikat);
                }
                return false;
            }

            // This script matches the one in Wersja3_58 text for text. The if not exists guard
            // makes it do nothing when that method already created PPParGlob, so only a database
            // without the table gets it here.
            zapytanie = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('" + "PPParGlob" + @"') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table " + "PPParGlob" + @" (
                OkresO	SMALLINT not null,
                SyParam	VARCHAR(30) not null,
                Typ	CHAR(1) not null,
                NaParam	VARCHAR(80) not null,
                SyGrupy	VARCHAR(15) not null,
                NaGrupy	VARCHAR(50) not null,
                TekstParam	VARCHAR(512) not null,
                DodOpisParam	VARCHAR(512) not null,
                TabelaListaWartosci	VARCHAR(512) not null,
                Status	VARCHAR(3) not null,
                Aktywna	BIT not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table " + "PPParGlob" + @"
                add constraint " + "PPParGlob" + @"_PK primary key clustered 
                (OkresO, SyParam)
            alter table " + "PPParGlob" + @"
	            add constraint XOkresy_" + "PPParGlob" + @"_FK1 foreign key 
                    (OkresO)
	             references XOkresy 
                    (OkresO) on update no action on delete no action  
            end
            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show("PPParGlob: " + ostatniKomunikat);
                }
                return false;
            }

            splash.Hide();

            if (!analBazy.DajSingleMode(false))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Trims eight columns from FAFaktNag, redefines TekstDodatkowy there, and adds the
        /// CzyBledny flag to PPTransportDokumenty, stopping at the first helper that reports false.
        /// </summary>
        bool Wersja3_60()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.60";
            if (pokazujKomunikaty)
            {
                splash.Show();
            }

            if (!analBazy.DajSingleMode(true))
            {
                return false;
            }

            ArrayList listaPol = new ArrayList();
            ArrayList listaUsuwanychPol = new ArrayList();

            // As in Wersja3_55, removal entries need only the column name; all eight columns go in
            // one UsunPolaTabeli call.
            listaUsuwanychPol.Clear();
            listaUsuwanychPol.Add(new DefPolTabeli(0, "SporzadzilOperator", "", 0, 0, 0, "", false));
            listaUsuwanychPol.Add(new DefPolTabeli(0, "SporzOperNazwa", "", 0, 0, 0, "", false));
            listaUsuwanychPol.Add(new DefPolTabeli(0, "OdbieraFakture", "", 0, 0, 0, "", false));
            listaUsuwanychPol.Add(new DefPolTabeli(0, "KontoBankowe", "", 0, 0, 0, "", false));
            listaUsuwanychPol.Add(new DefPolTabeli(0, "Bank", "", 0, 0, 0, "", false));
            listaUsuwanychPol.Add(new DefPolTabeli(0, "DrukTermZapl", "", 0, 0, 0, "", false));
            listaUsuwanychPol.Add(new DefPolTabeli(0, "SyZlec", "", 0, 0, 0, "", false));
            listaUsuwanychPol.Add(new DefPolTabeli(0, "WalutaKod", "", 0, 0, 0, "", false));

            if (!analBazy.UsunPolaTabeli("FAFaktNag", listaUsuwanychPol))
            {
                return false;
            }

            listaPol.Clear();
            // This entry goes to ZmienDefPol rather than DodajPolaDoTabeli, so it redefines the
            // existing column with 4000 in the length slot instead of adding a new one.
            listaPol.Add(new DefPolTabeli(0, "TekstDodatkowy", "varchar", 4000, 0, 0, "", false));

            if (!analBazy.ZmienDefPol("FAFaktNag", listaPol))
            {
                return false;
            }

            // This Clear is needed because listaPol still holds the TekstDodatkowy entry; without
            // it that entry would also be sent to DodajPolaDoTabeli for PPTransportDokumenty.
            listaPol.Clear();
            // The flag uses position 9, BIT, 1 in the length slot and "0" for both default
            // strings, so rows that already exist get the value 0 rather than null.
            listaPol.Add(new DefPolTabeli(9, "CzyBledny", "BIT", 1, 0, 0, "0", false, "0"));

            if (!analBazy.DodajPolaDoTabeli("PPTransportDokumenty", listaPol))
            {
                return false;
            }


            splash.Hide();

            if (!analBazy.DajSingleMode(false))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Redefines three date columns of FAFaktNag in one ZmienDefPol call.
        /// </summary>
        bool Wersja3_61()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.61";
            if (pokazujKomunikaty)
            {
                splash.Show();
            }

            if (!analBazy.DajSingleMode(true))
            {
                return false;
            }

            ArrayList listaPol = new ArrayList();

            listaPol.Clear();
            // Both date columns give 10 in the length slot with zero precision and scale and no
            // default string.
            listaPol.Add(new DefPolTabeli(0, "DataSprzedazy", "datetime", 10, 0, 0, "", false));
            listaPol.Add(new DefPolTabeli(0, "DataWystawienia", "datetime", 10, 0, 0, "", false));
            // TerminZaplaty is the only entry in this file whose eighth argument is true; the
            // other two date columns in this call keep false.
            listaPol.Add(new DefPolTabeli(0, "TerminZaplaty", "datetime", 10, 0, 0, "", true));

            if (!analBazy.ZmienDefPol("FAFaktNag", listaPol))
            {
                return false;
            }


            splash.Hide();

            if (!analBazy.DajSingleMode(false))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Widens two code columns of the FAFaktPoz table created in Wersja3_55.
        /// </summary>
        bool Wersja3_62()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.62";
            if (pokazujKomunikaty)
            {
                splash.Show();
            }

            if (!analBazy.DajSingleMode(true))
            {
                return false;
            }

            ArrayList listaPol = new ArrayList();

            listaPol.Clear();
            // Both columns were created as varchar(8) by the Wersja3_55 script; these entries
            // bring them to 16. For example, a 12-character price-list code was too long for the
            // old column but fits after this change. KodPozycjiCennikowej gets the same new width.
            listaPol.Add(new DefPolTabeli(0, "KodCennika", "varchar", 16, 0, 0, "", false));
            listaPol.Add(new DefPolTabeli(0, "KodPozycjiCennikowej", "varchar", 16, 0, 0, "", false));

            if (!analBazy.ZmienDefPol("FAFaktPoz", listaPol))
            {
                return false;
            }


            splash.Hide();

            if (!analBazy.DajSingleMode(false))
            {
                return false;
            }

            return true;
        }
    }
}
