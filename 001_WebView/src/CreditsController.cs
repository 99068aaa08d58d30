/*
 * Builds the credits as one rich-text string and scrolls it upward through a ScrollRect at a
 * steady rate, then runs the back action. A list of text, image and space items is turned into
 * TextMeshPro size, color and sprite tags. Start fills the text, waits a frame for layout, derives
 * the scroll step from the content height and starts the scrolling coroutine. Dragging stops the
 * coroutine, and releasing starts a new one from wherever the user left the view. Screen size
 * changes redo the padding a frame later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


// This credits controller script was designed to display both text and images in the scroller
// So we need to be able to keep track of Texts, Images but also Spaces
internal class CreditsItem {
}

/// <summary>
/// Rendered as text wrapped in a size tag and, when color is not null, a color tag around that.
/// </summary>
internal class CreditsText : CreditsItem {
    public string text;
    public float size;
    public string color;

    public CreditsText(string text, float size, string color = null) {
        this.text = text;
        this.size = size;
        this.color = color;
    }
}

/// <summary>
/// Rendered as a TextMeshPro sprite tag that names a sprite asset and a sprite in it, inside a size
/// tag that sets its height.
/// </summary>
internal class CreditsImage : CreditsItem {
    public string spriteAssetName;
    public string imageName;
    public float imageSize;

    public CreditsImage(string spriteAssetName, string imageName, float imageSize) {
        this.imageSize = imageSize;
        this.spriteAssetName = spriteAssetName;
        this.imageName = imageName;
    }
}

/// <summary>
/// Rendered as a size-tagged newline, so height sets the gap in the same units as text size.
/// </summary>
internal class CreditsSpace : CreditsItem {
    public float height;

    public CreditsSpace(float height) {
        this.height = height;
    }
}

public class CreditsController : MonoBehaviour {
    [SerializeField] CreditsScroller creditsScroller;
    [SerializeField] TextMeshProUGUI scrollContent;

    /// <summary>
    /// Scroll speed in content units per second; it becomes a normalized step once divided by the
    /// content height.
    /// </summary>
    const float scrollRateConst = 100f;
    float scrollDelta;

    public Action OnBackButtonClick;

    void Awake() {
        creditsScroller.OnBeginDragAction += onBeginDragScroller;
        creditsScroller.OnEndDragAction += onEndDragScroller;

        Events
            .AddListenersPack(this)
            .AddListener<ScreenSizeChangeEvent>(onScreenSizeChangeEvent);
    }

    IEnumerator routine;

    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine, which lets it wait a frame between filling
    /// the text and measuring it.
    /// </summary>
    IEnumerator Start() {
        setupScrollArea();

        scrollContent.text = buildCreditsText();
        creditsScroller.verticalNormalizedPosition = 1f;

        // in this frame Unity recalculates the needed scrollArea height to fit all the content
        yield return null;
        // Example: content 5000 units tall gives 100 / 5000 = 0.02 per second, so the view goes
        // from top (1) to bottom (0) in about 50 seconds.
        scrollDelta = scrollRateConst / scrollContent.rectTransform.rect.height;

        routine = moveContent();
        StartCoroutine(routine);

        // The same action runs on its own when the scroll reaches the bottom in moveContent.
        AnchoringPanelController.ShowBackButton(OnBackButtonClick);
    }

    /// <summary>
    /// Padding both ends by a full viewport height puts the first line just below the view at the
    /// start and lets the last line scroll fully out at the end.
    /// </summary>
    void setupScrollArea() {
        int viewportHeight = (int) creditsScroller.viewport.rect.height;
        VerticalLayoutGroup verticalLayoutGroup = creditsScroller.content.GetComponent<VerticalLayoutGroup>();
        RectOffset contentPadding = verticalLayoutGroup.padding;

        contentPadding.top = viewportHeight;
        contentPadding.bottom = viewportHeight;

        verticalLayoutGroup.padding = contentPadding;
    }

    void onScreenSizeChangeEvent(ScreenSizeChangeEvent ev) {
        StartCoroutine(setupScrollAreaAfterFrames());
    }

    /// <summary>
    /// Waits one frame so the viewport has its new size before it is measured again.
    /// </summary>
    IEnumerator setupScrollAreaAfterFrames() {
        yield return null;
        setupScrollArea();
    }

    public string buildCreditsText() {
        StringBuilder sb = new StringBuilder();

        foreach (CreditsItem item in getCreditsStructure()) {
            // These are exact type checks, so a subclass of these item types would match no branch
            // and be left out.
            if (item.GetType() == typeof(CreditsText)) {
                CreditsText textItem = (CreditsText) item;
                string textDisplayText = getSizedText(textItem.text, textItem.size);

                if (textItem.color != null)
                    textDisplayText = getColoredText(textDisplayText, textItem.color);

                sb.AppendLine(textDisplayText);
            }
            else if (item.GetType() == typeof(CreditsImage)) {
                CreditsImage imageItem = (CreditsImage) item;
                string imageDisplayText = getGraphics(imageItem.spriteAssetName, imageItem.imageName, imageItem.imageSize);

                sb.AppendLine(imageDisplayText);
            }
            else if (item.GetType() == typeof(CreditsSpace)) {
                CreditsSpace spaceItem = (CreditsSpace) item;
                // Uses Append, not AppendLine, because the newline inside the size tag is the only
                // line break, so the gap equals the given height.
                string spaceDisplayText = getSizedText("\n", spaceItem.height);

                sb.Append(spaceDisplayText);
            }
        };

        return sb.ToString();
    }

    /// <summary>
    /// Items appear on screen in list order. Headings are localized through Language.Get while
    /// names stay literal, and a space item separates each group.
    /// </summary>
    List<CreditsItem> getCreditsStructure() {
        List<CreditsItem> credits = new List<CreditsItem>();

        credits.Add(new CreditsText("Hello Music", 105, "#1E1E1E"));
        credits.Add(new CreditsSpace(183.75f));

        credits.Add(new CreditsText(Language.Get("credits-director"), 75f, "#1E1E1E"));
        credits.Add(new CreditsSpace(39.375f));

        credits.Add(new CreditsText("Alex Morgan", 67.5f, "#1E1E1E"));
        credits.Add(new CreditsSpace(131.25f));

        credits.Add(new CreditsText(Language.Get("credits-design"), 75f, "#1E1E1E"));
        credits.Add(new CreditsSpace(39.375f));

        credits.Add(new CreditsText("Sam Carter", 67.5f, "#1E1E1E"));
        credits.Add(new CreditsSpace(131.25f));

        credits.Add(new CreditsText(Language.Get("credits-animation"), 75f, "#1E1E1E"));
        credits.Add(new CreditsSpace(39.375f));

        credits.Add(new CreditsText("Jamie Brooks", 67.5f, "#1E1E1E"));
        credits.Add(new CreditsSpace(131.25f));

        credits.Add(new CreditsText(Language.Get("credits-programming"), 75f, "#1E1E1E"));
        credits.Add(new CreditsSpace(39.375f));

        credits.Add(new CreditsText("Chris Palmer", 67.5f, "#1E1E1E"));
        credits.Add(new CreditsText("Robin Hayes", 67.5f, "#1E1E1E"));
        credits.Add(new CreditsText("Taylor Reed", 67.5f, "#1E1E1E"));
        credits.Add(new CreditsText("Jordan Blake", 67.5f, "#1E1E1E"));
        credits.Add(new CreditsText("Casey Ward", 67.5f, "#1E1E1E"));
        credits.Add(new CreditsSpace(131.25f));

        credits.Add(new CreditsText(Language.Get("credits-sound"), 75f, "#1E1E1E"));
        credits.Add(new CreditsSpace(39.375f));

        credits.Add(new CreditsText("Alex Morgan", 67.5f, "#1E1E1E"));
        credits.Add(new CreditsSpace(131.25f));
        credits.Add(new CreditsSpace(78.75f));

        credits.Add(new CreditsText(Language.Get("credits-thanks"), 75f, "#1E1E1E"));
        credits.Add(new CreditsSpace(78.75f));

        credits.Add(new CreditsText("Morgan Ellis", 67.5f, "#1E1E1E"));
        credits.Add(new CreditsText("Drew Foster", 67.5f, "#1E1E1E"));
        credits.Add(new CreditsText("Avery Quinn", 67.5f, "#1E1E1E"));
        credits.Add(new CreditsText("Noah Bennett Grant", 67.5f, "#1E1E1E"));
        credits.Add(new CreditsText("Eli Bennett Grant", 67.5f, "#1E1E1E"));
        credits.Add(new CreditsText("Sofia Bennett Grant", 67.5f, "#1E1E1E"));
        credits.Add(new CreditsText("Hanna Weber", 67.5f, "#1E1E1E"));
        credits.Add(new CreditsText("Nina Parker", 67.5f, "#1E1E1E"));
        credits.Add(new CreditsText("Oscar Lindqvist", 67.5f, "#1E1E1E"));
        credits.Add(new CreditsSpace(39.375f));

        credits.Add(new CreditsText("Riverside School Group", 67.5f, "#1E1E1E"));
        credits.Add(new CreditsText("Riverside Town Council", 67.5f, "#1E1E1E"));
        credits.Add(new CreditsText("Cyrolia Music Academy - Riverside", 67.5f, "#1E1E1E"));
        credits.Add(new CreditsSpace(131.25f));
        credits.Add(new CreditsSpace(78.75f));

        credits.Add(new CreditsText(Language.Get("credits-licenses"), 75f, "#1E1E1E"));
        credits.Add(new CreditsSpace(78.75f));

        credits.Add(new CreditsText("CSV Parser (C#)", 67.5f, "#1E1E1E"));
        credits.Add(new CreditsText("Victor Halden", 67.5f, "#1E1E1E"));
        credits.Add(new CreditsText("(" + Language.Get("license") + ": codeproject.com/info/cpol10.aspx)", 67.5f, "#1E1E1E"));
        credits.Add(new CreditsSpace(78.75f));
        credits.Add(new CreditsSpace(131.25f));

        credits.Add(new CreditsImage("Cyrolia Sprite Asset", "Cyrolia", 75f));
        credits.Add(new CreditsSpace(183.75f));

        credits.Add(new CreditsText("Cyrolia", 67.5f, "#1E1E1E"));
        credits.Add(new CreditsText("Copyright © 2018 - 2020", 67.5f, "#1E1E1E"));

        return credits;
    }

    /// <summary>
    /// Example: ("Hi", 75) gives &lt;size=75&gt;Hi&lt;/size&gt;; getColoredText then wraps that
    /// result in a color tag.
    /// </summary>
    string getSizedText(string text, float size) {
        return string.Format("<size={1}>{0}</size>", text, size);
    }

    string getColoredText(string text, string color) {
        return string.Format("<color={1}>{0}</color>", text, color);
    }

    //<sprite="Cyrolia Sprite Asset" name=Cyrolia>
    string getGraphics(string spriteAssetName, string imageName, float imageSize) {
        return string.Format("<size={2}><sprite=\"{0}\" name={1}></size>", spriteAssetName, imageName, imageSize);
    }

    /// <summary>
    /// Stops the automatic scroll while the user drags; routine is set to null so a second call
    /// does nothing.
    /// </summary>
    void onBeginDragScroller() {
        if (routine != null) {
            StopCoroutine(routine);
            routine = null;
        }
    }

    /// <summary>
    /// Starts a fresh routine, which reads the position the drag left, so scrolling resumes from
    /// there instead of jumping back.
    /// </summary>
    void onEndDragScroller() {
        routine = moveContent();
        StartCoroutine(routine);
    }

    IEnumerator moveContent() {
        // to make sure we have a float and not an expression evaluation every frame
        float verticalMostlyNormalizedPosition = creditsScroller.verticalNormalizedPosition;

        // The position is kept locally and written to the scroller each frame. Once it reaches or
        // passes 0 the loop ends and OnBackButtonClick runs, so that action must be set before the
        // scroll can finish.
        while(verticalMostlyNormalizedPosition > 0f) {
            verticalMostlyNormalizedPosition -= Time.deltaTime * scrollDelta;
            creditsScroller.verticalNormalizedPosition = verticalMostlyNormalizedPosition;

            yield return null;
        }

        OnBackButtonClick();
    }
}
