/*
 * Caches what a subclass's load returns for each key. The first Load of a key calls load, and
 * later calls get the stored value, even a null one, until Clear empties the cache.
 */
using System.Collections.Generic;

public abstract class CachedLoader<K, V> {
	private Dictionary<K, V> cache = new Dictionary<K, V>();

	public V Load(K key) {
		if (cache.TryGetValue(key, out V value)) {
			return value;
		}

		value = load(key);
		cache[key] = value;
		return value;
	}

	public void Clear() {
		cache.Clear();
	}

	protected abstract V load(K key);
}
