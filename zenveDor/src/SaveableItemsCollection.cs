using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace zenveDor
{
  /// <summary>
  /// Named items kept in the file FileName, which is written with BinaryFormatter on each change.
  /// </summary>
  [Serializable]
  public abstract class SaveableItemsCollection
  {
    [NonSerialized]
    private string fileName;
    private List<SaveableItem> items = new List<SaveableItem>();

    [field: NonSerialized]
    public event EventHandler Changed;
    [field: NonSerialized]
    public event EventHandler Restarting;

    /// <summary>
    /// Setting the name reads the file; where it can't be read, couldNotReadFile fills the list.
    /// </summary>
    public string FileName
    {
      get { return fileName; }
      set {
        if (Restarting != null)
          Restarting(this, EventArgs.Empty);
        fileName = value;
        try {
          using (FileStream stream = File.OpenRead(fileName))
            Items = ((SaveableItemsCollection)new BinaryFormatter().Deserialize(stream)).items;
        }
        catch (Exception) {
          Items = new List<SaveableItem>();
          couldNotReadFile();
        }
      }
    }

    public List<SaveableItem> Items
    {
      get { return items; }
      set {
        items = value;
        foreach (SaveableItem item in items)
          item.Collection = this;
      }
    }

    /// <summary>
    /// The item of that name, or null; setting stores the item in place of one of the same name.
    /// </summary>
    public SaveableItem this[string name]
    {
      get { return items.Find(item => item.Name == name); }
      set {
        items.Remove(this[name]);
        value.Collection = this;
        items.Add(value);
        onChanged();
      }
    }

    public bool Contains(SaveableItem item)
    {
      return items.Contains(item);
    }

    public List<string> Names
    {
      get { return items.ConvertAll(item => item.Name); }
    }

    /// <summary>
    /// A new item named by namePrefix and the first number not in use; it is stored when saved.
    /// </summary>
    public SaveableItem createNewItem()
    {
      SaveableItem item = newItem();
      int number = 1;
      while (this[namePrefix() + number] != null)
        number++;
      item.Name = namePrefix() + number;
      return item;
    }

    internal void remove(SaveableItem item)
    {
      items.Remove(item);
      onChanged();
    }

    public void writeToFile()
    {
      using (FileStream stream = File.Create(fileName))
        new BinaryFormatter().Serialize(stream, this);
    }

    private void onChanged()
    {
      if (Changed != null)
        Changed(this, EventArgs.Empty);
    }

    protected virtual void couldNotReadFile()
    {
    }

    protected abstract string namePrefix();

    protected abstract SaveableItem newItem();
  }
}
