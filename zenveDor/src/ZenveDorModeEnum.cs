/*
 * Internal three-value enum; Disconnected is zero, so unset fields read Disconnected.
 */
namespace zenveDor
{
    enum ZenveDorModeEnum { Disconnected, Loader, Firmware };
}
