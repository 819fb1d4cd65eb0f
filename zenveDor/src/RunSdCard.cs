/*
 * Offers running the SD card program. It is ready when the card is valid and the machine is ready.
 * It counts as running while the machine is operational and the last firmware status has the
 * file-running flag set. Both run methods pass the work to the machine with a different flag.
 */
namespace zenveDor {
    public class RunSdCard : Command {
        public RunSdCard(Machine setMachine)
            : base(setMachine) {
        }

        public override bool IsReady {
            get {
                return machine.Status.IsSdCardValid
                    && machine.Status.IsMachineReady;
            }
        }

        public override bool IsRunning {
            get {
                return machine.Status.IsOperational
                    && (machine.zenveDor.firmwareStatus.stat & StatusEnum.STATFILERUNNING) != 0;
            }
        }

        public void MoveToPartAndRun() {
            machine.runSdCard(true);
        }

        public void Run() {
            machine.runSdCard(false);
        }
    }
}
