/*
 * Combo box for choosing the machine's definition. Its context menu offers create, edit and
 * delete. Every selection made through SelectedObject is pushed into Machine.Definition. Edit
 * updates Machine.Definition only when the edited item was the active one, compared by reference.
 * The control disables itself while the machine status is busy for a new definition.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using zenveDor.Controls;



namespace zenveDor.Controls
{
    public class MachineDefinitionComboBox : SaveableItemsComboBox
    {
        /// <summary>
        /// The menu is rebuilt on every opening so each item's Enabled state reflects the selection
        /// at that moment.
        /// </summary>
        protected override void menuOpening(object sender, CancelEventArgs e)
        {
            ContextMenuStrip menu = ContextMenuStrip;
            menu.Items.Clear();
            menu.Items.Add("Create new definition", null, delegate(object sender2, EventArgs e2)
            {
                // A saved new definition is the selection, so it becomes the machine's definition.
                editObject(collection.createNewItem(), delegate() { Machine.Definition = (MachineDefinition)SelectedObject; });
            });
            menu.Items.Add("Edit", null, delegate(object sender2, EventArgs e2)
            {
                var previous = SelectedObject;
                editObject(SelectedObject, delegate()
                {
                    // The selection is captured before editing, and the machine definition is
                    // replaced only if that same object was in use, so editing an unused
                    // definition leaves the machine unchanged.
                    if (previous != null && ReferenceEquals(previous, Machine.Definition))
                        Machine.Definition = (MachineDefinition)SelectedObject;
                });
            });
            menu.Items[menu.Items.Count - 1].Enabled = SelectedObject != null;
            menu.Items.Add("Delete", null, delegate(object sender2, EventArgs e2)
            {
                deleteSelectedObject();
            });
            // Delete is disabled for an item whose name matches the null-selection text, so that
            // entry cannot be removed from here.
            menu.Items[menu.Items.Count - 1].Enabled = (SelectedObject != null && SelectedObject.Name != "Factory Settings");
            e.Cancel = false;
        }

        protected override string nullSelectionName
        {
            get { return "Factory Settings"; }
        }

        protected override SaveableItem SelectedObject
        {
            set
            {
 	            selectedObject = value;
                updateComboBoxSelection();

                // This runs after the combo box display is updated, so any assignment to
                // SelectedObject changes the machine, not only menu actions.
                Machine.Definition = (MachineDefinition)SelectedObject;
            }
        }
        
        protected override void statusChanged()
        {
            base.statusChanged();

            // turn off edit ability while machine is busy
            Enabled = Machine.Status.notBusyForNewDefinition();
        }
        


        public MachineDefinitionComboBox(Machine setMachine, SaveableItemsCollection setCollection, SaveableItem setItem)
            : base(setMachine, setCollection, setItem)
        {
        }
    }
}
