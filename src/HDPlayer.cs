/*
 * Installs the player in a fixed order. Install first removes an older install and its
 * registrations, then extracts hdplayer.exe and wipes the player's per-user settings key. It then
 * runs the executable with a file-association switch, waits for it to exit, and calls
 * UpdateRegistry to write shader, subtitle-buffer, filter and subtitle-style settings. That order
 * matters because UpdateRegistry writes into the settings key Install has just cleared, and the
 * shader value it edits is read only after the executable has run. Most registry and file failures
 * are swallowed, so installation goes on with whatever succeeded.
 */
using System;
using System.Linq;
using AlraTia.Properties;
using Microsoft.Win32;
using System.IO;

namespace AlraTia
{
	internal static class HDPlayer
	{
		/// <summary>
		/// Full registry paths in the form Registry.GetValue and Registry.SetValue expect, with the
		/// hive name as prefix.
		/// </summary>
		const string MPC_Key = @"HKEY_CURRENT_USER\Software\PrilaFen\HDPlayer";
		const string MPC_Settings = @"HKEY_CURRENT_USER\Software\PrilaFen\HDPlayer\Settings";
		const string MPC_Shaders = @"HKEY_CURRENT_USER\Software\PrilaFen\HDPlayer\Shaders";
		
		/// <summary>
		/// Removes an earlier install under Program Files: its shortcuts, file registrations, pins,
		/// the decoder filter registration, the folder itself, and an old per-user registry tree.
		/// When the folder is absent only the registry step runs.
		/// </summary>
		static void UninstallV1()
		{
			var V1Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "MPC-HD");
			
			if (Directory.Exists(V1Folder))
			{
				var hdplayerExe = Path.Combine(V1Folder, "mpc-hd.exe");
				
				// File.Delete does nothing for a missing file; any other failure is swallowed and
				// skips the shortcut deletions after it.
				try
				{
					File.Delete(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu), "Programs"),
					                         "Media Player Classic.lnk"));
					File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
					                         "Media Player Classic.lnk"));
					File.Delete(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
					                                      @"Microsoft\Internet Explorer\Quick Launch"),
					                         "Media Player Classic.lnk"));
				}
				catch {}
				
				if (File.Exists(hdplayerExe))
				{
					// The old executable runs with /unregall, and the unpin calls follow, while
					// the file still exists; the recursive folder delete below removes it.
					Utils.StartProcess(hdplayerExe, "/unregall");
					
					Utils.UnPinFromStartMenu(hdplayerExe);
					Utils.UnPinFromTaskBar(hdplayerExe);
				}
				
				var BassFolder = Path.Combine(V1Folder, "Bass");
				if (File.Exists(Path.Combine(BassFolder, "DCBassSource.ax")))
				{
					var args = "/s /u " + "\"" + Path.Combine(BassFolder, "DCBassSource.ax") + "\"";
					Utils.StartProcess("regsvr32.exe", args);
				}
				
				// Unlike the steps above, this is not inside a try, so a failure here propagates
				// out of Install before anything new is extracted.
				Directory.Delete(V1Folder, true);
			}
			
			try
			{
				// Opens the key with write access and deletes one subtree beneath it; a missing
				// key is skipped, and a missing subtree throws and is ignored.
				using (var GabestRegkey = Registry.CurrentUser.OpenSubKey(@"Software\Gabest", true))
					if (GabestRegkey != null)
						GabestRegkey.DeleteSubKeyTree("Media Player Classic - PrilaFen");
			}
			catch {}	
		}
		
		/// <summary>
		/// AssociationArgs picks one switch for the executable: both defaults give /regall, video
		/// alone /regvid, audio alone /regaud, and neither gives /close.
		/// </summary>
		public static void Install(string Folder, bool IsDefaultVideo, bool IsDefaultAudio, bool PS3, bool Bass)
		{
			UninstallV1(); //eliminar primero version 1.*
			
			var hdplayerExe = Path.Combine(Folder, "hdplayer.exe");
			
			//Crear el directorio de instalacion si no existe
			if(!Directory.Exists(Folder))
				Directory.CreateDirectory(Folder);
			
			//Extraer hdplayer.exe
			Utils.Extract(Folder, "hdplayer.exe");
			
			//Proceso de extraccion sin mensajes
			string AssociationArgs = IsDefaultAudio && IsDefaultVideo ? "/regall" : //Todo
				                     IsDefaultVideo ? "/regvid" : //Video
				                     IsDefaultAudio ? "/regaud" : //Audio
				                     "/close"; //Ninguno
			
			//Eliminar toda la configuración actual del reproductor
			RegistryKey RegistryPrilaFen = Registry.CurrentUser.OpenSubKey("Software\\PrilaFen", true);
			
			// Deleting the HDPlayer subtree before the executable runs means UpdateRegistry later
			// writes onto freshly created settings; a missing subtree throws and is ignored.
			if (RegistryPrilaFen != null)
			{
				try
				{
					RegistryPrilaFen.DeleteSubKeyTree("HDPlayer");
				}
				catch	{}
				RegistryPrilaFen.Close();
			}
			
			//Iniciar proceso
			Utils.StartProcess(hdplayerExe, AssociationArgs);
			
			//Actualizar Registro
			UpdateRegistry(hdplayerExe, IsDefaultVideo, IsDefaultAudio, PS3, Bass);
		}
		
		/// <summary>
		/// Extension association runs only when at least one default was chosen, and it sits
		/// outside the try below; AssociateExtensions catches its own failures.
		/// </summary>
		public static void UpdateRegistry(string hdplayerExe, bool IsDefaultVideo, bool IsDefaultAudio, bool PS3, bool Bass)
		{
			//Asociar extensiones si se selecciono la opción
			if (IsDefaultVideo || IsDefaultAudio)
				Utils.AssociateExtensions(hdplayerExe, IsDefaultVideo, IsDefaultAudio);
			
			// Any exception ends all remaining settings steps silently; values already written
			// stay.
			try
			{
				//Shader (ps_2_0/ps_3_0)
				string shr;
				if (PS3)
				{
					// Edits shader slot "0" in place, swapping the |ps_2_0| token for |ps_3_0|; if
					// the value is absent, nothing is written.
					shr = (string)Registry.GetValue(MPC_Shaders, "0", null);
					if (shr != null)
						Registry.SetValue(MPC_Shaders, "0", shr.Replace("|ps_2_0|", "|ps_3_0|"));
				}
				
				//SubPicture
				var screen = new Screen();
				// 2 is treated as the default and is never written. Example: four cores, PS3 and a
				// screen 1920 wide give 9; one core without PS3 stays at 2.
				int SPMaxRes = 2;
				
				if (Environment.ProcessorCount >= 2)
					SPMaxRes = 1; //1024x512
				
				if (PS3 && screen.Width >= 1280)
					SPMaxRes = 9; //1920x800
				
				if (SPMaxRes != 2)
					Registry.SetValue(MPC_Settings, "SPCMaxRes", SPMaxRes, RegistryValueKind.DWord);
				
				//Compatibilidad Windows Seven
				if (Environment.OSVersion.Version.Major >= 6)
				{
					//Desactivar el filtro de Reproducción de CD
					Registry.SetValue(@"HKEY_CURRENT_USER\Software\PrilaFen\HDPlayer\Internal Filters",
					                  "SRC_CDDA", 0, RegistryValueKind.DWord);
				}
				
				//Formula de altura*0.020444444444444445 no funciona para subtitulos de baja resolución
				int BestHeight = Math.Min(screen.Height, (screen.Width*9)/16);
				// Example: a 1920x1200 screen gives 1920*9/16 = 1080 with integer division,
				// min(1200, 1080) = 1080, and 0.0259259...*1080 rounds to 28.
				int size = (int)Math.Round(0.025925925925925925*BestHeight, 0);
				
				// The two branches differ only in the font name; the size goes into the style
				// string as, for example, 28.000000.
				if (Utils.FontInstalled("Calibri"))
				{
					Registry.SetValue(MPC_Settings, "SPDefaultStyle",
					                  "10;10;10;10;2;0;2.000000;2.000000;1.000000;1.000000;0xffffff;0x00ffff;0x000000;0x000000;0x00;0x00;0x00;0x80;1;"+
					                  "Calibri;"+size+".000000;100.000000;100.000000;0.000000;700;0;0;0;0;0.000000;0.000000;0.000000;0.000000;1");
				}
				else
				{
					Registry.SetValue(MPC_Settings, "SPDefaultStyle",
					                  "10;10;10;10;2;0;2.000000;2.000000;1.000000;1.000000;0xffffff;0x00ffff;0x000000;0x000000;0x00;0x00;0x00;0x80;1;"+
					                  "Arial;"+size+".000000;100.000000;100.000000;0.000000;700;0;0;0;0;0.000000;0.000000;0.000000;0.000000;1");
				}
			}
			catch
			{
			}
		}
	}
}
