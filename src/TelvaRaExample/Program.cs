/*
 * Prints each character of a string as a text dot matrix. The font comes from the first two
 * arguments, TestSize gives one square size for all glyphs, and each glyph bitmap from GetDot is
 * placed into that square by DotInSize before being drawn row by row.
 */
using System;
using System.Drawing;
using TelvaRa;

namespace TelvaRaExample
{
    //示例：TelvaRaExample.exe 字体名 字号 字符串
    //把字符串中每个字符的点阵按 TestSize 得到的尺寸打印出来，# 为点亮，. 为不亮
    static class Program
    {
        static void Main(string[] args)
        {
            // All three arguments are required; a missing one or a size that cannot be parsed
            // throws and ends the program.
            Font font = new Font(args[0], float.Parse(args[1]));
            uint size = GetDotFromTrueType.TestSize(font);
            Console.WriteLine("字体 " + font.Name + "，点阵 " + size + "x" + size);
            foreach (char ch in args[2])
            {
                GetDotFromTrueType.GLYPHMETRICS gm = new GetDotFromTrueType.GLYPHMETRICS();
                // GetDot fills gm, and DotInSize needs that gm to position the glyph inside the
                // square.
                bool[,] dot = GetDotFromTrueType.GetDot(font, GetDotFromTrueType.GetGB2312Coding(ch), ref gm);
                bool[,] square = GetDotFromTrueType.DotInSize(dot, size, gm, new Point(0, 0));
                Console.WriteLine(ch);
                for (int y = 0; y < size; y++)
                {
                    // The matrix is indexed [x, y], so x is the inner loop and each printed line
                    // is one row.
                    for (int x = 0; x < size; x++)
                        Console.Write(square[x, y] ? '#' : '.');
                    Console.WriteLine();
                }
            }
        }
    }
}
