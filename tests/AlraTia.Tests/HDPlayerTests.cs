/*
 * Runs HDPlayer.UpdateRegistry against the real registry and checks what it writes under HKCR,
 * HKCU and HKLM: the shader entry, the file icon, the per-user .mkv choice, the application
 * capabilities, and the AutoPlay video and DVD handlers, while the music and CD audio handlers
 * stay absent. The seeded keys and every written key or value are removed in finally, so the
 * machine is restored even when an assertion fails.
 */
using System;
using Microsoft.Win32;
using Xunit;

namespace AlraTia.Tests
{
	public class HDPlayerTests
	{
		const string Autoplay = @"SOFTWARE\Microsoft\Windows\CurrentVersion\explorer\AutoplayHandlers\";
		const string Capabilities = @"SOFTWARE\Clients\Media\HDPlayer\Capabilities";
		const string UserChoice = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.mkv\UserChoice";
		
		[Fact]
		public void UpdateRegistryWritesTheShaderAndTheDefaultVideoPlayer()
		{
			const string Exe = @"C:\Program Files\HDPlayer\hdplayer.exe";
			Registry.ClassesRoot.CreateSubKey("hdplayer.mkv");
			// Seeds shader 0 with a ps_2_0 profile; the assertion below expects it to be rewritten
			// to ps_3_0 for the flags passed.
			Registry.CurrentUser.CreateSubKey(@"Software\PrilaFen\HDPlayer\Shaders").SetValue("0", "Sharpen|ps_2_0|code");
			try
			{
				HDPlayer.UpdateRegistry(Exe, true, false, true, false);
				
				Assert.Equal("Sharpen|ps_3_0|code", Registry.GetValue(@"HKEY_CURRENT_USER\Software\PrilaFen\HDPlayer\Shaders", "0", null));
				Assert.Equal("\"" + Exe + "\",0", Registry.GetValue(@"HKEY_CLASSES_ROOT\hdplayer.mkv\DefaultIcon", "", null));
				// The UserChoice Progid is only expected on Windows major version 6 or later, and
				// must stay unset before that.
				Assert.Equal(Environment.OSVersion.Version.Major >= 6 ? "hdplayer.mkv" : null,
				             Registry.GetValue(@"HKEY_CURRENT_USER\" + UserChoice, "Progid", null));
				Assert.Equal("HDPlayer", Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + Capabilities, "ApplicationName", null));
				Assert.Equal("\"" + Exe + "\",0", Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + Capabilities, "ApplicationIcon", null));
				// The true argument makes this comparison ignore case.
				Assert.Equal(Capabilities, Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\RegisteredApplications", "HDPlayer", null) as string, true);
				Assert.Equal("PlayVideoFiles", Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + Autoplay + @"Handlers\HDPlayVideoFilesOnArrival", "InvokeVerb", null));
				Assert.Equal("\"" + Exe + "\" %1 /dvd", Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\HDPlayer.Autorun\Shell\PlayDVDMovie\Command", "", null));
				Assert.Null(Registry.LocalMachine.OpenSubKey(Autoplay + @"Handlers\HDPlayMusicFilesOnArrival"));
				Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\HDPlayer.Autorun\Shell\PlayCDAudio"));
			}
			finally
			{
				// Passing false lets cleanup go on past keys that were never created.
				Registry.ClassesRoot.DeleteSubKeyTree("hdplayer.mkv", false);
				Registry.CurrentUser.DeleteSubKeyTree(@"Software\PrilaFen\HDPlayer", false);
				Registry.CurrentUser.DeleteSubKeyTree(UserChoice, false);
				Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Clients\Media\HDPlayer", false);
				Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Classes\HDPlayer.Autorun", false);
				Registry.LocalMachine.DeleteSubKeyTree(Autoplay + @"Handlers\HDPlayDVDMovieOnArrival", false);
				Registry.LocalMachine.DeleteSubKeyTree(Autoplay + @"Handlers\HDPlayVideoFilesOnArrival", false);
				// The EventHandlers keys are shared with other handlers, so only this program's
				// values are removed, not the keys.
				Registry.LocalMachine.OpenSubKey(Autoplay + @"EventHandlers\PlayDVDMovieOnArrival", true).DeleteValue("HDPlayDVDMovieOnArrival", false);
				Registry.LocalMachine.OpenSubKey(Autoplay + @"EventHandlers\PlayVideoFilesOnArrival", true).DeleteValue("HDPlayVideoFilesOnArrival", false);
				Registry.LocalMachine.OpenSubKey(@"SOFTWARE\RegisteredApplications", true).DeleteValue("HDPlayer", false);
			}
		}
	}
}
