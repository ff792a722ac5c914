  /*
   * Hands one accounting period's default settings to helper methods, with the literal
   * "INSTALACJA" and the current time attached to most of them. DefFKDane first stores the given
   * database in the class's static baza. It then checks that the period has a row in XOkresy and
   * an NFK row in XOkresyModuly. If either lookup is empty, it records a message, optionally shows
   * it, and returns false before any setting is passed on. Otherwise it registers two VAT
   * operation symbols, makes a long run of FKParGlob calls grouped by group symbol, runs the
   * amount-definition and tax-form-copy steps (the latter inside a try block), and ends with
   * PPParGlob calls for transport and SENT settings before returning true.
   */
  using System;
  using System.Data;
  using System.Windows.Forms;
  using Infra.Bazy;

  namespace Infra.Narzedzia
      {
      public partial class DaneInstalacyjne
          {
          #region DefFKDane
          /// <summary>
          /// Takes three inputs: the period number used in both lookups and in the period-scoped
          /// calls; the database handle whose PolDajDT_DA runs the lookups; and OperOtw, which only
          /// the two FKVatSymbOperacji calls receive. Returns false only when a lookup yields null
          /// or no rows. Every path past the lookups returns true, because the results of the
          /// helper calls are not examined. An exception from a helper outside the single try block
          /// leaves the method without any return value.
          /// </summary>
          public static bool DefFKDane(int pOkres, DostepBd baza, string OperOtw)
              {
              string s;

              // Zapisy poniżej czytają statyczne DaneInstalacyjne.baza.
              DaneInstalacyjne.baza = baza;
              s = pOkres.ToString();

              DataTable dtm;
              // Looks up the period's row in XOkresy. The parameter array holds the value pOkres,
              // then DbType.Int16, then a further number, in the layout PolDajDT_DA takes, so the
              // period is bound to @0 as a 16-bit parameter. Afterwards only the first row is
              // read, for its DataOd and DataDo columns.
              dtm = baza.PolDajDT_DA("select * from XOkresy where OkresO=@0", new Object[] { pOkres, DbType.Int16, 2 });
              // A null table and an empty one are treated the same. The message goes into the
              // static ostatniKomunikat, so the caller can read the reason after the false return
              // even when no box is shown. Apart from the static baza assignment above, which
              // stays in place, nothing has been handed on yet.
              if (dtm == null || dtm.Rows.Count == 0)
                  {
                  ostatniKomunikat = "NFK Dane: Brak okresu w XOkresy";
                  if (pokazujKomunikaty)
                      MessageBox.Show(ostatniKomunikat);
                  // Returning here means none of the settings below are passed on for this period,
                  // and the reason is left in ostatniKomunikat.
                  return false;
                  }

              // DateTime.Parse reads the column's string form, so the current culture's date
              // format applies. A DBNull value turns into an empty string, Parse then throws a
              // FormatException, and that exception is not caught in this method.
              DateTime dataOdF = DateTime.Parse(dtm.Rows[0]["DataOd"].ToString());
              DateTime dataDoF = DateTime.Parse(dtm.Rows[0]["DataDo"].ToString());

              // Checks that the period is also registered for the NFK module. The table variable
              // is reused, and only its row count matters here, not its columns. A period present
              // in XOkresy but missing here still stops the method with false, even though the
              // first lookup succeeded.
              dtm = baza.PolDajDT_DA("select * from XOkresyModuly where SymbolModulu='NFK' and OkresO=@0", new Object[] { pOkres, DbType.Int16, 2 });
              if (dtm == null || dtm.Rows.Count == 0)
                  {
                  // The message prefix is shared with the first check, so only the table name in
                  // the text tells the two failures apart.
                  ostatniKomunikat = "NFK Dane: Brak okresu w XOkresyModuly";
                  // pokazujKomunikaty and ostatniKomunikat are used without an instance inside a
                  // static method, so both are static members. With pokazujKomunikaty off, the
                  // only signs of failure are the stored text and the false result.
                  if (pokazujKomunikaty)
                      MessageBox.Show(ostatniKomunikat);
                  return false;
                  }

              // Both operation symbols are registered for the period, with true and the caller's
              // OperOtw, before any FKParGlob call. These are the only calls in the method that
              // receive OperOtw; the FKParGlob and PPParGlob calls pass a fixed text and a
              // timestamp instead.
              FKVatSymbOperacji(pOkres, "Korekta+", "Korekta dodatnia obrót krajowy - DZ.U.Z. 30. 30.11.2012 poz.1342", true, OperOtw);
              FKVatSymbOperacji(pOkres, "Korekta-", "Korekta ujemna obrót krajowy - DZ.U.Z. 30. 30.11.2012 poz.1342", true, OperOtw);

              // These three FEPA entries pass 0 as the first argument instead of pOkres, so they
              // are sent with period 0 whatever period is being installed. Every later FKParGlob
              // call passes pOkres. The default value is the seventh argument: "KA" for both
              // dictionary entries.
              FKParGlob(0, "010FEPAOdbiorcy", 'S', "Słownik kontrahentów jako odbiorców dla systemu FEPA", "950Wymiana", "Wymiana danych pomiędzy różnymi systemami",
                      "KA", "", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(0, "010FEPADostawcy", 'S', "Słownik kontrahentów jako dostawców dla systemu FEPA", "950Wymiana", "Wymiana danych pomiędzy różnymi systemami",
                      "KA", "", "", true, "INSTALACJA", DateTime.Now);
              // The numbering range entry uses type 'A' and passes an empty default and empty help
              // text.
              FKParGlob(0, "010FEPAPrzedzialKth", 'A', "Przedzial numeracji kontrahentów dla systemu FEPA", "950Wymiana", "Wymiana danych pomiędzy różnymi systemami",
                      "", "", "", true, "INSTALACJA", DateTime.Now);

              // From here on, each call passes these arguments in order: the period, the key, a
              // one-letter type, a short label, the group symbol, the group name, the default
              // value, the help text, a further text, then true, the literal "INSTALACJA" and
              // DateTime.Now. The further text is empty except in the VAT-7 entry. True is passed
              // in all calls but one, and the 05AktTPK entry differs in the last two.
              FKParGlob(pOkres, "10ZnakR", 'C', "Znak rozdz. analityki konta", "100TPK", "Plan kont",
                      "-", "Znak rozdzielający analityki konta np. 100/10/A502 lub 200-10-A502.", "", true, "INSTALACJA", DateTime.Now);
              // The opening and closing separator defaults, "(" and ")", are passed in adjacent
              // calls under group 100TPK. Their help texts describe them as a pair, so a changed
              // default in one belongs next to the other.
              FKParGlob(pOkres, "20ZnakSOtw", 'C', "Znak separatora otwierający", "100TPK", "Plan kont",
                      "(", "Znak otwierający wyodrębniający prezentację analityki, jeżeli w symbolu analityki użyte są znaki inne niż cyfry i litery np. 501/10/(401-10-2) lub 701/10/A100/(AB-123/45).", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "30ZnakSZam", 'C', "Znak separatora zamykający", "100TPK", "Plan kont",
                      ")", "Znak zamykający wyodrębniający prezentację analityki, jeżeli w symbolu analityki użyte są znaki inne niż cyfry i litery np. 501/10/(401-10-2) lub 701/10/A100/(AB-123/45).", "", true, "INSTALACJA", DateTime.Now);
              // 'N' entries carry their default as a string. Here the maximum analytic level gets
              // "0", and so does the maximum account length below.
              FKParGlob(pOkres, "04MaxPozA", 'N', "Maz zdef. poziom analityki", "100TPK", "Plan kont",
                      "0", "MAKSYMALNY ZDEFINIOWANY POZIOM ANALITYKI. \r\nMaksymalne rozwinięcie analityki w aktualnie opisanym planie kont. Nie ma ograniczeń na ilość poziomów analityk, ograniczenie wynika z maksymalnej dopuszczalnej długości konta", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "07MaxKonto", 'N', "Max zdef. długość konta", "100TPK", "Plan kont",
                      "0", "MAKSYMALNA ZDEFINIOWANA DŁUGOŚĆ KONTA. \r\nMaksymalna długość konta w aktualnie opisanym planie kont (Długość konta jest liczona łącznie ze znakami rozdzielającymi). Dopuszczalna maksymalna długość konta 30 znaków ze znakami rozdzielającymi", "", true, "INSTALACJA", DateTime.Now);
              // The synthetic-account length defaults to "3", which lies inside the 2 to 6 range
              // given in its own help text.
              FKParGlob(pOkres, "02DlSynt", 'N', "Długość konta syntetycznego", "100TPK", "Plan kont",
                      "3", "DŁUGOŚĆ KONTA SYNTETYCZNEGO. \r\nUżytkownik ma możliwość zdefiniowania długości pierwszego członu konta - syntetyki w zakresie od 2 do 6 cyfr. \r\nZdefiniowana długość syntetyki - dotyczy całego planu kont", "", true, "INSTALACJA", DateTime.Now);

              // The 105DOW group begins here. The limit of open months is passed as the text "12",
              // and the approval mode below as "K", one of the letters K, Z and B listed in its
              // help text.
              FKParGlob(pOkres, "10MaxOtwMies", 'N', "Maksymalna liczba otwartych miesięcy (z wyjątkiem BO)", "105DOW", "Rejestracja i zatwierdzanie dowodów",
                 "12", "", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "20KiedyZatw", 'C', "Kiedy zatwierdzać dowody", "105DOW", "Rejestracja i zatwierdzanie dowodów",
                  "K", "Określa sposób zatwierdzania dowodów:\r\n  K - zatwierdzenie dowodów odbywa się przed zaksięgowaniem i jest równoznaczne ze zgodą na zaksięgowanie\r\n  Z - zatwierdzenie dowodów odbywa się po zaksięgowaniu i jest równoznaczne z zamknięciem dowodu\r\n  B - bez zatwierdzania dowodów", "", true, "INSTALACJA", DateTime.Now);

              // Analityki   
              FKParGlob(pOkres, "05AktTPK", 'L', "Aktualizować analityki planu kont automatycznie", "200Anal", "Analityki",
                      "False", "Aktualizacja analityk obiektów ewidencyjnych w planie kont bieżącego roku obrotowego:\r\n  TAK - w trakcie zmiany analityk wykonywana jest automatyczna aktualizacja wykazu analityk w planie kont bieżącego roku obrachunkowego\r\n  NIE - aktualizacja wykonywana jest poprzez przycisk 'Aktualizuj' w oknie 'Planu kont'", "", true, "Instalacja", DateTime.Today);
              // The 05AktTPK entry just above is sent with "Instalacja" and DateTime.Today, a
              // midnight timestamp. This call and the following ones use "INSTALACJA" and
              // DateTime.Now. 'L' entries carry their default as the text True or False, and the
              // casing varies across the method, with later calls using "true" and "false".
              FKParGlob(pOkres, "10LadujR", 'L', "Aktualizować analityki typ R", "200Anal", "Analityki",
                      "True", "AKTUALIZACJA ANALITYK KOSZTÓW RODZAJOWYCH DEFINIOWANYCH W OPARCIU O PLAN KONT \r\nTAK - w trakcie uruchomienia funkcji wykonywana jest automatyczna aktualizacja wykazu analityk kosztów według definicji i aktualnego planu kont\r\nNIE - aktualizacja wykonywana jest poprzez wybór klawisza AKTUALIZUJ w obsłudze funkcji", "", true, "INSTALACJA", DateTime.Now);

              // 500 VAT        
              FKParGlob(pOkres, "10ZakOpN", 'L', "Czy występuje zakup opod.i nie", "500VAT", "VAT",
                  "False", "TAK - oznacza, że występuje u podatnika działalność opodatkowana i nie oznaczająca prowadzenie ewidencji zakupu towarów i usług w podziale na:\r\n- związaną wyłącznie ze sprzedażą opodatkowaną, gdzie przysługuje prawo do obniżenia podatku należnego\r\n- związaną wyłącznie ze sprzedażą zwolnioną gdzie nie przysługuje prawo do obniżenia podatku należnego\r\n- związaną ze sprzedażą opodatkowaną albo zwolnioną która będzie rozliczana według proporcji", "", true, "INSTALACJA", DateTime.Now);
              // The deductible VAT percentage defaults to "0". Its help text ties it to purchases
              // used for both taxed and exempt activity, which is the 10ZakOpN flag just above,
              // passed "False".
              FKParGlob(pOkres, "20%VatOpN", 'N', "% VAT do odliczenia", "500VAT", "VAT",
                  "0", "% VAT do wyliczenia wartości podatku naliczonego od zakupów dotyczących czynności opodatkowanych i nie, o którą podatnik może pomniejszyć kwotę podatku należnego", "", true, "INSTALACJA", DateTime.Now);
              // 25VatRozl defaults to "True" and passes an empty help text, so only its label
              // describes it.
              FKParGlob(pOkres, "25VatRozl", 'L', "Rozliczenie VAT przy fakturze", "500VAT", "VAT",
                  "True", "", "", true, "INSTALACJA", DateTime.Now);
              // The VAT period defaults to "M", one of the two letters, M and K, listed in its
              // help text.
              FKParGlob(pOkres, "01OkPod", 'C', "Okres podatkowy VAT", "500VAT", "VAT",
                  "M", "M - Miesiąc\r\nK - Kwartał", "", true, "INSTALACJA", DateTime.Now);
              // This is the only FKParGlob call whose ninth argument is not empty: it carries an
              // extra note beside the help text. "V" is the default for the declaration kind.
              FKParGlob(pOkres, "30RdVat7", 'C', "Rodzaj deklaracji VAT-7 (zaokrąglenia wartości)", "500VAT", "VAT",
                      "V", "V - typowa deklaracja VAT-7 (z zaokrągleniami)\r\nC - cząstkowa deklaracja VAT-7 (bez zaokrągleń)", "Dla jednostek budżetowych zwykle należy tworzyć cząstkowe deklaracje VAT-7, to znaczy bez zaokrąglania wartości", true, "INSTALACJA", DateTime.Now);

              // 700 Numeracja dowodów 
              FKParGlob(pOkres, "10JakNum", 'C', "Jaka numeracja dowodów", "700NDow", "Numeracja dowodów",
                  "R", "PRZYJĘTA METODA NUMERACJI DOWODÓW KSIĘGOWYCH\r\n W - ciągła numeracja dla wszystkich dowodów księgowych oznacza automatyczną numerację dowodów niezależnie od rodzaju dokumentu zgodną z chronologią rejestracji dokumentów\r\n R - ciągła numeracja w ramach rodzaju rejestru\r\nPozostałe cechy numeru dowodu dla wszystkich rodzajów numeracji są zgodne z przypisanym formatem numeracji symbolu.\r\nNiezależnie od zastosowanej metody numeracji - sprawdzana jest unikalność numeru dowodu księgowego w okresie obrachunkowym", "", true, "INSTALACJA", DateTime.Now);
              // The common-numbering mode, its format symbol and the numbering moment are all
              // passed an empty default, although their help texts list the letters B, R, M and A,
              // B. In this group only 10JakNum above gets a filled default, "R".
              FKParGlob(pOkres, "20JakOkN", 'C', "Jak prowadzona numer. wspólna", "700NDow", "Numeracja dowodów",
                  "", "Określa sposób prowadzenia wspólnej numeracji:\r\n B - bez numeracji automatycznej, numer nadaje użytkownik\r\n R - automatyczna numeracja roczna\r\n M - automatyczna numeracja miesięczna", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "30SyForNr", 'C', "Symbol formatu nuer. wspólnej", "700NDow", "Numeracja dowodów",
                  "", "Dla numeracji automatycznej należy określić format symbolu numeru dowodu", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "40KiedyNum", 'C', "Kiedy nadawać numer dowodu", "700NDow", "Numeracja dowodów",
                  "", "DLA NUMERACJI AUTOMATYCZNEJ określa moment nadania numeru dowodu przy rejestracji nowego dowodu księgowego .\r\n A - Przy wczytywaniu nagłówka dowodu księgowego\r\n B - Po akceptacji dowodu księgowego", "", true, "INSTALACJA", DateTime.Now);

              // 800 WALUTA 
              FKParGlob(pOkres, "10WalCelny", 'C', "Okres obow. kursu celnego", "800WALUTA", "WALUTA",
                  "M", "M - Miesiac , Kurs celny obowiązuje od pierwszego dnia miesiąca do ostatniego dania tego miesiąca.", "", true, "INSTALACJA", DateTime.Now);

              // 900 ROZRACHUNKI
              FKParGlob(pOkres, "010AlgRozP", 'L', "Rozliczenia wg numeru pary", "900Rozr", "Rozrachunki",
                  "true", "Obsługa w funkcji Zarządzanie Rozrachunkami", "", true, "INSTALACJA", DateTime.Now);
              // Each settlement method is passed as an 'L' switch followed by a 'C' setting. The
              // pair method is "true" with "FIFO". The date, due-date and chronology switches are
              // "false", and their settings are empty.
              FKParGlob(pOkres, "015MetRozP", 'C', "Alg. para-Ustawienie należ/zob", "900Rozr", "Rozrachunki",
                  "FIFO", "Obsługa w funkcji Zarządzanie Rozrachunkami", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "020AlgRozD", 'L', "Rozliczenia wg daty powstania", "900Rozr", "Rozrachunki",
                  "false", "Obsługa w funkcji Zarządzanie Rozrachunkami", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "025MetRozD", 'C', "Alg.data-Ustawienie należ/zob", "900Rozr", "Rozrachunki",
                  "", "Obsługa w funkcji Zarządzanie Rozrachunkami", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "030AlgRozT", 'L', "Rozliczenia wg terminu zapłaty", "900Rozr", "Rozrachunki",
                  "false", "Obsługa w funkcji Zarządzanie Rozrachunkami", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "035MetRozT", 'C', "Alg.term-Ustawienie Należ/zob", "900Rozr", "Rozrachunki",
                  "", "Obsługa w funkcji Zarządzanie Rozrachunkami", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "040AlgRozC", 'L', "Rozliczenia wg chronologii", "900Rozr", "Rozrachunki",
                  "false", "Obsługa w funkcji Zarządzanie Rozrachunkami", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "045MetRozC", 'C', "Alg.kol.-Ustawienie Należ/zob", "900Rozr", "Rozrachunki",
                  "", "Obsługa w funkcji Zarządzanie Rozrachunkami", "", true, "INSTALACJA", DateTime.Now);
              // The default settlement way is passed as "Para". This matches 010AlgRozP, the only
              // switch in the group with a "true" default.
              FKParGlob(pOkres, "050AlgDom", 'C', "Domyślny sposób rozliczenia", "900Rozr", "Rozrachunki",
                  "Para", "Obsługa w funkcji Zarządzanie Rozrachunkami", "", true, "INSTALACJA", DateTime.Now);
              // 060RozDek defaults to "true", while 070RozDow below defaults to "false".
              FKParGlob(pOkres, "060RozDek", 'L', "Automatyczne rozl. dekretu", "900Rozr", "Rozrachunki",
                  "true", "Obsługa w funkcji Zarządzanie Rozrachunkami", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "070RozDow", 'L', "Automatyczne rozl. dowodu", "900Rozr", "Rozrachunki",
                  "false", "Obsługa w funkcji Zarządzanie Rozrachunkami", "", true, "INSTALACJA", DateTime.Now);
              // The payment terms for receivables and for payables both default to "14", passed as
              // text in 'N' entries.
              FKParGlob(pOkres, "100IlDniN", 'N', "Ilość dni do zapłaty - należn.", "900Rozr", "Rozrachunki",
                  "14", "Obsługa w funkcji Zarządzanie Rozrachunkami", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "110IlDniZ", 'N', "Ilość dni do zapłaty - zobow.", "900Rozr", "Rozrachunki",
                  "14", "Obsługa w funkcji Zarządzanie Rozrachunkami", "", true, "INSTALACJA", DateTime.Now);

              // From here the keys put a '|' between the numeric prefix and the name, unlike the
              // earlier keys. Keys are passed exactly as written, so the bar is part of each key
              // string.
              FKParGlob(pOkres, "600|RejestrRoznKursowych", 'C', "Rejestr do księgowania różnic kursowych",
                "900Rozr", "Rozrachunki",
                "PK", "Obsługa w funkcji Zarządzanie Rozrachunkami", "", true, "INSTALACJA", DateTime.Now);
              // The positive exchange-difference account defaults to "750-0000-0000000", with '-'
              // between its parts, the same character passed above as the default of 10ZnakR. The
              // negative account and both balance-sheet accounts get empty defaults.
              FKParGlob(pOkres, "610|DodatnieRoznKursowe", 'C', "Dodatnie różnice kursowe - konto",
                "900Rozr", "Rozrachunki", "750-0000-0000000",
                "Obsługa w funkcji Zarządzanie Rozrachunkami", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "615|DodatnieRoznKursoweBil", 'C', "Dodatnie różnice kursowe bilansowe - konto",
                "900Rozr", "Rozrachunki", "",
                "Jeżeli wypełnione, to określa inne konto dla różnic kursowych bilansowych\\nObsługa w funkcji Zarządzanie Rozrachunkami", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "630|UjemneRoznKursowe", 'C', "Ujemne różnice kursowe - konto",
                "900Rozr", "Rozrachunki", "",
                "Obsługa w funkcji Zarządzanie Rozrachunkami", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "635|UjemneRoznKursoweBil", 'C', "Ujemne różnice kursowe bilansowe - konto",
                "900Rozr", "Rozrachunki", "",
                "Jeżeli wypełnione, to określa inne konto dla różnic kursowych bilansowych\\nObsługa w funkcji Zarządzanie Rozrachunkami", "", true, "INSTALACJA", DateTime.Now);

              // 710 DZIENNIK-NUMERACJE 
              FKParGlob(pOkres, "02KiedyLpDz", 'C', "Kiedy nadawać liczbę porządkową dziennika", "710DzNr", "Dziennik-numeracje",
                  "K", "Określa moment nadawania liczby porządkowej dziennika: \r\n  W - przy rejestracji dowodu (wg kolejności wprowadzania dowodów), \r\n  K - przy księgowaniu dowodu (wg daty księgowania dowodów, następnie wg numeru dowodów), \r\n  S - przy księgowaniu dowodu (wg daty sporządzenia dowodów, następnie wg numeru dowodów),\r\n  Z - przy zatwierdzaniu dowodu (wg daty zatwierdzenia dowodów, następnie wg numeru dowodów).", "", true, "INSTALACJA", DateTime.Now);
              // Journal numbering defaults to "K" for the moment, one of the letters W, K, S and Z
              // listed above, and to "M" for monthly numbering.
              FKParGlob(pOkres, "04JakieLpDz", 'C', "Numeracja miesięczna czy roczna dla liczb porządkowych dziennika", "710DzNr", "Dziennik-numeracje",
                  "M", "Określa sposób prowadzenia numeracji dla liczby porządkowej dziennika:\r\n  C - numeracja w okresie\r\n  M - numeracja miesięczna", "", true, "INSTALACJA", DateTime.Now);
              // The position, entry and settlement-row digit counts in this block all default to
              // "3".
              FKParGlob(pOkres, "10NrPoz", 'N', "Ilość cyfr dla nr-u pozycji księgowej dowodu", "710DzNr", "Dziennik-numeracje",
                  "3", "Określa format pozycji księgowej, np. 2 cyfrowy format daje '01', '02', itd.", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "20NrDek", 'N', "Ilość cyfr dla nr-u dekretu w ramach pozycji księgowej", "710DzNr", "Dziennik-numeracje",
                  "3", "Określa format dekretu w ramach pozycji księgowej (drugi człon pełnego dekretu), np. 3 cyfrowy format daje '001', '002', itd.\r\nPełny numer dekretu ma dwa człony: nr pozycji księgowej i nr dekretu, np. 01/001, 01/002", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "30NrRozr", 'N', "Ilość cyfr dla nr-u pozycji rozrachunku w ramach dekretu", "710DzNr", "Dziennik-numeracje",
                  "3", "Określa format numeru pozycji rozrachunkowej w ramach jednego dekretu, np. 4 cyfrowy format daje '0001', '0002', itd.\r\nPełny numer dekretu rozrachunkowego ma cztery człony: nr pozycji księgowej, nr dekretu, strona i nr pozycji rozrachunkowej, np. 01/001/WN/0001, 01/001/WN/0002", "", true, "INSTALACJA", DateTime.Now);

              // 110 KONTA PRZECIWSTAWNE                 
              FKParGlob(pOkres, "10KpDekr", 'L', "Konto przeciwstawne z dekretu dwustronnego", "110KPrzec", "Konta przeciwstawne",
                 "true", "TAK oznacza, że przy dekrecie jednostronnym konto nie będzie wypełnione.", "", true, "INSTALACJA", DateTime.Now);
              // Of the 110KPrzec switches, only 10KpDekr above and this 20KpDekrN default to
              // "true". All the others, including 100KpKwota, default to "false".
              FKParGlob(pOkres, "20KpDekrN", 'L', "Konto przeciwstawne z pozycji dowodu z nastepnego dekretu ze strony przeciwnej", "110KPrzec", "Konta przeciwstawne",
                  "true", "TAK oznacza, że konto przeciwstawne będzie ustalane z pozycji dowodu z nastepnego dekretu zaksięgowanego po stronie przeciwnej", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "30KpDekr0", 'L', "Konto przeciwstawne z pozycji dowodu z ostatniego dekretu ze strony przeciwnej", "110KPrzec", "Konta przeciwstawne",
                  "false", "TAK oznacza że konto przeciwstawne będzie ustalane z pozycji dowodu z ostatniego dekretu ze strony przeciwnej", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "40KpDekrW", 'L', "Z pozycji dowodu ze wszystkich kolejnych dekretów ze strony przeciwnej", "110KPrzec", "Konta przeciwstawne",
                  "false", "TAK oznacza że będą wyszczególnione jako konta przeciwstawne wszystkie konta z pozycji dowodu z kolejnych dekretów zaksięgowanych po stronie przeciwnej", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "45KpDekrWlubP", 'L', "Z pozycji dowodu kolejnych dekretów lub dekretu dwustronnego zbilnasowanego", "110KPrzec", "Konta przeciwstawne",
                  "false", "TAK oznacza, że będą wyszczególnione jako konta przeciwstawne wszystkie konta zaksięgowane ze strony przeciwnej po raportowanych dekrecie lub z dekretu raportowanego, jeżeli ten dekret jest zbilansowany (dwustronny)", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "50KpDefN", 'L', "Konto przeciwstawne według definicji pierwsze zdefiniowane", "110KPrzec", "Konta przeciwstawne",
                  "false", "TAK oznacza że konto przeciwstawne zostanie ustalone na podstawie definicji (zakładka Plan kont - Konta przeciwstawne) pierwsze z wyszczególnionych w definicji po stronie przeciwstawnej występujące w księgowanym dowodzie", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "60KpDef0", 'L', "Konto przeciwstawne według definicji ostatnie zdefiniowane", "110KPrzec", "Konta przeciwstawne",
                  "false", "TAK oznacza że konto przeciwstawne zostanie ustalone na podstawie definicji (zakładka Plan kont - Konta przeciwstawne) ostatnie z wyszczególnionych w definicji po stronie przeciwstawnej wystepujące w księgowanym dowodzie", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "70KpDefW", 'L', "Konto przeciwstawne według definicji wszystkie", "110KPrzec", "Konta przeciwstawne",
                  "false", "TAK oznacza że konto przeciwstawne zostanie ustalone na podstawie definicji (zakładka Plan kont - Konta przeciwstawne) wszystkie z wyszczególnionych w definicji po stronie przeciwstawnej wystepujące w ksiegowanym dowodzie", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "100KpKwota", 'L', "Czy drukować obroty dla kont przeciwstawnych", "110KPrzec", "Konta przeciwstawne",
                  "false", "TAK oznacza że dla kont przeciwstawnych będą również raportowane zaksięgowane kwoty", "", true, "INSTALACJA", DateTime.Now);

              // Although it comes after the 110KPrzec calls, this entry passes group 710DzNr, and
              // 90SymbDzDok below passes 700NDow. An entry's group is set by its arguments, not by
              // where the call stands.
              FKParGlob(pOkres, "80JpkKr", 'L', "w JPK-KR data księgowania nie starsza niż ostatni dzień miesiąca obrachunkowego", "710DzNr", "Dziennik-numeracje",
                  "False", "Określa sposób uzupełniania w JPK-KR daty księgowania: TAK oznacza, że kolumna 'Data księgowania' jest uzupełniana jako nie większa niż ostatni dzień miesiąca obrachunkowego; NIE oznacza, że kolumna 'Data księgowania' jest rzeczywistą datą wprowadzenia do ksiąg", "", true, "INSTALACJA", DateTime.Now);

              FKParGlob(pOkres, "90SymbDzDok", 'C', "Symbol dziennika pism działu FK", "700NDow", "Numeracja dowodów",
                  "FK", "Symbol dziennika pism WORD.", "", true, "INSTALACJA", DateTime.Now);

              // 710 DZIENNIK-NUMERACJE 
              FKParGlob(pOkres, "30NrRozr", 'N', "Ilość cyfr dla nr-u poz.rozr. dekretu", "710DzNr", "Dziennik-numeracje",
                  "3", "Ilość cyfr dla numeru pozycji rozrachunkowej w ramach jednego dekretu, np. 3 cyfrowy format daje '001', '002', itd.", "", true, "INSTALACJA", DateTime.Now);

              // 901 Scenariusz rozliczen
              FKParGlob(pOkres, "010Dekret", 'N', "Rozliczenie w ramach jednego dekretu", "901Rozr", "Scenariusz rozliczeń automatycznych",
                  "1", "Rozliczenie w ramach tego samego dekretu, np. dla rozrachunków gotówkowych lub zapisów technicznych.\r\nNp. dekret WN nr 008/003 rozliczony dekretem MA 008/003 w ramach tego samego dowodu.\r\n\r\nWartość parametru 0 - oznacza, że dany scenariusz nie jest wykonywany przy automatycznym rozliczeniu. \r\nWartość powyżej zero określa kolejność wykonywania scenariusza rozliczenia.", "", true, "INSTALACJA", DateTime.Now);
              // The 901Rozr defaults set the scenario order. 010Dekret gets 1 and 020PozKs gets 2.
              // The next scenarios, up to 130RR, get 3 to 13, and 150WWParaMinus gets 15. The
              // three exchange-difference scenarios get 16, 17 and 18. No entry passes 14, and the
              // 075, 076, 125, 126 and 140 pair entries pass "0".
              FKParGlob(pOkres, "020PozKs", 'N', "Rozliczenie w ramach jednej pozycji księgowej", "901Rozr", "Scenariusz rozliczeń automatycznych",
                  "2", "Rozliczenie w ramach tej samej pozycji księgowej, np. dla rozrachunków gotówkowych lub zapisów technicznych. Nr dekretu mogą być różne.\r\nNp. dekret WN nr 008/003 rozliczony dekretem MA 008/005 w ramach tego samego dowodu.\r\n\r\nWartość parametru 0 - oznacza, że dany scenariusz nie jest wykonywany przy automatycznym rozliczeniu. \r\nWartość powyżej zero określa kolejność wykonywania scenariusza rozliczenia.", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "030NNkorDokPlus", 'N', "Rozliczenia korekt należności na plus do faktury korygowanej", "901Rozr", "Scenariusz rozliczeń automatycznych",
                  "3", "Korekty należności na plus rozliczane z dokumentem korygowanym (fakturą). \r\nFaktura korygująca zwiększa saldo faktury korygowanej w dekrecie, który ma ten sam termin płatności.\r\n\r\nWartość parametru 0 - oznacza, że dany scenariusz nie jest wykonywany przy automatycznym rozliczeniu. \r\nWartość powyżej zero określa kolejność wykonywania scenariusza rozliczenia.", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "040NNkorParaPlus", 'N', "Rozliczenia korekt należności na plus wg 'Nr Pary'", "901Rozr", "Scenariusz rozliczeń automatycznych",
                  "4", "Korekty należności na plus rozliczane z należnością wg 'Pary'.\r\nKorekta zwiększa saldo należności w dekrecie, który ma ten sam nr pary i ten sam termin płatności.\r\n\r\nWartość parametru 0 - oznacza, że dany scenariusz nie jest wykonywany przy automatycznym rozliczeniu. \r\nWartość powyżej zero określa kolejność wykonywania scenariusza rozliczenia.", "", true, "INSTALACJA", DateTime.Now);
              // The two minus-correction scenarios, whose help texts say a missing match blocks
              // further automatic settlement, get 5 and 6. That places them after both
              // plus-correction scenarios at 3 and 4.
              FKParGlob(pOkres, "050NNkorDokMinus", 'N', "Rozliczenia korekt należności na minus do faktury korygowanej", "901Rozr", "Scenariusz rozliczeń automatycznych",
                  "5", "Korekty należności na minus rozliczane z dokumentem korygowanym (fakturą). \r\nFaktura korygująca zmniejsza saldo faktury korygowanej w dekrecie, który ma ten sam termin płatności.\r\nNieznalezienie faktury korygowanej powoduje blokadę dalszych automatycznych rozliczeń.\r\n\r\nWartość parametru 0 - oznacza, że dany scenariusz nie jest wykonywany przy automatycznym rozliczeniu. \r\nWartość powyżej zero określa kolejność wykonywania scenariusza rozliczenia.", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "060NNkorParaMinus", 'N', "Rozliczenia korekt należności na minus wg 'Nr Pary'", "901Rozr", "Scenariusz rozliczeń automatycznych",
                  "6", "Korekty należności na minus rozliczane z należnością wg 'Pary'.\r\nKorekta zmniejsza saldo należności w dekrecie, który ma ten sam nr pary i ten sam termin płatności. \r\nNieznalezienie pary powoduje blokadę dalszych automatycznych rozliczeń.\r\n\r\nWartość parametru 0 - oznacza, że dany scenariusz nie jest wykonywany przy automatycznym rozliczeniu. \r\nWartość powyżej zero określa kolejność wykonywania scenariusza rozliczenia.", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "070RN", 'N', "Rozliczenia wpłat za należności", "901Rozr", "Scenariusz rozliczeń automatycznych",
                  "7", "Rozliczenia wpłat za należności.", "", true, "INSTALACJA", DateTime.Now);
              // By key prefix, 073NRKursowa sits between 070RN and 080ZZkorDokPlus, but it
              // defaults to "16". Under the ordering its help text describes, it therefore comes
              // after every scenario numbered 1 to 15.
              FKParGlob(pOkres, "073NRKursowa", 'N', "Rozliczenia różnic kursowych za należności", "901Rozr", "Scenariusz rozliczeń automatycznych",
                  "16", "Rozliczenia różnic kursowych za należności.\r\n\r\nWartość parametru 0 - oznacza, że dany scenariusz nie jest wykonywany przy automatycznym rozliczeniu. \r\nWartość powyżej zero określa kolejność wykonywania scenariusza rozliczenia.", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "080ZZkorDokPlus", 'N', "Rozliczenia korekt zobowiązań na plus do faktury korygowanej", "901Rozr", "Scenariusz rozliczeń automatycznych",
                  "8", "Korekty zobowiązań na plus rozliczane z dokumentem korygowanym (fakturą). \r\nFaktura korygująca zwiększa saldo faktury korygowanej w dekrecie, który ma ten sam termin płatności.\r\n\r\nWartość parametru 0 - oznacza, że dany scenariusz nie jest wykonywany przy automatycznym rozliczeniu. \r\nWartość powyżej zero określa kolejność wykonywania scenariusza rozliczenia.", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "090ZZkorParaPlus", 'N', "Rozliczenia korekt zobowiązań na plus wg 'Nr Pary'", "901Rozr", "Scenariusz rozliczeń automatycznych",
                  "9", "Korekty zobowiązań na plus rozliczane z zobowiązaniem wg 'Pary'.\r\nKorekta zwiększa saldo zobowiązania w dekrecie, który ma ten sam nr pary i ten sam termin płatności.\r\n\r\nWartość parametru 0 - oznacza, że dany scenariusz nie jest wykonywany przy automatycznym rozliczeniu. \r\nWartość powyżej zero określa kolejność wykonywania scenariusza rozliczenia.", "", true, "INSTALACJA", DateTime.Now);
              // On the payables side the order repeats: plus corrections get 8 and 9, minus
              // corrections get 10 and 11, and payments get 12.
              FKParGlob(pOkres, "100ZZkorDokMinus", 'N', "Rozliczenia korekt zobowiązań na minus do faktury korygowanej", "901Rozr", "Scenariusz rozliczeń automatycznych",
                  "10", "Korekty zobowiązań na minus rozliczane z dokumentem korygowanym (fakturą). \r\nFaktura korygująca zmniejsza saldo faktury korygowanej w dekrecie, który ma ten sam termin płatności.\r\nNieznalezienie faktury korygowanej powoduje blokadę dalszych automatycznych rozliczeń.\r\n\r\nWartość parametru 0 - oznacza, że dany scenariusz nie jest wykonywany przy automatycznym rozliczeniu. \r\nWartość powyżej zero określa kolejność wykonywania scenariusza rozliczenia.", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "110ZZkorParaMinus", 'N', "Rozliczenia korekt zobowiązań na minus wg 'Nr Pary'", "901Rozr", "Scenariusz rozliczeń automatycznych",
                  "11", "Korekty zobowiązań na minus rozliczane z zobowiązaniem wg 'Pary'.\r\nKorekta zmniejsza saldo zobowiązania w dekrecie, który ma ten sam nr pary i ten sam termin płatności.\r\nNieznalezienie pary powoduje blokadę dalszych automatycznych rozliczeń.\r\n\r\nWartość parametru 0 - oznacza, że dany scenariusz nie jest wykonywany przy automatycznym rozliczeniu. \r\nWartość powyżej zero określa kolejność wykonywania scenariusza rozliczenia.", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "120RZ", 'N', "Rozliczenia zapłat za zobowiązania", "901Rozr", "Scenariusz rozliczeń automatycznych",
                  "12", "Rozliczenia zapłat za zobowiązania.\r\n\r\nWartość parametru 0 - oznacza, że dany scenariusz nie jest wykonywany przy automatycznym rozliczeniu. \r\nWartość powyżej zero określa kolejność wykonywania scenariusza rozliczenia.", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "123ZRKursowa", 'N', "Rozliczenia różnic kursowych za zobowiązania", "901Rozr", "Scenariusz rozliczeń automatycznych",
                  "17", "Rozliczenia różnic kursowych za zobowiązania.\r\n\r\nWartość parametru 0 - oznacza, że dany scenariusz nie jest wykonywany przy automatycznym rozliczeniu. \r\nWartość powyżej zero określa kolejność wykonywania scenariusza rozliczenia.", "", true, "INSTALACJA", DateTime.Now);
              // 130RR defaults to "13", the last of the consecutive numbers. 133RRKursowa gets
              // "18", the highest value passed in this group.
              FKParGlob(pOkres, "130RR", 'N', "Rozliczenia zwróconych nadpłat", "901Rozr", "Scenariusz rozliczeń automatycznych",
                  "13", "Rozliczenia wpłaty z zapłatą lub odwrotnie.\r\n\r\nWartość parametru 0 - oznacza, że dany scenariusz nie jest wykonywany przy automatycznym rozliczeniu. \r\nWartość powyżej zero określa kolejność wykonywania scenariusza rozliczenia.", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "133RRKursowa", 'N', "Rozliczenia różnic kursowych nadpłat", "901Rozr", "Scenariusz rozliczeń automatycznych",
                  "18", "Rozliczenia różnic kursowych nadpłat.\r\n\r\nWartość parametru 0 - oznacza, że dany scenariusz nie jest wykonywany przy automatycznym rozliczeniu. \r\nWartość powyżej zero określa kolejność wykonywania scenariusza rozliczenia.", "", true, "INSTALACJA", DateTime.Now);

              // These four pair-based receivable and payable entries default to "0", which the
              // scenario help texts above describe as not executed.
              FKParGlob(pOkres, "075WWParaNaleznPlus", 'N', "Rozliczenia należności wg pary na plus", "901Rozr", "Scenariusz rozliczeń automatycznych",
                  "0", "Rozliczenia na plus wg pary", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "076WWParaNaleznMinus", 'N', "Rozliczenia należności wg pary na minus", "901Rozr", "Scenariusz rozliczeń automatycznych",
                  "0", "Rozliczenia na plus wg pary", "", true, "INSTALACJA", DateTime.Now);

              FKParGlob(pOkres, "125WWParaZobowPlus", 'N', "Rozliczenia zobowiązań wg pary na plus", "901Rozr", "Scenariusz rozliczeń automatycznych",
                  "0", "Rozliczenia na minus wg pary", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "126WWParaZobowMinus", 'N', "Rozliczenia zobowiązań wg pary na minus", "901Rozr", "Scenariusz rozliczeń automatycznych",
                  "0", "Rozliczenia na minus wg pary", "", true, "INSTALACJA", DateTime.Now);

              // This is the only FKParGlob call in the method that passes false instead of true in
              // the tenth position. Its default is "0", while its counterpart 150WWParaMinus gets
              // "15".
              FKParGlob(pOkres, "140WWParaPlus", 'N', "Rozliczenia na plus wg pary", "901Rozr", "Scenariusz rozliczeń automatycznych",
                  "0", "Rozliczenia na plus wg pary", "", false, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "150WWParaMinus", 'N', "Rozliczenia na minus wg pary", "901Rozr", "Scenariusz rozliczeń automatycznych",
                  "15", "Rozliczenia na minus wg pary", "", true, "INSTALACJA", DateTime.Now);

              FKParGlob(pOkres, "075WWParaNaleznPlus", 'N', "Rozliczenia należności wg pary na plus", "901Rozr", "Scenariusz rozliczeń automatycznych",
                  "0", "Rozliczenia na plus wg pary", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "076WWParaNaleznMinus", 'N', "Rozliczenia należności wg pary na minus", "901Rozr", "Scenariusz rozliczeń automatycznych",
                  "0", "Rozliczenia na plus wg pary", "", true, "INSTALACJA", DateTime.Now);

              FKParGlob(pOkres, "125WWParaZobowPlus", 'N', "Rozliczenia zobowiązań wg pary na plus", "901Rozr", "Scenariusz rozliczeń automatycznych",
                  "0", "Rozliczenia na minus wg pary", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "126WWParaZobowMinus", 'N', "Rozliczenia zobowiązań wg pary na minus", "901Rozr", "Scenariusz rozliczeń automatycznych",
                  "0", "Rozliczenia na minus wg pary", "", true, "INSTALACJA", DateTime.Now);

              // 'P' entries start here. The import path is passed with an empty default and empty
              // help text, so no path is supplied at this stage.
              FKParGlob(pOkres, "010DirImport", 'P', "Ścieżka do plików importu z danymi do dekretacji z innych systemów", "950Wymiana", "Wymiana danych pomiędzy różnymi systemami",
                    "", "", "", true, "INSTALACJA", DateTime.Now);
              // The text encoding defaults to "Mazovia", one of the three values listed in its
              // help text.
              FKParGlob(pOkres, "021ImpKthFormat", 'P', "Kodowanie polskich znaków w plikach tekstowych importu", "950Wymiana", "Wymiana danych pomiędzy różnymi systemami",
                  "Mazovia", "Dopuszczalne wartości:\r\nMazovia\r\nLatin\r\nWindow-1250", "", true, "INSTALACJA", DateTime.Now);

              // 902 Windykacja
              FKParGlob(pOkres, "100Odsetki", 'C', "Domyślny rodzaj naliczanych odsetek", "902Rozr", "Windykacja",
                  "U", "Określa domyślny rodzaj odsetek: P - odsetki podatkowe; U - odsetki ustawowe; O - podatkowe obniżone; M - maksymalne, H - handlowe", "", true, "INSTALACJA", DateTime.Now);
              // The interest kind above defaults to "U", one of the five letters P, U, O, M and H.
              // Both reminder e-mail addresses default to empty strings, and the fallback switch
              // below defaults to "False".
              FKParGlob(pOkres, "122MailUpomn", 'C', "Adres e-mail na który będą wysyłane przypomnienia o zapłacie", "902Rozr", "Windykacja",
                  "", "Domyślny adres e-mail na który będą wysyłane przypomnienia o zapłacie", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "123MailUpomnDW", 'C', "Adres na który będą wysyłane kopie DW przypomnienia o zapłacie", "902Rozr", "Windykacja",
                  "", "Adres e-mail na który będą wysyłane kopie DW przypomnienia o zapłacie", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "124MailUpomnDowolny", 'L', "Czy przy braku adresu dla przypomnień wysyłać na pierwszy adres e-mail?", "902Rozr", "Windykacja",
                  "False", "Jeśli nie będzie adresu w grupie adresów dla przypomnień, czy wysyłać na dowolny adres w firmie?", "", true, "INSTALACJA", DateTime.Now);
              // 200OdsPodat defaults to "False", which its help text equates with applying the
              // rule only to tax interest.
              FKParGlob(pOkres, "200OdsPodat", 'L', "Naliczanie odsetek niepodatkowych od zapłat po terminie wg ordynacji podatkowej", "902Rozr", "Windykacja",
                  "False", "Określa czy naliczać odsetki od zapłat nieterminowych zgodnie z art. 55 ust.2 ordynacji podatkowej:\r\nTAK - dla wszystkich rodzajów odsetek \r\nNIE - tylko dla odsetek podatkowych\r\nArt. 55 § 2. Jeżeli dokonana wpłata nie pokrywa kwoty zaległości podatkowej wraz z odsetkami za zwłokę, wpłatę tę zalicza się proporcjonalnie na poczet kwoty zaległości podatkowej oraz kwoty odsetek za zwłokę w stosunku, w jakim, w dniu wpłaty, pozostaje kwota zaległości podatkowej do kwoty odsetek za zwłokę.", "", true, "INSTALACJA", DateTime.Now);
              // The Saturday-or-Sunday, Sunday-only and holiday shifts of the payment date are
              // three separate switches, each defaulting to "False".
              FKParGlob(pOkres, "150OdsSobota", 'L', "Przesuwanie terminu płatności z soboty lub niedzieli na kolejny dzień", "902Rozr", "Windykacja",
                  "False", "Określa czy przesuwać termin płatności przypadający w sobotę lub niedzielę na kolejny dzień", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "151OdsNiedziela", 'L', "Przesuwanie terminu płatności z niedzieli na kolejny dzień", "902Rozr", "Windykacja",
                  "False", "Określa czy przesuwać termin płatności przypadający w niedzielę na kolejny dzień", "", true, "INSTALACJA", DateTime.Now);
              FKParGlob(pOkres, "152OdsSwieta", 'L', "Przesuwanie terminu płatności przypadającego w święta na kolejny dzień", "902Rozr", "Windykacja",
                  "False", "Określa czy przesuwać termin płatności przypadający w święta na kolejny dzień", "", true, "INSTALACJA", DateTime.Now);

              // This 105DOW entry is passed after the 902Rozr block, away from the other 105DOW
              // calls, and it defaults to "True".
              FKParGlob(pOkres, "30OtwarcieMca", 'L', "Ponowne otwarcie miesiąca nie zmienia statusu dowodów już istniejących", "105DOW", "Rejestracja i zatwierdzanie dowodów",
                      "True", "TAK oznacza że ponowne otwarcie miesiąca nie zmienia statusu dowodów już istniejących z 'zamkniętych' na 'zaksięgowane'. Do ponownie otwartego miesiąca można jedynie dopisywać nowe dowody. \r\nNIE oznacza, że ponowne otwarcie miesiąca zmienia status dowodów z 'zamkniętych' na 'zaksięgowane', co będzie pozwalało na edycję i ponowne zaksięgowanie  już wcześniej istniejących dowodów.", "", true, "INSTALACJA", DateTime.Now);

              // The default reminder amount is passed as the text "0".
              FKParGlob(pOkres, "120KwUpomn", 'N', "Domyślna kwota upomnienia", "902Rozr", "Windykacja",
                  "0", "Określa domyślną kwotę upomnienia dla generowanych pism dot. rozrachunków", "", true, "INSTALACJA", DateTime.Now);

              // 850 eUsluga 
              FKParGlob(pOkres, "010SySlowKthFakt", 'C', "Symbol slownika kontrahentów dla faktur wystawianych na stronie eUslugi.eu", "850eUsluga", "E-Usługa",
                  "KA", "", "", true, "INSTALACJA", DateTime.Now);
              // The dictionary symbol above defaults to "KA", the same value given to the two FEPA
              // dictionary entries at the start. Those two are sent with period 0, while this one
              // uses pOkres.
              FKParGlob(pOkres, "020SySlowKthFaktWWW", 'L', "Czy dopisywanie nowych kontrahentów dla fakturowania tylko na stronie WWW", "850eUsluga", "E-Usługa",
                  "False", "Dodatkowo na stronie e-Usługi należy ustawić jako pusty symbol dopisywanej analityki w administratorze fakturowania", "", true, "INSTALACJA", DateTime.Now);

              // 850 Kasa 
              FKParGlob(pOkres, "100OtwZamk", 'L', "Otwieranie raportu na ten sam dzień, w którym poprzedni raport został zamknięty", "850Kasa", "Kasa",
                  "False", "Określa  możliwość otwarcia raportu na ten sam dzień, w którym poprzedni raport został zamknięty", "", true, "INSTALACJA", DateTime.Now);

              // 103 CIT
              FKParGlob(pOkres, "10NrZOiS", 'N', "Nr zestawienia obrotów i sald dla znaczników w JPK-KR-PD", "103CIT", "CIT",
                  "7", "1 dla dla banków \r\n2 dla ubezpieczycieli i zakładów reasekuracji\r\n3 dla organizacji pożytku publicznego i wolontariatu\r\n4 dla funduszy inwestycyjnych\r\n5 dla domów maklerskich\r\n6 dla SKOK\r\n7 dla jednostek pozostałych\r\n8 dla jednostek stosujących MSSF\r\n", "", true, "INSTALACJA", DateTime.Now);
              // 10NrZOiS above defaults to "7", one of the eight numbered choices in its help
              // text. The RZiS version defaults to "P".
              FKParGlob(pOkres, "20RZiS", 'C', "Wersja rachunku zysków i strat (porównawcza czy kalkulacyjna)", "103CIT", "CIT",
                  "P", "P - RZiS wersja porównawcza\r\nK - RZiS wersja kalkulatcyjna", "", true, "INSTALACJA", DateTime.Now);

              // Runs after every FKParGlob call and outside any try block. If it throws, DefFKDane
              // exits at once: neither the tax-form copy nor any PPParGlob call below is reached,
              // and the caller gets the exception instead of a return value.
              WpiszFKKwotyDoDekretacji(pOkres);

              // An exception from copying the tax form definitions is recorded in
              // ostatniKomunikat, as for the other writes. With a debugger attached, execution
              // stops here. Either way installation goes on.
              try
                  {
                  // This is the only statement inside the try block, so an exception here skips
                  // nothing else. It is reached only after WpiszFKKwotyDoDekretacji has returned
                  // normally.
                  SkopiujFKFormularzePodatkowePozDef(pOkres);
                  }
              catch (Exception ex)
                  {
                  // Replaces any earlier text in ostatniKomunikat with the exception message
                  // followed by the step name; for example, a message "X" becomes "X
                  // FKFormularzePodatkowePozDef". The method still returns true afterwards, so a
                  // caller that checks only the result does not see this failure.
                  ostatniKomunikat = ex.Message + " FKFormularzePodatkowePozDef";
                  if (pokazujKomunikaty)
                      MessageBox.Show(ostatniKomunikat, "FKFormularzePodatkowePozDef");
                  if (System.Diagnostics.Debugger.IsAttached)
                      System.Diagnostics.Debugger.Break();
                  }

              // NFK parametry globalne                 
              PPParGlob(pOkres, "KodCN", 'C', "Kod CN towaru", "100RejW", "Rejestracja transportów wychodzących",
                  "", "Domyślny kod CN towaru", "", "", true, "Instalacja", DateTime.Now);
              // PPParGlob takes one more argument than FKParGlob. After the default and the help
              // text come two further strings, both empty in every call here, then true, an
              // installation text and DateTime.Now.
              PPParGlob(pOkres, "AdZalMiasto", 'C', "Adres załadunku: miejscowość", "100RejW", "Rejestracja transportów wychodzących",
                  "", "", "", "", true, "Instalacja", DateTime.Now);
              // The loading address is split into separate 'C' entries in group 100RejW for town,
              // street, house number, unit number and postal code. Each is passed an empty
              // default.
              PPParGlob(pOkres, "AdZalUlica", 'C', "Adres załadunku: ulica", "100RejW", "Rejestracja transportów wychodzących",
                  "", "", "", "", true, "Instalacja", DateTime.Now);
              PPParGlob(pOkres, "AdZalNrDomu", 'C', "Adres załadunku: nr domu", "100RejW", "Rejestracja transportów wychodzących",
                  "", "", "", "", true, "Instalacja", DateTime.Now);
              PPParGlob(pOkres, "AdZalNrLokalu", 'C', "Adres załadunku: nr lokalu", "100RejW", "Rejestracja transportów wychodzących",
                  "", "", "", "", true, "Instalacja", DateTime.Now);
              PPParGlob(pOkres, "AdZalKodPoczt", 'C', "Adres załadunku: kod pocztowy", "100RejW", "Rejestracja transportów wychodzących",
                  "", "", "", "", true, "Instalacja", DateTime.Now);

              // NFK parametry globalne SENT
              PPParGlob(pOkres, "SENT10Login", 'C', "Nazwa użytkownika w systemie PUESC", "90SENT", "Dokumenty SENT",
                  "", "Nazwa użytkownika systemu PUESC na konto którego zostanie wysłany lub pobrany dokument", "", "", true, "Instalaja", DateTime.Now);
              // The PUESC password entry is the only one in the method with type 'H'. Its default
              // is an empty string, so no value is supplied for it here.
              PPParGlob(pOkres, "SENT11Haslo", 'H', "Hasło użytkownika w systemie PUESC", "90SENT", "Dokumenty SENT",
                  "", "Hasło użytkownika systemu PUESC na konto którego zostanie wysłany lub pobrany dokument", "", "", true, "Instalaja", DateTime.Now);

              // The sender's first name and the surname below both default to empty strings.
              PPParGlob(pOkres, "SENT20Imie", 'C', "Imię osoby wysyłajacej dokument SENT", "90SENT", "Dokumenty SENT",
                  "", "Domyślne imię osoby wysyłajacej dokument SENT", "", "", true, "Instalaja", DateTime.Now);
              PPParGlob(pOkres, "SENT21Nazwisko", 'C', "Nazwisko osoby wysyłajacej dokument SENT", "90SENT", "Dokumenty SENT",
                  "", "Domyślne nazwisko osoby wysyłajacej dokument SENT", "", "", true, "Instalaja", DateTime.Now);

              // Both SENT switches, automatic exchange and the test gateway, are passed "false" as
              // their default.
              PPParGlob(pOkres, "SENT30Auto", 'L', "Automatycznie wysyłaj i odbieraj dokumenty SENT", "90SENT", "Dokumenty SENT",
                  "false", "Czy automatycznie wysyłać i odbierać dokumenty wg domyślnej nazwy logowania i hasła", "", "", true, "Instalaja", DateTime.Now);
              PPParGlob(pOkres, "SENT40BramkaTest", 'L', "Użyj bramki testowej systemu PUESC", "90SENT", "Dokumenty SENT",
                  "false", "Czy wysyłać i odbierać dokumenty do bramki testowej systemu PUESC", "", "", true, "Instalaja", DateTime.Now);

              // Reached when both lookups found a row and no uncaught exception occurred. True
              // says nothing about the individual settings, because none of the helper results are
              // checked.
              return true;
              }
          #endregion
          }
      }
