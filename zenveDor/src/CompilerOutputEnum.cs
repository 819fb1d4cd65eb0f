/*
 * Three int-backed values; Nop is zero and therefore the default value.
 */
namespace zenveDor
{
    enum CompilerOutputEnum { Nop, Position, Spindle };
}
