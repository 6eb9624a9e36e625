using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// Shows the model of a unit in the payment preview window, the way the unit cards show theirs.
/// </summary>
public class PaymentPreviewController : MonoBehaviour
{
    #region singelton

    /// <summary>
    /// The payment preview controller Singleton.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static PaymentPreviewController SP;

    #endregion

    /// <summary>
    /// The spot in the preview window the model is placed in.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform PreviewSpot;

    /// <summary>
    /// The model currently shown.
    /// </summary>
    private GameObject previewModel;

    /// <summary>
    /// Shows the model of a unit; a model shown before is removed first.
    /// </summary>
    /// <param name="type">The unit type, an index of FightingCharacterController.UnitPrefabs.</param>
    public void InitPreview(int type)
    {
        this.StopPreview();

        // Prefabs without AbstractCharacter get no preview, since PreviewSize is read from that
        // component.
        if (FightingCharacterController.SP.UnitPrefabs[type].GetComponent<AbstractCharacter>() != null)
        {
            this.previewModel = Instantiate(FightingCharacterController.SP.UnitPrefabs[type], new Vector3(), new Quaternion()) as GameObject;
            this.previewModel.name = "Preview_" + type;
            this.previewModel.transform.parent = this.PreviewSpot;
            // The Rigidbody is removed so physics does not move the preview off its spot.
            Destroy(this.previewModel.GetComponent<Rigidbody>());
            float size = this.previewModel.GetComponent<AbstractCharacter>().PreviewSize;
            this.previewModel.transform.localScale = new Vector3(size, size, size);
            this.previewModel.transform.localPosition = new Vector3(0f, 0f, -70f);
            this.previewModel.transform.rotation = Quaternion.Euler(15, 140, 345);
            // The model is moved to the NGUI layer so the UI camera renders it with the window.
            ChangeLayer.SetLayerRecursively(this.previewModel, LayerMask.NameToLayer("NGUI"));
        }
    }

    /// <summary>
    /// Removes the model shown.
    /// </summary>
    public void StopPreview()
    {
        if (this.previewModel != null)
        {
            Destroy(this.previewModel);
            this.previewModel = null;
        }
    }

    /// <summary>
    /// Sets the instance of the Singleton.
    /// </summary>
    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }
    }
}
