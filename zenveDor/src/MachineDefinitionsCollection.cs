using System;
using System.Collections.Generic;
namespace zenveDor
{
    [Serializable]
    public class MachineDefinitionsCollection : SaveableItemsCollection
    {
        protected override void couldNotReadFile()
        {
            List<SaveableItem> items = new List<SaveableItem>();
            SaveableItem item = newItem();
            // This name must match the key used by FactorySettings; renaming one without the other
            // breaks that lookup.
            item.Name = "Factory Settings";
            items.Add(item);
            // Replaces the whole list, so the collection holds exactly one entry when the file
            // cannot be read.
            Items = items;
        }
        protected override string namePrefix()
        {
            return "Machine Definition ";
        }
        protected override SaveableItem newItem()
        {
            return new MachineDefinition();
        }
        public MachineDefinitionsCollection(string setFileName)
        {
            FileName = setFileName;
        }
        public MachineDefinition FactorySettings
        {
            get
            {
                // The cast assumes the stored item is a MachineDefinition, which newItem always
                // creates.
                return (MachineDefinition)this["Factory Settings"];
            }
        }
    }
}
