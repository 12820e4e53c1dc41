using UnityEngine;

// Keeps the look applied to each part of a ball (-1: none) and puts a material on the ball.
public class BocceAssembler : MonoBehaviour
{
    public int[] looks = { -1, -1, -1 };

    // With keepColor the ball keeps the colour it shows now; the material handed in is not changed.
    public void SetMaterial(Material m, bool keepColor)
    {
        Renderer r = GetComponent<Renderer>();
        Color color = r.material.color;
        r.material = m;
        if (keepColor) r.material.color = color;
    }
}
