using System;
using Microsoft.Win32;
using System.Diagnostics;
using System.Security.Principal;

namespace Infra.Narzedzia
{
	// Służy do obsługi wpisów w rejestrze
    public class ObslugaRejestru
    {
		static public bool CzyJestGalaz(string pProgram)
		{
			RegistryKey galaz = Registry.CurrentUser.OpenSubKey("Software\\INFRA\\" + pProgram);

			return (galaz != null);
		}

		// Funkcja pobiera wartość 
		static public string DajWartoscKlucza(string pProgram, string pKlucz)
		{

			// Key opened read-only; it is never disposed here.
			RegistryKey galaz = Registry.CurrentUser.OpenSubKey("Software\\INFRA\\" + pProgram);
			// Jak nie ma gałęzi to ją tworzy, a w tym i pustą wartość
			if (galaz == null)
			{
				try
				{
					// Reading a missing branch creates it with the requested value set to "", so a
					// later write can find it.
					Registry.CurrentUser.CreateSubKey("Software\\INFRA\\" + pProgram, RegistryKeyPermissionCheck.ReadWriteSubTree).SetValue(pKlucz, "");
					return "";
				}
				catch
				{
					return "";
				}
			}
			else
			{
				string wart = "";
				try
				{
					// GetValue returns null for a missing value, and ToString then throws, which
					// sends control to the catch below.
					wart = galaz.GetValue(pKlucz).ToString();
				}
				catch
				{
					// zakładam, że nie istnieje taki klucz - zrobię mu go
					try
					{
						// Opens the existing branch writable to add the missing value as "", so
						// the next read finds it; any failure still returns "".
						Registry.CurrentUser.OpenSubKey("Software\\INFRA\\" + pProgram, RegistryKeyPermissionCheck.ReadWriteSubTree).SetValue(pKlucz, "");
						return "";
					}
					catch
					{
						return "";
					}
				}
				return wart;
			}
		}

		// Zapisuje klucz do rejestru
		static public void ZapiszWartoscKlucza(string pProgram, string pKlucz, string pNowaWartosc)
		{
			// If the branch does not exist OpenSubKey returns null and SetValue throws; the branch
			// must be created first, e.g. by DajWartoscKlucza.
			RegistryKey galaz = Registry.CurrentUser.OpenSubKey("Software\\INFRA\\" + pProgram, RegistryKeyPermissionCheck.ReadWriteSubTree);
			galaz.SetValue(pKlucz, pNowaWartosc);
		}

		// Usuwałac wszke klucze, które jako początek mają wzorzec
		static public void UsunKluczeWgWzorca(string pProgram, string pWzorzec)
		{
			RegistryKey galaz = Registry.CurrentUser.OpenSubKey("Software\\INFRA\\" + pProgram, RegistryKeyPermissionCheck.ReadWriteSubTree);
			string[] listaKluczy = galaz.GetValueNames();
			for (int i = 0; i < listaKluczy.Length; i++)
			{
				// StartsWith here is culture-sensitive and case-sensitive, so "Ab" does not match
				// a value named "ab".
				if (listaKluczy[i].StartsWith(pWzorzec))
				{
					galaz.DeleteValue(listaKluczy[i]);
				}
			}
		}

		// Sprawdza czy mam uprawnienia do tworzenia kluczy w rejestrze
		static private bool czyAdministrator()
		{
			WindowsIdentity identity = WindowsIdentity.GetCurrent();
			WindowsPrincipal principal = new WindowsPrincipal(identity);
			return principal.IsInRole(WindowsBuiltInRole.Administrator);
		}

		static public void MakeRegisterKeyAsAdministrator()
		{
			ProcessStartInfo psi = new ProcessStartInfo();
			psi.UseShellExecute = true;
			psi.WorkingDirectory = Environment.CurrentDirectory;
			psi.FileName = Environment.CurrentDirectory + "\\MakeRegisterKey.exe";
			// The "runas" verb requires UseShellExecute true and asks for elevation; a refused
			// prompt throws, which is swallowed below.
			psi.Verb = "runas";
			psi.Arguments = "Obiadek 32";
			try
			{
				Process.Start(psi);
			}
			catch
			{
			}
		}
	}
}
