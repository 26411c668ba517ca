/*
 * Hashes each UTF-16 char by XOR then wrapping multiply; null returns 0.
 */
namespace Hashing {
	internal sealed class Fnv1aHash {
		internal static uint ComputeHash(string value) {
			uint hash = 0, i;
			if (value != null) {
				hash = 2166136261u;
				for (i = 0; i < value.Length; i++) hash = (value[(int) (i)] ^ hash) * 16777619u;
			}
			return hash;
		}
	}
}
