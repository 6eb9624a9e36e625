/*
 * After StartActivityTimer, waits a random 5 to 20 seconds, then picks a random unoccupied cell of
 * the current sector and passes it to CharacterMovementDummy.SetTarget. Each timer causes at most
 * one move.
 */
namespace LightForce
{
  using UnityEngine;

  public class SimpleRandomMovement : MonoBehaviour
  {
    private bool start;
    private float timer = 1f;

    public void StartActivityTimer()
    {
      this.timer = Random.Range(5f, 20f);
      this.start = true;
    }

    private void GetNewPosition()
    {
      if (!this.HasFreeSlot())
      {
        this.StartActivityTimer();
        return;
      }

      Vector2 position = new Vector2(-1, -1);
      // Retries until it draws an unoccupied cell; a sector with no free cell waits for the next timer.
      while (position.x < 0 || position.y < 0)
      {
        int posX = Random.Range(0, Sector.SP.CurrentSector.SizeWidth);
        int posY = Random.Range(0, Sector.SP.CurrentSector.SizeHeight);
        if (!Sector.SP.SectorArrayData[posX, posY].SlotOccupied)
        {
          position = new Vector2(posX, posY);
        }
      }

      this.GetComponent<CharacterMovementDummy>().SetTarget(position);     
    }

    /// <summary>
    /// Scans every cell and returns true at the first free one; GetNewPosition checks this first so
    /// its random retry loop has a free cell to find.
    /// </summary>
    private bool HasFreeSlot()
    {
      for (int x = 0; x < Sector.SP.CurrentSector.SizeWidth; x++)
      {
        for (int y = 0; y < Sector.SP.CurrentSector.SizeHeight; y++)
        {
          if (!Sector.SP.SectorArrayData[x, y].SlotOccupied)
          {
            return true;
          }
        }
      }

      return false;
    }

    private void Update()
    {
      if (this.start)
      {
        this.timer -= Time.deltaTime;
        if (this.timer <= 0)
        {
          // Clears the flag before moving, so one expiry gives one move; the next move needs
          // another StartActivityTimer call.
          this.start = false;
          this.GetNewPosition();
        }
      }
    }
  }
}
