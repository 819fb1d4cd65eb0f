/*
 * Public three-value enum; AbsoluteMove is zero and the default value.
 */
namespace zenveDor
{
    public enum MacroActionEnum { AbsoluteMove, Delay, RelativeMove }
}
