/*
 * Lets a machine control pick up a Machine from the form it sits in. Each time the watched
 * control's parent changes, it walks every control in the containing form. If all the machine
 * controls that already have a Machine share one instance, that instance is handed to the controls
 * that have none. No assignment happens when two different machines are found, when none is found,
 * or when the control is not in a form.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace zenveDor.Controls {
    class MachineFinder {
        BasicMachineControl machineControl;

        List<Control> allControlsInForm() {
            var result = new List<Control>();
            addControlsOf(form(), result);
            return result;
        }

        /// <summary>
        /// Depth first, adding each parent before its children; a null start, as when no form is
        /// found, leaves the list empty.
        /// </summary>
        void addControlsOf(Control control, List<Control> controls) {
            if (control != null) {
                controls.Add(control);
                foreach (Control c in control.Controls)
                    addControlsOf(c, controls);
            }
        }

        /// <summary>
        /// Keeps only controls whose runtime type derives from BasicMachineControl, so the cast
        /// below cannot fail.
        /// </summary>
        List<BasicMachineControl> allMachineControlsInForm() {
            var result = new List<BasicMachineControl>();
            foreach (Control control in allControlsInForm())
                if (control.GetType().IsSubclassOf(typeof(BasicMachineControl)))
                    result.Add((BasicMachineControl)control);
            return result;
        }

        Form form() {
            return formOf(machineControl);
        }

        /// <summary>
        /// Follows Parent links upward until a Form subclass is found, and returns null when the
        /// chain ends without one.
        /// </summary>
        Form formOf(Control control) {
            if (control.GetType().IsSubclassOf(typeof(Form)))
                return (Form)control;
            if (control.Parent != null)
                return formOf(control.Parent);
            return null;
        }

        void logAdd(string text) {
            if (machineControl.Machine != null)
                machineControl.Machine.Log.add(string.Format("{0} {1}", machineControl.Name, text));
        }

        /// <summary>
        /// Example: machines A, none and A give A; A followed by B returns null at the mismatch; if
        /// no control has a machine the result is null.
        /// </summary>
        Machine uniqueMachineInForm() {
            Machine result = null;
            foreach (BasicMachineControl machineControl in allMachineControlsInForm()) {
                Machine machine = machineControl.Machine;
                if (machine != null) {
                    if ((result != null) && !object.ReferenceEquals(result, machine))
                        return null;
                    result = machine;
                }
            }

            return result;
        }

        /// <summary>
        /// Controls that already have a machine are left alone, even when the lookup found one.
        /// </summary>
        internal void updateAllMachineControlsInForm() {
            Machine machine = uniqueMachineInForm();
            if (machine != null)
                foreach (BasicMachineControl control in allMachineControlsInForm())
                    if (control.Machine == null)
                        control.Machine = machine;
        }

        internal MachineFinder(BasicMachineControl setMachineControl) {
            machineControl = setMachineControl;
            // Rerunning the search on every parent change means a control that is added to a form
            // later still gets the form's machine.
            machineControl.ParentChanged += (sender, e) => {
                updateAllMachineControlsInForm();
            }; 
        }
    }
}
