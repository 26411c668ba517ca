/*
 * Advances the driven vehicle by one frame. It reads keyboard, mouse and joystick, then updates
 * steering, gear, throttle and brakes, and runs doors, indicators, heater, refuelling, stop and
 * route progress and their sounds. After that it integrates speed, position, heading, suspension
 * and articulation into the render transforms. Work meant to run once per whole second is gated by
 * comparing the truncated game seconds with Lives, which is set to the current second at the very
 * end. Key edges compare the current keyboard and mouse with KeyboardInput and MouseInput, which
 * are also saved last. Because lastSpeed, olderSpeed and lastSteering are saved last too, every
 * earlier comparison sees previous-frame values.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using System;
using System.Linq;
using Resources;
using Scenery;
using Simulation2;

namespace Simulation {
	partial class DrivingScreen : IGameScreen {
		/// <summary>
		/// Called once per frame, and every rate below is scaled by deltaTime. Two edge patterns
		/// recur. The test "IsKeyUp now and IsKeyDown in KeyboardInput" fires on the frame a key is
		/// released. The reverse pairing fires on the frame it is pressed. Both depend on
		/// KeyboardInput still holding last frame's state until the end of this method.
		/// </summary>
		public void HandleInput(GameTime gameTime, KeyboardState keyboard, MouseState mouse, float deltaTime) {
			// Throttle receives the raw frame delta. The pedal value used for driving is
			// throttleInput.
			Throttle = deltaTime;
			sceneData.UpdateInput(mouse, deltaTime);
			// second differs from Lives only on the first frame of a new whole second. For
			// example, Lives is 12 and TotalSeconds moves from 12.98 to 13.01: second becomes 13,
			// so every "second != Lives" block runs exactly once.
			int second = (int)gameTime.TotalGameTime.TotalSeconds;
			// CameraPosition is the point axleOffsets[0] ahead of position along the heading.
			// stopDistance is measured from that point to station 0 of the current Level, which is
			// why it must be computed first.
			CameraPosition = GeometryUtil.MoveAlongHeading(position, rotation.Y, axleOffsets[0]);
			stopDistance = Vector3.Distance(gameScreen.GetStationPosition(Level, 0, true), CameraPosition);
			// Only below speed 70. olderSpeed is the speed saved one frame before lastSpeed, so
			// "Math.Abs(olderSpeed) > absSpeed" means the vehicle slowed during the last step.
			if (absSpeed < 70f) {
				// The sound plays only while braking harder than 5 and still between 60 and 70.
				if (Math.Abs(olderSpeed) > absSpeed && brakeInput > 5f) if (absSpeed > 60f) SoundCache[StringTable.LookupString3456()].Play();
				// An available stop brake engages by itself under speed 11 with brake above 35.
				// Throttle releases it only when no door is moving or open and it was not engaged
				// manually with Space, which sets stopBrakeManual.
				if (absSpeed < 11f && hasStopBrake && brakeInput > 35f) stopBrakeOn = true;
				else if (throttleInput > 0f && stopBrakeOn && !doorsMoving && !doorsOpen && !stopBrakeManual) stopBrakeOn = false;
			}
			// Once-per-second block for gauges, display texts, session changes and zone lookup.
			if (second != Lives) {
				if (engineRunning) {
					// Pressure steps up toward a cap of 75 while the engine runs, and the gauge
					// target X follows it.
					if (airPressure < 75f) airPressure += 10f * deltaTime;
					else airPressure = 75f;
					// Gauge target Z is scrollX as a percentage of tankCapacity. For example, 150
					// of 300 gives 50. The clamp keeps it within 0 to 100 even if scrollX goes
					// negative or above capacity.
					sceneData.TargetX = airPressure;
					sceneData.TargetZ = 100f / tankCapacity * scrollX;
					sceneData.TargetZ = MathHelper.Clamp(sceneData.TargetZ, 0f, 100f);
				}
				else {
					// With the engine off, pressure steps down to a floor of 0 and all three gauge
					// targets are pushed to fixed negative values.
					if (airPressure > 0f) airPressure -= 20f * deltaTime;
					else airPressure = 0f;
					// These fixed negative targets are sent to sceneData whenever the engine is
					// off, rather than targets derived from pressure and scrollX.
					sceneData.TargetY = -150f;
					sceneData.TargetX = -20f;
					sceneData.TargetZ = -10f;
				}
				// HUD elements 2005 and 2009 both show zoom, at 0 and 1 decimal places. Element
				// 2008 shows cabinScreen.meterReading at 1 decimal place. All three counters grow
				// in the Elapsed wrap near the end of this method.
				hud.SetElementText(Math.Round(zoom, 0).ToString(), 2005);
				hud.SetElementText(Math.Round(cabinScreen.meterReading,1).ToString(), 2008);
				hud.SetElementText(Math.Round(zoom,1).ToString(), 2009);
				// Runs once, on the first whole-second tick after displaysInitialized was cleared.
				if (displaysInitialized == false) {
					Clear();
					displaysInitialized = true;
					// For ModelId 0 or 1, the queued display texts are applied now. Higher
					// ModelIds wait until a session becomes active.
					if (boneNodes[0].ModelId <= 1) {
						// pendingDisplayTexts must hold at least nine fields separated by
						// underscores, or the indexing throws. Field 4 becomes false when it
						// equals Text404 and true otherwise. The queue is then reset to Text48 so
						// the same texts are not applied again.
						string[] parts = pendingDisplayTexts.Split('_');
						ApplyDisplayTexts(parts[0], parts[1], parts[2], parts[3], parts[4] == StringTable.Text404() ? false : true, parts[5], parts[6], parts[7], parts[8]);
						pendingDisplayTexts = StringTable.Text48();
					}
					// Unlike the per-frame call further down, this call passes true.
					AdvanceDisplayTimers(deltaTime, true);
				}
				// displayResetDelay counts down once per second. It is armed with 540 when a
				// session ends, so the displays react about 540 seconds later.
				if (displayResetDelay > 0) {
					displayResetDelay--;
					if (displayResetDelay == 0) {
						// On expiry, ModelId 1 is only unlit, while ModelId 2 and above are also
						// blanked with Text48 in every field.
						var node = boneNodes[0];
						if (node.ModelId == 1)
							displaysLit = false;
						else if (node.ModelId >= 2) {
							ApplyDisplayTexts(StringTable.Text48(), StringTable.Text48(), StringTable.Text48(), StringTable.Text48(), false, StringTable.Text48(), StringTable.Text48(), StringTable.Text48(), StringTable.Text48());
							displaysLit = false;
						}
					}
				}
				// Detects a change between cabinScreen's session state and the cached
				// sessionActive flag. A falling edge starts the 540-tick countdown. A rising edge
				// cancels it and, for ModelId 2 and above, lights the displays and applies any
				// queued texts.
				if (cabinScreen.IsSessionActive() != sessionActive) {
					if (sessionActive) {
						sessionActive = false;
						displayResetDelay = 540;
					}
					else {
						sessionActive = true;
						displayResetDelay = 0;
						if (boneNodes[0].ModelId >= 2) {
							string[] parts = pendingDisplayTexts.Split('_');
							displaysLit = true;
							ApplyDisplayTexts(parts[0], parts[1], parts[2], parts[3], parts[4] == StringTable.Text404() ? false : true, parts[5], parts[6], parts[7], parts[8]);
							pendingDisplayTexts = StringTable.Text48();
						}
					}
				}
				else if (sessionActive && pendingDisplayTexts != StringTable.Text48()) {
					string[] parts = pendingDisplayTexts.Split('_');
					ApplyDisplayTexts(parts[0], parts[1], parts[2], parts[3], parts[4] == StringTable.Text404() ? false : true, parts[5], parts[6], parts[7], parts[8]);
					pendingDisplayTexts = StringTable.Text48();
				}
				// The bounding volume follows the vehicle before any zone or signal test uses it.
				BoundingVolume.Center = position;
				// The zone is looked up only when leftActive is on and bothActive is off.
				// Otherwise zoneIndex is -1.
				if (!bothActive && leftActive) zoneIndex = gameScreen.FindIntersectingZone(BoundingVolume, rotation.Y);
				else zoneIndex = -1;
			}
			// TryActivateSignal runs every frame, and the flag tells it whether this is a
			// whole-second tick.
			ushort fine;
			switch (gameScreen.TryActivateSignal(BoundingVolume, second != Lives, out short signalValue)) {
				// Result 1 with a positive signalValue charges an amount chosen by band: below 10
				// gives 600, below 20 gives 1000, below 40 gives 2500, and anything else gives
				// 10000. For example, signalValue 25 deducts 2500 from lapCount and shows both
				// numbers in the notice. Result 2 and any other value change nothing.
				case 1:
					if (signalValue > 0) {
						fine = 0;
						if (signalValue < 10)
							fine = 600;
						else if (signalValue < 20)
							fine = 1000;
						else if (signalValue < 40)
							fine = 2500;
						else
							fine = 10000;
						hud.PlayNotice(2, 20, string.Format(resources.GameWorld.Translate(StringTable.LookupString3457()), fine, signalValue));
						lapCount -= fine;
					}
					break;
				case 2:
					break;
			}
			// A pending delivery completes once its signal reaches 9. This resets mood to 100 and
			// clears the pending flag.
			if (deliveryPending)
				if (gameScreen.GetSignalValue(deliverySignal) == 9) {
					hud.PlayNotice(0, 8, resources.GameWorld.Translate(StringTable.LookupString3458()));
					mood = 100f;
					deliveryPending = false;
				}
			// Career-only handling of the report panel and the lift animation. The branches are
			// mutually exclusive, and their order decides which one runs.
			if (host.IsCareerMode()) {
				// A report that is already built accepts clicks. MouseInput pressed with the
				// current mouse released means the button was let go this frame.
				if (isReportReady && reportText != StringTable.Text48()) {
					bool changed = false;
					if (MouseInput.LeftButton == ButtonState.Pressed && mouse.LeftButton == ButtonState.Released) {
						// Row rectangles start at overlayPos plus (69, 378), are 475 wide and 20
						// high, and are stacked 20 apart by Group, all scaled by mapScale. At
						// mapScale 1, Group 2 spans Y from overlayPos.Y + 418 to + 438.
						var origin = hud.overlayPos;
						origin.X += (69f * hud.mapScale);
						origin.Y += (378f * hud.mapScale);
						var width = 475f * hud.mapScale;
						var height = 20f * hud.mapScale;
						for (int i = 0; i < reportEntries.Count; i++) {
							var entry = reportEntries[i];
							var offset = 20f * hud.mapScale * entry.Group;
							if (origin.X < mouse.X && origin.X + width > mouse.X && origin.Y + offset < mouse.Y && origin.Y + offset + height > mouse.Y) {
								// The click flips IsHidden on every row it falls in. The entry is
								// written back into the list so the change is kept even when the
								// element is a value type.
								entry.IsHidden = !entry.IsHidden;
								reportEntries[i] = entry;
								changed = true;
							}
						}
					}
					// The summary is rebuilt only when at least one row changed.
					if (changed)
						BuildSummaryText();
				}
				else if (isReportReady && liftOffset.Y < 50f) {
					gameScreen.ControlSound(liftOffset.Y);
					liftOffset.Y += 3.5f * deltaTime;
				}
				else if (isReportReady && liftOffset.Y >= 47f && reportText == StringTable.Text48()) {
					BuildReport();
					hud.RenderMapTarget(reportText);
				}
				else if (!isReportReady && liftOffset.Y > 0f) {
					gameScreen.ControlSound(liftOffset.Y);
					liftOffset.Y -= 3.5f * deltaTime;
				}
				else if (!isReportReady && liftOffset.Y < 0f) {
					liftOffset.Y = 0f;
					gameScreen.ControlSound(-10f);
				}
			}
			// Releasing F1 toggles the tutorial. Turning it on parks it at step -1, where it waits
			// for Enter.
			if (keyboard.IsKeyUp(Keys.F1) && KeyboardInput.IsKeyDown(Keys.F1)) {
				isVisible2 = !isVisible2;
				if (isVisible2) {
					tutorialStep = -1;
					hud.PlayNotice(0, 10, resources.GameWorld.Translate(StringTable.LookupString3459()));
				}
			}
			// Tutorial state machine. Each step advances only when its condition is met, and most
			// clear the previous notices first.
			if (isVisible2) {
				// Enter at step -1 puts the vehicle in a cold state. The engine and starter stop,
				// the gear goes to neutral, throttle and ignition go to zero, all doors close,
				// both indicators go off, the stop brake is released and the handbrake is set.
				if (tutorialStep == -1 && keyboard.IsKeyUp(Keys.Enter) && KeyboardInput.IsKeyDown(Keys.Enter)) {
					tutorialStep = 0;
					engineRunning = false;
					engineStarting = false;
					starterSound.Stop();
					direction = 0;
					gear = 0;
					throttleInput = 0f;
					ignitionStage = 0;
					idleSound.Stop();
					if (isInMirrorSection)
						coastSound.Stop();
					cabinScreen.isRunning = true;
					doorsRequested = false;
					for (int i = 0; i < ProjectileList.Count(); i++) ProjectileList[i].SetOpen(false, false);
					rightActive = false;
					leftActive = false;
					inputHandler.Reset(false);
					stopBrakeOn = false;
					handbrakeOn = true;
				}
				else if (tutorialStep == 0) {
					hud.PlayNotice(0, 10, resources.GameWorld.Translate(StringTable.LookupString3460()));
					hud.PlayNotice(0, 10, resources.GameWorld.Translate(StringTable.LookupString3461()));
					tutorialStep = 1;
				}
				else if (tutorialStep == 1 && cabinScreen.isRunning == false) {
					hud.ClearNotices();
					hud.PlayNotice(0, 12, resources.GameWorld.Translate(StringTable.LookupString3462()));
					hud.PlayNotice(0, 12, resources.GameWorld.Translate(StringTable.LookupString3463()));
					tutorialStep = 2;
				}
				else if (tutorialStep == 2 && ignitionStage == 1) {
					hud.PlayNotice(0, 12, resources.GameWorld.Translate(StringTable.LookupString3464()));
					hud.PlayNotice(0, 12, resources.GameWorld.Translate(StringTable.LookupString3465()));
					tutorialStep = 3;
				}
				else if (tutorialStep == 3 && engineRunning) {
					hud.ClearNotices();
					hud.PlayNotice(0, 10, resources.GameWorld.Translate(StringTable.LookupString3466()));
					tutorialStep = 4;
				}
				else if (tutorialStep == 4 && direction == 1) {
					hud.ClearNotices();
					hud.PlayNotice(0, 10, resources.GameWorld.Translate(StringTable.LookupString3467()));
					hud.PlayNotice(0, 10, resources.GameWorld.Translate(StringTable.LookupString3468()));
					tutorialStep = 5;
				}
				else if (tutorialStep == 5 && inputHandler.GetState(false) > 0) {
					hud.ClearNotices();
					hud.PlayNotice(0, 10, resources.GameWorld.Translate(StringTable.LookupString3469()));
					tutorialStep = 6;
				}
				else if (tutorialStep == 6 && rightActive) {
					hud.ClearNotices();
					hud.PlayNotice(0, 10, resources.GameWorld.Translate(StringTable.LookupString3470()));
					tutorialStep = 7;
				}
				else if (tutorialStep == 7 && leftActive) {
					hud.ClearNotices();
					hud.PlayNotice(0, 10, resources.GameWorld.Translate(StringTable.LookupString3471()));
					tutorialStep = 8;
				}
				else if (tutorialStep == 8 && leftActive == false && rightActive == false) {
					hud.ClearNotices();
					hud.PlayNotice(0, 10, resources.GameWorld.Translate(StringTable.LookupString3472()));
					tutorialStep = 9;
				}
				else if (tutorialStep == 9 && handbrakeOn == false) {
					hud.ClearNotices();
					hud.PlayNotice(0, 15, resources.GameWorld.Translate(StringTable.LookupString3473()));
					tutorialStep = 10;
				}
				else if (tutorialStep == 10 && absSpeed > 5f) {
					hud.ClearNotices();
					hud.PlayNotice(0, 15, resources.GameWorld.Translate(StringTable.LookupString3474()));
					tutorialStep = 11;
				}
				else if (tutorialStep == 11 && absSpeed == 0f) {
					hud.ClearNotices();
					if (hasStopBrake) {
						tutorialStep = 12;
						hud.PlayNotice(0, 15, resources.GameWorld.Translate(StringTable.LookupString3475()));
					}
					else {
						tutorialStep = 13;
						hud.PlayNotice(0, 6, resources.GameWorld.Translate(StringTable.LookupString3476()));
					}
				}
				else if (tutorialStep == 12 & stopBrakeOn) {
					hud.ClearNotices();
					hud.PlayNotice(0, 6, resources.GameWorld.Translate(StringTable.LookupString3476()));
					tutorialStep = 13;
				}
				else if (tutorialStep == 13 && tutorialGoalReached) {
					hud.ClearNotices();
					hud.PlayNotice(0, 15, resources.GameWorld.Translate(StringTable.LookupString3477()));
					tutorialStep = 0;
					isVisible2 = false;
				}
			}
			// Second once-per-second block: the value returned by
			// GeometryUtil.AdjustForSpeedAndAltitude, the cold warning, and the delay header.
			if (second != Lives) {
				// hud.timeValue is recomputed from heater state, heaterMode, heaterHolding,
				// lapCount and openDoorCount.
				hud.timeValue = GeometryUtil.AdjustForSpeedAndAltitude(heaterOn ? 1 : 0, heaterMode, heaterHolding, hud.timeValue, hud.lapCount, openDoorCount);
				// Hysteresis keeps the heater from flickering. Above 19.5 it switches off into
				// holding, and below 16.5 holding switches it back on. The notice, formatted with
				// 20, is shown only the first time.
				if (heaterOn && hud.timeValue > 19.5f) {
					heaterHolding = true;
					heaterOn = false;
					if (heaterNoticeShown == false) {
						hud.PlayNotice(0, 8, string.Format(resources.GameWorld.Translate(StringTable.LookupString3478()), 20));
						heaterNoticeShown = true;
					}
				}
				else if (heaterHolding && hud.timeValue < 16.5f) {
					heaterHolding = false;
					heaterOn = true;
				}
				// coldWarningDelay is counted down in whole seconds. A warning needs more than 3
				// passengers and timeValue under 10, and its text depends on heaterOn. Afterwards
				// the warning is silenced for 200 ticks.
				if (coldWarningDelay == 0) {
					if (passengerCount > 3)
						if (hud.timeValue < 10f) {
							if (heaterOn)
								hud.PlayNotice(2, 6, resources.GameWorld.Translate(StringTable.LookupString3479()));
							else
								hud.PlayNotice(2, 6, resources.GameWorld.Translate(StringTable.LookupString3480()));
							coldWarningDelay = 200;
						}
				}
				else coldWarningDelay--;
				// Only with a line loaded, meaning lineName is not Text404, and resources not
				// dirty. currentStop must be a valid index into ActorList.
				if (lineName != StringTable.Text404() && resources.IsDirty == false) {
					var cue = ActorList[currentStop];
					// delaySeconds comes from the clock against the current cue's Timestamp,
					// formatted as a clock string, and passed to both the header and the cabin
					// screen.
					delaySeconds = resources.Clock.VratitRozdilSekund(cue.Timestamp);
					string delayText = GeometryUtil.FormatSecondsAsClock(delaySeconds);
					hud.headerText = gameScreen.GetRecordLabel(Level, 0) + StringTable.LookupString1236() + delayText + StringTable.Text142();
					cabinScreen.UpdateSpeed(delayText, delaySeconds, absSpeed);
					hud.displayedCount = passengerCount;
				}
			}
			// indicatorCooldown drains 2 per second, so the value 1 set by the indicator chords
			// blocks new indicator input for about half a second.
			if (indicatorCooldown > 0f) indicatorCooldown -= 2f * deltaTime;
			// secondCounter drops once per second and wraps from -1 back to 10, so it cycles
			// through eleven values from 10 down to 0.
			if (second != Lives) {
				secondCounter--;
				if (secondCounter < 0) secondCounter = 10;
			}
			// Below speed 150, each door's pivot is rebuilt from the body position. It is placed
			// MainStartPos.Z behind the vehicle (plus Weights[0] for StartMode 2) and
			// MainStartPos.X to the side, then dropped onto the terrain height. The copy is
			// written back into the list.
			if (speed < 150f) {
				for (int i = 0; i < ProjectileList.Count; i++) {
					var door = ProjectileList[i];
					door.PivotOffset = GeometryUtil.MoveAlongHeading(position, rotation.Y - 180f, door.MainStartPos.Z + (door.StartMode == 2 ? Weights[0] : 0f));
					door.PivotOffset = GeometryUtil.MoveAlongHeading(door.PivotOffset, rotation.Y - 90f, door.MainStartPos.X);
					door.PivotOffset.Y = terrain.GetHeightAt(door.PivotOffset, true);
					ProjectileList[i] = door;
				}
			}
			// SetVolume runs only while the heading is within 15 degrees of stopHeading.
			if (GeometryUtil.WrapAngleDifference(stopHeading, rotation.Y, true) < 15f) SetVolume(deltaTime);
			// While lit, the stop label advances every 2.5 seconds. Past the last texture it jumps
			// to the first Faces index whose value exceeds currentStop, or to 1000 when none does,
			// and the clamp then pulls that to textureCount - 1. For example, with textureCount 4,
			// Faces {0, 2, 5, 7} and currentStop 3, it wraps to index 2.
			if (textureCount > 0 && displaysLit) {
				stopLabelTimer -= 1f * deltaTime;
				if (stopLabelTimer < 0f) {
					stopLabelTimer = 2.5f;
					textureIndex++;
					if (textureIndex >= textureCount) {
						textureIndex = 1000;
						for (ushort i = 0; i < Faces.Count(); i++) {
							if (Faces[i] > currentStop) {
								textureIndex = i;
								break;
							}
						}
					}
					textureIndex = (ushort)MathHelper.Clamp(textureIndex, 0, textureCount - 1);
				}
			}
			// Per-frame call with false, as opposed to the one-time call with true.
			AdvanceDisplayTimers(deltaTime, false);
			// The horn plays every frame the key or joystick button 14 is held.
			if (keyboard.IsKeyDown(Keys.H) || (joystick.isConnected && joystick.IsPressed(14, false))) {
				ActiveSound.Play();
				hornOn = true;
			}
			else if (hornOn)
				if (keyboard.IsKeyUp(Keys.H) || (joystick.isConnected && !joystick.IsPressed(14, false))) {
					ActiveSound.Stop();
					hornEndSound.Play();
					hornOn = false;
				}
			// Joystick steering is the look axis, inverted and scaled so that a full axis gives
			// ±40. The keyboard and mouse branch below is skipped entirely.
			if (joystick.isConnected) {
				steering = joystick.GetLookAxis() * -1f;
				steering = 40f / JoystickInput.AxisRange * steering;
			}
			else {
				// steerRate grows with absSpeed. Arrow keys turn the wheel at 22 - speed *
				// steerRate per second. For example, at speed 400 the rate is 0.014 and the wheel
				// turns 16.4 per second. speed is signed, so in reverse the term adds instead.
				float steerRate = 0.01f;
				if (absSpeed > 650f) steerRate = 0.016f;
				else if (absSpeed > 550f) steerRate = 0.015f;
				else if (absSpeed > 330f) steerRate = 0.014f;
				else if (absSpeed > 220f) steerRate = 0.0128f;
				else if (absSpeed > 110f) steerRate = 0.0115f;
				// Pressing the tilde key this frame switches between mode 3 and the host's
				// default. Modes 0, 1 and 3 set the overlay, panel and notice. Mouse offset,
				// steering, throttle and brake are all zeroed so no input carries across the
				// switch.
				if (keyboard.IsKeyDown(Keys.OemTilde) && KeyboardInput.IsKeyUp(Keys.OemTilde)) {
					host.ControlMode = host.ControlMode == 3 ? host.DefaultControlMode : 3;
					switch (host.ControlMode) {
						case 0:
							cabinScreen.hideOverlay = false;
							hud.showPanel = false;
							hud.PlayNotice(0, 10, resources.GameWorld.Translate(StringTable.LookupString3481()));
							break;
						case 1:
							cabinScreen.hideOverlay = false;
							hud.showPanel = false;
							hud.PlayNotice(0, 10, resources.GameWorld.Translate(StringTable.LookupString3482()));
							break;
						case 3:
							cabinScreen.hideOverlay = true;
							hud.showPanel = true;
							hud.PlayNotice(0, 10, resources.GameWorld.Translate(StringTable.LookupString3483()));
							break;
					}
					ScreenOffset = Vector2.Zero;
					mouseThrottle = 0f;
					steering = 0f;
					throttleInput = 0f;
					brakeInput = 0f;
				}
				// Mouse steering applies in modes 2 and above. Holding the right button, or the
				// camera being of type NasazovaniSberacu, or the cabin screen running while not
				// lowered, suspends it. In that case inputs are zeroed and the wheel decays by
				// twice its value per second, snapping to 0 inside ±0.2.
				if (host.ControlMode >= 2) {
					if (!(mouse.RightButton != ButtonState.Pressed && resources.Camera.typ != JalnoNex.Kamera.CameraType.NasazovaniSberacu) || (cabinScreen.isRunning && !cabinScreen.isLowered)) {
						mouseThrottle = 0f;
						throttleInput = 0f;
						brakeInput = 0f;
						ScreenOffset = Vector2.Zero;
						if (steering > 0.2f || steering < -0.2f) steering -= steering * 2f * deltaTime;
						else steering = 0f;
						cabinScreen.hideOverlay = false;
						hud.showPanel = false;
					}
					else {
						// Releasing F9 toggles the wheel display.
						if (keyboard.IsKeyDown(Keys.F9) && KeyboardInput.IsKeyUp(Keys.F9))
							hud.showWheel = !hud.showWheel;
						// On the first mouse-steering frame the cursor is centred at half the
						// resolution, and that centre is stored in ScreenOffset. A zero
						// ScreenOffset therefore means "not yet centred".
						if (ScreenOffset == Vector2.Zero) {
							cabinScreen.hideOverlay = true;
							hud.showPanel = true;
							ScreenOffset = host.GetResolution() / 2;
							Mouse.SetPosition((int)ScreenOffset.X, (int)ScreenOffset.Y);
						}
						// Steering is the horizontal cursor offset from the centre divided by
						// ScreenSize.X. It is clamped to ±(40 - speed * 0.03), so at speed 500 the
						// limit is ±25.
						steering = (ScreenOffset.X - mouse.X) / ScreenSize.X;
						steering = MathHelper.Clamp(steering, -40f + (speed * 0.03f), 40f - (speed * 0.03f));
					}
				}
				// Arrow keys apply on top of any mouse value and use the same speed-dependent
				// limit. Left raises steering and Right lowers it.
				if (keyboard.IsKeyDown(Keys.Left)) {
					if (steering < 40f - (speed * 0.03f)) steering += (22f - (speed * steerRate)) * deltaTime;
				}
				else if (keyboard.IsKeyDown(Keys.Right)) {
					if (steering > -40f + (speed * 0.03f)) steering -= (22f - (speed * steerRate)) * deltaTime;
				}
				else if (speed > 0f) {
					float returnZone = 1f;
					float returnDivisor = 20f;
					if (host.AutoCenterSteering) {
						returnZone = steering;
						returnDivisor = 4f;
						if (steering < 0) returnZone *= -1f;
					}
					else if (speed > 660f) returnZone = 0.5f;
					if (steering > 0f && steering <= returnZone) {
						steering -= (22f / returnDivisor) * deltaTime;
						// Snaps to 0 when the remaining angle is smaller than one step minus
						// deltaTime. With divisor 4 at deltaTime 0.016, that threshold is 4.5 *
						// 0.016 = 0.072.
						if (((22f / returnDivisor) - 1f) * deltaTime > steering) steering = 0f;
					}
					else if (steering < 0f && steering >= -returnZone) {
						steering += (22f / returnDivisor) * deltaTime;
						if (((22f / returnDivisor) - 1f) * deltaTime * -1f < steering) steering = 0f;
					}
				}
			}
			// Indicator self-cancel, skipped while bothActive is on. Turning past 7 in the
			// indicated direction arms the cancel: positive steering for left, negative for right.
			// Cancelling happens once the wheel comes back inside 6.9 while moving toward centre
			// compared with lastSteering. For example, left on, steer to 12, then back through
			// 6.5, and the indicator switches off.
			if (!bothActive) {
				if (steering < -7f && rightActive) rightCancelArmed = true;
				else if (steering > 7f && leftActive) leftCancelArmed = true;
				if (leftActive) {
					if (leftCancelArmed) {
						if (steering > 0f && steering < 6.9f && lastSteering > steering) {
							SoundCache[StringTable.LookupString3404()].Play();
							leftActive = false;
							inputHandler.SetPartState(SlotKind.Slot5, false, false);
							leftCancelArmed = false;
							SoundCache[StringTable.LookupString3408()].Stop();
							if (SoundCache.ContainsKey(StringTable.LookupString3409()))
								SoundCache[StringTable.LookupString3409()].Stop();
						}
					}
				}
				else if (rightActive)
					if (rightCancelArmed) {
						if (steering < 0f && steering > -6.9f && lastSteering < steering) {
							SoundCache[StringTable.LookupString3404()].Play();
							rightActive = false;
							rightCancelArmed = false;
							inputHandler.SetPartState(SlotKind.Slot6, false, false);
							SoundCache[StringTable.LookupString3408()].Stop();
							if (SoundCache.ContainsKey(StringTable.LookupString3409()))
								SoundCache[StringTable.LookupString3409()].Stop();
						}
					}
			}
			// Slot9 follows brakeInput above 0.15. This still uses last frame's brake value,
			// because brakeInput is recomputed further down.
			if (brakeInput > 0.15f) inputHandler.SetPartState(SlotKind.Slot9, true, false);
			else inputHandler.SetPartState(SlotKind.Slot9, false, false);
			// The steering rotation is rebuilt only when the wheel actually moved since last
			// frame.
			if (lastSteering != steering) UpdateSteeringRotation();
			// In the cabin camera, a loop sound follows isSwinging. The three one-shot flags are
			// cleared as they are consumed, so each event plays its sound once.
			if (resources.Camera.typ == JalnoNex.Kamera.CameraType.Kabina) {
				if (sceneData.isSwinging) {
					if (SoundCache.ContainsKey(StringTable.LookupString3484()))
						SoundCache[StringTable.LookupString3484()].Play();
				}
				else {
					if (SoundCache.ContainsKey(StringTable.LookupString3484()))
						SoundCache[StringTable.LookupString3484()].Stop();
				}
				if (sceneData.hitLimit) {
					sceneData.hitLimit = false;
					if (SoundCache.ContainsKey(StringTable.LookupString3485()))
						SoundCache[StringTable.LookupString3485()].Play();
				}
				if (sceneData.ReachedBottom) {
					sceneData.ReachedBottom = false;
					if (SoundCache.ContainsKey(StringTable.LookupString3486()))
						SoundCache[StringTable.LookupString3486()].Play();
				}
				if (sceneData.ReachedTop) {
					sceneData.ReachedTop = false;
					if (SoundCache.ContainsKey(StringTable.LookupString3487()))
						SoundCache[StringTable.LookupString3487()].Play();
				}
			}
			// The flag tells UpdateTrafficStates whether this is a whole-second tick.
			UpdateTrafficStates(Lives != second);
			// Everything from here to the matching else needs a running engine: gear, throttle,
			// consumption, power, rpm, kneeling, heater and engine sounds.
			if (engineRunning) {
				if (startCounter > 0) startCounter--;
				// Below speed 5, each release of W steps forward → neutral → reverse, and each
				// release of E steps reverse → neutral → forward. Only one step happens per
				// release. Slot7 is lit only in reverse.
				if (absSpeed < 5f) {
					if (keyboard.IsKeyUp(Keys.W) && KeyboardInput.IsKeyDown(Keys.W)) {
						if (direction == 1) {
							direction = 0;
							gear = 0;
							sceneData.SetInputCode(StateKind.State3, 1);
							if (SoundCache.ContainsKey(StringTable.LookupString3385()))
								SoundCache[StringTable.LookupString3385()].Play();
						}
						else if (direction == 0) {
							direction = -1;
							gear = -1;
							inputHandler.SetPartState(SlotKind.Slot7, true, false);
							if (SoundCache.ContainsKey(StringTable.LookupString3383()))
								SoundCache[StringTable.LookupString3383()].Play();
						}
					}
					if (keyboard.IsKeyUp(Keys.E) && KeyboardInput.IsKeyDown(Keys.E)) {
						if (direction == -1) {
							direction = 0;
							gear = 0;
							inputHandler.SetPartState(SlotKind.Slot7, false, false);
							sceneData.SetInputCode(StateKind.State3, 1);
							if (SoundCache.ContainsKey(StringTable.LookupString3385()))
								SoundCache[StringTable.LookupString3385()].Play();
						}
						else if (direction == 0) {
							direction = 1;
							gear = 1;
							if (SoundCache.ContainsKey(StringTable.LookupString3383()))
								SoundCache[StringTable.LookupString3383()].Play();
						}
					}
				}
				// The clamps keep direction in -1..1 and gear in -1..gearCount. The reverse beep
				// loops while gear is -1 and stops otherwise.
				direction = MathHelper.Clamp(direction, -1, 1);
				gear = MathHelper.Clamp(gear, -1, gearCount);
				if (gear == -1) {
					if (reverseBeepSound.State == SoundState.Stopped) reverseBeepSound.Play();
				}
				else if (reverseBeepSound.State == SoundState.Playing) reverseBeepSound.Stop();
				// Only the negative half of the joystick power axis gives throttle, scaled so a
				// full axis equals 50. A positive reading gives 0.
				if (joystick.isConnected) {
					throttleInput = joystick.GetPowerAxis();
					if (throttleInput < 0f) {
						throttleInput = 50f / JoystickInput.AxisRange * throttleInput;
						throttleInput = Math.Abs(throttleInput);
					}
					else throttleInput = 0f;
				}
				else if (host.ControlMode != 3) {
					if (keyboard.IsKeyDown(Keys.Up) && !stopMode) {
						// In mode 0, Up alone does nothing. Q adds 60 per second, starting from 10
						// when at zero, and A removes 60 per second. Other modes add 60 per
						// second. The result is kept within 0 to 50.
						if (host.ControlMode == 0) {
							if (keyboard.IsKeyDown(Keys.Q)) {
								if (throttleInput == 0f) throttleInput = 10f;
								throttleInput += 60f * deltaTime;
							}
							else if (keyboard.IsKeyDown(Keys.A))
								throttleInput -= 60f * deltaTime;
						}
						else throttleInput += 60f * deltaTime;
						throttleInput = MathHelper.Clamp(throttleInput, 0f, 50f);
					}
					else {
						// Releasing Up bleeds throttle at 100 per second. Any undershoot below
						// zero is snapped to 0 on the next frame.
						if (throttleInput > 0f) throttleInput -= 100f * deltaTime;
						else if (throttleInput < 0f) throttleInput = 0f;
					}
				}
				// Electric vehicles drain scrollY and others drain scrollX. The drain is a fixed
				// idle amount per second, or throttle times a factor. For example, throttle 50 on
				// a non-electric vehicle removes 50 * 0.00025 = 0.0125 per second.
				if (isElectric) {
					// Near empty (below 0.04) with throttle above 15, a random draw sometimes
					// divides throttle by a random 1 to 4.
					if (scrollY < 0.04f && throttleInput > 15f) {
						if (Rng.Next(1, 4) == 1) throttleInput /= Rng.Next(1, 5);
					}
					if (throttleInput == 0f) scrollY -= 0.00060f * deltaTime;
					else scrollY -= throttleInput * 0.00020f * deltaTime;
				}
				else {
					if (scrollX < 0.04f && throttleInput > 15f) {
						if (Rng.Next(1, 4) == 1) throttleInput /= Rng.Next(1, 5);
					}
					if (throttleInput == 0f) scrollX -= 0.00070f * deltaTime;
					else scrollX -= throttleInput * 0.00025f * deltaTime;
				}
				// Without IsPaused2, power is throttle minus a penalty set by rpm headroom below
				// 2300. Headroom under 500 costs 40, under 900 costs 25, under 1500 costs 15, and
				// negative headroom gives 0. For example, rpm 1600 leaves 700 of headroom, so
				// throttle 50 gives 25. With IsPaused2, power is throttle * powerFactor / 140.
				float power = 0f;
				if (!IsPaused2) {
					int rpmHeadroom = 2300 - (int)rpm;
					if (rpmHeadroom < 0)
						power = 0f;
					else if (rpmHeadroom < 500)
						power = throttleInput - 40f;
					else if (rpmHeadroom < 900)
						power = throttleInput - 25f;
					else if (rpmHeadroom < 1500)
						power = throttleInput - 15f;
					else
						power = throttleInput;
				}
				else
					power = throttleInput * powerFactor / 140f;
				if (power < 0f)
					power = 0;
				// In IsPaused2 mode, power pushes speed in the chosen direction. Speed stays
				// between -300 and the top gear's Counters value plus 150.
				if (IsPaused2) {
					if (direction == 1) speed += power * deltaTime;
					else if (direction == -1) speed -= power * deltaTime;
					speed = MathHelper.Clamp(speed, -300f, Counters[gearCount - 1] + 150);
				}
				// Doors moving or open pin speed to 0. The flags are last frame's values, because
				// they are rebuilt after SetSpeed.
				if (doorsMoving || doorsOpen) speed = 0;
				// IsPaused2 mode shifts automatically. It upshifts above rpm 1700 while gaining
				// speed, and downshifts below idleRpm with no throttle. rpm is then linear in
				// speed across the gear's band in Counters.
				if (IsPaused2) {
					if (direction == 1) {
						if (rpm > 1700 && gear < gearCount && olderSpeed < lastSpeed) {
							gear++;
						}
						else if (rpm < idleRpm && gear > 1 && throttleInput == 0f) {
							gear--;
						}
						// In gear n > 1, rpm runs from idleRpm at Counters[n-2] to idleRpm +
						// rpmRange at Counters[n-1]. For example, with Counters {300, 600},
						// idleRpm 600, rpmRange 1500, gear 2 and speed 450, the result is 600 +
						// (1500 / -300) * (300 - 450) = 1350.
						if (gear > 1) rpm = idleRpm + (rpmRange / (Counters[gear - 2] - Counters[gear - 1])) * (Counters[gear - 2] - speed);
						else if (gear == 1) rpm = idleRpm + (rpmRange / Counters[gear - 1]) * speed;
						else rpm = idleRpm;
					}
				}
				else {
					// Otherwise rpm uses the same formula with no shifting, and an rpm below 50
					// stalls the engine into neutral with the idle sound stopped.
					if (direction == 1) {
						if (gear > 1) rpm = idleRpm + (rpmRange / (Counters[gear - 2] - Counters[gear - 1])) * (Counters[gear - 2] - speed);
						else if (gear == 1) rpm = idleRpm + (rpmRange / Counters[gear - 1]) * speed;
						else rpm = idleRpm;
						if (rpm < 50) {
							engineRunning = false;
							direction = 0;
							gear = 0;
							throttleInput = 0f;
							idleSound.Stop();
						}
					}
				}
				// The camera-return flag is set true at a standstill and false above 20. Between
				// the two it keeps its last value.
				if (absSpeed == 0) resources.Camera.NastavitVraceniKameryDoDefaultu(true);
				else if (absSpeed > 20) resources.Camera.NastavitVraceniKameryDoDefaultu(false);
				// Kneeling exists only when kneelAngle is nonzero. Pressing K under speed 10
				// toggles it and restarts its sound. Moving above speed 9 cancels it.
				if (kneelAngle != 0f) {
					if (keyboard.IsKeyDown(Keys.K) && KeyboardInput.IsKeyUp(Keys.K) && absSpeed < 10) {
						sceneData.SetInputCode(StateKind.State11, 1);
						if (!kneeling) {
							kneeling = true;
							SoundCache[StringTable.LookupString3422()].Stop();
							SoundCache[StringTable.LookupString3422()].Play();
						}
						else {
							kneeling = false;
							SoundCache[StringTable.LookupString3422()].Stop();
							SoundCache[StringTable.LookupString3422()].Play();
						}
					}
					else if (absSpeed > 9 && kneeling) kneeling = false;
					// kneelRoll moves 1 per second toward -kneelAngle while kneeling and back
					// toward 0 otherwise. Values within ±0.01 snap to 0.
					if (kneeling && kneelRoll > -kneelAngle) kneelRoll -= 1f * deltaTime;
					else if (!kneeling && kneelRoll < 0f) kneelRoll += 1f * deltaTime;
					else if (kneelRoll > -0.01f && kneelRoll < 0.01f) kneelRoll = 0f;
				}
				// The acceleration sound starts when gaining speed between 5 and 40 with throttle
				// above 10. It stops once throttle drops under 5 and speed is no longer rising.
				if (accelSound != null) {
					if (lastSpeed < speed && speed < 40 && throttleInput > 10 && speed > 5)
						accelSound.Play();
					else if (throttleInput < 5 && lastSpeed >= speed && accelSound.State == SoundState.Playing)
						accelSound.Stop();
				}
				// The start-jerk sound plays while speed climbs through 0 to 2 with the stop brake
				// released.
				if (startJerkSound != null)
					if (lastSpeed < speed && speed < 2 && speed > 0 && stopBrakeOn == false)
						startJerkSound.Play();
				// With turbo sounds, the coast loop fades in at 0.6 per second when coasting
				// (throttle 8 or less) above speed 50, and fades out otherwise.
				// GeometryUtil.MoveTowardLimited keeps every volume within soundVolume.
				if (hasTurboSounds) {
					turboSound.Pitch = SmoothValue(-0.09f, turboSound.Pitch, deltaTime, 0.35f, 0.24f, 2000);
					if (throttleInput <= 8 && coastSound.Volume < 0.7 && absSpeed > 50)
						coastSound.Volume = GeometryUtil.MoveTowardLimited(coastSound.Volume, 0.6f * deltaTime, soundVolume);
					else if ((throttleInput > 8 || absSpeed <= 50) && coastSound.Volume > 0)
						coastSound.Volume = GeometryUtil.MoveTowardLimited(coastSound.Volume, -0.6f * deltaTime, soundVolume);
					if (throttleInput < 15) {
						if (turboSound.Pitch > -0.07f)
							turboSound.Pitch -= 0.2f * deltaTime;
						coastSound.Pitch = SmoothValue(-0.19f, coastSound.Pitch, deltaTime, 0.6f, 0.37f, 2000);
					}
					// Brake hiss is heard only while braking and moving forward. Otherwise it is
					// muted and its pitch is reset to -0.1.
					if (brakeInput > 0 && speed > 0f) {
						brakeHissSound.Volume = 0.3f;
						brakeHissSound.Pitch = SmoothValue(0, brakeHissSound.Pitch, deltaTime, 0.8f, 0.8f, 2000);
					}
					else {
						brakeHissSound.Volume = 0f;
						brakeHissSound.Pitch = -0.1f;
					}
					// Turbo volume rises 3 per second from throttle 8 and falls 0.6 per second
					// below it. While the acceleration sound plays, turbo is capped at 0.2 with
					// pitch 0.
					if (throttleInput >= 8 && turboSound.Volume < 0.7)
						turboSound.Volume = GeometryUtil.MoveTowardLimited(turboSound.Volume, 3f * deltaTime, soundVolume);
					else if (throttleInput < 8 && turboSound.Volume > 0)
						turboSound.Volume = GeometryUtil.MoveTowardLimited(turboSound.Volume, -0.6f * deltaTime, soundVolume);
					if (accelSound != null)
						if (accelSound.State == SoundState.Playing && turboSound.Volume > 0.2f) {
							turboSound.Volume = 0.2f;
							turboSound.Pitch = 0;
						}
				}
				// The idle loop fades in below speed 50 and out above it, at 0.6 per second.
				if (speed < 50f && idleSound.Volume < soundVolume) idleSound.Volume = GeometryUtil.MoveTowardLimited(idleSound.Volume, 0.6f * deltaTime, soundVolume);
				else if (speed >= 50f && idleSound.Volume > 0f) idleSound.Volume = GeometryUtil.MoveTowardLimited(idleSound.Volume, -0.6f * deltaTime, soundVolume);
				// Releasing J with Shift, when heaterModeAvailable is set, switches heaterMode and
				// turns the heater off. Plain J toggles heaterOn, clearing heaterHolding when it
				// turns on.
				if (keyboard.IsKeyUp(Keys.J) && KeyboardInput.IsKeyDown(Keys.J)) {
					if ((keyboard.IsKeyDown(Keys.RightShift) || keyboard.IsKeyDown(Keys.LeftShift)) && heaterModeAvailable) {
						heaterMode = !heaterMode;
						heaterOn = false;
					}
					else {
						if (heaterOn)
							heaterOn = false;
						else {
							heaterOn = true;
							heaterHolding = false;
						}
					}
					SoundCache[StringTable.LookupString3400()].Play();
				}
				// While the heater is on, its sound ramps pitch up to 0 and volume up to 0.6, both
				// at 0.5 per second.
				if (heaterOn) {
					SoundCache[StringTable.LookupString3488()].Play();
					if (SoundCache[StringTable.LookupString3488()].Volume < 0.6f || SoundCache[StringTable.LookupString3488()].Volume < 0f) {
						float pitch = SoundCache[StringTable.LookupString3488()].Pitch, volume = SoundCache[StringTable.LookupString3488()].Volume;
						if (pitch < 0) pitch += 0.5f * deltaTime;
						if (volume < 0.6f) volume += 0.5f * deltaTime;
						pitch = MathHelper.Clamp(pitch, -0.5f, 0);
						volume = MathHelper.Clamp(volume, 0f, 0.6f);
						SoundCache[StringTable.LookupString3488()].Pitch = pitch;
						SoundCache[StringTable.LookupString3488()].Volume = volume;
					}
				}
				else {
					// When the heater is off, the sound ramps down the same way, so a full 0.6
					// fades out in 1.2 seconds. At volume 0 it is stopped and its pitch parked at
					// -0.5, ready for the next ramp up.
					if (SoundCache[StringTable.LookupString3488()].Volume > 0) {
						SoundCache[StringTable.LookupString3488()].Play();
						float pitch = SoundCache[StringTable.LookupString3488()].Pitch, volume = SoundCache[StringTable.LookupString3488()].Volume;
						if (pitch > -0.5f) pitch -= 0.5f * deltaTime;
						if (volume > 0) volume -= 0.5f * deltaTime;
						pitch = MathHelper.Clamp(pitch, -0.5f, 0);
						volume = MathHelper.Clamp(volume, 0f, 0.6f);
						SoundCache[StringTable.LookupString3488()].Pitch = pitch;
						SoundCache[StringTable.LookupString3488()].Volume = volume;
						if (volume == 0f) {
							SoundCache[StringTable.LookupString3488()].Stop();
							SoundCache[StringTable.LookupString3488()].Pitch = -0.5f;
						}
					}
				}
			}
			else {
				// Engine-off branch. Speed keeps the same clamp, and isMuted drives refuelling.
				speed = MathHelper.Clamp(speed, -300, Counters[gearCount - 1] + 150);
				// While refuelling, the handbrake is held on. refuelAmount grows 1 per second for
				// electric vehicles and 2 per second for others, but only while it still fits
				// under tankCapacity and its price (Scores[30] or Scores[4] per unit) stays below
				// lapCount. Running short of lapCount or filling up ends refuelling with a notice.
				if (isMuted) {
					handbrakeOn = true;
					if (isElectric) {
						if (tankCapacity > scrollY + refuelAmount) {
							if (refuelAmount * Scores[30] < lapCount)
								refuelAmount += 1f * deltaTime;
							else {
								hud.PlayNotice(2, 6, resources.GameWorld.Translate(StringTable.LookupString3489()));
								isMuted = false;
							}
						}
						else {
							hud.PlayNotice(0, 6, resources.GameWorld.Translate(StringTable.LookupString3490()));
							isMuted = false;
						}
					}
					else {
						if (tankCapacity > scrollX + refuelAmount) {
							if (refuelAmount * Scores[4] < lapCount)
								refuelAmount += 2f * deltaTime;
							else {
								hud.PlayNotice(2, 6, resources.GameWorld.Translate(StringTable.LookupString3489()));
								isMuted = false;
							}
						}
						else {
							hud.PlayNotice(0, 6, resources.GameWorld.Translate(StringTable.LookupString3490()));
							isMuted = false;
						}
					}
					hud.remainingDistance = refuelAmount;
				}
				else {
					// Once refuelling ends, the amount is charged and added in one go. For
					// example, refuelAmount 12.4 at Scores[4] = 30 rounds to 372 taken from
					// lapCount, and scrollX gains 12.4.
					if (refuelAmount > 0) {
						if (isElectric) {
							lapCount -= (int)Math.Round(refuelAmount * Scores[30], 0);
							scrollY += refuelAmount;
							refuelAmount = 0f;
							hud.remainingDistance = 0f;
						}
						else {
							lapCount -= (int)Math.Round(refuelAmount * Scores[4], 0);
							scrollX += refuelAmount;
							refuelAmount = 0f;
							hud.remainingDistance = 0f;
						}
					}
				}
			}
			// Once per second, FindBlockedSignal sets promptKind, and each known kind shows its
			// popup. Kinds 1 and 6 pick their text by isElectric, and 998 and 999 use popup style
			// 4. Zero or negative clears the popup. Positive kinds not listed leave the last popup
			// in place.
			if (second != Lives) {
				promptKind = gameScreen.FindBlockedSignal(position, rotation.Y, absSpeed, axleOffsets[0]);
				if (promptKind > 0) {
					if (promptKind == 1) {
						if (!isElectric)
							hud.ShowPopup(resources.GameWorld.Translate(StringTable.LookupString3491()), resources.GameWorld.Translate(StringTable.LookupString3492()), 0);
						else
							hud.ShowPopup(resources.GameWorld.Translate(StringTable.LookupString3491()), resources.GameWorld.Translate(StringTable.LookupString3493()), 0);
					}
					else if (promptKind == 2)
						hud.ShowPopup(resources.GameWorld.Translate(StringTable.LookupString3494()), resources.GameWorld.Translate(StringTable.LookupString3495()), 0);
					else if (promptKind == 3)
						hud.ShowPopup(resources.GameWorld.Translate(StringTable.LookupString3496()), resources.GameWorld.Translate(StringTable.LookupString3497()), 0);
					else if (promptKind == 4)
						hud.ShowPopup(resources.GameWorld.Translate(StringTable.LookupString3498()), resources.GameWorld.Translate(StringTable.LookupString3497()), 0);
					else if (promptKind == 5)
						hud.ShowPopup(resources.GameWorld.Translate(StringTable.LookupString3499()), resources.GameWorld.Translate(StringTable.LookupString3500()), 0);
					else if (promptKind == 6) {
						if (isElectric)
							hud.ShowPopup(resources.GameWorld.Translate(StringTable.LookupString3501()), resources.GameWorld.Translate(StringTable.LookupString3502()), 0);
						else
							hud.ShowPopup(resources.GameWorld.Translate(StringTable.LookupString3501()), resources.GameWorld.Translate(StringTable.LookupString3503()), 0);
					}
					else if (promptKind == 999)
						hud.ShowPopup(resources.GameWorld.Translate(StringTable.LookupString3504()), resources.GameWorld.Translate(StringTable.LookupString3505()), 4);
					else if (promptKind == 998)
						hud.ShowPopup(resources.GameWorld.Translate(StringTable.LookupString2527()), resources.GameWorld.Translate(StringTable.LookupString3506()), 4);
				}
				else hud.ShowPopup(StringTable.Text48(), StringTable.Text48(), 0);
			}
			// Releasing Backspace does one of three things in priority order: it dismisses a built
			// report, stops refuelling, or steps the HUD mode when there is more than one. Any
			// pending prompt is dropped in every case.
			if (keyboard.IsKeyUp(Keys.Back) && KeyboardInput.IsKeyDown(Keys.Back)) {
				if (isReportReady && reportText != StringTable.Text48()) {
					reportEntries.Clear();
					isReportReady = false;
					reportText = StringTable.Text48();
					hud.ClearSubtitle();
					hud.PlayNotice(0, 6, resources.GameWorld.Translate(StringTable.LookupString3507()));

				}
				else if (isMuted) isMuted = false;
				else if (hud.modeCount > 1) {
					sceneData.SetInputCode(StateKind.State8, 1);
					SoundCache[StringTable.LookupString3400()].Play();
					hud.SetMode(true, -1);
				}
				promptKind = 0;
			}
			// Releasing Enter confirms a built report or acts on the current prompt.
			if (keyboard.IsKeyUp(Keys.Enter) && KeyboardInput.IsKeyDown(Keys.Enter)) {
				if (isReportReady && reportText != StringTable.Text48()) {
					// The cost is the sum of Kind over entries with IsHidden set. The purchase is
					// refused if it would leave lapCount under 100. For example, lapCount 500 with
					// Kinds 150 and 200 selected leaves 150, which is accepted.
					int total = 0;
					for (ushort i = 0; i < reportEntries.Count; i++) {
						var entry = reportEntries[i];
						if (entry.IsHidden) total += entry.Kind;
					}
					if (lapCount - total < 100) {
						hud.PlayNotice(2, 10, resources.GameWorld.Translate(StringTable.LookupString3508()));
					}
					else {
						hud.PlayNotice(0, 10, resources.GameWorld.Translate(StringTable.LookupString3509()));
						lapCount -= total;
						for (ushort i = 0; i < reportEntries.Count; i++) {
							var entry = reportEntries[i];
							if (entry.IsHidden) {
								// Each bought entry is logged with its index, cost, remaining
								// lapCount and timestamp. Its effect is chosen by Index: 0 sets
								// Phase to 22, 1 to 8 reset one stat each to 100, 9 sets bruises
								// to 30, and 10 sets wounds to 365.
								host.WriteRecord(StringTable.LookupString3510() + entry.Index + StringTable.LookupString1283() + entry.Kind + StringTable.LookupString1283() + lapCount + StringTable.LookupString1283() + host.GetTimestamp());
								switch (entry.Index) {
									case 0: Phase = 22; break;
									case 1:
										Timer = 100f;
										break;
									case 2:
										hunger = 100f;
										break;
									case 3:
										thirst = 100f;
										break;
									case 4:
										fatigue = 100f;
										break;
									case 5:
										stress = 100f;
										break;
									case 6:
										cleanliness = 100f;
										break;
									case 7:
										sleep = 100f;
										break;
									case 8:
										sickness = 100f;
										break;
									case 9: bruises = 30; break;
									case 10: wounds = 365; break;
								}
							}
						}
						// A closing record is written, then the report is cleared so the Back and
						// Enter handlers stop treating it as open.
						host.WriteRecord(StringTable.LookupString3511() + GetTitle() + StringTable.LookupString1283() + host.GetTimestamp());
						reportEntries.Clear();
						isReportReady = false;
						reportText = StringTable.Text48();
						hud.ClearSubtitle();
					}
				}
				else if (promptKind > 0 && promptKind < 900) {
					bool needsParking = true;
					if (promptKind == 3 || promptKind == 4) needsParking = false;
					if ((needsParking && ignitionStage < 2 && handbrakeOn) || !needsParking) {
						// Acting also stops the cabin screen when it is not lowered, advances the
						// block and clears the popup.
						if (!cabinScreen.isLowered)
							cabinScreen.isRunning = false;
						gameScreen.AdvanceBlock();
						hud.ShowPopup(StringTable.Text48(), StringTable.Text48(), 0);
						// Kind 1 on non-electric vehicles and kind 6 on electric ones start
						// refuelling by setting isMuted. They first reject a reserve already
						// within 1 of tankCapacity and a lapCount under 100.
						if (promptKind == 1 && !isElectric) {
							ignitionStage = 0;
							if (tankCapacity - 1 < scrollX)
								hud.PlayNotice(0, 6, resources.GameWorld.Translate(StringTable.LookupString3490()));
							else if (lapCount < 100)
								hud.PlayNotice(2, 10, resources.GameWorld.Translate(StringTable.LookupString3512()));
							else {
								isMuted = true;
								hud.PlayNotice(1, 10, resources.GameWorld.Translate(StringTable.LookupString3513()));
							}
						}
						else if (promptKind == 2) {
							ignitionStage = 0;
							reportEntries.Clear();
							isReportReady = true;
							promptKind = 0;
							reportText = StringTable.Text48();
							int headingOffset = 0;
							if (isPaused == false) headingOffset = 180;
							for (ushort i = 0; i < Effects.Count(); i++) {
								gameScreen.AddSoundEvent(Effects[i].Size, (int)rotation.Y + headingOffset);
								gameScreen.AddSoundEvent(Effects[i].SizeOffset, (int)(rotation.Y + 180f) + headingOffset);
							}
						}
						else if (promptKind == 5) {
							ignitionStage = 0;
							deliverySignal = gameScreen.GetDefaultSignal();
							if (gameScreen.GetSignalValue(deliverySignal) == 0) {
								var dropPosition = GeometryUtil.MoveAlongHeading(position, rotation.Y, axleOffsets[0]);
								gameScreen.SetOrigin(dropPosition, markerValue);
								hud.PlayNotice(0, 8, string.Format(resources.GameWorld.Translate(StringTable.LookupString3514()), Scores[22]));
								gameScreen.SetSignal(1, deliverySignal);
								deliveryPending = true;
							}
						}
						else if (promptKind == 6 && isElectric) {
							ignitionStage = 0;
							if (tankCapacity - 1 < scrollY)
								hud.PlayNotice(0, 6, resources.GameWorld.Translate(StringTable.LookupString3490()));
							else if (lapCount < 100)
								hud.PlayNotice(2, 10, resources.GameWorld.Translate(StringTable.LookupString3515()));
							else {
								isMuted = true;
								hud.PlayNotice(1, 10, resources.GameWorld.Translate(StringTable.LookupString3516()));
							}
						}
					}
					else hud.PlayNotice(2, 10, resources.GameWorld.Translate(StringTable.LookupString3517()));
				}
			}
			// Deceleration is rebuilt from zero each frame out of brake, handbrake, stop brake and
			// rolling resistance.
			deceleration = 0f;
			// Only the positive joystick brake axis counts, scaled so a full axis equals 50.
			if (joystick.isConnected) {
				brakeInput = joystick.GetBrakeAxis();
				if (brakeInput > 0f) brakeInput = 50f / JoystickInput.AxisRange * brakeInput;
				else brakeInput = 0f;
			}
			else if (host.ControlMode == 3) {
				if (ScreenOffset != Vector2.Zero) {
					mouseThrottle = (ScreenOffset.Y - mouse.Y) / ScreenSize.Y;
					mouseThrottle = MathHelper.Clamp(mouseThrottle, -50f, 50f);
					if (mouseThrottle < 0f) {
						brakeInput = Math.Abs(mouseThrottle);
						throttleInput = 0f;
					}
					else if (mouseThrottle > 0f && engineRunning == true) {
						throttleInput = mouseThrottle;
						brakeInput = 0f;
					}
					// The offset then decays 60 per second toward zero, snapping to 0 inside ±3,
					// and throttle and brake are rewritten from the decayed value.
					if (mouseThrottle != 0f) {
						if (mouseThrottle > 3f) mouseThrottle -= 60f * deltaTime;
						else if (mouseThrottle < -3f) mouseThrottle += 60f * deltaTime;
						else mouseThrottle = 0f;
						throttleInput = mouseThrottle > 0f ? mouseThrottle : 0f;
						brakeInput = mouseThrottle < 0f ? Math.Abs(mouseThrottle) : 0f;
					}
				}
			}
			else {
				// Keyboard braking: mode 0 needs Q to add, starting from 2, and A to subtract.
				// Other modes add 60 per second. Releasing Down drops the brake to 0 immediately.
				if (keyboard.IsKeyDown(Keys.Down)) {
					if (host.ControlMode == 0) {
						if (keyboard.IsKeyDown(Keys.Q)) {
							if (brakeInput == 0f) brakeInput = 2f;
							brakeInput += 60f * deltaTime;
						}
						if (keyboard.IsKeyDown(Keys.A)) brakeInput -= 60f * deltaTime;
					}
					else brakeInput += 60f * deltaTime;
				}
				else brakeInput = 0f;
			}
			// The brake range is 0 to 50 with the engine running and only 0 to 3 without it.
			if (engineRunning) brakeInput = MathHelper.Clamp(brakeInput, 0f, 50f);
			else brakeInput = MathHelper.Clamp(brakeInput, 0f, 3f);
			// In career mode, Timer wears with the square of brake while moving. Brake 50 costs
			// 2500 / 400000 = 0.00625 per second.
			if (speed > 1f && host.IsCareerMode()) Timer -= brakeInput * brakeInput / 400000 * deltaTime;
			hud.hornArmed = brakeInput > 1f ? true : false;
			// Braking force scales with Timer / 100. For example, brake 50, brakeFactor 2 and
			// Timer 80 give 50 * 2.4 * 0.8 = 96.
			deceleration += brakeInput * (brakeFactor * 1.2f) * (Timer / 100);
			// R or joystick button 7 toggles the handbrake, but only while the lift is fully down.
			if ((keyboard.IsKeyUp(Keys.R) && KeyboardInput.IsKeyDown(Keys.R)) || (joystick.isConnected && joystick.IsPressed(7, true))) {
				if (liftOffset.Y == 0f) {
					if (handbrakeOn == true) {
						// Releasing the handbrake abandons a delivery in progress (signal 1 to 8)
						// by resetting its signal to 0. The release itself is refused while
						// refuelling.
						var signalState = gameScreen.GetSignalValue(deliverySignal);
						if (signalState > 0 && signalState < 9) {
							deliveryPending = false;
							hud.PlayNotice(2, 10, resources.GameWorld.Translate(StringTable.LookupString3518()));
							gameScreen.SetSignal(0, deliverySignal);
						}
						if (isMuted == false) {
							handbrakeOn = false;
							handbrakeReleaseSound.Play();
						}
					}
					else {
						handbrakeOn = true;
						handbrakeApplySound.Play();
					}
				}
			}
			// The handbrake adds 200 of deceleration and freezes the displayed wheel angle at its
			// last free-rolling value.
			if (handbrakeOn) {
				deceleration += 200f;
				displayedWheelAngle = lockedWheelAngle;
			}
			else {
				lockedWheelAngle = Elapsed;
				displayedWheelAngle = Elapsed;
			}
			// Space or joystick button 6 toggles the stop brake. Releasing it is blocked while any
			// door is moving or open. Applying it by hand sets stopBrakeManual, which stops
			// throttle from auto-releasing it. It adds 100 of deceleration.
			if (hasStopBrake) {
				if ((keyboard.IsKeyUp(Keys.Space) && KeyboardInput.IsKeyDown(Keys.Space)) || (joystick.isConnected && joystick.IsPressed(6, true))) {
					if (stopBrakeOn == true) {
						if (!doorsMoving && !doorsOpen) {
							stopBrakeOn = false;
							stopBrakeManual = false;
							if (stopBrakeReleaseSound != null)
								stopBrakeReleaseSound.Play();
						}
					}
					else {
						stopBrakeOn = true;
						stopBrakeManual = true;
						if (stopBrakeApplySound != null)
							stopBrakeApplySound.Play();
					}
				}
				if (stopBrakeOn == true) {
					deceleration += 100f;
				}
			}
			// Above speed 60, deceleration over 75 heats the brakes by (deceleration - 50) * 0.15
			// per second. For example, 120 heats 10.5 per second. Otherwise they cool 0.25 per
			// second. At lower speeds brakeHeat is left unchanged.
			if (speed > 60f) {
				if (deceleration > 75f)
					brakeHeat += (deceleration - 50f) * 0.15f * deltaTime;
				else if (brakeHeat > 0f)
					brakeHeat -= 0.25f * deltaTime;
			}
			// Deceleration pulls speed toward zero but never past it. For example, speed 5 with
			// deceleration 400 at deltaTime 0.016 gives 5 - 6.4, which is held at 0.
			deceleration += rollingResistance;
			if (speed < 0f)
				speed = Math.Min(speed + deceleration * deltaTime, 0f);
			else if (speed > 0f)
				speed = Math.Max(speed - deceleration * deltaTime, 0f);
			// slopeAngle is last frame's pitch. Whether the vehicle moves forward or backward,
			// speed loses slopeAngle * 10 per second, so slope 2 removes 20 per second.
			if (speed < 0f) speed += slopeAngle * -10f * deltaTime;
			else if (speed > 0f) speed -= slopeAngle * 10f * deltaTime;
			else {
				if (slopeAngle > 0f) speed -= slopeAngle * 10f * deltaTime;
				else if (slopeAngle < 0f) speed += slopeAngle * 10f * deltaTime;
			}
			absSpeed = Math.Abs(speed);
			// Strong deceleration below speed 3 holds the vehicle fully still, so brakes can keep
			// it parked against the slope term.
			if (deceleration > 25f && absSpeed < 3f) {
				speed = 0f;
				absSpeed = 0f;
			}
			// The joystick indicator buttons mirror the keyboard handling below. Both buttons
			// together toggle UpdateSoundState(true, true) and restart the cooldown.
			if (joystick.isConnected) {
				if (joystick.IsPressed(0, false) && joystick.IsPressed(1, false)) {
					if (indicatorCooldown <= 0f) {
						if (leftActive && rightActive) UpdateSoundState(false, false);
						else UpdateSoundState(true, true);
					}
					indicatorCooldown = 1;
				}
				else if (joystick.IsPressed(0, true) && indicatorCooldown <= 0f) {
					if (!bothActive) {
						if (rightActive || leftActive) UpdateSoundState(false, false);
						else UpdateSoundState(true, false);
					}
					else if (bothActive) UpdateSoundState(false, false);
				}
				else if (joystick.IsPressed(1, true) && indicatorCooldown <= 0f) {
					if (!bothActive) {
						if (leftActive || rightActive) UpdateSoundState(false, false);
						else UpdateSoundState(false, true);
					}
					else if (bothActive) UpdateSoundState(false, false);
				}
			}
			// The X+Y or X+Z chord toggles UpdateSoundState(true, true). The cooldown is refreshed
			// every held frame, so the X release that follows the chord falls inside it and is
			// ignored.
			if (keyboard.IsKeyDown(Keys.X) && (keyboard.IsKeyDown(Keys.Y) || keyboard.IsKeyDown(Keys.Z))) {
				if (indicatorCooldown <= 0f) {
					if (leftActive && rightActive) UpdateSoundState(false, false);
					else UpdateSoundState(true, true);
				}
				indicatorCooldown = 1f;
			}
			else if (keyboard.IsKeyUp(Keys.X) && KeyboardInput.IsKeyDown(Keys.X) && indicatorCooldown <= 0f) {
				if (!bothActive) {
					if (rightActive || leftActive) UpdateSoundState(false, false);
					else UpdateSoundState(false, true);
				}
				else if (bothActive) UpdateSoundState(false, false);
			}
			else if (((keyboard.IsKeyUp(Keys.Y) && KeyboardInput.IsKeyDown(Keys.Y)) || (keyboard.IsKeyUp(Keys.Z) && KeyboardInput.IsKeyDown(Keys.Z))) && indicatorCooldown <= 0f) {
				if (!bothActive) {
					if (leftActive || rightActive) UpdateSoundState(false, false);
					else UpdateSoundState(true, false);
				}
				else if (bothActive) UpdateSoundState(false, false);
			}
			// The input handler ticks every frame and is told whether ignition is past stage 0.
			inputHandler.Update(deltaTime, ignitionStage > 0 ? true : false);
			// Releasing L cycles the handler state, with Shift selecting the other direction. The
			// click plays only when the state read afterwards differs from before. State 0 on
			// ModelId 0 unlights the displays.
			if (keyboard.IsKeyUp(Keys.L) && KeyboardInput.IsKeyDown(Keys.L)) {
				int previousMode = inputHandler.GetState(false);
				if (keyboard.IsKeyDown(Keys.RightShift) || keyboard.IsKeyDown(Keys.LeftShift))
					inputHandler.ChangeState(true);
				else
					inputHandler.ChangeState(false);
				if (SoundCache.ContainsKey(StringTable.LookupString3519()) && previousMode != inputHandler.GetState(true))
					SoundCache[StringTable.LookupString3519()].Play();
				if (inputHandler.GetState(false) == 0 && boneNodes[0].ModelId == 0) displaysLit = false;
			}
			// Releasing D toggles Slot4. Releasing F toggles Slot8, but only while the handler
			// state is 2.
			if (keyboard.IsKeyUp(Keys.D) && KeyboardInput.IsKeyDown(Keys.D)) {
				if (inputHandler.GetPartState(SlotKind.Slot4))
					inputHandler.SetPartState(SlotKind.Slot4, false, false);
				else
					inputHandler.SetPartState(SlotKind.Slot4, true, false);
				SoundCache[StringTable.LookupString3400()].Play();
			}
			if (keyboard.IsKeyUp(Keys.F) && KeyboardInput.IsKeyDown(Keys.F) && inputHandler.GetState(false) == 2) {
				if (inputHandler.GetPartState(SlotKind.Slot8))
					inputHandler.SetPartState(SlotKind.Slot8, false, false);
				else
					inputHandler.SetPartState(SlotKind.Slot8, true, false);
				SoundCache[StringTable.LookupString3400()].Play();
			}
			// While either indicator is on, indicatorTimer drains at MaxStage per second. Crossing
			// below 0 from above plays one sound, stops the other and turns the Slot5 and Slot6
			// lamps off. Passing -3 hands over to PlayStartSounds.
			if (leftActive || rightActive) {
				indicatorTimer -= MaxStage * deltaTime;
				if (indicatorTimer < -3f) PlayStartSounds();
				else if (indicatorTimer < 0f && lastIndicatorTimer > 0f) {
					if (SoundCache.ContainsKey(StringTable.LookupString3409()))
						SoundCache[StringTable.LookupString3409()].Play();
					SoundCache[StringTable.LookupString3408()].Stop();
					inputHandler.SetPartState(SlotKind.Slot6, false, false);
					inputHandler.SetPartState(SlotKind.Slot5, false, false);
				}
				lastIndicatorTimer = indicatorTimer;
			}
			// Door lamps. A door counts as alarming while its TertiaryLabel sound plays. Without
			// IndicatorOne, each door's Slot10 lamp follows its own alarm, and IsReady remembers
			// the lamp so it is switched only on change.
			bool anyAlarm = false;
			bool anyMoving = false;
			for (int i = 0; i < ProjectileList.Count; i++) {
				if (SoundCache[ProjectileList[i].TertiaryLabel].State == SoundState.Playing) {
					anyAlarm = true;
					if (!inputHandler.IndicatorOne) {
						if (!ProjectileList[i].IsReady)
							inputHandler.SetPartStateByIndex(SlotKind.Slot10, true, i);
						ProjectileList[i].IsReady = true;
					}
				}
				else if (ProjectileList[i].IsReady && !inputHandler.IndicatorOne) {
					inputHandler.SetPartStateByIndex(SlotKind.Slot10, false, i);
					ProjectileList[i].IsReady = false;
				}
				if (ProjectileList[i].IsAnimating()) anyMoving = true;
				// Without IndicatorTwo, each door's Slot11 lamp follows its own animation.
				if (!inputHandler.IndicatorTwo)
					inputHandler.SetPartStateByIndex(SlotKind.Slot11, ProjectileList[i].IsAnimating(), i);
			}
			// With the shared lamps, a single Slot10 or Slot11 state is sent only when the
			// aggregate differs from last frame's doorAlarmOn or doorsMovingBefore.
			if (inputHandler.IndicatorOne && anyAlarm != doorAlarmOn)
				inputHandler.SetPartState(SlotKind.Slot10, anyAlarm, false);
			if (inputHandler.IndicatorTwo && doorsMovingBefore != anyMoving)
				inputHandler.SetPartState(SlotKind.Slot11, anyMoving, false);
			doorsMovingBefore = anyMoving;
			doorAlarmOn = anyAlarm;
			// Speed is finalised by SetSpeed before the door flags and stop logic below read it.
			SetSpeed(deltaTime);
			// Driving off above speed 1 cancels any door request and override.
			if (absSpeed > 1f) {
				doorsRequested = false;
				isDoorOverride = false;
			}
			// Door flags are rebuilt from scratch. doorsOpen is set if any door is open. Each
			// animating door counts toward openDoorCount and marks the front (StartMode 1) or the
			// rear as active.
			doorsMoving = false;
			doorsOpen = false;
			openDoorCount = 0;
			frontDoorActive = false;
			rearDoorsActive = false;
			for (int i = 0; i < ProjectileList.Count; i++) {
				if (ProjectileList[i].IsOpen()) doorsOpen = true;
				if (ProjectileList[i].IsAnimating()) {
					if (ProjectileList[i].StartMode == 1) frontDoorActive = true;
					else rearDoorsActive = true;
					openDoorCount++;
					doorsMoving = true;
					isVisible = false;
				}
			}
			// With all doors shut and still, the brake test ends. Otherwise an available stop
			// brake is forced on, with its sound played once on the frame it engages.
			if (doorsMoving == false && doorsOpen == false) brakeTestActive = false;
			else if (hasStopBrake && stopBrakeOn == false) {
				stopBrakeOn = true;
				if (SoundCache.ContainsKey(StringTable.LookupString3520()))
					SoundCache[StringTable.LookupString3520()].Play();
			}
			// Releasing the period key steps door 0's VariantIndex within 0 to 2: Shift lowers it,
			// otherwise it is raised. Shift at 0 falls through to the raise branch. Landing on 1
			// while the door is open reopens it with the second flag and plays its sound.
			if (keyboard.IsKeyUp(Keys.OemPeriod) && KeyboardInput.IsKeyDown(Keys.OemPeriod)) {
				if (ProjectileList[0].HasVariant) {
					if ((keyboard.IsKeyDown(Keys.RightShift) || keyboard.IsKeyDown(Keys.LeftShift)) && ProjectileList[0].VariantIndex > 0) {
						ProjectileList[0].VariantIndex--;
						SoundCache[StringTable.LookupString3400()].Play();
						if (ProjectileList[0].VariantIndex == 1 && ProjectileList[0].IsOpen()) {
							ProjectileList[0].SetOpen(true, true);
							SoundCache[ProjectileList[0].MainLabel].Play();
						}
					}
					else if (ProjectileList[0].VariantIndex < 2) {
						ProjectileList[0].VariantIndex++;
						SoundCache[StringTable.LookupString3400()].Play();
						if (ProjectileList[0].VariantIndex == 1 && ProjectileList[0].IsOpen()) {
							ProjectileList[0].SetOpen(true, true);
							SoundCache[ProjectileList[0].MainLabel].Play();
						}
					}
					hud.seatState = ProjectileList[0].VariantIndex;
				}
			}
			// Releasing the comma key acts on all doors, or only on StartMode 1 doors while
			// ignition is at stage 0. If any door is active they are asked to close. Otherwise,
			// below speed 1, they open with their countdown cleared, their alarm stopped and the
			// stop brake applied.
			if (keyboard.IsKeyUp(Keys.OemComma) && KeyboardInput.IsKeyDown(Keys.OemComma)) {
				sceneData.SetInputCode(StateKind.State15, 1);
				if (frontDoorActive || rearDoorsActive) {
					for (int i = 0; i < ProjectileList.Count; i++)
						if (ignitionStage > 0 || (ignitionStage == 0 && ProjectileList[i].StartMode == 1))
							ProjectileList[i].RequestClose(false);
					doorsRequested = false;
					resources.Camera.pohledNaPraveZrcatkoZapnutAutomaticky = false;
				}
				else
					if (absSpeed < 1) {
					doorsRequested = true;
					for (int i = 0; i < ProjectileList.Count(); i++) {
						if (ignitionStage > 0 || (ignitionStage == 0 && ProjectileList[i].StartMode == 1)) {
							ProjectileList[i].PendingDelay = 0f;
							SoundCache[ProjectileList[i].TertiaryLabel].Stop();
							if (hasStopBrake)
								stopBrakeOn = true;
							ProjectileList[i].SetOpen(true, false);
						}
					}
				}
				SoundCache[StringTable.LookupString3400()].Play();
			}
			// Holding M with doors open and ignition on starts a countdown of ActivationRange on
			// every animating non-front door. The countdown loop below sounds the alarm and then
			// closes them.
			if ((keyboard.IsKeyDown(Keys.M) || (joystick.isConnected && joystick.IsPressed(11, false))) && doorsOpen && ignitionStage > 0) {
				sceneData.SetInputCode(StateKind.State5, 1);
				sceneData.SetInputCode(StateKind.State7, 1);
				for (int i = 0; i < ProjectileList.Count; i++)
					if (ProjectileList[i].StartMode != 1 && ProjectileList[i].IsAnimating())
						ProjectileList[i].PendingDelay = ProjectileList[i].ActivationRange;
			}
			// Releasing M or joystick button 11 works like the comma key but only for non-front
			// doors, and it needs ignition on.
			if (((keyboard.IsKeyUp(Keys.M) && KeyboardInput.IsKeyDown(Keys.M)) || (joystick.isConnected && joystick.IsPressed(11, true))) && ignitionStage > 0) {
				if (rearDoorsActive) {
					doorsRequested = false;
					resources.Camera.pohledNaPraveZrcatkoZapnutAutomaticky = false;
					for (int i = 0; i < ProjectileList.Count; i++)
						if (ProjectileList[i].StartMode != 1)
							ProjectileList[i].RequestClose(false);
				}
				else
					if (absSpeed < 1) {
					doorsRequested = true;
					for (int i = 0; i < ProjectileList.Count(); i++) {
						if (ProjectileList[i].StartMode != 1) {
							ProjectileList[i].PendingDelay = 0f;
							SoundCache[ProjectileList[i].TertiaryLabel].Stop();
							if (hasStopBrake)
								stopBrakeOn = true;
							ProjectileList[i].SetOpen(true, false);
						}
					}
				}
				SoundCache[StringTable.LookupString3400()].Play();
			}
			// N or joystick button 10 handles front doors only, without any ignition check.
			// doorsRequested is cleared only when the rear doors are not also active.
			if ((keyboard.IsKeyUp(Keys.N) && KeyboardInput.IsKeyDown(Keys.N)) || (joystick.isConnected && joystick.IsPressed(10, true))) {
				sceneData.SetInputCode(StateKind.State4, 1);
				sceneData.SetInputCode(StateKind.State6, 1);
				if (frontDoorActive) {
					if (!rearDoorsActive) {
						doorsRequested = false;
						resources.Camera.pohledNaPraveZrcatkoZapnutAutomaticky = false;
					}
					for (int i = 0; i < ProjectileList.Count(); i++)
						if (ProjectileList[i].StartMode == 1)
							ProjectileList[i].RequestClose(false);
				}
				else
					if (absSpeed < 1) {
					doorsRequested = true;
					for (int i = 0; i < ProjectileList.Count(); i++) {
						if (ProjectileList[i].StartMode == 1) {
							ProjectileList[i].PendingDelay = 0f;
							SoundCache[ProjectileList[i].TertiaryLabel].Stop();
							if (hasStopBrake)
								stopBrakeOn = true;
							ProjectileList[i].SetOpen(true, false);
						}
					}
				}
			}
			// In stopMode, once stopped with no door request pending, only Latched doors open.
			// Latching happens when a skipped stop advances the route further down.
			if (stopMode) {
				if (absSpeed < 1f && doorsRequested == false) {
					doorsRequested = true;
					for (int i = 0; i < ProjectileList.Count(); i++) {
						if (ignitionStage > 0 || (ignitionStage == 0 && ProjectileList[i].StartMode == 1)) {
							if (ProjectileList[i].Latched) {
								if (hasStopBrake) stopBrakeOn = true;
								ProjectileList[i].SetOpen(true, false);
							}
						}
					}
				}
			}
			// V or joystick button 9 toggles stopMode. Turning it on remembers whether any
			// countdown was running and reopens doors more than 15% open.
			if ((keyboard.IsKeyUp(Keys.V) && KeyboardInput.IsKeyDown(Keys.V)) || (joystick.isConnected && joystick.IsPressed(9, true))) {
				stopMode = !stopMode;
				SoundCache[StringTable.LookupString3400()].Play();
				if (stopMode) {
					sceneData.SetInputCode(StateKind.State16, 1);
					for (int i = 0; i < ProjectileList.Count; i++)
						if (ProjectileList[i].PendingDelay > 0f)
							stopModePending = true;
					for (int i = 0; i < ProjectileList.Count(); i++) {
						if (ignitionStage > 0 || (ignitionStage == 0 && ProjectileList[i].StartMode == 1))
							if (ProjectileList[i].MainProgress > 0.15f || ProjectileList[i].SecondaryProgress > 0.15f) {
								ProjectileList[i].PendingDelay = 0;
								ProjectileList[i].SetOpen(true, false);
							}
					}
				}
				else {
					sceneData.SetInputCode(StateKind.State16, 0);
					resources.Camera.pohledNaPraveZrcatkoZapnutAutomaticky = false;
					if (rearDoorsActive || frontDoorActive) {
						doorsRequested = false;
						for (int i = 0; i < ProjectileList.Count(); i++)
							if (ignitionStage > 0 || (ignitionStage == 0 && ProjectileList[i].StartMode == 1))
								ProjectileList[i].RequestClose(stopModePending);
					}
					else
						if (doorsRequested)
						doorsRequested = false;
					stopModePending = false;
				}
			}
			// Door countdown. PendingDelay drops 10 per second and sounds the alarm once the door
			// is finished or open. On the frame it goes below zero the door is unlatched, closed
			// and its delay reset. For example, ActivationRange 30 closes after about 3 seconds.
			for (int i = 0; i < ProjectileList.Count(); i++) {
				if (ignitionStage > 0 || (ignitionStage == 0 && ProjectileList[i].StartMode == 1)) {
					if (ProjectileList[i].PendingDelay > 0f) {
						ProjectileList[i].PendingDelay -= 10f * deltaTime;
						if (ProjectileList[i].Finished || ProjectileList[i].IsOpen())
							SoundCache[ProjectileList[i].TertiaryLabel].Play();
					}
					else if (ProjectileList[i].PendingDelay < 0f) {
						ProjectileList[i].Latched = false;
						ProjectileList[i].SetOpen(false, false);
						ProjectileList[i].PendingDelay = 0;
					}
				}
			}
			// Holding B while doors move marks a brake test and sounds the alarm on open doors.
			// Releasing B clears the test and silences every door alarm.
			if (keyboard.IsKeyDown(Keys.B) && doorsMoving) {
				brakeTestActive = true;
				sceneData.SetInputCode(StateKind.State0, 1);
				sceneData.SetInputCode(StateKind.State1, 1);
				for (int i = 0; i < ProjectileList.Count; i++)
					if (ProjectileList[i].IsOpen())
						SoundCache[ProjectileList[i].TertiaryLabel].Play();
			}
			else if (keyboard.IsKeyUp(Keys.B) && KeyboardInput.IsKeyDown(Keys.B)) {
				brakeTestActive = false;
				for (int i = 0; i < ProjectileList.Count; i++)
					SoundCache[ProjectileList[i].TertiaryLabel].Stop();
			}
			// The effective door state. A request forces it true. An override without a request
			// forces it false. Otherwise it follows doorsOpen.
			bool doorsHeld = doorsOpen;
			if (doorsRequested) doorsHeld = true;
			if (isDoorOverride && doorsRequested == false) doorsHeld = false;
			if (isDoorOverride == false && doorsRequested) doorsHeld = true;
			// Stop handling runs only with a line loaded and hasLoaded false.
			if (lineName != StringTable.Text404() && hasLoaded == false) {
				// Arrival needs the doors held, a standstill and not already being at a stop. A
				// station name other than Text48 means the vehicle is at a station.
				if (doorsHeld && speed < 1f && atStop == false) {
					string stationName = gameScreen.FindStationName(position, Level, rotation.Y);
					if (stationName != StringTable.Text48()) {
						// Payment needs HandleStopEvent to accept, and both lastPaidLine and
						// lastPaidRoute must differ from the current line and variant. That pair
						// is then recorded so the same line is not paid twice.
						bool accepted = cabinScreen.HandleStopEvent(true, new Vector3(1f));
						if (accepted) {
							if (lastPaidLine != lineName && lastPaidRoute != lineVariant) {
								lastPaidLine = lineName;
								lastPaidRoute = lineVariant;
								int count = CountPendingHazards();
								// GetFare returning -1 means payment per passenger at Scores[5]
								// each, so 3 passengers at 20 earn 60. Any other value is the flat
								// fare. maxDelay is reduced by delayMinutes, and nothing is paid
								// once it reaches 0.
								fareOverride = host.GetFare(lineName, lineVariant);
								maxDelay -= delayMinutes;
								frameIndex += maxDelay;
								phase += count;
								if (host.IsCareerMode()) cleanliness -= count * 0.002f;
								if (maxDelay <= 0)
									hud.PlayNotice(2, 15, resources.GameWorld.Translate(StringTable.LookupString3521()));
								else {
									if (fareOverride == -1) lapCount += count * Scores[5];
									else lapCount += fareOverride;
									// Both texts are chosen by number in three forms: one for 1,
									// one for 2 to 4, and one for any other value.
									string countText = resources.GameWorld.Translate(StringTable.LookupString3522()) + StringTable.LookupString1848() + count + StringTable.LookupString1848() + resources.GameWorld.Translate(StringTable.LookupString2996());
									string ratingText = string.Format(resources.GameWorld.Translate(StringTable.LookupString3523()), maxDelay);
									if (count == 1) countText = resources.GameWorld.Translate(StringTable.LookupString3524()) + StringTable.LookupString3525() + resources.GameWorld.Translate(StringTable.LookupString2997());
									else if (count >= 2 && count <= 4) countText = resources.GameWorld.Translate(StringTable.LookupString3526()) + StringTable.LookupString1848() + count + StringTable.LookupString1848() + resources.GameWorld.Translate(StringTable.LookupString2997());
									if (maxDelay == 1) ratingText = resources.GameWorld.Translate(StringTable.LookupString3527());
									else if (maxDelay >= 2 && maxDelay <= 4) ratingText = string.Format(resources.GameWorld.Translate(StringTable.LookupString3528()), maxDelay);
									int fare = 0;
									if (fareOverride == -1) fare = count * Scores[5];
									else fare = fareOverride;
									hud.PlayNotice(0, 15, countText + StringTable.LookupString1275() + ratingText + StringTable.LookupString3529() + fare + StringTable.LookupString1848() + resources.GameWorld.Translate(StringTable.LookupString3530()));
									// PendingCommand records the arrival. basePath has the
									// GetString603 substring removed.
									PendingCommand = string.Format(StringTable.LookupString3531(), host.GetTimestamp(), phase, frameIndex, lapCount, lineName, lineVariant, totalEarly, totalLate, ActorList.Count(), count, basePath.Replace(StringTable.GetString603(), StringTable.Text48()));
								}
							}
						}
						else
							hud.PlayNotice(0, 10, resources.GameWorld.Translate(StringTable.LookupString3532()) + StringTable.LookupString1953() + stationName);
						// Vehicles are placed and the mirror view is optionally switched on even
						// when the stop was refused. atStop keeps this block from running again
						// until departure.
						PlaceVehiclesOnNodes();
						if (host.AutoMirrorView) resources.Camera.pohledNaPraveZrcatkoZapnutAutomaticky = true;
						atStop = true;
						isVisible = false;
					}
				}
				else if (atStop && absSpeed > 1 && routeCompleted == false) {
					bool advance = false;
					int count = ActorList.Count();
					// The active cue is deactivated and marked loaded, and the cue after it
					// becomes active. Level takes that cue's Count, and last stop's delay is added
					// to totalLate when positive or to totalEarly as a magnitude. For example,
					// with cues [A active, B, C], A becomes loaded, currentStop increases by 1 and
					// B becomes active.
					for (int i = 0; i < count; i++) {
						var cue = ActorList[i];
						if (advance) {
							ResolveApproach(false);
							cue.IsActive = true;
							ActorList[i] = cue;
							previousLevel = Level;
							Level = cue.Count;
							lastDelay = delaySeconds;
							if (lastDelay > 0) totalLate += lastDelay;
							else totalEarly += lastDelay * -1;
							delayLog += StringTable.Text405() + lastDelay;
							stopHeading = gameScreen.GetZoneGroup(Level);
							doorsRequested = false;
							isDoorOverride = false;
							cabinScreen.HandleStopEvent(false, gameScreen.GetStationPosition(Level, 0, false));
							break;
						}
						if (cue.IsActive) {
							// If the active cue is the last one, the route is completed instead,
							// and door state is reset.
							if (count == i + 1) {
								if (routeCompleted == false) {
									hasLoaded = false;
									routeCompleted = true;
									doorsRequested = false;
									isDoorOverride = false;
								}
								break;
							}
							currentStop++;
							cue.IsActive = false;
							cue.IsLoaded = true;
							advance = true;
							ActorList[i] = cue;
						}
					}
					isPlaying = gameScreen.IsZoneActive(Level);
					Refresh();
					atStop = false;
					closestStopDistance = 0f;
				}
				// Missed-stop detection while the zone is active. closestStopDistance records the
				// nearest approach to stopPoints[1], with 0 meaning no approach recorded yet.
				if (isPlaying) {
					stopDistance = Vector3.Distance(position, stopPoints[1]);
					if (stopDistance < closestStopDistance || closestStopDistance == 0f) closestStopDistance = stopDistance;
					// The stop is skipped once the vehicle is more than 1000 past a nearest
					// approach that was within 500, with no passengers waiting or alighting. For
					// example, nearest 300 and now 1301 triggers it.
					if (stopDistance - 1000 > closestStopDistance && closestStopDistance < 500 && closestStopDistance > 0) {
						if (waitingPassengers == 0 && alightingPassengers == 0) {
							int count = ActorList.Count;
							bool advance = false;
							for (int i = 0; i < count; i++) {
								var cue = ActorList[i];
								// Skipping moves to the next cue not yet loaded and latches the
								// doors whose EffectList entry ends at the new Level. Those doors
								// then open automatically in stopMode.
								if (advance) {
									if (cue.IsLoaded == false) {
										advance = false;
										cue.IsActive = true;
										ActorList[i] = cue;
										previousLevel = Level;
										Level = cue.Count;
										lastDelay = delaySeconds;
										if (lastDelay > 0) totalLate += lastDelay;
										else totalEarly += lastDelay * -1;
										delayLog += StringTable.Text405() + lastDelay;
										for (int j = 0; j < EffectList.Count(); j++)
											if (EffectList[j].EndIndex == Level)
												ProjectileList[EffectList[j].LayerIndex].Latched = true;
										stopHeading = gameScreen.GetZoneGroup(Level);
										isPlaying = gameScreen.IsZoneActive(Level);
										Refresh();
										closestStopDistance = 0f;
										cabinScreen.HandleStopEvent(false, gameScreen.GetStationPosition(Level, 0, false));
										break;
									}
								}
								else if (cue.IsActive && i + 1 < count) {
									currentStop++;
									cue.IsActive = false;
									cue.IsLoaded = true;
									advance = true;
									ActorList[i] = cue;
								}
							}
							vehicleSounds.RequestTarget(currentStop);
						}
					}
				}
			}
			// vehicleSounds is updated every frame while a line is loaded. "Doors open or
			// requested" is passed as one flag.
			if (lineName != StringTable.Text404() && resources.IsDirty == false)
				vehicleSounds.Update(currentStop, CameraPosition, cabinScreen.trainDeparted, deltaTime, absSpeed, atStop, doorsOpen || doorsRequested, passengerCount, fareOverride, routeCompleted);
			// Shift with a C release sends a command for the next stop. This is allowed only
			// before the last stop.
			if (keyboard.IsKeyDown(Keys.LeftShift) || keyboard.IsKeyDown(Keys.RightShift)) {
				if (keyboard.IsKeyUp(Keys.C) && KeyboardInput.IsKeyDown(Keys.C) && lineName != StringTable.Text404() && resources.IsDirty == false && currentStop < ActorList.Count - 1) {
					sceneData.SetInputCode(StateKind.State12, 1);
					sceneData.SetInputCode(StateKind.State13, 1);
					cabinScreen.HandleCommand(StringTable.LookupString1928(), currentStop + 1);
					SoundCache[StringTable.LookupString3400()].Play();
				}
			}
			else if ((keyboard.IsKeyUp(Keys.C) && KeyboardInput.IsKeyDown(Keys.C)) || joystick.IsPressed(8, true)) {
				vehicleSounds.Trigger(currentStop);
				SoundCache[StringTable.LookupString3400()].Play();
			}
			// Once a horn request makes showInfoPanel true, it stays true; this line never sets it
			// back to false.
			if (cabinScreen.showInfoPanel == false) cabinScreen.showInfoPanel = vehicleSounds.TakeHornRequest();
			// Sway is re-aimed only when the current target is near zero and speed is above 100,
			// and then only when Rng.Next(1, 40) returns 1. The target is speed divided by a
			// random divisor, smaller for articulated vehicles, times 0.6. For example, speed 600
			// over 2400 gives 0.15.
			if (swayTarget < 0.01f && swayTarget > -0.01f && speed > 100) {
				if (Rng.Next(1, 40) == 1) {
					if (isArticulated) swayTarget = speed / Rng.Next(1400, 1800);
					else swayTarget = speed / Rng.Next(2100, 2600);
					swayTarget *= 0.6f;
					if (sway > swayTarget) swayRising = false;
					else swayRising = true;
				}
			}
			// StepSpring returns the new sway and writes the updated target, velocity and
			// direction back through its out parameters, so the spring state carries over between
			// frames.
			sway = GeometryUtil.StepSpring(deltaTime, 2f, 7f, sway, swayTarget, swayVelocity, swayRising, out swayTarget, out swayVelocity, out swayRising);
			// Lean targets speed * steering over top-gear Counters * 28, clamped to ±1 and scaled
			// to ±15. For example, Counters top 700, speed 500 and steering 10 give 15 * 5000 /
			// 19600 ≈ 3.8. lean then closes 4 times the gap per second.
			leanScale = Counters[Counters.Length - 1] * 40f * 0.7f;
			leanTarget = speed * steering / leanScale;
			leanTarget = MathHelper.Clamp(leanTarget, -1f, 1f) * 15f;
			float delta = leanTarget - lean;
			lean += delta * 4f * deltaTime;
			// Releasing F2 toggles announcements, which is refused with a notice when no line is
			// loaded.
			if (keyboard.IsKeyUp(Keys.F2) && KeyboardInput.IsKeyDown(Keys.F2)) {
				if (lineName == StringTable.Text404()) hud.PlayNotice(1, 5, resources.GameWorld.Translate(StringTable.LookupString3533()));
				else {
					if (announcementsOn) {
						announcementsOn = false;
						hud.PlayNotice(0, 5, resources.GameWorld.Translate(StringTable.LookupString3534()));
					}
					else {
						announcementsOn = true;
						hud.PlayNotice(0, 5, resources.GameWorld.Translate(StringTable.LookupString3535()));
					}
				}
			}
			// Releasing F3 stops the cabin screen, or starts it raised. Starting without a line
			// marks the route completed.
			if (keyboard.IsKeyUp(Keys.F3) && KeyboardInput.IsKeyDown(Keys.F3)) {
				if (cabinScreen.isRunning) cabinScreen.isRunning = false;
				else {
					if (lineName == StringTable.Text404()) routeCompleted = true;
					cabinScreen.isRunning = true; cabinScreen.isLowered = false;
				}
			}
			// With curb contacts, the volume eases toward 0.6 + 0.1 per hit.
			if (curbHits > 0) {
				if (curbVolume < 0.6f + curbHits * 0.1f) curbVolume += 1f * deltaTime;
				else if (curbVolume > 0.6f + curbHits * 0.1f) curbVolume -= 2f * deltaTime;
				// Pitch is 0.4 * speed / 500 - 0.2, limited to -0.8..0.2, so speed 250 gives 0.
				// Volume scales down linearly below speed 165, so speed 82.5 halves it.
				float pitch = 0.4f * absSpeed / 500f - 0.2f;
				float volume = curbVolume;
				if (absSpeed < 165f) volume *= absSpeed / 165f;
				SoundCache[StringTable.LookupString3536()].Pitch = MathHelper.Clamp(pitch, -0.8f, 0.2f);
				SoundCache[StringTable.LookupString3536()].Volume = MathHelper.Clamp(volume, 0f, 1f);
				SoundCache[StringTable.LookupString3536()].Play();
			}
			else {
				// Without contacts, the volume fades 5 per second, or is zeroed first when nearly
				// stopped. It dips below 0 so that the next frame pauses the sound and resets it.
				if (curbVolume < 0) {
					SoundCache[StringTable.LookupString3536()].Pause();
					SoundCache[StringTable.LookupString3536()].Volume = 0f;
					curbVolume = 0;
				}
				else if (curbVolume > 0) {
					if (absSpeed < 1f) curbVolume = 0f;
					curbVolume -= 5f * deltaTime;
					SoundCache[StringTable.LookupString3536()].Volume = MathHelper.Clamp(curbVolume, 0f, 1f);
					SoundCache[StringTable.LookupString3536()].Play();
				}
			}
			// Collision probes are spread over three frames by probeStep when moving forward with
			// collisionPush below 1. Each probe sits 40.3 to either side of the front axle line,
			// or at that line's centre. A blocked probe calls ApplyDamage(20).
			if (speed > 1f) {
				probeStep++;
				if (probeStep == 3) probeStep = 0;
				if (collisionPush < 1f) {
					var probe = GeometryUtil.MoveAlongHeading(position, rotation.Y, axleOffsets[0]);
					// Step 0 tests one front corner and also stores both rear corners. The second
					// rear corner is 80.6, twice 40.3, across from the first.
					if (probeStep == 0) {
						probe = GeometryUtil.MoveAlongHeading(probe, rotation.Y - 90f, 40.3f);
						if (gameScreen.IsPointShielded(probe, rotation.Y)) ApplyDamage(20);
						Corners[0] = probe;
						probe = GeometryUtil.MoveAlongHeading(position, rotation.Y, -axleOffsets[1]);
						probe = GeometryUtil.MoveAlongHeading(probe, rotation.Y - 90f, 40.3f);
						Corners[2] = probe;
						probe = GeometryUtil.MoveAlongHeading(probe, rotation.Y + 90f, 80.6f);
						Corners[3] = probe;
					}
					else if (probeStep == 1) {
						probe = GeometryUtil.MoveAlongHeading(probe, rotation.Y + 90f, 40.3f);
						Corners[1] = probe;
						if (gameScreen.IsPointShielded(probe, rotation.Y)) ApplyDamage(20);
					}
					else if (probeStep == 2) {
						if (gameScreen.IsPointShielded(probe, rotation.Y)) ApplyDamage(20);
					}
				}
			}
			else if (speed < -1) {
				probeStep++;
				if (probeStep == 3) probeStep = 0;
				if (collisionPush > -1f) {
					var probe = GeometryUtil.MoveAlongHeading(position, rotation.Y, -axleOffsets[1]);
					if (probeStep == 0) {
						probe = GeometryUtil.MoveAlongHeading(probe, rotation.Y - 90f, 40.3f);
						if (gameScreen.IsPointShielded(probe, rotation.Y)) ApplyDamage(-20);
						Corners[2] = probe;
						probe = GeometryUtil.MoveAlongHeading(position, rotation.Y, axleOffsets[0]);
						probe = GeometryUtil.MoveAlongHeading(probe, rotation.Y - 90f, 40.3f);
						Corners[0] = probe;
						probe = GeometryUtil.MoveAlongHeading(probe, rotation.Y + 90f, 80.6f);
						Corners[1] = probe;
					}
					else if (probeStep == 1) {
						probe = GeometryUtil.MoveAlongHeading(probe, rotation.Y + 90f, 40.3f);
						Corners[3] = probe;
						if (gameScreen.IsPointShielded(probe, rotation.Y)) ApplyDamage(-20);
					}
					else if (probeStep == 2) {
						if (gameScreen.IsPointShielded(probe, rotation.Y)) ApplyDamage(-20);
					}
				}
			}
			// A push beyond ±1 stops motion toward the obstacle.
			if (collisionPush > 1) {
				if (speed > 0) speed = 0f;
			}
			else if (collisionPush < -1) {
				if (speed < 0) speed = 0f;
			}
			// A push beyond ±1 then shrinks as the vehicle moves away. For example, push -5 at
			// speed 100 with deltaTime 0.05 returns to 0.
			if (collisionPush < -1) {
				if (speed < 0) speed = 0f;
				else collisionPush += speed * deltaTime;
			}
			else if (collisionPush > 1) {
				if (speed > 0) speed = 0f;
				else collisionPush += speed * deltaTime;
			}
			// While steering, the step is taken from a pivot offset Acceleration.X * steering / 45
			// to the steered side, then shifted back by the same offset.
			if (steering != 0f) {
				float offset = Acceleration.X * steering / 45f;
				float side = steering > 0f ? rotation.Y + 90f : rotation.Y - 90f;
				var pivot = GeometryUtil.MoveAlongHeading(position, side, offset);
				pivot = GeometryUtil.MoveAlongHeading(pivot, rotation.Y, speed * deltaTime);
				position = GeometryUtil.MoveAlongHeading(pivot, side - 180f, offset);
			}
			else {
				position = GeometryUtil.MoveAlongHeading(position, rotation.Y, speed * deltaTime);
			}
			// Heading changes by steering * speed * 0.3 * deltaTime². For example, steering 10 at
			// speed 500 with deltaTime 0.016 turns 0.384 degrees. A single add or subtract keeps
			// it within 0..360, which holds while one frame turns less than 360.
			rotation.Y += steering * speed * 0.3f * deltaTime * deltaTime;
			if (rotation.Y < 0f)
				rotation.Y += 360f;
			if (rotation.Y > 360f)
				rotation.Y -= 360f;
			// While reversing, an articulated vehicle whose trailer angle exceeds 60 applies the
			// stop brake, or the handbrake if there is none, and its articulation is not updated
			// that frame.
			if (speed < 0f && isArticulated) {
				if (Math.Abs(trailerAngles.Y) > 60) {
					if (hasStopBrake) stopBrakeOn = true;
					else handbrakeOn = true;
				}
				else {
					// Articulation gains the steering term and relaxes in proportion to speed,
					// with both scaled by Gravity. In reverse the turn is subtracted before
					// relaxing; forward it is subtracted after. trailerAngles.Y is the negated
					// result.
					float turn = steering * (speed / Gravity[0]) * deltaTime / Gravity[1];
					articulation -= turn;
					articulation -= articulation * (speed / Gravity[0]) * deltaTime * Gravity[2];
					trailerAngles.Y = articulation * -1f;
				}
			}
			else {
				float turn = steering * (speed / Gravity[0]) * deltaTime / Gravity[1];
				articulation -= articulation * (speed / Gravity[0]) * deltaTime * Gravity[2];
				articulation -= turn;
				trailerAngles.Y = articulation * -1f;
			}
			// curbCheckTimer drains 1.5 per second. When it expires, hits are zeroed, recounted by
			// the axle loop in the same frame, and the timer resets to 1 after the loop.
			curbCheckTimer -= 1.5f * deltaTime;
			if (curbCheckTimer <= 0f)
				curbHits = 0;
			// The trailer sway spring runs only while it has a target, which the front-axle dip
			// sets when stopping.
			if (trailerSwayTarget != 0f)
				trailerSway = GeometryUtil.StepSpring(deltaTime, 2f, 14f, trailerSway, trailerSwayTarget, trailerSwayVelocity, trailerSwayRising, out trailerSwayTarget, out trailerSwayVelocity, out trailerSwayRising);
			// Elapsed is the wheel spin angle used by the axle matrices. Its wraps past 0 or 360
			// are counted as distance further down.
			Elapsed += speed / Remaining * 5f;
			// Body roll is rebuilt from zero by the axle loop.
			rotation.Z = 0f;
			// Per-axle suspension. Each Effects entry is copied, updated and written back. Scale
			// is the axle centre: position for lane 0, the trailer frame for lane 3, and the body
			// frame otherwise.
			for (ushort i = 0; i < Effects.Count(); i++) {
				var axle = Effects[i];
				if (axle.LaneIndex == 0)
					axle.Scale = position;
				else if (axle.LaneIndex == 3)
					axle.Scale = trailerPosition + Vector3.Transform(axle.Origin, GeometryUtil.RotationXDegrees(rotation.X - trailerAngles.X) * GeometryUtil.RotationYDegrees(rotation.Y - trailerAngles.Y));
				else
					axle.Scale = position + Vector3.Transform(axle.Origin, GeometryUtil.RotationXDegrees(rotation.X) * GeometryUtil.RotationYDegrees(rotation.Y));
				// Size and SizeOffset are the two contact points at ±OriginOffset, rotated by the
				// axle's roll and heading, then dropped onto terrain + 3.
				if (axle.LaneIndex == 3) {
					axle.Size = axle.Scale + Vector3.Transform(axle.OriginOffset, GeometryUtil.RotationXDegrees(axle.ThresholdScale) * GeometryUtil.RotationYDegrees(rotation.Y - trailerAngles.Y));
					axle.SizeOffset = axle.Scale + Vector3.Transform(-axle.OriginOffset, GeometryUtil.RotationXDegrees(axle.ThresholdScale) * GeometryUtil.RotationYDegrees(rotation.Y - trailerAngles.Y));
				}
				else {
					axle.Size = axle.Scale + Vector3.Transform(axle.OriginOffset, GeometryUtil.RotationXDegrees(axle.ThresholdScale) * GeometryUtil.RotationYDegrees(rotation.Y));
					axle.SizeOffset = axle.Scale + Vector3.Transform(-axle.OriginOffset, GeometryUtil.RotationXDegrees(axle.ThresholdScale) * GeometryUtil.RotationYDegrees(rotation.Y));
				}
				axle.Size.Y = terrain.GetHeightAt(axle.Size, true) + 3f;
				axle.SizeOffset.Y = terrain.GetHeightAt(axle.SizeOffset, true) + 3f;
				// Only the first and last axles count curb contacts, and only on curb-check frames
				// while moving.
				if (curbCheckTimer <= 0f)
					if (absSpeed > 0f && (i == 0 || i == Effects.Length - 1)) {
						if (gameScreen.IsPointVisible(axle.Size)) curbHits++;
						if (gameScreen.IsPointVisible(axle.SizeOffset)) curbHits++;
					}
				// Axle roll comes from the height difference across the track width, which is
				// twice OriginOffset.X.
				axle.ThresholdScale = GeometryUtil.ComputeSpeedCorrection(axle.Size.Y, axle.SizeOffset.Y, Math.Abs(axle.OriginOffset.X * 2f), 0.003f);
				axle.Scale.Y = (axle.Size.Y + axle.SizeOffset.Y) / 2f;
				// Heading and Elevation accumulate each side's height change since last frame.
				// They are damped further down by absSpeed as a fraction of top-gear Counters.
				axle.Heading += axle.Size.Y - axle.Distance;
				axle.Elevation += axle.SizeOffset.Y - axle.Duration;
				// A new bump impulse starts only when the axle spring has settled below 0.1. It is
				// the average of the two deltas times absSpeed / 500, so 0.2 and 0.4 at speed 250
				// give 0.15. Its sign follows DurationLeft or Progress.
				if (Math.Abs(axle.Acceleration) < 0.1f)
					if (axle.ProgressRate != axle.DurationLeft || axle.Threshold != axle.Progress) {
						float frontDelta = Math.Abs(axle.ProgressRate - axle.DurationLeft), rearDelta = Math.Abs(axle.Threshold - axle.Progress);
						frontDelta = (frontDelta + rearDelta) / 2f * (absSpeed / 500f);
						if (axle.DurationLeft > 0f || axle.Progress > 0f) axle.Acceleration = frontDelta;
						else if (axle.DurationLeft < 0f || axle.Progress < 0f) axle.Acceleration = -frontDelta;
						if (axle.MaxSpeed > axle.Acceleration)
							axle.IsActive = false;
						else axle.IsActive = true;
					}
				// Front axle only. brakeDip moves 10 per second toward brakeInput / 30, rising
				// only while moving. When coming to rest at speed 2 or less, a positive dip kicks
				// this spring by -dip/3 and the second axle by +dip/3 if idle. Articulated
				// vehicles also get it as the trailer sway target. The dip is then cleared.
				if (i == 0) {
					if (absSpeed > 0f && brakeInput / 30f > brakeDip) brakeDip += 10f * deltaTime;
					if (brakeInput / 30f < brakeDip) brakeDip -= 10f * deltaTime;
					if (speed <= 2 && lastSpeed > speed && brakeDip > 0 && Math.Abs(axle.Acceleration) < 0.01f) {
						axle.MaxSpeed = brakeDip;
						axle.Acceleration = brakeDip / -3f;
						axle.Braking = 0f;
						axle.IsActive = false;
						if (Math.Abs(Effects[1].Acceleration) < 0.01f) {
							Effects[1].Acceleration = brakeDip / 3f;
							Effects[1].Braking = 0f;
							Effects[1].IsActive = true;
						}
						if (isArticulated) {
							trailerSway = 0f;
							trailerSwayTarget = brakeDip;
							trailerSwayVelocity = 0f;
							axle.IsActive = true;
						}
						brakeDip = 0f;
					}
				}
				// The axle spring steps like the sway spring, with its state written back through
				// the out parameters.
				axle.MaxSpeed = GeometryUtil.StepSpring(deltaTime, 2.5f, 9f, axle.MaxSpeed, axle.Acceleration, axle.Braking, axle.IsActive, out axle.Acceleration, out axle.Braking, out axle.IsActive);
				// The current contact heights are saved so the next frame can compute Heading and
				// Elevation deltas.
				axle.Distance = axle.Size.Y;
				axle.Duration = axle.SizeOffset.Y;
				axle.Heading = GeometryUtil.ApplyDamping(deltaTime, axle.Heading, absSpeed / Counters[Counters.Count() - 1]);
				axle.Elevation = GeometryUtil.ApplyDamping(deltaTime, axle.Elevation, absSpeed / Counters[Counters.Count() - 1]);
				// Weight is the sprung roll. ScaleOffset is the sprung centre height, with the
				// front axle also lowered by brakeDip and the second axle offset by sway * -2.1.
				axle.Weight = GeometryUtil.ComputeSpeedCorrection(axle.Size.Y - axle.Heading - axle.MaxSpeed - (i == 0 ? brakeDip : 0f), axle.SizeOffset.Y - axle.Elevation - axle.MaxSpeed - (i == 0 ? brakeDip : 0f), Math.Abs(axle.OriginOffset.X * 2f), 0.003f);
				axle.ScaleOffset = axle.Scale;
				axle.ScaleOffset.Y = (axle.Size.Y - axle.Heading - axle.MaxSpeed - (i == 0 ? brakeDip : 0f) + (axle.SizeOffset.Y - axle.Elevation - axle.MaxSpeed - (i == 0 ? brakeDip : 0f))) / 2f;
				if (i == 1)
					axle.ScaleOffset.Y += sway * -2.1f;
				// Blocked body axles add their roll to rotation.Z. Any other axle overwrites
				// trailerAngles.Z, so the last such axle wins.
				if (axle.IsBlocked && axle.LaneIndex < 3)
					rotation.Z += axle.Weight;
				else
					trailerAngles.Z = axle.Weight;
				// WorldMatrix is borrowed here as the axle's heading matrix and reassigned after
				// the loop.
				if (axle.LaneIndex == 3) WorldMatrix = GeometryUtil.RotationYDegrees(rotation.Y - trailerAngles.Y);
				else WorldMatrix = GeometryUtil.RotationYDegrees(rotation.Y);
				// Wheel matrices spin by Elapsed and -Elapsed. Lane 1 steers by the full steering
				// value and lane 2 by -steering/3. Both are moved to the pivot, rolled, turned and
				// placed at the axle plus Velocity and liftOffset. The primary wheel also gets a
				// 180-degree yaw.
				axle.PrimaryMatrix = GeometryUtil.RotationXDegrees(Elapsed);
				if (axle.LaneIndex == 1)
					axle.PrimaryMatrix *= GeometryUtil.RotationYDegrees(steering);
				else if (axle.LaneIndex == 2)
					axle.PrimaryMatrix *= GeometryUtil.RotationYDegrees(steering / -3f);
				axle.PrimaryMatrix *= (Matrix.CreateTranslation(-Acceleration) * GeometryUtil.RotationYDegrees(180f) * GeometryUtil.RotationZDegrees(-axle.ThresholdScale) * WorldMatrix * Matrix.CreateTranslation(Velocity + axle.Scale + liftOffset));
				axle.SecondaryMatrix = GeometryUtil.RotationXDegrees(-Elapsed);
				if (axle.LaneIndex == 1)
					axle.SecondaryMatrix *= GeometryUtil.RotationYDegrees(steering);
				else if (axle.LaneIndex == 2)
					axle.SecondaryMatrix *= GeometryUtil.RotationYDegrees(steering / -3f);
				axle.SecondaryMatrix *= (Matrix.CreateTranslation(-Acceleration) * GeometryUtil.RotationZDegrees(-axle.ThresholdScale) * WorldMatrix * Matrix.CreateTranslation(Velocity + axle.Scale + liftOffset));
				Effects[i] = axle;
				// This runs after the write-back so Effects[1] is current. Body height and
				// CameraTarget come from the second axle. Pitch uses the first two axles only when
				// axleLayout is below 2. Each pass halves the accumulated roll.
				if (axle.IsBlocked && axle.LaneIndex < 3 && i > 0) {
					position.Y = Effects[1].Scale.Y;
					previousPitch = rotation.X;
					CameraTarget = Effects[1].ScaleOffset;
					if (axleLayout < 2)
						rotation.X = sway + GeometryUtil.ComputeSpeedCorrection(Effects[1].ScaleOffset.Y, Effects[0].ScaleOffset.Y, -Effects[0].Origin.Z, 0.003f);
					if (rotation.Z != 0f)
						rotation.Z /= 2f;
					// Articulated body chain. The start is Weights[3] along the body from
					// CameraTarget. Heights spread the trailer sway in equal falling steps: with 3
					// heights, no middle joint and sway 0.8 they are 0.6, 0.4, 0.2. A middle joint
					// uses Count/2 + 1 as the divisor instead.
					if (isArticulated) {
						var angles = rotation;
						var jointPos = CameraTarget + Vector3.Transform(new Vector3(0f, 0f, Weights[3]), GeometryUtil.RotationXDegrees(rotation.X) * GeometryUtil.RotationYDegrees(rotation.Y));
						trailerAngles.X = GeometryUtil.ComputeSpeedCorrection(jointPos.Y, Effects[2].ScaleOffset.Y, Vector3.Distance(jointPos, Effects[2].ScaleOffset), 0.003f) + rotation.X;
						trailerAngles.Z = rotation.Z - Effects[2].ThresholdScale;
						float step = trailerSway;
						if (hasMiddleJoint) {
							for (ushort j = 0; j < Heights.Count(); j++) {
								step -= trailerSway / ((Heights.Count() / 2) + 1);
								Heights[j] = step;
							}
						}
						else {
							for (ushort j = 0; j < Heights.Count(); j++) {
								step -= trailerSway / (Heights.Count() + 1);
								Heights[j] = step;
							}
						}
						ushort heightIndex = 0;
						// There are Weights[1] + 1 segments, each advancing Weights[2] plus its
						// height. Angles move by trailerAngles / Weights[1] per segment so the
						// bend is shared. A middle joint restarts the height index halfway.
						for (ushort j = 0; j < Weights[1] + 1; j++) {
							if (hasMiddleJoint && j == (int)(Weights[1] / 2f)) {
								step = Weights[2] + Heights[heightIndex];
								heightIndex = 0;
							}
							else 
								step = Weights[2] + Heights[heightIndex++];
							jointPos += Vector3.Transform(new Vector3(0f, 0f, step), GeometryUtil.RotationXDegrees(angles.X) * GeometryUtil.RotationYDegrees(angles.Y));
							BindPoses[j] = Matrix.CreateTranslation(-Velocity) * GeometryUtil.RotationZDegrees(kneelRoll - angles.Z - lean) * GeometryUtil.RotationXDegrees(angles.X) * GeometryUtil.RotationYDegrees(angles.Y) * Matrix.CreateTranslation(new Vector3(jointPos.X, jointPos.Y + Velocity.Y + liftOffset.Y, jointPos.Z));
							if (j < Weights[1]) angles -= trailerAngles / Weights[1];
						}
						// The chain's end becomes trailerPosition, which the lane 3 axles use on
						// the next frame. Transforms[1] is the trailer's matrix.
						jointPos += Vector3.Transform(new Vector3(0f, 0f, Weights[2] + Heights[Math.Min(heightIndex, Heights.Length - 1)]), GeometryUtil.RotationXDegrees(angles.X) * GeometryUtil.RotationYDegrees(angles.Y));
						trailerPosition = jointPos;
						Transforms[1] = Matrix.CreateTranslation(-Velocity) * GeometryUtil.RotationZDegrees(kneelRoll - angles.Z - lean) * GeometryUtil.RotationXDegrees(angles.X) * GeometryUtil.RotationYDegrees(angles.Y) * Matrix.CreateTranslation(new Vector3(jointPos.X, jointPos.Y + Velocity.Y + liftOffset.Y, jointPos.Z));
					}
				}
			}
			// The reset happens after the loop so every axle counts curb hits in the same frame.
			if (curbCheckTimer <= 0f)
				curbCheckTimer = 1f;
			// These three fields hold the body's pitch, heading and roll rotations. Transforms[0]
			// applies them about Velocity, then places the result at CameraTarget raised by
			// liftOffset.
			WorldMatrix = GeometryUtil.RotationXDegrees(rotation.X);
			ViewMatrix = GeometryUtil.RotationYDegrees(rotation.Y);
			ProjectionMatrix = GeometryUtil.RotationZDegrees(kneelRoll - rotation.Z - lean);
			Transforms[0] = Matrix.CreateTranslation(-Velocity) * ProjectionMatrix * WorldMatrix * ViewMatrix * Matrix.CreateTranslation(new Vector3(CameraTarget.X, CameraTarget.Y + Velocity.Y + liftOffset.Y, CameraTarget.Z));
			// slopeAngle is saved here for next frame's gravity term. For axleLayout 2 it holds
			// the pitch from before the recompute below.
			slopeAngle = rotation.X;
			// Layout 2 takes pitch from the first and third axles over their longitudinal spacing.
			// The body height is extrapolated by rise times the ratio of their Origin.Z values.
			if (axleLayout == 2) {
				rotation.X = sway + GeometryUtil.ComputeSpeedCorrection(Effects[2].ScaleOffset.Y, Effects[0].ScaleOffset.Y, -Effects[0].Origin.Z + Effects[2].Origin.Z, 0.003f);
				float rise = Effects[2].ScaleOffset.Y - Effects[0].ScaleOffset.Y;
				float ratio = (Effects[2].Origin.Z / Effects[0].Origin.Z);
				CameraTarget.Y = Effects[2].ScaleOffset.Y + rise * ratio;
			}
			// Each full wheel turn adds Remaining / SimConstants.InchesPerMeter / 1000 to both
			// distance counters. In career mode it also wears the stats.
			if (Elapsed > 360f) {
				Elapsed -= 360f;
				zoom += Remaining / SimConstants.InchesPerMeter / 1000f;
				cabinScreen.meterReading += Remaining / SimConstants.InchesPerMeter / 1000f;
				if (host.IsCareerMode()) {
					hunger -= 0.0001f;
					fatigue -= 0.000005f;
					stress -= 0.00007f;
					sleep -= 0.000001f;
					mood -= 0.00024f;
					// Thirst is drawn from a range of half of |speed - 1000|, so speed 600 gives a
					// range of 200. At speed 1000 the range is 0 and the draw never returns 1.
					int range = (int)speed - 1000;
					if (range < 0) range = (int)(range * -0.5f);
					else range = (int)(range * 0.5f);
					thirst -= Rng.Next(0, range) == 1 ? 0.0004f : 0f;
				}
			}
			else if (Elapsed < 0f) {
				Elapsed += 360f;
				zoom += Remaining / SimConstants.InchesPerMeter / 1000f;
				cabinScreen.meterReading += Remaining / SimConstants.InchesPerMeter / 1000f;
				if (host.IsCareerMode()) {
					hunger -= 0.0001f;
					thirst -= 0.00005f;
					fatigue -= 0.00001f;
					stress -= 0.00007f;
					sleep -= 0.000001f;
					mood -= 0.00024f;
				}
			}
			// compressorTimer is armed at 10 seconds by ignition stage 1. On expiry it signals
			// State22 once.
			if (compressorTimer > 0f) {
				compressorTimer -= 1f * deltaTime;
				if (compressorTimer < 0) {
					sceneData.SetInputCode(StateKind.State22, 1);
					compressorTimer = 0f;
				}
			}
			// Left Control with Q pressed this frame advances ignition, but never while starting,
			// running or refuelling. Stage 0 → 1 starts the cabin session with the driver name and
			// date, and arms the compressor timer.
			if (keyboard.IsKeyDown(Keys.LeftControl)) {
				if (keyboard.IsKeyDown(Keys.Q) && KeyboardInput.IsKeyUp(Keys.Q) && engineStarting == false && engineRunning == false && isMuted == false) {
					if (ignitionStage == 0) {
						if (host.IsCareerMode()) sleep -= 0.0009f;
						cabinScreen.StartSession(true, host.GetDriverName() + StringTable.LookupString1848() + resources.Clock.VratitDatum(StringTable.LookupString3537()), lineName, lineVariant, basePath);
						ignitionStage = 1;
						compressorTimer = 10f;
						if (SoundCache.ContainsKey(StringTable.LookupString3387()))
							SoundCache[StringTable.LookupString3387()].Play();
						if (SoundCache.ContainsKey(StringTable.LookupString3538()))
							SoundCache[StringTable.LookupString3538()].Play();
					}
					else if (ignitionStage == 1 && ((isElectric && scrollY > 0) || (!isElectric && scrollX > 0))) {
						engineStarting = true;
						ignitionStage = 2;
						compressorTimer = 0f;
						if (isElectric) scrollY -= starterDrain / 100 * 0.13f;
						else scrollX -= starterDrain / 100 * 0.13f;
						if (SoundCache.ContainsKey(StringTable.LookupString3387()))
							if (SoundCache[StringTable.LookupString3387()].State == SoundState.Playing) {
								SoundCache[StringTable.LookupString3387()].Stop();
								sceneData.SetInputCode(StateKind.State22, 1);
							}
						if (SoundCache.ContainsKey(StringTable.LookupString3538()))
							SoundCache[StringTable.LookupString3538()].Play();
						starterSound.Play();
						if (hasTurboSounds) {
							turboSound.Play();
							coastSound.Play();
							turboSound.Volume = 0f;
							coastSound.Volume = 0f;
							brakeHissSound.Volume = 0f;
						}
					}
				}
				else if (keyboard.IsKeyDown(Keys.A) && KeyboardInput.IsKeyUp(Keys.A)) {
					if (SoundCache.ContainsKey(StringTable.LookupString3387()))
						SoundCache[StringTable.LookupString3387()].Stop();
					if (SoundCache.ContainsKey(StringTable.LookupString3538()))
						SoundCache[StringTable.LookupString3538()].Play();
					if (ignitionStage == 2 && (engineRunning || engineStarting)) {
						ignitionStage = 1;
						OnStopped();
					}
					else if (ignitionStage == 1) {
						ignitionStage = 0;
						if (SoundCache.ContainsKey(StringTable.LookupString3389()))
							SoundCache[StringTable.LookupString3389()].Play();
					}
				}
			}
			// Cranking ends when the starter sound stops. The engine then runs at idleRpm, Slot0
			// lights, the idle loop starts, and ModelId 1 lights its displays.
			if (engineStarting) {
				if (starterSound.State == SoundState.Stopped) {
					if (boneNodes[0].ModelId == 1) displaysLit = true;
					rpm = idleRpm;
					engineRunning = true;
					inputHandler.SetPartState(SlotKind.Slot0, true, false);
					engineStarting = false;
					idleSound.Play();
					if (isInMirrorSection)
						coastSound.Play();
				}
			}
			// Running the reserve below zero charges Scores[23], refills the reserve to 50 and
			// stops the engine.
			if (isElectric) {
				if (scrollY < 0f && engineRunning) {
					hud.PlayNotice(2, 10, string.Format(resources.GameWorld.Translate(StringTable.LookupString3539()), Scores[23]));
					scrollY = 50f;
					lapCount -= Scores[23];
					OnStopped();
				}
			}
			else {
				if (scrollX < 0f && engineRunning) {
					hud.PlayNotice(2, 10, string.Format(resources.GameWorld.Translate(StringTable.LookupString3539()), Scores[23]));
					scrollX = 50f;
					lapCount -= Scores[23];
					OnStopped();
				}
			}
			// Plays once on the frame the vehicle comes to rest.
			if (speed == 0f && lastSpeed != 0f)
				SoundCache[StringTable.LookupString3540()].Play();
			// HUD and cabin screen are updated after all state for this frame is settled.
			PushHudState();
			cabinScreen.Update(mouse, second, deltaTime, position, rotation.Y);
			// Previous-input snapshots must be stored last, or every edge test above would compare
			// against this frame's own input.
			KeyboardInput = keyboard;
			MouseInput = mouse;
			// Storing the second closes the once-per-second gate until the next whole second.
			Lives = second;
			// Shifting the speed history here gives olderSpeed and lastSpeed their one-frame lag
			// for the next call.
			olderSpeed = lastSpeed;
			lastSpeed = speed;
			lastSteering = steering;
		}
	}
}
