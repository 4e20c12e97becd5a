/*
 * Maps abstract gamepad buttons and axes to Unity Input Manager names for each controller model,
 * so callers can ask for Button.A or Axis.LeftStickX without knowing the device. The singleton is
 * created on first access and fills a static table of per-model name lists, keyed by uppercased
 * device name. Each frame, Update reads the first connected joystick's name and, when it changes,
 * swaps in the matching list. Every query indexes that list by enum value and falls back to false,
 * zero or "none" while no list matches. Update also tracks the joystick count and switches the
 * game between joystick and touch input as joysticks come and go.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Solvino {
public class InputUtil : MonoBehaviour {

    /// <summary>
    /// Values double as indexes into JoystickConfig.buttonNames, so member order here must match
    /// the order in which PopulateJoystickConfigs adds names; NumButtons is the count, not a
    /// button.
    /// </summary>
    public enum Button {
        A,
        B,
        X,
        Y,
        LeftBumper,
        RightBumper,
        Back,
        Start,
        LeftStick,
        RightStick,

        // New buttons go here
        NumButtons
    }

    /// <summary>
    /// Values index JoystickConfig.axisNames the same way, so order must match the Add calls;
    /// NumAxes is the count.
    /// </summary>
    public enum Axis {
        LeftStickX,
        LeftStickY,
        RightStickX,
        RightStickY,
        LeftTrigger,
        RightTrigger,
        Triggers,
        DPadX,
        DPadY,

        // New axes go here
        NumAxes
    }

    public enum AxisVector {
        LeftStick,
        RightStick
    }

    internal class JoystickConfig {
        internal string joystickName;
        /// <summary>
        /// The constructor argument only sets capacity: the lists start empty and are filled by Add
        /// in enum order.
        /// </summary>
        internal List<string> buttonNames = new List<string>((int)Button.NumButtons);
        internal List<string> axisNames = new List<string>((int)Axis.NumAxes);
    }

    /// <summary>
    /// Keyed by the uppercased name that Input.GetJoystickNames reports; several keys can share one
    /// config object.
    /// </summary>
    private static Dictionary<string, JoystickConfig> joystickConfigs = new Dictionary<string, JoystickConfig>();

    private static InputUtil mInstance;
    public static InputUtil instance {
        get {
            // First access reuses a GameObject named System if the scene has one, keeps it across
            // scene loads and fills the table. Dictionary.Add throws on an existing key, so
            // PopulateJoystickConfigs must run only once.
            if (mInstance == null) {
                GameObject systemGO = GameObject.Find("System");
                if (!systemGO)
                    systemGO = new GameObject("System");

                mInstance = systemGO.AddComponent<InputUtil>();
                DontDestroyOnLoad(systemGO);
                mInstance.PopulateJoystickConfigs();
            }

            return mInstance;
        }
    }

    /// <summary>
    /// Null while the first joystick's name has no entry in the table; every name lookup checks
    /// this.
    /// </summary>
    private JoystickConfig currentJoystickConfig;
    private string currentJoystickName;
    /// <summary>
    /// Count from the previous frame, so UpdateConnectedJoysticks can detect changes from none to
    /// some and from some to none.
    /// </summary>
    private int numConnectedJoysticks = 0;


    public bool AnyAxis () {
        for (int i = 0; i < (int)Axis.NumAxes; ++i) {
            // Axes without an active config read as 0, so with no config this returns false.
            if (GetAxis((Axis)i) != 0)
                return true;
        }

        return false;
    }

    public bool AnyButton () {
        // Input.anyKey also covers keyboard and mouse, not only joystick buttons.
        return Input.anyKey;
    }

    public bool GetButton (Button b) {
        string name;
        // Without an active config, the button reads as not pressed.
        if (TryGetButtonName(b ,out name))
            return Input.GetButton(name);

        return false;
    }

    public bool GetButtonDown (Button b) {
        string name;
        if (TryGetButtonName(b ,out name))
            return Input.GetButtonDown(name);

        return false;
    }

    public bool GetButtonUp (Button b) {
        string name;
        if (TryGetButtonName(b ,out name))
            return Input.GetButtonUp(name);

        return false;
    }

    public float GetAxis (Axis a) {
        string name;
        float result = 0;
        // The special case is tried first. If it does not claim the axis and a config exists, the
        // mapped axis is read; otherwise result keeps the 0 the special case wrote.
        if (!TryGetAxisSpecialCase(a ,out result) && TryGetAxisName(a ,out name))
            result = Input.GetAxis(GetAxisName(a));

        return result;
    }

    public bool TryGetAxisSpecialCase (Axis a, out float result) {
        // Claims no axis, so GetAxis always falls through to the name lookup.
        result = 0;
        return false;
    }

    public bool TryGetButtonName (Button b, out string name) {
        name = "none";
        if (currentJoystickConfig != null) {
            // Indexes by enum value; Button.NumButtons is past the end of every list, so passing
            // it throws.
            name = currentJoystickConfig.buttonNames[(int)b];
            return true;
        }

        return false;
    }

    public bool TryGetAxisName (Axis a, out string name) {
        name = "none";
        if (currentJoystickConfig != null) {
            name = currentJoystickConfig.axisNames[(int)a];
            return true;
        }

        return false;
    }

    // Returns "none" if no joystick config for current joystick
    public string GetButtonName (Button b) {
        string name;
        if (TryGetButtonName(b, out name))
            return name;

        return "none";
    }

    // Returns "none" if no joystick config for current joystick
    public string GetAxisName (Axis a) {
        string name;
        if (TryGetAxisName (a, out name))
            return name;

        return "none";
    }

    public Vector2 GetAxisVector (AxisVector a) {
        Vector2 result;
        // LeftStick yields the pair (LeftStickX, LeftStickY) and any other value yields the right
        // stick pair; for example, a right stick at 0.5 and -1 gives (0.5, -1).
        result.x = a == AxisVector.LeftStick ? GetAxis(Axis.LeftStickX) : GetAxis(Axis.RightStickX);
        result.y = a == AxisVector.LeftStick ? GetAxis(Axis.LeftStickY) : GetAxis(Axis.RightStickY);
        return result;
    }

    public string GetCurrentJoystickName () {
        string joystickName = "none";
        // Only the first reported joystick counts. Its name is uppercased to match the table keys,
        // and with no joystick the result is "none", which has no entry.
        string[] joystickNames = Input.GetJoystickNames();
        if (joystickNames.Length > 0)
            joystickName = joystickNames[0].ToUpper();

        return joystickName;
    }

    public void PopulateJoystickConfigs () {
        {
        // Each block builds one config, with buttonNames in Button order and axisNames in Axis
        // order, then registers it under one or more uppercased keys.
        JoystickConfig config = new JoystickConfig();
        config.joystickName = "Nyko Playpad Pro";

        config.buttonNames.Add("X360_AButton");
        config.buttonNames.Add("X360_BButton");
        config.buttonNames.Add("X360_YButton");
        config.buttonNames.Add("X360_LeftBumper");
        config.buttonNames.Add("X360_BackButton");
        config.buttonNames.Add("X360_StartButton");
        config.buttonNames.Add("wtf this doesn't work");
        config.buttonNames.Add("Joy11");
        config.buttonNames.Add("Joy13");
        config.buttonNames.Add("Joy14");

        config.axisNames.Add("Joy1 Axis 1");
        config.axisNames.Add("Joy1 Axis 2");
        config.axisNames.Add("Joy1 Axis 3");
        config.axisNames.Add("Joy1 Axis 4");
        config.axisNames.Add("Joy1 Axis 8");
        config.axisNames.Add("Joy1 Axis 7");
        config.axisNames.Add("see special case...");
        config.axisNames.Add("Joy1 Axis 6");
        config.axisNames.Add("Joy1 Axis 7");

        joystickConfigs.Add("NYKO PLAYPAD PRO", config);
        }

        {
        JoystickConfig config = new JoystickConfig();
        config.joystickName = "Xbox 360 Controller";

        config.buttonNames.Add("X360_AButton");
        config.buttonNames.Add("X360_BButton");
        config.buttonNames.Add("X360_XButton");
        config.buttonNames.Add("X360_YButton");
        config.buttonNames.Add("X360_LeftBumper");
        config.buttonNames.Add("X360_RightBumper");
        config.buttonNames.Add("X360_BackButton");
        config.buttonNames.Add("X360_StartButton");
        config.buttonNames.Add("X360_LeftThumbstickButton");
        config.buttonNames.Add("X360_RightThumbstickButton");

        config.axisNames.Add("Joy1 Axis 1");
        config.axisNames.Add("Joy1 Axis 2");
        config.axisNames.Add("Joy1 Axis 4");
        config.axisNames.Add("Joy1 Axis 5");
        config.axisNames.Add("Joy1 Axis 9");
        config.axisNames.Add("Joy1 Axis 10");
        config.axisNames.Add("Joy1 Axis 3");
        config.axisNames.Add("Joy1 Axis 6");
        config.axisNames.Add("Joy1 Axis 7");

        // The same config object is shared by every key below, so changing it affects all of them.
        joystickConfigs.Add("XBOX 360 WIRELESS RECEIVER", config); // windows
        joystickConfigs.Add("CONTROLLER (AFTERGLOW GAMEPAD FOR XBOX 360)", config);
        joystickConfigs.Add("CONTROLLER (XBOX 360 WIRELESS RECEIVER FOR WINDOWS)", config);
        joystickConfigs.Add("MICROSOFT X-BOX 360 PAD", config);
        joystickConfigs.Add("CONTROLLER (XBOX 360 FOR WINDOWS)", config);
        joystickConfigs.Add("CONTROLLER (XBOX360 GAMEPAD)", config); // mac
        joystickConfigs.Add("XBOX 360 FOR WINDOWS (CONTROLLER)", config);
        }
    }

    void Update () {
        // TryGetValue sets currentJoystickConfig to null on a miss, so an unknown or absent
        // controller turns off all mappings until a known one appears.
        if (currentJoystickName != GetCurrentJoystickName()) {
            currentJoystickName = GetCurrentJoystickName();
            if (joystickConfigs.TryGetValue(currentJoystickName, out currentJoystickConfig)) {
                // Yay joystick!
            }
        }

        // Runs every frame, whether or not the name changed.
        UpdateConnectedJoysticks();
    }

    void UpdateConnectedJoysticks () {
        string[] joystickNames = Input.GetJoystickNames();

        // First joystick connected
        if (joystickNames.Length > 0 && numConnectedJoysticks == 0) {
            Util.SwitchToJoystickInput();
        }
        // Last joystick disconnected
        else if (joystickNames.Length == 0 && numConnectedJoysticks > 0) {
            Util.SwitchToTouchInput();
        }

        // Stored after the checks so each switch fires once per transition; for example, counts 0,
        // 1, 1 call SwitchToJoystickInput only on the second frame.
        numConnectedJoysticks = joystickNames.Length;
    }
}
}
