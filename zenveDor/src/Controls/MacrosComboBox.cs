/*
 * Combo box of macros whose context menu, rebuilt on each opening, offers create, edit, delete and
 * run. Only Run reaches the machine, through Machine.runMacro.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using zenveDor.Controls;



namespace zenveDor.Controls
{
    public class MacrosComboBox : SaveableItemsComboBox
    {
        protected override void menuOpening(object sender, CancelEventArgs e)
        {
            ContextMenuStrip menu = ContextMenuStrip;
            menu.Items.Clear();
            menu.Items.Add("Create new macro", null, delegate(object sender2, EventArgs e2)
            {
                editObject(collection.createNewItem());
            });
            menu.Items.Add("Edit", null, delegate(object sender2, EventArgs e2)
            {
                editObject(SelectedObject);
            });
            // Edit and Delete are each greyed out when nothing is selected.
            menu.Items[menu.Items.Count - 1].Enabled = SelectedObject != null;
            menu.Items.Add("Delete", null, delegate(object sender2, EventArgs e2)
            {
                deleteSelectedObject();
            });
            menu.Items[menu.Items.Count - 1].Enabled = SelectedObject != null;
            // A "-" text entry becomes a separator in a ToolStrip item collection.
            menu.Items.Add("-");
            menu.Items.Add("Run", null, delegate(object sender2, EventArgs e2)
            {
                Machine.runMacro((Macro)SelectedObject);
            });
            // Run also needs the jog command to report ready.
            menu.Items[menu.Items.Count - 1].Enabled = (SelectedObject != null) && Machine.Commands.Jog.IsReady;
            // Clearing Cancel lets the menu open after being rebuilt inside the Opening handler.
            e.Cancel = false;
        }


        public MacrosComboBox(Machine setMachine, SaveableItemsCollection setCollection)
            : base(setMachine, setCollection, null)
        {
        }
    }
}
