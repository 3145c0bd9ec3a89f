/* Stand-in for user32.dll's FlashWindowEx, for running under Mono. The taskbar belongs to the
   host system and is not rebuilt: the call flashes nothing and returns 0. Built into
   libuser32.so beside CyvaVio.exe, where Mono finds it for "user32.dll". */
int FlashWindowEx(void *pwfi)
{
    (void)pwfi;
    return 0;
}
