/*
 * Base for controls whose children are built from the machine definition. Attaching a machine
 * subscribes to status and definition changes and builds the children. A definition change
 * disposes every child, rebuilds the children and then reapplies the current status.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace zenveDor.Controls {
    public abstract class MachineControl : BasicMachineControl {
        void machine_DefinitionChanged(object sender, EventArgs e) {
            SuspendLayout();
            // Iterates over a copy because removing items from Controls while enumerating that
            // same collection would change it under the loop.
            foreach (Control control in new System.Collections.ArrayList(Controls)) {
                Controls.Remove(control);
                control.Dispose();
            }
            useDefinition();
            // Runs after useDefinition so overrides such as HomeControl's, which touch the new
            // button, find the rebuilt children; null arguments stand in for a real status event.
            machine_StatusChanged(null, null);
            ResumeLayout(false);
            PerformLayout();
        }

        protected override void startUsingMachine() {
            base.startUsingMachine();
            machine.StatusChanged += new EventHandler(machine_StatusChanged);
            machine.DefinitionChanged += new EventHandler(machine_DefinitionChanged);
            useDefinition();
        }

        protected override void stopUsingMachine() {
            base.stopUsingMachine();
            // Removing a new delegate works because delegates with the same target and method
            // compare equal.
            machine.StatusChanged -= new EventHandler(machine_StatusChanged);
            machine.DefinitionChanged -= new EventHandler(machine_DefinitionChanged);
        }
    }
}
