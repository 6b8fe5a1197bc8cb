/*
 * Checks Utils.HasPS3 against graphics driver descriptions placed in a temporary video device key.
 * It also checks that the pin and unpin helpers flip the taskbar and Start menu verbs offered for
 * a file.
 */
using System.IO;
using AlraTia.Shell32;
using Microsoft.Win32;
using Xunit;

namespace AlraTia.Tests
{
	public class UtilsTests
	{
		/// <summary>
		/// Each pair sits on either side of the line HasPS3 is expected to draw within a card
		/// family, such as GeForce 6200 true and 6000 false.
		/// </summary>
		[Theory]
		[InlineData("ATI Radeon HD 4850", true)]
		[InlineData("NVIDIA GeForce 6200", true)]
		[InlineData("NVIDIA GeForce 6000", false)]
		[InlineData("ATI Radeon X1300", true)]
		[InlineData("ATI Radeon X1250", false)]
		[InlineData("Intel GMA 500", true)]
		[InlineData("Intel GMA 450", false)]
		[InlineData("Intel GMA X3000", true)]
		[InlineData("Intel GMA X2500", false)]
		[InlineData("S3 Chrome 400", true)]
		[InlineData("S3 Chrome 300", false)]
		[InlineData("Matrox Millennium G200", false)]
		public void HasPS3FollowsTheDriverDescription(string DriverDesc, bool Expected)
		{
			const string Video = @"SYSTEM\CurrentControlSet\Control\Video";
			bool Existed = Registry.LocalMachine.OpenSubKey(Video) != null;
			var Card = Video + @"\{AlraTia-Test}";
			Registry.LocalMachine.CreateSubKey(Card + @"\0000").SetValue("DriverDesc", DriverDesc);
			try
			{
				Assert.Equal(Expected, Utils.HasPS3());
			}
			finally
			{
				// If the Video key did not exist before, the whole key is deleted so the test
				// leaves nothing behind.
				Registry.LocalMachine.DeleteSubKeyTree(Existed ? Card : Video);
			}
		}
		
		[Fact]
		public void PinsAndUnpinsTheTaskBarAndStartMenu()
		{
			var File = Path.Combine(Path.GetTempPath(), "AlraTia-Pin", "hdplayer.exe");
			
			Utils.PinToTaskBar(File);
			Utils.PinToStartMenu(File);
			// After pinning, both verbs name the unpin action; after unpinning, they name the pin
			// action again.
			Assert.Equal(new[] { "Unpin from tas&kbar", "Unpin from Start Men&u" }, VerbNames(File));
			
			Utils.UnPinFromTaskBar(File);
			Utils.UnPinFromStartMenu(File);
			Assert.Equal(new[] { "Pin to tas&kbar", "Pin to Start Men&u" }, VerbNames(File));
		}
		
		static string[] VerbNames(string File)
		{
			var Verbs = new ShellClass().NameSpace(Path.GetDirectoryName(File)).ParseName(Path.GetFileName(File)).Verbs();
			var Names = new string[Verbs.Count];
			for (int i = 0; i < Names.Length; i++)
				Names[i] = Verbs.Item(i).Name;
			return Names;
		}
	}
}
