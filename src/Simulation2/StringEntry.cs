/*
 * Pairs a string Key with a string Value, both public.
 */
namespace Simulation2
{
	internal class StringEntry
	{
		public string Key;

		public string Value;
	}
}
