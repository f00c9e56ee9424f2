/*
 * Reads and writes a serial number under HKLM Software\Believe\GetDot. It also enforces run-count
 * and day-count limits through values under HKEY_CLASSES_ROOT Windows.System\shell. RunTimeTest
 * and UseDayTest use TestKey to check whether their values exist, create them on first use, and
 * later read, check and rewrite them. A false result means the limit has been passed. The run
 * count is encoded with the C: volume serial number, so the stored value only decodes on the same
 * volume.
 */
using System;
namespace 图片文字取模工具
{
    class TelvaRaRegedit
    {
        /// <summary>
        /// 获取序列号
        /// </summary>
        public static string GetSerialNumber()
        {
            try
            {
                // A missing subkey makes OpenSubKey return null, and the chained call then throws;
                // the catch turns this, or a missing value, into null.
                return Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software", false).OpenSubKey("Believe", false).OpenSubKey("GetDot", false).GetValue("SerialNumber").ToString();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 修改序列号 返回布尔值标示是否成功
        /// </summary>
        /// <param name="SerialNumber">需要修改的序列号值</param>
        public static bool SetSerialNumber(string SerialNumber)
        {
            try
            {
                // CreateSubKey opens the key or creates it, so only a failed open of Software or a
                // failed write reaches the catch.
                Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software", true).CreateSubKey("Believe").CreateSubKey("GetDot").SetValue("SerialNumber", SerialNumber);
                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// 运行次数测试
        /// </summary>
        /// <param name="MostTimes">最多运行次数</param>
        /// <param name="NowTimes">现在运行次数</param>
        /// <returns>超过运行次数返回 false</returns>
        public static bool RunTimeTest(int MostTimes, ref int NowTimes)//用来测试当前是否运行超过MostTimes次
        {
            long MachineID=0;
            // Only the volume serial number output is used.
            GetVolumeInformation("c:/", "", 256, ref MachineID, 0, 0, "", 256);//获取机器配置编码
            if (TestKey("RT")) //如果存在RT值
            {
                Microsoft.Win32.RegistryKey Constant = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("Windows.System", true).OpenSubKey("shell", true);
                long rt = Convert.ToInt64(Constant.GetValue("RT"));
                // This inverts the encoding written below. The first run stores 152912351, which
                // equals 52783*2897, so the count comes out as (52783-52783)/-159 = 0.
                double Times = ( ((rt - MachineID - 4719890815) / 2897.0 - 52783) / -159.0);
                // The value must be a whole count from 0 up to MostTimes-2; any other stored value
                // returns false. With MostTimes 3, stored count 0 gives NowTimes 2, count 1 gives
                // 3, and count 2 fails.
                if(Times>=0&&Times<MostTimes-1&&(Times-(long)Times)==0)
                {
                     // Stores count k+1 as MachineID+4719890815+(52783-159(k+1))*2897.
                     long NewRT=MachineID+4719890815+(((int)Times+1)*-159+52783)*2897;
                     Constant.SetValue("RT", NewRT);
                     // Adds 2 because the creation run reported 1 and stored count 0.
                     NowTimes = Convert.ToInt32(Times + 2);
                     return true;
                }
                else
                    return false;
            }
            else
            {
                // On the first run the count stored is 0.
                long NewRT=MachineID+4719890815+152912351;
                Microsoft.Win32.Registry.ClassesRoot.CreateSubKey("Windows.System").CreateSubKey("shell").SetValue("RT", NewRT);//将(MachineID+4719890815+152912351) 写入RT的值
                NowTimes = 1;
                return true;
            }
        }

        /// <summary>
        /// 使用天数测试
        /// </summary>
        /// <returns>超过运行天数返回 false</returns>
        public static bool UseDayTest(int MostDay,ref int NowDay)//用来测试使用天数超过MostDay天
        {
            if (TestKey("UD")) //如果存在UD值
            {
                Microsoft.Win32.RegistryKey Constant = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("Windows.System", true).OpenSubKey("shell", true);
                long ud = Convert.ToInt64(Constant.GetValue("UD"));//开始计算天数的UD
                // Encodes the date as year*1000+dayOfYear; for example, 2024010 to 2024015 is a
                // difference of 5.
                long TimeNow = DateTime.Now.DayOfYear + DateTime.Now.Year * 1000;
                long LastRecordRunTime = Convert.ToInt64(Constant.GetValue("LR"));//上一次运行记录
                // An LR later than today means the clock went backwards; LR is overwritten with a
                // fixed value and the check fails.
                if (LastRecordRunTime > TimeNow)//如果这次运行时间比上次运行时间小（修改了系统时间）
                {
                    Constant.SetValue("LR", 3000212);//写为写死的时间
                    return false;
                }
                else if (TimeNow - ud>=0 && (TimeNow - ud) < MostDay) //如果过了天数差 结果在0~MostDay之间
                {
                    Constant.SetValue("LR", TimeNow);//将这次运行写为LR的值
                    NowDay = Convert.ToInt32(TimeNow-ud+1);
                    return true;//表示没超期
                }
                else
                    return false;
            }
            else
            {
                long uptime = DateTime.Now.DayOfYear + DateTime.Now.Year * 1000;
                // The first run records today both as the start (UD) and as the last run (LR).
                Microsoft.Win32.Registry.ClassesRoot.CreateSubKey("Windows.System").CreateSubKey("shell").SetValue("UD", uptime);//如果不存在，将系统天数写入UD的值
                Microsoft.Win32.Registry.ClassesRoot.CreateSubKey("Windows.System").CreateSubKey("shell").SetValue("LR", uptime);//将系统天数写入LR的值
                NowDay = 1;
                return true;
            }
        }

        /// <summary>
        /// 检查注册表的某一个值是否存在
        /// </summary>
        /// <param name="ValueName">注册表的值名称</param>
        /// <returns>如果存在返回true 否则返回false</returns>
        public static bool TestKey(string ValueName)
        {
            try
            {
                // A missing key gives a null Constant, and the exception caught below counts as
                // the value being absent.
                Microsoft.Win32.RegistryKey Constant = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("Windows.System", false).OpenSubKey("shell", false);
                string[] strings = Constant.GetValueNames();
                foreach (string name in strings)
                {
                    if (name == ValueName)
                        return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
       }

        [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool GetVolumeInformation(string lpRootPathName, string lpVolumeNameBuffer, int nVolumeNameSize, ref long lpVolumeSerialNumber, int lpMaximumComponentLength, int lpFileSystemFlags, string lpFileSystemNameBuffer, int nFileSystemNameSize);

    }
}
