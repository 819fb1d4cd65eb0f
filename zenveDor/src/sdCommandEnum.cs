/*
 * Byte-backed command codes; every value below 0xE2 also occurs in AckEnum, so a byte cast between
 * the two enums keeps its numeric meaning for those members.
 */
namespace zenveDor
{
    enum sdCommandEnum : byte
    {
        SDCOMMENT = 0x32,
        SDSETOVERRIDETABLE = 0x3C,
        SDSETINTERPSCALE = 0x3E,
        SDSETINDEPENDENTACCEL = 0x3F,
        SDSETINTERPSLEWRATE = 0x4B,
        SDSETINDEPENDENTSLEWRATE = 0x4C,
        SDLINEARPOSITIONMOVEXYZ = 0x64,
        SDLINEARPOSITIONMOVEABC = 0x65,
        SDCOORDINATEDVELOCITYMOVEXYZ = 0x66,
        SDCOORDINATEDVELOCITYMOVEABC = 0x67,
        SDVELOCITYMOVE = 0x69,
        SDPAUSE = 0x98,
        SDINDEPENDENTHOME = 0x9D,
        SDDELAY = 0x9F,
        SDSETCOORDSXYZ = 0xA0,
        SDSETCOORDSABC = 0xA1,
        SDSETPROBE = 0xA2,
        SDINTERPHOMEXYZ = 0xA5,
        SDINTERPHOMEABC = 0xA6,
        SDOUTPUT = 0xAF,
        SDOUTPUT_PWM = 0xB0,
        SDWAITFORINPUT = 0xB5,
        SDFINISHMOVE = 0xC9,
        /// <summary>
        /// 0xE2 to 0xE4 share their values and name stems with usbCommandEnum, while 0xE5 and 0xE6
        /// appear in neither usbCommandEnum nor AckEnum.
        /// </summary>
        SDRETURNTOMACROPOSITION = 0xE2,
        SDSAVEPOSITION = 0xE3,
        SDRETURNTOPOSITION = 0xE4,
        SDJUMPTOMACRO = 0xE5,
        SDRETURNFROMMACRO = 0xE6,
        SDFILEEND = 0xFF
    };
}
