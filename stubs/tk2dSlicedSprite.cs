// Stand-in for 2D Toolkit's sliced sprite, a renderer (no registry serves it): it keeps its size
// and draws nothing.
using UnityEngine;

public class tk2dSlicedSprite : MonoBehaviour
{
	public Vector2 dimensions;
}
