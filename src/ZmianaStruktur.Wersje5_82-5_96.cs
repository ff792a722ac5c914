/*
 * Brings a database schema forward through versions 5.82 to 5.96, one private method per version,
 * each returning true when its changes went through and false as soon as a checked step fails.
 * Each version sets the splash text and shows it only when pokazujKomunikaty is set. It then calls
 * analBazy.DajSingleMode(true), applies its changes, hides the splash and calls
 * DajSingleMode(false). Column changes are described as DefPolTabeli lists handed to analBazy,
 * while new tables and indexes are created by SQL text run through baza between OtworzTransakcje
 * and ZamknijTransakcje, with the exception text kept in ostatniKomunikat. Foreign keys touching a
 * retyped column are dropped first, kept as KluczeObce entries, and re-added with DodajFK only
 * after every affected column is changed; Wersja5_92 does this for many table/column pairs through
 * DowodNr15Na50 and PrzywrocFKZTabel.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;

using Infra.Formy;
using Infra.Bazy;
using Infra.Narzedzia;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Adds SprzedZakup to FARejFakt and then creates XSlZnacznikiCAS before XTPKZnacznikiCAS;
        /// that order is required because XTPKZnacznikiCAS carries a foreign key onto
        /// XSlZnacznikiCAS, which must already exist when its script runs.
        /// </summary>
        private bool Wersja5_82()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.82";
            // The splash is shown only in interactive runs, while the Hide call at the end runs
            // either way.
            if (pokazujKomunikaty)
                splash.Show();
            // A false result here comes before any change has been attempted, so the version ends
            // with false straight away.
            if (!analBazy.DajSingleMode(true))
                return false;
            System.Collections.ArrayList defPolNowe = new System.Collections.ArrayList();
            System.Collections.ArrayList defPolParent = new System.Collections.ArrayList();
            System.Collections.ArrayList defPolSuroweNowe = new System.Collections.ArrayList();

            // Describes a char column of size 1 whose default text is the SQL literal 'S'; a false
            // result from DodajPolaDoTabeli ends this version.
            defPolNowe.Add(new DefPolTabeli(6, "SprzedZakup", "char", 1, 0, 0, "'S'", false));
            if (!analBazy.DodajPolaDoTabeli("FARejFakt", defPolNowe))
                return false;

            // The sysobjects/OBJECTPROPERTY test turns the script into a no-op when a user table
            // of that name exists, so a rerun skips the whole begin...end block, constraints
            // included. Deleting or renumbering a period in XOkresy cascades to its rows. The
            // self-reference requires every ZnacznikCASParent to match a ZnacznikCAS of the same
            // OkresO and uses no action, as SQL Server does not accept cascading actions on a key
            // that references its own table.
            string sqlNowe = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('XSlZnacznikiCAS')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table XSlZnacznikiCAS(
                    OkresO smallint not null,
                    PoziomZnaczCAS int not null,
                    ZnacznikCAS varchar(50) not null,
                    NazwaZnacznika varchar(256) not null,
                    NazwaOstPoziom varchar(256) not null,
                    ZnacznikCASParent varchar(50) not null,
                    CzyOstatniPoziom bit not null,
                    StronaSalda varchar(2) not null,
                    RdZnaczCAS varchar(2) not null,
                    NrZOiS int not null,
                    ZnacznikCIT varchar(50) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table XSlZnacznikiCAS
                        add constraint XSlZnacznikiCAS_PK primary key clustered(OkresO, ZnacznikCAS)

                    alter table XSlZnacznikiCAS
                        add constraint XOkresy_XSlZnacznikiCAS_FK1 foreign key 
                            (OkresO)
                        references XOkresy
                            (OkresO)
                            on update cascade on delete cascade

                    alter table XSlZnacznikiCAS
                        add constraint XSlZnacznikiCAS_XSlZnacznikiCAS_FK1 foreign key 
                            (OkresO, ZnacznikCASParent)
                        references XSlZnacznikiCAS
                            (OkresO, ZnacznikCAS)
                            on update no action on delete no action
                end
            ";
            // The script runs inside a transaction opened on baza and is closed with true when
            // PolBezW completes without throwing.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlNowe);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                // Any exception is answered with ZamknijTransakcje(false) before reporting, then
                // the version returns false.
                baza.ZamknijTransakcje(false);
                // ostatniKomunikat gets the table name followed by Exception.ToString(), which
                // holds the exception type, message and stack trace; the message box appears only
                // in interactive runs.
                ostatniKomunikat = "XSlZnacznikiCAS: " + e.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // Same existence guard as above. The key allows one row per OkresO, Konto and
            // single-character NrZnacznika; ZnacznikCAS must exist in XSlZnacznikiCAS for the same
            // period. Deleting a period in XOkresy thus cascades to XSlZnacznikiCAS and from there
            // to these rows.
            sqlNowe = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('XTPKZnacznikiCAS')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table XTPKZnacznikiCAS(
                    OkresO smallint not null,
                    Konto varchar(50) not null,
                    NrZnacznika char(1) not null,
                    ZnacznikCAS varchar(50) not null,
                    JakieSaldo char(1) not null,
                    OperZaloz varchar(10) not null,
                    DataCzasZaloz datetime not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table XTPKZnacznikiCAS
                        add constraint XTPKZnacznikiCAS_PK primary key clustered(OkresO, Konto, NrZnacznika)

                    alter table XTPKZnacznikiCAS
                        add constraint XSlZnacznikiCAS_XTPKZnacznikiCAS_FK1 foreign key 
                            (OkresO, ZnacznikCAS)
                        references XSlZnacznikiCAS
                            (OkresO, ZnacznikCAS)
                            on update cascade on delete cascade
                end
            ";

            // Same commit/rollback pattern; a failure here leaves XSlZnacznikiCAS in place, since
            // its transaction was already closed with true.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlNowe);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "XSlZnacznikiCAS: " + e.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // Only a false result from DajSingleMode(false) can turn a version whose changes all
            // passed into a failure.
            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Makes no structural change: it shows the progress text and enters and leaves single
        /// mode, returning false only if either DajSingleMode call fails.
        /// </summary>
        private bool Wersja5_83()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.83";
            if (pokazujKomunikaty)
                splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            System.Collections.ArrayList defPolNowe = new System.Collections.ArrayList();
            System.Collections.ArrayList defPolParent = new System.Collections.ArrayList();
            System.Collections.ArrayList defPolSuroweNowe = new System.Collections.ArrayList();


            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Same as Wersja5_83: only the progress text and the two DajSingleMode calls.
        /// </summary>
        private bool Wersja5_84()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.84";
            if (pokazujKomunikaty)
                splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            System.Collections.ArrayList defPolNowe = new System.Collections.ArrayList();
            System.Collections.ArrayList defPolParent = new System.Collections.ArrayList();
            System.Collections.ArrayList defPolSuroweNowe = new System.Collections.ArrayList();


            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Same as Wersja5_83: only the progress text and the two DajSingleMode calls.
        /// </summary>
        private bool Wersja5_85()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.85";
            if (pokazujKomunikaty)
                splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            System.Collections.ArrayList defPolNowe = new System.Collections.ArrayList();
            System.Collections.ArrayList defPolParent = new System.Collections.ArrayList();
            System.Collections.ArrayList defPolSuroweNowe = new System.Collections.ArrayList();


            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;

        }


        /// <summary>
        /// Redefines document-number columns as varchar(32) and adds the NrKsef/RodzajKsef columns.
        /// The foreign keys between XIDokDoD, XIPozDoD, XIPozDoDObEw and XIDokDoDZnaczniki are
        /// dropped before NrDokumentu is changed in any of them and re-added only after all four
        /// are changed, since a column cannot be altered while a foreign key uses it.
        /// </summary>
        private bool Wersja5_86()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.86";
            if (pokazujKomunikaty)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            System.Collections.ArrayList defPolNowe = new System.Collections.ArrayList();
            System.Collections.ArrayList defPolParent = new System.Collections.ArrayList();

            System.Collections.ArrayList kluczeDet = new System.Collections.ArrayList();
            System.Collections.ArrayList kluczeMas = new System.Collections.ArrayList();
            System.Collections.ArrayList kluczeDet2 = new System.Collections.ArrayList();

            // Each UsunFKMiedzyTabelami call returns a list that is later handed back to DodajFK:
            // kluczeDet covers XIPozDoD to XIPozDoDObEw, kluczeMas XIDokDoD to XIPozDoD,
            // kluczeDet2 XIDokDoD to XIDokDoDZnaczniki.
            kluczeDet = analBazy.UsunFKMiedzyTabelami("XIPozDoD", "XIPozDoDObEw");
            kluczeMas = analBazy.UsunFKMiedzyTabelami("XIDokDoD", "XIPozDoD");
            kluczeDet2 = analBazy.UsunFKMiedzyTabelami("XIDokDoD", "XIDokDoDZnaczniki");

            defPolNowe.Clear();
            defPolNowe.Add(new DefPolTabeli(0, "NrDokumentu", "varchar", 32, 0, 0, "''", false));

            // A false result from this or the next three ZmienDefPol calls returns before the
            // DodajFK calls below.
            if (!analBazy.ZmienDefPol("XIPozDoDObEw", defPolNowe))
                return false;

            defPolNowe.Clear();
            defPolNowe.Add(new DefPolTabeli(0, "NrDokumentu", "varchar", 32, 0, 0, "''", false));
            if (!analBazy.ZmienDefPol("XIPozDoD", defPolNowe))
                return false;

            defPolNowe.Clear();
            defPolNowe.Add(new DefPolTabeli(0, "NrDokumentu", "varchar", 32, 0, 0, "''", false));
            if (!analBazy.ZmienDefPol("XIDokDoD", defPolNowe))
                return false;

            defPolNowe.Clear();
            defPolNowe.Add(new DefPolTabeli(0, "NrDokumentu", "varchar", 32, 0, 0, "''", false));
            if (!analBazy.ZmienDefPol("XIDokDoDZnaczniki", defPolNowe))
                return false;

            // Each list is re-added on the second table named in its UsunFKMiedzyTabelami call,
            // after all four tables carry the same NrDokumentu definition.
            analBazy.DodajFK("XIPozDoD", kluczeMas);
            analBazy.DodajFK("XIPozDoDObEw", kluczeDet);
            analBazy.DodajFK("XIDokDoDZnaczniki", kluczeDet2);


            defPolNowe.Clear();
            // FKDokNag gets two columns redefined in one call; the next blocks do the same for
            // single columns of FKDekrety, FKRDekrety and FKDokPismaPoz.
            defPolNowe.Add(new DefPolTabeli(0, "DokNr", "varchar", 32, 0, 0, "''", false));
            defPolNowe.Add(new DefPolTabeli(0, "NrPary", "varchar", 32, 0, 0, "''", false));

            if (!analBazy.ZmienDefPol("FKDokNag", defPolNowe))
                return false;

            defPolNowe.Clear();
            defPolNowe.Add(new DefPolTabeli(0, "DekretDokNr", "varchar", 32, 0, 0, "''", false));
            if (!analBazy.ZmienDefPol("FKDekrety", defPolNowe))
                return false;

            defPolNowe.Clear();
            defPolNowe.Add(new DefPolTabeli(0, "NrPary", "varchar", 32, 0, 0, "''", false));
            if (!analBazy.ZmienDefPol("FKRDekrety", defPolNowe))
                return false;

            defPolNowe.Clear();
            defPolNowe.Add(new DefPolTabeli(0, "NrDokPodst", "varchar", 32, 0, 0, "''", false));
            if (!analBazy.ZmienDefPol("FKDokPismaPoz", defPolNowe))
                return false;

            defPolNowe.Clear();
            // NrKsef and RodzajKsef are added to XIDokDoD and FKDokNag, NrKsef alone to FKDekrety
            // and FKDokPismaPoz; Wersja5_87 later redefines NrKsef in these four tables as
            // varchar(40).
            defPolNowe.Add(new DefPolTabeli(76, "NrKsef", "varchar", 32, 0, 0, "''", false));
            defPolNowe.Add(new DefPolTabeli(77, "RodzajKsef", "varchar", 10, 0, 0, "''", false));

            if (!analBazy.DodajPolaDoTabeli("XIDokDoD", defPolNowe))
                return false;

            defPolNowe.Clear();
            defPolNowe.Add(new DefPolTabeli(8, "NrKsef", "varchar", 32, 0, 0, "''", false));
            defPolNowe.Add(new DefPolTabeli(9, "RodzajKsef", "varchar", 10, 0, 0, "''", false));

            if (!analBazy.DodajPolaDoTabeli("FKDokNag", defPolNowe))
                return false;

            defPolNowe.Clear();
            defPolNowe.Add(new DefPolTabeli(10, "NrKsef", "varchar", 32, 0, 0, "''", false));
            if (!analBazy.DodajPolaDoTabeli("FKDekrety", defPolNowe))
                return false;

            defPolNowe.Clear();
            defPolNowe.Add(new DefPolTabeli(18, "NrKsef", "varchar", 32, 0, 0, "''", false));
            if (!analBazy.DodajPolaDoTabeli("FKDokPismaPoz", defPolNowe))
                return false;

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Redefines NrKsef as varchar(40) in the four tables that received it as varchar(32) in
        /// Wersja5_86, so it relies on that column already existing; no keys are dropped around
        /// these changes.
        /// </summary>
        private bool Wersja5_87()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.87";
            if (pokazujKomunikaty)
                splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            System.Collections.ArrayList defPolNowe = new System.Collections.ArrayList();
            System.Collections.ArrayList defPolParent = new System.Collections.ArrayList();
            System.Collections.ArrayList defPolSuroweNowe = new System.Collections.ArrayList();
            System.Collections.ArrayList tabele = new System.Collections.ArrayList();
            System.Collections.ArrayList kluczeObce = new System.Collections.ArrayList();

            defPolNowe.Clear();
            defPolNowe.Add(new DefPolTabeli(0, "NrKsef", "varchar", 40, 0, 0, "''", false));
            if (!analBazy.ZmienDefPol("XIDokDoD", defPolNowe))
                return false;

            defPolNowe.Clear();
            defPolNowe.Add(new DefPolTabeli(0, "NrKsef", "varchar", 40, 0, 0, "''", false));
            if (!analBazy.ZmienDefPol("FKDokNag", defPolNowe))
                return false;

            defPolNowe.Clear();
            defPolNowe.Add(new DefPolTabeli(0, "NrKsef", "varchar", 40, 0, 0, "''", false));
            if (!analBazy.ZmienDefPol("FKDekrety", defPolNowe))
                return false;

            defPolNowe.Clear();
            defPolNowe.Add(new DefPolTabeli(0, "NrKsef", "varchar", 40, 0, 0, "''", false));
            if (!analBazy.ZmienDefPol("FKDokPismaPoz", defPolNowe))
                return false;

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Redefines FAFaktNag.ZamowienieOferta as varchar(50) with '' as default text.
        /// </summary>
        private bool Wersja5_88()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.88";
            if (pokazujKomunikaty)
                splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            System.Collections.ArrayList defPolNowe = new System.Collections.ArrayList();
            System.Collections.ArrayList defPolParent = new System.Collections.ArrayList();
            System.Collections.ArrayList defPolSuroweNowe = new System.Collections.ArrayList();
            System.Collections.ArrayList tabele = new System.Collections.ArrayList();
            System.Collections.ArrayList kluczeObce = new System.Collections.ArrayList();

            defPolNowe.Clear();
            defPolNowe.Add(new DefPolTabeli(0, "ZamowienieOferta", "varchar", 50, 0, 0, "''", false));
            if (!analBazy.ZmienDefPol("FAFaktNag", defPolNowe))
                return false;

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Creates the XMedia_EMail index keyed on (SySlow, SyKlucz, GrMedia) with Zawartosc as an
        /// included column, so lookups by those three columns can read Zawartosc from the index
        /// alone.
        /// </summary>
        private bool Wersja5_89()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.89";
            if (pokazujKomunikaty)
                splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            System.Collections.ArrayList defPolNowe = new System.Collections.ArrayList();
            System.Collections.ArrayList defPolParent = new System.Collections.ArrayList();
            System.Collections.ArrayList defPolSuroweNowe = new System.Collections.ArrayList();
            System.Collections.ArrayList tabele = new System.Collections.ArrayList();
            System.Collections.ArrayList kluczeObce = new System.Collections.ArrayList();

            defPolNowe.Clear();
            // Unlike the table scripts this statement has no existence test: if an index of this
            // name already exists on XMedia, SQL Server raises an error, the transaction is closed
            // with false and the version returns false.
            string sqlNowe = @"CREATE NONCLUSTERED INDEX XMedia_EMail
                            ON dbo.XMedia(SySlow, SyKlucz, GrMedia)
                            INCLUDE(Zawartosc)";
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlNowe);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "XMedia: " + e.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }
            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Adds PodstawaZwolnienia varchar(5) and PrzepisZwolnienia varchar(200) to FAPozCen in one
        /// DodajPolaDoTabeli call, both with '' as default text.
        /// </summary>
        private bool Wersja5_90()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.90";
            if (pokazujKomunikaty)
                splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            System.Collections.ArrayList defPolNowe = new System.Collections.ArrayList();
            System.Collections.ArrayList defPolParent = new System.Collections.ArrayList();
            System.Collections.ArrayList defPolSuroweNowe = new System.Collections.ArrayList();
            System.Collections.ArrayList tabele = new System.Collections.ArrayList();
            System.Collections.ArrayList kluczeObce = new System.Collections.ArrayList();

            defPolNowe.Clear();
            defPolNowe.Add(new DefPolTabeli(17, "PodstawaZwolnienia", "varchar", 5, 0, 0, "''", false));
            defPolNowe.Add(new DefPolTabeli(18, "PrzepisZwolnienia", "varchar", 200, 0, 0, "''", false));
            if (!analBazy.DodajPolaDoTabeli("FAPozCen", defPolNowe))
                return false;

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Adds identification columns to XFirmaCechy and XSlKth, then creates
        /// XFirmaCechySprzedawca, whose foreign key on (SySlow, SyKth) points to XSlKth; the column
        /// additions come first and a false result from either ends the version before the table
        /// script.
        /// </summary>
        private bool Wersja5_91()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.91";
            if (pokazujKomunikaty)
                splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            System.Collections.ArrayList defPolNowe = new System.Collections.ArrayList();
            System.Collections.ArrayList defPolParent = new System.Collections.ArrayList();
            System.Collections.ArrayList defPolSuroweNowe = new System.Collections.ArrayList();
            System.Collections.ArrayList tabele = new System.Collections.ArrayList();
            System.Collections.ArrayList kluczeObce = new System.Collections.ArrayList();

            defPolNowe.Clear();
            // These definitions use the nine-argument DefPolTabeli constructor, with the last
            // argument equal to the default text.
            defPolNowe.Add(new DefPolTabeli(37, "BDO", "varchar", 9, 0, 0, "''", false, "''"));
            defPolNowe.Add(new DefPolTabeli(38, "StatusInfoPodatnika", "varchar", 1, 0, 0, "''", false, "''"));
            defPolNowe.Add(new DefPolTabeli(39, "GLN", "varchar", 13, 0, 0, "''", false, "''"));
            defPolNowe.Add(new DefPolTabeli(40, "EORI", "varchar", 17, 0, 0, "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("XFirmaCechy", defPolNowe))
                return false;

            defPolNowe.Clear();
            // CzyJednPowiazana is a bit column with 0 in both text arguments; GLN and EORI get the
            // same sizes, 13 and 17, as in XFirmaCechy.
            defPolNowe.Add(new DefPolTabeli(25, "CzyJednPowiazana", "bit", 1, 0, 0, "0", false, "0"));
            defPolNowe.Add(new DefPolTabeli(26, "IdWew", "varchar", 16, 0, 0, "''", false, "''"));
            defPolNowe.Add(new DefPolTabeli(27, "GLN", "varchar", 13, 0, 0, "''", false, "''"));
            defPolNowe.Add(new DefPolTabeli(28, "EORI", "varchar", 17, 0, 0, "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("XSlKth", defPolNowe))
                return false;

            // Guarded like the 5.82 tables. The key (SySlow, SyKth, OdDnia) allows several rows
            // per (SySlow, SyKth) pair as long as OdDnia differs; DoDnia is the only nullable
            // column, and rows follow their XSlKth row on update and delete.
            string sqlNowe = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('XFirmaCechySprzedawca')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table XFirmaCechySprzedawca(
                    SySlow varchar(3) not null,
                    SyKth varchar(15) not null,
                    OdDnia datetime not null,
                    DoDnia datetime null,
                    Rola varchar(4) not null,
                    Opis varchar(256) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table XFirmaCechySprzedawca
                        add constraint XFirmaCechySprzedawca_PK primary key clustered(SySlow, SyKth, OdDnia)

                    alter table XFirmaCechySprzedawca
                        add constraint XSlKth_XFirmaCechySprzedawca_FK1 foreign key 
                            (SySlow, SyKth)
                        references XSlKth
                            (SySlow, SyKth)
                            on update cascade on delete cascade
                end
            ";
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlNowe);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "XFirmaCechySprzedawca: " + e.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }
            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Redefines a list of DowodNr-type and SyFormatuNum columns as varchar(50). Each
        /// DowodNr15Na50 call drops the keys touching its column and appends them to shared lists;
        /// every key is restored only after the last column is altered, so a key joining two listed
        /// columns is recreated after both sides have changed.
        /// </summary>
        private bool Wersja5_92()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.92";
            if (pokazujKomunikaty)
                splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            // tabele is read once and used by every call to test whether a table, and its _LOG
            // companion, is listed.
            System.Collections.ArrayList tabele = analBazy.DajNazwyTabel();
            // kluczeObce/nazwyTabel and kluczeObceZTab/nazwyTabDziecka are parallel pairs: entry i
            // of each key list belongs to the table at index i of its name list.
            System.Collections.ArrayList kluczeObce = new System.Collections.ArrayList();
            System.Collections.ArrayList nazwyTabel = new System.Collections.ArrayList();
            System.Collections.ArrayList kluczeObceZTab = new System.Collections.ArrayList();
            System.Collections.ArrayList nazwyTabDziecka = new System.Collections.ArrayList();

            // Each argument has the form 'table - column'; a table missing from tabele makes the
            // call change nothing. The results are ignored, and DowodNr15Na50 always returns true.
            DowodNr15Na50("AMPKOdpis - NrDowFK", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("AMPKOdpisWart - NrDowFK", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("AMRozKDod - NrDowFK", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("AMRozKosz - NrDowFK", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("AMRozKoszK - NrDowFK", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("CZNaliczeniaMc - NrDowKoryg", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("CZNaliczeniaMc - NrDowodu", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("FKDekrety - DowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("FKDekretyDU - DowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("FKDekretyDUWalutaRaportowa - DowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("FKDekretyKlucz - DowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("FKDekretyKonwersja - DowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("FKDekretyWaluta - DowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("FKDekretyWalutaRaportowa - DowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("FKDokKontrahenci - DowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("FKDokNag - DokKorDowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("FKDokNag - DowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("FKDokNagWaluta - DowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("FKDokNagWalutaRaportowa - DowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("FKDokPoz - DowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("FKDokPozDodatkowe - DowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("FKDokPozObEw - DowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("FKDokPozWaluta - DowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("FKDokPozWalutaRaportowa - DowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("FKDokVat - DowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("FKDokVatOperacje - DowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("FKDokVatOperacjePoz - DowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("FKDokZnaczniki - DowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("FKDowNag - DowKorDowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("FKDowNag - DowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("FKDowObEw - DowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("FKRDekrety - DowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("FKRDekretyRozliczenia - DowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("FKRDekretyRozliczenia - DowodNrRozl", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("FKRDekretyRozliczeniaTemp - DowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("FKRDekretyRozliczeniaTemp - DowodNrRozl", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("HBPozycjePrzelewu - DowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("HBWBImpNag - FKNrDowodu", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("KASARaportyObroty - NrDowoduFK", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("MagicDekrety - DowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("MagicDowNag - DowKorDowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("MagicDowNag - DowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("XIDokNagDoD - DowodNr", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("FKFormatyNumDok - SyFormatuNum", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);
            DowodNr15Na50("FKRejestry - SyFormatuNum", tabele, kluczeObce, nazwyTabel, kluczeObceZTab, nazwyTabDziecka);

            // Keys recorded from UsunFKDoTabeli are handed to PrzywrocFKDoTabel first, with the
            // 5.92 text, then the keys dropped from the altered tables themselves go to
            // PrzywrocFKZTabel.
            PrzywrocFKDoTabel(nazwyTabel, kluczeObce, "5.92");
            PrzywrocFKZTabel(nazwyTabDziecka, kluczeObceZTab);

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Handles one 'table - column' pair for Wersja5_92: it drops every foreign key of the
        /// table that includes the column and records what UsunFKDoTabeli returns. It then
        /// redefines the column, and the same column of the table's _LOG companion when listed, as
        /// varchar(50) with its current nullability. Restoring the recorded keys is left to the
        /// caller.
        /// </summary>
        private bool DowodNr15Na50(string pStr, System.Collections.ArrayList tabele, System.Collections.ArrayList kluczeObce, System.Collections.ArrayList nazwyTabel, System.Collections.ArrayList kluczeObceZTab, System.Collections.ArrayList nazwyTabDziecka)
        {
            splash.Napis = "Zmieniam struktury do wersji 5.92 (" + pStr + ")";
            // Example: 'FKRDekretyRozliczenia - DowodNrRozl' splits into two parts, trimmed to
            // table FKRDekretyRozliczenia and column DowodNrRozl. A string without '-' gives one
            // part and the call returns true having changed nothing; parts after a second '-' are
            // ignored.
            string[] wart = pStr.Split(new Char[] { '-' });
            if (wart.Length < 2)
                return true;

            string tab = wart[0].Trim();
            string col = wart[1].Trim();

            // ArrayList.IndexOf compares with string equality, so the name must match an entry of
            // tabele exactly, case included; otherwise nothing is changed and true is returned.
            bool jestTaka = tabele.IndexOf(tab) >= 0;
            string strNullable = "";

            if (jestTaka)
            {
                System.Collections.ArrayList kluczeObcePole = analBazy.DajFKTabeli(tab);
                System.Collections.ArrayList nazwyKlKlucza = new System.Collections.ArrayList();

                // A multi-column key appears once per column in the list, so the names of keys
                // having an entry on col are collected first, each only once.
                foreach (KluczeObce k in kluczeObcePole)
                    if (k.pole == col)
                        if (!nazwyKlKlucza.Contains(k.nazwaKlucza))
                            nazwyKlKlucza.Add(k.nazwaKlucza);

                if (nazwyKlKlucza.Count > 0)
                {
                    System.Collections.ArrayList kluczeDoUsuniecia = new System.Collections.ArrayList();
                    // All entries of those keys are taken, including those for other columns,
                    // since the whole constraint is dropped and must be rebuilt with every column.
                    // Example: a key K with entries for columns A and col yields both entries
                    // here.
                    foreach (KluczeObce k in kluczeObcePole)
                        if (nazwyKlKlucza.Contains(k.nazwaKlucza))
                            kluczeDoUsuniecia.Add(k);

                    // Entries are queued for restoring only when UsunFK returns true; each one is
                    // paired with tab at the same index of nazwyTabDziecka.
                    if (analBazy.UsunFK(tab, kluczeDoUsuniecia))
                        foreach (KluczeObce k in kluczeDoUsuniecia)
                        {
                            kluczeObceZTab.Add(k);
                            nazwyTabDziecka.Add(tab);
                        }
                }

                // Each entry returned by UsunFKDoTabeli goes to kluczeObce, with tab added to
                // nazwyTabel once per entry so the two lists stay the same length.
                System.Collections.ArrayList kl = UsunFKDoTabeli(tab, col);
                for (int i = 0; i < kl.Count; i++)
                {
                    kluczeObce.Add(kl[i]);
                    nazwyTabel.Add(tab);
                }

                // The current nullability is read and written into the statement, since an ALTER
                // COLUMN without NULL or NOT NULL does not keep the column's existing setting in
                // SQL Server.
                strNullable = analBazy.DajDefKolumnyTabeli(tab, col).nullable ? " null " : " not null ";

                // The batch opens its own transaction, adds @@error right after the ALTER and
                // rolls back when it is non-zero. Example: for 'FKDokNag - DowodNr' on a NOT NULL
                // column it runs alter table FKDokNag alter column DowodNr varchar(50) not null.
                string sqlNowe = @"declare @e int
                            select @e = 0
                            begin tran

                            alter table " + tab + " alter column " + col + " varchar(50) " + strNullable +
                            @"
                            select @e = @e + @@error

                            if @e > 0
                               rollback tran
                            else
                               commit tran";
                baza.PolBezW(sqlNowe);
                // The same change is applied to tab + '_LOG' when tabele lists that name, so the
                // log table keeps the same column definition.
                if (tabele.IndexOf(tab + "_LOG") >= 0)
                {
                    sqlNowe = @"declare @e int
                            select @e = 0
                            begin tran

                            alter table " + tab + "_LOG " + " alter column " + col + " varchar(50) " + strNullable +
                            @"
                            select @e = @e + @@error

                            if @e > 0
                               rollback tran
                            else
                               commit tran";
                    baza.PolBezW(sqlNowe);
                }
            }

            return true;
        }

        /// <summary>
        /// Re-adds the keys dropped from the altered tables, calling analBazy.DodajFK once per run
        /// of consecutive entries sharing both key name and table, so it relies on the entries of
        /// one key being adjacent. Example: (K1,T1),(K1,T1),(K2,T1),(K2,T2) gives DodajFK(T1, both
        /// K1 entries), then DodajFK(T1, K2) and DodajFK(T2, K2).
        /// </summary>
        private void PrzywrocFKZTabel(System.Collections.ArrayList nazwyTabDziecka, System.Collections.ArrayList kluczeObce)
        {
            // An empty list means nothing was dropped; returning here also avoids reading index 0
            // below.
            if (kluczeObce.Count == 0)
                return;
            // The first entry seeds the current group, so the first pass through the loop does not
            // send an empty group.
            string sNazwaKlucza = ((KluczeObce)kluczeObce[0]).nazwaKlucza;
            string sTabela = nazwyTabDziecka[0].ToString();
            System.Collections.ArrayList kl = new System.Collections.ArrayList();

            for (int i = 0; i < kluczeObce.Count; i++)
            {
                KluczeObce k = (KluczeObce)kluczeObce[i];
                string sNazwaTab = nazwyTabDziecka[i].ToString();
                if (k.nazwaKlucza != sNazwaKlucza || sNazwaTab != sTabela)
                {
                    // A change of key name or table closes the group; a group is sent only when it
                    // has entries and a non-empty table name.
                    if (!string.IsNullOrEmpty(sTabela) && kl.Count > 0)
                        analBazy.DodajFK(sTabela, kl);
                    sNazwaKlucza = k.nazwaKlucza;
                    sTabela = sNazwaTab;
                    kl = new System.Collections.ArrayList();
                }
                kl.Add(k);
            }
            // The last group is never closed inside the loop, so it is sent here.
            if (!string.IsNullOrEmpty(sTabela) && kl.Count > 0)
                analBazy.DodajFK(sTabela, kl);
        }

        /// <summary>
        /// Only sets, shows and hides the progress text; unlike the other versions it does not
        /// touch single mode and always returns true.
        /// </summary>
        private bool Wersja5_93()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.93";
            if (pokazujKomunikaty)
                splash.Show();
            splash.Hide();
            return true;
        }
        /// <summary>
        /// Adds Lp to FAFaktNagZnaczniki, makes it part of the table's primary key and replaces the
        /// keys between FAFaktNag and FAFaktNagZnaczniki with one key named
        /// FAFaktPoz_FAFaktNagZnaczniki_FK1 whose entries have tabela FAFaktPoz plus an Lp entry.
        /// Lp has to exist before ZmienPKTabeli can include it.
        /// </summary>
        private bool Wersja5_94()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.94";
            if (pokazujKomunikaty)
                splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            System.Collections.ArrayList defPolNowe = new System.Collections.ArrayList();
            System.Collections.ArrayList defPolParent = new System.Collections.ArrayList();
            System.Collections.ArrayList defPolSuroweNowe = new System.Collections.ArrayList();
            System.Collections.ArrayList kluczeObce = new System.Collections.ArrayList();
            System.Collections.ArrayList kluczeObceNowe = new System.Collections.ArrayList();

            defPolNowe.Clear();
            // Lp is an int column with '0' as default text and '1' as the ninth argument, the only
            // definition here where those two differ.
            defPolNowe.Add(new DefPolTabeli(5, "Lp", "int", 5, 0, 0, "0", false, "1"));
            if (!analBazy.DodajPolaDoTabeli("FAFaktNagZnaczniki", defPolNowe))
                return false;

            kluczeObce.Clear();
            kluczeObceNowe.Clear();
            // The old keys between FAFaktNag and FAFaktNagZnaczniki are dropped before the primary
            // key changes; the returned entries serve below as the template of the new key.
            kluczeObce = analBazy.UsunFKMiedzyTabelami("FAFaktNag", "FAFaktNagZnaczniki");

            defPolNowe.Clear();
            // defPolNowe is reused as a list of plain column names in key order, not DefPolTabeli
            // objects; Lp sits between MiesiacSprzedazy and ZnacznikiGrupa.
            defPolNowe.Add("RejestrFaktur"); defPolNowe.Add("NrFaktury"); defPolNowe.Add("RokSprzedazy");
            defPolNowe.Add("MiesiacSprzedazy"); defPolNowe.Add("Lp"); defPolNowe.Add("ZnacznikiGrupa");
            defPolNowe.Add("ZnacznikiSymb");
            if (!analBazy.ZmienPKTabeli("FAFaktNagZnaczniki", defPolNowe))
                return false;

            // Every dropped entry keeps its other fields but gets the new key name and tabela
            // FAFaktPoz. If no keys were dropped, the new key consists of the Lp entry alone.
            for (int i = 0; i < kluczeObce.Count; i++)
            {
                KluczeObce k = (KluczeObce)kluczeObce[i];
                k.nazwaKlucza = "FAFaktPoz_FAFaktNagZnaczniki_FK1";
                k.tabela = "FAFaktPoz";
                kluczeObceNowe.Add(k);
            }
            // The extra entry adds Lp to the key, with the two cascade arguments; DodajFK receives
            // all entries as one list on FAFaktNagZnaczniki.
            KluczeObce kN = new KluczeObce("FAFaktPoz_FAFaktNagZnaczniki_FK1", "FAFaktPoz", "Lp", "cascade", "cascade");
            kluczeObceNowe.Add(kN);
            analBazy.DodajFK("FAFaktNagZnaczniki", kluczeObceNowe);

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }
        /// <summary>
        /// Adds RodzRejKSeF varchar(12) with '' as default text to FARejFakt, the table that
        /// received SprzedZakup in Wersja5_82.
        /// </summary>
        private bool Wersja5_95()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.95";
            if (pokazujKomunikaty)
                splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;
            System.Collections.ArrayList defPolNowe = new System.Collections.ArrayList();
            System.Collections.ArrayList defPolParent = new System.Collections.ArrayList();
            System.Collections.ArrayList defPolSuroweNowe = new System.Collections.ArrayList();
            System.Collections.ArrayList kluczeObce = new System.Collections.ArrayList();
            System.Collections.ArrayList kluczeObceNowe = new System.Collections.ArrayList();

            defPolNowe.Clear();
            defPolNowe.Add(new DefPolTabeli(0, "RodzRejKSeF", "varchar", 12, 0, 0, "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("FARejFakt", defPolNowe))
                return false;

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }
        /// <summary>
        /// Adds DataSprzedazy datetime to FAKorNag; unlike the other added columns it passes an
        /// empty default text and true as the eighth argument.
        /// </summary>
        private bool Wersja5_96()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.96";
            if (pokazujKomunikaty)
                splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;
            System.Collections.ArrayList defPolNowe = new System.Collections.ArrayList();
            System.Collections.ArrayList defPolParent = new System.Collections.ArrayList();
            System.Collections.ArrayList defPolSuroweNowe = new System.Collections.ArrayList();
            System.Collections.ArrayList kluczeObce = new System.Collections.ArrayList();
            System.Collections.ArrayList kluczeObceNowe = new System.Collections.ArrayList();

            defPolNowe.Clear();
            defPolNowe.Add(new DefPolTabeli(9, "DataSprzedazy", "datetime", 10, 0, 0, "", true));
            if (!analBazy.DodajPolaDoTabeli("FAKorNag", defPolNowe))
                return false;

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }
    }
}
