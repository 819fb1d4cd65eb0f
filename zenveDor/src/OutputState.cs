/*
 * Ties one output bit to a property. Reading tests that bit in the most recently read firmware
 * status, so a write shows up only after the next status read. Writing sends an output command
 * whose first axis holds the bit's mask and whose second holds either the mask or zero.
 */
namespace zenveDor {
    internal class OutputState {
        int id;
        int mask;
        ZenveDor zenveDor;

        internal OutputState(ZenveDor setZenveDor, int setId) {
            zenveDor = setZenveDor;
            id = setId;
            mask = ZenveDor.maskForAxisId(id);
        }

        internal bool State {
            get { return (zenveDor.firmwareStatus.outio & mask) != 0; }
            set {
                var command = new ZenveDorCommand(usbCommandEnum.USBOUTPUT);
                command.axes[0] = mask;
                command.axes[1] = value ? mask : 0;
                zenveDor.sendCommand(command);
            }
        }
    }
}
