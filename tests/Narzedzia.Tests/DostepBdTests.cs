/*
 * Tests DostepBd and AnonimizacjaDanych through the SqlServerStandIn server, each test starting
 * its own instance. Calls go through s.Baza, and the test then checks what reached the server:
 * statement text, sp_executesql declaration and values, and transaction label. Other tests check
 * how rows and errors registered on the server come back to the caller.
 */
using System;
using System.Data;
using Infra.Bazy;
using Infra.Narzedzia;
using SqlServerStandIn;
using Xunit;

namespace Narzedzia.Tests
{
    public class DostepBdTests
    {
        [Fact]
        public void AnonimizacjaRODO_JednaPaczkaDocieraDoSerwera()
        {
            using (SerwerTestowy s = new SerwerTestowy())
            {
                AnonimizacjaDanych.UsunDaneOsoboweRODO(s.Baza);

                // The whole anonymisation script is expected as one batch sent outside any
                // transaction, hence the empty Transakcja label.
                Assert.Single(s.Zapisy);
                string sql = s.Zapisy[0].Tekst;
                Assert.StartsWith("UPDATE XKOP", sql);
                Assert.Contains("PESEL = '11111111111'", sql);
                Assert.Contains("DELETE FROM XKOPRodzina", sql);
                Assert.Contains("DELETE TOP(5000) FROM KpWyplatySkladniki", sql);
                Assert.Equal("", s.Zapisy[0].Transakcja);
            }
        }

        [Fact]
        public void Trojki_WiazaneZTypemRozmiaremNullemIPaczka_RozlozoneLubJakoTablica()
        {
            using (SerwerTestowy s = new SerwerTestowy())
            {
                DateTime data = new DateTime(2024, 3, 15, 10, 30, 0);
                // Arguments come in triples of value, DbType and size. Per the declaration
                // asserted below, "Łódź" with AnsiString and size 4 becomes varchar(4). The scale
                // 2 in decimal(16,2) can come only from the Paczka, since the triple gives just
                // 16.
                s.Baza.PolBezW("insert into T values (@0, @1, @2, @3, @4, @5)",
                    "Łódź", DbType.AnsiString, 4,
                    DBNull.Value, DbType.Int32, 1,
                    new Paczka(12.5m, 16, 2), DbType.Decimal, 16,
                    'K', DbType.AnsiStringFixedLength, 1,
                    data, DbType.DateTime, 4,
                    true, DbType.Boolean, 1);
                // The same triple may also arrive packed in a single object array.
                s.Baza.PolBezW("delete from T where a=@0", new object[] { (short)7, DbType.Int16, 2 });

                Zapis z = s.Zapisy[0];
                Assert.Equal("@0 varchar(4),@1 int,@2 decimal(16,2),@3 char(1),@4 datetime,@5 bit", z.Deklaracja);
                Assert.Equal(new object[] { "Łódź", null, 12.50m, "K", data, true }, z.Wartosci());
                // Decimal equality cannot tell 12.5 from 12.50, so the string form checks that
                // scale 2 survived: 12.5 sent as decimal(16,2) returns as 12.50.
                Assert.Equal("12.50", ((decimal)z.Wartosci()[2]).ToString(System.Globalization.CultureInfo.InvariantCulture));
                Assert.Equal(new object[] { (short)7 }, s.Zapisy[1].Wartosci());
            }
        }

        [Fact]
        public void WierszeSerwera_WracajaZPolDajDTStrIInt_BrakWierszaDajePustyIZero()
        {
            using (SerwerTestowy s = new SerwerTestowy())
            {
                // "from XOkresy" also matches the later "select OkresO from XOkresy", so PolDajStr
                // gets this answer's first row, 24. The count(*) answer serves only the Funkcje
                // query. The queries on Brak match nothing and get no rows.
                s.Serwer.DodajOdpowiedz("from XOkresy", "OkresO smallint, DataOd datetime, Nazwa varchar, Kwota decimal(12,2)",
                    "24 | 2024-01-01 | Rok 2024 | 10.25",
                    "25 | 2025-01-01 | NULL | -3.50");
                s.Serwer.DodajOdpowiedz("count(*)", "Ile int", "3");

                DataTable dt = s.Baza.PolDajDT_DA("select * from XOkresy where OkresO>@0", 0, DbType.Int16, 2);
                Assert.Equal(2, dt.Rows.Count);
                Assert.Equal((short)24, dt.Rows[0]["OkresO"]);
                Assert.Equal(new DateTime(2025, 1, 1), dt.Rows[1]["DataOd"]);
                Assert.Equal("Rok 2024", dt.Rows[0]["Nazwa"]);
                Assert.Equal(DBNull.Value, dt.Rows[1]["Nazwa"]);
                Assert.Equal(-3.50m, dt.Rows[1]["Kwota"]);

                Assert.Equal("24", s.Baza.PolDajStr("select OkresO from XOkresy"));
                Assert.Equal(3, s.Baza.PolDajInt("select count(*) from Funkcje"));
                // A query that returns no row is expected to give an empty string or zero rather
                // than null or an exception.
                Assert.Equal("", s.Baza.PolDajStr("select Nazwa from Brak"));
                Assert.Equal(0, s.Baza.PolDajInt("select Ile from Brak"));
            }
        }

        [Fact]
        public void Transakcje_ZatwierdzonaWycofanaIZagniezdzonaZostawiaZewnetrzna()
        {
            using (SerwerTestowy s = new SerwerTestowy())
            {
                DostepBd b = s.Baza;
                b.OtworzPolaczenie();
                // The first call opens a transaction and returns true. The nested call returns
                // false and update B joins the outer transaction, so one commit marks both A and
                // B.
                Assert.True(b.OtworzTransakcje());
                b.PolBezW("update A set x=1");
                Assert.False(b.OtworzTransakcje());
                b.PolBezW("update B set x=1");
                b.ZamknijTransakcje(true);

                Assert.True(b.OtworzTransakcje());
                b.PolBezW("update C set x=1");
                b.ZamknijTransakcje(false);
                b.ZamknijPolaczenie();
                // After the connection is closed this update runs outside any transaction, so its
                // label stays empty.
                b.PolBezW("update D set x=1");

                Assert.Equal("zatwierdzona", s.Zawierajace("update A")[0].Transakcja);
                Assert.Equal("zatwierdzona", s.Zawierajace("update B")[0].Transakcja);
                Assert.Equal("wycofana", s.Zawierajace("update C")[0].Transakcja);
                Assert.Equal("", s.Zawierajace("update D")[0].Transakcja);
            }
        }

        [Fact]
        public void BladSerwera_DochodziJakoWyjatek()
        {
            using (SerwerTestowy s = new SerwerTestowy())
            {
                s.Serwer.DodajBlad("drop table", "Cannot drop the table");
                Exception e = Assert.ThrowsAny<Exception>(() => s.Baza.PolBezW("drop table X"));
                Assert.Contains("Cannot drop the table", e.Message);
                // After the server error, the next statement is expected to run without throwing.
                s.Baza.PolBezW("select 1");
            }
        }
    }
}
