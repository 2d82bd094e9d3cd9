/*
 * Bit flags for dialog kinds, which the Flags attribute lets callers combine.
 */
using System;

[Flags]
public enum DialogType
{
    DLG_END = 0x80,
    DLG_INFO = 0x1,
    DLG_WARNING = 0x2,
    DLG_ERROR = 0x4,
    DLG_TIMEOUT = 0x8,
    DLG_ERROR_VERSION = 0x10,
    DLG_ROOM_LIST = 0x20,
}
