/*
 * Destroys the parent object rather than its own, so this object must have a parent.
 */
using UnityEngine;

public class DestroyLevelUp : MonoBehaviour
{
    public void Destroy()
    {
        Destroy(this.gameObject.transform.parent.gameObject);
    }
}
