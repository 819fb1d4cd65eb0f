/*
 * Public two-value enum; Automatic is zero, so uninitialized fields read Automatic.
 */
namespace zenveDor
{
    public enum ConnectionModeEnum { Automatic, Manual };
}
