/*
 * Stand-in for the shell32 call ShellExecute that PublicUntility.Interface declares. It runs an
 * executable file with its parameters in the folder given, without waiting; there are no file
 * associations here.
 */
#define _XOPEN_SOURCE 700
#include <sys/stat.h>
#include <sys/wait.h>
#include <unistd.h>

int ShellExecute(void *hwnd, const char *lpszOp, const char *lpszFile, const char *lpszParams, const char *lpszDir, int FsShowCmd)
{
	struct stat st;
	pid_t pid;
	if (!lpszFile || stat(lpszFile, &st) != 0) return 2;
	if (!S_ISREG(st.st_mode) || access(lpszFile, X_OK) != 0) return 31;
	if ((pid = fork()) == 0) {
		if (fork() == 0) {
			if (lpszDir && *lpszDir && chdir(lpszDir) != 0) _exit(127);
			execl("/bin/sh", "sh", "-c", "exec \"$0\" $1", lpszFile, lpszParams ? lpszParams : "", (char *)0);
			_exit(127);
		}
		_exit(0);
	}
	waitpid(pid, NULL, 0);
	return 42;
}
