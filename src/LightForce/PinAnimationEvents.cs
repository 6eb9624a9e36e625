/*
 * Receives animation events on a child object and forwards them to the parent's ResourcePin,
 * FriendPin or StorageParticles, checked in that order. It can also destroy the parent.
 */
#pragma warning disable 1591

namespace LightForce
{
  using UnityEngine;

  public class PinAnimationEvents : MonoBehaviour
  {
    public void CollectResource()
    {
      // Only the first match is called, and a parent with none of the three components ignores the
      // event.
      if (this.transform.parent.GetComponent<ResourcePin>() != null)
      {
        this.transform.parent.GetComponent<ResourcePin>().CollectResource();
      }
      else if (this.transform.parent.GetComponent<FriendPin>() != null)
      {
        this.transform.parent.GetComponent<FriendPin>().CollectResource();
      }
      else if (this.transform.parent.GetComponent<StorageParticles>() != null)
      {
        this.transform.parent.GetComponent<StorageParticles>().CollectResource();
      }
    }

    public void DestroyPinLabel()
    {
      if (this.transform.parent.GetComponent<ResourcePin>() != null)
      {
        this.transform.parent.GetComponent<ResourcePin>().DestroyPinLabel();
      }
      else if (this.transform.parent.GetComponent<FriendPin>() != null)
      {
        this.transform.parent.GetComponent<FriendPin>().DestroyPinLabel();
      }
      else if (this.transform.parent.GetComponent<StorageParticles>() != null)
      {
        this.transform.parent.GetComponent<StorageParticles>().DestroyPinLabel();
      }
    }

    public void DestroyGameObject()
    {
      // Destroys the whole pin, this child included, so no later events from this object will run.
      Destroy(this.transform.parent.gameObject);
    }
  }
}
