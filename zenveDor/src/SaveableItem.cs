using System;
using System.ComponentModel;

namespace zenveDor
{
  /// <summary>
  /// A named item that a SaveableItemsCollection keeps in its file; an item being edited is a copy
  /// with no collection.
  /// </summary>
  [Serializable]
  public abstract class SaveableItem
  {
    protected string name;
    [NonSerialized]
    private SaveableItemsCollection collection;

    [field: NonSerialized]
    public event EventHandler NameChanged;

    public string Name
    {
      get { return name; }
      set {
        if (value != name) {
          name = value;
          if (NameChanged != null)
            NameChanged(this, EventArgs.Empty);
        }
      }
    }

    [Browsable(false)]
    public SaveableItemsCollection Collection
    {
      get { return collection; }
      set { collection = value; }
    }

    public void delete()
    {
      collection.remove(this);
    }

    internal abstract SaveableItem copySaveableItem();
  }
}
