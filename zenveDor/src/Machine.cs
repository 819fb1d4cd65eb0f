/*
 * Central component that ties a machine definition to per-axis state, status, alerts, commands,
 * the SD card and the ZenveDor device link. A WinForms timer drives refreshStatusAndRaiseEvent,
 * which reads firmware status and copies step counts into the axes. The refresh also clears homing
 * after manual motion, estimates velocity, tracks part locations and then raises StatusChanged.
 * Several property setters send commands to the device straight away when connected, and connect
 * replays them. SD card runs and macros run on background threads, which eStop aborts.
 */
namespace zenveDor {
	using System;
	using System.IO.Ports;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.Drawing;
	using System.Threading;
	public class Machine : Component {
		#region defines
		internal const int ExpectedFirmwareVersion = 2000;
		public const double MillimetersPerInch = 25.4;
		public const int MinNumberOfAxes = 1;
		public const int MaxNumberOfAxes = 6;
		public const int MaxNumberOfOutputs = 8;
		public const int MaxNumberOfVelocityDimensions = 3;
		#endregion
		#region properties
		ConnectionModeEnum connectionMode;
		public ConnectionModeEnum ConnectionMode {
			get { return connectionMode; }
			set { connectionMode = value; }
		}
		bool debugEnabled;
		public bool DebugEnabled {
			get { return debugEnabled; }
			set { debugEnabled = value; }
		}
		bool enabled;
		public bool Enabled {
			get { return enabled; }
			set {
				// Only a change of value does anything. Enabling in automatic mode connects and
				// pushes acceleration settings, and the refresh at the end turns the timer on or
				// off to match.
				if (value != enabled) {
					enabled = value;
					if (enabled && !Status.IsConnected && ConnectionMode == ConnectionModeEnum.Automatic)
					{
						connect();
						if (Status.IsFirmwareMode)
						{
							zenveDor.accelerationParameter = Definition.AccelerationParameter;
							zenveDor.setIndependentAcceleration();
						}
					}
					refreshStatusAndRaiseEvent();
				}
			}
		}
		MachineDefinition definition;
		public MachineDefinition Definition {
			get { return definition; }
			set {
				// The new definition must be stored before Axes.reconfigure, which reads its axis
				// list. The event is raised last, so handlers see the rebuilt axes and updated
				// alerts.
				definition = value;
				if (Status.IsFirmwareMode)
				{
					zenveDor.accelerationParameter = Definition.AccelerationParameter;
					zenveDor.setIndependentAcceleration();
				}
				Axes.reconfigure (); 
				Alerts.determineTextAndColor ();
				OnDefinitionChanged (EventArgs.Empty);
			}
		}
		private void OnDefinitionChanged(EventArgs e) { if (DefinitionChanged != null) DefinitionChanged (this, e); }
		public event EventHandler DefinitionChanged;

		bool disengaged;
		public bool Disengaged {
			get { return disengaged; }
			set { 
				// The value is kept even while disconnected, and connect reapplies it by assigning
				// Disengaged to itself.
				disengaged = value;
				if (Status.IsConnected)
				{
					ZenveDorCommand cmd;
					cmd = new ZenveDorCommand (usbCommandEnum.USBSIMMODE);
					cmd.xAxis = disengaged ? 1 : 0;
					this.zenveDor.sendCommand (cmd);
				}
			}
		}
		int feedRateOverride;
		int commandedFeedRateOverride;
		public int FRO {
			get { return feedRateOverride; }
			set {
				// Clamps the override to the range 25 to 100 percent.
				if (value < 25)
					feedRateOverride = 25;
				else if (value > 100)
					feedRateOverride = 100;
				else feedRateOverride = value;
				if (Status.IsConnected) {
					// Maps 25–100 onto a device setting of 0–0xf9 and back again with truncation.
					// For example, 60 gives setting 116 (35/75*249 = 116.2), which maps back to
					// 59. commandedFeedRateOverride is only updated while connected, and connect
					// assigns FRO to itself to refresh it.
					int setting = (int)((feedRateOverride - 25.0) / 75.0 * 0xf9);
					commandedFeedRateOverride = (int)((setting / (double)0xf9) * 75.0 + 25.0);
					Log.add (String.Format("feedRateOverride {0} commanded {1}", 
						feedRateOverride, commandedFeedRateOverride));
					ZenveDorCommand cmd;
					cmd = new ZenveDorCommand (usbCommandEnum.USBSETOVERRIDE);
					cmd.velocity = setting; // FRO value
					this.zenveDor.sendCommand (cmd);
				}
			}
		}
		Image image = null;
		public Image Image {
			get { return image; }
			set { image = value; }
		}
		bool isHomeMonitored;
		public bool IsHomeMonitored {
			get { return isHomeMonitored; }
			set {
				isHomeMonitored = value;
				// clear Status.IsHomed if home is not being monitored
				if (!isHomeMonitored)
					Status.IsHomed = true;
			}
		}

		/// <summary>
		/// Sets the fraction of maximum feedrate to be used for jogging
		/// </summary>
		double jogVelocityFraction;
		public double JogVelocityFraction {
			get { return jogVelocityFraction; }
			set { jogVelocityFraction = value; }
		}
		/// <summary>
		/// Returns true if thread is running.
		/// </summary>
		internal bool IsMacroRunning {
			get {
				return (macroThread != null && macroThread.IsAlive);
			}
		}
		bool moveToPart;
		bool partLocationLocked;
		public bool PartLocationLocked
		{
			get { return partLocationLocked; }
			set { partLocationLocked = value; }
		}
		bool periodicRefreshStatusEnabled;
		public bool PeriodicRefreshStatusEnabled {
			get { return periodicRefreshStatusEnabled; }
			set {
				periodicRefreshStatusEnabled = value;
			}
		}
		/// <returns>
		/// Returns true if machine SimulateFirmwareFailure is true
		/// </returns>
		public bool SimulateFirmwareFailure
		{
			// Passes straight through to the device object with no local copy.
			get { return zenveDor.SimulateFirmwareFailure; }
			set {
				zenveDor.SimulateFirmwareFailure = value;
			}
		}
		ToolDefinition tool;
		/// <summary>
		/// Converions to Machine Units effective when next move is processed.
		/// </summary>
		public ToolDefinition Tool
		{
			get { return tool; }
			set {
				tool = value;
				// Raises StatusChanged because axis 2's offset position depends on the selected
				// tool.
				OnStatusChanged(EventArgs.Empty);
			}
		}
		ToolDefinition[] toolDefinitions;
		public ToolDefinition[] ToolDefinitions
		{
			get {
				return toolDefinitions;
			}
			set {
				toolDefinitions = value;
			}
		}
		#endregion
		#region variables
		internal MmPerSec velocity;
		bool storeProgram;
		public bool StoreProgram
		{
			get { return storeProgram; }
			set { storeProgram = value; }
		}
		public Log Log;
		internal ZenveDor zenveDor;
		internal SdCardDevice sdCard;
		double[] previousPositionsForVelocity;
		uint previousSynchForVelocity;
		System.Windows.Forms.Timer periodicRefreshTimer;
		DateTime statusUpdateTime;
		#endregion
		#region computed values
		private void determineVelocity() {
			// Only acts when the firmware synch counter has advanced, which also avoids dividing
			// by zero. It takes the straight-line distance over at most the first three axes,
			// divides by the synch difference, and scales by 1000 and the commanded override. For
			// example, 0.3 mm over 100 counts at override 59 gives 0.003*1000*0.59 = 1.77.
			if (zenveDor.firmwareStatus.synch > previousSynchForVelocity)
			{
				// distance traveled
				double distanceSquared = 0;
				for (int i = 0; i < Axes.Length && i < MaxNumberOfVelocityDimensions; ++i)
				{
					distanceSquared += Math.Pow (Axes[i].PositionInMm - previousPositionsForVelocity[i], 2);
				}
				double distance = Math.Sqrt (distanceSquared);
				double time = zenveDor.firmwareStatus.synch - previousSynchForVelocity;
				double distancePerStep = distance / time;
				velocity.Quantity = distancePerStep * 1000 * commandedFeedRateOverride / 100.0;
			}
		}
		#endregion
		public Axes Axes;
		public Alerts Alerts;
		private void moveToPartLocation()
		{
			ZenveDorCommand cmd = new ZenveDorCommand(usbCommandEnum.USBLINEARPOSITIONMOVEXYZABC);
			// Each part location is converted to steps with truncation, the move uses a fixed
			// velocity of 15000, and the call blocks until the move finishes.
			foreach (AxisState a in Axes)
			{
				cmd.axes[a.Id] = (int) (a.PartLocationInMm * (double)a.Definition.StepPerMm);
			}
			cmd.velocity = 15000;
			zenveDor.sendCommand(cmd);
			waitForMoveDone();
		}
		public Commands Commands;
		private void refreshStatus(bool componentEnabled) {
			// The timestamp is updated even when disabled or disconnected.
			statusUpdateTime = DateTime.Now;
			if (componentEnabled && Status.IsConnected) {
				if (zenveDor.IsFirmwareMode)
				{
					sdCard.latch ();	// avoid conflict with SD card operations
					// Captured before readStatus, so both the earlier and the new move state are
					// available for the homing check.
					bool moveWasInProgress = Status.IsMoveInProgress;
					// Must run before readStatus and before the axes are updated, so the velocity
					// estimate covers exactly this refresh.
					saveCurrentStateForVelocity();
					zenveDor.readStatus ();
					bool axesMovedManually = false;
					foreach (AxisState axis in Axes) {
						// Compared before the stored count is overwritten; any difference on any
						// axis counts as movement.
						axesMovedManually |= (zenveDor.firmwareStatus.axes [axis.Id] != axis.CurrentSteps);
						axis.CurrentSteps = zenveDor.firmwareStatus.axes [axis.Id];
					}
					// Homing is lost only if no move was in progress either before or after the
					// read.
					if (IsHomeMonitored && !moveWasInProgress && !Status.IsMoveInProgress) {
						// if machine was Homed and a move was requested and is completed and an axis moved without a move being in progress: lose Homing
						if (axesMovedManually)
							Status.IsHomed = false;
					}
					determineVelocity ();
					if (!PartLocationLocked) // Avoid updating the partLocation during a compile
						foreach (AxisState axis in Axes)
							axis.CopyPartPosition ();
					sdCard.validate ();
				}
				else {
					zenveDor.readStatus ();
				}
			}
		}
		/// <summary>
		/// Saves current machine state, which is used when computing velocity. Velocity is based caused by changes in machine state.
		/// </summary>
		private void saveCurrentStateForVelocity() {
			for (int axisNumber = 0; axisNumber < Axes.Length && axisNumber < MaxNumberOfVelocityDimensions; ++axisNumber) {
				previousPositionsForVelocity [axisNumber] = Axes [axisNumber].PositionInMm;
			}
			previousSynchForVelocity = zenveDor.firmwareStatus.synch;
		}
		#region private events
		private void periodicRefreshTimer_Tick(object sender, EventArgs e) {
			if (periodicRefreshStatusEnabled) {
				// Attempt to re-establish connection if auto-connecting
				if (! Status.IsConnected && ConnectionMode == ConnectionModeEnum.Automatic)
					connect ();
				refreshStatusAndRaiseEvent ();
			}
		}
		#endregion
		#region private methods
		internal void refreshStatusAndRaiseEvent()
		{
			try
			{
				refreshStatus(Enabled);
				Alerts.determineTextAndColor();
				// Polls every 100 ms when connected and every 1000 ms otherwise, and runs the
				// timer only while the machine is Enabled.
				periodicRefreshTimer.Interval = (Status.IsConnected) ? 100 : 1000;
				periodicRefreshTimer.Enabled = Enabled;
				OnStatusChanged(EventArgs.Empty);
			}
			catch (Exception)
			{
				// Any failure in refreshing disconnects the device instead of propagating to the
				// timer or caller.
				disconnect();
			}
		}
		internal void require(bool value)
		{
			// Throws an ApplicationException with no message.
			if (!value)
				throw new ApplicationException();
		}
		internal void runSdCard(bool setMoveToPart)
		{
			require(Status.IsSdCardValid);
			// Only one SD card run thread may be active at a time.
			if (runThread != null && runThread.IsAlive)
			{
				throw new ApplicationException("run thread is already active");
			}
			moveToPart = setMoveToPart;
			runThread = new Thread(new ThreadStart(runSdCardThreadStart));
			runThread.Start();
		}
		private void runSdCardThreadStart()
		{
			// Locked before any motion, so the refresh loop does not overwrite part locations with
			// positions reached during the run.
			PartLocationLocked = true;
			if (moveToPart)
				moveToPartLocation();
			ZenveDorCommand cmd = new ZenveDorCommand(usbCommandEnum.USBRUNFILE);
			// The count of header blocks reserved in the part file is passed in the xAxis field.
			cmd.xAxis = SdCard.PartFile.blocksReservedForHeader;
			zenveDor.sendCommand(cmd);
		}
		internal void waitForMoveDone()
		{
			do
			{
				// Always sleeps at least once and then polls every 100 ms until Status no longer
				// reports a move.
				zenveDor.sleepNoLog(100);    // wait for move to complete
			} while (this.Status.IsMoveInProgress);
		}
		#endregion
		#region public methods
		public void close()
		{
			// The timer is stopped first so that a tick cannot reconnect in automatic mode while
			// the link is being closed.
			periodicRefreshTimer.Enabled = false;
			disconnect();
			this.Commands.CompileToSdCard.stopCompiler();
		}
		public void connectOnlyToLoader()
		{
			zenveDor.connectOnlyToLoader();
		}
		public void connect()
		{
			try
			{
				zenveDor.connect();
				// After connecting in firmware mode, the stored override and disengage values are
				// sent again by assigning each property to itself. Connection failures are logged,
				// not thrown.
				if (Status.IsFirmwareMode)
				{
					Status.determineFirmwareIsAcceptable();
					FRO = FRO;
					Disengaged = Disengaged;
				}
			}
			catch (Exception ex)
			{
				this.Log.add(ex);
			}
		}
		public void disconnect()
		{
			this.zenveDor.close();
		}
		public void doAction(Control control, ActionHandler actionHandler)
		{
			// Shows a wait cursor while the handler runs and logs any exception. The cursor is
			// always restored and status refreshed, with refresh failures logged too.
			try
			{
				if (control != null) {
					control.Cursor = Cursors.WaitCursor;
				}
				actionHandler();
			}
			catch (Exception ex)
			{
				this.Log.add(ex);
			}
			finally
			{
				if (control != null) {
					control.Cursor = Cursors.Default;
				}
				try
				{
					refreshStatusAndRaiseEvent();
				}
				catch (Exception ex)
				{
					this.Log.add(ex);
				}
			}
		}
		public void doEStop()
		{
			// Unlike eStop, this sends the stop without requiring Enabled and does nothing when
			// disconnected.
			if (Status.IsConnected)
				zenveDor.sendSimpleCommand(usbCommandEnum.USBESTOP);
		}
		public void eStop()
		{
			require(Enabled);
			// Sends the device stop first, then aborts the macro and run threads and asks a
			// running compile to stop.
			doEStop();
			if ((macroThread != null) && macroThread.IsAlive)
				macroThread.Abort();
			if ((runThread != null) && runThread.IsAlive)
				runThread.Abort();
			if (Commands.CompileToSdCard.IsRunning)
				Commands.CompileToSdCard.RequestStop ();
		}
		Thread macroThread;
		Thread runThread;
		public void eraseSdCard()
		{
			// Both erase and zeroing require the SD card to be latched.
			require(!Status.IsSdCardNotLatched);
			sdCard.erase ();
		}
		public void outIo(byte mask, byte value) {
			require (Status.IsOperational);
			ZenveDorCommand cmd = new ZenveDorCommand(usbCommandEnum.USBOUTPUT);
			// The command carries the output mask in axes[0] and the values in axes[1].
			cmd.axes[0] = mask;
			cmd.axes[1] = value;
			this.zenveDor.sendCommand(cmd);
		}
		public void pause()
		{
			require(Status.IsOperational);
			zenveDor.sendSimpleCommand(usbCommandEnum.USBPAUSE);
		}
		public void resume()
		{
			require(Status.IsOperational);
			zenveDor.sendSimpleCommand(usbCommandEnum.USBCONTINUE);
		}
		public void runMacro(Macro macro)
		{
			require (Status.IsMachineReady);
			// Runs the macro on its own thread; IsMacroRunning reports whether that thread is
			// still alive.
			macroThread = new Thread (()=> macro.run (this));
			macroThread.Start ();
		}
		public void simulatePowerOn()
		{
			// Clears the device's simulated failure flag.
			zenveDor.device.SimulateFailure = false;
		}
		public event EventHandler StatusChanged;
		public void zeroSdCard()
		{
			require(!Status.IsSdCardNotLatched);
			sdCard.writeZerosInHeaderBlocks();
		}
		#endregion
		#region events
		private void OnStatusChanged(EventArgs e)
		{
			if (StatusChanged != null)
				StatusChanged(this, e);
		}
		#endregion
		public MachineStatus Status;
		#region constructors
		public Machine(MachineDefinition definition) : base()
		{
			initialize(definition);
		}
		#endregion
		#region initialization methods
		private void initialize(MachineDefinition definition) {
			// A definition is required, because the Definition setter at the end reads it straight
			// away.
			if (definition == null) {
					throw new System.ArgumentOutOfRangeException("Cannot have a null machine definition");
			}
			// components are intialized first so that the initialization of a component can assume the availability of other components
			Axes = new Axes(this);
			Status = new MachineStatus(this);
			Log = new Log();
			periodicRefreshStatusEnabled = true;
			DebugEnabled = false;
			storeProgram = true;
			// ui objects use the data above
			disengaged = false;
			feedRateOverride = 100;
			jogVelocityFraction = 1;
			isHomeMonitored = false;
			// The timer is created disabled; Enabled starts false, so ticks only begin once
			// Enabled is set and a refresh arms the timer.
			periodicRefreshTimer = new System.Windows.Forms.Timer();
			periodicRefreshTimer.Tick += new System.EventHandler(periodicRefreshTimer_Tick);
			Commands = new Commands(this);
			Alerts = new Alerts(this);
			zenveDor = new ZenveDor(this);
			sdCard = new SdCardDevice(this);
			connectionMode = ConnectionModeEnum.Automatic;
			velocity = new MmPerSec();
			previousPositionsForVelocity = new double[MaxNumberOfVelocityDimensions];
			toolDefinitions = new ToolDefinition[0];
			Alerts.determineTextAndColor();
			// Assigned last because the setter uses Status, Axes, Alerts and the device link,
			// which must all exist by then.
			Definition = definition;
		}
		#endregion
	}
}
