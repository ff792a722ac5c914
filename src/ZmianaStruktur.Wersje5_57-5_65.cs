/*
 * Brings an SQL Server database schema forward step by step, with one private method per target
 * version from 5.57 to 5.65. Every method uses the same frame: set the splash text, show the
 * splash only when pokazujKomunikaty is set, call analBazy.DajSingleMode(true), apply its changes,
 * then hide the splash and call DajSingleMode(false). New columns are passed to
 * analBazy.DodajPolaDoTabeli as a list of DefPolTabeli entries. New or removed tables go through
 * raw SQL in baza.PolBezW, guarded by checks against dbo.sysobjects so that a repeated run skips
 * tables already created or already gone. A false from DajSingleMode, DodajPolaDoTabeli,
 * ZmienDefPol or a failed guarded table creation makes the method return false at once.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using Infra.Bazy;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        //*********************************************************************
        //  Zmiany struktur dla wersji nowszych niż 5.56 -------------------------------
        //*********************************************************************

        private bool Wersja5_57()
        {
            // The text is set before Show so the splash appears with this version's label, and it
            // is assigned even when the splash stays hidden.
            splash.Napis = "Zmieniam struktury do wersji 5.57";
            if (pokazujKomunikaty)
                splash.Show();
            // The DajSingleMode(true) call comes before any schema change, so if it returns false
            // the method stops before touching any table.
            if (!analBazy.DajSingleMode(true))
                return false;

            // One list is reused for every table below, and it is cleared before each batch so
            // that each call receives only the columns meant for its own table.
            ArrayList al = new ArrayList();

            //Uzupełnienie struktury bazy danych o definicje baz

            String sql = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('FAPodstZwVAT')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table FAPodstZwVAT(
                    PodstawaZwVAT varchar(256) not null,
                    Opis varchar(256) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table FAPodstZwVAT
                        add constraint FAPodstZwVAT_PK primary key clustered(PodstawaZwVAT)
                end
            ";
            // The sysobjects check with OBJECTPROPERTY IsUserTable = 1 skips the whole begin-end
            // block when a user table of that name exists. The primary key is therefore added only
            // together with a fresh table, and a rerun does nothing.
            try
            {
                // The CREATE and ALTER run inside one transaction opened here, which is closed
                // with true once PolBezW returns without throwing.
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                // On any exception the transaction is closed with false, and the message is
                // prefixed with the table name so the failing step can be told apart. The full
                // exception text, stack trace included, is kept in ostatniKomunikat whether or not
                // a message box is shown.
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "FAPodstZwVAT: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                // Returning here skips the splash.Hide and DajSingleMode(false) calls at the end
                // of the method, as does every other early false return in this file.
                return false;
            }

            //---------------------- Definicje pól --------------------
            al.Clear();
            // NrKSeF gets the same definition here on the invoice header extra-info table and
            // below on the correction header table, so both header kinds carry the same column.
            al.Add(new DefPolTabeli(16, "NrKSeF", "varchar", 128, 0, 0, "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("FAFaktNagDodInfo", al))
                return false;

            al.Clear();
            // PodstawaZwVAT is declared varchar 256 here and for the correction lines, the same
            // width as the primary key column of the FAPodstZwVAT table created above.
            al.Add(new DefPolTabeli(13, "PodstawaZwVAT", "varchar", 256, 0, 0, "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("FAFaktPozDodInfo", al))
                return false;

            al.Clear();
            al.Add(new DefPolTabeli(7, "NrKSeF", "varchar", 128, 0, 0, "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("FAKorNagDodInfo", al))
                return false;

            al.Clear();
            al.Add(new DefPolTabeli(8, "PodstawaZwVAT", "varchar", 256, 0, 0, "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("FAKorPozDodInfo", al))
                return false;

            // Hiding comes before leaving single mode, and a false from DajSingleMode(false) is
            // the only way this method fails after all its changes are applied.
            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Adds one column, RodzRejKSeF, to FARejFakt inside the usual splash and single-mode
        /// frame.
        /// </summary>
        private bool Wersja5_58()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.58";
            if (pokazujKomunikaty)
                splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList al = new ArrayList();

            //---------------------- Definicje pól --------------------
            al.Clear();
            al.Add(new DefPolTabeli(15, "RodzRejKSeF", "varchar", 12, 0, 0, "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("FARejFakt", al))
                return false;

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }


        /// <summary>
        /// Adds five columns to KPSlRodzOdlicz in one DodajPolaDoTabeli call, then passes baza to
        /// DaneInstalacyjne.DopiszWersja5_59. A false from either of them stops the method.
        /// </summary>
        private bool Wersja5_59()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.59";
            if (pokazujKomunikaty)
                splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList al = new ArrayList();

            //---------------------- Definicje pól --------------------
            al.Clear();
            al.Add(new DefPolTabeli( 4, "SymbolPIT", "varchar", 10, 0, 0,  "''", false, "''"));
            // The numeric columns take "0" where the text columns take "''", so each default
            // string matches the type of its column.
            al.Add(new DefPolTabeli( 5, "NrWzoru", "smallint", 16, 0, 0,  "0", false, "0"));
            al.Add(new DefPolTabeli( 6, "NrPola", "smallint", 16, 0, 0,  "0", false, "0"));
            al.Add(new DefPolTabeli( 7, "LimitRok", "decimal", 0, 15, 2,  "0", false, "0"));
            al.Add(new DefPolTabeli( 8, "KodKlucza", "varchar", 7, 0, 0,  "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("KPSlRodzOdlicz", al))
                return false;

            // This is called only after DodajPolaDoTabeli has reported success, with the same baza
            // object the rest of the class uses.
            if (!DaneInstalacyjne.DopiszWersja5_59(baza))
                return false;

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }


        /// <summary>
        /// Makes no schema change: it only shows the splash, enters single mode and leaves it
        /// again, returning false if either DajSingleMode call does.
        /// </summary>
        private bool Wersja5_60()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.60";
            if (pokazujKomunikaty)
                splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }



        /// <summary>
        /// Copies the PIT-4R income-code rows of model 12 for 2022 over to model 13 for 2023, and
        /// registers that model in XSlFormularzePodatkowe.
        /// </summary>
        private bool Wersja5_61()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.61";
            if (pokazujKomunikaty)
                splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            string sql;
            DataTable dt = new DataTable();
            // If any 2023 model 13 row already exists in KPTPrzychPIT, the whole copy is skipped,
            // which keeps a rerun from inserting the codes twice. The check looks at the target
            // rows, not at XSlFormularzePodatkowe.
            dt = baza.PolDajDT_DA("select * from KPTPrzychPIT where rok=2023 and SymbPit='PIT-4R' and NumerWzoru=13");
            if (dt.Rows.Count <= 0)
            {
                // The form row has its own NOT EXISTS guard, so it is not duplicated when the code
                // rows are missing but the form entry is already there.
                sql = @"if not exists 
                (select * from XSlFormularzePodatkowe where SymbDeklaracji = 'PIT-4R' and Rok = 2023 and NumerWzoru = 13)
                insert into XSlFormularzePodatkowe (SymbDeklaracji, Rok, NumerWzoru, 
                    McOd, Opis, ProgramObslugi, Oper, DataCzas) 
                values
                ('PIT-4R', 2023, 13, 1, 'Deklaracja roczna o pobranych zaliczkach na podatek dochodowy', 'ePodatnik', 'Instalacja', getdate())";
                // No transaction or try block is used in this method. An exception from this
                // insert or any insert below therefore leaves the method by throwing, not by
                // returning false.
                baza.PolBezW(sql);

                // dt now holds the 2022 source rows. Each row is copied with Rok changed to 2023
                // and NumerWzoru to 13, while KodPrzych and NrPolaPrzych stay as read.
                dt = baza.PolDajDT_DA("select * from KPTPrzychPIT where rok=2022 and SymbPit='PIT-4R' and NumerWzoru=12");
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // The income code is sent as an AnsiString parameter whose size is its own
                    // length, so a five-character code gives size 5.
                    string kodPrzych = dt.Rows[i]["KodPrzych"].ToString();
                    // A NULL field number, which this copy writes for negative numbers, is read
                    // as -1 and written back as NULL.
                    int nrPola = dt.Rows[i]["NrPolaPrzych"] == DBNull.Value ? -1 : int.Parse(dt.Rows[i]["NrPolaPrzych"].ToString());
                    // For a stored field number of 37, the second parameter is the int 37 typed as
                    // Int16 with size 2. For the NULL case it is DBNull.Value with size 1.
                    baza.PolBezW(@"insert into KPTPrzychPIT(Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                                    values (2023, @0, 'PIT-4R', 13, @1, 'INSTALACJA', GetDate())",
                                              kodPrzych, DbType.AnsiString, kodPrzych.Length,
                                              nrPola < 0 ? DBNull.Value : (object)nrPola, DbType.Int16, nrPola < 0 ? 1 : 2);
                }
            }
            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }


        /// <summary>
        /// Adds the bit column GodzSNiW_Noc to KPKalenNorRok, with "0" as both default strings.
        /// </summary>
        private bool Wersja5_62()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.62";
            if (pokazujKomunikaty)
                splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList al = new ArrayList();

            //---------------------- Definicje pól --------------------
            al.Clear();
            al.Add(new DefPolTabeli(15, "GodzSNiW_Noc", "bit", 1, 0, 0, "0", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("KPKalenNorRok", al))
                return false;

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }



        /// <summary>
        /// Drops a set of tables and then recreates the EMS dictionary tables and EMKaIM from
        /// scratch, so any rows those tables held before are gone afterwards.
        /// </summary>
        private bool Wersja5_63()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.63";
            if (pokazujKomunikaty)
                splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            // fk is filled only at the end, from the foreign keys removed between EMSZakl and
            // EMSMag.
            ArrayList fk = new ArrayList();
            
            // These foreign keys are removed first because SQL Server refuses to drop a table that
            // a foreign key still references. The results of these five calls are not checked.
            analBazy.UsunFKMiedzyTabelami("EMKAIM", "ISKAIM");
            analBazy.UsunFKMiedzyTabelami("EMKAIM", "EMKAMA");
            analBazy.UsunFKMiedzyTabelami("EMKAIM", "XSZlecMat");
            analBazy.UsunFKMiedzyTabelami("EMKaMa", "EMKaMaObroty");
            analBazy.UsunFKMiedzyTabelami("EMMagazyny", "XPodmDok");

            

            // Each drop is guarded by an existence check, so a missing table is skipped. None of
            // these statements sits in a try block, so a failing drop leaves the method by an
            // exception rather than a false return.
            String sql = @"if exists
                (select * from dbo.sysobjects where id = object_id('ISKAIM')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                    drop table ISKAIM";
            baza.PolBezW(sql); 
            
            
            sql = @"if exists
                (select * from dbo.sysobjects where id = object_id('ISCN')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                    drop table ISCN";
            baza.PolBezW(sql); 
            
            sql = @"if exists
                (select * from dbo.sysobjects where id = object_id('EMTran')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                    drop table EMTran";
            baza.PolBezW(sql); 
            
            sql = @"if exists
                (select * from dbo.sysobjects where id = object_id('EMKAIM')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                    drop table EMKAIM";
            baza.PolBezW(sql); 
            
            sql = @"if exists
                (select * from dbo.sysobjects where id = object_id('EMDokOper')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                    drop table EMDokOper";
            baza.PolBezW(sql); 
            
            sql = @"if exists
                (select * from dbo.sysobjects where id = object_id('EMGrAsort')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                    drop table EMGrAsort";
            baza.PolBezW(sql); 
            
            sql = @"if exists
                (select * from dbo.sysobjects where id = object_id('EMKaMa')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                    drop table EMKaMa";
            baza.PolBezW(sql); 
            
            sql = @"if exists
                (select * from dbo.sysobjects where id = object_id('EMKaMaObroty')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                    drop table EMKaMaObroty";
            baza.PolBezW(sql); 
            
            sql = @"if exists
                (select * from dbo.sysobjects where id = object_id('EMMagDok')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                    drop table EMMagDok";
            baza.PolBezW(sql); 

            sql = @"if exists
                (select * from dbo.sysobjects where id = object_id('EMOkresySprawozdawcze')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                    drop table EMOkresySprawozdawcze";
            baza.PolBezW(sql); 
            
            sql = @"if exists
                (select * from dbo.sysobjects where id = object_id('EMOkresyStatusyRejestracji')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                    drop table EMOkresyStatusyRejestracji";
            baza.PolBezW(sql); 
            
            sql = @"if exists
                (select * from dbo.sysobjects where id = object_id('EMRoAsort')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                    drop table EMRoAsort";
            baza.PolBezW(sql); 
            
            sql = @"if exists
                (select * from dbo.sysobjects where id = object_id('EMParGlob')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                    drop table EMParGlob";
            baza.PolBezW(sql); 
            
            sql = @"if exists
                (select * from dbo.sysobjects where id = object_id('EMParRoAsort')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                    drop table EMParRoAsort";
            baza.PolBezW(sql); 
            
            sql = @"if exists
                (select * from dbo.sysobjects where id = object_id('EMMagazyny')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                    drop table EMMagazyny";
            baza.PolBezW(sql); 
            
            sql = @"if exists
                (select * from dbo.sysobjects where id = object_id('EMSDok')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                    drop table EMSDok";
            baza.PolBezW(sql); 
            
            sql = @"if exists
                (select * from dbo.sysobjects where id = object_id('EMSGrup')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                    drop table EMSGrup";
            baza.PolBezW(sql); 
            
            sql = @"if exists
                (select * from dbo.sysobjects where id = object_id('EMSJeMi')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                    drop table EMSJeMi";
            baza.PolBezW(sql); 
            
            sql = @"if exists
                (select * from dbo.sysobjects where id = object_id('EMSMag')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                    drop table EMSMag";
            baza.PolBezW(sql); 
            
            sql = @"if exists
                (select * from dbo.sysobjects where id = object_id('EMSRoAs')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                    drop table EMSRoAs";
            baza.PolBezW(sql); 
            
            sql = @"if exists
                (select * from dbo.sysobjects where id = object_id('EMSZakl')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                    drop table EMSZakl";
            baza.PolBezW(sql); 
            
            sql = @"if exists
                (select * from dbo.sysobjects where id = object_id('EMTypyAsort')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                    drop table EMTypyAsort";
            baza.PolBezW(sql); 
            

            // XJeMiary is dropped with the rest but is not recreated below.
            sql = @"if exists
                (select * from dbo.sysobjects where id = object_id('XJeMiary')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                    drop table XJeMiary";
            baza.PolBezW(sql); 

            // Because the drops above removed any earlier copy, this batch creates EMSJeMi empty.
            // Its unique constraint on SyJeMi lets EMKaIM reference that column by foreign key
            // further down, since SQL Server needs a primary key or unique constraint on a
            // referenced column.
            sql = @"if not exists
                (select * from dbo.sysobjects where id = object_id('EMSJeMi')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    create table EMSJeMi( 
                    Id_SJeMi int IDENTITY(1,1) not null,
                    SyJeMi varchar(10) not null, 
                    NaJeMi varchar(50) not null, 
                    KodGUS int not null, 
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    ALTER TABLE EMSJeMi ADD CONSTRAINT EMSJeMi_PK PRIMARY KEY CLUSTERED (Id_SJeMi)
                    ALTER TABLE EMSJeMi ADD CONSTRAINT EMSJeMi_IN1 UNIQUE (SyJeMi);
                end
            ";            
            // Each table has its own transaction and catch, so an error names the table that
            // failed and stops the method before any later table is attempted.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "EMSJeMi: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }


            // The unique constraint on SyGrupy is the target of the SyGrupy foreign key on EMKaIM.
            sql = @"if not exists
                (select * from dbo.sysobjects where id = object_id('EMSGrup')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    create table EMSGrup( 
                    Id_SGrup int IDENTITY(1,1) not null,
                    SyGrupy varchar(6) not null, 
                    NaGrupy varchar(30) not null, 
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    ALTER TABLE EMSGrup ADD CONSTRAINT EMSGrup_PK PRIMARY KEY CLUSTERED (Id_SGrup)
                    ALTER TABLE EMSGrup ADD CONSTRAINT EMSGrup_IN1 UNIQUE (SyGrupy);
                end
            ";
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "EMSGrup: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }



            // The unique constraint on SyRoAs is the target of the RoAs foreign key on EMKaIM.
            sql = @"if not exists
                (select * from dbo.sysobjects where id = object_id('EMSRoAs')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    create table EMSRoAs( 
                    Id_SRoAs int IDENTITY(1,1) not null,
                    SyRoAs varchar(6) not null, 
                    NaRoAs varchar(30) not null, 
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    ALTER TABLE EMSRoAs ADD CONSTRAINT EMSRoAs_PK PRIMARY KEY CLUSTERED (Id_SRoAs)
                    ALTER TABLE EMSRoAs ADD CONSTRAINT EMSRoAs_IN1 UNIQUE (SyRoAs);
                end
            ";
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "EMSRoAs: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }


            // EMSDok is created in the same guarded, transactional way, but no other table created
            // in this method references it.
            sql = @"if not exists
                (select * from dbo.sysobjects where id = object_id('EMSDok')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    create table EMSDok( 
                    Id_SDok int IDENTITY(1,1) not null,
                    SyDok varchar(5) not null, 
                    NaDok varchar(30) not null, 
                    Przych bit not null,                     
                    MM bit not null, 
                    Zlec bit not null, 
                    AutoMM bit not null, 
                    PartSyDok varchar(5) not null, 
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    ALTER TABLE EMSDok ADD CONSTRAINT EMSDok_PK PRIMARY KEY CLUSTERED (Id_SDok)
                    ALTER TABLE EMSDok ADD CONSTRAINT EMSDok_IN1 UNIQUE (SyDok);
                end
            ";
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "EMSDok: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }


            // EMSZakl must exist before EMSMag, because the EMSMag foreign key on SyZak points at
            // the unique SyZak column created here.
            sql = @"if not exists
                (select * from dbo.sysobjects where id = object_id('EMSZakl')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    create table EMSZakl( 
                        Id_SZakl int IDENTITY(1,1) not null,
                        SyZak int not null, 
                        NaZak varchar(60) not null, 
                        AdZak varchar(60) not null, 
            	        Oper varchar(10) not null,
            	        DataCzas datetime not null)

                    ALTER TABLE EMSZakl ADD CONSTRAINT EMSZakl_PK PRIMARY KEY CLUSTERED (Id_SZakl)
                    ALTER TABLE EMSZakl ADD CONSTRAINT EMSZakl_IN1 UNIQUE (SyZak);
                end
            ";
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "EMSZakl: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }


            // The unique key is on the pair SyZak and SyMag, so the same SyMag may repeat under
            // different SyZak values. For example, (1, 1) and (2, 1) are both allowed, but a
            // second (1, 1) is not.
            sql = @"if not exists
                (select * from dbo.sysobjects where id = object_id('EMSMag')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    create table EMSMag( 
                        Id_SMag int IDENTITY(1,1) not null,
                        SyZak int not null, 
                        SyMag int not null, 
                        NaMag varchar(60) not null, 
                        AdMag varchar(60) not null, 
            	        Oper varchar(10) not null,
            	        DataCzas datetime not null)

                    ALTER TABLE EMSMag ADD CONSTRAINT EMSMag_PK PRIMARY KEY CLUSTERED (Id_SMag)
                    ALTER TABLE EMSMag ADD CONSTRAINT EMSMag_IN1 UNIQUE (SyZak, SyMag);
                    ALTER TABLE EMSMag 
                        ADD CONSTRAINT EMSSZakl_EMSMag_FK1 foreign key (SyZak) 
                        REFERENCES EMSZakl (SyZak)
                        on update NO ACTION on delete NO ACTION
                end
            ";
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "EMSMag: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }


            // This batch comes last because its five foreign keys need EMSGrup, EMSRoAs and
            // EMSJeMi to exist. SyGrupy, RoAs and the three JeMi columns are nullable, so a row
            // may leave any of them empty without breaking those keys.
            sql = @"if not exists
                (select * from dbo.sysobjects where id = object_id('EMKaIM')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    create table EMKaIm( 
                        Id_KaIM int IDENTITY(1,1) not null,
                        SyMat varchar(50) not null, 
                        SyGrupy varchar(6) null, 
                        NaMat varchar(100) not null, 
                        Opis varchar(200) not null, 
                        Typ varchar(50) not null, 
                        RoAs varchar(6) null, 
                        Katal varchar(50) not null, 
                        JeMi varchar(10) null, 
                        JeMi2 varchar(10) null, 
                        JeMi3 varchar(10) null, 
                        JeMiW decimal(7,3) not null, 
                        Przel2 decimal(7,3) not null, 
                        Przel3 decimal(7,3) not null, 
                        Min decimal(13,3) not null, 
                        Max decimal(13,3) not null, 
                        Norma varchar(50) not null, 
                        Gatunek varchar(50) not null, 
                        ZalWProd bit not null default 0, 
            	        Oper varchar(10) not null,
            	        DataCzas datetime not null)

                    ALTER TABLE EMKaIM ADD CONSTRAINT EMKaIM_PK PRIMARY KEY CLUSTERED (Id_KaIM)
                    ALTER TABLE EMKaIM ADD CONSTRAINT EMKaIM_IN1 UNIQUE (SyMat);
                    ALTER TABLE EMKaIM 
                        ADD CONSTRAINT EMSGrup_EMKaIM_FK1 foreign key (SyGrupy) 
                        REFERENCES EMSGrup (SyGrupy)
                        on update NO ACTION on delete NO ACTION
                    ALTER TABLE EMKaIM 
                        ADD CONSTRAINT EMSRoAs_EMKaIM_FK2 foreign key (RoAs) 
                        REFERENCES EMSRoAs (SyRoAs)
                        on update NO ACTION on delete NO ACTION
                    ALTER TABLE EMKaIM 
                        ADD CONSTRAINT EMSJeMi_EMKaIM_FK3 foreign key (JeMi) 
                        REFERENCES EMSJeMi (SyJeMi)
                        on update NO ACTION on delete NO ACTION
                    ALTER TABLE EMKaIM 
                        ADD CONSTRAINT EMSJeMi_EMKaIM_FK4 foreign key (JeMi2) 
                        REFERENCES EMSJeMi (SyJeMi)
                        on update NO ACTION on delete NO ACTION
                    ALTER TABLE EMKaIM 
                        ADD CONSTRAINT EMSJeMi_EMKaIM_FK5 foreign key (JeMi3) 
                        REFERENCES EMSJeMi (SyJeMi)
                        on update NO ACTION on delete NO ACTION
                end
            ";
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "EMKaIM: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }
            //--------------------------------------
            fk.Clear();
            // The list returned by removing the keys between EMSZakl and EMSMag is passed straight
            // to DodajFK for EMSMag, so that same list drives the keys added back once both tables
            // exist.
            fk = analBazy.UsunFKMiedzyTabelami("EMSZakl", "EMSMag");
            analBazy.DodajFK("EMSMag", fk);


            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }



        /// <summary>
        /// Calls analBazy.ZmienDefPol rather than DodajPolaDoTabeli for three tables. It passes 0
        /// as the first argument and an empty string where the other methods pass "''".
        /// </summary>
        private bool Wersja5_64()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.64";
            if (pokazujKomunikaty)
                splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList al = new ArrayList();

            //---------------------- Definicje pól --------------------
            al.Clear();
            al.Add(new DefPolTabeli( 0, "Imie1", "varchar", 32, 0, 0, "", false, "''"));
            al.Add(new DefPolTabeli( 0, "Imie2", "varchar", 32, 0, 0, "", false, "''"));
            if (!analBazy.ZmienDefPol("XKOP", al))
                return false;

            al.Clear();
            al.Add(new DefPolTabeli( 0, "Imie1", "varchar", 32, 0, 0, "", false, "''"));
            al.Add(new DefPolTabeli( 0, "Imie2", "varchar", 32, 0, 0, "", false, "''"));
            if (!analBazy.ZmienDefPol("XKOPRodzina", al))
                return false;

            al.Clear();
            al.Add(new DefPolTabeli(0, "Imie", "varchar", 32, 0, 0, "", false, "''"));
            al.Add(new DefPolTabeli(0, "Imie2", "varchar", 32, 0, 0, "", false, "''"));
            // On this table the first column is named Imie, not Imie1 as on the two tables above.
            if (!analBazy.ZmienDefPol("KPKOP_PPKInfo", al))
                return false;

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }


        /// <summary>
        /// Adds LLMMDD_1 and DataCiagl_1 to KPUPStaz in a single DodajPolaDoTabeli call.
        /// </summary>
        private bool Wersja5_65()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.65";
            if (pokazujKomunikaty)
                splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList al = new ArrayList();

            //---------------------- Definicje pól --------------------
            al.Clear();
            al.Add(new DefPolTabeli( 10, "LLMMDD_1", "varchar", 8, 0, 0, "''", false, "''"));
            // The datetime column uses the eight-argument DefPolTabeli form, with true where every
            // other entry in this file passes false and no trailing default string.
            al.Add(new DefPolTabeli( 11, "DataCiagl_1", "datetime", 10, 0, 0, "", true));
            if (!analBazy.DodajPolaDoTabeli("KPUPStaz", al))
                return false;

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }


    }
}
