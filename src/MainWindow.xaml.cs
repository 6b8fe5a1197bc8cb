/*
 * Installer window: it proposes Program Files\HDPlayer as the target folder and relaunches itself
 * elevated when not run as administrator. On Install it checks for SSE2, installs HDPlayer and the
 * chosen extras into the typed folder, and pins hdplayer.exe where asked.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Windows;

namespace AlraTia
{
	public partial class MainWindow : Window
	{
		public MainWindow()
		{
			InitializeComponent();
			txtFolder.Text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "HDPlayer");
		}
		
		void Window_Loaded(object sender, RoutedEventArgs e)
		{
			//La instalacion escribe en HKLM y Archivos de programa: reiniciar como administrador
			if (!new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator))
			{
				Utils.RunAsAdmin(Assembly.GetEntryAssembly().Location, "");
				// Returning right after Shutdown keeps the unelevated instance from going on to
				// the PS3 check.
				Application.Current.Shutdown();
				return;
			}
			
			if (Utils.HasPS3())
				chkPS3.IsChecked = true;
		}
		
		void Install_Click(object sender, RoutedEventArgs e)
		{
			if (!Utils.HasSSE2())
			{
				MessageBox.Show("HDPlayer necesita un procesador con SSE2.", Title);
				return;
			}
			
			var Folder = txtFolder.Text;
			// IsChecked is a nullable bool, so comparing it with true counts an undetermined box
			// as unchecked.
			HDPlayer.Install(Folder, chkVideo.IsChecked == true, chkAudio.IsChecked == true, chkPS3.IsChecked == true, chkBass.IsChecked == true);
			
			if (chkBass.IsChecked == true)
				Bass.Install(Folder);
			
			//Despues de HDPlayer.Install, que borra la configuracion donde escribe Haali
			if (chkHaali.IsChecked == true)
				Haali.Install();
			
			var hdplayerExe = Path.Combine(Folder, "hdplayer.exe");
			if (chkTaskBar.IsChecked == true)
				Utils.PinToTaskBar(hdplayerExe);
			if (chkStartMenu.IsChecked == true)
				Utils.PinToStartMenu(hdplayerExe);
			
			MessageBox.Show("La instalación ha terminado.", Title);
		}
	}
}
