using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace NativeMethods
{
	internal class WindowHelper
	{
		[StructLayout(LayoutKind.Sequential)]
		public struct NativeRect
		{
			public int Left;

			public int Top;

			public int Right;

			public int Bottom;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct NativePoint
		{
			public int X;

			public int Y;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct NativeWindowPlacement
		{
			public int Length;

			public int Flags;

			public int ShowCommand;

			public NativePoint MinPosition;

			public NativePoint MaxPosition;

			public NativeRect NormalPosition;
		}

		public enum WindowShowCommand
		{
			Hide = 0,
			ShowNormalState = 1,
			Maximize = 3,
			Minimize = 6,
			Restore = 9,
			Show = 5,
			Unknown = -1
		}

		[DllImport("user32.dll", EntryPoint = "GetWindowPlacement")]
		private static extern bool GetWindowPlacement(IntPtr hWnd, ref NativeWindowPlacement placement);

		[DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
		private static extern IntPtr FindWindow(string className, string windowName);

		[DllImport("user32.dll", EntryPoint = "ShowWindow")]
		private static extern bool ShowWindow(IntPtr hWnd, int showCommand);

		[DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
		private static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport("user32.dll", EntryPoint = "keybd_event")]
		private static extern void KeybdEvent(byte virtualKey, byte scanCode, uint flags, UIntPtr extraInfo);

		public static void MaximizeWindow(string windowTitle)
		{
			IntPtr windowHandle = FindWindow(null, windowTitle);
			ShowWindow(windowHandle, (int)WindowShowCommand.Maximize);
		}

		public static void RestoreWindow(string windowTitle)
		{
			IntPtr windowHandle = FindWindow(null, windowTitle);
			ShowWindow(windowHandle, (int)WindowShowCommand.Restore);
		}

		public static void ActivateWindow(string windowTitle)
		{
			IntPtr windowHandle = FindWindow(null, windowTitle);
			SetForegroundWindow(windowHandle);
		}

		public static NativeWindowPlacement GetPlacement(string windowTitle)
		{
			IntPtr windowHandle = FindWindow(null, windowTitle);
			NativeWindowPlacement result = default(NativeWindowPlacement);
			result.Length = Marshal.SizeOf(result);
			GetWindowPlacement(windowHandle, ref result);
			return result;
		}

		public static void SendKeysToWindow(string windowTitle, string keys)
		{
			if (FindWindow(null, windowTitle) == IntPtr.Zero)
			{
				return;
			}
			if (Control.IsKeyLocked(Keys.Capital))
			{
				KeybdEvent((byte)Keys.Capital, 69, 1u, UIntPtr.Zero);
				KeybdEvent((byte)Keys.Capital, 69, 3u, UIntPtr.Zero);
			}
			RestoreWindow(windowTitle);
			ActivateWindow(windowTitle);
			SendKeys.SendWait(keys);
		}
	}
}
