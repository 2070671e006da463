/*
 * Routes game audio through the Fabric EventManager by event name, and keeps volume and mute state
 * on two GroupComponents, Music and SFX, found under a scene object named "Audio". Init starts a
 * coroutine that polls for those groups and then loads the saved volume and mute settings into
 * them. The volume and mute setters write all three settings back to Savegame. Play and stop calls
 * post PlaySound or StopSound events, optionally tied to a GameObject. The in-game music is
 * steered by a "GameState" parameter that a coroutine moves between 0 and 1000.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.garrarel.coltexpress;
using BelmeZa;
using BelmeZa.Extension.Unity;
using Fabric;
using UnityEngine;
using Object = UnityEngine.Object;

public class SoundManager : MonoSingleton<SoundManager>
{
  public AudioListenerController AudioListener;

  // AudioSources son nétoyées périodiquement. Les GroupComponent Music et SFX gardent aussi la reférence sur les sources crées dont ils ont la responsabilité.
  // Il faut donc faire en sorte que les variables de musique, SFX et voix utitilisent des GroupComponent spécifiques et qu'on n'accède pas directement à leurs propriétés
  // afin de toujours garder une référence sur ces groupes. Si besoin, dupliquer un groupe.

  private int m_GameMusicState = 0;
  /// <summary>
  /// Null until InitComponents finds it; the volume and mute members check for null before using
  /// it.
  /// </summary>
  private GroupComponent m_Music;

  private GroupComponent m_SFX;

  /// <summary>
  /// Handle to the running phase transition, kept so a new transition can stop the previous one
  /// before both write the same state.
  /// </summary>
  private IEnumerator m_MusicPhaseCoroutine;

  /// <summary>
  /// Maps UI sound ids to event names; MenuClick and SwitchClick post the same event.
  /// </summary>
  private readonly Dictionary<EUISounds, string> m_UISoundBank = new Dictionary<EUISounds, string>
  {
    { EUISounds.BackButton, "UI_Menu_Previous" },
    { EUISounds.ClickIcon, "UI_Game_IconClick" },
    { EUISounds.MenuClick, "UI_Menu_Click" },
    { EUISounds.NextButton, "UI_Menu_Next" },
    { EUISounds.OpenPopup, "UI_Game_PopUpOpen" },
    { EUISounds.SwitchClick, "UI_Menu_Click" },
  };

  public Dictionary<EUISounds, string> UISoundBank
  {
    get { return m_UISoundBank; }
  }

  protected override void Init()
  {
    this.StartCoroutine(this.InitComponents());
  }

  /// <summary>
  /// Polls every 0.1 s for the "Audio" object and its Music and SFX children until both groups are
  /// found. maxRetry falls by one per pass and the loop stops once it drops below zero, so it gives
  /// up after 1001 passes, about 100 seconds, and logs an error. LoadSoundData runs after the loop
  /// in both cases.
  /// </summary>
  private IEnumerator InitComponents()
  {
    int maxRetry = 1000;
    bool hasToLoop = true;

    while (hasToLoop)
    {
      maxRetry--;

      yield return new WaitForSeconds(0.1f);

      GameObject lAudioGo = GameObject.Find("Audio");
      if (lAudioGo != null)
      {
        this.m_Music = lAudioGo.transform.FindChildByNameExt("Music").GetComponent<GroupComponent>();
        this.m_SFX = lAudioGo.transform.FindChildByNameExt("SFX").GetComponent<GroupComponent>();

        // Keeps looping while either group is missing.
        hasToLoop = !(this.m_Music != null && this.m_SFX != null);
      }

      if (maxRetry < 0)
      {
        hasToLoop = false;
        Debug.LogError("Safe break");
      }
    }

    this.LoadSoundData();
  }

  /// <summary>
  /// Reparents the listener and resets its local position and scale, so it sits at the new parent's
  /// origin at unit scale.
  /// </summary>
  public void SetAudioListenerParent( Transform aParentTransform )
  {
    AudioListener.transform.SetParent( aParentTransform );
    AudioListener.transform.localPosition = Vector3.zero;
    AudioListener.transform.localScale = Vector3.one;
  }
  #region SoundManagement

  /// <summary>
  /// A single "VolumeSound" value drives both groups and defaults to 1 when nothing is saved.
  /// </summary>
  private void LoadSoundData()
  {
    float lVolume = Savegame.Instance.SettingExist("VolumeSound") ? Savegame.Instance.GetSetting<float>("VolumeSound") : 1.0f;
    this.m_Music.Volume = lVolume;
    this.m_SFX.Volume = lVolume;

    // Mutes are stored as ints: a saved value of 1 or more mutes the group, and a missing setting
    // leaves it unmuted.
    this.m_Music.Mute = (Savegame.Instance.SettingExist("MuteMusic")
      ? Savegame.Instance.GetSetting<int>("MuteMusic") < 1 ? 0 : 1
      : 0) != 0;
    this.m_SFX.Mute = (Savegame.Instance.SettingExist("MuteSFX")
      ? Savegame.Instance.GetSetting<int>("MuteSFX") < 1 ? 0 : 1
      : 0) != 0;
  }

  /// <summary>
  /// Only the music volume is saved, as the shared "VolumeSound", matching how LoadSoundData
  /// applies one value to both groups.
  /// </summary>
  private void SaveSoundData()
  {
    Savegame.Instance.SetSetting("VolumeSound", this.m_Music.Volume);
    Savegame.Instance.SetSetting("MuteMusic", this.MuteMusic ? 1 : 0);
    Savegame.Instance.SetSetting("MuteSFX", this.MuteSFX ? 1 : 0);
  }

  #endregion

  #region SoundPlayer

  /// <summary>
  /// Looks up the event name in m_UISoundBank; an EUISounds value not in the bank makes the indexer
  /// throw KeyNotFoundException.
  /// </summary>
  public bool PlaySound( EUISounds aSound, GameObject aGameObjectToAttachSound = null)
  {
    return PlaySound( m_UISoundBank[aSound], aGameObjectToAttachSound);
  }
  /// <summary>
  /// Just need to pass the key of the sound you want to play.
  /// </summary>
  /// <param name="soundKeyToPlay"></param>
  public bool PlaySound( string soundKeyToPlay, GameObject aGameObjectToAttachSound = null)
  {
    // Unity's bool conversion treats null and destroyed GameObjects as false, so both cases post
    // the event without a target.
    if ( aGameObjectToAttachSound )
    {
      return EventManager.Instance.PostEvent( soundKeyToPlay, EventAction.PlaySound, aGameObjectToAttachSound);
    }
    else
      return EventManager.Instance.PostEvent( soundKeyToPlay, EventAction.PlaySound);
  }

  /// <summary>
  /// Returns at once; WaitForPlaySound posts the sound after aDelay seconds, as long as this
  /// component keeps running the coroutine.
  /// </summary>
  public void PlaySoundWithDelay( float aDelay, string soundKeyToPlay, GameObject aGameObjectToAttachSound = null)
  {
    this.StartCoroutine( WaitForPlaySound( aDelay, soundKeyToPlay, aGameObjectToAttachSound ) );
  }
  
  /// <summary>
  /// Just need to pass the key of the sound you want to stop.
  /// </summary>
  /// <param name="soundKeyToStopPlaying"></param>
  public bool StopSound( string soundKeyToStopPlaying, GameObject aGameObjectToDetachSound = null)
  {
    if ( aGameObjectToDetachSound )
      return EventManager.Instance.PostEvent( soundKeyToStopPlaying, EventAction.StopSound, aGameObjectToDetachSound);
    else
      return EventManager.Instance.PostEvent( soundKeyToStopPlaying, EventAction.StopSound);
  }

  /// <summary>
  /// Play the global music used in menus.
  /// </summary>
  /// <param name="aForceToRestart"></param>
  public void PlayMenuMusic( bool aForceToRestart = false )
  {
    // Posts the event when IsPlayingMusic reports it is not playing, or when a restart is forced,
    // so repeated calls while the music runs do nothing.
    if ( !MonoSingleton<SoundManager>.Instance.IsPlayingMusic( "MUS_Menu_Background" ) || aForceToRestart )
    {
      PlaySound( "MUS_Menu_Background" );
    }
  }

  public void StopMenuMusic()
  {
    StopSound( "MUS_Menu_Background" );
  }

  #endregion

  #region Volume managment

  /// <summary>
  /// Applies one value to both groups and then saves, so the stored volume stays equal to the music
  /// volume.
  /// </summary>
  public void SetSoundVolume( float aVolume )
  {
    this.SetMusicVolume( aVolume );
    this.SetSFXVolume( aVolume );

    this.SaveSoundData();
  }

  /// <summary>
  /// Falls back to 1, the same default LoadSoundData uses, while the Music group is not yet found.
  /// </summary>
  public float GetSoundVolume()
  {
    if ( this.m_Music != null )
    {
      return this.m_Music.Volume;
    }
    return 1f;
  }

  private void SetMusicVolume( float volume )
  {
    if ( this.m_Music != null )
    {
      this.m_Music.Volume = volume;
    }
  }

  private void SetSFXVolume( float volume )
  {
    if ( this.m_SFX != null )
    {
      this.m_SFX.Volume = volume;
    }
  }

  #endregion

  #region Mute management

  /// <summary>
  /// Reads false while the group is missing; setting it then neither mutes nor saves.
  /// </summary>
  public bool MuteMusic
  {
    get { return this.m_Music != null && this.m_Music.Mute; }
    set
    {
      if ( this.m_Music != null )
      {
        this.m_Music.Mute = value;

        this.SaveSoundData();
      }
    }
  }

  public bool MuteSFX
  {
    get { return this.m_SFX != null && this.m_SFX.Mute; }
    set
    {
      if ( this.m_SFX != null )
      {
        this.m_SFX.Mute = value;

        this.SaveSoundData();
      }
    }
  }

  #endregion

  #region list playing sound check

  /// <summary>
  /// Scans the Music group's children for the first whose EventListener listens to aSoundName, and
  /// answers from that child's ComponentStatus, counting any status ordered at or before Done. With
  /// no matching child it returns false.
  /// </summary>
  public bool IsPlayingMusic( string aSoundName )
  {
    var tComponentArray = m_Music.GetChildComponents();

    for ( int i = 0; i < tComponentArray.Length; i++ )
    {
      if ( tComponentArray[i].GetComponent<EventListener>()._eventName == aSoundName )
      {
        return tComponentArray[i]._componentStatus <= ComponentStatus.Done;
      }
    }
    return false;
  }

  public bool IsPlayingSFX( string aSoundName )
  {
    // Same scan over the SFX group, but answers with the matching child's IsPlaying().
    var tComponentArray = m_SFX.GetChildComponents();

    for ( int i = 0; i < tComponentArray.Length; i++ )
    {
      if ( tComponentArray[i].GetComponent<EventListener>()._eventName == aSoundName )
      {
        return tComponentArray[i].IsPlaying();
      }
    }
    return false;
  }

  #endregion

  #region Coroutine things

  private IEnumerator WaitForPlaySound( float aDelay, string soundKeyToPlay, GameObject aGameObjectToAttachSound = null)
  {
    yield return new WaitForSeconds( aDelay );
    this.PlaySound( soundKeyToPlay, aGameObjectToAttachSound);
  }

  #endregion

  #region GameSpecialFunction

  #region InGameMusic

  /// <summary>
  /// Starts the background event, begins a transition of the state toward 0 lasting at most one
  /// second, and also sets the parameter to 0 directly.
  /// </summary>
  public void PlayInGameMusic()
  {
    PlaySound( "MUS_Game_BackgroundDefault " );
    SetGameMusicToGamePhase( ERoundPhase.Scheming, 1 );
    EventManager.Instance.SetParameter( "MUS_Game_BackgroundDefault ", "GameState", 0 );
  }

  public void StopInGameMusic()
  {
    StopSound( "MUS_Game_BackgroundDefault " );
  }

  /// <summary>
  /// Scheming aims the state at 0 and Action at 1000; any other phase leaves the current transition
  /// running.
  /// </summary>
  public void SetGameMusicToGamePhase( ERoundPhase aRoundPhase, float aTimeForChange = 1f )
  {
    switch ( aRoundPhase )
    {
      case ERoundPhase.Scheming:
        if (m_MusicPhaseCoroutine != null) StopCoroutine(m_MusicPhaseCoroutine);
        m_MusicPhaseCoroutine = this.ChangeMusicPhaseCoroutine(0, aTimeForChange);
        this.StartCoroutine(m_MusicPhaseCoroutine);
        break;
      case ERoundPhase.Action:
        if (m_MusicPhaseCoroutine != null) StopCoroutine(m_MusicPhaseCoroutine);
        m_MusicPhaseCoroutine = this.ChangeMusicPhaseCoroutine(1000f, aTimeForChange);
        this.StartCoroutine(m_MusicPhaseCoroutine);
        break;
    }
  }

  /// <summary>
  /// Duration scales with the distance left: timeToDoLerp = time × |state − target| / 1000. From 0
  /// to 1000 with time 1 it takes 1 s; from 400 back to 0 it takes 0.4 s. When the state already
  /// equals the target the duration is 0 and nothing is sent.
  /// </summary>
  private IEnumerator ChangeMusicPhaseCoroutine( float targetState, float time = 1f )
  {
    float startTime = Time.time;
    float startValue = this.m_GameMusicState;
    float timeToDoLerp = time * (Mathf.Abs( this.m_GameMusicState - targetState ) / 1000f);
    
    if ( timeToDoLerp > 0 )
    {
      while ( this.m_GameMusicState != targetState )
      {
        // Lerp clamps its fraction at 1, so once the duration has passed the value lands on the
        // target and the loop ends; the int cast drops fractions in between.
        this.m_GameMusicState = (int)Mathf.Lerp( startValue, targetState, (Time.time - startTime) / timeToDoLerp );
        EventManager.Instance.SetParameter( "MUS_Game_BackgroundDefault ", "GameState", this.m_GameMusicState );
        yield return new WaitForEndOfFrame();
      }
    }
  }

  #endregion

  #region CharacterMusic

  /// <summary>
  /// Each of the six characters has its own music event; any other value throws
  /// ArgumentOutOfRangeException.
  /// </summary>
  public void PlayMusicCharacter( ECharacter aCharacter )
  {
    switch ( aCharacter )
    {
      case ECharacter.Cheyenne:
        PlaySound( "MUS_Cheyenne" );
        break;

      case ECharacter.Ghost:
        PlaySound( "MUS_Ghost" );
        break;
      case ECharacter.Django:
        PlaySound( "MUS_Django" );
        break;
      case ECharacter.Tuco:
        PlaySound("MUS_Tuco");
        break;
      case ECharacter.Belle:
        PlaySound( "MUS_Belle" );
        break;
      case ECharacter.Doc:
        PlaySound( "MUS_Doc" );
        break;
      default:
        throw new ArgumentOutOfRangeException( "SoundManager::PlayMusicCharacter ", aCharacter.ToString(), null );
    }
  }

  public void StopMusicCharacter( ECharacter aCharacter )
  {
    switch ( aCharacter )
    {
      case ECharacter.Cheyenne:
        StopSound( "MUS_Cheyenne" );
        break;
      case ECharacter.Ghost:
        StopSound( "MUS_Ghost" );
        break;
      case ECharacter.Django:
        StopSound( "MUS_Django" );
        break;
      case ECharacter.Tuco:
        StopSound("MUS_Tuco");
        break;
      case ECharacter.Belle:
        StopSound( "MUS_Belle" );
        break;
      case ECharacter.Doc:
        StopSound( "MUS_Doc" );
        break;
      default:
        throw new ArgumentOutOfRangeException( "SoundManager::StopMusicCharacter ", aCharacter.ToString(), null );
    }
  }
  /// <summary>
  /// Posts a stop for all six character events, whether or not they are playing.
  /// </summary>
  public void StopAllMusicCharacter()
  {
    StopSound( "MUS_Cheyenne" );
    StopSound( "MUS_Ghost" );
    StopSound( "MUS_Django" );
    StopSound( "MUS_Tuco" );
    StopSound( "MUS_Belle" );
    StopSound( "MUS_Doc" );
  }

  #endregion

  #endregion
}
