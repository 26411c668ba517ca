/*
 * Runs one vehicle's driving simulation in the game scene. HandleInput is the per-frame step. It
 * compares the current keyboard with keyboardState saved at the end of the previous call to detect
 * key edges. It moves the control lever brakeLevel (positive is power up to 50, negative is
 * braking down to -100), the doors and the stop brake, and integrates nearestDistance, which is
 * used throughout as the vehicle's speed. It then advances the front landmark along the track with
 * MoveAlongTrack and Configure, and rebuilds every bogie and body transform in PlaceVehicle. Work
 * gated by second != frameCounter runs once per whole second. Reset then mirrors this state onto
 * actorManager.MeshStates and draws.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Simulation
{
#pragma warning disable 108 // Suppresses the warnings about missing keyword 'new' 
    internal partial class GameScene : Simulation2.IGameScreen
    {
        //Funkce
        public void Reset()
        {
            // Each mesh state's Frame code picks which simulation value it shows: Blend carries a
            // continuous value, Loop an on/off flag. Frame codes with no matching case keep
            // whatever values they already had.
            for (int i = 0; i < actorManager.MeshStates.Length; i++)
            {
                switch (actorManager.MeshStates[i].Frame)
                {
                    case 0:
                        {
                            // The raw lever value goes straight in, so Blend ranges from -100
                            // (full braking) to 50 (full power).
                            actorManager.MeshStates[i].Blend = brakeLevel;
                            break;
                        }
                    case 1:
                        {
                            // The reverser is 0, 1 or 2, so Blend takes one of those three values.
                            actorManager.MeshStates[i].Blend = reverserPosition;
                            break;
                        }
                    case 2:
                        {
                            actorManager.MeshStates[i].Blend = mainSwitchPosition;
                            break;
                        }
                    case 3:
                        {
                            // The `? !false : !true` form just yields the condition itself.
                            // forwardSpeed works as a blink timer in HandleInput: it falls from 3
                            // to -3 at 7.5 per unit of delta and then jumps back to 3. That makes
                            // Loop true for 0.4 and false for 0.4 of each 0.8 cycle.
                            actorManager.MeshStates[i].Loop = accelerating && forwardSpeed > 0f ? !false : !true;
                            break;
                        }
                    case 4:
                        {
                            // Blinks with the same forwardSpeed phase as the case above, but
                            // follows decelerating.
                            actorManager.MeshStates[i].Loop = decelerating && forwardSpeed > 0f;
                            break;
                        }
                    case 7:
                        {
                            actorManager.MeshStates[i].Loop = false;
                            break;
                        }
                    case 8:
                        {
                            // Shares its condition with the next case, so these two frame codes
                            // always switch together.
                            actorManager.MeshStates[i].Loop = flagZ || flagY;
                            break;
                        }
                    case 9:
                        {
                            actorManager.MeshStates[i].Loop = flagZ || flagY;
                            break;
                        }
                    case 10:
                        {
                            // On while a stop has been requested (set by UpdateDoorStates), but
                            // suppressed whenever flagY is set.
                            actorManager.MeshStates[i].Loop = stopRequested && !flagY;
                            break;
                        }
                    case 11:
                        {
                            actorManager.MeshStates[i].Loop = flagN || flagF ? !false : !true;
                            break;
                        }
                    case 12:
                        {
                            actorManager.MeshStates[i].Loop = allowInput ? !false : !true;
                            break;
                        }
                    case 13:
                        {
                            actorManager.MeshStates[i].Blend = mainSwitchPosition;
                            break;
                        }
                    case 14:
                        {
                            actorManager.MeshStates[i].Blend = mainSwitchPosition;
                            break;
                        }
                    case 15:
                        {
                            // rangeA is written unchanged; its range depends on where rangeA is
                            // assigned.
                            actorManager.MeshStates[i].Blend = rangeA;
                            break;
                        }
                    case 16:
                        {
                            actorManager.MeshStates[i].Blend = mainSwitchPosition;
                            break;
                        }
                    case 17:
                        {
                            actorManager.MeshStates[i].Blend = mainSwitchPosition;
                            break;
                        }
                    case 18:
                        {
                            // Blinks like the accelerating case: on only during the positive half
                            // of the forwardSpeed cycle while the dynamic brake is engaged.
                            actorManager.MeshStates[i].Loop = dynamicBrakeOn && forwardSpeed > 0f;
                            break;
                        }
                    case 19:
                        {
                            actorManager.MeshStates[i].Loop = cabLightOn ? !false : !true;
                            break;
                        }
                    case 20:
                        {
                            // Needs the main switch on and either flag set; with
                            // mainSwitchPosition 0 it stays off whatever the flags hold.
                            actorManager.MeshStates[i].Loop = mainSwitchPosition > 0 && (flagZ || flagY) ? !false : !true;
                            break;
                        }
                    case 21:
                        {
                            actorManager.MeshStates[i].Loop = false;
                            break;
                        }
                    case 22:
                        {
                            actorManager.MeshStates[i].Loop = mainSwitchPosition > 0 ? !false : !true;
                            break;
                        }
                    case 23:
                        {
                            // Blend and Loop move together, so the mesh is either fully blended
                            // and on, or zero and off.
                            actorManager.MeshStates[i].Blend = isBoosting ? 1f : 0f;
                            actorManager.MeshStates[i].Loop = isBoosting;
                            break;
                        }
                    case 25:
                        {
                            actorManager.MeshStates[i].Loop = mainSwitchPosition > 0 ? !false : !true;
                            break;
                        }
                    case 26:
                        {
                            // doorState 2 is the release-all state that the V key sets when the
                            // vehicle is nearly stopped.
                            actorManager.MeshStates[i].Loop = doorState == 2 ? !false : !true;
                            break;
                        }
                    case 27:
                        {
                            // doorState 1 means doors are moving or individually opened;
                            // HandleInput drops it back to 0 once no door is open or moving.
                            actorManager.MeshStates[i].Loop = doorState == 1 ? !false : !true;
                            break;
                        }
                    case 28:
                        {
                            actorManager.MeshStates[i].Blend = mainSwitchPosition;
                            break;
                        }
                    case 29:
                        {
                            // Together with the next three cases, this splits reverser and power
                            // into four lamps. Example: reverser 1 with the switch on turns on
                            // this frame's negation partner 31 and the "not 2" case 30, while 29
                            // and 32 stay off.
                            actorManager.MeshStates[i].Loop = reverserPosition != 1 && mainSwitchPosition > 0 ? !false : !true;
                            break;
                        }
                    case 30:
                        {
                            actorManager.MeshStates[i].Loop = reverserPosition != 2 && mainSwitchPosition > 0 ? !false : !true;
                            break;
                        }
                    case 31:
                        {
                            actorManager.MeshStates[i].Loop = reverserPosition == 1 && mainSwitchPosition > 0 ? !false : !true;
                            break;
                        }
                    case 32:
                        {
                            actorManager.MeshStates[i].Loop = reverserPosition == 2 && mainSwitchPosition > 0 ? !false : !true;
                            break;
                        }
                    case 33:
                        {
                            actorManager.MeshStates[i].Blend = reverserPosition;
                            break;
                        }
                    case 35:
                        {
                            actorManager.MeshStates[i].Loop = dynamicBrakeOn;
                            break;
                        }
                    case 36:
                        {
                            actorManager.MeshStates[i].Loop = !(flagZ || flagY);
                            break;
                        }
                    case 37:
                        {
                            actorManager.MeshStates[i].Loop = isMuted;
                            break;
                        }
                    case 39:
                        {
                            // brakePressure is computed in HandleInput and is 0 to 100; holding
                            // the stop brake alone gives 60.
                            actorManager.MeshStates[i].Blend = brakePressure;
                            break;
                        }
                    case 43:
                        {
                            // Same result as the next case; both are on whenever the main switch
                            // is in position 1 or 2.
                            actorManager.MeshStates[i].Loop = !(mainSwitchPosition == 0);
                            break;
                        }
                    case 44:
                        {
                            actorManager.MeshStates[i].Loop = mainSwitchPosition != 0 ? !false : !true;
                            break;
                        }
                    case 45:
                        {
                            // Exact float equality, so only a powerLimit assigned exactly 680
                            // lights this.
                            actorManager.MeshStates[i].Loop = powerLimit == 680f ? !false : !true;
                            break;
                        }
                    case 46:
                        {
                            actorManager.MeshStates[i].Loop = isShielded ? !false : !true;
                            break;
                        }
                    case 49:
                        {
                            // Absolute tilt is scaled so that 50 maps to full blend. Example: a
                            // smoothed tilt of -25 gives |−25| / 50 = 0.5; a tilt of 80 clamps to
                            // 1.
                            actorManager.MeshStates[i].Blend = MathHelper.Clamp(Math.Abs(config.smoothedTilt) / 50f, 0f, 1f);
                            break;
                        }
                    case 54:
                        {
                            actorManager.MeshStates[i].Loop = stopRequested;
                            break;
                        }
                    case 56:
                        {
                            // doorState 0, 1 or 2 is passed straight through as the blend.
                            actorManager.MeshStates[i].Blend = doorState;
                            break;
                        }
                    case 57:
                        {
                            actorManager.MeshStates[i].Blend = mainSwitchPosition > 0 ? 1f : 0f;
                            break;
                        }
                    case 58:
                        {
                            actorManager.MeshStates[i].Loop = false;
                            break;
                        }
                }
                //Znělka
                if (actorManager.MeshStates[i].Frame == 5)
                {
                    // Checked after the switch, so this overrides anything the switch might have
                    // set for frame 5.
                    actorManager.MeshStates[i].Loop = pantographs.Any(mesh => mesh.IsStatic) ? !false : !true;
                }
                //Cvak
                else if (actorManager.MeshStates[i].Frame == 6)
                {
                    // IsActive is set in HandleInput while a pantograph is still moving toward its
                    // raised or lowered limit, so this is on only during travel.
                    actorManager.MeshStates[i].Loop = pantographs.Any(mesh => mesh.IsActive) ? !false : !true;
                }
                //Tón mena FH
                else if (actorManager.MeshStates[i].Frame == 7)
                {
                    //Hlídač
                }
                //Nouze
                else if (actorManager.MeshStates[i].Frame == 24)
                {
                    // Dynamic brake wins and gives 0. Otherwise accelerating gives 1, then
                    // decelerating gives -1, and neither gives 0.
                    actorManager.MeshStates[i].Blend = dynamicBrakeOn ? 0f : accelerating ? 1f : decelerating ? -1f : 0f;
                }
                //Brzdič
                else if (actorManager.MeshStates[i].Frame == 34)
                {
                    // Loop repeats the frame-10 condition. Blend picks 0 for emergency braking, 2
                    // when flagY is set and the brake was released by the V key, and 1 otherwise.
                    actorManager.MeshStates[i].Loop = stopRequested && !flagY ? !false : !true;
                    actorManager.MeshStates[i].Blend = emergencyBrake ? 0f : flagY && brakeReleased ? 2f : 1f;
                }
                //Tón netón
                else if (actorManager.MeshStates[i].Frame == 38)
                {
                    //Hlídač
                }
                //Návěst volna
                else if (actorManager.MeshStates[i].Frame == 47)
                {
                    // This branch only ever sets Loop to true; nothing in this method turns it
                    // back off for frame 47.
                    if (isShielded && pantographs[0].IsStatic)
                        actorManager.MeshStates[i].Loop = true;
                }
                //Návěst výstraha
                else if (actorManager.MeshStates[i].Frame == 48)
                {
                    // Reads the second pantograph, so it needs at least two entries, which the
                    // Count check ensures before the index is used.
                    if (isShielded && pantographs.Count > 1)
                        if (pantographs[1].IsStatic)
                            actorManager.MeshStates[i].Loop = true;
                }
            }

            // Stays 1 when no signal section is active (activeSignalIndex is -1 or lower).
            float glassMultiply = 1f;

            //Simulace
            if (activeSignalIndex > -1) glassMultiply = distanceScaler.SampleSection(carriages[0].Transform.Translation, activeSignalIndex);
            // The mesh pass also gets the mouse position, the current speed, a power-on flag and
            // the raw main switch position, all from the lead carriage's transform.
            actorManager.DrawMeshes(carriages[0].Transform, new Vector2(mouseState.X, mouseState.Y), nearestDistance, mainSwitchPosition > 0 ? !false : !true, mainSwitchPosition, glassMultiply);
            // Linked parts are drawn between the mesh pass and the model pass, both of which use
            // the same lead-carriage transform and glass factor.
            DrawLinkedParts();
            actorManager.DrawModel(carriages[0].Transform, glassMultiply);
        }
        /// <summary>
        /// Moves the front landmark to a track position, given as a node index and a 0..1 progress
        /// along that node. The move is refused without force when the new point lies more than
        /// 4000 units from the old one. After the move, the landmark's rear point (Pivot) is walked
        /// back until it lies Size.X * 2 units from the front point (Extent).
        /// </summary>
        public void Configure(int node, float offset, bool force = false) //Přesun systému
        {
            Simulation2.ParticleEmitter emitter = landmarks[0];
            // The old position is rebuilt from the landmark's stored node and progress, not read
            // from Extent, so the distance check compares like with like.
            Vector3 previousPosition = distanceScaler.GetNodePosition(emitter.Capacity, emitter.Spread);
            positionF = distanceScaler.GetNodePosition(node, offset);
            if (Vector3.Distance(positionF, previousPosition) > 4000f && !force)
            {
                return;
            }
            // Capacity/Spread hold the front node and progress; Emitted/Gravity hold the rear
            // point's node and progress and start at the front before the walk.
            emitter.Extent = positionF;
            emitter.Capacity = node;
            emitter.Spread = offset;
            emitter.Emitted = emitter.Capacity;
            emitter.Gravity = emitter.Spread;
            float height = distanceScaler.GetHeight(emitter.Capacity);
            // Alpha and Brightness hold the progress fraction equal to 1/1.4 units on a node of
            // this length. Contrast and Saturation hold that node length. Example: a node 20 units
            // long gives a step of 1/28 ≈ 0.0357 of the node, about 0.714 units.
            emitter.Alpha = 1f / height / 1.4f;
            emitter.Contrast = height;
            emitter.Brightness = emitter.Alpha;
            emitter.Saturation = emitter.Contrast;
            // travelled is the straight-line gap between Extent and Pivot, recomputed after every
            // step. Example: Size.X of 5 stops the walk once the gap reaches 10 units.
            for (float travelled = 0f; travelled < emitter.Size.X * 2f; travelled = Vector3.Distance(emitter.Extent, emitter.Pivot))
            {
                // Each step moves the rear point back by Brightness, a fraction of its current
                // node.
                emitter.Gravity -= 1f * emitter.Brightness;
                if (emitter.Gravity < 0f)
                {
                    // Crossing below zero moves the rear point onto the previous node near its far
                    // end. The returned info supplies that node's index [0] and length [1], from
                    // which the step size is recomputed. cornerAngle keeps [2] of the last node
                    // crossed.
                    emitter.Gravity += 1f;
                    float[] info = distanceScaler.GetNodeInfo(emitter.Emitted, true, false);
                    emitter.Emitted = (ushort)info[0];
                    emitter.Brightness = 1f / info[1] / 1.4f;
                    emitter.Saturation = info[1];
                    cornerAngle = info[2];
                }
                emitter.Pivot = distanceScaler.GetNodePosition(emitter.Emitted, emitter.Gravity);
            }
            // The walked landmark is stored back as entry 0 so later readers see the new front and
            // rear points.
            landmarks[0] = emitter;
            if (force)
            {
                // Only forced placement reports progress, silences one named sound with its pitch
                // set to -0.2, and registers a spawner at the new position.
                feed.SetProgress(1);
                soundsByName[Resources.StringTable.ahC()].Pitch = -0.2f;
                soundsByName[Resources.StringTable.ahC()].Volume = 0f;
                Console.WriteLine(driverId);
                distanceScaler.AddSpawner(lineId, fontPath, positionF, node, driverId);
            }
        }
        public Vector3 GetPosition() //Získat souřadnici hlavního pojezdu
        {
            // PlaceVehicle writes the lead body's world position into MinBounds.
            return carriages[0].MinBounds;
        }
        public float GetHeading() //Získat natočení vozu první posuvné soupravy
        {
            // Reads the last landmark, whose Normal.Y PlaceVehicle sets to the bearing from its
            // rear point to its front point.
            return landmarks[(landmarks.Count - 1)].Normal.Y;
        }
        public Vector3[] GetPoints() //Získat kusy paprsku ze značek
        {
            return cornerPoints;
        }
        public void Stop2()
        {
            //Prázdný
        }
        /// <summary>
        /// Must run once per frame before Reset. Edge detection depends on keyboardState,
        /// mouseState and frameCounter being overwritten at the very end of this method.
        /// </summary>
        public void HandleInput(GameTime gameTime, KeyboardState keyboard, MouseState mouse, float delta)
        {
            // Whole seconds of game time; compared with frameCounter to gate work that should
            // happen once per second.
            int second = (int)gameTime.TotalGameTime.TotalSeconds;
            elapsedSeconds = delta;
            elapsedTime += delta;
            if (keyboard.IsKeyDown(Keys.LeftControl))
            {
                // Main switch steps through 0, 1, 2 on the Q press edge and back down on A, both
                // only while LeftControl is held. Going up from 0 also starts a session labelled
                // with the driver name and the clock's date.
                if (keyboard.IsKeyDown(Keys.Q) && keyboardState.IsKeyUp(Keys.Q) && mainSwitchPosition < 2)
                {
                    if (mainSwitchPosition == 0) cameraController.StartSession(true, feed.GetDriverName() + Resources.StringTable.rO() + environment.Clock.VratitDatum(Resources.StringTable.aIa()), lineId, fontPath, driverId);
                    mainSwitchPosition++;
                    soundsByName[Resources.StringTable.agK()].Play();
                }
                else if (keyboard.IsKeyDown(Keys.A) && keyboardState.IsKeyUp(Keys.A) && mainSwitchPosition > 0)
                {
                    mainSwitchPosition--;
                    soundsByName[Resources.StringTable.agK()].Play();
                }
            }
            else if (nearestDistance < 5f && brakeLevel <= 0f)
            {
                // Reverser changes use the release edge and are allowed only below 5 speed with no
                // power applied. E moves 2 to 0 and anything else to 1; W moves 1 to 0 and
                // anything else to 2. Example: from 1, W gives 0 and a second W gives 2. Any
                // change also zeroes the speed.
                if (keyboard.IsKeyUp(Keys.E) && keyboardState.IsKeyDown(Keys.E) && reverserPosition != 1)
                {
                    reverserPosition = (ushort)(reverserPosition == 2 ? 0 : 1);
                    nearestDistance = 0f;
                    soundsByName[Resources.StringTable.agK()].Play();
                }
                else if (keyboard.IsKeyUp(Keys.W) && keyboardState.IsKeyDown(Keys.W) && reverserPosition != 2)
                {
                    reverserPosition = (ushort)(reverserPosition == 1 ? 0 : 2);
                    nearestDistance = 0f;
                    soundsByName[Resources.StringTable.agK()].Play();
                }
            }
            if (keyboard.IsKeyUp(Keys.F3) && keyboardState.IsKeyDown(Keys.F3))
            {
                cameraController.isRunning = !cameraController.isRunning;
                cameraController.isLowered = false;
            }
            // Keeps last frame's lever value so UpdateSound can be given this frame's change.
            lateralOffset = brakeLevel;
            if (scoreKeeper.isConnected)
            {
                float power = scoreKeeper.GetPowerAxis();
                float brake = scoreKeeper.GetBrakeAxis();
                // Joystick axes map to the lever range: a positive brake axis gives down to -100
                // at full range, and a negative power axis gives up to 50. Example: a brake axis
                // at half range gives -50.
                if (brake > 0f) brakeLevel = -100f / Simulation2.JoystickInput.AxisRange * brake;
                else if (power < 0f) brakeLevel = Math.Abs(50f / Simulation2.JoystickInput.AxisRange * power);
                else brakeLevel = 0f;
            }
            else if (!keyboard.IsKeyDown(Keys.LeftControl))
            {
                // Up arrow first cancels any braking. In ControlMode 0 it needs Q to raise or A to
                // lower power; in other modes it raises at 60 per unit of delta. Example: delta
                // 0.1 adds 6, clamped to 0..50.
                if (keyboard.IsKeyDown(Keys.Up))
                {
                    if (brakeLevel < 0f) brakeLevel = 0f;
                    if (feed.ControlMode == 0)
                    {
                        if (keyboard.IsKeyDown(Keys.Q)) brakeLevel += 60f * delta;
                        else if (keyboard.IsKeyDown(Keys.A)) brakeLevel -= 60f * delta;
                    }
                    else brakeLevel += 60f * delta;
                    brakeLevel = MathHelper.Clamp(brakeLevel, 0f, 50f);
                }
                else if (keyboard.IsKeyDown(Keys.Down))
                {
                    // Down arrow first cancels any power. In ControlMode 0, Q brakes harder with
                    // an initial jump to -2 from exactly zero, and A eases off. Other modes brake
                    // at 60 per unit of delta. The result is clamped to -100..0.
                    if (brakeLevel > 0f) brakeLevel = 0f;
                    if (feed.ControlMode == 0)
                    {
                        if (keyboard.IsKeyDown(Keys.Q))
                        {
                            if (brakeLevel == 0f) brakeLevel = -2f;
                            brakeLevel -= 60f * delta;
                        }
                        else if (keyboard.IsKeyDown(Keys.A)) brakeLevel += 60f * delta;
                    }
                    else brakeLevel -= 60f * delta;
                    brakeLevel = MathHelper.Clamp(brakeLevel, -100f, 0f);
                }
                else if (brakeLevel > 0f) brakeLevel = Math.Max(brakeLevel - 200f * delta, 0f);
                else if (brakeLevel < 0f) brakeLevel = Math.Min(brakeLevel + 200f * delta, 0f);
            }
            UpdateSound(brakeLevel - lateralOffset);
            // The bottom 5 of the lever range counts as emergency braking.
            emergencyBrake = brakeLevel <= -95f;
            // Braking shows its magnitude capped at 100. Without braking, the stop brake alone
            // shows 60, else 0. The ushort cast drops any fraction, so -42.7 gives 42.
            brakePressure = (ushort)(brakeLevel < 0f ? Math.Min(-brakeLevel, 100f) : (stopBrakeOn ? 60f : 0f));
            if ((keyboard.IsKeyUp(Keys.Space) && keyboardState.IsKeyDown(Keys.Space)) || (scoreKeeper.isConnected && scoreKeeper.IsPressed(6, true)))
            {
                // A press engages the stop brake, but releasing it by hand is allowed only while
                // doorState is 0.
                if (!stopBrakeOn) stopBrakeOn = true;
                else if (doorState == 0) stopBrakeOn = false;
                soundsByName[Resources.StringTable.agK()].Play();
            }
            // The stop brake engages on its own when heavy braking (below -35) happens under 11
            // speed. It releases when power exceeds 5, doorState is 0 and no door still has a
            // positive MaxSpeed.
            if (nearestDistance < 11f && brakeLevel < -35f) stopBrakeOn = true;
            else if (stopBrakeOn && brakeLevel > 5f && doorState == 0 && !doors.Any(door => door.MaxSpeed > 0f)) stopBrakeOn = false;
            if ((keyboard.IsKeyUp(Keys.V) && keyboardState.IsKeyDown(Keys.V)) || (scoreKeeper.isConnected && scoreKeeper.IsPressed(9, true)))
            {
                // Leaving release-all state (2) commands every door shut by clearing IsVisible;
                // SetSpeed then animates them closed. Entering state 2 needs speed under 11 and
                // the main switch on, and also sets the stop brake.
                if (doorState == 2)
                {
                    doorState = 1;
                    brakeReleased = false;
                    for (int i = 0; i < doors.Count; i++) doors[i].IsVisible = false;
                }
                else if (nearestDistance < 11f && mainSwitchPosition > 0)
                {
                    doorState = 2;
                    brakeReleased = true;
                    stopBrakeOn = true;
                }
                soundsByName[Resources.StringTable.agK()].Play();
            }
            // N selects doors whose MeshIndex is 1 and M selects all others. If both are pressed,
            // frontDoor is true and only MeshIndex 1 doors are affected.
            bool frontDoor = (keyboard.IsKeyUp(Keys.N) && keyboardState.IsKeyDown(Keys.N)) || (scoreKeeper.isConnected && scoreKeeper.IsPressed(10, true));
            bool otherDoors = (keyboard.IsKeyUp(Keys.M) && keyboardState.IsKeyDown(Keys.M)) || (scoreKeeper.isConnected && scoreKeeper.IsPressed(11, true));
            if ((frontDoor || otherDoors) && mainSwitchPosition > 0)
            {
                // open is true only when no unhidden door in the chosen group is currently open,
                // so each press toggles the whole group.
                bool open = !doors.Any(door => !door.IsHidden && (door.MeshIndex == 1) == frontDoor && door.IsVisible);
                // Closing is allowed at any speed; opening needs speed under 11.
                if (!open || nearestDistance < 11f)
                {
                    for (int i = 0; i < doors.Count; i++)
                    {
                        if (!doors[i].IsHidden && (doors[i].MeshIndex == 1) == frontDoor) doors[i].IsVisible = open;
                    }
                    if (open)
                    {
                        stopBrakeOn = true;
                        if (doorState == 0) doorState = 1;
                    }
                }
                soundsByName[Resources.StringTable.agK()].Play();
            }
            // Keeps doorState 0 and 1 in step with door motion; state 2 is left alone here and
            // changes only through the V key.
            bool doorsMoving = doors.Any(door => door.IsVisible || door.MaxSpeed > 0f);
            if (doorState == 1 && !doorsMoving) doorState = 0;
            else if (doorState == 0 && doorsMoving) doorState = 1;
            environment.Camera.pohledNaPraveZrcatkoZapnutAutomaticky = doorState == 2;
            // X together with Y or Z toggles the dynamic brake once, when the combination is first
            // formed. forwardSpeed is reset to 3 so its blink phase starts in the on half.
            if (keyboard.IsKeyDown(Keys.X) && (keyboard.IsKeyDown(Keys.Y) || keyboard.IsKeyDown(Keys.Z)))
            {
                if (keyboardState.IsKeyUp(Keys.X) || (keyboardState.IsKeyUp(Keys.Y) && keyboardState.IsKeyUp(Keys.Z)))
                {
                    dynamicBrakeOn = !dynamicBrakeOn;
                    forwardSpeed = 3f;
                    soundsByName[Resources.StringTable.agK()].Play();
                }
            }
            else if (keyboard.IsKeyUp(Keys.X) && keyboardState.IsKeyDown(Keys.X) && keyboardState.IsKeyUp(Keys.Y) && keyboardState.IsKeyUp(Keys.Z))
            {
                // X released alone and Y or Z released alone each call UpdateIndicators with
                // different second and first arguments, keeping any side that is already at 2.
                UpdateIndicators((ushort)(accelerating ? 2 : 1), (ushort)(decelerating ? 2 : 0));
            }
            else if (((keyboard.IsKeyUp(Keys.Y) && keyboardState.IsKeyDown(Keys.Y)) || (keyboard.IsKeyUp(Keys.Z) && keyboardState.IsKeyDown(Keys.Z))) && keyboardState.IsKeyUp(Keys.X))
            {
                UpdateIndicators((ushort)(accelerating ? 2 : 0), (ushort)(decelerating ? 2 : 1));
            }
            if (accelerating || decelerating || dynamicBrakeOn)
            {
                // Drives the blink timer used by several mesh states: 3 down to -3, then back to
                // 3.
                forwardSpeed -= 7.5f * delta;
                if (forwardSpeed < -3f) forwardSpeed = 3f;
            }
            Simulation2.ParticleEmitter front = landmarks[0];
            // Reverser 2 runs the vehicle backwards, so both the movement and the grade sign are
            // flipped.
            float direction = reverserPosition == 2 ? -1f : 1f;
            float grade = -distanceScaler.ComputeGradientFactor(front.Extent, front.Pivot) * direction;
            // adhesionLimit caps both traction and ordinary braking once ratioA is positive.
            float adhesionLimit = ratioA * 9.81f * Simulation2.SimConstants.InchesPerMeter;
            float traction = 0f;
            // Example: phaseA 30000 with 50 passengers gives 30000 + 4000 = 34000.
            float mass = phaseA + passengerCount * 80f;
            // With no pantographs the vehicle counts as always powered; otherwise at least one
            // must be fully raised (Width 1).
            bool pantographUp = pantographs.Count == 0 || pantographs.Any(pantograph => pantograph.Width >= 1f);
            // Traction needs positive lever, main switch at 2, a reverser direction, doorState 0,
            // the stop brake off and a raised pantograph. A positive currentIndex also acts as a
            // speed limit above which power cuts out.
            if (brakeLevel > 0f && mainSwitchPosition == 2 && reverserPosition != 0 && doorState == 0 && !stopBrakeOn && pantographUp && (currentIndex <= 0 || nearestDistance < currentIndex))
            {
                // Scales linearly with the lever, so full power (50) gives timerA *
                // InchesPerMeter.
                traction = timerA * Simulation2.SimConstants.InchesPerMeter * brakeLevel / 50f;
                // Passenger load dilutes traction. Example: phaseA 30000 and mass 34000 multiply
                // it by about 0.88.
                if (phaseA > 0) traction = traction * phaseA / mass;
                // Caps traction by timerB * 1000 / mass divided by the speed in units of
                // InchesPerMeter, so the cap halves each time speed doubles. It applies only above
                // one InchesPerMeter of speed, which keeps the divisor away from zero.
                if (timerB > 0f && phaseA > 0 && nearestDistance > Simulation2.SimConstants.InchesPerMeter) traction = Math.Min(traction, timerB * 1000f / mass / (nearestDistance / Simulation2.SimConstants.InchesPerMeter) * Simulation2.SimConstants.InchesPerMeter);
                if (ratioA > 0f) traction = Math.Min(traction, adhesionLimit);
            }
            float deceleration = 0f;
            // Braking is split at lever -55: the first 55 give up to 1.5 * InchesPerMeter, and
            // -55..-100 add up to another 1.5. Example: -80 gives 1.5 + 25/45 * 1.5 ≈ 2.33 times
            // InchesPerMeter.
            if (brakeLevel < 0f) deceleration += Math.Min(-brakeLevel, 55f) / 55f * 1.5f * Simulation2.SimConstants.InchesPerMeter;
            if (brakeLevel < -55f) deceleration += (-brakeLevel - 55f) / 45f * 1.5f * Simulation2.SimConstants.InchesPerMeter;
            if (stopBrakeOn) deceleration += 1.5f * Simulation2.SimConstants.InchesPerMeter;
            // The adhesion cap is skipped below -55, so deep braking can exceed it.
            if (ratioA > 0f && brakeLevel >= -55f) deceleration = Math.Min(deceleration, adhesionLimit);
            deceleration += gravity;
            // Grade is treated as degrees; the sine of it times gravity accelerates the vehicle
            // downhill and slows it uphill.
            nearestDistance += (traction - (float)Math.Sin(MathHelper.ToRadians(grade)) * 9.81f * Simulation2.SimConstants.InchesPerMeter) * delta;
            // Braking can only bring the speed to zero, never reverse it; the next line also stops
            // the grade from producing negative speed.
            if (nearestDistance > 0f) nearestDistance = Math.Max(nearestDistance - deceleration * delta, 0f);
            if (nearestDistance < 0f) nearestDistance = 0f;
            // In release-all door state, any crawl under 5 is held at zero.
            if (doorState == 2 && nearestDistance < 5f) nearestDistance = 0f;
            if (nearestDistance > 0f)
            {
                int node = front.Capacity;
                float progress = front.Spread;
                // The front landmark is moved by this frame's travel and then repositioned through
                // Configure without force, so a jump over 4000 units would be ignored.
                MoveAlongTrack(ref node, ref progress, nearestDistance * delta * direction);
                if (node != front.Capacity) distanceScaler.ResolveRoute(node);
                Configure(node, progress);
                accumulatedDistance += nearestDistance * delta;
                // timeScale is turned back by the travelled arc over Size.Y in degrees and wrapped
                // to 0..360. Example: 1 unit over Size.Y 0.5 is 2 rad, about 114.6°.
                if (front.Size.Y > 0f) timeScale = Simulation2.GeometryUtil.NormalizeAngle360(timeScale - MathHelper.ToDegrees(nearestDistance * delta * direction / front.Size.Y));
            }
            for (int i = 0; i < pantographs.Count; i++)
            {
                Simulation2.MeshInstance pantograph = pantographs[i];
                // Each pantograph moves at its Height per unit of delta, or 1 if Height is not
                // positive. Example: Height 0.5 and delta 0.1 move it 0.05, so full travel takes
                // 20 frames.
                float raise = (pantograph.Height > 0f ? pantograph.Height : 1f) * delta;
                pantograph.IsActive = mainSwitchPosition == 2 ? pantograph.Width < 1f : pantograph.Width > 0f;
                if (mainSwitchPosition == 2) pantograph.Width = Math.Min(pantograph.Width + raise, 1f);
                else pantograph.Width = Math.Max(pantograph.Width - raise, 0f);
            }
            // Bogies and bodies must be rebuilt after the front has moved and before anything
            // reads carriage positions.
            PlaceVehicle();
            distanceScaler.RegisterVehicle(landmarks[0].Capacity, landmarks[landmarks.Count - 1].Emitted, landmarks[landmarks.Count - 1].Gravity, landmarks[0].Spread, nearestDistance, false, delayMinutes, positionF, lineId, fontPath, arrivals.FirstOrDefault()?.CreatedAt ?? environment.Clock.cas, arrivals.Select(arrival => arrival.CreatedAt).ToArray(), currentStopIndex, false, landmarks[0].Extent, landmarks[landmarks.Count - 1].Pivot);
            // The previous targetA is fed back in, so the search continues from the last found
            // node.
            targetA = distanceScaler.FindNearbyTrackNode(positionF, lineId, fontPath, targetA);
            distanceScaler.ActivateVehicle();
            // The signal check only counts once per second. Overspeed fines are tiered: under 10
            // excess gives 600, under 20 gives 1000, under 40 gives 2500, else 10000. Example: an
            // excess of 15 deducts 1000 from score.
            if (indexer.TryActivateSignal(new BoundingSphere(positionF, 50f), second != frameCounter, out short excess) == 1 && excess > 0)
            {
                int fine = excess < 10 ? 600 : excess < 20 ? 1000 : excess < 40 ? 2500 : 10000;
                config.PlayNotice(2, 20, string.Format(environment.GameWorld.Translate(Resources.StringTable.LookupString3457()), fine, excess));
                score -= fine;
            }
            if (nearestDistance == 0f) environment.Camera.NastavitVraceniKameryDoDefaultu(true);
            else if (nearestDistance > 220f) environment.Camera.NastavitVraceniKameryDoDefaultu(false);
            // Picks one of six sound bands from speed as a share of currentIndex. Example:
            // currentIndex 60 and speed 25 give 25 * 6 / 60 = 2.5, truncated to 2, plus 1, so band
            // 3.
            int band = currentIndex > 0 ? MathHelper.Clamp((int)(nearestDistance * 6f / currentIndex) + 1, 1, 6) : 1;
            string mode = traction > 0f ? Resources.StringTable.mQ() : brakeLevel < 0f ? Resources.StringTable.Text187() : Resources.StringTable.Text181();
            string[] modes = new string[] { Resources.StringTable.mQ(), Resources.StringTable.Text187(), Resources.StringTable.Text181() };
            // There is one motor sound per band and mode (18 in all). Only the one matching the
            // current band and mode plays while moving; all others are stopped, and all stop at
            // standstill.
            for (int i = 1; i < 7; i++)
            {
                foreach (string variant in modes)
                {
                    SoundEffectInstance motor = soundsByName[Resources.StringTable.aKy() + i + variant];
                    if (nearestDistance > 0f && i == band && variant == mode)
                    {
                        if (motor.State != SoundState.Playing) motor.Play();
                    }
                    else if (motor.State == SoundState.Playing) motor.Stop();
                }
            }
            // A negative targetD disables this. While H is held, 0 plays the first sound and moves
            // to 1. When that sound ends, the second plays and state 2 keeps replaying it. On
            // release, both stop, a closing sound plays and the state returns to 0.
            if (targetD >= 0)
            {
                if (keyboard.IsKeyDown(Keys.H) || (scoreKeeper.isConnected && scoreKeeper.IsPressed(14, false)))
                {
                    if (targetD == 0)
                    {
                        soundsByName[Resources.StringTable.aKZ()].Play();
                        targetD = 1;
                    }
                    else if (targetD == 1 && soundsByName[Resources.StringTable.aKZ()].State == SoundState.Stopped)
                    {
                        soundsByName[Resources.StringTable.aKz()].Play();
                        targetD = 2;
                    }
                    else if (targetD == 2 && soundsByName[Resources.StringTable.aKz()].State == SoundState.Stopped) soundsByName[Resources.StringTable.aKz()].Play();
                }
                else if (targetD > 0)
                {
                    soundsByName[Resources.StringTable.aKZ()].Stop();
                    soundsByName[Resources.StringTable.aKz()].Stop();
                    soundsByName[Resources.StringTable.akA()].Play();
                    targetD = 0;
                }
            }
            SetSpeed(delta);
            SetVolume(delta);
            AnimateSigns(delta);
            // Stop handling runs only while stops remain, for a line other than the one
            // string-table entry, and while environment.IsDirty is not set by Initialize.
            if (arrivals.Count > currentStopIndex && lineId != Resources.StringTable.Text404() && !environment.IsDirty)
            {
                if (keyboard.IsKeyDown(Keys.LeftShift) || keyboard.IsKeyDown(Keys.RightShift))
                {
                    // Shift+C asks the camera controller to jump to the next stop, never past the
                    // last.
                    if (keyboard.IsKeyUp(Keys.C) && keyboardState.IsKeyDown(Keys.C) && currentStopIndex < arrivals.Count - 1)
                    {
                        cameraController.HandleCommand(Resources.StringTable.sC(), currentStopIndex + 1);
                        soundsByName[Resources.StringTable.agK()].Play();
                    }
                }
                else if ((keyboard.IsKeyUp(Keys.C) && keyboardState.IsKeyDown(Keys.C)) || (scoreKeeper.isConnected && scoreKeeper.IsPressed(8, true)))
                {
                    announcer.Trigger(currentStopIndex);
                    soundsByName[Resources.StringTable.agK()].Play();
                }
                // closestStopDistance keeps the nearest approach so far; 0 means not yet set.
                Vector3 stopPosition = indexer.GetStationPosition(currentStopId, 2, false);
                distanceToStop = Vector3.Distance(positionF, stopPosition);
                if (distanceToStop < closestStopDistance || closestStopDistance == 0f) closestStopDistance = distanceToStop;
                // A stop is served once the vehicle stands within 2000 units with doorState not 0.
                if (!crossingAllowed && distanceToStop < 2000f && nearestDistance == 0f && doorState != 0)
                {
                    crossingAllowed = true;
                    AssignRoutes(false);
                    cameraController.HandleStopEvent(true, stopPosition);
                }
                // The stop is left either by moving off with doors closed after serving it, or by
                // passing it unserved. Example of passing: closest approach 300 and current
                // distance above 1300 counts as passed.
                if ((crossingAllowed && doorState == 0 && nearestDistance > 0f) || (!crossingAllowed && distanceToStop - 1000f > closestStopDistance && closestStopDistance < 2000f))
                {
                    BoardPedestrians(true);
                    if (doors.Any(door => !door.IsHidden)) AssignRoutes(true, true);
                    crossingAllowed = false;
                    closestStopDistance = 0f;
                    stopRequested = false;
                    // The final stop is never advanced past; its state is cleared but
                    // currentStopIndex stays.
                    if (currentStopIndex < arrivals.Count - 1)
                    {
                        currentStopIndex++;
                        currentStopId = arrivals[currentStopIndex].Version;
                        isRequestStop = indexer.IsRecordEnabled(currentStopId);
                        stopHeading = indexer.GetRecordLevel(currentStopId);
                        Refresh();
                        if (doors.Any(door => !door.IsHidden)) AssignRoutes(true);
                        announcer.SetTarget(currentStopIndex, false);
                        cameraController.HandleStopEvent(false, indexer.GetStationPosition(currentStopId, 0, false));
                    }
                }
                // Runs every frame; its last argument is true only while the final stop is being
                // served.
                announcer.Update(currentStopIndex, positionF, cameraController.trainDeparted, delta, nearestDistance, crossingAllowed, doorState != 0, passengerCount, 0, crossingAllowed && currentStopIndex == arrivals.Count - 1);
                if (second != frameCounter)
                {
                    // Delay in seconds against the current stop's scheduled time, shown as clock
                    // text in the header once per second.
                    int delaySeconds = environment.Clock.VratitRozdilSekund(arrivals[currentStopIndex].CreatedAt);
                    string delayText = Simulation2.GeometryUtil.FormatSecondsAsClock(delaySeconds);
                    config.headerText = indexer.GetRecordLabel(currentStopId, 2) + Resources.StringTable.LookupString1236() + delayText + Resources.StringTable.Text142();
                    cameraController.UpdateSpeed(delayText, delaySeconds, nearestDistance);
                }
            }
            if (second != frameCounter)
            {
                // Door request states and the scan for track objects ahead run once per second.
                // Kinds 1, 3, 6 and 999 each show their own popup, and any other kind replaces it
                // with the Text48 entry.
                UpdateDoorStates(arrivals.Count > currentStopIndex);
                ushort[] objectAhead = distanceScaler.ScanObjectsAhead(landmarks[0].Capacity, landmarks[0].Spread, reverserPosition == 2, nearestDistance);
                objectAheadKind = objectAhead[0];
                objectAheadIndex = objectAhead[1];
                if (objectAheadKind == 1) config.ShowPopup(environment.GameWorld.Translate(Resources.StringTable.GatePromptTitle()), environment.GameWorld.Translate(Resources.StringTable.LookupString3497()), 0);
                else if (objectAheadKind == 3) config.ShowPopup(environment.GameWorld.Translate(Resources.StringTable.WashPromptTitle()), environment.GameWorld.Translate(Resources.StringTable.WashPromptText()), 0);
                else if (objectAheadKind == 6) config.ShowPopup(environment.GameWorld.Translate(Resources.StringTable.CabChangePromptTitle()), environment.GameWorld.Translate(Resources.StringTable.CabChangePromptText()), 0);
                else if (objectAheadKind == 999) config.ShowPopup(environment.GameWorld.Translate(Resources.StringTable.LookupString3504()), environment.GameWorld.Translate(Resources.StringTable.LookupString3505()), 4);
                else config.ShowPopup(Resources.StringTable.Text48(), Resources.StringTable.Text48(), 0);
            }
            // Enter accepts only kinds 1, 3 and 6. A return value of 10 from ActivateTrackObject
            // keeps the index and rebuilds the path. Resetting the kind means a second Enter does
            // nothing until the next scan.
            if (keyboard.IsKeyUp(Keys.Enter) && keyboardState.IsKeyDown(Keys.Enter) && (objectAheadKind == 1 || objectAheadKind == 3 || objectAheadKind == 6))
            {
                config.ShowPopup(Resources.StringTable.Text48(), Resources.StringTable.Text48(), 0);
                if (distanceScaler.ActivateTrackObject(objectAheadIndex) == 10)
                {
                    cabChangeObjectIndex = objectAheadIndex;
                    RebuildPath();
                }
                objectAheadKind = 0;
            }
            config.steerAngle = brakeLevel;
            // Speed converted to km/h and truncated, so 49.9 displays as 49.
            config.speedLabel = Convert.ToString(Math.Truncate(nearestDistance / Simulation2.SimConstants.SpeedUnitsPerKmh));
            SendDisplayData();
            cameraController.Update(mouse, second, delta, positionF, headPosition.Y);
            // These three assignments must stay last, since every edge test above compares against
            // them.
            frameCounter = second;
            keyboardState = keyboard;
            mouseState = mouse;
        }
        /// <summary>
        /// Walks a signed distance along the track, changing node and the 0..1 progress. Node
        /// lengths below 1 count as 1, so the division never sees zero.
        /// </summary>
        private void MoveAlongTrack(ref int node, ref float progress, float distance)
        {
            while (distance != 0f)
            {
                float length = Math.Max(distanceScaler.GetHeight(node), 1f);
                float step = distance / length;
                // Overrunning the end uses up the rest of this node and continues from the start
                // of the next node. Example: length 20, progress 0.9 and distance 5 give a step of
                // 0.25; 2 units finish the node and 3 carry over.
                if (progress + step > 1f)
                {
                    distance -= (1f - progress) * length;
                    node = (int)distanceScaler.GetNodeInfo(node, false)[0];
                    progress = 0f;
                }
                else if (progress + step < 0f)
                {
                    distance += progress * length;
                    node = (int)distanceScaler.GetNodeInfo(node, true)[0];
                    progress = 1f;
                }
                else
                {
                    progress += step;
                    distance = 0f;
                }
            }
        }
        /// <summary>
        /// Places the landmarks first, then each carriage body from them, then the door offsets;
        /// Configure must already have placed landmark 0.
        /// </summary>
        private void PlaceVehicle()
        {
            for (int i = 0; i < landmarks.Count; i++)
            {
                Simulation2.ParticleEmitter bogie = landmarks[i];
                // Each landmark after the first trails the one ahead by |Lifetime| along the
                // track. Its rear point sits Size.X * 2 further back, so spacing follows curves
                // rather than straight lines.
                if (i > 0)
                {
                    Simulation2.ParticleEmitter ahead = landmarks[i - 1];
                    int node = ahead.Capacity;
                    float progress = ahead.Spread;
                    MoveAlongTrack(ref node, ref progress, -Math.Abs(bogie.Lifetime));
                    bogie.Capacity = node;
                    bogie.Spread = progress;
                    bogie.Extent = distanceScaler.GetNodePosition(node, progress);
                    MoveAlongTrack(ref node, ref progress, -bogie.Size.X * 2f);
                    bogie.Emitted = node;
                    bogie.Gravity = progress;
                    bogie.Pivot = distanceScaler.GetNodePosition(node, progress);
                }
                // Origin is the midpoint of front and rear points. The bearing is updated only
                // when they differ, otherwise the previous Normal.Y is kept.
                bogie.Origin = (bogie.Extent + bogie.Pivot) / 2f;
                if (bogie.Extent != bogie.Pivot) bogie.Normal.Y = Simulation2.GeometryUtil.ComputeBearing(bogie.Pivot, bogie.Extent);
            }
            for (int c = 0; c < carriages.Count; c++)
            {
                Simulation2.ModelDefinition body = carriages[c];
                // A body is carried by the first and last landmarks sharing its Id. If none match,
                // the nearest landmarks on either side by Index are used, falling back to the two
                // ends of the list.
                Simulation2.ParticleEmitter first = landmarks.FirstOrDefault(bogie => bogie.Index == body.Id);
                Simulation2.ParticleEmitter last = landmarks.LastOrDefault(bogie => bogie.Index == body.Id);
                if (first == null)
                {
                    first = landmarks.LastOrDefault(bogie => bogie.Index < body.Id) ?? landmarks[0];
                    last = landmarks.FirstOrDefault(bogie => bogie.Index > body.Id) ?? landmarks[landmarks.Count - 1];
                }
                // A body on a single landmark uses that landmark's own front and rear points;
                // otherwise it spans the midpoints of its first and last landmarks.
                Vector3 frontSupport = first == last ? first.Extent : first.Origin;
                Vector3 rearSupport = first == last ? first.Pivot : last.Origin;
                Vector3 rotation = new Vector3(distanceScaler.ComputeGradientFactor(frontSupport, rearSupport), frontSupport != rearSupport ? Simulation2.GeometryUtil.ComputeBearing(rearSupport, frontSupport) : first.Normal.Y, first.Normal.Z);
                // The body is shifted back along its heading by Weight, and its height is the
                // average of both supports.
                Vector3 position = Simulation2.GeometryUtil.MoveAlongHeading((frontSupport + rearSupport) / 2f, rotation.Y, -body.Weight);
                position.Y = (frontSupport.Y + rearSupport.Y) / 2f;
                body.MinBounds = position;
                body.MaxBounds = rotation;
                // MinBounds keeps the position and MaxBounds the rotation in degrees (X grade, Y
                // bearing, Z from the first landmark). The transform applies X, negated Z and Y
                // rotation, then the translation, in XNA's row-vector order.
                body.Transform = Simulation2.GeometryUtil.RotationXDegrees(rotation.X) * Simulation2.GeometryUtil.RotationZDegrees(-rotation.Z) * Simulation2.GeometryUtil.RotationYDegrees(rotation.Y) * Matrix.CreateTranslation(position);
            }
            // headPosition holds the lead body's rotation, so headPosition.Y is its bearing.
            headPosition = carriages[0].MaxBounds;
            for (int i = 0; i < doors.Count; i++)
            {
                // Elevation indexes the carriage each door belongs to, and its local Position is
                // carried into world space.
                doors[i].Offset = Vector3.Transform(doors[i].Position, carriages[doors[i].Elevation].Transform);
            }
        }
        public float GetElapsed() //Získat mezivzdálenost od předchozího uzlu do aktuální trati
        {
            // Returns the same value HandleInput integrates as the vehicle's speed.
            return nearestDistance;
        }
        /// <summary>
        /// Sets each door's HUD code: 2 when open or enabled, 3 when a stop is requested for it,
        /// and 1 otherwise. Code 3 is never overwritten by 1, so a request persists until the door
        /// opens.
        /// </summary>
        public void UpdateDoorStates(bool addInterval)
        {
            float interval = 0f;
            if (addInterval)
            {
                if (arrivals.Count() > 0)
                {
                    distanceToStop = Vector3.Distance(positionF, indexer.GetStationPosition(arrivals[currentStopIndex].Version, 2, false));
                    // The random chance depends on distance to the current stop, less a margin of
                    // 100.
                    interval = distanceToStop - 100f;
                }
            }
            for (int i = 0; i < doors.Count(); i++)
            {
                if (doors[i].IsEnabled || doors[i].IsVisible)
                {
                    config.layerCodes[i] = 2;
                }
                else if (doors[i].IsAnimated && addInterval && (random.Next(0, (int)Math.Truncate(interval / 400f)) == 1 || distanceToStop < 5000f))
                {
                    stopRequested = true;
                    config.layerCodes[i] = 3;
                }
                else if (config.layerCodes[i] != 3)
                {
                    config.layerCodes[i] = 1;
                }
            }
        }
        /// <summary>
        /// Consumes cameraController.statusMessage once, resetting it before acting. The message is
        /// split on '/' with the command in field 0 and arguments after.
        /// </summary>
        public void Initialize() //HUD
        {
            string message = cameraController.statusMessage;
            if (message != Resources.StringTable.Text48())
            {
                cameraController.statusMessage = Resources.StringTable.Text48();
                string[] s2 = message.Split(new char[] { '/' });
                //Zahájit jízdu
                if (s2[0] == Resources.StringTable.Text404())
                {
                    // IsDirty suspends stop handling in HandleInput while the line is switched.
                    // The old line, tag and times are held only while ClearArrivals, FormatText
                    // and Refresh run, and are then blanked.
                    environment.IsDirty = true;
                    customSignTexts = false;
                    configPath = lineId;
                    lastTag = fontPath;
                    arrivalTime = arrivals.FirstOrDefault()?.CreatedAt ?? environment.Clock.cas;
                    startTime = arrivals != null && arrivals.Count() > 0 ? arrivals[arrivals.Count() - 1].CreatedAt : DateTime.MinValue;
                    lineId = s2[1];
                    fontPath = s2[2];
                    targetC = feed.ResolveRoute(lineId, fontPath);
                    areDoorsOpen = false;
                    ClearArrivals();
                    this.FormatText(lineId, false, fontPath);
                    configPath = Resources.StringTable.Text48();
                    lastTag = Resources.StringTable.Text48();
                    arrivalTime = new DateTime();
                    startTime = new DateTime();
                    Refresh();
                    indexer.LoadPathData(lineId, fontPath);
                    environment.IsDirty = false;
                    cameraController.showDialog = false;
                    delayMinutes = 0; flagQ = false; brakeReleased = false; isSpawning = false; crossingAllowed = false;
                }
                //Spustit situaci
                else if (s2[0] == Resources.StringTable.Text94() && mainSwitchPosition == 0)
                {
                    // Starting a situation is accepted only while the main switch is off.
                    cameraController.StartSession(false, Resources.StringTable.Text48(), Resources.StringTable.Text48(), Resources.StringTable.Text48(), Resources.StringTable.Text48());
                }
                //Přemístit
                else if (s2[0] == Resources.StringTable.GetString529())
                {
                    // Convert.ToUInt16 throws on text that is not a number in range, so a
                    // malformed message stops here.
                    ushort stopIndex = Convert.ToUInt16(s2[1]);
                    if (stopIndex != currentStopIndex)
                    {
                        if (stopIndex > currentStopIndex)
                        {
                            // Jumping forward adds 4 minutes of delay per skipped stop, capped at
                            // delayLimit. Example: three stops ahead give 12, reduced to 10 if
                            // delayLimit is 10. Jumping backward adds none.
                            delayMinutes = (ushort)((stopIndex - currentStopIndex) * 4);
                            if (delayMinutes > delayLimit)
                            {
                                delayMinutes = delayLimit;
                            }
                            this.config.PlayNotice(2, 10, string.Format(this.environment.GameWorld.Translate(Resources.StringTable.aiC()), this.delayMinutes));
                        }
                        currentStopIndex = stopIndex;
                        BoardPedestrians(true);
                        // currentStopId is changed only if the new index lies within arrivals;
                        // otherwise the old id stays.
                        for (int i = 0; i < arrivals.Count; i++)
                        {
                            if (i == currentStopIndex)
                            {
                                currentStopId = arrivals[i].Version;
                            }
                        }
                        cameraController.ResetSelection();
                        isRequestStop = indexer.IsRecordEnabled(currentStopId);
                        stopHeading = indexer.GetRecordLevel(currentStopId);
                        Refresh();
                        announcer.SetTarget(currentStopIndex, true);
                    }
                }
                //Zastávka
                else if (s2[0] == Resources.StringTable.GetString530())
                {

                }
                //Místo nesjízdnosti
                else if (s2[0] == Resources.StringTable.GetString531())
                {
                    string text = Resources.StringTable.Text48();
                    customSignTexts = true;
                    stopListPageCount = 0;
                    stopListPage = 0;
                    // Fields 1 to 4 are optional file paths, one per sign side. Each file's text
                    // is split on '_' and part 3 is shown, and a side with no path gets the Text48
                    // entry.
                    for (ushort side = 1; side < 5; side = (ushort)(side + 1))
                    {
                        if (s2[(int)side] != Resources.StringTable.Text48())
                        {
                            text = System.IO.File.ReadAllText(s2[(int)side]).Split(new char[]
                            {
                                    '_'
                            })[3];
                        }
                        else
                        {
                            text = Resources.StringTable.Text48();
                        }
                        // The conditions are checked in order, so a narrow display also matches
                        // the wider sides. Sides are applied 1 to 4, so the last match wins.
                        // Example: a 30-column display gets side 2, then 3, then 4 text; a
                        // 60-column one ends with side 3.
                        for (ushort j = 0; j < this.signDisplays.Count; j = (ushort)(j + 1))
                        {
                            Simulation2.MaterialData value = this.signDisplays[(int)j];
                            //Strana FU
                            if (value.Columns <= 32 && side == 4)
                            {
                                value.ShaderName = this.backgroundRenderer.FormatWithPadding(text, value.Columns, value.Rows);
                                value.Quality = 0;
                                this.signDisplays[(int)j] = value;
                            }
                            //Strana FO
                            else if (value.Columns <= 90 && side == 3)
                            {
                                value.ShaderName = this.backgroundRenderer.FormatWithPadding(text, value.Columns, value.Rows);
                                value.Quality = 0;
                                this.signDisplays[(int)j] = value;
                            }
                            //Buňka dole
                            else if (value.Columns <= 120 && side == 2)
                            {
                                value.ShaderName = this.backgroundRenderer.FormatWithPadding(text, value.Columns, value.Rows);
                                value.Quality = 0;
                                this.signDisplays[(int)j] = value;
                            }
                            //Buňka nahoře
                            else if (value.Columns > 120 && side == 1)
                            {
                                value.ShaderName = this.backgroundRenderer.FormatWithPadding(text, value.Columns, value.Rows);
                                value.Quality = 0;
                                this.signDisplays[(int)j] = value;
                            }
                        }
                    }
                }
            }
        }
        public void Resume()
        {
            //Prázdné
        }
        public void Pause2()
        {
            // Pausing only draws the camera controller's own overlay.
            cameraController.Draw();
        }
        public void SendDisplayData() //HUD
        {
            config.stage = mainSwitchPosition;
            config.needleActive = mainSwitchPosition > 0 ? !false : !true;
            config.displayedCount = passengerCount;
            config.currentSpeed = nearestDistance / Simulation2.SimConstants.SpeedUnitsPerKmh;
            config.SetRunning(environment.Light.jeTma);
            config.isParked = flagR;
        }
        public float GetForwardSpeed() //HUD - Zjištění brzdového tlaku
        {
            // This is the blink timer from HandleInput, cycling between -3 and 3.
            return forwardSpeed;
        }
        public int GetIndex(bool includeEmitters = false) //HUD - Zjištění spotřeby trakční energie
        {
            // With includeEmitters, both pair counts plus every landmark's Lifetime spacing are
            // summed and rounded; otherwise only the second pair count is returned.
            if (includeEmitters)
            {
                float total = pairCounts[0] + pairCounts[1];
                for (int i = 0; i < landmarks.Count; i++)
                {
                    total += landmarks[i].Lifetime;
                }
                return (int)Math.Round(total, 0);
            }
            else
            {
                return pairCounts[1];
            }
        }
        public string GetLabel() //HUD - Zjištění času odjezdu
        {
            // Times are joined without zero padding, so 9:05:03 becomes 9, 5 and 3 between
            // separators. The other branch reads arrivals[0], so it expects at least one arrival.
            if (lineId == Resources.StringTable.Text404())
            {
                return Resources.StringTable.aFr() + environment.Clock.cas.Hour.ToString() + Resources.StringTable.Text249() + environment.Clock.cas.Minute.ToString() + Resources.StringTable.Text249() + environment.Clock.cas.Second.ToString();
            }
            else
            {
                return lineId + Resources.StringTable.Text249() + fontPath + Resources.StringTable.Text249() + arrivals[0].CreatedAt.Hour.ToString() + Resources.StringTable.Text249() + arrivals[0].CreatedAt.Minute.ToString() + Resources.StringTable.Text249() + arrivals[0].CreatedAt.Second.ToString();
            }
        }
        public string GetName() //HUD - Zjištění anotace
        {
            // Score, route code, truncated X/Z position and the heading from headPosition.Y are
            // joined with the same separator, followed by the client tag.
            string value = score.ToString() + Resources.StringTable.Mr() + routeCode.ToString() + Resources.StringTable.Mr() + ((int)positionF.X).ToString() + Resources.StringTable.Mr() + ((int)positionF.Z).ToString() + Resources.StringTable.Mr() + ((int)headPosition.Y).ToString() + Resources.StringTable.Mr() + this.feed.GetClientTag();
            return value;
        }
        public bool[] GetDoorStates() //HUD - Zjištění zastávek
        {
            // Returns a fresh array of each door's IsEnabled flag, in door order.
            int value = this.doors.Count();
            bool[] states = new bool[value];
            for (int i = 0; i < value; i++)
            {
                states[i] = this.doors[i].IsEnabled;
            }
            return states;
        }
        public string GetDescription() //HUD - Zjištění pozice podle ODN
        {
            // Zeroes accumulatedDistance as a side effect, so distance accumulation restarts from
            // every call.
            accumulatedDistance = 0f;
            return lineId + Resources.StringTable.Text249() + fontPath + Resources.StringTable.Ri() + driverId + Resources.StringTable.Ri() + countO.ToString() + Resources.StringTable.Ri() + passengerCount.ToString() + Resources.StringTable.Ri() + currentStopId.ToString();
        }
        public void Unload() //Pozice kamery
        {
            // Copies the lead body's rotation and position to the camera before any view-specific
            // placement.
            environment.Camera.rotaceVozidla = carriages[0].MaxBounds;
            environment.Camera.poziceVozidla = carriages[0].MinBounds;
            if (environment.Camera.pocetSnimkuGenerovaniZrcatka > 0)
            {
                for (int i = 0; i < actorManager.Sliders.Count; i++)
                {
                    // Only layer-0 sliders are placed. Group 0 uses leftMirrorOffset, group 1
                    // pivotAxisY, and groups 2 and 3 cameraOffset. Other groups keep their earlier
                    // Position but still pass it on. Camera slots are numbered from 1.
                    if (actorManager.Sliders[i].Layer == 0)
                    {
                        if (actorManager.Sliders[i].Group == 0)
                        {
                            actorManager.Sliders[i].Position = (Matrix.CreateTranslation(leftMirrorOffset) * carriages[0].Transform).Translation;
                        }
                        else if (actorManager.Sliders[i].Group == 1)
                        {
                            actorManager.Sliders[i].Position = (Matrix.CreateTranslation(pivotAxisY) * carriages[0].Transform).Translation;
                        }
                        else if (actorManager.Sliders[i].Group == 2 || actorManager.Sliders[i].Group == 3)
                        {
                            actorManager.Sliders[i].Position = (Matrix.CreateTranslation(cameraOffset) * carriages[0].Transform).Translation;
                        }
                        environment.Camera.NastavitPoziciKamery(actorManager.Sliders[i].Position, i + 1);
                        actorManager.Sliders[i].Target = actorManager.GetSliderOffset(actorManager.Sliders[i].Position, actorManager.Sliders[i].Group, actorManager.Sliders[i].Scale, carriages[0].MaxBounds.Y, actorManager.Sliders[i].Rotation);
                        environment.Camera.NastavitCilKamery(actorManager.Sliders[i].Target, i + 1);
                    }
                }
            }
            if (environment.Camera.pohledLeveZrcatko || environment.Camera.pohledSberace)
            {
                environment.Camera.poziceLeveZrcatko = (Matrix.CreateTranslation(leftMirrorOffset) * carriages[0].Transform).Translation;
            }
            if (environment.Camera.pohledPraveZrcatko)
            {
                environment.Camera.pozicePraveZrcatko = (Matrix.CreateTranslation(pivotAxisY) * carriages[0].Transform).Translation;
            }
            // The cab view uses the driver offset on the lead carriage. The rear view uses the
            // acceleration offset and heading of the last carriage.
            if (environment.Camera.typ == JalnoNex.Kamera.CameraType.Kabina)
            {
                environment.Camera.poziceRidice = (Matrix.CreateTranslation(actorManager.StartPosition) * carriages[0].Transform).Translation;
            }
            else if (environment.Camera.typ == JalnoNex.Kamera.CameraType.ZadniPojezd)
            {
                environment.Camera.poziceRidice = (Matrix.CreateTranslation(acceleration) * carriages[(carriages.Count() - 1)].Transform).Translation;
                environment.Camera.editor_nastavitRotaceKamery = carriages[(carriages.Count() - 1)].MaxBounds.Y;
            }
        }
        /// <summary>
        /// Animates every door. MaxSpeed is the opening amount, rising toward Acceleration at Scale
        /// per unit of elapsed while commanded open (IsVisible). IsEnabled becomes true once fully
        /// open and false once back at zero.
        /// </summary>
        public void SetSpeed(float elapsed) //Animace vlaků na nádraží
        {
            bool soundStarted = false;
            for (int i = 0; i < doors.Count(); i++)
            {
                Simulation2.ObjectSettings value = doors[i];
                // IsSolid holds last call's IsVisible, so these branches fire only on a change of
                // command. At most one door per call starts its closing or opening sound.
                if (value.IsSolid && !value.IsVisible)
                {
                    soundInstances[i].Stop();
                    if (!soundStarted)
                    {
                        musicInstances[i].Play();
                        soundStarted = true;
                    }
                }
                else if (!value.IsSolid && value.IsVisible)
                {
                    musicInstances[i].Stop();
                    if (!soundStarted)
                    {
                        soundInstances[i].Play();
                        soundStarted = true;
                    }
                }
                if (value.IsVisible)
                {
                    if (value.TextureIndex == 0)
                    {
                        if (value.MaxSpeed < value.Acceleration)
                        {
                            value.MaxSpeed += value.Scale * elapsed;
                        }
                    }
                    else if (value.TextureIndex == 1)
                    {
                        if (value.MaxSpeed < value.Acceleration)
                        {
                            value.MaxSpeed += value.Scale * elapsed;
                        }
                    }
                    if (value.MaxSpeed >= value.Acceleration)
                    {
                        value.IsEnabled = true;
                    }
                }
                else
                {
                    if (value.TextureIndex == 0)
                    {
                        if (value.MaxSpeed > 0f)
                        {
                            value.MaxSpeed -= value.Scale * elapsed;
                        }
                    }
                    else if (value.TextureIndex == 1)
                    {
                        // Doors with TextureIndex 1 close more slowly below 10, at Scale - 5.
                        // Example: Scale 20 and MaxSpeed 8 close at 15 per unit of elapsed.
                        if (value.MaxSpeed < 10f && value.MaxSpeed > 0f)
                        {
                            value.MaxSpeed -= (value.Scale - 5f) * elapsed;
                        }
                        else if (value.MaxSpeed > 0f)
                        {
                            value.MaxSpeed -= value.Scale * elapsed;
                        }
                    }
                    if (value.MaxSpeed <= 0f)
                    {
                        value.IsEnabled = false;
                    }
                }
                // Saving the command here is what lets the next call detect a change.
                value.IsSolid = value.IsVisible;
                doors[i] = value;
            }
        }
        public bool CanAccept(ushort value)
        {
            return false;
        }
    }
#pragma warning restore 108
}
