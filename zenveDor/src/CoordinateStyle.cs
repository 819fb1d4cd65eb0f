/*
 * Public three-value enum; MachineCoordinates is zero and the default value.
 */
namespace zenveDor
{
    public enum CoordinateStyle { MachineCoordinates, OffsetCoordinates, PartCoordinates }
}
