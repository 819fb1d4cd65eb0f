/*
 * Provides a tool strip button whose drop-down lists the machine's current alert menu items, then
 * a separator and an About entry. The constructor hands statusChanged to a MachineProperty as its
 * callback, and the Machine property reads and sets the machine through that same object.
 */
using System;
using System.Windows.Forms;

namespace zenveDor.Controls
{
	public class MachineToolStripDropDownButton : ToolStripDropDownButton
	{
		/// <summary>
		/// Array last copied into the drop-down; it is compared by reference, not contents.
		/// </summary>
		ToolStripItem[] current;
		MachineProperty mp;

		public virtual void statusChanged()
		{
			// The drop-down is built at first and rebuilt when the alerts hand over a different array.
			if (DropDownItems.Count == 0 || !object.ReferenceEquals(Machine.Alerts.MenuItems, current))
			{
				current = Machine.Alerts.MenuItems;
				DropDownItems.Clear();

				if (Machine.Alerts.MenuItems != null)
				{
					DropDownItems.AddRange(Machine.Alerts.MenuItems);
					DropDownItems.Add("-");
				}

				DropDownItems.Add("About", null,
				delegate
				{
					zenveDorControlPanel.AboutForm form = new zenveDorControlPanel.AboutForm();
					try
					{
						int firmwareVersion = Machine.zenveDor.firmwareStatus.firmwareVersion;
						int thousands = firmwareVersion / 1000;
						int hundreds = (firmwareVersion - thousands * 1000) / 100;
						int tens = (firmwareVersion - thousands * 1000 - hundreds * 100) / 10;
						int ones = firmwareVersion - thousands * 1000 - hundreds * 100 - tens * 10;
						form.lblSerialNumber.Text = string.Format("Serial Number {0}", Machine.zenveDor.loaderStatus.hardwareSerialNumber.ToString());
						form.lblFirmVersion.Text = string.Format("Firmware Version {0}.{1}.{2}.{3}", thousands, hundreds, tens, ones);
					}
					catch { }
					// If reading status throws, the labels not yet set keep their prior text and
					// the form still opens.
					form.Show();
				}
				);
			}
		}

		public MachineToolStripDropDownButton(Machine setMachine)
		{
			mp = new MachineProperty(setMachine, null, null, new ActionHandler(statusChanged));
		}

		public Machine Machine
		{
			get { return mp.Machine; }
			set { mp.Machine = value; }
		}
	}
}
