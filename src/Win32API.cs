/*
 * Declares the user32 PostMessage import for posting window messages.
 */
using System;
using System.Runtime.InteropServices;

public class Win32API {
    [DllImport("user32.dll")]
    public static extern int PostMessage(int hWnd, int msg, int wParam, int lParam);
};
