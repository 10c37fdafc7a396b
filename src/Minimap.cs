/*
 * Redraws the minimap every LateUpdate as a new texture with one pixel per WorldGrid.passageMap
 * cell and shows it on this object's RawImage. GetMapColor colours true cells as floor. False
 * cells next to a true cell in any of the eight directions become wall. Other false cells and the
 * outer ring become background. Last, the player's cell is marked green, or mob cells red.
 */
using UnityEngine;
using UnityEngine.UI;

public class Minimap : MonoBehaviour
{
    public Color BG_color;
    public Color Floor_color;
    public Color Wall_color;

    private int width;
    private int height;

    private WorldGrid WG;
    private RawImage image;
    private PlayerController PC;
    private GameManager GM;
    private Texture2D texture;

    private void Start()
    {
        image = GetComponent<RawImage>();
        WG = FindObjectOfType<WorldGrid>();
        GM = FindObjectOfType<GameManager>();
        PC = FindObjectOfType<PlayerController>();
    }

    private void LateUpdate()
    {
        // The player is looked up again while missing, so one that appears after Start is picked
        // up.
        if (!PC)
            PC = FindObjectOfType<PlayerController>();

        if(WG!=null && WG.passageMap!=null )
        {
            width = WG.passageMap.GetLength( 0 );
            height = WG.passageMap.GetLength( 1 );
            // Each rebuild creates a fresh Texture2D, so the previous frame's texture is destroyed
            // before the new one replaces it.
            if (texture != null)
                Destroy( texture );
            texture = new Texture2D( width, height, TextureFormat.ARGB32, false );

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Vector2 position = new Vector2( x, y );
                    texture.SetPixel( x, y, GetMapColor( position ) );
                }
            }

            // Point filtering keeps each cell a sharp square when scaled, and Apply uploads the
            // SetPixel changes.
            texture.filterMode = FilterMode.Point;
            texture.Apply();
            image.texture = texture;
        }
    }

    private Color GetMapColor(Vector2 position)
    {
        Color _returnColor = new Color();

        // The outer ring is always background, which also keeps the neighbour lookups below inside
        // the array. With a width of 50, only x from 1 to 48 is tested, reading columns 0 to 49.
        if (position.x < 1 || position.y < 1 || position.x >= WG.passageMap.GetLength( 0 ) - 1 || position.y >= WG.passageMap.GetLength( 1 ) - 1)
        {
            _returnColor = BG_color;
        }
        else
        {
            if (!WG.passageMap[(int)position.x, (int)position.y])
            {
                if (WG.passageMap[(int)position.x - 1, (int)position.y] || WG.passageMap[(int)position.x + 1, (int)position.y] || WG.passageMap[(int)position.x, (int)position.y - 1] || WG.passageMap[(int)position.x, (int)position.y + 1] || WG.passageMap[(int)position.x - 1, (int)position.y - 1] || WG.passageMap[(int)position.x + 1, (int)position.y + 1] || WG.passageMap[(int)position.x + 1, (int)position.y - 1] || WG.passageMap[(int)position.x - 1, (int)position.y + 1])
                    _returnColor = Wall_color;
                else
                    _returnColor = BG_color;
            }
            else
                _returnColor = Floor_color;

            // Player and mob world positions are truncated to ints to pick a cell. The player's
            // green takes priority over the red of a mob on the same cell; with no player, only
            // the mobs are marked.
            if (PC && (int)PC.transform.position.x == position.x && (int)PC.transform.position.y == position.y)
                _returnColor = Color.green;
            else
                foreach (GameObject mob in GM.mobsGo)
                    if ((int)mob.transform.position.x == position.x && (int)mob.transform.position.y == position.y)
                        _returnColor = Color.red;
        }

        return _returnColor;
    }
}
