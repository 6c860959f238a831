/* Stand-in for user32's SendMessage on Linux: there are no windows here to tell. */

int SendMessage(int hWnd, unsigned int msg, int wParam, int lParam)
{
    return 0;
}
