using System;

namespace zenveDor
{
	[Serializable()]
	public class ToolDefinitionsCollection: SaveableItemsCollection
	{
		protected override string namePrefix()
		{
			return "";
		}

		/// <summary>
		/// Items created through this override are always ToolDefinition instances.
		/// </summary>
		protected override SaveableItem newItem()
		{
			return new ToolDefinition();
		}
		
		public ToolDefinitionsCollection(string setFileName)
		{
			// The constructor only records the file name; it reads and writes nothing itself.
			FileName = setFileName;
		}
	}
}
