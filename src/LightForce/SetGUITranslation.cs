/*
 * Treats the UILabel's text as a translation key, read on the first enable only. It replaces that
 * text with the translation on every enable and whenever NetworkFunctionsPlayer raises
 * TranslationsUpdate.
 */
#pragma warning disable 1591

namespace LightForce
{
  using UnityEngine;

  public class SetGUITranslation : MonoBehaviour
  {
    private UILabel label;
    private string translationKey;
    private bool init = true;

    private void OnDisable()
    {
      // Removes the handler that OnEnable added, so a disabled label is not updated.
      NetworkFunctionsPlayer.SP.TranslationsUpdate -= this.OnTranslationChange;
    }

    private void OnEnable()
    {
      this.label = this.gameObject.GetComponent<UILabel>();
      if (this.init)
      {
        this.translationKey = this.label.text;
        this.init = false;
      }

      // If NetworkFunctionsPlayer.SP does not exist yet, the label keeps the raw key until the
      // next enable.
      if (NetworkFunctionsPlayer.SP != null)
      {
        NetworkFunctionsPlayer.SP.TranslationsUpdate += this.OnTranslationChange;
        this.OnTranslationChange(null, System.EventArgs.Empty);
      }
    }

    private void OnTranslationChange(object src, System.EventArgs args)
    {
      this.label.text = Translation.SP.GetTranslation(this.translationKey);
    }
  }
}
