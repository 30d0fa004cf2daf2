/*
 * Declares user32 imports for thread timers, posting and dispatching window messages, key lookup
 * and the keyboard state array, along with the standard Win32 message and virtual-key codes they
 * use.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace Brarovo.Framework.Windows
{
	/// <summary>
	/// Вызовы user32.
	/// </summary>
	public static class WinApi
	{
		public const int WM_KEYDOWN = 0x0100;
		public const int WM_KEYUP = 0x0101;
		public const int VK_RETURN = 0x0D;
		public const int VK_SHIFT = 0x10;

		/// <summary>
		/// With hWnd zero, the timer belongs to the calling thread and its WM_TIMER arrives with a
		/// null hwnd. The returned id, which is zero on failure, is the one KillTimer takes.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern IntPtr SetTimer(IntPtr hWnd, IntPtr nIDEvent, uint uElapse, IntPtr lpTimerFunc);

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool KillTimer(IntPtr hWnd, IntPtr uIDEvent);

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		public static extern short VkKeyScan(char ch);

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool TranslateMessage(ref MSG msg);

		[DllImport("user32.dll")]
		public static extern IntPtr DispatchMessage(ref MSG msg);

		/// <summary>
		/// The array must hold 256 bytes, one per virtual key.
		/// </summary>
		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool GetKeyboardState(byte[] keyState);

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool SetKeyboardState(byte[] keyState);
	}
}
