/* Stand-in for procdump.dll, built with gcc into libprocdump.so beside SpikeUI_Main.exe (Mono loads it
 * for DllImport "procdump.dll"). Procdump(pid, path, debug_mode) writes a dump of the process taken
 * from /proc/<pid>, its status and its memory map, to path (UTF-16, as CharSet.Unicode marshals it).
 * It returns false when the process does not exist or the file can't be written. */
#include <stdbool.h>
#include <stdint.h>
#include <stdio.h>
#include <unistd.h>

static void to_utf8(const uint16_t *text, char *out, size_t size)
{
    size_t n = 0;
    for (; *text && n + 4 < size; text++)
    {
        uint32_t c = *text;
        if (c >= 0xD800 && c < 0xDC00 && text[1] >= 0xDC00 && text[1] < 0xE000)
        {
            c = 0x10000 + ((c - 0xD800) << 10) + (*++text - 0xDC00);
        }
        if (c < 0x80)
        {
            out[n++] = (char)c;
        }
        else if (c < 0x800)
        {
            out[n++] = (char)(0xC0 | c >> 6);
            out[n++] = (char)(0x80 | (c & 0x3F));
        }
        else if (c < 0x10000)
        {
            out[n++] = (char)(0xE0 | c >> 12);
            out[n++] = (char)(0x80 | (c >> 6 & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        }
        else
        {
            out[n++] = (char)(0xF0 | c >> 18);
            out[n++] = (char)(0x80 | (c >> 12 & 0x3F));
            out[n++] = (char)(0x80 | (c >> 6 & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[n] = 0;
}

static bool append_proc_file(FILE *dump, int pid, const char *name)
{
    char path[64];
    snprintf(path, sizeof path, "/proc/%d/%s", pid, name);
    FILE *source = fopen(path, "r");
    if (!source)
    {
        return false;
    }
    fprintf(dump, "[%s]\n", name);
    char buffer[4096];
    size_t read;
    while ((read = fread(buffer, 1, sizeof buffer, source)) > 0)
    {
        fwrite(buffer, 1, read, dump);
    }
    fclose(source);
    return true;
}

bool Procdump(int pid, const uint16_t *filearg, int debug_mode)
{
    char status[64];
    snprintf(status, sizeof status, "/proc/%d/status", pid);
    if (pid <= 0 || access(status, R_OK) != 0)
    {
        return false;
    }
    char path[4096];
    to_utf8(filearg, path, sizeof path);
    FILE *dump = fopen(path, "w");
    if (!dump)
    {
        return false;
    }
    fprintf(dump, "Dump of process %d, mode %s\n", pid, debug_mode ? "full" : "mini");
    bool written = append_proc_file(dump, pid, "status") && append_proc_file(dump, pid, "maps");
    return fclose(dump) == 0 && written;
}
