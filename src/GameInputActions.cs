using System;
using UnityEngine.InputSystem;

/// <summary>
/// The project's input actions, in the form Unity generates from the .inputactions asset: one
/// "Drone" map with the gamepad's sticks, the D-pad left and the numbered buttons. Nothing is
/// active until Enable is called.
/// </summary>
public partial class @GameInputActions : IDisposable
{
    public InputActionAsset asset { get; }
    public @GameInputActions()
    {
        asset = InputActionAsset.FromJson(@"{
    ""name"": ""GameInputActions"",
    ""maps"": [
        {
            ""name"": ""Drone"",
            ""actions"": [
                { ""name"": ""LeftStick"" },
                { ""name"": ""RightStick"" },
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
                { ""name"": ""ButtonFifteen"" }
            ]
        }
    ]
}");
        // Drone
        m_Drone = asset.FindActionMap("Drone", throwIfNotFound: true);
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
    }

    public void Dispose()
    {
        UnityEngine.Object.Destroy(asset);
    }

    public void Enable()
    {
        asset.Enable();
    }

    public void Disable()
    {
        asset.Disable();
    }

    // Drone
    private readonly InputActionMap m_Drone;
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
    public struct DroneActions
    {
        private @GameInputActions m_Wrapper;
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
        public InputActionMap Get() { return m_Wrapper.m_Drone; }
        public void Enable() { Get().Enable(); }
        public void Disable() { Get().Disable(); }
        public bool enabled => Get().enabled;
        public static implicit operator InputActionMap(DroneActions set) { return set.Get(); }
    }
    public DroneActions @Drone => new DroneActions(this);
}
