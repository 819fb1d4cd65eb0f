/*
 * Combo box of tool definitions with a context menu for create, edit, delete and view. Selecting a
 * tool here does not change Machine.Tool; only View Tool sets it. Edit and Delete keep
 * Machine.Tool consistent when they touch the tool currently in use.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using zenveDor.Controls;


namespace zenveDor.Controls
{
    public class ToolsComboBox : SaveableItemsComboBox
    {
        protected override void menuOpening(object sender, CancelEventArgs e)
        {
            ContextMenuStrip menu = ContextMenuStrip;
            menu.Items.Clear();
            menu.Items.Add("Create new tool", null, delegate(object sender2, EventArgs e2)
            {
                editObject(collection.createNewItem());
            });
            menu.Items.Add("Edit", null, delegate(object sender2, EventArgs e2)
            {
                var previous = SelectedObject;
                editObject(SelectedObject, delegate()
                {
                    // Machine.Tool is replaced with the current selection only when the edited
                    // tool was the active one, compared by reference.
                    if (previous != null && ReferenceEquals(previous, Machine.Tool))
                        Machine.Tool = (ToolDefinition)SelectedObject;
                });
            });
            menu.Items[menu.Items.Count - 1].Enabled = SelectedObject != null;
            menu.Items.Add("Delete", null, delegate(object sender2, EventArgs e2)
            {
                // The selection is captured first, so the comparison afterwards uses the item that
                // was chosen for deletion.
                var backup = SelectedObject;

                // Machine.Tool is cleared only when the delete reports success and the removed
                // item was the active tool.
                if (deleteSelectedObject())
                {
                    if (ReferenceEquals(backup, Machine.Tool))
                        Machine.Tool = null;
                }
            });
            menu.Items[menu.Items.Count - 1].Enabled = SelectedObject != null;
            menu.Items.Add("-");
            menu.Items.Add("View Tool", null, delegate(object sender2, EventArgs e2)
            {
                Machine.Tool = (ToolDefinition)SelectedObject;
            });
            menu.Items[menu.Items.Count - 1].Enabled = SelectedObject != null;
            e.Cancel = false;
        }


        public ToolsComboBox(Machine setMachine, SaveableItemsCollection setCollection)
            : base(setMachine, setCollection, null)
        {
        }
    }
}
