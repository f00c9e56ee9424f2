/* 替身(stand-in)：libgdiplus 没有 gdi32.dll 的 SelectObject、DeleteObject 和 GetGlyphOutline，这里按 GetDotFromTrueType.cs 的调用补上。
 * 字体的名称和像素大小取自 libgdiplus，字体文件由 fontconfig 查找，字形由 FreeType 按每点一位光栅化。
 * 只做 GGO_BITMAP(格式 1)；uChar 是 GB2312/GBK 编码(高字节在前，ASCII 为一个字节)；变换矩阵只会是单位矩阵，不处理。 */
#include <stdint.h>
#include <string.h>
#include <iconv.h>
#include <fontconfig/fontconfig.h>
#include <ft2build.h>
#include FT_FREETYPE_H

typedef struct { uint32_t BlackBoxX, BlackBoxY; int32_t x, y; int16_t CellIncX, CellIncY; } GLYPHMETRICS;
typedef struct {
    int32_t lfHeight, lfWidth, lfEscapement, lfOrientation, lfWeight;
    uint8_t lfItalic, lfUnderline, lfStrikeOut, lfCharSet, lfOutPrecision, lfClipPrecision, lfQuality, lfPitchAndFamily;
    uint16_t lfFaceName[32];
} LOGFONTW;
int GdipGetLogFontW(void *font, void *graphics, LOGFONTW *logfont);

#define GDI_ERROR (-1)
#define SLOTS 16
static void *dcs[SLOTS], *fonts[SLOTS]; /* 每个设备上下文选入的字体 */
static int next_slot;
static FT_Library library;

void *SelectObject(void *hdc, void *obj)
{
    for (int i = 0; i < SLOTS; i++)
        if (dcs[i] == hdc) {
            void *old = fonts[i];
            fonts[i] = obj;
            return old;
        }
    dcs[next_slot] = hdc;
    fonts[next_slot] = obj;
    next_slot = (next_slot + 1) % SLOTS;
    return NULL;
}

/* Mono 的 Font.ToHfont 返回 Font 自己的 GpFont*，由 Font 释放；删除时只让设备上下文不再引用它 */
int DeleteObject(void *obj)
{
    for (int i = 0; i < SLOTS; i++)
        if (fonts[i] == obj)
            fonts[i] = NULL;
    return 1;
}

static void convert(const char *to, const char *from, char *in, size_t in_size, char *out, size_t out_size)
{
    iconv_t cd = iconv_open(to, from);
    if (cd == (iconv_t)-1)
        return;
    iconv(cd, &in, &in_size, &out, &out_size);
    iconv_close(cd);
}

int GetGlyphOutline(void *hdc, uint32_t uChar, uint32_t format, GLYPHMETRICS *gm, uint32_t size, uint8_t *buffer, const void *mat2)
{
    void *font = NULL;
    LOGFONTW lf;
    char face[128] = {0}, code[2] = {(char)(uChar >> 8), (char)uChar};
    uint32_t ucs = 0;
    for (int i = 0; i < SLOTS; i++)
        if (dcs[i] == hdc)
            font = fonts[i];
    if (format != 1 || font == NULL || GdipGetLogFontW(font, hdc, &lf) != 0)
        return GDI_ERROR;
    convert("UTF-8", "UTF-16LE", (char *)lf.lfFaceName, sizeof lf.lfFaceName, face, sizeof face - 1);
    size_t length = uChar > 0xFF ? 2 : 1; /* 双字节时高位在前，ASCII 只取低字节 */
    convert("UTF-32LE", "GBK", code + 2 - length, length, (char *)&ucs, sizeof ucs);

    /* 由 fontconfig 找到字体文件 */
    FcPattern *pattern = FcPatternBuild(NULL, FC_FAMILY, FcTypeString, face, (char *)NULL);
    FcResult result;
    FcChar8 *file;
    int index = 0, count = GDI_ERROR;
    FcConfigSubstitute(NULL, pattern, FcMatchPattern);
    FcDefaultSubstitute(pattern);
    FcPattern *match = FcFontMatch(NULL, pattern, &result);
    FT_Face ft;
    if (match != NULL && FcPatternGetString(match, FC_FILE, 0, &file) == FcResultMatch
        && FcPatternGetInteger(match, FC_INDEX, 0, &index) == FcResultMatch
        && (library != NULL || FT_Init_FreeType(&library) == 0)
        && FT_New_Face(library, (const char *)file, index, &ft) == 0) {
        FT_Set_Pixel_Sizes(ft, 0, lf.lfHeight < 0 ? -lf.lfHeight : lf.lfHeight);
        if (FT_Load_Char(ft, ucs, FT_LOAD_RENDER | FT_LOAD_TARGET_MONO) == 0) {
            FT_GlyphSlot glyph = ft->glyph;
            FT_Bitmap *bitmap = &glyph->bitmap;
            int line = ((bitmap->width + 31) >> 5) << 2; /* 每行补足为 4 字节的整倍数，高位在前 */
            gm->BlackBoxX = bitmap->width;
            gm->BlackBoxY = bitmap->rows;
            gm->x = glyph->bitmap_left;
            gm->y = glyph->bitmap_top;
            gm->CellIncX = glyph->advance.x >> 6;
            gm->CellIncY = 0;
            count = line * bitmap->rows;
            if (buffer != NULL && size >= (uint32_t)count) {
                memset(buffer, 0, count);
                for (unsigned y = 0; y < bitmap->rows; y++)
                    memcpy(buffer + y * line, bitmap->buffer + y * bitmap->pitch, (bitmap->width + 7) / 8);
            }
        }
        FT_Done_Face(ft);
    }
    if (match != NULL)
        FcPatternDestroy(match);
    FcPatternDestroy(pattern);
    return count;
}
