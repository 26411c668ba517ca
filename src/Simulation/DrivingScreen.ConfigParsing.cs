/*
 * ParseEntry turns one configuration entry into scene data: the text before the first '@' picks
 * the record kind, and every later '@'-separated piece is read as a key=value pair. Each branch
 * fills a local value, then appends it to shared collections (boneNodes, the
 * Models/Indices/BoneTransforms arrays, sceneData.Sliders or sceneData.Triggers, ProjectileList)
 * or sets mirror and sound state. Two branches also read a per-name text file of space-separated
 * tag/value lines and load models or textures into caches, which they then read back under the
 * same keys. UpdateSoundState keeps the left/right/both flags, cue playback and input slots in
 * step, and the structs at the end hold parsed records.
 */
using System;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Scenery;
using Simulation2;
using Resources;
using JalnoNex;
namespace Simulation
{
internal partial class DrivingScreen : IGameScreen
{
public void ParseEntry(string entry, string folder)
{
// An entry with no '@' yields only the kind, so each pair loop below runs zero times and only
// defaults are used.
string[] parts = entry.Split(new char[] { '@' });
parts[0] = parts[0].Trim();
if(parts[0] == StringTable.Text2155())
{
BoneNode node;
node = default(BoneNode);
Vector3 position = new Vector3(0f);
Vector3 rotation = new Vector3(0f);
// Defaults set before any pair is read; no key changes MeshId, so every node of this kind has
// MeshId 19.
node.Group = 0;
node.IsTinted = false;
node.MeshId = 19;
for(ushort i = 1; i < parts.Count(); i++)
{
// A substring is removed from each pair before splitting on '='. A pair with no '=' throws when
// pair[1] is read.
string item = parts[i].Replace(StringTable.Text102(), StringTable.Text48());
string[] pair = item.Split(new char[] { '=' });
string key = pair[0].Trim();
string value = pair[1].Trim();
if(key == StringTable.Text112()) node.Group = Convert.ToUInt16(value);
else if(key == StringTable.Text103())
{
string kind = value;
// Two kind strings both give ModelId 3. An unrecognised kind leaves ModelId at the 0 from
// default(BoneNode).
if(kind == StringTable.Text2156())
{
node.ModelId = 0;
}
else if(kind == StringTable.Text2157())
{
node.ModelId = 1;
}
else if(kind == StringTable.Text2158())
{
node.ModelId = 2;
}
else if(kind == StringTable.Text2159())
{
node.ModelId = 3;
}
else if(kind == StringTable.Text2160())
{
node.ModelId = 3;
}
}
else if(key == StringTable.Text2161()) node.MaterialId = Convert.ToUInt16(value);
else if(key == StringTable.Text105()) position.X = Convert.ToSingle(value);
else if(key == StringTable.Text106()) position.Y = Convert.ToSingle(value);
else if(key == StringTable.Text107()) position.Z = Convert.ToSingle(value);
else if(key == StringTable.Text2162()) rotation.X = Convert.ToInt16(value);
else if(key == StringTable.Text2163()) rotation.Z = Convert.ToInt16(value);
else if(key == StringTable.Text108()) rotation.Y = Convert.ToInt16(value);
else if(key == StringTable.Text2164() || key == StringTable.Text2165())
{
// A colour is three comma-separated bytes, and either of two keys sets the primary tint. A
// component above 255 throws OverflowException, and only the accent key sets IsTinted.
string[] primary = value.Split(new char[] { ',' });
node.PrimaryTint.R = Convert.ToByte(primary[0]);
node.PrimaryTint.G = Convert.ToByte(primary[1]);
node.PrimaryTint.B = Convert.ToByte(primary[2]);
}
else if(key == StringTable.Text2166())
{
string[] secondary = value.Split(new char[] { ',' });
node.SecondaryTint.R = Convert.ToByte(secondary[0]);
node.SecondaryTint.G = Convert.ToByte(secondary[1]);
node.SecondaryTint.B = Convert.ToByte(secondary[2]);
}
else if(key == StringTable.Text2167())
{
string[] accent = value.Split(new char[] { ',' });
node.AccentTint.R = Convert.ToByte(accent[0]);
node.AccentTint.G = Convert.ToByte(accent[1]);
node.AccentTint.B = Convert.ToByte(accent[2]);
node.IsTinted = true;
}
}
// Conversion to inches happens once, after every pair is read, so the order of the X, Y and Z keys
// does not matter.
position *= SimConstants.InchesPerMeter;
node.Priority = 0;
node.Scale = 5f;
// ModelId 0 or 1 is drawn at scale 0.04, and any higher id at 5.
if(!(node.ModelId > 1)) node.Scale = 0.04f;
node.Position = position;
node.Rotation = rotation;
node.Label = StringTable.Text48();
// The world matrix is built by applying the scale first, then the X, Y and Z rotations, then the
// translation, using the already converted position.
node.World = Matrix.CreateScale(node.MaterialId,19f,0f) * GeometryUtil.RotationXDegrees(rotation.X) * GeometryUtil.RotationYDegrees(rotation.Y) * GeometryUtil.RotationZDegrees(rotation.Z) * Matrix.CreateTranslation(position);
node.PrimaryTexture = null;
node.SecondaryTexture = null;
boneNodes.Add(node);
}
else if(parts[0] == StringTable.Text2168())
{
// These flags mean only the first model key and the first index key in an entry count. Later
// duplicates match no other branch and are ignored.
bool modelLoaded = false;
bool indexSet = false;
Vector3 offset = new Vector3(0f);
for(ushort i = 1; i < parts.Count(); i++)
{
string item = parts[i].Replace(StringTable.Text102(), StringTable.Text48());
string[] pair = item.Split(new char[] { '=' });
string key = pair[0].Trim();
string value = pair[1].Trim();
if(key == StringTable.Text114() && !modelLoaded)
{
modelLoaded = true;
// The array grows by copying into one a slot longer. For example, two loaded models become a
// length-3 array with the new model at index 2.
if(Models.Count() > 0)
{
Model[] oldModels = Models;
Models = new Model[Models.Count() + 1];
for(ushort j = 0; j < oldModels.Count(); j++) Models[j] = oldModels[j];
Models[Models.Count() - 1] = Content.Load<Model>(StringTable.Text139() + basePath + StringTable.Text138() + value);
}
else
{
Models = new Model[1];
Models[0] = Content.Load<Model>(StringTable.Text139() + basePath + StringTable.Text138() + value);
}
}
else if(key == StringTable.Text105()) offset.X = Convert.ToSingle(value);
else if(key == StringTable.Text106()) offset.Y = Convert.ToSingle(value);
else if(key == StringTable.Text107()) offset.Z = Convert.ToSingle(value);
else if(key == StringTable.Text112() && !indexSet)
{
indexSet = true;
if(Indices.Count() > 0)
{
ushort[] oldIndices = Indices;
Indices = new ushort[Indices.Count() + 1];
for(ushort j = 0; j < oldIndices.Count(); j++) Indices[j] = oldIndices[j];
Indices[Indices.Count() - 1] = Convert.ToUInt16(value);
}
else
{
Indices = new ushort[1];
Indices[0] = Convert.ToUInt16(value);
}
}
}
// A transform is appended for every entry of this kind, even one without a model or index key, so
// BoneTransforms can end up longer than Models or Indices.
if(BoneTransforms.Count() > 0)
{
Matrix[] oldTransforms = BoneTransforms;
BoneTransforms = new Matrix[BoneTransforms.Count() + 1];
for(ushort j = 0; j < oldTransforms.Count(); j++) BoneTransforms[j] = oldTransforms[j];
BoneTransforms[BoneTransforms.Count() - 1] = Matrix.CreateTranslation(offset * SimConstants.InchesPerMeter);
}
else
{
BoneTransforms = new Matrix[1];
BoneTransforms[0] = Matrix.CreateTranslation(offset * SimConstants.InchesPerMeter);
}
}
else if(parts[0] == StringTable.Text3325())
{
resources.Camera.existujeZpetneZrcatko = true;
PartData part = new PartData();
Vector3 cameraRotation = Vector3.Zero;
float cameraAngle = 0f;
Vector3 partPosition = Vector3.Zero;
string name = StringTable.Text48();
// Weight, Length and Rotation start at 1000. The per-name file is read after the pairs, so values
// from the file override values given in the entry.
part.Weight = 1000f;
part.Length = 1000f;
part.Rotation = 1000f;
Stream stream;
StreamReader reader;
for(ushort i = 1; i < parts.Count(); i++)
{
string item = parts[i].Replace(StringTable.Text102(), StringTable.Text48());
string[] pair = item.Split(new char[] { '=' });
string key = pair[0].Trim();
string value = pair[1].Trim();
string field = key;
if(field == StringTable.Text3326())
{
name = value;
}
else if(field == StringTable.Text3656())
{
part.Order = Convert.ToInt16(value);
}
else if(field == StringTable.Text105())
{
partPosition.X = GeometryUtil.ParseMetersToInches(value);
}
else if(field == StringTable.Text106())
{
partPosition.Y = GeometryUtil.ParseMetersToInches(value);
}
else if(field == StringTable.Text107())
{
partPosition.Z = GeometryUtil.ParseMetersToInches(value);
}
else if(field == StringTable.Text3327())
{
part.Length = Convert.ToSingle(value);
}
else if(field == StringTable.Text3328())
{
part.Weight = Convert.ToSingle(value);
}
else if(field == StringTable.Text3329())
{
part.Rotation = Convert.ToSingle(value);
}
else if(field == StringTable.Text3657())
{
cameraAngle = Convert.ToSingle(value);
}
else if(field == StringTable.Text3658())
{
cameraRotation.X = Convert.ToSingle(value);
}
else if(field == StringTable.Text3659())
{
cameraRotation.Y = Convert.ToSingle(value);
}
else if(field == StringTable.Text3660())
{
cameraRotation.Z = Convert.ToSingle(value);
}
else if(field == StringTable.Text3330())
{
// Scene-wide flag: it is true only when the value equals one exact string, and the last entry that
// carries this key wins.
sceneData.IsDragging = value == StringTable.Text140();
}
}
// Every line of the file is split on single spaces, and tokens[1] has two substrings removed. A
// line without a space throws when tokens[1] is read.
stream = TitleContainer.OpenStream(StringTable.Text3331() + name + StringTable.Text239());
reader = new StreamReader(stream);
while(reader.Peek() > -1)
{
string line = reader.ReadLine();
string[] tokens = line.Split(new char[] { ' ' });
tokens[1] = tokens[1].Replace(StringTable.Text141(),StringTable.Text48());
tokens[1] = tokens[1].Replace(StringTable.Text142(),StringTable.Text48());
string tag = tokens[0];
if(tag == StringTable.Text114())
{
LoadModel(StringTable.Text341() + name,StringTable.Text3332() + name + StringTable.Text138() + tokens[1]);
}
else if(tag == StringTable.Text3661())
{
part.Tag = tokens[1];
}
else if(tag == StringTable.Text3327())
{
part.Length = Convert.ToSingle(tokens[1]);
}
else if(tag == StringTable.Text3328())
{
part.Weight = Convert.ToSingle(tokens[1]);
}
else if(tag == StringTable.Text3329())
{
part.Rotation = Convert.ToSingle(tokens[1]);
}
else if(tag == StringTable.Text3662())
{
part.Radius = Convert.ToSingle(tokens[1]);
}
else if(tag == StringTable.Text103())
{
part.Group = Convert.ToInt16(tokens[1]);
}
// This is a separate check rather than part of the else-if chain. The texture is fetched from
// TextureCache under the same key that was just given to LoadTexture.
if(tokens[0] == StringTable.Text3663())
{
LoadTexture(StringTable.Text341() + name,StringTable.Text3332() + name + StringTable.Text138() + tokens[1]);
part.Path = StringTable.Text341() + name;
part.Texture = TextureCache[part.Path];
}
}
// The mirror camera rotation is applied only when both the angle and the rotation vector are
// nonzero. A zero angle skips it even when a rotation was given.
if(cameraAngle != 0f && cameraRotation != Vector3.Zero) resources.Camera.NastavitRotaceKameryProPohledNaZrcatko(cameraRotation,cameraAngle,part.Group);
part.Layer = 0;
part.Name = StringTable.Text341() + name;
// Scale takes the Rotation value, which is 1000 unless the entry or the file set it.
part.Scale = part.Rotation;
part.Transform = Matrix.CreateTranslation(partPosition);
part.Visible = false;
// Bounds come from the mesh whose name equals part.Tag. With no match, Bounds and Center keep
// their defaults, and with several matches the last one wins.
foreach(ModelMesh mesh in ModelCache[part.Name].Meshes)
if(mesh.Name == part.Tag)
{
part.Bounds = Mesh3D.VytvoritBoundingBox(mesh,BoneCache[part.Name][mesh.ParentBone.Index],part.Transform);
part.Center = (part.Bounds.Min + part.Bounds.Max) / 2f;
}
// Only groups 0 and 1 record a mirror centre, for the left and right side respectively.
if(part.Group == 0) mirrorCenterLeft = part.Center;
else if(part.Group == 1) mirrorCenterRight = part.Center;
sceneData.Sliders.Add(part);
// One camera view is added for each such part, after the part is stored.
resources.Camera.PridatNovyPohled();
}
else if(parts[0] == StringTable.Text3333())
{
BoneData bone = new BoneData();
Vector3 position = Vector3.Zero;
float angle = 0f;
string name = StringTable.Text48();
for(ushort i = 1; i < parts.Count(); i++)
{
string item = parts[i].Replace(StringTable.Text102(), StringTable.Text48());
string[] pair = item.Split(new char[] { '=' });
string key = pair[0].Trim();
string value = pair[1].Trim();
string field = key;
if(field == StringTable.Text3326())
{
name = value;
}
else if(field == StringTable.Text3656())
{
bone.ParentIndex = Convert.ToInt16(value);
}
else if(field == StringTable.Text105())
{
position.X = GeometryUtil.ParseMetersToInches(value);
}
else if(field == StringTable.Text106())
{
position.Y = GeometryUtil.ParseMetersToInches(value);
}
else if(field == StringTable.Text107())
{
position.Z = GeometryUtil.ParseMetersToInches(value);
}
else if(field == StringTable.Text3334())
{
angle = Convert.ToSingle(value);
}
}
// Only the model tag is acted on in this file. Every other line is split and then ignored.
Stream stream = TitleContainer.OpenStream(StringTable.Text3335() + name + StringTable.Text239());
StreamReader reader = new StreamReader(stream);
while(reader.Peek() > -1)
{
string line = reader.ReadLine();
string[] tokens = line.Split(new char[] { ' ' });
tokens[1] = tokens[1].Replace(StringTable.Text141(),StringTable.Text48());
tokens[1] = tokens[1].Replace(StringTable.Text142(),StringTable.Text48());
string tag = tokens[0];
if(tag == StringTable.Text3336())
{
LoadModel(StringTable.Text341() + name,StringTable.Text3337() + name + StringTable.Text138() + tokens[1]);
}
}
bone.Index = 0;
bone.BoneName = StringTable.Text341() + name;
// The bind matrix rotates by the negated angle about X, then translates to the position in inches.
bone.Bind = GeometryUtil.RotationXDegrees(-angle) * Matrix.CreateTranslation(position);
sceneData.Triggers.Add(bone);
}
else if(parts[0] == StringTable.Text2106())
{
// Pairs are handled in order. The prefix key applies only to sound pairs after it, the name key
// sets activeMirrorName, and any other key is passed to the seven-argument PlaySound overload as a
// sound name and path.
isInMirrorSection = true;
string prefix = StringTable.Text48();
for(ushort i = 1; i < parts.Count(); i++)
{
string item = parts[i].Replace(StringTable.Text102(), StringTable.Text48());
string[] pair = item.Split(new char[] { '=' });
string key = pair[0].Trim();
string value = pair[1].Trim();
if(key == StringTable.Text3370()) activeMirrorName = value;
else if(key == StringTable.Text113()) prefix = value + StringTable.Text138();
else PlaySound(key,prefix + value,folder,1f,0f,false,false);
}
}
else if(parts[0] == StringTable.Text2126()) ProjectileList.Add(new AnimatedProp(Content,parts,folder));
}
/// <summary>
/// With neither input held, one cue plays when exactly one side was active. Otherwise a different
/// cue plays, even when no side was active at all. Both release paths clear the flags, release
/// Slot5 and Slot6, and stop one cue plus a second one if it is cached. Holding one side cancels
/// the other side and its slot: Slot5 for left, Slot6 for right.
/// </summary>
private void UpdateSoundState(bool left, bool right)
{
if(!left && !right)
{
if(!bothActive && (leftActive || rightActive))
{
SoundCache[StringTable.Text3404()].Play();
rightActive = false;
leftActive = false;
inputHandler.SetPartState(SlotKind.Slot5,false,false);
inputHandler.SetPartState(SlotKind.Slot6,false,false);
SoundCache[StringTable.Text3408()].Stop();
if(SoundCache.ContainsKey(StringTable.Text3409())) SoundCache[StringTable.Text3409()].Stop();
}
else
{
SoundCache[StringTable.Text3400()].Play();
bothActive = false;
rightActive = false;
leftActive = false;
inputHandler.SetPartState(SlotKind.Slot5,false,false);
inputHandler.SetPartState(SlotKind.Slot6,false,false);
SoundCache[StringTable.Text3408()].Stop();
if(SoundCache.ContainsKey(StringTable.Text3409())) SoundCache[StringTable.Text3409()].Stop();
}
}
else if(left & right)
{
SoundCache[StringTable.Text3400()].Play();
bothActive = true;
rightActive = true;
leftActive = true;
PlayStartSounds();
}
else if(left && !right)
{
if(rightActive)
{
rightActive = false;
inputHandler.SetPartState(SlotKind.Slot6,false,false);
}
SoundCache[StringTable.Text3402()].Play();
leftActive = true;
PlayStartSounds();
}
else if(!left & right)
{
if(leftActive)
{
leftActive = false;
inputHandler.SetPartState(SlotKind.Slot5,false,false);
}
SoundCache[StringTable.Text3402()].Play();
rightActive = true;
PlayStartSounds();
}
}
public float[] GetValues()
{
// Fixed seven-slot layout where index 0 is always 0. Callers depend on this order.
float[] values = new float[7];
values[0] = 0f;
values[1] = scrollX;
values[2] = scrollY;
values[3] = lapCount;
values[4] = frameIndex;
values[5] = zoom;
values[6] = phase;
return values;
}
/// <summary>
/// Stopping first makes Play restart the cue from the beginning. With stopOnly set, the cue is only
/// stopped.
/// </summary>
private void PlaySound(string name, bool stopOnly = false)
{
SoundCache[name].Stop();
if(!stopOnly) SoundCache[name].Play();
}
/// <summary>
/// Replaces the texture of the slider at index. An index outside Sliders throws.
/// </summary>
public void DrawTexture(Texture2D texture, int index)
{
sceneData.Sliders[index].Texture = texture;
}
public bool IsValid(int index)
{
// ParseEntry adds every slider with Visible false, so this stays false until something else sets
// it.
return sceneData.Sliders[index].Visible;
}
public void Start()
{
}
private struct CueState
{
public DateTime Timestamp;
public Vector3 Position;
public string Label;
public int Count;
public bool IsActive;
public bool IsLoaded;
}
private struct LabelEntry
{
public ushort Index;
public ushort Kind;
public bool IsHidden;
public ushort Group;
public bool IsLocked;
public string Name;
public byte Level;
}
/// <summary>
/// Filled by the first ParseEntry branch and appended to boneNodes. The three tint colours count
/// only as a set, through IsTinted.
/// </summary>
private struct BoneNode
{
public ushort ModelId;
public ushort MaterialId;
public ushort MeshId;
public Matrix World;
public ushort Group;
public Vector3 Rotation;
public Vector3 Position;
public Texture2D PrimaryTexture;
public Texture2D SecondaryTexture;
public string Label;
public ushort Priority;
public float Scale;
public Color PrimaryTint;
public Color SecondaryTint;
public Color AccentTint;
public bool IsTinted;
}
}
}
