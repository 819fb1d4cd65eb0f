/*
 * Internal four-value enum; NotInserted is zero, so unset fields read NotInserted.
 */
namespace zenveDor
{
    enum SdCardDeviceEnum { NotInserted, ValidationNeeded, Valid, Invalid }
}
