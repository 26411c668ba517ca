using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework.Input;
using Resources;
using Scenery;

namespace Simulation2
{
    internal class JoystickInput
    {
        public const int ActionCount = 15;
        public const int AxisActionCount = 3;
        public const float AxisRange = 32768f;

        public bool isConnected;
        public string captureText;

        internal string settingsPath = Path.Combine(AppContext.BaseDirectory, StringTable.SettingsFilePath());
        private readonly SimulationContext context;
        private readonly int[] buttonBindings = new int[ActionCount];
        private readonly int[] axisBindings = new int[AxisActionCount];
        private bool[] buttons = new bool[0];
        private bool[] previousButtons = new bool[0];
        private int[] axes = new int[0];
        private int deviceIndex = -1;
        private string deviceName;
        private bool bindingsLoaded;
        private int captureStep = -1;
        private bool active;
        private int[] captureBaseline;

        public JoystickInput(SimulationContext context)
        {
            this.context = context;
            ResetBindings();
        }

        public void Connect(string name)
        {
            isConnected = false;
            deviceIndex = -1;
            if (!Joystick.IsSupported)
                return;
            int fallback = -1;
            for (int i = 0; i <= Math.Max(Joystick.LastConnectedIndex, 3); i++)
            {
                JoystickCapabilities capabilities = Joystick.GetCapabilities(i);
                if (!capabilities.IsConnected)
                    continue;
                if (fallback < 0)
                    fallback = i;
                if (!string.IsNullOrEmpty(name) && capabilities.DisplayName == name)
                {
                    deviceIndex = i;
                    break;
                }
            }
            if (deviceIndex < 0)
                deviceIndex = fallback;
            if (deviceIndex < 0)
                return;
            deviceName = Joystick.GetCapabilities(deviceIndex).DisplayName;
            isConnected = true;
            LoadBindings();
        }

        public bool HasBindings()
        {
            return bindingsLoaded;
        }

        public void OpenControlPanel()
        {
            captureStep = 0;
            captureBaseline = null;
            ShowStep();
        }

        public void UpdateButtons(bool driving)
        {
            if (deviceIndex < 0)
                return;
            JoystickState state = Joystick.GetState(deviceIndex);
            if (!state.IsConnected)
            {
                isConnected = false;
                return;
            }
            bool[] pressed = new bool[state.Buttons.Length];
            for (int i = 0; i < pressed.Length; i++)
                pressed[i] = state.Buttons[i] == ButtonState.Pressed;
            ApplyState(state.Axes, pressed, driving);
        }

        internal void ApplyState(int[] axisValues, bool[] buttonValues, bool driving)
        {
            axes = axisValues ?? new int[0];
            buttons = buttonValues ?? new bool[0];
            if (previousButtons.Length != buttons.Length)
                previousButtons = new bool[buttons.Length];
            active = driving && captureStep < 0;
            int step = captureStep;
            if (captureStep >= 0)
                Capture();
            if (captureStep != step)
                ShowStep();
        }

        public void SavePreviousState()
        {
            if (previousButtons.Length != buttons.Length)
                previousButtons = new bool[buttons.Length];
            Array.Copy(buttons, previousButtons, buttons.Length);
        }

        public bool IsPressed(int action, bool once)
        {
            if (!active || action < 0 || action >= ActionCount)
                return false;
            int button = buttonBindings[action];
            if (button < 0 || button >= buttons.Length)
                return false;
            if (once)
                return buttons[button] && !previousButtons[button];
            return buttons[button];
        }

        public float GetLookAxis()
        {
            return ReadAxis(0);
        }

        public float GetPowerAxis()
        {
            return ReadAxis(1);
        }

        public float GetBrakeAxis()
        {
            return ReadAxis(2);
        }

        private float ReadAxis(int axisAction)
        {
            if (!active)
                return 0f;
            int axis = axisBindings[axisAction];
            if (axis < 0 || axis >= axes.Length)
                return 0f;
            return axes[axis];
        }

        private void Capture()
        {
            while (captureStep < ActionCount && captureStep >= buttons.Length)
                buttonBindings[captureStep++] = -1;
            if (captureStep < ActionCount)
            {
                for (int i = 0; i < buttons.Length; i++)
                {
                    if (buttons[i] && !previousButtons[i])
                    {
                        for (int a = 0; a < captureStep; a++)
                            if (buttonBindings[a] == i)
                                return;
                        buttonBindings[captureStep++] = i;
                        return;
                    }
                }
                return;
            }
            if (captureBaseline == null || captureBaseline.Length != axes.Length)
            {
                captureBaseline = (int[])axes.Clone();
                return;
            }
            int step = captureStep - ActionCount;
            int strongest = -1;
            for (int i = 0; i < axes.Length; i++)
            {
                if (step == 1 && i == axisBindings[0])
                    continue;
                if (Math.Abs(axes[i]) > AxisRange / 2f && Math.Abs(axes[i] - captureBaseline[i]) > AxisRange / 2f && (strongest < 0 || Math.Abs(axes[i]) > Math.Abs(axes[strongest])))
                    strongest = i;
            }
            if (strongest < 0)
                return;
            axisBindings[step] = strongest;
            captureBaseline = (int[])axes.Clone();
            captureStep++;
            if (captureStep >= ActionCount + AxisActionCount)
            {
                captureStep = -1;
                bindingsLoaded = true;
                SaveBindings();
            }
        }

        private void ShowStep()
        {
            captureText = captureStep < 0 ? StringTable.Text48() : context.GameWorld.Translate(StringTable.JoystickStepKey() + captureStep);
        }

        private void ResetBindings()
        {
            for (int i = 0; i < ActionCount; i++)
                buttonBindings[i] = i;
            axisBindings[0] = 0;
            axisBindings[1] = 1;
            axisBindings[2] = 1;
        }

        private void LoadBindings()
        {
            ResetBindings();
            bindingsLoaded = false;
            Dictionary<string, string> settings = ReadSettings();
            string value;
            if (settings.TryGetValue(StringTable.JoystickNameKey(), out value) && deviceName != null && value != deviceName)
                return;
            if (settings.TryGetValue(StringTable.JoystickButtonsKey(), out value) && ParseList(value, buttonBindings))
                bindingsLoaded = true;
            if (settings.TryGetValue(StringTable.JoystickAxesKey(), out value))
                ParseList(value, axisBindings);
        }

        private void SaveBindings()
        {
            Dictionary<string, string> settings = ReadSettings();
            settings[StringTable.JoystickNameKey()] = deviceName ?? StringTable.Text48();
            settings[StringTable.JoystickButtonsKey()] = JoinList(buttonBindings);
            settings[StringTable.JoystickAxesKey()] = JoinList(axisBindings);
            List<string> lines = new List<string>();
            HashSet<string> written = new HashSet<string>();
            string path = settingsPath;
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
                {
                    int separator = line.IndexOf('=');
                    string key = separator > 0 ? line.Substring(0, separator).Trim() : null;
                    if (key != null && settings.ContainsKey(key))
                    {
                        if (written.Add(key))
                            lines.Add(key + '=' + settings[key]);
                    }
                    else
                        lines.Add(line);
                }
            }
            foreach (KeyValuePair<string, string> pair in settings)
                if (written.Add(pair.Key))
                    lines.Add(pair.Key + '=' + pair.Value);
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            File.WriteAllLines(path, lines, Encoding.UTF8);
        }

        private Dictionary<string, string> ReadSettings()
        {
            Dictionary<string, string> settings = new Dictionary<string, string>(StringComparer.Ordinal);
            string path = settingsPath;
            if (!File.Exists(path))
                return settings;
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                int separator = line.IndexOf('=');
                if (separator > 0)
                    settings[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
            }
            return settings;
        }

        private static bool ParseList(string value, int[] target)
        {
            string[] parts = value.Split(',');
            if (parts.Length != target.Length)
                return false;
            int[] parsed = new int[target.Length];
            for (int i = 0; i < parts.Length; i++)
                if (!int.TryParse(parts[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed[i]))
                    return false;
            Array.Copy(parsed, target, target.Length);
            return true;
        }

        private static string JoinList(int[] values)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < values.Length; i++)
            {
                if (i > 0)
                    builder.Append(',');
                builder.Append(values[i].ToString(CultureInfo.InvariantCulture));
            }
            return builder.ToString();
        }
    }
}
