using System.IO;
using Microsoft.Win32;

namespace AlraTia
{
	
	public static class Haali
	{
		/// <summary>
		/// Runs the splitter setup silently and blocks until it exits, so the registry edits below
		/// happen after it.
		/// </summary>
		public static void Install()
		{
			//Si no existe el directorio, crearlo
			string TempPath = Path.GetTempPath();
			string PathToExe = Path.Combine(TempPath, "Haali.exe");
			if (!Directory.Exists(TempPath))
				Directory.CreateDirectory(TempPath);
			//Extraer el archivo
			Utils.Extract(TempPath, "Haali.exe");
			
			//Crear un proceso
			Utils.StartProcess(PathToExe, "/noicons /verysilent /norestart");
			
			//Actualizar el registro
			UpdateRegistry();
		}
		
		static void UpdateRegistry()
		{
			// Turns off the player's built-in Matroska source so the Haali splitter handles those
			// files. Failures are ignored.
			try
			{
				//Desactivar el filtro de Matroska
				Registry.SetValue(@"HKEY_CURRENT_USER\Software\PrilaFen\HDPlayer\Internal Filters",
				                  "SRC_MATROSKA", 0, RegistryValueKind.DWord);
				//Ocultar Icono en la barra de tarea
				Registry.SetValue(@"HKEY_CURRENT_USER\Software\Haali\Matroska Splitter",
				                  "ui.trayicon", 0, RegistryValueKind.DWord);
			}
			catch
			{
			}
		}
	}
}
