namespace LightForce
{
  using UnityEngine;

  /// <summary>
  /// Sends a character to a random free sector cell after a random 5 to 20 seconds idle.
  /// </summary>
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
      Vector2 position = new Vector2(-1, -1);
      // Retries until it draws an unoccupied cell; a sector with no free cell keeps this loop
      // running forever.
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

    private void Update()
    {
      if (this.start)
      {
        this.timer -= Time.deltaTime;
        if (this.timer <= 0)
        {
          // Fires once; StartActivityTimer must be called again for the next move.
          this.start = false;
          this.GetNewPosition();
        }
      }
    }
  }
}
