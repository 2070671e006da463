/*
 * Drives one player's row on the results screen. SetPlayer stores the scores, UpdateToIndex lays
 * the row out for its rank, and PlayAnim resets the row and starts its entry animation.
 * OnPlayerAnimPlayed counts the score text up to the loot score, then runs the best-loot bag
 * animation if needed and raises OnAnimationCompleted. PlayBestShotAnim plays the bullets icon and
 * then keeps counting up to the total score before raising OnBestShotAnimCompleted. Dispatches
 * from CDCore grey the name for robot or absent players, and in online games the winner popup
 * closing starts the "+points" animation.
 */
using System.Collections;
using DG.Tweening;
using BelmeZa;
using TMPro;
using UnityEngine;
using System;
using com.garrarel.coltexpress;
using com.garrarel.serializer;

/// <summary>
/// Registers with CDCore on Awake and unregisters on OnDestroy, so dispatches reach it only while
/// the object exists.
/// </summary>
public class ResultPlayerRect : UnityEngine.MonoBehaviour, ICDReportListener
{
	//=============================================================================
	// Datas
	//=============================================================================
	#region Datas
	public GameObject ImgNumberOne;
	public GameObject PlayerNumber;
	public GameObject PlayerPoints;
	public TextMeshProUGUI PlayerPointsText;
	public GameObject IcoBag;
	public GameObject IcoBalls;
	public TextMeshProUGUI PlayerScore;
	public TextMeshProUGUI PlayerName;
	public ImageIgloo PlayerIcon;
	public Vector2 Player1IconSize = new Vector2(113, 113);
	public Vector2 OtherIconSize = new Vector2(80, 80);
	public GameObject FXTrail;
	public GameObject FX_GlowFirst;
	public GameObject FX_GlowOthers;
	public event Action OnAnimationCompleted,
		OnBestShotAnimCompleted;
	private Animator m_animator;
	private Animator m_playerPointsAnimator;
	/// <summary>
	/// Decides whether PlayBestLootAnim shows the bag or goes straight to completion, and adds 3 to
	/// the displayed points.
	/// </summary>
	private bool m_isBestLooter;
	/// <summary>
	/// Becomes true only through PlayBestShotAnim; nothing in this class sets it back to false, and
	/// it adds 3 to the displayed points.
	/// </summary>
	private bool m_isBestShooter;
	private int m_lootScore;
	private int m_totalScore;
	public Player m_player;
	public string BelleIcon;
    public string TucoIcon;
    public string DocIcon;
    public string CheyenneIcon;
    public string GhostIcon;
    public string DjangoIcon;

	public float WaitBeforeMoney = 0.2f;
	private float MoneyCyclingDuration = 0.5f;
	/// <summary>
	/// Rank from UpdateToIndex, where 0 is first; DelayScoreAnim reads it for the points and the
	/// stagger delay.
	/// </summary>
	private int _place;
	
	/// <summary>
	/// Callback given to SetPlayer; it stays null when none is passed, and then clicks do nothing.
	/// </summary>
	private Action<Player> DisplayDetails;
	#endregion
	#region MonoBehaviour Methods
	private void Awake()
	{
		// Registration happens before the Animator lookup, so this row hears dispatches even if no
		// Animator is found.
		RegisterEvents();
		Debug.Log("ResultPlayerRect.Awake()");
		m_animator = GetComponent<Animator>();
		if (m_animator == null)
		{
			UnityEngine.Debug.LogError("Animator not found");
		}
	}

	private void OnDestroy()
	{
		UnregisterEvents();
	}

        #endregion
        private void RegisterEvents()
        {
            MonoSingleton<CDCore>.Instance.Register(this);
        }

        private void UnregisterEvents()
        {
            MonoSingleton<CDCore>.Instance.Unregister(this);
        }

        #region ICDReportListener

        public void OnReport(CDDispatch aDispatch)
        {
            var id = aDispatch.m_DispatchID;
            switch (id)
            {
                case CDDispatchId.PLAYER_REPLACED:
                {
                    // The cast to PlayerReplacedRequest assumes that type is the first parameter;
                    // only the row whose player id matches is recoloured.
                    var response = aDispatch.m_Params[0] as com.zenmerix.async.PlayerReplacedRequest;

                    if (m_player != null && m_player.PlayerLocalId == response.player_id)
                    {
                        // A player replaced by a robot is greyed, and one who takes the seat back
                        // is shown in white again.
                        if (response.become_robot == true)
                        {
                            PlayerName.color = Color.gray;
                            PlayerScore.color = Color.gray;}
                        else
                        {
                            PlayerName.color = Color.white;
                            PlayerScore.color = Color.white;
                        }
                    }
                    break;
                }
                case CDDispatchId.PLAYER_PRESENCE_UPDATED:
                {
                    var presence = aDispatch.m_Params[0] as com.zenmerix.async.PlayerPresenceUpdateRequest;

                    // Presence updates for other games are ignored by comparing against the
                    // current game's id.
                    if (m_player != null &&
                        presence.game_id == MonoSingleton<DoWOnlineManager>.Instance.Persistence.CurrentGameDetails.game_id)
                    {
                        if (presence.in_game.Contains(m_player.PlayerLocalId))
                        {
                            PlayerName.color = Color.white;
                            PlayerScore.color = Color.white;
                        }
                        else
                        {
                            PlayerName.color = Color.gray;
                            PlayerScore.color = Color.gray;
                        }
                    }
                    break;
                }
                
                case CDDispatchId.RESULT_WINNERPOPUP_CLOSE:
                {
                    // The points animation runs only online, after PopupWinner.GoAway broadcasts
                    // this report.
                    if (MonoSingleton<Game>.Instance.Setup.IsOnline)
                    {
                        PlayAddPlayerScore();                        
                    }
                    break;
                }
            }
        }
        #endregion
	
	public void SetPlayer(Player player, int lootScore, int totalScore, Action<Player> aDisplayDetails = null)
	{
        Debug.Log("ResultPlayerRect[" + player.Controller.Character + "].SetPlayer(lootScore=" + lootScore + ", totalScore=" + totalScore + ")");
		DisplayDetails = aDisplayDetails;
        m_player = player;
		m_lootScore = lootScore;
		m_totalScore = totalScore;
		// Characters with no case in GetPortraitString get an empty sprite name.
		PlayerIcon.SpriteName = GetPortraitString(m_player.Controller.Character);
		PlayerIcon.Refresh();
	}

	public void UpdateToIndex(int index)
	{
		Debug.Log("ResultPlayerRect[" + m_player.Controller.Character + "].UpdateToIndex(index=" + index + ")");
		_place = index;
		ImgNumberOne.SetActive(index == 0);
		PlayerNumber.SetActive(index != 0);
		// The rank text is one-based, so index 2 shows "3". It is set even when the number is
		// hidden for first place.
		PlayerNumber.GetComponentInChildren<TextMeshProUGUI>(true).text = (index+1).ToString();
		PlayerIcon.gameObject.GetComponent<RectTransform>().sizeDelta = (index == 0) ? Player1IconSize : OtherIconSize;
	}

	//touch on the background of the result player
	public void OnButtonClick()
	{
		if(DisplayDetails != null)
		{
			DisplayDetails(m_player);
		}
	}

	public void PlayAnim(int index, bool isBestLooter)
	{
		Debug.Log("ResultPlayerRect[" + m_player.Controller.Character + "].PlayAnim(index=" + index + ", isBestLooter=" + isBestLooter + ")");
		UpdateToIndex(index);

		IcoBag.SetActive(false);
		IcoBalls.SetActive(false);
		// Resetting the text to "0" matters because AnimateMoneyCoroutine parses this text as its
		// starting value.
		PlayerScore.text = 0.ToString();
		PlayerPoints.SetActive(false);

		const string ANIM_PLAYER1 = "Player1";
		const string ANIM_OTHER = "OtherPlayer";

		PlayerName.text = LocalizationUtil.LocalizeCharacterName(m_player.Controller.Character);
		PlayerIcon.Refresh();

		m_isBestLooter = isBestLooter;
		string animName = (index == 0) ? ANIM_PLAYER1 : ANIM_OTHER;
		m_animator.SetTrigger(animName);
        // The trigger is set before the object is activated, so an inactive row can be started by
        // this call.
        gameObject.SetActive(true);
	}

	public void PlayBestShotAnim()
	{
		Debug.Log("ResultPlayerRect[" + m_player.Controller.Character + "].PlayBestShotAnim()");
		m_isBestShooter = true;
		IcoBalls ico = IcoBalls.GetComponent<IcoBalls>();
		// The handler is removed again in OnShootAnimCompleted, so repeated shots do not stack
		// callbacks.
		ico.OnAnimCompleted += OnShootAnimCompleted;
		ico.PlayAnim();
	}

	private string GetPortraitString(ECharacter character)
	{
		switch (character)
		{
				case ECharacter.Cheyenne:
					return CheyenneIcon;
				case ECharacter.Ghost:
					return GhostIcon;
				case ECharacter.Django:
					return DjangoIcon;
			   case ECharacter.Tuco:
					return TucoIcon;
				case ECharacter.Belle:
					return BelleIcon;
				case ECharacter.Doc:
					return DocIcon;
		   default:
			   return string.Empty;
			}
	}

	private void OnShootAnimCompleted()
	{
		Debug.Log("ResultPlayerRect[" + m_player.Controller.Character + "].OnShootAnimCompleted()");
		IcoBalls ico = IcoBalls.GetComponent<IcoBalls>();
		ico.OnAnimCompleted -= OnShootAnimCompleted;
		// The count starts from whatever PlayerScore shows, so after the loot count it continues
		// from the loot score up to the total.
		StartCoroutine(AnimateMoneyCoroutine(m_totalScore, OnBestShotMoneyAdded));
	}

	private void OnBestShotMoneyAdded()
	{
		Debug.Log("ResultPlayerRect[" + m_player.Controller.Character + "].OnBestShotMoneyAdded()");
		if(OnBestShotAnimCompleted != null)
			OnBestShotAnimCompleted();
	}

	private void PlayBestLootAnim()
	{
		Debug.Log("ResultPlayerRect[" + m_player.Controller.Character + "].PlayBestLootAnim()");
		// Players who are not best looter still go through OnBestLootAnimCompleted, so
		// OnAnimationCompleted fires for every row.
		if (!m_isBestLooter)
		{
			OnBestLootAnimCompleted();
			return;
		}
        
        IcoBag.SetActive(true);
        IcoBag bag = IcoBag.GetComponent<IcoBag>();
		bag.OnAnimCompleted += OnBestLootAnimCompleted;
		bag.PlayAnim();
	}

	private void OnBestLootAnimCompleted()
	{
		Debug.Log("ResultPlayerRect[" + m_player.Controller.Character + "].OnBestLootAnimCompleted()");
		// The handler was only added when the bag animation ran, so it is removed only in that
		// case.
		if (m_isBestLooter)
		{
			IcoBag.GetComponent<IcoBag>().OnAnimCompleted -= OnBestLootAnimCompleted;
		}

        Debug.LogWarning("Animation result player completed");
		if(OnAnimationCompleted!= null)
			OnAnimationCompleted();
	}

	public void PlayAddPlayerScore()
	{
		Debug.Log("ResultPlayerRect[" + m_player.Controller.Character + "].PlayAddPlayerScore()");
		StartCoroutine(DelayScoreAnim());
	}
	
	IEnumerator DelayScoreAnim()
	{
		int playerScore = 0;
		// Points are 3 for first place or 1 otherwise, plus 3 each for best looter and best
		// shooter. For example, first place who is also best looter shows "+6".
		playerScore += _place == 0 ? 3 : 1;
		playerScore += m_isBestLooter ? 3 : 0;
		playerScore += m_isBestShooter ? 3 : 0;
		
		PlayerPointsText.text = "+" + playerScore;

		// Rows are staggered by rank: index 2 waits 0.3 seconds and the winner starts at once.
		yield return new WaitForSeconds(_place * 0.15f);
		PlayerPoints points = PlayerPoints.GetComponent<PlayerPoints>();
		points.PlayAnim();
	}
	
	private void OnAddPlayerScoreCompleted()
	{
		Debug.Log("ResultPlayerRect[" + m_player.Controller.Character + "].OnAddPlayerScoreCompleted()");
		// When called, this moves from the loot count to the best-loot step.
		PlayBestLootAnim(); 
	}

	private void OnPlayerAnimPlayed()
	{
		Debug.Log("ResultPlayerRect[" + m_player.Controller.Character + "].OnPlayerAnimPlayed()");
		// When called, this starts counting up to the loot score; the chain then continues through
		// OnAddPlayerScoreCompleted.
		StartCoroutine(AnimateMoneyCoroutine(m_lootScore, OnAddPlayerScoreCompleted));
	}

	private IEnumerator AnimateMoneyCoroutine(int targetAmount, Action callback)
	{
		Debug.Log("ResultPlayerRect[" + m_player.Controller.Character + "].AnimateMoneyCoroutine(targetAmount=" + targetAmount + ")");
		yield return new WaitForSeconds(WaitBeforeMoney);
		// The animator is switched off before counting, and nothing in this class turns it back
		// on.
		m_animator.enabled = false;

		int currentAmount = int.Parse(PlayerScore.text);
		MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Result_Score_up");
		
		// This spreads the count over MoneyCyclingDuration. From 0 to 500 this gives 0.001 seconds
		// per unit, so a 0.016 second frame adds 16. When the target already equals the current
		// amount, the float division gives infinity and the loop below is skipped.
		float timeBetweenNumber = MoneyCyclingDuration / (targetAmount - currentAmount);
        
		while (currentAmount != targetAmount)
		{
			// At least 1 is added each frame, so small gaps still finish. The Min on the next line
			// stops the count exactly on the target.
			int increment = Mathf.Max(1, (int)(Time.deltaTime / timeBetweenNumber));
			currentAmount = Mathf.Min(currentAmount + increment, targetAmount);
			PlayerScore.text = currentAmount.ToString();
			yield return null;
		}

		// The callback runs after the last value has been written.
		if (callback != null)
			callback();
	}
    
}
