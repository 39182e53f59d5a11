using UnityEngine;

public class Tile : MonoBehaviour
{
    // Set by MapController.registerTile; null for a tile without an effect.
    public System.Action<Tile> onCollision;

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // The effect runs first, so a weaker armour tile it spawns is counted before this one is removed.
        if (onCollision != null)
        {
            onCollision(this);
        }
        MapController.current.removeTile();
        Destroy(gameObject);
    }
}
