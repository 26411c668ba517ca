using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Scenery;
using Simulation2;
using Xunit;

namespace JalnoNex.Tests
{
    [Collection("cwd")]
    public class JoystickInputTests
    {
        private static bool[] Pressed(int count, int button)
        {
            var buttons = new bool[count];
            if (button >= 0)
                buttons[button] = true;
            return buttons;
        }

        private static void Capture(JoystickInput joystick)
        {
            joystick.OpenControlPanel();
            for (int action = 0; action < JoystickInput.ActionCount; action++)
            {
                foreach (int button in new[] { 15 - action, -1, 15 - action })
                {
                    joystick.ApplyState(new int[3], Pressed(16, button), true);
                    joystick.SavePreviousState();
                }
            }
            Assert.False(joystick.HasBindings());
            foreach (int[] axes in new[] { new[] { 0, 0, 0 }, new[] { 0, 0, -32768 }, new[] { 0, 0, -32768 }, new[] { 32767, 0, 32767 }, new[] { -32768, 0, 32767 } })
                joystick.ApplyState(axes, Pressed(16, -1), true);
            Assert.True(joystick.HasBindings());
        }

        private static JoystickInput Loaded(string path)
        {
            var joystick = new JoystickInput(null);
            if (path != null)
                joystick.settingsPath = path;
            typeof(JoystickInput).GetMethod("LoadBindings", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(joystick, null);
            return joystick;
        }

        [Fact]
        public void PressOnceFiresOnTheEdgeAndHeldWhileDownOnlyWhenDriving()
        {
            var joystick = new JoystickInput(null);
            joystick.ApplyState(new int[0], Pressed(16, 3), true);
            Assert.True(joystick.IsPressed(3, true));
            Assert.True(joystick.IsPressed(3, false));
            Assert.False(joystick.IsPressed(2, false));
            joystick.SavePreviousState();
            joystick.ApplyState(new int[0], Pressed(16, 3), true);
            Assert.False(joystick.IsPressed(3, true));
            Assert.True(joystick.IsPressed(3, false));
            joystick.ApplyState(new[] { 0, -16000 }, Pressed(16, 3), false);
            Assert.False(joystick.IsPressed(3, false));
            Assert.Equal(0f, joystick.GetPowerAxis());
        }

        [Fact]
        public void CapturedBindingsAreSavedAndParsedBack()
        {
            string folder = Path.Combine(Path.GetTempPath(), "jn_joy_" + Guid.NewGuid().ToString("N"));
            string path = Path.Combine(folder, "settings.ini");
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllLines(path, new[] { "resolution=1280x720", "joystick_buttons=1,2" });
                Capture(new JoystickInput(new SimulationContext(1.6f, 2000f)) { settingsPath = path });

                string[] lines = File.ReadAllLines(path);
                Assert.Equal("resolution=1280x720", lines[0]);
                Assert.Equal("joystick_buttons=15,14,13,12,11,10,9,8,7,6,5,4,3,2,1", lines[1]);
                Assert.Contains("joystick_axes=2,0,0", lines);

                JoystickInput loaded = Loaded(path);
                Assert.True(loaded.HasBindings());
                loaded.ApplyState(new[] { 1000, 2000, -3000 }, Pressed(16, 15), true);
                Assert.True(loaded.IsPressed(0, true));
                Assert.False(loaded.IsPressed(15, true));
                Assert.Equal(-3000f, loaded.GetLookAxis());
                Assert.Equal(1000f, loaded.GetPowerAxis());
                Assert.Equal(1000f, loaded.GetBrakeAxis());
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ADeviceWithFewerButtonsFinishesWithEachStepShown()
        {
            string path = Path.Combine(Path.GetTempPath(), "jn_joy_" + Guid.NewGuid().ToString("N") + ".ini");
            try
            {
                var context = new SimulationContext(1.6f, 2000f);
                context.GameWorld.Initialize(null, null);
                var joystick = new JoystickInput(context) { settingsPath = path };
                joystick.OpenControlPanel();
                Assert.Equal("Ovladač 1/18: stiskněte tlačítko pro levý blinkr", joystick.captureText);
                for (int button = 3; button >= 0; button--)
                    joystick.ApplyState(new int[3], Pressed(4, button), true);
                Assert.Equal("Ovladač 5/18: stiskněte tlačítko pro akci 5 (zatím bez funkce)", joystick.captureText);
                joystick.ApplyState(new int[3], Pressed(4, -1), true);
                Assert.Equal("Ovladač 16/18: pohněte osou řízení", joystick.captureText);
                foreach (int[] axes in new[] { new[] { 32767, 0, 0 }, new[] { 32767, -32768, 0 }, new[] { 32767, -32768, 32767 } })
                    joystick.ApplyState(axes, Pressed(4, -1), true);
                Assert.Equal("", joystick.captureText);
                Assert.True(joystick.HasBindings());
                Assert.Contains("joystick_buttons=3,2,1,0,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1", File.ReadAllLines(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void MalformedSavedBindingsLeaveTheDefaults()
        {
            string path = Path.Combine(Path.GetTempPath(), "jn_joy_" + Guid.NewGuid().ToString("N") + ".ini");
            try
            {
                File.WriteAllLines(path, new[] { "joystick_buttons=0,1,x,3,4,5,6,7,8,9,10,11,12,13,14", "joystick_axes=1,2" });
                JoystickInput joystick = Loaded(path);
                Assert.False(joystick.HasBindings());
                joystick.ApplyState(new[] { 5, 7 }, Pressed(16, 2), true);
                Assert.True(joystick.IsPressed(2, false));
                Assert.Equal(5f, joystick.GetLookAxis());
                Assert.Equal(7f, joystick.GetPowerAxis());
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
