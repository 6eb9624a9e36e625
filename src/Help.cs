using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// Help
/// </summary>
public class Help : MonoBehaviour
{
    #pragma warning disable SA1401 // Fields must be private
    /// <summary>
    /// The attribute only silences the analyzer rule for the public static field below it.
    /// </summary>
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static Help SP;
    #pragma warning restore SA1401 // Fields must be private

    /// <summary>
    /// Gets or sets the help configuration
    /// </summary>
    public List<HelpData> HelpConfig { get; set; }

    /// <summary>
    /// Initializes variables of the class
    /// </summary>
    private void Awake()
    {
        // Only the first instance becomes SP. HelpConfig starts empty, and entries are filtered by
        // MinLevel and MaxLevel against the player's level.
        if (SP == null)
        {
            SP = this;
        }

        this.HelpConfig = new List<HelpData>();
    }

    /// <summary>
    /// Help data
    /// </summary>
    public struct HelpData
    {
        /// <summary>
        /// Gets or sets the help id
        /// </summary>
        public int Id;

        /// <summary>
        /// Gets or sets the players maximum experience level
        /// </summary>
        public int MaxLevel;

        /// <summary>
        /// Gets or sets the players minimum experience level
        /// </summary>
        public int MinLevel;

        /// <summary>
        /// Gets or sets the help text
        /// </summary>
        public string Text;
    }
}
