using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Infra.Narzedzia
{
    /// <summary>
    /// Tworzy skrypty T-SQL zmian struktury tabel dla AnalizaBazySql. Kawałki z końcówką E idą do
    /// jednego skryptu, który zaczyna DajStartSQLErrorTran, po każdym kawałku sprawdza błąd
    /// (DodajErrorDoE) i kończy DajEndSQLErrorTran: zatwierdza tylko wtedy, gdy wszystkie kawałki się
    /// powiodły. Tabela T ma dziennik zmian w tabeli T_LOG (kolumny T oraz Akcja i LogId,
    /// klucz: klucz T, Oper, DataCzas, Akcja, LogId), wypełniany przez wyzwalacz T_LOG_TRG.
    /// </summary>
    public class DajStringSQL
    {
        private readonly AnalizaBazySql analiza;

        public DajStringSQL(AnalizaBazySql analiza)
        {
            this.analiza = analiza;
        }

        #region Transakcja z kontrolą błędów

        public string DajStartSQLErrorTran()
        {
            return "declare @e int\nselect @e=0\nbegin tran\n";
        }

        public string DodajErrorDoE()
        {
            return "select @e=@e+@@error\n";
        }

        public string DajEndSQLErrorTran()
        {
            return "if @e > 0\n\trollback tran\nelse\n\tcommit tran\n";
        }

        #endregion

        #region Kolumny

        /// <summary>
        /// Zmienia typ i nullowalność kolumn; wyrazenie, gdy jest, najpierw wypełnia puste (NULL)
        /// wartości.
        /// </summary>
        public string AlterColumnE(string tabela, ArrayList pola)
        {
            string q = "";
            foreach (DefPolTabeli p in pola)
            {
                if (!string.IsNullOrEmpty(p.wyrazenie))
                {
                    q += "update " + tabela + " set " + p.nazwa + " = " + p.wyrazenie + " where " + p.nazwa + " is null\n";
                    q += DodajErrorDoE();
                }
                q += "alter table " + tabela + " alter column " + p.nazwa + " " + DajTypZNull(p) + "\n";
                q += DodajErrorDoE();
            }
            return q;
        }

        /// <summary>
        /// Dodaje kolumny. wartoscDomyslna zostaje wartością domyślną kolumny i trafia do istniejących
        /// wierszy; wyrazenie (może odwoływać się do innych kolumn) wypełnia je potem. Kolumna NOT
        /// NULL bez jednego i drugiego dostaje w istniejących wierszach pustą wartość swojego typu
        /// ('' albo 0) i staje się NOT NULL dopiero po wypełnieniu.
        /// </summary>
        public string InsertColumnE(string tabela, ArrayList pola)
        {
            string q = "";
            foreach (DefPolTabeli p in pola)
            {
                if (p.isIdentity == 1)
                {
                    q += "alter table " + tabela + " add " + p.nazwa + " " + DajTyp(p) + " identity(1,1) not null\n";
                    q += DodajErrorDoE();
                    continue;
                }
                bool jestDomyslna = !string.IsNullOrEmpty(p.wartoscDomyslna);
                string wypelnienie = !string.IsNullOrEmpty(p.wyrazenie) ? p.wyrazenie : (p.nullable || jestDomyslna ? null : Pusta(p));
                q += "alter table " + tabela + " add " + p.nazwa + " " + DajTyp(p) + " null";
                if (jestDomyslna)
                    q += " default " + p.wartoscDomyslna + " with values";
                q += "\n" + DodajErrorDoE();
                if (wypelnienie != null)
                {
                    q += Exec("update " + tabela + " set " + p.nazwa + " = " + wypelnienie);
                    q += DodajErrorDoE();
                }
                if (!p.nullable)
                {
                    q += Exec("alter table " + tabela + " alter column " + p.nazwa + " " + DajTyp(p) + " not null");
                    q += DodajErrorDoE();
                }
            }
            return q;
        }

        public string DropColumnE(string tabela, ArrayList pola)
        {
            string q = "";
            foreach (DefPolTabeli p in pola)
            {
                q += "alter table " + tabela + " drop column " + p.nazwa + "\n";
                q += DodajErrorDoE();
            }
            return q;
        }

        /// <summary>
        /// Zmienia nazwy kolumn, których nazwa w defPolNew różni się od tej w defPol (ta sama
        /// pozycja na obu listach).
        /// </summary>
        public string RenameColumnE(string tabela, ArrayList defPol, ArrayList defPolNew)
        {
            string q = "";
            for (int i = 0; i < defPol.Count; i++)
            {
                string stara = ((DefPolTabeli)defPol[i]).nazwa;
                string nowa = ((DefPolTabeli)defPolNew[i]).nazwa;
                if (stara == nowa)
                    continue;
                q += "exec sp_rename '" + (tabela + "." + stara).Replace("'", "''") + "', '" + nowa.Replace("'", "''") + "', 'COLUMN'\n";
                q += DodajErrorDoE();
            }
            return q;
        }

        #endregion

        #region Tabele

        public string KopiujTabeleDoNowej(string tabela, string tabelaNew)
        {
            return "select * into " + tabelaNew + " from " + tabela + "\n" + DodajErrorDoE();
        }

        public string UsunTabele(string tabela)
        {
            return "drop table " + tabela + "\n" + DodajErrorDoE();
        }

        #endregion

        #region Klucze

        public string TworzPK(string tabela, ArrayList pk)
        {
            if (pk.Count == 0)
                return "";
            return "alter table " + tabela + " add constraint " + tabela + "_PK primary key (" + Lista(pk) + ")\n";
        }

        public string UsunPK(string tabela, string nazwaPK)
        {
            if (string.IsNullOrEmpty(nazwaPK))
                return "";
            return "alter table " + tabela + " drop constraint " + nazwaPK + "\n";
        }

        /// <summary>
        /// Klucze obce tabeli (jeden wpis KluczeObce na kolumnę klucza) do kluczy głównych tabel
        /// wskazanych w KluczeObce.tabela.
        /// </summary>
        public string TworzFK(string tabela, ArrayList fk)
        {
            return TworzFK(tabela, fk, false);
        }

        public string TworzFKE(string tabela, ArrayList fk)
        {
            return TworzFK(tabela, fk, true);
        }

        public string UsunFK(string tabela, ArrayList fk)
        {
            return UsunFK(tabela, fk, false);
        }

        public string UsunFKE(string tabela, ArrayList fk)
        {
            return UsunFK(tabela, fk, true);
        }

        /// <summary>
        /// Klucze obce innych tabel (KluczeObce.tabela) wskazujące na klucz główny pk tabeli.
        /// </summary>
        public string TworzFKDoTabeli(string tabela, ArrayList pk, ArrayList fkDoTabeli)
        {
            return TworzFKDoTabeli(tabela, pk, fkDoTabeli, false);
        }

        public string TworzFKDoTabeliE(string tabela, ArrayList pk, ArrayList fkDoTabeli)
        {
            return TworzFKDoTabeli(tabela, pk, fkDoTabeli, true);
        }

        public string UsunFKDoTabeli(string tabela, ArrayList fkDoTabeli)
        {
            return UsunFKDoTabeli(fkDoTabeli, false);
        }

        public string UsunFKDoTabeliE(string tabela, ArrayList fkDoTabeli)
        {
            return UsunFKDoTabeli(fkDoTabeli, true);
        }

        private string TworzFK(string tabela, ArrayList fk, bool zBledem)
        {
            string q = "";
            foreach (IGrouping<string, KluczeObce> klucz in fk.Cast<KluczeObce>().GroupBy(k => k.nazwaKlucza))
            {
                KluczeObce k = klucz.First();
                q += DodajFK(tabela, k.nazwaKlucza, klucz.Select(x => x.pole), k.tabela, analiza.DajPKTabeli(k.tabela), k);
                if (zBledem)
                    q += DodajErrorDoE();
            }
            return q;
        }

        private string UsunFK(string tabela, ArrayList fk, bool zBledem)
        {
            string q = "";
            foreach (string nazwa in fk.Cast<KluczeObce>().Select(k => k.nazwaKlucza).Distinct())
            {
                q += "alter table " + tabela + " drop constraint " + nazwa + "\n";
                if (zBledem)
                    q += DodajErrorDoE();
            }
            return q;
        }

        private string TworzFKDoTabeli(string tabela, ArrayList pk, ArrayList fkDoTabeli, bool zBledem)
        {
            string q = "";
            foreach (IGrouping<string, KluczeObce> klucz in fkDoTabeli.Cast<KluczeObce>().GroupBy(k => k.tabela + "." + k.nazwaKlucza))
            {
                KluczeObce k = klucz.First();
                q += DodajFK(k.tabela, k.nazwaKlucza, klucz.Select(x => x.pole), tabela, pk, k);
                if (zBledem)
                    q += DodajErrorDoE();
            }
            return q;
        }

        private string UsunFKDoTabeli(ArrayList fkDoTabeli, bool zBledem)
        {
            string q = "";
            foreach (KluczeObce k in fkDoTabeli.Cast<KluczeObce>().GroupBy(k => k.tabela + "." + k.nazwaKlucza).Select(g => g.First()))
            {
                q += "alter table " + k.tabela + " drop constraint " + k.nazwaKlucza + "\n";
                if (zBledem)
                    q += DodajErrorDoE();
            }
            return q;
        }

        private static string DodajFK(string tabela, string nazwa, IEnumerable pola, string tabelaWskazana, IEnumerable polaWskazane, KluczeObce reguly)
        {
            return "alter table " + tabela + " add constraint " + nazwa + " foreign key (" + Lista(pola) + ")\n" +
                   "\treferences " + tabelaWskazana + " (" + Lista(polaWskazane) + ")" +
                   " on update " + Regula(reguly.updateRule) + " on delete " + Regula(reguly.deleteRule) + "\n";
        }

        private static string Regula(string regula)
        {
            return string.IsNullOrEmpty(regula) ? "no action" : regula;
        }

        #endregion

        public string TworzIndeks(string tabela, string nazwaIndeksu, ArrayList pola, bool unikalny)
        {
            return "create " + (unikalny ? "unique " : "") + "index " + nazwaIndeksu + " on " + tabela + " (" + Lista(pola) + ")\n";
        }

        #region Dziennik zmian (_LOG)

        /// <summary>
        /// Tabela T_LOG: kolumny T (bez identity; text i image pomijane, bo wyzwalacz ich nie widzi)
        /// oraz Akcja i LogId; kluczem jest klucz T z Oper, DataCzas, Akcja i LogId.
        /// </summary>
        public string GenerujLog(string tabela)
        {
            string q = "create table " + tabela + "_LOG (\n";
            foreach (DefPolTabeli p in KolumnyLogu(tabela))
                q += "\t" + p.nazwa + " " + DajTypZNull(p) + ",\n";
            q += "\tAkcja char(1) not null,\n\tLogId int identity(1,1) not null)\n";
            ArrayList pk = analiza.DajPKTabeli(tabela);
            pk.AddRange(new[] { "Oper", "DataCzas", "Akcja", "LogId" });
            return q + TworzPK(tabela + "_LOG", pk);
        }

        /// <summary>
        /// Wyzwalacz T_LOG_TRG: każdy dopisany, zmieniony (nowe wartości) i usunięty wiersz T trafia
        /// do T_LOG z Akcja 'I', 'U' albo 'D'.
        /// </summary>
        public string GenerujTrigger(string tabela)
        {
            string kolumny = Lista(KolumnyLogu(tabela).Select(p => p.nazwa));
            string wstaw = "insert into " + tabela + "_LOG (" + kolumny + ", Akcja) select " + kolumny + ", ";
            return "create trigger " + tabela + "_LOG_TRG on " + tabela + " for insert, update, delete as\n" +
                   "begin\n" +
                   "\tset nocount on\n" +
                   "\tif exists (select * from inserted) and exists (select * from deleted)\n" +
                   "\t\t" + wstaw + "'U' from inserted\n" +
                   "\telse if exists (select * from inserted)\n" +
                   "\t\t" + wstaw + "'I' from inserted\n" +
                   "\telse\n" +
                   "\t\t" + wstaw + "'D' from deleted\n" +
                   "end\n";
        }

        public string UsunTrigger(string tabela)
        {
            return "if object_id('" + (tabela + "_LOG_TRG").Replace("'", "''") + "') is not null drop trigger " + tabela + "_LOG_TRG\n";
        }

        public string UsunLogTrigger(string tabela)
        {
            return UsunTrigger(tabela) +
                   "if object_id('" + (tabela + "_LOG").Replace("'", "''") + "') is not null drop table " + tabela + "_LOG\n";
        }

        private IEnumerable<DefPolTabeli> KolumnyLogu(string tabela)
        {
            string[] pomijane = { "text", "ntext", "image" };
            return analiza.DajDefPolTabeliTyped(tabela).Where(p => !pomijane.Contains(p.typ.ToLower()));
        }

        #endregion

        #region Typy

        /// <summary>
        /// Typ kolumny: typ z rozmiarem (varchar, char, ...) albo precyzją i skalą (decimal,
        /// numeric); typ zapisany już w całości (z nawiasem lub spacją) zostaje, jaki jest.
        /// </summary>
        private static string DajTyp(DefPolTabeli p)
        {
            if (p.typ.IndexOf('(') >= 0 || p.typ.IndexOf(' ') >= 0)
                return p.typ;
            switch (p.typ.ToLower())
            {
                case "varchar":
                case "char":
                case "nvarchar":
                case "nchar":
                case "varbinary":
                case "binary":
                    return p.typ + "(" + (p.rozmiar == -1 ? "max" : p.rozmiar.ToString()) + ")";
                case "decimal":
                case "numeric":
                    return p.typ + "(" + p.precyzja + "," + p.skala + ")";
                default:
                    return p.typ;
            }
        }

        private static string Pusta(DefPolTabeli p)
        {
            switch (p.typ.ToLower())
            {
                case "varchar":
                case "char":
                case "nvarchar":
                case "nchar":
                    return "''";
                case "int":
                case "smallint":
                case "tinyint":
                case "bigint":
                case "bit":
                case "decimal":
                case "numeric":
                case "float":
                case "real":
                case "money":
                    return "0";
                default:
                    return null;
            }
        }

        private static string DajTypZNull(DefPolTabeli p)
        {
            string typ = DajTyp(p);
            if (typ.ToLower().EndsWith("null"))
                return typ;
            return typ + (p.nullable ? " null" : " not null");
        }

        private static string Lista(IEnumerable elementy)
        {
            return string.Join(", ", elementy.Cast<object>());
        }

        /// <summary>
        /// Polecenie wykonywane przez exec, bo odwołuje się do kolumny dodanej w tym samym skrypcie.
        /// </summary>
        private static string Exec(string polecenie)
        {
            return "exec('" + polecenie.Replace("'", "''") + "')\n";
        }

        #endregion
    }
}
