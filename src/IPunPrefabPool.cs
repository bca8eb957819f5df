using UnityEngine;

/// <summary>
/// Defines a pool for Instantiation of networked GameObjects.
/// </summary>
public interface IPunPrefabPool
{
    /// <summary>
    /// Gets an instance from the pool.
    /// Implement any way you like, except recursive instantiation.
    /// </summary>
    /// <param name="prefabId">Prefab Id - this also is the resource path to load a locally instantiated object.</param>
    /// <param name="position">Initial position to apply to the pooled object.</param>
    /// <param name="rotation">Initial rotation to apply to the pooled object.</param>
    /// <returns>An instance of the prefab or null if the ID / pool can't be used.</returns>
    /// <seealso cref="Destroy"/>
    GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);
    
    /// <summary>
    /// Returns an instance to the pool.
    /// Implement any way you like, except recursive call to Destroy.
    /// </summary>
    /// <remarks>Do not call Destroy recursively from this method.</remarks>
    /// <param name="gameObject">Instance of a prefab (to return).</param>
    void Destroy(GameObject gameObject);
}
