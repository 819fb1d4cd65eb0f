/*
 * Shows one axis's position as machine, part or offset coordinates, chosen by CoordinateStyle. The
 * text is refreshed on each status change and whenever the style is set. A context menu is rebuilt
 * on every opening, with items to zero this axis or all axes.
 */
using System;
using System.Windows.Forms;

namespace zenveDor.Controls
{
	public class CoordinateLabel : AxisLabel
	{
		#region Variables.
		CoordinateStyle coordinateStyle;
		#endregion

		#region Properties.
		bool IsMachine
		{
			get { return coordinateStyle == CoordinateStyle.MachineCoordinates; }
		}

		bool IsOffset
		{
			get { return coordinateStyle == CoordinateStyle.OffsetCoordinates; }
		}

		bool IsPart
		{
			get { return coordinateStyle == CoordinateStyle.PartCoordinates; }
		}
		#endregion

		#region Controls.
		/// <summary>
		/// Items are rebuilt on each opening so their labels and enabled states reflect the machine
		/// at that moment.
		/// </summary>
		void menuOpening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ContextMenuStrip menu = ContextMenuStrip;
			menu.Items.Clear();
			menu.Items.Add(string.Format("Zero {0} Coordinate", ap.AxisName), null, delegate(object sender2, EventArgs e2)
			{
				if (IsPart)
					ap.Axis.CopyPartPosition();
				else
					Machine.zenveDor.setPositionToZero(ap.AxisId);
			}
			);
			// && binds tighter than ||, so the item is enabled in part style when unlocking is
			// ready, or in machine style when the machine is operational; in offset style it stays
			// disabled.
			menu.Items[menu.Items.Count - 1].Enabled = IsPart && Machine.Commands.UnlockPartPosition.IsReady || IsMachine && Machine.Status.IsOperational;

			menu.Items.Add("Zero All Coordinates", null, delegate(object sender2, EventArgs e2)
			{
				if (IsPart)
					Machine.Commands.UnlockPartPosition.Unlock();
				else
					Machine.zenveDor.setPositionsToZero();
			}
			);
			menu.Items[menu.Items.Count - 1].Enabled = IsPart && Machine.Commands.UnlockPartPosition.IsReady || IsMachine && Machine.Status.IsOperational;

			// WinForms cancels Opening for a menu that had no items, so this undoes that and shows
			// the items just added.
			e.Cancel = false;
		}
		#endregion

		#region Event Handling.
		protected override void statusChanged()
		{
			base.statusChanged();
			// Any style other than machine or part falls through to offset coordinates.
			if (coordinateStyle == CoordinateStyle.MachineCoordinates)
				Text = ap.PositionInEnteredUnitsString;
			else if (coordinateStyle == CoordinateStyle.PartCoordinates)
			{
				Text = ap.PartPositionInEnteredUnitsString;
			}
			else
				Text = ap.OffsetPositionInEnteredUnitsString;
		}
		#endregion

		public CoordinateLabel(Machine setMachine, int setAxisId)
			: base(setMachine, setAxisId)
		{
			// Each label gets its own menu; the Opening handler fills it.
			ContextMenuStrip = new ContextMenuStrip();
			ContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(menuOpening);
			statusChanged();
		}

		#region Properties.
		public CoordinateStyle CoordinateStyle
		{
			get
			{
				return coordinateStyle;
			}
			set
			{
				coordinateStyle = value;
				// Setting the style refreshes the text at once rather than waiting for the next
				// status change.
				statusChanged();
			}
		}
		#endregion
	}
}
