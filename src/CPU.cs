/*
 * Asks Windows once, in the static constructor, whether the processor supports MMX, SSE, SSE2 and
 * SSE3, and exposes the cached answers as read-only properties; Utils.HasSSE2 reads the SSE2 flag
 * from here.
 */
using System.Runtime.InteropServices;

namespace AlraTia
{
	public static class CPU
	{
		private const int PF_MMX_INSTRUCTIONS_AVAILABLE = 3; 
		private const int PF_XMMI_INSTRUCTIONS_AVAILABLE = 6; 
		private const int PF_XMMI64_INSTRUCTIONS_AVAILABLE = 10; // introduced in MS Win sdk version 6.00
		private const int PF_SSE3_INSTRUCTIONS_AVAILABLE = 13; // introduced in MS Win sdk version 6.00

		[DllImport( "kernel32.dll", EntryPoint="IsProcessorFeaturePresent" ) ]
		private static extern bool IsProcessorFeaturePresent(uint ProcessorFeature);

		private static bool _MMX;
		public static bool MMX
		{ 
			get { return _MMX; } 
		} 

		private static bool _SSE;
		public static bool SSE
		{ 
			get { return _SSE; } 
		} 

		private static bool _SSE2;
		public static bool SSE2
		{ 
			get { return _SSE2; } 
		} 

		private static bool _SSE3; // Intel Pentium4 ("Prescott")
		public static bool SSE3
		{ 
			get { return _SSE3; } 
		} 

		/// <summary>
		/// Runs before the first property read, so each flag is fixed for the life of the process;
		/// a feature that IsProcessorFeaturePresent does not report reads as false.
		/// </summary>
		static CPU()
		{
			_MMX = IsProcessorFeaturePresent(PF_MMX_INSTRUCTIONS_AVAILABLE); 
			_SSE = IsProcessorFeaturePresent(PF_XMMI_INSTRUCTIONS_AVAILABLE); 
			_SSE2 = IsProcessorFeaturePresent(PF_XMMI64_INSTRUCTIONS_AVAILABLE); 
			_SSE3 = IsProcessorFeaturePresent(PF_SSE3_INSTRUCTIONS_AVAILABLE);
		}
	}
}
