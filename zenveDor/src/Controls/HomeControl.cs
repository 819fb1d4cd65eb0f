/*
 * Builds a single Set Homed button whenever the machine definition is applied, and clicking it
 * marks the machine as homed. On each status change the button is enabled and highlighted only
 * while the machine's alerts say it is not homed.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace zenveDor.Controls {
    public class HomeControl : MachineControl {
        Button setHomedButton;
        Color normalColor;

        protected override void useDefinition() {
            base.useDefinition();

            setHomedButton = new System.Windows.Forms.Button();
            // Records the button's default colour before any change so the status handler can
            // restore it when the button is disabled.
            normalColor = setHomedButton.BackColor;
            Controls.Add(setHomedButton);
            setHomedButton.Text = "Set Homed";
            setHomedButton.AutoSize = true;
            setHomedButton.Click += eventMachineDoAction(() => {
                machine.Status.IsHomed = true;
            });
        }

        protected override void machine_StatusChanged(object sender, EventArgs e) {
            base.machine_StatusChanged(sender, e);
            setHomedButton.Enabled = machine.Alerts.MachineIsNotHomed;
            setHomedButton.BackColor = setHomedButton.Enabled ? Color.LightSkyBlue : normalColor;
        }
    }
}
