using System.Runtime.InteropServices;
using System;
using System.Windows.Forms;

namespace Sierra2
{
	public static class ExtensionMethods
	{
		/// <summary>Calls the Win32 API to do the actual scrolling.</summary>
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		static extern int SendMessage(IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam);

		const int WM_VSCROLL = 0x0115;
		const int SB_BOTTOM = 7;

		/// <summary>Scrolls to the bottom of the list.</summary>
		/// <param name="box">The ListBox thats about to scroll to the bottom.</param>
		public static void ScrollToBottom(this ListBox box)
		{
			if (!box.IsDisposed)
			{
				// The IsDisposed check keeps Handle from being read on a disposed box, which would
				// throw.
				SendMessage(box.Handle, WM_VSCROLL, (IntPtr)SB_BOTTOM, IntPtr.Zero);
			}
		}
	}
}
