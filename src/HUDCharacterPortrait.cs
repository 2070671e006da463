/*
 * Drives one player's portrait in the top HUD: which character image shows, the player name,
 * bullets, loot counts, wealth, the amulet and volley gun states, the first-player arrow and the
 * online turn timer. Awake builds the character and loot lookup maps, registers with CDCore for
 * player-replacement reports and subscribes to step changes; OnDestroy undoes both. Initialize
 * must run before the methods that read m_Player or m_Character. Loot updates flow from
 * UpdateLootAmounts through UpdateLootAmount, which caches counts in m_NumbLoots and then
 * repositions icons and refreshes wealth. Focus toggles start or stop the timer, and its timeout
 * can hand the turn to the AI.
 */
using UnityEngine;
using DG.Tweening;
using com.garrarel.coltexpress;
using System.Collections.Generic;
using System.Linq;
using BelmeZa;
using com.zenmerix.async;

public class HUDCharacterPortrait : MonoBehaviour,ICDReportListener
{
    #region Private Variables

    /// <summary>
    /// Scale factor applied to the portrait while focused; 1.1 means 10% larger, and SetFocus
    /// derives the container offset from the extra 0.1.
    /// </summary>
    private const float SELECTION_SIZE_AGMENTATION_PERCENTAGE = 1.1f;

    #endregion

	#region Public Variables

	public GameObject BellePortrait;
	public GameObject TucoPortrait;
	public GameObject CheyennePortrait;
	public GameObject DocPortrait;
	public GameObject DjangoPortrait;
	public GameObject GhostPortrait;
	public GameObject m_FirstPlayer;
	public GameObject m_FlipSideFX;
	public Transform m_FirstPlayerArrow;
	/// <summary>
	/// Side the first-player arrow currently points to; CheckFlipPlayerOrder only rotates the arrow
	/// when the new side differs from this.
	/// </summary>
	public ESide m_ArrowSide;

    public Animator m_AmuletAnimator;

	public RectTransform ContainerRT;

	public TMPro.TextMeshProUGUI m_PlayerName;

	public float WIDTH_HEIGHT_RATIO = 0.85f;

	public UnityEngine.UI.LayoutElement LayoutElementComponent;

	public ImageIgloo GlowImage;
	public TMPro.TextMeshProUGUI BulletText;
	public float LOOT_WIDTH_PERCENTAGE = 0.19516f;
	public float LOOT_HEIGHT_PERCENTAGE = 0.117647f;

	public Animator BulletAnimator;

	public GameObject BulletsObject;
	public ParticleSystem OnShootParticle;

	public TMPro.TextMeshProUGUI WealthText;
	public CanvasGroup WealthCanvasGroup;

	public Animator TimerAnimator;

	public LootPortraitUIElement BriefcaseElement;
    public LootPortraitUIElement PouchElement;
    public LootPortraitUIElement GemElement;

    public RectTransform OneLootTransform;
    public RectTransform TwoLootLeftTransform;
    public RectTransform TwoLootRightTransform;
    public RectTransform ThreeLootLeftTransform;
    public RectTransform ThreeLootMiddleTransform;
    public RectTransform ThreeLootRightTransform;

    #endregion

	#region Private Variables

	private Dictionary<ECharacter, GameObject> UIPortrait;

	/// <summary>
	/// Last loot counts shown, keyed by loot type; unforced updates are skipped when the new count
	/// matches the cached one. UpdateLootAmount adds Whiskey to it by assignment.
	/// </summary>
	private Dictionary<ELootType, int> m_NumbLoots = new Dictionary<ELootType, int>
	{
		{ELootType.Pouch, 0},
		{ELootType.Gem, 0},
		{ELootType.Briefcase, 0}
	};

    private Dictionary<ELootType, LootPortraitUIElement> LootElements;

    /// <summary>
    /// Left-to-right order in which visible loot icons fill the layout slots; only these three
    /// types are counted when picking a layout.
    /// </summary>
    private List<ELootType> m_LootPositionOrder = new List<ELootType> {ELootType.Briefcase, ELootType.Pouch, ELootType.Gem };

    private RectTransform RT;
	private bool m_IsFocused;
	private Player m_Player;
	private ECharacter m_Character;

	/// <summary>
	/// True while no timer is running, so a late OnTimeOutTurn callback does nothing.
	/// </summary>
	private bool m_BlockTimerFunction;

    #endregion

    #region Unity Lifecycle

    private void Awake()
	{
	    // Registration happens here and unregistration in OnDestroy, so reports arrive for this
	    // portrait's whole lifetime.
	    RegisterEvents();
		RT = gameObject.GetComponent<RectTransform>();
		UIPortrait = new Dictionary<ECharacter, GameObject>
		{
			{ECharacter.Belle, BellePortrait},
			{ECharacter.Tuco, TucoPortrait},
			{ECharacter.Cheyenne, CheyennePortrait},
			{ECharacter.Doc, DocPortrait},
			{ECharacter.Django, DjangoPortrait },
			{ECharacter.Ghost, GhostPortrait },
		};

		// Every character image starts hidden until SetCharacter enables the one that matches.
		foreach(KeyValuePair<ECharacter, GameObject> portrait in UIPortrait)
		{
			portrait.Value.SetActive(false);
		}

		LootElements = new Dictionary<ELootType, LootPortraitUIElement>
		{
			{ELootType.Briefcase, BriefcaseElement},
			{ELootType.Pouch, PouchElement},
			{ELootType.Gem, GemElement }
		};

		MonoSingleton<Game>.Instance.Logic.OnStepChanged += CheckFlipPlayerOrder;
	}

	private void OnDestroy()
	{
	    UnregisterEvents();
		// The Game singleton or its logic may already be gone during teardown, so unsubscribing is
		// skipped in that case.
		if (MonoSingleton<Game>.IsInstantiated && MonoSingleton<Game>.Instance.Logic != null)
		{
			MonoSingleton<Game>.Instance.Logic.OnStepChanged -= CheckFlipPlayerOrder;
		}
	}

	private void Start()
	{
		foreach (KeyValuePair<ELootType, LootPortraitUIElement> lootElement in LootElements)
		{
			// Pushes a zero count through every loot element so each one starts in its empty state
			// and the layout is computed once.
			UpdateLootAmount(lootElement.Key, 0);
		}
	}

    void Update()
    {
            
    }

    #endregion

    #region Private Methods

    void RegisterEvents()
    {
        MonoSingleton<CDCore>.Instance.Register(this);
    }

    void UnregisterEvents()
    {
        MonoSingleton<CDCore>.Instance.Unregister(this);
    }

    #endregion

    #region ICDReportListener implementation

    public void OnReport(CDDispatch aDispatch)
    {
        switch (aDispatch.m_DispatchID)
        {
            case CDDispatchId.PLAYER_REPLACED:
                // The first parameter of a PLAYER_REPLACED dispatch is cast to the replacement
                // request; only the portrait whose player has that local id reacts.
                PlayerReplacedRequest dispatchedPlayerReplaceRequest = (PlayerReplacedRequest)aDispatch.m_Params[0];
                if (m_Player != null && m_Player.PlayerLocalId == dispatchedPlayerReplaceRequest.player_id)
                {
                    if (dispatchedPlayerReplaceRequest.become_robot)
                    {
                        SetGrayedOut(true);
                    }
                    else
                    {
                        SetGrayedOut(false);
                    }
                }
                break;
        }
    }

    #endregion

    #region Public Methods

    public void SetGrayedOut(bool aGray = true)
    {
        // A grayed-out portrait shows an empty name; otherwise the name comes from the online
        // player list for this character.
        SetPlayerName( aGray ? string.Empty : MonoSingleton<Game>.Instance.Setup.DowPlayers[m_Character].name);
        // Only the first child of the active character image is tinted, and only when that child
        // has an ImageIgloo.
        if (UIPortrait[m_Character].transform.childCount > 0 && UIPortrait[m_Character].transform.GetChild(0).GetComponent<ImageIgloo>() != null)
        {
            UIPortrait[m_Character].transform.GetChild(0).GetComponent<ImageIgloo>().color = aGray ? Color.gray : Color.white;
        }
    }
    

    public void Initialize(Player player, bool isPlayer = false)
	{
		m_Player = player;
		m_Character = m_Player.Data.Character;
		// Online, the seat with this player's local id decides the initial gray state: a robot
		// seat grays the portrait out.
		if (MonoSingleton<Game>.Instance.Setup.IsOnline)
		{
			for (int i = 0; i < MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.PlayersSeats.Count; i++)
			{
				if (MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.PlayersSeats[i].LocalId == m_Player.PlayerLocalId)
				{
					SetGrayedOut(MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.PlayersSeats[i] is RentaBex.PlayReal.Plugin.Domain.Players.RobotPlayerSeat);
				}
			}
		}
		// These placeholder values are overwritten right after by the forced loot refresh and
		// UpdateWealthAmount.
		WealthText.text = "0$";
		UpdateBulletText(6);
		ShowWealth(isPlayer);
        UpdateLootAmounts(player, true);

        UpdateWealthAmount();
	}

	public void SetAsStartingPlayer(bool aFirstPlayer)
	{
		m_FirstPlayer.SetActive(aFirstPlayer);
    }

	public void CheckFlipPlayerOrder(ERoundStepType aStepType)
	{
		// Only the portrait currently showing the first-player marker turns its arrow.
		if (m_FirstPlayer.activeInHierarchy == false)
		{
			return;
		}

		// A Reverse step points left and any other step points right.
		ESide nextSide = aStepType == ERoundStepType.Reverse ? ESide.Left : ESide.Right;

		if (m_ArrowSide == nextSide)
        {
            return;
        }
        
        m_ArrowSide = nextSide;

		// Turning the effect object off and back on makes it activate again on every flip.
		m_FlipSideFX.SetActive(false);
		m_FlipSideFX.SetActive(true);

        float angleToRotateTo = 0.0f;
		switch(m_ArrowSide)
		{
			case ESide.Left:
				angleToRotateTo = 180.0f; 
				break;
			case ESide.Right:
				angleToRotateTo = 0.0f;
                break;
		}

        // Keeps the arrow's current x and z angles and tweens only the y angle over one second,
        // e.g. Left gives 180 degrees.
        m_FirstPlayerArrow.DORotateQuaternion(Quaternion.Euler(new Vector3(m_FirstPlayerArrow.rotation.eulerAngles.x, angleToRotateTo, m_FirstPlayerArrow.rotation.eulerAngles.z)), 1.0f);
    }

	public void OnCharacterPortraitClicked()
	{
		// Moves the gameplay camera to this player's wagon and floor at the mid depth layer.
		CameraUtils.GameplayCamera.ForceCameraFocus(m_Player.Controller.Position.WagonIndex, ECameraDepthLayer.Mid, m_Player.Controller.Position.Floor);
	}

	public void UpdateLootAmounts(Player aPlayer, bool aForceUpdateAll = false)
	{
		// Counts start at zero for the four tracked types, so a type the player lacks still
		// reports zero.
		Dictionary<ELootType, int> playerLoots = new Dictionary<ELootType, int>
		{
			{ELootType.Pouch, 0},
			{ELootType.Gem, 0},
			{ELootType.Briefcase, 0},
			{ELootType.Whiskey, 0},
		};

        m_AmuletAnimator.SetBool("HasAmulet", aPlayer.Data.HasAmulet);

		for (int i = 0; i < aPlayer.Data.Loots.Count; i++)
		{
			ELootType lootType = aPlayer.Data.Loots[i].LootType;

            // Variant loot types are counted with their base type; e.g. one OldWhiskey and one
            // Whiskey give a Whiskey count of 2.
            if (lootType == ELootType.OldWhiskey)
			{
				lootType = ELootType.Whiskey;
			}
			else if (lootType == ELootType.DocStoryBriefcase)
			{
				lootType = ELootType.Briefcase;
			}

			// Other loot types are not counted here; the volley gun is checked separately below.
			if (lootType == ELootType.Pouch || lootType == ELootType.Gem || lootType == ELootType.Briefcase || lootType == ELootType.Whiskey)
			{
				playerLoots[lootType] = playerLoots[lootType] + 1;
			}
		}

		foreach (KeyValuePair<ELootType, int> playerLootsPair in playerLoots)
		{
			// Only counts that changed are sent on, unless aForceUpdateAll asks for every type.
			if (aForceUpdateAll || playerLootsPair.Value != m_NumbLoots[playerLootsPair.Key])
			{
				UpdateLootAmount(playerLootsPair.Key, playerLootsPair.Value);
			}
		}
        
        if (aPlayer.Data.Loots.Exists(l => l.LootType == ELootType.VolleyGun))
        {
            ShowVolleygunUI();
        }
        else
        {
            HideVolleygunUI();
        }
    }

	public void SetCharacter(ECharacter aCharacterToSet)
	{
		foreach(KeyValuePair<ECharacter, GameObject> portrait in UIPortrait)
		{
			portrait.Value.SetActive(portrait.Key == aCharacterToSet);
		}
	}

	public void SetPlayerName(string aPlayerName)
	{
		Debug.Log ("HUDCharacterPortrait::SetPlayerName " + aPlayerName);
		m_PlayerName.text = aPlayerName;
	}

	public void SetFocus(bool isFocusOn, float transitionDuration)
	{
		// The glow alpha tweens from its current value, so a focus change during a running fade
		// continues from where it is.
		DOTween.To(a => GlowImage.color = new Color(GlowImage.color.r, GlowImage.color.g, GlowImage.color.b, a), GlowImage.color.a, isFocusOn ? 1.0f : 0.0f, transitionDuration);

		// Scaling and offsetting run only on an actual focus change, which keeps repeated calls
		// from stacking the same tween.
		if (m_IsFocused != isFocusOn)
		{
            // Half of the extra height, e.g. a height of 100 gives 100 * (0.1 / 2) = 5.
            float yOffset = RT.sizeDelta.y * ((SELECTION_SIZE_AGMENTATION_PERCENTAGE - 1.0f) / 2.0f);

            Sequence mySequence = DOTween.Sequence();
            mySequence.Append(RT.DOScale(Vector3.one * (isFocusOn ? SELECTION_SIZE_AGMENTATION_PERCENTAGE : 1.0f), transitionDuration));
            // While focused the container moves down by the offset and grows by the same amount;
            // unfocusing tweens both back to zero.
            mySequence.Join(ContainerRT.DOAnchorPosY(isFocusOn ? -yOffset : 0.0f, transitionDuration));
            mySequence.Join(ContainerRT.DOSizeDelta(new Vector2(0.0f, isFocusOn ? yOffset : 0.0f), transitionDuration));
        }

		// Offline there is no turn timer, so its object is just hidden.
		if (MonoSingleton<Game>.Instance.Setup.IsOnline)
		{
			if (isFocusOn)
			{
				StartTimerAnimation();
			}
			else
			{
				EndTimerAnimation();
			}
		}
		else
		{
			TimerAnimator.gameObject.SetActive(false);
		}
		
		m_IsFocused = isFocusOn;
	}

	public void StartTimerAnimation()
	{
		// Ending first resets the animator and the block flag before the timer is shown again.
		EndTimerAnimation();

		TimerAnimator.SetBool("ShowTimer", true);
		
		// Cleared after EndTimerAnimation set it, so the coming timeout is honoured.
		m_BlockTimerFunction = false;
	}

	public void EndTimerAnimation()
	{
		TimerAnimator.SetBool("ShowTimer", false);
		
		m_BlockTimerFunction = true;
	}

	public void OnTimeOutTurn()
	{
		Debug.Log("<color=orange>OnTimeOutTurn</color>");

		// The timeout is ignored once the timer was ended or never started.
		if (m_BlockTimerFunction)
		{
			Debug.Log("Timer blocked");
			return;
		}

		// Ends the timer before the checks, so a timeout is handled at most once.
		EndTimerAnimation();

		// Only the client whose connected player has the turn acts on a timeout.
		if (MonoSingleton<Game>.Instance.Logic.IsMyTurn(MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer.id) == false)
		{
			return;
		}

		if (MonoSingleton<Game>.Instance.Logic.CurrentPlayer != m_Player)
		{
			Debug.Log("<color=red> Timer tried to replace next player for an AI. </color>");
			return;
		}

		// When the timed-out player is the locally selected character, the card pile is put back
		// before control passes to the AI.
		if (MonoSingleton<Game>.Instance.Logic.CurrentPlayer.Data.Character == MonoSingleton<Game>.Instance.Setup.SelectedCharacter)
		{
			MonoSingleton<Game>.Instance.Logic.HUDManager.Pile.MoveAllCardsToBasePosition();
		}
		
		PlayerEntity player = MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(m_Player.Data.Character, false);
		player.SwapToAI();

	}

	public void OnTimerCritical()
	{
		MonoSingleton<SoundManager>.Instance.PlaySound("UI_Online_TimerCritical");
	}

	public void ShowWealth(bool aShowWealth)
	{
		WealthCanvasGroup.alpha = aShowWealth ? 1.0f : 0.0f;
	}

	public void UpdateWealthAmount()
	{
		if (m_Player == null)
		{
			return;
		}
		// The total loot value is called with true and shown as a dollar amount.
		WealthText.text = m_Player.GetTotalLootValue(true) + "$";
	}

	public void UpdateBulletText(int aRemainingBulletAmount)
	{
		BulletText.text = "x " + aRemainingBulletAmount;
	}

	public void ShowVolleygunUI()
	{
		BulletAnimator.SetBool("HasVolleygun", true);
	}

	public void HideVolleygunUI()
	{
		BulletAnimator.SetBool("HasVolleygun", false);
	}

	public void UpdateLootAmount(ELootType aLootType, int aNewAmount)
	{
	    // OldWhiskey is stored under Whiskey, matching the mapping in UpdateLootAmounts.
	    aLootType = aLootType == ELootType.OldWhiskey ? ELootType.Whiskey : aLootType;

	    m_NumbLoots[aLootType] = aNewAmount;

        // Types without a UI element, such as Whiskey, only update the cached count and skip
        // layout and wealth refresh.
        if (LootElements.ContainsKey(aLootType) && LootElements[aLootType] != null)
        {
            LootPortraitUIElement lootPortraitUIElement = LootElements[aLootType];
            lootPortraitUIElement.UpdateLootAmount(aNewAmount);

            // Transparency is called with false for an empty count and with true otherwise.
            if (aNewAmount <= 0)
            {
                lootPortraitUIElement.SetTransparency(false);
            }
            else
            {
                lootPortraitUIElement.SetTransparency(true);
            }

            UpdateLootPositions();

            UpdateWealthAmount();
        }
    }

    private void UpdateLootPositions()
    {
        // Counts the non-empty types among the ordered three and picks the one, two or three slot
        // layout from that count.
        int amountOfLoots = m_NumbLoots.Count(e => e.Value > 0 && m_LootPositionOrder.Contains(e.Key));

        // Reset loot display
        int currentLootIndex = 0;
        foreach (ELootType lootType in m_LootPositionOrder)
        {
            // Non-empty types fill the slots in m_LootPositionOrder, e.g. Briefcase 0, Pouch 2,
            // Gem 1 puts Pouch in the two-slot left position and Gem in the right; empty types
            // keep their previous position.
            if (currentLootIndex >= amountOfLoots)
            {
                break;
            }

            if (m_NumbLoots[lootType] <= 0)
            {
                continue;
            }

            switch (amountOfLoots)
            {
                case 1:
                    LootElements[lootType].SetLootPosition(OneLootTransform);
                    break;
                case 2:
                    if (currentLootIndex == 0)
                    {
                        LootElements[lootType].SetLootPosition(TwoLootLeftTransform);
                    }
                    else
                    {
                        LootElements[lootType].SetLootPosition(TwoLootRightTransform);
                    }
                    break;

                case 3:
                    if (currentLootIndex == 0)
                    {
                        LootElements[lootType].SetLootPosition(ThreeLootLeftTransform);
                    }
                    else if (currentLootIndex == 1)
                    {
                        LootElements[lootType].SetLootPosition(ThreeLootMiddleTransform);
                    }
                    else
                    {
                        LootElements[lootType].SetLootPosition(ThreeLootRightTransform);
                    }
                    break;
            }

            currentLootIndex++;
        }
    }

    #endregion
}
