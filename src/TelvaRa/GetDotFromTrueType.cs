/*
 * Renders one character of a GDI font as a monochrome bitmap through GetGlyphOutline and turns it
 * into a bool grid indexed [x, y]. GetDot does the native work and also fills the GLYPHMETRICS the
 * caller passes in. TestSize runs GetDot on seven sample characters to find the largest glyph
 * side. DotInSize then places a glyph grid into a square of that side, using the metrics from the
 * same GetDot call. TestSize passes characters to GetDot as codes built by GetGB2312Coding.
 */
using System;
using System.Drawing;
using System.Text;
using System.Runtime.InteropServices;

namespace TelvaRa
{
    public static class GetDotFromTrueType
    {
        //根据指定字符在内存中创建点阵数据
        [DllImport("gdi32.dll")]
        public static extern int GetGlyphOutline(
            IntPtr hdc,// handle to DC
            uint uChar,// character to query
            uint fuFormat,// data format
            out GLYPHMETRICS lpgm,// glyph metrics
            uint cbBuffer,// size of data buffer
            IntPtr lpBuffer,// data buffer
            ref MAT2 lpmat2// transformation matrix
            );
        //把对象obj选入到指定的设备描述表里
        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(
            IntPtr hdc,//handle to DC
            IntPtr obj//handle to object
            );
        //删除逻辑对象(字体等)，释放它占用的系统资源
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr obj);

        //获得点阵
        //返回一个二维数组，数组长和宽等于得到的点阵的长和宽
        public static bool[,] GetDot(Font font, uint ch, ref GLYPHMETRICS gm)
        {
            // Uses a screen device context, so no window is needed; the DC is released before the
            // Graphics is disposed.
            Graphics g = Graphics.FromHwnd(IntPtr.Zero);//获得指定窗口某部分或者整个显示输出的GDI图形对象
            IntPtr hDC = g.GetHdc();//返回与图形相关联的设备上下文的句柄

            IntPtr hFont = font.ToHfont();//返回字体的句柄
            // The previous font is kept so it can be selected back in before hFont is deleted,
            // because a font still selected into a DC should not be deleted.
            IntPtr hOldFont = SelectObject(hDC, hFont);//把对象obj选入到指定的设备描述表里，返回原来的字体

            //下面计算显示此字符串所需的总空间
            MAT2 m = new MAT2();
            // FIXED is a struct, so each assignment copies fx. Setting value on eM11 and eM22
            // leaves eM12 and eM21 at zero, which gives the identity matrix with no scaling or
            // rotation.
            FIXED fx = new FIXED();
            m.eM11 = fx;
            m.eM11.value = 1;
            m.eM12 = fx;
            m.eM21 = fx;
            m.eM22 = fx;
            m.eM22.value = 1;
            // Format 1 is GGO_BITMAP. The first call passes a zero-size buffer so that it returns
            // the byte count the bitmap needs; the second call fills that buffer and writes gm
            // again.
            int intn = GetGlyphOutline(hDC, ch, 1, out gm, 0, IntPtr.Zero, ref m);// out是C#中指定传出参数的修饰符
            IntPtr pBuffer = Marshal.AllocHGlobal(intn);
            GetGlyphOutline(hDC, ch, 1, out gm, (uint)intn, pBuffer, ref m);
            //-------一行中的字节数为4的整倍数，下面的为处理这种情况-----
            byte[] stm = new byte[intn];
            // The bitmap is copied out before the buffer is freed, the font handle is deleted and the DC is released.
            Marshal.Copy(pBuffer, stm, 0, intn);
            Marshal.FreeHGlobal(pBuffer);
            SelectObject(hDC, hOldFont);//选回原来的字体，再删除创建的字体句柄
            DeleteObject(hFont);
            g.ReleaseHdc(hDC);
            g.Dispose();
            //下面将实行转换，C#中不允许使用位域，麻烦！
            int linebyte = ((int)gm.BlackBoxX + 31 >> 5) << 2;//--------正确直接描绘点阵的算法
            bool[,] bl = new bool[gm.BlackBoxX, gm.BlackBoxY];
            // Bits are read most significant first, so for x = 10 the code reads byte 1 of the row
            // with mask 128 >> 2 = 32.
            for (int y = 0; y < gm.BlackBoxY; y++)
                for (int x = 0; x < gm.BlackBoxX; x++)
                    bl[x, y] = (stm[y * linebyte + x / 8] & (128 >> (x % 8))) != 0;//按位与，保留感兴趣的位，看是否为0 ，显示为1，不显示为0
            return bl;
        }

        //测试需要最大的尺寸
        public static uint TestSize(Font font)
        {
            // Returns the largest width or height among the measured glyphs, so the result is a
            // square side that fits each of them.
            uint dsize = 0;
            string GB2312Code = "龖爨戆齉靐龘齉示例学院王小明";
            // Only the first seven characters of the string are measured; the rest are never read.
            for (int i = 0; i < 7; i++)
            {
                uint ch = GetGB2312Coding(GB2312Code[i]);
                GLYPHMETRICS gm = new GLYPHMETRICS();
                // The returned grid is discarded, and only the metrics written into gm are used.
                GetDot(font, ch, ref gm);//获得点阵
                if (gm.BlackBoxX > dsize)
                    dsize = gm.BlackBoxX;
                if (gm.BlackBoxY > dsize)
                    dsize = gm.BlackBoxY;
            }
            return dsize;
        }

        //按指定尺寸重构点阵
        /*重构方式：先保持原点，定义一个Tsize大小的矩阵，把得到的点阵BoolArr直接放到这个矩阵中，超出部分使用false填充
         * 另外可能需要偏移XY*/
        public static bool[,] DotInSize(bool[,] BoolArr /*获得的点阵*/, uint Size, GLYPHMETRICS gm, Point XY /*偏移坐标*/)
        {
            // Cells that map outside the glyph stay false. The glyph is shifted right by
            // GlyphOrigin.x plus XY.X.
            bool[,] bl = new bool[Size, Size];//申请一个Size大小的数组
            for (int y = 0; y < Size; y++)
                for (int x = 0; x < Size; x++)//遍历整个新的点阵
                {
                    int x1 = x - gm.GlyphOrigin.x - XY.X;
                    // The glyph's first row lands at row Size - max(GlyphOrigin.y, BlackBoxY) +
                    // XY.Y. For example, with Size 16, origin y 14 and BlackBoxY 12, the max is
                    // 14, so y = 2 maps to glyph row 0.
                    int y1 = y - (int)Size +
                             (int)(gm.GlyphOrigin.y > gm.BlackBoxY ? (uint)gm.GlyphOrigin.y : gm.BlackBoxY) - XY.Y;
                    //如果没有超出新点阵的范围且没有超出原始点阵范围，则保持原始点阵的值，否则赋值为false
                    if ((x1 >= 0) && (y1 >= 0) && (x1 < gm.BlackBoxX) && (y1 < gm.BlackBoxY))
                        bl[x, y] = BoolArr[x1, y1];
                    else
                        bl[x, y] = false;
                }
            return bl;
        }

        //获得GB2312编码
        public static uint GetGB2312Coding(char ch)
        {
            Encoding gb2312 = Encoding.GetEncoding("GB2312");
            byte[] bte = gb2312.GetBytes(new char[] { ch });//把字符串转换为指定编码的编码后字节数组
            // A single-byte result is returned as is, and a two-byte result is combined high byte
            // first, so bytes 0xB0 0xA1 give 0xB0A1.
            uint code = bte[0];
            if (bte.Length > 1)
            {
                code = code * 256 + bte[1];
            }

            return code;
        }

        //------------GetGlyphOutline的结构------------
        //FIXED用于为定点数
        public struct FIXED
        {
            /// <summary>
            /// This is the 16.16 fixed-point layout: the fraction word comes first, then the
            /// integer part, and this order is what gets marshalled.
            /// </summary>
            public ushort fract;//是16位无符号整数
            public short value;//是16位带符号整数
        }

        /// <summary>
        /// Field order mirrors the Win32 GLYPHMETRICS structure that the native call writes into.
        /// </summary>
        public struct GLYPHMETRICS//符号数据
        {
            public uint BlackBoxX;//描点的宽度
            public uint BlackBoxY;//描点的长度
            [MarshalAs(UnmanagedType.Struct)]public POINT GlyphOrigin;//水平和垂直地从绘图设备的当前点坐标到符号的原始坐标
            public short CellIncX;//水平数值
            public short CellIncY;//垂直数值
        }

        //转换矩阵结构MAT2
        public struct MAT2//坐标转换使用的矩阵
        {
            /// <summary>
            /// The four entries form the 2x2 transform applied to the glyph, which GetDot sets to
            /// identity.
            /// </summary>
            [MarshalAs(UnmanagedType.Struct)]public FIXED eM11;//矩阵里的变换常量
            [MarshalAs(UnmanagedType.Struct)]public FIXED eM12;
            [MarshalAs(UnmanagedType.Struct)]public FIXED eM21;
            [MarshalAs(UnmanagedType.Struct)]public FIXED eM22;
        }

        /// <summary>
        /// Two sequential ints matching the Win32 POINT layout used inside GLYPHMETRICS.
        /// </summary>
        public struct POINT//点位置的数据
        {
            public int x;
            public int y;
        }
    }
}
