/* Stand-in for the native engine libraries that can't be had here (Rig.PluginManager.dll,
 * Rig.3DEngine.dll, Rig.Model.dll, Rig.DeviceManager.dll); it is no engine. Each rigCreate... and
 * rigDestroy... entry point asks the managed stand-in (Rig.Native.dll beside this library, class
 * Rig.Native.Host) through the embedding API of the Mono runtime it runs in, and hands back a native
 * COM object that forwards QueryInterface to the managed object's COM callable wrapper. rigWrap does
 * the same for the objects the managed stand-in returns. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <limits.h>
#include <stdlib.h>
#include <string.h>
#include <mono/metadata/appdomain.h>
#include <mono/metadata/assembly.h>
#include <mono/metadata/class.h>
#include <mono/metadata/object.h>

#define E_NOTIMPL ((int)0x80004001)
#define E_FAIL ((int)0x80004005)

typedef struct Wrapper { void **vtbl; unsigned refs; void *inner; } Wrapper;
typedef int (*QueryInterfaceFn)(void *, const void *, void **);
typedef unsigned (*ReleaseFn)(void *);

static const unsigned char IID_IUnknown[16] = { 0, 0, 0, 0, 0, 0, 0, 0, 0xC0, 0, 0, 0, 0, 0, 0, 0x46 };

static int QueryInterface(Wrapper *w, const void *iid, void **ppv)
{
    if (memcmp(iid, IID_IUnknown, 16) == 0) {
        __sync_add_and_fetch(&w->refs, 1);
        *ppv = w;
        return 0;
    }
    return ((QueryInterfaceFn)(*(void ***)w->inner)[0])(w->inner, iid, ppv);
}

static unsigned AddRef(Wrapper *w) { return __sync_add_and_fetch(&w->refs, 1); }

static unsigned Release(Wrapper *w)
{
    unsigned refs = __sync_sub_and_fetch(&w->refs, 1);
    if (refs == 0) {
        ((ReleaseFn)(*(void ***)w->inner)[2])(w->inner);
        free(w);
    }
    return refs;
}

static void *wrapperVtbl[] = { (void *)QueryInterface, (void *)AddRef, (void *)Release };

void *rigWrap(void *inner)
{
    Wrapper *w = malloc(sizeof *w);
    w->vtbl = wrapperVtbl;
    w->refs = 1;
    w->inner = inner;
    return w;
}

static void *call(const char *entry, void *arg)
{
    Dl_info info;
    char path[PATH_MAX];
    char *slash;
    MonoDomain *domain = mono_domain_get();
    MonoAssembly *assembly;
    MonoClass *host;
    MonoMethod *method;
    MonoObject *result, *exception = NULL;
    void *args[2];

    if (!dladdr((void *)call, &info) || strlen(info.dli_fname) + sizeof "Rig.Native.dll" > sizeof path)
        return NULL;
    strcpy(path, info.dli_fname);
    slash = strrchr(path, '/');
    strcpy(slash ? slash + 1 : path, "Rig.Native.dll");
    if (!(assembly = mono_domain_assembly_open(domain, path))
        || !(host = mono_class_from_name(mono_assembly_get_image(assembly), "Rig.Native", "Host"))
        || !(method = mono_class_get_method_from_name(host, "Call", 2)))
        return NULL;
    args[0] = mono_string_new(domain, entry);
    args[1] = &arg;
    result = mono_runtime_invoke(method, NULL, args, &exception);
    return exception || !result ? NULL : *(void **)mono_object_unbox(result);
}

int rigCreatePluginManager(void **manager) { return (*manager = call("rigCreatePluginManager", NULL)) ? 0 : E_FAIL; }
void rigDestroyPluginManager(void) { call("rigDestroyPluginManager", NULL); }
int rigCreateModelEngine(void **engine) { return (*engine = call("rigCreateModelEngine", NULL)) ? 0 : E_FAIL; }
void rigDestroyModelEngine(void) { call("rigDestroyModelEngine", NULL); }
int rigCreateDeviceManager(void *extensionProvider, void **manager)
{
    return (*manager = call("rigCreateDeviceManager", extensionProvider)) ? 0 : E_FAIL;
}
void rigDestroyDeviceManager(void) { call("rigDestroyDeviceManager", NULL); }

/* The renderer needs the shell's window, which only WPF on Windows gives. */
int rigCreate3DEngine(void *initParams, void **engine) { *engine = NULL; return E_NOTIMPL; }
void rigDestroy3DEngine(void) { }
