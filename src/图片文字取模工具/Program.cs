/*
 * Opens the report window only while both trial checks pass. The run count is checked before the
 * day count, and either failure shows a message and returns before any window opens.
 */
using System;
using System.Windows.Forms;

namespace 图片文字取模工具
{
    static class Program
    {
        const int MostTimes = 30;//试用的最多运行次数
        const int MostDays = 30;//试用的最多使用天数

        [STAThread]
        static void Main()
        {
            int NowTimes = 0, NowDay = 0;
            // This check comes first, so a run that later fails the day check has already been
            // counted.
            if (!TelvaRaRegedit.RunTimeTest(MostTimes, ref NowTimes))
            {
                MessageBox.Show("试用次数已满" + MostTimes + "次，程序将退出。", "取模工具");
                return;
            }
            if (!TelvaRaRegedit.UseDayTest(MostDays, ref NowDay))
            {
                MessageBox.Show("试用期已满" + MostDays + "天，程序将退出。", "取模工具");
                return;
            }
            Application.EnableVisualStyles();
            Application.Run(new ReportBug());
        }
    }
}
