/*
 * Stand-in for the kernel32 call GetDriveType that PublicUntility.Interface declares as
 * GetDriverType. The folder named by RECLIB_DISC plays the CD-ROM drive of the RecLib stand-in.
 */
#define _XOPEN_SOURCE 700
#include <limits.h>
#include <stdlib.h>
#include <string.h>

unsigned GetDriveType(const char *root)
{
	char path[PATH_MAX], disc[PATH_MAX];
	const char *d = getenv("RECLIB_DISC");
	if (!root || !realpath(root, path)) return 1;
	return d && realpath(d, disc) && !strcmp(path, disc) ? 5 : 3;
}
