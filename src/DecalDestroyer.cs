using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DecalDestroyer : MonoBehaviour
{
    public float lifeTime = 5.0f;

    // Start is called before the first frame update
    IEnumerator Start()
    {
        // Start runs as a coroutine, so the decal removes itself lifeTime seconds after it spawns.
        yield return new WaitForSeconds(lifeTime);
        Destroy(gameObject);
    }
}
