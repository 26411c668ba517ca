/*
 * Groups an item's data as public fields with no constructor or logic, so each field starts at its
 * default (null, zero or false) until assigned.
 */
namespace Simulation2
{
	internal class ItemRecord
	{
		public ushort Cost;

		public string Description;

		public string Category;

		public string Rarity;

		public string Flavor;

		public ushort MinLevel;

		public ushort MaxLevel;

		public string Slot;

		public string Model;

		public string Texture;

		public string Icon;

		public string Tooltip;

		public ushort Weight;

		public uint Value;

		public string Notes;

		public bool IsStackable;

		public bool IsEquippable;

		public bool IsConsumable;

		public ushort Durability;

		public bool IsBound;

		public bool IsNew;

		public bool IsLocked;

		public bool IsHidden;
	}
}
