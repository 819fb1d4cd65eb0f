/*
 * Clears the machine's part-location lock, which is offered only while the lock is set and no SD
 * card program is running. Unlock does not check that condition itself, and because it finishes at
 * once, the command never reports running.
 */
namespace zenveDor {
    public class UnlockPartPosition : Command {
        public UnlockPartPosition(Machine setMachine)
            : base(setMachine) {
        }

        public override bool IsReady {
            get {
                return !machine.Commands.RunSdCard.IsRunning
                    && machine.PartLocationLocked;
            }
        }

        public override bool IsRunning {
            get { return false; }
        }

        public void Unlock() {
            machine.PartLocationLocked = false;
        }
    }
}
