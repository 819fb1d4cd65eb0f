using System;
using System.Windows.Forms;

namespace zenveDor.Controls
{
	/// <summary>
	/// Binds a control to a machine: the two handlers, either of which may be null, run on the
	/// machine's DefinitionChanged and StatusChanged, while IsDefined holds.
	/// </summary>
	public class MachineProperty
	{
		Control control;
		ActionHandler definitionChangedHandler;
		Machine machine;
		ActionHandler statusChangedHandler;
		/// <summary>
		/// False once the definition no longer has what the control shows, as for a removed axis.
		/// </summary>
		internal Func<bool> IsDefined = delegate { return true; };

		public MachineProperty(Machine setMachine, Control setControl, ActionHandler setDefinitionChanged, ActionHandler setStatusChanged)
		{
			control = setControl;
			definitionChangedHandler = setDefinitionChanged;
			statusChangedHandler = setStatusChanged;
			Machine = setMachine;
		}

		public void definitionChanged(object sender, EventArgs e)
		{
			if (definitionChangedHandler != null && IsDefined())
				definitionChangedHandler();
		}

		void statusChanged(object sender, EventArgs e)
		{
			if (statusChangedHandler != null && IsDefined())
				statusChangedHandler();
		}

		public Machine Machine
		{
			get { return machine; }
			set
			{
				RemoveDependencies();
				machine = value;
				if (machine != null)
				{
					machine.DefinitionChanged += definitionChanged;
					machine.StatusChanged += statusChanged;
				}
			}
		}

		/// <summary>
		/// Runs the handler through Machine.doAction, so an error is logged and the status refreshed.
		/// </summary>
		public EventHandler newEventAction(ActionHandler handler)
		{
			return delegate { machine.doAction(control, handler); };
		}

		public void RemoveDependencies()
		{
			if (machine != null)
			{
				machine.DefinitionChanged -= definitionChanged;
				machine.StatusChanged -= statusChanged;
			}
		}
	}
}
