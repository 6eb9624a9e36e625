namespace Assets
{
  using System.Diagnostics.CodeAnalysis;
  using UnityEngine;

  /// <summary>
  /// Provides all sound and music functions.
  /// </summary>
  public class SoundController : MonoBehaviour
  {
    /// <summary>
    /// The sound controller instance.
    /// </summary>
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static SoundController SP;

    /// <summary>
    /// The background music list.
    /// </summary>
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public AudioClip[] BackgroundMusic;

    /// <summary>
    /// The background music audio source.
    /// </summary>
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public AudioSource BackgroundMusicPlayer;

    /// <summary>
    /// The UI sound audio source.
    /// </summary>
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public AudioSource MenuSoundPlayer;

    /// <summary>
    /// The sound atlas list.
    /// </summary>
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public AudioClip[] MenuSounds;

    /// <summary>
    /// Named indices into MenuSounds. Callers also play by number: 0 placing, 1 fight result
    /// skull, 5 reward, 8 level up.
    /// </summary>
    public enum Clips
    {
      Error = 2,
      UIButton = 3,
      ButtonClose = 4,
      ClickBuilding = 6,
      ResourceClaim = 7,
      BuildingConstructedByUser = 9,
      FinishedConstruction = 10
    }

    /// <summary>
    /// Plays a named sound.
    /// </summary>
    /// <param name="sound">The sound.</param>
    public void PlaySound(Clips sound)
    {
      this.PlaySound((int)sound);
    }

    /// <summary>
    /// Plays a sound.
    /// </summary>
    /// <param name="sound">The sound index.</param>
    public void PlaySound(int sound)
    {
      Player.PlayerData player = Player.SP.CurrentPlayerData;
      // Menu sounds play only while the player's SoundVolume setting is true. The index must lie
      // within MenuSounds, or the array access throws.
      if (player.Settings.SoundVolume)
      {
        // PlayOneShot lets sounds overlap on one source, at volume scale 1.
        MenuSoundPlayer.PlayOneShot(this.MenuSounds[sound], 1);
      }
    }

    /// <summary>
    /// Sets the background music.
    /// </summary>
    /// <param name="state">If set to <c>true</c> state.</param>
    public void SetBackgroundMusic(bool state)
    {
      // Disabling the AudioSource component stops the music. SwitchBackgroundMusic checks this
      // flag.
      BackgroundMusicPlayer.enabled = state;
    }

    /// <summary>
    /// Switches the background music sound.
    /// </summary>
    /// <param name="music">The music id.</param>
    public void SwitchBackgroundMusic(int music)
    {
      // While music is disabled the new clip is not stored, so it has to be switched again after
      // enabling.
      if (BackgroundMusicPlayer.enabled)
      {
        this.BackgroundMusicPlayer.clip = this.BackgroundMusic[music];
        this.BackgroundMusicPlayer.Play();
      }
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
      // The first instance to wake becomes SP. Later instances never replace it.
      if (SP == null)
      {
        SP = this;
      }
    }
  }
}
