/*
 * Byte-backed codes, so each member casts to and from a single byte; values 0x01 to 0x2D have no
 * counterpart in sdCommandEnum.
 */
namespace zenveDor
{
    enum AckEnum : byte
    {
        ACKOK = 0x01,
        ACKFAILED = 0x02,
        ACKUNKNOWNCOMMAND = 0x05,
        ACKCOMMANDISALREADYINPROGRESS = 0x0D,
        ACKBUFFERNOTREADY = 0x14,
        ACKBURNWAITING = 0x19,
        ACKBURNING = 0x1A,
        ACKBURNT = 0x1B,
        ACKBURNERROR = 0x1C,
        ACKUNKNOWN = 0x2D,
        /// <summary>
        /// From 0x32 on, every value except 0xFD and 0xFE equals an sdCommandEnum value, so
        /// (AckEnum)(byte)sdCommandEnum.SDPAUSE gives ACKPAUSE; sdCommandEnum's 0xE2 to 0xE6 have
        /// no match here.
        /// </summary>
        ACKCOMMENT = 0x32,
        ACKSETOVERRIDETABLE = 0x3C,
        ACKSETINTERPSCALE = 0x3E,
        ACKSETINDEPENDENTACCEL = 0x3F,
        ACKSETINTERPSLEWRATE = 0x4B,
        ACKSETINDEPENDENTSLEWRATE = 0x4C,
        ACKLINEARPOSITIONMOVEXYZ = 0x64,
        ACKLINEARPOSITIONMOVEABC = 0x65,
        ACKCOORDINATEDVELOCITYMOVEXYZ = 0x66,
        ACKCOORDINATEDVELOCITYMOVEXYZABC = 0x67,
        ACKVELOCITYMOVE = 0x69,
        ACKPAUSE = 0x98,
        ACKINDEPENDENTHOME = 0x9D,
        ACKDELAY = 0x9F,
        ACKSETCOORDSXYZ = 0xA0,
        ACKSETCOORDSABC = 0xA1,
        ACKSETPROBE = 0xA2,
        ACKINTERPHOMEXYZ = 0xA5,
        ACKINTERPHOMEABC = 0xA6,
        ACKOUTPUT = 0xAF,
        ACKOUTPUT_PWM = 0xB0,
        ACKWAITFORINPUT = 0xB5,
        ACKFINISHMOVE = 0xC9,
        ACKWAITING = 0xFD,
        ACKMOVEINPROGRESS = 0xFE,
        ACKFILEEND = 0xFF
    }
}
