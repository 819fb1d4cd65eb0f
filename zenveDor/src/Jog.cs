/*
 * Moves the machine by relative amounts per axis and zeroes its coordinates. Both actions are
 * refused unless the machine status reports it is not busy. Stop sends a finish-move command
 * without that check. A jog counts as running while a move is in progress and no SD card file is
 * running, so moves driven by the card are not reported as jogs.
 */
using System;

namespace zenveDor {
    public class Jog : Command {
        public Jog(Machine setMachine)
            : base(setMachine) {
        }

        public override bool IsReady {
            get { return machine.Status.notBusy(); }
        }

        public void Start(int[] distances, ushort Velocity) {
            requireReady();
            var command = new ZenveDorCommand(usbCommandEnum.USBRELATIVELINEARPOSITIONMOVEXYZABC);
            command.velocity = Velocity;
            // Copies only distances.Length entries; the remaining axes keep whatever the new
            // command starts with.
            for (var i = 0; i < distances.Length; i++) {
                command.axes[i] = distances[i];
            }
            machine.zenveDor.sendCommand(command);
        }

        public override bool IsRunning {
            get {
                return machine.Status.IsMoveInProgress
                    && !machine.Commands.RunSdCard.IsRunning;
            }
        }

        public void Stop() {
            machine.zenveDor.sendSimpleCommand(usbCommandEnum.USBFINISHMOVE);
        }

        internal void requireReady() {
            if (!IsReady) {
                throw new InvalidOperationException("Machine must be joggable to use this function");
            }
        }

        public void ZeroCoordinates() {
            requireReady();
            var command = new ZenveDorCommand(usbCommandEnum.USBSETCOORDSXYZABC);
            foreach (int i in ZenveDor.AxisIds) {
                command.axes[i] = 0;
            }
              // 63 sets bits 0 to 5, the union of maskForAxisId over all six axes, so every axis
              // is selected; setPositionToZero selects a single axis with one mask bit.
              command.loc = 63;
              machine.zenveDor.sendCommand(command);
        }
    }
}
