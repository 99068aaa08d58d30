/*
 * Runs a seven-part guided tour. Each part shows a localized balloon message and moves chosen
 * objects (planets, stars, ship damage, pointing hand) under this object. No part starts the next:
 * each sets counter and waits. Only GoToNextPart moves on; it stops every running coroutine and
 * starts the part after the one counter names. Start records the borrowed objects' original
 * parents so they can be put back later. The tour ends in TourPart7 or in GoToNextPart's seventh
 * case: the balloon is restored, the tour is marked seen, the profile is saved and this object is
 * hidden.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class EducatorTour : MonoBehaviour
{
    [SerializeField] public ProfileHandler ProfileHandler;
    [SerializeField] private NotificationBalloonsController notificationBalloonsController;

    [SerializeField] private GameObject planetGood;
    [SerializeField] private GameObject planetBad;

    [SerializeField] private GameObject pointingHand;
    [SerializeField] private Image pointingHandImage;
    [SerializeField] private Sprite pointingHandStill;
    [SerializeField] private Sprite pointingHandClicking;

    [SerializeField] private GameObject planetsParent;
    [SerializeField] private GameObject notificationsParent;
    [SerializeField] private GameObject starsObjParent;
    [SerializeField] private GameObject shipDamageParent;

    /// <summary>
    /// The field starts true and StartTour sets it true again; it becomes false only when the tour
    /// finishes.
    /// </summary>
    public bool isTourLive = true;
    [SerializeField] private GameObject blocker;
    [SerializeField] private GameObject starsObj;
    [SerializeField] private GameObject shipDamage;
    [SerializeField] private GameObject[] stars;
    public int partTotal = 7;
    /// <summary>
    /// Values 1 to 7 name the part currently shown; GoToNextPart branches on it.
    /// </summary>
    private int counter = 1;
    Vector3 positionPlanetGood;
    Vector3 positionPlanetBad;

    void Start()
    {
        positionPlanetGood = planetGood.transform.localPosition;
        // The hand target is the planet's local position shifted by +50 x and -40 y. A planet at
        // (100, 200) gives (150, 160).
        positionPlanetGood.x = positionPlanetGood.x + 50;
        positionPlanetGood.y = positionPlanetGood.y - 40;

        positionPlanetBad = planetBad.transform.localPosition;
        positionPlanetBad.x = positionPlanetBad.x + 50;
        positionPlanetBad.y = positionPlanetBad.y - 40;

        // These overwrite whatever the inspector held with the live parents, which are used to
        // return each object after the tour borrows it.
        planetsParent = planetGood.transform.parent.gameObject;
        notificationsParent = notificationBalloonsController.gameObject.transform.parent.gameObject;
        starsObjParent = starsObj.transform.parent.gameObject;
        shipDamageParent = shipDamage.transform.parent.gameObject;

        StartCoroutine(StartTour());
    }

    public IEnumerator StartTour()
    {
        // The tour appears one second after the scene starts.
        yield return new WaitForSeconds(1);

        blocker.SetActive(true);
        isTourLive = true;
        notificationBalloonsController.gameObject.SetActive(true);
        this.StartCoroutine(TourPart1());

        yield return null;
    }

    public IEnumerator TourPart1()
    {
        counter = 1;
        // Making the balloon the last sibling under this object draws it after its siblings in UI
        // order.
        notificationBalloonsController.gameObject.transform.parent = this.gameObject.transform;
        notificationBalloonsController.gameObject.transform.SetAsLastSibling();
        notificationBalloonsController.ShowNotification(Language.Get("educator-tour-phrase1"));
        notificationBalloonsController.gameObject.transform.SetAsLastSibling();
        
        yield return new WaitForSeconds(3);
    }

    public IEnumerator TourPart2()
    {
        counter = 2;
        pointingHand.SetActive(true);
        planetGood.transform.parent = this.gameObject.transform;
        // The planet's Button is disabled while the tour shows it, so it ignores clicks; part 4
        // turns it back on.
        planetGood.GetComponent<Button>().enabled = false;
        pointingHand.transform.DOLocalMove(positionPlanetGood, 0.75f);
        
        notificationBalloonsController.ShowNotification(Language.Get("educator-tour-phrase2"));
        notificationBalloonsController.gameObject.transform.SetAsLastSibling();
        
        yield return new WaitForSeconds(3);

    }

    public IEnumerator TourPart3()
    {
        counter = 3;
        // This clicking loop runs until GoToNextPart stops all coroutines.
        this.StartCoroutine(PointingHandAnimation());

        starsObj.SetActive(true);
        starsObj.GetComponent<ObjectPoppingAnimation>().enabled = true;
        notificationBalloonsController.ShowNotification(Language.Get("educator-tour-phrase3"));
        notificationBalloonsController.gameObject.transform.SetAsLastSibling();

        starsObj.transform.parent = this.gameObject.transform;

        yield return new WaitForSeconds(1);
        // One star appears per second. Skipping ahead early leaves some hidden, which is why part
        // 4 switches all three on.
        stars[0].SetActive(true);
        yield return new WaitForSeconds(1);
        stars[1].SetActive(true);
        yield return new WaitForSeconds(1);
        stars[2].SetActive(true);
        yield return new WaitForSeconds(1);

    }

    public IEnumerator TourPart4()
    {
        counter = 4;
        stars[0].SetActive(true);
        stars[1].SetActive(true);
        stars[2].SetActive(true);
        planetGood.GetComponent<Button>().enabled = true;
        // The good planet goes back under the parent recorded in Start.
        planetGood.transform.parent = planetsParent.transform;
        
        notificationBalloonsController.ShowNotification(Language.Get("educator-tour-phrase4"));
        notificationBalloonsController.gameObject.transform.SetAsLastSibling();

        this.StopCoroutine(PointingHandAnimation());
        pointingHandImage.sprite = pointingHandStill;

        yield return new WaitForSeconds(1.5f);
    }

    public IEnumerator TourPart5()
    {
        counter = 5;
        // This clears part 3's stars and returns the damage object to its reset state before it is
        // shown again.
        ResetStarsAndShipDamage();
        shipDamage.SetActive(true);
        shipDamage.GetComponent<ObjectPoppingAnimation>().enabled = true;
        shipDamage.transform.parent = this.gameObject.transform;
        planetBad.transform.parent = this.gameObject.transform;
        planetBad.GetComponent<Button>().enabled = false;
        pointingHand.transform.DOLocalMove(positionPlanetBad, 0.75f);

        // Waiting the hand's 0.75-second travel time makes the clicking start only once the hand
        // reaches the bad planet.
        yield return new WaitForSeconds(0.75f);

        this.StartCoroutine(PointingHandAnimation());
        notificationBalloonsController.ShowNotification(Language.Get("educator-tour-phrase5"));
        notificationBalloonsController.gameObject.transform.SetAsLastSibling();

        // The mask's fourth padding value shrinks 230, 150, 70, 0, one step per second. More of
        // the child shows at each step until none of it is masked.
        shipDamage.transform.GetChild(0).GetComponent<RectMask2D>().padding = new Vector4(0.00f, 0.00f, 0.00f, 230.00f);
        yield return new WaitForSeconds(1f);
        shipDamage.transform.GetChild(0).GetComponent<RectMask2D>().padding = new Vector4(0.00f, 0.00f, 0.00f, 150.00f);
        yield return new WaitForSeconds(1f);
        shipDamage.transform.GetChild(0).GetComponent<RectMask2D>().padding = new Vector4(0.00f, 0.00f, 0.00f, 70.00f);
        yield return new WaitForSeconds(1f);
        shipDamage.transform.GetChild(0).GetComponent<RectMask2D>().padding = new Vector4(0.00f, 0.00f, 0.00f, 0.00f);
        yield return new WaitForSeconds(1f);
    }

    public IEnumerator TourPart6()
    {
        counter = 6;
        // This forces the fully revealed state in case part 5 was skipped before its last step.
        shipDamage.transform.GetChild(0).GetComponent<RectMask2D>().padding = new Vector4(0.00f, 0.00f, 0.00f, 0.00f);
        notificationBalloonsController.ShowNotification(Language.Get("educator-tour-phrase6"));
        notificationBalloonsController.gameObject.transform.SetAsLastSibling();
        yield return new WaitForSeconds(3);
    }

    public IEnumerator TourPart7()
    {
        counter = 7;
        ResetStarsAndShipDamage();
        planetBad.GetComponent<Button>().enabled = true;
        planetGood.GetComponent<Button>().enabled = true;
        planetBad.transform.parent = planetsParent.transform;
        pointingHand.SetActive(false);
        notificationBalloonsController.ShowNotification(Language.Get("educator-tour-phrase7"));
        notificationBalloonsController.gameObject.transform.SetAsLastSibling();
        yield return new WaitForSeconds(3);

        // After the 3-second message, this repeats GoToNextPart's seventh case. Deactivating this
        // object at the end also stops its coroutines.
        isTourLive = false;
        notificationBalloonsController.gameObject.transform.parent = notificationsParent.transform;
        ResetStarsAndShipDamage();
        notificationBalloonsController.ShowNotification(Language.Get("default-notification1"));
        ProfileHandler.loadedProfileData.educatorSeenTour = true;
        ProfileHandler.SaveDataToJson();
        this.gameObject.SetActive(false);
            
    }

    /// <summary>
    /// Callable at any time. A part still in its wait is cut short, and counter outside 1 to 7 does
    /// nothing.
    /// </summary>
    public void GoToNextPart()
    {
        switch (counter)
        {
            case 1:
                StopAllPartCoroutines();
                this.StartCoroutine(TourPart2());
                break;
            case 2:
                StopAllPartCoroutines();
                this.StartCoroutine(TourPart3());
                break;
            case 3:
                StopAllPartCoroutines();
                this.StartCoroutine(TourPart4());
                break;
            case 4:
                StopAllPartCoroutines();
                this.StartCoroutine(TourPart5());
                break;
            case 5:
                StopAllPartCoroutines();
                this.StartCoroutine(TourPart6());
                break;
            case 6:
                StopAllPartCoroutines();
                this.StartCoroutine(TourPart7());
                break;
            // Skipping from part 7 finishes the tour at once, without the final 3-second message.
            case 7:
                StopAllPartCoroutines();
                notificationBalloonsController.gameObject.transform.parent = notificationsParent.transform;
                notificationBalloonsController.ShowNotification(Language.Get("default-notification1"));
                ProfileHandler.loadedProfileData.educatorSeenTour = true;
                ProfileHandler.SaveDataToJson();
                isTourLive = false;
                ResetStarsAndShipDamage();
                this.gameObject.SetActive(false);
                break;
            default:
                break;

        }
    }

    /// <summary>
    /// StopAllCoroutines also ends PointingHandAnimation and any star or mask steps still pending.
    /// </summary>
    public void StopAllPartCoroutines()
    {
        this.StopAllCoroutines();
    }

    /// <summary>
    /// Returns the stars and ship damage to their original parents, turns off their pop animations
    /// and hides them. The mask padding goes back to 300, the most hidden value used.
    /// </summary>
    private void ResetStarsAndShipDamage()
    {
        stars[0].SetActive(false);
        stars[1].SetActive(false);
        stars[2].SetActive(false);
        starsObj.SetActive(false);
        shipDamage.SetActive(true);
        starsObj.transform.parent = starsObjParent.transform;
        starsObj.GetComponent<ObjectPoppingAnimation>().enabled = false;

        shipDamage.transform.parent = shipDamageParent.transform;
        shipDamage.transform.GetChild(0).GetComponent<RectMask2D>().padding = new Vector4(0.00f, 0.00f, 0.00f, 300.00f);
        shipDamage.GetComponent<ObjectPoppingAnimation>().enabled = false;
        shipDamage.SetActive(false);
    }

    private IEnumerator PointingHandAnimation()
    {
        // The sprite toggles every 0.75 seconds, a 1.5-second click cycle.
        while (true)
        {
            pointingHandImage.sprite = pointingHandClicking;
            yield return new WaitForSeconds(0.75f);
            pointingHandImage.sprite = pointingHandStill;
            yield return new WaitForSeconds(0.75f);
        }
    }

}
