using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace zenveDor.Controls
{
    /// <summary>
    /// The abstract basis class for designers.
    /// </summary>
    public abstract class BasicMachineControl : UserControl
    {
        public Machine Machine
        {
            get { return machine; }
            // Only a different reference triggers a rebuild, so assigning the same machine again
            // keeps the current controls and does not restart it.
            set { if (!ReferenceEquals(value, machine)) { setMachine(value); } }
        }

        protected Machine machine;
        private System.ComponentModel.IContainer components = null;

        public BasicMachineControl()
        {
            InitializeComponent();
            // Hands this control the machine of the machine controls beside it on its form.
            new MachineFinder(this);
            // With a null machine this only adds the warning label; startUsingMachine is not
            // called.
            setMachine(null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "MachineControl";
            this.Size = new System.Drawing.Size(247, 183);
            this.ResumeLayout(false);
        }

        // ===== Methods for handling the Machine =====

        // Used when a new machine is put in.
        private void setMachine(Machine newMachine)
        {
            // Runs before the field is replaced, so derived classes can still reach the old
            // machine to detach from it.
            if (machine != null) { stopUsingMachine(); }

            this.SuspendLayout();

            // Clear the panel
            while (this.Controls.Count > 0)
            {
                this.Controls.Remove(this.Controls[this.Controls.Count - 1]);
            }

            // Set things for autosizing
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            // Handle new variable set
            this.machine = newMachine;

            if (machine != null)
            {
                startUsingMachine();
                // Runs the status handler once with null sender and args so the display matches
                // the current status without waiting for an event. Overrides must accept nulls.
                machine_StatusChanged(null, null);
            }
            else
            {
                addSetMachinePropertyWarning(this);
            }

            this.ResumeLayout(false);
            this.PerformLayout();
        }

        // ===== Basic Utilities =====
        // (which may be helpful in deriving classes)

        // Creates a label letting the user know that they need to
        // set their machine property.
        private void addSetMachinePropertyWarning(Control parent)
        {
            Label l = new Label();
            l.AutoSize = true;
            l.Text = "Please set\nMachine Property";
            l.Font = new Font(l.Font.FontFamily, 12, FontStyle.Bold);
            parent.Controls.Add(l);
        }

        // Creates a label letting the user know that there is no definition to show.
        protected void addNullDefinitionWarning()
        {
            Label l = new Label();
            l.AutoSize = true;
            l.Text = "(No definition)";
            l.Font = new Font(l.Font.FontFamily, 12, FontStyle.Bold);
            this.Controls.Add(l);
        }

        protected void addToPanel(TableLayoutPanel panel, Control control, bool horizontal, int column, int row)
        {
            if (horizontal)
            {
                panel.Controls.Add(control, column, row);
            }
            else
            {
                panel.Controls.Add(control, row, column);
            }
        }

        protected void becomeResizable()
        {
            // setMachine turns AutoSize back on, so call this again after every machine change.
            this.AutoSize = false;
        }

        protected TableLayoutPanel createAndAddAxesPanel(Control parentPanel, bool horizontal, int numberOfColumns)
        {
            // One row per axis. The machine must not be null here.
            return createAndAddTablePanel(parentPanel, horizontal, numberOfColumns, machine.Axes.Length);
        }

        protected TableLayoutPanel createAndAddTablePanel(Control parentPanel, bool horizontal, int numberOfColumns, int numberOfRows)
        {
            // Vertical swaps the counts. For example, 3 columns and 4 rows give a 3x4 grid
            // horizontally and a 4x3 grid vertically. addToPanel swaps the cell the same way.
            int panelColumnCount = horizontal ? numberOfColumns : numberOfRows;
            int panelRowCount = horizontal ? numberOfRows : numberOfColumns;

            TableLayoutPanel p = new TableLayoutPanel();
            parentPanel.Controls.Add(p);

            p.SuspendLayout();
            p.AutoSize = true;
            p.AutoSizeMode = AutoSizeMode.GrowAndShrink;

            p.ColumnCount = panelColumnCount;
            for (int i = 0; i < p.ColumnCount; i++)
            {
                p.ColumnStyles.Add(new ColumnStyle());
            }

            p.RowCount = panelRowCount;
            for (int i = 0; i < p.RowCount; i++)
            {
                p.RowStyles.Add(new RowStyle());
            }

            return p;
        }

        protected virtual void machine_StatusChanged(object sender, EventArgs e) { }

        // These two event creators reduce code length by avoiding writing the exact same 3-line code
        // for however many buttons will get the exact same functionality.

        protected EventHandler eventMachineDoAction(ActionHandler actionHandler)
        {
            // The field is read at click time, not when the handler is made. After a swap it acts
            // on the new machine, and it throws if the machine is null.
            return (sender, e) =>
            {
                machine.doAction(this, actionHandler);
            };
        }

        protected MouseEventHandler mouseEventMachineDoAction(ActionHandler actionHandler)
        {
            return (sender, e) =>
            {
                machine.doAction(this, actionHandler);
            };
        }

        // Child Classes Fill In

        /// <summary>
        /// A simple method for starting a control to use a machine, to be implemented in
        /// inheriting classes. Not performed when machine is set to null.
        /// </summary>
        protected virtual void startUsingMachine() { }

        protected virtual void stopUsingMachine() { }

        /// <summary>
        /// The method that specific controls will implement to create their visual for use from one
        /// of their engine's definitions.
        /// </summary>
        protected virtual void useDefinition() { }

    }
}
