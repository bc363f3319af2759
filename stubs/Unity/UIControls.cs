// Stand-in for Unity's UI package (UnityEngine.UI) and TextMeshPro (TMPro): graphics and controls as state,
// with onClick / onValueChanged / onEndEdit / onSubmit fired as Unity fires them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true, maskable = true;
        public Material material;
        public virtual Texture mainTexture => null;
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>();
        /// <summary>The vertices of the last rebuild: what OnPopulateMesh made of the graphic.</summary>
        public readonly VertexHelper vertices = new VertexHelper();
        protected override void OnEnable() => SetAllDirty();
        protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();
        public virtual void SetAllDirty() => SetVerticesDirty();
        /// <summary>
        /// Fills `vertices` at once, and only on an active and enabled graphic; Unity only marks
        /// the graphic for a rebuild that the canvas runs later.
        /// </summary>
        public virtual void SetVerticesDirty() { if (isActiveAndEnabled) OnPopulateMesh(vertices); }
        /// <summary>
        /// These three do nothing in this stub, where Unity queues a material or layout rebuild or
        /// resizes the graphic to its source.
        /// </summary>
        public virtual void SetMaterialDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void SetNativeSize() { }
        /// <summary>
        /// Writes alpha into `color` at once and ignores duration; Unity tweens the CanvasRenderer
        /// colour over time and leaves `color` unchanged.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { var c = color; c.a = alpha; color = c; }
        /// <summary>
        /// Replaces `color` outright and ignores duration and useAlpha; Unity fades the
        /// CanvasRenderer colour instead.
        /// </summary>
        public void CrossFadeColor(Color target, float duration, bool ignoreTimeScale, bool useAlpha) { color = target; }
    }
    public abstract class MaskableGraphic : Graphic { }

    public class VertexHelper
    {
        readonly List<UIVertex> verts = new List<UIVertex>();
        readonly List<int> indices = new List<int>();
        public int currentVertCount => verts.Count;
        public int currentIndexCount => indices.Count;
        public void Clear() { verts.Clear(); indices.Clear(); }
        public void AddVert(UIVertex v) => verts.Add(v);
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0) => verts.Add(new UIVertex { position = position, color = color, uv0 = uv0 });
        public void AddTriangle(int a, int b, int c) { indices.Add(a); indices.Add(b); indices.Add(c); }
        public void PopulateUIVertex(ref UIVertex v, int i) => v = verts[i];
        public void SetUIVertex(UIVertex v, int i) => verts[i] = v;
        public void FillMesh(Mesh mesh)
        {
            mesh.Clear();
            mesh.vertices = verts.Select(v => v.position).ToArray();
            mesh.colors32 = verts.Select(v => v.color).ToArray();
            mesh.uv = verts.Select(v => (Vector2)(Vector3)v.uv0).ToArray();
            mesh.triangles = indices.ToArray();
        }
    }


    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }
    public class Font : Object { public Font() { } public Font(string name) { this.name = name; } }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public Font font;
        public int fontSize = 14;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool supportRichText = true, resizeTextForBestFit;
        public float lineSpacing = 1f;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;
        /// <summary>
        /// A fixed estimate of half the font size per character, not measured from font metrics as
        /// in Unity. For example, 10 characters at size 14 give 70.
        /// </summary>
        public float preferredWidth => text.Length * fontSize * 0.5f;
        public float preferredHeight => fontSize * 1.2f;
    }
    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public enum OriginHorizontal { Left, Right }
        public enum Origin360 { Bottom, Right, Top, Left }
        public Sprite sprite, overrideSprite;
        public Type type;
        public FillMethod fillMethod;
        public int fillOrigin;
        public bool fillClockwise = true, preserveAspect, fillCenter = true;
        float fill = 1f;
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
        public float alphaHitTestMinimumThreshold;
        public float pixelsPerUnitMultiplier = 1f;
        public override Texture mainTexture => sprite?.texture;
    }
    public class RawImage : MaskableGraphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0, 0, 1, 1);
        public override Texture mainTexture => texture;
    }

    public enum Transition { None, ColorTint, SpriteSwap, Animation }
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        public static ColorBlock defaultColorBlock => new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.gray, selectedColor = Color.white, disabledColor = Color.gray, colorMultiplier = 1f, fadeDuration = 0.1f };
    }
    public struct SpriteState { public Sprite highlightedSprite, pressedSprite, selectedSprite, disabledSprite; }
    public struct Navigation { public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 } public Mode mode; public Selectable selectOnUp, selectOnDown, selectOnLeft, selectOnRight; public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic }; }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public static List<Selectable> allSelectablesArray => FindObjectsOfType<Selectable>().ToList();
        bool isInteractable = true;
        public bool interactable { get => isInteractable; set => isInteractable = value; }
        public Graphic targetGraphic;
        public Transition transition = Transition.ColorTint;
        public ColorBlock colors = ColorBlock.defaultColorBlock;
        public SpriteState spriteState;
        public Navigation navigation = Navigation.defaultNavigation;
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        public Animator animator => GetComponent<Animator>();
        /// <summary>
        /// Requires every parent CanvasGroup to be interactable; this stub never stops at a group
        /// with ignoreParentGroups, as Unity does.
        /// </summary>
        public virtual bool IsInteractable() => isInteractable && GetComponentsInParent<CanvasGroup>().All(g => g.interactable);
        public virtual void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);
        /// <summary>
        /// These pointer and selection handlers are empty, so no colour tint, sprite swap or
        /// animation transition is ever applied, unlike Unity.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData e) { }
        public virtual void OnPointerUp(PointerEventData e) { }
        public virtual void OnPointerEnter(PointerEventData e) { }
        public virtual void OnPointerExit(PointerEventData e) { }
        public virtual void OnSelect(BaseEventData e) { }
        public virtual void OnDeselect(BaseEventData e) { }
        /// <summary>
        /// Returns only the explicit navigation field, so under Automatic mode it gives null. Unity
        /// searches for the nearest selectable in that direction.
        /// </summary>
        public Selectable FindSelectableOnDown() => navigation.selectOnDown;
        public Selectable FindSelectableOnUp() => navigation.selectOnUp;
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>A click as a person makes it: only on an active, interactable button.</summary>
        public virtual void OnPointerClick(PointerEventData e) { if (IsActive() && IsInteractable()) onClick.Invoke(); }
        /// <summary>
        /// Submit runs the same checks as a click. The click ignores which pointer button was used,
        /// while Unity's Button reacts only to the left button.
        /// </summary>
        public virtual void OnSubmit(BaseEventData e) => OnPointerClick(null);
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ToggleTransition { None, Fade }
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        public Graphic graphic;
        public ToggleTransition toggleTransition;
        ToggleGroup toggleGroup;
        [SerializeField] bool m_IsOn;
        public ToggleGroup group
        {
            get => toggleGroup;
            set { toggleGroup?.Unregister(this); toggleGroup = value; toggleGroup?.Register(this); if (m_IsOn) toggleGroup?.NotifyToggleOn(this); }
        }
        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);
        void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            if (!value && toggleGroup != null && !toggleGroup.allowSwitchOff && toggleGroup.AnyOtherOn(this) == false && toggleGroup.isActiveAndEnabled) return;
            m_IsOn = value;
            // Shows the checkmark by enabling or disabling the graphic. Unity keeps the graphic
            // enabled and fades its alpha to 1 or 0.
            if (graphic != null) graphic.enabled = value;
            if (value) toggleGroup?.NotifyToggleOn(this, notify);
            if (notify) onValueChanged.Invoke(value);
        }
        /// <summary>
        /// Flips isOn for any pointer button; Unity's Toggle acts only on a left click.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData e) { if (IsActive() && IsInteractable()) isOn = !isOn; }
        public virtual void OnSubmit(BaseEventData e) => OnPointerClick(null);
    }

    public class ToggleGroup : UIBehaviour
    {
        readonly List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff;
        internal void Register(Toggle t) { if (!toggles.Contains(t)) toggles.Add(t); }
        internal void Unregister(Toggle t) => toggles.Remove(t);
        internal bool AnyOtherOn(Toggle t) => toggles.Any(x => x != t && x.isOn);
        internal void NotifyToggleOn(Toggle t, bool notify = true)
        {
            foreach (var x in toggles.ToArray()) if (x != t) { if (notify) x.isOn = false; else x.SetIsOnWithoutNotify(false); }
        }
        public bool AnyTogglesOn() => toggles.Any(t => t.isOn);
        public IEnumerable<Toggle> ActiveToggles() => toggles.Where(t => t.isOn);
        public Toggle GetFirstActiveToggle() => ActiveToggles().FirstOrDefault();
        public void SetAllTogglesOff(bool sendCallback = true) { foreach (var t in toggles) if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false); }
        public void RegisterToggle(Toggle t) => Register(t);
        public void UnregisterToggle(Toggle t) => Unregister(t);
    }

    public class Slider : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public RectTransform fillRect, handleRect;
        public Direction direction;
        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
        [SerializeField] bool m_WholeNumbers;
        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, true); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value, true); } }
        public float value { get => m_Value; set => Set(value, true); }
        public float normalizedValue { get => Mathf.Approximately(minValue, maxValue) ? 0f : Mathf.InverseLerp(minValue, maxValue, value); set => this.value = Mathf.Lerp(minValue, maxValue, value); }
        public void SetValueWithoutNotify(float v) => Set(v, false);
        void Set(float v, bool notify)
        {
            v = Mathf.Clamp(v, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (notify) onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        public ScrollEvent onValueChanged = new ScrollEvent();
        public RectTransform handleRect;
        public Direction direction;
        public int numberOfSteps;
        float v;
        public float size = 0.2f;
        /// <summary>
        /// numberOfSteps is never applied, so the value is not snapped to steps as Unity's
        /// Scrollbar snaps it when there are more than one.
        /// </summary>
        public float value { get => v; set { float n = Mathf.Clamp01(value); if (n == v) return; v = n; onValueChanged.Invoke(n); } }
        public void SetValueWithoutNotify(float n) => v = Mathf.Clamp01(n);
    }

    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public enum ScrollbarVisibility { Permanent, AutoHide, AutoHideAndExpandViewport }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        public RectTransform content, viewport;
        public bool horizontal = true, vertical = true, inertia = true;
        public MovementType movementType = MovementType.Elastic;
        public float elasticity = 0.1f, decelerationRate = 0.135f, scrollSensitivity = 1f;
        public Scrollbar horizontalScrollbar, verticalScrollbar;
        public Vector2 velocity;
        Vector2 pos = new Vector2(0f, 1f);
        /// <summary>
        /// Only stores the position and fires onValueChanged; content is never moved. Unity derives
        /// this value from where the content sits within the viewport.
        /// </summary>
        public Vector2 normalizedPosition { get => pos; set { if (pos == value) return; pos = value; onValueChanged.Invoke(value); } }
        public float horizontalNormalizedPosition { get => pos.x; set => normalizedPosition = new Vector2(value, pos.y); }
        public float verticalNormalizedPosition { get => pos.y; set => normalizedPosition = new Vector2(pos.x, value); }
        public void StopMovement() { velocity = Vector2.zero; }
    }

    public class InputField : Selectable, ISubmitHandler, IPointerClickHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent(), onSubmit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public Text textComponent;
        public Graphic placeholder;
        public ContentType contentType;
        public InputType inputType;
        public LineType lineType;
        public CharacterValidation characterValidation;
        public int characterLimit, caretPosition, selectionAnchorPosition, selectionFocusPosition;
        public bool readOnly, shouldHideMobileInput;
        public bool isFocused { get; private set; }
        public bool multiLine => lineType != LineType.SingleLine;
        string value = "";
        public string text
        {
            get => value;
            // Only the character limit is applied here. characterValidation, contentType and
            // lineType never filter the text, unlike Unity's InputField.
            set
            {
                var v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (this.value == v) return;
                this.value = v;
                if (textComponent != null) textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }
        /// <summary>
        /// Skips the characterLimit truncation that the text setter applies, so a longer string is
        /// stored whole here.
        /// </summary>
        public void SetTextWithoutNotify(string v) { value = v ?? ""; if (textComponent != null) textComponent.text = value; }
        public void ActivateInputField() { isFocused = true; }
        public void DeactivateInputField() { if (isFocused) { isFocused = false; onEndEdit.Invoke(value); } }
        public void MoveTextEnd(bool shift) { caretPosition = value.Length; }
        public void ForceLabelUpdate() { }
        public virtual void OnSubmit(BaseEventData e) { onSubmit.Invoke(value); DeactivateInputField(); }
        public virtual void OnPointerClick(PointerEventData e) => ActivateInputField();
    }

    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable] public class OptionData { public string text; public Sprite image; public OptionData() { } public OptionData(string text) { this.text = text; } public OptionData(string text, Sprite image) { this.text = text; this.image = image; } public OptionData(Sprite image) { this.image = image; } }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        public DropdownEvent onValueChanged = new DropdownEvent();
        public List<OptionData> options = new List<OptionData>();
        public Text captionText, itemText;
        public Image captionImage;
        public RectTransform template;
        int v;
        public int value { get => v; set => Set(value, true); }
        public void SetValueWithoutNotify(int n) => Set(n, false);
        void Set(int n, bool notify)
        {
            n = Mathf.Clamp(n, 0, Math.Max(0, options.Count - 1));
            if (v == n && options.Count > 0) { RefreshShownValue(); return; }
            v = n;
            RefreshShownValue();
            if (notify) onValueChanged.Invoke(n);
        }
        public void AddOptions(List<string> o) { options.AddRange(o.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void AddOptions(List<OptionData> o) { options.AddRange(o); RefreshShownValue(); }
        public void AddOptions(List<Sprite> o) { options.AddRange(o.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); v = 0; RefreshShownValue(); }
        public void RefreshShownValue() { if (captionText != null) captionText.text = options.Count > 0 && v < options.Count ? options[v].text : ""; }
        /// <summary>
        /// Show and Hide do nothing, so no option list is ever built, unlike Unity's Dropdown.
        /// </summary>
        public void Show() { }
        public void Hide() { }
        public virtual void OnPointerClick(PointerEventData e) => Show();
    }

    public abstract class LayoutGroup : UIBehaviour { public RectOffset padding = new RectOffset(); public TextAnchor childAlignment; public virtual void CalculateLayoutInputHorizontal() { } public virtual void CalculateLayoutInputVertical() { } public virtual void SetLayoutHorizontal() { } public virtual void SetLayoutVertical() { } }
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { public float spacing; public bool childForceExpandWidth = true, childForceExpandHeight = true, childControlWidth, childControlHeight, reverseArrangement; }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }
        public enum Axis { Horizontal, Vertical }
        public Vector2 cellSize = new Vector2(100, 100), spacing;
        public Constraint constraint;
        public int constraintCount = 2;
        public Corner startCorner;
        public Axis startAxis;
    }
    public class LayoutElement : UIBehaviour { public float minWidth = -1, minHeight = -1, preferredWidth = -1, preferredHeight = -1, flexibleWidth = -1, flexibleHeight = -1; public bool ignoreLayout; public int layoutPriority = 1; }
    public class ContentSizeFitter : UIBehaviour { public enum FitMode { Unconstrained, MinSize, PreferredSize } public FitMode horizontalFit, verticalFit; public void SetLayoutHorizontal() { } public void SetLayoutVertical() { } }
    public class AspectRatioFitter : UIBehaviour { public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent } public AspectMode aspectMode; public float aspectRatio = 1f; }
    public class CanvasScaler : UIBehaviour { public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize } public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink } public ScaleMode uiScaleMode; public ScreenMatchMode screenMatchMode; public Vector2 referenceResolution = new Vector2(800, 600); public float matchWidthOrHeight, scaleFactor = 1f, dynamicPixelsPerUnit = 1f, referencePixelsPerUnit = 100f; }
    /// <summary>
    /// Adds no results, so no graphic is ever reported as hit, unlike Unity.
    /// </summary>
    public class GraphicRaycaster : BaseRaycaster { public bool ignoreReversedGraphics = true; public void Raycast(PointerEventData e, List<RaycastResult> results) { } }
    public class Mask : UIBehaviour { public bool showMaskGraphic = true; }
    public class RectMask2D : UIBehaviour { }
    public class Shadow : UIBehaviour { public Color effectColor = new Color(0, 0, 0, 0.5f); public Vector2 effectDistance = new Vector2(1, -1); public bool useGraphicAlpha = true; }
    public class Outline : Shadow { }
    public static class LayoutRebuilder
    {
        /// <summary>
        /// Both methods are empty, so layout groups and fitters never resize anything in this stub.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform r) { }
        public static void MarkLayoutForRebuild(RectTransform r) { }
    }
    /// <summary>
    /// Returns the current rect size rather than the preferred size that Unity gathers from layout
    /// elements.
    /// </summary>
    public static class LayoutUtility { public static float GetPreferredWidth(RectTransform r) => r.rect.width; public static float GetPreferredHeight(RectTransform r) => r.rect.height; }
}

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position, normal;
        public Vector4 tangent, uv0, uv1;
        public Color32 color;
        public static UIVertex simpleVert => new UIVertex { color = new Color32(255, 255, 255, 255), normal = Vector3.back };
    }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    [Serializable] public class RectOffset { public int left, right, top, bottom; public RectOffset() { } public RectOffset(int l, int r, int t, int b) { left = l; right = r; top = t; bottom = b; } public int horizontal => left + right; public int vertical => top + bottom; }
}

namespace TMPro
{
    using UnityEngine;
    using UnityEngine.UI;

    public enum TextAlignmentOptions { TopLeft = 257, Top = 258, TopRight = 260, Left = 513, Center = 514, Right = 516, BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, Justified = 520, Midline = 4610, Capline = 16898, MidlineLeft = 4609, MidlineRight = 4612, Baseline = 2050, Converted = 65535 }
    [Flags] public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512 }
    public enum TextOverflowModes { Overflow, Ellipsis, Masking, Truncate, ScrollRect, Page, Linked }
    public enum VertexSortingOrder { Normal, Reverse }
    public class TMP_FontAsset : ScriptableObject { }
    public class TMP_SpriteAsset : ScriptableObject { }
    public class TMP_TextInfo { public int characterCount, lineCount, wordCount, pageCount; public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0]; }
    public struct TMP_CharacterInfo { public char character; public int index, lineNumber; public bool isVisible; public Vector3 bottomLeft, topLeft, topRight, bottomRight; }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public TMP_FontAsset font;
        public Material fontSharedMaterial, fontMaterial;
        public float fontSize = 36f, fontSizeMin, fontSizeMax = 72f, characterSpacing, lineSpacing, wordSpacing;
        public bool enableAutoSizing, enableWordWrapping = true, richText = true, isRightToLeftText, autoSizeTextContainer;
        public FontStyles fontStyle;
        public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;
        public TextOverflowModes overflowMode;
        public Color32 faceColor = new Color32(255, 255, 255, 255), outlineColor = new Color32(0, 0, 0, 255);
        public float outlineWidth;
        public int maxVisibleCharacters = 99999, maxVisibleLines = 99999, pageToDisplay = 1;
        public Vector4 margin;
        /// <summary>A plain layout: each character half the font size wide, one line per newline.</summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                var info = new TMP_TextInfo { characterCount = text.Length, characterInfo = new TMP_CharacterInfo[text.Length] };
                float w = fontSize * 0.5f, h = fontSize * 1.2f, x = 0f;
                int line = 0;
                for (int i = 0; i < text.Length; i++)
                {
                    var bl = new Vector3(x, -h * (line + 1), 0f);
                    info.characterInfo[i] = new TMP_CharacterInfo { character = text[i], index = i, lineNumber = line, isVisible = !char.IsWhiteSpace(text[i]),
                        bottomLeft = bl, topLeft = bl + new Vector3(0, h, 0), topRight = bl + new Vector3(w, h, 0), bottomRight = bl + new Vector3(w, 0, 0) };
                    if (text[i] == '\n') { line++; x = 0f; } else x += w;
                }
                info.lineCount = line + 1;
                return info;
            }
        }
        /// <summary>
        /// Uses the same half-font-size-per-character estimate as textInfo, not font metrics. At
        /// size 36, "abc" gives 54 wide and 43.2 high.
        /// </summary>
        public float preferredWidth => text.Length * fontSize * 0.5f;
        public float preferredHeight => fontSize * 1.2f;
        public Bounds textBounds => new Bounds(Vector3.zero, new Vector3(preferredWidth, preferredHeight, 0));
        public void SetText(string t) => text = t;
        /// <summary>
        /// Replaces only a literal "{0}", formatted with the current culture. TMP's format strings,
        /// such as "{0:2}" for decimal places, are not applied.
        /// </summary>
        public void SetText(string format, float a) => text = format.Replace("{0}", a.ToString());
        public void SetText(string format, float a, float b) => text = format.Replace("{0}", a.ToString()).Replace("{1}", b.ToString());
        public void ForceMeshUpdate() { }
        public void ForceMeshUpdate(bool ignoreActive, bool forceTextReparsing = false) { }
        public Vector2 GetPreferredValues() => new Vector2(preferredWidth, preferredHeight);
        public Vector2 GetPreferredValues(string t) => new Vector2(t.Length * fontSize * 0.5f, fontSize * 1.2f);
        /// <summary>
        /// Returns the raw text with any rich-text tags still in it; TextMeshPro strips those tags.
        /// </summary>
        public string GetParsedText() => text;
    }
    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { public Renderer renderer => GetComponent<Renderer>(); public int sortingOrder; }

    public class TMP_InputField : Selectable, ISubmitHandler, IPointerClickHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public enum CharacterValidation { None, Digit, Integer, Decimal, Alphanumeric, Name, Regex, EmailAddress, CustomValidator }
        [Serializable] public class SubmitEvent : UnityEngine.Events.UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEngine.Events.UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEngine.Events.UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent(), onSubmit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SelectionEvent onSelect = new SelectionEvent(), onDeselect = new SelectionEvent();
        public TMP_Text textComponent;
        public Graphic placeholder;
        public RectTransform textViewport;
        public ContentType contentType;
        public InputType inputType;
        public LineType lineType;
        public CharacterValidation characterValidation;
        public int characterLimit, caretPosition, stringPosition, selectionAnchorPosition, selectionFocusPosition, pointSize;
        public bool readOnly, shouldHideMobileInput, shouldHideSoftKeyboard, resetOnDeActivation, richText = true, restoreOriginalTextOnEscape;
        public float caretBlinkRate = 0.85f;
        public TMP_FontAsset fontAsset;
        public bool isFocused { get; private set; }
        public bool multiLine => lineType != LineType.SingleLine;
        [SerializeField] string m_Text = "";
        public string text
        {
            get => m_Text;
            set
            {
                var v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (m_Text == v) return;
                m_Text = v;
                if (textComponent != null) textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }
        public void SetTextWithoutNotify(string v) { m_Text = v ?? ""; if (textComponent != null) textComponent.text = m_Text; }
        public void ActivateInputField() { if (!isFocused) { isFocused = true; onSelect.Invoke(m_Text); } }
        public void DeactivateInputField(bool clearSelection = false) { if (isFocused) { isFocused = false; onEndEdit.Invoke(m_Text); onDeselect.Invoke(m_Text); } }
        public void MoveTextEnd(bool shift) { caretPosition = m_Text.Length; }
        public void MoveTextStart(bool shift) { caretPosition = 0; }
        public void ForceLabelUpdate() { }
        public override void OnSelect(UnityEngine.EventSystems.BaseEventData e) => ActivateInputField();
        public override void OnDeselect(UnityEngine.EventSystems.BaseEventData e) => DeactivateInputField();
        public virtual void OnSubmit(UnityEngine.EventSystems.BaseEventData e) { onSubmit.Invoke(m_Text); DeactivateInputField(); }
        public virtual void OnPointerClick(PointerEventData e) => ActivateInputField();
    }

    public class TMP_Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable] public class OptionData { public string text; public Sprite image; public OptionData() { } public OptionData(string text) { this.text = text; } public OptionData(string text, Sprite image) { this.text = text; this.image = image; } public OptionData(Sprite image) { this.image = image; } }
        [Serializable] public class DropdownEvent : UnityEngine.Events.UnityEvent<int> { }
        public DropdownEvent onValueChanged = new DropdownEvent();
        public List<OptionData> options = new List<OptionData>();
        public TMP_Text captionText, itemText;
        public Image captionImage;
        public RectTransform template;
        public bool IsExpanded { get; private set; }
        int v;
        public int value { get => v; set => Set(value, true); }
        public void SetValueWithoutNotify(int n) => Set(n, false);
        void Set(int n, bool notify)
        {
            n = Mathf.Clamp(n, 0, Math.Max(0, options.Count - 1));
            if (v == n && options.Count > 0) { RefreshShownValue(); return; }
            v = n;
            RefreshShownValue();
            if (notify) onValueChanged.Invoke(n);
        }
        public void AddOptions(List<string> o) { options.AddRange(o.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void AddOptions(List<OptionData> o) { options.AddRange(o); RefreshShownValue(); }
        public void AddOptions(List<Sprite> o) { options.AddRange(o.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); v = 0; RefreshShownValue(); }
        public void RefreshShownValue() { if (captionText != null) captionText.text = options.Count > 0 && v < options.Count ? options[v].text : ""; }
        /// <summary>
        /// Only sets IsExpanded; no item list is created as in TextMeshPro's dropdown.
        /// </summary>
        public void Show() { IsExpanded = true; }
        public void Hide() { IsExpanded = false; }
        public virtual void OnPointerClick(PointerEventData e) => Show();
    }
}
