using System;
using System.Data;
using Infra.Narzedzia;
using SqlServerStandIn;
using Xunit;

namespace Narzedzia.Tests
{
    // Słowniki Funkcje, Grupy, Kategorie, Kolumny, Typy i TypyGrupy przez zastępczy SQL Server.
    public class SlownikiTests
    {
        [Fact]
        public void Funkcje_DopiszModyfikujUsunCzytaj()
        {
            using (SerwerTestowy s = new SerwerTestowy())
            {
                Funkcje.SetBaza(s.Baza);
                // The column list follows the constructor's field order. NULL in the row yields
                // null, and the bit values 1 and 0 yield true and false.
                s.Serwer.DodajOdpowiedz("from Funkcje", "grupa varchar, funkcja varchar, funkcjaNazwa varchar, opis varchar, tablica bit, parametr bit, kodKreskowy bit, lp int",
                    "KADRY | KP01 | Kartoteka | NULL | 1 | 0 | NULL | 5");
                Funkcje f = new Funkcje("KADRY", "KP01", "Kartoteka", null, true, false, null, 5);

                f.Dopisz();
                f.Modyfikuj();
                f.Usun();
                Funkcje odczytana = Funkcje.DajObiekt("KP01");
                DataSet ds = Funkcje.DajWszystko(new DataSet());

                // Only the first insert recorded is checked; its parameters come out in
                // constructor order, with null fields still present as null.
                Zapis dopisz = s.Zawierajace("insert into Funkcje")[0];
                Assert.Equal(new object[] { "KADRY", "KP01", "Kartoteka", null, true, false, null, 5 }, dopisz.Wartosci());
                // Two updates are expected. In the second one, the ninth parameter (index 8) is
                // the key, placed after the eight field values, and it runs in the same committed
                // transaction as the delete.
                Assert.Equal(2, s.Zawierajace("update Funkcje").Count);
                Assert.Equal("KP01", s.Zawierajace("update Funkcje")[1].Wartosci()[8]);
                Assert.Equal(new object[] { "KP01" }, s.Zawierajace("delete from Funkcje")[0].Wartosci());
                Assert.Equal("zatwierdzona", s.Zawierajace("delete from Funkcje")[0].Transakcja);
                Assert.Equal("zatwierdzona", s.Zawierajace("update Funkcje")[1].Transakcja);
                // The read done by DajObiekt filters by the key parameter alone.
                Assert.Equal(new object[] { "KP01" }, s.Zawierajace("where funkcja=@0")[0].Wartosci());

                Assert.Equal("Kartoteka", odczytana.funkcjaNazwa);
                // opis and kodKreskowy were NULL in the canned row, so they read back as null
                // rather than an empty string or false.
                Assert.Null(odczytana.opis);
                Assert.True(odczytana.tablica);
                Assert.Null(odczytana.kodKreskowy);
                Assert.Equal(5, odczytana.lp);
                // Rows.Find only works if DajWszystko gives the Funkcje table a primary key on
                // funkcja.
                Assert.NotNull(ds.Tables["Funkcje"].Rows.Find("KP01"));
            }
        }

        [Fact]
        public void Grupy_DopiszModyfikujUsunCzytaj()
        {
            using (SerwerTestowy s = new SerwerTestowy())
            {
                Grupy.SetBaza(s.Baza);
                s.Serwer.DodajOdpowiedz("from Grupy", "grupa varchar, opis varchar, lp int", "KADRY | Kadry i płace | NULL");
                Grupy g = new Grupy("KADRY", null, null);

                g.Dopisz();
                g.Modyfikuj();
                g.Usun();

                Assert.Equal(new object[] { "KADRY", null, null }, s.Zawierajace("insert into Grupy")[0].Wartosci());
                // The update sends the three field values followed by the key for its where
                // clause, so index 3 repeats grupa.
                Assert.Equal(new object[] { "KADRY", null, null, "KADRY" }, s.Zawierajace("update Grupy")[0].Wartosci());
                Assert.Equal(new object[] { "KADRY" }, s.Zawierajace("delete from Grupy")[0].Wartosci());
                Assert.Equal("zatwierdzona", s.Zawierajace("delete from Grupy")[0].Transakcja);
                Grupy odczytana = Grupy.DajObiekt("KADRY");
                Assert.Equal("Kadry i płace", odczytana.opis);
                Assert.Null(odczytana.lp);
                Assert.NotNull(Grupy.DajWszystko(new DataSet()).Tables["Grupy"].Rows.Find("KADRY"));
            }
        }

        [Fact]
        public void Kategorie_DopiszModyfikujUsunCzytaj()
        {
            using (SerwerTestowy s = new SerwerTestowy())
            {
                Kategorie.SetBaza(s.Baza);
                // The count query is registered before the general one because its text also
                // contains "from Kategorie". Its single row value 1 is what lets CzyIstnieje
                // return true.
                s.Serwer.DodajOdpowiedz("count(*) from Kategorie", "Ile int", "1");
                s.Serwer.DodajOdpowiedz("from Kategorie", "kategoria varchar, opis varchar, lp int", "DOK | Dokumenty | 2");
                Kategorie k = new Kategorie("DOK", "Dokumenty", 2);

                k.Dopisz();
                k.Modyfikuj();
                k.Usun();

                Assert.Equal(new object[] { "DOK", "Dokumenty", 2 }, s.Zawierajace("insert into Kategorie")[0].Wartosci());
                Assert.Equal(new object[] { "DOK", "Dokumenty", 2, "DOK" }, s.Zawierajace("update Kategorie")[0].Wartosci());
                Assert.Equal(new object[] { "DOK" }, s.Zawierajace("delete from Kategorie")[0].Wartosci());
                Assert.True(Kategorie.CzyIstnieje("DOK"));
                Assert.Equal(2, Kategorie.DajObiekt("DOK").lp);
                Assert.NotNull(Kategorie.DajWszystko(new DataSet()).Tables["Kategorie"].Rows.Find("DOK"));
            }
        }

        [Fact]
        public void Kolumny_DopiszModyfikujUsunCzytaj()
        {
            using (SerwerTestowy s = new SerwerTestowy())
            {
                Kolumny.SetBaza(s.Baza);
                // kolumnaNr is smallint here, so values read back and sent out are short, not int.
                s.Serwer.DodajOdpowiedz("from Kolumny", "funkcja varchar, kolumnaNr smallint, kolumnaNazwa varchar", "KP01 | 3 | Nazwisko");
                Kolumny k = new Kolumny("KP01", 3, null);

                k.Dopisz();
                k.Modyfikuj();
                k.Usun();

                Zapis dopisz = s.Zawierajace("insert into Kolumny")[0];
                // Expecting (short)3 matters: a boxed int 3 would not equal it in the array
                // comparison.
                Assert.Equal(new object[] { "KP01", (short)3, null }, dopisz.Wartosci());
                Assert.Contains("@1 smallint", dopisz.Deklaracja);
                // The key is composite, so the update ends with both funkcja and kolumnaNr after
                // the three field values.
                Assert.Equal(new object[] { "KP01", (short)3, null, "KP01", (short)3 }, s.Zawierajace("update Kolumny")[0].Wartosci());
                Assert.Equal(new object[] { "KP01", (short)3 }, s.Zawierajace("delete from Kolumny")[0].Wartosci());
                Assert.Equal("Nazwisko", Kolumny.DajObiekt("KP01", 3).kolumnaNazwa);
                // Find takes the composite key in column order, with the short type matching the
                // column.
                Assert.NotNull(Kolumny.DajWszystko(new DataSet()).Tables["Kolumny"].Rows.Find(new object[] { "KP01", (short)3 }));
            }
        }

        [Fact]
        public void Typy_DopiszModyfikujUsunCzytaj()
        {
            using (SerwerTestowy s = new SerwerTestowy())
            {
                Typy.SetBaza(s.Baza);
                s.Serwer.DodajOdpowiedz("from Typy", "kategoria varchar, typ varchar, opis varchar, lp int", "DOK | FV | Faktura | 1");
                Typy t = new Typy("DOK", "FV", "Faktura", 1);

                t.Dopisz();
                t.Modyfikuj();
                t.Usun();

                Assert.Equal(new object[] { "DOK", "FV", "Faktura", 1 }, s.Zawierajace("insert into Typy")[0].Wartosci());
                // The key of Typy is kategoria and typ; both follow the four field values in the
                // update.
                Assert.Equal(new object[] { "DOK", "FV", "Faktura", 1, "DOK", "FV" }, s.Zawierajace("update Typy")[0].Wartosci());
                Assert.Equal(new object[] { "DOK", "FV" }, s.Zawierajace("delete from Typy")[0].Wartosci());
                Assert.Equal("Faktura", Typy.DajObiekt("DOK", "FV").opis);
                Assert.NotNull(Typy.DajWszystko(new DataSet()).Tables["Typy"].Rows.Find(new object[] { "DOK", "FV" }));
            }
        }

        [Fact]
        public void TypyGrupy_DopiszModyfikujUsunCzytaj()
        {
            using (SerwerTestowy s = new SerwerTestowy())
            {
                TypyGrupy.SetBaza(s.Baza);
                s.Serwer.DodajOdpowiedz("from TypyGrupy", "kategoria varchar, typ varchar, grupa varchar", "DOK | FV | KSIEG");
                TypyGrupy t = new TypyGrupy("DOK", "FV", "KSIEG");

                t.Dopisz();
                t.Modyfikuj();
                t.Usun();

                Assert.Equal(new object[] { "DOK", "FV", "KSIEG" }, s.Zawierajace("insert into TypyGrupy")[0].Wartosci());
                // Every column of TypyGrupy is part of the key, so the update sends all three
                // values twice: once as new values and once for the where clause.
                Assert.Equal(new object[] { "DOK", "FV", "KSIEG", "DOK", "FV", "KSIEG" }, s.Zawierajace("update TypyGrupy")[0].Wartosci());
                Assert.Equal(new object[] { "DOK", "FV", "KSIEG" }, s.Zawierajace("delete from TypyGrupy")[0].Wartosci());
                Assert.Equal("KSIEG", TypyGrupy.DajObiekt("DOK", "FV", "KSIEG").grupa);
                Assert.NotNull(TypyGrupy.DajWszystko(new DataSet()).Tables["TypyGrupy"].Rows.Find(new object[] { "DOK", "FV", "KSIEG" }));
            }
        }

        /// <summary>
        /// When the caller has already opened a transaction, Usun must run inside it and leave it
        /// open rather than commit it.
        /// </summary>
        [Fact]
        public void Usun_WTransakcjiWywolujacego_ZostawiaJaOtwarta()
        {
            using (SerwerTestowy s = new SerwerTestowy())
            {
                Grupy.SetBaza(s.Baza);
                s.Baza.OtworzPolaczenie();
                // OtworzTransakcje returns true here because no transaction was open on the
                // connection.
                Assert.True(s.Baza.OtworzTransakcje());

                new Grupy("KADRY", "Kadry", 1).Usun();
                s.Baza.PolBezW("update Po set x=1");
                s.Baza.ZamknijTransakcje(false);

                // The caller's rollback covers the statements from Usun and the one from PolBezW,
                // so every recorded statement ends as wycofana.
                Assert.Equal(new[] { "wycofana", "wycofana", "wycofana" }, s.Zapisy.ConvertAll(z => z.Transakcja).ToArray());
            }
        }

        [Fact]
        public void BrakKlucza_DajeNullIFalse()
        {
            // No responses are registered, so every read gets no rows back.
            using (SerwerTestowy s = new SerwerTestowy())
            {
                Funkcje.SetBaza(s.Baza);
                Typy.SetBaza(s.Baza);

                Assert.Null(Funkcje.DajObiekt("BRAK"));
                Assert.False(Funkcje.CzyIstnieje("BRAK"));
                Assert.Null(Typy.DajObiekt("DOK", null));
                // A null key part is still sent as a parameter, with the value null.
                Assert.Equal(new object[] { "DOK", null }, s.Zawierajace("from Typy")[0].Wartosci());
            }
        }

        /// <summary>
        /// Runs without a server; the lookups scan an in-memory DataTable whose columns are all
        /// strings.
        /// </summary>
        [Fact]
        public void WyszukiwanieWDataTable()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("kategoria");
            dt.Columns.Add("typ");
            dt.Columns.Add("opis");
            dt.Columns.Add("lp");
            dt.Rows.Add("DOK", "FV", "Faktura", "1");
            dt.Rows.Add("DOK", "KP", "Kasa", DBNull.Value);

            // Matching uses only the key columns kategoria and typ. The probe's opis "" and lp 0
            // differ from row 1, yet index 1 is still returned.
            Assert.Equal(1, Typy.SzukajPozWDT(new Typy("DOK", "KP", "", 0), dt));
            Assert.Equal(-1, Typy.SzukajPozWDT(new Typy("DOK", "WZ", "", 0), dt));
            // A null probe gives -1 instead of throwing.
            Assert.Equal(-1, Typy.SzukajPozWDT(null, dt));
            Typy kasa = Typy.SzukajPozWDTPoKolumnie("opis", "Kasa", dt);
            Assert.Equal("KP", kasa.typ);
            // The DBNull in lp becomes null on the object that is built.
            Assert.Null(kasa.lp);
            Assert.Null(Typy.SzukajPozWDTPoKolumnie("opis", "Brak", dt));
            // An unknown column name gives null rather than an exception.
            Assert.Null(Typy.SzukajPozWDTPoKolumnie("nieznana", "Kasa", dt));
        }
    }
}
