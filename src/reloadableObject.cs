/*
 * Base component with an empty virtual Restart that subclasses can override.
 */
using UnityEngine;

public class reloadableObject : MonoBehaviour {
	public virtual void Restart () {}
}
