/* Stand-in for gdi32's AddFontResource on Linux: hands the file to fontconfig,
   which adds it to this process's fonts. */
#include <stddef.h>
#include <fontconfig/fontconfig.h>

int AddFontResource(const char *file)
{
    return FcConfigAppFontAddFile(NULL, (const FcChar8 *)file) ? 1 : 0;
}
