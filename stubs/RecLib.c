/*
 * Stand-in for RecLib.dll, the native CD/DVD recorder library that PublicUntility.Interface
 * declares. No writer drive exists here: this library plays one virtual drive whose disc is the
 * folder named by the environment variable RECLIB_DISC, of RECLIB_CAPACITY bytes (700 MB when
 * unset). A closed disc holds the marker file .closed. Built as libRecLib.so, where Mono looks
 * for "RecLib.dll".
 */
#define _GNU_SOURCE
#include <dirent.h>
#include <ftw.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#define MAXP 4096
typedef struct { int TrackIndex, TrackType; unsigned SectorLength; } DISCTRACK_INFO;
typedef struct { char src[MAXP], tar[MAXP]; } Entry;

static char driver[256], curfile[MAXP], image[MAXP], autorun_exe[MAXP], autorun_icon[MAXP];
static unsigned char device;
static Entry *list, *written;
static int count, nwritten, progress, async_over, async_result, copy_progress;
static unsigned long long tree_bytes;

static const char *disc(void) { return getenv("RECLIB_DISC"); }

static unsigned long long capacity(void)
{
	const char *c = getenv("RECLIB_CAPACITY");
	return c && *c ? strtoull(c, NULL, 10) : 700ULL * 1024 * 1024;
}

static int is_dir(const char *p) { struct stat st; return stat(p, &st) == 0 && S_ISDIR(st.st_mode); }

static long long file_size(const char *p) { struct stat st; return stat(p, &st) == 0 && S_ISREG(st.st_mode) ? st.st_size : -1; }

static int add_bytes(const char *p, const struct stat *st, int flag, struct FTW *f)
{
	if (flag == FTW_F) tree_bytes += st->st_size;
	return 0;
}

/* Capacity less the bytes of the files under dir, never below 0. */
static unsigned long long remaining(const char *dir)
{
	tree_bytes = 0;
	nftw(dir, add_bytes, 16, FTW_PHYS);
	return tree_bytes < capacity() ? capacity() - tree_bytes : 0;
}

static int remove_one(const char *p, const struct stat *st, int flag, struct FTW *f) { return f->level > 0 ? remove(p) : 0; }

static void join(char *out, const char *dir, const char *name) { snprintf(out, MAXP, "%s/%s", dir, name); }

static int closed(const char *dir) { char m[MAXP]; join(m, dir, ".closed"); return access(m, F_OK) == 0; }

static void close_disc(const char *dir) { char m[MAXP]; join(m, dir, ".closed"); FILE *f = fopen(m, "w"); if (f) fclose(f); }

static void make_parents(const char *path)
{
	char p[MAXP];
	strcpy(p, path);
	for (char *s = p + 1; *s; s++)
		if (*s == '/') { *s = 0; mkdir(p, 0777); *s = '/'; }
}

static int copy_file(const char *src, const char *dst)
{
	char buf[65536];
	size_t n;
	FILE *in = fopen(src, "rb"), *out;
	if (!in) return 0;
	make_parents(dst);
	if (!(out = fopen(dst, "wb"))) { fclose(in); return 0; }
	while ((n = fread(buf, 1, sizeof buf, in)) > 0) fwrite(buf, 1, n, out);
	fclose(in);
	return fclose(out) == 0;
}

/* Copies what is under src into dst, leaving out the closed marker. */
static int copy_tree(const char *src, const char *dst)
{
	DIR *d = opendir(src);
	struct dirent *e;
	int ok = 1;
	if (!d) return 0;
	mkdir(dst, 0777);
	while ((e = readdir(d))) {
		char s[MAXP], t[MAXP];
		if (!strcmp(e->d_name, ".") || !strcmp(e->d_name, "..") || !strcmp(e->d_name, ".closed")) continue;
		join(s, src, e->d_name);
		join(t, dst, e->d_name);
		ok &= is_dir(s) ? copy_tree(s, t) : copy_file(s, t);
	}
	closedir(d);
	return ok;
}

/* Target names on the disc use '/' and no leading separator, whatever the caller wrote. */
static void target_name(char *out, const char *parent, const char *name)
{
	char *s;
	snprintf(out, MAXP, "%s/%s", parent ? parent : "", name);
	for (s = out; *s; s++) if (*s == '\\') *s = '/';
	s = out;
	while (*s == '/') s++;
	memmove(out, s, strlen(s) + 1);
}

static const char *base_name(const char *p) { const char *s = strrchr(p, '/'); return s ? s + 1 : p; }

static void add_entry(const char *src, const char *tar)
{
	list = realloc(list, (count + 1) * sizeof(Entry));
	strcpy(list[count].src, src);
	strcpy(list[count].tar, tar);
	count++;
}

static int add_path(const char *src, const char *tar)
{
	DIR *d;
	struct dirent *e;
	if (!is_dir(src)) {
		if (file_size(src) < 0) return 0;
		add_entry(src, tar);
		return 1;
	}
	if (!(d = opendir(src))) return 0;
	while ((e = readdir(d))) {
		char s[MAXP], t[MAXP];
		if (!strcmp(e->d_name, ".") || !strcmp(e->d_name, "..")) continue;
		join(s, src, e->d_name);
		target_name(t, tar, e->d_name);
		add_path(s, t);
	}
	closedir(d);
	return 1;
}

int Rec_IsDeviceReady(void) { return disc() && access(disc(), F_OK) == 0 ? 1 : -15; }

/*
 * Writes the files onto the disc (or into the image folder for data writes after
 * Rec_SetImageFile): the checks a real writer makes, then the copy.
 */
static int write_files(Entry *files, int n, int test, int multi, int to_image)
{
	const char *dir = to_image && *image ? image : disc();
	unsigned long long need = 0;
	int i;
	if (Rec_IsDeviceReady() != 1) return -15;
	mkdir(dir, 0777);
	if (closed(dir)) return -301;
	for (i = 0; i < n; i++) {
		long long size = file_size(files[i].src);
		if (size < 0) return -109;
		need += size;
	}
	if (need > remaining(dir)) return -124;
	free(written);
	written = calloc(n + 1, sizeof(Entry));
	nwritten = 0;
	for (i = 0; i < n; i++) {
		char dst[MAXP];
		join(dst, dir, files[i].tar);
		if (!test && !copy_file(files[i].src, dst)) return -109;
		strcpy(written[nwritten].src, files[i].src);
		strcpy(written[nwritten++].tar, dst);
		strcpy(curfile, files[i].tar);
	}
	if (!test && *autorun_exe) {
		char inf[MAXP];
		FILE *f;
		join(inf, dir, "autorun.inf");
		if ((f = fopen(inf, "w"))) { fprintf(f, "[autorun]\r\nopen=%s\r\nicon=%s\r\n", autorun_exe, autorun_icon); fclose(f); }
		*autorun_exe = *autorun_icon = 0;
	}
	progress = 100;
	if (!test && !multi && dir == disc()) close_disc(dir);
	return 1;
}

/* Writes files whose names are packed NUL-separated in names, each into folder on the disc. */
static int write_packed(const unsigned char *names, int n, const char *folder, int test)
{
	Entry *files = calloc(n > 0 ? n : 1, sizeof(Entry));
	const char *p = (const char *)names;
	int i, r;
	for (i = 0; i < n && *p; i++, p += strlen(p) + 1) {
		strcpy(files[i].src, p);
		target_name(files[i].tar, folder, base_name(p));
	}
	r = write_files(files, i, test, 0, 0);
	free(files);
	return r;
}

int Rec_SetDriver(const char *DriverName) { snprintf(driver, sizeof driver, "%s", DriverName ? DriverName : ""); return 1; }
int Rec_SetDevice(unsigned char DeviceID) { device = DeviceID; return 1; }
int Rec_Load(void) { return 1; }
int Rec_Unload(void) { count = 0; return 1; }

int Rec_GetSupportedWriteModes(int *Tao, int *Dao, int *Sao) { *Tao = *Dao = *Sao = 1; return 1; }

int Rec_GetVendorProductStrings(char *Vendor, char *Product)
{
	strcpy(Vendor, "STANDIN");
	strcpy(Product, "Virtual folder recorder");
	return 1;
}

int Rec_GetCdSpeedsEx2(unsigned *CurRead, unsigned *CurWrite, unsigned *MaxRead, unsigned *MaxWrite, unsigned *MinWrite, unsigned *BestWrite)
{
	*CurRead = *MaxRead = 48;
	*CurWrite = *MaxWrite = *BestWrite = 24;
	if (MinWrite) *MinWrite = 4;
	return 1;
}
int Rec_GetCdSpeedsEx(unsigned *a, unsigned *b, unsigned *c, unsigned *d, unsigned *e) { unsigned best; return Rec_GetCdSpeedsEx2(a, b, c, d, e, &best); }
int Rec_GetCdSpeeds(unsigned *a, unsigned *b, unsigned *c, unsigned *d) { return Rec_GetCdSpeedsEx(a, b, c, d, NULL); }

int Rec_GetDiscInfoEx(int *IsDiscBlank, int *IsDiscWriteable, int *DiscType, unsigned long long *Remain)
{
	DIR *d = disc() ? opendir(disc()) : NULL;
	struct dirent *e;
	if (!d) return 0;
	*IsDiscBlank = 1;
	while ((e = readdir(d)))
		if (strcmp(e->d_name, ".") && strcmp(e->d_name, "..")) *IsDiscBlank = 0;
	closedir(d);
	*IsDiscWriteable = !closed(disc());
	*DiscType = 1;
	*Remain = remaining(disc());
	return 1;
}
int Rec_GetDiscInfo(int *IsDiscBlank, int *IsDiscWriteable, int *DiscType) { unsigned long long r; return Rec_GetDiscInfoEx(IsDiscBlank, IsDiscWriteable, DiscType, &r); }

int Rec_AddFilesEx(const char *SourName, const char *TarParentFolder, int isMp3CD, const char *TarFileName)
{
	char tar[MAXP];
	target_name(tar, TarParentFolder, TarFileName && *TarFileName ? TarFileName : base_name(SourName));
	return add_path(SourName, tar);
}
int Rec_AddFiles(const char *SourName, const char *TarParentFolder, int isMp3CD) { return Rec_AddFilesEx(SourName, TarParentFolder, isMp3CD, NULL); }

int Rec_DeleteFiles(const char *TargetName, int isFolder)
{
	char t[MAXP];
	int i, j = 0, len;
	target_name(t, "", TargetName);
	len = strlen(t);
	for (i = 0; i < count; i++)
		if (!(strcmp(list[i].tar, t) == 0 || (isFolder && strncmp(list[i].tar, t, len) == 0 && list[i].tar[len] == '/')))
			list[j++] = list[i];
	i = count - j;
	count = j;
	return i > 0;
}
int Rec_ClearFiles(void) { count = 0; return 1; }
int Rec_SetImageFile(const char *ImageFileName) { snprintf(image, MAXP, "%s", ImageFileName ? ImageFileName : ""); return 1; }
int Rec_SetAutoRunDisc(const char *Exe, const char *Icon) { snprintf(autorun_exe, MAXP, "%s", Exe); snprintf(autorun_icon, MAXP, "%s", Icon); return 1; }

int Rec_WriteDataCDEx(const char *VolumeName, int IsMp3CD, int IsTestWrite, int IsMultiSession, int IsEject) { return write_files(list, count, IsTestWrite, IsMultiSession, 1); }
int Rec_WriteDataCD(const char *VolumeName, int IsMp3CD, int IsTestWrite) { return Rec_WriteDataCDEx(VolumeName, IsMp3CD, IsTestWrite, 0, 0); }
int Rec_WriteDataCDEx2(const char *Driver, const char *VolumeName, int IsMp3CD, int IsTestWrite, int IsMultiSession, int IsEject) { return Rec_WriteDataCDEx(VolumeName, IsMp3CD, IsTestWrite, IsMultiSession, IsEject); }
int Rec_WriteUDFDataCD(const char *VolumeName, int IsTestWrite) { return Rec_WriteDataCDEx(VolumeName, 0, IsTestWrite, 0, 0); }

int Rec_WriteDataCDEx2_Async(const char *Driver, const char *VolumeName, int IsMp3CD, int IsTestWrite, int IsMultiSession, int IsEject)
{
	async_result = Rec_WriteDataCDEx(VolumeName, IsMp3CD, IsTestWrite, IsMultiSession, IsEject);
	async_over = 1;
	return 1;
}
int Rec_GetWriteAsyncIsOverEx(const char *Driver) { return async_over; }
int Rec_GetWriteAsyncErrCodeEx(const char *Driver) { return async_result; }

int Rec_WriteClose(void)
{
	if (Rec_IsDeviceReady() != 1) return -15;
	close_disc(disc());
	return 1;
}

int Rec_WriteImageToCD(const char *ImageFileName, int IsTestWrite)
{
	Entry e;
	strcpy(e.src, ImageFileName);
	strcpy(e.tar, base_name(ImageFileName));
	return write_files(&e, 1, IsTestWrite, 0, 0);
}

int Rec_WriteAudioCD(int IsTestWrite, const unsigned char *AudioFileNames) { return write_packed(AudioFileNames, 99, "", IsTestWrite); }
int Rec_WriteVideoCD(const char *VolumeName, int Number, const unsigned char *Names) { return write_packed(Names, Number, "MPEGAV", 0); }
int Rec_WriteVideoCDEx(const char *VolumeName, int bRecompress, int Format, int AspectRatio, int Number, const unsigned char *Names) { return write_packed(Names, Number, "MPEGAV", 0); }
int Rec_WriteSVCD(const char *VolumeName, int bRecompress, int Format, int AspectRatio, int Number, const unsigned char *Names) { return write_packed(Names, Number, "MPEGAV", 0); }
int Rec_WriteDVDVideo(const char *VolumeName, int Number, const unsigned char *Names) { return write_packed(Names, Number, "VIDEO_TS", 0); }
int Rec_WriteDVDVideoEx(const char *VolumeName, int bRecompress, int Format, int AspectRatio, int Number, const unsigned char *Names) { return write_packed(Names, Number, "VIDEO_TS", 0); }

int Rec_WriteGetProgress(void) { return progress; }
int Rec_WriteGetProgressEx(const char *Driver) { return progress; }
int Rec_WriteGetCurrBurnFileName(char *CurrBurnFile) { strcpy(CurrBurnFile, curfile); return 1; }
int Rec_WriteGetCurrBurnFileNameEx(const char *Driver, char *CurrBurnFile) { return Rec_WriteGetCurrBurnFileName(CurrBurnFile); }
int Rec_StopWrite(void) { return 1; }

int Rec_EraseDisc(void)
{
	if (Rec_IsDeviceReady() != 1) return -15;
	nftw(disc(), remove_one, 16, FTW_DEPTH | FTW_PHYS);
	return 1;
}

int Rec_VerifyDisc(const char *DriverName)
{
	for (int i = 0; i < nwritten; i++)
		if (file_size(written[i].tar) != file_size(written[i].src)) return -304;
	return 1;
}

int Rec_GetAudioFileInfo(const char *FileName, unsigned *TrackLength, unsigned *SectorLength, char *TimeLength)
{
	long long size = file_size(FileName);
	if (size < 0) return 0;
	*SectorLength = (size + 2351) / 2352;
	*TrackLength = size / 176400;
	sprintf(TimeLength, "%02u:%02u", *TrackLength / 60, *TrackLength % 60);
	return 1;
}

static int by_name(const struct dirent **a, const struct dirent **b) { return strcmp((*a)->d_name, (*b)->d_name); }
static int regular_file(const struct dirent *e) { return e->d_name[0] != '.' && e->d_type == DT_REG; }

/* Fills tracks (up to max) from the files of the disc, or of the image folder given, in name order. */
static int list_tracks(const char *ImageFileName, DISCTRACK_INFO *tracks, int max, int save_index, const char *save_to)
{
	const char *dir = ImageFileName && *ImageFileName ? ImageFileName : disc();
	struct dirent **names;
	int n = dir ? scandir(dir, &names, regular_file, by_name) : -1, i, r = save_index ? 0 : n;
	if (n < 0) return -305;
	for (i = 0; i < n; i++) {
		char path[MAXP];
		const char *ext = strrchr(names[i]->d_name, '.');
		int audio = ext && (!strcasecmp(ext, ".wav") || !strcasecmp(ext, ".mp3"));
		unsigned sector = audio ? 2352 : 2048;
		join(path, dir, names[i]->d_name);
		if (i < max) {
			tracks[i].TrackIndex = i + 1;
			tracks[i].TrackType = audio ? 0 : 1;
			tracks[i].SectorLength = (file_size(path) + sector - 1) / sector;
		}
		if (i + 1 == save_index) r = copy_file(path, save_to);
		free(names[i]);
	}
	free(names);
	return r;
}

/*
 * Mono hands a blittable array over in place, so the caller's array length stands in the
 * managed array's header, just before its first element.
 */
int Rec_GetTrackInfo(unsigned char DeviceId, const char *ImageFileName, DISCTRACK_INFO **pDiscTrack_Info)
{
	return list_tracks(ImageFileName, *pDiscTrack_Info, (int)((long *)*pDiscTrack_Info)[-1], 0, NULL);
}

int Rec_SaveAudioTrack(unsigned char DeviceId, int TrackIndex, const char *SaveFileName)
{
	return TrackIndex > 0 ? list_tracks(NULL, NULL, 0, TrackIndex, SaveFileName) : 0;
}

int Rec_CopyDisc(unsigned char SourceDeviceId, unsigned char TargetDeviceId, const unsigned char *CopyTempFile)
{
	if (Rec_IsDeviceReady() != 1) return -15;
	copy_progress = 0;
	if (!copy_tree(disc(), (const char *)CopyTempFile)) return -160;
	if (!copy_tree((const char *)CopyTempFile, disc())) return -113;
	copy_progress = 100;
	return 1;
}
int Rec_CopyDiscGetProgress(void) { return copy_progress; }
int Rec_CopyStop(void) { return 1; }
