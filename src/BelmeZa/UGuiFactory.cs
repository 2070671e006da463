/*
 * Builds uGUI widgets from code. CreateRect makes a named GameObject with a RectTransform and
 * parents it; each public factory then adds its components. The button, scrollbar, toggle and
 * input field start from a CreateImage2D background and hang child images or labels off its
 * rectTransform. SnapToAnchorBounds sizes those children as fractions of their parent.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BelmeZa
{
    /// <summary>
    /// Builds plain UI widgets from code, each on its own GameObject under the given parent.
    /// </summary>
    public static class UGuiFactory
    {
        private static RectTransform CreateRect(string aName, Transform aParent)
        {
            // Passing typeof(RectTransform) to the constructor makes the object start with a
            // RectTransform in place of a plain Transform, so the GetComponent below finds it.
            GameObject xObject = new GameObject(aName, typeof(RectTransform));
            RectTransform xRect = xObject.GetComponent<RectTransform>();
            // With a null parent the object stays at the scene root, which is how CreateBaseCanvas
            // builds its canvas.
            if (aParent != null)
            {
                // With worldPositionStays false the rect's anchors and offsets stay relative to
                // the new parent instead of being recomputed to keep their world placement.
                xRect.SetParent(aParent, false);
            }
            return xRect;
        }

        /// <summary>
        /// Stretches the rect over the given anchor fractions of its parent, with no offset.
        /// </summary>
        public static void SnapToAnchorBounds(this RectTransform aRect, Vector2 aAnchorMin, Vector2 aAnchorMax)
        {
            aRect.anchorMin = aAnchorMin;
            aRect.anchorMax = aAnchorMax;
            // Zero offsets put the edges exactly on the anchors: anchors (0.2, 0.2) to (0.8, 0.8)
            // in a 100×100 parent give a centred 60×60 rect.
            aRect.offsetMin = Vector2.zero;
            aRect.offsetMax = Vector2.zero;
        }

        /// <summary>
        /// A canvas drawn over everything at the given sorting order; its child 0 is the content
        /// root, stretched over the whole canvas.
        /// </summary>
        public static GameObject CreateBaseCanvas(string aName, int aSortingOrder)
        {
            RectTransform xCanvasRect = CreateRect(aName, null);
            Canvas xCanvas = xCanvasRect.gameObject.AddComponent<Canvas>();
            // An overlay canvas draws over the scene's cameras; sortingOrder ranks it among other
            // overlay canvases, higher on top.
            xCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
            xCanvas.sortingOrder = aSortingOrder;
            // Anchored from (0,0) to (1,1), the content rect follows the canvas's size.
            CreateRect("Content", xCanvasRect).SnapToAnchorBounds(Vector2.zero, Vector2.one);
            return xCanvasRect.gameObject;
        }

        /// <summary>
        /// The material is left to the engine's default.
        /// </summary>
        public static Image CreateImage2D(string aName, RectTransform aParent, Sprite aSprite, Material aMaterial = null)
        {
            Image xImage = CreateRect(aName, aParent).gameObject.AddComponent<Image>();
            xImage.sprite = aSprite;
            return xImage;
        }

        public static Text CreateLabel(string aName, string aText, int aFontSize, RectTransform aParent)
        {
            RectTransform xRect = CreateRect(aName, aParent);
            // The label fills its parent, so its text alignment places the text within the
            // parent's bounds.
            xRect.SnapToAnchorBounds(Vector2.zero, Vector2.one);
            Text xLabel = xRect.gameObject.AddComponent<Text>();
            xLabel.text = aText;
            xLabel.fontSize = aFontSize;
            xLabel.color = Color.black;
            return xLabel;
        }

        public static Button CreateButtonWithLabel(string aName, string aLabel, int aFontSize, RectTransform aParent, Sprite aSprite, Material aMaterial)
        {
            Image xBackground = CreateImage2D(aName, aParent, aSprite, aMaterial);
            Button xButton = xBackground.gameObject.AddComponent<Button>();
            // The label is a child of the background, so it fills the button and moves with it.
            Text xLabel = CreateLabel("Label", aLabel, aFontSize, xBackground.rectTransform);
            xLabel.alignment = TextAnchor.MiddleCenter;
            return xButton;
        }

        public static Scrollbar CreateScrollbar(string aName, Sprite aSprite, Material aMaterial, Scrollbar.Direction aDirection, RectTransform aParent)
        {
            Image xBackground = CreateImage2D(aName, aParent, aSprite, aMaterial);
            Image xHandle = CreateImage2D("Handle", xBackground.rectTransform, aSprite, aMaterial);
            // Handle and background share one sprite; the gray tint is what sets the handle apart.
            xHandle.color = Color.gray;
            xHandle.rectTransform.SnapToAnchorBounds(Vector2.zero, Vector2.one);
            Scrollbar xScrollbar = xBackground.gameObject.AddComponent<Scrollbar>();
            xScrollbar.direction = aDirection;
            return xScrollbar;
        }

        public static Toggle CreateToggle(string aName, Sprite aSprite, Material aMaterial, RectTransform aParent)
        {
            Image xBackground = CreateImage2D(aName, aParent, aSprite, aMaterial);
            Image xCheckmark = CreateImage2D("Checkmark", xBackground.rectTransform, aSprite, aMaterial);
            xCheckmark.color = Color.black;
            // The checkmark is inset by 20% on each side, so a 50×50 toggle shows a 30×30 mark.
            xCheckmark.rectTransform.SnapToAnchorBounds(new Vector2(0.2f, 0.2f), new Vector2(0.8f, 0.8f));
            return xBackground.gameObject.AddComponent<Toggle>();
        }

        public static InputField CreateInputField(string aName, int aFontSize, Sprite aSprite, Material aMaterial, RectTransform aParent)
        {
            Image xBackground = CreateImage2D(aName, aParent, aSprite, aMaterial);
            Text xText = CreateLabel("Text", "", aFontSize, xBackground.rectTransform);
            xText.alignment = TextAnchor.MiddleLeft;
            InputField xInputField = xBackground.gameObject.AddComponent<InputField>();
            xInputField.textComponent = xText;
            return xInputField;
        }
    }
}
