/* STAND-IN for the Windows USB and HID functions (winusb, setupapi, hid, kernel32, user32) that
 * DriverCore's G15 driver (RawG15, Win32) and GX2 driver (WinUsbSharp, GX2Display) import. No device
 * is attached here; this library pretends two are:
 *  - one G15 (HID, vendor 046D, product C226): the last 992-byte report written to it is kept in
 *    g15.report in the folder named by STANDIN_DIR (default: the current folder);
 *  - one GX2 panel on the GX device interface: its pipes carry the bytes to and from the GX2 panel
 *    stand-in program (stubs/GX2Panel) on 127.0.0.1, port GX2PANEL_PORT (default 9987).
 * The same library is installed under each DLL's name (libwinusb.so, libsetupapi.so, ...). */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <arpa/inet.h>
#include <netinet/in.h>
#include <sys/socket.h>

typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;
typedef struct { int32_t cbSize; GUID InterfaceClassGuid; int32_t Flags; intptr_t Reserved; } SP_DEVICE_INTERFACE_DATA;
typedef struct { int32_t Size; uint16_t VendorID, ProductID, VersionNumber; } HIDD_ATTRIBUTES;
typedef struct { int32_t PipeType; uint8_t PipeId; uint16_t MaximumPacketSize; uint8_t Interval; } WINUSB_PIPE_INFORMATION;

static const GUID HidGuid = { 0x4D1E55B2, 0xF16F, 0x11CF, { 0x88, 0xCB, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30 } };
/* DriverCore.GX.GX_Manager.DeviceInterface */
static const GUID GxGuid = { 0x043C4A48, 0xB728, 0x408A, { 0xA6, 0xF9, 0xF5, 0x59, 0x49, 0x7D, 0x4E, 0x07 } };

#define G15_PATH "\\\\?\\hid#vid_046d&pid_c226#standin"
#define GX2_PATH "\\\\?\\usb#gx2#standin"
#define HID_LIST ((void *)0x1001)
#define GX_LIST ((void *)0x1002)
#define NO_LIST ((void *)0x1003)
#define G15_HANDLE ((void *)0x1015)
#define GX2_HANDLE ((void *)0x1020)
#define WINUSB_HANDLE ((void *)0x1030)
#define INVALID ((void *)-1)

static int panel = -1; /* socket to the GX2 panel stand-in */

/* ---- hid ---- */
void HidD_GetHidGuid(GUID *guid) { *guid = HidGuid; }

int HidD_GetAttributes(void *device, HIDD_ATTRIBUTES *attributes)
{
    if (device != G15_HANDLE) return 0;
    attributes->VendorID = 0x046D;
    attributes->ProductID = 0xC226;
    attributes->VersionNumber = 1;
    return 1;
}

/* ---- setupapi ---- */
void *SetupDiGetClassDevs(const GUID *guid, const void *enumerator, const void *parent, uint32_t flags)
{
    if (!memcmp(guid, &HidGuid, sizeof(GUID))) return HID_LIST;
    if (!memcmp(guid, &GxGuid, sizeof(GUID))) return GX_LIST;
    return NO_LIST;
}

int SetupDiEnumDeviceInterfaces(void *list, void *info, const GUID *guid, uint32_t index, SP_DEVICE_INTERFACE_DATA *data)
{
    if (list == NO_LIST || index > 0) return 0;
    data->InterfaceClassGuid = *guid;
    data->Reserved = (intptr_t)list;
    return 1;
}

int SetupDiGetDeviceInterfaceDetail(void *list, SP_DEVICE_INTERFACE_DATA *data, void *detail, uint32_t size, int32_t *required, void *info)
{
    const char *path = list == HID_LIST ? G15_PATH : GX2_PATH;
    if (required) *required = 4 + (int32_t)strlen(path) + 1;
    if (!detail || size < 4 + strlen(path) + 1) return 0;
    strcpy((char *)detail + 4, path);
    return 1;
}

int SetupDiDestroyDeviceInfoList(void *list) { return 1; }

/* ---- kernel32 ---- */
void *CreateFile(const char *name, uint32_t access, uint32_t share, void *security, uint32_t disposition, uint32_t flags, void *templ)
{
    if (!strcmp(name, G15_PATH)) return G15_HANDLE;
    if (!strcmp(name, GX2_PATH)) return GX2_HANDLE;
    return INVALID;
}

int WriteFile(void *file, const uint8_t *buffer, int32_t count, int32_t *written, void *overlapped)
{
    if (file != G15_HANDLE) return 0;
    char path[4096];
    const char *dir = getenv("STANDIN_DIR");
    snprintf(path, sizeof path, "%s/g15.report", dir ? dir : ".");
    FILE *f = fopen(path, "wb");
    if (!f) return 0;
    fwrite(buffer, 1, count, f);
    fclose(f);
    *written = count;
    return 1;
}

int CloseHandle(void *handle) { return 1; }

/* ---- user32 ---- */
void *RegisterDeviceNotification(void *recipient, void *filter, uint32_t flags) { return (void *)1; }
int UnregisterDeviceNotification(void *handle) { return 1; }

/* ---- winusb ---- */
int WinUsb_Initialize(void *file, void **handle)
{
    if (file != GX2_HANDLE) return 0;
    const char *port = getenv("GX2PANEL_PORT");
    struct sockaddr_in address = { .sin_family = AF_INET, .sin_port = htons(port ? atoi(port) : 9987) };
    address.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    panel = socket(AF_INET, SOCK_STREAM, 0);
    if (connect(panel, (struct sockaddr *)&address, sizeof address) != 0) {
        close(panel);
        panel = -1;
        return 0;
    }
    *handle = WINUSB_HANDLE;
    return 1;
}

int WinUsb_Free(void *handle)
{
    if (panel >= 0) { shutdown(panel, SHUT_RDWR); close(panel); }
    panel = -1;
    return 1;
}

static const char *Strings[] = { "", "Stand-in", "GX2 panel", "GX2-STANDIN-1", "", "", "1.00" };

int WinUsb_GetDescriptor(void *handle, uint8_t type, uint8_t index, uint16_t language, uint8_t *buffer, uint32_t length, uint32_t *transferred)
{
    memset(buffer, 0, length);
    if (type == 1) { /* device: iManufacturer 1, iProduct 2, iSerialNumber 3, one configuration */
        uint8_t device[18] = { 18, 1, 0x00, 0x02, 0, 0, 0, 64, 0x34, 0x12, 0x02, 0x00, 0x00, 0x01, 1, 2, 3, 1 };
        memcpy(buffer, device, sizeof device);
        *transferred = sizeof device;
    } else if (type == 2) { /* configuration: one interface */
        uint8_t configuration[9] = { 9, 2, 32, 0, 1, 1, 0, 0x80, 50 };
        memcpy(buffer, configuration, sizeof configuration);
        *transferred = sizeof configuration;
    } else if (type == 3 && index < sizeof Strings / sizeof *Strings) { /* string: UTF-16LE */
        size_t n = strlen(Strings[index]);
        buffer[0] = (uint8_t)(2 + 2 * n);
        buffer[1] = 3;
        for (size_t i = 0; i < n; i++) buffer[2 + 2 * i] = (uint8_t)Strings[index][i];
        *transferred = buffer[0];
    } else {
        return 0;
    }
    return 1;
}

int WinUsb_QueryInterfaceSettings(void *handle, uint8_t alternate, uint8_t *descriptor)
{
    uint8_t interface[9] = { 9, 4, 0, 0, 2, 0xFF, 0, 0, 0 }; /* two endpoints */
    memcpy(descriptor, interface, sizeof interface);
    return 1;
}

int WinUsb_QueryPipe(void *handle, uint8_t alternate, uint8_t index, WINUSB_PIPE_INFORMATION *pipe)
{
    if (index > 1) return 0;
    pipe->PipeType = 2; /* bulk */
    pipe->PipeId = index == 0 ? 0x81 : 0x01; /* IN, then OUT */
    pipe->MaximumPacketSize = 64;
    pipe->Interval = 0;
    return 1;
}

int WinUsb_SetPipePolicy(void *handle, uint8_t pipe, uint32_t type, uint32_t length, void *value) { return 1; }

int WinUsb_ReadPipe(void *handle, uint8_t pipe, uint8_t *buffer, uint32_t length, uint32_t *transferred, void *overlapped)
{
    ssize_t n = panel >= 0 ? recv(panel, buffer, length, 0) : -1;
    if (n <= 0) return 0;
    *transferred = (uint32_t)n;
    return 1;
}

int WinUsb_WritePipe(void *handle, uint8_t pipe, const uint8_t *buffer, uint32_t length, uint32_t *transferred, void *overlapped)
{
    if (panel < 0 || send(panel, buffer, length, MSG_NOSIGNAL) != (ssize_t)length) return 0;
    *transferred = length;
    return 1;
}

int WinUsb_ResetPipe(void *handle, uint8_t pipe) { return 1; }
int WinUsb_AbortPipe(void *handle, uint8_t pipe) { return 1; }
int WinUsb_ControlTransfer(void *handle, uint64_t setup, uint8_t *buffer, uint32_t length, uint32_t *transferred, void *overlapped) { return 0; }
