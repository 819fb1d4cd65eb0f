using System;
using System.Windows.Forms;

namespace zenveDor.Controls
{
	public class MachineToolStripDropDownButton : ToolStripDropDownButton
	{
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
						int i = firmwareVersion / 1000;
						int j = (firmwareVersion - i * 1000) / 100;
						int k = (firmwareVersion - i * 1000 - j * 100) / 10;
						int l = firmwareVersion - i * 1000 - j * 100 - k * 10;
						form.lblSerialNumber.Text = string.Format("Serial Number {0}", Machine.zenveDor.loaderStatus.hardwareSerialNumber.ToString());
						form.lblFirmVersion.Text = string.Format("Firmware Version {0}.{1}.{2}.{3}", i, j, k, l);
					}
					catch { }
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
