/*
 * Creates the tables of the 3.80 database structure in SQL Server, each only when no user table of
 * that name exists yet. The one method shows progress on a splash form and calls
 * analBazy.DajSingleMode(true) before the first script. It then sends one T-SQL script per table
 * through baza, each inside its own OtworzTransakcje/ZamknijTransakcje pair, and calls
 * DajSingleMode(false) after the last. Scripts run in a fixed order, so AMKatUbezp, AMPolisy,
 * AMNKaSTra and AMNKaSTraBA exist before the link tables whose foreign keys point at them. A
 * failing step stops the run, records the table name and exception text, and returns false; tables
 * from earlier steps stay in place.
 */
using System;
using System.Windows.Forms;
namespace Infra.Narzedzia
{
public partial class ZmianaStruktur
{
/// <summary>
/// Returns true only if DajSingleMode(true) succeeds, all 27 scripts run without throwing, and
/// DajSingleMode(false) succeeds. The method can be run again: a table that already exists is
/// skipped by its own script. An existing table is left exactly as it is, even if its columns or
/// constraints differ from the script. Likewise, a missing primary or foreign key is not added to a
/// table that already exists.
/// </summary>
bool Wersja3_80()
{
// The caption is set even when pokazujKomunikaty is false. In that case the form is never shown
// here, though Hide is still called at the end.
splash.Napis="Zmieniam struktury do wersji 3.80";if(pokazujKomunikaty)splash.Show();
// A false result stops the method before any script is sent. The splash, if shown, stays visible,
// and DajSingleMode(false) is not called.
if(!analBazy.DajSingleMode(true))return false;
// The whole begin…end block runs only when dbo.sysobjects has no user table named AMCzSkl. If such
// a table exists, neither CREATE nor the primary key is applied. The key is (Rok, Miesiac, KRST,
// NrInw, NrCzSkl), so DSP is not part of it. Two rows for the same asset and month that differ
// only in DSP but share NrCzSkl collide. Cena, WPBrutto and UmNarast are decimal(11,2), so their
// largest value is 999999999.99. The char(8) columns are fixed width, and a shorter value is
// stored padded with spaces. An insert that omits Oper gets the literal 'AMOR', and DataCzas gets
// getdate() at insert time.
string zap=@"
            if not exists
                (select * from dbo.sysobjects where id = object_id('AMCzSkl')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
CREATE TABLE [dbo].[AMCzSkl](
       [Rok] [int] NOT NULL,
       [Miesiac] [int] NOT NULL,
       [KRST] [int] NOT NULL,
       [DSP] [varchar](4) NOT NULL,
       [NrInw] [varchar](10) NOT NULL,
       [NrCzSkl] [int] NOT NULL,
       [Nazwa] [varchar](40) NOT NULL,
       [Ilo] [int] NOT NULL,
       [Cena] [decimal](11, 2) NOT NULL,
       [WPBrutto] [decimal](11, 2) NOT NULL,
       [UmNarast] [decimal](11, 2) NOT NULL,
       [SyDost] [int] NOT NULL,
       [WskRozchCa] [bit] NOT NULL,
       [DzZakup] [char](8) NOT NULL,
       [DzPrzych] [char](8) NOT NULL,
       [DzRozch] [char](8) NOT NULL,
       [DzEkspl] [char](8) NOT NULL,
       [RokProd] [int] NOT NULL,
       [McProd] [int] NOT NULL,
       [NrFabr] [varchar](20) NOT NULL,
       [Opis1] [varchar](60) NOT NULL,
       [Opis2] [varchar](60) NOT NULL,
       [Oper] [varchar](10) NOT NULL default 'AMOR',
       [DataCzas] [datetime] NOT NULL default getdate())

                    alter table AMCzSkl
                        add constraint AMCzSkl_PK primary key clustered(       [Rok] ASC,
       [Miesiac] ASC,
       [KRST] ASC,
       [NrInw] ASC,
       [NrCzSkl] ASC)

                end
            ";
// Each table gets its own transaction. If a later step fails, the tables made by earlier steps are
// not undone here. The existence guard then lets a rerun skip them and resume at the failed table.
try{
// The transaction is opened inside the try, so an exception from opening it also reaches the catch
// below.
baza.OtworzTransakcje();
// The script is passed to PolBezW as a single string. CREATE TABLE and ALTER TABLE ADD CONSTRAINT
// sit in the same begin…end, so they are sent together.
baza.PolBezW(zap);
// True is passed only when PolBezW returned without throwing. The catch passes false instead.
baza.ZamknijTransakcje(true);
}catch(Exception x){baza.ZamknijTransakcje(false);
// The table-name prefix tells which step failed. Exception.ToString() adds the exception type,
// message and stack trace, so the text is long. ostatniKomunikat keeps only the last failure,
// because the method returns at once.
ostatniKomunikat="AMCzSkl: "+x.ToString();
// The same flag that controls the splash also decides whether the error is shown in a message box.
// With the flag off, the caller can read the text only from ostatniKomunikat.
if(pokazujKomunikaty)
MessageBox.Show(ostatniKomunikat);
// Every failure path leaves from inside its catch, so the splash.Hide and DajSingleMode(false)
// calls at the end run only after a fully successful sequence.
return false;}
// The AMDokOper key is (Rok, Mies, KRST, NrInw, SyDok, NR_dokumentu). Note that the month column
// here is Mies, not Miesiac as in the other asset tables. GrDok, SyOper and GrpNum are outside the
// key, so two documents that differ only there cannot coexist. Rate columns are decimal(5,2), up
// to 999.99. WspSkupNkup is decimal(5,4), so it holds at most 9.9999 with four decimal places.
zap=@"
if not exists
    (select * from dbo.sysobjects where id = object_id('AMDokOper')
    and OBJECTPROPERTY(id, 'IsUserTable') = 1)
    begin
CREATE TABLE [dbo].[AMDokOper](
       [Rok] [int] NOT NULL,
       [Mies] [int] NOT NULL,
       [SyDok] [varchar](3) NOT NULL,
       [GrDok] [varchar](3) NOT NULL,
       [SyOper] [varchar](6) NOT NULL,
       [NR_dokumentu] [int] NOT NULL,
       [GrpNum] [varchar](3) NOT NULL,
       [RokS] [int] NOT NULL,
       [DzSyst] [char](8) NOT NULL,
       [DzWyst] [char](8) NOT NULL,
       [DzReal] [char](8) NOT NULL,
       [DzEksl] [char](8) NOT NULL,
       [DzZakup] [char](8) NOT NULL,
       [KRST] [int] NOT NULL,
       [DSP] [varchar](4) NOT NULL,
       [NrInw] [varchar](10) NOT NULL,
       [Nazwa] [varchar](40) NOT NULL,
       [SyZak] [int] NOT NULL,
       [SyStan] [int] NOT NULL,
       [SyMod] [int] NOT NULL,
       [LiczUmAm] [varchar](2) NOT NULL,
       [RachBilPod] [char](1) NOT NULL,
       [MetodaBil] [varchar](2) NOT NULL,
       [MetodaPod] [varchar](2) NOT NULL,
       [StopaUstBil] [bit] NOT NULL,
       [StopaUstPod] [bit] NOT NULL,
       [StopaBil] [decimal](5, 2) NOT NULL,
       [StopaPod] [decimal](5, 2) NOT NULL,
       [WspPodwBil] [decimal](5, 2) NOT NULL,
       [WspPodwPod] [decimal](5, 2) NOT NULL,
       [WspSkupNkup] [decimal](5, 4) NOT NULL,
       [OdpisBmcBil] [bit] NOT NULL,
       [OdpisBpcPod] [bit] NOT NULL,
       [BlokadaBil] [bit] NOT NULL,
       [BlokadaPod] [bit] NOT NULL,
       [Sezon] [bit] NOT NULL,
       [MiesSezon] [varchar](12) NOT NULL,
       [OdpisBil] [decimal](11, 2) NOT NULL,
       [OdpisPod] [decimal](11, 2) NOT NULL,
       [WPBrutto] [decimal](11, 2) NOT NULL,
       [UmPrzych] [decimal](11, 2) NOT NULL,
       [UmRozch] [decimal](11, 2) NOT NULL,
       [UmBiez] [decimal](11, 2) NOT NULL,
       [UmKor] [decimal](11, 2) NOT NULL,
       [UmNarast] [decimal](11, 2) NOT NULL,
       [AmBilBiez] [decimal](11, 2) NOT NULL,
       [AmBilKor] [decimal](11, 2) NOT NULL,
       [AmPodBiez] [decimal](11, 2) NOT NULL,
       [AmPodKor] [decimal](11, 2) NOT NULL,
       [AmNKUP] [decimal](11, 2) NOT NULL,
       [DotacjaNKUP] [decimal](11, 2) NOT NULL,
       [UlgaInw] [decimal](11, 2) NOT NULL,
       [WarUlepsz] [decimal](11, 2) NOT NULL,
       [SyRoMaj] [varchar](6) NOT NULL,
       [SyGrRoMaj] [varchar](6) NOT NULL,
       [SyGoWy] [varchar](6) NOT NULL,
       [SyDotac] [varchar](6) NOT NULL,
       [SyRodzDz] [varchar](6) NOT NULL,
       [SyRodzWNP] [varchar](6) NOT NULL,
       [SyGrWNP] [varchar](6) NOT NULL,
       [SyTyp] [varchar](6) NOT NULL,
       [SyDostaw] [int] NOT NULL,
       [WskPrzychCa] [bit] NOT NULL,
       [WskPrzychCz] [bit] NOT NULL,
       [WskRozchCa] [bit] NOT NULL,
       [WskRozchCz] [bit] NOT NULL,
       [WskPrzerzutu] [bit] NOT NULL,
       [WskLaczenia] [bit] NOT NULL,
       [WskPodzialu] [bit] NOT NULL,
       [WskZmianKRST] [bit] NOT NULL,
       [WskUzywania] [bit] NOT NULL,
       [WskUlepszania] [bit] NOT NULL,
       [WskWNP] [bit] NOT NULL,
       [WskModOdpisu] [bit] NOT NULL,
       [RokProd] [int] NOT NULL,
       [MiesProd] [int] NOT NULL,
       [NrFabr] [varchar](20) NOT NULL,
       [Tresc1] [varchar](20) NOT NULL,
       [Tresc2] [varchar](20) NOT NULL,
       [LpDz] [int] NOT NULL,
       [PartKRST] [int] NOT NULL,
       [PartDSP] [varchar](4) NOT NULL,
       [PartNrInw] [varchar](10) NOT NULL,
       [PartSyZak] [int] NOT NULL,
       [PartSyStan] [int] NOT NULL,
       [PartSyMod] [int] NOT NULL,
       [IloCzSklad] [int] NOT NULL,
       [PrzeTran] [bit] NOT NULL,
       [Koment] [varchar](30) NOT NULL,
       [P1Ok] [bit] NOT NULL,
       [P2Ok] [bit] NOT NULL,
       [RokDot] [int] NOT NULL,
       [McDot] [int] NOT NULL,
       [AmPodRozch] [decimal](11, 2) NOT NULL,
       [AmPodNarast] [decimal](11, 2) NOT NULL,
       [Puste96] [decimal](11, 2) NOT NULL,
       [Puste97] [decimal](11, 2) NOT NULL,
       [Puste98] [bit] NOT NULL,
       [Puste99] [bit] NOT NULL,
       [Puste100] [varchar](30) NOT NULL,
       [Oper] [varchar](10) NOT NULL default 'AMOR',
       [DataCzas] [datetime] NOT NULL default getdate())

        alter table AMDokOper
            add constraint AMDokOper_PK primary key clustered(       [Rok] ASC,
       [Mies] ASC,
       [KRST] ASC,
       [NrInw] ASC,
       [SyDok] ASC,
       [NR_dokumentu] ASC)
    end
";
// The same open/run/close sequence as for AMCzSkl. A failure here leaves AMCzSkl in place.
try{
baza.OtworzTransakcje();
baza.PolBezW(zap);
baza.ZamknijTransakcje(true);
}catch(Exception x){baza.ZamknijTransakcje(false);
ostatniKomunikat="AMDokOper: "+x.ToString();
if(pokazujKomunikaty)
MessageBox.Show(ostatniKomunikat);
return false;}
// A dictionary keyed by (Rok, SyGrRoMaj): the same code may appear once per year. Example: Rok 1
// with code A and Rok 2 with code A are two separate rows. The script creates no foreign key from
// the asset tables to this table.
zap=@"
if not exists
    (select * from dbo.sysobjects where id = object_id('AMGrupRoMa')
    and OBJECTPROPERTY(id, 'IsUserTable') = 1)
    begin
CREATE TABLE [dbo].[AMGrupRoMa](
       [Rok] [int] NOT NULL,
       [SyGrRoMaj] [varchar](6) NOT NULL,
       [NaGrRoMaj] [varchar](30) NOT NULL,
       [Opis] [varchar](60) NOT NULL,
       [Oper] [varchar](10) NOT NULL default 'AMOR',
       [DataCzas] [datetime] NOT NULL default getdate())

        alter table AMGrupRoMa
            add constraint AMGrupRoMa_PK primary key clustered(
       [Rok] ASC,
       [SyGrRoMaj] ASC
)

    end
";
try{
baza.OtworzTransakcje();
baza.PolBezW(zap);
baza.ZamknijTransakcje(true);
}catch(Exception x){baza.ZamknijTransakcje(false);
ostatniKomunikat="AMGrupRoMa: "+x.ToString();
if(pokazujKomunikaty)
MessageBox.Show(ostatniKomunikat);
return false;}
// AMKatUbezp forms a tree per year. The foreign key (Rok, Ojciec) → (Rok, Kod) points at a parent
// in the same year. Ojciec is nullable, and SQL Server does not check a foreign key with a NULL
// column, so a row with Ojciec NULL is a root. The key uses no action, so a Kod that still has
// children cannot be deleted or changed. Oper and DataCzas have no defaults here, so every insert
// must supply them. Opis defaults to an empty string.
zap=@"
if not exists
    (select * from dbo.sysobjects where id = object_id('AMKatUbezp')
    and OBJECTPROPERTY(id, 'IsUserTable') = 1)
    begin
    CREATE TABLE [dbo].[AMKatUbezp](
       [Rok] [int] NOT NULL,
       [Kod] [varchar](128) NOT NULL,
       [Poziom] [int] NULL,
       [Nazwa] [varchar](512) NOT NULL,
       [Ojciec] [varchar](128) NULL,
       [Opis] [varchar](2048) NOT NULL default '',
       [Oper] [varchar](10) NOT NULL,
       [DataCzas] [datetime] NOT NULL)

       alter table AMKatUbezp
            add constraint AMKatUbezp_PK primary key clustered(
       [Rok] ASC,
       [Kod] ASC
)

        alter table AMKatUbezp
            add constraint AMKatUbezp_AMKatUbezp_FK1 foreign key 
                (Rok, Ojciec)
            references AMKatUbezp
                (Rok, Kod)
                on update no action on delete no action
    end
";
// This table must be created before the AMNKaSTraBAKatUbezp and AMNKaSTraKatUbezp scripts, whose
// foreign keys reference (Rok, Kod). If this table were moved after them, adding those constraints
// would fail on a fresh database.
try{
baza.OtworzTransakcje();
baza.PolBezW(zap);
baza.ZamknijTransakcje(true);
}catch(Exception x){baza.ZamknijTransakcje(false);
ostatniKomunikat="AMKatUbezp: "+x.ToString();
if(pokazujKomunikaty)
MessageBox.Show(ostatniKomunikat);
return false;}
// AMNKaSTra holds one row per (Rok, Miesiac, KRST, NrInw), since that is the primary key; DSP is
// not part of it. WspPodwBil and WspPodwPod are decimal(4,2), max 99.99. The AMDokOper columns
// with the same names are decimal(5,2), so a value such as 150.00 fits there but not here.
// SumaIloCzSkl is varchar(6), while IloCzSkl is int. Monetary columns are decimal(11,2).
zap=@"
if not exists
    (select * from dbo.sysobjects where id = object_id('AMNKaSTra')
    and OBJECTPROPERTY(id, 'IsUserTable') = 1)
    begin
CREATE TABLE [dbo].[AMNKaSTra](
       [Rok] [int] NOT NULL,
       [Miesiac] [int] NOT NULL,
       [KRST] [int] NOT NULL,
       [DSP] [varchar](4) NOT NULL,
       [SyRodzWNP] [varchar](6) NOT NULL,
       [NrInw] [varchar](10) NOT NULL,
       [Nazwa] [varchar](40) NOT NULL,
       [SyZak] [int] NOT NULL,
       [SyStan] [int] NOT NULL,
       [SyMod] [int] NOT NULL,
       [LiczUmAm] [varchar](2) NOT NULL,
       [RachBilPod] [varchar](1) NOT NULL,
       [MetodaBil] [varchar](2) NOT NULL,
       [MetodaPod] [varchar](2) NOT NULL,
       [StopaUstBil] [bit] NOT NULL,
       [StopaUstPod] [bit] NOT NULL,
       [StopaBil] [decimal](5, 2) NOT NULL,
       [StopaPod] [decimal](5, 2) NOT NULL,
       [WspPodwBil] [decimal](4, 2) NOT NULL,
       [WspPodwPod] [decimal](4, 2) NOT NULL,
       [WspSkupNskup] [decimal](5, 4) NOT NULL,
       [BlokadaBil] [bit] NOT NULL,
       [BlokadaPod] [bit] NOT NULL,
       [Sezon] [bit] NOT NULL,
       [OdpisBil] [decimal](11, 2) NOT NULL,
       [OdpisPod] [decimal](11, 2) NOT NULL,
       [WPBORR] [decimal](11, 2) NOT NULL,
       [WPPrzychRR] [decimal](11, 2) NOT NULL,
       [WPRozOgRR] [decimal](11, 2) NOT NULL,
       [WPRozCzRR] [decimal](11, 2) NOT NULL,
       [WPBrutto] [decimal](11, 2) NOT NULL,
       [UmBORR] [decimal](11, 2) NOT NULL,
       [UmPrzychRR] [decimal](11, 2) NOT NULL,
       [UmRozOgRR] [decimal](11, 2) NOT NULL,
       [UmRozCzRR] [decimal](11, 2) NOT NULL,
       [UmBiezRR] [decimal](11, 2) NOT NULL,
       [UmKorRR] [decimal](11, 2) NOT NULL,
       [UmNarast] [decimal](11, 2) NOT NULL,
       [WPBOMM] [decimal](11, 2) NOT NULL,
       [WPPrzychMM] [decimal](11, 2) NOT NULL,
       [WPRozOgMM] [decimal](11, 2) NOT NULL,
       [WPRozCzMM] [decimal](11, 2) NOT NULL,
       [UmBOMM] [decimal](11, 2) NOT NULL,
       [UmPrzychMM] [decimal](11, 2) NOT NULL,
       [UmRozOgMM] [decimal](11, 2) NOT NULL,
       [UmRozCzMM] [decimal](11, 2) NOT NULL,
       [UmBiezMM] [decimal](11, 2) NOT NULL,
       [UmKorMM] [decimal](11, 2) NOT NULL,
       [AmBilBORR] [decimal](11, 2) NOT NULL,
       [AmBilBiezRR] [decimal](11, 2) NOT NULL,
       [AmBilKorRR] [decimal](11, 2) NOT NULL,
       [AmBilRozCzRR] [decimal](11, 2) NOT NULL,
       [AmPodBORR] [decimal](11, 2) NOT NULL,
       [AmPodBiezRR] [decimal](11, 2) NOT NULL,
       [AmPodKorRR] [decimal](11, 2) NOT NULL,
       [AmPodRozCzRR] [decimal](11, 2) NOT NULL,
       [AmBilBOMM] [decimal](11, 2) NOT NULL,
       [AmBilBiezMM] [decimal](11, 2) NOT NULL,
       [AmBilKorMM] [decimal](11, 2) NOT NULL,
       [AmBilRozCzMM] [decimal](11, 2) NOT NULL,
       [AmPodBOMM] [decimal](11, 2) NOT NULL,
       [AmPodBiezMM] [decimal](11, 2) NOT NULL,
       [AmPodKorMM] [decimal](11, 2) NOT NULL,
       [AmPodRozCzMM] [decimal](11, 2) NOT NULL,
       [AmNKUPRR] [decimal](11, 2) NOT NULL,
       [AmNKUPMM] [decimal](11, 2) NOT NULL,
       [AmBilNarast] [decimal](11, 2) NOT NULL,
       [AmPodNarast] [decimal](11, 2) NOT NULL,
       [DotacNKUPNarast] [decimal](11, 2) NOT NULL,
       [DotacNKUPRR] [decimal](11, 2) NOT NULL,
       [DotacNKUPMM] [decimal](11, 2) NOT NULL,
       [DotacNRozCzRR] [decimal](11, 2) NOT NULL,
       [DotacNRozCzMM] [decimal](11, 2) NOT NULL,
       [UlgaInwNarast] [decimal](11, 2) NOT NULL,
       [UlgaInwRR] [decimal](11, 2) NOT NULL,
       [UlgaInwMM] [decimal](11, 2) NOT NULL,
       [UlgaInwRozCzRR] [decimal](11, 2) NOT NULL,
       [UlgaInwRozCzMM] [decimal](11, 2) NOT NULL,
       [SyRoMaj] [varchar](6) NOT NULL,
       [SyGrRoMaj] [varchar](6) NOT NULL,
       [SyGoWy] [varchar](6) NOT NULL,
       [SyRodzDz] [varchar](6) NOT NULL,
       [SumaIloCzSkl] [varchar](6) NOT NULL,
       [SyGrWNP] [varchar](6) NOT NULL,
       [SyDost] [int] NOT NULL,
       [SyDotacji] [varchar](6) NOT NULL,
       [WskRozchCa] [bit] NOT NULL,
       [WskPrzerzutu] [bit] NOT NULL,
       [WskLaczenia] [bit] NOT NULL,
       [WskPodzialu] [bit] NOT NULL,
       [WspPrzeceny] [bit] NOT NULL,
       [WskZmianKRST] [bit] NOT NULL,
       [WskModerniz] [bit] NOT NULL,
       [WskDokOper] [bit] NOT NULL,
       [WskWNP] [bit] NOT NULL,
       [WskModOpis] [bit] NOT NULL,
       [DzZakup] [char](8) NOT NULL,
       [DzPrzych] [char](8) NOT NULL,
       [DzRozch] [char](8) NOT NULL,
       [DzEkspl] [char](8) NOT NULL,
       [RokProd] [int] NOT NULL,
       [MiesProd] [int] NOT NULL,
       [NrFabr] [varchar](20) NOT NULL,
       [IloCzSkl] [int] NOT NULL,
       [SyTyp] [varchar](6) NOT NULL,
       [IloKontMPK] [int] NOT NULL,
       [Komentarz] [varchar](70) NOT NULL,
       [AmPodRozOgRR] [decimal](11, 2) NOT NULL,
       [AmPodRozOgMM] [decimal](11, 2) NOT NULL,
       [NrProgNapr] [decimal](11, 2) NOT NULL,
       [Puste111] [decimal](11, 2) NOT NULL,
       [ZmianaZLpNa_D] [bit] NOT NULL,
       [Puste113] [bit] NOT NULL,
       [Pusste114] [varchar](30) NOT NULL,
       [Oper] [varchar](10) NOT NULL default 'AMOR', 
       [DataCzas] [datetime] NOT NULL default getdate())

        alter table AMNKaSTra
            add constraint AMNKaSTra_PK primary key clustered(
       [Rok] ASC,
       [Miesiac] ASC,
       [KRST] ASC,
       [NrInw] ASC
)
    end
";
// This table must exist before AMNKaSTraKatUbezp and AMNKaSTraPolisy, whose foreign keys reference
// its four key columns.
try{
baza.OtworzTransakcje();
baza.PolBezW(zap);
baza.ZamknijTransakcje(true);
}catch(Exception x){baza.ZamknijTransakcje(false);
ostatniKomunikat="AMNKaSTra: "+x.ToString();
if(pokazujKomunikaty)
MessageBox.Show(ostatniKomunikat);
return false;}
// AMNKaSTraBA has the same column list and primary key as AMNKaSTra. The differences are that Oper
// and DataCzas have no defaults, so inserts must supply both, and that the constraint is named
// AMNKaSTraBA_PK.
zap=@"
if not exists
    (select * from dbo.sysobjects where id = object_id('AMNKaSTraBA')
    and OBJECTPROPERTY(id, 'IsUserTable') = 1)
    begin
CREATE TABLE [dbo].[AMNKaSTraBA](
       [Rok] [int] NOT NULL,
       [Miesiac] [int] NOT NULL,
       [KRST] [int] NOT NULL,
       [DSP] [varchar](4) NOT NULL,
       [SyRodzWNP] [varchar](6) NOT NULL,
       [NrInw] [varchar](10) NOT NULL,
       [Nazwa] [varchar](40) NOT NULL,
       [SyZak] [int] NOT NULL,
       [SyStan] [int] NOT NULL,
       [SyMod] [int] NOT NULL,
       [LiczUmAm] [varchar](2) NOT NULL,
       [RachBilPod] [varchar](1) NOT NULL,
       [MetodaBil] [varchar](2) NOT NULL,
       [MetodaPod] [varchar](2) NOT NULL,
       [StopaUstBil] [bit] NOT NULL,
       [StopaUstPod] [bit] NOT NULL,
       [StopaBil] [decimal](5, 2) NOT NULL,
       [StopaPod] [decimal](5, 2) NOT NULL,
       [WspPodwBil] [decimal](4, 2) NOT NULL,
       [WspPodwPod] [decimal](4, 2) NOT NULL,
       [WspSkupNskup] [decimal](5, 4) NOT NULL,
       [BlokadaBil] [bit] NOT NULL,
       [BlokadaPod] [bit] NOT NULL,
       [Sezon] [bit] NOT NULL,
       [OdpisBil] [decimal](11, 2) NOT NULL,
       [OdpisPod] [decimal](11, 2) NOT NULL,
       [WPBORR] [decimal](11, 2) NOT NULL,
       [WPPrzychRR] [decimal](11, 2) NOT NULL,
       [WPRozOgRR] [decimal](11, 2) NOT NULL,
       [WPRozCzRR] [decimal](11, 2) NOT NULL,
       [WPBrutto] [decimal](11, 2) NOT NULL,
       [UmBORR] [decimal](11, 2) NOT NULL,
       [UmPrzychRR] [decimal](11, 2) NOT NULL,
       [UmRozOgRR] [decimal](11, 2) NOT NULL,
       [UmRozCzRR] [decimal](11, 2) NOT NULL,
       [UmBiezRR] [decimal](11, 2) NOT NULL,
       [UmKorRR] [decimal](11, 2) NOT NULL,
       [UmNarast] [decimal](11, 2) NOT NULL,
       [WPBOMM] [decimal](11, 2) NOT NULL,
       [WPPrzychMM] [decimal](11, 2) NOT NULL,
       [WPRozOgMM] [decimal](11, 2) NOT NULL,
       [WPRozCzMM] [decimal](11, 2) NOT NULL,
       [UmBOMM] [decimal](11, 2) NOT NULL,
       [UmPrzychMM] [decimal](11, 2) NOT NULL,
       [UmRozOgMM] [decimal](11, 2) NOT NULL,
       [UmRozCzMM] [decimal](11, 2) NOT NULL,
       [UmBiezMM] [decimal](11, 2) NOT NULL,
       [UmKorMM] [decimal](11, 2) NOT NULL,
       [AmBilBORR] [decimal](11, 2) NOT NULL,
       [AmBilBiezRR] [decimal](11, 2) NOT NULL,
       [AmBilKorRR] [decimal](11, 2) NOT NULL,
       [AmBilRozCzRR] [decimal](11, 2) NOT NULL,
       [AmPodBORR] [decimal](11, 2) NOT NULL,
       [AmPodBiezRR] [decimal](11, 2) NOT NULL,
       [AmPodKorRR] [decimal](11, 2) NOT NULL,
       [AmPodRozCzRR] [decimal](11, 2) NOT NULL,
       [AmBilBOMM] [decimal](11, 2) NOT NULL,
       [AmBilBiezMM] [decimal](11, 2) NOT NULL,
       [AmBilKorMM] [decimal](11, 2) NOT NULL,
       [AmBilRozCzMM] [decimal](11, 2) NOT NULL,
       [AmPodBOMM] [decimal](11, 2) NOT NULL,
       [AmPodBiezMM] [decimal](11, 2) NOT NULL,
       [AmPodKorMM] [decimal](11, 2) NOT NULL,
       [AmPodRozCzMM] [decimal](11, 2) NOT NULL,
       [AmNKUPRR] [decimal](11, 2) NOT NULL,
       [AmNKUPMM] [decimal](11, 2) NOT NULL,
       [AmBilNarast] [decimal](11, 2) NOT NULL,
       [AmPodNarast] [decimal](11, 2) NOT NULL,
       [DotacNKUPNarast] [decimal](11, 2) NOT NULL,
       [DotacNKUPRR] [decimal](11, 2) NOT NULL,
       [DotacNKUPMM] [decimal](11, 2) NOT NULL,
       [DotacNRozCzRR] [decimal](11, 2) NOT NULL,
       [DotacNRozCzMM] [decimal](11, 2) NOT NULL,
       [UlgaInwNarast] [decimal](11, 2) NOT NULL,
       [UlgaInwRR] [decimal](11, 2) NOT NULL,
       [UlgaInwMM] [decimal](11, 2) NOT NULL,
       [UlgaInwRozCzRR] [decimal](11, 2) NOT NULL,
       [UlgaInwRozCzMM] [decimal](11, 2) NOT NULL,
       [SyRoMaj] [varchar](6) NOT NULL,
       [SyGrRoMaj] [varchar](6) NOT NULL,
       [SyGoWy] [varchar](6) NOT NULL,
       [SyRodzDz] [varchar](6) NOT NULL,
       [SumaIloCzSkl] [varchar](6) NOT NULL,
       [SyGrWNP] [varchar](6) NOT NULL,
       [SyDost] [int] NOT NULL,
       [SyDotacji] [varchar](6) NOT NULL,
       [WskRozchCa] [bit] NOT NULL,
       [WskPrzerzutu] [bit] NOT NULL,
       [WskLaczenia] [bit] NOT NULL,
       [WskPodzialu] [bit] NOT NULL,
       [WspPrzeceny] [bit] NOT NULL,
       [WskZmianKRST] [bit] NOT NULL,
       [WskModerniz] [bit] NOT NULL,
       [WskDokOper] [bit] NOT NULL,
       [WskWNP] [bit] NOT NULL,
       [WskModOpis] [bit] NOT NULL,
       [DzZakup] [char](8) NOT NULL,
       [DzPrzych] [char](8) NOT NULL,
       [DzRozch] [char](8) NOT NULL,
       [DzEkspl] [char](8) NOT NULL,
       [RokProd] [int] NOT NULL,
       [MiesProd] [int] NOT NULL,
       [NrFabr] [varchar](20) NOT NULL,
       [IloCzSkl] [int] NOT NULL,
       [SyTyp] [varchar](6) NOT NULL,
       [IloKontMPK] [int] NOT NULL,
       [Komentarz] [varchar](70) NOT NULL,
       [AmPodRozOgRR] [decimal](11, 2) NOT NULL,
       [AmPodRozOgMM] [decimal](11, 2) NOT NULL,
       [NrProgNapr] [decimal](11, 2) NOT NULL,
       [Puste111] [decimal](11, 2) NOT NULL,
       [ZmianaZLpNa_D] [bit] NOT NULL,
       [Puste113] [bit] NOT NULL,
       [Pusste114] [varchar](30) NOT NULL,
       [Oper] [varchar](10) NOT NULL,
       [DataCzas] [datetime] NOT NULL)

alter table AMNKaSTraBA
            add constraint AMNKaSTraBA_PK primary key clustered(
       [Rok] ASC,
       [Miesiac] ASC,
       [KRST] ASC,
       [NrInw] ASC
)
    end
";
// This table must exist before AMNKaSTraBAKatUbezp, which references it by (Rok, Miesiac, KRST,
// NrInw).
try{
baza.OtworzTransakcje();
baza.PolBezW(zap);
baza.ZamknijTransakcje(true);
}catch(Exception x){baza.ZamknijTransakcje(false);
ostatniKomunikat="AMNKaSTraBA: "+x.ToString();
if(pokazujKomunikaty)
MessageBox.Show(ostatniKomunikat);
return false;}
// The primary key repeats the asset key without KatUbezp, so each asset row per month can carry at
// most one insurance category. Both foreign keys cascade. Deleting or re-keying the AMKatUbezp
// row, or the AMNKaSTraBA row, deletes or re-keys the matching link row. Example: changing Kod X
// to Y in AMKatUbezp for a year turns KatUbezp X into Y here for that year.
zap=@"
if not exists
    (select * from dbo.sysobjects where id = object_id('AMNKaSTraBAKatUbezp')
    and OBJECTPROPERTY(id, 'IsUserTable') = 1)
    begin
CREATE TABLE [dbo].[AMNKaSTraBAKatUbezp](
       [Rok] [int] NOT NULL,
       [Miesiac] [int] NOT NULL,
       [KRST] [int] NOT NULL,
       [NrInw] [varchar](10) NOT NULL,
       [KatUbezp] [varchar](128) NOT NULL,
       [Oper] [varchar](10) NOT NULL,
       [DataCzas] [datetime] NOT NULL)

        alter table AMNKaSTraBAKatUbezp
            add constraint AMNKaSTraBAKatUbezp_PK primary key clustered(
       [Rok] ASC,
       [Miesiac] ASC,
       [KRST] ASC,
       [NrInw] ASC
)

        alter table AMNKaSTraBAKatUbezp
            add constraint AMKatUbezp_AMNKaSTraBAKatUbezp_FK1 foreign key 
                ([Rok], [KatUbezp])
            references AMKatUbezp
                ([Rok], [Kod])
                on update cascade on delete cascade
        alter table AMNKaSTraBAKatUbezp
            add constraint AMNKaSTraBA_AMNKaSTraBAKatUbezp_FK1 foreign key 
                ([Rok], [Miesiac], [KRST], [NrInw])
            references AMNKaSTraBA
                ([Rok], [Miesiac], [KRST], [NrInw])
                on update cascade on delete cascade
    end
";
// This step relies on both AMKatUbezp and AMNKaSTraBA existing. If either step had failed, control
// would not reach this point.
try{
baza.OtworzTransakcje();
baza.PolBezW(zap);
baza.ZamknijTransakcje(true);
}catch(Exception x){baza.ZamknijTransakcje(false);
ostatniKomunikat="AMNKaSTraBAKatUbezp: "+x.ToString();
if(pokazujKomunikaty)
MessageBox.Show(ostatniKomunikat);
return false;}
// Policies are keyed only by Numer, with no year column, unlike most tables here. Skladka is
// decimal(10,2), max 99999999.99. Nothing in the table requires DataOd to be earlier than DataDo.
// Oper and DataCzas have no defaults.
zap=@"
if not exists
    (select * from dbo.sysobjects where id = object_id('AMPolisy')
    and OBJECTPROPERTY(id, 'IsUserTable') = 1)
    begin
CREATE TABLE [dbo].[AMPolisy](
       [Numer] [varchar](128) NOT NULL,
       [DataOd] [datetime] NOT NULL,
       [DataDo] [datetime] NOT NULL,
       [TU] [varchar](128) NOT NULL,
       [Nazwa] [varchar](1024) NOT NULL,
       [Opis] [varchar](2048) NOT NULL,
       [Skladka] [decimal](10, 2) NOT NULL,
       [Oper] [varchar](10) NOT NULL,
       [DataCzas] [datetime] NOT NULL)
        alter table AMPolisy
            add constraint AMPolisy_PK primary key clustered(Numer)
    end
";
// This table must exist before the two policy link tables, whose foreign keys reference Numer.
try{
baza.OtworzTransakcje();
baza.PolBezW(zap);
baza.ZamknijTransakcje(true);
}catch(Exception x){baza.ZamknijTransakcje(false);
ostatniKomunikat="AMPolisy: "+x.ToString();
if(pokazujKomunikaty)
MessageBox.Show(ostatniKomunikat);
return false;}
// The primary key includes NumerPolisy, so one asset row per month can link to many policies, but
// to each policy only once. The only foreign key is NumerPolisy → AMPolisy(Numer), with cascade.
// The asset key columns carry no constraint to AMNKaSTraBA, so deleting an AMNKaSTraBA row leaves
// its rows here untouched.
zap=@"
if not exists
    (select * from dbo.sysobjects where id = object_id('AMNKaSTraBAPolisy')
    and OBJECTPROPERTY(id, 'IsUserTable') = 1)
    begin
CREATE TABLE [dbo].[AMNKaSTraBAPolisy](
       [Rok] [int] NOT NULL,
       [Miesiac] [int] NOT NULL,
       [KRST] [int] NOT NULL,
       [NrInw] [varchar](10) NOT NULL,
       [NumerPolisy] [varchar](128) NOT NULL,
       [Oper] [varchar](10) NOT NULL,
       [DataCzas] [datetime] NOT NULL)

alter table AMNKaSTraBAPolisy
            add constraint AMNKaSTraBAPolisy_PK primary key clustered(
       [Rok] ASC,
       [Miesiac] ASC,
       [KRST] ASC,
       [NrInw] ASC,
       [NumerPolisy] ASC
)

        alter table AMNKaSTraBAPolisy
            add constraint AMPolisy_AMNKaSTraBAPolisy_FK1 foreign key 
                ([NumerPolisy])
            references AMPolisy
                ([Numer])
                on update cascade on delete cascade
    end
";
// The AMPolisy step above creates the table that this foreign key needs.
try{
baza.OtworzTransakcje();
baza.PolBezW(zap);
baza.ZamknijTransakcje(true);
}catch(Exception x){baza.ZamknijTransakcje(false);
ostatniKomunikat="AMNKaSTraBAPolisy: "+x.ToString();
if(pokazujKomunikaty)
MessageBox.Show(ostatniKomunikat);
return false;}
// This has the same shape as AMNKaSTraBAKatUbezp, but the asset foreign key points at AMNKaSTra.
// Each asset row per month can again hold at most one category. Deleting either the AMNKaSTra row
// or the AMKatUbezp row removes the link through the cascade.
zap=@"
if not exists
    (select * from dbo.sysobjects where id = object_id('AMNKaSTraKatUbezp')
    and OBJECTPROPERTY(id, 'IsUserTable') = 1)
    begin
CREATE TABLE [dbo].[AMNKaSTraKatUbezp](
       [Rok] [int] NOT NULL,
       [Miesiac] [int] NOT NULL,
       [KRST] [int] NOT NULL,
       [NrInw] [varchar](10) NOT NULL,
       [KatUbezp] [varchar](128) NOT NULL,
       [Oper] [varchar](10) NOT NULL,
       [DataCzas] [datetime] NOT NULL)

        alter table AMNKaSTraKatUbezp
            add constraint AMNKaSTraKatUbezp_PK primary key clustered(
       [Rok] ASC,
       [Miesiac] ASC,
       [KRST] ASC,
       [NrInw] ASC
)

        alter table AMNKaSTraKatUbezp
            add constraint AMKatUbezp_AMNKaSTraKatUbezp_FK1 foreign key 
                ([Rok], [KatUbezp])
            references AMKatUbezp
                ([Rok], [Kod])
                on update cascade on delete cascade
        alter table AMNKaSTraKatUbezp
            add constraint AMNKaSTra_AMNKaSTraKatUbezp_FK1 foreign key 
                ([Rok], [Miesiac], [KRST], [NrInw])
            references AMNKaSTra
                ([Rok], [Miesiac], [KRST], [NrInw])
                on update cascade on delete cascade
    end
";
// Both referenced tables come from earlier steps, AMKatUbezp and AMNKaSTra. Keeping this step
// after them is required.
try{
baza.OtworzTransakcje();
baza.PolBezW(zap);
baza.ZamknijTransakcje(true);
}catch(Exception x){baza.ZamknijTransakcje(false);
ostatniKomunikat="AMNKaSTraKatUbezp: "+x.ToString();
if(pokazujKomunikaty)
MessageBox.Show(ostatniKomunikat);
return false;}
// There are two cascading foreign keys. (Rok, Miesiac, KRST, NrInw) points to AMNKaSTra, and
// NumerPolisy points to AMPolisy. The primary key includes NumerPolisy, so many policies per asset
// row are allowed. Deleting a policy removes its links for every asset and month at once.
zap=@"
if not exists
    (select * from dbo.sysobjects where id = object_id('AMNKaSTraPolisy')
    and OBJECTPROPERTY(id, 'IsUserTable') = 1)
    begin
CREATE TABLE [dbo].[AMNKaSTraPolisy](
       [Rok] [int] NOT NULL,
       [Miesiac] [int] NOT NULL,
       [KRST] [int] NOT NULL,
       [NrInw] [varchar](10) NOT NULL,
       [NumerPolisy] [varchar](128) NOT NULL,
       [Oper] [varchar](10) NOT NULL,
       [DataCzas] [datetime] NOT NULL)

        alter table AMNKaSTraPolisy
            add constraint AMNKaSTraPolisy_PK primary key clustered(
       [Rok] ASC,
       [Miesiac] ASC,
       [KRST] ASC,
       [NrInw] ASC,
       [NumerPolisy] ASC
)

        alter table AMNKaSTraPolisy
            add constraint AMNKaSTra_AMNKaSTraPolisy_FK1 foreign key 
                ([Rok], [Miesiac], [KRST], [NrInw])
            references AMNKaSTra
                ([Rok], [Miesiac], [KRST], [NrInw])
                on update cascade on delete cascade
        alter table AMNKaSTraPolisy
            add constraint AMPolisy_AMNKaSTraPolisy_FK1 foreign key 
                (NumerPolisy)
            references AMPolisy
                (Numer)
                on update cascade on delete cascade

    end
";
// This is the last of the dependent link tables. The steps after it create standalone tables with
// no foreign keys between them.
try{
baza.OtworzTransakcje();
baza.PolBezW(zap);
baza.ZamknijTransakcje(true);
}catch(Exception x){baza.ZamknijTransakcje(false);
ostatniKomunikat="AMNKaSTraPolisy: "+x.ToString();
if(pokazujKomunikaty)
MessageBox.Show(ostatniKomunikat);
return false;}
// The primary key is the single column [Okres_obrot.], so there is one parameter row per value.
// The column names [Okres_obrot.] and [System/Wersja] contain a dot and a slash, so any query must
// keep them in brackets. Granica_WP is decimal(7,2), max 99999.99. WspPodwSpec, MaxWspPodw and
// MinWspPowd are decimal(4,2), max 99.99. RachBilPod is a bit here, while the asset tables store a
// varchar column of the same name.
zap=@"
if not exists
    (select * from dbo.sysobjects where id = object_id('AMParAmor')
    and OBJECTPROPERTY(id, 'IsUserTable') = 1)
    begin
CREATE TABLE [dbo].[AMParAmor](
       [Okres_obrot.] [int] NOT NULL,
       [ROK] [int] NOT NULL,
       [MIES] [int] NOT NULL,
       [DlugNrInw] [int] NOT NULL,
       [NumNrInw] [bit] NOT NULL,
       [WzorNrInw] [varchar](30) NOT NULL,
       [KRSTwNrInw] [bit] NOT NULL,
       [NrInwUniq] [bit] NOT NULL,
       [LiczAM] [bit] NOT NULL,
       [RachBilPod] [bit] NOT NULL,
       [WNP] [bit] NOT NULL,
       [Sezon] [bit] NOT NULL,
       [MetodaDeg] [bit] NOT NULL,
       [MetodaInd] [bit] NOT NULL,
       [KontrahFK] [bit] NOT NULL,
       [RDAKTH] [varchar](1) NOT NULL,
       [ROAKTH] [varchar](1) NOT NULL,
       [RPAKTH] [varchar](1) NOT NULL,
       [LpDz] [int] NOT NULL,
       [WprowBO] [bit] NOT NULL,
       [DzInw] [char](8) NOT NULL,
       [DzPrzec] [bit] NOT NULL,
       [Dz1] [char](8) NOT NULL,
       [Dz2] [char](8) NOT NULL,
       [Dz3] [char](8) NOT NULL,
       [Granica_WP] [decimal](7, 2) NOT NULL,
       [Granica_Mies] [int] NOT NULL,
       [WspPodwSpec] [decimal](4, 2) NOT NULL,
       [MaxWspPodw] [decimal](4, 2) NOT NULL,
       [MinWspPowd] [decimal](4, 2) NOT NULL,
       [AutodoFK] [bit] NOT NULL,
       [AutoPrzerz] [bit] NOT NULL,
       [Data_BO] [char](8) NOT NULL,
       [Data_BZ] [char](8) NOT NULL,
       [Nazwa] [varchar](20) NOT NULL,
       [DomSez] [varchar](12) NOT NULL,
       [MaxNrInw] [varchar](10) NOT NULL,
       [System/Wersja] [varchar](30) NOT NULL,
       [DSP] [bit] NOT NULL,
       [Oper] [varchar](10) NOT NULL default 'AMOR',
       [DataCzas] [DateTime] NOT NULL default getdate())

        alter table AMParAmor
            add constraint AMParAmor_PK primary key clustered(
       [Okres_obrot.] ASC
)
    end
";
// Creating or skipping this table does not depend on any other step, but a failure here still
// stops all the steps that follow.
try{
baza.OtworzTransakcje();
baza.PolBezW(zap);
baza.ZamknijTransakcje(true);
}catch(Exception x){baza.ZamknijTransakcje(false);
ostatniKomunikat="AMParAmor: "+x.ToString();
if(pokazujKomunikaty)
MessageBox.Show(ostatniKomunikat);
return false;}
// A dictionary keyed by (Rok, SyRoDz). The asset tables refer to this kind of code through columns
// named SyRodzDz, which have no constraint to this table.
zap=@"
if not exists
    (select * from dbo.sysobjects where id = object_id('AMRodzDz')
    and OBJECTPROPERTY(id, 'IsUserTable') = 1)
    begin
CREATE TABLE [dbo].[AMRodzDz](
       [Rok] [int] NOT NULL,
       [SyRoDz] [varchar](6) NOT NULL,
       [NaRoDz] [varchar](30) NOT NULL,
       [Opis] [varchar](60) NOT NULL,
       [Oper] [varchar](10) NOT NULL default 'AMOR',
       [DataCzas] [datetime] NOT NULL default getdate())

        alter table AMRodzDz
            add constraint AMRodzDz_PK primary key clustered(
       [Rok] ASC,
       [SyRoDz] ASC
)

    end
";
try{
baza.OtworzTransakcje();
baza.PolBezW(zap);
baza.ZamknijTransakcje(true);
}catch(Exception x){baza.ZamknijTransakcje(false);
ostatniKomunikat="AMRodzDz: "+x.ToString();
if(pokazujKomunikaty)
MessageBox.Show(ostatniKomunikat);
return false;}
// Keyed by (Rok, SyRodzWNP). Each row also stores SyGrWNP, but there is no foreign key to
// AMSGrpWNP. IloMies and MinIloMies are plain ints, and no check ties one to the other.
zap=@"
if not exists
    (select * from dbo.sysobjects where id = object_id('AMRodzWNP')
    and OBJECTPROPERTY(id, 'IsUserTable') = 1)
    begin
CREATE TABLE [dbo].[AMRodzWNP](
       [Rok] [int] NOT NULL,
       [SyRodzWNP] [varchar](6) NOT NULL,
       [NaRodzWNP] [varchar](30) NOT NULL,
       [SyGrWNP] [varchar](6) NOT NULL,
       [IloMies] [int] NOT NULL,
       [MinIloMies] [int] NOT NULL,
       [Opis] [varchar](60) NOT NULL,
       [Oper] [varchar](10) NOT NULL default 'AMOR',
       [DataCzas] [datetime] NOT NULL default getdate())

        alter table AMRodzWNP
            add constraint AMRodzWNP_PK primary key clustered(
       [Rok] ASC,
       [SyRodzWNP] ASC
)
    end
";
try{
baza.OtworzTransakcje();
baza.PolBezW(zap);
baza.ZamknijTransakcje(true);
}catch(Exception x){baza.ZamknijTransakcje(false);
ostatniKomunikat="AMRodzWNP: "+x.ToString();
if(pokazujKomunikaty)
MessageBox.Show(ostatniKomunikat);
return false;}
// Keyed by (Rok, SyRoMaj). SyGrRoMaj is stored without a foreign key to AMGrupRoMa, so a code
// missing there is still accepted.
zap=@"
if not exists
    (select * from dbo.sysobjects where id = object_id('AMRoMaj')
    and OBJECTPROPERTY(id, 'IsUserTable') = 1)
    begin
CREATE TABLE [dbo].[AMRoMaj](
       [Rok] [int] NOT NULL,
       [SyRoMaj] [varchar](6) NOT NULL,
       [NaRoMaj] [varchar](30) NOT NULL,
       [SyGrRoMaj] [varchar](6) NOT NULL,
       [Opis] [varchar](60) NOT NULL,
       [Oper] [varchar](10) NOT NULL default 'AMOR', 
       [DataCzas] [datetime] NOT NULL default getdate())

        alter table AMRoMaj
            add constraint AMRoMaj_PK primary key clustered(
       [Rok] ASC,
       [SyRoMaj] ASC
)
    end
";
try{
baza.OtworzTransakcje();
baza.PolBezW(zap);
baza.ZamknijTransakcje(true);
}catch(Exception x){baza.ZamknijTransakcje(false);
ostatniKomunikat="AMRoMaj: "+x.ToString();
if(pokazujKomunikaty)
MessageBox.Show(ostatniKomunikat);
return false;}
// A dictionary keyed by (Rok, SyDotac), with a 30-character name and a 60-character description.
zap=@"
if not exists
    (select * from dbo.sysobjects where id = object_id('AMSDotac')
    and OBJECTPROPERTY(id, 'IsUserTable') = 1)
    begin
CREATE TABLE [dbo].[AMSDotac](
       [Rok] [int] NOT NULL,
       [SyDotac] [varchar](6) NOT NULL,
       [NaDotac] [varchar](30) NOT NULL,
       [Opis] [varchar](60) NOT NULL,
       [Oper] [varchar](10) NOT NULL default 'AMOR',
       [DataCzas] [datetime] NOT NULL default getdate())

        alter table AMSDotac
            add constraint AMSDotac_PK primary key clustered(
       [Rok] ASC,
       [SyDotac] ASC
)
    end
";
try{
baza.OtworzTransakcje();
baza.PolBezW(zap);
baza.ZamknijTransakcje(true);
}catch(Exception x){baza.ZamknijTransakcje(false);
ostatniKomunikat="AMSDotac: "+x.ToString();
if(pokazujKomunikaty)
MessageBox.Show(ostatniKomunikat);
return false;}
// The key is (Rok, KRST, DSP), so the same DSP code can mean different things under different KRST
// values. Example: KRST 1/DSP A and KRST 2/DSP A are two distinct rows.
zap=@"
if not exists
    (select * from dbo.sysobjects where id = object_id('AMSDSP')
    and OBJECTPROPERTY(id, 'IsUserTable') = 1)
    begin
CREATE TABLE [dbo].[AMSDSP](
       [Rok] [int] NOT NULL,
       [KRST] [int] NOT NULL,
       [DSP] [varchar](4) NOT NULL,
       [NaDSP] [varchar](60) NOT NULL,
       [Oper] [varchar](10) NOT NULL default 'AMOR',
       [DataCzas] [datetime] NOT NULL default getdate())

        alter table AMSDSP
            add constraint AMSDSP_PK primary key clustered(
       [Rok] ASC,
       [KRST] ASC,
       [DSP] ASC
)
    end
";
try{
baza.OtworzTransakcje();
baza.PolBezW(zap);
baza.ZamknijTransakcje(true);
}catch(Exception x){baza.ZamknijTransakcje(false);
ostatniKomunikat="AMSDSP: "+x.ToString();
if(pokazujKomunikaty)
MessageBox.Show(ostatniKomunikat);
return false;}
// One row per (Rok, KRST, NrInw). M1 to M12 are separate bit columns, one per month. IloMies is
// stored apart from them and is not checked against how many of those bits are set.
zap=@"
if not exists
    (select * from dbo.sysobjects where id = object_id('AMSezon')
    and OBJECTPROPERTY(id, 'IsUserTable') = 1)
    begin
CREATE TABLE [dbo].[AMSezon](
       [Rok] [int] NOT NULL,
       [KRST] [int] NOT NULL,
       [NrInw] [varchar](10) NOT NULL,
       [IloMies] [int] NOT NULL,
       [M1] [bit] NOT NULL,
       [M2] [bit] NOT NULL,
       [M3] [bit] NOT NULL,
       [M4] [bit] NOT NULL,
       [M5] [bit] NOT NULL,
       [M6] [bit] NOT NULL,
       [M7] [bit] NOT NULL,
       [M8] [bit] NOT NULL,
       [M9] [bit] NOT NULL,
       [M10] [bit] NOT NULL,
       [M11] [bit] NOT NULL,
       [M12] [bit] NOT NULL,
       [Oper] [varchar](10) NOT NULL default 'AMOR',
       [DataCzas] [datetime] NOT NULL default getdate())

        alter table AMSezon
            add constraint AMSezon_PK primary key clustered(
       [Rok] ASC,
       [KRST] ASC,
       [NrInw] ASC
)
    end
";
try{
baza.OtworzTransakcje();
baza.PolBezW(zap);
baza.ZamknijTransakcje(true);
}catch(Exception x){baza.ZamknijTransakcje(false);
ostatniKomunikat="AMSezon: "+x.ToString();
if(pokazujKomunikaty)
MessageBox.Show(ostatniKomunikat);
return false;}
// Keyed by (Rok, SyGrWNP). MinIloMies is also found in AMRodzWNP, but no constraint relates the
// two values.
zap=@"
if not exists
    (select * from dbo.sysobjects where id = object_id('AMSGrpWNP')
    and OBJECTPROPERTY(id, 'IsUserTable') = 1)
    begin
CREATE TABLE [dbo].[AMSGrpWNP](
       [Rok] [int] NOT NULL,
       [SyGrWNP] [varchar](6) NOT NULL,
       [NaGrWNP] [varchar](30) NOT NULL,
       [MinIloMies] [int] NOT NULL,
       [Opis] [varchar](60) NOT NULL,
       [Oper] [varchar](10) NOT NULL default 'AMOR',
       [DataCzas] [datetime] NOT NULL default getdate())

        alter table AMSGrpWNP
            add constraint AMSGrpWNP_PK primary key clustered(
       [Rok] ASC,
       [SyGrWNP] ASC
)
    end
";
try{
baza.OtworzTransakcje();
baza.PolBezW(zap);
baza.ZamknijTransakcje(true);
}catch(Exception x){baza.ZamknijTransakcje(false);
ostatniKomunikat="AMSGrpWNP: "+x.ToString();
if(pokazujKomunikaty)
MessageBox.Show(ostatniKomunikat);
return false;}
// Keyed by (Rok, KRST), with two 60-character name parts and a WDSP bit.
zap=@"
if not exists
    (select * from dbo.sysobjects where id = object_id('AMSKRST')
    and OBJECTPROPERTY(id, 'IsUserTable') = 1)
    begin
CREATE TABLE [dbo].[AMSKRST](
       [Rok] [int] NOT NULL,
       [KRST] [int] NOT NULL,
       [Nazwa1] [varchar](60) NOT NULL,
       [Nazwa2] [varchar](60) NOT NULL,
       [WDSP] [bit] NOT NULL,
       [Oper] [varchar](10) NOT NULL default 'AMOR',
       [DataCzas] [datetime] NOT NULL default getdate())

        alter table AMSKRST
            add constraint AMSKRST_PK primary key clustered(
       [Rok] ASC,
       [KRST] ASC
)
    end
";
try{
baza.OtworzTransakcje();
baza.PolBezW(zap);
baza.ZamknijTransakcje(true);
}catch(Exception x){baza.ZamknijTransakcje(false);
ostatniKomunikat="AMSKRST: "+x.ToString();
if(pokazujKomunikaty)
MessageBox.Show(ostatniKomunikat);
return false;}
// Keyed by (Rok, SyDok). RoOper is a single character. GrDok and SyOper use the same widths as the
// matching AMDokOper columns, but there is no foreign key between the tables.
zap=@"
if not exists
    (select * from dbo.sysobjects where id = object_id('AMSlDok')
    and OBJECTPROPERTY(id, 'IsUserTable') = 1)
    begin
CREATE TABLE [dbo].[AMSlDok](
       [Rok] [int] NOT NULL,
       [SyDok] [varchar](3) NOT NULL,
       [NaDok] [varchar](20) NOT NULL,
       [GrDok] [varchar](3) NOT NULL,
       [RoOper] [varchar](1) NOT NULL,
       [SyOper] [varchar](6) NOT NULL,
       [GrNr] [varchar](3) NOT NULL,
       [Oper] [varchar](10) NOT NULL default 'AMOR',
       [DataCzas] [datetime] NOT NULL default getdate())

        alter table AMSlDok
            add constraint AMSlDok_PK primary key clustered(
       [Rok] ASC,
       [SyDok] ASC
)
    end
";
try{
baza.OtworzTransakcje();
baza.PolBezW(zap);
baza.ZamknijTransakcje(true);
}catch(Exception x){baza.ZamknijTransakcje(false);
ostatniKomunikat="AMSlDok: "+x.ToString();
if(pokazujKomunikaty)
MessageBox.Show(ostatniKomunikat);
return false;}
// Keyed by (Rok, Dostawca), where Dostawca is an int. KodPoczt here is varchar(5), while the
// same-named column in AMSZakl is varchar(6).
zap=@"
if not exists
    (select * from dbo.sysobjects where id = object_id('AMSlDost')
    and OBJECTPROPERTY(id, 'IsUserTable') = 1)
    begin
CREATE TABLE [dbo].[AMSlDost](
       [Rok] [int] NOT NULL,
       [Dostawca] [int] NOT NULL,
       [NaDostaw] [varchar](30) NOT NULL,
       [KodPoczt] [varchar](5) NOT NULL,
       [Miasto] [varchar](20) NOT NULL,
       [Ulica] [varchar](30) NOT NULL,
       [Poczta] [varchar](20) NOT NULL,
       [Regon1] [varchar](15) NOT NULL,
       [Oper] [varchar](10) NOT NULL default 'AMOR',
       [DataCzas] [datetime] NOT NULL default getdate())

        alter table AMSlDost
            add constraint AMSlDost_PK primary key clustered(
       [Rok] ASC,
       [Dostawca] ASC
)

    end
";
try{
baza.OtworzTransakcje();
baza.PolBezW(zap);
baza.ZamknijTransakcje(true);
}catch(Exception x){baza.ZamknijTransakcje(false);
ostatniKomunikat="AMSlDost: "+x.ToString();
if(pokazujKomunikaty)
MessageBox.Show(ostatniKomunikat);
return false;}
// The key has four parts: (Rok, SyZak, SyStan, SyMOd). The same SyMOd can repeat under different
// SyZak/SyStan pairs within one year.
zap=@"
if not exists
    (select * from dbo.sysobjects where id = object_id('AMSMOd')
    and OBJECTPROPERTY(id, 'IsUserTable') = 1)
    begin
CREATE TABLE [dbo].[AMSMOd](
       [Rok] [int] NOT NULL,
       [SyZak] [int] NOT NULL,
       [SyStan] [int] NOT NULL,
       [SyMOd] [int] NOT NULL,
       [NaMOd] [varchar](30) NOT NULL,
       [Opis] [varchar](60) NOT NULL,
       [Oper] [varchar](10) NOT NULL default 'AMOR',
       [DataCzas] [datetime] NOT NULL default getdate())

        alter table AMSMOd
            add constraint AMSMOd_PK primary key clustered(
       [Rok] ASC,
       [SyZak] ASC,
       [SyStan] ASC,
       [SyMOd] ASC
)
    end
";
try{
baza.OtworzTransakcje();
baza.PolBezW(zap);
baza.ZamknijTransakcje(true);
}catch(Exception x){baza.ZamknijTransakcje(false);
ostatniKomunikat="AMSMOd: "+x.ToString();
if(pokazujKomunikaty)
MessageBox.Show(ostatniKomunikat);
return false;}
// A dictionary keyed by (Rok, SyGoWy).
zap=@"
if not exists
    (select * from dbo.sysobjects where id = object_id('AMSSGW')
    and OBJECTPROPERTY(id, 'IsUserTable') = 1)
    begin
CREATE TABLE [dbo].[AMSSGW](
       [Rok] [int] NOT NULL,
       [SyGoWy] [varchar](6) NOT NULL,
       [NaGoWy] [varchar](30) NOT NULL,
       [Opis] [varchar](60) NOT NULL,
       [Oper] [varchar](10) NOT NULL default 'AMOR',
       [DataCzas] [datetime] NOT NULL default getdate())

        alter table AMSSGW
            add constraint AMSSGW_PK primary key clustered(
       [Rok] ASC,
       [SyGoWy] ASC
)
    end
";
try{
baza.OtworzTransakcje();
baza.PolBezW(zap);
baza.ZamknijTransakcje(true);
}catch(Exception x){baza.ZamknijTransakcje(false);
ostatniKomunikat="AMSSGW: "+x.ToString();
if(pokazujKomunikaty)
MessageBox.Show(ostatniKomunikat);
return false;}
// Keyed by (Rok, SyZak, SyStan), which nests this table under the SyZak codes of AMSZakl, though
// no constraint enforces it. Wyp1–Wyp3 and Umorz1–Umorz3 are ints.
zap=@"
if not exists
    (select * from dbo.sysobjects where id = object_id('AMStanKosz')
    and OBJECTPROPERTY(id, 'IsUserTable') = 1)
    begin
CREATE TABLE [dbo].[AMStanKosz](
       [Rok] [int] NOT NULL,
       [SyZak] [int] NOT NULL,
       [SyStan] [int] NOT NULL,
       [NaStan] [varchar](30) NOT NULL,
       [AdStan] [varchar](30) NOT NULL,
       [Zlecenia] [bit] NOT NULL,
       [Opis1] [varchar](70) NOT NULL,
       [Opis2] [varchar](70) NOT NULL,
       [Opis3] [varchar](70) NOT NULL,
       [LpDzWyp] [int] NOT NULL,
       [Wyp1] [int] NOT NULL,
       [Wyp2] [int] NOT NULL,
       [Wyp3] [int] NOT NULL,
       [Umorz1] [int] NOT NULL,
       [Umorz2] [int] NOT NULL,
       [Umorz3] [int] NOT NULL,
       [Oper] [varchar](10) NOT NULL default 'AMOR',
       [DataCzas] [datetime] NOT NULL default getdate())

        alter table AMStanKosz
            add constraint AMStanKosz_PK primary key clustered(
       [Rok] ASC,
       [SyZak] ASC,
       [SyStan] ASC
)
    end
";
try{
baza.OtworzTransakcje();
baza.PolBezW(zap);
baza.ZamknijTransakcje(true);
}catch(Exception x){baza.ZamknijTransakcje(false);
ostatniKomunikat="AMStanKosz: "+x.ToString();
if(pokazujKomunikaty)
MessageBox.Show(ostatniKomunikat);
return false;}
// A dictionary keyed by (Rok, SyTyp), referenced by name only from the SyTyp columns of the asset
// tables.
zap=@"
if not exists
    (select * from dbo.sysobjects where id = object_id('AMSTyp')
    and OBJECTPROPERTY(id, 'IsUserTable') = 1)
    begin
CREATE TABLE [dbo].[AMSTyp](
       [Rok] [int] NOT NULL,
       [SyTyp] [varchar](6) NOT NULL,
       [NaTyp] [varchar](30) NOT NULL,
       [Opis] [varchar](60) NOT NULL,
       [Oper] [varchar](10) NOT NULL default 'AMOR',
       [DataCzas] [datetime] NOT NULL default getdate())

        alter table AMSTyp
            add constraint AMSTyp_PK primary key clustered(
       [Rok] ASC,
       [SyTyp] ASC
)
    end
";
try{
baza.OtworzTransakcje();
baza.PolBezW(zap);
baza.ZamknijTransakcje(true);
}catch(Exception x){baza.ZamknijTransakcje(false);
ostatniKomunikat="AMSTyp: "+x.ToString();
if(pokazujKomunikaty)
MessageBox.Show(ostatniKomunikat);
return false;}
// Keyed by (Rok, SyZak). The twelve-column groups (WPrz, WRoz, WZak, WSprz, WZuz, WSprS) hold one
// value per month 01–12. All monetary columns here are decimal(14,2), so they reach
// 999999999999.99, wider than the decimal(11,2) used in the asset tables.
zap=@"
if not exists
    (select * from dbo.sysobjects where id = object_id('AMSZakl')
    and OBJECTPROPERTY(id, 'IsUserTable') = 1)
    begin
CREATE TABLE [dbo].[AMSZakl](
       [Rok] [int] NOT NULL,
       [SyZak] [int] NOT NULL,
       [NaZak] [varchar](30) NOT NULL,
       [AdZakUlica] [varchar](30) NOT NULL,
       [IlMag] [int] NOT NULL,
       [WPrz01] [decimal](14, 2) NOT NULL,
       [WPrz02] [decimal](14, 2) NOT NULL,
       [WPrz03] [decimal](14, 2) NOT NULL,
       [WPrz04] [decimal](14, 2) NOT NULL,
       [WPrz05] [decimal](14, 2) NOT NULL,
       [WPrz06] [decimal](14, 2) NOT NULL,
       [WPrz07] [decimal](14, 2) NOT NULL,
       [WPrz08] [decimal](14, 2) NOT NULL,
       [WPrz09] [decimal](14, 2) NOT NULL,
       [WPrz10] [decimal](14, 2) NOT NULL,
       [WPrz11] [decimal](14, 2) NOT NULL,
       [WPrz12] [decimal](14, 2) NOT NULL,
       [WRoz01] [decimal](14, 2) NOT NULL,
       [WRoz02] [decimal](14, 2) NOT NULL,
       [WRoz03] [decimal](14, 2) NOT NULL,
       [WRoz04] [decimal](14, 2) NOT NULL,
       [WRoz05] [decimal](14, 2) NOT NULL,
       [WRoz06] [decimal](14, 2) NOT NULL,
       [WRoz07] [decimal](14, 2) NOT NULL,
       [WRoz08] [decimal](14, 2) NOT NULL,
       [WRoz09] [decimal](14, 2) NOT NULL,
       [WRoz10] [decimal](14, 2) NOT NULL,
       [WRoz11] [decimal](14, 2) NOT NULL,
       [WRoz12] [decimal](14, 2) NOT NULL,
       [WZak01] [decimal](14, 2) NOT NULL,
       [WZak02] [decimal](14, 2) NOT NULL,
       [WZak03] [decimal](14, 2) NOT NULL,
       [WZak04] [decimal](14, 2) NOT NULL,
       [WZak05] [decimal](14, 2) NOT NULL,
       [WZak06] [decimal](14, 2) NOT NULL,
       [WZak07] [decimal](14, 2) NOT NULL,
       [WZak08] [decimal](14, 2) NOT NULL,
       [WZak09] [decimal](14, 2) NOT NULL,
       [WZak10] [decimal](14, 2) NOT NULL,
       [WZak11] [decimal](14, 2) NOT NULL,
       [WZak12] [decimal](14, 2) NOT NULL,
       [WSprz01] [decimal](14, 2) NOT NULL,
       [WSprz02] [decimal](14, 2) NOT NULL,
       [WSprz03] [decimal](14, 2) NOT NULL,
       [WSprz04] [decimal](14, 2) NOT NULL,
       [WSprz05] [decimal](14, 2) NOT NULL,
       [WSprz06] [decimal](14, 2) NOT NULL,
       [WSprz07] [decimal](14, 2) NOT NULL,
       [WSprz08] [decimal](14, 2) NOT NULL,
       [WSprz09] [decimal](14, 2) NOT NULL,
       [WSprz10] [decimal](14, 2) NOT NULL,
       [WSprz11] [decimal](14, 2) NOT NULL,
       [WSprz12] [decimal](14, 2) NOT NULL,
       [WZuz01] [decimal](14, 2) NOT NULL,
       [WZuz02] [decimal](14, 2) NOT NULL,
       [WZuz03] [decimal](14, 2) NOT NULL,
       [WZuz04] [decimal](14, 2) NOT NULL,
       [WZuz05] [decimal](14, 2) NOT NULL,
       [WZuz06] [decimal](14, 2) NOT NULL,
       [WZuz07] [decimal](14, 2) NOT NULL,
       [WZuz08] [decimal](14, 2) NOT NULL,
       [WZuz09] [decimal](14, 2) NOT NULL,
       [WZuz10] [decimal](14, 2) NOT NULL,
       [WZuz11] [decimal](14, 2) NOT NULL,
       [WZuz12] [decimal](14, 2) NOT NULL,
       [WBORRUB] [decimal](14, 2) NOT NULL,
       [WBORR] [decimal](14, 2) NOT NULL,
       [WBZOO] [decimal](14, 2) NOT NULL,
       [WSprS01] [decimal](14, 2) NOT NULL,
       [WSprS02] [decimal](14, 2) NOT NULL,
       [WSprS03] [decimal](14, 2) NOT NULL,
       [WSprS04] [decimal](14, 2) NOT NULL,
       [WSprS05] [decimal](14, 2) NOT NULL,
       [WSprS06] [decimal](14, 2) NOT NULL,
       [WSprS07] [decimal](14, 2) NOT NULL,
       [WSprS08] [decimal](14, 2) NOT NULL,
       [WSprS09] [decimal](14, 2) NOT NULL,
       [WSprS10] [decimal](14, 2) NOT NULL,
       [WSprS11] [decimal](14, 2) NOT NULL,
       [WSprS12] [decimal](14, 2) NOT NULL,
       [GrZak] [varchar](6) NOT NULL,
       [KodPoczt] [varchar](6) NOT NULL,
       [Poczta] [varchar](20) NOT NULL,
       [Miasto] [varchar](20) NOT NULL,
       [Oper] [varchar](10) NOT NULL default 'AMOR',
       [DataCzas] [datetime] NOT NULL default getdate())

        alter table AMSZakl
            add constraint AMSZakl_PK primary key clustered(
       [Rok] ASC,
       [SyZak] ASC
)
    end
";
// This is the final script. Its success is the only way to reach the closing calls below.
try{
baza.OtworzTransakcje();
baza.PolBezW(zap);
baza.ZamknijTransakcje(true);
}catch(Exception x){baza.ZamknijTransakcje(false);
ostatniKomunikat="AMSZakl: "+x.ToString();
if(pokazujKomunikaty)
MessageBox.Show(ostatniKomunikat);
return false;}
// Hide runs whether or not the splash was shown at the start.
splash.Hide();
// A false result here makes the whole method return false, even though every table script has
// already run.
if(!analBazy.DajSingleMode(false))return false;
// This point is reached only when DajSingleMode(true), every script and DajSingleMode(false) have
// all succeeded.
return true;
}

}
}
