/*
 * Eight single-bit flags in a ushort, combined with bitwise OR; for example 0x0080 | 0x0010 =
 * 0x0090 sets STATPOWEREDON and STATFILERUNNING together.
 */
using System;

namespace zenveDor
{
    [Flags]
    enum StatusEnum : ushort
    {
        STATSDCARDNOTLATCHED                = 0x0001,
        STATESTOPSWITCHHIT                  = 0x0002,
        STATPROBEHIT                        = 0x0004,
        STATPAUSED                          = 0x0008,
        STATFILERUNNING                     = 0x0010,
        STATINTERPOLATEDMOVEINPROGRESS      = 0x0020,
        STATMOVEINPROGRESS                  = 0x0040,
        STATPOWEREDON                       = 0x0080
    };

}
