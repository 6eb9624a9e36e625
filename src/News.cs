using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class for the news in the world menu window.
/// </summary>
///

public class News : MonoBehaviour
{
    #region Structs

    /// <summary>
    /// One entry of a news article.
    /// </summary>
    public struct NewsData
    {
        /// <summary>
        /// The text of the article.
        /// </summary>
        public string Description;
        /// <summary>
        /// The ID of the article.
        /// </summary>
        public string Id;
        /// <summary>
        /// The type of article (see NewsWindow.cs).
        /// </summary>
        public int Type;
        /// <summary>
        /// The picture URL.
        /// </summary>
        public string PictureURL;
        /// <summary>
        /// The title of article.
        /// </summary>
        public string Title;
        /// <summary>
        /// The picture of the article.
        /// </summary>
        public Texture Picture;
    }

    #endregion

    #region Properties

    /// <summary>
    /// A list of all news.
    /// </summary>
    public List<NewsData> GameNews { get; set; }

    /// <summary>
    /// Singleton of News class.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static News SP;

    #endregion

    #region Functions

    /// <summary>
    /// Sets the instance of the Singleton.
    /// </summary>
    private void Awake()
    {
        // The first instance becomes SP; later instances still create their own list.
        if (SP == null)
        {
            SP = this;
        }

        // Starts empty so the news window can iterate before any articles are loaded.
        GameNews = new List<NewsData>();
    }

    #endregion
}
