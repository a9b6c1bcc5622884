/* Stand-in for the Windows APIs that CL.CyvaVio.Util imports, which only Windows has.
 * kernel32 GetPrivateProfileString reads the INI file for real (the path may use '\').
 * user32 FindWindow finds no window and SendMessage does nothing: the message boxes here close by hand.
 * Built with gcc as libhrwinapi.so; CL.CyvaVio.Util.dll.config maps kernel32.dll and user32.dll to it. */
#include <ctype.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s)) s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1])) *--end = '\0';
    return s;
}

static int copy(char *out, int size, const char *value)
{
    int n = (int)strlen(value);
    if (size <= 0) return 0;
    if (n > size - 1) n = size - 1;
    memcpy(out, value, n);
    out[n] = '\0';
    return n;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *out, int size, const char *file)
{
    char path[4096], line[4096], *p, *eq;
    int inSection = 0;
    FILE *f;
    snprintf(path, sizeof path, "%s", file);
    for (p = path; *p; p++) if (*p == '\\') *p = '/';
    f = fopen(path, "r");
    if (f) {
        while (fgets(line, sizeof line, f)) {
            p = trim(line);
            if (*p == '[') {
                char *close = strchr(p, ']');
                if (close) *close = '\0';
                inSection = strcasecmp(trim(p + 1), section) == 0;
            } else if (inSection && (eq = strchr(p, '=')) != NULL) {
                *eq = '\0';
                if (strcasecmp(trim(p), key) == 0) {
                    fclose(f);
                    return copy(out, size, trim(eq + 1));
                }
            }
        }
        fclose(f);
    }
    return copy(out, size, def ? def : "");
}

void *FindWindow(const char *className, const char *windowName)
{
    return NULL;
}

void *SendMessage(void *hWnd, unsigned int msg, void *wParam, void *lParam)
{
    return NULL;
}
