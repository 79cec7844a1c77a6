/*
 * A UI graphic that builds an empty mesh, so it draws nothing but still takes part in UI raycasts.
 */
using UnityEngine;
using UnityEngine.UI;

public class TransparentGraphic : Graphic
{
    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
    }
}
