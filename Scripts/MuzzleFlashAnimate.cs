/*
 * Each frame, scales this object uniformly to a random size between 0.5 and 3.
 */
using UnityEngine;

[System.Serializable]
public partial class MuzzleFlashAnimate : MonoBehaviour {
    /// <summary>
    /// Caches the transform once so Update can reuse it.
    /// </summary>
    public virtual void Awake() => myTransform = transform;
    public virtual void Update() => myTransform.localScale = Vector3.one * Random.Range(0.5f, 3f);
    public virtual void Main() {}
}
