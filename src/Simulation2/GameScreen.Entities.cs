/*
 * Builds and manages the GameScreen's placed scenery, trigger state and floating labels. LoadLevel
 * drains dataBuffer into Signs, loads only the models those signs reference, moves flagged models
 * into Platforms and drops signs whose model never loaded, recording them in exportText.
 * lastCollisionCount and deathCount hold where the next LoadLevel call starts its finishing
 * passes, so calls can add to the lists over time. Each frame, DrawScene draws SpeedLimits
 * entities according to the Slot that ApplyEntityState assigned. EvaluateCondition answers trigger
 * checks from Notes, Sensors and Timetable, which MarkActive, UpdateActiveTimer, SetUnitFlag and
 * UpdateTriggers update.
 */
using System;
using Resources;
using Scenery;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using System.IO;
using System.Linq;
namespace Simulation2
{
    internal partial class GameScreen
    {
/// <summary>
/// Each line in dataBuffer is '/'-separated: model name, x, z, then optional Y angle, height
/// offset, X angle and Z angle. Lines within twice Host.Camera.dohledovaVzdalenost of center, or
/// every line when loadAll is set, become Signs. The rest go back into dataBuffer for a later call.
/// Model files are registered only for names some sign uses, and then new platforms and signs get
/// their bounds.
/// </summary>
public void LoadLevel(Vector3 center, bool loadAll = false)
    {
      int fieldCount = 0;
      // When a line's first field equals Text48, the last name seen is reused. This lets runs of
      // placements list the model only once.
      string modelName = StringTable.Text48();
      string[] parts;
      Vector3 position = Vector3.Zero;
      // The buffer is copied and cleared first because deferred lines are appended back to it
      // inside the loop; without the clear they would be duplicated.
      string pending = dataBuffer.ToString();
      dataBuffer.Clear();
      using (StringReader reader = new StringReader(pending))
      {
        string line;
        while ((line = reader.ReadLine()) != null)
        {
          if (line != StringTable.Text48())
          {
            line = line.Trim();
            parts = line.Split('/');
            // center.Y is used as the height so the distance test is horizontal only. For example,
            // center (0,50,0) and "m/300/400" give a distance of 500.
            position = new Vector3(Convert.ToSingle(parts[1]), center.Y, Convert.ToSingle(parts[2]));
            if (parts[0] != StringTable.Text48())
              modelName = parts[0];
            // The non-short-circuit '|' lets loadAll force every line in. A deferred line that
            // starts with '/' has the current model name prepended, so it still carries its name
            // when read again.
            if (Vector3.Distance(center, position) < Host.Camera.dohledovaVzdalenost * 2f | loadAll)
            {
              fieldCount = (ushort)parts.Length;
              // Names starting with 's' sit 2 units above the terrain height.
              position.Y = Terrain.GetHeightAt(position, false) + (modelName[0] == 's' ? 2f : 0f);
              global::Scenery.MeshInstance instance = new global::Scenery.MeshInstance();
              // The fifth field acts as a vertical offset: it is stored in Scale and added to the
              // height on the next line.
              instance.Scale = fieldCount > 4 ? Convert.ToSingle(parts[4]) : 0f;
              position.Y += instance.Scale;
              // Position holds Euler angles, not a location: X from field 6, Y from field 4 and Z
              // from field 7, each 0 when absent. For example, "m/10/20/90" gives (0,90,0).
              instance.Position = new Vector3(fieldCount > 5 ? Convert.ToSingle(parts[5]) : 0f, fieldCount > 3 ? Convert.ToSingle(parts[3]) : 0f, fieldCount > 6 ? Convert.ToSingle(parts[6]) : 0f);
              instance.ModelName = modelName;
              instance.WorldMatrix = GeometryUtil.EulerRotationOrdered(instance.Position, true) * Matrix.CreateTranslation(position);
              Signs.Add(instance);
              // Passes the raw first field, which may be Text48 when the name was carried over.
              MoveLabel(parts[0], position, instance.Position.Y);
            }
            else
              dataBuffer.Append((line[0] == '/' ? modelName : StringTable.Text48()) + line + StringTable.Text343());
          }
        }
      }
      // Each file's path is reduced by removing and replacing fixed StringTable fragments. Its
      // first '/' segment is then split on '-', and the third piece is the model key.
      string[] files = Directory.GetFiles(Path.Combine(content.RootDirectory, StringTable.LookupString1215()), StringTable.LookupString1216(), SearchOption.AllDirectories);
      bool extrasLoaded = false;
      for (int i = 0; i < files.Length; i++)
      {
        // Reset for each file, so the extras folder of every file is scanned at most once.
        extrasLoaded = false;
        files[i] = files[i].Replace(StringTable.LookupString1217(), StringTable.Text48());
        files[i] = files[i].Replace(StringTable.Text337(), StringTable.Text48());
        files[i] = files[i].Replace(StringTable.Text307(), StringTable.Text138());
        string[] pathParts = files[i].Split('/');
        string[] nameParts = pathParts[0].Split('-');
        // Keys already registered are skipped, so repeated calls do not reload models.
        if (!Assets.HasModel(nameParts[2]))
        {
          bool alreadyLoaded = false;
          bool justLoaded = false;
          for (int j = 0; j < Signs.Count; j++)
          {
            // A file is read only when some sign uses its key, or the key equals LookupString2076.
            // The break after reading stops it being read once per matching sign.
            if (Signs[j].ModelName == nameParts[2] || nameParts[2] == StringTable.LookupString2076())
            {
              alreadyLoaded = false;
              justLoaded = false;
              Stream stream = TitleContainer.OpenStream(StringTable.LookupString1218() + pathParts[0] + StringTable.Text239());
              StreamReader streamReader = new StreamReader(stream);
              string entry;
              int lineIndex = 0;
              while (streamReader.Peek() > -1)
              {
                entry = streamReader.ReadLine();
                if (!Assets.HasModel(nameParts[2]))
                {
                  // When Host.Light.jeZima is set and the key is one of the listed names, the path
                  // ends with LookupString2371 instead of LookupString1439.
                  if (Host.Light.jeZima && (nameParts[2] == StringTable.GetString530() || nameParts[2] == StringTable.LookupString1562() || nameParts[2] == StringTable.LookupString2360() || nameParts[2] == StringTable.LookupString2361() || nameParts[2] == StringTable.LookupString1674() || nameParts[2] == StringTable.LookupString1675() || nameParts[2] == StringTable.LookupString1604() || nameParts[2] == StringTable.LookupString2362() || nameParts[2] == StringTable.LookupString2363() || nameParts[2] == StringTable.LookupString2364() || nameParts[2] == StringTable.LookupString2365() || nameParts[2] == StringTable.LookupString2366() || nameParts[2] == StringTable.LookupString2367() || nameParts[2] == StringTable.LookupString2368() || nameParts[2] == StringTable.LookupString2369() || nameParts[2] == StringTable.LookupString2370()))
                    Assets.AddModel(StringTable.LookupString1438() + pathParts[0] + StringTable.LookupString2371(), nameParts[2], 0, true);
                  else
                    Assets.AddModel(StringTable.LookupString1438() + pathParts[0] + StringTable.LookupString1439(), nameParts[2], 0, true);
                  // justLoaded stays true for the rest of the file. After the first line,
                  // alreadyLoaded is also set, so the line-2 test still passes through justLoaded.
                  justLoaded = true;
                }
                else
                  alreadyLoaded = true;
                if (lineIndex == 0)
                {
                  // A matching type tag adds the sign's model name to flaggedNames once. Signs
                  // using flagged names are later turned into Platforms.
                  if (entry == StringTable.LookupString1561() || entry == StringTable.LookupString1562() || entry == StringTable.LookupString1563() || entry == StringTable.LookupString1516() || entry == StringTable.LookupString1568())
                    if (!flaggedNames.Contains(Signs[j].ModelName))
                      flaggedNames.Add(Signs[j].ModelName);
                }
                else if (lineIndex == 2 && !alreadyLoaded | justLoaded)
                {
                  if (entry != StringTable.Text48())
                  {
                    string[] items = entry.Split('_');
                    foreach (string item in items)
                    {
                      string[] values = item.Split('.');
                      AddLabel(nameParts[2], Convert.ToSingle(values[0]), Convert.ToInt16(values[1]), Convert.ToSingle(values[2]), Convert.ToInt16(values[3]));
                    }
                  }
                }
                else if (lineIndex == 3)
                {
                  // The non-short-circuit '&' still evaluates both sides. extrasLoaded keeps the
                  // scan to once per file.
                  if (entry == StringTable.LookupString1219() & !extrasLoaded)
                  {
                    string[] extraFiles = Directory.GetFiles(Path.Combine(content.RootDirectory, StringTable.LookupString1215() + pathParts[0] + StringTable.Text307()), StringTable.LookupString1220(), SearchOption.AllDirectories);
                    for (int k = 0; k < extraFiles.Length; k++)
                    {
                      extraFiles[k] = extraFiles[k].Replace(StringTable.LookupString1217() + pathParts[0] + StringTable.LookupString1221(), StringTable.Text48());
                      extraFiles[k] = extraFiles[k].Replace(StringTable.Text337(), StringTable.Text48());
                      string[] extraParts = extraFiles[k].Split('_');
                      // Each extra file is registered under the text before its first '_'.
                      Assets.AddModel(StringTable.LookupString1438() + pathParts[0] + StringTable.LookupString2372() + extraFiles[k], extraParts[0], 0, true);
                      extrasLoaded = true;
                    }
                  }
                }
                lineIndex++;
              }
              break;
            }
          }
        }
      }
      // Labels are moved for every sign, including signs from earlier calls, using the model name,
      // world translation and Y angle.
      for (int n = 0; n < Signs.Count; n++)
      {
        global::Scenery.MeshInstance sign = Signs[n];
        MoveLabel(sign.ModelName, sign.WorldMatrix.Translation, sign.Position.Y);
      }
      Signals.SetProgress((ushort)15);
      Signals.SetLoadingText(StringTable.Text48());
      // A second model folder: the key is GetString446 plus the third '_' field of the file name.
      // A file is loaded only if a sign uses that key, and Counter rises for every file scanned.
      string[] modelFiles = Directory.GetFiles(Path.Combine(content.RootDirectory, StringTable.LookupString1222()), StringTable.LookupString1220(), SearchOption.AllDirectories);
      for (int m = 0; m < modelFiles.Length; m++)
      {
        modelFiles[m] = modelFiles[m].Replace(StringTable.LookupString1223(), StringTable.Text48());
        modelFiles[m] = modelFiles[m].Replace(StringTable.Text337(), StringTable.Text48());
        string[] fileParts = modelFiles[m].Split('_');
        string key = StringTable.GetString446() + fileParts[2];
        if (!Assets.HasModel(key))
        {
          for (int k = 0; k < Signs.Count; k++)
          {
            if (Signs[k].ModelName == key)
            {
              Assets.AddModel(StringTable.LookupString1284() + modelFiles[m], key, 0, true);
              break;
            }
          }
        }
        Counter++;
      }
      // This is true whenever jeZima is set or isFallbackEnabled is set.
      if (Host.Light.jeZima | (!Host.Light.jeZima & isFallbackEnabled))
        Assets.SetMeshTexture(TexturesByName[StringTable.Text407()]);
      // Signs with these names are removed like any other unloaded sign but are not written to
      // exportText.
      string[] excluded = new string[] { StringTable.LookupString1376(), StringTable.LookupString1542(), StringTable.LookupString1539(), StringTable.LookupString1606(), StringTable.LookupString1563(), StringTable.LookupString1543(), StringTable.LookupString2373() };
      // The loop runs backwards so RemoveAt does not shift entries that are still to be visited.
      for (int index = Signs.Count - 1; index >= 0; index--)
      {
        global::Scenery.MeshInstance current = Signs[index];
        // A sign whose model never loaded is removed, its placement is written to exportText, and
        // isDirty is set.
        if (!Assets.HasModel(current.ModelName))
        {
          if (!excluded.Contains(current.ModelName))
          {
            // The optional fields are built as separator plus value, rounded for output: height to
            // one decimal and the X and Z angles to whole numbers.
            string rotationText = current.Position.Y == 0f ? StringTable.Text48() : StringTable.Text138() + current.Position.Y;
            string heightText = current.Scale == 0f ? StringTable.Text48() : StringTable.Text138() + (float)Math.Round(current.Scale, 1);
            string tiltXText = current.Position.X == 0f ? StringTable.Text48() : StringTable.Text138() + Math.Round(current.Position.X, 0);
            string tiltZText = current.Position.Z == 0f ? StringTable.Text48() : StringTable.Text138() + Math.Round(current.Position.Z, 0);
            // A missing earlier field is filled with LookupString1709 when a later one is present,
            // so later fields keep their positions. For example, Y angle 0 and height 1.5 give the
            // placeholder followed by the separator and 1.5.
            if (rotationText == StringTable.Text48() && (heightText != StringTable.Text48() || tiltXText != StringTable.Text48() || tiltZText != StringTable.Text48()))
              rotationText = StringTable.LookupString1709();
            if (heightText == StringTable.Text48() && (tiltXText != StringTable.Text48() || tiltZText != StringTable.Text48()))
              heightText = StringTable.LookupString1709();
            if (tiltXText == StringTable.Text48() && tiltZText != StringTable.Text48())
              tiltXText = StringTable.LookupString1709();
            position = current.WorldMatrix.Translation;
            exportText += string.Format(StringTable.LookupString2374(), current.ModelName, Math.Round(position.X, 1), Math.Round(position.Z, 1), rotationText, heightText, tiltXText, tiltZText);
          }
          Signs.RemoveAt(index);
          isDirty = true;
        }
        else if (flaggedNames.Contains(current.ModelName))
        {
          // Flagged signs become SceneNodes with a fixed weight of 50000. Velocity carries the
          // Euler angles and Radius the height offset. Removing them from Signs keeps them out of
          // the scenery passes.
          global::Scenery.SceneNode platform = new global::Scenery.SceneNode();
          platform.Pose = current.WorldMatrix;
          platform.Velocity = current.Position;
          platform.Weight = 50000f;
          platform.Tag = current.ModelName;
          platform.Radius = current.Scale;
          Platforms.Add(platform);
          Signs.RemoveAt(index);
        }
      }
      // Model index and bounding sphere are set for platforms from lastCollisionCount onward.
      for (int p = lastCollisionCount; p < Platforms.Count; p++)
      {
        Platforms[p].Layer = Assets.FindIndex(Platforms[p].Tag);
        Platforms[p].Extent = JalnoNex.Mesh3D.VytvoritBoundingSphere(Assets.GetModel(Platforms[p].Layer), Platforms[p].Pose);
      }
      // Only signs added since the previous call are finished: each gets a model index and world
      // bounding sphere. Small models (radius under 40) and names starting with 'x' or 'a' get
      // priority 1.
      for (int s = deathCount; s < Signs.Count; s++)
      {
        global::Scenery.MeshInstance placed = Signs[s];
        placed.MaterialId = Assets.FindIndex(placed.ModelName);
        placed.Bounds = JalnoNex.Mesh3D.VytvoritBoundingSphere(Assets.GetModel(placed.MaterialId), placed.WorldMatrix);
        if (placed.Bounds.Radius < 40f || placed.ModelName[0] == 'x' || placed.ModelName[0] == 'a')
          Assets.SetPriority(placed.ModelName, 1);
        if (placed.ModelName == StringTable.GetString478())
        {
          EmitterSound emitter = new EmitterSound();
          emitter.Position = Signs[s].WorldMatrix.Translation;
          emitter.Transform = Signs[s].WorldMatrix;
          // Next(0, 3) returns 0, 1 or 2. Only a roll of 2 loads the sound and makes a looped,
          // low-pitch instance; other emitters are added without an Instance.
          emitter.Volume = GeometryUtil.SharedRandom.Next(0, 3);
          emitter.Range = 0f;
          if (emitter.Volume == 2f)
          {
            Stream soundStream = TitleContainer.OpenStream(StringTable.LookupString2375());
            SoundEffect sound = SoundEffect.FromStream(soundStream);
            emitter.Instance = sound.CreateInstance();
            emitter.Instance.IsLooped = true;
            emitter.Instance.Pitch = 0.05f;
            if (emitter.Volume <= 1f)
              emitter.Instance.Volume = 0f;
          }
          Emitters.Add(emitter);
        }
        Signs[s] = placed;
      }
      // These record the starting indices for the next call's finishing passes.
      lastCollisionCount = flaggedNames.Count;
      deathCount = Signs.Count;
    }
/// <summary>
/// Every effect must be a BasicEffect because foreach casts each one. transforms is indexed by each
/// mesh's parent bone index, so it needs one absolute matrix per bone. Fog, one directional light,
/// ambient colour and the camera matrices are reapplied on every call.
/// </summary>
public void DrawModel(Model model, Matrix[] transforms, Matrix world)
{
foreach (ModelMesh mesh in model.Meshes)
{
foreach (BasicEffect effect in mesh.Effects)
{
effect.FogEnabled = Host.Light.jeMlha;
effect.FogColor = Host.Light.mlhaBarva;
effect.FogStart = 100f;
effect.FogEnd = Host.Light.mlhaKonec;
effect.LightingEnabled = true;
effect.DirectionalLight0.Enabled = true;
effect.DirectionalLight0.Direction = Host.Light.smer;
effect.DirectionalLight0.DiffuseColor = Host.Light.difuseV1;
effect.AmbientLightColor = Host.Light.barvaV1;
effect.View = Host.Camera.MaticeView();
effect.Projection = Host.Camera.MaticeProjection();
effect.World = transforms[mesh.ParentBone.Index] * world;
}
mesh.Draw();
}
}
    /// <summary>
    /// Only SpeedLimits entries with Slot below 5 that pass the frustum test are drawn, and nothing
    /// is drawn when HideExcluded is set. Slot 5 is what ApplyEntityState sets for state 5.
    /// </summary>
    public void DrawScene()
    {
      if (!HideExcluded)
      {
        ushort modelId = 0;
        ushort detail = 3;
        bool faded = false;
        for (int i = 0; i < SpeedLimits.Count; i++)
          if (SpeedLimits[i].Slot < 5)
            if (Host.Camera.JeKolizeFrustum(SpeedLimits[i].Origin, 0))
            {
              Entity entity = SpeedLimits[i];
              faded = false;
              float distance = Vector3.Distance(Host.Camera.PoziceKamery(), entity.Origin);
              // faded is set for entries over 1500 units away, within 60 degrees of the heading
              // Mass + 90, with Count below 10 and not 8.
              float angle = GeometryUtil.WrapAngleDifference((entity.Mass + 90f), GeometryUtil.ComputeBearing(entity.Origin, Host.Camera.PoziceKamery()), true);
              if (distance > 1500f && angle < 60f && entity.Count < 10 && entity.Count != 8)
                faded = true;
              modelId = 0;
              detail = 3;
              // Kinds 1 and 2 use model 1. Other kinds keep model 0 and get detail 3, 2 or 1 by
              // group. Several later branches draw only when detail is above 1.
              if (entity.Kind == 1 || entity.Kind == 2)
                modelId = 1;
              else if (entity.Kind == 3 || entity.Kind == 4 || entity.Kind == 9 || entity.Kind == 12 || entity.Kind == 16)
                detail = 2;
              else if (entity.Kind == 5 || entity.Kind == 6 || entity.Kind == 7 || entity.Kind == 13 || entity.Kind == 14 || entity.Kind == 15)
                detail = 1;
              // Count 22 is tested before the Slot branches, so it draws even for Slot 4.
              if (entity.Count == 22)
                DrawModelWithFog(ModelsById[modelId], (entity.Slot == 0 ? StringTable.Text404() : StringTable.GetString529()) + entity.Count, offsetTransforms[(int)modelId] * boneTransforms[(int)entity.Kind] * entity.Transform, StringTable.LookupString1562(), false, distance);
              else if (entity.Slot == 4)
              {
                // Slot 4 draws only while ambientPhase is positive.
                if (entity.Count < 5 && ambientPhase > 0f && detail > 1)
                  DrawModelWithFog(ModelsById[modelId], StringTable.Text94() + entity.Count, offsetTransforms[(int)modelId] * boneTransforms[(int)entity.Kind] * entity.Transform, StringTable.LookupString1562(), faded, distance);
              }
              else if (entity.Count < 5)
              {
                if (entity.Slot == 2)
                {
                  if (detail > 1)
                    DrawModelWithFog(ModelsById[modelId], StringTable.GetString529() + entity.Count, offsetTransforms[(int)modelId] * offsetTransforms[(int)modelId] * boneTransforms[(int)entity.Kind] * entity.Transform, StringTable.GetString530() + entity.Slot, faded, distance);
                }
                else if (entity.Slot == 3)
                {
                  if (detail > 1)
                  {
                    DrawModelWithFog(ModelsById[modelId], StringTable.Text94() + entity.Count, offsetTransforms[(int)modelId] * boneTransforms[(int)entity.Kind] * entity.Transform, StringTable.LookupString1562(), faded, distance);
                    DrawModelWithFog(ModelsById[modelId], StringTable.GetString529() + entity.Count, offsetTransforms[(int)modelId] * offsetTransforms[(int)modelId] * boneTransforms[(int)entity.Kind] * entity.Transform, StringTable.LookupString1563(), faded, distance);
                  }
                }
                else if (entity.Slot == 1)
                {
                  if (detail > 1)
                    DrawModelWithFog(ModelsById[modelId], StringTable.Text94() + entity.Count, offsetTransforms[(int)modelId] * boneTransforms[(int)entity.Kind] * entity.Transform, StringTable.GetString530() + entity.Slot, faded, distance);
                }
                else
                  DrawModelWithFog(ModelsById[modelId], StringTable.Text404() + entity.Count, boneTransforms[(int)entity.Kind] * entity.Transform, StringTable.GetString530() + entity.Slot, faded, distance);
              }
              else if (entity.Count == 9)
              {
                if (ambientPhase > 0f && entity.Slot == 0)
                  DrawModelWithFog(ModelsById[modelId], StringTable.Text404() + entity.Count, boneTransforms[(int)entity.Kind] * entity.Transform, StringTable.Text48(), faded, distance);
              }
              else if (entity.Count == 10)
              {
                if (ambientPhase > 0f && entity.Slot == 0)
                  DrawModelWithFog(ModelsById[modelId], StringTable.Text404() + entity.Count, boneTransforms[(int)entity.Kind] * entity.Transform, StringTable.GetString530() + entity.Slot, faded, distance);
              }
              else if (entity.Count >= 11 && entity.Count <= 17)
              {
                // Counts 11–17 draw ModelsById[Owner] when Owner is set, otherwise
                // ModelsById[Count]; Slot 2 uses model 2.
                if (entity.Slot == 2)
                  DrawModelFogged(ModelsById[2], entity.Transform, null);
                else
                  DrawModelFogged(ModelsById[entity.Owner > 0 ? entity.Owner : entity.Count], entity.Transform, null);
              }
              else if (entity.Count == 18)
              {
                if (entity.Slot == 2)
                  DrawModelWithFog(ModelsById[18], StringTable.Text48(), entity.Transform, StringTable.LookupString1563(), faded, distance);
              }
              else if (entity.Slot == 0 & detail == 1 | detail == 2)
              {
                if (entity.Slot == 2 && detail == 2)
                  DrawModelWithFog(ModelsById[modelId], StringTable.GetString529() + entity.Count, offsetTransforms[(int)modelId] * boneTransforms[(int)entity.Kind] * entity.Transform, StringTable.GetString530() + entity.Slot, faded, distance);
                else
                  DrawModelWithFog(ModelsById[modelId], string.Concat(entity.Slot, entity.Count), boneTransforms[(int)entity.Kind] * entity.Transform, StringTable.GetString530() + entity.Slot, faded, distance);
              }
              else if (entity.Count >= 19 && entity.Count <= 21)
              {
                // Counts 19–21 draw only within 2800 units of cameraRig.NearestRoadDistance.
                // Without an Owner they use Count - 8; for example, Count 20 uses ModelsById[12].
                if (cameraRig.NearestRoadDistance(entity.Origin) < 2800f)
                {
                  if (entity.Slot == 2)
                    DrawModelFogged(ModelsById[2], entity.Transform, null);
                  else
                    DrawModelFogged(ModelsById[entity.Owner > 0 ? entity.Owner : (ushort)(entity.Count - 8)], entity.Transform, null);
                }
              }
            }
      }
    }
    /// <summary>
    /// The X and Y fields of Version 0 notes and each Timetable Frames value are replaced in place
    /// by lookup results. A second call would pass the converted values through the lookups again.
    /// A negative lane index becomes a large value after the ushort cast; for example, -1 becomes
    /// 65535.
    /// </summary>
    public void UpdateTriggers()
    {
      for (ushort i = 0; i < Notes.Count; i++)
      {
        if (Notes[i].Version == 0)
        {
          if (Notes[i].X > -1)
            Notes[i].X = CurrentScene.FindNodeIndex(Notes[i].X);
          if (Notes[i].Y > -1)
            Notes[i].Y = CurrentScene.FindNodeIndex(Notes[i].Y);
        }
      }
      for (int j = 0; j < Timetable.Count; j++)
          Timetable[j].Frames = (ushort)cameraRig.FindLaneIndex(Timetable[j].Frames);
    }
/// <summary>
/// Returns {angle, speed, target}, and the caller must pass target back unchanged because the
/// ladder below matches exact values. Each call moves speed toward target by |target|·rate·delta;
/// for example, speed 0, target 16, rate 0.5 and delta 0.1 give 0.8. Positive speed lowers angle.
/// </summary>
public float[] ApplyTilt(float angle, float speed, float target, float rate, float delta, bool raising)
{
if (speed < target)
speed += Math.Abs(target) * rate * delta;
else if (speed > target)
speed -= Math.Abs(target) * rate * delta;
// Raising drives angle toward -88 with target 16, drops to 8 past -86, then reverses at each
// crossing of -88 with a smaller magnitude (8, -8, 6, -5 … 0.1, -0.05). At the last step it snaps
// angle to -88 with target 0.
if (raising)
{
if (angle > -80f)
target = 16f;
else if (angle < -86f && target == 16f)
target = 8f;
else if (angle <= -88f && target > 0f)
{
if (target == 8f)
target = -8f;
else if (target == 6f)
target = -5f;
else if (target == 4f)
target = -3f;
else if (target == 2f)
target = -1.5f;
else if (target == 1f)
target = -0.8f;
else if (target == 0.6f)
target = -0.45f;
else if (target == 0.3f)
target = -0.15f;
else if (target == 0.1f)
target = -0.05f;
}
else if (angle > -88f && target < 0f)
{
if (target == -8f)
target = 6f;
else if (target == -5f)
target = 4f;
else if (target == -3f)
target = 2f;
else if (target == -1.5f)
target = 1f;
else if (target == -0.8f)
target = 0.6f;
else if (target == -0.45f)
target = 0.3f;
else if (target == -0.15f)
target = 0.1f;
else if (target == -0.05f)
{
angle = -88f;
target = 0f;
}
}
}
else
{
// Lowering mirrors this around 0: target -16, then -8 above -2, then alternating targets of
// shrinking size until -0.05 → 0.05 → snap to 0.
if (angle < -10f)
target = -16f;
else if (angle > -2f && target == -16f)
target = -8f;
else if (angle >= 0f && target < 0f)
{
if (target == -8f)
target = 8f;
else if (target == -6f)
target = 5f;
else if (target == -4f)
target = 3f;
else if (target == -2f)
target = 1.5f;
else if (target == -1f)
target = 0.8f;
else if (target == -0.6f)
target = 0.45f;
else if (target == -0.3f)
target = 0.15f;
else if (target == -0.1f)
target = 0.05f;
}
else if (angle < 0f && target > 0f)
{
if (target == 8f)
target = -6f;
else if (target == 5f)
target = -4f;
else if (target == 3f)
target = -2f;
else if (target == 1.5f)
target = -1f;
else if (target == 0.8f)
target = -0.6f;
else if (target == 0.45f)
target = -0.3f;
else if (target == 0.15f)
target = -0.1f;
else if (target == 0.05f)
{
angle = 0f;
target = 0f;
}
}
}
angle -= speed * delta;
return new float[] { angle, speed, target };
}
    /// <summary>
    /// Draws the model named by StringIds[7] with the given transform.
    /// </summary>
    public void SetObjectTransform(Matrix transform) => Assets.DrawModel(StringIds[7], transform, false);
    public void DrawModelInstance(Model model, Matrix world, float reflection, float fade = 1f)
    {
      // A reflection of exactly 0 takes the static draw path, and fade is then ignored.
      if (reflection == 0f)
        Assets.DrawStaticModel(model, world);
      else
        Assets.DrawReflectiveModel(model, world, reflection, fade);
    }
    public void DrawMesh(ModelMesh mesh, Matrix world, float reflection, float fade = 1f) => Assets.DrawReflectiveMesh(mesh, world, reflection, fade);
    /// <summary>
    /// Keeps up to six distinct ids in keyCounts, with -1 marking a free slot. A new id goes into
    /// the first free slot. When all six slots are used, the id is dropped without error.
    /// </summary>
    public void TrackRecentId(int id, bool reset = false)
{
if (reset)
{
for (int i = 0; i < 6; i++)
keyCounts[i] = -1;
}
else
{
bool found = false;
for (int j = 0; j < 6; j++)
{
if (keyCounts[j] == id)
{
found = true;
break;
}
}
if (!found)
{
for (int k = 0; k < 6; k++)
{
if (keyCounts[k] == -1)
{
keyCounts[k] = id;
break;
}
}
}
}
}
    /// <summary>
    /// Tokens of the ':'-separated pattern that equal one of four StringTable prefixes followed by
    /// index are replaced by first to fourth; other tokens are kept. Text405 is inserted only when
    /// the result so far differs from Text48.
    /// </summary>
    public string ResolveVariant(string pattern, string first, string second, string third, string fourth, ushort index)
    {
      string result = StringTable.Text48();
      string[] tokens = pattern.Split(':');
      foreach (string token in tokens)
      {
        if (result != StringTable.Text48())
          result += StringTable.Text405();
        if (StringTable.LookupString1332() + index == token)
          result += first;
        else if (StringTable.Text187() + index == token)
          result += second;
        else if (StringTable.Text181() + index == token)
          result += third;
        else if (StringTable.Text183() + index == token)
          result += fourth;
        else
          result += token;
      }
      return result;
    }
public string GetNamePart(ushort id, string names, ushort index, bool useFirst = false)
{
if (names != StringTable.Text48())
{
string[] tokens = names.Split(':');
string part = StringTable.Text48();
// When index is the last token position, or useFirst is set, the first token is used; otherwise
// token index + 1. For example, "n:p:q" gives "n" for index 2 and "p" for index 0.
if (tokens.Length - 1 == index | useFirst)
part = tokens[0];
else
part = tokens[index + 1];
// Parts starting with 'a' to 'd' are replaced by LookupString1521.
if (part[0] == 'a' || part[0] == 'b' || part[0] == 'c' || part[0] == 'd')
return StringTable.LookupString1521();
else
return part;
}
else
return StringTable.Text48();
}
/// <summary>
/// Only the first sensor with this id that is down is set up.
/// </summary>
private void MarkActive(int id)
    {
      for (int i = 0; i < Sensors.Count; i++)
        if (Sensors[i].Buttons == id && Sensors[i].IsDown)
        {
          Sensors[i].IsUp = true;
          break;
        }
    }
/// <summary>
/// Uses the first sensor with this id. While IsUp, a countdown starts at three times the number of
/// Aspects whose Size equals id; for example, 2 aspects give 6 calls before IsUp clears. With no
/// such aspects the countdown is 0 and restarts on every call, so IsUp stays set.
/// </summary>
private void UpdateActiveTimer(int id)
    {
      for (int i = 0; i < Sensors.Count; i++)
        if (Sensors[i].Buttons == id)
        {
          if (Sensors[i].IsUp)
          {
            if (Sensors[i].MouseX <= 0)
            {
              int count = 0;
              for (int j = 0; j < Aspects.Count; j++)
              {
                if (Aspects[j].Size == id)
                  count++;
              }

              Sensors[i].MouseX = count * 3;
            }
            else
            {
              Sensors[i].MouseX--;

              if (Sensors[i].MouseX <= 0)
                Sensors[i].IsUp = false;
            }
          }
          break;
        }
    }
    /// <summary>
    /// While any matching sensor's countdown is positive, the result is false. The first note
    /// matching id and kind (taken from the digits after the first character of condition) decides
    /// versions 0–4: the check on X succeeds, or else the check on Y is used.
    /// </summary>
    public bool EvaluateCondition(ushort id, string condition)
    {
      for (int i = 0; i < Sensors.Count; i++)
        if (Sensors[i].Buttons == id)
          if (Sensors[i].MouseX > 0)
            return false;
      ushort kind = Convert.ToUInt16(condition.Substring(1));
      bool result = false;
      for (ushort n = 0; n < Notes.Count; n++)
        if (Notes[n].Id == id && Notes[n].Kind == kind)
        {
          if (Notes[n].Version == 0)
          {
            if (Notes[n].X > -1)
              result = CurrentScene.HasVehicleOnNode(Notes[n].X);
            if (result)
              return true;
            else if (Notes[n].Y > -1)
              return CurrentScene.HasVehicleOnNode(Notes[n].Y);
            else
              return false;
          }
          else if (Notes[n].Version == 1)
          {
            if (Notes[n].X > -1)
              result = cameraRig.IsRouteProtected(Notes[n].X);
            if (result)
              return true;
            else if (Notes[n].Y > -1)
              return cameraRig.IsRouteProtected(Notes[n].Y);
            else
              return false;
          }
          else if (Notes[n].Version == 2)
          {
            if (Notes[n].X > -1)
              result = cameraRig.HasSignalState((ushort)Notes[n].X, true);
            if (result)
              return true;
            else if (Notes[n].Y > -1)
              return cameraRig.HasSignalState((ushort)Notes[n].Y, true);
            else
              return false;
          }
          else if (Notes[n].Version == 3)
          {
            if (Notes[n].X > -1)
              result = cameraRig.HasSignalState((ushort)Notes[n].X, false);
            if (result)
              return true;
            else if (Notes[n].Y > -1)
              return cameraRig.HasSignalState((ushort)Notes[n].Y, false);
            else
              return false;
          }
          else if (Notes[n].Version == 4)
                    return CurrentScene.IsInViewOfPlayer(Notes[n].Bounds);
          else if (Notes[n].Version == 5)
          {
            // Version 5 takes the one-shot flag set by SetUnitFlag: it clears the flag and returns
            // true once. When no timetable entry matches, the search moves on to the next note.
            for (int k = 0; k < Timetable.Count; k++)
              if ((long)Timetable[k].Lifetime == Notes[n].X)
              {
                if (Timetable[k].IsActive)
                {
                  Timetable[k].IsActive = false;
                  return true;
                }
                else
                  return false;
              }
          }
        }
      return false;
    }
    public void SetUnitFlag(int id)
    {
      for (int i = 0; i < Timetable.Count; i++)
        if (Timetable[i].Lifetime == id)
        {
          Timetable[i].IsActive = true;
          break;
        }
    }
    /// <summary>
    /// Flags is set on every matching Aspect. Owner 0 is then passed on, which clears Owner so that
    /// DrawScene uses the Count-based model.
    /// </summary>
    public void SetEntityState(int id, ushort state, short owner = 0)
    {
      for (ushort i = 0; i < Aspects.Count; i++)
        if (Aspects[i].Version == id)
          Aspects[i].Flags = state;
      ApplyEntityState(id, state, 0);
    }
    private void ApplyEntityState(int id, ushort state, short owner)
    {
      for (ushort i = 0; i < SpeedLimits.Count; i++)
      {
        if (SpeedLimits[i].Offset == id)
        {
          if (owner > -1)
            SpeedLimits[i].Owner = (ushort)owner;
          // State 5 hides the entity. Count 8 maps state 0 to Slot 0 and any other state to Slot
          // 2. States 1 and 3 depend on whether Count is below 5, and other states are copied
          // directly into Slot.
          if (state == 5)
            SpeedLimits[i].Slot = 5;
          else if (SpeedLimits[i].Count == 8)
          {
            if (state == 0)
              SpeedLimits[i].Slot = 0;
            else if (state >= 1)
              SpeedLimits[i].Slot = 2;
          }
          else if (state == 1)
          {
            if (SpeedLimits[i].Count < 5)
              SpeedLimits[i].Slot = 1;
            else
              SpeedLimits[i].Slot = 2;
          }
          else if (state == 3)
          {
            if (SpeedLimits[i].Count < 5)
              SpeedLimits[i].Slot = 3;
            else
              SpeedLimits[i].Slot = 0;
          }
          else
            SpeedLimits[i].Slot = state;
        }
      }
    }
    public int[] GetUnitIds()
    {
      // These are the Frames values in Timetable order, which are lane indices once UpdateTriggers
      // has run.
      int[] ids = new int[Timetable.Count];
      for (int i = 0; i < Timetable.Count; i++)
        ids[i] = Timetable[i].Frames;
      return ids;
    }
    public string SerializeState()
    {
      string result = StringTable.Text48();
      // Writes one record per station and one per timetable entry. Each record is a prefix, a
      // value, the Text138 separator, a name and Text343.
      for (int i = 0; i < Stations.Count; i++)
      {
        ActorState station = Stations[i];
        result += StringTable.LookupString2376() + station.Health + StringTable.Text138() + station.Name + StringTable.Text343();
      }
      for (int j = 0; j < Timetable.Count; j++)
      {
        ParticleData entry = Timetable[j];
        result += StringTable.LookupString2377() + entry.Lifetime + StringTable.Text138() + entry.TextureName + StringTable.Text343();
      }
      return result;
    }
    public void LoadPathData(string routeName, string direction)
    {
      // Props is cleared only when routeName differs from Text404, even if the route then yields
      // no points.
      if (routeName != StringTable.Text404())
      {
        Props.Clear();
        string points = Signals.GetRoutePoints(routeName, direction);
        if (points != null && points != StringTable.Text48())
        {
          string[] entries = points.Split('/');
          foreach (string entry in entries)
          {
            string[] values = entry.Split(':');
            SoundTrigger trigger = new SoundTrigger();
            trigger.Position = Signals.GetPointPosition(Convert.ToInt16(values[0]));
            trigger.Trigger = 0;
            trigger.IsPlaying = true;
            // Entries are '/'-separated, and each entry's first ':' field is a point id. Only
            // entries with a second field are kept in the end.
            trigger.IsOneShot = values.Length >= 2 ? true : false;
            Props.Add(trigger);
          }
          // The bearings to the next point use all points, including ones removed later, so the
          // removal has to come last. The final point keeps Trigger 0.
          for (ushort i = 0; i < Props.Count - 1; i++)
          {
            SoundTrigger current = Props[i];
            current.Trigger = (int)Math.Round(GeometryUtil.ComputeBearing(current.Position, Props[i + 1].Position));
            Props[i] = current;
          }
          // Starting at 1 leaves a kept first point without terrain height and with IsPlaying
          // still true. Later kept points are lifted by the terrain height and stay playing only
          // when the turn from the previous bearing is under 15 degrees.
          for (ushort j = 1; j < Props.Count; j++)
          {
            SoundTrigger current = Props[j];
            if (current.IsOneShot)
            {
              current.Position.Y += Terrain.GetHeightAt(current.Position, true);
              current.IsPlaying = GeometryUtil.WrapAngleDifference(Props[j - 1].Trigger, current.Trigger, true) < 15f;
              Props[j] = current;
            }
          }
          for (int k = Props.Count - 1; k >= 0; k--)
          {
            SoundTrigger current = Props[k];
            if (!current.IsOneShot)
              Props.RemoveAt(k);
          }
        }
      }
    }
    /// <summary>
    /// The label pivots at half the measured text size; when not centered, its X pivot is 0 so it
    /// anchors at the left. The billboard built at offset is turned by heading - 180 and placed at
    /// origin. Text wider than maxWidth is squeezed along X; for example, a width of 200 with a
    /// maxWidth of 150 gives a scale of 0.75.
    /// </summary>
    public void AddFloatingText(string text, int mode, Vector3 origin, Vector3 offset, float heading, float near, int maxWidth, ushort priority, bool centered)
    {
      Vector2 size = SmallFont.MeasureString(text);
      CameraRig label = new CameraRig();
      label.Mode = mode;
      label.Name = text;
      label.Position = origin + offset;
      label.Fov = heading;
      label.Viewport = size / 2f;
      label.Priority = priority;
      if (!centered)
        label.Viewport.X = 0f;
      label.Projection = Matrix.CreateConstrainedBillboard(offset, GeometryUtil.MoveAlongHeading(offset, 0f, 10f), Vector3.Down, null, null) * GeometryUtil.RotationYDegrees(heading - 180f) * Matrix.CreateTranslation(origin);
      if (maxWidth < size.X)
      {
        float scale = maxWidth / size.X;
        label.Projection = Matrix.CreateScale(scale, 1f, 1f) * label.Projection;
      }
      label.Near = near;
      Labels.Add(label);
    }
    }
}
