/*
 * Keeps the saved macros tied to the file named at construction, giving the name prefix and blank
 * macro for new entries.
 */
using System;
using System.Windows.Forms;
using UsbLibrary;
using System.IO.Ports;
using System.Xml.Serialization;

namespace zenveDor
{
	[Serializable]
	public class MacrosCollection : SaveableItemsCollection
	{
		protected override string namePrefix() { return "New Macro "; }
		/// <summary>
		/// A new macro starts with no steps, so running it before steps are added does nothing.
		/// </summary>
		protected override SaveableItem newItem() { return new Macro(); }
		public MacrosCollection(string setFileName) : base()
		{
			this.FileName = setFileName;
		}
	}
}
