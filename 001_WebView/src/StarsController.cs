/*
 * Handles the good and bad planet buttons and the stars they award or take away. Start restores
 * starsConquered from BehaviourState and wires the buttons, and each change is written back. The
 * good button plays TriggerWin and ShowStars, or, with interlinked ratings and existing alarm
 * damage, heals one step instead. The bad button goes through RemoveStar to
 * AlarmController.TriggerAlarm. Presses are ignored while isStarsWinActive or the alarm's
 * isAlarmActive is set.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StarsController : MonoBehaviour
{
	private void Start()
	{
		this.starsConquered = BehaviourState.starsConquered;
		if (this.starsConquered > 1)
		{
			this.orbitingStarsParent.SetActive(true);
			for (int i = 0; i < this.starsConquered - 1; i++)
			{
				this.orbitingStars[i].SetActive(true);
			}
		}
		this.interlinkedRatings = ProfileHandler.loadedProfileData.behaviourControllerInterlinkedRatings;
		// The blocker closes the win panel. TriggerWin makes it non-interactable until ShowStars
		// turns it back on, so the panel cannot be closed mid-animation.
		this.blocker.onClick.AddListener(delegate()
		{
			this.starsWinObj.SetActive(false);
		});
		this.buttonGoodPlanet.onClick.AddListener(delegate()
		{
			if (ProfileHandler.loadedProfileData.behaviourController && !this.isStarsWinActive && !this.alarmController.isAlarmActive)
			{
				// Without interlinking, every good press is a win; with it, a press while alarm
				// damage remains repairs instead.
				if (this.alarmController.alarmCount < 1 || !this.interlinkedRatings)
				{
					this.starsWinObj.SetActive(true);
					base.StopCoroutine(this.TriggerWin());
					base.StartCoroutine(this.TriggerWin());
					// Below 6, fewer than five stars are held, so a new one is animated in.
					// Otherwise all five show at once, muted, and hide after 3 s.
					if (this.starsConquered < 6)
					{
						this.audioSource.clip = this.audioStars;
						this.finalWaitTime = 5;
						if (ProfileHandler.loadedProfileData.behaviourControllerSound)
						{
							this.audioSource.Play();
						}
						base.StartCoroutine(this.ShowStars(this.starsConquered));
						return;
					}
					this.starsWinObj.SetActive(true);
					for (int i = 0; i < 5; i++)
					{
						this.starObjs[i].GetComponent<AudioSource>().enabled = false;
						this.starObjs[i].SetActive(true);
					}
					base.StartCoroutine(this.HideAfterSeconds());
					return;
				}
				else
				{
					if (ProfileHandler.loadedProfileData.behaviourControllerSound)
					{
						this.audioSource.clip = this.audioRestoreShort;
						this.audioSource.Play();
					}
					// The padding values match AlarmController: 1 to 160, 2 to 70, 3 or more to 0,
					// 0 to 300.
					this.alarmController.alarmCount--;
					BehaviourState.alarmCount = this.alarmController.alarmCount;
					if (this.alarmController.alarmCount == 1)
					{
						this.alarmController.shipDamageMask.padding = new Vector4(0f, 0f, 0f, 160f);
						return;
					}
					if (this.alarmController.alarmCount == 2)
					{
						this.alarmController.shipDamageMask.padding = new Vector4(0f, 0f, 0f, 70f);
						return;
					}
					if (this.alarmController.alarmCount >= 3)
					{
						this.alarmController.shipDamageMask.padding = new Vector4(0f, 0f, 0f, 0f);
						return;
					}
					this.alarmController.shipDamageMask.padding = new Vector4(0f, 0f, 0f, 300f);
				}
			}
		});
		this.buttonBadPlanet.onClick.AddListener(delegate()
		{
			if (ProfileHandler.loadedProfileData.behaviourController && !this.isStarsWinActive && !this.alarmController.isAlarmActive)
			{
				this.alarmObj.SetActive(true);
				base.StartCoroutine(this.RemoveStar());
			}
		});
		Debug.Log("Stars Conquered: " + this.starsConquered);
	}

	public IEnumerator HideAfterSeconds()
	{
		this.isStarsWinActive = true;
		yield return new WaitForSeconds(3f);
		this.isStarsWinActive = false;
		this.starsWinObj.SetActive(false);
		yield break;
	}

	public IEnumerator TriggerWin()
	{
		for (int i = 0; i < 5; i++)
		{
			this.starObjs[i].SetActive(false);
		}
		// Shows the stars already held; starsConquered 3 shows stars 0 and 1.
		for (int i = 0; i < this.starsConquered - 1; i++)
		{
			this.starObjs[i].SetActive(true);
		}
		this.isStarsWinActive = true;
		this.blocker.interactable = false;
		this.yellowGlow.gameObject.SetActive(false);
		// The string form stops a GlowFade started by the same name, so repeated wins never run
		// two pulse loops.
		base.StopCoroutine("GlowFade");
		if (ProfileHandler.loadedProfileData.behaviourControllerLightEffects)
		{
			this.yellowGlow.gameObject.SetActive(true);
			base.StartCoroutine("GlowFade");
		}
		if (!this.orbitingStarsParent.activeSelf)
		{
			this.orbitingStarsParent.SetActive(true);
		}
		ShortcutExtensions.DORestart(this.barTop.transform, true);
		ShortcutExtensions.DOKill(this.barTop.transform, false);
		ShortcutExtensions.DORestart(this.barBottom.transform, true);
		ShortcutExtensions.DOKill(this.barBottom.transform, false);
		this.barTop.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -128f);
		this.barBottom.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 128f);
		if (ProfileHandler.loadedProfileData.behaviourControllerMovement)
		{
			ShortcutExtensions.DOMoveX(this.barTop.transform, -1920f, 40f, false);
			ShortcutExtensions.DOMoveX(this.barBottom.transform, 1920f, 40f, false);
		}
		yield return null;
		yield break;
	}

	public IEnumerator ShowStars(int startCount)
	{
		// Index starsConquered - 1 is the star being earned: with starsConquered 2, that is
		// starObjs[1].
		this.starObjs[this.starsConquered - 1].GetComponent<AudioSource>().enabled = false;
		// Its layout group is disabled so the star can sit off to the left at 1.5 scale and fly
		// in. Without movement effects, the group is turned straight back on and the star appears
		// in place.
		this.starObjs[this.starsConquered - 1].GetComponentInParent<HorizontalLayoutGroup>().enabled = false;
		if (ProfileHandler.loadedProfileData.behaviourControllerMovement)
		{
			this.starObjs[this.starsConquered - 1].GetComponent<RectTransform>().anchoredPosition = new Vector2(-2500f, -250f);
			this.starObjs[this.starsConquered - 1].GetComponent<RectTransform>().localScale = new Vector2(1.5f, 1.5f);
		}
		else
		{
			this.starObjs[this.starsConquered - 1].GetComponentInParent<HorizontalLayoutGroup>().enabled = true;
		}
		for (int i = 0; i < this.starsConquered - 1; i++)
		{
			this.starObjs[i].GetComponent<AudioSource>().enabled = false;
		}
		int j = this.starsConquered;
		while (j < 5)
		{
			if (ProfileHandler.loadedProfileData.behaviourControllerSound)
			{
				this.starObjs[j].GetComponent<AudioSource>().enabled = true;
			}
			j++;
		}
		this.isStarsWinActive = true;
		yield return new WaitForSeconds(1f);
		this.starObjs[this.starsConquered - 1].SetActive(true);
		DOTween.Sequence();
		if (ProfileHandler.loadedProfileData.behaviourControllerMovement)
		{
			// DOMoveX moves to world x 0 over 1 s. On arrival the layout group takes the star back
			// into the row at normal scale, and its sound plays.
			ShortcutExtensions.DOMoveX(this.starObjs[this.starsConquered - 1].transform, 0f, 1f, false).OnComplete(delegate()
			{
				this.starObjs[this.starsConquered - 1].GetComponentInParent<HorizontalLayoutGroup>().enabled = true;
				this.starObjs[this.starsConquered - 1].GetComponent<AudioSource>().enabled = true;
				this.starObjs[this.starsConquered - 1].GetComponent<RectTransform>().localScale = new Vector2(1f, 1f);
				if (ProfileHandler.loadedProfileData.behaviourControllerSound)
				{
					this.starObjs[this.starsConquered - 1].GetComponent<AudioSource>().Play();
				}
			});
		}
		yield return new WaitForSeconds(1.5f);
		this.orbitingStars[this.starsConquered - 1].SetActive(true);
		if (ProfileHandler.loadedProfileData.behaviourControllerSound)
		{
			this.audioSourceStarsPop.Play();
		}
		// The blocker may close the panel again from here.
		this.blocker.interactable = true;
		yield return new WaitForSeconds(this.finalWaitTime);
		// The count rises only at the end, about 7.5 s after the press, while the buttons stay
		// idle.
		this.starsConquered++;
		BehaviourState.starsConquered = this.starsConquered;
		this.starsWinObj.SetActive(false);
		this.isStarsWinActive = false;
		yield break;
	}

	public IEnumerator RemoveStar()
	{
		base.StopCoroutine(this.alarmController.TriggerAlarm());
		base.StartCoroutine(this.alarmController.TriggerAlarm());
		yield return new WaitForSeconds(2f);
		// The alarm object hides about 8 s after the press. A star is taken only with interlinked
		// ratings and at least one held, so starsConquered 3 becomes 2 and orbitingStars[1] is
		// hidden.
		base.StartCoroutine(this.HideAfterSeconds(this.alarmObj, 6));
		if (this.interlinkedRatings && this.starsConquered - 1 > 0)
		{
			this.starsConquered--;
			BehaviourState.starsConquered = this.starsConquered;
			this.orbitingStars[this.starsConquered - 1].SetActive(false);
			this.audioSourceStarsPop.Play();
		}
		yield break;
	}

	public IEnumerator HideAfterSeconds(GameObject gameObject, int seconds)
	{
		yield return new WaitForSeconds(seconds);
		// At exactly 3 alarms the object stays visible; isStarsWinActive clears either way.
		if (this.alarmController.alarmCount != 3)
		{
			gameObject.SetActive(false);
		}
		this.isStarsWinActive = false;
		yield break;
	}

	private IEnumerator GlowFade()
	{
		for (;;)
		{
			ShortcutExtensions46.DOFade(this.yellowGlow, 0.65f, 1f);
			yield return new WaitForSeconds(1f);
			ShortcutExtensions46.DOFade(this.yellowGlow, 0f, 1f);
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// One more than the stars held: the default 1 means none, and 6 means all five.
	/// </summary>
	public int starsConquered = 1;

	[SerializeField]
	private GameObject starsWinObj;

	[SerializeField]
	private GameObject alarmObj;

	[SerializeField]
	private AlarmController alarmController;

	[SerializeField]
	public Button buttonGoodPlanet;

	[SerializeField]
	public Button buttonBadPlanet;

	[SerializeField]
	private Button blocker;

	[SerializeField]
	private GameObject orbitingStarsParent;

	[SerializeField]
	private Image yellowGlow;

	[SerializeField]
	private GameObject[] orbitingStars;

	[SerializeField]
	public AudioSource audioSource;

	[SerializeField]
	private AudioSource audioSourceStarsPop;

	[SerializeField]
	public AudioClip audioStars;

	[SerializeField]
	public AudioClip audioAlarm;

	[SerializeField]
	public AudioClip audioRestore;

	[SerializeField]
	public AudioClip audioRestoreShort;

	[SerializeField]
	private GameObject barTop;

	[SerializeField]
	private GameObject barBottom;

	[SerializeField]
	private GameObject[] starObjs;

	private bool isStarsLooseActive;

	private bool isStarsWinActive;

	[NonSerialized]
	public bool interlinkedRatings = true;

	/// <summary>
	/// Seconds ShowStars waits before counting the star; set to 5 on each win.
	/// </summary>
	private int finalWaitTime = 5;
}
