/*
 * Stand-in for PostMessage of Windows' user32.dll, which Mono does not have: it posts nothing
 * and answers nonzero, as a successful post does.
 */
int PostMessage(int hWnd, int msg, int wParam, int lParam) { return 1; }
