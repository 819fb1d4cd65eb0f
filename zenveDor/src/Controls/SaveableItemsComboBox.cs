/*
 * Abstract drop-down listing an item collection's names, sorted, and keeping the selected name in
 * step with SelectedObject. Every collection change writes the collection to file and rebuilds the
 * list. Items are edited as a copy in a separate property-grid form, and saving puts the copy into
 * the collection under its name.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;

namespace zenveDor.Controls
{
	public abstract class SaveableItemsComboBox : MachineComboBox
	{
		/// <summary>
		/// Kept so the same delegate can be detached when the collection restarts.
		/// </summary>
		EventHandler changedHandler;
		protected SaveableItemsCollection collection;
		/// <summary>
		/// True only while a save is closing the editor form.
		/// </summary>
		bool saving;
		protected SaveableItem selectedObject;

		protected void collectionChanged()
		{
			collection.writeToFile();
			updateComboBox();
		}

		// Return true if object deleted.
		protected bool deleteSelectedObject()
		{
			// Needs a selection: SelectedObject.Name is read without a null check.
			string m = string.Format("Delete {0}?", SelectedObject.Name);
			bool deleted = MessageBox.Show(m, m, MessageBoxButtons.OKCancel) == DialogResult.OK;
			if (deleted)
				SelectedObject.delete();
			return deleted;
		}

		protected void editObject(SaveableItem item)
		{
			// Edits with nothing to do after the save.
			editObject(item, delegate {});
		}

		protected void editObject(SaveableItem item, ActionHandler afterSaveDelegate)
		{
			// Edits go to a copy whose Collection is cleared; the collection isn't touched until
			// Save stores the copy.
			SaveableItem copy = item.copySaveableItem();
			copy.Collection = null;
			Form form = new Form();
			TableLayoutPanel tableLayoutPanel = new TableLayoutPanel();
			form.Controls.Add(tableLayoutPanel);
			tableLayoutPanel.Dock = DockStyle.Fill;
			tableLayoutPanel.ColumnCount = 1;
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel.RowCount = 2;
			tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
			tableLayoutPanel.RowStyles.Add(new RowStyle());
			PropertyGrid propertyGrid = new PropertyGrid();
			tableLayoutPanel.Controls.Add(propertyGrid);
			propertyGrid.Dock = DockStyle.Fill;
			propertyGrid.SelectedObject = copy;
			propertyGrid.PropertySort = PropertySort.Alphabetical;
			form.Text = copy.Name;
			TableLayoutPanel topTableLayoutPanel = new TableLayoutPanel();
			tableLayoutPanel.Controls.Add(topTableLayoutPanel);
			topTableLayoutPanel.Dock = DockStyle.Fill;
			topTableLayoutPanel.ColumnCount = 2;
			topTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			topTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			topTableLayoutPanel.RowCount = 1;
			topTableLayoutPanel.RowStyles.Add(new RowStyle());
			EventHandler nameChangedHandler =
				delegate
				{
					form.Text = copy.Name;
				};
			copy.NameChanged += nameChangedHandler;
			Button saveButton = new Button();
			topTableLayoutPanel.Controls.Add(saveButton);
			saveButton.AutoSize = true;
			saveButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			saveButton.Text = "Save";
			saveButton.Click +=
				delegate(Object o, EventArgs e)
				{
					// A blank name or the name "Factory Settings" is refused and the form stays
					// open.
					if (copy.Name == "")
					{
						MessageBox.Show("Name cannot be blank");
						return;
					}
					if (copy.Name == "Factory Settings")
					{
						MessageBox.Show("Name cannot be \"Factory Settings\"");
						return;
					}
					// The form title stops following the name once the copy is saved.
					copy.NameChanged -= nameChangedHandler;
					selectedObject = copy;
					// Stores the copy in the collection keyed by its current name.
					collection[copy.Name] = copy;
					// Set while Close runs so the closing handler skips the discard prompt of this form
					// alone.
					saving = true;
					form.Close();
					saving = false;
					afterSaveDelegate();
				};
			Button cancelButton = new Button();
			topTableLayoutPanel.Controls.Add(cancelButton);
			cancelButton.AutoSize = true;
			cancelButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			cancelButton.Text = "Discard Changes";
			cancelButton.Click +=
				delegate(Object o, EventArgs e)
				{
					string m = "Discard Changes?";
					if (MessageBox.Show(m, m, MessageBoxButtons.OKCancel) == DialogResult.OK)
						form.Close();
				};
			// Any close not done by Save asks first, and cancels the close unless OK is chosen.
			form.FormClosing +=
				delegate(Object o, FormClosingEventArgs e)
				{
					if (!saving)
					{
						string m = "Discard Changes?";
						if (MessageBox.Show(m, m, MessageBoxButtons.OKCancel) != DialogResult.OK)
							e.Cancel = true;
					}
				};
			// The form is modeless, so editObject returns at once; afterSaveDelegate runs later,
			// only on a successful save.
			form.TopMost = true;
			form.Show();
		}

		protected virtual void menuOpening(object sender, System.ComponentModel.CancelEventArgs e) { }

		protected virtual string nullSelectionName
		{
			get { return null; }
		}

		protected void updateComboBox()
		{
			// Drops the selection if its object is no longer in the collection.
			if (!collection.Contains(SelectedObject))
				SelectedObject = null;
			Items.Clear();
			List<string> names = new List<string>(collection.Names);
			names.Sort();
			foreach (string n in names)
				Items.Add(n);
			updateComboBoxSelection();
		}

		protected void updateComboBoxSelection()
		{
			// With no selection, the shown name is nullSelectionName, which is null unless a
			// subclass overrides it.
			string selectedName = SelectedObject == null ? nullSelectionName : SelectedObject.Name;
			// Assigns only on a real change, so SelectedValueChanged isn't raised again for the
			// same name.
			if ((string)SelectedItem != selectedName)
				SelectedItem = selectedName;
		}

		public SaveableItemsComboBox(Machine setMachine, SaveableItemsCollection setCollection, SaveableItem setItem)
			: base(setMachine)
		{
			DropDownStyle = ComboBoxStyle.DropDownList;
			this.FormattingEnabled = true;
			this.Size = new System.Drawing.Size(150, this.Size.Height);
			this.ContextMenuStrip = new ContextMenuStrip();
			ContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(menuOpening);
			collection = setCollection;
			changedHandler = delegate(object sender, EventArgs e) { collectionChanged(); };
			collection.Changed += changedHandler;
			// After a restart the old collection no longer writes to file or rebuilds this list.
			collection.Restarting += delegate { collection.Changed -= changedHandler; };
			selectedObject = setItem;
			SelectedValueChanged +=
				delegate
				{
					string name = (string)SelectedItem;
					// Looks up the object only when the picked name differs, so the SelectedObject
					// setter's own update doesn't repeat it.
					if (name != (SelectedObject == null ? null : SelectedObject.Name))
						SelectedObject = name == null ? null : collection[name];
				};
			try
			{
				updateComboBox();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Setting it also moves the combo box selection to match.
		/// </summary>
		protected virtual SaveableItem SelectedObject
		{
			get
			{
				return selectedObject;
			}
			set
			{
				selectedObject = value;
				updateComboBoxSelection();
			}
		}
	}
}
