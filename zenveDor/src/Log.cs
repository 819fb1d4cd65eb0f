namespace zenveDor {
	using System;
	using System.Collections.Generic;
	/// <summary>
	/// The machine's log, numbered from 0; the USB link, the job threads and the controls add to it
	/// from any thread, and the debug window lists it.
	/// </summary>
	public class Log {
		List<LogEntry> entries = new List<LogEntry>();
		public void add(string text) {
			lock (entries)
				entries.Add(new LogEntry(entries.Count, text));
		}
		public void add(Exception e) {
			add(e.GetType().Name + ": " + e.Message);
		}
		/// <summary>
		/// The entries from serialNumber on.
		/// </summary>
		public LogEntry[] from(int serialNumber) {
			lock (entries) {
				int first = Math.Min(serialNumber, entries.Count);
				return entries.GetRange(first, entries.Count - first).ToArray();
			}
		}
		public int NextSerialNumber {
			get {
				lock (entries)
					return entries.Count;
			}
		}
	}
	public class LogEntry {
		int serialNumber;
		string text;
		DateTime time;
		internal LogEntry(int setSerialNumber, string setText) {
			serialNumber = setSerialNumber;
			text = setText;
			time = DateTime.Now;
		}
		public override string ToString() {
			return String.Format("{0} {1:HH:mm:ss.fff} {2}", serialNumber, time, text);
		}
	}
}
