using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// Class provides work with stored data in the memory device.
/// </summary>
public class PlayerPrefStorage : MonoBehaviour
{
    /// <summary>
    /// Only the first instance to wake sets this reference.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static PlayerPrefStorage SP;
    #region public properties

    public string PlayerPrefsPrefix { get; set; }
    #endregion

    #region public methods

    /// <summary>
    /// Get data from storage in decrypted form.
    /// </summary>
    /// <param name="key">Storage data key.</param>
    /// <returns>Data string.</returns>
    public string GetData(string key)
    {
        string data = string.Empty;

        // A missing key returns an empty string without decrypting.
        if (PlayerPrefs.HasKey(PlayerPrefsPrefix + key))
        {
            // This throws if the stored value isn't valid Base64 or doesn't decrypt with the
            // current Key and IV.
            data = Encryption.Decrypt(PlayerPrefs.GetString(PlayerPrefsPrefix + key));
        }

        return data;
    }

    /// <summary>
    /// Save data encrypted to storage.
    /// </summary>
    /// <param name="key">Storage data key.</param>
    /// <param name="content">Content need to be stored.</param>
    public void SaveData(string key, string content)
    {
        // Both methods prefix the key, so "x" is stored as "SpaceBash_x".
        PlayerPrefs.SetString(PlayerPrefsPrefix + key, Encryption.Encrypt(content));
    }
    #endregion

    #region private methods

    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }

        // Set in Awake. Calls made before Awake use a null prefix, which concatenates as empty.
        PlayerPrefsPrefix = "SpaceBash_";
    }
    #endregion
}
