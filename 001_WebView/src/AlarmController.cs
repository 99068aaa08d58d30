/*
 * Plays the ship alarm and tracks how damaged the ship looks. StarsController starts TriggerAlarm,
 * which shows the alarm bars, glow and sound and updates alarmCount, kept in BehaviourState so
 * Start can restore it. After 3 s it reveals damage through the mask padding, and after 3 s more
 * it starts ExplodeShip or RestoreHealth. GlowFade and RedOverlayFade have no exit of their own;
 * deactivating this GameObject, as RestoreHealth does last, stops them along with any other
 * coroutine started here.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AlarmController : MonoBehaviour
{
	private void Start()
	{
		this.alarmCount = BehaviourState.alarmCount;
		// Counts 1, 2 and 3 or more map to a mask bottom padding of 160, 70 and 0, so more alarms
		// reveal more of the damage image; a count of 0 uses 300.
		if (this.alarmCount >= 1)
		{
			// The damage image is switched on here only after at least one alarm; at 0 it keeps
			// its scene state.
			this.shipDamage.SetActive(true);
			if (this.alarmCount == 1)
			{
				this.shipDamageMask.padding = new Vector4(0f, 0f, 0f, 160f);
				return;
			}
			if (this.alarmCount == 2)
			{
				this.shipDamageMask.padding = new Vector4(0f, 0f, 0f, 70f);
				return;
			}
			if (this.alarmCount >= 3)
			{
				this.shipDamageMask.padding = new Vector4(0f, 0f, 0f, 0f);
				return;
			}
			this.shipDamageMask.padding = new Vector4(0f, 0f, 0f, 300f);
		}
	}

	public IEnumerator TriggerAlarm()
	{
		// True for about 6 s. StarsController ignores both planet buttons meanwhile, so alarms
		// cannot overlap from there.
		this.isAlarmActive = true;
		this.isRestoring = false;
		this.shipDamage.SetActive(true);
		this.starsObjs[0].transform.parent.gameObject.SetActive(true);
		// All five stars are reset to the normal sprite at full opacity, which undoes KillStar's
		// dead sprite and fade. Then the first starsConquered - 1 are shown, so starsConquered 3
		// shows stars 0 and 1.
		for (int i = 0; i < 5; i++)
		{
			this.starsObjs[i].gameObject.SetActive(false);
			this.starsObjs[i].sprite = this.starNormal;
			this.starsObjs[i].color = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
		}
		for (int j = 0; j < this.starsController.starsConquered - 1; j++)
		{
			this.starsObjs[j].gameObject.SetActive(true);
			this.starsObjs[j].sprite = this.starNormal;
		}
		// KillStar animates the row's first star dying; StarsController.RemoveStar lowers the
		// stored count 2 s later.
		if (this.starsController.interlinkedRatings)
		{
			base.StartCoroutine(this.KillStar());
		}
		this.starsController.audioSource.clip = this.starsController.audioAlarm;
		if (ProfileHandler.loadedProfileData.behaviourControllerSound)
		{
			this.starsController.audioSource.Play();
		}
		this.redGlow.gameObject.SetActive(false);
		this.redOverlay.gameObject.SetActive(false);
		this.barBottom.gameObject.SetActive(true);
		this.blocker.gameObject.SetActive(true);
		this.barTop.gameObject.SetActive(true);
		if (ProfileHandler.loadedProfileData.behaviourControllerLightEffects)
		{
			this.redGlow.gameObject.SetActive(true);
			this.redOverlay.gameObject.SetActive(true);
			base.StartCoroutine(this.GlowFade());
			base.StartCoroutine(this.RedOverlayFade());
		}
		// starsConquered is read before RemoveStar lowers it. So with interlinked ratings, an
		// alarm while a star is held (starsConquered 2 or more) resets damage to 0, and only an
		// alarm with no stars adds damage. Without interlinking, every alarm adds one.
		if (this.starsController.interlinkedRatings)
		{
			if (this.starsController.starsConquered < 2)
			{
				this.alarmCount++;
				BehaviourState.alarmCount = this.alarmCount;
			}
			else
			{
				this.alarmCount = 0;
				BehaviourState.alarmCount = this.alarmCount;
			}
		}
		else
		{
			this.alarmCount++;
			BehaviourState.alarmCount = this.alarmCount;
		}
		// Rewinding and killing the bar tweens, then resetting to ±128, makes each alarm start the
		// 40 s drift from the same place instead of stacking moves.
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
		yield return new WaitForSeconds(3f);
		if (this.alarmCount == 1)
		{
			this.shipDamageMask.padding = new Vector4(0f, 0f, 0f, 160f);
		}
		else if (this.alarmCount == 2)
		{
			this.shipDamageMask.padding = new Vector4(0f, 0f, 0f, 70f);
		}
		else if (this.alarmCount >= 3)
		{
			this.shipDamageMask.padding = new Vector4(0f, 0f, 0f, 0f);
		}
		else
		{
			this.shipDamageMask.padding = new Vector4(0f, 0f, 0f, 300f);
		}
		// The broken screen appears only on exactly the second alarm, and only if destruction
		// effects are on.
		if (this.alarmCount == 2 && ProfileHandler.loadedProfileData.behaviourControllerDestroy)
		{
			this.screenBroken.SetActive(true);
			if (ProfileHandler.loadedProfileData.behaviourControllerSound)
			{
				this.screenBroken.GetComponent<AudioSource>().Play();
			}
		}
		yield return new WaitForSeconds(3f);
		// At three or more alarms with destruction on, the explosion replaces the restore, and the
		// alarm elements and both planet buttons are hidden. Otherwise a restore starts unless one
		// is already running.
		if (this.alarmCount >= 3 && ProfileHandler.loadedProfileData.behaviourControllerDestroy)
		{
			base.StartCoroutine(this.explodeShip.ExplodeProcedure());
			this.redGlow.gameObject.SetActive(false);
			this.redOverlay.gameObject.SetActive(false);
			this.barBottom.SetActive(false);
			this.barTop.SetActive(false);
			this.shipDamage.SetActive(false);
			this.starsController.buttonGoodPlanet.gameObject.SetActive(false);
			this.starsController.buttonBadPlanet.gameObject.SetActive(false);
			this.blocker.gameObject.SetActive(false);
		}
		else if (!this.isRestoring)
		{
			base.StartCoroutine(this.RestoreHealth());
		}
		// This cleanup runs in both cases, about 6 s after the call.
		this.starsObjs[0].transform.parent.gameObject.SetActive(false);
		this.isAlarmActive = false;
		for (int k = 0; k < this.starsObjs.Length; k++)
		{
			this.starsObjs[k].gameObject.SetActive(false);
		}
		yield break;
	}

	private IEnumerator KillStar()
	{
		// The 1 s wait lets the rebuilt row show before its first star dies.
		yield return new WaitForSeconds(1f);
		ShortcutExtensions.DOPunchScale(this.starsObjs[0].transform, new Vector3(0.5f, 0.5f, 0.5f), 1f, 5, 0f);
		Color32 color = this.starsObjs[0].color;
		this.starsObjs[0].color = new Color32(color.r, color.g, color.b, byte.MaxValue);
		this.starsObjs[0].sprite = this.starDead;
		ShortcutExtensions46.DOFade(this.starsObjs[0], 0f, 2f);
		if (ProfileHandler.loadedProfileData.behaviourControllerSound)
		{
			this.starsObjs[0].GetComponent<AudioSource>().Play();
		}
		yield return new WaitForSeconds(2.2f);
		// After the 2 s fade plus a margin, the star is hidden and the row's layout is recomputed
		// now rather than on the next layout pass.
		this.starsObjs[0].gameObject.SetActive(false);
		LayoutRebuilder.ForceRebuildLayoutImmediate(this.starsObjs[1].transform.parent.GetComponent<RectTransform>());
		yield break;
	}

	private IEnumerator GlowFade()
	{
		for (;;)
		{
			ShortcutExtensions46.DOFade(this.redGlow, 1f, 1f);
			yield return new WaitForSeconds(1f);
			ShortcutExtensions46.DOFade(this.redGlow, 0.2f, 1f);
			yield return new WaitForSeconds(1f);
		}
	}

	private IEnumerator RedOverlayFade()
	{
		for (;;)
		{
			ShortcutExtensions46.DOFade(this.redOverlay, 0.65f, 2f);
			yield return new WaitForSeconds(1f);
			ShortcutExtensions46.DOFade(this.redOverlay, 0f, 2f);
			yield return new WaitForSeconds(1f);
		}
	}

	public IEnumerator RestoreHealth()
	{
		this.screenBroken.SetActive(false);
		this.isAlarmActive = false;
		// isRestoring stays true for 3.5 s so TriggerAlarm does not start a second restore in that
		// window.
		this.isRestoring = true;
		if (ProfileHandler.loadedProfileData.behaviourControllerLightEffects)
		{
			this.greenOverlay.gameObject.SetActive(true);
			// The green flash starts faint and fades to fully transparent over 4 s.
			this.greenOverlay.color = new Color32(0, byte.MaxValue, 42, 30);
			ShortcutExtensions46.DOFade(this.greenOverlay, 0f, 4f);
		}
		this.starsController.audioSource.clip = this.starsController.audioRestore;
		if (ProfileHandler.loadedProfileData.behaviourControllerSound)
		{
			this.starsController.audioSource.Play();
		}
		this.blocker.gameObject.SetActive(false);
		this.redGlow.gameObject.SetActive(false);
		this.redOverlay.gameObject.SetActive(false);
		this.barBottom.gameObject.SetActive(false);
		this.barTop.gameObject.SetActive(false);
		yield return new WaitForSeconds(3.5f);
		this.isRestoring = false;
		base.gameObject.SetActive(false);
		yield break;
	}

	/// <summary>
	/// Start replaces the initial 1 with the stored count; StarsController lowers it when a good
	/// press heals damage.
	/// </summary>
	public int alarmCount = 1;

	[SerializeField]
	private StarsController starsController;

	[SerializeField]
	private ExplodeShip explodeShip;

	[SerializeField]
	private GameObject barTop;

	[SerializeField]
	private GameObject barBottom;

	[SerializeField]
	private Image redGlow;

	[SerializeField]
	private Image redOverlay;

	[SerializeField]
	public Image greenOverlay;

	[SerializeField]
	private Button blocker;

	[SerializeField]
	private Image[] starsObjs;

	[SerializeField]
	private Sprite starNormal;

	[SerializeField]
	private Sprite starDead;

	[SerializeField]
	private GameObject screenBroken;

	[SerializeField]
	public GameObject shipDamage;

	[SerializeField]
	public RectMask2D shipDamageMask;

	public bool isAlarmActive;

	private bool isRestoring;
}
