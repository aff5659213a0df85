/* The spreadsheet engine's document events in its stand-in, written by hand (GenerateStandIns.cs includes this file in
   ExcelLib's source in place of these entry points): the events subscriber keeps its director's callbacks (OnEvent and
   Release), the engine keeps the subscriber that ExcelLib.SetEventsSubscriber hands it, and a new or opened workbook
   raises evtDocLoaded through it, on which the program takes the workbook as loaded. */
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

EXPORT void CSharp_ExcelLibInterop_NewDocument(void *a0)
{
    raise_doc_loaded();
}

EXPORT int CSharp_ExcelLibInterop_OpenDocument(void *a0, void *a1)
{
    raise_doc_loaded();
    return 0;
}
