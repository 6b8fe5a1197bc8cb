/*
 * Helpers shared by the installer classes: copying embedded resources to disk, running processes
 * synchronously or elevated, writing media-player registration and Autoplay handlers, testing
 * fonts, CPU and graphics capability, and invoking Explorer pin and unpin verbs. The methods keep
 * no state of their own and can be called in any order. Many wrap their work in try blocks that
 * discard exceptions, so callers get no signal of partial failure. StartProcess blocks until the
 * child exits, which lets callers order steps that depend on what the child writes to files or the
 * registry.
 */
using System;
using System.Security.Principal;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows;
using System.IO;
using Microsoft.Win32;
using System.Linq;
using AlraTia.Shell32;
using System.Windows.Resources;
using System.Windows.Media;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace AlraTia
{
	internal static class Utils
	{
		/// <summary>
		/// The "runas" verb asks Windows to start the program elevated; a Win32Exception, which
		/// Process.Start raises when the elevation prompt is declined, is swallowed, so the caller
		/// continues without knowing whether the program started.
		/// </summary>
		public static void RunAsAdmin(string FileName, string Args)
		{
			var runasadmin = new ProcessStartInfo();
			
			runasadmin.Verb = "runas";
			runasadmin.FileName = FileName;
			runasadmin.Arguments = Args;
			
			try
			{
				Process.Start(runasadmin);
			}
			catch (Win32Exception)
			{
			}
		}
		
		/// <summary>
		/// Copies the embedded resource Res/&lt;Name&gt; from this assembly's pack URI to
		/// &lt;Folder&gt;\&lt;Name&gt;, overwriting any existing file. The whole resource is
		/// buffered in memory before the target is touched, so the old file is deleted only after
		/// the resource has been read.
		/// </summary>
		public static void Extract(string Folder, string Name)
		{
			FileInfo info = new FileInfo(Folder);
			if (!info.Exists)
				Directory.CreateDirectory(Folder);
			
			var r = Application.GetResourceStream(new Uri(String.Format("pack://application:,,,/AlraTia;component/Res/{0}", Name)));
			
			using (r.Stream)
			using (MemoryStream ms = new MemoryStream())
			{
				//Cuantiquiera que sea el formato la libreria no soporta asegurarse de su carga
				int read;
				// The copy reads in 8192-byte chunks until Read returns 0 at the end of the
				// resource.
				byte[] buffer = new byte[8192];
				while((read = r.Stream.Read(buffer, 0, buffer.Length)) > 0)
				{
					ms.Write(buffer, 0, read);
				}

				string Archive = Path.Combine(Folder, Name);
				if (File.Exists(Archive))
					File.Delete(Archive);
				File.WriteAllBytes(Archive, ms.ToArray());
			}

		}
		
		/// <summary>
		/// Same as the two-argument overload, but it reads Res/&lt;ResPath&gt;/&lt;Name&gt;, for
		/// example Res/Bass/bass.dll, and still writes to &lt;Folder&gt;\&lt;Name&gt; without the
		/// ResPath level.
		/// </summary>
		public static void Extract(string Folder, string ResPath, string Name)
		{
			FileInfo info = new FileInfo(Folder);
			if (!info.Exists)
				Directory.CreateDirectory(Folder);
			
			var r = Application.GetResourceStream(new Uri(String.Format("pack://application:,,,/AlraTia;component/Res/{0}/{1}", ResPath, Name)));
			
			using (r.Stream)
			using (MemoryStream ms = new MemoryStream())
			{
				//Cuantiquiera que sea el formato la libreria no soporta asegurarse de su carga
				int read;
				byte[] buffer = new byte[8192];
				while((read = r.Stream.Read(buffer, 0, buffer.Length)) > 0)
				{
					ms.Write(buffer, 0, read);
				}

				string Archive = Path.Combine(Folder, Name);
				if (File.Exists(Archive))
					File.Delete(Archive);
				File.WriteAllBytes(Archive, ms.ToArray());
			}

		}
		
		//Sobreescribir comandos de Windows
		public static void AssociateExtensions(string Path, bool AutorunVideo, bool AutorunAudio)
		{
			// StartsWith here is case-sensitive, so only ProgID names beginning with lowercase
			// "hdplayer." match; a key such as HDPlayer.Autorun does not.
			Func<string, bool> IsHDPlayerExtension = K => K.StartsWith("hdplayer.");
			
			//XP == MAYOR NUMERO 5
			bool XP = Environment.OSVersion.Version.Major < 6;
			
			#region Registro
			
			//Registered Applications "HKLM\Software\Clients\Media\Application Name\Capabilities"
			try
			{
				// CreateSubKey opens the Capabilities key, or creates it on a first install.
				using (RegistryKey sk = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Clients\\Media\\HDPlayer\\Capabilities"))
				{
					// These values give the description, the icon as a quoted path with icon index
					// 0, and the display name; the RegisteredApplications entry below points at
					// this Capabilities key.
					sk.SetValue("ApplicationDescription", "Reproductor creado por PrilaFen (www.hdplayer.example)");
					sk.SetValue("ApplicationIcon", String.Format("\"{0}\",0", Path));
					sk.SetValue("ApplicationName", "HDPlayer");
				}
				
				//Register application with Windows Vista's Default Programs List
				Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\RegisteredApplications", "HDPlayer", @"Software\Clients\Media\HDPlayer\Capabilities");
			}
			catch {}
			
			#region Autorun
			//Autorun?
			if (AutorunVideo)
			{
				// Each Autoplay event key gets a value naming a handler. Each handler key then
				// supplies the action text, the provider, the ProgID HDPlayer.Autorun and a verb,
				// and that ProgID's Shell\<verb>\Command key holds the command line. The whole
				// video group shares one try, so a failure skips the rest of it but not the audio
				// group.
				try
				{
					//Play files: Autorun
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\explorer\AutoplayHandlers\EventHandlers\PlayDVDMovieOnArrival", "HDPlayDVDMovieOnArrival", "");
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\explorer\AutoplayHandlers\EventHandlers\PlayVideoFilesOnArrival", "HDPlayVideoFilesOnArrival", "");
					
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\explorer\AutoplayHandlers\Handlers\HDPlayDVDMovieOnArrival", "Action", "Reproducir Pelicua en DVD");
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\explorer\AutoplayHandlers\Handlers\HDPlayDVDMovieOnArrival", "Provider", "HDPlayer");
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\explorer\AutoplayHandlers\Handlers\HDPlayDVDMovieOnArrival", "InvokeProgID", "HDPlayer.Autorun");
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\explorer\AutoplayHandlers\Handlers\HDPlayDVDMovieOnArrival", "InvokeVerb", "PlayDVDMovie");
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\explorer\AutoplayHandlers\Handlers\HDPlayDVDMovieOnArrival", "DefaultIcon", String.Format("{0},0", Path));
					
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\explorer\AutoplayHandlers\Handlers\HDPlayVideoFilesOnArrival", "Action", "Reproducir Video");
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\explorer\AutoplayHandlers\Handlers\HDPlayVideoFilesOnArrival", "Provider", "HDPlayer");
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\explorer\AutoplayHandlers\Handlers\HDPlayVideoFilesOnArrival", "InvokeProgID", "HDPlayer.Autorun");
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\explorer\AutoplayHandlers\Handlers\HDPlayVideoFilesOnArrival", "InvokeVerb", "PlayVideoFiles");
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\explorer\AutoplayHandlers\Handlers\HDPlayVideoFilesOnArrival", "DefaultIcon", String.Format("{0},0", Path));
					
					// %1 receives what Autoplay passes; the DVD verb adds /dvd, while the plain
					// video-files verb adds nothing.
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\HDPlayer.Autorun\Shell\PlayDVDMovie\Command", "", String.Format("\"{0}\" %1 /dvd", Path));
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\HDPlayer.Autorun\Shell\PlayVideoFiles\Command", "", String.Format("\"{0}\" %1", Path));
				}
				catch { }
			}
			
			// Mirrors the video group with the CD-audio and music-files events; the CD verb adds
			// /cd.
			if (AutorunAudio)
			{
				try
				{
					//Play files: Autorun
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\explorer\AutoplayHandlers\EventHandlers\PlayCDAudioOnArrival", "HDPlayCDAudioOnArrival", "");
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\explorer\AutoplayHandlers\EventHandlers\PlayMusicFilesOnArrival", "HDPlayMusicFilesOnArrival", "");
					
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\explorer\AutoplayHandlers\Handlers\HDPlayCDAudioOnArrival", "Action", "Reproducir CD de Audio");
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\explorer\AutoplayHandlers\Handlers\HDPlayCDAudioOnArrival", "Provider", "HDPlayer");
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\explorer\AutoplayHandlers\Handlers\HDPlayCDAudioOnArrival", "InvokeProgID", "HDPlayer.Autorun");
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\explorer\AutoplayHandlers\Handlers\HDPlayCDAudioOnArrival", "InvokeVerb", "PlayCDAudio");
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\explorer\AutoplayHandlers\Handlers\HDPlayCDAudioOnArrival", "DefaultIcon", String.Format("{0},0", Path));
					
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\explorer\AutoplayHandlers\Handlers\HDPlayMusicFilesOnArrival", "Action", "Reproducir Musica");
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\explorer\AutoplayHandlers\Handlers\HDPlayMusicFilesOnArrival", "Provider", "HDPlayer");
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\explorer\AutoplayHandlers\Handlers\HDPlayMusicFilesOnArrival", "InvokeProgID", "HDPlayer.Autorun");
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\explorer\AutoplayHandlers\Handlers\HDPlayMusicFilesOnArrival", "InvokeVerb", "PlayMusicFiles");
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\explorer\AutoplayHandlers\Handlers\HDPlayMusicFilesOnArrival", "DefaultIcon",String.Format("{0},0", Path));
					
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\HDPlayer.Autorun\Shell\PlayCDAudio\Command", "", String.Format("\"{0}\" %1 /cd", Path));
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\HDPlayer.Autorun\Shell\PlayMusicFiles\Command", "", String.Format("\"{0}\" %1", Path));
				}
				catch { }
			}
			
			#endregion
			
			#endregion
			
			#region Try Set Icons
			//Add icon associations
			foreach(var K in Registry.ClassesRoot.GetSubKeyNames().Where(IsHDPlayerExtension))
			{
				// Each matched ProgID has its own try, so one failing key doesn't stop the rest.
				try
				{
					Registry.SetValue(String.Format(@"HKEY_CLASSES_ROOT\{0}\DefaultIcon", K), "", String.Format("\"{0}\",0", Path));
				}
				catch { }
				
				// Drops the eight characters of "hdplayer" and keeps the dot: hdplayer.mkv gives
				// .mkv, the extension name used under FileExts.
				var Name = K.Substring(8);
				
				//no xp
				if (!XP)
				{
					// Only on Windows version 6 and later, the per-user UserChoice Progid for the
					// extension is set to this ProgID, the choice Explorer uses for that
					// extension.
					try
					{
						Registry.SetValue(String.Format(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\{0}\UserChoice", Name), "Progid", K);
					}
					catch {}
				}
			}
			#endregion
			
		}

		/// <summary>
		/// Starts Path with Args and blocks until the process exits; the exit code is ignored, and
		/// exceptions from Start, such as a missing file, propagate to the caller.
		/// </summary>
		public static void StartProcess(string Path, string Args)
		{
			using (var p = new Process())
			{
				p.StartInfo = new ProcessStartInfo(Path, Args);
				p.Start();
				//Esperar la finalizacion de este proceso para continuar el resto
				p.WaitForExit();
			}
		}
		
		/// <summary>
		/// Builds a WPF FontFamily from the name and compares its first reported family name with
		/// the requested one using exact, case-sensitive equality, so the result depends on the
		/// name WPF reports for that family.
		/// </summary>
		public static bool FontInstalled(string Name)
		{
			FontFamily ff = new FontFamily(Name);
			var Value = ff.FamilyNames.First().Value;
			
			//Por alguna razon arial y telegrafico tambien devuelven true
			return Value == Name;
		}
		
		public static bool HasSSE2()
		{
			// Returns the value CPU cached when its type was initialized.
			return CPU.SSE2;
		}
		
		/// <summary>
		/// Scans every adapter GUID under the Video control key, reads DriverDesc from its 0000
		/// subkey only, and returns true on the first description that matches a listed family or
		/// has a model number at or above a threshold. It returns false when nothing matches or any
		/// exception occurs, including when the Video key cannot be opened.
		/// </summary>
		public static bool HasPS3()
		{
			try
			{
				var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Video", false);
				var GUID = key.GetSubKeyNames();
				key.Close();
				
				for(int i = 0; i < GUID.Length; i++)
				{
					var Description = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Video\"+GUID[i]+@"\0000", "DriverDesc", null);
					if (Description != null)
					{
						//Radeon HD
						if (Regex.IsMatch(Description, "Radeon HD", RegexOptions.IgnoreCase))
							return true;
						
						//GeForce G
						if (Regex.IsMatch(Description, "GeForce G", RegexOptions.IgnoreCase))
							return true;
						
						//Intel GMA 2
						if (Regex.IsMatch(Description, "Intel.*?G965", RegexOptions.IgnoreCase))
							return true;
						
						//intel gma hd
						if (Regex.IsMatch(Description, "Intel.*?GMA HD", RegexOptions.IgnoreCase))
							return true;
						
						if (Regex.IsMatch(Description, "Mirage.*?4", RegexOptions.IgnoreCase))
							return true;
						
						Match m;
						// Threshold examples: Radeon X1600 parses 1600, which is at least 1300,
						// and passes; Radeon X850 has only three digits and misses the pattern.
						// GeForce needs more than 6000, so 6000 fails and 6600 passes.
						if ((m = Regex.Match(Description, "Radeon X(\\d{4})", RegexOptions.IgnoreCase)).Success && int.Parse(m.Groups[1].Value) >= 1300)
							return true;
						if ((m = Regex.Match(Description, "GeForce (\\d{4})", RegexOptions.IgnoreCase)).Success && int.Parse(m.Groups[1].Value) > 6000)
							return true;
						// \d{3} takes the first three digits of a longer number: Intel GMA 950
						// gives 950 and passes, while GMA 3150 gives 315 and fails. GMA X needs
						// four digits at 3000 or more, and Chrome needs 400 or more.
						if ((m = Regex.Match(Description, "Intel GMA (\\d{3})", RegexOptions.IgnoreCase)).Success && int.Parse(m.Groups[1].Value) >= 500)
							return true;
						if ((m = Regex.Match(Description, "Intel GMA X(\\d{4})", RegexOptions.IgnoreCase)).Success && int.Parse(m.Groups[1].Value) >= 3000)
							return true;
						if ((m = Regex.Match(Description, "Chrome (\\d{3})", RegexOptions.IgnoreCase)).Success && int.Parse(m.Groups[1].Value) >= 400)
							return true;
					}
				}
			}
			catch {}			
			return false;
		}
		
		/// <summary>
		/// Uses the Shell COM object to get the file's FolderItem, then runs the first verb whose
		/// display name, lowercased and stripped of &amp; accelerator markers, equals the English
		/// or Spanish pin text; with other interface languages no verb matches and nothing happens.
		/// </summary>
		public static void PinToTaskBar(string filePath)
		{
			Shell32.Shell shell = new ShellClass();
			string dir = Path.GetDirectoryName(filePath);
			string file = Path.GetFileName(filePath);

			Folder folder = shell.NameSpace(dir);
			FolderItem folderItem = folder.ParseName(file);

			FolderItemVerbs verbs = folderItem.Verbs();
			for (int verbCounter = 0; verbCounter < verbs.Count; verbCounter++)
			{
				FolderItemVerb verb = verbs.Item(verbCounter);
				// Removing & turns a menu label with an accelerator, such as "Pin to Tas&kbar",
				// into the plain text compared below.
				string verbName = verb.Name.Replace("&", string.Empty).ToLower();

				if (verbName.Equals("pin to taskbar") || verbName.Equals("anclar a la barra de tareas"))
				{
					verb.DoIt();
					break;
				}
			}
		}

		/// <summary>
		/// Same lookup as PinToTaskBar but without the break, so every verb with a matching name is
		/// invoked.
		/// </summary>
		public static void PinToStartMenu(string filePath)
		{
			Shell32.Shell shell = new ShellClass();
			string dir = Path.GetDirectoryName(filePath);
			string file = Path.GetFileName(filePath);

			Folder folder = shell.NameSpace(dir);
			FolderItem folderItem = folder.ParseName(file);

			FolderItemVerbs verbs = folderItem.Verbs();
			for (int verbCounter = 0; verbCounter < verbs.Count; verbCounter++)
			{
				FolderItemVerb verb = verbs.Item(verbCounter);
				string verbName = verb.Name.Replace("&", string.Empty).ToLower();

				if (verbName.Equals("pin to start menu") || verbName.Equals("anclar al menú inicio"))
					verb.DoIt();
			}
		}

		/// <summary>
		/// Stops after the first matching unpin verb; UninstallV1 calls this on the old executable
		/// before deleting its folder.
		/// </summary>
		public static void UnPinFromTaskBar(string filePath)
		{
			Shell32.Shell shell = new ShellClass();
			string dir = Path.GetDirectoryName(filePath);
			string file = Path.GetFileName(filePath);

			Folder folder = shell.NameSpace(dir);
			FolderItem folderItem = folder.ParseName(file);

			FolderItemVerbs verbs = folderItem.Verbs();
			for (int verbCounter = 0; verbCounter < verbs.Count; verbCounter++)
			{
				FolderItemVerb verb = verbs.Item(verbCounter);
				string verbName = verb.Name.Replace("&", string.Empty).ToLower();

				if (verbName.Equals("unpin from taskbar") || verbName.Equals("desanclar de la barra de tareas"))
				{
					verb.DoIt();
					break;
				}
			}
		}

		/// <summary>
		/// Like PinToStartMenu, it invokes every verb with a matching name, not just the first.
		/// </summary>
		public static void UnPinFromStartMenu(string filePath)
		{
			Shell32.Shell shell = new ShellClass();
			string dir = Path.GetDirectoryName(filePath);
			string file = Path.GetFileName(filePath);

			Folder folder = shell.NameSpace(dir);
			FolderItem folderItem = folder.ParseName(file); 

			FolderItemVerbs verbs = folderItem.Verbs();
			for (int verbCounter = 0; verbCounter < verbs.Count; verbCounter++)
			{
				FolderItemVerb verb = verbs.Item(verbCounter);
				string verbName = verb.Name.Replace("&", string.Empty).ToLower();

				if (verbName.Equals("unpin from start menu") || verbName.Equals("desanclar del menú inicio"))
					verb.DoIt();
			}
		}
	}
}
