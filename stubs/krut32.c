/*
 * Stand-in för Pyramids runtime krut32.dll (inte Pyramids egen kod). Byggs med gcc till en
 * ELF-fil med namnet krut32.dll bredvid PyramidCRMConnect.dll.
 *
 * Gör Pyramids del enkelt och synligt, utan dialoger:
 * - varje anrop blir en rad i krut32.log i Pyramidmappen: Funktion(arg | arg | ...);
 * - KRUTUnhandledExceptionFilter skriver bara sitt anrop, med pekaren, och returnerar 0;
 * - PickContactEmail, PickCustomerEmail och PickStaffEmail svarar ur register.txt i Pyramidmappen,
 *   rader "contact|customer|staff e-postadress [namn]": adresserna av frågat slag, ';'-skilda;
 * - GetEmailDefaultPath ger mappen Mailarkiv i Pyramidmappen, eller "none" när den saknas.
 */
#include <stdio.h>
#include <string.h>
#include <stdint.h>
#include <sys/stat.h>

static char pyramid_folder[4096];

static void log_call(const char *function, const char *first, int argc, const char **argv)
{
	char path[4200];
	snprintf(path, sizeof path, "%s/krut32.log", pyramid_folder);
	FILE *log = fopen(path, "a");
	if (!log)
		return;
	fprintf(log, "%s(", function);
	if (first)
		fputs(first, log);
	for (int i = 0; i < argc; i++)
		fprintf(log, "%s%s", (first || i > 0) ? " | " : "", argv[i]);
	fputs(")\n", log);
	fclose(log);
}

int KRUTStart(const char *folder)
{
	struct stat st;
	snprintf(pyramid_folder, sizeof pyramid_folder, "%s", folder);
	if (stat(folder, &st) != 0 || !S_ISDIR(st.st_mode))
		return 0;
	log_call("Start", folder, 0, NULL);
	return 1;
}

int KRUTLogin(int remember_password, int hide_login, const char *language)
{
	char flags[64];
	snprintf(flags, sizeof flags, "remember=%d | hide=%d", remember_password, hide_login);
	log_call("Login", flags, 1, &language);
	return 1;
}

void KRUTLogout(void)
{
	log_call("Logout", NULL, 0, NULL);
}

/* Skriver bara sitt anrop; returnerar EXCEPTION_CONTINUE_SEARCH (0). */
int KRUTUnhandledExceptionFilter(void *exception_info)
{
	char pointer[32];
	snprintf(pointer, sizeof pointer, "%p", exception_info);
	log_call("UnhandledExceptionFilter", pointer, 0, NULL);
	return 0;
}

/* E-postadresserna av slaget kind ur register.txt, ';'-skilda. */
static void pick(const char *kind, char *result, int size)
{
	char path[4200], line[1024], entry_kind[64], email[512];
	snprintf(path, sizeof path, "%s/register.txt", pyramid_folder);
	FILE *reg = fopen(path, "r");
	if (!reg)
		return;
	while (fgets(line, sizeof line, reg))
	{
		if (sscanf(line, "%63s %511s", entry_kind, email) != 2 || strcmp(entry_kind, kind) != 0)
			continue;
		size_t used = strlen(result);
		snprintf(result + used, size - used, "%s%s", used ? ";" : "", email);
	}
	fclose(reg);
}

int KRUTCall(intptr_t parent_window, const char *function, int argc, const char **argv, char *result, int size)
{
	char window[32];
	snprintf(window, sizeof window, "%ld", (long)parent_window);
	log_call(function, window, argc, argv);
	result[0] = 0;

	if (strcmp(function, "PickContactEmail") == 0)
		pick("contact", result, size);
	else if (strcmp(function, "PickCustomerEmail") == 0)
		pick("customer", result, size);
	else if (strcmp(function, "PickStaffEmail") == 0)
		pick("staff", result, size);
	else if (strcmp(function, "GetEmailDefaultPath") == 0)
	{
		struct stat st;
		snprintf(result, size, "%s/Mailarkiv", pyramid_folder);
		if (stat(result, &st) != 0 || !S_ISDIR(st.st_mode))
		{
			snprintf(result, size, "none");
			return 0;
		}
	}
	return 1;
}
