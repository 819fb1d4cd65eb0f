/*
 * Groups one instance of each machine command so callers can reach them from a single object. The
 * constructor builds all five commands against the same Machine. Each read-only property returns
 * that same instance for as long as this object lives, so any state a command keeps is shared by
 * every caller.
 */
namespace zenveDor {
    public class Commands {
        Machine machine;
        RunSdCard runSdCard;
        UnlockPartPosition unlockPartPosition;
        CompileToSdCard compileToSdCard;
        Jog jog;
        UpdateFirmware updateFirmware;

        public Commands(Machine setMachine) {
            machine = setMachine;
            runSdCard = new RunSdCard(machine);
            compileToSdCard = new CompileToSdCard(machine);
            jog = new Jog(machine);
            updateFirmware = new UpdateFirmware(machine);
            unlockPartPosition = new UnlockPartPosition(machine);
        }

        public RunSdCard RunSdCard {
            get { return runSdCard; }
        }

        public UnlockPartPosition UnlockPartPosition {
            get { return unlockPartPosition; }
        }

        public CompileToSdCard CompileToSdCard {
            get { return compileToSdCard; }
        }

        public Jog Jog {
            get { return jog; }
        }

        public UpdateFirmware UpdateFirmware {
            get { return updateFirmware; }
        }
    }
}
