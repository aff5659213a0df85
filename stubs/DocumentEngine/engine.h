/* The empty values that the document engines' stand-ins answer (stubs/DocumentEngine: the functions are generated from
   the DllImport declarations by GenerateStandIns.cs), allocated as the caller's marshaller frees them. */
#include <stdlib.h>
#ifdef _WIN32
#include <windows.h>
#define EXPORT __declspec(dllexport)
#else
#define EXPORT __attribute__((visibility("default")))
#endif

typedef struct { unsigned int data1; unsigned short data2, data3; unsigned char data4[8]; } guid;

/* A handle (IntPtr): a new zeroed block, on which the SWIG proxies are built. The stand-in's delete functions do
   nothing, so it is never freed. */
static void *empty_handle(void) { return calloc(1, 64); }

/* An empty string, char* or wchar_t*: the marshaller frees it with CoTaskMemFree (Windows) or free (Mono). */
static void *empty_string(void)
{
#ifdef _WIN32
    void *string = CoTaskMemAlloc(4);
    ZeroMemory(string, 4);
    return string;
#else
    return calloc(1, 4);
#endif
}

/* An empty BSTR: Mono's own on Linux is a block with its length in bytes before the characters, freed with free. */
static void *empty_bstr(void)
{
#ifdef _WIN32
    return SysAllocString(L"");
#else
    unsigned int *bstr = calloc(1, 8);
    return bstr + 1;
#endif
}

/* An empty SAFEARRAY of the element type; Mono reads SAFEARRAYs only through Windows' COM, so on Linux none. */
#ifdef _WIN32
#define empty_safearray(type) SafeArrayCreateVector(type, 0, 0)
#else
#define empty_safearray(type) NULL
#endif

/* The blocks that one library's hand-written entry points fill and another's read: a vector's count of items
   (CommonDotNetBE's IntVector, which PowerPointMid's slide selection reads) and a size (PowerPointMid's slide size, which
   CommonDotNetBE's SizeF getters read). */
typedef struct { int count; } int_vector;

typedef struct { float width, height; } size_f;
