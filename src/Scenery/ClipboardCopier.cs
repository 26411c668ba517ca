using System;
using System.Runtime.InteropServices;
using Resources;

namespace Scenery
{
	internal class ClipboardCopier
	{
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int SetClipboardTextFunction(IntPtr text);

		private static SetClipboardTextFunction setClipboardText;

		public string Text;

		public void Copy()
		{
			SetClipboardTextFunction function = LoadFunction();
			if (function == null || Text == null)
				return;
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(Text + '\0');
			IntPtr buffer = Marshal.AllocHGlobal(bytes.Length);
			try
			{
				Marshal.Copy(bytes, 0, buffer, bytes.Length);
				function(buffer);
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
			}
		}

		private static SetClipboardTextFunction LoadFunction()
		{
			if (setClipboardText != null)
				return setClipboardText;
			string[] names = { StringTable.SdlLibraryLinux(), StringTable.SdlLibraryWindows(), StringTable.SdlLibraryMac() };
			foreach (string name in names)
			{
				IntPtr library;
				IntPtr export;
				if (NativeLibrary.TryLoad(name, out library) && NativeLibrary.TryGetExport(library, StringTable.SdlSetClipboardText(), out export))
				{
					setClipboardText = Marshal.GetDelegateForFunctionPointer<SetClipboardTextFunction>(export);
					break;
				}
			}
			return setClipboardText;
		}
	}
}
