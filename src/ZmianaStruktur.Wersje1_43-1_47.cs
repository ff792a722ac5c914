/*
 * Upgrades the database schema in steps for versions 1.43 to 1.47, one private method per version,
 * each returning true only if every step succeeded. Every method sets the splash text and calls
 * analBazy.DajSingleMode(true) before any change, then works through column, key and foreign-key
 * edits via analBazy and raw SQL batches run through baza, and calls DajSingleMode(false) at the
 * end. The first step that reports false makes the method return false at once, so later steps of
 * that version do not run. Later versions change tables created by earlier ones (XSZlec in
 * Wersja1_45, EMKaMa in Wersja1_47), so the methods must run in version order.
 */
namespace Infra.Narzedzia
{
    using Infra.Bazy;
    using Infra.Formy;
    using System;
    using System.Collections;
    using System.Windows.Forms;

    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Brings the schema to 1.43 through a fixed sequence of steps. It widens columns in two
        /// log tables, rebuilds keys and drops columns in EMRoAsort, XStanKosz and EMMagazyny, and
        /// adds and fills IdMedia in XMedia before making it part of the key. It then creates the
        /// XSZlec tables and appends Akcja to the key of every _LOG table. The list built for each
        /// call is cleared first because ArrayList keeps earlier entries, which would otherwise be
        /// passed to the next analBazy call.
        /// </summary>
        private bool Wersja1_43()
        {
            ArrayList list = new ArrayList();
            this.splash.Napis = "Zmieniam struktury do wersji 1.43";
            // Nothing has been changed yet when this call runs, so returning false here leaves the
            // database as it was.
            if (!this.analBazy.DajSingleMode(true)) { return false; }
            // Table names are read once, before any change, and used only to decide whether the
            // two _LOG tables exist; the other tables below are edited without such a check.
            ArrayList list2 = this.analBazy.DajNazwyTabel();
            if (list2.Contains("EMRoAsort_LOG"))
            {
                list.Clear();
                list.Add(new DefPolTabeli(0, "SyRoAs", "varchar", 10, 0, 0, "", false));
                if (!this.analBazy.ZmienDefPol("EMRoAsort_LOG", list)) { return false; }
            }
            if (list2.Contains("XStanKosz_LOG"))
            {
                list.Clear();
                list.Add(new DefPolTabeli(0, "SyStan", "varchar", 10, 0, 0, "", false));
                if (!this.analBazy.ZmienDefPol("XStanKosz_LOG", list)) { return false; }
            }
            // EMRoAsort gets the key (OkresO, SyRoAs) before SyParRoAsCiag is dropped, so the new
            // key never names the removed column. XStanKosz and EMMagazyny follow the same
            // key-then-drop order.
            list.Clear();
            list.Add("OkresO");
            list.Add("SyRoAs");
            if (!this.analBazy.ZmienPKTabeli("EMRoAsort", list)) { return false; }
            list.Clear();
            list.Add(new DefPolTabeli(0, "SyParRoAsCiag", "varchar", 13, 0, 0, "", false, ""));
            if (!this.analBazy.UsunPolaTabeli("EMRoAsort", list)) { return false; }
            list.Clear();
            list.Add("OkresO");
            list.Add("SyStan");
            if (!this.analBazy.ZmienPKTabeli("XStanKosz", list)) { return false; }
            list.Clear();
            list.Add(new DefPolTabeli(0, "SyZaStan", "", 0, 0, 0, "", false, ""));
            if (!this.analBazy.UsunPolaTabeli("XStanKosz", list)) { return false; }
            list.Clear();
            // The trailing "''" matches the empty IdMedia value that the numbering script below
            // looks for when it picks rows to number.
            list.Add(new DefPolTabeli(3, "IdMedia", "varchar", 3, 0, 0, "", false, "''"));
            if (!this.analBazy.DodajPolaDoTabeli("XMedia", list)) { return false; }
            list.Clear();
            list.Add("OkresO");
            list.Add("SyMag");
            if (!this.analBazy.ZmienPKTabeli("EMMagazyny", list)) { return false; }
            list.Clear();
            list.Add(new DefPolTabeli(0, "SyZaMa", "varchar", 6, 0, 0, "", false));
            if (!this.analBazy.UsunPolaTabeli("EMMagazyny", list)) { return false; }
            list.Clear();
            list.Add(new DefPolTabeli(0, "DowodBezFaktury", "bit", 1, 0, 0, "", false));
            if (!this.analBazy.UsunPolaTabeli("FKDowNag", list)) { return false; }
            list.Clear();
            list.Add(new DefPolTabeli(0, "NIPUE", "varchar", 20, 0, 0, "", false));
            if (!this.analBazy.UsunPolaTabeli("FKDokKontrahenci", list)) { return false; }
            list.Clear();
            // The first argument looks like the column position, so these two bit columns are
            // placed at positions 15 and 18, both defaulting to 0.
            list.Add(new DefPolTabeli(15, "DekretRoznicaKorsowaWN", "bit", 1, 0, 0, "0", false, "0"));
            list.Add(new DefPolTabeli(18, "DekretRoznicaKorsowaMA", "bit", 1, 0, 0, "0", false, "0"));
            if (!this.analBazy.DodajPolaDoTabeli("FKDekrety", list)) { return false; }
            // Three columns of FKDekretyWaluta are renamed one at a time, and each failed rename
            // stops the upgrade before the next one.
            if (!this.analBazy.ZmienNazweKolumny("FKDekretyWaluta", "DekretTataKursuWN", "DekretDataKursuWN")) { return false; }
            if (!this.analBazy.ZmienNazweKolumny("FKDekretyWaluta", "RursRozlWN", "KursRozlWN")) { return false; }
            if (!this.analBazy.ZmienNazweKolumny("FKDekretyWaluta", "RursRozlMA", "KursRozlMA")) { return false; }
            // Each XMedia row that still has IdMedia = '' gets a running number within its SySlow
            // and SyKlucz, 0, 1, 2 and so on, converted implicitly to varchar(3). For example,
            // three rows sharing SySlow and SyKlucz get '0', '1' and '2', so they no longer
            // collide under the new key. Because the cursor filters on '', rows numbered on an
            // earlier run are left as they are.
            string polecenie = @"
                Declare @licznik int
                Declare @SySlow varchar(3), @SyKlucz varchar(15), @SyMedia varchar(15)

                Select @licznik=0

                Declare licznik_cursor cursor for 
	                select SySlow, SyKlucz, SyMedia from XMedia where IdMedia=''
	                for update of SySlow, SyKlucz, SyMedia

                Open licznik_cursor
                fetch next from licznik_cursor into @SySlow, @SyKlucz, @SyMedia

                while @@fetch_status=0
                begin
	                select @licznik=count(*) from XMedia
		                where SySlow=@SySlow and SyKlucz=@SyKlucz and IdMedia<>''
	                update XMedia set IdMedia=@licznik 
		                where SySlow=@SySlow and SyKlucz=@SyKlucz and SyMedia=@Symedia
	                select @licznik=@licznik+1
	                fetch next from licznik_cursor into @SySlow, @SyKlucz, @SyMedia
                end

                close licznik_cursor
                deallocate licznik_cursor
            ";
            // The numbering script runs in its own connection and transaction and must finish
            // before XMedia's key is changed below. Rows left at '' in the same SySlow and SyKlucz
            // would otherwise break the new key.
            try
            {
                this.baza.OtworzPolaczenie();
                this.baza.OtworzTransakcje();
                this.baza.PolBezW(polecenie);
                this.baza.ZamknijTransakcje(true);
                this.baza.ZamknijPolaczenie();
            }
            catch (Exception exception)
            {
                // The full exception text is kept in ostatniKomunikat and shown only when
                // pokazujKomunikaty is set. The transaction is then closed with false, the
                // connection is closed, and the method returns false, so the key changes and
                // tables below are not touched.
                ostatniKomunikat = exception.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                this.baza.ZamknijTransakcje(false);
                this.baza.ZamknijPolaczenie();
                return false;
            }
            // The new XMedia key (SySlow, SyKlucz, IdMedia) depends on IdMedia already holding
            // distinct numbers within each SySlow and SyKlucz pair.
            list.Clear();
            list.Add("SySlow");
            list.Add("SyKlucz");
            list.Add("IdMedia");
            if (!this.analBazy.ZmienPKTabeli("XMedia", list)) { return false; }
            // Each CREATE TABLE is guarded by a sysobjects lookup, so a rerun skips tables that
            // already exist, together with their constraints. The order matters for the foreign
            // keys: XSZlecGrupy comes before XSZlec, and XSZlec before XSZlecWyk and XSZlecMat,
            // which reference it. XStanKosz and EMKAIM must already exist.
            polecenie = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('XSZlecGrupy') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XSZlecGrupy (
                OkresO smallint not null,
                SyGrZlec varchar(10) not null,
                NaGrZlec varchar(30) not null,
                Opis varchar(80) not null,
                Aktywna bit not null,
                Status varchar(3) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XSZlecGrupy
                add constraint XSZlecGrupy_PK primary key clustered 
                (OkresO, SyGrZlec)
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XSZlec') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XSZlec (
                OkresO smallint not null,
                SyZlec varchar(20) not null,
                SySlow varchar(3) not null,
                SyZak varchar(3) not null,
                NaZlec varchar(30) not null,
                SyGrZlec varchar(10) not null,
                SyStan varchar(10) null,
                DzOtw datetime not null,
                DzZam datetime null,
                DzTerminWyk datetime null,
                Dawca bit not null,
                DawcaSlow varchar(3) not null,
                DawcaSymb varchar(15) not null,
                Opis varchar(80) not null,
                Status varchar(3) not null,
                OperOtw varchar(10) not null,
                DataOtw datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XSZlec
                add constraint XSZlec_PK primary key clustered 
                (OkresO, SyZlec)
            alter table XSZlec
                add constraint XStanKosz_XSZlec_FK1 foreign key 
                    (OkresO, SyStan)
                 references XStanKosz (OkresO, SyStan) 
                    on update NO ACTION on delete NO ACTION
            alter table XSZlec
                add constraint XSZlecGrupy_XSZlec_FK1 foreign key
                    (OkresO, SyGrZlec)
                references XSZlecGrupy (OkresO, SyGrZlec)
                    on update NO ACTION on delete NO ACTION  
           end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XSZlecWyk') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XSZlecWyk (
                OkresO smallint not null,
                SyStan varchar(10) not null,
                SyZlec varchar(20) not null,
                SyZak varchar(3) not null,
                DzOtw datetime not null,
                DzZam datetime null,
                DzTerminWyk datetime null,
                Opis varchar(80) not null,
                Status varchar(3) not null,
                OperOtw varchar(10) not null,
                DataOtw datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XSZlecWyk
                add constraint XSZlecWyk_PK primary key clustered 
                (OkresO, SyStan, SyZlec)
            alter table XSZlecWyk
                add constraint XStanKosz_XSZlecWyk_FK1 foreign key 
                    (OkresO, SyStan)
                 references XStanKosz (OkresO, SyStan) 
                    on update NO ACTION on delete NO ACTION
            alter table XSZlecWyk
                add constraint XSZlec_XSZlecWyk_FK1 foreign key
                    (OkresO, SyZlec)
                references XSZlec (OkresO, SyZlec)
                    on update NO ACTION on delete NO ACTION  
           end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XSZlecMat') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XSZlecMat (
                OkresO smallint not null,
                SyZlec varchar(20) not null,
                SyMat varchar(30) not null,
                NormaIlo decimal(12,3) not null,
                NormaWar decimal(12,2) not null,
                Opis varchar(80) not null,
                Status varchar(3) not null,
                Aktywny bit not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XSZlecMat
                add constraint XSZlecMat_PK primary key clustered 
                (OkresO, SyZlec, SyMat)
            alter table XSZlecMat
                add constraint XSZlec_XSZlecMat_FK1 foreign key 
                    (OkresO, SyZlec)
                 references XSZlec (OkresO, SyZlec) 
                    on update NO ACTION on delete NO ACTION
            alter table XSZlecMat
                add constraint EMKAIM_XSZlecMat_FK1 foreign key
                    (OkresO, SyMat)
                references EMKAIM (OkresO, SyMat)
                    on update NO ACTION on delete NO ACTION  
           end

";
            // This uses the same open, transaction, execute and close sequence as the numbering
            // script. An exception rolls nothing past this batch and returns false before the _LOG
            // keys are changed.
            try
            {
                this.baza.OtworzPolaczenie();
                this.baza.OtworzTransakcje();
                this.baza.PolBezW(polecenie);
                this.baza.ZamknijTransakcje(true);
                this.baza.ZamknijPolaczenie();
            }
            catch (Exception exception3)
            {
                ostatniKomunikat = exception3.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                this.baza.ZamknijTransakcje(false);
                this.baza.ZamknijPolaczenie();
                return false;
            }

            // Table names are read again so the list reflects the current database after the
            // tables above were created.
            ArrayList nazwy = this.analBazy.DajNazwyTabel();
            ArrayList list3 = new ArrayList();
            list3.Clear();
            // Names are upper-cased before the suffix test, so a table ending in _log or _Log is
            // also collected. Collecting into list3 first keeps the loop below from reusing nazwy
            // while it is being enumerated.
            foreach (string nazwa in nazwy)
            {
                if (nazwa.ToUpper().EndsWith("_LOG")) list3.Add(nazwa);
            }
            foreach (string nazwa in list3)
            {
                nazwy = this.analBazy.DajPKTabeli(nazwa);
                // A log table whose key is (OkresO, SyStan) gets (OkresO, SyStan, Akcja); one that
                // already has Akcja in its key is skipped, so a second run does not append it
                // twice.
                if (!nazwy.Contains("Akcja"))
                {
                    nazwy.Add("Akcja");
                    this.analBazy.ZmienPKTabeli(nazwa, nazwy);
                }
            }
            // Single mode is left only after every step above has succeeded.
            if (!analBazy.DajSingleMode(false)) { return false; }
            return true;
        }

        /// <summary>
        /// Brings the schema to 1.44 in two steps. It adds a foreign key from EMKAIM to EMRoAsort,
        /// then runs one SQL batch in a transaction that creates EMMagDok, XPodmDok and XStosDok
        /// and adjusts XNagObEw rows for SySlow 'XST'.
        /// </summary>
        private bool Wersja1_44()
        {
            ArrayList list = new ArrayList();
            this.splash.Napis = "Zmieniam struktury do wersji 1.44";
            if (!analBazy.DajSingleMode(true)) { return false; }

            list.Clear();
            // Both entries carry the same constraint name, so together they describe one
            // two-column key, EMKAIM (OkresO, SyRoAs) referencing EMRoAsort, with NO ACTION on
            // update and delete.
            list.Add(new KluczeObce("EMRoAsort_EMKAIM_FK1", "EMRoAsort", "OkresO", "NO ACTION", "NO ACTION"));
            list.Add(new KluczeObce("EMRoAsort_EMKAIM_FK1", "EMRoAsort", "SyRoAs", "NO ACTION", "NO ACTION"));
            if (!analBazy.DodajFK("EMKAIM", list)) { return false; }

            // tabele EMMagDok, XPodmDok, XStosDok, XNagObEw SySlow='XST'
            string polecenie = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('EMMagDok') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table EMMagDok (
                OkresO smallint not null,
                SyMag varchar(3) not null,
                SyDok varchar(3) not null,
                SymbolModulu varchar(10) not null,
                Aktywny bit not null,
                Opis varchar(80) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table EMMagDok
                add constraint EMMagDok_PK primary key clustered 
                (OkresO, SyMag, SyDok)
            alter table EMMagDok
                add constraint XSDok_EMMagDok_FK1 foreign key 
                    (OkresO, SyDok, SymbolModulu)
                 references XSDok (OkresO, SyDok, SymbolModulu) 
                    on update NO ACTION on delete NO ACTION
           end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XPodmDok') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XPodmDok (
                OkresO smallint not null,
                SymbolModulu varchar(10) not null,
                SyDok varchar(3) not null,
                KluczPodmiotu varchar(10) not null,
                NrStart int not null,
                SyZak varchar(3) null,
                SyMag varchar(3) null,
                SyStan varchar(10) null,
                Opis varchar(80) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XPodmDok
                add constraint XPodmDok_PK primary key clustered 
                (OkresO, SymbolModulu, SyDok, KluczPodmiotu)
            alter table XPodmDok
                add constraint XSDok_XPodmDok_FK1 foreign key 
                    (OkresO, SyDok, SymbolModulu)
                 references XSDok (OkresO, SyDok, SymbolModulu) 
                    on update NO ACTION on delete NO ACTION
            alter table XPodmDok
                add constraint XZaklady_XPodmDok_FK1 foreign key
                    (OkresO, SyZak)
                references XZaklady (OkresO, SyZak)
                    on update NO ACTION on delete NO ACTION  
            alter table XPodmDok
                add constraint XStanKosz_XPodmDok_FK1 foreign key
                    (OkresO, SyStan)
                references XStanKosz (OkresO, SyStan)
                    on update NO ACTION on delete NO ACTION  
           end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XStosDok') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XStosDok (
                OkresO smallint not null,
                SymbolModulu varchar(10) not null,
                SyDok varchar(3) not null,
                KluczPodmiotu varchar(10) not null,
                NrWolny int not null,
                Rok smallint not null,
                Mies smallint not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XStosDok
                add constraint XStosDok_PK primary key clustered 
                (OkresO, SymbolModulu, SyDok, KluczPodmiotu, NrWolny)
            alter table XStosDok
                add constraint XPodmDok_XStosDok_FK1 foreign key 
                    (OkresO, SymbolModulu, SyDok, KluczPodmiotu)
                 references XPodmDok (OkresO, SymbolModulu, SyDok, KluczPodmiotu) 
                    on update NO ACTION on delete NO ACTION
            end

            if exists (select * from XNagObEw where SySlow='XST')
            begin
               update XNagObEw set DlSymbInst=7, DlSymbUzyt=7, ZakresDo='ZZZZZZZ',
                   Obraz='CCCCCCC' where SySlow='XST'
            end

";
            // An exception closes the transaction with false, records and optionally shows the
            // message, and returns before single mode is left.
            try
            {
                this.baza.OtworzPolaczenie();
                this.baza.OtworzTransakcje();
                this.baza.PolBezW(polecenie);
                this.baza.ZamknijTransakcje(true);
                this.baza.ZamknijPolaczenie();
            }
            catch (Exception exception)
            {
                ostatniKomunikat = exception.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                this.baza.ZamknijTransakcje(false);
                this.baza.ZamknijPolaczenie();
                return false;
            }

            if (!analBazy.DajSingleMode(false)) { return false; }            
            return true;
        }

        /// <summary>
        /// Brings the schema to 1.45 through column additions and redefinitions in the KP tables, a
        /// temporary removal of the foreign keys between XSlSkPl and KPOpisKlZal, and changes to
        /// the XSZlec tables created in Wersja1_43. The last of these adds three new foreign keys
        /// on XSZlec.
        /// </summary>
        private bool Wersja1_45()
        {
            ArrayList list = new ArrayList();
            this.splash.Napis = "Zmieniam struktury do wersji 1.45";
            if (!analBazy.DajSingleMode(true)) { return false; }
            list.Clear();
            // The same Stopa definition, decimal(10,2) with "0", is added separately to the
            // monthly and yearly limit tables, so the list is rebuilt for each call.
            list.Add(new DefPolTabeli(6, "Stopa", "decimal", 0, 10, 2, "0", false));
            if (!analBazy.DodajPolaDoTabeli("KPLimityMc", list)) { return false; }
            list.Clear();
            list.Add(new DefPolTabeli(6, "Stopa", "decimal", 0, 10, 2, "0", false));
            if (!analBazy.DodajPolaDoTabeli("KPLimityRok", list)) { return false; }
            list.Clear();
            list.Add(new DefPolTabeli(6, "CzyProgresja", "bit", 1, 0, 0, "", false));
            if (!analBazy.DodajPolaDoTabeli("KPLimityNaglowki", list)) { return false; }
            list.Clear();
            list.Add(new DefPolTabeli(0, "SklProcKoszt", "varchar", 8, 0, 0, "", false));
            list.Add(new DefPolTabeli(0, "SklProcPodat", "varchar", 8, 0, 0, "", false));
            if (!analBazy.ZmienDefPol("KPSlRodzPrzy", list)) { return false; }

            // The foreign keys between the two tables are removed and returned, so KodSkl can be
            // redefined on both sides. FK2 keeps their definitions for restoring them.
            ArrayList FK2 = analBazy.UsunFKMiedzyTabelami("XSlSkPl", "KPOpisKlZal");
            list.Clear();
            list.Add(new DefPolTabeli(0, "KodSkl", "varchar", 8, 0, 0, "", false));
            // If either redefinition fails, the saved keys are added back to KPOpisKlZal before
            // returning false. The result of that restore is not checked.
            if (!analBazy.ZmienDefPol("XSlSkPl", list)) { analBazy.DodajFK("KPOpisKlZal", FK2); return false; }
            list.Clear();
            list.Add(new DefPolTabeli(0, "KodSkl", "varchar", 8, 0, 0, "", false));
            if (!analBazy.ZmienDefPol("KPOpisKlZal", list)) { analBazy.DodajFK("KPOpisKlZal", FK2); return false; }

            // The keys are restored only after both KodSkl columns have the same varchar(8)
            // definition.
            if (!analBazy.DodajFK("KPOpisKlZal", FK2)) { return false; }

            list.Clear();
            list.Add(new DefPolTabeli(0, "KodSklPodstawy", "varchar", 8, 0, 0, "", true));
            list.Add(new DefPolTabeli(0, "KodSkladn", "varchar", 8, 0, 0, "", false));
            if (!analBazy.ZmienDefPol("KPKUPlace", list)) { return false; }

            list.Clear();
            list.Add(new DefPolTabeli(0, "KodSklPlatnik", "varchar", 8, 0, 0, "", false));
            list.Add(new DefPolTabeli(0, "KodSklUbezp", "varchar", 8, 0, 0, "", false));
            if (!analBazy.ZmienDefPol("KPSlSklZUS", list)) { return false; }
            list.Clear();
            // KodDniUbezp is added after the two existing KPSlSklZUS columns have been redefined,
            // in a separate call with its own list.
            list.Add(new DefPolTabeli(11, "KodDniUbezp", "varchar", 8, 0, 0, "", false));
            if (!analBazy.DodajPolaDoTabeli("KPSlSklZUS", list)) { return false; }

            list.Clear();
            list.Add(new DefPolTabeli(0, "KodSklad", "varchar", 8, 0, 0, "", true));
            if (!analBazy.ZmienDefPol("XKOPBank", list)) { return false; }

            list.Clear();
            list.Add(new DefPolTabeli(0, "KodZasad", "varchar", 8, 0, 0, "", false));
            if (!analBazy.ZmienDefPol("KPSlSysPl", list)) { return false; }

            list.Clear();
            // SyZak is not part of XSZlecWyk's key (OkresO, SyStan, SyZlec) as created in
            // Wersja1_43, so it can be dropped without touching the key.
            list.Add(new DefPolTabeli(0, "SyZak", "", 0, 0, 0, "", false));
            if (!analBazy.UsunPolaTabeli("XSZlecWyk", list)) { return false; }
            // The renames must come before the foreign keys below, which name SySlowKth and SyKth.
            if (!analBazy.ZmienNazweKolumny("XSZlec", "DawcaSlow", "SySlowKth")) { return false; }
            if (!analBazy.ZmienNazweKolumny("XSZlec", "DawcaSymb", "SyKth")) { return false; }

            list.Clear();
            // XSZlec (SySlowKth, SyKth) references XSlKth; the two entries share one constraint
            // name.
            list.Add(new KluczeObce("XSlKth_XSZlec_FK1", "XSlKth", "SySlowKth", "NO ACTION", "NO ACTION"));
            list.Add(new KluczeObce("XSlKth_XSZlec_FK1", "XSlKth", "SyKth", "NO ACTION", "NO ACTION"));
            if (!analBazy.DodajFK("XSZlec", list)) { return false; }
            list.Clear();
            list.Add(new KluczeObce("XZaklady_XSZlec_FK1", "XZaklady", "OkresO", "NO ACTION", "NO ACTION"));
            list.Add(new KluczeObce("XZaklady_XSZlec_FK1", "XZaklady", "SyZak", "NO ACTION", "NO ACTION"));
            if (!analBazy.DodajFK("XSZlec", list)) { return false; }
            list.Clear();
            // This key has a single column, SySlow, referencing XNagObEw.
            list.Add(new KluczeObce("XNagObEw_XSZlec_FK1", "XNagObEw", "SySlow", "NO ACTION", "NO ACTION"));
            if (!analBazy.DodajFK("XSZlec", list)) { return false; }
            if (!analBazy.DajSingleMode(false)) { return false; }
            return true;
        }

        /// <summary>
        /// Brings the schema to 1.46. It creates EMKaMa and its monthly table EMKaMaObroty in one
        /// SQL transaction, then redefines the two columns of XSZlec that Wersja1_45 renamed.
        /// </summary>
        private bool Wersja1_46()
        {
            ArrayList list = new ArrayList();
            this.splash.Napis = "Zmieniam struktury do wersji 1.46";
            if (!analBazy.DajSingleMode(true)) { return false; }

            // EMKaMa must be created first because EMKaMaObroty references its whole key. That
            // foreign key uses CASCADE, so changing or deleting an EMKaMa key also changes or
            // deletes its monthly rows. Every other foreign key in these upgrades uses NO ACTION.
            string polecenie = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('EMKaMa') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table EMKaMa (
                OkresO smallint not null,
                SyMag varchar(3) not null,
                SyMat varchar(30) not null,
                WyrCen smallint not null,
                CenaEw decimal(10,5) not null,
                IBORR decimal(10,3) not null,
                WBORR decimal(10,2) not null,
                IBORRKor decimal(10,3) not null,
                WBORRKor decimal(10,2) not null,
                IloRezerw decimal(10,3) not null,
                Blokada bit not null,
                Opis varchar(140) not null,
                OperOtw varchar(10) not null,
                DataOtw datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table EMKaMa
                add constraint EMKaMa_PK primary key clustered 
                (OkresO, SyMag, SyMat, WyrCen)
            alter table EMKaMa
                add constraint EMKAIM_EMKaMa_FK1 foreign key 
                    (OkresO, SyMat)
                 references EMKAIM (OkresO, SyMat) 
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('EMKaMaObroty') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table EMKaMaObroty (
                OkresO smallint not null,
                SyMag varchar(3) not null,
                SyMat varchar(30) not null,
                WyrCen smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                IloPrz decimal(10,3) not null,
                IloPrzDys decimal(10,3) not null,
                IloRoz decimal(10,3) not null,
                IloRozDys decimal(10,3) not null,
                WarPrz decimal(10,2) not null,
                WarPrzDys decimal(10,2) not null,
                WarRoz decimal(10,2) not null,
                WarRozDys decimal(10,2) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table EMKaMaObroty
                add constraint EMKaMaObroty_PK primary key clustered 
                (OkresO, SyMag, SyMat, WyrCen, Rok, Mies)
            alter table EMKaMaObroty
                add constraint EMKaMa_EMKaMaObroty_FK1 foreign key 
                    (OkresO, SyMag, SyMat, WyrCen)
                 references EMKaMa (OkresO, SyMag, SyMat, WyrCen) 
                    on update CASCADE on delete CASCADE
            end

";
            try
            {
                this.baza.OtworzPolaczenie();
                this.baza.OtworzTransakcje();
                this.baza.PolBezW(polecenie);
                this.baza.ZamknijTransakcje(true);
                this.baza.ZamknijPolaczenie();
            }
            catch (Exception exception)
            {
                // Here the transaction and connection are closed before the message is stored and
                // shown, so the dialog appears after the database work has ended.
                this.baza.ZamknijTransakcje(false);
                this.baza.ZamknijPolaczenie();
                ostatniKomunikat = exception.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            list.Clear();
            // The sizes match the varchar(3) and varchar(15) of DawcaSlow and DawcaSymb created in
            // Wersja1_43; what differs from earlier calls is the last argument, passed as true.
            list.Add(new DefPolTabeli(0, "SySlowKth", "varchar", 3, 0, 0, "", true));
            list.Add(new DefPolTabeli(0, "SyKth", "varchar", 15, 0, 0, "", true));
            if (!analBazy.ZmienDefPol("XSZlec", list)) { return false; }
            if (!analBazy.DajSingleMode(false)) { return false; }
            return true;
        }        

        /// <summary>
        /// Brings the schema to 1.47. It widens several text columns, adds a weekly norm column,
        /// renames EMKaMa.Opis and creates XMPK.
        /// </summary>
        private bool Wersja1_47()
        {
            ArrayList list = new ArrayList();
            this.splash.Napis = "Zmieniam struktury do wersji 1.47";
            if (!analBazy.DajSingleMode(true)) { return false; }

            list.Clear();
            list.Add(new DefPolTabeli(0, "NazwaDok", "varchar", 30, 0, 0, "", false));
            if (!analBazy.ZmienDefPol("KPDokPrac", list)) { return false; }
            
            list.Clear();
            // The new column is decimal(4,2), so it holds values up to 99.99.
            list.Add(new DefPolTabeli(8, "MaxNorTygPelnyWym", "decimal", 0, 4, 2, "", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("KPKalenNorRok", list)) { return false; }

            list.Clear();
            // Opis is widened while it still has this name; the rename to Opis255 must come after,
            // or ZmienDefPol would not find the column.
            list.Add(new DefPolTabeli(0, "Opis", "varchar", 255, 0, 0, "", false));
            if (!analBazy.ZmienDefPol("EMKaMa", list)) { return false; }
            if (!analBazy.ZmienNazweKolumny("EMKaMa", "Opis", "Opis255")) { return false; }

            list.Clear();
            // Both range columns are widened to varchar(30), above the 7-character values
            // Wersja1_44 wrote into ZakresDo.
            list.Add(new DefPolTabeli(0, "ZakresOd", "varchar", 30, 0, 0, "", false));
            list.Add(new DefPolTabeli(0, "ZakresDo", "varchar", 30, 0, 0, "", false));
            if (!analBazy.ZmienDefPol("XNagObEw", list)) { return false; }

            // XMPK is keyed by (OkresO, SyStan, SyMPK) and references XStanKosz and XNagObEw. SQL
            // Server accepts the single-column key on SySlow only if SySlow is a primary key or
            // unique in XNagObEw, otherwise the batch fails and the method returns false.
            string polecenie = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('XMPK') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XMPK (
                OkresO smallint not null,
                SySlow varchar(3) not null,
                SyMPK varchar(30) not null,
                NaMPKSkr varchar(35) not null,
                NaMPKPelna varchar(120) not null,
                Lokalizacja varchar(50) not null,
                Zlecenia bit not null,
                Aktywna bit not null,
                Status varchar(3) not null,
                SyStan varchar(10) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XMPK
                add constraint XMPK_PK primary key clustered 
                (OkresO, SyStan, SyMPK)
            alter table XMPK
                add constraint XStanKosz_XMPK_FK1 foreign key 
                    (OkresO, SyStan)
                 references XStanKosz (OkresO, SyStan) 
                    on update NO ACTION on delete NO ACTION
            alter table XMPK
                add constraint XNagObEw_XMPK_FK1 foreign key 
                    (SySlow)
                 references XNagObEw (SySlow) 
                    on update NO ACTION on delete NO ACTION
            end


";
            try
            {
                this.baza.OtworzPolaczenie();
                this.baza.OtworzTransakcje();
                this.baza.PolBezW(polecenie);
                this.baza.ZamknijTransakcje(true);
                this.baza.ZamknijPolaczenie();
            }
            catch (Exception exception)
            {
                // As in Wersja1_46, the transaction is closed before the message is recorded, and
                // single mode is not left on this path.
                this.baza.ZamknijTransakcje(false);
                this.baza.ZamknijPolaczenie();
                ostatniKomunikat = exception.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // Reached only when every step of 1.47 succeeded.
            if (!analBazy.DajSingleMode(false)) { return false; }
            return true;
        }
    }
}
