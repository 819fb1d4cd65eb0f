namespace zenveDor {
	using System;
	/// <summary>
	/// The machine's state as its commands, alerts and controls read it: the link's mode, the firmware
	/// status bits of the last read, the SD card and the jobs that are running.
	/// </summary>
	public class MachineStatus {
		Machine machine;
		string compileStatisticsText = "";
		int determinedFirmwareVersion = -1;
		internal string firmwareIsOutOfDateText;
		bool isFirmwareAcceptable;
		bool isHomed;
		internal MachineStatus(Machine setMachine) {
			machine = setMachine;
		}
		bool hasStatusBit(StatusEnum bit) {
			return IsFirmwareMode && (machine.zenveDor.firmwareStatus.stat & bit) != 0;
		}
		public string CompileStatisticsText {
			get { return compileStatisticsText; }
			set { compileStatisticsText = value; }
		}
		internal void determineFirmwareIsAcceptable() {
			determinedFirmwareVersion = machine.zenveDor.firmwareStatus.firmwareVersion;
			isFirmwareAcceptable = determinedFirmwareVersion >= Machine.ExpectedFirmwareVersion;
			firmwareIsOutOfDateText = String.Format("Firmware version {0} is out of date, {1} is expected",
				determinedFirmwareVersion, Machine.ExpectedFirmwareVersion);
		}
		public bool IsConnected {
			get { return machine.zenveDor.IsDeviceOpen; }
		}
		public bool IsFirmwareAcceptable {
			get {
				// Firmware that reports another version, as after an update, is judged again.
				if (IsFirmwareMode && determinedFirmwareVersion != machine.zenveDor.firmwareStatus.firmwareVersion)
					determineFirmwareIsAcceptable();
				return isFirmwareAcceptable;
			}
			set { isFirmwareAcceptable = value; }
		}
		public bool IsFirmwareMode {
			get { return machine.zenveDor.IsFirmwareMode; }
		}
		public bool IsHomed {
			get { return isHomed; }
			set { isHomed = value; }
		}
		public bool IsLoaderMode {
			get { return machine.zenveDor.IsLoaderMode; }
		}
		/// <summary>
		/// Ready for a new job: operational and not busy, and homed.
		/// </summary>
		public bool IsMachineReady {
			get { return notBusy() && IsHomed; }
		}
		public bool IsMoveInProgress {
			get { return hasStatusBit(StatusEnum.STATMOVEINPROGRESS); }
		}
		public bool IsOperational {
			get { return machine.Enabled && IsFirmwareMode && IsFirmwareAcceptable; }
		}
		public bool IsPaused {
			get { return hasStatusBit(StatusEnum.STATPAUSED); }
		}
		public bool IsSdCardNotLatched {
			get { return !IsFirmwareMode || machine.sdCard.State == SdCardDeviceEnum.NotInserted; }
		}
		public bool IsSdCardNotValid {
			get { return !IsSdCardNotLatched && machine.sdCard.State == SdCardDeviceEnum.Invalid; }
		}
		public bool IsSdCardReadyForCompile {
			get { return IsSdCardValid && IsMachineReady; }
		}
		public bool IsSdCardValid {
			get { return !IsSdCardNotLatched && machine.sdCard.State == SdCardDeviceEnum.Valid; }
		}
		public bool notBusy() {
			return IsOperational && notBusyForNewDefinition();
		}
		/// <summary>
		/// Nothing moves or runs; the link need not be up.
		/// </summary>
		public bool notBusyForNewDefinition() {
			return !IsMoveInProgress && !machine.IsMacroRunning
				&& !machine.Commands.RunSdCard.IsRunning
				&& !machine.Commands.CompileToSdCard.IsRunning
				&& !machine.Commands.UpdateFirmware.IsRunning;
		}
		public string VelocityInUnitsString {
			get {
				// Shown a minute in the unit the first axis was entered in, e.g. "10.0000 in/min".
				string unit = machine.Axes[0].Definition.EnteredUnitString + "/min";
				return String.Format(machine.Definition.PrecisionFormatString, machine.velocity.inUnits(unit), unit);
			}
		}
	}
}
