/*
 * Builds one input action asset from inline JSON when constructed. The asset has a single map of
 * twenty-two actions, and each action is looked up by name once and kept in a readonly field. The
 * DroneActions struct, made fresh by the Drone property, only forwards to those fields, so every
 * copy of it reaches the same actions and the same map. Enable and Disable switch the whole asset,
 * while DroneActions.Enable and Disable switch only that map. Dispose destroys the asset the
 * constructor made.
 */
using System;
using UnityEngine.InputSystem;

/// <summary>
/// The project's input actions, in the form Unity generates from the .inputactions asset: one
/// "Drone" map with the gamepad's sticks (pass-through: each change is performed, the return to the centre too), the D-pad left, the numbered buttons and the buttons of
/// the preset, exit-menu, map-size and mission-ready jobs. Nothing is active until Enable is called.
/// </summary>
public partial class @GameInputActions : IDisposable
{
    /// <summary>
    /// Owned by this wrapper: the constructor creates it and Dispose destroys it. Callers can also
    /// reach it directly, for example to look up an action by name.
    /// </summary>
    public InputActionAsset asset { get; }
    public @GameInputActions()
    {
        // FromJson makes a new asset instance on every construction, so two GameInputActions
        // objects hold separate actions that are enabled and disabled independently of each other.
        asset = InputActionAsset.FromJson(@"{
    ""name"": ""GameInputActions"",
    ""maps"": [
        {
            ""name"": ""Drone"",
            ""actions"": [
                { ""name"": ""LeftStick"", ""type"": ""PassThrough"" },
                { ""name"": ""RightStick"", ""type"": ""PassThrough"" },
                { ""name"": ""DPadLeft"" },
                { ""name"": ""Select"" },
                { ""name"": ""ButtonFive"" },
                { ""name"": ""ButtonSeven"" },
                { ""name"": ""ButtonEight"" },
                { ""name"": ""ButtonNine"" },
                { ""name"": ""ButtonTen"" },
                { ""name"": ""ButtonEleven"" },
                { ""name"": ""ButtonTwelve"" },
                { ""name"": ""ButtonThirteen"" },
                { ""name"": ""ButtonFourteen"" },
                { ""name"": ""ButtonFifteen"" },
                { ""name"": ""ButtonOne"" },
                { ""name"": ""ButtonTwo"" },
                { ""name"": ""ButtonThree"" },
                { ""name"": ""ButtonFour"" },
                { ""name"": ""ChangePreset"" },
                { ""name"": ""TouchpadTap"" },
                { ""name"": ""MapSizeToggle"" },
                { ""name"": ""MissionReady"" }
            ]
        }
    ]
}");
        // Drone
        m_Drone = asset.FindActionMap("Drone", throwIfNotFound: true);
        // With throwIfNotFound set, an action name missing from the JSON above fails here in the
        // constructor. Without it the field would stay null and fail later, at first use. Renaming
        // an action therefore means changing both the JSON and this lookup.
        m_Drone_LeftStick = m_Drone.FindAction("LeftStick", throwIfNotFound: true);
        m_Drone_RightStick = m_Drone.FindAction("RightStick", throwIfNotFound: true);
        m_Drone_DPadLeft = m_Drone.FindAction("DPadLeft", throwIfNotFound: true);
        m_Drone_Select = m_Drone.FindAction("Select", throwIfNotFound: true);
        m_Drone_ButtonFive = m_Drone.FindAction("ButtonFive", throwIfNotFound: true);
        m_Drone_ButtonSeven = m_Drone.FindAction("ButtonSeven", throwIfNotFound: true);
        m_Drone_ButtonEight = m_Drone.FindAction("ButtonEight", throwIfNotFound: true);
        m_Drone_ButtonNine = m_Drone.FindAction("ButtonNine", throwIfNotFound: true);
        m_Drone_ButtonTen = m_Drone.FindAction("ButtonTen", throwIfNotFound: true);
        m_Drone_ButtonEleven = m_Drone.FindAction("ButtonEleven", throwIfNotFound: true);
        m_Drone_ButtonTwelve = m_Drone.FindAction("ButtonTwelve", throwIfNotFound: true);
        m_Drone_ButtonThirteen = m_Drone.FindAction("ButtonThirteen", throwIfNotFound: true);
        m_Drone_ButtonFourteen = m_Drone.FindAction("ButtonFourteen", throwIfNotFound: true);
        m_Drone_ButtonFifteen = m_Drone.FindAction("ButtonFifteen", throwIfNotFound: true);
        m_Drone_ButtonOne = m_Drone.FindAction("ButtonOne", throwIfNotFound: true);
        m_Drone_ButtonTwo = m_Drone.FindAction("ButtonTwo", throwIfNotFound: true);
        m_Drone_ButtonThree = m_Drone.FindAction("ButtonThree", throwIfNotFound: true);
        m_Drone_ButtonFour = m_Drone.FindAction("ButtonFour", throwIfNotFound: true);
        m_Drone_ChangePreset = m_Drone.FindAction("ChangePreset", throwIfNotFound: true);
        m_Drone_TouchpadTap = m_Drone.FindAction("TouchpadTap", throwIfNotFound: true);
        m_Drone_MapSizeToggle = m_Drone.FindAction("MapSizeToggle", throwIfNotFound: true);
        m_Drone_MissionReady = m_Drone.FindAction("MissionReady", throwIfNotFound: true);
    }

    /// <summary>
    /// Object.Destroy takes the asset away at the end of the current frame, not at once, and like
    /// other Unity object calls it belongs on the main thread. The wrapper is not meant to be used
    /// after this.
    /// </summary>
    public void Dispose()
    {
        UnityEngine.Object.Destroy(asset);
    }

    /// <summary>
    /// Enables every map in the asset, and here that is only Drone. The actions give values and
    /// raise callbacks only between this call and Disable.
    /// </summary>
    public void Enable()
    {
        asset.Enable();
    }

    /// <summary>
    /// Turns off every action of the asset at once, including any that were enabled through the
    /// Drone view.
    /// </summary>
    public void Disable()
    {
        asset.Disable();
    }

    // Drone
    private readonly InputActionMap m_Drone;
    /// <summary>
    /// Each field is set once in the constructor and never reassigned; the DroneActions properties
    /// read them through the wrapper reference.
    /// </summary>
    private readonly InputAction m_Drone_LeftStick;
    private readonly InputAction m_Drone_RightStick;
    private readonly InputAction m_Drone_DPadLeft;
    private readonly InputAction m_Drone_Select;
    private readonly InputAction m_Drone_ButtonFive;
    private readonly InputAction m_Drone_ButtonSeven;
    private readonly InputAction m_Drone_ButtonEight;
    private readonly InputAction m_Drone_ButtonNine;
    private readonly InputAction m_Drone_ButtonTen;
    private readonly InputAction m_Drone_ButtonEleven;
    private readonly InputAction m_Drone_ButtonTwelve;
    private readonly InputAction m_Drone_ButtonThirteen;
    private readonly InputAction m_Drone_ButtonFourteen;
    private readonly InputAction m_Drone_ButtonFifteen;
    private readonly InputAction m_Drone_ButtonOne;
    private readonly InputAction m_Drone_ButtonTwo;
    private readonly InputAction m_Drone_ButtonThree;
    private readonly InputAction m_Drone_ButtonFour;
    private readonly InputAction m_Drone_ChangePreset;
    private readonly InputAction m_Drone_TouchpadTap;
    private readonly InputAction m_Drone_MapSizeToggle;
    private readonly InputAction m_Drone_MissionReady;
    /// <summary>
    /// A view that holds nothing but the wrapper reference and no state of its own. Making a new
    /// one on every read of Drone costs no lookups, and all copies act on the same map.
    /// </summary>
    public struct DroneActions
    {
        private @GameInputActions m_Wrapper;
        /// <summary>
        /// A default(DroneActions) has a null wrapper, so every member of it throws
        /// NullReferenceException. Get one through the Drone property instead.
        /// </summary>
        public DroneActions(@GameInputActions wrapper) { m_Wrapper = wrapper; }
        public InputAction @LeftStick => m_Wrapper.m_Drone_LeftStick;
        public InputAction @RightStick => m_Wrapper.m_Drone_RightStick;
        public InputAction @DPadLeft => m_Wrapper.m_Drone_DPadLeft;
        public InputAction @Select => m_Wrapper.m_Drone_Select;
        public InputAction @ButtonFive => m_Wrapper.m_Drone_ButtonFive;
        public InputAction @ButtonSeven => m_Wrapper.m_Drone_ButtonSeven;
        public InputAction @ButtonEight => m_Wrapper.m_Drone_ButtonEight;
        public InputAction @ButtonNine => m_Wrapper.m_Drone_ButtonNine;
        public InputAction @ButtonTen => m_Wrapper.m_Drone_ButtonTen;
        public InputAction @ButtonEleven => m_Wrapper.m_Drone_ButtonEleven;
        public InputAction @ButtonTwelve => m_Wrapper.m_Drone_ButtonTwelve;
        public InputAction @ButtonThirteen => m_Wrapper.m_Drone_ButtonThirteen;
        public InputAction @ButtonFourteen => m_Wrapper.m_Drone_ButtonFourteen;
        public InputAction @ButtonFifteen => m_Wrapper.m_Drone_ButtonFifteen;
        public InputAction @ButtonOne => m_Wrapper.m_Drone_ButtonOne;
        public InputAction @ButtonTwo => m_Wrapper.m_Drone_ButtonTwo;
        public InputAction @ButtonThree => m_Wrapper.m_Drone_ButtonThree;
        public InputAction @ButtonFour => m_Wrapper.m_Drone_ButtonFour;
        public InputAction @ChangePreset => m_Wrapper.m_Drone_ChangePreset;
        public InputAction @TouchpadTap => m_Wrapper.m_Drone_TouchpadTap;
        public InputAction @MapSizeToggle => m_Wrapper.m_Drone_MapSizeToggle;
        public InputAction @MissionReady => m_Wrapper.m_Drone_MissionReady;
        /// <summary>
        /// The single way to reach the map: Enable, Disable, enabled and the implicit conversion
        /// below all go through it.
        /// </summary>
        public InputActionMap Get() { return m_Wrapper.m_Drone; }
        /// <summary>
        /// Enables only the Drone map. Since it is the asset's only map, this has the same effect
        /// as the wrapper's Enable.
        /// </summary>
        public void Enable() { Get().Enable(); }
        public void Disable() { Get().Disable(); }
        /// <summary>
        /// True only while the map is enabled. Disabling either the map or the whole asset makes it
        /// false.
        /// </summary>
        public bool enabled => Get().enabled;
        /// <summary>
        /// Lets a DroneActions be passed wherever an InputActionMap is expected, giving the same
        /// map that Get returns.
        /// </summary>
        public static implicit operator InputActionMap(DroneActions set) { return set.Get(); }
    }
    /// <summary>
    /// A new struct is made on each read. This is cheap, because it only copies the reference to
    /// this wrapper.
    /// </summary>
    public DroneActions @Drone => new DroneActions(this);
}
