/*
 * Byte-backed command codes whose numbers overlap both other byte enums, so a raw byte only has
 * meaning together with the enum it is cast to; default(usbCommandEnum) is 0, which names no
 * member.
 */
namespace zenveDor
{
    enum usbCommandEnum : byte
    {
        /// <summary>
        /// 0x01, 0x02 and 0x05 share their numbers with ACKOK, ACKFAILED and ACKUNKNOWNCOMMAND in
        /// AckEnum.
        /// </summary>
        USBPREPAREBURN = 0x01,
        USBBURN = 0x02,
        USBUNSECURE = 0x03,
        USBRUNMODE = 0x04,
        USBBACKDOOR = 0x05,
        USBBOOTMODE = 0x06,
        /// <summary>
        /// 0x0A to 0x19 have no sdCommandEnum counterpart; 0x0D, 0x14 and 0x19 coincide with
        /// AckEnum values.
        /// </summary>
        USBSTANDARD = 0x0A,
        USBDRIPFEED = 0x0B,
        USBFILESTORE = 0x0C,
        USBENDFILESTORE = 0x0D,
        USBRUNFILE = 0x0E,
        USBREADNEXTBLOCK = 0x0F,
        USBSETSINGLESTEPMODE = 0x10,
        USBSINGLESTEPFILE = 0x11,
        USBAUTOSTEP = 0x12,
        USBGETSDSTATUS = 0x13,
        USBLEDON = 0x14,
        USBLEDOFF = 0x15,
        USBSDCARDLATCH = 0x16,
        USBRESETESTOPSWITCH = 0x17,
        USBSIMMODE = 0x19,
        /// <summary>
        /// From 0x3C upward most values equal an sdCommandEnum value; 0x3D, 0x6A, 0x7D to 0x88,
        /// 0x97, 0x9A, 0x9B, 0xB4, 0xC3, 0xC8, 0xCA and 0xE1 do not.
        /// </summary>
        USBSETOVERRIDETABLE = 0x3C,
        USBSETOVERRIDE = 0x3D,
        USBSETINTERPSCALE = 0x3E,
        USBSETINDEPENDENTACCEL = 0x3F,
        USBSETINTERPSLEWRATE = 0x4B,
        USBSETINDEPENDENTSLEWRATE = 0x4C,
        USBLINEARPOSITIONMOVEXYZABC = 0x65,
        USBCOORDINATEDVELOCITYMOVEXYZABC = 0x67,
        USBVELOCITYMOVE = 0x69,
        USBRELATIVELINEARPOSITIONMOVEXYZABC = 0x6A,
        USBSETUPSCANXY = 0x7D,
        USBSETUPSCANXA = 0x7E,
        USBSETUPSCANZA = 0x7F,
        USBBEGINSCAN = 0x81,
        USBREADSDBLOCK = 0x82,
        USBUPLOADSDCARD = 0x83,
        USBPREPARESAVEBLOCK = 0x87,
        USBSAVEBLOCK = 0x88,
        USBCONTINUE = 0x97,
        USBPAUSE = 0x98,
        USBOVERRIDE = 0x9A,
        USBSETUP = 0x9B,
        USBDELAY = 0x9F,
        USBSETCOORDSXYZABC = 0xA0,
        USBSETPROBE = 0xA2,
        USBINTERPHOME = 0xA5,
        USBINDEPENDENTHOME = 0xA6,
        USBOUTPUT = 0xAF,
        USBOUTPUT_PWM = 0xB0,
        USBCHECKINPUT = 0xB4,
        USBWAITFORINPUT = 0xB5,
        USBSETUPACUITYSCANNER = 0xC3,
        USBESTOP = 0xC8,
        USBFINISHMOVE = 0xC9,
        USBRESET = 0xCA,
        USBEXECUTEMACRO = 0xE1,
        USBRETURNTOMACROPOSITION = 0xE2,
        USBSAVEPOSITION = 0xE3,
        USBRETURNTOPOSITION = 0xE4,
    };
}
