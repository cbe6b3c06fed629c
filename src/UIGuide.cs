/*
 * Builds an on-screen guide popup from a prefab that shows the UIGuideHandler text at index
 * guideToShow, and later removes it. The constructor instantiates the popup under the in-game GUI,
 * anchors, sizes and configures it, and sets the static UIGuideActive flag. It also hides the
 * level intro speaker and Eve in the fitting room. CloseGuide reverses this, removes the
 * CloseGuide tap listener and asks UIGuideHandler for the next guide. If the text is empty, no
 * GameObject is created, which is why ToggleBackground and SetPosition check for null.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGuide {
    public enum UIGuideAnchor {
        TOP,
        MIDDLE,
        BOTTOM
    }
    private GameObject uiGuide;
    /// <summary>
    /// Because this flag is static, it is shared by all guides and reflects only the most recent
    /// open or close.
    /// </summary>
    public static bool UIGuideActive;

    public UIGuideHandler.GuideTexts guideText;

    public UIGuide(int guideToShow, UIGuideAnchor anchor)
    {
        guideText = (UIGuideHandler.GuideTexts)guideToShow;
        // An empty text skips all setup, leaving uiGuide null and UIGuideActive unchanged.
        if(UIGuideHandler.Instance.guideTexts[guideToShow].Length == 0)
        {
            return;
        }
        uiGuide = MonoBehaviour.Instantiate(ResourceManager.Instance.GetResource<GameObject>("Prefabs/UIGuide"));
        uiGuide.transform.FindChild("MessageDescription").GetComponent<Text>().text = UIGuideHandler.Instance.guideTexts[guideToShow];
        uiGuide.transform.SetParent(InGameGUI.Instance.transform);
        // Cuts the name at the first '(' to drop the clone suffix Unity appends, so
        // "UIGuide(Clone)" becomes "UIGuide".
        uiGuide.name = uiGuide.name.Substring(0, uiGuide.name.IndexOf("("));
        uiGuide.GetComponent<RectTransform>().localScale = Vector3.one;
        uiGuide.GetComponent<RectTransform>().localPosition = Vector3.zero;
        float value = 0.5f;
        float minAnchorX, minAnchorY;
        float maxAnchorX, maxAnchorY;
        // The X anchors stay at 0.5, so the guide is centred horizontally; only the Y range
        // depends on the anchor, e.g. TOP spans from half height to the top.
        minAnchorX = maxAnchorX = minAnchorY = maxAnchorY = value;
        switch (anchor)
        {
            case UIGuideAnchor.TOP:
                {
                    minAnchorY = 0.5f;
                    maxAnchorY = 1f;
                    break;
                }
            case UIGuideAnchor.MIDDLE:
                {
                    minAnchorY = maxAnchorY = 0.5f;
                    break;
                }
            case UIGuideAnchor.BOTTOM:
                {
                    minAnchorY = 0f;
                    maxAnchorY = 0.55f;
                    break;
                }
            default:
                {
                    minAnchorY = maxAnchorY = 0.5f;
                    break;
                }
        }
        uiGuide.GetComponent<RectTransform>().anchorMin = new Vector2(minAnchorX, minAnchorY);
        uiGuide.GetComponent<RectTransform>().anchorMax = new Vector2(maxAnchorX, maxAnchorY);

        bool showSpeaker = true;
        if(guideText == UIGuideHandler.GuideTexts.StoryFragments ||
               guideText == UIGuideHandler.GuideTexts.FixGate ||
               guideText == UIGuideHandler.GuideTexts.EnterGate ||
               guideText == UIGuideHandler.GuideTexts.InfinityLocked ||
               guideText == UIGuideHandler.GuideTexts.FixSecondGate ||
               guideText == UIGuideHandler.GuideTexts.ContinueToSecondChapter)
        {
            showSpeaker = false;
        }
            ((LevelIntroMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.LevelIntro)).ToggleSpeakerImageAndBubble(false);
        Sprite speakerSprite = Resources.Load<Sprite>("Textures/SpeakerImages/GeorgeTutorial");
        uiGuide.transform.FindChild("FlairImage").GetComponent<Image>().sprite = speakerSprite;
        uiGuide.transform.FindChild("FlairImage").gameObject.SetActive(showSpeaker); 
        
        


        Vector2 messageSizeDelta = uiGuide.transform.FindChild("MessageBg").GetComponent<RectTransform>().sizeDelta;
        // The background height is the text's preferred height plus 100, but never below 200; e.g.
        // a text of 60 gives 160, which is raised to 200.
        float preferredHeight = uiGuide.transform.FindChild("MessageDescription").GetComponent<Text>().preferredHeight+100f;
        messageSizeDelta.y = Mathf.Max(preferredHeight, 200f);
        uiGuide.transform.FindChild("MessageBg").GetComponent<RectTransform>().sizeDelta = messageSizeDelta;
        UIGuideActive = true;

        // The challenge focus and the background cover are mutually exclusive: the two challenge
        // guides show the focus, and every other guide shows the cover.
        bool showChallengeFocus = guideText == UIGuideHandler.GuideTexts.Challenges || guideText == UIGuideHandler.GuideTexts.NewChallenge;
        uiGuide.transform.FindChild("ChallengeFocus").gameObject.SetActive(showChallengeFocus);
        uiGuide.transform.FindChild("BackgroundCover").gameObject.SetActive(!showChallengeFocus);
        ((FittingRoom)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.FittingRoom)).ShowEve(false);
    }

    public void CloseGuide()
    {
        Gestures.Instance.tap.RemoveSingleTapListener(new Gesture.TapDelegate(CloseGuide));
        UIGuideActive = false;
        MonoBehaviour.Destroy(uiGuide);
        ((FittingRoom)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.FittingRoom)).ShowEve(true);
        UIGuideHandler.Instance.ShowNextGuide();
    }

    public GameObject GetGameObject() {
        return uiGuide;
    }

    public void ToggleBackground(bool enable)
    {
        if(uiGuide != null)
        {
            uiGuide.transform.FindChild("BackgroundCover").gameObject.SetActive(enable);
        }
    }
    
    public void SetPosition(Vector2 position)
    {
        if(uiGuide != null)
        {
            uiGuide.GetComponent<RectTransform>().localPosition = position;
        }
    }
}
