/*
 * Panel that shows the machine log in a list, with a button to zero the SD card. On each status
 * change it adds only log entries not yet shown.
 */
using System.Windows.Forms;
using System.Drawing;

namespace zenveDor.Controls
{
	public class DebugControl : MachinePanel
	{
		#region Variables.
		private ListBox logListBox;
		int nextSerialNumber;
		#endregion

		#region Event Handling.
		protected override void statusChanged()
		{
			// Takes entries from the saved serial number on, then stores the log's next serial, so
			// the next call adds only later entries; the first call starts at 0.
			foreach (LogEntry e in Machine.Log.from(nextSerialNumber))
				logListBox.Items.Add(e);
			nextSerialNumber = Machine.Log.NextSerialNumber;
		}
		#endregion

		public DebugControl(Machine setMachine)
			: base(setMachine)
		{
			TableLayoutPanel tableLayout = new TableLayoutPanel();
			Controls.Add(tableLayout);
			tableLayout.SuspendLayout();
			tableLayout.ColumnCount = 1;
			tableLayout.ColumnStyles.Add(new ColumnStyle());
			tableLayout.Dock = DockStyle.Fill;
			tableLayout.RowCount = 2;
			tableLayout.RowStyles.Add(new RowStyle());
			tableLayout.RowStyles.Add(new RowStyle());

			Label label = new Label();
			tableLayout.Controls.Add(label, 0, 0);
			label.AutoSize = true;
			label.Text = "Debug";

			Button button = new Button();
			tableLayout.Controls.Add(button, 0, 1);
			button.AutoSize = true;
			button.Text = "Zero SD Card";
			button.Click += delegate
			{
				Machine.zeroSdCard();
			};

			logListBox = new ListBox();
			tableLayout.Controls.Add(logListBox, 0, 2);
			logListBox.Dock = DockStyle.Fill;
			logListBox.Font = new Font("Courier New", 12);
			logListBox.HorizontalScrollbar = true;
			// Double-clicking clears only the displayed list; nextSerialNumber is kept, so cleared
			// entries don't come back.
			logListBox.DoubleClick += mp.newEventAction(delegate() { logListBox.Items.Clear(); });
			tableLayout.ResumeLayout(false);
		}
	}
}
