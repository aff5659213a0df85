/* The spreadsheet engine's document events in its stand-in, written by hand (GenerateStandIns.cs includes this file in
   ExcelLib's source in place of these entry points): the events subscriber keeps its director's callbacks (OnEvent and
   Release), the engine keeps the subscriber that ExcelLib.SetEventsSubscriber hands it, and a new or opened workbook
   raises evtDocLoaded through it, on which the program takes the workbook as loaded; an opened one answers the file
   type of its path's extension. A long task's callback and
   progress tracker come as the program's handles, called back through the functions that it registers: printing and
   the export to PDF start and end at once (the stand-in prints and writes nothing). */
typedef struct
{
    int (*on_event)(int type, void *data, const unsigned short *doc_id);
    void (*release)(void);
} events_subscriber;

enum { evtDocLoaded };

static events_subscriber *subscriber;

EXPORT void CSharp_ExcelLibInterop_EventsSubscriber_director_connect(void *a0, void *a1, void *a2)
{
    events_subscriber *connected = a0;
    connected->on_event = a1;
    connected->release = a2;
}

EXPORT void CSharp_ExcelLibInterop_SetEventsSubscriber(void *a0)
{
    subscriber = a0;
}

static void raise_doc_loaded(void)
{
    static const unsigned short doc_id[] = { 0 };
    if (subscriber != NULL && subscriber->on_event != NULL)
        subscriber->on_event(evtDocLoaded, empty_handle(), doc_id);
}

static struct
{
    int (*start)(void *callback);
    void (*end)(void *callback, int result);
    int (*tracker_start)(void *tracker, int operation);
    int (*tracker_finish)(void *tracker, int succeeded);
} async_callbacks;

EXPORT void SWIGRegisterAsyncCallbacks_ExcelLib(void *a0, void *a1, void *a2, void *a3)
{
    async_callbacks.start = a0;
    async_callbacks.end = a1;
    async_callbacks.tracker_start = a2;
    async_callbacks.tracker_finish = a3;
}

EXPORT void CSharp_ExcelLibInterop_Print(void *a0, int a1, void *a2)
{
    async_callbacks.tracker_finish(a2, async_callbacks.tracker_start(a2, 0));
}

EXPORT void CSharp_ExcelLibInterop_ExportToPDFFile(void *a0, void *a1)
{
    async_callbacks.end(a1, async_callbacks.start(a1));
}

EXPORT void CSharp_ExcelLibInterop_NewDocument(void *a0)
{
    raise_doc_loaded();
}

/* The extensions of the file types 1 to 8, as the program's ExcelUtils.FileExtToFileType numbers them. */
static const char *const file_types[] = { ".csv", ".xls", ".xlsx", ".xltx", ".xlsm", ".ods", ".xlt", ".xltm" };

/* The type of the path's extension, compared without case; 0 where the table has none. */
static int file_type(const unsigned short *path)
{
    const unsigned short *extension = NULL;
    for (; *path; path++)
        if (*path == '.')
            extension = path;
        else if (*path == '/' || *path == '\\')
            extension = NULL;
    for (int type = 0; extension != NULL && type < 8; type++)
    {
        const char *name = file_types[type];
        const unsigned short *c = extension;
        while (*name && (*c >= 'A' && *c <= 'Z' ? *c + 32 : *c) == *name)
            name++, c++;
        if (*name == 0 && *c == 0)
            return type + 1;
    }
    return 0;
}

EXPORT int CSharp_ExcelLibInterop_OpenDocument(void *a0, void *a1)
{
    raise_doc_loaded();
    return file_type(a0);
}
