/*
 * Upgrades the database schema to version 1.17 as one step of the partial ZmianaStruktur class.
 * While the database is in single-user mode, it renames KPKOPBank to XKOPBank and adds a SySlow
 * column, which it fills and makes part of the primary key. It then rebuilds the foreign keys that
 * pointed at KPKOP so they point at XKOP. Finally it runs one SQL batch that creates two
 * print-parameter tables if they are absent and adjusts rows in XNagKategoriaJez and XNagObEw. The
 * first failing step returns false, so a later step runs only when every earlier one succeeded.
 */
using System;
using System.Collections;
using System.Linq;

using Infra.Bazy; 

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {

        /// <summary>
        /// Returns true only when every step succeeds, ending with the switch back to multi-user
        /// mode; the first false from a helper, or an exception from either SQL batch, returns
        /// false and no later step runs.
        /// </summary>
        private bool Wersja1_17()
        {
            // The new name is kept in one constant because every step after the rename must
            // address the table by this name.
            const string NOWA_NAZWA_KPKOPBANK = "XKOPBank";
            string tekst="";
            ArrayList nowePole = new ArrayList();
            ArrayList klPK;
            ArrayList stareKlFK = new ArrayList();
            ArrayList noweKlFK = new ArrayList();
            DefPolTabeli defPolTabeli = default(DefPolTabeli);
            KluczeObce klFKTablicy = default(KluczeObce);

            // Shows the current step on the splash screen before any change is made.
            splash.Napis = "Zmieniam struktury do wersji 1.17";

            // przechodzimy na pojedynczy dostep 
            if (!analBazy.DajSingleMode(true))
                return false;

            // zmiana nazwy tabeli KPKOPBank na XKOPBank
            if (!analBazy.ZmianaNazwyTabeli("KPKOPBank", NOWA_NAZWA_KPKOPBANK))
                return false;

            // dodanie do tabeli pola SySlow 
            nowePole.Clear();
            // Describes SySlow as a not-null varchar(3) at position 2; it is passed as a
            // one-element list because DodajPolaDoTabeli takes a list of field definitions.
            defPolTabeli.pozycja = 2;
            defPolTabeli.nazwa = "SySlow";
            defPolTabeli.typ = "varchar";
            defPolTabeli.rozmiar = 3;
            defPolTabeli.nullable = false;
            defPolTabeli.wartoscDomyslna = "";
            nowePole.Add(defPolTabeli);

            if (!analBazy.DodajPolaDoTabeli(NOWA_NAZWA_KPKOPBANK, nowePole))
                return false;

            // The update has no where clause, so every row gets SySlow 'XKP' before the column
            // becomes part of the primary key below; an exception from the statement is caught and
            // ends the upgrade with false.
            tekst = "update " + NOWA_NAZWA_KPKOPBANK + " set SySlow='XKP'";
            try
            {
                baza.PolBezW(tekst);
            }
            catch (Exception wyj)
            {
                wyj.ToString();
                return false;
            }

            // zmiana klucza PK  
            klPK = new ArrayList();
            // The new key is NrEwid, SySlow, Rachunek in this order, with the column filled just
            // above placed second.
            klPK.Add("NrEwid");
            klPK.Add("SySlow");
            klPK.Add("Rachunek");
            if (!analBazy.ZmienPKTabeli(NOWA_NAZWA_KPKOPBANK, klPK))
                return false;

            // kopiowanie odwolan FK 
            // odwolania do tabeli KPKOP przenosimy na tabele XKOP
            foreach (KluczeObce klFKTmp in analBazy.DajFKTabeli(NOWA_NAZWA_KPKOPBANK))
            {
                // Only foreign keys whose tabela value is KPKOP are moved, and the match ignores
                // letter case through ToUpper; the table's other foreign keys are left as they
                // are.
                if (klFKTmp.tabela.ToUpper() == "KPKOP")
                {
                    stareKlFK.Add(klFKTmp);
                    // Each match goes unchanged into the drop list. The variable is then given
                    // table XKOP and the name XKOP_XKOPBank_FK1 before it enters the create list,
                    // so every moved key gets this same name.
                    klFKTablicy = klFKTmp;
                    klFKTablicy.tabela = "XKOP";
                    klFKTablicy.nazwaKlucza = "XKOP_XKOPBank_FK1";
                    noweKlFK.Add(klFKTablicy);
                }
            }

            // After the loop the variable holds the last matched key, or its default value when
            // nothing matched. It gets the same table and name again, its column is set to SySlow,
            // and it is appended as one more key to create.
            klFKTablicy.nazwaKlucza = "XKOP_XKOPBank_FK1";
            klFKTablicy.tabela = "XKOP";
            klFKTablicy.pole = "SySlow";
            noweKlFK.Add(klFKTablicy);

            // usuwanie FK 
            if (!analBazy.UsunFK(NOWA_NAZWA_KPKOPBANK, stareKlFK))
                return false;

            // tworzenie FK 
            if (!analBazy.DodajFK(NOWA_NAZWA_KPKOPBANK, noweKlFK))
                return false;

            // dodanie tabel dla wydrukow parametrycznych
            tekst = "\r\n" +
            "if not exists \r\n" +
            "(select * from dbo.sysobjects where id = object_id('XWydrukiParOpcje') \r\n" +
            "and OBJECTPROPERTY(id,'IsUserTable') = 1)\r\n" +
            "begin\r\n" +
            "create table XWydrukiParOpcje ( \r\n" +
            "    Operator varchar(10) not null,\r\n" +
            "    SymbolModulu varchar(10) not null,\r\n" +
            "    SymbolWydruku varchar(30) not null,\r\n" +
            "    SyParam varchar(10) not null,\r\n" +
            "\tSyJezyka varchar(3) not null,\r\n" +
            "    SyGrupy varchar(10) not null,\r\n" +
            "    NaGrupy varchar(30) not null,\r\n" +
            "    Typ char(1) not null,\r\n" +
            "    NaParam varchar(30) not null,\r\n" +
            "    TekstParam varchar(50) not null,\r\n" +
            "    TekstParamInstal varchar(50) not null,\r\n" +
            "    Status varchar(3) not null,\r\n" +
            "    Aktywna bit not null,\r\n" +
            "    DodOpisParam varchar(512) not null,\r\n" +
            "    OperZal varchar(10) not null,\r\n" +
            "    DataCzasZal datetime not null,\r\n" +
            "\tOper varchar(10) not null,\r\n" +
            "\tDataCzas datetime not null)\r\n" +
            "\r\n" +
            "alter table XWydrukiParOpcje\r\n" +
            "\tadd constraint XWydrukiParOpcje_PK primary key clustered \r\n" +
            "\t(Operator, SymbolModulu, SymbolWydruku, SyParam)   \r\n" +
            "\r\n" +
            "alter table XWydrukiParOpcje\r\n" +
            "\tadd constraint XWydrukiWykJez_XWydrukiParOpcje_FK1 foreign key (\r\n" +
            "\t\tSyJezyka, SymbolModulu, SymbolWydruku)\r\n" +
            "\t references XWydrukiWykJez (\r\n" +
            "\t\tSyJezyka, SymbolModulu, SymbolWydruku) on update no action on delete no action  \r\n" +
            "end\r\n" +
            "\r\n" +
            "if not exists \r\n" +
            "(select * from dbo.sysobjects where id = object_id('XWydrukiWersje') \r\n" +
            "and OBJECTPROPERTY(id,'IsUserTable') = 1)\r\n" +
            "begin\r\n" +
            "create table XWydrukiWersje ( \r\n" +
            "\tSyJezyka varchar(3) not null,\r\n" +
            "    SymbolModulu varchar(10) not null,\r\n" +
            "    SymbolWydruku varchar(30) not null,\r\n" +
            "    WersjaWydruku varchar(10) not null,\r\n" +
            "    TytulWersji varchar(250) not null,\r\n" +
            "    OperZal varchar(10) not null,\r\n" +
            "    DataCzasZal datetime not null,\r\n" +
            "\tOper varchar(10) not null,\r\n" +
            "\tDataCzas datetime not null)\r\n" +
            "\r\n" +
            "alter table XWydrukiWersje\r\n" +
            "\tadd constraint XWydrukiWersje_PK primary key clustered \r\n" +
            "\t(SyJezyka, SymbolModulu, SymbolWydruku, WersjaWydruku)   \r\n" +
            "\r\n" +
            "alter table XWydrukiWersje\r\n" +
            "\tadd constraint XWydrukiWykJez_XWydrukiWersje_FK1 foreign key (\r\n" +
            "\t\tSyJezyka, SymbolModulu, SymbolWydruku)\r\n" +
            "\t references XWydrukiWykJez (\r\n" +
            "\t\tSyJezyka, SymbolModulu, SymbolWydruku) on update no action on delete no action  \r\n" +
            "end\r\n" +
            "\r\n" +
            "update XNagKategoriaJez set SyJezyka=upper(SyJezyka), Oper='Instalacja', DataCzas=getdate()\r\n" +
            "\r\n" +
            "if not exists \r\n" +
            "(select * from XNagKategoriaJez where SyJezyka = 'PL' and Kategoria = 'X') \r\n" +
            "begin\r\n" +
            " insert into XNagKategoriaJez \r\n" +
            "   (SyJezyka, Kategoria, NazwaKatJezyka, OperZaloz, DataCzasZaloz, Oper, DataCzas) \r\n" +
            " values \r\n" +
            "   ('PL', 'X', 'Tabele stałe INFRA', 'Instalacja', getdate(), 'Instalacja', getdate())\r\n" +
            "end\r\n" +
            "\r\n" +
            "update XNagObEw set LpPrezentacji=100, Oper='Instalacja', DataCzas=getdate()  \r\n" +
            "where Kategoria='X'\r\n" +
            "\r\n" +
            "update XNagObEw set Obraz='999', Oper='Instalacja', DataCzas=getdate() \r\n" +
            "where SySlow='XUS'\r\n" +
            "\r\n" +
            "update XNagObEw set Obraz='9999999', Oper='Instalacja', DataCzas=getdate() \r\n" +
            "where SySlow='XKP'\r\n" +
            "\r\n";

            // The batch is sent in one call. Its two create-table blocks and the category insert
            // each run only when an existence check fails, so a rerun does not recreate them,
            // while the update statements run every time. Both new tables declare foreign keys to
            // XWydrukiWykJez, so that table must already exist. An exception ends the upgrade with
            // false.
            try
            {
                baza.PolBezW(tekst);
            }
            catch (Exception wyj)
            {
                wyj.ToString();
                return false;
            }

            // przywracamy wielodostep
            if (!analBazy.DajSingleMode(false))
                return false;

            // Reached only after the database has been switched out of single-user mode.
            return true;

        }
    }
}
