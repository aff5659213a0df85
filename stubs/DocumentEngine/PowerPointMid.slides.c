/* The presentation engine's slides in its stand-in, written by hand (GenerateStandIns.cs includes this file in
   PowerPointMid's source in place of these entry points): a presentation (the zeroed block of new_PowerPointDocument)
   keeps its count of slides, one once it is created or opened; an inserted slide adds one, and duplicating or deleting a
   selection adds or takes away the selection's count (one slide's, or the count of the IntVector it is made of). The
   slides' size is 16:9, 960 by 540, read through CommonDotNetBE's SizeF getters. Nothing is drawn, so a slide holds no
   hyperlink: hitHyperlink answers none (a null handle). */
typedef struct { int slides; } presentation;

typedef struct { int count; } slide_selection;

EXPORT int CSharp_DocumentLibrary_PowerPointDocument_createNew(void *a0, void *a1)
{
    ((presentation *)a0)->slides = 1;
    return 1;
}

EXPORT int CSharp_DocumentLibrary_PowerPointDocument_open(void *a0, void *a1, void *a2)
{
    ((presentation *)a0)->slides = 1;
    return 1;
}

EXPORT int CSharp_DocumentLibrary_PowerPointDocument_getSlidesCount(void *a0)
{
    return ((presentation *)a0)->slides;
}

EXPORT void *CSharp_DocumentLibrary_PowerPointDocument_getSlideSize(void *a0)
{
    size_f *size = empty_handle();
    size->width = 960;
    size->height = 540;
    return size;
}

EXPORT void CSharp_DocumentLibrary_PowerPointDocument_insertSlide__SWIG_0(void *a0, int a1)
{
    ((presentation *)a0)->slides++;
}

EXPORT void CSharp_DocumentLibrary_PowerPointDocument_insertSlide__SWIG_1(void *a0, int a1, int a2)
{
    ((presentation *)a0)->slides++;
}

EXPORT void *CSharp_DocumentLibrary_new_SlideSelection__SWIG_1(int a0)
{
    slide_selection *selection = empty_handle();
    selection->count = 1;
    return selection;
}

EXPORT void *CSharp_DocumentLibrary_new_SlideSelection__SWIG_2(void *a0, int a1)
{
    slide_selection *selection = empty_handle();
    selection->count = ((int_vector *)a0)->count;
    return selection;
}

EXPORT void CSharp_DocumentLibrary_PowerPointDocument_duplicateSlides(void *a0, void *a1)
{
    ((presentation *)a0)->slides += ((slide_selection *)a1)->count;
}

EXPORT void CSharp_DocumentLibrary_PowerPointDocument_deleteSlides(void *a0, void *a1)
{
    ((presentation *)a0)->slides -= ((slide_selection *)a1)->count;
}

EXPORT void *CSharp_DocumentLibrary_PowerPointDocument_hitHyperlink(void *a0, int a1, void *a2)
{
    return NULL;
}
