using UnityEngine;

/// <summary>
/// Defines the <see cref="ChangeLayer" />.
/// </summary>
public class ChangeLayer : MonoBehaviour
{
    /// <summary>
    /// The set layer to all children objects.
    /// </summary>
    /// <param name="go"> The parent object. </param>
    /// <param name="layerNumber"> Layer number. </param>
    public static void SetLayerRecursively(GameObject go, int layerNumber)
    {
        // Passing true includes inactive children. The result also holds go's own Transform, so go
        // changes too.
        foreach (Transform trans in go.GetComponentsInChildren<Transform>(true))
        {
            trans.gameObject.layer = layerNumber;
        }
    }
}
