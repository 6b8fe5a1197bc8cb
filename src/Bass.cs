using System.IO;

namespace AlraTia
{
	
	//Libreria para tratar audio con HD Player
	class Bass
	{
		/// <summary>
		/// Extracts the decoder files into &lt;Folder&gt;\Bass, replacing existing ones.
		/// UninstallV1 unregisters the same .ax name.
		/// </summary>
		public static void Install(string Folder)
		{
			var BassFolder = Path.Combine(Folder, "Bass");
			
			//Si el raiz no existe crear uno nuevo
			if(!Directory.Exists(Folder))
				Directory.CreateDirectory(Folder);
			
			//Si el archivo no existe crearlo
			if(!Directory.Exists(BassFolder))
				Directory.CreateDirectory(BassFolder);
			
			//Extraccion
			Utils.Extract(BassFolder, "Bass", "bass.dll");
			Utils.Extract(BassFolder, "Bass", "bass_ape.dll");
			Utils.Extract(BassFolder, "Bass", "bass_mpc.dll");
			Utils.Extract(BassFolder, "Bass", "bass_ofr.dll");
			Utils.Extract(BassFolder, "Bass", "bass_tta.dll");
			Utils.Extract(BassFolder, "Bass", "bass_wv.dll");
			Utils.Extract(BassFolder, "Bass", "DCBassSource.ax");
			Utils.Extract(BassFolder, "Bass", "OptimFrog.dll");
			Utils.Extract(BassFolder, "Bass", "Registration.ini");
			
			//Registrar el filtro de Bass
			var args = "/s "+ "\"" + Path.Combine(BassFolder, "DCBassSource.ax") + "\"";
			// Registration runs after every file is extracted. The quotes keep paths with spaces
			// intact.
			Utils.StartProcess("regsvr32.exe", args);
		}
	}
}
