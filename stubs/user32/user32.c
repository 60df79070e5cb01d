/* Plain stand-in for user32.dll under Mono, which has none: the title bars' drag calls
   (ReleaseCapture, SendMessage) return without moving the window. On Windows the real user32
   is used. Built as libuser32.dll.so, found through LD_LIBRARY_PATH. */
int ReleaseCapture(void)
{
    return 1;
}

void *SendMessage(void *window, unsigned int message, long wParam, long lParam)
{
    return 0;
}
