/*
 * Stand-in för de fem user32-funktioner som Pyramid CRM Connect importerar (inte Windows egen kod).
 * Byggs med gcc till en ELF-fil med namnet user32.dll bredvid PyramidCRMConnect.dll.
 * Här finns inga fönster: bara fokus minns, och fönsteruppräkningen finner inga barn.
 */
#include <stdint.h>

typedef int (*window_enum_proc)(intptr_t window, int param);

static intptr_t focus;

intptr_t GetActiveWindow(void)
{
	return focus;
}

intptr_t GetForegroundWindow(void)
{
	return focus;
}

intptr_t SetFocus(intptr_t window)
{
	intptr_t old = focus;
	focus = window;
	return old;
}

int EnumChildWindows(intptr_t parent, window_enum_proc proc, int param)
{
	return 0;
}

int GetDlgCtrlID(intptr_t window)
{
	return 0;
}
