/*
 * On Start, removes the minimize button from the active window by clearing that bit in the window
 * style, then asks Windows to redraw the frame. The calls go through user32, so this works only on
 * Windows.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class WindowStyleController : MonoBehaviour
{
	[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetActiveWindow")]
	private static extern IntPtr GetActiveWindow();

	[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetWindowLong")]
	private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

	[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetWindowLong")]
	private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

	[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetWindowPos")]
	private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

	/// <summary>
	/// These are the standard Win32 values for the style index and the minimize-box style bit.
	/// </summary>
	private const int GWL_STYLE = -16;

	private const int WS_MINIMIZEBOX = 131072;

	private const uint SWP_NOSIZE = 1u;

	private const uint SWP_NOMOVE = 2u;

	private const uint SWP_FRAMECHANGED = 32u;

	private void Start()
	{
		// GetActiveWindow returns the active window attached to the calling thread, so the change
		// reaches the player window only if that window is active when Start runs.
		IntPtr activeWindow = GetActiveWindow();
		int num = GetWindowLong(activeWindow, GWL_STYLE);
		// Clearing just this bit leaves every other style flag unchanged; if the bit is already
		// clear, the style written back is identical.
		num &= ~WS_MINIMIZEBOX;
		SetWindowLong(activeWindow, GWL_STYLE, num);
		// This makes the frame redraw with the new style without moving or resizing the window.
		SetWindowPos(activeWindow, IntPtr.Zero, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_FRAMECHANGED);
	}
}
