/* Stand-in for the Windows host's user32.dll, which does not exist outside Windows: the two functions that
   FrmEnvioReciboNomina imports to drag the window (MoverVentana_MouseDown). They do nothing and the window
   does not move. Built with gcc as libuser32.DLL.so beside the program, the name under which Mono looks for
   "user32.DLL". */

int ReleaseCapture(void)
{
    return 1;
}

int SendMessage(void *hWnd, int wMsg, int wParam, int lParam)
{
    return 0;
}
