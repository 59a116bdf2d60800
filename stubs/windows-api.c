/*
 * Stand-in for the Windows DLL functions that the program calls, for Mono on Linux; the program's
 * build compiles it into libwindows-api.so beside the program, and a dllmap sends
 * srclient.dll and wininet.dll to it.
 * - EnableSR turns System Restore on where the program looks: RPSessionInterval 1 in Mono's
 *   machine registry ($MONO_REGISTRY_PATH, else /etc/mono/registry).
 * - SRSetRestorePointW records each restore point (sequence number, description, time) in
 *   restore-points.txt in that registry folder, and hands back the sequence number.
 * - InternetGetConnectedState is connected when a network interface other than loopback is up.
 */
#include <ifaddrs.h>
#include <net/if.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>

#define BEGIN_SYSTEM_CHANGE 100

#pragma pack(push, 1)
typedef struct { int32_t eventType; int32_t restorePointType; int64_t sequenceNumber; uint16_t description[256]; } RestorePointInfo;
typedef struct { int32_t status; int64_t sequenceNumber; } StateManagerStatus;
#pragma pack(pop)

static void store_path(char *path, size_t size, const char *name)
{
    const char *root = getenv("MONO_REGISTRY_PATH");
    snprintf(path, size, "%s/%s", root ? root : "/etc/mono/registry", name);
}

int EnableSR(const uint16_t *drive)
{
    char path[4096];
    store_path(path, sizeof path, "LocalMachine/software/microsoft/windows nt/currentversion/systemrestore/values.xml");
    for (char *slash = strchr(path + 1, '/'); slash; slash = strchr(slash + 1, '/')) {
        *slash = 0;
        mkdir(path, 0755);
        *slash = '/';
    }
    FILE *f = fopen(path, "w");
    if (!f)
        return 5; /* ERROR_ACCESS_DENIED */
    fputs("<values><value name=\"RPSessionInterval\" type=\"int\">1</value></values>\n", f);
    fclose(f);
    return 0;
}

int SRSetRestorePointW(const RestorePointInfo *info, StateManagerStatus *status)
{
    status->status = 0;
    status->sequenceNumber = info->sequenceNumber;
    if (info->eventType != BEGIN_SYSTEM_CHANGE)
        return 1;

    char path[4096], line[1024];
    store_path(path, sizeof path, "restore-points.txt");
    int64_t count = 0;
    FILE *f = fopen(path, "r");
    if (f) {
        while (fgets(line, sizeof line, f))
            count++;
        fclose(f);
    }
    f = fopen(path, "a");
    if (!f) {
        status->status = 5;
        return 0;
    }
    /* The description arrives as UTF-16; it is written as UTF-8. */
    char text[768];
    size_t n = 0;
    for (int i = 0; i < 256 && info->description[i] && n + 3 < sizeof text; i++) {
        uint16_t c = info->description[i];
        if (c < 0x80) {
            text[n++] = (char)c;
        } else if (c < 0x800) {
            text[n++] = (char)(0xC0 | c >> 6);
            text[n++] = (char)(0x80 | (c & 0x3F));
        } else {
            text[n++] = (char)(0xE0 | c >> 12);
            text[n++] = (char)(0x80 | (c >> 6 & 0x3F));
            text[n++] = (char)(0x80 | (c & 0x3F));
        }
    }
    text[n] = 0;
    time_t now = time(NULL);
    char stamp[32];
    strftime(stamp, sizeof stamp, "%Y-%m-%d %H:%M:%S", localtime(&now));
    status->sequenceNumber = count + 1;
    fprintf(f, "%lld\t%s\t%s\n", (long long)status->sequenceNumber, text, stamp);
    fclose(f);
    return 1;
}

int InternetGetConnectedState(int32_t *flags, int32_t reserved)
{
    struct ifaddrs *list, *a;
    int connected = 0;
    if (getifaddrs(&list) == 0) {
        for (a = list; a; a = a->ifa_next)
            if ((a->ifa_flags & IFF_UP) && !(a->ifa_flags & IFF_LOOPBACK))
                connected = 1;
        freeifaddrs(list);
    }
    *flags = connected ? 0x02 : 0; /* INTERNET_CONNECTION_LAN */
    return connected;
}
