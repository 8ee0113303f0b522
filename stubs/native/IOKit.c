/* Stand-in for macOS IOKit (/System/Library/Frameworks/IOKit.framework/IOKit), headless: the
 * calls UsbMonitoring makes, over USB devices listed in the text file that the environment
 * variable IOKIT_USB_DEVICES names, one device a line: "vendor product location" (numbers, 0x for
 * hex; other lines are skipped). A notification port's run loop source reads the file again on each
 * turn of its run loop: a line added is a device arriving, a line removed a device leaving.
 * io_object_t is pointer-sized here, as the C# declarations take it; a released object's handle
 * stays dead, so releasing it again gives an error, as a dead port name does. A CFUUIDRef is read
 * as the address of its 16 bytes, as Velbebex.Interop.MacOSX.CFUUIDBytes.GetRef gives it. */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int32_t IOReturn;
typedef uintptr_t io_object_t;
typedef void (*IOServiceMatchingCallback)(void *refCon, io_object_t iterator);

#define kIOReturnSuccess 0
#define kIOReturnBadArgument ((IOReturn)0xe00002c2)
#define kIOReturnUnsupported ((IOReturn)0xe00002c7)
#define E_NOINTERFACE ((int32_t)0x80000004)

typedef struct { uint8_t bytes[16]; } CFUUIDBytes;
static const CFUUIDBytes kIOUSBDeviceUserClientTypeID = {{0x9d, 0xc7, 0xb7, 0x80, 0x9e, 0xc0, 0x11, 0xd4, 0xa5, 0x4f, 0x00, 0x0a, 0x27, 0x05, 0x28, 0x61}};
static const CFUUIDBytes kIOCFPlugInInterfaceID = {{0xc2, 0x44, 0xe8, 0x58, 0x10, 0x9c, 0x11, 0xd4, 0x91, 0xd4, 0x00, 0x50, 0xe4, 0xc6, 0x42, 0x6f}};
static const CFUUIDBytes kIOUSBDeviceInterfaceID = {{0x5c, 0x81, 0x87, 0xd0, 0x9e, 0xf3, 0x11, 0xd4, 0x8b, 0x45, 0x00, 0x0a, 0x27, 0x05, 0x28, 0x61}};

typedef struct { uint16_t vendor, product; uint32_t location; } device;
typedef struct { device *items; size_t count, capacity; } device_list;

static void list_add(device_list *list, device d) {
    if (list->count == list->capacity) {
        list->capacity = list->capacity ? 2 * list->capacity : 8;
        list->items = realloc(list->items, list->capacity * sizeof(device));
    }
    list->items[list->count++] = d;
}

static int list_has(const device_list *list, device d) {
    for (size_t i = 0; i < list->count; i++)
        if (!memcmp(&list->items[i], &d, sizeof d)) return 1;
    return 0;
}

static void list_free(device_list *list) {
    free(list->items);
    memset(list, 0, sizeof *list);
}

static device_list read_devices(void) {
    device_list list = {0};
    const char *path = getenv("IOKIT_USB_DEVICES");
    FILE *file = path ? fopen(path, "r") : NULL;
    char line[256];
    while (file && fgets(line, sizeof line, file)) {
        char *p = line, *end;
        unsigned long v[3];
        int n = 0;
        for (; n < 3; n++, p = end) {
            v[n] = strtoul(p, &end, 0);
            if (end == p) break;
        }
        if (n == 3 && v[0] <= 0xffff && v[1] <= 0xffff && v[2] <= 0xffffffffUL)
            list_add(&list, (device){(uint16_t)v[0], (uint16_t)v[1], (uint32_t)v[2]});
    }
    if (file) fclose(file);
    return list;
}

/* io_object_t: services and iterators, by handle (slot and generation). */
enum { SERVICE = 1, ITERATOR };
typedef struct { int kind; device dev; device_list list; size_t next; int notifying; } object;
typedef struct { uint32_t generation; object *obj; } slot;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static slot *slots;
static size_t slot_count;

static io_object_t new_object(object *o) {
    size_t i = 0;
    while (i < slot_count && slots[i].obj) i++;
    if (i == slot_count) {
        slot_count = slot_count ? 2 * slot_count : 64;
        slots = realloc(slots, slot_count * sizeof(slot));
        memset(slots + i, 0, (slot_count - i) * sizeof(slot));
    }
    slots[i].obj = o;
    return ((io_object_t)++slots[i].generation << 32) | (i + 1);
}

static object *get_object(io_object_t handle, int kind) {
    size_t i = (size_t)(handle & 0xffffffffu) - 1;
    if (!handle || i >= slot_count || slots[i].generation != (uint32_t)(handle >> 32)) return NULL;
    object *o = slots[i].obj;
    return o && o->kind == kind ? o : NULL;
}

static io_object_t new_iterator(device_list list, int notifying) {
    object *o = calloc(1, sizeof *o);
    o->kind = ITERATOR;
    o->list = list;
    o->notifying = notifying;
    return new_object(o);
}

/* Matching dictionaries: the class name to match; the calls that take one consume it. */
typedef struct { char class_name[128]; } matching;

static int matches_usb_devices(matching *m) {
    int usb = strcmp(m->class_name, "IOUSBDevice") == 0;
    free(m);
    return usb;
}

IOReturn IOMasterPort(uint32_t bootstrap_port, uint32_t *master_port) {
    *master_port = 1;
    return kIOReturnSuccess;
}

void *IOServiceMatching(const char *class_name) {
    matching *m = calloc(1, sizeof *m);
    strncpy(m->class_name, class_name, sizeof m->class_name - 1);
    return m;
}

IOReturn IOServiceGetMatchingServices(uint32_t master_port, void *match, io_object_t *iterator) {
    if (!match) return kIOReturnBadArgument;
    device_list list = {0};
    if (matches_usb_devices(match)) list = read_devices();
    pthread_mutex_lock(&lock);
    *iterator = new_iterator(list, 0);
    pthread_mutex_unlock(&lock);
    return kIOReturnSuccess;
}

io_object_t IOIteratorNext(io_object_t iterator) {
    io_object_t service = 0;
    pthread_mutex_lock(&lock);
    object *it = get_object(iterator, ITERATOR);
    if (it && it->next < it->list.count) {
        object *o = calloc(1, sizeof *o);
        o->kind = SERVICE;
        o->dev = it->list.items[it->next++];
        service = new_object(o);
        /* A notification's iterator keeps only what is still to come. */
        if (it->notifying && it->next == it->list.count) it->next = it->list.count = 0;
    }
    pthread_mutex_unlock(&lock);
    return service;
}

void IOIteratorReset(io_object_t iterator) {
    pthread_mutex_lock(&lock);
    object *it = get_object(iterator, ITERATOR);
    if (it) it->next = 0;
    pthread_mutex_unlock(&lock);
}

int IOIteratorIsValid(io_object_t iterator) {
    pthread_mutex_lock(&lock);
    int valid = get_object(iterator, ITERATOR) != NULL;
    pthread_mutex_unlock(&lock);
    return valid;
}

IOReturn IOObjectRelease(io_object_t handle) {
    pthread_mutex_lock(&lock);
    object *o = get_object(handle, SERVICE);
    if (!o) o = get_object(handle, ITERATOR);
    if (o) {
        slots[(handle & 0xffffffffu) - 1].obj = NULL;
        list_free(&o->list);
        free(o);
    }
    pthread_mutex_unlock(&lock);
    return o ? kIOReturnSuccess : kIOReturnBadArgument;
}

/* The plug-in and USB device interfaces: COM-style objects whose first field is their vtable. */
typedef struct { const void *vtable; uint32_t references; device dev; } interface;

static int32_t QueryInterface(void *self, CFUUIDBytes iid, void **result);
static uint32_t AddRef(void *self) { return ++((interface *)self)->references; }
static uint32_t Release(void *self) {
    interface *i = self;
    uint32_t left = --i->references;
    if (!left) free(i);
    return left;
}

static IOReturn GetDeviceVendor(void *self, uint16_t *vendor) { *vendor = ((interface *)self)->dev.vendor; return kIOReturnSuccess; }
static IOReturn GetDeviceProduct(void *self, uint16_t *product) { *product = ((interface *)self)->dev.product; return kIOReturnSuccess; }
static IOReturn GetLocationID(void *self, uint32_t *location) { *location = ((interface *)self)->dev.location; return kIOReturnSuccess; }

/* IUnknown, as IOCFPlugInInterface begins. */
static const void *plugin_vtable[] = {NULL, (void *)QueryInterface, (void *)AddRef, (void *)Release};
/* IOUSBDeviceInterface up to GetLocationID: IUnknown, then CreateDeviceAsyncEventSource,
 * GetDeviceAsyncEventSource, CreateDeviceAsyncPort, GetDeviceAsyncPort, USBDeviceOpen,
 * USBDeviceClose, GetDeviceClass, GetDeviceSubClass, GetDeviceProtocol, GetDeviceVendor,
 * GetDeviceProduct, GetDeviceReleaseNumber, GetDeviceAddress, GetDeviceBusPowerAvailable,
 * GetDeviceSpeed, GetNumberOfConfigurations, GetLocationID; what nothing calls is left empty. */
static const void *device_vtable[] = {
    NULL, (void *)QueryInterface, (void *)AddRef, (void *)Release,
    NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL,
    (void *)GetDeviceVendor, (void *)GetDeviceProduct,
    NULL, NULL, NULL, NULL, NULL,
    (void *)GetLocationID};

static interface *new_interface(const void *vtable, device dev) {
    interface *i = calloc(1, sizeof *i);
    i->vtable = vtable;
    i->references = 1;
    i->dev = dev;
    return i;
}

static int32_t QueryInterface(void *self, CFUUIDBytes iid, void **result) {
    if (memcmp(&iid, &kIOUSBDeviceInterfaceID, sizeof iid)) {
        *result = NULL;
        return E_NOINTERFACE;
    }
    *result = new_interface(device_vtable, ((interface *)self)->dev);
    return 0;
}

IOReturn IOCreatePlugInInterfaceForService(io_object_t service, const CFUUIDBytes *plugin_type, const CFUUIDBytes *interface_type, void **plugin, int32_t *score) {
    if (memcmp(plugin_type, &kIOUSBDeviceUserClientTypeID, sizeof(CFUUIDBytes)) || memcmp(interface_type, &kIOCFPlugInInterfaceID, sizeof(CFUUIDBytes)))
        return kIOReturnUnsupported;
    pthread_mutex_lock(&lock);
    object *o = get_object(service, SERVICE);
    device dev = o ? o->dev : (device){0};
    pthread_mutex_unlock(&lock);
    if (!o) return kIOReturnBadArgument;
    *plugin = new_interface(plugin_vtable, dev);
    *score = 0;
    return kIOReturnSuccess;
}

/* Notification ports. The run loop source is a CFRunLoopSourceContext (version 0) whose perform
 * reads the device list again and calls back each notification that has new entries. */
typedef struct {
    intptr_t version;
    void *info;
    void *retain, *release, *copy_description, *equal, *hash, *schedule, *cancel;
    void (*perform)(void *info);
} CFRunLoopSourceContext;

typedef struct notification {
    struct notification *next;
    int arrival, usb;
    io_object_t iterator;
    device_list seen;
    IOServiceMatchingCallback callback;
    void *ref_con;
} notification;

typedef struct { CFRunLoopSourceContext source; notification *notifications; } notification_port;

static void perform(void *info) {
    notification_port *port = info;
    device_list now = read_devices();
    size_t count = 0;
    notification *due[64];
    pthread_mutex_lock(&lock);
    for (notification *n = port->notifications; n; n = n->next) {
        object *it = get_object(n->iterator, ITERATOR);
        if (!n->usb || !it) continue;
        device_list *from = n->arrival ? &now : &n->seen, *against = n->arrival ? &n->seen : &now;
        int changed = 0;
        for (size_t i = 0; i < from->count; i++)
            if (!list_has(against, from->items[i])) list_add(&it->list, from->items[i]), changed = 1;
        n->seen.count = 0;
        for (size_t i = 0; i < now.count; i++) list_add(&n->seen, now.items[i]);
        if (changed && count < 64) due[count++] = n;
    }
    pthread_mutex_unlock(&lock);
    for (size_t i = 0; i < count; i++) due[i]->callback(due[i]->ref_con, due[i]->iterator);
    list_free(&now);
}

void *IONotificationPortCreate(uint32_t master_port) {
    notification_port *port = calloc(1, sizeof *port);
    port->source.info = port;
    port->source.perform = perform;
    return port;
}

void *IONotificationPortGetRunLoopSource(void *port) {
    return &((notification_port *)port)->source;
}

void IONotificationPortDestroy(void *p) {
    notification_port *port = p;
    pthread_mutex_lock(&lock);
    while (port->notifications) {
        notification *n = port->notifications;
        port->notifications = n->next;
        list_free(&n->seen);
        free(n);
    }
    pthread_mutex_unlock(&lock);
    free(port);
}

IOReturn IOServiceAddMatchingNotification(void *p, const char *type, void *match, IOServiceMatchingCallback callback, void *ref_con, io_object_t *iterator) {
    int arrival = !strcmp(type, "IOServicePublish") || !strcmp(type, "IOServiceFirstMatch") || !strcmp(type, "IOServiceMatched");
    if (!p || !match || (!arrival && strcmp(type, "IOServiceTerminate"))) {
        free(match);
        return kIOReturnBadArgument;
    }
    notification_port *port = p;
    notification *n = calloc(1, sizeof *n);
    n->arrival = arrival;
    n->usb = matches_usb_devices(match);
    if (n->usb) n->seen = read_devices();
    n->callback = callback;
    n->ref_con = ref_con;
    /* An arrival notification's iterator first holds every device already there. */
    device_list first = {0};
    for (size_t i = 0; arrival && i < n->seen.count; i++) list_add(&first, n->seen.items[i]);
    pthread_mutex_lock(&lock);
    n->iterator = *iterator = new_iterator(first, 1);
    n->next = port->notifications;
    port->notifications = n;
    pthread_mutex_unlock(&lock);
    return kIOReturnSuccess;
}
