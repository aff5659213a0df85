/* The values of the document engine's common library in its stand-in that another library's stand-in hands on, written
   by hand (GenerateStandIns.cs includes this file in CommonDotNetBE's source in place of these entry points): an
   IntVector counts the items added to it (the presentation's slide selection reads the count), and a SizeF's getters
   read the size that the block holds (the presentation's slide size). */
EXPORT void CSharp_DocumentLibrary_IntVector_Add(void *a0, int a1)
{
    ((int_vector *)a0)->count++;
}

EXPORT float CSharp_DocumentLibrary_SizeF_width_get(void *a0)
{
    return ((size_f *)a0)->width;
}

EXPORT float CSharp_DocumentLibrary_SizeF_height_get(void *a0)
{
    return ((size_f *)a0)->height;
}
