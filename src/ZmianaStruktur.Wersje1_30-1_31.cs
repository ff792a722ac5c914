/*
 * Brings a SQL Server database schema forward through two version steps, each a private method of
 * the partial ZmianaStruktur class that returns true on success and false at the first failure.
 * Each step sets a label on splash.Napis, calls analBazy.DajSingleMode(true), applies its changes,
 * and calls analBazy.DajSingleMode(false) at the end. Wersja1_30 sends one T-SQL batch through
 * baza.PolBezW. Wersja1_31 first rebuilds foreign and primary keys through analBazy helpers, then
 * sends its own batch the same way. Batch exceptions are kept as text in ostatniKomunikat and
 * shown only when pokazujKomunikaty is set.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Data.SqlClient;

using Infra.Bazy;
using Infra.Formy;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Returns false as soon as single mode cannot be entered, the batch throws, or single mode
        /// cannot be left; true only when all three succeed in that order.
        /// </summary>
        private bool Wersja1_30() 
        {
            splash.Napis = "Zmieniam struktury do wersji 1.30";
            // No SQL is sent unless DajSingleMode(true) reports success.
            if (!(analBazy.DajSingleMode(true)))
                return false;
            // An updatable cursor exchanges IdRodzica and IdMPracy on every row of KPSlMPracy, but
            // only while some row holds IdRodzica 4 and IdMPracy 0; that row becomes IdRodzica 0,
            // IdMPracy 4. Each table is created only if sysobjects has no user table of that name,
            // so an existing table keeps its current constraints. Each XTPKPrzeciwstawne table has
            // two foreign keys into its parent, one on Konto and one on KontoPrzeciw, so both
            // accounts must exist there under the same OkresO, SymbolProjektu or SymbolWzorca.
            // FKZnacznikiGrupa is created before FKZnacznikiWykaz, whose foreign key references
            // it.
            string komParz = @"
            if exists
            (select * from KPSlMPracy where IdRodzica='4' and IdMPracy='0')
            begin
                declare @IdRodzica as smallint
                declare @IdMPracy as smallint

                declare c Cursor for select IdRodzica, IdMPracy from KPSlMPracy for update

                open c
                fetch next from c into @IdRodzica, @IdMPracy

                WHILE @@FETCH_STATUS = 0
                BEGIN
                    update KPSlMPracy 
                        set IdRodzica = @IdMPracy, IdMPracy = @IdRodzica 
                        where current of c
                    fetch next from c into @IdRodzica, @IdMPracy
                end
                CLOSE c
                DEALLOCATE c
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XTPKPrzeciwstawne') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XTPKPrzeciwstawne (
                OkresO smallint not null,
                Konto varchar(30) not null,
                Strona char(2) not null,
                KontoPrzeciw varchar(30) not null,
                CzyRaportPrzeciw bit not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XTPKPrzeciwstawne
                add constraint XTPKPrzeciwstawne_PK primary key clustered 
                (OkresO, Konto, Strona, KontoPrzeciw)   
            alter table XTPKPrzeciwstawne
                add constraint XTPKOpis_XTPKPrzeciwstawne_FK1 foreign key 
                    (OkresO, Konto)
                 references XTPKOpis (OkresO, Konto) 
                    on update no action on delete no action  
            alter table XTPKPrzeciwstawne
                add constraint XTPKOpis_XTPKPrzeciwstawne_FK2 foreign key 
                    (OkresO, KontoPrzeciw)
                 references XTPKOpis (OkresO, Konto) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XTPKPrzeciwstawneProjekty') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XTPKPrzeciwstawneProjekty (
                SymbolProjektu smallint not null,
                Konto varchar(30) not null,
                Strona char(2) not null,
                KontoPrzeciw varchar(30) not null,
                CzyRaportPrzeciw bit not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XTPKPrzeciwstawneProjekty
                add constraint XTPKPrzeciwstawneProjekty_PK primary key clustered 
                (SymbolProjektu, Konto, Strona, KontoPrzeciw)   
            alter table XTPKPrzeciwstawneProjekty
                add constraint XTPKProjekty_XTPKPrzeciwstawneProjekty_FK1 foreign key 
                    (SymbolProjektu, Konto)
                 references XTPKProjekty (SymbolProjektu, Konto) 
                    on update no action on delete no action  
            alter table XTPKPrzeciwstawneProjekty
                add constraint XTPProjekty_XTPKPrzeciwstawneProjekty_FK2 foreign key 
                    (SymbolProjektu, KontoPrzeciw)
                 references XTPKProjekty (SymbolProjektu, Konto) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XTPKPrzeciwstawneWzorce') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XTPKPrzeciwstawneWzorce (
                SymbolWzorca smallint not null,
                Konto varchar(30) not null,
                Strona char(2) not null,
                KontoPrzeciw varchar(30) not null,
                CzyRaportPrzeciw bit not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XTPKPrzeciwstawneWzorce
                add constraint XTPKPrzeciwstawneWzorce_PK primary key clustered 
                (SymbolWzorca, Konto, Strona, KontoPrzeciw)   
            alter table XTPKPrzeciwstawneWzorce
                add constraint XTPKWzorce_XTPKPrzeciwstawneWzorce_FK1 foreign key 
                    (SymbolWzorca, Konto)
                 references XTPKWzorce (SymbolWzorca, Konto) 
                    on update no action on delete no action  
            alter table XTPKPrzeciwstawneWzorce
                add constraint XTPWzorce_XTPKPrzeciwstawneWzorce_FK2 foreign key 
                    (SymbolWzorca, KontoPrzeciw)
                 references XTPKWzorce (SymbolWzorca, Konto) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKZnacznikiGrupa') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKZnacznikiGrupa (
                OkresO smallint not null,
                ZnacznikiGrupa varchar(6) not null,
                ZnacznikiGrupaNz varchar(35) not null,
                CzyZnacznikiDow bit not null,
                CzyZnacznikiDok bit not null,
                CzyZnacznikiRoz bit not null,
                CzyZnacznikiVat bit not null,
                CzyZnacznikiDek bit not null,
                Opis255 varchar(255) not null,
                Blokada bit not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKZnacznikiGrupa
                add constraint FKZnacznikiGrupa_PK primary key clustered 
                (OkresO, ZnacznikiGrupa)   
            alter table FKZnacznikiGrupa
                add constraint XOkresy_FKZnacznikiGrupa_FK1 foreign key 
                    (OkresO)
                 references XOkresy (OkresO) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKZnacznikiWykaz') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKZnacznikiWykaz (
                OkresO smallint not null,
                ZnacznikiGrupa varchar(6) not null,
                ZnacznikiSymb varchar(10) not null,
                ZnacznikiSymbNz varchar(35) not null,
                Opis255 varchar(255) not null,
                Blokada bit not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKZnacznikiWykaz
                add constraint FKZnacznikiWykaz_PK primary key clustered 
                (OkresO, ZnacznikiGrupa, ZnacznikiSymb)   
            alter table FKZnacznikiWykaz
                add constraint FKZnacznikiGrupa_FKZnacznikiWykaz_FK1 foreign key 
                    (OkresO, ZnacznikiGrupa)
                 references FKZnacznikiGrupa (OkresO, ZnacznikiGrupa) 
                    on update no action on delete no action  
            end

            ";
            try
            {
                // The whole script goes to baza.PolBezW in one call, so the existence checks
                // inside it decide which parts change the schema on a given run.
                baza.PolBezW(komParz);
            }
            catch (Exception ee)
            {
                // ee.ToString() keeps the exception type, message and stack trace, so
                // ostatniKomunikat carries the full detail to the caller once false is returned.
                ostatniKomunikat = ee.ToString();
                // The message box appears only when pokazujKomunikaty is set; otherwise the error
                // is only recorded in ostatniKomunikat.
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // Leaving single mode is checked on its own, so the step reports failure here even
            // though the batch has already run.
            if (!(analBazy.DajSingleMode(false)))
                return false;
            return true;
        }

        /// <summary>
        /// Reworks keys around FKKragKosztowyDef and XTPKOpis, then adds three period tables. Every
        /// DodajFK and ZmienPKTabeli result is checked and a false ends the step, while the two
        /// UsunFKMiedzyTabelami calls are made without checking their results.
        /// </summary>
        private bool Wersja1_31()
        {
            ArrayList pola = new ArrayList();
            ArrayList listaFK = new ArrayList();
            ArrayList ListaKluczyObcych = new ArrayList();
            ArrayList listaPK = new ArrayList();
            // ko is filled and added to the list twice, once for each column of one composite key.
            KluczeObce ko = new KluczeObce();
            splash.Napis = "Zmieniam struktury do wersji 1.31";
            if (!(analBazy.DajSingleMode(true)))
                return false;

            // The foreign key between FKKragKosztowyDef and FKKragKosztowyRejestry is removed
            // before the primary key of FKKragKosztowyDef is changed below, because SQL Server
            // will not drop a primary key that a foreign key still references.
            analBazy.UsunFKMiedzyTabelami("FKKragKosztowyDef", "FKKragKosztowyRejestry");
            // Both entries carry the key name FKKragKosztowyWyk_FKKragKosztowyRejestry_FK1 and
            // table FKKragKosztowyWyk and differ only in pole. The list therefore describes one
            // key over two columns, OkresO then SyKregu.
            ListaKluczyObcych.Clear();
            ko.deleteRule = "NO ACTION";
            ko.nazwaKlucza = "FKKragKosztowyWyk_FKKragKosztowyRejestry_FK1";
            ko.pole = "OkresO";
            ko.tabela = "FKKragKosztowyWyk";
            ko.updateRule = "No ACTION";
            ListaKluczyObcych.Add(ko);
            ko.deleteRule = "NO ACTION";
            ko.nazwaKlucza = "FKKragKosztowyWyk_FKKragKosztowyRejestry_FK1";
            ko.pole = "SyKregu";
            ko.tabela = "FKKragKosztowyWyk";
            ko.updateRule = "No ACTION";
            ListaKluczyObcych.Add(ko);
            // A false result ends the step here, before the primary key of FKKragKosztowyDef is
            // touched.
            if (!(analBazy.DodajFK("FKKragKosztowyRejestry",
                    ListaKluczyObcych)))
                return false;
            // pola lists the new primary key columns in key order: OkresO, SyKregu, KragGrupa,
            // KontoMaska.
            pola.Clear();
            pola.Add("OkresO");
            pola.Add("SyKregu");
            pola.Add("KragGrupa");
            pola.Add("KontoMaska");
            if (!(analBazy.ZmienPKTabeli("FKKragKosztowyDef",
                   pola)))
                return false;

            // Same pattern for XTPKOpis. Its link to XNagObEw is removed, then one key named
            // FKObEw_XTPKOpis_FK1 on FKObEw over OkresO and SySlow is added, built with the
            // constructor instead of field assignments.
            analBazy.UsunFKMiedzyTabelami("XNagObEw", "XTPKOpis");
            // Clearing drops the two FKKragKosztowyWyk entries already passed to DodajFK, so only
            // the FKObEw columns are sent in the next call.
            ListaKluczyObcych.Clear();
            ListaKluczyObcych.Add(
                    new KluczeObce(
                        "FKObEw_XTPKOpis_FK1",
                        "FKObEw",
                        "OkresO",
                        "NO ACTION",
                        "NO ACTION"));
            ListaKluczyObcych.Add(
                    new KluczeObce(
                        "FKObEw_XTPKOpis_FK1",
                        "FKObEw",
                        "SySlow",
                        "NO ACTION",
                        "NO ACTION"));
            if (!(analBazy.DodajFK("XTPKOpis",
                    ListaKluczyObcych)))
                return false;


            // Each table is created only if it is missing. All three reference XOkresyModuly on
            // (SymbolModulu, OkresO), so every row needs a matching module and period there.
            // FKOkresyWarstwyRoz is keyed on OkresO alone, allowing at most one row per OkresO.
            // FKOkresySprawozdawcze allows one row per OkresO, Rok and Mies. Its date columns
            // accept null, but its operator columns are not null and always need a value.
            string
            komParz = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKOkresySprawozdawcze') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKOkresySprawozdawcze (
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                SymbolModulu varchar(10) not null,
                Status varchar(3) not null,
                CzyPonowneOtwarcie bit not null,
                Blokada bit not null,
                OperOtw varchar(10) not null,
                DataOtw datetime null,
                DataOstOper datetime null,
                OperZamkn varchar(10) not null,
                DataZamkn datetime null,
                OperPonowneOtw varchar(10) not null,
                DataPonowneOtw datetime null,
                OperBlokada varchar(10) not null,
                DataBlokada datetime null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKOkresySprawozdawcze
                add constraint FKOkresySprawozdawcze_PK primary key clustered 
                (OkresO, Rok, Mies)   
            alter table FKOkresySprawozdawcze
                add constraint XOkresyModuly_FKOkresySprawozdawcze_FK1 foreign key 
                    (SymbolModulu, OkresO)
                 references XOkresyModuly (SymbolModulu, OkresO) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKOkresyWarstwyRoz') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKOkresyWarstwyRoz (
                OkresO smallint not null,
                SymbolModulu varchar(10) not null,
                WarstwaRoz smallint not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKOkresyWarstwyRoz
                add constraint FKOkresyWarstwyRoz_PK primary key clustered 
                (OkresO)   
            alter table FKOkresyWarstwyRoz
                add constraint XOkresyModuly_FKOkresyWarstwyRoz_FK1 foreign key 
                    (SymbolModulu, OkresO)
                 references XOkresyModuly (SymbolModulu, OkresO) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKOkresyStatusyRejestracji') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKOkresyStatusyRejestracji (
                OkresO smallint not null,
                OkresStatusRej smallint not null,
                OpisStatusRej varchar(80) not null,
                SymbolModulu varchar(10) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKOkresyStatusyRejestracji
                add constraint FKOkresyStatusyRejestracji_PK primary key clustered 
                (OkresO, OkresStatusRej)   
            alter table FKOkresyStatusyRejestracji
                add constraint XOkresyModuly_FKOkresyStatusyRejestracji_FK1 foreign key 
                    (SymbolModulu, OkresO)
                 references XOkresyModuly (SymbolModulu, OkresO) 
                    on update no action on delete no action  
            end

            ";
            // A batch failure is handled as in Wersja1_30: the message is kept, shown only when
            // requested, and false is returned.
            try
            {
                baza.PolBezW(komParz);
            }
            catch (Exception ee)
            {
                ostatniKomunikat = ee.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // Single mode is left only after the key changes and the batch have both succeeded.
            if (!(analBazy.DajSingleMode(false)))
                return false;
            return true;
        }
    }
}
