/*
 * Tests the trial counters and the serial number storage of TelvaRaRegedit, each on a fresh
 * registry. The static constructor points Mono at a new temporary folder. xUnit builds a new
 * instance for every test, so the instance constructor deletes the keys the checks use before each
 * one.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;
using 图片文字取模工具;

//每个测试都从空的注册表开始；Mono 的注册表放在新建的临时文件夹中，不碰本机的注册表
public class TelvaRaRegeditTests
{
    static TelvaRaRegeditTests()
    {
        string folder = Path.Combine(Path.GetTempPath(), "registry-" + Guid.NewGuid());
        Directory.CreateDirectory(folder);
        // This is set once per test run, before any test touches Registry.
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", folder);
    }

    public TelvaRaRegeditTests()
    {
        // Passing false makes a missing key no error, so the first test, which starts with nothing
        // stored, does not throw.
        Registry.ClassesRoot.DeleteSubKeyTree("Windows.System", false);
        Registry.LocalMachine.DeleteSubKeyTree("Software", false);
        Registry.LocalMachine.CreateSubKey("Software");//Windows 上本来就有这个键
    }

    static RegistryKey Shell()
    {
        // Opens the key that holds RT and LR with write access, so tests can change those values.
        return Registry.ClassesRoot.OpenSubKey("Windows.System", true).OpenSubKey("shell", true);
    }

    [Fact]
    public void RunTimeTest_CountsRunsUpToTheLimit_AndRefusesAnEditedValue()
    {
        int now = 0;
        for (int run = 1; run <= 3; run++)
        {
            Assert.True(TelvaRaRegedit.RunTimeTest(3, ref now));
            Assert.Equal(run, now);
        }
        // The fourth run is over the limit of 3 and is refused.
        Assert.False(TelvaRaRegedit.RunTimeTest(3, ref now));

        // Deleting the stored values starts the count again, and the next call is accepted.
        Registry.ClassesRoot.DeleteSubKeyTree("Windows.System");
        Assert.True(TelvaRaRegedit.RunTimeTest(3, ref now));
        // RT is edited directly here, raised by one, and the next check must then fail.
        Shell().SetValue("RT", Convert.ToInt64(Shell().GetValue("RT")) + 1);
        Assert.False(TelvaRaRegedit.RunTimeTest(3, ref now));
    }

    [Fact]
    public void UseDayTest_GivesDayOne_AndRefusesWhenTheLastRunLiesInTheFuture()
    {
        int day = 0;
        Assert.True(TelvaRaRegedit.UseDayTest(30, ref day));
        Assert.Equal(1, day);
        Assert.True(TelvaRaRegedit.UseDayTest(30, ref day));
        Assert.Equal(1, day);

        // LR is written as year * 1000 + day of year and set one day ahead here; for example, day
        // 45 becomes 46 of the same year.
        Shell().SetValue("LR", DateTime.Now.Year * 1000 + DateTime.Now.DayOfYear + 1);
        Assert.False(TelvaRaRegedit.UseDayTest(30, ref day));
        Assert.False(TelvaRaRegedit.UseDayTest(30, ref day));//时间被改过后一直拒绝
    }

    [Fact]
    public void SerialNumber_IsNullWhenNothingIsStored_AndReadsBackWhatWasSet()
    {
        // Nothing has been set since the constructor cleared the keys, so the getter returns null.
        Assert.Null(TelvaRaRegedit.GetSerialNumber());
        Assert.True(TelvaRaRegedit.SetSerialNumber("ABCD-1234"));
        Assert.Equal("ABCD-1234", TelvaRaRegedit.GetSerialNumber());
    }
}
