using System;
using System.Collections.Generic;
using System.Linq;
using Infra.Bazy;
using SqlServerStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Narzedzia.Tests
{
    /// <summary>
    /// The SQL Server stand-in started in-process for one test, and a DostepBd on it.
    /// </summary>
    public sealed class SerwerTestowy : IDisposable
    {
        public readonly Serwer Serwer = new Serwer(0);
        public readonly DostepBd Baza;

        public SerwerTestowy()
        {
            Serwer.Start();
            Baza = FabrykaDostepu.DajDostepBd(ConnectionString);
        }

        public string ConnectionString
        {
            get { return "Data Source=127.0.0.1," + Serwer.Port + ";Initial Catalog=Infra;User ID=sa;Password=x;Encrypt=false;Pooling=false"; }
        }

        /// <summary>The columns of the INFORMATION_SCHEMA.COLUMNS query that reads a table's fields.</summary>
        public const string KolumnyDefinicjiPol = "ORDINAL_POSITION int, COLUMN_NAME varchar, DATA_TYPE varchar, CHARACTER_MAXIMUM_LENGTH int, NUMERIC_PRECISION tinyint, NUMERIC_SCALE int, COLUMN_DEFAULT nvarchar, IS_NULLABLE varchar, IS_IDENTITY int";

        public List<Zapis> Zapisy { get { return Serwer.Zapisy; } }

        /// <summary>XWersjaDb in the layout with ModulDll (one row a module, PROC among them).</summary>
        public void XWersjaDbZModulDll()
        {
            Serwer.DodajOdpowiedz("TABLE_NAME = 'XWersjaDb'", KolumnyDefinicjiPol, "1 | ModulDll | varchar | 10 | NULL | NULL | NULL | NO | 0");
        }

        /// <summary>The statements whose text contains fragment (case ignored).</summary>
        public List<Zapis> Zawierajace(string fragment)
        {
            return Zapisy.Where(z => z.Tekst.IndexOf(fragment, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        }

        public void Dispose()
        {
            Baza.ZamknijPolaczenie();
            Serwer.Stop();
        }
    }
}
