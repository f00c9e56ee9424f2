/*
 * Checks the dot-matrix helpers against real glyphs of one fixed CJK font and against a hand-made
 * glyph. The row helpers count horizontal strokes, so the tests can tell 一 from 王 without knowing
 * exact pixels. The size test recomputes TestSize from seven sample characters, and DotInSize and
 * GetGB2312Coding are checked against worked values.
 */
using System;
using System.Drawing;
using TelvaRa;
using Xunit;
using GLYPHMETRICS = TelvaRa.GetDotFromTrueType.GLYPHMETRICS;

public class GetDotFromTrueTypeTests
{
    /// <summary>
    /// All tests share this font, and every stroke-count expectation depends on the shapes of this
    /// family.
    /// </summary>
    static readonly Font font = new Font("WenQuanYi Zen Hei", 12);

    static bool[,] Dot(char ch, out GLYPHMETRICS gm)
    {
        gm = new GLYPHMETRICS();
        // GetDot fills gm with the glyph's black-box size and origin, and the tests read those
        // values afterwards.
        return GetDotFromTrueType.GetDot(font, GetDotFromTrueType.GetGB2312Coding(ch), ref gm);
    }

    //大半行都点亮的行属于横画
    static bool InBar(bool[,] dot, int y)
    {
        int lit = 0;
        for (int x = 0; x < dot.GetLength(0); x++)
            if (dot[x, y]) lit++;
        // The row needs strictly more than half its dots lit: in a 10-wide row, 6 lit dots count
        // as a bar and 5 do not.
        return lit * 2 > dot.GetLength(0);
    }

    //横画数：连续的横画行算一画
    static int Bars(bool[,] dot)
    {
        int bars = 0;
        for (int y = 0; y < dot.GetLength(1); y++)
            if (InBar(dot, y) && (y == 0 || !InBar(dot, y - 1))) bars++;
        return bars;
    }

    [Fact]
    public void GetDot_GivesAMatrixOfTheMetricsSizeThatFollowsTheGlyph()
    {
        GLYPHMETRICS gm;
        bool[,] one = Dot('一', out gm);
        // The matrix is [width, height], matching BlackBoxX and BlackBoxY in that order.
        Assert.Equal(new[] { (int)gm.BlackBoxX, (int)gm.BlackBoxY }, new[] { one.GetLength(0), one.GetLength(1) });
        Assert.True(gm.BlackBoxX > gm.BlackBoxY);
        Assert.Equal(1, Bars(one));
        bool[,] wang = Dot('王', out gm);
        Assert.Equal(3, Bars(wang));
        //横画之间只有竖画，点在中间三分之一
        int width = wang.GetLength(0);
        for (int y = 0; y < wang.GetLength(1); y++)
            for (int x = 0; x < width; x++)
                if (wang[x, y] && !InBar(wang, y))
                    Assert.InRange(x, width / 3, width * 2 / 3);
    }

    [Fact]
    public void TestSize_IsTheLargestSideOfTheFirstSevenGlyphs()
    {
        uint most = 0;
        foreach (char ch in "龖爨戆齉靐龘齉")
        {
            GLYPHMETRICS gm;
            Dot(ch, out gm);
            most = Math.Max(most, Math.Max(gm.BlackBoxX, gm.BlackBoxY));
        }
        Assert.True(most > 10);
        // TestSize must equal this maximum exactly, so it has to cover every sample glyph and not
        // just one of them.
        Assert.Equal(most, GetDotFromTrueType.TestSize(font));
    }

    [Fact]
    public void DotInSize_PlacesTheGlyphByOriginAndOffset_AndFillsTheRestWithFalse()
    {
        // The first index is x, so the two rows of this initializer are the two columns of the
        // glyph.
        bool[,] glyph = { { true, false, true }, { false, true, true } };//宽 2，高 3
        GLYPHMETRICS gm = new GLYPHMETRICS { BlackBoxX = 2, BlackBoxY = 3 };
        gm.GlyphOrigin.x = 1;
        gm.GlyphOrigin.y = 5;
        bool[,] dot = GetDotFromTrueType.DotInSize(glyph, 8, gm, new Point(2, 1));
        //x 右移 原点1+偏移2；字形顶行落在 8-5+1 = 4 行
        int lit = 0;
        foreach (bool b in dot)
            if (b) lit++;
        // The glyph has four true cells, so any further lit dot in the 8x8 result means the rest
        // was not filled with false.
        Assert.Equal(4, lit);
        for (int x = 0; x < 2; x++)
            for (int y = 0; y < 3; y++)
                Assert.Equal(glyph[x, y], dot[3 + x, 4 + y]);
    }

    [Fact]
    public void GetGB2312Coding_JoinsTwoBytesHighFirst_AndKeepsOneByteForAscii()
    {
        Assert.Equal(0xB0A1u, GetDotFromTrueType.GetGB2312Coding('啊'));
        // 'A' gives 0x41, so a character that encodes to one byte is not shifted into a high byte.
        Assert.Equal(0x41u, GetDotFromTrueType.GetGB2312Coding('A'));
    }
}
