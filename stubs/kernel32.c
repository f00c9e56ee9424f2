/* 替身(stand-in)：Linux 没有 kernel32.dll，这里只给出 TelvaRaRegedit.RunTimeTest 调用的 GetVolumeInformation。
 * 把根文件系统的编号(statvfs 的 f_fsid，32 位)当作 C: 卷的序列号写出，字符串缓冲区不写，返回 true。 */
#include <stdint.h>
#include <sys/statvfs.h>

int GetVolumeInformation(const char *root, char *volume_name, int volume_name_size, uint32_t *serial,
                         int max_component_length, int file_system_flags, char *file_system_name, int file_system_name_size)
{
    struct statvfs st;
    *serial = statvfs("/", &st) == 0 ? (uint32_t)st.f_fsid : 0;
    return 1;
}
