using System.Windows;

namespace AlraTia
{
	/// <summary>
	/// Size of the primary screen, in WPF's device-independent pixels.
	/// </summary>
	public class Screen
	{
		public int Width = (int)SystemParameters.PrimaryScreenWidth;
		public int Height = (int)SystemParameters.PrimaryScreenHeight;
	}
}
