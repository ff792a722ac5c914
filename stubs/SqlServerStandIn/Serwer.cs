// Stand-in for Microsoft SQL Server that executes nothing. It speaks enough TDS for Mono's
// System.Data.SqlClient (login, SQL batches, sp_executesql with parameters, transactions),
// records every statement that reaches it and answers with no rows, except for a statement
// whose text contains a fragment it was given rows (or an error) for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    /// <summary>
    /// Imitates a SQL Server TDS endpoint on the loopback address but executes nothing. Each SQL
    /// batch or sp_executesql call is recorded in Zapisy and labelled with its transaction state.
    /// It is answered with no rows unless its text contains, case-insensitively, the fragment of an
    /// answer registered through DodajOdpowiedz, DodajBlad or WczytajOdpowiedzi; then the first
    /// such answer's rows or error come back. Unlike a real server it keeps no data, so an insert
    /// never shows up in a later select.
    /// </summary>
    public class Serwer
    {
        private static readonly Encoding Ansi = Encoding.GetEncoding(1250);
        // Polish_CI_AS: LCID 0x0415, so varchar travels in code page 1250 both ways.
        private static readonly byte[] Kolacja = { 0x15, 0x04, 0xD0, 0x00, 0x00 };

        private readonly TcpListener sluchacz;
        private readonly List<Odpowiedz> odpowiedzi = new List<Odpowiedz>();
        private readonly List<Zapis> zapisy = new List<Zapis>();
        private readonly List<TcpClient> klienci = new List<TcpClient>();

        public Serwer(int port)
        {
            sluchacz = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port { get { return ((IPEndPoint)sluchacz.LocalEndpoint).Port; } }

        /// <summary>
        /// Copies of the statements received so far, in order.
        /// </summary>
        public List<Zapis> Zapisy
        {
            get { lock (zapisy) return new List<Zapis>(zapisy); }
        }

        public void WyczyscZapisy()
        {
            lock (zapisy) zapisy.Clear();
        }

        public void WczytajOdpowiedzi(string plik)
        {
            lock (odpowiedzi) odpowiedzi.AddRange(Odpowiedz.WczytajPlik(plik));
        }

        /// <summary>
        /// Rows for every statement containing fragment; kolumny as "Nazwa typ, ...", each row as
        /// values separated by '|'.
        /// </summary>
        public void DodajOdpowiedz(string fragment, string kolumny, params string[] wiersze)
        {
            lock (odpowiedzi) odpowiedzi.Add(Odpowiedz.Utworz(fragment, kolumny, wiersze));
        }

        public void DodajBlad(string fragment, string komunikat)
        {
            lock (odpowiedzi) odpowiedzi.Add(new Odpowiedz { Fragment = fragment, Blad = komunikat });
        }

        public void Start()
        {
            sluchacz.Start();
            new Thread(Przyjmuj) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            sluchacz.Stop();
            lock (klienci)
                foreach (TcpClient k in klienci)
                    k.Close();
        }

        private void Przyjmuj()
        {
            try
            {
                while (true)
                {
                    TcpClient klient = sluchacz.AcceptTcpClient();
                    lock (klienci) klienci.Add(klient);
                    new Thread(() => Obsluz(klient)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Obsluz(TcpClient klient)
        {
            NetworkStream strumien = klient.GetStream();
            List<Zapis> transakcja = null;
            try
            {
                while (true)
                {
                    byte typ;
                    byte[] dane = CzytajKomunikat(strumien, out typ);
                    if (dane == null)
                        break;
                    Pakiet odp = new Pakiet();
                    switch (typ)
                    {
                        case 0x12: OdpowiedzPrelogin(odp); break;
                        case 0x10: OdpowiedzLogin(dane, odp); break;
                        case 0x01: Wykonaj(new Zapis { Tekst = Czytnik.PoNaglowkach(dane).Tekst() }, transakcja, odp, false); break;
                        case 0x03: WykonajRpc(Czytnik.PoNaglowkach(dane), transakcja, odp); break;
                        case 0x0E: transakcja = Transakcja(Czytnik.PoNaglowkach(dane), transakcja, odp); break;
                        case 0x06: odp.Done(0xFD, 0x20, 0); break;
                        default: throw new NotSupportedException("Pakiet TDS typu " + typ);
                    }
                    Wyslij(strumien, odp.ToArray());
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            finally
            {
                klient.Close();
                lock (klienci) klienci.Remove(klient);
            }
        }

        #region Pakiety

        private static byte[] CzytajKomunikat(Stream s, out byte typ)
        {
            MemoryStream wynik = new MemoryStream();
            typ = 0;
            byte[] naglowek = new byte[8];
            while (true)
            {
                if (!CzytajDokladnie(s, naglowek, 8))
                    return null;
                typ = naglowek[0];
                int dlugosc = (naglowek[2] << 8) | naglowek[3];
                byte[] tresc = new byte[dlugosc - 8];
                if (!CzytajDokladnie(s, tresc, tresc.Length))
                    return null;
                wynik.Write(tresc, 0, tresc.Length);
                if ((naglowek[1] & 0x01) != 0)
                    return wynik.ToArray();
            }
        }

        private static bool CzytajDokladnie(Stream s, byte[] bufor, int ile)
        {
            int przeczytane = 0;
            while (przeczytane < ile)
            {
                int n = s.Read(bufor, przeczytane, ile - przeczytane);
                if (n == 0)
                    return false;
                przeczytane += n;
            }
            return true;
        }

        private static void Wyslij(Stream s, byte[] dane)
        {
            const int maks = 4096 - 8;
            int poz = 0;
            byte nr = 1;
            do
            {
                int ile = Math.Min(maks, dane.Length - poz);
                bool ostatni = poz + ile >= dane.Length;
                byte[] pakiet = new byte[ile + 8];
                pakiet[0] = 0x04;
                pakiet[1] = (byte)(ostatni ? 0x01 : 0x00);
                pakiet[2] = (byte)((ile + 8) >> 8);
                pakiet[3] = (byte)(ile + 8);
                pakiet[6] = nr++;
                Buffer.BlockCopy(dane, poz, pakiet, 8, ile);
                s.Write(pakiet, 0, pakiet.Length);
                poz += ile;
            } while (poz < dane.Length);
            s.Flush();
        }

        #endregion

        #region Logowanie

        private static void OdpowiedzPrelogin(Pakiet odp)
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS, terminator
            byte[][] opcje = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
            int przesuniecie = opcje.Length * 5 + 1;
            for (int i = 0; i < opcje.Length; i++)
            {
                odp.Bajt((byte)i);
                odp.Bajt((byte)(przesuniecie >> 8)); odp.Bajt((byte)przesuniecie);
                odp.Bajt(0); odp.Bajt((byte)opcje[i].Length);
                przesuniecie += opcje[i].Length;
            }
            odp.Bajt(0xFF);
            foreach (byte[] o in opcje)
                odp.Bajty(o);
        }

        /// <summary>
        /// Unlike SQL Server, this accepts any login without checking the user name or password. It
        /// reports the requested database as current without checking that it exists; an empty
        /// database name gives master.
        /// </summary>
        private static void OdpowiedzLogin(byte[] login, Pakiet odp)
        {
            int ibBaza = BitConverter.ToUInt16(login, 68), cchBaza = BitConverter.ToUInt16(login, 70);
            string baza = cchBaza > 0 ? Encoding.Unicode.GetString(login, ibBaza, cchBaza * 2) : "master";

            const string program = "SQL Server stand-in";
            odp.Bajt(0xAD);
            odp.Krotka(1 + 4 + 1 + program.Length * 2 + 4);
            odp.Bajt(1);
            odp.Bajty(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            odp.BVarchar(program);
            odp.Bajty(new byte[] { 15, 0, 0x07, 0xD0 });

            odp.EnvChange(1, Pakiet.Ucs2BVarchar(baza), Pakiet.Ucs2BVarchar("master"));
            odp.EnvChange(7, Pakiet.BVarbyte(Kolacja), Pakiet.BVarbyte(new byte[0]));
            odp.EnvChange(4, Pakiet.Ucs2BVarchar("4096"), Pakiet.Ucs2BVarchar("4096"));
            odp.Done(0xFD, 0, 0);
        }

        #endregion

        #region Polecenia

        private List<Zapis> Transakcja(Czytnik c, List<Zapis> transakcja, Pakiet odp)
        {
            ushort rodzaj = c.Krotka();
            // The transaction descriptor is always 1 here, whereas SQL Server issues a distinct
            // one per transaction. Commit and rollback undo nothing; they only relabel the
            // statements recorded since begin as zatwierdzona or wycofana.
            byte[] deskryptor = BitConverter.GetBytes(1L);
            if (rodzaj == 5)
            {
                Console.WriteLine("-- begin tran");
                odp.EnvChange(8, Pakiet.BVarbyte(deskryptor), Pakiet.BVarbyte(new byte[0]));
                transakcja = new List<Zapis>();
            }
            else if (rodzaj == 7 || rodzaj == 8)
            {
                string wynik = rodzaj == 7 ? "zatwierdzona" : "wycofana";
                Console.WriteLine(rodzaj == 7 ? "-- commit" : "-- rollback");
                lock (zapisy)
                    if (transakcja != null)
                        foreach (Zapis z in transakcja)
                            z.Transakcja = wynik;
                odp.EnvChange((byte)(rodzaj == 7 ? 9 : 10), Pakiet.BVarbyte(new byte[0]), Pakiet.BVarbyte(deskryptor));
                transakcja = null;
            }
            odp.Done(0xFD, 0, 0);
            return transakcja;
        }

        private void WykonajRpc(Czytnik c, List<Zapis> transakcja, Pakiet odp)
        {
            // Only sp_executesql (proc id 10, or by name) comes from SqlCommand with parameters.
            ushort dl = c.Krotka();
            if (dl == 0xFFFF)
                c.Krotka();
            else
                c.Pomin(dl * 2);
            c.Krotka();
            List<KeyValuePair<string, object>> parametry = new List<KeyValuePair<string, object>>();
            while (!c.Koniec)
                parametry.Add(c.Parametr());
            Zapis zapis = new Zapis { Tekst = (string)parametry[0].Value, Deklaracja = parametry.Count > 1 ? (string)parametry[1].Value : "" };
            zapis.Parametry = parametry.GetRange(2, Math.Max(0, parametry.Count - 2));
            Wykonaj(zapis, transakcja, odp, true);
        }

        private void Wykonaj(Zapis zapis, List<Zapis> transakcja, Pakiet odp, bool rpc)
        {
            string tekst = zapis.Tekst;
            zapis.Transakcja = transakcja == null ? "" : "otwarta";
            lock (zapisy)
            {
                zapisy.Add(zapis);
                if (transakcja != null)
                    transakcja.Add(zapis);
            }
            Console.WriteLine(zapis + (transakcja == null ? "" : "\n    (w transakcji)"));

            // The first registered fragment found in the text decides the reply, whatever the
            // statement does. With no match the statement succeeds with no rows, where SQL Server
            // would fail on, for example, a missing table.
            Odpowiedz o = null;
            lock (odpowiedzi)
                o = odpowiedzi.Find(x => tekst.IndexOf(x.Fragment, StringComparison.OrdinalIgnoreCase) >= 0);
            ushort status = 0;
            if (o != null && o.Blad != null)
            {
                odp.Blad(o.Blad);
                status = 0x02;
            }
            else if (o != null)
            {
                odp.Wiersze(o);
                if (rpc)
                    odp.Done(0xFF, 0x11, o.Wiersze.Count);
                else
                    status = 0x10;
            }
            if (rpc)
            {
                odp.Bajt(0x79);
                odp.Int(0);
            }
            odp.Done((byte)(rpc ? 0xFE : 0xFD), status, o == null || rpc ? 0 : o.Wiersze.Count);
        }

        #endregion

        #region Zapis odpowiedzi

        private class Pakiet
        {
            private readonly MemoryStream m = new MemoryStream();

            public void Bajt(byte b) { m.WriteByte(b); }
            public void Bajty(byte[] b) { m.Write(b, 0, b.Length); }
            public void Krotka(int v) { Bajty(BitConverter.GetBytes((ushort)v)); }
            public void Int(int v) { Bajty(BitConverter.GetBytes(v)); }
            public byte[] ToArray() { return m.ToArray(); }

            public void BVarchar(string s)
            {
                Bajt((byte)s.Length);
                Bajty(Encoding.Unicode.GetBytes(s));
            }

            public static byte[] Ucs2BVarchar(string s)
            {
                Pakiet p = new Pakiet();
                p.BVarchar(s);
                return p.ToArray();
            }

            public static byte[] BVarbyte(byte[] b)
            {
                Pakiet p = new Pakiet();
                p.Bajt((byte)b.Length);
                p.Bajty(b);
                return p.ToArray();
            }

            public void EnvChange(byte rodzaj, byte[] nowa, byte[] stara)
            {
                Bajt(0xE3);
                Krotka(1 + nowa.Length + stara.Length);
                Bajt(rodzaj);
                Bajty(nowa);
                Bajty(stara);
            }

            public void Done(byte token, ushort status, long wiersze)
            {
                Bajt(token);
                Krotka(status);
                Krotka(0);
                Bajty(BitConverter.GetBytes(wiersze));
            }

            public void Blad(string komunikat)
            {
                const string serwer = "standin";
                Bajt(0xAA);
                Krotka(4 + 1 + 1 + 2 + komunikat.Length * 2 + 1 + serwer.Length * 2 + 1 + 4);
                Int(50000);
                Bajt(1);
                Bajt(16);
                Krotka(komunikat.Length);
                Bajty(Encoding.Unicode.GetBytes(komunikat));
                BVarchar(serwer);
                Bajt(0);
                Int(1);
            }

            public void Wiersze(Odpowiedz o)
            {
                Bajt(0x81);
                Krotka(o.Kolumny.Count);
                foreach (Kolumna k in o.Kolumny)
                {
                    // Each column is described as nullable with maximum length 8000 for variable
                    // types, whatever the answer declares. SQL Server reports each column's real
                    // length and nullability.
                    Int(0);
                    Krotka(0x0001);
                    switch (k.Typ)
                    {
                        case "int": Bajt(0x26); Bajt(4); break;
                        case "smallint": Bajt(0x26); Bajt(2); break;
                        case "tinyint": Bajt(0x26); Bajt(1); break;
                        case "bigint": Bajt(0x26); Bajt(8); break;
                        case "bit": Bajt(0x68); Bajt(1); break;
                        case "datetime": Bajt(0x6F); Bajt(8); break;
                        case "float": Bajt(0x6D); Bajt(8); break;
                        case "decimal": Bajt(0x6A); Bajt(17); Bajt(k.Precyzja); Bajt(k.Skala); break;
                        case "varbinary": Bajt(0xA5); Krotka(8000); break;
                        case "nvarchar": Bajt(0xE7); Krotka(8000); Bajty(Kolacja); break;
                        case "char": Bajt(0xAF); Krotka(8000); Bajty(Kolacja); break;
                        default: Bajt(0xA7); Krotka(8000); Bajty(Kolacja); break;
                    }
                    BVarchar(k.Nazwa);
                }
                foreach (object[] w in o.Wiersze)
                {
                    Bajt(0xD1);
                    for (int i = 0; i < w.Length; i++)
                        Wartosc(o.Kolumny[i], w[i]);
                }
            }

            private void Wartosc(Kolumna k, object v)
            {
                bool tekstowa = k.Typ == "varchar" || k.Typ == "char" || k.Typ == "nvarchar" || k.Typ == "varbinary";
                if (v == null)
                {
                    if (tekstowa) Krotka(0xFFFF); else Bajt(0);
                    return;
                }
                byte[] b;
                switch (k.Typ)
                {
                    case "int": b = BitConverter.GetBytes((int)v); break;
                    case "smallint": b = BitConverter.GetBytes((short)v); break;
                    case "tinyint": b = new[] { (byte)v }; break;
                    case "bigint": b = BitConverter.GetBytes((long)v); break;
                    case "bit": b = new[] { (byte)((bool)v ? 1 : 0) }; break;
                    case "float": b = BitConverter.GetBytes((double)v); break;
                    case "datetime":
                        DateTime d = (DateTime)v;
                        b = new byte[8];
                        BitConverter.GetBytes((d.Date - new DateTime(1900, 1, 1)).Days).CopyTo(b, 0);
                        BitConverter.GetBytes((uint)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3)).CopyTo(b, 4);
                        break;
                    case "decimal":
                        decimal przeskalowana = Math.Abs(decimal.Round((decimal)v, k.Skala));
                        for (int i = 0; i < k.Skala; i++) przeskalowana *= 10;
                        int[] czesci = decimal.GetBits(decimal.Truncate(przeskalowana));
                        b = new byte[17];
                        b[0] = (byte)((decimal)v < 0 ? 0 : 1);
                        for (int i = 0; i < 3; i++) BitConverter.GetBytes(czesci[i]).CopyTo(b, 1 + 4 * i);
                        break;
                    case "varbinary": b = (byte[])v; break;
                    case "nvarchar": b = Encoding.Unicode.GetBytes((string)v); break;
                    default: b = Ansi.GetBytes((string)v); break;
                }
                if (tekstowa) Krotka(b.Length); else Bajt((byte)b.Length);
                Bajty(b);
            }
        }

        #endregion

        #region Odczyt zadania

        private class Czytnik
        {
            private readonly byte[] d;
            private int p;

            private Czytnik(byte[] dane, int poz) { d = dane; p = poz; }

            /// <summary>Skips ALL_HEADERS (its first 4 bytes are its total length).</summary>
            public static Czytnik PoNaglowkach(byte[] dane)
            {
                return new Czytnik(dane, BitConverter.ToInt32(dane, 0));
            }

            public bool Koniec { get { return p >= d.Length; } }
            public byte Bajt() { return d[p++]; }
            public ushort Krotka() { ushort v = BitConverter.ToUInt16(d, p); p += 2; return v; }
            public int Int() { int v = BitConverter.ToInt32(d, p); p += 4; return v; }
            public void Pomin(int ile) { p += ile; }
            public byte[] Bajty(int ile) { byte[] b = new byte[ile]; Buffer.BlockCopy(d, p, b, 0, ile); p += ile; return b; }
            public string Tekst() { return Encoding.Unicode.GetString(d, p, d.Length - p); }

            public KeyValuePair<string, object> Parametr()
            {
                string nazwa = Encoding.Unicode.GetString(Bajty(Bajt() * 2));
                Bajt();
                return new KeyValuePair<string, object>(nazwa, Wartosc());
            }

            private object Wartosc()
            {
                byte typ = Bajt();
                switch (typ)
                {
                    case 0x1F: return null;
                    case 0x30: return Bajt();
                    case 0x32: return Bajt() != 0;
                    case 0x34: return (short)Krotka();
                    case 0x38: return Int();
                    case 0x7F: return BitConverter.ToInt64(Bajty(8), 0);
                    case 0x3E: return BitConverter.ToDouble(Bajty(8), 0);
                    case 0x3D: return DataCzas(Bajty(8));
                    case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x6E: case 0x24:
                        Bajt();
                        return Zmienna(typ, Bajty(Bajt()), 0);
                    case 0x6A: case 0x6C:
                        Bajt(); Bajt();
                        byte skala = Bajt();
                        return Zmienna(typ, Bajty(Bajt()), skala);
                    case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD:
                        ushort maks = Krotka();
                        if (typ != 0xA5 && typ != 0xAD) Pomin(5);
                        byte[] b = maks == 0xFFFF ? Plp() : Krotkie();
                        if (b == null) return null;
                        if (typ == 0xA5 || typ == 0xAD) return b;
                        return (typ == 0xE7 || typ == 0xEF ? Encoding.Unicode : Ansi).GetString(b);
                    case 0x23: case 0x63: case 0x22:
                        Int();
                        if (typ != 0x22) Pomin(5);
                        int dl = Int();
                        if (dl == -1) return null;
                        byte[] t = Bajty(dl);
                        return typ == 0x22 ? (object)t : (typ == 0x63 ? Encoding.Unicode : Ansi).GetString(t);
                    default:
                        throw new NotSupportedException("Typ parametru TDS 0x" + typ.ToString("X2"));
                }
            }

            private byte[] Krotkie()
            {
                ushort dl = Krotka();
                return dl == 0xFFFF ? null : Bajty(dl);
            }

            private byte[] Plp()
            {
                ulong calosc = BitConverter.ToUInt64(Bajty(8), 0);
                if (calosc == ulong.MaxValue) return null;
                MemoryStream m = new MemoryStream();
                for (int kawalek = Int(); kawalek > 0; kawalek = Int())
                    m.Write(Bajty(kawalek), 0, kawalek);
                return m.ToArray();
            }

            private static object Zmienna(byte typ, byte[] b, byte skala)
            {
                if (b.Length == 0) return null;
                switch (typ)
                {
                    case 0x26:
                        if (b.Length == 1) return b[0];
                        if (b.Length == 2) return BitConverter.ToInt16(b, 0);
                        if (b.Length == 4) return BitConverter.ToInt32(b, 0);
                        return BitConverter.ToInt64(b, 0);
                    case 0x68: return b[0] != 0;
                    case 0x6D: return b.Length == 4 ? (double)BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
                    case 0x6F:
                        if (b.Length == 8) return DataCzas(b);
                        return new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2));
                    case 0x6E:
                        long grosze = b.Length == 4 ? BitConverter.ToInt32(b, 0) : ((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4);
                        return grosze / 10000m;
                    case 0x24: return new Guid(b);
                    default:
                        byte[] m = new byte[12];
                        Buffer.BlockCopy(b, 1, m, 0, Math.Min(12, b.Length - 1));
                        return new decimal(BitConverter.ToInt32(m, 0), BitConverter.ToInt32(m, 4), BitConverter.ToInt32(m, 8), b[0] == 0, skala);
                }
            }

            private static DateTime DataCzas(byte[] b)
            {
                return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) / 0.3));
            }
        }

        #endregion
    }
}
